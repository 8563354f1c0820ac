/*
 * Skill that picks two own soldiers one after the other and sends both IDs. fn_isSkillUseable
 * works as a two-step toggle tracked by PickCount and SoldierBlocks. The server reply replaces
 * both soldiers in their blocks, then waits for the team data check.
 */
using UnityEngine;

public class E_ZhaoKuo : HeroClass.Skill_Base
{
	/// <summary>
	/// 0 while nothing is held, 1 once the first soldier is stored in SoldierBlocks[0].
	/// </summary>
	int PickCount;
	BlockScript[] SoldierBlocks = new BlockScript[2];

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow();
		playerScript.fn_ShowSoldiers_Single();
		PickCount = 0;
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans)
		{
			if (fn_isPicking2HighOrSelect())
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
		if (fn_isPicking2HighOrSelect())
		{
			if (PickCount == 0)
			{
				PickCount = 1;
				SoldierBlocks[0] = PickBlock2_Script;
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
				// Clearing the backup makes the next drag redraw even if the pointer stays on this
				// block.
				BackupPickTrans = null;
			}
			else if (PickCount == 1)
			{
				// Releasing again on the already selected first block turns it back to HIGHLIGHT;
				// any other valid block becomes the second pick and the skill is sent.
				if (PickBlock2_Script.displayState == BlockScript.DisplayState.SELFSELECT)
				{
					PickCount = 0;
					SoldierBlocks[0] = null;
					PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
				}
				else
				{
					SoldierBlocks[1] = PickBlock2_Script;
					SEND_SERVER();
				}
			}
		}
		else
		{
			// An invalid release only hides the frame, and a stored first pick is kept.
			playerScript.fn_SetPickFrameShow(0, null);
		}

	}

	public override void SetParament_Server()
	{
		Para1 = SoldierBlocks[0].soldierScript.sID;
		Para2 = SoldierBlocks[1].soldierScript.sID;
	}

	public override System.Collections.IEnumerator fn_SkillOut(int oID, int skillID, System.Collections.Generic.List<object> soldiersList, System.Collections.Generic.List<object> hpList, System.Collections.Generic.List<object> idList,
	System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>>> FightList) {

		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);

		// Exactly two replacements, with idList[0..1] paired to soldiersList[0..1].
		for (int i = 0; i < 2; i++)
		{
			int sID = (int)idList[i];
			SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
			Transform Block = CurSoldier.transform.parent;
			Debug.Log("-- 赵括销毁：" + CurSoldier.soldierType + "  sid:" + sID);
			playerScript.DestroyRemoveSoldierSets(sID);
			Transform NewSoldier = playerScript.fn_CreateNewSoldier(soldiersList[i], Block);
			SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
			StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
			NewScript.fn_SetSoldierText(true, "HP");
			Block.GetComponent<BlockScript>().soldierScript = NewScript;
			StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
		}

		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));

	}

}
