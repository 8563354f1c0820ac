/*
 * Runs a skill that powers down one of the opponent's teams for a time, shown with icon 8. The
 * reset clears barrack blocks and block group 2, then highlights opponent soldiers that can be
 * powered down, are not hidden and pass the level limit. The picked team goes out as Para1.
 * fn_SkillOut applies the power-down with synced HP, fn_SkillOut_More (skillID 2) reverses it, and
 * fn_SetRelogin restores the flag and icon on the opponent's soldiers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_MengWu : HeroClass.Skill_Base
{
	/// <summary>
	/// Buffer icon added with the power-down and removed when it ends.
	/// </summary>
	const int IconID = 8;

	public D_MengWu ()
	{

	}

	/// <summary>
	/// Sets only HIGHLIGHT, and only on oppBlocks, for soldiers passing all three tests; other
	/// blocks keep the state left by the clears in fn_SkillMode_Reset.
	/// </summary>
	void fn_ShowOppTeams_NotPowerDown ()
	{
		for (byte i = 0; i < LISTNUM_X; i++) {
			for (byte j = 0; j < LISTNUM_Y; j++) {
				SoldierScript CurSoldier = oppBlocks [i, j].soldierScript;
				if (CurSoldier && CurSoldier.skl_PowerDn_TestEnabel () && CurSoldier.skl_NotHidden () && playerScript.fn_TestLimitSoldierLV (CurSoldier)) {
					oppBlocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	//==============

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearBarrackBlockShow ();
		playerScript.fn_ClearBlocksShow (2);
		fn_ShowOppTeams_NotPowerDown ();

		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag ()
	{
		// Redraws only when Pick_2 changes; the selected team is drawn through oppScript.
		if (Pick_2 != BackupPickTrans) {
			if (fn_isPicking2HighOrSelect ()) {
				fn_SkillMode_Reset ();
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
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillWeaken);

		// Entries are dictionaries with boxed int "id" and "hp"; ids are looked up among the
		// opponent's soldiers, and missing ones are skipped.
		foreach (Dictionary<string,object> hpInfo in hpList) {
			
			int sID = (int)hpInfo ["id"];
			int hp = (int)hpInfo ["hp"];
			
			if (playerScript.oppScript.SoldiersSets.ContainsKey (sID)) {
				SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets [sID];
	
				// The flag is set before the HP sync. The delta hp - HitPoint is read before
				// fn_SetHP; for example, HitPoint 15 and hp 11 give -4.
				CurSoldier.skl_PowerDn (true);


				CurSoldier.fn_UpdateHP (hp - CurSoldier.HitPoint);
				CurSoldier.fn_SetHP (hp);
				CurSoldier.fn_AddBuffer (IconID, 1);
				
				StartCoroutine (CurSoldier.IE_Shockwave (SoldierScript.ShockColor.Weaken));
			}
		}
		
		yield return null;
	}
	
	//-
	
	public override IEnumerator fn_SkillOut_More (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// Only skillID 2 ends the effect; any other skillID finishes after one frame without
		// changes.
		if (skillID == 2) {
			foreach (Dictionary<string,object> hpInfo in hpList) {
				int sID = (int)hpInfo ["id"];
				int hp = (int)hpInfo ["hp"];
				
				if (playerScript.oppScript.SoldiersSets.ContainsKey (sID)) {
					SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets [sID];
					
					// Clears the flag and removes icon 8. The intensify shockwave shows the
					// opponent soldier recovering.
					CurSoldier.skl_PowerDn (false);
					
					CurSoldier.fn_UpdateHP (hp - CurSoldier.HitPoint);
					CurSoldier.fn_SetHP (hp);
					CurSoldier.fn_RemoveBuffer (IconID);
					
					StartCoroutine (CurSoldier.IE_Shockwave (SoldierScript.ShockColor.Intensify));
				}
			}
		}
		
		yield return null;
	}
	//-

	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		// idList holds opponent soldier ids; HP is not changed on reconnect.
		foreach (int sID in idList) {
			if (playerScript.oppScript.SoldiersSets.ContainsKey (sID)) {
				SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets [sID];

				CurSoldier.skl_PowerDn (true);
				CurSoldier.fn_AddBuffer (IconID, 1);
			}
		}
	}
}
