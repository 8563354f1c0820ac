/*
 * Plays a beam animation over the hero, then applies the server's results. These cover damage to
 * the opposing hero, HP for soldiers on either board, and damage to the opponent's shield. fn_Init
 * builds the beam once, from MainScript.JiGuang. fn_SkillOut waits for the animation before
 * applying any damage, and fn_ClearObjects destroys the beam. Soldier ids are looked up first in
 * the player's SoldiersSets and then in the opponent's.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeroClass;

public class F_QinShiHuang:Skill_Base
    {
	RectTransform rectJG;
	Image imgJG;
	public override void fn_Init(){
           if(rectJG==null){fn_InitJG();}
	}

	void fn_InitJG(){
	// The beam shares ComboRect's parent, and sibling index 12 sets where it draws among the other
	// children.
	rectJG=GameObject.Instantiate(playerScript.MainScript.JiGuang)as RectTransform;
	rectJG.SetParent(playerScript.ComboRect.parent);
        rectJG.SetSiblingIndex(12);
        rectJG.anchoredPosition=Vector2.zero;
        imgJG=rectJG.GetComponent<Image>();
	}
        public override void fn_UseClickSkill(){SEND_SERVER();}
		SoldierScript GetSoldier_In2Players(int sID){
		if (playerScript.SoldiersSets.ContainsKey(sID)) {
						return playerScript.SoldiersSets[sID];
				}
		if(playerScript.oppScript.SoldiersSets.ContainsKey(sID)){
		return playerScript.oppScript.SoldiersSets[sID];
				}
				return null;
		}
    
    IEnumerator IE_JiGuang(){
    playerScript.MainScript.fn_PlayGlobalSound( playerScript.MainScript.Sound_SkillIntensify);
    // The hero's world position becomes a screen point and then a UI position. x is then moved
    // left by 360.
    Vector2 pos=UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(playerScript.HeroTrans.position),true);
    pos.x-=(400-40);
    // For Player1 the beam sits at y 50. Otherwise it sits at y 1230 and is turned 180 degrees.
    if(PlayerTrans.name=="Player1"){
    rectJG.anchoredPosition=new Vector2(pos.x,50);
    }
    else{
    rectJG.anchoredPosition=new Vector2(pos.x,1280-50);
    rectJG.eulerAngles=new Vector3(0,0,180);
    }

    float Leng=Screen.height+20;
    imgJG.enabled=true;
    float delay=0;float showTime=0.7f;
    imgJG.color=new Color(1,1,1,0);
    // First phase, 0.7 s. Mathf.Lerp clamps t, so the width reaches 200 at a third of the phase
    // and the height reaches screen height + 20 at 0.4. Alpha rata*10 passes 1 after a tenth of
    // the phase.
    while(delay<showTime){
        delay+=Time.deltaTime;
        float rata=delay/showTime;
        imgJG.color=new Color(1,1,1,rata*10);
        rectJG.sizeDelta=new Vector2(Mathf.Lerp(120,200,rata*3),Mathf.Lerp(120,Leng,rata*2.5f));
        yield return null;
    }
    delay=0;showTime=0.3f;
    // Second phase, 0.3 s. The width narrows from 200 to 20 by the halfway point. Alpha goes from
    // 2 to 0, so it drops below 1 only in the second half.
    while(delay<showTime){
        delay+=Time.deltaTime;
        float rata=delay/showTime;
        rectJG.sizeDelta=new Vector2(Mathf.Lerp(200,20,rata*2),Leng);
        imgJG.color=new Color(1,1,1,Mathf.Lerp(2,0,rata));
        yield return null;
    }
    imgJG.enabled=false;
    }


     public override IEnumerator fn_SkillOut(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList,Dictionary<int,Dictionary<int,List<Dictionary<string, int>>>> FightList){ 
		yield return StartCoroutine(IE_JiGuang());
		
int HeroHp=playerScript.oppScript.AVATAR.HeroHp;
// Damage is the opponent's HitPoint minus AVATAR.HeroHp, e.g. 30 - 22 = 8.
int HeroDamage=playerScript.oppScript.HitPoint-HeroHp;
// Slow time is switched on only when this damage kills the hero, and it is switched off after the
// soldier loop.
bool KillHero=playerScript.oppScript.fn_KillHeroSelf_SlowTime(HeroDamage);
if(KillHero){playerScript.oppScript.fn_OnSlowTime(true);}
playerScript.oppScript.fn_GeneralHeroDamage(HeroDamage,true);

		foreach(Dictionary<string, object> hpInfo in hpList){
			int sID=(int)hpInfo["id"];

			int hp=(int)hpInfo["hp"];
			Debug.Log("始皇之怒："+sID+"  "+hp);
			SoldierScript CurSoldier=GetSoldier_In2Players(sID);
			if(CurSoldier){
			CurSoldier.fn_UpdateHP(hp-CurSoldier.HitPoint,string.Empty);
			CurSoldier.fn_SetHP(hp);
				// An own soldier at 0 HP goes through fn_CheckDestroy only when its Team_Index is
				// 0. A soldier found only on the opponent's board is destroyed with
				// PowerAddTo.Self.
				if(CurSoldier.HitPoint<=0)
					{
							if(playerScript.SoldiersSets.ContainsKey(sID)){
							if(CurSoldier.Team_Index==0) {CurSoldier.fn_CheckDestroy(false,SoldierScript.PowerAddTo.None);}
							}
							else{
							CurSoldier.fn_DestroySelf(SoldierScript.PowerAddTo.Self);
							}
					}


			}

			
			// An entry with id 0 is applied to the opponent's shield as a negative change. Shield
			// recovery then follows after 0.5 s.
			if(sID==0){
			playerScript.oppScript.fn_UpdateShieldHP(-hp);
			yield return new WaitForSeconds(0.5f);
			playerScript.oppScript.fn_AffterRecoverShield();
			}

			
						
		}
		yield return new WaitForSeconds(0.25f);
		playerScript.oppScript.fn_OnSlowTime(false);
		// Both sides start reordering in parallel. Only the new-team check is awaited.
		StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID ));
		StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID ));
yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));                
  }

     public override void fn_ClearObjects(){
     if(rectJG!=null){GameObject.DestroyImmediate(rectJG.gameObject);}
     }

}
