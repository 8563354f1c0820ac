/*
 * Swaps the contents of two blocks on the opponent's board, and the second block may be empty. The
 * first pick must hold a soldier, and then the opponent's empty blocks in the other columns are
 * highlighted as targets. Release sends both blocks as board indices. The reply moves the soldier
 * or soldiers and then waits on the opponent's Wait_FroutOrder_AverageHP.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class B_PangJuan : HeroClass.Skill_Base {
	
	public override void fn_SkillMode_Reset(){
		playerScript.fn_ClearAllShow();
		playerScript.oppScript.fn_ShowSoldiers_Single();
		isPick1DownSuccess = false;
		BackupPickTrans = null;
	}
	
	/// <summary>
	/// For each column except CurBlock's, scans n upward and highlights the first empty block. A
	/// null CurBlock skips no column. Example: CurBlock is at Coord_X 2 and column 0 holds soldiers
	/// at n 0 and 1, so block [0,2] is highlighted and column 2 is skipped entirely.
	/// </summary>
	private void fn_BackBlocksShow_Opp(BlockScript CurBlock){
		for(byte m=0; m<LISTNUM_X ; m++){
			for(byte n=0; n<LISTNUM_Y; n++){
				if(CurBlock != null && m == CurBlock.Coord_X)break;
				if(oppBlocks[m,n].soldierScript == null){
					oppBlocks[m,n].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
					break;
				}
			}
		}
	}

	public override void fn_SkillMode_PickDown(){
		if(fn_Pick1isSoldier()){
			isPick1DownSuccess = true;
			Skill_Base.PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			fn_BackBlocksShow_Opp(PickBlock1_Script);
		}
	}

	public override void fn_SkillMode_Drag(){
		// Both branches redraw the same base, and a valid second pick is also marked SELFSELECT.
		if(Pick_2 != BackupPickTrans && isPick1DownSuccess)
		{
			if(fn_isPicking2HighOrSelect()){
				playerScript.fn_ClearBlocksShow(1);
				playerScript.oppScript.fn_ShowSoldiers_Single();
				PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
				playerScript.oppScript.fn_BackBlocksShow(PickBlock1_Script);
				PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
			}else {
				playerScript.fn_ClearBlocksShow(1);
				playerScript.oppScript.fn_ShowSoldiers_Single();
				PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
				playerScript.oppScript.fn_BackBlocksShow(PickBlock1_Script);
			}
		}
		BackupPickTrans = Pick_2;
	}

	public override void fn_isSkillUseable(){
		if(isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_2 != Pick_1){
			SEND_SERVER ();
		}else fn_SkillMode_Reset();
	}
	
	public override void SetParament_Server(){
		//发送服务器信息			
		Para1 = PickBlock1_Script.Coord_Y * 6 + PickBlock1_Script.Coord_X;
		Para2 = PickBlock2_Script.Coord_Y * 6 + PickBlock2_Script.Coord_X;
	}
	
	public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList
	                                        , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		Debug.Log("交换的兵：" + idList[0]+"  "+ idList[1]);
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_Move);
		Transform oppTrans = playerScript.oppScript.transform;
		// The ids in idList are used directly as child indices under the opponent's transform.
		BlockScript Block1 = oppTrans.GetChild((int)idList[0]).GetComponent<BlockScript> ();
		BlockScript Block2 = oppTrans.GetChild((int)idList[1]).GetComponent<BlockScript> ();
		yield return StartCoroutine(fn_Move_1or2Slodier (Block1,Block2));
		yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP (oID));
	}
	
	private IEnumerator fn_Move_1or2Slodier(BlockScript Block1,BlockScript Block2){
		// If Block2 holds a soldier, that soldier moves to Block1 at the same time; only Block1's
		// move is awaited.
		if(Block2.soldierScript)	StartCoroutine(Block2.soldierScript.fn_MoveTo(Block1));
		yield return StartCoroutine(Block1.soldierScript.fn_MoveTo(Block2));
	}
}
