/*
 * Skill that finds runs of two or more neighbouring own soldiers whose types are all different,
 * along a row or column. On reset every line is scanned both ways and each qualifying run is
 * highlighted. After a start soldier is picked, only runs leading away from it in the four
 * directions are shown. A second pick far enough away sends both block IDs, and the reply replaces
 * the listed soldiers before waiting for the team data check.
 */
using System.Collections.Generic;
using UnityEngine;

public class E_SuQin : HeroClass.Skill_Base
{
	private SoldierScript.SoldierType[] soldierTypeArray;
	private BlockScript[] ShowBlocks;
	private int TypeArrayCount;

	private bool fn_FindType(SoldierScript CurSoldier)
	{
		bool bFindType = false;
		for (int i = 0; i < TypeArrayCount; i++)
		{
			if (CurSoldier.soldierType == soldierTypeArray[i])
			{
				bFindType = true;
				break;
			}
		}
		return bFindType;
	}
	/// <summary>
	/// With SkipCenter, entry 0 is the picked start block and keeps its SELFSELECT look.
	/// </summary>
	private void fn_ShowBlock(bool SkipCenter)
	{
        for (int i = 0; i < TypeArrayCount; i++)
		{
			if (!SkipCenter || (SkipCenter && i > 0))
			{
				ShowBlocks[i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
			}
		}
	}
	private void fn_ResetParament()
	{
		// Each call allocates new six-slot arrays instead of clearing the old ones.
		soldierTypeArray = new SoldierScript.SoldierType[6];
		ShowBlocks = new BlockScript[6];
		TypeArrayCount = 0;
	}
	private void fn_AddArray(BlockScript CurBlock)
	{
		soldierTypeArray[TypeArrayCount] = CurBlock.soldierScript.soldierType;
		ShowBlocks[TypeArrayCount] = CurBlock;
		TypeArrayCount ++;
	}

	private void fn_ShowLoopLine(bool HorV, int Id, int StartId, int EndId, bool isContinuable)
	{
        fn_ResetParament();

        // Step direction: 0 to 5 walks 0..5, 5 to 0 walks 5..0, and 2 to 0 walks 2,1,0. When both
        // ends are 0, move stays 0 and the loop body never runs.
        int move = 0;
        if (StartId < 5 && EndId > StartId)
        {
            move = 1;
        }
        else if (StartId > 0)
        {
            move = -1;
        }

        for (; StartId != EndId + move; StartId += move)
        {
			// HorV true walks along X within row Id; false walks along Y within column Id.
			BlockScript Block = HorV ?  Blocks[StartId, Id] : Blocks[Id, StartId];
			SoldierScript CurSoldier = Block.soldierScript;

			// A run grows while blocks hold own, non-FCT soldiers of types not yet in it; anything
			// else ends the run.
			if (CurSoldier && CurSoldier.Team_Index == 0 && CurSoldier.fn_Not_FCT() && !fn_FindType(CurSoldier))
			{
				fn_AddArray(Block);
			}
			else 
			{
				// Only runs of two or more are shown: types A,B followed by an empty block
				// highlight both, while a lone A is dropped.
				if (TypeArrayCount >= 2)
				{
					fn_ShowBlock(!isContinuable);
				}
				if (isContinuable)
				{
					fn_ResetParament();
					// In a board scan the block that broke the run starts the next run if it holds
					// an own non-FCT soldier, so with A,B,A the second A begins a new run.
					if (Block.soldierScript && Block.soldierScript.Team_Index == 0 && CurSoldier.fn_Not_FCT())
					{
						fn_AddArray(Block);
					}
				}
				else
				{
					// From a picked soldier, only the first run in each direction counts.
					break;
				}
			}
		}

		if (TypeArrayCount >= 2)
		{
			fn_ShowBlock(!isContinuable);
		}
	}

	private void fn_ShowDifferentSoldiers()
	{
		// Both directions are scanned because a repeated type splits runs differently: A,B,A,C
		// forward gives A,B and A,C, while backward gives C,A,B and a lone A.
		for (byte i = 0; i < LISTNUM_Y; i++)
		{
			fn_ShowLoopLine(true, i, 0, 5, true);
			fn_ShowLoopLine(true, i, 5, 0, true);

		}
		for (byte i = 0; i < LISTNUM_X; i++)
		{
			fn_ShowLoopLine(false, i, 0, 5, true);
			fn_ShowLoopLine(false, i, 5, 0, true);
		}
	}

	private void fn_ShowLinkRange()
	{
		fn_ShowLoopLine(true, PickBlock1_Script.Coord_Y, PickBlock1_Script.Coord_X, 5, false);
		fn_ShowLoopLine(true, PickBlock1_Script.Coord_Y, PickBlock1_Script.Coord_X, 0, false);

		fn_ShowLoopLine(false, PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y, 5, false);
		fn_ShowLoopLine(false, PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y, 0, false);
	}
	
	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow();
		fn_ShowDifferentSoldiers();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_PickDown()
	{
		if (fn_Pick1isSoldier())
		{
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);

			fn_ShowLinkRange();
		}
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans)
		{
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
	    if (PickBlock2_Script)
	    {
	        // Distance is measured along X when both picks share a row and along Y otherwise, and
	        // it must be at least 2, for example X 1 and X 3.
	        bool bHor = PickBlock1_Script.Coord_Y == PickBlock2_Script.Coord_Y;
	
	        int PickSub = bHor ? Mathf.Abs(PickBlock1_Script.Coord_X - PickBlock2_Script.Coord_X)
	                         : Mathf.Abs(PickBlock1_Script.Coord_Y - PickBlock2_Script.Coord_Y);
	        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2 && PickSub >= 2)
	        {
				SEND_SERVER();
	        }
	        else
	        {
	            fn_SkillMode_Reset();
	        }
	    }
	    else
	    {
	        fn_SkillMode_Reset();
	    }

	    // Cleared in every case, so the next use needs a fresh pick-down.
	    isPick1DownSuccess = false;
	}

	public override void SetParament_Server()
    {
		Para1 = GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y);
		Para2 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
    }

	public override System.Collections.IEnumerator fn_SkillOut (int oID, int skillID ,System.Collections.Generic.List<object> soldiersList, System.Collections.Generic.List<object> hpList, System.Collections.Generic.List<object> idList,
	System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>>> FightList) {

		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);

		// All listed old soldiers are removed before any new one is created; idList must hold at
		// least as many IDs as soldiersList has entries, or indexing throws.
		for (int i = 0; i < soldiersList.Count; i++)
		{
			int OldID = (int)idList[i];
			Debug.Log("OldID:" + OldID );	
			playerScript.DestroyRemoveSoldierSets(OldID);
		}
		for (int i = 0; i < soldiersList.Count; i++)
		{		
			Debug.Log("sID:" + ((Dictionary<string, System.Object>)soldiersList[i])["id"]);	

			Dictionary<string, System.Object> soldiersInfo = (Dictionary<string, System.Object>)soldiersList[i];  
			// Each new soldier goes to the own block named by its posID, and its shockwave runs
			// without being awaited.
			Transform DestBlock =  playerScript.slfBlocks[(int)soldiersInfo["posID"]].transform;
			Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], DestBlock);
			SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
			NewScript.fn_SetSoldierText(true, "HP");
			DestBlock.GetComponent<BlockScript>().soldierScript = NewScript;
			StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
		}

		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
	}

}
