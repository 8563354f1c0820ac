/*
 * Runs one side's skill use and team attacks in the battle, then links newly lined-up soldiers
 * into teams. IE_UseSkill unpacks a packed data list, plays effects, runs the skill through
 * SkillScript and then re-syncs hero stats in a fixed order. Sub_TeamAttacking gathers one team's
 * soldiers into the shared AttackSoldiers list. It then plays a ranged volley or an advance that
 * steps forward one grid unit at a time, polling the list until no soldier is still attacking.
 * fn_CheckNewTeams rebuilds the flat slfBlocks/CrossStatus/ConnectDone arrays and then calls
 * fn_ConnectTeams on every cell, so those arrays must be filled first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using LitJson;

public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Data is read by position: 0 = oID, 1 = skillID, 2-4 = soldier, hp and id lists, 5 = the
    /// per-soldier fight data. For skillID 1, 6 and 7 are Vector2 values packing (pos, area) for
    /// the hand-motion start and end blocks. Any skillID of 1 or less takes the single path; a
    /// negative id only runs the exit and tutorial steps.
    /// </summary>
    IEnumerator IE_UseSkill(List<object> Data)
    {
        int oID = (int)Data[0];
        int skillID = (int)Data[1];
        List<object> soldiersList = (List<object>)Data[2];
        List<object> hpList = (List<object>)Data[3];
        List<object> idList = (List<object>)Data[4];
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList = (Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>)Data[5];

        if (skillID <= 1) //需要单独处理的
        {
            if (skillID == 1)
            {
                UseSkillNum++;
                ComboNum = -1;
                // Counters change before any yield, so the UI update that follows already shows
                // the spent skill.
                SkillNum--;
                fn_UpdateFreezeNumShow(SkillFreezeRound);//冻结数值
                StartCoroutine(Wait_SyncHeroAp(oID));//法力显示
                Vector2 pv1 = (Vector2)Data[6];
                Vector2 pv2 = (Vector2)Data[7];
                int pos1 = (int)pv1.x;
                int area1 = (int)pv1.y;
                int pos2 = (int)pv2.x;
                int area2 = (int)pv2.y;
                Debug.Log("area1:" + area1 + "  pos1:" + pos1 + "  area2:" + area2 + "  pos2:" + pos2);
                // The local player's FX runs alongside the rest, while the opponent's FX is
                // awaited first so the hand motion below starts after it.
                if (AVATAR.isPlayer())
                {
                    StartCoroutine(fn_SkillFX());
                }
                else
                {
                    yield return StartCoroutine(fn_SkillFX());
                }
                // Only the opponent's use is replayed with a hand gesture. An area of -1 means no
                // block; if only area1 is -1, the gesture starts and ends on block2.
                if (!AVATAR.isPlayer() && area2 > -1)
                {
                    Transform block2 = Sub_GetSkillBlock(area2, pos2);
                    Transform block1 = (area1 > -1) ? Sub_GetSkillBlock(area1, pos1) : block2;
                    Vector3 StartPos = block1.position;
                    Vector3 EndPos = block2.position;
                    Debug.Log("block1:" + block1.parent.name + "." + block1.name + "  block2:" + block2.parent.name + "." + block2.name);
                    StartCoroutine(MainScript.IE_HandMotion(StartPos, EndPos));
                    yield return StartCoroutine(MainScript.Wait_HandZoomTime());
                }

                Debug.Log("最终执行技能前  oID:" + oID);
                yield return StartCoroutine(SkillScript.fn_SkillOut(oID, skillID, soldiersList, hpList, idList, FightList));
                // Hp, ap, pw and fc are re-synced one after another, and only after fn_SkillOut
                // has finished applying results.
                yield return StartCoroutine(Wait_SyncHeroHp(oID));
                yield return StartCoroutine(Wait_RemoveSyncHeroAp(oID));
                yield return StartCoroutine(Wait_SyncHeroPw(oID));
                yield return StartCoroutine(Wait_SyncHeroFc(oID));
                if (AVATAR.isPlayer())
                {
                    fn_ActiveCallHelpBtn(true);
                }
            }
            else if (skillID == 0)
            {
                Debug.Log("技能使用没有成功");
            }

            fn_UseSkill_Exit();

            // spaceType 4 is the tutorial battle; its tip advances after a 1 second pause only
            // when the current row expects "skill".
            if (spaceType == 4)
            {
                if (TutorialBattle.self.CurTutRow["Next"].ToString() == "skill")
                {
                    Debug.Log(">>>>>>>>>>>>>>>>>>>>下一步");
                    yield return new WaitForSeconds(1);
                    TutorialBattle.self.Click_NextTip();
                }

                fn_CheckTutRoundEndTips();
            }
        }
        else
        {
            //其他技能群体模式
            yield return StartCoroutine(SkillScript.fn_SkillOut_More(oID, skillID, soldiersList, hpList, idList));
        }
    }

    /// <summary>
    /// Maps an area id (0-4) and slot index to a Transform under the matching parent; any other
    /// area id returns null. For area 0, player 2's index is mirrored, e.g. pos 1 becomes 5 - 1 =
    /// 4, so both sides address the same battle-line child.
    /// </summary>
    Transform Sub_GetSkillBlock(int areaId, int pos)
    {
        Transform targetBlock = null;
        if (areaId == 0)
        {
            if (!fn_isPlayer1()) pos = 5 - pos;
            targetBlock = BattleLine.GetChild(pos);
        }
        else if (areaId == 1)
        {
            targetBlock = Player.GetChild(pos);
        }
        else if (areaId == 2)
        {
            targetBlock = oppPlayer.GetChild(pos);
        }
        else if (areaId == 3)
        {
            targetBlock = Barrack.GetChild(pos);
        }
        else if (areaId == 4)
        {
            targetBlock = oppScript.Barrack.GetChild(pos);
        }
        return targetBlock;
    }

    //技能使用结束
    void fn_UseSkill_Exit()
    {
        // Only the local player has skill-mode UI to reset; buttons are re-enabled only during
        // that player's own round.
        if (AVATAR.isPlayer())
        {
            fn_SetSkillMode(false);
            SkillButtonScript.fn_ResetButton();
            if (AVATAR.isSelfRound)
            {
                fn_CheckActiveAll();
            }
        }
    }

    public void fn_TutorialTipsPart(bool mode)//隐藏教学提示部分弹窗（安全弹窗）
    {
        // Acts only in the tutorial space, when not dragging and below tutorial level 100; mode
        // true passes 1 and false passes 0.
        if (spaceType == 4 && !Click_Drag && TutorialLevel.self.fn_GetCurLevel() < 100)
        {
            TutorialBattle.self.fn_ShowNoviceText(mode ? 1 : 0);
        }
    }

    void fn_PlayerSkill_RoundStart()
    {
        fn_SealRoundDec();
        fn_ResetDecHp_Lao();
    }

    void fn_PlayerSkill_RoundEnd()
    {
        // Round-end cleanup: ends an active RenTu effect, undoes a slot lock when fewer than 3
        // slots are open, and counts the bind duration down by one round without going below zero.
        if (UsingRenTu)
        {
            skl_CancelRenTu();
        }
        if (SoldierSlotNum < 3)
        {
            skl_CancelLockSlot();
        }

        if (skl_BindHeroRound > 0)
        {
            skl_BindHeroRound--;
            fn_SetBufferNum(SkillIconID_ShuFu, skl_BindHeroRound);
        }
        fn_SetSkillMode(false);
    }

    /// <summary>
    /// Plays the sound and ring particles, starts the name animation after 0.1 s without waiting
    /// for it, and returns only once the ring has no live particles, so callers that yield on it
    /// wait for the whole effect.
    /// </summary>
    public IEnumerator fn_SkillFX(bool ShowHeroPic = true)
    {
        MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillHoly);

        Transform Ring = HeroTrans.transform.FindChild("Ring");
        ParticleSystem ps = Ring.GetComponent<ParticleSystem>();
        Ring.gameObject.SetActive(true);
        ps.Play();
        yield return new WaitForSeconds(0.1f);
        if (ShowHeroPic)
        {
            StartCoroutine(fn_SkillNameAnim());
        }

        while (ps.particleCount > 0)
        {
            yield return null;
        }
        Ring.gameObject.SetActive(false);
    }

    IEnumerator fn_SkillNameAnim()
    {
        SkillTextAnim.gameObject.SetActive(true);
        SkillTextAnim.Stop();
        SkillTextAnim.Play();
        while (SkillTextAnim.isPlaying)
        {
            yield return null;
        }
        SkillTextAnim.gameObject.SetActive(false);
    }

    /// <summary>
    /// Read-only access to AttackDelay.
    /// </summary>
    public float GetAttackDelay
    {
        get
        {
            return AttackDelay;
        }
    }

    public void fn_AddKillNum()
    {
        KillNum++;
    }

    /// <summary>
    /// True when no non-null attacker is still in isAttacking; an empty list counts as done. Null
    /// entries are skipped, so destroyed soldiers do not block completion.
    /// </summary>
    public bool fn_CheckTeamAttackDone()
    {
        bool IsDone = true;
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (!AttackSoldiers[i])
            {
                continue;
            }
            if (AttackSoldiers[i].isAttacking)
            {
                IsDone = false;
                break;
            }
        }
        return IsDone;
    }

    /// <summary>
    /// Like fn_CheckTeamAttackDone but tests isAttackStep, the per-step flag the advance loop waits
    /// on between grid units.
    /// </summary>
    bool fn_CheckAttackDone_Once()
    {
        bool IsDone = true;
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i] && AttackSoldiers[i].isAttackStep)
            {
                IsDone = false;
                break;
            }
        }
        return IsDone;
    }

    public void fn_AddSoldierToAttackArray(SoldierScript CurSoldier)
    {
        AttackSoldiers.Add(CurSoldier);
    }

    int get_AttackCount()
    {
        return AttackSoldiers.Count;
    }

    public void fn_ResetAttackArray()
    {
        AttackSoldiers.Clear();
    }

    /// <summary>
    /// Moves every live attacker forward along its own facing by value. A soldier with HitPoint at
    /// or below 0 stays put if fn_NotRushTeam returns true; otherwise it keeps going at 30% speed
    /// (value 0.2 gives 0.06).
    /// </summary>
    void fn_TeamForward(float value)
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i])
            {
                float speed = value;
                //人卒死亡后
                if (AttackSoldiers[i].HitPoint <= 0)
                {
                    if (AttackSoldiers[i].fn_NotRushTeam()) continue;
                    speed = value * 0.3f;
                }
                AttackSoldiers[i].fn_CheckMaJumpStart();
                AttackSoldiers[i].transform.Translate(Vector3.forward * speed, Space.Self);
            }
        }
    }

    void fn_TeamRunAnim()
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i])
            {
                AttackSoldiers[i].fn_RunAnimState();
            }
        }
    }

    void fn_TeamIdelAnim()
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i])
            {
                AttackSoldiers[i].fn_SetAnimState(SoldierScript.AnimState.Idel);
            }
        }
    }

    void fn_ClearTeamFightData()
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i])
            {
                AttackSoldiers[i].fn_ClearFightData();
            }
        }
    }

    /// <summary>
    /// Grid column of the soldier's parent block plus its HoleOffsetMoveX shift.
    /// </summary>
    public int GetSoldierParentBlockX(SoldierScript soldier)
    {
        BlockScript Block = soldier.transform.parent.GetComponent<BlockScript>();
        return Block.Coord_X + soldier.HoleOffsetMoveX;
    }

    /// <summary>
    /// For each attacker on its own half (rounded z of at least 0 for player 1, at most 0
    /// otherwise), looks at the mirrored opponent block at column 5 - x and row |z|. A soldier
    /// there flagged GetSet_TRAITOR is unflagged, given its FightList entry and added to
    /// AttackSoldiers. At most one is converted per call because of the break.
    /// </summary>
    void fn_CheckAddTRAITOR(int Dao_LCR, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            SoldierScript CurSoldierScript = AttackSoldiers[i];
            if (CurSoldierScript == null) continue;
            bool isP1 = fn_isPlayer1();
            int pX = GetSoldierParentBlockX(CurSoldierScript);
            int PosY = Mathf.RoundToInt(CurSoldierScript.transform.position.z);
            if (isP1)
            {
                if (PosY < 0)
                {
                    continue;
                }
            }
            else
            {
                if (PosY > 0)
                {
                    continue;
                }
            }
            Debug.Log("fn_CheckAddTRAITOR  Dao_LCR:" + Dao_LCR + "  selfX:" + pX + "  selfY:" + PosY);
            BlockScript CurBlockScript = oppBlocks[(5 - pX), Mathf.Abs(PosY)];
            SoldierScript entrustedSoldier = CurBlockScript.soldierScript;
            if (entrustedSoldier && entrustedSoldier.GetSet_TRAITOR)
            {
                entrustedSoldier.fn_SetFightData(FightList[entrustedSoldier.sID]);
                entrustedSoldier.GetSet_TRAITOR = false;
                fn_AddSoldierToAttackArray(entrustedSoldier);
                entrustedSoldier.fn_RunAnimState();
                // The converted soldier is placed one row ahead of the attacker that found it.
                entrustedSoldier.InitAttackPosY = CurSoldierScript.InitAttackPosY + 1;
                // The Dao_LCR value is passed on only when both soldiers are QI.
                if (entrustedSoldier.soldierType == SoldierScript.SoldierType.QI && CurSoldierScript.soldierType == SoldierScript.SoldierType.QI)
                {
                    entrustedSoldier.fn_Dao_SetLCR(Dao_LCR);
                }
                break;
            }
        }
    }

    /// <summary>
    /// Picks the loop sound from OrgSoldierType for the QI and MA types and from the current
    /// soldierType for JU; everything else uses the foot-soldier run sound.
    /// </summary>
    void fn_CheckPlayLoopSound(SoldierScript soldier)
    {
        if (soldier.OrgSoldierType == SoldierScript.SoldierType.QI)
        {
            MainScript.fn_PlayLoopSound(MainScript.Sound_MaRun);
        }
        else if (soldier.OrgSoldierType == SoldierScript.SoldierType.MA)
        {
            MainScript.fn_PlayLoopSound(MainScript.Sound_MaRun);
        }
        else if (soldier.soldierType == SoldierScript.SoldierType.JU)
        {
            MainScript.fn_PlayLoopSound(MainScript.Sound_JuRun);
        }
        else
        {
            MainScript.fn_PlayLoopSound(MainScript.Sound_RenRun);
        }
    }

    /// <summary>
    /// GONG and PAO get no run sound. For non-mounted types the attack shout plays only when the
    /// opponent has 5 or fewer HitPoint, with integer Random.Range(0,100) giving 61 passing values
    /// out of 100.
    /// </summary>
    void fn_AttackRunSound(SoldierScript soldier)
    {
        if (soldier.OrgSoldierType == SoldierScript.SoldierType.GONG || soldier.OrgSoldierType == SoldierScript.SoldierType.PAO) return;
        if (soldier.OrgSoldierType == SoldierScript.SoldierType.MA || soldier.OrgSoldierType == SoldierScript.SoldierType.QI)
        {
            MainScript.fn_PlayGlobalSound(MainScript.Sound_MaSi);
        }
        else
        {
            if (oppScript.HitPoint <= 5 && UnityEngine.Random.Range(0, 100) <= 60)
            {
                MainScript.fn_PlayGlobalSound(MainScript.Sound_Attack);
            }
        }
    }

    /// <summary>
    /// Swaps between the main and battle cameras. Both are skipped when no battle camera exists or
    /// MainScript disables it. View objects are toggled before the attacker check, so switching on
    /// with an empty attack list still hides them but leaves the main camera active.
    /// </summary>
    public void fn_BattleView(bool OnOff, Transform LookObject = null)
    {
        Debug.Log("fn_BattleView:" + OnOff);
        if (battleCamera == null || !MainScript.isShowBattleCamera) return;
        if (fn_isPlayer1())
        {
            fn_ViewObjectShow(!OnOff);
        }
        else
        {
            MainScript.Burner.SetActive(!OnOff);
        }

        if (OnOff)
        {
            if (get_AttackCount() == 0 || AttackSoldiers[0] == null) return;
            mainCamera.enabled = false;
            battleCamera.enabled = true;
            if (LookObject)
            {
                // Started by name so the StopCoroutine("IE_FollowView") call in the off branch can
                // stop it.
                StartCoroutine("IE_FollowView", LookObject);
            }
            AttackArrow.SetActive(false);
        }
        else
        {
            fn_ViewTextNumHide();
            mainCamera.enabled = true;
            battleCamera.enabled = false;
            StopCoroutine("IE_FollowView");
            MainScript.fn_StopHandMotion_Tutorial();
        }
        fn_BattleView_TanhaoShow(!OnOff);
        oppScript.fn_BattleView_TanhaoShow(!OnOff);
    }

    /// <summary>
    /// Counts as visible when the object is in front of the battle camera and its viewport y lies
    /// in 0-1; viewport x is not checked.
    /// </summary>
    bool IsInView()
    {
        Vector2 CheckPoint2D = battleCamera.WorldToViewportPoint(CheckObject.position);
        Vector3 DirForCheckObj = (CheckObject.transform.position - battleCamera.transform.position).normalized;
        float DotVal = Vector3.Dot(battleCamera.transform.forward, DirForCheckObj);
        return DotVal > 0f && (CheckPoint2D.y >= 0 && CheckPoint2D.y <= 1);
    }

    /// <summary>
    /// Places the camera at a fixed offset from the target and then eases toward it each frame
    /// until the target is in view or destroyed. Team size pushes the camera back along its forward
    /// axis: with 3 attackers the rate is 0 and there is no pull-back, with 6 it is 1 and the
    /// pull-back is 4 units, and Lerp clamps smaller teams to 0.
    /// </summary>
    IEnumerator IE_FollowView(Transform lookObject)
    {
        float distZ = fn_isPlayer1() ? -2.5f : -5.0f;
        float attNumRate = (AttackSoldiers.Count - 3) / 3f;
        Vector3 offPos = battleCamera.transform.forward * Mathf.Lerp(0, -4, attNumRate);
        Vector3 localPos = new Vector3(0, 5, distZ) + offPos;
        Vector3 pos = lookObject.position + localPos;
        battleCamera.transform.position = pos;
        while (lookObject)
        {
            if (IsInView())
            {
                yield break;
            }
            else
            {
                pos = lookObject.position + localPos;
                battleCamera.transform.position = Vector3.Slerp(battleCamera.transform.position, pos, Time.deltaTime * 8.0f);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Gathers the team of the first picked block and runs its attack against the second picked
    /// block, yielding until every attacker reports done. It then clears the fight data of every
    /// attacker.
    /// </summary>
    public IEnumerator Sub_TeamAttacking(BlockScript PickBlock1_Script, BlockScript PickBlock2_Script, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        Vector2 StartPos2D = fn_GetObjectViewCoord(PickBlock1_Script.transform);
        Vector2 meEndPos2D = fn_GetRectViewCoord(BT_Power);
        fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerAttack"), 3, true, StartPos2D, meEndPos2D);
        int TeamNum = PickBlock1_Script.soldierScript.Team_Index;
        // An even Team_Index scans the picked row across x; an odd one scans the picked column
        // across y.
        bool Team_HV = TeamNum % 2 == 0;
        // The target's X is mirrored with 5 - X into this side's columns. For example, X 1 against
        // target X 2 gives 5 - 2 = 3, 1 < 3, so -1; equal columns give 0 and a larger X gives 1.
        int Dao_LCR = (PickBlock1_Script.Coord_X > (5 - PickBlock2_Script.Coord_X)) ? 1 : ((PickBlock1_Script.Coord_X < (5 - PickBlock2_Script.Coord_X)) ? -1 : 0);
        fn_ResetAttackArray();
        for (int i = 0; i < 6; i++)
        {
            SoldierScript CurSoldierScript = Team_HV ? Blocks[i, PickBlock1_Script.Coord_Y].soldierScript : Blocks[PickBlock1_Script.Coord_X, i].soldierScript;
            if (CurSoldierScript)
            {
                if (CurSoldierScript.Team_Index == TeamNum)
                {
                    CurSoldierScript.fn_SetAttackInit(Dao_LCR, PickBlock2_Script);
                    // Only members that have an entry in FightList take part in the attack, though
                    // every team member gets fn_SetAttackInit.
                    if (FightList.ContainsKey(CurSoldierScript.sID))
                    {
                        Debug.Log("--设置战斗数据的兵：" + CurSoldierScript.sID);
                        fn_AddSoldierToAttackArray(CurSoldierScript);
                        CurSoldierScript.fn_SetFightData(FightList[CurSoldierScript.sID]);
                    }
                }
            }

        }

        switch (PickBlock1_Script.soldierScript.soldierType)
        {
            case SoldierScript.SoldierType.GONG:
                for (int i = 0; i < get_AttackCount(); i++)
                {
                    AttackSoldiers[i].WeapFXScript.fn_ResetGongPos();
                }
                // The camera follows the middle archer, index count / 2, e.g. 1 of 3.
                fn_BattleView(true, AttackSoldiers[get_AttackCount() / 2].WeapFXScript.LightFX);
                for (int i = 0; i < get_AttackCount(); i++)
                {
                    BlockScript CurBlock = AttackSoldiers[i].transform.parent.GetComponent<BlockScript>();
                    // The argument is the shooter's row plus the target row plus one, e.g. rows 2
                    // and 1 give 4; shots are staggered 0.08 s apart.
                    AttackSoldiers[i].fn_StartGongShoot(CurBlock.Coord_Y + PickBlock2_Script.Coord_Y + 1);
                    yield return new WaitForSeconds(0.08f);
                }
                Debug.Log("射击完成前");
                while (!fn_CheckTeamAttackDone())
                {
                    yield return null;
                }
                Debug.Log("射击完成");
                break;
            case SoldierScript.SoldierType.PAO:
                for (int i = 0; i < get_AttackCount(); i++)
                {
                    AttackSoldiers[i].WeapFXScript.fn_ResetStonePos();
                }
                fn_BattleView(true, AttackSoldiers[get_AttackCount() / 2].WeapFXScript.LightFX);
                for (int i = 0; i < get_AttackCount(); i++)
                {
                    // Horizontal teams aim each shot at the mirrored column of the shooter's own
                    // block; vertical teams all aim at the target column. All shots use the
                    // target's row.
                    int x = Team_HV ? 5 - AttackSoldiers[i].transform.parent.GetComponent<BlockScript>().Coord_X : PickBlock2_Script.Coord_X;
                    StartCoroutine(AttackSoldiers[i].fn_PaoAttack(oppBlocks[x, PickBlock2_Script.Coord_Y]));
                    yield return new WaitForSeconds(0.15f);
                }
                while (!fn_CheckTeamAttackDone())
                {
                    yield return null;
                }
                break;
            default:
                // Melee advance: an invisible MoveObject at the attackers' average position
                // carries the camera while the soldiers walk forward.
                AttackHeroOderID = 0;
                Debug.Log("AttackHeroOderID:" + AttackHeroOderID);
                fn_CancelAttackingTeamLinkLine();
                fn_AttackRunSound(AttackSoldiers[0]);
                fn_CheckPlayLoopSound(AttackSoldiers[0]);
                fn_TeamRunAnim();
                bool NotRush = AttackSoldiers[0].fn_NotRushTeam();
                // MoveNum starts at 0.4, so the first integer step, CurMoveNum 0, is checked once
                // before the loop, and the next check comes when MoveNum reaches 1.
                float MoveNum = 0.4f;
                int CurMoveNum = (int)MoveNum;
                int BackMoveNum = -10;
                Vector3 argPos = Vector3.zero;
                for (int i = 0; i < get_AttackCount(); i++)
                {
                    argPos += AttackSoldiers[i].transform.position;
                }
                argPos /= get_AttackCount();
                MoveObject.eulerAngles = AttackSoldiers[0].transform.eulerAngles;
                MoveObject.position = argPos;
                fn_BattleView(true, MoveObject);
                sub_TeamCheckAttack(CurMoveNum);
                BackMoveNum = CurMoveNum;
                yield return null;
                while (!fn_CheckTeamAttackDone())
                {
                    float speed = Time.deltaTime * AttackSoldiers[0].RunSpeed;
                    float nearDelta = CurMoveNum + 1 - MoveNum;
                    // Clamping to the distance left before the next whole number stops a frame
                    // from skipping a step. At MoveNum 0.4 and CurMoveNum 0, no more than 0.6 is
                    // moved.
                    speed = Mathf.Min(speed, nearDelta);
                    fn_TeamForward(speed);
                    MoveNum += speed;
                    CurMoveNum = (int)MoveNum;
                    if (playerHero == PlayerHero.勾践)
                    {
                        fn_CheckAddTRAITOR(Dao_LCR, FightList);
                    }
                    // Each new whole step reruns every attacker's fn_CheckAttack. For non-rushing
                    // teams, the team idles until every isAttackStep clears and then resumes
                    // running.
                    if (CurMoveNum != BackMoveNum)
                    {
                        Debug.Log("↑变化位置检查攻击  speed:" + speed + "  CurMoveNum:" + CurMoveNum + "  BackMoveNum:" + BackMoveNum);
                        BackMoveNum = CurMoveNum;
                        MainScript.fn_StopLoopSound();
                        sub_TeamCheckAttack(CurMoveNum);
                        if (NotRush)
                        {
                            if (!fn_CheckAttackDone_Once())
                            {
                                fn_TeamIdelAnim();
                            }
                            while (!fn_CheckAttackDone_Once())
                            {
                                yield return null;
                            }
                            fn_TeamRunAnim();
                        }
                        fn_CheckPlayLoopSound(AttackSoldiers[0]);
                    }
                    // The camera object moves at full team speed up to MoveNum 5, then slows
                    // linearly: 0.75 at 6 and 0.5 from 7 on, so the camera trails the charge.
                    float objSpeed = Mathf.Lerp(1.0f, 0.5f, (Mathf.Clamp(MoveNum, 5.0f, 7.0f) - 5.0f) / 2.0f);
                    MoveObject.Translate(Vector3.forward * speed * objSpeed, Space.Self);
                    yield return null;
                }
                oppScript.fn_ResetSoldierParament_Passive();
                break;
        }
        fn_ClearTeamFightData();
    }

    /// <summary>
    /// Starts each live attacker's step check as its own coroutine; completion is observed through
    /// the isAttacking and isAttackStep flags.
    /// </summary>
    void sub_TeamCheckAttack(int CurMoveNum)
    {
        for (int i = 0; i < get_AttackCount(); i++)
        {
            if (AttackSoldiers[i])
            {
                StartCoroutine(AttackSoldiers[i].fn_CheckAttack(CurMoveNum));
            }
        }
    }

    /// <summary>
    /// Stops the run loop, then runs the opponent's shield recovery and both heroes' warning
    /// checks. The opponent's position reset starts only while it is alive.
    /// </summary>
    public void fn_AttackAfter()
    {
        MainScript.fn_StopLoopSound();
        oppScript.fn_AffterRecoverShield();
        skl_CheckHeroWarning();
        oppScript.skl_CheckHeroWarning();
        if (oppScript.HitPoint > 0)
        {
            StartCoroutine(oppScript.IE_ResetOppPos());
        }
    }

    /// <summary>
    /// Resets passive parameters of every occupied block on this side's grid.
    /// </summary>
    void fn_ResetSoldierParament_Passive()
    {
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                if (Blocks[x, y].soldierScript)
                {
                    Blocks[x, y].soldierScript.fn_ResetParament_Passive();
                }
            }
        }
    }

    /// <summary>
    /// Flattens grid coordinates row by row with 6 columns: x 2, y 3 gives 3 * 6 + 2 = 20, the same
    /// layout fn_CheckNewTeams uses to fill slfBlocks.
    /// </summary>
    int GetBlockPosID(BlockScript block)
    {
        return GetID(block.Coord_X, block.Coord_Y);
    }

    int GetID(int x, int y)
    {
        return y * 6 + x;
    }

    /// <summary>
    /// Rebuilds the 36-cell flat arrays, marking existing team members with CrossStatus 1. It then
    /// tries to form lines with Direction_HV false in x-major order, then true in y-major order. It
    /// pauses 0.15 s after each line formed and finally awaits fn_TeamOrder.
    /// </summary>
    IEnumerator fn_CheckNewTeams(int OperateID)
    {
        isFirst = false;
        for (int i = 0; i < 36; i++)
        {
            slfBlocks[i] = Blocks[i % 6, i / 6];
            ConnectDone[i] = false;
            bool isTeamMember = slfBlocks[i].soldierScript && slfBlocks[i].soldierScript.Team_Index > 0;
            CrossStatus[i] = (isTeamMember ? 1 : 0);
        }
        for (int x = 0; x < LISTNUM_X; x++)
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                if (fn_ConnectTeams(GetID(x, y), false, OperateID))
                {
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                if (fn_ConnectTeams(GetID(x, y), true, OperateID))
                {
                    yield return new WaitForSeconds(0.15f);
                }
            }
        }
        yield return StartCoroutine(fn_TeamOrder(OperateID));
    }

    /// <summary>
    /// Asks fn_LoopConnectSoldiers for a line starting at id (results in LineConnect) and accepts
    /// it only when at least 3 soldiers connect. For Direction_HV lines that include existing team
    /// members, it may reject them. It then applies WD_OperateResultList data to each soldier and
    /// marks CrossStatus: 2 new member, 3 crossing an existing team, 4 other members of a crossed
    /// team.
    /// </summary>
    bool fn_ConnectTeams(int id, bool Direction_HV, int OperateID)
    {
        int LineConnectNum = fn_LoopConnectSoldiers(id, SoldierScript.SoldierType.NONE, 0, Direction_HV);
        if (LineConnectNum < 3) return false;
        Dictionary<int, Dictionary<string, int>> CurOperateDict = WD_OperateResultList[OperateID];
        int lastID = LineConnect[LineConnectNum - 1];
        bool Check_2ICD = true;
        ArrayList OriTeam = new ArrayList();
        int cur_Y = id / 6;
        if (Direction_HV)
        {
            for (int i = 0; i < LineConnectNum; i++)
            {
                if (slfBlocks[LineConnect[i]].soldierScript.Team_Index > 0)
                {
                    OriTeam.Add(LineConnect[i]);
                }
            }
            if (OriTeam.Count > 0)
            {
                // The line's first and last ids give the x span; for each row above cur_Y, at most
                // one match is counted (the break leaves only the x loop), so sumCount is a row
                // count.
                int orgMinX = LineConnect[0] % 6;
                int orgMaxX = lastID % 6;
                int sumCount = 0;
                for (int crossY = 0; crossY < cur_Y; crossY++)
                {
                    for (int crossX = orgMinX; crossX <= orgMaxX; crossX++)
                    {
                        int fx = GetID(crossX, crossY);
                        SoldierScript ss = slfBlocks[fx].soldierScript;
                        if (ss != null)
                        {
                            if (CrossStatus[fx] == 1 || ((CrossStatus[fx] == 2 || CrossStatus[fx] == 4) && ss.Team_Index % 2 == 0) || (CrossStatus[fx] == 3 || !ss.fn_NotFlag_Captivate()))
                            {
                                sumCount += 1;
                                break;
                            }
                        }
                    }
                }

                // For each existing member in the line, its whole column is counted. The line is
                // refused if that team plus sumCount would fill 6 rows, if the column has no empty
                // cell, or if crossings plus one exceed empty cells (2 crossings with 2 empties
                // gives 3 > 2).
                for (int ic = 0; ic < OriTeam.Count; ic++)
                {
                    int orgID = (int)OriTeam[ic];
                    int teamCount = 0;
                    int teamNullCount = 0;
                    int teamCrossCount = 0;
                    for (int y = 0; y < LISTNUM_Y; y++)
                    {
                        int fx = GetID(orgID % 6, y);
                        SoldierScript cpScr = slfBlocks[fx].soldierScript;

                        if (cpScr != null)
                        {
                            if (cpScr.Team_Index > 0)
                            {
                                if (CrossStatus[fx] == 3) teamCrossCount += 1;
                                if (cpScr.Team_Index == slfBlocks[orgID].soldierScript.Team_Index)
                                {
                                    teamCount += 1;
                                }
                            }
                        }
                        else
                        {
                            teamNullCount += 1;
                        }
                    }
                    if (teamCount + sumCount >= 6 || teamNullCount == 0 || (teamNullCount > 0 && teamCrossCount + 1 > teamNullCount))
                    {
                        Check_2ICD = false;
                        break;
                    }
                }
            }
        }

        if (!Check_2ICD)
        {
            return false;
        }
        for (int i = 0; i < LineConnectNum; i++)
        {
            int lID = LineConnect[i];
            SoldierScript SS = slfBlocks[lID].soldierScript;
            // A soldier without result data stops the loop, leaving later soldiers in the line
            // unchanged, yet the call still returns true.
            if (!CurOperateDict.ContainsKey(SS.sID))
            {
                Debug.Log(AVATAR.avatarName + "  错误，没有 sID:" + SS.sID);
                break;
            }
            Dictionary<string, int> SolData = CurOperateDict[SS.sID];
            int curTeamID = SS.Team_Index;
            if (curTeamID == 0)//该英雄组新结成的小组
            {
                if (SolData.Count > 0)
                {
                    // Passes the difference between the result hp and current HitPoint, e.g. 7 - 5
                    // = 2.
                    SS.fn_UpdateHP(SolData["hp"] - SS.HitPoint);
                    SS.Team_Index = SolData["teamID"];
                    SS.fn_SetWT(SolData["waitTime"], false);
                }
                if (i == 0)
                {
                    // One link line is drawn per line, from its first soldier to its last.
                    fn_CreateLinkLine(SS.transform, slfBlocks[lastID].soldierScript.transform, true);
                }
                CrossStatus[lID] = 2;
                if (Direction_HV)
                {
                    ConnectDone[lID] = true;
                    if (OriTeam.Count > 0)
                        CrossStatus[lID] = 4;
                }
            }
            else//该英雄组与其他小组交叉
            {
                ConnectDone[lID] = true;
                CrossStatus[lID] = 3;
                for (int y = 0; y < LISTNUM_Y; y++)
                {
                    int fx = GetID(lID % 6, y);
                    SoldierScript cpScr = slfBlocks[fx].soldierScript;
                    if (cpScr != null)
                    {
                        if (cpScr.Team_Index == curTeamID && CrossStatus[fx] != 3)
                        {
                            CrossStatus[fx] = 4;
                        }
                    }
                }
                // A crossing soldier with a positive crossID gets a clone carrying that id. The
                // clone takes its team from the result data, or 2 when crossID has no entry.
                int crossID = SolData.ContainsKey("crossID") ? SolData["crossID"] : 0;
                if (crossID > 0)
                {
                    Transform Teamer = fn_CloneNewSoldier(SS.transform, slfBlocks[lID].transform, crossID);
                    Teamer.FindChild("NumberBottom").gameObject.SetActive(true);
                    SoldierScript TeamerSS = Teamer.GetComponent<SoldierScript>();
                    int curTeamID2 = CurOperateDict.ContainsKey(crossID) ? CurOperateDict[crossID]["teamID"] : 2;
                    TeamerSS.Team_Index = curTeamID2;

                    // Any link line copied along with the clone is removed, so only the links made
                    // below remain.
                    Transform oldLink = Teamer.Find("LineRendererPF(Clone)");
                    if (oldLink)
                    {
                        Destroy(oldLink.gameObject);
                    }
                    if (i == 0)
                    {
                        fn_CreateLinkLine(Teamer, slfBlocks[lastID].soldierScript.transform, true);
                    }
                    else
                    {
                        // For later soldiers in the line, the crossed team's existing link is
                        // re-anchored to its block. When the last soldier's block holds more than
                        // one child, the link uses child 1.
                        Transform LinkBlock = fn_GetTeamBlock(curTeamID2).transform.GetChild(0);
                        Transform CrossLinker = LinkBlock.transform.FindChild("LineRendererPF(Clone)");
                        if (CrossLinker)
                        {
                            LineRenderScript CrossLinkScr = CrossLinker.GetComponent<LineRenderScript>();
                            Transform lastSoldier = CrossLinkScr.lastSoldier;
                            if (lastSoldier.parent.childCount > 1)
                            {
                                lastSoldier = lastSoldier.parent.GetChild(1);
                            }
                            CrossLinker.GetComponent<LineRenderScript>().fn_UpdateLinkPos(LinkBlock, lastSoldier);
                        }
                    }

                    StartCoroutine(TeamerSS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
                }
            }
            StartCoroutine(SS.IE_Shockwave(SoldierScript.ShockColor.Intensify));
        }
        return true;
    }
}
