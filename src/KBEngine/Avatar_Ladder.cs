using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

namespace KBEngine
{
	public partial class Avatar : GameObject
	{
		/// <summary>
		/// Each fn_GetListPosID_* wrapper passes its own list to GetListPos, together with the key
		/// name that list's entries use for their id.
		/// </summary>
		public int fn_GetListPosID_EquipStill(int EquipID)
		{
			return GetListPos(List_Equip_Still, EquipID, "equipID");
		}
		
		public int fn_GetListPosID_Shop(int EquipID)
		{
			return GetListPos(List_Shop, EquipID, "id");
		}
		
		public int fn_GetListPosID_Charge(int id)
		{
			return GetListPos(List_Charge, id, "id");
		}
		
		public int fn_GetListPosID_Friend(int FriendID)
		{
			return GetListPos(FriendList_ID, FriendID, "id");
		}
		
		public int fn_GetListPosID_ReqAddFriend(int FriendID)
		{
			return GetListPos(ReqAddList_ID, FriendID, "id");
		}
		
		public int fn_GetListPosID_MatchFriend(int FriendID)
		{
			return GetListPos(FriendRankList_ID, FriendID, "id");
		}
		
		public int fn_GetListPosID_MatchTop(int PlayerID)
		{
			return GetListPos(TopRankList_ID, PlayerID, "id");
		}
	
		/// <summary>
		/// Scans List_Hero in order and returns the first entry whose "HeroID" matches, or null if
		/// none does. The Dictionary indexer throws KeyNotFoundException on any entry that lacks
		/// "HeroID".
		/// </summary>
		public Dictionary<string, int> fn_GetListInfo_Hero(int HeroID)
		{
			foreach(Dictionary<string, int> itemInfo in List_Hero)
			{
				if(itemInfo["HeroID"] == HeroID)
				{
					return itemInfo;
				}
				
			}
			return null;
		}
		
		/// <summary>
		/// Same scan as fn_GetListInfo_Hero, over List_Equip and keyed on "equipID". Returns the
		/// shared dictionary, not a copy, so changes made by the caller change List_Equip.
		/// </summary>
		public Dictionary<string, int> fn_GetListInfo_Equip(int EquipID)
		{
			foreach(Dictionary<string, int> itemInfo in List_Equip)
			{
				if(itemInfo["equipID"] == EquipID)
				{			
					return itemInfo;
				}
			}
			return null;
		}
		
		public Dictionary<string, int> fn_GetListInfo_EquipStill(int EquipID)
		{
			foreach(Dictionary<string, int> itemInfo in List_Equip_Still)
			{
				if(itemInfo["equipID"] == EquipID)
				{
					return itemInfo;
				}
			}
			return null;
		}
		
		/// <summary>
		/// These three static helpers read one display-name column from a JSonLoader table for the
		/// given id. They call ToString on the result, so a lookup that yields null throws.
		/// </summary>
		static string getJsonHeroName (int HeroID)
		{
			return JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroID,"heroName").ToString();
		}

		static string getJsonSoldierName (int TypeID)
		{
			return JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, TypeID,"name").ToString();
		}

		static string getJsonEquipName (int EquipID)
		{
			return JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipID,"equipName").ToString();
		}

		#region 竞技场协议
		/// <summary>
		/// Asks the server to add the player to the ladder queue. When guide is 10, it also moves
		/// the tutorial to 100 and closes every guide panel and unlocks every scroll.
		/// </summary>
		public void reqAddLadderMate()
		{
			Debug.Log("请求匹配:  Time:" + Time.time);
			baseCall("reqAddLadderMate");
			
			if (guide == 10)
			{
				reqSetTutorialID(100);
				
				UI_ShowMode.self.fn_CloseAllGuidePanels();
				UI_ShowMode.self.fn_EnableAllScrolls(true);
			}
		}
		
		public void reqCancelLadderMate()
		{
			baseCall("reqCancelLadderMate");
		}
		
		/// <summary>
		/// Stores the server's current month and week and clears isLoadedRules.
		/// respLadderRandomRules sets the flag back to true when the rules arrive.
		/// </summary>
		public void onLadderCommon(int month, int week)
		{
			Debug.Log("onLadderCommon --  month:" + month + "  week:" + week);
			
			Month = month;
			Week = week;
			isLoadedRules = false;
			
			fn_SetUIMatchTimeParament();
		}
		
		/// <summary>
		/// If no battle has filled rankPara yet (hasData false), the match UI gets the live fields
		/// through fn_ResetParament_DF. Otherwise it gets the pre-battle values saved by
		/// onLadderBattle.
		/// </summary>
		public void fn_SetInitMatchAllParament()
		{
			Debug.Log("  >>SetInitMatchUI:" + rankPara.hasData);
		
			if (!rankPara.hasData)
			{
				fn_ResetParament_DF();
			}
			else 
			{
				if (MatchScript.self)
				{
					Debug.Log("oldScore:" + rankPara.oldLevelScore + "  newScore:"+ rankPara.newLevelScore + "  oldLevelRankID:"+ rankPara.oldLevelRankID + "  old5Win:" + rankPara.old5Win);
					
					MatchScript.self.fn_SetUIParament_DF(rankPara.matchMode, 
						                                            rankPara.oldLevelScore, rankPara.oldMax, rankPara.oldLevelRankID, 
						                                            rankPara.oldScoreWeek, rankPara.oldScoreMoon, rankPara.comboWin, rankPara.old5Win);
				}
			}
			
			fn_SetUIMatchTimeParament();
		}
		
		/// <summary>
		/// Sends Week and Month to the match UI's ruler text and time icon, but only while
		/// MatchScript.self exists.
		/// </summary>
		void fn_SetUIMatchTimeParament()
		{
			if (MatchScript.self)
			{
				MatchScript.self.fn_SetRulerTextShow(Week);
				MatchScript.self.fn_SetIcon_Time(Week, Month);
			}
		}

		/// <summary>
		/// Sends the live ladder fields, not the rankPara snapshot, to the match UI.
		/// </summary>
		public void fn_ResetParament_DF()
		{
			Debug.Log("fn_ResetParament_DF  这里初次登陆是没有的，没法往下进行  Win5Num:" + Win5Num);
			
			if (MatchScript.self)
			{
				MatchScript.self.fn_SetUIParament_DF(MatchMode, LevelScore, LevelScore_Max, LevelRankID, WeekScore, MoonScore, ComboWin, Win5Num);
			}
		}

		
		public void reqLadderFriendRankList()
		{
			baseCall("reqLadderFriendRankList");
		}
		
		/// <summary>
		/// Rebuilds the friend ladder ranking from the "values" list. Both collections are cleared
		/// first, so Add never meets an existing key.
		/// </summary>
		public void respLadderFriendRankList(Dictionary<string, object> INFO_LIST)
		{
			
			List<object> tempList = (List<object>)INFO_LIST["values"];
			
			FriendRankList_ID.Clear();
			FriendRankList_Info.Clear();
			
			int FriendID = 0;
			// FriendID here is the entry's 1-based position in the reply, not the server id, which
			// is kept in pID. The unboxing casts need exact boxed types: a "ladderLevel" that
			// arrives as a long, for example, throws InvalidCastException.
			foreach (Dictionary<string, object> item in tempList) 
			{
				FriendID ++;
				
				MatchListInfo itemInfo = new MatchListInfo();;

				itemInfo.pID = (ulong)item["id"];
				itemInfo.name = item["name"].ToString();
				itemInfo.rank = (int)item["ladderLevel"];
				itemInfo.state = (int)item["state"];
				itemInfo.point = (int)item["ladderPointWeek"];
				itemInfo.status = 0;

				Dictionary<string, int> tempDic = new Dictionary<string, int>();
				tempDic.Add("id", FriendID);
				FriendRankList_ID.Add(tempDic);
				
				FriendRankList_Info.Add(FriendID, itemInfo);
			}
			
			MatchListFrd_SetParament temp1 = MatchListFrd_SetParament.self;
			if (temp1)
			{
				temp1.fn_ClearAllItem();
				temp1.fn_CopyItem();
			}

		}
		
		public void reqLadderWeekRankList()
		{
			baseCall("reqLadderWeekRankList");
		}
		
		/// <summary>
		/// Rebuilds the top (week) ranking from a plain list. Each player's rank is set to their
		/// 1-based position, which is also their key in TopRankList_Info.
		/// </summary>
		public void respLadderWeekRankList(List<object> INFO_LIST)
		{
			Debug.Log("收到巅峰排名：" + INFO_LIST.Count + "个");

			TopRankList_ID.Clear();
			TopRankList_Info.Clear();
			
			int FriendID = 0;
			foreach (Dictionary<string, object> item in INFO_LIST) 
			{
				FriendID ++;
				
				MatchListInfo itemInfo = new MatchListInfo();;
				
				itemInfo.pID = (ulong)item["dbid"];
				itemInfo.name = item["name"].ToString();
				itemInfo.state = (int)item["state"];
				itemInfo.point = (int)item["point"];
				// rank equals the dictionary key. onLadderWeekRankStatusChange depends on this
				// when it indexes TopRankList_Info by Value.rank.
				itemInfo.rank = FriendID;
				itemInfo.status = (int)item["status"];

				Dictionary<string, int> tempDic = new Dictionary<string, int>();
				tempDic.Add("id", FriendID);
				TopRankList_ID.Add(tempDic);
				
				TopRankList_Info.Add(FriendID, itemInfo);
			}
			
			MatchListTop_SetParament temp1 = MatchListTop_SetParament.self;
			if (temp1)
			{
				temp1.fn_ClearAllItem();
				temp1.fn_CopyItem();
				
				// The small menu's watch button is refreshed only when the top-list panel exists.
				fn_SetMenuWatchButtonShow();
			}
			
		}
		
		/// <summary>
		/// When the small menu is open, finds the top-ranked player whose pID matches the menu's
		/// pID and shows that player's watch status. A player not in the list yields a null Value,
		/// so nothing changes.
		/// </summary>
		public void fn_SetMenuWatchButtonShow()
		{

			if (SmallMenu.self.fn_GetMenuShow())
			{
				KeyValuePair<int, MatchListInfo> tempInfo = Sub_GetTopPlayerInfo(SmallMenu.self.pID);
				
				if (tempInfo.Value != null)
				{
					SmallMenu.self.fn_SetWatchBattleShow(tempInfo.Value.status);
				}
			}
		}
		
		public void reqLadderRankPos()
		{
			baseCall("reqLadderRankPos");
		}

		/// <summary>
		/// Caches both world-rank positions. It then passes them to the UI together with the
		/// current WeekScore and MoonScore.
		/// </summary>
		public void respLadderRankPos(int weekRankPos, int monthRankPos)
		{
			WorldRank_Week = weekRankPos;
			WorldRank_Month = monthRankPos;
			
			if (MatchScript.self)
			{
				MatchScript.self.fn_SetWorldRank(weekRankPos, monthRankPos, WeekScore, MoonScore);
			}
		}
		
		public void reqAddWeekRankFollowing()
		{
			Debug.Log("reqAddWeekRankFollowing");
			baseCall("reqAddWeekRankFollowing");
		}

		public void reqRemoveWeekRankFollowing()
		{
			Debug.Log("reqRemoveWeekRankFollowing");
			baseCall("reqRemoveWeekRankFollowing");
		}

		/// <summary>
		/// Pushes a status change for one top-list player. If the uid is not in the current list,
		/// nothing happens.
		/// </summary>
		public void onLadderWeekRankStatusChange(UInt64 uid, int status)
		{
			Debug.Log("onLadderWeekRankStatusChange:" + uid + "  status:" + status);
			
			KeyValuePair<int, MatchListInfo> tempInfo = Sub_GetTopPlayerInfo(uid);
			
			if (tempInfo.Value != null)
			{
				// Works because respLadderWeekRankList made rank equal the key. For example, the
				// third entry has key 3 and rank 3.
				TopRankList_Info[tempInfo.Value.rank].status = status; 
				
				Debug.Log("status:" + status + "  Key:" + tempInfo.Key);
				
				if (MatchListTop_SetParament.self)
				{
					MatchListTop_SetParament.self.fn_UpdateItem(tempInfo.Key);
					fn_SetMenuWatchButtonShow();
				}
			}
		}
		
		/// <summary>
		/// Linear search by pID. When nothing matches it returns default(KeyValuePair): Key 0 and
		/// Value null. Real keys start at 1, so 0 never names a real entry.
		/// </summary>
		KeyValuePair<int, MatchListInfo> Sub_GetTopPlayerInfo(UInt64 pId)
		{
			foreach(KeyValuePair<int,MatchListInfo> itemInfo in TopRankList_Info)
			{
				if (pId == itemInfo.Value.pID)
				{
					return itemInfo;
				}
				
			}
			return new KeyValuePair<int, MatchListInfo>();
		}
		
		/// <summary>
		/// Fills rankPara for the match UI and marks it as holding data. The last four arguments
		/// are passed only when the rank changed; otherwise they stay 0.
		/// </summary>
		void fn_SetParament_Data(int matchMode, 
		                         int oldScore, int newScore, int oldMax, int oldLevelRank,
		                             int scoreWeek, int scoreMoon, int comboWin, //所有战斗服更新
		                             int rankUpDown = 0, int nextNewScore = 0, int nextNewMax = 0, int nextNewLevelRank = 0//只有战斗下更新
		                             )
		{
			Debug.Log("fn_SetRankPara  matchMode:" + matchMode + "  oldScore:" + oldScore + "  newScore:" + newScore + "  oldMax:" + oldMax +
				"  oldLevelRank:" + oldLevelRank + "  rankUpDown:" + rankUpDown);
			
			rankPara.hasData = true;
			
			rankPara.matchMode = matchMode;
			
			rankPara.oldLevelScore = oldScore;
			rankPara.newLevelScore = newScore;
			rankPara.oldMax = oldMax;
			
			rankPara.comboWin = comboWin;
			
			rankPara.oldLevelRankID = oldLevelRank;
			
			rankPara.oldScoreWeek = scoreWeek;
			rankPara.oldScoreMoon = scoreMoon;
			
			rankPara.rankUpDown = rankUpDown;
			
			rankPara.nextNewLevelScore = nextNewScore;
			rankPara.nextNewMax = nextNewMax;
			rankPara.nextLevelRankID = nextNewLevelRank;
		}

		/// <summary>
		/// old5Win is the count before the battle, and win5Up is how much it changed.
		/// </summary>
		void fn_SetParament_Data5Win(int win5Num, int win5Up)
		{
			rankPara.old5Win = win5Num;
			rankPara.win5Up = win5Up;
		}
		
		/// <summary>
		/// Maps a rank id to a title number. 1 gives 0. Ids up to 16 cycle through 1, 2, 3: 2→1,
		/// 3→2, 4→3, 5→1. Ids above 16 count up from 1: 17→1, 20→4. Zero and negative ids also take
		/// the middle branch: 0→2.
		/// </summary>
		public int fn_GetTitleNum_QY(int levelRankID)
		{
			if (levelRankID == 1)
			{
				return 0;
			}
			
			if (levelRankID <= 16)
			{
				return (levelRankID + 1) % 3 + 1;
			}
			
			return levelRankID - 16;
		}
		
		//结算业务
		public void onLadderBattle(int id,
		                           int score_Base, int score_Week, int score_Moon,
		                           int comboWin, int win5Num)
		{
			// The match mode comes from the RankLevel table row keyed by the new rank id's string.
			// If that row is missing, the mode falls back to 1.
			JsonData jsonData = JSonLoader.self.RankLevel;
			int matchMode = jsonData.Contains(id.ToString()) ? Int32.Parse(jsonData[id.ToString()]["mode"].ToString()) : 1;
			
			Debug.Log("onLadderBattle --  matchMode:" + matchMode + "  MatchMode:" + MatchMode + "  ID:" + id + "  LevelRankID:" + LevelRankID +
				"  score_base:" + score_Base + "  score_Week:" + score_Week + "  score_Moon:" + score_Moon +
				"  comboWin:" + comboWin + "  win5Num:" + win5Num);

			// When MatchMode is -1, no earlier ladder values are snapshotted. The new values are
			// stored and shown directly, and rankPara is left unchanged.
			if (MatchMode == -1)
			{
				fn_SetParament_Match(matchMode, id, score_Base, score_Week, score_Moon,
				                     comboWin, win5Num);
				fn_ResetParament_DF();
			}
			else
			{
				// These copies must be taken before fn_SetParament_Match, because that call
				// overwrites MatchMode, LevelRankID, LevelScore, LevelScore_Max and Win5Num.
				int old_matchMode = MatchMode;
				int old_LevelRankID = LevelRankID;
				int old_LevelScore = LevelScore;
				int old_LevelScore_Max = LevelScore_Max;
				int old_Win5Num = Win5Num;
				// Positive or negative difference in rank id. For example, a new id of 7 against
				// an old LevelRankID of 5 gives 2.
				int levelRankUpDown = id - LevelRankID;
				
				// win5Up is the new count minus the old one. For example, an old Win5Num of 3 and
				// a new win5Num of 4 give 1.
				fn_SetParament_Data5Win(old_Win5Num, win5Num - old_Win5Num);
				fn_SetParament_Match(matchMode, id, score_Base, score_Week, score_Moon,
				                     comboWin, win5Num);
				
				Debug.Log("LevelRank_old:" + old_LevelRankID + "  TotalScore:" + WeekScore + "  LevelRankUpDown:" + levelRankUpDown);
				// Same rank: the snapshot pairs the old score with the updated LevelScore and the
				// new LevelScore_Max. No next* values are given.
				if (levelRankUpDown == 0)
				{
					fn_SetParament_Data(old_matchMode, old_LevelScore, LevelScore, LevelScore_Max, LevelRankID,
					                    WeekScore, MoonScore, ComboWin);
				}
				else
				{
					Debug.Log("Score_old:" + old_LevelScore + "  Score_Max_old:" + old_LevelScore_Max 
					          + "  LevelRankID_old:" + old_LevelRankID + "  LevelRankID:" + LevelRankID + "  LevelRankUpDown:" + levelRankUpDown
					          + "  LevelScore:" + LevelScore + "  LevelScore_Max:" + LevelScore_Max);

					
					// Rank changed: the old score's target is old_LevelScore_Max, passed as both
					// newScore and oldMax. The live values after the change go into the next*
					// parameters.
					fn_SetParament_Data(old_matchMode, old_LevelScore,old_LevelScore_Max, old_LevelScore_Max, old_LevelRankID,
                                WeekScore, MoonScore, ComboWin, 
					            levelRankUpDown, LevelScore, LevelScore_Max, LevelRankID);
				}
			}
		}
		
		//常规数据更改接口，这步骤非常关键
		void fn_SetParament_Match(int matchMode, int levelRankID, int score_base, int score_Weak, int score_Moon,
                                  int comboWin, int win5Num)
		{		
			// Looks up levelPoint and copper in the RankLevel row for levelRankID. If that key is
			// absent, it uses the table's entry count as the key instead; for example, 30 rows
			// gives "30". LevelRankID itself still stores the id that was passed in.
			String levelRankIDStr = String.Empty;
			JsonData jsonData = JSonLoader.self.RankLevel;
			if (jsonData.Contains(levelRankID.ToString()))
			{
				levelRankIDStr = levelRankID.ToString();
			}
			else
			{
				levelRankIDStr = jsonData.Count.ToString();
			}
			
			// Int32.Parse throws if the row's text is not an integer. The indexer fails if the
			// chosen row lacks the column.
			LevelScore_Max = Int32.Parse(jsonData[levelRankIDStr]["levelPoint"].ToString());
			CopperAward_Base = Int32.Parse(jsonData[levelRankIDStr]["copper"].ToString());
			
			MatchMode = matchMode;
			LevelRankID = levelRankID;
			LevelScore = score_base;
			WeekScore = score_Weak;
			MoonScore = score_Moon;

			ComboWin = comboWin;
			Win5Num = win5Num;
			
			Debug.Log("fn_SetParament  matchMode:" + matchMode + "  levelRankID:" + levelRankID + "  score_base:" + score_base + 
				"  LevelScore_Max:" + LevelScore_Max + "  WeakScore:" + WeekScore);

		}
	    

		/// <summary>
		/// Queues a stage copper award as {2, copper}. Each MatchAwards entry is an int array whose
		/// first element tags its kind: final rewards use ladderMode and star rewards use 3.
		/// </summary>
		public void onLadderLevelRewards(int copper)
		{
			Debug.Log("收到阶段铜币  " + copper);
			MatchAwards.Add(new int[] {2, copper});
			
			if (AwardShow.self) 
			{
				AwardShow.self.fn_CheckOpenFrame();
			}
		}
		
		/// <summary>
		/// For each reward item, it reads four fields through unboxing casts. Types 2 and 3 go to
		/// sub_respRecruitEquip; type 4 is added to the poetry list with itemID as type and
		/// lastDate as class. Every item, including other types, is queued for display with its
		/// ladderMode and awardLevel.
		/// </summary>
		public void onLadderFinalRewards(int ladderMode, int awardLevel, List<object> awardList)
		{
			Debug.Log("onLadderFinalRewards  --  " + awardList.Count + "  awardLevel:" + awardLevel);
			foreach (Dictionary<string, object> item in awardList) 
			{
				int awardTypeID = (int)item["awardTypeID"];
				int itemID = (int)item["itemID"];
				int lastDate = (int)item["lastDate"];
				int num = (int)item["num"];
				Debug.Log("收到最终奖励  " + (ladderMode == 0 ? "周赛：" : "月赛：")  + "  awardTypeID:" + awardTypeID + "  itemID:" + itemID + "  lastDate:" + lastDate + "  num:" + num);
				
				if (awardTypeID == 2 ||awardTypeID == 3)
				{
					sub_respRecruitEquip(itemID, lastDate, num);
				}
				else if (awardTypeID == 4)
				{
					fn_SetAndAdd_Poetry(itemID, lastDate, num);
				}
				
				MatchAwards.Add(new int[] {ladderMode, num, awardTypeID, itemID, lastDate, awardLevel});
			}
			
			// AwardShow is asked to check once, after all items are queued, not once per item.
			if (AwardShow.self) 
			{
				AwardShow.self.fn_CheckOpenFrame();
			}
		}
		
		public void reqLadderStarRewards()
		{
			Debug.Log("reqLadderStarRewards");
			baseCall("reqLadderStarRewards");
		}
		
		/// <summary>
		/// An awardTypeID of 0 means there is no reward, and the method returns without touching
		/// anything. Otherwise it queues the award and zeroes the five-win counter in the live
		/// field, in rankPara and in the UI.
		/// </summary>
		public void respLadderStarRewards(int awardTypeID, int itemID, int poetryClass, int num)
		{
			Debug.Log("respLadderStarRewards  awardTypeID:" + awardTypeID + "  itemID:" + itemID + "  poetryClass:" + poetryClass + "  num:" + num);
			
			if (awardTypeID == 0) //没有
			{
				return;
			}
			MatchAwards.Add(new int[] {3, num, awardTypeID, itemID, poetryClass});
			
			Win5Num = 0;
			fn_SetParament_Data5Win(0, 0);
			
			if (MatchScript.self)
			{
				MatchScript.self.fn_SetWin5Show(0);
			}
			
			if (AwardShow.self) 
			{
				AwardShow.self.fn_CheckOpenFrame();
			}
		}
		
		#region 竞技场规则
		public void reqLadderRandomRules()
		{
			Debug.Log("reqLadderRandomRules");
			baseCall("reqLadderRandomRules");
		}
		
		/// <summary>
		/// Turns the server's rule codes into text for the match UI. For each group, the first code
		/// picks a MatchRegulation row and the second names the hero, soldier or equipment to
		/// insert.
		/// </summary>
		public void respLadderRandomRules(int HeroR1, int HeroR2, int SoldierR1, int SoldierR2, int EquipR1, int EquipR2, List<object> SoldiersList)
		{
			// The flag is set even when MatchScript.self is absent, so the rules count as loaded
			// whether or not they were shown.
			isLoadedRules = true;
			
			Debug.Log("竞技场规则：  HeroR1:" + HeroR1 + "  HeroR2:" + HeroR2 +
				"  SoldierR1:" + SoldierR1 + "  SoldierR2:" + SoldierR2 +
				"  EquipR1:" + EquipR1 + "  EquipR2:" + EquipR2);
			
			string key1 = fn_GetRulesText(1, HeroR1, "Introduce");
			string tempStr2 = String.Empty;
			// Hero codes 1 and 2 insert a hero name looked up from HeroR2. Code 3 uses the
			// regulation text from class 13. Code 0 leaves the string empty.
			if (HeroR1 == 0)
			{
				//无条件
			}
			else if (HeroR1 == 1 || HeroR1 == 2)
			{
				string temp2 = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroR2,"heroName").ToString();

				tempStr2 = temp2;
			}
			else if (HeroR1 == 3)
			{
				string temp2 = fn_GetRulesText(13, HeroR2, "Introduce");

				tempStr2 = temp2;
			}
			
			string key3 = fn_GetRulesText(2, SoldierR1, "Introduce");
			string tempStr4 = String.Empty;
			string tempStr5 = String.Empty;
			// Soldier codes 1 and 2 read a title and text from classes 21 and 22. Code 3 joins the
			// localized short names from SoldiersList with no separator, unboxing each element as
			// an int.
			if (SoldierR1 == 0)
			{
				//无条件
			}
			else if (SoldierR1 == 1)
			{
				string temp = fn_GetRulesText(21, SoldierR2, "Introduce");
				tempStr4 = fn_GetRulesText(21, SoldierR2, "Title");
				tempStr5 = temp;
			}
			else if (SoldierR1 == 2)
			{
				string temp = fn_GetRulesText(22, SoldierR2, "Introduce");
				tempStr4 = fn_GetRulesText(22, SoldierR2, "Title");
				tempStr5 = temp;
			}
			else if (SoldierR1 == 3)
			{
				string temp = string.Empty;
				foreach (int item in SoldiersList)
				{
					string soldierName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, item, "simName").ToString();
					
					temp += Localization.Get(soldierName);
					
				}
				tempStr5 = temp;
			}
			
			string key6 = fn_GetRulesText(3, EquipR1, "Introduce");
			string tempStr7 = String.Empty;
			if (EquipR1 == 0)
			{
				//无条件
			}
			else if (EquipR1 == 1 || EquipR1 == 2 || EquipR1 == 3)
			{
				tempStr7 = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, EquipR2,"equipName").ToString(); 
			}
			
			// In every text, the placeholder "xxx" is replaced by the localized value wrapped in
			// the colour start and end strings. A hero rule takes precedence over a soldier rule
			// for the shared Text_HeroSoldier. When a group's code is 0, its label keeps its
			// earlier text.
			if (MatchScript.self)
			{
				string textColorStart = Localization.Get("IDS_MATCH_TABLE_ColorStart1");
				string textColorEnd = Localization.Get("IDS_MATCH_TABLE_ColorEnd");
				
				if (HeroR1 > 0)
				{
					MatchScript.self.Text_HeroSoldier.fn_SetExtText(Localization.Get(key1).Replace("xxx", textColorStart + Localization.Get(tempStr2) + textColorEnd), 
					                                                String.Empty,  String.Empty,  
					                                                String.Empty,  String.Empty);
				}
				else if(SoldierR1 > 0)
				{
					MatchScript.self.Text_HeroSoldier.fn_SetExtText(Localization.Get(tempStr4) + Localization.Get(key3).Replace("xxx", textColorStart + Localization.Get(tempStr5) + textColorEnd), 
					                                                String.Empty,  String.Empty,  
					                                                String.Empty,  String.Empty);
				}
				
				if (EquipR1 > 0)
				{					
					MatchScript.self.Text_Equip.fn_SetExtText(Localization.Get(key6).Replace("xxx", textColorStart + Localization.Get(tempStr7) + textColorEnd), 
					                                                String.Empty,  String.Empty,  
					                                                String.Empty,  String.Empty);
					
				}
				
			}
			
		}
		
		/// <summary>
		/// Linear search of MatchRegulation for the row whose Class and Regulation match. Both are
		/// compared as strings. It returns that row's key field, or an empty string when no row
		/// matches.
		/// </summary>
		string fn_GetRulesText(int rulesClass, int rules1, string key = "Introduce")
		{
			JsonData jData = JSonLoader.self.MatchRegulation;
			
			for (int i = 0; i < jData.Count; i++) 
			{
				JsonData itemJD = jData[i];
				
				if (itemJD["Class"].ToString() == rulesClass.ToString() && itemJD["Regulation"].ToString() == rules1.ToString()) 
				{
					return itemJD[key].ToString();
				}
			}
			return String.Empty;
		}
		#endregion
		
		#endregion
		
		#region 诗集协议块
		/// <summary>
		/// Replaces the whole poetry list with the server's list, unboxing type, class and num from
		/// each entry. It then sorts the list.
		/// </summary>
		public void onPoetryInfoList(List<object> POETRY_LIST)
		{
			List_Poetrys = new List<Dictionary<string, int>>();
			foreach (Dictionary<string, object> item in POETRY_LIST) 
			{
				Dictionary<string, int> itemInfo = new Dictionary<string, int>();
					
				itemInfo.Add("type", (int)item["type"]);
				itemInfo.Add("class", (int)item["class"]);
				itemInfo.Add("num", (int)item["num"]);
				List_Poetrys.Add(itemInfo);
			}
			
			fn_SortPoetrysList();
		}
		
		void fn_SortPoetrysList()
		{
			// Int32.CompareTo gives -1, 0 or 1, so doubling the type comparison makes it outweigh
			// the class comparison. For example, a smaller type with a larger class gives -2+1 =
			// -1. The list ends up ordered by type, then by class.
			List_Poetrys.Sort((a, b) =>
			{
				return (a["type"].CompareTo(b["type"])) * 2 + (a["class"].CompareTo(b["class"]));
			});
		}
		
		/// <summary>
		/// Returns the live entry for a type/class pair, or null. Callers change its "num" in
		/// place.
		/// </summary>
		public Dictionary<string, int> fn_FindPoetryItem(int poetryType, int poetryClass)
		{
			foreach(Dictionary<string, int> itemInfo in List_Poetrys)
			{
				if(itemInfo["type"] == poetryType && itemInfo["class"] == poetryClass)
				{
					return itemInfo;
				}
			}
			return null;
		}
		
		public void reqPoetryCombine(int poetryType, int poetryClass, int poetryNum)
		{
			Debug.Log("reqPoetryCombine:" + poetryType + "  " + poetryClass + "  " + poetryNum);
			
			baseCall("reqPoetryCombine", poetryType, poetryClass, poetryNum);
		}
		
		/// <summary>
		/// Only errorCode 0 changes state, adding poetryNum of the resulting type and class. Codes
		/// 1 and 2 are only logged, and other codes are ignored.
		/// </summary>
		public void respPoetryCombine(int poetryType, int poetryClass, int poetryNum, int errorCode)
		{
			Debug.Log("respPoetryCombine:" + poetryType + "  " + poetryClass + "  " + poetryNum + "  error:" + errorCode);
			
			if (errorCode == 0)
			{
				fn_SetAndAdd_Poetry(poetryType, poetryClass, poetryNum);
			}
			else if (errorCode == 1)//参数错误
			{
				Debug.Log("参数错误");
			}
			else if (errorCode == 2)//诗集数量不足
			{
				Debug.Log("诗集数量不足");
			}
		}
		
		/// <summary>
		/// Adds to or creates the entry, then sorts again, because fn_SetPoetryItem appends new
		/// entries at the end. The panel gets a new row only for a new pair.
		/// StayHero_SetParament.self is refreshed only when the poetry panel exists.
		/// </summary>
		void fn_SetAndAdd_Poetry(int poetryType, int poetryClass, int poetryNum)
		{
			bool isAddNew = fn_SetPoetryItem(poetryType, poetryClass, poetryNum);
			fn_SortPoetrysList();
			
			if (Poetrys_SetParament.self)
			{
				if (isAddNew)
				{
					Poetrys_SetParament.self.fn_AddItem();
				}
				
				Poetrys_SetParament.self.fn_RefurbishItems();
				StayHero_SetParament.self.fn_RefurbishItems();
			}
			
			
		}
		
		public void reqPoetryTranslate(int poetryOrgType, int poetryNewType, int poetryClass, int poetryNum)
		{
			Debug.Log("reqPoetryTranslate:" + poetryOrgType + "  " + poetryNewType + "  " + poetryClass + "  " + poetryNum);
			
			baseCall("reqPoetryTranslate", poetryOrgType, poetryNewType, poetryClass, poetryNum);
		}
		
		public void respPoetryTranslate(int poetryType, int poetryClass, int poetryNum, int errorCode)
		{
			Debug.Log("respPoetryTranslate:" + poetryType + "  " + poetryClass + "  " + poetryNum + "  error:" + errorCode);

			if (errorCode == 0)
			{
				fn_SetAndAdd_Poetry(poetryType, poetryClass, poetryNum);
			}
			else if (errorCode == 1)//参数错误
			{
				Debug.Log("参数错误");
			}
			else if (errorCode == 2)//诗集数量不足
			{
				Debug.Log("诗集数量不足");
			}			
		}
		
		/// <summary>
		/// Returns true when it appended a new entry and false when it added to an existing count.
		/// poetryNum is added as given, so a negative value lowers the count and nothing removes
		/// the entry.
		/// </summary>
		public bool fn_SetPoetryItem(int poetryType, int poetryClass, int poetryNum)
		{
			bool isAddNew = true;
			
			Dictionary<string, int> tempInfo = fn_FindPoetryItem(poetryType, poetryClass);
			if (tempInfo != null)
			{
				tempInfo["num"] += poetryNum;
				isAddNew = false;
				
				Debug.Log("更改 " + poetryType + " 系诗集数量：" + poetryNum);
			}
			else
			{
				Dictionary<string, int> itemInfo = new Dictionary<string, int>();
				
				itemInfo.Add("type", poetryType);
				itemInfo.Add("class", poetryClass);
				itemInfo.Add("num", poetryNum);
				List_Poetrys.Add(itemInfo);
				
				Debug.Log("增加 " + poetryType + " 系诗集：" + poetryClass + "  num:" + poetryNum);
			}
			return isAddNew;
		}
		
		/// <summary>
		/// Subtracts removeNum from the pair's count and removes the entry once the count is zero
		/// or below. An unknown pair is ignored. Removing an entry keeps the sort order, so no sort
		/// is needed here.
		/// </summary>
		public void onPoetryRemove(int poetryType, int poetryClass, int removeNum)
		{
			Debug.Log("onPoetryRemove:" + poetryType + "  " + poetryClass + "  " + removeNum);
			
			Dictionary<string, int> tempInfo = fn_FindPoetryItem(poetryType, poetryClass);
			if (tempInfo != null)
			{
				tempInfo["num"] -= removeNum;
				
				if (tempInfo["num"] <= 0)
				{
					List_Poetrys.Remove(tempInfo);
					
					if (Poetrys_SetParament.self)
				    {
						Poetrys_SetParament.self.fn_CheckRemoveOneItem();
				    }
				}
			}
		}

		#endregion		
		
		#region 秘境传送门
		/// <summary>
		/// Stores the map-generation parameters in fixed slots 0 to 6 and empties MapList.
		/// </summary>
		public void onSendIllusoryTemplate(int MapType, 
		                                   int Battles, int Boxs, int Mystery, int Inn, int HotSpring, //map数量参数
		                                   int GodType = 0)
		{
			Debug.Log("#收到创建地图参数！  MapType:" + MapType + "  Battles:" + Battles + "  Boxs:" + Boxs + "  Mystery:" + Mystery + "  Inn:" + Inn + "  HotSpring:" + HotSpring + "  GodType:" + GodType);
			
			MapParamArray[0] = MapType;
			MapParamArray[1] = Battles;
			MapParamArray[2] = Boxs;
			MapParamArray[3] = Mystery;
			MapParamArray[4] = Inn;
			MapParamArray[5] = HotSpring;
			MapParamArray[6] = GodType;
			
			MapList = new List<object>();
		}
		
		/// <summary>
		/// Overwrites only slots 0 and 6, leaving the count slots from onSendIllusoryTemplate
		/// unchanged. MapList becomes the server's "values" list. When that list is empty, the
		/// client must build the map itself.
		/// </summary>
		public void onSendIllusoryDataList(int MapType, 
		                                   Dictionary<string,object> ILLUSORY_DATA_LIST, int GodType = 0)
		{
			MapParamArray[0] = MapType;
			MapParamArray[6] = GodType;
			
			MapList =  (List<object>)ILLUSORY_DATA_LIST["values"];
			Debug.Log("#1 收到PVE地图数据：" + MapList.Count + "  MapType:" + MapType + "  GodType:" + GodType);
			
			if(MapList.Count == 0)
			{
				Debug.Log("需要客户端生成地图！");
			}
			else
			{
				Debug.Log("读取原有地图！");
			}
			
			string temp = "levels:";
			// Each MapList element is cast to a dictionary only to log its id.
			for (int i = 0; i < MapList.Count; i ++) 
			{
				Dictionary<string, object> map = (Dictionary<string, object>)MapList [i];
				temp = temp + "  " +  map ["id"];
			}
			Debug.Log(temp);
			
		}
		
		/// <summary>
		/// Replaces ItemsList with the server's list and asks the map, if present, to reload its
		/// item data.
		/// </summary>
		public void onSendIllusoryItemList(Dictionary<string,object> ILILLUSORY_ITEM_LIST)
		{
			ItemsList =  (List<object>)ILILLUSORY_ITEM_LIST["values"];
			Debug.Log("#2 收到物品数据：" + ItemsList.Count);
			
			if (RandomMap.self)
			{
				RandomMap.self.fn_ResetItemsData();
			}
		}
		
		/// <summary>
		/// Returns the stored num for itemID. An item that is absent also returns 0, so absent and
		/// zero look the same.
		/// </summary>
		public int fn_GetItemNum(int itemID)
		{
			foreach (Dictionary<string, object> item in ItemsList)
			{
				if((int)item["id"] == itemID)
				{
					return (int)item["num"];
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Sets the count in place when the id exists. Otherwise it appends a new {id, num} entry.
		/// A zero count keeps the entry rather than removing it.
		/// </summary>
		public void fn_SetItemNum(int itemID, int num)
		{
			foreach (Dictionary<string, object> item in ItemsList)
			{
				if((int)item["id"] == itemID)
				{
					item["num"] = num;
					return;
				}
			}
			
			Dictionary<string, object> tempDic = new Dictionary<string, object>();
			
			tempDic.Add("id", itemID);
			tempDic.Add("num", num);
			
			ItemsList.Add(tempDic);
		}
		
		/// <summary>
		/// Stores the battle list for fn_GetBattleConfig and logs every key/value pair of each
		/// battle.
		/// </summary>
		public void onSendIllusoryBattleDataList(Dictionary<string,object> ILLUSORY_BATTLE_DATA)
		{
			BATTLES = (List<object>)ILLUSORY_BATTLE_DATA["values"];
			Debug.Log("#3 收到战场数据：" + BATTLES.Count);
			
			foreach (Dictionary<string, object> item in BATTLES)
			{
				string temp = String.Empty;
				foreach (KeyValuePair<string, object> item2 in item)
				{
					temp += item2.Key + "  " + item2.Value + "  ";
				}	
				Debug.Log(temp);
			}

		}
		
		/// <summary>
		/// Builds four display strings for the battle with this id: localized hero name, hp,
		/// soldier names, and equipment name or "IDS_GENERAL_None". If no battle has this id, it
		/// returns an array of four nulls.
		/// </summary>
		public string[] fn_GetBattleConfig(int id)
		{
			string[] showList = new string[4];
					
			foreach (Dictionary<string, object> item in BATTLES)
			{
				if ((int)item["id"] == id) 
				{
					string temp = String.Empty;
					
					temp += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)item["soldierID1"],"simName").ToString()) + " ";
					temp += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)item["soldierID2"],"simName").ToString()) + " ";
					temp += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)item["soldierID3"],"simName").ToString()) + " ";
					
					// Soldiers 1 to 3 are always listed. Soldier 4 is listed only if its id is
					// positive, and soldier 5 only if both 4 and 5 are positive.
					if ((int)item["soldierID4"] > 0)
					{
						temp += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)item["soldierID4"],"simName").ToString()) + " ";
						if ((int)item["soldierID5"] > 0)
						{
							temp += Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, (int)item["soldierID5"],"simName").ToString()) + String.Empty;
						}
					}
					
					
					string HeroName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, (int)item["heroID"],"heroName").ToString();
					string HP = item["hp"].ToString();
					string equipName = String.Empty;
					if ((int)item["equipID"] > 0)
					{
						equipName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)item["equipID"],"equipName").ToString();
					}
					
					showList[0] = Localization.Get(HeroName);
					showList[1] = HP;
					showList[2] = temp;
					showList[3] = Localization.Get(equipName != String.Empty ? equipName : "IDS_GENERAL_None");
					
					return showList;
				}
			}
			
			return showList;
		}

		#endregion		
	}
}
