#region

using System;
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;

#endregion

namespace KBEngine
{
	// 服务端上只有玩家自己才会有这个实体定义
	// 否则玩家看到的其他玩家依旧是Player定义的实体表现
	public partial class Avatar : GameObject
	{
		public string avatarName;
		public UInt64 selfID = 0; 
		public int Country;			// 用于玩家显示人物时判断，跟state配置选项一致（1蜀，2魏，3吴，当前无该字段）0（公共数据）
		public int Official;		// 官职（默认处田，等级1-18）

		public int CityNum;			// 城池数
		int HeroNum;				// 出战将数
		int LaunchNum;				// 发起对战次数

		int BaseReputation;			// 基础声望
		public int Reputation;           
		int Achievement;			// 战功
		public int Copper;              // 贡铜
		public int Gold;                // 天命玉
		int AttackCitys;			// 攻占城 
		int JoinAttackCitys;		// 助攻城
		public int winCount;              // 胜场

		int ChampionWon;			// 跨服冠军数
		int SingleWon;				// 单城冠军数
		int GroupWon;				// 跨州冠军数

		int MonarchDay;				// 王者时长
		int UnifyingChina;			// 统一天下日
		bool isCourtListOpen;       //是否处于查看排行榜状态
		int CurCourtList;				//当前的排行榜类型
		int StorageListTime = 30; //存储排行榜的时间（秒）
		int OpenStorageListTime;  //开始存储排行榜的时间
		
		public int Shop_AblityBookLimit;	//能力书剩余购买次数
		public int Shop_LevelBookLimit;		//等级书剩余购买次数
		
		public void reqCourtList()
		{
		}
		public void respCourtList()
		{
		}


		public void reqSendTalk(string talk)   //发送聊天内容
		{
			baseCall("reqSendTalk",talk);
		}    //登录提示，只使用一次
	
		public List<string> initDnyInfoShowList = new List<string>();



		#region 一对一挑战

        public List<Dictionary<string, int>> ChallengeList_ID = new List<Dictionary<string, int>>();

        public Dictionary<int, OneVsOneInfo> ChallengeList_Info = new Dictionary<int, OneVsOneInfo>();


	    //排行榜的记录数据
        public List<Dictionary<string, int>> ChallengeRankList_ID = new List<Dictionary<string, int>>();

        public Dictionary<int, OneVsOneInfo> ChallengeRankList_Info = new Dictionary<int, OneVsOneInfo>();

	
// ------------------------------挑战
	    int ListID_clg = -1;
        int ListID_clgRank = -1;
        int RemoveChallengeCode_1V1 = 0;


        List<ChallengerClass> Challenge1V1List = new List<ChallengerClass>();
        ulong Challenger_1V1;
        string ChallengerName_1V1 = "";
        public PlayerScript playerScript;
        private List<object> Init3Soldiers = new List<object>();
        public List<int> SoldierLibraryID = new List<int>();
        public bool Offensive;    // 记录是否是主动进攻
        public bool isSelfRound;
	    public int LimitSoldierLV;

        int OperateID = 1;

        public bool inBattle = false;
        public bool isLoadedBattle = false;
        public bool isWaitingReq = false;
        public int HeroID_Battle;       // show  界面上显示的武将ID
        public int HeroHp;
        public int HeroAp;
        public int HeroPower;
        public int BaoZhuHp_Max;
        public int BaoZhuHp;
        public int Stamina;
        public int RedRound1;
        public int Dec1;     // 作战结束的数据增加 （神道最终攻力值增加）


        int spaceType;   // 记录当前是否是 野外、国战副本

        public bool isSurrender = false;
	    int CopperAward1V1;
        public int ForceValue;

	    ulong Challenger;
	    string ChallengerName = "";

        List<ChallengerClass> ChallengeFriendsList = new List<ChallengerClass>(); //记录邀请好友的列表
	
	    public ulong curTalkID;
	    public int MaxTalkCount = 30;  //限制的说话条数


        
// ----------------------------- 好友 ------------------
	    int MaxFriendNum = 200;
        int ListID = -1;
        int ReqAddID = -1;
        public List<Dictionary<string, int>> FriendList_ID = new List<Dictionary<string, int>>();
        public Dictionary<int, FriendInfo> FriendList_Info = new Dictionary<int, FriendInfo>();

        public List<Dictionary<string, int>> ReqAddList_ID = new List<Dictionary<string, int>>();
        public Dictionary<int, ReqAddInfo> ReqAddList_Info = new Dictionary<int, ReqAddInfo>();

        bool isInitLoadReq = true;

        Dictionary<string, object> PlayerDetailsInfo = new Dictionary<string, object>();

        #endregion


        #region   DB 同步武将数据，                  显示是否新的武将：代码依据dataBaseID 是否存在， 现在反应武将信息变动

        public List<Dictionary<string, int>> List_Hero = new List<Dictionary<string, int>>();

        public List<Dictionary<string, int>> List_Hero_Still = new List<Dictionary<string, int>>();  //可用的武将
        Dictionary<int, int> HeroID_LastDate = new Dictionary<int, int>(); 
        #endregion

        #region   DB 同步士兵数据

        public List<Dictionary<string, int>> List_Soldier = new List<Dictionary<string, int>>();

        public List<Dictionary<string, int>> List_Soldier_Still = new List<Dictionary<string, int>>();
        Dictionary<int, int> SoldierID_CanUse = new Dictionary<int, int>(); 
        #endregion


        #region   DB 同步装备数据

        public List<Dictionary<string, int>> List_Equip = new List<Dictionary<string, int>>();

        public List<Dictionary<string, int>> List_Equip_Still = new List<Dictionary<string, int>>();
        Dictionary<int, int> EquipID_CanUse = new Dictionary<int, int>();
        public int CurHeroID_Base;
        #endregion


        #region   DB 商城数据

        public List<Dictionary<string, int>> List_Shop = new List<Dictionary<string, int>>();
        #endregion

        #region   充值档次

        public List<Dictionary<string, int>> List_Charge = new List<Dictionary<string, int>>();
        #endregion


        #region   DB 装备激活状态数据

        public Dictionary<int, int> Equip_Status = new Dictionary<int, int>();
        #endregion
		#region   DB 策略数据
		
		public List<int> StrategyList = new List<int>();
		#endregion


        #region  武将解雇时间间隔
	    int DismissDayNum = 3;
        #endregion
        private int OldHeroLevel;

        float CurTime_For_respSetSoldierDown;

        #region    人机主界面跳转

        public float BackTime_HY = -60;
        public float BackTime_DF = -60;
	    public float BackTime_PM = -60;
	    #endregion




	    int Month;
	    int Week;
        #region  匹配模式

	    public int MatchMode = -1;   //匹配模式
        #endregion
        #region 关卡数据部分
	    public int LevelRankID = -1;
	    int LevelScore = -1;
	    int LevelScore_Max = -1;
        
        int CopperAward_Base = -1;
	    int ComboWin;
	    int Win5Num;


#endregion


        #region 排行榜  数据部分

        int WorldRank_Week = -1;
        int WorldRank_Month = -1;
        int WeekScore = -1;
        int MoonScore = -1;
        public RankParament rankPara = new RankParament {hasData = false};

        #region 同步数据
        public List<Dictionary<string, int>> FriendRankList_ID = new List<Dictionary<string, int>>();

        public Dictionary<int, MatchListInfo> FriendRankList_Info = new Dictionary<int, MatchListInfo>();

        public List<Dictionary<string, int>> TopRankList_ID = new List<Dictionary<string, int>>();

        public Dictionary<int, MatchListInfo> TopRankList_Info = new Dictionary<int, MatchListInfo>();
        #endregion

        public List<int[]> MatchAwards = new List<int[]>();
        #endregion


        bool isLoadedRules;

        public List<Dictionary<string, int>> List_Poetrys = new List<Dictionary<string, int>>();

        public int[] MapParamArray = new int[7];     // 地图函数   东西南北、 长 宽、 循环

        public List<object> MapList = new List<object>();
        public List<object> ItemsList = new List<object>();

        private List<object> BATTLES;


        public int SpID = 0;     // 记录领地大战形象ID  （容器：Avatar_Container 记录每个玩家的数据）
        public bool usedRevive;  //是否已经使用了机会
        public Dictionary<string, object> DB_BATTLE_INFOS = new Dictionary<string, object>();

        #region  领地大战 愚公移山

        int LingShangID = -1;
        public List<Dictionary<string, int>> List_LingShang = new List<Dictionary<string, int>>();

        #endregion

        #region  关卡每日任务 数据结构
        public List<Dictionary<string, int>> List_Quests = new List<Dictionary<string, int>>();
        #endregion

        #region   新手引导    选择人物状态
        public bool isNeedChooseState = false;


	    public int[] StatesSalary = new int[7];




        #endregion

        #region  关卡奖励特殊任务
        public List<int[]> QuestTipsList = new List<int[]>();
        #endregion

        #region  等级提升批量提示数据；
        public int[] LevelUpInfo = new int[3];
        #endregion
		
		#region 提示弹窗数据

        public Dictionary<string,object> AllTips = new Dictionary<string,object>();
		#endregion

		#region 用户是否登录过
		bool isFirstEntry = true;
		#endregion
		
        #region 新手标记
        public bool isFirstDoneTut;
        #endregion
        public bool isDoneBaseLevel;
        public List<int> DoneLevelsList = new List<int>();




	    public int guide;
        UnityEngine.UI.Text[,] BlockText = new UnityEngine.UI.Text[6, 6];

        #region 服务端fun




	    public Avatar()
	    {
	    }

	    public override void __init__()
		{
            // Only the local player's entity reads its state and loads configuration; other
            // avatars skip setup here.
            if (isPlayer())
            {
                // The unboxing cast requires "state" to be stored as an int; any other boxed type
                // throws.
                Country = (int)getDefinedProperty("state");
                JSonLoader.self.fn_Init();
                Debug.Log("AVATAR __init__  isRobot:"+fn_isRobot());
            }
		}

		/// <summary>
		/// The configured values replace the field defaults of 200 friends, 30 talk lines and 3
		/// dismiss days. The name, UID and tutorialID are read from defined properties, so those
		/// must already be set.
		/// </summary>
		public void fn_Init()
		{
            fn_SetAvatarName("nameB");
			selfID = GetAvatarDBID();
            MaxFriendNum = JSonLoader.self.GetLocalConfigure("MaxFriendNum");
            MaxTalkCount = JSonLoader.self.GetLocalConfigure("MaxTalkCount");
            DismissDayNum = JSonLoader.self.GetLocalConfigure("DismissDayNum");
		    isSurrender = false;
		    guide = get_tutorialID();
		    Debug.Log("Init Avatar ----------------- "+avatarName);
		}
	    /// <summary>
	    /// Takes the name of a property, such as "nameB", not the avatar name itself. The
	    /// property's value is converted to a string.
	    /// </summary>
	    public void fn_SetAvatarName(string name)
	    {
	        avatarName = getDefinedProperty(name).ToString();
	    }
		public UInt64 GetAvatarDBID()
		{
			// The UID must be stored as a UInt64; unboxing from any other numeric type throws.
			return (UInt64)getDefinedProperty("UID");
		}
		public override void onDestroy()
		{
	        // 如果是玩家自己销毁时会通知到服务端
	        // 目前是玩家在断开服务端连接后是不会销毁自己的，所以不会产生通知
	        if (isPlayer())
	        {
	            // Only the player's entity deregisters its event handlers here.
	            Event.deregisterIn(this);
	        }
		}
        public override void onEnterWorld()
        {
            // Base handling runs before the event is fired. Only the player fires it, passing the
            // entity uuid, the entity id and this entity.
            base.onEnterWorld();
            if (isPlayer())
            {
                Event.fireOut("onAvatarEnterWorld", new object[] { KBEngineApp.app.entity_uuid, id, this });
            }
        }


		public void fn_SyncAvatar_Copper()
        {
            UI_ShowMode.self.fn_SetCopper(Copper);
		}
		public void fn_SyncAvatar_Gold()
		{
            UI_ShowMode.self.fn_SetGold(Gold);
		}




		/// <summary>
		/// Returns the shared instance, which may be absent; callers test it before use.
		/// </summary>
		public UI_ShowMode GetUI_ShowScript()
	    {
	        return UI_ShowMode.self;
	    }

        #region 战斗中同步 作战中的相关数据（作战属性铜钱天命玉、内政、外交等，）

        public void set_heroMN(object old)
        {
            int heroMN = (int)getDefinedProperty("heroMN");
            // Negative values are ignored. With no playerScript the value is not kept on this
            // entity, so a script attached later does not receive it from here.
            if (heroMN < 0)
                return;
            if (playerScript != null)
            {
                playerScript.fn_SetMoveNum(heroMN);
            }
        }
        public void set_heroSkillUseRemain(object old)
        {
            int heroSkillUseRemain = (int)getDefinedProperty("heroSkillUseRemain");
            if (heroSkillUseRemain < 0)
                return;
            if (playerScript != null)
            {
                playerScript.fn_SetSkillNum(heroSkillUseRemain);
            }
            Debug.Log(avatarName + "  改变heroSkillUseRemain：" + heroSkillUseRemain);
        }
        public void set_skillCoolDown(object old)
        {
            int skillCoolDown = (int)getDefinedProperty("skillCoolDown");
            if (skillCoolDown < 0)
                return;
            if (playerScript != null)
            {
                playerScript.fn_SetSkillCoolDown(skillCoolDown);
            }
            Debug.Log(avatarName + "  改变skillCoolDown：" + skillCoolDown);
        }

        public void set_heroIDB(object old)
        {
            int hero = (int)getDefinedProperty("heroIDB");
            // A negative value leaves CurHeroID_Base at its previous ID.
            if (hero < 0)
                return;
            CurHeroID_Base = hero;
        }


		// 【heroID 和 heroIDB 的区别】	
		// heroID  可以用于显示w武将图像
		// heroIDB 用于获取武将数据
		public void set_heroID(object old)
        {
            int hero = (int)getDefinedProperty("heroID");
            if (hero < 0)
                return;
            Debug.Log(avatarName + "  改变heroID：" + hero);
            HeroID_Battle = hero;
        }


        public void set_copper(object old)
        {
            int ncopper = (int)getDefinedProperty("copper");
            Debug.Log("改变copper：" + ncopper + "  old:"+old); 
            // A negative value is still logged above but then ignored, leaving Copper and the UI
            // at their last value.
            if (ncopper < 0)
                return;
            Copper = ncopper;
            if (GetUI_ShowScript())
            {
                // Passes the change and the new total. For example, old 100 and new 130 give +30
                // and 130. old must be a boxed int, or the unboxing cast throws.
                GetUI_ShowScript().fn_ChangeCopper(ncopper - (int)old, ncopper);
            }

        }
        public void set_gold(object old)
        {
            int gold = (int)getDefinedProperty("gold");
            Debug.Log("改变gold：" + gold + "  old:" + old);
            if (gold < 0)
                return;
            Gold = gold;
            if (GetUI_ShowScript())
            {
                GetUI_ShowScript().fn_ChangeGold(gold - (int)old, gold);
            }
        }

        public void set_currSalary(object old)
        {
            int currSalary = (int)getDefinedProperty("currSalary");
            Debug.Log(avatarName + "  同步俸禄：" + currSalary);
			// The synced value is only logged. This setter passes 1 and set_noviceSalary passes 2.
			fn_AddSetSalary(1);
        }

        public void set_noviceSalary(object old)
        {
            int noviceSalary = (int)getDefinedProperty("noviceSalary");
            Debug.Log(avatarName + "  同步初期赏赐：" + noviceSalary);
			fn_AddSetSalary(2);
        }

		
		public void set_AIStatus(object old)
		{
            int AIStatus = (int)getDefinedProperty("AIStatus");
            Debug.Log(avatarName + "  改变AIStatus：" + AIStatus + "  AIStatus:" + old);

		    // AI status is forwarded only to a script that is not player 1. The check goes through
		    // the type's bool conversion rather than a plain null test.
		    if (playerScript && !playerScript.fn_isPlayer1())
		    {
		        playerScript.fn_TestAIFull_RoundEnd(AIStatus);
		    }
		}

        public void set_ladderBattleNum(object old)
        {
            int newladderBattleNum = (int)getDefinedProperty("ladderBattleNum");
            Debug.Log(avatarName + "  改变ladderBattleNum：" + newladderBattleNum + "  ladderBattleNum:" + old);
        }



        public void set_winCount(object old)
        {
        }
        public void set_winCountC(object old)
        {
        }


        public void set_illusoryHP(object old)
        {
            int illusoryHP = (int)getDefinedProperty("illusoryHP");
            Debug.Log(avatarName + "  set_illusoryHP：" + illusoryHP + "  old:" + old);
            // Unlike the battle setters, these forward any value, negative ones included, and only
            // when a RandomMap instance exists; the value is not stored on this entity.
            if (RandomMap.self)
            {
                RandomMap.self.fn_SetHpShow(illusoryHP);
            }
        }
        public void set_illusoryMaxHP(object old)
        {
            int illusoryMaxHP = (int)getDefinedProperty("illusoryMaxHP");
            Debug.Log(avatarName + "  set_illusoryMaxHP：" + illusoryMaxHP + "  old:" + old);
            if (RandomMap.self)
            {
                RandomMap.self.fn_SetMaxHpShow(illusoryMaxHP);
            }
        }
        public void set_illusoryPower(object old)
        {
            int illusoryPower = (int)getDefinedProperty("illusoryPower");
            Debug.Log(avatarName + "  set_illusoryPower：" + illusoryPower + "  old:" + old);
            if (RandomMap.self)
            {
                RandomMap.self.fn_SetPowerShow(illusoryPower);
            }
        }
        public void set_illusoryHPFragment(object old)
        {
            int illusoryHPFragment = (int)getDefinedProperty("illusoryHPFragment");
            Debug.Log(avatarName + "  set_illusoryHPFragment：" + illusoryHPFragment + "  old:" + old);
            if (RandomMap.self)
            {
                // Only a refresh is triggered; the fragment count read above is not passed on.
                RandomMap.self.fn_SetHPFragmentShow();
            }
        }
        public void set_lastWatchAddTimestamp(object old)
        {
            // The property must hold a UInt32 for this unboxing cast to work.
            UInt32 lastWatchAddTimestamp = (UInt32)getDefinedProperty("lastWatchAddTimestamp");
            Debug.Log(avatarName + "  set_lastWatchAddTimestamp：" + lastWatchAddTimestamp + "  old:" + old);
        }
        public void set_lastTakeResetTimestamp(object old)
        {
            UInt32 lastTakeResetTimestamp = (UInt32)getDefinedProperty("lastTakeResetTimestamp");
            Debug.Log(avatarName + "  set_lastTakeResetTimestamp：" + lastTakeResetTimestamp + "  old:" + old);
        }
        #endregion


        #region 引导、任务 记录信息部分
        public void set_tutorialID(object old)
        {
            int id = (int)getDefinedProperty("tutorialID");
            Debug.Log("tutorialID：" + id + "  old:" + old);
        }
        public int get_tutorialID()
        {
            return  (int)getDefinedProperty("tutorialID");
        }
        public bool isDoneNewGuide()
        {
            // Only exactly 100 counts as finished; any other value, including one above 100,
            // returns false.
            return (get_tutorialID() == 100);
        }
        #endregion
        #region 请求反馈
        public void reqSendSuggest(string content,string  connect)
       {
           baseCall("reqSendSuggest", content, connect);
       }
        #endregion


        public void set_inBattle(object old)
        {
            // The property must hold a byte for this unboxing cast to work.
            byte inbattle = (byte)getDefinedProperty("inBattle");
            Debug.Log(avatarName + "  inBattle：" + inbattle + "  old:" + old);
        }

		
		#region  改名
        public void reqChangeName(string name)
        {

            Debug.Log("reqChangeName: " + name);
            baseCall("reqChangeName", name);
        }

        /// <summary>
        /// 0 is the only success path and the only code that changes avatarName. Codes 1 to 4 each
        /// show one message, and any other code is ignored without a message.
        /// </summary>
        public void respChangeName(int erroeCode, string Name)
        {
            if (erroeCode == 0)
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_PLAYERINFO_ModifOK"),null);
                // The name comes from the response, not from the name sent in reqChangeName.
                avatarName = Name;
                UI_ShowMode.self.fn_ModifPlayerName(); 
                PlayerInfo.self.fn_respMoidName();
            }
            else if (erroeCode == 1)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_StateError"));
            }
            else if (erroeCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_SameName"));
            }
            else if (erroeCode == 3)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_NotGold"));
            }
            else if (erroeCode == 4)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_LOGIN_HasName"));
            }
        }
        #endregion
        #region   商城同步
        public void set_abilityBookBuyTimesRemain(object old)
        {
            int newval = (int)getDefinedProperty("abilityBookBuyTimesRemain");
            Debug.Log(avatarName + "  abilityBookBuyTimesRemain：" + newval + "  old:" + old);
            // The remaining count is stored before the shop items are refreshed.
            Shop_AblityBookLimit = newval;
            if (Eq_SetParament.self)
            {
                Eq_SetParament.self.fn_RefurbishItems();
            }
        }
        public void set_levelUpBookBuyTimesRemain(object old)
        {
            int newval = (int)getDefinedProperty("levelUpBookBuyTimesRemain");
            Debug.Log(avatarName + "  levelUpBookBuyTimesRemain：" + newval + "  old:" + old);
            Shop_LevelBookLimit = newval;
            if (Eq_SetParament.self)
            {
                Eq_SetParament.self.fn_RefurbishItems();
            }
        }
        #endregion
        #region  一挑一主界面同步
        public void set_challengeWinCount(object old)
        {
            // The value is only logged; the main panel is refreshed whenever one exists.
            int newval = (int)getDefinedProperty("challengeWinCount");
            Debug.Log(avatarName + "  challengeWinCount：" + newval + "  old:" + old);
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        public void set_challengeLoseCount(object old)
        {
            int newval = (int)getDefinedProperty("challengeLoseCount");
            Debug.Log(avatarName + "  challengeLoseCount：" + newval + "  old:" + old);
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        public void set_scoreRatio(object old)
        {
            int newval = (int)getDefinedProperty("scoreRatio");
            Debug.Log(avatarName + "  scoreRatio：" + newval + "  old:" + old);
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        public void set_challengeDivision(object old)
        {
            int newval = (int)getDefinedProperty("challengeDivision");
            Debug.Log(avatarName + "  challengeDivision：" + newval + "  old:" + old);
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        #endregion






        public void reqNewChallenge()
        {
            Debug.Log("请求新建挑战 reqNewChallenge");
            baseCall("reqNewChallenge");
        }
        /// <summary>
        /// On success the whole challenge list is requested again instead of adding the new entry
        /// locally.
        /// </summary>
        public void respNewChallenge(int errorCode)
        {
            Debug.Log("respNewChallenge  errorCode:" + errorCode);
            if (0 == errorCode)
            {
                reqOpenChallengeDataList();
            }
        }
        
        public void reqRemoveChallenge()
        {
            Debug.Log("请求取消挑战 reqRemoveChallenge");
            baseCall("reqRemoveChallenge");
        }
        public void respRemoveChallenge(int errorCode)
        {
            Debug.Log("respRemoveChallenge  errorCode:" + errorCode);
            // On success the removal is applied locally, without requesting the list again.
            if (0 == errorCode)
            {
                fn_RemoveSelfChallengeList();
            }
        }
        public void fn_RemoveSelfChallengeList()
        {
            Debug.Log("取消并移除自己的挑战列表");
            // Finds the first listed challenge whose defender DBID equals this player's UID. Only
            // that one entry is removed, from both the ID list and the info map, so the two stay
            // in step. Every ID entry must have a key in ChallengeList_Info, or the lookup inside
            // the predicate throws.
            int pos = ChallengeList_ID.FindIndex(d => ChallengeList_Info[d["id"]].DBID_1P == GetAvatarDBID());
            if (pos >= 0)
            {
                ChallengeList_Info.Remove(ChallengeList_ID[pos]["id"]);
                ChallengeList_ID.RemoveAt(pos);
            }

            // The UI is asked to drop one item whether or not an entry was removed above.
            if (Challenge_SetParament.self)
            {
                Challenge_SetParament.self.fn_CheckRemoveOneItem();
            }
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        /// <summary>
        /// Read-and-reset: the stored code is returned once, and later calls give 0 until
        /// onRemoveChallenge stores a new one.
        /// </summary>
        public int fn_GetAndResetRemoveCode()
        {
            int code = RemoveChallengeCode_1V1;
            RemoveChallengeCode_1V1 = 0;
            return code;
        }
        public void onRemoveChallenge(int errorCode)
        {
            Debug.Log("onRemoveChallenge");
            RemoveChallengeCode_1V1 = errorCode;
        }




        public void reqOpenChallengeDataList()
        {
            Debug.Log("请求挑战表 reqOpenChallengeDataList");
            baseCall("reqOpenChallengeDataList");
        }

        public void respOpenChallengeDataList(List<object> CHALLENGE_DATALIST)
        {
            // Requires a non-null list whose elements are all Dictionary<string, object>; the
            // foreach cast throws on any other element type.
            Debug.Log("respOpenChallengeDataList:" + CHALLENGE_DATALIST.Count+"  Challenge_SetParament.self"+Challenge_SetParament.self);

            // Both collections are cleared together and rebuilt from the full server list, so
            // nothing from an earlier list survives.
            ChallengeList_ID.Clear();
            ChallengeList_Info.Clear();
            foreach (Dictionary<string, object> dict in CHALLENGE_DATALIST)
            {
                fn_AddChallengeList(dict);
            }
            if (Challenge_SetParament.self)
            {
                int childCount = Challenge_SetParament.self.fn_GetItemCount();
                Debug.Log("rectChildCount:" + childCount);
                // Brings the UI item count to the entry count before refreshing. With 3 items and
                // 5 entries, 2 items are added; with 7 items and 5 entries, 2 are removed; equal
                // counts change nothing.
                if (childCount < CHALLENGE_DATALIST.Count)
                {
                    for (int i = 0; i < CHALLENGE_DATALIST.Count - childCount; i++)
                    {
                        Challenge_SetParament.self.fn_AddItem();
                    }
                    Debug.Log("增加挑战表");
                }
                else if (childCount > CHALLENGE_DATALIST.Count)
                {
                    for (int i = 0; i < childCount - CHALLENGE_DATALIST.Count; i++)
                    {
                        Challenge_SetParament.self.fn_CheckRemoveOneItem();
                    }
                    Debug.Log("减少挑战表");
                }
                Challenge_SetParament.self.fn_RefurbishItems();
            }
           // 更新挑战列表
            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.fn_RefurbishMainInfo();
            }
        }
        #region 挑战德方法
	    private void fn_AddChallengeList(Dictionary<string, object> CHALLENGE_DATA)
        {

            // Keys come from a counter that starts at -1, so the first key is 0. It is never
            // reset, not even when the list is cleared, so keys keep rising across refreshes and
            // Dictionary.Add never meets a repeated key. For example, a first refresh of 3 entries
            // uses 0-2 and a second refresh of 2 entries uses 3-4.
            ListID_clg++;
            Dictionary<string, int> dictID = new Dictionary<string, int>();
            dictID.Add("id", ListID_clg);
            ChallengeList_ID.Add(dictID);
            ChallengeList_Info.Add(ListID_clg, fn_Translate_OneVsOneInfo(CHALLENGE_DATA));
        }

       public void reqCloseChallengeDataList()
       {
           Debug.Log("请求取关挑战表 reqCloseChallengeDataList");
           baseCall("reqCloseChallengeDataList");
       }
       public void respCloseChallengeDataList(int errorCode)
       {
           Debug.Log("respCloseChallengeDataList  errorCode:" + errorCode);
           if (0 == errorCode)
           {
           }
       }
       /// <summary>
       /// Defender fields fill the 1P side and challenger fields the 2P side. Every key must be
       /// present, and the unboxing casts require the DBIDs to be stored as ulong and the rest as
       /// int; anything else throws.
       /// </summary>
       private OneVsOneInfo fn_Translate_OneVsOneInfo(Dictionary<string, object> info)
        {
            OneVsOneInfo OneVsOneInfo = new OneVsOneInfo
            {
                DBID_1P = (ulong)info["defenderDBID"],
                Name_1P = info["defenderName"].ToString(),
                Division_1P = (int)info["defenderDivision"],
                WinCount_1P = (int)info["defenderWinCount"],
                LoseCount_1P = (int)info["defenderLoseCount"],

                startChallenge = (int)info["startChallenge"],
                status = (int)info["status"],
                isonline = (int)info["isonline"],
                jackpot = (int)info["jackpot"],
                entranceCost = (int)info["entranceCost"],

                DBID_2P = (ulong)info["challengerDBID"],
                Name_2P = info["challengerName"].ToString(),
                Division_2P = (int)info["challengerDivision"],
                WinCount_2P = (int)info["challengerWinCount"],
                LoseCount_2P = (int)info["challengerLoseCount"]
            };
            
            return OneVsOneInfo;
        }
        public void onUpdateChallengeData(System.Object CHALLENGE_DATA)
        {
            Dictionary<string, object> info = (Dictionary<string, object>)CHALLENGE_DATA;
            int indexID = fn_Find1V1ChallengeListID_ByData(info);
            Debug.Log("onUpdateChallengeData:" + info["defenderName"] + "  id:" + indexID);
            // An update for an entry not found in the current list is dropped rather than added.
            if (indexID == -1)
            {
                return;
            }
            // The whole info object is replaced, not merged field by field.
            ChallengeList_Info[indexID] = fn_Translate_OneVsOneInfo(info);
            if (Challenge_SetParament.self)
            {
                Challenge_SetParament.self.fn_UpdateItem(indexID);
            }
            // Builds one log line listing every key and value in the update.
            string s = string.Empty;
            foreach (var item in info)
            {
                s += (item.Key + ":" + item.Value + "  ");
            }
            Debug.Log(s);
        }
        #endregion




        #region 排行榜界面
        public void reqGetChallengeRankingData()
        {
            Debug.Log("reqGetChallengeRankingData");
            baseCall("reqGetChallengeRankingData");
        }

        #endregion

        #endregion
    }
}
