/*
 * Runs a skill that links two of the player's own teams. The reset highlights only BASE-class team
 * soldiers. Pressing on a team (fn_SkillMode_PickDown) sets isPick1DownSuccess, which then gates
 * the drag redraw. Releasing on a second, different team sends both team indices. fn_SkillOut
 * marks team A with skl_GetSetYiJieTeam set to team B's index and marks team B with
 * skl_GetSetYiJieShare; fn_SkillOut_More clears either side separately. isPick1DownSuccess is
 * shared between these steps and is reset on every failed release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_MengZi : HeroClass.Skill_Base
{
	/// <summary>
	/// Icon for the team that stores the partner's index.
	/// </summary>
	const int IconIDA = 15;
	/// <summary>
	/// Icon for the team marked as sharing.
	/// </summary>
	const int IconIDB = 16;

	public D_MengZi ()
	{

	}

	/// <summary>
	/// Sets back to NORMAL every block whose soldier already belongs to a link on either side, so a
	/// linked team cannot be picked again.
	/// </summary>
	void fn_CancelYiJieShow ()
	{
		for (byte i = 0; i < LISTNUM_X; i++) {
			for (byte j = 0; j < LISTNUM_Y; j++) {
				SoldierScript CurSoldier = Blocks [i, j].soldierScript;
				if (CurSoldier) {
					if (CurSoldier.skl_GetSetYiJieTeam > 0 || CurSoldier.skl_GetSetYiJieShare) {
						Blocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
					}
				}
			}
		}
	}

	//==============

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow ();
		// The reset shows only BASE-class soldiers as starting points, not every team.
		fn_ShowTeams_Base ();

		// Cleared here so a drag after a failed or finished pick does nothing until the next
		// successful press.
		isPick1DownSuccess = false;
		fn_CancelYiJieShow ();

		BackupPickTrans = null;
	}

	/// <summary>
	/// Sets every block: HIGHLIGHT when its soldier is in a team and of BASE class, NORMAL
	/// otherwise, including empty blocks.
	/// </summary>
	void fn_ShowTeams_Base ()
	{
		for (byte i = 0; i < LISTNUM_X; i++) {
			for (byte j = 0; j < LISTNUM_Y; j++) {
				SoldierScript CurSoldier = Blocks [i, j].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index > 0 && CurSoldier.soldierClass == SoldierScript.SoldierClass.BASE) {
					Blocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
				} else {
					Blocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
				}
			}
		}
	}

	public override void fn_SkillMode_PickDown ()
	{
		// Only a press on a team starts the two-step pick. Otherwise the flag stays false and the
		// drag redraw stays off.
		if (fn_Pick1isTeam ()) {
			fn_ResetPick1 ();
			isPick1DownSuccess = true;
		}
	}

	bool fn_CheckTwoPick ()
	{
		// True only for a valid second pick in a team other than the first. For example, two picks
		// of team 3 give false.
		return fn_isPicking2HighOrSelect () && !(PickBlock1_Script.soldierScript.Team_Index == PickBlock2_Script.soldierScript.Team_Index);
	}

	void fn_ResetPick1 ()
	{
		// Shows all teams, then removes linked ones, then marks the first team, so each later step
		// overrides the earlier one.
		playerScript.fn_ShowTeams ();

		fn_CancelYiJieShow ();
		playerScript.fn_SelectedTeamShow (PickBlock1_Script);
	}

	public override void fn_SkillMode_Drag ()
	{
		// Redraws from the first-pick state on each pointer change, then adds the second team only
		// when fn_CheckTwoPick passes.
		if (isPick1DownSuccess && Pick_2 != BackupPickTrans) {
			fn_ResetPick1 ();
			if (fn_CheckTwoPick ()) {
				playerScript.fn_SelectedTeamShow (PickBlock2_Script);
			}
		}

		BackupPickTrans = Pick_2;
	}

	//==============

	public override void fn_isSkillUseable ()
	{
		if (fn_CheckTwoPick ()) {
			// Cleared before sending so a following drag does not redraw the old pick.
			isPick1DownSuccess = false;
			SEND_SERVER ();
		} else {
			fn_SkillMode_Reset ();
		}
	}

	public override void SetParament_Server ()
	{
		// Para1 is the first team, which receives the partner index; Para2 is the second team,
		// which gets the share flag.
		Para1 = PickBlock1_Script.soldierScript.Team_Index;
		Para2 = PickBlock2_Script.soldierScript.Team_Index;
	}

	//==============

	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int,Dictionary<int,List<Dictionary<string,int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillIntensify);

		// idList is [first team, second team] as boxed ints.
		int TeamID1 = (int)idList [0];
		int TeamID2 = (int)idList [1];

		List<SoldierScript> SoldiersListA = playerScript.fn_GetTeamSoldiers (TeamID1);
		List<SoldierScript> SoldiersListB = playerScript.fn_GetTeamSoldiers (TeamID2);

		foreach (SoldierScript soldier in SoldiersListA) {
			// Team A soldiers store team B's index. This value being above 0 is what
			// fn_CancelYiJieShow tests.
			soldier.skl_GetSetYiJieTeam = TeamID2;
			soldier.fn_AddBuffer (IconIDA, 1);

			StartCoroutine (soldier.IE_Shockwave (SoldierScript.ShockColor.Intensify));
		}
		foreach (SoldierScript soldier in SoldiersListB) {
			soldier.skl_GetSetYiJieShare = true;
			soldier.fn_AddBuffer (IconIDB, 1);

			StartCoroutine (soldier.IE_Shockwave (SoldierScript.ShockColor.Intensify));
		}
		yield return null;
	}

	//-

	public override IEnumerator fn_SkillOut_More (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// Each side is cleared only if its index is above 0. For example, idList [3, 0] ends the
		// link on team 3 alone.
		int TeamID1 = (int)idList [0];
		int TeamID2 = (int)idList [1];

		if (TeamID1 > 0) {
			List<SoldierScript> SoldiersListA = playerScript.fn_GetTeamSoldiers (TeamID1);
			foreach (SoldierScript soldier in SoldiersListA) {
				soldier.skl_GetSetYiJieTeam = 0;
				soldier.fn_RemoveBuffer (IconIDA);

				StartCoroutine (soldier.IE_Shockwave (SoldierScript.ShockColor.Weaken));
			}
		}
		if (TeamID2 > 0) {
			List<SoldierScript> SoldiersListB = playerScript.fn_GetTeamSoldiers (TeamID2);
			foreach (SoldierScript soldier in SoldiersListB) {
				soldier.skl_GetSetYiJieShare = false;
				soldier.fn_RemoveBuffer (IconIDB);

				StartCoroutine (soldier.IE_Shockwave (SoldierScript.ShockColor.Weaken));
			}
		}
			
		yield return null;
	}
}
