/*
 * Toggles the player's UsingRenTu mode by passing a server-sent power value to skl_OnRentu. Skills
 * 1 and 2 apply the power in idList[0]. Skill 2 also brings each listed own soldier's HP into line
 * and plays a shockwave on it. Skill 3 only stores the power in LastPower. After an attack, an
 * active mode re-applies LastPower and then clears it. On relogin, a power of 0 or more re-applies
 * the mode and a negative one cancels the skill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class F_BaiQi:Skill_Base
    {
    public override bool fn_isButtonabel_Special()
    {
        Debug.Log("fn_isButtonabel_Special:"+playerScript.UsingRenTu);
       // The special button is available only while UsingRenTu is false.
       return !playerScript.UsingRenTu;
		
	}
        public override void fn_UseClickSkill(){SEND_SERVER();}
        public override IEnumerator fn_SkillOut(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList,Dictionary<int,Dictionary<int,List<Dictionary<string, int>>>> FightList){

		playerScript.MainScript.fn_PlayGlobalSound( playerScript.MainScript.Sound_SkillIntensify);
                // idList[0] is unboxed straight to int, so the server must send a boxed int here.
                int power=(int)idList[0];
		Debug.Log("白起技能1  power："+power);
		playerScript.skl_OnRentu(power); 
			
yield return null;
                      
  }


        public override IEnumerator fn_AttackAffter_Skill() {
            // Nothing happens when the mode is off, so LastPower keeps its value until a later
            // attack.
            if (!playerScript.UsingRenTu) { yield break; }
            Debug.Log("人屠结束："+playerScript.LastPower);
		playerScript.skl_OnRentu(playerScript.LastPower);
                playerScript.LastPower=0;
            yield return null; 
        }
        
 
        public override IEnumerator fn_SkillOut_More(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList) {
		if(skillID==2){
	               int power=(int)idList[0];
			Debug.Log("白起技能2  power："+power+"  hpList:"+hpList.Count);
			playerScript.skl_OnRentu( power);

			foreach(Dictionary<string, object> hpInfo in hpList){
			int sID=(int)hpInfo["id"];
			int hp=(int)hpInfo["hp"];
			// Ids that are not in the player's own SoldiersSets are skipped.
			if(playerScript.SoldiersSets.ContainsKey(sID)){
			SoldierScript CurSoldier=playerScript.SoldiersSets[sID];
			// The change is the new value minus the current one, e.g. HitPoint 5 and hp 8 give +3.
			// A zero change skips both HP calls, but the shockwave still plays.
			int subHp=hp-CurSoldier.HitPoint;
			if(subHp!=0)
			{
			// The delta is passed before fn_SetHP assigns the new value. In the other order, hp -
			// HitPoint would already be 0.
			CurSoldier.fn_UpdateHP(hp-CurSoldier.HitPoint,"");
			CurSoldier.fn_SetHP(hp);
			}
			StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));

			}
			}

		}

		else if(skillID==3){
			// The stored power takes effect only in fn_AttackAffter_Skill.
			playerScript.LastPower=(int)idList[0];
			Debug.Log("白起技能3  LastPower："+playerScript.LastPower);
		}            
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList,List<object> idList){
		int power=(int)idList[0];
		if(power>-1){playerScript.skl_OnRentu(power);}
		else{fn_SkillCancel();}
		// LastPower is cleared whichever branch runs.
		playerScript.LastPower=0;
            
        }



}
