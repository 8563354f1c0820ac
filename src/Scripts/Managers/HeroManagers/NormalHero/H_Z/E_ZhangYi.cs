/*
 * Skill built around an X-O-X pattern: an own non-FCT soldier flanked, left and right or above and
 * below, by two own non-FCT soldiers of one shared type. Reset highlights every such centre.
 * Picking a centre highlights its matching flank pair, and releasing on one of them sends the
 * centre and flank soldier IDs. The server reply replaces the soldier named in idList[0] inside
 * its own block.
 */
using UnityEngine;

public class E_ZhangYi : HeroClass.Skill_Base
{
	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow();
		fn_ShowSoldiers_XOX();
		BackupPickTrans = null;
	}
	/// <summary>
	/// The centre's type is not compared; only the two flanks must match each other.
	/// </summary>
	private bool fn_Compare2Side(BlockScript Block1, BlockScript Block2)
	{
		SoldierScript soldierScript1 = Block1.soldierScript;
		SoldierScript soldierScript2 = Block2.soldierScript;
		return (soldierScript1 && soldierScript2 &&
				 soldierScript1.Team_Index == 0 &&
				 soldierScript2.Team_Index == 0 &&
				soldierScript1.soldierType == soldierScript2.soldierType &&
                soldierScript1.fn_Not_FCT() && soldierScript2.fn_Not_FCT());
	}
	private void fn_ShowSoldiers_XOX()
	{
		// Every block is set to HIGHLIGHT or NORMAL, so older highlights are always overwritten.
		for (byte j = 0; j < LISTNUM_Y; j++)
		{
			for (byte i = 0; i < LISTNUM_X; i++)
			{
				BlockScript CurBlock = Blocks[i, j];
				SoldierScript CurSoldier = Blocks[i, j].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == 0 &&  CurSoldier.fn_Not_FCT())
				{
					// i is a byte, but i - 1 is computed as int, so at i = 0 the check sees -1 and
					// edge blocks cannot be centres.
					if (i - 1 >= 0 && i + 1 < LISTNUM_X && fn_Compare2Side(Blocks[i - 1, j], Blocks[i + 1, j]))
					{
						CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					}
					else if (j - 1 >= 0 && j + 1 < LISTNUM_Y && fn_Compare2Side(Blocks[i, j - 1], Blocks[i, j + 1]))
					{
						CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					}
					else
					{
						CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
					}
				}
                else
                {
                    CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }

			}
		}
	}
	private void fn_ShowSoldiers_2Near()
	{
		// Both pairs may qualify; then all four neighbours light up and any of them can be the
		// second pick.
		if (PickBlock1_Script.Coord_X - 1 >= 0 && PickBlock1_Script.Coord_X + 1 < LISTNUM_X)
		{
			BlockScript leftBlock =  Blocks[PickBlock1_Script.Coord_X - 1, PickBlock1_Script.Coord_Y];
			BlockScript rightBlock = Blocks[PickBlock1_Script.Coord_X + 1, PickBlock1_Script.Coord_Y];
			if (fn_Compare2Side(leftBlock, rightBlock))
			{
				leftBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				rightBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
			}
		}
		if (PickBlock1_Script.Coord_Y - 1 >= 0 && PickBlock1_Script.Coord_Y + 1 < LISTNUM_Y)
		{
			BlockScript topBlock = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y - 1];
			BlockScript bottomBlock = Blocks[PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y + 1];
			if (fn_Compare2Side(topBlock, bottomBlock))
			{
				topBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				bottomBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
			}
		}
	}
	public override void fn_SkillMode_PickDown ()
	{
		if (fn_Pick1isSoldier())
		{
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            fn_ShowSoldiers_2Near();
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
		}
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans)
		{
			// The frame appears only on a valid candidate other than the centre itself.
			if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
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
	
	public override void fn_isSkillUseable ()
	{
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
        {
			SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
		
		// Cleared in every case, so the next attempt starts with a new pick-down.
		isPick1DownSuccess = false;
	}

	public override void SetParament_Server()
    {
		// Para1 is the centre soldier and Para2 the chosen flank.
		Para1 = PickBlock1_Script.soldierScript.sID;
		Para2 = PickBlock2_Script.soldierScript.sID;
    }

	public override System.Collections.IEnumerator fn_SkillOut (int oID, int skillID ,System.Collections.Generic.List<object> soldiersList, System.Collections.Generic.List<object> hpList, System.Collections.Generic.List<object> idList,
	System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>>> FightList) {
		
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		
		int OldID = (int)idList[0];
		// The old soldier must exist in SoldiersSets; its parent block receives the replacement.
		SoldierScript OldSoldier = playerScript.SoldiersSets[OldID];
		Transform DestBlock = OldSoldier.transform.parent;
		playerScript.DestroyRemoveSoldierSets(OldID);
		Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[0], DestBlock);
        SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
        NewScript.fn_SetSoldierText(true, "HP");
        DestBlock.GetComponent<BlockScript>().soldierScript = NewScript;
        // The shockwave is not awaited; the coroutine waits only for the team data check.
        StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }

}
