/*
 * Lets the player choose one bow team on their own board. Once the server confirms, the team is
 * recorded as powered and each of its soldiers plays an intensify wave. Reset highlights the
 * eligible teams, drag marks the team under the pointer, and release either sends the team index
 * as Para1 or resets the board. fn_CheckNotPowerBow reads the powered-team record kept through
 * playerScript. A team stays on offer only until a result or a relogin replay adds it to that
 * record.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	技能5　\n巫靈王\n將大將的弓

//	效果　指定的弓　戰鬥力X2
//====================================================

/// <summary>
/// W20471 : 巫靈王 : 將1隊弓　戰鬥力X2
/// </summary>
public class D_WuLingWang : HeroClass.Skill_Base
{
	public D_WuLingWang() { } // Utag="NB02W20471"

	public override void fn_SkillMode_Reset()
	{
		playerScript.fn_ClearAllShow();
		fn_ShowTeams_Gong();
		BackupPickTrans = null;
	}

	/// <summary>
	/// True for a bow soldier in a team (Team_Index above 0) whose team is not yet in the
	/// powered-bow record. An empty block gives false.
	/// </summary>
	bool fn_CheckNotPowerBow(SoldierScript CurSoldier)
	{
		return (CurSoldier && CurSoldier.soldierType == SoldierScript.SoldierType.GONG 
			&& CurSoldier.Team_Index>0 && !playerScript.skl_FindUsedPowerBow(CurSoldier.Team_Index));
	}

	/// <summary>
	/// Turns the activate button on as soon as any block passes fn_CheckNotPowerBow. Unlike the
	/// highlight pass, it does not check Team_ReadyTime.
	/// </summary>
	public override bool fn_isButtonabel_Special() // 發動鈕專用
	{
		for (int jj = 0; jj < LISTNUM_Y; ++jj)
		{
			for (int ii = 0; ii < LISTNUM_X; ++ii)
			{
				SoldierScript MySoldier = Blocks[ii, jj].soldierScript;
				if (fn_CheckNotPowerBow(MySoldier)) return true;
			}
		}
		return false;
	}

	void fn_ShowTeams_Gong()
	{
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				if (fn_CheckNotPowerBow(CurSoldier) && CurSoldier.Team_ReadyTime>0) // 未發動過 : 準備戰力!=0
				{
					Blocks[ii, jj].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag() // 使用技能中(拖曳中) : Pick2
	{
		// Work is done only when the pointer reaches a different block. Reset sets BackupPickTrans
		// to null, so the next drag is evaluated again.
		if (Pick_2 != BackupPickTrans) //更新資料
		{
			if (fn_isPicking2HighOrSelect())
			{
				fn_ShowTeams_Gong();//更新Current Select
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
	public override IEnumerator fn_SkillOut(int oID, int skillID, 
											List<object> soldiersList, 
											List<object> hpList, List<object> idList, 
											System.Collections.Generic.Dictionary<int,System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
		// idList[0] is the team the server applied. Adding it to the record makes that team fail
		// fn_CheckNotPowerBow from then on.
		int TeamID = (int)idList[0];
		playerScript.skl_AddToPowerBowArray(TeamID);
		// Loop : 一隊
		for (byte jj = 0; jj < LISTNUM_Y; ++jj)
		{
			for (byte ii = 0; ii < LISTNUM_X; ++ii)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == TeamID)
				{
					StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
				}
			}
		}

		yield return null;
	}

	// 重新登入
	public override void fn_SetRelogin(List<object> buffList, List<object> idList)
	{
		// idList: 隊ID
		foreach (int TeamID in idList)
		{
			playerScript.skl_AddToPowerBowArray(TeamID);
		}	
		
	}
}
