/*
 * Rebuilds the player's barrack. At round start the skill cost is reset, and a click sends the
 * skill straight to the server. The server's reply then replaces the barrack contents.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class A_ZhaoShe : HeroClass.Skill_Base {
	
	public override void fn_SkillUsed_RoundStart()
	{
		playerScript.skl_ResetSkillConsume();
	}

	public override void fn_UseClickSkill(){SEND_SERVER ();}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList
	                                        , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_Move);
		playerScript.fn_ClearBarrackSoldiers ();
		// The old barrack soldiers are cleared first, then the barrack is rebuilt from the
		// server's soldiersList and the cost is set to 0.
		playerScript.fn_ResetBarrack (soldiersList);
		playerScript.fn_SetSkillConsume (0);
		yield return null;
	}

}
