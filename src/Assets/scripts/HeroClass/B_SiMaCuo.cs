/*
 * Extends a player's team with a matching neighbour. Reset highlights every team whose line can
 * grow at either end. Dragging onto a highlighted block shows that team and a pick frame, and
 * release sends its team index. The reply replaces unteamed soldiers with clones of a team member,
 * applies server HP and the team's display number, and draws one link line from the first member
 * to the last.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_SiMaCuo : HeroClass.Skill_Base {
	
	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearAllShow();
		fn_ShowEnableTeams();
		BackupPickTrans = null;
	}
	
	/// <summary>
	/// Scans X then Y and checks a team once per unbroken run of its cells. The same team is
	/// checked again if another team's soldier appears between its cells.
	/// </summary>
	private void fn_ShowEnableTeams(){	
		int curTeamIdx = -1;
		for (byte m = 0; m < LISTNUM_X; m++) {
			for (byte n = 0; n < LISTNUM_Y; n++) {
				SoldierScript LoopSoldier = Blocks [m, n].soldierScript;
				
				if (LoopSoldier && LoopSoldier.Team_Index > 0 && 
				    LoopSoldier.Team_Index != curTeamIdx) {
					curTeamIdx = LoopSoldier.Team_Index;
					fn_CheckTeamEnable(Blocks [m, n]);
				}					
			}
		}
	}
	
	private void fn_CheckTeamEnable(BlockScript curBlock){
		int teamIdx = curBlock.soldierScript.Team_Index;
		// Even team indices run along X with Y fixed, and odd ones run along Y with X fixed.
		// fn_GetTeamRange narrows minID and maxID from their start values of 5 and 0 to the team's
		// span.
		bool isTeamH = teamIdx % 2 == 0;
		int minID = 5;
		int maxID = 0;
		int teamConst = isTeamH ? curBlock.Coord_Y : curBlock.Coord_X;
		playerScript.fn_GetTeamRange (isTeamH, teamConst, teamIdx, ref minID, ref maxID);
					
		// Example: an even team on row 3 spanning X 1 to 3 checks Blocks[0,3] here and Blocks[4,3]
		// below. A free neighbour of the same kind makes the team's cells highlighted.
		if (minID > 0) {
			BlockScript tempBlock = isTeamH ? Blocks [minID - 1, teamConst] :Blocks [teamConst, minID - 1];
			SoldierScript CheckSoldier = tempBlock.soldierScript;
			
			// This lower end compares OrgSoldierType and uses fn_Not_FCT, and only this end calls
			// fn_SelectedTeamShow. The upper end compares soldierType and uses fn_NotTraitor.
			if (CheckSoldier && CheckSoldier.OrgSoldierType == curBlock.soldierScript.OrgSoldierType && 
			    CheckSoldier.Team_Index == 0 && 
			    CheckSoldier.fn_Not_FCT()) {
				playerScript.fn_SelectedTeamShow(curBlock);
				for (int i = minID; i <= maxID; i++) {
					BlockScript showBlock = isTeamH ? Blocks [i, teamConst] :Blocks [teamConst, i];
					showBlock.fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
				}
			}					
		}
		if (maxID < 5) {
			BlockScript tempBlock = isTeamH ? Blocks [maxID + 1, teamConst] :Blocks [teamConst, maxID + 1];
			SoldierScript CheckSoldier = tempBlock.soldierScript;					
			if (CheckSoldier && CheckSoldier.soldierType == curBlock.soldierScript.soldierType && 
			    CheckSoldier.Team_Index == 0 && CheckSoldier.fn_NotTraitor()) {
				for (int i = minID; i <= maxID; i++) {
					BlockScript showBlock = isTeamH ? Blocks [i, teamConst] :Blocks [teamConst, i];
					showBlock.fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
				}
			}
		}
	}

	public override void fn_SkillMode_Drag(){	
		if(Pick_2 != BackupPickTrans)
		{
			// Only blocks highlighted by fn_ShowEnableTeams are accepted. Any other block resets
			// the display and hides the pick frame.
			if(PickBlock2_Script && PickBlock2_Script.displayState == BlockScript.DisplayState.HIGHLIGHT)
			{
				playerScript.fn_SelectedTeamShow(PickBlock2_Script);
				playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
			}else {
				fn_SkillMode_Reset();
				playerScript.fn_SetPickFrameShow(0, null);
			}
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
		Para1 = PickBlock2_Script.soldierScript.Team_Index;
	}
	
	private SoldierScript fn_CopySoldier (SoldierScript teamSoldier,SoldierScript singleSoldier,int sid)
	{
		// The block transform is saved before the single soldier is destroyed. The clone is placed
		// under it with the same sid and set as the block's soldier.
		Transform curTrans = singleSoldier.transform.parent;
		playerScript.DestroyRemoveSoldierSets (singleSoldier.sID);
		
		SoldierScript newSoldier = playerScript.fn_CloneNewSoldier (teamSoldier.transform, curTrans,sid).GetComponent<SoldierScript> ();
		newSoldier.fn_SetSoldierText (true, "HP");
		curTrans.GetComponent<BlockScript> ().soldierScript = newSoldier;
		return newSoldier;
	}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList
	                                        , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillIntensify);
		SoldierScript refSoldier = null;
		List<int> teamSoldiers = new List<int> ();
		// Collects the hpList soldiers into teamSoldiers in slfBlocks order. The template is the
		// first teamed soldier that has no link line child.
		foreach (BlockScript block in playerScript.slfBlocks) {
			SoldierScript CurSoldier = block.soldierScript;			
			if (CurSoldier == null)	continue;
			
			for(int i=0;i<hpList.Count;i++){//根据服务器的顺序来统一自己的数据
				Dictionary<string,object> soldierInfo = (Dictionary<string,object>)hpList[i];
				int sID = (int)soldierInfo["id"];
				if(CurSoldier.sID == sID){
					teamSoldiers.Add(CurSoldier.sID);
					if(refSoldier == null && CurSoldier.Team_Index > 0 && 
						!CurSoldier.transform.Find("LineRendererPF(Clone)"))	refSoldier = CurSoldier;
					break;
				}
			}
		}
		
		int wt = (int)idList[0];
		foreach(Dictionary<string,object> soldierInfo in hpList){
			//idList[0]是组队显示编号不能改名
			int sID = (int)soldierInfo["id"];
			int hp = (int)soldierInfo["hp"];
			if(playerScript.SoldiersSets.ContainsKey(sID)){
				SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
				if(hp != CurSoldier.HitPoint)CurSoldier.fn_UpdateHP(hp - CurSoldier.HitPoint, string.Empty);
				Debug.Log("hpList.Count:"+hpList.Count+"  TeamID:"+playerScript.SoldiersSets[sID].Team_Index
					+"  sID:"+sID+"  wt:"+wt);
				// An unteamed soldier is replaced by a clone of refSoldier first, so fn_SetHP and
				// the steps after it act on the clone.
				if(playerScript.SoldiersSets[sID].Team_Index == 0)	CurSoldier = fn_CopySoldier(refSoldier,CurSoldier,sID);
				CurSoldier.fn_SetHP(hp);		
				Transform LinkLine = CurSoldier.transform.Find("LineRendererPF(Clone)");
				if(LinkLine)DestroyImmediate(LinkLine.gameObject);
				CurSoldier.fn_SetWT(wt,false);
				StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
			}
		}
		// The line joins the first and last entries of teamSoldiers, and the first soldier's
		// display number is set once more after the line is drawn.
		playerScript.fn_CreateLinkLine (playerScript.SoldiersSets [teamSoldiers [0] ].transform
		                                , playerScript.SoldiersSets [teamSoldiers [teamSoldiers.Count - 1] ].transform
		                                , true);
		playerScript.SoldiersSets [teamSoldiers [0] ].fn_SetWT (wt, false);		
		yield return null;		                                        
	}
}
