/*
 * Lets the player choose a team that can still take this buff and sends its team index. The
 * server's round count is then applied to each soldier of that team through skl_UseYMJR. A second
 * result path, fn_SkillOut_More, rebuilds a team: it removes every current member, creates new
 * soldiers from soldiersList at the given block positions, tags them with the team index and draws
 * the team's link line again. fn_SetRelogin reapplies the per-soldier buff from saved sID and
 * round pairs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	巫靈兵法之33　
//	ID:[NB02W20472]
//	名前:[楚莊王]
//	能力:[令指定隊 指揮力X1  該隊士兵數-1  該隊攻撃力再X3]

//	技能5　\n楚莊王\n將大將of某兵　指揮力1上昇 兵數減1 該兵戰鬥力X3

//	效果　指定的兵　戰鬥力X3　兵數-1 指揮力上昇1
//====================================================

/// <summary>
/// W20472 : 楚莊王 : 將大將or神將　指揮力1上昇
/// </summary>
public class E_ChuZhuangWang : HeroClass.Skill_Base
{
	public E_ChuZhuangWang() { } // Utag="NB02W20472"

	/// <summary>
	/// A block is offered when its soldier is in a team (Team_Index above 0), still accepts the
	/// buff according to skl_YMJR_TestEnabel, and passes the player's level limit check.
	/// </summary>
	void fn_ShowTeams_NotYMJR()
	{
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index>0 
					&& CurSoldier.skl_YMJR_TestEnabel() && playerScript.fn_TestLimitSoldierLV(CurSoldier))
				{
					Blocks[ii, jj].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	public override void fn_SkillMode_Reset()
	{
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_NotYMJR();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag() // 使用技能中(拖曳中) : Pick2
	{
		if (Pick_2 != BackupPickTrans) //更新資料
		{
			if (fn_isPicking2HighOrSelect())
			{
				playerScript.fn_SelectedTeamShow(PickBlock2_Script);
			}
			else
			{
				fn_SkillMode_Reset();
			}
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable()
	{
		if (fn_isPicking2HighOrSelect())
		{
			SEND_SERVER();
		}
		else
		{
			fn_SkillMode_Reset();
		}
	}

	public override void SetParament_Server() // 設定傳送的參數
	{
		Para1 = PickBlock2_Script.soldierScript.Team_Index; // team
	}

	// 取得結果 
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList,
											System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		Debug.Log("idList:" + idList.Count);
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		int TeamID = (int)idList[0]; // 隊ID
		// idList[1] is passed unchanged to skl_UseYMJR for every member of the team.
		int RoundNum = (int)idList[1]; // 幾吼幾
		Debug.Log("TeamID:" + TeamID + "  RoundNum:" + RoundNum);
		// Loop : 一隊
		List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);
		foreach (SoldierScript soldier in SoldiersList)
		{
			soldier.skl_UseYMJR(RoundNum);
			StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}

		yield return null;
	}

	// 重建指定隊伍 : 舊隊員換成新卒
	public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// 先消滅原本 >> 再創造新的
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		// idList: tID (隊ID) , wait_time(吼幾吼)
		int TeamID = (int)idList[0];
		int wt = (int)idList[1];
		// 1先把OLD消滅
		List<SoldierScript> OldSoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);
		// Old members are all removed before any new soldier is created in the freed blocks.
		foreach (SoldierScript oldSoldier in OldSoldiersList) // 消滅舊隊員
		{
			playerScript.DestroyRemoveSoldierSets(oldSoldier.sID);
		}
		int Index = 0;
		// 依序創造新卒
		foreach (object info in soldiersList)
		{
			Index++;
			Dictionary<string, object> soldierInfo = (Dictionary<string, object>)info;
			// posID is used as a child index of PlayerTrans, so it selects the block transform
			// that receives the new soldier.
			int posID = (int)soldierInfo["posID"];
			Transform BlockTrans = PlayerTrans.GetChild(posID);
			// 新卒來報到
			Transform NewSoldier = playerScript.fn_CreateNewSoldier(info, BlockTrans);
			SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
			// 換方塊
			BlockTrans.GetComponent<BlockScript>().soldierScript = NewScript;
			// 顯示HP
			NewScript.fn_SetSoldierText(true, "HP");
			// Team_Index is set on each new soldier before fn_GetTeamSoldiers is called below to
			// find the ends of the line.
			NewScript.Team_Index = TeamID;// 設定隊伍
			// 放技能
			StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		}

		// 1在佈陣線
		Transform FirstSoldier = null, LastSoldier = null;
		// 2增加新的編陣線
		List<SoldierScript> Soldiers = playerScript.fn_GetTeamSoldiers(TeamID);
		// The first and last entries of the team list become the ends of the link line, and wt is
		// set on the first one only. The list must hold at least one soldier at this point.
		FirstSoldier = Soldiers[0].transform;
		LastSoldier = Soldiers[Soldiers.Count - 1].transform;
		// 顯示佈陣
		if (FirstSoldier && LastSoldier)
		{
			playerScript.fn_CreateLinkLine(FirstSoldier, LastSoldier, true);
			FirstSoldier.GetComponent<SoldierScript>().fn_SetWT(wt, true);
		}

		yield return null;
	}

	// 重新登入
	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		// buffList: sID , 回合數
		foreach (Vector2 Buff in buffList)
		{
			// Buff values arrive as floats in a Vector2, so they are rounded back to an sID and a
			// round count. An sID not in SoldiersSets is skipped.
			int sID = Mathf.RoundToInt(Buff.x);
			int MyRound = Mathf.RoundToInt(Buff.y);
			if (playerScript.SoldiersSets.ContainsKey(sID))
			{
				SoldierScript mySoldier = playerScript.SoldiersSets[sID];
				mySoldier.skl_UseYMJR(MyRound);
			}
		}
		
	}
}
