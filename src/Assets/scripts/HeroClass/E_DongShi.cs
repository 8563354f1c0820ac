/*
 * Replaces one of the player's single soldiers. The player presses on a first soldier and drags to
 * a second highlighted single, and both sIDs are sent to the server. On the result, the soldier
 * named by idList[0] is destroyed and a new soldier from soldiersList[0] takes its block. The new
 * soldier and the idList[1] soldier both play a change wave, and after a short pause the team data
 * is checked again. isPick1DownSuccess carries the press through to the drag and release steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	策略6　
//	ID:[NB02W20673]
//	名前:[董氏]
//	能力:[更換任意隊的大將adj]

//	技能5　\n董氏\n任意指定單兵
//====================================================

/// <summary>
/// W20673 : 董氏 : 更換任意隊的大將adj
/// </summary>
public class E_DongShi : HeroClass.Skill_Base
{
	public E_DongShi() { } // Utag="NB02W20673"

	public override void fn_SkillMode_Reset() // 初始化技能盤面
	{
		playerScript.fn_ClearAllShow();
		fn_ShowSoldiers_ByLV();
		BackupPickTrans = null;
	}

	void fn_ShowSoldiers_ByLV()
	{
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				SoldierScript CurSoldier = Blocks[ii, jj].soldierScript;
				// Only soldiers outside any team (Team_Index 0) that pass the level limit and
				// fn_Not_FCT are highlighted.
				if (CurSoldier && CurSoldier.Team_Index == 0 && playerScript.fn_TestLimitSoldierLV(CurSoldier) && CurSoldier.fn_Not_FCT())
				{
					Blocks[ii, jj].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	public override void fn_SkillMode_PickDown()  // 使用技能中(按下) : Pick1
	{
		if (fn_Pick1isSoldier())
		{
			PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			isPick1DownSuccess = true;
		}
	}

	public override void fn_SkillMode_Drag() // 使用技能中(拖曳中) : Pick2
	{
		if (Pick_2 != BackupPickTrans) //更新資料
		{
			if (isPick1DownSuccess && fn_isPicking2HighOrSelect())
			{
				fn_ShowSoldiers_ByLV();
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			}
			else
			{
				fn_SkillMode_Reset();
			}
			// Pick1 is marked again after the highlight pass or the reset, so it keeps its
			// selected look while the pointer moves.
			if (isPick1DownSuccess) { PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT); }
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable()
	{
		// Release needs a successful press, a valid Pick2, and two different blocks. The flag is
		// cleared either way, so every use starts with a new press.
		if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
		{
			SEND_SERVER();
		}
		else
		{
			fn_SkillMode_Reset();
		}
		isPick1DownSuccess = false;
	}

	public override void SetParament_Server() // 設定傳送的參數
	{
		Para1 = PickBlock1_Script.soldierScript.sID;//Pick1 : 用兵sID
		Para2 = PickBlock2_Script.soldierScript.sID;//Pick2: 替換兵sID
	}

	// 取得結果 
	public override IEnumerator fn_SkillOut(int oID, int skillID, 
											List<object> soldiersList, 
											List<object> hpList, List<object> idList, 
											System.Collections.Generic.Dictionary<int,System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		// idList: 用兵mySID | 替換兵YourSID
		int OldID = (int)idList[0];// 被消滅的角色 SID (新Server)
		int RefID = (int)idList[1];// 用來的角色 SID (新Server)
		// Both sIDs are read with the dictionary indexer, so each must be present in SoldiersSets.
		SoldierScript OldSoldier = playerScript.SoldiersSets[OldID];
		SoldierScript RefSoldier = playerScript.SoldiersSets[RefID];
		float SpecialTime = 0.3f; // 交替技用 : 兵士消滅  >> 回補時間
		// The block is read before the removal, so the new soldier goes into the same place.
		Transform DestBlock = OldSoldier.transform.parent;
		// 1先把OLD消滅
		playerScript.DestroyRemoveSoldierSets(OldID);
		// 2創造新的兵士
		Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[0], DestBlock); // info, BlockTrans
		SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
		// 顯示HP
		NewScript.fn_SetSoldierText(true, "HP");
		// 換方塊
		DestBlock.GetComponent<BlockScript>().soldierScript = NewScript;
		// 放技能  mySoldier,_Color.Change
		StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
		StartCoroutine(RefSoldier.IE_Shockwave(SoldierScript.ShockColor.Change));
		// 等待動畫 : 並更新 : 隊伍資料
		yield return new WaitForSeconds(SpecialTime); // 停頓
		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID)); // 收到技 > 檢查是否要取消半血
	}
}
