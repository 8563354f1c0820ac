/*
 * Runs a two-step trap skill: the player drops a Yin snare on one battle-line block and then a
 * Yang snare on another, and the second drop sends both blocks' X coordinates to the server. A
 * round that ends with only the Yin snare placed takes it back. Every snare object is tracked in
 * AllSnares, and each round start shortens its life. fn_SkillOut and fn_SetRelogin rebuild snares
 * from server lists, mirroring positions for the second player. On the local player's own side
 * they reuse a snare that is already there, and on the opponent's side they create a new one,
 * turned half a turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace HeroClass {
	public class I_ZouYan : Skill_Base {
		Transform PlaceFirstSnare;//放置第一个陷阱 
		/// <summary>
		/// Index 0 holds the block picked for the Yin snare and index 1 the block for the Yang
		/// snare; SetParament_Server reads both of their X coordinates.
		/// </summary>
		BlockScript[] place2Snare = new BlockScript[2];
		/// <summary>
		/// Every snare transform made by fn_CreateSnare is added here, and fn_RemoveSnare takes it
		/// out again.
		/// </summary>
		ArrayList AllSnares = new ArrayList();
		public override void fn_SkillMode_Reset() {
			playerScript.fn_ClearAllShow();
			playerScript.fn_ShowBattleLine (true);
			place2Snare = new BlockScript[2];
			PlaceFirstSnare = null;
			BackupPickTrans = null;
		}
		public override void fn_SkillUsed_RoundStart() {
			// Walking from the end means that if a snare is removed from AllSnares during the
			// call, the entries still to be visited do not shift.
			for (int i = (AllSnares.Count - 1); i >= 0; i--) {
				FX_Snare CurSnare = ((Transform)AllSnares [i]).GetComponent<FX_Snare> ();
				CurSnare.fn_SubductionRound (1);
			}
		}



		public override IEnumerator fn_SkillUsed_RoundEnd(){
			Debug.Log(place2Snare[1]+"  "+place2Snare[0] );
			// Only the Yin snare is down when the round ends, so it is taken back rather than left
			// as half a pair.
			if( place2Snare[1]==null && place2Snare[0]!=null )fn_SkillCancel();

			yield return null;
		}

		public override void fn_SkillMode_Drag() {
			
			if (Skill_Base.Pick_2 != BackupPickTrans) {
				if (fn_isPicking2HighOrSelect()) {
					playerScript.fn_SetPickFrameShow (1, PickBlock2_Script);					
				}
				else playerScript.fn_SetPickFrameShow (0, null);
			}
			BackupPickTrans = Skill_Base.Pick_2;
		}
		public override void fn_isSkillUseable () {
			if( fn_isPicking2HighOrSelect() ){
				// Dropping again on the block whose first child is the pending Yin snare removes
				// it. After DestroyImmediate, Unity's null check treats PlaceFirstSnare as null,
				// so the next valid drop places a Yin snare again.
				if (Skill_Base.Pick_2 && Skill_Base.Pick_2.childCount > 0 && Skill_Base.Pick_2.GetChild(0) == PlaceFirstSnare) {
					fn_RemoveSnare (PlaceFirstSnare);
				} else {
					if ( PlaceFirstSnare == null) {
						PlaceFirstSnare = fn_CreateSnare (Skill_Base.Pick_2, playerScript.MainScript.SnareYin);
						place2Snare [0] = PickBlock2_Script;
						// Clearing the backup makes the next drag redraw the pick frame, even over
						// the same block.
						BackupPickTrans = null;
					} else {
						fn_CreateSnare (Skill_Base.Pick_2, playerScript.MainScript.SnareYang);
						place2Snare [1] = PickBlock2_Script;
						// The Yang snare completes the pair, so both entries of place2Snare are
						// now set before the request goes out.
						SEND_SERVER ();
					}
					playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_PutDown);
				}
			} else  playerScript.fn_SetPickFrameShow (0, null);
		}

		//取消陷阱
		public override void fn_SkillCancel() {
			if (PlaceFirstSnare) {
				fn_RemoveSnare (PlaceFirstSnare);
				place2Snare = new BlockScript[2];
			}
		}
		//消除已有
		public void fn_RemoveSnare(Transform Snare) {
			AllSnares.Remove(Snare);
			DestroyImmediate(Snare.gameObject);
		}

		Transform fn_CreateSnare(Transform LineBlock, Transform YinYang) {
			Transform CurSnare = Instantiate(YinYang);
			CurSnare.gameObject.layer = LayerMask.NameToLayer("Snare");
			CurSnare.parent = LineBlock;
			CurSnare.localPosition = Vector3.zero;
			AllSnares.Add(CurSnare);
			FX_Snare FX_Snare = CurSnare.GetComponent<FX_Snare> ();
			FX_Snare.SelfSkillScript = this;
			return CurSnare;
		}

		public override void SetParament_Server() {
			Para1 = place2Snare[0].Coord_X;
			Para2 = place2Snare[1].Coord_X;
		}

		public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList) {
			
			// idList holds the Yin block position, the Yang block position, the Yin life, the Yang
			// life and the round number, in that order.
			int posID1 = (int)idList [0];
			int posID2 = (int)idList [1];

			if (playerScript.fn_isPlayer1 () == false)	{  
				//当前玩家为第二玩家     posID转化成反方索引 0 1 2 3 4 5 -> 5 4 3 2 1 0
				posID1 = 5 - posID1;
				posID2 = 5 - posID2;
			}
			// After mirroring, a server position of 1 becomes 4 for the second player.
			Transform BattleLineBlock1 = playerScript.BattleLine.GetChild (posID1);
			Transform BattleLineBlock2 = playerScript.BattleLine.GetChild (posID2);
            int LiveNumYin = (int)idList[2];
            int LiveNumYang = (int)idList[3];
            int RoundNum= (int)idList[4];
			Debug.Log("pos1:"+posID1+"  pos2:"+posID2+"  LiveNumYin:"+LiveNumYin+"  LiveNumYang:"+LiveNumYang+"  RoundNum:"+RoundNum);
			fn_ServerSnareCreate (BattleLineBlock1, playerScript.MainScript.SnareYin, LiveNumYin, RoundNum);
			fn_ServerSnareCreate (BattleLineBlock2, playerScript.MainScript.SnareYang, LiveNumYang, RoundNum);
			yield return null;
		}

		void fn_ServerSnareCreate(Transform LineBlock, Transform Snare, int LiveNum, int RoundNum) {
			if (playerScript.AVATAR.isPlayer ()) {
				// On the local player's side, an existing snare on the block only has its life
				// reset, so no duplicate is made.
				if (LineBlock.childCount > 0) {
					FX_Snare CurSnare = LineBlock.GetChild (0).GetComponent<FX_Snare> ();
					if (CurSnare) {
						CurSnare.SetLifeNum (LiveNum, RoundNum);
					} else {
						// A first child without FX_Snare is destroyed and replaced by a fresh
						// snare.
						fn_RemoveSnare (LineBlock.GetChild (0));
						Sub_CreateSnare (LineBlock, Snare, LiveNum, RoundNum);
					}
				} else {
					Sub_CreateSnare (LineBlock, Snare, LiveNum, RoundNum);
				}
			} else {//如果是敌方 旋转180度 看上去方向相反
				// On the opponent's side a snare is always created, and its second child is turned
				// 180 degrees about Y.
				Transform LineJingtrans = Sub_CreateSnare (LineBlock, Snare, LiveNum, RoundNum);
				LineJingtrans.GetChild (1).localEulerAngles = Vector3.up * 180;
			}

		}

		Transform Sub_CreateSnare(Transform LineBlock, Transform Snare, int LiveNum, int RoundNum) {
			Transform LineJingtrans = fn_CreateSnare (LineBlock, Snare);
			LineJingtrans.GetComponent<FX_Snare> ().SetLifeNum (LiveNum, RoundNum);
			return LineJingtrans;
		}


		public override void fn_SetRelogin(List<object> buffList, List<object> idList) {
			// This starts an empty list; snare objects already in the scene are not destroyed
			// here.
			AllSnares = new ArrayList ();
			// Each snare takes four entries: type, position, life and start round. For example, 8
			// entries rebuild two snares.
			for (int i = 0;  i < idList.Count ;i = i+4) {
				int snareType = (int)idList[i];	//snareType 为1 添加阴陷阱，否则添加阳陷阱
				int posID = (int)idList[i+1];	//在BattleBlock上添加需要posID
				if (playerScript.fn_isPlayer1 () == false)	 posID = 5 - posID;
				int snareLiveNum = (int)idList[i+2];	//生存回合数
				int snareRoundNum = (int)idList[i+3];	//开始回合数
				Debug.Log("idList  "+i/4+":  type:"+snareType+"  posID:"+posID+"  LiveNum:"+snareLiveNum+"  RoundNum:"+snareRoundNum);
				Transform SoldierBlock = playerScript.BattleLine.GetChild(posID);  
				Transform SnareToADD = snareType ==1 ? playerScript.MainScript.SnareYin : playerScript.MainScript.SnareYang;
				fn_ServerSnareCreate(SoldierBlock ,SnareToADD, snareLiveNum , snareRoundNum );
			}
		}
			
	}

}
