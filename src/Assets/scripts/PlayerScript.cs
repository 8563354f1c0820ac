/*
 * Runs one side of a grid battle through its turn: round start and end, resuming after a relogin,
 * building the board and barrack blocks, and spawning, moving and removing soldiers. A round start
 * first waits for the opponent's WD_BehaviorSequence to empty. It then resets per-round state,
 * syncs HP/PW/AP, optionally supplies soldiers, and re-enables input. A round end waits for this
 * side's own sequence to empty before clearing the UI and running end-of-round events. Spawned
 * soldiers are registered in the shared SoldiersSets dictionary by sID, and board blocks hold a
 * soldierScript reference to their occupant. IE_AddRandomSoldier and fn_FroutMoveCheck use posID =
 * y * 6 + x to address blocks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using KBEngine;
using UnityEngine.UI;
using HeroClass;
using System.Linq;

public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Starts the burner phase for this side, using fn_isPlayer1 to decide whether this is the
    /// first player's round. The small light is shown only on that side's rounds.
    /// </summary>
    public void fn_BurnerStart(int RoundNum, float roundTime)
    {
        bool isPlayer = fn_isPlayer1();

        MainManager.self.fn_SetCurrentPlayer(isPlayer);

        MainManager.self.fn_RoundReady(RoundNum, isPlayer, roundTime);

        Debug.Log("fn_BurnerStart:" + roundTime + "  isPlayer:" + isPlayer);

        if (isPlayer)
            MainManager.self.fn_ShowBurner_Light(true); //灰色的小光圈

        // && binds tighter than ||, so the burner runs for every spaceType except 4 and 5. For
        // spaceType 5 it runs only while the tutorial level is below 100, so level 100 itself does
        // not start it.
        if (spaceType != 4 && spaceType != 5 || spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() < 100)
            MainManager.self.Burner_RunStop(true); //火盆燃
    }

    /// <summary>
    /// Restores turn state after a reconnect and writes diagnostics into Text_EndRoundPrint, then
    /// marks the text with " End!" once done. Input is re-enabled only on the first player's side
    /// when it is that avatar's round, or always in spaceType 4. Otherwise an AI-controlled side
    /// with nothing queued ends the round at once.
    /// </summary>
    public void fn_ReloginStart()
    {
        bool isPlayer = fn_isPlayer1();

        Debug.Log(AVATAR.avatarName + "  fn_ReloginStart    isPlayer:" + isPlayer + "  AIStatus:" + AVATAR.getDefinedProperty("AIStatus") + "  isRoundGap:" + MainScript.isRoundGap + "  HitPoint:" + HitPoint + "  isSelfRound:" + AVATAR.isSelfRound);

        MainScript.Text_EndRoundPrint.gameObject.SetActive(true);

        // Cleared so the resumed round is not treated as a gap between rounds.
        MainScript.isRoundGap = false;

        string infos = string.Empty;
        infos += "isPlayer:" + isPlayer + "\r\n";
        infos += "AIStatus:" + AVATAR.getDefinedProperty("AIStatus") + "\r\n";
        infos += "SequenceCount:" + AVATAR.playerScript.WD_BehaviorSequence.Count + "\r\n";
        infos += "oppHP:" + oppScript.AVATAR.HeroHp + "\r\n";
        MainScript.Text_EndRoundPrint.text = infos;

        fn_RoundObjectShow(true);

        if (isPlayer && (AVATAR.isSelfRound || spaceType == 4))
        {
            Debug.Log(AVATAR.isSelfRound + "  " + MainScript.RunTime);
            ActivePlayer = true; //可以操作

            fn_CheckAllBlocksShow(); //显示可操作格

            fn_CheckSkillButtonable();
            fn_BattleView(false);
        }
        else if ((int)AVATAR.getDefinedProperty("AIStatus") > 0 && //AI跳过
                 AVATAR.playerScript.WD_BehaviorSequence.Count == 0) //空轮
        {
            MainScript.fn_RoundEnd();
        }

        Debug.Log("oppScript.AVATAR.HeroHp:" + oppScript.AVATAR.HeroHp);

        // A dead opponent means the battle ended while disconnected, so the result screen is
        // replayed.
        if (oppScript.AVATAR.HeroHp <= 0) //战斗胜负播报
        {
            // Here the side is taken from the GameObject name, not from fn_isPlayer1.
            var IsPlayer1 = (this.name.Equals("Player1"));

            // Level exactly 100 in spaceType 5 falls through to the illusory result branch.
            if (spaceType == 4 || (spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100))
                StartCoroutine(TutorialBattle.self.Wait_ShowResult_Tutorial(IsPlayer1));
            else if (spaceType == 5)
                IllusoryBattle.self.shell_ShowResult_Illusory(this);
        }

        MainScript.Text_EndRoundPrint.text += " End!";
    }

    /// <summary>
    /// Clears every slot, then fills from the first five IDs only. Each ID is 1-based: ID 3 maps to
    /// MainScript.SoldiersLibrary[2]. Slots past the data count stay null.
    /// </summary>
    public void fn_SetSoldierLibrary(List<int> SoldiersLibraryData)
    {
        for (int i = 0; i < SoldierLibrary.Length; i++)
            SoldierLibrary[i] = null;

        Debug.Log("当前兵库数：" + SoldiersLibraryData.Count);

        for (int j = 0; j < SoldiersLibraryData.Count; j++)
        {
            if (j < 5)
                SoldierLibrary[j] = MainScript.SoldiersLibrary[SoldiersLibraryData[j] - 1];
        }

    }

    /// <summary>
    /// 回合开始准备
    /// </summary>
    public void fn_PlayerRoundStart(int RoundNum, bool isSupply, float roundTime)
    {
        StartCoroutine(IE_PlayerRoundStart(RoundNum, isSupply, roundTime));
    }

    /// <summary>
    /// Round-start sequence. Its order matters, because later steps read state set by earlier
    /// syncs.
    /// </summary>
    IEnumerator IE_PlayerRoundStart(int RoundNum, bool isSupply, float roundTime)
    {
        Debug.Log(WD_BehaviorSequence.Count + "  OPP:" + oppScript.WD_BehaviorSequence.Count + "  isSurrender:" + AVATAR.isSurrender);

        // Prevents this side's round-start visuals from overlapping the opponent's still-playing
        // actions.
        while (oppScript.WD_BehaviorSequence.Count > 0) //等对手播完
            yield return null;

        yield return null; //停1帧

        // A surrendered side skips all round-start work, including the burner.
        if (AVATAR.isSurrender) //局势判定
            yield break;

        fn_BurnerStart(RoundNum, roundTime);

        // isNextAddAP was computed at the end of the previous round from the incense count.
        if (isNextAddAP)
        {
            MainScript.fn_FlashWT(fn_GetRectViewCoord(MainScript.Text_IncenseNum.gameObject));
            StartCoroutine(FX_PointFly(fn_GetRectViewCoord(MainScript.Text_IncenseNum.gameObject), fn_GetRectViewCoord(Text_ActionPoint.gameObject), "ExtAP")); //添加点数动画
        }

        // -1 resets the combo counter before any action this round.
        ComboNum = -1;

        TalkScript.fn_StartRandomAIAutoTalk();
        TalkScript.fn_StartCheckTalkWait(!fn_isPlayer1());

        fn_AllSoldiersRoundEvent_Start();
        SkillButtonScript.fn_ResetButton(); //主动技能清空回合设定
        fn_PlayerSkill_RoundStart(); //主动技能回合检测（标记）

        SkillScript.fn_SkillUsed_RoundStart(); //【WJQ】武将技能设定

        fn_EquipSetting_RoundStart(playerEquip, RoundNum); //攻防替换装备设定
        // The secondary equipment is applied second, so wherever both set the same thing the
        // secondary wins.
        if (playerEquip2 != PlayerEquip.无) //副装备在判定设定（后面覆盖前者效果）
            fn_EquipSetting_RoundStart(playerEquip2, RoundNum); //攻防替换装备设定

        // The PW sync is started without waiting and runs alongside the awaited HP and AP syncs.
        StartCoroutine(Wait_SyncHeroPw(-1)); //HP PW数据同步
        yield return StartCoroutine(Wait_SyncHeroHp(-1));
        yield return StartCoroutine(Wait_SyncHeroAp(-1)); //HP  AP数据同步 用强制队内变动”-1“

        fn_RoundObjectShow(true); //回合开始设定事物显示模式

        yield return StartCoroutine(Wait_ChangeTeamWaitTimeData(-1));

        // Supply at round start happens only when the server asks for it. Round end has its own
        // supply path.
        if (isSupply)
        {
            Debug.Log("补兵在开始：" + AVATAR.avatarName);
            yield return StartCoroutine(IE_WaitSupplySoldiers()); //执行补兵：队列播报
        }

        yield return StartCoroutine(Wait_CheckNewTeamData(-1));

        yield return StartCoroutine(Wait_RemoveSyncHeroAp(-1));

        // Cleared only after all syncs and supply have finished, so a relogin during them still
        // sees a round gap.
        MainScript.isRoundGap = false;

        Debug.Log("回合开始 IE_PlayerRoundStart  spaceType:" + spaceType +
            "  isPlayer:" + AVATAR.isPlayer() +
            "  isSurrender:" + AVATAR.isSurrender);
        Debug.Log("RunTime:" + MainScript.RunTime);

        // Input is enabled only for the locally controlled avatar. Outside spaceType 4 it also
        // requires MainScript.RunTime.
        if (AVATAR.isPlayer())
        {
            if (spaceType != 4 && !MainScript.RunTime)
                yield break;


            ActivePlayer = true; //可以操作

            fn_CheckAllBlocksShow(); //显示可操作格
            fn_CheckSkillButtonable();

            if (spaceType == 4 || spaceType == 5)
            {
                // From round 2 on, there is a two-second pause before the next tutorial tip; round
                // 1 shows it immediately.
                if (RoundNum > 1) yield return new WaitForSeconds(2);

                TutorialBattle.self.Click_NextTip();
            }
        }
    }


    /// <summary>
    /// Ends the round only when the reported AIStatus equals backOID. Any other value leaves the
    /// round running.
    /// </summary>
    public void fn_TestAIFull_RoundEnd(int AIStatus)
    {
        Debug.Log("RoundStart backOID:" + backOID + "  AIStatus:" + AIStatus);

        if (AIStatus == backOID)
            MainScript.fn_RoundEnd();
    }

    public void fn_PlayerRoundEnd()
    {
        StartCoroutine(IE_PlayerRoundEnd());
    }

    /// <summary>
    /// Round-end sequence: stop the burner and record whether next round gets extra AP. Then wait
    /// for this side's queued actions, tear down all round UI, and run end events.
    /// </summary>
    IEnumerator IE_PlayerRoundEnd()
    {
        MainScript.fn_BurnerEnd();

        // Example: with ApInsNum 3 and CurIncenseNum 3 this is true, so the next round start plays
        // the ExtAP animation. int.Parse throws if the table value is not integer text.
        isNextAddAP = MainScript.CurIncenseNum >= int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "ApInsNum").ToString());

        MainScript.Text_EndRoundPrint.gameObject.SetActive(false);

        // During relogin setup the gap flag is left alone, so fn_ReloginStart controls it.
        if (!UI.inst.isReloginSetting)
            MainScript.isRoundGap = true; //重登切局条件

        if (spaceType == 4)
            TutorialBattle.self.fn_StopHandTips();

        // Waiting here keeps the cleanup below from removing objects that queued actions still
        // animate.
        while (WD_BehaviorSequence.Count > 0) //等本方播完
            yield return null;

        MainScript.fn_PlayGlobalSound(MainScript.Sound_EndRound);

        TalkScript.fn_HideThinkFrame();

        fn_ClearBarrackSoldiers();

        fn_ClearAllShow();

        fn_HeroMovableShow(false); //关闭将领移动范围格

        fn_RoundObjectShow(false);

        MouseDown = false;

        fn_SetPickFrameShow(0); //关闭选择框
        fn_DragArrowShow(false);
        fn_AllSoldiersRoundEvent_End();

        fn_PlayerSkill_RoundEnd();
        StartCoroutine(SkillScript.fn_SkillUsed_RoundEnd()); //【WJQ】 回合结束武将技能计数

        Debug.Log("补兵在结束：" + AVATAR.avatarName + "  WD_BattleSupplySoldiers:" + WD_BattleSupplySoldiers);
        // End-of-round supply runs only when isStartEndSupply is false and there is pending supply
        // data. It is started without waiting.
        if (!isStartEndSupply && WD_BattleSupplySoldiers != null)
            StartCoroutine(IE_WaitSupplySoldiers()); //执行补兵：队列播报


        // Started last and not awaited, so the coroutine returns while the sword motion plays.
        StartCoroutine(MainScript.IE_SwordMotion(fn_isPlayer1()));
    }



    /// <summary>
    /// Drops input, clears highlights and disables the skill button without changing round state.
    /// </summary>
    public void fn_CancelActive()
    {
        ActivePlayer = false;
        fn_ClearAllShow();

        SkillButtonScript.fn_ButtonDisabled();
    }

    /// <summary>
    /// The button is enabled only when every condition holds: active, enough AP, charges left, not
    /// sealed, and the mode gate. Example: in power mode with SkillPower 4 of max 5 it stays
    /// disabled whatever SkillFreezeRound is.
    /// </summary>
    public void fn_CheckSkillButtonable()
    {
        SkillButtonScript.fn_ActivateSkillButton((ActivePlayer && (ActionPoints >= SkillConsume) && SkillNum > 0
                                                                && skl_SkillSealRound == 0 
                                                                && ((!isSkillPowerMode && SkillFreezeRound == 0) || (isSkillPowerMode && SkillPower == SkillPower_Max)) //冷却模式冻结时  或  大招模式未满   时不可用
                ));

    }

    /// <summary>
    /// Destroys the three barrack blocks and every board block, including the two extra rows.
    /// </summary>
    public void fn_ClearPlayerDate()
    {
        // Goes from index 2 down because DestroyImmediate detaches the child at once. Counting up
        // would shift the remaining indices.
        for (int i = 2; i >= 0; i--)
            DestroyImmediate(Barrack.GetChild(i).gameObject);

        for (int y = 0; y < LISTNUM_Y + 2; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
                DestroyImmediate(Blocks[x, y].gameObject);
        }
    }

    /// <summary>
    /// Builds a LISTNUM_X by LISTNUM_Y + 2 grid of blocks under Player. Names are the prefab name
    /// plus a zero-padded running index, for example "07". Column x is centred using LISTNUM_Y: if
    /// it were 6, columns would run from -2.5 to 2.5. Row y sits at z = -0.5 - y.
    /// </summary>
    void fn_CreateBattleBlocks()
    {
        Blocks = new BlockScript[LISTNUM_X, LISTNUM_Y + 2];
        int BlockIndex = 0;

        for (byte y = 0; y < LISTNUM_Y + 2; y++)
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                Transform NewBlock = Instantiate<Transform>(MainScript.BlockRef);
                NewBlock.parent = Player;
                NewBlock.name = MainScript.BlockRef.name + BlockIndex.ToString().PadLeft(2, '0');

                Blocks[x, y] = NewBlock.GetComponent<BlockScript>();
                Blocks[x, y].Coord_X = x;
                Blocks[x, y].Coord_Y = y;

                // The y component comes from the block's world position after parenting and is
                // kept as is.
                Vector3 BlockPos = NewBlock.position;
                BlockPos.x = -(LISTNUM_Y / 2f - 0.5f) + x;
                BlockPos.z = -0.5f - y;
                NewBlock.localPosition = BlockPos;
                NewBlock.eulerAngles = Player.eulerAngles;

                BlockIndex++;

                // Rows 0 to 5 are battle blocks and any higher row is a quarters block. Each kind
                // gets a per-side layer named after this GameObject.
                if (y < 6) //战斗格
                {
                    NewBlock.gameObject.layer = LayerMask.NameToLayer("Block" + transform.name);
                    NewBlock.gameObject.tag = "Block";
                }
                else //营地格
                {
                    NewBlock.gameObject.layer = LayerMask.NameToLayer("Quarter" + transform.name);
                    NewBlock.gameObject.tag = "Quarters";
                }

                // AreaID 1 marks the first player's board and 2 the second's. Barrack blocks use 3
                // and 4.
                NewBlock.GetComponent<BlockScript>().AreaID = fn_isPlayer1() ? 1 : 2;
            }
        }
    }

    /// <summary>
    /// Creates three barrack slots at local z 1, 0 and -1. Coord_X holds the slot index, which
    /// fn_ResetBarrack reaches as posID - 1.
    /// </summary>
    void fn_CreateBarrackBlocks()
    {
        for (byte i = 0; i < 3; i++)
        {
            Transform NewBlock = Instantiate<Transform>(MainScript.BlockRef);
            NewBlock.name = MainScript.BlockRef.name + i.ToString();
            NewBlock.tag = "BarrackBlock";
            NewBlock.parent = Barrack;

            Vector3 BlockPos = Vector3.zero;
            BlockPos.z = -i + 1;
            NewBlock.localPosition = BlockPos;
            NewBlock.eulerAngles = Barrack.eulerAngles;

            NewBlock.GetComponent<BlockScript>().Coord_X = i;
            NewBlock.GetComponent<BlockScript>().AreaID = fn_isPlayer1() ? 3 : 4;
        }
    }

    /// <summary>
    /// Places each barrack soldier in slot posID - 1, so posID 1 to 3 map to children 0 to 2. The
    /// soldier shows its AP value instead of HP.
    /// </summary>
    public void fn_ResetBarrack(List<object> SoldiersList)
    {
        foreach (object SoldierData in SoldiersList)
        {
            Dictionary<string, object> SoldierInfo = (Dictionary<string, object>)SoldierData;
            int PosIndex = (int)SoldierInfo["posID"] - 1;

            Transform NewSoldier = fn_CreateNewSoldier(SoldierData, Barrack.GetChild(PosIndex));
            SoldierScript soldierScript = NewSoldier.GetComponent<SoldierScript>();
            Barrack.GetChild(PosIndex).GetComponent<BlockScript>().soldierScript = soldierScript;
            soldierScript.fn_SetSoldierText(true, "AP");
        }
    }

    /// <summary>
    /// Replaces SoldiersSets with an empty dictionary, forgetting earlier sIDs without destroying
    /// their objects. It then places each soldier on the block given by its posID.
    /// </summary>
    public void fn_InitSoldiers(List<object> SoldiersList)
    {
        SoldiersSets = new Dictionary<int, SoldierScript>();

        for (int i = 0; i < SoldiersList.Count; i++)
        {
            Dictionary<string, object> SoldierInfo = (Dictionary<string, object>)SoldiersList[i];
            CoordXY Coord = GetXY((int)SoldierInfo["posID"]);
            BlockScript CurBlock = Blocks[Coord.x, Coord.y];

            Transform NewSoldier = fn_CreateNewSoldier(SoldiersList[i], CurBlock.transform);
            SoldierScript soldierScript = NewSoldier.GetComponent<SoldierScript>();
            CurBlock.soldierScript = soldierScript;
            soldierScript.fn_SetSoldierText(true, "HP");
        }
    }

    /// <summary>
    /// Spawns each soldier behind its column and walks it to its target block, then waits until all
    /// have arrived. With posID 14, x = 2 and the target is row 2. The first spawn is posID 32, row
    /// 5. A second soldier in column 2 spawns at 38, row 6, and a third at 44, row 7.
    /// </summary>
    public IEnumerator IE_AddRandomSoldier(List<object> SoldiersList)
    {
        List<int> UseBlocks = new List<int>();
        List<SoldierScript> soldiers = new List<SoldierScript>();

        for (int i = 0; i < SoldiersList.Count; i++)
        {
            Dictionary<string, object> SoldierInfo = (Dictionary<string, object>)SoldiersList[i];
            int id = (int)SoldierInfo["posID"];
            int x = id % 6;

            int backPosID = 30 + x; //从后方出兵，被占用则再往后
            // UseBlocks only tracks spawns from this call, not soldiers already standing on those
            // blocks.
            if (UseBlocks.Contains(backPosID))
            {
                backPosID += 6;
                if (UseBlocks.Contains(backPosID))
                    backPosID += 6;
            }
            UseBlocks.Add(backPosID);

            Transform NewSoldier = fn_CreateNewSoldier(SoldiersList[i], Blocks[x, backPosID / 6].transform);
            SoldierScript soldierScript = NewSoldier.GetComponent<SoldierScript>();
            soldierScript.fn_SetSoldierText(true, "HP");
            soldiers.Add(soldierScript);

            // The target block is claimed before the move starts, so later lookups see it as
            // occupied.
            BlockScript DestBlock = Blocks[x, id / 6];
            DestBlock.soldierScript = soldierScript;
            StartCoroutine(soldierScript.fn_MoveTo(DestBlock));
        }

        while (fn_HasSoldierMoving(soldiers)) //等全部就位
            yield return null;
    }

    /// <summary>
    /// Returns true as soon as one soldier is moving. An empty list returns false, so the caller's
    /// wait ends at once.
    /// </summary>
    bool fn_HasSoldierMoving(List<SoldierScript> soldiers)
    {
        bool isMoving = false;
        foreach (SoldierScript soldier in soldiers)
        {
            if (soldier.isMoving)
            {
                isMoving = true;
                break;
            }
        }

        return isMoving;
    }

    /// <summary>
    /// Returns the local z offset for a soldier type, often with a different value per side.
    /// Example: GONG is -0.14 on the first player's side and -0.34 on the other. Types not listed
    /// keep -0.2.
    /// </summary>
    public float fn_GetSoldierOffsetZ(SoldierScript.SoldierType soldierType)
    {
        float OffsetZ = -0.2f;
        bool isPlayer1 = fn_isPlayer1();

        switch (soldierType)
        {
            case SoldierScript.SoldierType.DAO:
                OffsetZ = isPlayer1 ? -0.3f : OffsetZ;
                break;
            case SoldierScript.SoldierType.QIANG:
                OffsetZ = isPlayer1 ? OffsetZ : -0.25f;
                break;
            case SoldierScript.SoldierType.JIAN:
                OffsetZ = -0.25f;
                break;
            case SoldierScript.SoldierType.JI:
                OffsetZ = isPlayer1 ? -0.32f : OffsetZ;
                break;
            case SoldierScript.SoldierType.GONG:
                OffsetZ = isPlayer1 ? -0.14f : -0.34f;
                break;
            case SoldierScript.SoldierType.DUN:
                OffsetZ = isPlayer1 ? -0.25f : -0.22f;
                break;
            case SoldierScript.SoldierType.QI:
                OffsetZ = isPlayer1 ? -0.25f : -0.24f;
                break;
            case SoldierScript.SoldierType.JU:
                OffsetZ = -0.08f;
                break;
            case SoldierScript.SoldierType.MA:
                OffsetZ = -0.23f;
                break;
            case SoldierScript.SoldierType.PAO:
                OffsetZ = -0.12f;
                break;
            case SoldierScript.SoldierType.BAO:
                OffsetZ = -0.2f;
                break;
        }

        return OffsetZ;
    }

    /// <summary>
    /// Instantiates the prefab for typeID, which is 1-based, and registers it under its sID.
    /// Dictionary.Add throws if that sID is already present. Max HP is set to the spawn HP.
    /// </summary>
    public Transform fn_CreateNewSoldier(object SoldierInfo, Transform BlockParent)
    {
        Dictionary<string, object> SoldierData = (Dictionary<string, object>)SoldierInfo;
        Transform SoldierRef = MainScript.SoldiersLibrary[(int)SoldierData["typeID"] - 1];

        Transform NewSoldier = Instantiate<Transform>(SoldierRef);
        SoldierScript soldierScript = NewSoldier.GetComponent<SoldierScript>();
        NewSoldier.parent = BlockParent;

        int sID = (int)SoldierData["id"];
        soldierScript.sID = sID;
        SoldiersSets.Add(sID, soldierScript);

        soldierScript.HitPoint = (int)SoldierData["hp"];
        soldierScript.HitPointMax = soldierScript.HitPoint;

        NewSoldier.localPosition = Vector3.zero;
        // Translate works in the soldier's own space, using its rotation before the next line
        // resets localEulerAngles.
        NewSoldier.Translate(0f, 0f, fn_GetSoldierOffsetZ(soldierScript.OrgSoldierType));
        NewSoldier.localEulerAngles = Vector3.zero;

        // The layer is chosen by the block's parent name. Board "Player1" and barrack "Barrack1"
        // count as the first player, and anything else as the second.
        string PlayerName = BlockParent.parent.name == "Player1" || BlockParent.parent.name == "Barrack1" ? "Player1" : "Player2";
        NewSoldier.gameObject.layer = LayerMask.NameToLayer("Soldier" + PlayerName);

        soldierScript.fn_SetPlayer(this, oppScript);
        soldierScript.TextNumScript = TextNumScript;

        return NewSoldier;
    }

    /// <summary>
    /// Duplicates an existing soldier onto a block. The clone gets its own material so later tint
    /// changes do not affect the source. An sID of 0 or less keeps the copied sID and leaves the
    /// clone out of SoldiersSets.
    /// </summary>
    public Transform fn_CloneNewSoldier(Transform InstSoldier, Transform BlockParent, int sID)
    {
        Transform NewSoldier = Instantiate<Transform>(InstSoldier);
        SoldierScript soldierScript = NewSoldier.GetComponent<SoldierScript>();
        NewSoldier.parent = BlockParent;

        // Requires the prefab hierarchy to have a renderer at child 1 of child 1.
        Renderer SoldierRenderer = NewSoldier.GetChild(1).GetChild(1).GetComponent<Renderer>();
        SoldierRenderer.material = Instantiate<Material>(SoldierRenderer.material); //独立材质

        if (sID > 0)
        {
            soldierScript.sID = sID;
            SoldiersSets.Add(sID, soldierScript);
        }

        NewSoldier.localPosition = Vector3.zero;
        NewSoldier.Translate(0f, 0f, fn_GetSoldierOffsetZ(soldierScript.OrgSoldierType));
        NewSoldier.localEulerAngles = Vector3.zero;

        soldierScript.fn_SetPlayer(this, oppScript);
        soldierScript.TextNumScript = TextNumScript;

        return NewSoldier;
    }

    /// <summary>
    /// posX -1 requests help without a chosen column. Any other value also leaves position-picking
    /// mode.
    /// </summary>
    public void Click_CallForHelp(int posX = -1)
    {
        Debug.Log("CallForHelp  posX:" + posX);

        AVATAR.reqCallForHelp(AVATAR.GetOperateID, posX);
        fn_ActiveCallHelpBtn(false);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);
        fn_SetAnimState(AnimState.InvertAttack);

        if (posX != -1)
            fn_SetCallHelpPosMode(false);
    }

    /// <summary>
    /// Enters column-picking mode for call-for-help: swaps the button pair, clears highlights and
    /// blocks the skill button.
    /// </summary>
    public void Click_CallForHelpPos_On()
    {
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(false);
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(true);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);

        fn_ClearAllShow();
        fn_SetCallHelpPosMode(true);
        SkillButtonScript.fn_ActivateSkillButton(false);
        fn_CallHelpBackShow();

        string DragTip = Localization.Get("IDS_BATTLE_DragCallHelpPos");
        // The drag tip is shown only when the localized text is non-empty and SkillDragText is
        // assigned.
        if (DragTip != string.Empty && SkillDragText != null)
            TutorialBattle.self.shell_Anim_DnyTextShow(SkillDragText, DragTip);
    }

    /// <summary>
    /// Leaves picking mode and restores the normal block highlights and skill button state.
    /// </summary>
    public void Click_CallForHelpPos_Off()
    {
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(true);
        Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(false);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);

        fn_ClearAllShow();
        fn_SetCallHelpPosMode(false);
        fn_CheckSkillButtonable();
        fn_CheckAllBlocksShow();
    }

    public void Click_UseBarrackSpare()
    {
        AVATAR.reqUseBarrackSpare();
        fn_ActiveBarrackSpareBtn(false);
        MainScript.fn_PlaySound(MainScript.Sound_DaDa);
    }

    /// <summary>
    /// Destroys a slot's soldier only when the slot has exactly one child, and only through its
    /// sID. A soldier missing from SoldiersSets is left in place.
    /// </summary>
    public void fn_ClearBarrackSoldiers()
    {
        for (int i = 0; i < 3; i++)
        {
            if (Barrack.GetChild(i).childCount == 1)
            {
                DestroyRemoveSoldierSets(Barrack.GetChild(i).GetChild(0).GetComponent<SoldierScript>().sID); //立即销毁
            }
        }
    }

    /// <summary>
    /// Counts occupied slots, not soldiers: a slot with several children counts once.
    /// </summary>
    int fn_GetBarrackSoldiersCount()
    {
        int SoldierCount = 0;
        for (int i = 0; i < 3; i++)
        {
            if (Barrack.GetChild(i).childCount > 0)
                SoldierCount += 1;
        }

        return SoldierCount;
    }

    /// <summary>
    /// Sets the wait time of every soldier in the same team along its line. An even team index
    /// scans the block's row, an odd one its column. Example: team 3 at (2, 4) checks Blocks[2,
    /// 0..LISTNUM_X - 1].
    /// </summary>
    public void fn_ChangeTeamWaitTime(BlockScript CurBlock, int Value)
    {
        int TeamIndex = CurBlock.soldierScript.Team_Index;
        bool isHorizontal = TeamIndex % 2 == 0; //偶数为横队

        for (int i = 0; i < LISTNUM_X; i++)
        {
            SoldierScript soldier = (isHorizontal ? Blocks[i, CurBlock.Coord_Y] : Blocks[CurBlock.Coord_X, i]).soldierScript;
            if (soldier != null && soldier.Team_Index == TeamIndex)
                soldier.fn_SetWT(Value, true);
        }
    }

    /// <summary>
    /// Only the LISTNUM_Y battle rows are visited. The extra rows added in fn_CreateBattleBlocks
    /// get no round events.
    /// </summary>
    void fn_AllSoldiersRoundEvent_Start()
    {
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript soldier = Blocks[x, y].soldierScript;
                if (soldier != null)
                    soldier.fn_SoldierEvent_RoundStart();
            }
        }
    }

    void fn_AllSoldiersRoundEvent_End()
    {
        for (int y = 0; y < LISTNUM_Y; y++)
        {
            for (int x = 0; x < LISTNUM_X; x++)
            {
                SoldierScript soldier = Blocks[x, y].soldierScript;
                if (soldier != null)
                    soldier.fn_SoldierEvent_RoundEnd();
            }
        }
    }

    /// <summary>
    /// Unknown sIDs are ignored, so calling this twice for the same soldier is harmless.
    /// </summary>
    public void DestroyRemoveSoldierSets(int sID)
    {
        if (SoldiersSets.ContainsKey(sID))
        {
            DestroyImmediate(SoldiersSets[sID].gameObject);
            SoldiersSets.Remove(sID);
        }
    }

    /// <summary>
    /// Destroys every child of each battle block, not only soldiers, and clears the occupant
    /// references. SoldiersSets is not changed here.
    /// </summary>
    public void fn_TempClearAllSoldiers()
    {
        for (int x = 0; x < LISTNUM_X; x++)
        {
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                for (int i = Blocks[x, y].transform.childCount - 1; i >= 0; i--)
                    DestroyImmediate(Blocks[x, y].transform.GetChild(i).gameObject);

                Blocks[x, y].soldierScript = null;
            }
        }
    }

    /// <summary>
    /// Keeps the soldier at (x, y) if its travel distance beats the best so far. The comparison is
    /// strict, so among equal distances the first one stays.
    /// </summary>
    void fn_GetLongestDistance(int x, int y, int x2, int y2, ref float LongDistance, ref SoldierScript FarSoldier)
    {
        float Distance = Vector2.Distance(new Vector2(x, y), new Vector2(x2, y2));
        if (Distance > LongDistance)
        {
            FarSoldier = Blocks[x, y].soldierScript;
            LongDistance = Distance;
        }
    }

    /// <summary>
    /// Advances free soldiers (team 0, not captivated) to the frontmost empty block ahead of them
    /// in their column. Example: a soldier at row 3 with rows 0 and 1 empty moves to row 0. The
    /// wait then covers only the longest move.
    /// </summary>
    public IEnumerator fn_FroutMoveCheck()
    {
        float LongDistance = 0f;
        SoldierScript FarSoldier = null; //移动最远的士兵，用于等待全部移动结束

        for (byte x = 0; x < LISTNUM_X; x++)
        {
            // Row 0 is skipped because nothing can be in front of it.
            for (byte y = 1; y < LISTNUM_Y; y++)
            {
                SoldierScript CurSoldier = Blocks[x, y].soldierScript;
                if (CurSoldier != null && CurSoldier.Team_Index == 0 && CurSoldier.fn_NotFlag_Captivate())
                {
                    for (byte z = 0; z < LISTNUM_Y; z++)
                    {
                        if (Blocks[x, z].soldierScript == null && z < y) //向前补到最近空位
                        {
                            fn_GetLongestDistance(x, y, x, z, ref LongDistance, ref FarSoldier);
                            StartCoroutine(CurSoldier.fn_MoveTo(Blocks[x, z]));
                            break;
                        }
                    }
                }
            }
        }

        if (FarSoldier != null)
        {
            while (FarSoldier.isMoving)
                yield return null;
        }
    }

    /// <summary>
    /// Returns the posID step for moving a team. A horizontal team (even index) moves along itself
    /// when the target shares its row; a vertical team when the X differs. The step is ±1 by X
    /// direction. For PAO moving off its line it is ±6, one row: from (1, 3) to (1, 1) in team 2
    /// this gives -6.
    /// </summary>
    int fn_GetMoveTeamOffsetValue(BlockScript CurBlock, BlockScript DestBlock)
    {
        bool isHorizontal = CurBlock.soldierScript.Team_Index % 2 == 0;
        bool isAlongTeam = isHorizontal ? CurBlock.Coord_Y == DestBlock.Coord_Y : CurBlock.Coord_X != DestBlock.Coord_X;

        int OffsetValue = DestBlock.Coord_X < CurBlock.Coord_X ? -1 : 1;
        if (CurBlock.soldierScript.soldierType == SoldierScript.SoldierType.PAO && !isAlongTeam)
            OffsetValue = DestBlock.Coord_Y < CurBlock.Coord_Y ? -6 : 6;

        return OffsetValue;
    }
}
