/*
 * Swaps one of the player's soldiers with one of the opponent's and exchanges their owners.
 * Pick-down checks the first block, and drag redraws highlights only when the pointer's block
 * changes. Release either sends both soldier IDs to the server or resets the display. fn_SkillOut
 * applies the server's reply: it exchanges the dictionary entries, moves each soldier onto the
 * other's block and binds it to the other side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class B_GuiGuZi : HeroClass.Skill_Base {
	
	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearAllShow();
		playerScript.fn_ShowSoldiers_Single();
		isPick1DownSuccess = false;
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_PickDown(){
		// isPick1DownSuccess stays false unless the first block passes the pickability check, and
		// both drag and release depend on it.
		if(playerScript.fn_IsBlockPickable(PickBlock1_Script , true))	isPick1DownSuccess = true;
	}

	public override void fn_SkillMode_Drag(){
		// Comparing with BackupPickTrans skips the redraw while the pointer stays on the same
		// block.
		if(Pick_2 != BackupPickTrans)
		{
			playerScript.fn_ClearBlocksShow(1);
			PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			playerScript.oppScript.fn_ShowSoldiers_Single();
			if(isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2)
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable(){
		if(isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2){
			SEND_SERVER ();
		}else fn_SkillMode_Reset();
	}
	
	public override void SetParament_Server(){
		//发送服务器信息			
		Para1 = PickBlock1_Script.soldierScript.sID;
		Para2 = PickBlock2_Script.soldierScript.sID;
	}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList
	                                        , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		// idList[0] is looked up in the player's own set and idList[1] in the opponent's set.
		SoldierScript soldier1 = playerScript.SoldiersSets [(int)idList [0] ];
		SoldierScript soldier2 = playerScript.oppScript.SoldiersSets [(int)idList [1] ];
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_Move);
		yield return StartCoroutine(fn_Move2Slodier (soldier1,soldier2));
		// After the move each soldier is turned 180 degrees and given the other player as owner,
		// and its layer is named after that new owner.
		soldier1.transform.localEulerAngles += new Vector3(0,180,0);
		soldier2.transform.localEulerAngles += new Vector3(0,180,0);
		soldier1.fn_SetPlayer (playerScript.oppScript,playerScript);
		soldier2.fn_SetPlayer (playerScript,playerScript.oppScript);
		soldier1.gameObject.layer = LayerMask.NameToLayer ("Soldier" + soldier1.playerScript.name);
		soldier2.gameObject.layer = LayerMask.NameToLayer ("Soldier" + soldier2.playerScript.name);
		soldier1.fn_SetSoldierText (true,"HP");
		soldier2.fn_SetSoldierText (true,"HP");
		soldier1.fn_ResetBufferPos ();
		soldier2.fn_ResetBufferPos ();		
		yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
	}
	
	private IEnumerator fn_Move2Slodier(SoldierScript soldier1,SoldierScript soldier2){
		// The two dictionary entries are exchanged before either move begins.
		playerScript.SoldiersSets.Remove (soldier1.sID);
		playerScript.oppScript.SoldiersSets.Remove (soldier2.sID);
		playerScript.SoldiersSets.Add (soldier2.sID,soldier2);
		playerScript.oppScript.SoldiersSets.Add (soldier1.sID,soldier1);
		// Both moves run at the same time, but only soldier1's move is awaited.
		StartCoroutine(soldier2.fn_MoveTo (soldier1.transform.parent.GetComponent<BlockScript>()));
		yield return StartCoroutine(soldier1.fn_MoveTo (soldier2.transform.parent.GetComponent<BlockScript>()));
	}
}
