/*
 * Upgrades one single soldier. The player chooses a highlighted single that is not yet advanced
 * and its sID is sent. The result replaces that soldier in place with the soldier from
 * soldiersList[0], followed by the team data check. Candidates are shown only when the soldier
 * library holds at least one entry that is not BASE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	策略見63　NB02W20470	韓非子	任意單兵　中級將變成上級將　SL01    0　0　1　1　0

//	E8\n韓非\n任意單兵  ERROR: 微兵無法-->以將科判定 !base

//	效果　指定的兵　中級將->上級將
//====================================================

/// <summary>
/// W20470 : 韓非 : 任意單兵　中級將變成上級將
/// </summary>
public class E_HanFei : HeroClass.Skill_Base
{
	public E_HanFei() { } // Utag="NB02W20470"

	public override void fn_SkillMode_Reset() // 初始化技能盤面
	{
		playerScript.fn_ClearAllShow();
		// With no such entry, the board stays cleared and nothing is highlighted.
		if (fn_CheckHasMidAdv()) // 有上級兵 : 才有意義使用此技
			fn_ShowSoldiers_LowMid();
		BackupPickTrans = null;
	}

	/// <summary>
	/// Walks SoldierLibrary, skips null entries, and stops at the first prefab whose SoldierScript
	/// class is not BASE.
	/// </summary>
	private bool fn_CheckHasMidAdv()
	{
		bool HasAdvanced = false;
		for (int jj = 0; jj < SoldierLibrary.Length; ++jj)
		{
			if (SoldierLibrary[jj] && SoldierLibrary[jj].GetComponent<SoldierScript>().soldierClass != SoldierScript.SoldierClass.BASE)
			{
				HasAdvanced = true;
				break;
			}
		}
		return HasAdvanced;
	}

	void fn_ShowSoldiers_LowMid()
	{
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				// Any class other than ADVANCED qualifies, as long as the soldier is outside a
				// team and passes fn_Not_FCT.
				if (CurSoldier && CurSoldier.Team_Index == 0 && CurSoldier.soldierClass != SoldierScript.SoldierClass.ADVANCED && CurSoldier.fn_Not_FCT())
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
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList,
										List<object> hpList, List<object> idList, 
										System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		// idList: sID , pos
		int sID = (int)idList[0];
		// An sID missing from SoldiersSets ends the coroutine with no change.
		if (playerScript.SoldiersSets.ContainsKey(sID))
		{
			SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
			// The parent block is read before the removal. The new soldier is created there, and
			// the block's soldierScript reference is pointed at it.
			Transform Block = CurSoldier.transform.parent;
			playerScript.DestroyRemoveSoldierSets(sID); // 移除兵

			// 1新卒來報到 : 創造新兵出來
			Debug.Log(soldiersList.Count);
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
