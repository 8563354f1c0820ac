/*
 * Skill that targets one special soldier on the opponent's board. Reset highlights every opposing
 * block holding a team-0 soldier for which fn_Not_Normal is true. Dragging marks the hovered
 * candidate, and a release on a valid block sends that soldier's ID to the server. The reply
 * either swaps the soldier for a new one or applies fn_QuCai for a number of rounds. fn_SetRelogin
 * reapplies the round effect after a reconnect.
 */
using UnityEngine;

public class E_LiSi : HeroClass.Skill_Base
{
	private Transform[] BaseArray = new Transform[5];
	private Transform[] MidArray = new Transform[4];
	
	public override void fn_Init ()
	{
		// Caches library slots 0 to 4 as the base set, and slots 5, 6, 8 and 10 as the mid set,
		// skipping 7 and 9.
		BaseArray[0] = playerScript.MainScript.SoldiersLibrary[0];
		BaseArray[1] = playerScript.MainScript.SoldiersLibrary[1];
		BaseArray[2] = playerScript.MainScript.SoldiersLibrary[2];
		BaseArray[3] = playerScript.MainScript.SoldiersLibrary[3];
		BaseArray[4] = playerScript.MainScript.SoldiersLibrary[4];
        
		MidArray[0] = playerScript.MainScript.SoldiersLibrary[5];
		MidArray[1] = playerScript.MainScript.SoldiersLibrary[6];
		MidArray[2] = playerScript.MainScript.SoldiersLibrary[8];
		MidArray[3] = playerScript.MainScript.SoldiersLibrary[10];
	}
	
	private void fn_ShowOppSoldiers_QuCai()
	{
		for (byte i = 0; i < LISTNUM_X; i++)
		{
			for (byte j = 0; j < LISTNUM_Y; j++)
			{
				SoldierScript CurSoldier = oppBlocks[i, j].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == 0 && CurSoldier.fn_Not_Normal())
				{
					oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}
	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow();
		fn_ShowOppSoldiers_QuCai();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag ()
	{
		// Work is done only when the hovered transform changes; Reset nulls BackupPickTrans so the
		// next drag always redraws.
		if (Pick_2 != BackupPickTrans)
		{
			if (fn_isPicking2HighOrSelect())
			{
				playerScript.fn_ClearBlocksShow(2);
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			}
			else
			{
				fn_SkillMode_Reset();
			}
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable ()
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

	public override void SetParament_Server()
    {
		Para1 = PickBlock2_Script.soldierScript.sID;
    }

	public override System.Collections.IEnumerator fn_SkillOut (int oID, int skillID ,System.Collections.Generic.List<object> soldiersList, System.Collections.Generic.List<object> hpList, System.Collections.Generic.List<object> idList,
	System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>>> FightList) {

		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		// idList layout is [0] soldier ID, [1] change type, [2] round count; an ID not found on
		// the opposing side leaves everything unchanged.
		int sID = (int)idList[0];
		int changeType = (int)idList[1];
		int roundNum = (int)idList[2];
		if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
		{
			SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
			Debug.Log("李斯技能：  CurSoldierSID:" + CurSoldier.sID + "  sID:" + sID + "  changeType:" + changeType);

			if (changeType == 1)
			{
				// The block is read before the old soldier is removed so the replacement lands in
				// the same block.
				Transform Block = CurSoldier.transform.parent;
				playerScript.oppScript.DestroyRemoveSoldierSets(sID);

				Transform NewSoldier = playerScript.oppScript.fn_CreateNewSoldier(soldiersList[0], Block);
				SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
				// The text and the block's soldier link are set only after this shockwave
				// finishes.
				yield return StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
				NewScript.fn_SetSoldierText(true, "HP");
				Block.GetComponent<BlockScript>().soldierScript = NewScript;
			}
			else
			{
				CurSoldier.fn_QuCai(roundNum);
				yield return StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Change));
			}
		}
	}
	public override void fn_SetRelogin(System.Collections.Generic.List<object> buffList, System.Collections.Generic.List<object> idList)
    {
		// Each buff entry must be a boxed Vector2, with x as the soldier ID and y as the rounds;
		// for example (12, 2) reapplies fn_QuCai(2) to opposing soldier 12 when it exists.
		foreach (Vector2 temp in buffList)
		{
			int sID = (int)temp.x;
			int roundNum = (int)temp.y;
			if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
			{
				SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
				CurSoldier.fn_QuCai(roundNum);
			}
		}
	}

}
