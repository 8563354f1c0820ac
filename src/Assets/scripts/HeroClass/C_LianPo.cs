/*
 * A click skill with no target: its button is available only while HitPoint is above 1, a click
 * sends it to the server at once, and its local result only plays the intensify sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class C_LianPo : HeroClass.Skill_Base {
    
    public override bool fn_isButtonabel_Special() {
        // HitPoint of 1 or lower keeps the button off.
        return playerScript.HitPoint > 1;
    }

    public override void fn_UseClickSkill() {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        yield return null;
    }
}
