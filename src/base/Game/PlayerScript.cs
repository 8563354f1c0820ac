/*
 * The board's team logic inside PlayerScript, plus enums for heroes, equipment, operation modes
 * and animation states. Board cells use an id in which x is id % 6 and y is id / 6, so a step of 1
 * moves along a row and a step of 6 moves down a column. fn_TeamOrder_Entry resets CrossStatus and
 * runs fn_TeamOrder. fn_TeamOrder moves teams and then lone soldiers toward row 0, recording
 * claimed cells in isUsed. It then waits for the farthest mover and calls fn_CheckNewTeams.
 * fn_CreateLinkLine draws a team's link, labels each member with the ready time and, when asked,
 * raises the combo and plays a sound.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public partial class PlayerScript : MonoBehaviour{

	public enum PlayerHero
	{
		NONE,
		/// <summary>
		/// NONE is 0 and every other member has an explicit value, so reordering the names does not
		/// change their numbers.
		/// </summary>
		赵奢=35,平原君=15,芈月=70,项燕=39,孙膑=33,庞涓=34,伍子胥=23,鬼谷子=62,孙武=31,
		吴起=32,司马错=37,齐桓公=4,魏冉=29,信陵君=13,廉颇=43,乐毅=40,蒙恬=49,秦穆公=8,墨子=55,
		庄子=60,武灵王=10,勾践=12,蒙骜=47,蒙武=48,孟姜女=67,鲁班=53,商鞅=21,孔子=56,孟子=57,
		老子=59,伯乐=52,赵括=36,东施=66,张仪=25,公孙衍=27,苏秦=26,李斯=19,管仲=22,韩非子=61,
		赵高=18,楚庄王=6,先轸=38,周幽王=3,白起=41,秦始皇=1,卫懿公=9,李牧=42,宋襄公=7,屈原=64,
		春申君=16,骊姬=68,胡亥=2,扁鹊=54,陈轸=28,夏姬=69,西施=65,王离=46,王贲=45,王翦=44,晋文公=5,
		荀子=58,蒙毅=50,田单=30,邹衍=63,吕不韦=20,孟尝君=14,夫差=11,郭开=17,范蠡=24,荆轲=51
	}

	public enum PlayerEquip
	{
		无=0,
		/// <summary>
		/// 无 is 0 and the other values run from 1 to 31; they are explicit, so order doesn't
		/// matter.
		/// </summary>
		琥珀带钩=1,玛瑙带钩=2,血石带钩=3,碧雕玉珩=4,绯红玉珩=5,紫晶玉珩=6,赤炎玉珩=7,星光宝珠=8,月光宝珠=9,灵气宝珠=10,仙气宝珠=11,幽光宝珠=12,
		凌霜玉坠=13,冰晶玉坠=14,萤火玉坠=15,雷霆玉坠=16,碧玉指环=17,青玉指环=18,白玉指环=19,赤玉指环=20,勇士护手=21,英雄护手=22,王者护手=23,帝皇护手=24,
		青铜之履=25,紫金之履=26,青石香炉=27,黯炎香炉=28,先机之书=29,强兵奇书=30,啼鸣号角=31
	}


	public enum OperaMode
	{
		NONE,DRAGIN,MOVE_SWAP,TEAMOPERATE,MOVE_HERO
	}

	public enum AnimState
	{
		Idel, Attack, Lose,InvertAttack
	}

	/// <summary>
	/// Recursive run scan from cell id. On success the cell is appended to LineConnect and the scan
	/// goes right (Direction_HV true) or down, and the run length is returned. Passing
	/// SoldierType.NONE starts a new run at LineConnect[0]. Example: same-type soldiers at ids 0, 1
	/// and 2 and another type at 3; a horizontal call from 0 gives LineConnect 0, 1, 2 and returns
	/// 3.
	/// </summary>
	int fn_LoopConnectSoldiers(int id, SoldierScript.SoldierType soldierType,int connect_count,bool Direction_HV){
		// Cells already marked in ConnectDone end the run without being added.
		if(ConnectDone[id]){
			return connect_count;
		}
		SoldierScript soldierScript = slfBlocks[id].soldierScript;
		
		if(soldierScript == null){ //pass empty
			return connect_count;
		}
		
		if(!soldierScript.fn_NotFlag_Captivate()){ //pass attr soldiers
			return connect_count;
		}
		
		if(soldierScript.OrgSoldierType != soldierScript.soldierType){  //pass pao
			return connect_count;
		}
		
		// Team members can only extend horizontal runs, and only where CrossStatus is not 1.
		if(soldierScript.Team_Index > 0){  //分组时,判断走十字路的情况
			if(CrossStatus[id] == 1){
				return connect_count;
			}
			if(!Direction_HV){   //垂直时不做
				return connect_count;
			}
		}
		
		// A cell already in the current run ends the scan, so no cell is added twice.
		for(int i=0;i<connect_count;i++){
			if(LineConnect[i].Equals(id)){
				return connect_count;
			}
		}
		
		bool isScanSuccess = false;
		if(soldierType == SoldierScript.SoldierType.NONE){
			LineConnect[0] = id;
			connect_count = 1;
			isScanSuccess = true;
		}else if(soldierScript.soldierType == soldierType){
			LineConnect[connect_count] = id;
			connect_count += 1;
			isScanSuccess = true;
		}
		
		if(isScanSuccess){
			// The bound checks against LISTNUM_X and LISTNUM_Y stop the recursion at the board
			// edge, so id + 1 never wraps into the next row.
			int x = id % 6;
			int y = id / 6;
			if(Direction_HV){   //横向遍历

				if(x+1<LISTNUM_X){
					connect_count = fn_LoopConnectSoldiers(id + 1,soldierScript.soldierType,connect_count,Direction_HV);
				}
			}else{
				if(y+1<LISTNUM_Y){
					connect_count = fn_LoopConnectSoldiers(id + 6,soldierScript.soldierType,connect_count,Direction_HV);
				}
			}
		}
		return connect_count;
	}
	
	/// <summary>
	/// Finds the first contiguous run of TeamNum along row Fixed_XY (HorV true) or column Fixed_XY,
	/// over indexes 0–5. If no member is found, RangeMin and RangeMax are left unchanged. Example:
	/// team 3 at rows 2, 3 and 5 gives 2..3, because the gap ends the scan.
	/// </summary>
	public void fn_GetTeamRange(bool HorV, int Fixed_XY,int TeamNum,ref int RangeMin, ref int RangeMax){   //true-水平, false-垂直
		int j = 0;
		for(int i=0;i<6;i++){
			SoldierScript soldierScript = (HorV)?slfBlocks[GetID(i,Fixed_XY)].soldierScript:slfBlocks[GetID(Fixed_XY,i)].soldierScript;
			if(soldierScript && soldierScript.Team_Index == TeamNum){
				if(j == 0){
					RangeMin = i;
				}
				RangeMax = i;
				j++;
			}else if(j>0){
				break;
			}
		}
	}

	public IEnumerator fn_TeamOrder_Entry(int OperateID){
		// Only this entry resets isFirst and CrossStatus; every cell starts at 0, so each counts
		// as a non-cross cell on this pass.
		isFirst = true;
		CrossStatus = new int[36];
		yield return StartCoroutine(fn_TeamOrder(OperateID));
	}
	
	/// <summary>
	/// Works in two passes using isUsed. First, each team moves as a block: even Team_Index teams
	/// along their row span, odd ones within their column, each to the first free slot from row 0.
	/// Then lone soldiers in each column fill the earliest unclaimed cell. TeamNumDic ensures each
	/// team is handled once.
	/// </summary>
	IEnumerator fn_TeamOrder(int OperateID){
		Dictionary<int,string> TeamNumDic = new Dictionary<int,string>();
		bool[] isUsed = new bool[36];
		bool[] isCrossMoved = new bool[36];

		// Passed by ref to fn_GetLongestDistance on every move; FarSoldier is the soldier waited
		// on at the end.
		float LongDistance = 0;
		SoldierScript FarSoldier = null;
		
		for(int y=0;y<LISTNUM_Y;y++){ //横向优先排序

			// Holds the last team started in this row, so a horizontal team isn't handled again at
			// its later cells; -2 matches no team.
			int BackTeamNum = -2;

			for(int x=0;x<LISTNUM_X;x++){
				int posID = GetID(x,y);
				SoldierScript CurSoldier = slfBlocks[posID].soldierScript;
				
				if(CurSoldier){

					int CurTeamNum = CurSoldier.Team_Index;

					// Even Team_Index means the team lies along a row and odd means along a
					// column; Sub_LinkSoldiers uses the same parity rule.
					bool TeamHV = CurTeamNum % 2 == 0;

					SoldierScript SoldierH = CurSoldier;
					int TeamNumH = CurTeamNum;

					bool MoveableH = false;
					bool MoveableV = false;

					if(CrossStatus[posID] <= 2){   //检查目标是否符合移动要求,非十字
						if(TeamHV){
							//可移动,null,下级
							MoveableH = true;
						}else{
							MoveableV = true;
						}
					}else if(CrossStatus[posID] == 3) {   //十字问题,两个判断
						
						// A cross cell holds two soldiers: the block's soldierScript is used for
						// the vertical check and child 1 of the block for the horizontal one, so
						// both checks run.
						MoveableH = true;
						MoveableV = true;

						//check for cross
						print("posID:" + posID + "  ChildCount:" + transform.childCount);
						SoldierH = slfBlocks[posID].transform.GetChild(1).GetComponent<SoldierScript>();
						TeamNumH = SoldierH.Team_Index;
					}else if(CrossStatus[posID] == 4){
						if(TeamHV){
							MoveableH = true;
						}
					}
					//检查是否能按组移动
					if(MoveableH && TeamNumH > 0 && !TeamNumDic.ContainsKey(TeamNumH) && TeamNumH != BackTeamNum){   //横向转换后
						TeamNumDic.Add(TeamNumH,string.Empty);  //队伍记录中
						BackTeamNum = TeamNumH;
						
						// Rows are scanned left to right, so x is the team's first cell; empty
						// cells in the span are skipped without ending it.
						int RangeMin = x;
						int RangeMax = 0;
						for(int xr=RangeMin;xr<LISTNUM_X;xr++){ //横向组队检查有效队员
							int posID_r = GetID(xr,y);
							SoldierScript LoopSoldierScript = slfBlocks[posID_r].soldierScript;
							
							if(CrossStatus[posID_r] == 3){
								LoopSoldierScript = slfBlocks[posID_r].transform.GetChild(1).GetComponent<SoldierScript>();
							}
							if(LoopSoldierScript){
								if(LoopSoldierScript.Team_Index == TeamNumH){
									RangeMax = xr;
								}else{
									break;
								}
							}
						}

						bool TeamMove = true;
						// A PAO team that is not on a cross stays put and claims its cells, unless
						// one of them is already claimed; in that case it moves like any other
						// team.
						if(SoldierH.soldierType == SoldierScript.SoldierType.PAO && CrossStatus[posID] <= 2){  //普通队员不移动
							bool isPaoUsed = false;
							for(int xr=RangeMin;xr<=RangeMax;xr++){
								if(isUsed[GetID(xr,y)]){
									isPaoUsed = true;
									break;
								}
							}
							if(!isPaoUsed){
								for(int xr=RangeMin;xr<=RangeMax;xr++){
									isUsed[GetID(xr,y)] = true;
								}
								TeamMove = false;
							}
						}

						if(TeamMove){
							// Takes the first row, from 0 down, in which every column of the span
							// is unclaimed and has no soldier failing fn_NotFlag_Captivate. If
							// that is the team's own row, the cells are claimed and nothing moves.
							for(int yr=0;yr<LISTNUM_Y;yr++){  //横向查纵队找位置
								bool Moveable = true;
								for(int xr=RangeMin;xr<=RangeMax;xr++){
									int posID_r = GetID(xr,yr);
									SoldierScript FrontSoldier = slfBlocks[posID_r].soldierScript;
									
									if(isUsed[posID_r] || (FrontSoldier && !FrontSoldier.fn_NotFlag_Captivate())){
										Moveable = false;
										break;
									}
								}
								if(Moveable){
									for(int xr=RangeMin;xr<=RangeMax;xr++){
										int posID_r = GetID(xr,yr);
										isUsed[posID_r] = true;
										if(y != yr){
											int posID_org = GetID(xr,y);
											SoldierScript LoopSoldierScript = slfBlocks[posID_org].soldierScript;
											
											if(CrossStatus[posID_org] == 3){
												LoopSoldierScript = slfBlocks[posID_org].transform.GetChild(1).GetComponent<SoldierScript>();
												// Records that the horizontal soldier left this
												// cross, so the vertical pass treats the cell as
												// free.
												isCrossMoved[posID_org] = true;
											}
											fn_GetLongestDistance(xr,y,xr,yr,ref LongDistance,ref FarSoldier);
											StartCoroutine(LoopSoldierScript.fn_MoveTo(slfBlocks[posID_r]));
										}
									}
									break;
								}
							}
						}
					}

					// TeamNumDic stops a vertical team from being handled again at its lower
					// cells.
					if(MoveableV && CurTeamNum > 0 && !TeamNumDic.ContainsKey(CurTeamNum)){
						TeamNumDic.Add(CurTeamNum,string.Empty);  //队伍记录中

						int RangeMin = 0;
						int RangeMax = 0;
						fn_GetTeamRange(false,x,CurTeamNum,ref RangeMin,ref RangeMax);  //纵向组队检查有效队员

						bool TeamMove = true;
						if(CurSoldier.soldierType == SoldierScript.SoldierType.PAO && CrossStatus[posID] <= 2){  //排除弓箭手
							bool isPaoUsed = false;
							for(int yr=RangeMin;yr<=RangeMax;yr++){
								if(isUsed[GetID(x,yr)]){
									isPaoUsed = true;
									break;
								}
							}
							if(!isPaoUsed){
								for(int yr=RangeMin;yr<=RangeMax;yr++){
									isUsed[GetID(x,yr)] = true;
								}
								TeamMove = false;
							}
						}

						if(TeamMove){
							//检查队伍是否有十字
							int CrossMin = -1 ,CrossMax = -1;
							int CrossMemberCount = 0;
							for(int yr=RangeMin;yr<=RangeMax;yr++){   //检查范围内十字
								if(CrossStatus[GetID(x,yr)] == 3){
									if(CrossMin == -1){
										CrossMin = yr;
									}else{
										CrossMax = yr;
									}
								}
							}

							if(CrossMax != -1){
								for(int yr=CrossMin;yr<=CrossMax;yr++){   //检查直线有效队员
									int posID_r = GetID(x,yr);
									// Counts unclaimed CrossStatus 4 cells between the crosses;
									// EmptyBlockCount restarts from this number after a blocked
									// cell.
									if(CrossStatus[posID_r] == 4 && !isUsed[posID_r]){
										CrossMemberCount++;
									}
								}
							}

							int EmptyBlockCount = 0;
							int MemberCount = RangeMax - RangeMin + 1;
							int Dest_FirstPosY = - 1;							


							int singleBlock = 0;
							// Counts free cells from row 0. A claimed cell, an unmoved cross or a
							// soldier failing fn_NotFlag_Captivate resets the count. CrossStatus 0
							// cells above CrossMax go into singleBlock and are subtracted. Example
							// with no crosses, MemberCount 2 and row 0 claimed: row 0 resets the
							// count to 0 and rows 1–2 bring it to 2, so Dest_FirstPosY = 2 - 2 + 1
							// - 0 = 1.
							for(int yr=0;yr<LISTNUM_Y;yr++){  //纵向查纵队找位置
								int posID_r = GetID(x,yr);
								SoldierScript FrontSoldier = slfBlocks[posID_r].soldierScript;
								
								if(CrossStatus[posID_r] == 0 && yr < CrossMax){
									singleBlock++;
								}else if(isUsed[posID_r] || (CrossStatus[posID_r] == 3 && !isCrossMoved[posID_r]) || (FrontSoldier && !FrontSoldier.fn_NotFlag_Captivate())){
									EmptyBlockCount = CrossMemberCount;
								}else{
									EmptyBlockCount += 1;
									if(EmptyBlockCount == MemberCount){
										Dest_FirstPosY = yr - MemberCount +1  - singleBlock;	
										break;
									}
								}
							}
							
							if(Dest_FirstPosY > -1){
								for(int yr=RangeMin;yr<=RangeMax;yr++){  //减去前方被占据格子

									int posID_org = GetID(x,yr);

									BlockScript CurBlock = slfBlocks[posID_org];
									SoldierScript Soldier = CurBlock.soldierScript;

									// Each member keeps its offset in the team: the member at
									// RangeMin lands on Dest_FirstPosY and the next one on the row
									// below.
									int posY = yr - RangeMin + Dest_FirstPosY;
									int posID_Dest = GetID(x,posY);
									isUsed[posID_Dest] = true;
									if(posY != yr){
										if(CrossStatus[posID_org] == 3 && !isCrossMoved[posID_org]){
											// Soldier was read before this swap, so the vertical
											// soldier is still the one that moves, and the block
											// is left pointing at the child 1 soldier that stays.
											CurBlock.soldierScript = CurBlock.transform.GetChild(1).GetComponent<SoldierScript>();
										}
										fn_GetLongestDistance(x,yr,x,posY,ref LongDistance,ref FarSoldier);
										StartCoroutine(Soldier.fn_MoveTo(slfBlocks[posID_Dest]));
									}
								}
							}
						}
					}
				}
			}
		}
		
		//纵向查位置，士兵填充队伍空格
		
		for(int x=0;x<LISTNUM_X;x++){
			for(int y=0;y<LISTNUM_Y;y++){
				
				int posID = GetID(x,y);
				
				SoldierScript CurSoldier = slfBlocks[posID].soldierScript;
				
				// Second pass, column by column: each lone soldier passing fn_NotFlag_Captivate
				// moves to the first unclaimed cell from row 0 that is empty or holds such a
				// soldier. If it reaches its own row first, it stays and claims its cell.
				if(CurSoldier && CurSoldier.Team_Index == 0 && CurSoldier.fn_NotFlag_Captivate()){  //是士兵,不是通透状态
					for(int yr=0;yr<LISTNUM_Y;yr++){   //向上查空位
						
						int posID_r = GetID(x,yr);
						if(!isUsed[posID_r]){
							
							SoldierScript LoopSoldier = slfBlocks[posID_r].soldierScript;
							
							if(y == yr){
								isUsed[posID] = true;
								break;
							}else if(LoopSoldier == null || (!isUsed[posID_r] && LoopSoldier && LoopSoldier.fn_NotFlag_Captivate())){  //空位查找成功
								isUsed[posID_r] = true;
								fn_GetLongestDistance(x,y,x,yr,ref LongDistance,ref FarSoldier);
								StartCoroutine(CurSoldier.fn_MoveTo(slfBlocks[posID_r]));
								break;
							}
						}
					}
				}
			}
		}
		
		// Only the soldier with the longest trip is awaited; the other moves are not awaited.
		if(FarSoldier){
			while(FarSoldier.isMoving){
				yield return null;
			}
		}

		// Team detection runs on the entry pass, and on later passes only if some soldier moved.
		if(isFirst ||(!isFirst && FarSoldier)){
			yield return StartCoroutine(fn_CheckNewTeams(OperateID));
		}
	}

	//连击计算
	void fn_ComboCheck(){
		ComboNum += 1;
		if(ComboNum > 0){
			// The coroutine is stopped and started by name, because StopCoroutine with a string
			// only stops coroutines started with that string; each new combo restarts the
			// animation.
			StopCoroutine("IE_ShowCombo");
			StartCoroutine("IE_ShowCombo");
		}
	}

	IEnumerator IE_ShowCombo(){

		Transform TextNum = ComboRect.FindChild("Text");

		TextNum.GetComponent<Text>().text = "+" + ComboNum;

		CanvasGroup cg = ComboRect.GetComponent<CanvasGroup>();
		ComboRect.gameObject.SetActive(true);

		float StartDelay = 1f;
		cg.alpha = 1f;
		while(StartDelay > 0){
			StartDelay -= Time.deltaTime * 3;
			if(StartDelay < 0){
				StartDelay = 0;
			}
			// StartDelay falls from 1 to 0 in about a third of a second. Rata is 0 at both ends
			// and peaks at 0.8 when StartDelay is 0.5, so the text grows to 1.8 times its size and
			// shrinks back.
			float Rata = (1f - Mathf.Abs(1f - StartDelay * 2)) * 0.8f;
			TextNum.localScale = Vector3.one * (1f + Rata);
			yield return null;
		}

		// The text holds for 2 s, then alpha fades from 1 to 0 at the same 3x rate before the
		// panel is hidden.
		yield return new WaitForSeconds(2f);

		float EndDelay = 1f;
		while(EndDelay > 0){
			EndDelay -= Time.deltaTime * 3;
			cg.alpha = EndDelay;
			yield return null;
		}
		ComboRect.gameObject.SetActive(false);
	}

	public void fn_CreateLinkLine(Transform FirstSoldier, Transform LastSoldier, bool PlayFX = true){
		Transform NewLink = Instantiate(GroupLink) as Transform;
		// The link is parented to the first soldier, so it follows that soldier and is destroyed
		// along with it.
		NewLink.parent = FirstSoldier;
		NewLink.localPosition = Vector3.up * 0.41f;
		NewLink.GetComponent<LineRenderScript>().fn_UpdateLinkPos(FirstSoldier, LastSoldier);
		NewLink.GetComponent<Renderer>().material.SetColor("_MainColor",new Color(1f,0.8f,0f,1f));
		
		SoldierScript FirstSoldierScript = FirstSoldier.GetComponent<SoldierScript>();
		List<Transform> LinkSoldiers = Sub_LinkSoldiers(FirstSoldier, LastSoldier);
		
		// One label per member: the prefab's first child is reused for member 0 and cloned for the
		// rest. Each label sits 0.5 above its soldier and shows the first soldier's
		// Team_ReadyTime.
		for(int i=0;i<LinkSoldiers.Count;i++){
			Transform link = NewLink.GetChild(0);
			if(i>0){
				link = Instantiate(NewLink.GetChild(0)) as Transform;
				link.parent = NewLink;
			}
			link.position = LinkSoldiers[i].TransformPoint(new Vector3(0, 0.5f, 0));
			
			link.GetComponent<TextMesh>().text = FirstSoldierScript.Team_ReadyTime.ToString();
		}
		
		// The opponent warning check runs even when PlayFX is false; only the combo and the sound
		// are skipped.
		oppScript.skl_CheckHeroWarning();
		
		if(!PlayFX){
			return;
		}
		fn_ComboCheck();
		
		if(FirstSoldierScript.OrgSoldierType == SoldierScript.SoldierType.MA){
			MainScript.fn_PlaySound(MainScript.Sound_MaSi);
		}else if(FirstSoldierScript.OrgSoldierType == SoldierScript.SoldierType.PAO){
			MainScript.fn_PlaySound(MainScript.Sound_WoodShaky);
		}else{
			MainScript.fn_PlaySound(MainScript.Sound_Team);
		}
	}

	public void fn_CancelAttackingTeamLinkLine(){
		for(int i = 0;i <get_AttackCount();i ++){
			// Instantiate appends "(Clone)" to an instance's name; only the first attacking
			// soldier found with this child loses it.
			Transform Link = AttackSoldiers[i].transform.Find("LineRendererPF(Clone)");
			if(Link){
				Destroy(Link.gameObject);
				break;
			}
		}
	}

	/// <summary>
	/// Lists the team from first to last soldier by stepping the block id by 1 for an even
	/// (horizontal) team or by 6 for an odd (vertical) one. Every block stepped on must hold a
	/// soldier. Example: an odd team from id 8 to id 20 gives ids 8, 14 and 20.
	/// </summary>
	List<Transform> Sub_LinkSoldiers(Transform FirstSoldier, Transform LastSoldier){
		List<Transform> LinkSoldiers = new List<Transform>();
		LinkSoldiers.Add(FirstSoldier);
		
		BlockScript FirstBlockScript = FirstSoldier.parent.GetComponent<BlockScript>();
		
		bool isHorizontal = FirstSoldier.GetComponent<SoldierScript>().Team_Index % 2 == 0;
		int Pitch = isHorizontal? 1:6;
		
		int CurID = GetID(FirstBlockScript.Coord_X, FirstBlockScript.Coord_Y);
		int LastID = GetBlockPosID(LastSoldier.parent.GetComponent<BlockScript>());
		while(CurID + Pitch <= LastID){
			CurID += Pitch;
			LinkSoldiers.Add(slfBlocks[CurID].soldierScript.transform);
		}
		return LinkSoldiers;
	}
	
	struct CoordXY{
		public int x,y;
	}

}
