/*
 * Drives a swap between two single soldiers in the same row or column with other soldiers between
 * them. The reset pass highlights soldiers that sit directly beside a pair of same-type singles
 * and differ in type from that pair. Pressing one of these highlights, from that block, the near
 * and far blocks in each direction when both hold singles of one type. Release sends the pressed
 * and target sIDs. The result replaces the soldier in idList[0] with soldiersList[0] and then
 * checks the team data again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//===================================================
//	策略7\n公孫衍
//	ID:[NB02W20674]
//	名前:[公孫衍]
//	能力:[指定兵跨過鄰后 交换两兵位adj]

//	技能5　\n公孫衍\n指定兵與指定兵交換(中間夾朋友 不同兵科)
//====================================================

/// <summary>
/// W20674 : 公孫衍 : 指定兵跨過鄰后 交换两兵位
/// </summary>
public class E_GongSunYan : HeroClass.Skill_Base
{
	public E_GongSunYan() { } // Utag="NB02W20674"

	public override void fn_SkillMode_Reset() // 初始化技能盤面
	{
		playerScript.fn_ClearAllShow();
		fn_ShowSoldiers_XXO();
		BackupPickTrans = null;
	}			

	/// <summary>
	/// Scans each row, then each column, with Block1 trailing one block behind the current index,
	/// so Soldier1 and Soldier2 are always neighbours. Example in a row with types A, B, B: at ii =
	/// 2 the pair at 1 and 2 is B and B, and the block at ii - 2 holds A, so block 0 is
	/// highlighted. A single of a different type at ii + 1 would be highlighted the same way.
	/// </summary>
	void fn_ShowSoldiers_XXO()
	{
		// 水平
		for (byte jj = 0; jj < LISTNUM_Y; ++jj)
		{
			BlockScript Block1 = Blocks[0, jj];
			for (byte ii = 0; ii < LISTNUM_X; ++ii)
			{
				//試跳過第一個
				if (ii == 0) continue;
				// The pair is accepted only if both soldiers are singles (Team_Index 0), pass
				// fn_Not_FCT, and share a soldier type.
				SoldierScript Soldier2 = Blocks[ii, jj].soldierScript;
				SoldierScript Soldier1 = Block1.soldierScript;
				//無免費單兵 && 兵科相同
				if (Soldier2 && Soldier2.Team_Index == 0 && Soldier2.fn_Not_FCT() &&
					Soldier1 && Soldier1.Team_Index == 0 && Soldier1.fn_Not_FCT()
					&& Soldier2.soldierType == Soldier1.soldierType) // 攻防 和 攻防
				{
					//是否到2個以上位置
					if (ii - 2 >= 0) // 2個左邊有無值
					{
						BlockScript Block3 = Blocks[ii - 2, jj];
						SoldierScript Soldier3 = Block3.soldierScript;
						//不同兵科
						if (Soldier3 && Soldier3.Team_Index == 0 && Soldier3.fn_Not_FCT() && Soldier3.soldierType != Soldier2.soldierType)
						{
							Block3.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);

						}
					}
					// 是否到2個以內位置
					if (ii + 1 < LISTNUM_X) // 1個右邊有無值
					{
						BlockScript Block4 = Blocks[ii + 1, jj];
						SoldierScript Soldier4 = Block4.soldierScript;
						//不同兵科
						if (Soldier4 && Soldier4.Team_Index == 0 && Soldier4.fn_Not_FCT() && Soldier4.soldierType != Soldier2.soldierType)
						{
							Block4.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}
					}
				}
				// Block1 moves forward on every column, including columns that did not form a
				// pair.
				Block1 = Blocks[ii, jj];
			}
		}
		// 垂直
		for (byte ii = 0; ii < LISTNUM_X; ++ii)
		{
			// The column pass repeats the row logic with jj as the moving index, checking two
			// blocks above and one block below.
			BlockScript Block1 = Blocks[ii, 0];
			for (byte jj = 0; jj < LISTNUM_Y; ++jj)
			{
				//試跳過第一個
				if (jj == 0) continue;
				SoldierScript Soldier2 = Blocks[ii, jj].soldierScript;
				SoldierScript Soldier1 = Block1.soldierScript;
				//無免費單兵 && 兵科相同
				if (Soldier2 && Soldier2.Team_Index == 0 && Soldier2.fn_Not_FCT() &&
					Soldier1 && Soldier1.Team_Index == 0 && Soldier1.fn_Not_FCT()
					&& Soldier2.soldierType == Soldier1.soldierType) // 攻防 和 攻防
				{
					//是否到2個以上位置
					if (jj - 2 >= 0) // 2個上邊有無值
					{
						BlockScript Block3 = Blocks[ii, jj-2];
						SoldierScript Soldier3 = Block3.soldierScript;
						//不同兵科
						if (Soldier3 && Soldier3.Team_Index == 0 && Soldier3.fn_Not_FCT() && Soldier3.soldierType != Soldier2.soldierType)
						{
							Block3.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}
					}
					// 是否到2個以內位置
					if (jj + 1 < LISTNUM_Y) // 1個下邊有無值
					{
						BlockScript Block4 = Blocks[ii, jj + 1];
						SoldierScript Soldier4 = Block4.soldierScript;
						//不同兵科
						if (Soldier4 && Soldier4.Team_Index == 0 && Soldier4.fn_Not_FCT() && Soldier4.soldierType != Soldier2.soldierType)
						{
							Block4.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
						}
					}
				}
				Block1 = Blocks[ii, jj];
			}
		}
	}

	/// <summary>
	/// Highlights both blocks only when both hold singles of the same type. Unlike the reset pass,
	/// it does not call fn_Not_FCT.
	/// </summary>
	void fn_ShowBlockHighlight(BlockScript Block1, BlockScript Block2)
	{
		if (Block1.soldierScript && Block2.soldierScript
			&& Block1.soldierScript.Team_Index == 0 && Block2.soldierScript.Team_Index == 0
			&& Block1.soldierScript.soldierType == Block2.soldierScript.soldierType)
		{
			Block1.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
			Block2.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
		}
	}

	/// <summary>
	/// From the pressed block, checks the near and far block in each of the four directions. A
	/// direction is skipped when its far block would fall off the board. Example: with Pick1 at x =
	/// 1, x - 2 is -1, so the left side is not checked.
	/// </summary>
	void fn_ShowSoldiers_2Near()
	{
		// 左
		if (PickBlock1_Script.Coord_X - 2 >= 0)
		{
			BlockScript Block1 = Blocks[PickBlock1_Script.Coord_X - 1, PickBlock1_Script.Coord_Y];
			BlockScript Block2 = Blocks[PickBlock1_Script.Coord_X - 2, PickBlock1_Script.Coord_Y];
			fn_ShowBlockHighlight(Block1, Block2);
		}
		// 右
		if (PickBlock1_Script.Coord_X + 2 < LISTNUM_X)
		{
			BlockScript Block1 = Blocks[PickBlock1_Script.Coord_X + 1, PickBlock1_Script.Coord_Y];
			BlockScript Block2 = Blocks[PickBlock1_Script.Coord_X + 2, PickBlock1_Script.Coord_Y];
			fn_ShowBlockHighlight(Block1, Block2);
		}
		// 上
		if (PickBlock1_Script.Coord_Y - 2 >= 0)
		{
			BlockScript Block1 = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y - 1];
			BlockScript Block2 = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y - 2];
			fn_ShowBlockHighlight(Block1, Block2);
		}
		// 下
		if (PickBlock1_Script.Coord_Y + 2 < LISTNUM_Y)
		{
			BlockScript Block1 = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y + 1];
			BlockScript Block2 = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y + 2];
			fn_ShowBlockHighlight(Block1, Block2);
		}
	}

	public override void fn_SkillMode_PickDown()  // 使用技能中(按下) : Pick1
	{
		if (fn_Pick1isSoldier())
		{
			isPick1DownSuccess = true;
			// Clears the board display first, then highlights the target pairs, then marks Pick1,
			// so the selected mark is applied last.
			playerScript.fn_ClearBlocksShow(1);
			fn_ShowSoldiers_2Near();
			PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
		}
	}

	public override void fn_SkillMode_Drag() // 使用技能中(拖曳中) : Pick2
	{
		if (Pick_2 != BackupPickTrans) //更新資料
		{
			if (isPick1DownSuccess &&
				fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
			{
				playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
			}
			else
			{
				playerScript.fn_SetPickFrameShow(0, null);
			}
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable()
	{
		// Release needs a successful press and a valid Pick2 that differs from Pick1. The press
		// flag is cleared either way.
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
		Para1 = PickBlock1_Script.soldierScript.sID; // Pick1 : 用兵sID
		Para2 = PickBlock2_Script.soldierScript.sID;//Pick2: 替換兵sID
	}

	// 取得結果 
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList,
											System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		// Only idList[0] is replaced. The new soldier from soldiersList[0] takes that block and
		// becomes the block's soldierScript reference.
		int OldID = (int)idList[0];
		SoldierScript OldSoldier = playerScript.SoldiersSets[OldID];
		Transform DestBlock = OldSoldier.transform.parent;
		playerScript.DestroyRemoveSoldierSets(OldID);
		Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[0], DestBlock);
		SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
		NewScript.fn_SetSoldierText(true, "HP");
		DestBlock.GetComponent<BlockScript>().soldierScript = NewScript;
		StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID)); // 收到技 > 檢查是否要取消半血
	}
}
