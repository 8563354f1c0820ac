/*
 * Runs a skill that applies a wood-up effect, shown with icon 12, to one of the player's own
 * teams. Picking and sending follow the same drag, release and reset cycle as the other team
 * skills: the picked team index goes out as Para1. fn_SkillOut applies the server result in one of
 * two ways, chosen by the first idList value, and fn_SetRelogin reapplies the effect to listed
 * soldier ids after a reconnect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_LuBan : HeroClass.Skill_Base
{
	/// <summary>
	/// Icon number passed to every skl_WoodUp call in this class.
	/// </summary>
	const int IconID = 12;

	public D_LuBan ()
	{

	}

	//==============

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow ();
		playerScript.fn_ShowTeams ();

		fn_CancelWoodUpShow ();

		BackupPickTrans = null;
	}

	/// <summary>
	/// Sets back to NORMAL the blocks whose soldier gets false from skl_WoodUp_TestEnabel, so those
	/// soldiers are not offered as targets; it runs after fn_ShowTeams in the reset.
	/// </summary>
	void fn_CancelWoodUpShow ()
	{
		for (byte i = 0; i < LISTNUM_X; i++) {
			for (byte j = 0; j < LISTNUM_Y; j++) {
				SoldierScript CurSoldier = Blocks [i, j].soldierScript;
				if (CurSoldier && !CurSoldier.skl_WoodUp_TestEnabel ()) {
					Blocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag ()
	{
		// Redraws only when Pick_2 differs from the last seen transform.
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect ()) {
				fn_SkillMode_Reset ();
				playerScript.fn_SelectedTeamShow (PickBlock2_Script);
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
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillIntensify);

		// idList is [mode flag, team index]. A flag of 1 applies the effect to the whole team
		// without HP changes; any other value applies it only to the soldiers in hpList, after
		// syncing their HP.
		bool Normal_Wood = (int)idList [0] == 1;
		int TeamID = (int)idList [1];

		if (Normal_Wood) {
			List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers (TeamID);
			foreach (SoldierScript soldier in SoldiersList) {
				soldier.skl_WoodUp (IconID);
			}

		} else {
			foreach (Dictionary<string, object> hpInfo in hpList) {
				int sID = (int)hpInfo ["id"];
				int hp = (int)hpInfo ["hp"];

				if (playerScript.SoldiersSets.ContainsKey (sID)) {
					SoldierScript CurSoldier = playerScript.SoldiersSets [sID];

					// The HP delta is taken from the current HitPoint before fn_SetHP writes the
					// new value.
					CurSoldier.fn_UpdateHP (hp - CurSoldier.HitPoint);
					CurSoldier.fn_SetHP (hp);
					CurSoldier.skl_WoodUp (IconID);
				}
			}
		}

		yield return null;
	}

	//-

	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		// After a reconnect only the effect is restored; HP is not touched here.
		foreach (int sID in idList) {
			if (playerScript.SoldiersSets.ContainsKey (sID)) {
				SoldierScript CurSoldier = playerScript.SoldiersSets [sID];
				CurSoldier.skl_WoodUp (IconID);
			}
		}
	}
}
