/*
 * Breaks up a picked team. While dragging, the team under the pointer is shown, and release sends
 * that soldier's ID. The reply lists the team's soldiers with their new HP. Survivors become
 * single soldiers, the others are destroyed, and the picked soldier then plays a shockwave.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_QiHuanGong : HeroClass.Skill_Base {
	
	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearAllShow();
		playerScript.fn_ShowTeams();
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_Drag(){
		if(Pick_2 != BackupPickTrans){
			if(fn_isPicking2HighOrSelect() ){
				// Both branches reset the display, and a valid pick then shows its team on top.
				fn_SkillMode_Reset();
				playerScript.fn_SelectedTeamShow(PickBlock2_Script);
			}else fn_SkillMode_Reset();
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable(){
		if(fn_isPicking2HighOrSelect()){
			SEND_SERVER ();
		}else fn_SkillMode_Reset();
	}
	
	public override void SetParament_Server(){
		//发送服务器信息			
		Para1 = PickBlock2_Script.soldierScript.sID;
	}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList
	                                        , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillIntensify);
		int sId = (int)idList[0];
		Debug.Log ("hpListCount:"+hpList.Count+" sID:"+idList[0]);
		foreach (Dictionary<string,object> hpInfo in hpList) {
			int SoldierID = (int)hpInfo ["id"];
			int hp = (int)hpInfo ["hp"];
			SoldierScript LoopSoldier = playerScript.SoldiersSets [SoldierID];
			
			if (LoopSoldier == null)	continue;
			if (hp > 0) {
				// fn_UpdateHP receives the difference: HitPoint 5 and server hp 8 give +3.
				// fn_SetHP then stores the absolute value.
				if (hp != LoopSoldier.HitPoint)	LoopSoldier.fn_UpdateHP(hp - LoopSoldier.HitPoint, string.Empty);
				LoopSoldier.fn_SetHP ((int)hpInfo ["hp"]);
				// Team_Index 0 leaves the soldier outside any team. Its buffers, its current type
				// and its link line child are reset along with it.
				LoopSoldier.Team_Index = 0;
				LoopSoldier.fn_ClearAllBuffers();
				LoopSoldier.soldierType = LoopSoldier.OrgSoldierType;
				Transform LinkLine = LoopSoldier.GetComponent<Transform>().Find("LineRendererPF(Clone)");
				if(LinkLine)DestroyImmediate(LinkLine.gameObject);
			} else DestroyImmediate (LoopSoldier.gameObject);
		}
		
		SoldierScript PickSoldier = playerScript.SoldiersSets [sId];
		// The truth test on a Unity object also fails if the soldier was destroyed in the loop
		// above.
		if(PickSoldier)StartCoroutine(PickSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData (oID));
	}
}
