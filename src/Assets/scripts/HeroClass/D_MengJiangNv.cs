/*
 * Runs a skill that silences one of the opponent's teams. The reset clears all highlights and then
 * highlights only the opponent soldiers that can be silenced, are not hidden and pass the level
 * limit. Drag and release follow the usual cycle, but the selection is drawn through oppScript,
 * and the picked team index is sent as Para1. fn_SkillOut silences each soldier id the server
 * returns, and fn_SetRelogin repeats that after a reconnect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_MengJiangNv : HeroClass.Skill_Base
{
	public D_MengJiangNv ()
	{

	}

	/// <summary>
	/// Works on oppBlocks, not Blocks, and sets only HIGHLIGHT; blocks that fail a test keep
	/// whatever state fn_ClearAllShow left.
	/// </summary>
	void fn_ShowTeams_NotSilent ()
	{
		for (byte i = 0; i < LISTNUM_X; i++) {
			for (byte j = 0; j < LISTNUM_Y; j++) {
				SoldierScript CurSoldier = oppBlocks [i, j].soldierScript;
				if (CurSoldier)
					if (CurSoldier.skl_Silent_TestEnabel () && CurSoldier.skl_NotHidden () && playerScript.fn_TestLimitSoldierLV (CurSoldier)) {
						oppBlocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
					}
			}
		}
	}

	//==============

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow ();
		// No fn_ShowTeams call here, so only the opponent blocks chosen by fn_ShowTeams_NotSilent
		// are offered.
		fn_ShowTeams_NotSilent ();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect ()) {
				fn_SkillMode_Reset ();
				// The selected team is drawn on the opponent's side because the target lies in
				// oppBlocks.
				playerScript.oppScript.fn_SelectedTeamShow (PickBlock2_Script);
			} else {
				fn_SkillMode_Reset ();
			}
		}

		BackupPickTrans = Pick_2;
	}

	//==============

	public override void fn_isSkillUseable ()
	{
		if (fn_isPicking2HighOrSelect ()) {
			SEND_SERVER ();
		} else {
			fn_SkillMode_Reset ();
		}
	}

	public override void SetParament_Server ()
	{
		Para1 = PickBlock2_Script.soldierScript.Team_Index;
	}

	//==============

	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int,Dictionary<int,List<Dictionary<string,int>>>> FightList)
	{
		// Looks up each id directly in the opponent's SoldiersSets, silences it and plays a weaken
		// shockwave; the sound plays once after the loop.
		foreach (int sID in idList) {
			SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets [sID];
			CurSoldier.skl_Silent ();

			StartCoroutine (CurSoldier.IE_Shockwave (SoldierScript.ShockColor.Weaken));
		}

		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillWeaken);
		yield return null;
	}

	//-

	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		// Ids not found among the opponent's soldiers are skipped.
		foreach (int sID in idList) {
			if (playerScript.oppScript.SoldiersSets.ContainsKey (sID)) {
				SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets [sID];
				CurSoldier.skl_Silent ();
			}
		}
	}
}
