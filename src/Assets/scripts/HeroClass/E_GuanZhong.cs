/*
 * Lets the player choose one single soldier and sends its sID. On the server's result, that
 * soldier is replaced by a new one built from soldiersList[0] in the same block. Reset highlights
 * the candidates, drag marks the block under the pointer, and release either sends or resets.
 * After the swap, it waits for the team data check through playerScript.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	策略2
//	ID:[NB02W20669]
//	名前:[管仲]
//	能力:[清除指定兵的陣bug無状态異常 以免費兵承襲]

//	技能2　\n管仲　\n任意單兵  ERROR: 微兵無法

//	效果　指定的兵　情報初始化, 并用免費兵創造
//====================================================

/// <summary>
/// W20669 : 管仲 : 清除指定兵的陣bug無状态異常 以免費兵承襲
/// </summary>
public class E_GuanZhong : HeroClass.Skill_Base
{
	public E_GuanZhong() { } // Utag="NB02W20669"

	public override void fn_SkillMode_Reset() // 初始化技能盤面
	{
		playerScript.fn_ClearAllShow();
		fn_ShowSoldiers_Single();
		BackupPickTrans = null;
	}

	void fn_ShowSoldiers_Single()
	{
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				// Candidates are soldiers outside any team (Team_Index 0) that pass fn_Not_FCT.
				if (CurSoldier && CurSoldier.Team_Index == 0 && CurSoldier.fn_Not_FCT())
				{
					Blocks[ii, jj].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag() // 使用技能中(拖曳中) : Pick2
	{
		if (Pick_2 != BackupPickTrans) // Pick2有更新資料
		{
			if (fn_isPicking2HighOrSelect())
			{
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			}
			else
			{
				fn_SkillMode_Reset();
			}
		}
		// BackupPickTrans remembers the last Pick2, so the display updates only when the pointer
		// moves to another block. Reset sets it to null.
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
		Para1 = PickBlock2_Script.soldierScript.sID;
	}

	// 取得結果 
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList,
										System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		// idList: sID , pos
		int sID = (int)idList[0];
		// If the sID is no longer in SoldiersSets, the coroutine ends without creating a soldier
		// or running the team check.
		if (playerScript.SoldiersSets.ContainsKey(sID))
		{
			SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
			// The parent block is read before the removal, so the new soldier is created there.
			Transform Block = CurSoldier.transform.parent;
			playerScript.DestroyRemoveSoldierSets(sID); // 移除兵

			// 1新卒來報到 : 創造新兵出來
			Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[0], Block);
			SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
			// 放技能
			StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
			// 顯示HP
			NewScript.fn_SetSoldierText(true, "HP");
			// 換方塊
			Block.GetComponent<BlockScript>().soldierScript = NewScript;
			// 等待動畫 : 並更新 : 隊伍資料
			yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID)); // 收到技 > 檢查是否要取消半血
		}
	}
}
