/*
 * Skill that may target one soldier on either side. Reset highlights through
 * fn_ShowSoldiers_Single on both boards, and a release on a valid block sends which board it sits
 * on plus the soldier ID. The reply replaces that soldier in its block and waits for the team data
 * check only when the soldier was on the caster's side.
 */
using UnityEngine;

public class E_ZhaoGao : HeroClass.Skill_Base
{
	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow();
		playerScript.oppScript.fn_ShowSoldiers_Single();
		playerScript.fn_ShowSoldiers_Single();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans)
		{
			if (fn_isPicking2HighOrSelect())
			{
				playerScript.oppScript.fn_ShowSoldiers_Single();
				playerScript.fn_ShowSoldiers_Single();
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
		// Side code is 1 when the picked block's parent object is named Player1, otherwise 2.
		Para1 = Pick_2.parent.name == "Player1" ? 1 : 2;
		Para2 = PickBlock2_Script.soldierScript.sID;
	}

	public override System.Collections.IEnumerator fn_SkillOut(int oID, int skillID, System.Collections.Generic.List<object> soldiersList, System.Collections.Generic.List<object> hpList, System.Collections.Generic.List<object> idList,
	System.Collections.Generic.Dictionary<int, System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>>> FightList) {

		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillChange);
		
		// idList[0] equal to 1 selects the caster's own player and any other value the opponent;
		// idList[1] is the soldier ID.
		bool Sefl_Opp = (int)idList[0] == 1;
		int sID = (int)idList[1];

		PlayerScript CurPlayer = Sefl_Opp ? playerScript : playerScript.oppScript;
		SoldierScript CurSoldier = CurPlayer.SoldiersSets[sID];
		Transform Block = CurSoldier.transform.parent;
		CurPlayer.DestroyRemoveSoldierSets(sID);
		Transform NewSoldier = CurPlayer.fn_CreateNewSoldier(soldiersList[0], Block);
		SoldierScript NewScript = NewSoldier.GetComponent<SoldierScript>();
		StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));
		NewScript.fn_SetSoldierText(true, "HP");
		Block.GetComponent<BlockScript>().soldierScript = NewScript;
		StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Change));

		if (Sefl_Opp)
		{
			yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
		}
		// Both branches end with one extra frame.
		yield return null;
	}

}
