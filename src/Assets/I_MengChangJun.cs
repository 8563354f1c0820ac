/*
 * Lets a player place three linked holes and keeps them in step with server messages.
 * fn_isSkillUseable counts PlaceCount from 0 to 3. Each pick creates a hole through fn_CreateHole:
 * the first is always a portal, and the later two are portals on the battle line, defense holes on
 * the player's own board or attack holes on the opponent's board. The third pick sends the three
 * blocks, which SetParament_Server encodes. Server replies in fn_SkillOut, fn_SkillOut_More and
 * fn_SetRelogin set isHasHole, the remaining rounds and the consumed flag, and on the non-Player1
 * side rebuild the holes from ids. fn_SkillUsed_RoundEnd counts rounds down, and fn_DestroyAllHole
 * clears AllHoles and resets every piece of hole state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class I_MengChangJun : Skill_Base
{
	/// <summary>
	/// Range limit for highlighting: board blocks need a distance below 3, battle line slots an
	/// offset below 4.
	/// </summary>
	private const int RangeGrid = 3;
	/// <summary>
	/// Hole model scale when fresh (StartSize) and after growing (LastSize); fn_CreateHole uses
	/// LastSize when isInit is false.
	/// </summary>
	private const float StartSize = 0.9F;
	private const float LastSize = 1.3F;

	/// <summary>
	/// Holes placed in the current use, 0 to 3; a value of 1 or 2 at round end means placement was
	/// left unfinished.
	/// </summary>
	private int PlaceCount;
	/// <summary>
	/// Set by server replies; while true the special button is disabled.
	/// </summary>
	private bool isHasHole;
	/// <summary>
	/// Set when the server reports the holes consumed; the next round end then destroys them.
	/// </summary>
	private bool isHoleUsed;

	[HideInInspector]
	public int LifeRound;
	/// <summary>
	/// Transforms of every hole created, whether by placement or from server ids.
	/// </summary>
	private ArrayList AllHoles = new ArrayList ();
	/// <summary>
	/// Blocks picked in order; index PlaceCount - 1 at each pick, later encoded into Para1..Para3.
	/// </summary>
	private BlockScript[] place3Hole = new BlockScript[3];

	private Transform BattleLine;
	

	public override void fn_Init ()
	{
		// Must run before the range and placement methods, which read BattleLine.
		BattleLine = GameObject.Find ("BattleLine").transform;
	}

	public override void fn_SkillMode_Reset ()
	{//在播放技能特效的时候（中场休息前）重置(清楚当前选择了的块)
		playerScript.fn_ClearAllShow ();
		
		// Battle line shown so the first pick can land on it; nulling BackupPickTrans forces the
		// next drag to redraw the pick frame.
		playerScript.fn_ShowBattleLine (true);
		
		PlaceCount = 0;
		place3Hole = new BlockScript[3];

		BackupPickTrans = null;
	}

	/// <summary>
	/// Stores the round count and pushes it to each hole: isInit is true only at 3, and the text
	/// sits on NumberBottom's first child.
	/// </summary>
	private void fn_SetHoleRound (int RoundNum)
	{
		LifeRound = RoundNum;
		for (int i = 0; i < AllHoles.Count; i++) {
			Transform Hole = (Transform)AllHoles [i];
			Hole.GetComponent<FX_Hole> ().isInit = LifeRound == 3;
			Hole.FindChild ("NumberBottom").GetChild (0).GetComponent<TextMesh> ().text = LifeRound.ToString ();
		}
	}

	public override IEnumerator fn_SkillUsed_RoundEnd ()
	{
		Debug.Log ("fn_SkillUsed_RoundEnd  isHasHole:" + isHasHole + "  isHoleUsed:" + isHoleUsed + "  PlaceCount:" + PlaceCount + "  LifeRound:" + LifeRound + "  AllHoles:" + AllHoles.Count);
		// Some holes exist but fewer than three were placed, so the whole placement is dropped.
		if (PlaceCount > 0 && PlaceCount < 3) {
			fn_DestroyAllHole ();
			yield break;
		}

		if(isHasHole){
			// One round spent per round end. Example: server sets 3, first end gives 2 (grow and
			// show counters), second gives 1, third gives 0 and destroys.
			LifeRound--;
			fn_SetHoleRound (LifeRound);
		
			if (isHoleUsed || LifeRound == 0) {
				fn_DestroyAllHole ();
			
			}else if (LifeRound == 2) {
				// 0.3 s tween: progress 1 - Delay/0.3 runs 0 to 1, scaling child 1 from 0.9 to
				// 1.3; Clamp01 stops Delay at 0 so the last frame is exactly full size.
				float Delay = 0.3F;
				while (Delay > 0) {
					Delay = Mathf.Clamp01 (Delay - Time.deltaTime);
					for (int i = 0; i < AllHoles.Count; i++) {
						((Transform)AllHoles [i]).GetChild (1).localScale = Vector3.Lerp (Vector3.one * StartSize, Vector3.one * LastSize, 1 - Delay / 0.3F);
					}
					yield return null;
				}
				// After growing, counters appear and only portal holes get their SphereCollider
				// enabled.
				for (int i = 0; i < AllHoles.Count; i++) {
					((Transform)AllHoles [i]).FindChild ("NumberBottom").gameObject.SetActive (true);
					if (((Transform)AllHoles [i]).GetComponent<FX_Hole> ().holeMode == FX_Hole.HoleMode.Portal) {
						((Transform)AllHoles [i]).GetComponent<SphereCollider> ().enabled = true;
					}
				}
			}
		}
		Debug.Log("结束回合：  AllHoles:" + AllHoles.Count);
		yield return null;
	}

	public override void fn_SkillMode_Drag ()
	{
		// Frame is redrawn only when the hovered object changes: Block tag gets style 2, other
		// selectable targets such as battle line slots get style 1, anything else 0.
		if (Pick_2 != BackupPickTrans) {
			
			if (fn_isPicking2HighOrSelect ()) {
				if (Pick_2.CompareTag ("Block")) {
					playerScript.fn_SetPickFrameShow (2, PickBlock2_Script);
				} else {
					playerScript.fn_SetPickFrameShow (1, PickBlock2_Script);
				}
			} else {
				playerScript.fn_SetPickFrameShow (0);
			}
		}
		
		BackupPickTrans = Pick_2;
	}

	/// <summary>
	/// Highlights a block as a hole target unless a child already carries FX_Hole or its soldier is
	/// a flag; otherwise resets it to normal.
	/// </summary>
	void Sub_TestBlocksShow (BlockScript CurBlock)
	{
		Transform tempTrans = CurBlock.transform;
		SoldierScript TempSolider = CurBlock.soldierScript;
		bool isHighLight = true;
		for (int i = 0; i < tempTrans.childCount; i++) {//过滤块上的 ： 空血兵  旗子
			if (tempTrans.GetChild (i).GetComponent<FX_Hole> () || (TempSolider && TempSolider.soldierType == SoldierScript.SoldierType.FLAG)) {
				isHighLight = false;
			}
		}
	
		if (isHighLight) {
			CurBlock.fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
		} else {
			CurBlock.fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
		}
	}

	/// <summary>
	/// Distance is column offset plus row i; own columns count as j for Player1 and 5 - j
	/// otherwise, opponent columns the reverse. Example, Player1 and CurRow 2: own (3,0) gives 1
	/// and is tested, own (3,2) gives 3 and is skipped, opponent (3,0) gives |5-3-2|+0 = 0.
	/// </summary>
	public void fn_RangeBlocksShow (int CurRow)
	{//单个选择为 前3列
		for (byte i = 0; i < LISTNUM_Y; i++) {
			for (byte j = 0; j < LISTNUM_X; j++) {
				bool isPlayer1 = PlayerTrans.name.Equals ("Player1");
				int TouchDistance_1 = Mathf.Abs ((isPlayer1 ? j - CurRow : 5 -j - CurRow)) + i;
				int TouchDistance_2 = Mathf.Abs ((isPlayer1 ? 5 -j - CurRow : j - CurRow)) + i;
				if (TouchDistance_1 < RangeGrid) {
					Sub_TestBlocksShow (Blocks [j, i]);
				}
				if (TouchDistance_2 < RangeGrid) {
					Sub_TestBlocksShow (oppBlocks [j, i]);
				}
			}
		}
	}
	
	public void fn_RangeBattleLineShow (int FirstPos)
	{//单个选择为 前3 内
		for (byte i = 0; i < LISTNUM_X; i++) {
			Transform TempSoldierTrans = BattleLine.GetChild (i);
			// Example FirstPos 1: slots 0 to 4 pass the offset test and are highlighted if empty;
			// all others go normal with a dimmed yellow tint.
			if (Mathf.Abs (i - FirstPos) < RangeGrid + 1 && TempSoldierTrans.childCount == 0) {
				TempSoldierTrans.GetComponent<BlockScript> ().fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
			} else {
				TempSoldierTrans.GetComponent<BlockScript> ().fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
				TempSoldierTrans.GetComponent<Renderer> ().material.color = Color.yellow * 0.7f;
			}
		}
	}

	public override bool fn_isButtonabel_Special ()
	{
		return !isHasHole;
	}

	public override void fn_isSkillUseable ()
	{//异步
		if (fn_isPicking2HighOrSelect ()) {
			
			// True when the pick is a battle line slot rather than a board block.
			bool isMidPick = PickBlock2_Script.transform.parent == BattleLine;
			switch (PlaceCount) {
			case 0:
				// First hole is always a portal; range highlighting around its column then limits
				// where the next two can go.
				PlaceCount = 1;//第一个对象 出现方块
				fn_CreateHole (FX_Hole.HoleMode.Portal, PickBlock2_Script);
				place3Hole [0] = PickBlock2_Script;
				fn_RangeBattleLineShow (PickBlock2_Script.Coord_X);
				fn_RangeBlocksShow (PickBlock2_Script.Coord_X);
				BackupPickTrans = null;
				break;
			case 1:	
				PlaceCount = 2;//第二个对象 出现方块
				place3Hole [1] = PickBlock2_Script;
				// Battle line pick gives another portal and hides the line; own board gives
				// defense and clears own highlights; otherwise attack, with the chosen opponent
				// column set back to normal.
				if (isMidPick) {
					fn_CreateHole (FX_Hole.HoleMode.Portal, PickBlock2_Script);
					playerScript.fn_ShowBattleLine (false);
					fn_RangeBlocksShow (PickBlock2_Script.Coord_X);
				} else if (PickBlock2_Script.transform.parent == PlayerTrans) {
					fn_CreateHole (FX_Hole.HoleMode.Defense, PickBlock2_Script);
					playerScript.fn_ClearBlocksShow (1);
				} else {
					fn_CreateHole (FX_Hole.HoleMode.Attack, PickBlock2_Script);
					for (byte i = 0; i < LISTNUM_Y; i++) {
						oppBlocks [PickBlock2_Script.Coord_X, i].fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
					}
				}
				BackupPickTrans = null;
				break;
			case 2:
				PlaceCount = 3;//第三个对象 出现方块
				place3Hole [2] = PickBlock2_Script;
				if (isMidPick) {
					fn_CreateHole (FX_Hole.HoleMode.Portal, PickBlock2_Script);
				} else if (PickBlock2_Script.transform.parent == PlayerTrans) {
					fn_CreateHole (FX_Hole.HoleMode.Defense, PickBlock2_Script);
				} else {
					fn_CreateHole (FX_Hole.HoleMode.Attack, PickBlock2_Script);
				}
				// Third pick completes placement; place3Hole now holds all three blocks to send.
				SEND_SERVER ();
				break;
			}
		
		} else {
			playerScript.fn_SetPickFrameShow (0);
		}
	}

	private void fn_DestroyAllHole ()
	{
		// Walks backwards so RemoveAt never shifts entries not yet visited.
		for (int i = AllHoles.Count - 1; i >= 0; i--) {
			DestroyImmediate (((Transform)AllHoles [i]).gameObject);
			AllHoles.RemoveAt (i);
		}
	
		isHasHole = false;
		isHoleUsed = false;
		LifeRound = 0;
		PlaceCount = 0;
		place3Hole = new BlockScript[3];
	}

	public override void fn_SkillCancel ()
	{//主动的取消孔洞
		fn_DestroyAllHole ();
	}

	/// <summary>
	/// Instantiates the hole at the block with a random yaw of -30 to 30, sets scale by isInit,
	/// hides the counter while fresh and moves it to z 0.35 for non-Player1. Registers the hole in
	/// AllHoles and links block and FX_Hole both ways.
	/// </summary>
	private Transform fn_CreateHole (FX_Hole.HoleMode holeMode, BlockScript holeBlock, bool isInit = true)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_PutDown);
			
		Transform Hole = Instantiate (playerScript.MainScript.Hole) as Transform;
		Hole.gameObject.layer = LayerMask.NameToLayer ("Hole");
		Hole.position = holeBlock.transform.position;
		Transform Model_Hole = Hole.FindChild ("Model_Hole");
		Material mat = Hole.GetChild (0).GetComponent<Renderer> ().material;
		Transform Number = Hole.FindChild ("NumberBottom");
		Model_Hole.localEulerAngles = new Vector3 (0, UnityEngine.Random.Range (-30, 30), 0);
		float DefaultSize = isInit ? StartSize : LastSize;
		Model_Hole.localScale = Vector3.one * DefaultSize;
		Number.gameObject.SetActive (!isInit);
		if (!playerScript.fn_isPlayer1 ()) {
			Number.localPosition = new Vector3 (Number.localPosition.x, Number.localPosition.y, 0.35F);
		}
		        
		AllHoles.Add (Hole); 
		
		FX_Hole component = Hole.GetComponent<FX_Hole> ();
		component.GetSetSelfPlayer = playerScript;
		component.GetSetSelfSkillScript = this;
		component.holeMode = holeMode;
		holeBlock.Hole = component;
		component.SelfBlock = holeBlock;
		// Portals are parented to their block; attack and defense holes go under
		// SkillObjects_Parent.
		if (holeMode == FX_Hole.HoleMode.Portal) {
			Hole.parent = holeBlock.transform;
			Hole.name = "Hole_Portal";
			mat.mainTexture = playerScript.MainScript.HoleIcon [0].texture;       
		} else if (holeMode == FX_Hole.HoleMode.Attack) {
			Hole.parent = playerScript.MainScript.SkillObjects_Parent;
			Hole.name = "Hole_Attack";
			mat.mainTexture = playerScript.MainScript.HoleIcon [1].texture;
			// Each existing portal gets this attack hole in its first empty AttackHoles slot, and
			// a defense hole overwrites every portal's DefenseHole, so portals must be created
			// before the holes linked to them.
			for (int i = 0; i < AllHoles.Count; i++) {
				FX_Hole temp_Same = ((Transform)AllHoles [i]).GetComponent<FX_Hole> ();
				if (temp_Same.holeMode == FX_Hole.HoleMode.Portal) {
					for (int j = 0; j < temp_Same.AttackHoles.Length; j++) {
						if (temp_Same.AttackHoles [j] == null) {
							temp_Same.AttackHoles [j] = component;
							break;
						}
					}
				}
			}
		} else if (holeMode == FX_Hole.HoleMode.Defense) {
			Hole.parent = playerScript.MainScript.SkillObjects_Parent;
			Hole.name = "Hole_Defense";
			mat.mainTexture = playerScript.MainScript.HoleIcon [1].texture;
			for (int i = 0; i < AllHoles.Count; i++) {
				FX_Hole temp_Same = ((Transform)AllHoles [i]).GetComponent<FX_Hole> ();
				if (temp_Same.holeMode == FX_Hole.HoleMode.Portal) {
					temp_Same.DefenseHole = component;
				}
			}
		}
		return Hole;
	}

	public override void SetParament_Server ()
	{
		Para1 = SetComStr (place3Hole [0]);
		Para2 = SetComStr (place3Hole [1]);
		Para3 = SetComStr (place3Hole [2]);
	}
	
	int SetComStr (BlockScript block)
	{
		// Joins AreaID with the two-digit padded grid id: AreaID 2 and id 7 give "2"+"07" = 207,
		// which fn_ServerHoleCreate splits again with /100 and %100.
		return int.Parse (block.AreaID + GetID (block.Coord_X, block.Coord_Y).ToString ().PadLeft (2, '0'));
	}
	
	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{//名师传送
		//根据服务器发送的信息（新孔洞信息，剩余回合数, 是否消耗）
		for (int i = 0; i < idList.Count; i++) {
			// Decoded only for logging.
			int areaID = (int)idList [i] / 100;
			int posID = (int)idList [i] % 100;
			Debug.Log ("Player1:" + playerScript.fn_isPlayer1 () + ":  areaID:" + areaID + "  posID:" + posID);
			i += 2;
		}

		// skillID 0 on the Player1 side cancels and clears all holes.
		if (skillID == 0 && playerScript.fn_isPlayer1 ()) {//取消功能 
			fn_DestroyAllHole ();
			yield break;
		}
		isHasHole = true;

		// Non-Player1 side builds holes from the ids; Player1 side already has them and only reads
		// the round count at idList[1].
		if (!playerScript.fn_isPlayer1 ()) {
			fn_ServerHoleCreate (idList);
		} else {
			int remain = (int)idList [1];
			fn_SetHoleRound (remain);
		}
		yield return null;
	}

	public override IEnumerator fn_SkillOut_More (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		// skillID 2 carries the consumed flag in idList[0].
		if (skillID == 2) {
			//是否消耗
			isHoleUsed = (int)idList [0] == 1;
		}
		
		if (isHoleUsed) {
			// Consumed holes display one round left.
			fn_SetHoleRound (1);
		}
		yield return null;
	}

	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		Debug.Log ("孟尝君重连：" + idList.Count);
		
		// Starts a fresh list; an empty idList means no holes to restore.
		AllHoles = new ArrayList ();
		isHasHole = idList.Count > 0;
		if (isHasHole) {
			fn_ServerHoleCreate (idList);
		} 
	}
	
	/// <summary>
	/// idList holds triples [code, rounds, status]; only the first triple's rounds and status are
	/// read. Status 0 means fresh, 2 means consumed. Area 0 is the battle line, mirrored as 5 -
	/// posID for non-Player1, area 1 the own board, area 2 the opponent board. Example 103: area 1,
	/// pos 3, defense on slfBlocks[3].
	/// </summary>
	void fn_ServerHoleCreate (List<object> idList)
	{
		int status = (int)idList [2];
		bool isInit = status == 0;
		for (int i = 0; i < idList.Count; i += 3) {
			int areaID = (int)idList [i] / 100;
			int posID = (int)idList [i] % 100;
			BlockScript TempBlock = null;
			if (areaID == 0) {
				if (!playerScript.fn_isPlayer1 ()) {
					posID = 5 - posID;
				}
				TempBlock = playerScript.BattleLine.GetChild (posID).GetComponent<BlockScript> ();
			} else if (areaID == 1) {
				TempBlock = playerScript.slfBlocks [posID];
			} else if (areaID == 2) {
				TempBlock = playerScript.oppScript.slfBlocks [posID];
			}
			Debug.Log ("Player1:" + playerScript.fn_isPlayer1 () + "idList  " + i / 3 + ":  areaID:" + areaID + "  posID:" + posID + "  status:" + status);
			if (areaID == 0) {
				fn_CreateHole (FX_Hole.HoleMode.Portal, TempBlock, isInit);
			} else if (areaID == 1) {
				fn_CreateHole (FX_Hole.HoleMode.Defense, TempBlock, isInit);
			} else if (areaID == 2) {
				fn_CreateHole (FX_Hole.HoleMode.Attack, TempBlock, isInit);
			}
		}
		fn_SetHoleRound ((int)idList [1]);
		isHoleUsed = status == 2;
	}
}
