/*
 * Places fire chains on the opponent's board and keeps them in step with server replies. Reset
 * highlights each opponent row-0 column with no fire, and a valid pick sends only that column as
 * Para1. fn_SkillOut adds a fire at the server's position id, and fn_SkillOut_More either applies
 * new HP values (skillID 2) or adds and removes fires (skillID 3). Fires is the shared state,
 * refilled on relogin and emptied by fn_ClearObjects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class I_TianDan : Skill_Base
{
	/// <summary>
	/// One fire object per position id.
	/// </summary>
	private Dictionary<int,Transform> Fires = new Dictionary<int,Transform>();
	
	public override void fn_SkillMode_Reset ()
	{//在播放技能特效的时候（中场休息前）重置(清楚当前选择了的块)
		playerScript.fn_ClearAllShow ();
		fn_ShowOppFirstEmptyBlocks_NotFire ();
		
		BackupPickTrans = null;
	}
	
	void fn_ShowOppFirstEmptyBlocks_NotFire ()
	{//对手没有火焰 + 第一行为空
		// A column is highlighted when the Fires keys do not contain its index.
		for (byte j = 0; j < LISTNUM_X; j++) {
			if (!Fires.ContainsKey (j)) {
				oppBlocks [j, 0].fn_ChangeDisplayState (BlockScript.DisplayState.HIGHLIGHT);
			}
		}
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans) {
			
			if (fn_isPicking2HighOrSelect ()) {
				playerScript.fn_SetPickFrameShow (2, PickBlock2_Script);
			} else {
				playerScript.fn_SetPickFrameShow (0);
			}
		}
		
		BackupPickTrans = Pick_2;
	}
	
	public override void fn_isSkillUseable ()
	{//异步skill1
		if (fn_isPicking2HighOrSelect ()) {
			SEND_SERVER ();
		} else {
			playerScript.fn_SetPickFrameShow (2);
		}
	}
	
	public override void SetParament_Server ()
	{
		// Only the column is sent; the server gives back the exact position.
		Para1 = PickBlock2_Script.Coord_X;
	}
	
	/// <summary>
	/// Converts the id to grid x and y, places a new fire chain on that opponent block and stores
	/// it under the id.
	/// </summary>
	Transform fn_AddFire (int posID)
	{
		CoordXY xy = GetXY (posID);
		BlockScript TempBlock = oppBlocks [xy.x, xy.y];
		
		Transform CreateFire = Instantiate (playerScript.MainScript.FireChain) as Transform;
		Fires [posID] = CreateFire;
		CreateFire.position = TempBlock.transform.position;
		
		return CreateFire;
	}
	
	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		//根据服务器发送的霞光锁目标 定义技能
		int posID = (int)idList [0];
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_PutDown);
		// Guards against a second fire on the same position.
		if (!Fires.ContainsKey (posID)) {
			fn_AddFire (posID);
		}
		yield return null;
	}
	
	public override IEnumerator fn_SkillOut_More (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		if (skillID == 2) {//设置新的血量 和 新生成兵种的数大赦
			
			// Soldiers whose id is also in idList take a -1 update first; then hp is set outright,
			// and soldiers at 0 or below are removed.
			foreach (Dictionary<string,object> info in hpList) {
				int sID = (int)info ["id"];
				int hp = (int)info ["hp"];
				
				SoldierScript oppSoldier = playerScript.oppScript.SoldiersSets [sID];

				Debug.Log ( " -->>-->>" + "  name:" + oppSoldier.transform.parent.name + "  sID:" + sID + "  hp:" + hp);
				if (idList.Contains (sID)) {
					oppSoldier.fn_UpdateHP (-1);
				}
				
				oppSoldier.fn_SetHP (hp);

				if (oppSoldier.HitPoint <= 0) {//SkillOut前置提前到 血量计算之前
					playerScript.oppScript.DestroyRemoveSoldierSets (sID);
				}
			}
			// Waits for the opponent's after-attack routine before finishing.
			yield return StartCoroutine (playerScript.oppScript.SkillScript.fn_AttackAffter_Skill ()); //这样没选中的位置就没有反击
		} else if (skillID == 3) {
			// idList holds pairs [flag, posID]; the i++ at the end plus the loop step move by 2.
			// Example [1,4,0,2] adds a fire at 4 and removes the one at 2.
			for (int i = 0; i < idList.Count; i++) {
				int Add_Destroy = (int)idList [i];
				int posID = (int)idList [i + 1];
				if (Add_Destroy == 1) {
					Transform NewFire = fn_AddFire (posID);
					Vector2 Pos2D = Camera.main.WorldToScreenPoint (NewFire.position);
					playerScript.TextNumScript.fn_NumTextShow (Pos2D, new Vector2 (), Text2DMove.NumberColor.White, 1, playerScript.oppScript.fn_isPlayer1 () ? (int)Text2DMove.NumberOffset.RIGHT : (int)Text2DMove.NumberOffset.LEFT, 1, Localization.Get ("IDS_BATTLE_TextAddFire"));
				} else if (Fires.ContainsKey (posID)) {
					Transform Fire = Fires [posID];
					Fires.Remove (posID);
					DestroyImmediate (Fire.gameObject);
				}
				
				i++;
			}
		}
		yield return null;
	} 
	
	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		// Each id is a fire position to rebuild.
		foreach (int i in idList) {
			fn_AddFire (i);
		}
	}
	
	public override void fn_ClearObjects ()
	{
		if (Fires.Count > 0) {
			foreach (KeyValuePair<int,Transform> keyitem in Fires) {
				DestroyImmediate ((keyitem.Value as Transform).gameObject);
			}
			Fires = new Dictionary<int, Transform> ();
		}
	}
}
