/*
 * Runs one player side's share of battle operations: soldier moves, swaps, team moves and team
 * attacks. For a non-player avatar, each plays a hand-gesture animation, then the move or fight.
 * It then waits for server result data stored per operation ID (oID) in shared dictionaries such
 * as WD_TeamWaitTime and WD_FroutOrder_AverageHP, applies it and removes the key. The wait loops
 * poll once per frame, show an error text after each full second without data, and give up if a
 * relogin has started. Also holds 6x6 board lookups by team, a board-versus-data debug check,
 * pick-frame placement, hero buff icon slots and two skill helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System.Linq;

public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// Polls once per frame until WD_TeamWaitTime has an entry for oID, then animates it with
    /// changeTeamWaitTimes and removes the key so the entry is used once. The timer resets after
    /// each full second, so the "WT" error text and log repeat at 1s, 2s, 3s and so on. A relogin
    /// ends the coroutine without applying anything.
    /// </summary>
    public IEnumerator Wait_ChangeTeamWaitTimeData(int oID)
    {
        float delay = 0;
        while (!WD_TeamWaitTime.ContainsKey(oID))
        {
            if (UI.inst.startRelogin)
                yield break;
            delay += Time.deltaTime;
            if (delay >= 1)
            {
                MainScript.fn_ShowErrorText(true, "WT", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到延迟小队回合数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        // The error text is hidden once data is present, whether or not it was ever shown.
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        yield return StartCoroutine(changeTeamWaitTimes(WD_TeamWaitTime[oID]));
        WD_TeamWaitTime.Remove(oID);    //接收数据后 - 移除键
    }

    /// <summary> 移动兵种 </summary>
    /// <param name="sID">本次格子该兵种的ID</param>
    /// <param name="pID">移动的目标索引</param>
    IEnumerator onSoldierMove(int oID, int sID, int destArea, int pID)
    {
        // Does nothing if sID is not a known soldier; pID is a board index that GetXY turns into
        // Blocks coordinates.
        if (SoldiersSets.ContainsKey(sID))
        {
            SoldierScript CurSoldier = SoldiersSets[sID];
            bool isMoveBarrack = false;
            // A soldier whose parent block is tagged BarrackBlock is leaving the barrack; its HP
            // text is switched on and the flag is kept so the spare-button check runs after the
            // move.
            if (CurSoldier.transform.parent.CompareTag("BarrackBlock"))
            {
                CurSoldier.fn_SetSoldierText(true, "HP");
                isMoveBarrack = true;
            }
            CoordXY xy = GetXY(pID);
            // The gesture coroutine runs concurrently; only the zoom wait is awaited before the
            // soldier starts moving.
            if (!AVATAR.isPlayer())
            {// 多人 - 相关手势操作
                StartCoroutine(MainScript.IE_HandMotion(CurSoldier.transform.parent.position, Blocks[xy.x, xy.y].transform.position));
                yield return StartCoroutine(MainScript.Wait_HandZoomTime());
            }
            yield return StartCoroutine(CurSoldier.fn_MoveTo(Blocks[xy.x, xy.y]));
            // New team data is checked only after the move animation has finished.
            yield return StartCoroutine(Wait_CheckNewTeamData(oID));
            if (isMoveBarrack)
            {
                // Once no soldiers remain in the barrack, the spare button is enabled.
                if (fn_GetBarrackSoldiersCount() == 0)
                {
                    fn_ActiveBarrackSpareBtn(true);
                }
            }
        }
    }

    /// <summary>
    /// Swaps two soldiers. Both destination blocks are read from the soldiers' current parents
    /// before either move starts, so each goes to the other's original block. Nothing happens
    /// unless both IDs are known.
    /// </summary>
    IEnumerator onSoldiersWarp(int oID, int sID1, int sID2)
    {
        if (SoldiersSets.ContainsKey(sID1) && SoldiersSets.ContainsKey(sID2))
        {
            BlockScript Dest1 = SoldiersSets[sID1].transform.parent.GetComponent<BlockScript>();
            BlockScript Dest2 = SoldiersSets[sID2].transform.parent.GetComponent<BlockScript>();
            if (!AVATAR.isPlayer())
            {// 多人 - 相关手势操作
                StartCoroutine(MainScript.IE_HandMotion(Dest1.transform.position, Dest2.transform.position));
                yield return StartCoroutine(MainScript.Wait_HandZoomTime());
            }
            // The first move is started without waiting; only the second move is awaited before
            // the team data check.
            StartCoroutine	(SoldiersSets[sID1].fn_MoveTo(Dest2));
            yield return StartCoroutine(SoldiersSets[sID2].fn_MoveTo(Dest1));
            yield return StartCoroutine(Wait_CheckNewTeamData(oID));
        }
    }
	
    /// <summary> 整体移动 </summary>
    /// <param name="teamID">小队ID</param>
	/// <param name="offsetValue">位移值</param>
    IEnumerator onTeamMove(int oID, int teamID, int offsetValue)
    {
        // fn_GetTeamBlock gives the first block of the team in row-major order; if the team has no
        // soldier on the board, nothing happens.
        BlockScript CurBlock = fn_GetTeamBlock(teamID);
        if (CurBlock)
        {
            // Both checks run on the source block before the move, so pending HP changes apply to
            // the team as it stands.
            Check_BreakPromise_XC(CurBlock);
            Check_DecHp_Lao(CurBlock);
            // The destination is the found block's board index plus offsetValue, converted back by
            // GetXY; the result must fall inside Blocks.
            CoordXY xy = GetXY(GetID(CurBlock.Coord_X, CurBlock.Coord_Y) + offsetValue);
            BlockScript DestBlock = Blocks[xy.x, xy.y];
            if (!AVATAR.isPlayer())
            {// 多人 - 相关手势操作
                StartCoroutine(MainScript.IE_HandMotion(CurBlock.transform.position, DestBlock.transform.position));
                yield return StartCoroutine(MainScript.Wait_HandZoomTime());
            }
            yield return StartCoroutine(fn_TeamMove(CurBlock, DestBlock));
            // Wait-time data is awaited before new team data, in that order.
            yield return StartCoroutine(Wait_ChangeTeamWaitTimeData(oID));
            yield return StartCoroutine(Wait_CheckNewTeamData(oID));
        }
    }
	
	
	
	/// <summary> 整体攻击 </summary>
	/// <param name="teamID">小队teamID</param>
	/// <param name="pickID">小队的ID位置</param>
	/// <param name="dPosID">目标的ID位置</param>
	IEnumerator onTeamAttack(int oID, int teamID, int pickID, int dPosID, Dictionary<int, Dictionary<int,List<Dictionary<string, int>>>> FightList)
	{
		// pickID indexes this side's Blocks while dPosID indexes oppBlocks, the opponent's grid.
		CoordXY curCrd = GetXY(pickID);
		BlockScript CurBlock = Blocks[curCrd.x, curCrd.y];
		Debug.Log("-----------------onTeamAttack-------------------  CurBlock:" + CurBlock);
		if (CurBlock)
		{
			Check_DecHp_Lao(CurBlock);
			yield return null;
			CoordXY oppCrd = GetXY(dPosID);
			BlockScript DestBlock = oppBlocks[oppCrd.x, oppCrd.y];
			SoldierScript.SoldierType CheckType = CurBlock.soldierScript.soldierType;
			// MA soldiers highlight target blocks using Ma_JumpGap; the same type check later
			// clears them with fn_ClearBlocksShow(2).
			if (CheckType == SoldierScript.SoldierType.MA)
				fn_ShowMaAttackBlock(DestBlock, CurBlock.soldierScript.Ma_JumpGap);
			
			if (!AVATAR.isPlayer())
			{// 多人 - 相关手势操作
				// With the battle camera off, the gesture runs alongside and only the zoom wait is
				// awaited; with it on, the whole gesture is awaited instead.
				if (!MainScript.isShowBattleCamera)
				{// 动画未开启
					StartCoroutine(MainScript.IE_HandMotion(CurBlock.transform.position, DestBlock.transform.position));
					yield return StartCoroutine(MainScript.Wait_HandZoomTime());
				} else {// 动画开启
					yield return StartCoroutine(MainScript.IE_HandMotion(CurBlock.transform.position, DestBlock.transform.position));
				}
			}
			Debug.Log("开打了");
			yield return StartCoroutine(Sub_TeamAttacking(CurBlock, DestBlock, FightList));
			Debug.Log("onTeamAttack完成：" + Time.time);
			if (CheckType == SoldierScript.SoldierType.MA)
				fn_ClearBlocksShow(2);
			bool isFarSoldier = false;
			Debug.Log("isShowBattleCamera:" + MainScript.isShowBattleCamera + "  CheckType:" + CheckType);
			// GONG and PAO count as far soldiers: they also consume team wait-time data, and the
			// review pause is 0.5s instead of 0.3s.
			if (CheckType == SoldierScript.SoldierType.GONG || CheckType == SoldierScript.SoldierType.PAO)
			{
				isFarSoldier = true;
				yield return StartCoroutine(Wait_ChangeTeamWaitTimeData(oID));
			}
			if (MainScript.isShowBattleCamera)
				yield return StartCoroutine(IE_WaitReview(isFarSoldier));
			// Post-attack syncs run strictly in this order: hero HP, the opponent's front order
			// and average HP, hero Pw, then hero Fc, each waiting for oID's data.
			yield return StartCoroutine(Wait_SyncHeroHp(oID));
			yield return StartCoroutine(oppScript.Wait_FroutOrder_AverageHP(oID));
			yield return StartCoroutine(Wait_SyncHeroPw(oID));
			yield return StartCoroutine(Wait_SyncHeroFc(oID));
			
			// 下一信号操作之前   -  所有的 onTeamAttack后的场景表现 可以放在这里
			fn_AttackAfter();
			// 士气大爆发
			Debug.Log("执行士气攻击  ForceValue：" + ForceValue + "  isHasForceAbility:" + isHasForceAbility);
			// The burst fires only when the ability is present and ForceValue equals Force_Max
			// exactly.
			if (isHasForceAbility && ForceValue == Force_Max)
			{
				yield return IE_ForceHero(0.6f);
				// The follow-up syncs use the avatar's current operate ID instead of oID.
				// Non-robot avatars then advance it by 2.
				int curOID = AVATAR.GetOperateID;
				Debug.Log(">curOID:" + curOID);
				yield return StartCoroutine(Wait_SyncHeroHp(curOID));
				yield return StartCoroutine(Wait_SyncHeroFc(curOID));
				if (!AVATAR.fn_isRobot())
					AVATAR.AddOperateID(2);
				yield return new WaitForSeconds(0.4f);
			}
			// The opponent's after-attack skills run before this side's.
			yield return StartCoroutine(oppScript.SkillScript.fn_AttackAffter_Skill());
			yield return StartCoroutine(SkillScript.fn_AttackAffter_Skill());
			yield return StartCoroutine(Wait_CheckNewTeamData(oID));
			// The tutorial result shows only when spaceType is 4, this is not player 1, and no
			// action points are left.
			if (spaceType == 4 && !fn_isPlayer1() && ActionPoints == 0)
				TutorialBattle.self.fn_ShowNoviceResult();
			// isAttackDone is set only when the picked block existed; an empty pick block leaves
			// it unchanged.
			isAttackDone = true;
		}
	}
	
	/////--------新神话者发动脉冲-------↓直接攻击
	public IEnumerator IE_ForceHero(float delay)
	{
		// Fly-point effect, attack animation, then the wave. It is started without waiting; after
		// delay seconds the sound plays and the opponent's beat-back is awaited. The position
		// reset is started and not awaited.
		yield return StartCoroutine(MainScript.IE_ShowForceFlyPoint(this));
		fn_SetAnimState(AnimState.InvertAttack);
		Debug.Log(AVATAR.avatarName + "  准备发波");
		StartCoroutine(MainScript.IE_StartForceWave(this));
		yield return new WaitForSeconds(delay);
		MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillYin);
		yield return StartCoroutine(oppScript.IE_HeroBeatBack());
		yield return new WaitForSeconds(.1f);
		StartCoroutine(oppScript.IE_ResetOppPos());
	}
	
	IEnumerator IE_WaitReview(bool isFarSoldier)
    {
        // Closes the battle view after a short pause: 0.5s for far soldiers, 0.3s otherwise.
        float delay = isFarSoldier ? .5f : .3f;
		yield return new WaitForSeconds(delay);
		fn_BattleView(false, null);
	}
    /// <summary> 死兆星支援 </summary>
    IEnumerator IE_CallForHelp(int oID, List<object> SoldierList)
    {
        // Order: hint text, hero HP sync, random soldiers added, then the new team data check,
        // which must come last.
        shell_ShowSmallText("CallHelp", 0);
        /////同步英雄血量
        yield return StartCoroutine(Wait_SyncHeroHp(oID));
        //本人
        yield return StartCoroutine(IE_AddRandomSoldier(SoldierList));
        //本人数据检查 ！！放在最后！！
        yield return StartCoroutine(Wait_CheckNewTeamData(oID));
        Debug.Log("----------IE_CallForHelp-------------");
        // Only player 1 refreshes activation, block highlights and skill buttons.
        if (!fn_isPlayer1())
            yield break;
        fn_CheckActiveAll();
		
    }
    /// <summary>
    /// Refreshes activation state, all block highlights and skill button availability, in that
    /// order.
    /// </summary>
    public void fn_CheckActiveAll()
    {
        fn_CheckActiveOn();
        fn_CheckAllBlocksShow();
        fn_CheckSkillButtonable();
    }
	
    #region 预检查阵亡兵种 - 进入受击兵种（HP:]0)
	
	/// <summary> 预检查兵种死亡 - 一个进入受击的兵   ------“断魂枪预检查死亡”
	/// </summary>
	/// <param name="CurSoldierID">目标兵ID</param>
	public IEnumerator Wait_CheckPreDestroy(int oID, int CurSoldierID)
	{
        // Waits like the other loops but only logs, without error text. It leaves the entry in
        // place, so Wait_FroutOrder_AverageHP can still consume and remove it.
        float delay = 0;
        while (!WD_FroutOrder_AverageHP.ContainsKey(oID))
		{
            if (UI.inst.startRelogin)
                yield break;
			delay += Time.deltaTime;
			if (delay >= 1)
			{
				Debug.Log(AVATAR.avatarName + "  还没收到检查HP销毁数据");
				delay = 0;
			}
			yield return null;
		}
        // Element 0 maps soldier ID to new HP; a 0 for CurSoldierID hides that soldier early,
        // before the full result is applied.
        foreach (KeyValuePair<int, int> info in WD_FroutOrder_AverageHP[oID][0])
        {
            if (info.Key == CurSoldierID && info.Value == 0)
            {
                SoldiersSets[info.Key].gameObject.SetActive(false);
                break;
            }
        }
	}
	
    /// <summary>
    /// Element 0 of the oID entry maps soldier ID to new HP, and element 1 maps soldier ID to
    /// target block index.
    /// </summary>
    public IEnumerator Wait_FroutOrder_AverageHP(int oID)
	{
        //等待战场兵种的变线/HP/死亡数据
        Debug.Log(AVATAR.avatarName + "  受击排序与平均血量 - oID:" + oID);
        float delay = 0;
        while (!WD_FroutOrder_AverageHP.ContainsKey(oID))
		{
            if (UI.inst.startRelogin)
                yield break;
			delay += Time.deltaTime;
			if (delay >= 1)
			{
				MainScript.fn_ShowErrorText(true, "PJ", oID);
				Debug.Log(AVATAR.avatarName + "  还没收到平均HP数据 oID:" + oID);
				delay = 0;
			}
			yield return null;
		}
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        // HP averaging and destruction are applied before the forward moves, so dead soldiers are
        // out of SoldiersSets-based checks when moves run.
        if (WD_FroutOrder_AverageHP[oID][0].Count > 0)
            fn_AverageHP_Destroy(WD_FroutOrder_AverageHP[oID][0]);
        if (WD_FroutOrder_AverageHP[oID][1].Count > 0)
        {
			Debug.Log(AVATAR.avatarName + "  向前移动数：" + WD_FroutOrder_AverageHP[oID][1].Count);
            yield return StartCoroutine(fn_FroutOrder(WD_FroutOrder_AverageHP[oID][1]));
		}
        // The key is removed only after the forward moves have finished.
        WD_FroutOrder_AverageHP.Remove(oID);
		Debug.Log("成功移除FroutOrder_AverageHP的oID：" + oID + "  ContainsKey:" + WD_FroutOrder_AverageHP.ContainsKey(oID));
	}
    /// <summary> 血量平均销毁 </summary>
    private void fn_AverageHP_Destroy(Dictionary<int, int> HpDataList)
    {
		Debug.Log(AVATAR.avatarName + "  开始平均血量或销毁小队：");
        // Groups the transforms of surviving soldiers by Team_Index so each team gets one regroup
        // animation.
        Dictionary<int, List<Transform>> ShakeList = new Dictionary<int, List<Transform>>();    //统计的小队兵数量
        foreach (KeyValuePair<int, int> HpInfo in HpDataList)
        {
            if(!SoldiersSets.ContainsKey(HpInfo.Key))   //解决第一次打‘乌龟’受击时报错‘KeyNotFoundException: The given key was not present in the dictionary.PlayerScript.fn_AverageHP_Destroy'
                continue;
			SoldierScript CurSoldierSc = SoldiersSets[HpInfo.Key];
			int NewHP = HpInfo.Value;
			if (NewHP != 0)
			{
                if (CurSoldierSc == null)   //防止在ICE线下前3行被销毁
                    continue;
                // fn_UpdateHP receives the difference, e.g. current HP 30 and new HP 45 gives +15.
                CurSoldierSc.fn_UpdateHP(NewHP - CurSoldierSc.HitPoint, Localization.Get("IDS_BATTLE_Regroup"));
                if (!ShakeList.ContainsKey(CurSoldierSc.Team_Index))
                {
                    ShakeList.Add(CurSoldierSc.Team_Index, new List<Transform>());
                    ShakeList[CurSoldierSc.Team_Index].Add(CurSoldierSc.transform);
                }
                else
                    ShakeList[CurSoldierSc.Team_Index].Add(CurSoldierSc.transform);
            }
            else
                CurSoldierSc.fn_DestroySelf(SoldierScript.PowerAddTo.Both);
		}
        // Each team's regroup animation starts at once, and the teams run concurrently.
        foreach (KeyValuePair<int, List<Transform>> shakeInfo in ShakeList)
            StartCoroutine(fn_AverageHpMove(shakeInfo.Value));
    }

    private IEnumerator fn_AverageHpMove(List<Transform> Soldiers)
    {
        // Going from the last soldier to the first, a copy spawned from Soldiers[0] flies to each
        // soldier, 0.15s apart. With three soldiers, the targets are indices 2, 1, 0 at 0s, 0.15s
        // and 0.3s; the last copy targets Soldiers[0]'s own position.
        int id = Soldiers.Count - 1;
        for (int i = id; i >= 0; i--)
        {
            StartCoroutine(fn_SubSoldierMove(Soldiers[0], Soldiers[i].position, 6));
            yield return new WaitForSeconds(0.15f);//道兵动画
        }
    }
    public IEnumerator fn_SubSoldierMove(Transform LastSoldier, Vector3 DestPos, float Speed)
    {
        // Clones child 1 of the soldier at its current pose and sets its animator State to 1. It
        // moves the clone toward DestPos at Speed units per second until within 0.2, then destroys
        // it.
        Transform OrgSoldier = LastSoldier.GetChild(1);
        Transform SubSoldier = Instantiate(OrgSoldier, OrgSoldier.position, OrgSoldier.rotation) as Transform;
        SubSoldier.GetComponent<Animator>().SetInteger("State", 1);
        while (Mathf.Abs(Vector3.Distance(SubSoldier.position, DestPos)) > 0.2f)
        {
            SubSoldier.position = Vector3.MoveTowards(SubSoldier.position, DestPos, Time.deltaTime * Speed);
            yield return null;
        }
        Destroy(SubSoldier.gameObject);
    }
    
    /// <summary>
    /// 向前排序
    /// </summary>
    private IEnumerator fn_FroutOrder(Dictionary<int, int> MovePosList)
    {
		Debug.Log("敌方排序量：" + MovePosList.Count);
        // Starts every move at once. fn_GetLongestDistance keeps the largest distance and its
        // soldier through the ref arguments, and the coroutine then waits only on that soldier's
        // isMoving. Entries for soldiers no longer in SoldiersSets, or not on a block, are
        // skipped.
        float LongDistance = 0;
		SoldierScript FarSoldier = null;
        foreach (KeyValuePair<int, int> info in MovePosList)
        {
            if (!SoldiersSets.ContainsKey(info.Key))    //如果已经被判定死亡=>则直接遍历下一个
                continue;
            SoldierScript CurSoldier = SoldiersSets[info.Key];
			BlockScript CurBlock = CurSoldier.transform.parent.GetComponent<BlockScript>();
            if (CurBlock)
            {
                int blockID = info.Value;
                CoordXY crd = GetXY(blockID);
                fn_GetLongestDistance(CurBlock.Coord_X, CurBlock.Coord_Y, crd.x, crd.y, ref LongDistance, ref FarSoldier);
                StartCoroutine(CurSoldier.fn_MoveTo(Blocks[crd.x, crd.y]));
            }
        }
		//重置Order
		if (FarSoldier != null)
		{
			// If no soldier moved, FarSoldier stays null and the coroutine ends at once.
			while(FarSoldier.isMoving)
				yield return null;
		}
	}
    #endregion
    /// <summary>
    /// For each team entry, the 36 blocks are scanned row by row, with x = i % 6 and y = i / 6 (i =
    /// 14 gives x 2, y 2). Only the first block of the team is updated, followed by a 0.15s pause.
    /// A team not found gets no update and no pause. Both values must be boxed ints for the casts.
    /// </summary>
    public IEnumerator changeTeamWaitTimes(List<object> TeamWaitNumber)
    {
        foreach (Dictionary<string, object> teamInfo in TeamWaitNumber)
        {
            int tID = (int)teamInfo["teamID"];
            int wt = (int)teamInfo["waitingTimes"];
            for (int i = 0; i < 36; i++)
            {
                int x = i % 6;
                int y = i / 6;
                SoldierScript CurSoldier = Blocks[x, y].soldierScript;
                if (CurSoldier && CurSoldier.Team_Index == tID)
                {
                    fn_ChangeTeamWaitTime(Blocks[x, y], wt);
                    yield return new WaitForSeconds(0.15f);
                    break;
                }
            }
        }
    }

    /// <summary> 按队ID查找 </summary>
    public BlockScript fn_GetTeamBlock(int teamID)
    {
        // Scans row by row and returns the first block whose soldier has this team index, or null.
        for (int y = 0; y < 6; y++)
        {
            for (int x = 0; x < 6; x++)
            {
                SoldierScript CurSoldier = Blocks[x, y].soldierScript;
                if (CurSoldier && CurSoldier.Team_Index == teamID)
                    return Blocks[x, y];
            }
        }
        return null;
    }

    /// <summary> 返回当前小队的兵种 - 依据当前阵型存放 </summary>
    public List<SoldierScript> fn_GetTeamSoldiers(int TeamNum)
    {
        List<SoldierScript> RefSoldiersList = new List<SoldierScript>();
        // Even team numbers are laid out along a row, odd ones along a column. The first slfBlocks
        // entry holding the team picks the line. Team soldiers on that line are then collected
        // from Blocks in order of position 0 to 5.
        bool isRowTeam = (TeamNum % 2 == 0) ? true : false;
        for (int i = 0; i < 36; i++)
        {
            BlockScript CuttBlock = slfBlocks[i];
            SoldierScript CuttSoldier = CuttBlock.soldierScript;
            if (!CuttSoldier || CuttSoldier.Team_Index != TeamNum)
                continue;
            int groupLine = isRowTeam ? CuttBlock.Coord_Y : CuttBlock.Coord_X;
            for (byte j = 0; j < 6; j++)
            {
                SoldierScript SoldierSc = isRowTeam ? Blocks[j, groupLine].soldierScript : Blocks[groupLine, j].soldierScript;
                if (SoldierSc && SoldierSc.Team_Index == TeamNum)    //myTeam
                    RefSoldiersList.Add(SoldierSc);
            }
            // Only the first matching block is used; the rest of slfBlocks is not scanned.
            break;
        }
        return RefSoldiersList;
    }

    #region 数据验证/错误检查

    public void AddBlocksInfo(int oID, List<object> infos)
    {
        // A duplicate oID is only logged; Dictionary.Add then throws because the key exists.
        if (WD_BlocksResultData.ContainsKey(oID))
            Debug.Log("oID重复：" + oID);
        WD_BlocksResultData.Add(oID, infos); 
    }

    private void ErrorCheck_BlocksResult(int oID)
    {
        if (WD_BlocksResultData.ContainsKey(oID))
        {
            // Maps block index to soldier ID from the server data; two entries with the same
            // blockID would make Add throw.
            Dictionary<int, int> LocalBlocks = new Dictionary<int, int>();
            foreach (Dictionary<string, object> info in WD_BlocksResultData[oID])
            {
                LocalBlocks.Add((int)info["blockID"], (int)info["soldierID"]);
            }

            //物理位置排查：
            for (int i = 0; i < 6; i++)
            {
                // Row i, column j corresponds to block index i*6 + j, so j 2 and i 3 is index 20.
                string lintStr = "第" + i + "排：";
                for (int j = 0; j < 6; j++)
                {
                    SoldierScript CurSoldier = Blocks[j, i].soldierScript;
                    if (CurSoldier)
                    {
                        // An occupied block must exist in the data with the same sID; otherwise
                        // ErrorCount grows. Empty blocks are not compared with the data.
                        if (LocalBlocks.ContainsKey(i * 6 + j) && CurSoldier.sID == LocalBlocks[i * 6 + j])
                        {
                            lintStr += "  " + CurSoldier.soldierType + CurSoldier.sID + "  ";
                        }
                        else
                        {
                            ErrorCount++;
                            lintStr += "  错误: x " + j + "  sID:" + CurSoldier.sID;
                            Debug.LogWarning("Error 错误结果： 当前块：" + j + " " + i + " 战场兵" + CurSoldier.sID + "  数据兵：" +
                            (LocalBlocks.ContainsKey(i * 6 + j) ? LocalBlocks[i * 6 + j].ToString() : "None"));
                        }
                    }
                    else
                        lintStr += "         ";
                }
                Debug.Log(lintStr);
            }
            // The data for oID is removed after one check.
            WD_BlocksResultData.Remove(oID);
        }
    }

    void OnGUI()
    {
        // Once any mismatch was counted, a red ERROR counter is drawn every GUI pass; nothing here
        // resets it.
        if (ErrorCount > 0)
        {
            GUIStyle MyFont = new GUIStyle();
            MyFont.fontSize = 60;
            MyFont.normal.textColor = Color.red;
            GUI.color = Color.red;
            GUI.Label(new Rect(10, 30, 300, 200), "ERROR: " + ErrorCount, MyFont);
        }
    }

    #endregion

    #region 显示操控区域

    private void fn_InitPickFrame()
    {
        // Finds the row and column frame children, then hides the frame.
        PickFrame_Row = PickFrame.FindChild("PickFrame_Row");
        PickFrame_Column = PickFrame.FindChild("PickFrame_Column");
        fn_SetPickFrameShow(0, null);
    }

    /// <summary>
    /// Mode 0 hides the frame. Mode 1 shows one cell at Block. Mode 2 stretches the row bar over 6
    /// cells and the column bar over 7, centred on the board. Block must be non-null for any
    /// non-zero mode, and other modes place the frame but leave the children unchanged.
    /// </summary>
    public void fn_SetPickFrameShow(int PickMode = 0, BlockScript Block = null)
    {
        if (PickMode == 0)
        {
            fn_ChangeDragArrowColor(false);
            PickFrame.gameObject.SetActive(false);
        }
        else
        {
            fn_ChangeDragArrowColor(true);
            PickFrame.gameObject.SetActive(true);
            PickFrame.position = Block.transform.position;
            PickFrame.eulerAngles = Block.transform.eulerAngles;
            if (PickMode == 1)
            {
                PickFrame_Row.localScale = Vector3.one;
                PickFrame_Column.localScale = Vector3.one;
                PickFrame_Row.localPosition = Vector3.zero;
                PickFrame_Column.localPosition = Vector3.zero;
            }
            else if (PickMode == 2)
            {
                PickFrame_Row.localScale = new Vector3(1, 1, 6);
                PickFrame_Column.localScale = new Vector3(1, 1, 7);
                // For Coord_X 0 the row bar shifts 2.5 cells, so a 6-long bar spans the whole row.
                PickFrame_Row.localPosition = Vector3.right * (2.5f - Block.Coord_X);
                PickFrame_Column.localPosition = Vector3.forward * (Block.Coord_Y - 3);
            }
        }
    }
	
    /// <summary> 改变界域指示 - 改变行列方向 </summary>
    /// <param name="TeamHV">TeamHV-true:行;TeamHV-false:列</param>
    /// <param name="TeamLenght">小队长度</param> 
    public void fn_SetPickFrameShow_HV(BlockScript Pick2Block, bool TeamHV, int TeamLenght, int PickIndex)
    {
        PickFrame.gameObject.SetActive(true);
        PickFrame.position = Pick2Block.transform.position;
        PickFrame.eulerAngles = Pick2Block.transform.eulerAngles;
		
        Vector3 v3;
        if (TeamHV)
        {
            // With TeamLenght 3 and PickIndex 0, the offset is (3-1)/2 - 0 = 1 cell, so the bar
            // covers the team with the picked block at one end.
            v3 = Vector3.right * ((TeamLenght - 1) / 2.0f - PickIndex);
            PickFrame_Column.localPosition = PickFrame_Row.localPosition = v3;
            PickFrame_Row.localScale = new Vector3(1, 1, TeamLenght);
            PickFrame_Column.localScale = new Vector3(TeamLenght, 1, 1);
        }
        else
        {
            // The column case uses the opposite sign, e.g. length 3 and PickIndex 0 gives -1
            // forward.
            v3 = Vector3.forward * (PickIndex - (TeamLenght - 1) / 2.0f);
            PickFrame_Row.localPosition = PickFrame_Column.localPosition = v3;
            PickFrame_Column.localScale = new Vector3(1, 1, TeamLenght);
            PickFrame_Row.localScale = new Vector3(TeamLenght, 1, 1);
        }
        fn_ChangeDragArrowColor(true);
    }

    /// <summary> 与集合排列有区别，专门给炮兵设定的特别函数 </summary>
    /// <param name="Pick1Block">前方目标</param>
    /// <param name="Pick2Block">正方向目标</param>
    private void fn_SetPickFrameShow_PaoH(BlockScript Pick1Block, BlockScript Pick2Block)
    {
        fn_ChangeDragArrowColor(true);
        PickFrame.gameObject.SetActive(true);
        int TeamNum = Pick1Block.soldierScript.Team_Index;
        bool isRowTeam = (TeamNum % 2 == 0) ? true : false;
        // fn_GetTeamRange narrows min and max along the team's line; starting at 5 and 0 lets any
        // found index replace them.
        int TeamRowmin = 5, TeamRowmax = 0;   //由于for循环放到了函数外部，就不需要像以前那样初始化很大与很小了
        if (isRowTeam)  //横行
            fn_GetTeamRange(true, Pick1Block.Coord_Y, TeamNum, ref TeamRowmin, ref TeamRowmax);
        else
            fn_GetTeamRange(false, Pick1Block.Coord_X, TeamNum, ref TeamRowmin, ref TeamRowmax);

        // With min 1 and max 3, the length is 3 and GraveOffset is 1, so the frame is centred on
        // the three cells.
        int TeamLenght = TeamRowmax - TeamRowmin + 1;
        float GraveOffset = (TeamRowmax - TeamRowmin) / 2.0f;
        PickFrame.eulerAngles = Pick2Block.transform.eulerAngles;

        Vector3 v3;
        if (isRowTeam)  //横行
        {
            // Row teams anchor at oppBlocks[5 - TeamRowmin, Pick2Block.Coord_Y], which mirrors the
            // x index onto the opponent's grid.
            PickFrame.position = oppBlocks[5 - TeamRowmin, Pick2Block.Coord_Y].transform.position;
            v3 = Vector3.right * (-GraveOffset);
            PickFrame_Column.localPosition = PickFrame_Row.localPosition = v3;
            PickFrame_Row.localScale = new Vector3(1, 1, TeamLenght);
            PickFrame_Column.localScale = new Vector3(TeamLenght, 1, 1);
        }
        else //竖列
        {
            PickFrame.position = Pick2Block.transform.position;
            v3 = Vector3.forward * -GraveOffset;
            PickFrame_Column.localPosition = PickFrame_Row.localPosition = v3;
            PickFrame_Row.localScale = new Vector3(TeamLenght, 1, 1);
            PickFrame_Column.localScale = new Vector3(1, 1, TeamLenght);
        }
    }
    #endregion

    public bool fn_TestLimitSoldierLV(SoldierScript soldier)
    {
        // True when the soldier's class, taken as an int, is at or below SkillLimitSoldierLV.
        return (int)soldier.soldierClass <= SkillLimitSoldierLV;
    }

    #region HeroConnect Buffer


    /// <summary> BufferIndex - 来自身上Buff.cs </summary>
    public void fn_AddBuffer(int BuffIndex, int InitNum)
    {
        // Returns once BufferCount exceeds 3, so icons fill slots 0 to 3 at most.
        if (BufferCount > 3)
            return;
        Transform Buffer = Instantiate(MainScript.Ref_HeroBufferIcon);
        Buffer.gameObject.SetActive(true);
        // The count label is shown only for a positive InitNum.
        if (InitNum > 0)
        {
            TextMesh BuffNum = Buffer.GetChild(0).GetComponent<TextMesh>();
            BuffNum.gameObject.SetActive(true);
            BuffNum.text = InitNum.ToString();
        }
        Buffer.parent = HeroTrans;
        bool isPlayer1 = name.Equals("Player1");
        // Player1 icons run toward +x from the left base, while others run toward -x. Each is
        // offset by its own x scale times its slot number.
        Vector3 InitPos = isPlayer1 ? new Vector3(-0.32f, 1.5f, -.15f) : new Vector3(0.32f, 1.5f, 1.2f);
        float XOffset = Buffer.localScale.x * BufferCount * (isPlayer1 ? 1 : -1);
        Buffer.localPosition = InitPos + new Vector3(XOffset, 0, 0);
        // The texture is the icon's identity: removal and count updates find an icon by comparing
        // against BufferIcon[BuffIndex].texture.
        Buffer.GetComponent<MeshRenderer>().material.mainTexture = MainScript.BufferIcon[BuffIndex].texture;
        HeroBuffers[BufferCount] = Buffer;
        BufferCount++;

    }

    /// <summary> BufferIndex - 来自身上Buff.cs </summary>
    public void fn_RemoveBuffer(int BuffIndex)
    {
        Debug.Log("移除buffID:" + BuffIndex );
        int delBufferID = -1;
        // Destroys the first icon whose texture matches, then closes the gap. Each later icon
        // moves down one slot and shifts by minus its x scale.
        for (int i = 0; i < HeroBuffers.Length; i++)
        {
            if (HeroBuffers[i] != null && HeroBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture)
            {
                Destroy(HeroBuffers[i].gameObject);
                HeroBuffers[i] = null;
                BufferCount--;
                delBufferID = i;
                break;
            }
        }
        if (delBufferID < 0)
            return;

        for (int i = delBufferID; i < HeroBuffers.Length; i++)
        {
            // Slot 3 is the last; the shift stops at the first empty slot.
            if (i + 1 < 4 &&  HeroBuffers[i+1])
            {
                Transform CurBuffer = HeroBuffers[i + 1];
                CurBuffer.localPosition += new Vector3(-CurBuffer.localScale.x, 0, 0);
                HeroBuffers[i] = CurBuffer;
                HeroBuffers[i + 1] = null;
            }
            else
                break;
        }
    }

    /// <summary> 来自身上Buff.cs </summary>
    public void fn_SetBufferNum(int BuffIndex, int Num)
    {
        // Updates the label of the first icon with the matching texture; nothing happens if none
        // matches.
        for (int i = 0; i < HeroBuffers.Length; i++)
        {
            if (HeroBuffers[i] != null && HeroBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture)
            {
                TextMesh BuffNum = HeroBuffers[i].GetChild(0).GetComponent<TextMesh>();
                BuffNum.text = Num.ToString();
                break;
            }
        }
    }

    /// <summary>
    /// Destroys every icon and resets the count so the next icon goes to slot 0.
    /// </summary>
    public void fn_RemoveAllBuffer()
    {
        for (int i = 0; i < HeroBuffers.Length; i++)
        {
            if (HeroBuffers[i] != null)
                Destroy(HeroBuffers[i].gameObject);
        }
        BufferCount = 0;
    }

    #endregion

    #region Chengfeng 程锋 Skill

    public void skl_CancelLockSlot()
    {
        // Resets the first three barrack children to the NORMAL display state.
        for (int i = 0; i < 3; i++)
            Barrack.GetChild(i).GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
    }

    /// <summary>
    /// Linear search of PowerBowArray for the team number, comparing each element cast to int.
    /// </summary>
    public bool skl_FindUsedPowerBow(int TeamNum)
    {
        bool isHaveSuper = false;
        for (int i = 0; i < PowerBowArray.Count; i++)
        {
            if ((int)PowerBowArray[i] == TeamNum)
            {
                isHaveSuper = true;
                break;
            }
        }
        return isHaveSuper;
    }

    public void skl_AddToPowerBowArray(int TeamNum)
    {
        // A team is added once; on first add, every soldier that fn_GetTeamSoldiers finds for it
        // gets skl_SuperBow.
        if (PowerBowArray.Contains(TeamNum))
            return;
        PowerBowArray.Add(TeamNum);
        List<SoldierScript> TeamList = fn_GetTeamSoldiers(TeamNum);
        foreach (SoldierScript soldier in TeamList)
        {
            soldier.skl_SuperBow();
        }
    }
    #endregion
    
    #region Mowenchen 磨文辰 Skill

    /// <summary> 当遇上来自敌方的 磨文辰 技能时，添加  </summary>
    public void fn_AddSave_Lao (int sID, int decHp)
    {
        // Only the first value for each sID is kept; later calls for that soldier are ignored.
        if(DecHpDict_Lao.ContainsKey(sID))
            return;
        DecHpDict_Lao.Add(sID, decHp);
    }

    private void Check_DecHp_Lao(BlockScript Pick1Script)
    {
        // Nothing happens if no entries are stored or the block has no soldier. Each recorded
        // soldier still in SoldiersSets and on the block's team gets the stored HP, set through
        // the delta and fn_SetHP, plus a weaken shockwave. Entries are not removed here.
        if (DecHpDict_Lao.Count == 0 || Pick1Script == null || Pick1Script.soldierScript == null)
            return;
        int teamID = Pick1Script.soldierScript.Team_Index;
        Debug.Log("DecHpDict_Lao:" + DecHpDict_Lao.Count + "  teamID:" + teamID);
        foreach (KeyValuePair<int, int> info in DecHpDict_Lao)
        {
			if(!SoldiersSets.ContainsKey(info.Key))
				continue;
			SoldierScript Target = SoldiersSets[info.Key];
			if (Target.Team_Index == teamID)
			{
				Target.fn_UpdateHP(info.Value - Target.HitPoint, string.Empty);
				Target.fn_SetHP(info.Value);
				StartCoroutine(Target.IE_Shockwave(SoldierScript.ShockColor.Weaken));
			}
        }
    }


    #endregion


}
