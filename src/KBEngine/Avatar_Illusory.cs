/*
 * Handles the client side of a maze-style game mode, battle reconnection, state selection and
 * reward collection for the avatar. Each req* method sends a request to the server through
 * baseCall or cellCall, and the matching resp* or on* method handles the reply by updating local
 * data and opening tip frames. The maze methods share MapList: a list of Dictionary<string,
 * object> nodes keyed by "id", which carry "isOpen", "view" and "iconType" as ints. Reconnection
 * data arrives in respBattleInfo, is kept in DB_BATTLE_INFOS and is later consumed by
 * fn_SetBattleInfos. Pending salary rewards live in List_LingShang, which the court corner badge
 * reads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
namespace KBEngine
{
    using UnityEngine.UI; 
    public partial class Avatar : GameObject
    {
        #region  //迷途幻境
        /// <summary>
        /// Keeps the given list as MapList before the server answers, so the node lookups below
        /// work on it right away. The list is sent wrapped under the key "values" in a dictionary.
        /// </summary>
        public void reqSetIllusoryDataList(List<object> mapList)
        {
            Debug.Log("请求存储地图数据  reqSetIllusoryDataList：" + mapList.Count);
            MapList = mapList;
            Dictionary<string, object> LevelValue = new Dictionary<string, object>();
            LevelValue.Add("values", mapList);
            baseCall("reqSetIllusoryDataList", LevelValue);
        }
        public void respSetIllusoryDataList(int erroCode)
        {
            // Only logs the result. Code 1 means the earlier map must be continued. Any other code
            // counts as a new map created; MapList is not changed either way.
            if (erroCode == 1)
            {
                Debug.Log("需要继续之前的数据，不可新建");
            }
            else
            {
                Debug.Log("新建地图成功");
            }
        }
        //请求进入迷途幻境战场
        public void reqEnterIllusoryBattle(int id, int spID)
        {
            SpID = spID;
            Debug.Log("请求进入战场" + id + "  效果：" + spID);
            // In the tutorial maze the level is entered locally through TutorialLevel, and no
            // server request is sent.
            if (RandomMap.self.Tut_Ill)
            {
                TutorialLevel.self.fn_EntryLevel(id);
                return;
            }

            // The current level is set before the done check, so it still changes when the node
            // turns out to be already cleared.
            TutorialLevel.self.fn_SetCurLevel(id);
            // A node whose "isOpen" is 1 counts as already passed. The player gets an info message
            // and no request is sent.
            if (fn_isLevelDone(id))
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LevelEarlyPass"));
                return;
            }
            
            baseCall("reqEnterIllusoryBattle", id, spID);
        }
        //回应进入战场
        public void respEnterIllusoryBattle(int errorCode)
        {
            // Code 5 has its own message. Any other positive code shows the generic one. Both
            // close the battle effect frame, while zero or negative codes are only logged.
            if (errorCode == 5)
            {
                RandomMap.self.fn_OpenBattleAffectFrame(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoInBattle5"));
            }
            else if (errorCode > 0)
            {
                RandomMap.self.fn_OpenBattleAffectFrame(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoInBattle"));
            }
           
            Debug.Log("返回进入战场 errorCode:" + errorCode);
        }
        /// <summary>
        /// 迷途幻境战斗结束回应
        /// </summary>
        /// <param name="id">遇怪id</param>
        /// <param name="open">打开状态</param>
        /// <param name="stamina">战斗后耐力</param>
        /// <param name="addExp">增加经验值</param>
        /// <param name="newLv">升级等级 没变则为0</param>
        public void onIllusoryBattleResult(int id, int open, int stamina, int addExp, int newLv)
        {
            // Applies a maze battle result. It works out the stamina change, marks the node open,
            // sets the new stamina and HP, and then drives the experience bar animation, which
            // treats each level as 100 experience.
            Debug.Log("onIllusoryBattleResult: " + id + "  open:" + open + "  stamina:" + stamina + "  addExp：" + addExp + "  newLv：" + newLv);

            Dictionary<string, int> HeroValues = fn_GetListInfo_Hero(CurHeroID_Base);
            // The change is the difference from the stored value. Example: stored stamina 50 and
            // server stamina 42 give ChangeSta -8.
            int ChangeSta = stamina - HeroValues["Stamina"];
            // oldHp is read before fn_SetCurHeroStaminaHp runs, so the old HP is what gets passed
            // to it.
            int oldHp = HeroValues["HeroHp"];

            IllusoryBattle.self.fn_SetParament_StaminaHP(ChangeSta, 0);
            //打开自己
            fn_SetAvatar_isOpen(id, open);

            fn_SetCurHeroStaminaHp(stamina, oldHp);

            //处理升级
            int oldExp = HeroValues["Exp"];
            int oldLV = HeroValues["Level"];
            // The server sends 0 when the level did not change, so 0 is replaced with the current
            // level to keep LVDnum at 0.
            if (newLv == 0) newLv = oldLV;
            int ExpAll =  oldExp+ addExp;
            // Experience wraps at 100. Example: oldExp 80 plus addExp 30 gives 110, so newExp is
            // 10.
            int newExp = ExpAll % 100;  //新经验
            int LVDnum = newLv - oldLV;  //等级变化量

            // With no level change the bar animates from oldExp to newExp at the same level.
            // Example: oldExp 20 plus addExp 30 animates from 20 to 50.
            if (LVDnum == 0)
            {
                Debug.Log("增加经验值(迷途)：  oldExp:" + oldExp + "  newExp:" + newExp + "  oldLV:" + oldLV);
                IllusoryBattle.self.fn_SetExpParament(oldExp, newExp, oldLV, 0, 0);
            }
            else   //如果升级了
            {
                Debug.Log("增加经验值升级(迷途)：  oldExp:" + oldExp + "  newExp:" + newExp + "  oldLV:" + oldLV);
                
                // LevelUpInfo records hero, old level and new level for later display. The bar
                // fills from oldExp to 100, then continues from 0 to newExp at newLv.
                LevelUpInfo = new int[] { CurHeroID_Base, oldLV,newLv };
               
                IllusoryBattle.self.fn_SetExpParament(oldExp, 100, oldLV, newExp, newLv);
            }
            // Writes the results back into the dictionary returned by fn_GetListInfo_Hero, so the
            // next battle result starts from these values.
            HeroValues["Exp"] = newExp;
            HeroValues["Level"] = newLv;
        }
        ///////////////////打开宝箱和秘屋
        /// <summary>
        /// 请求 打开迷途幻境宝箱
        /// </summary>
        /// <param name="boxID"></param>
        public void reqIllusoryOpenBox(int boxID, int itemID)
        {
            Debug.Log("请求打开宝箱：" + boxID+"  itemID:"+itemID);
            baseCall("reqIllusoryOpenBox", boxID, itemID);
        }
        public void respIllusoryOpenBox(int boxID, int itemID, int addNum)
        {
            Debug.Log("收到宝箱回复：" + boxID + "  itemID:" + itemID+ "  addNum:" + addNum); 
            //打开开关：
            fn_SetAvatar_isOpen(boxID, 1);
            if (itemID == 0) { return; }
           
            // Item IDs are 1-based, so itemID 1 reads ItemNameKey[0]. "xxx" is replaced by the
            // count and "yyy" by the localized item name.
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_BoxItem").Replace("xxx", addNum.ToString()).Replace("yyy", Localization.Get(RandomMap.self.ItemNameKey[itemID-1])), MainSound.self.Sound_Tips_Talks);
            Sub_SetOpenBoxAndMystery(boxID, itemID, addNum);
        }
        /// <summary>
        /// 请求迷宫 打开秘屋
        /// </summary>
        /// <param name="mystID"></param>
        public void reqIllusoryOpenMystery(int mystID, int rotatePosID)
        {
            Debug.Log("请求打开秘屋：" + mystID + "  rotatePosID:" + rotatePosID);
            baseCall("reqIllusoryOpenMystery", mystID, rotatePosID);
        }
        public void respIllusoryOpenMystery(int mystID, int itemID, int addNum)
        {
            Debug.Log("收到秘屋回复：" + mystID + "  itemID:" + itemID + "  num:" + addNum);
            //打开开关：
            fn_SetAvatar_isOpen(mystID, 1);
            // As with boxes, the node is opened before the empty result returns.
            if (itemID == 0) { return; }
            // Items 7 and 8 are HP changes with their own messages and sounds. They are not added
            // to the inventory through Sub_SetOpenBoxAndMystery.
            if (itemID == 7)//血量上升
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_RoomHpUp").Replace("xxx", addNum.ToString()), MainSound.self.Sound_Tips_Talks);
            }
            else if (itemID == 8)//血量减少
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_RoomHpDn").Replace("xxx", addNum.ToString()), MainSound.self.Sound_Weaken);
            }
            else
            {
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_BoxItem").Replace("xxx", addNum.ToString()).Replace("yyy", Localization.Get(RandomMap.self.ItemNameKey[itemID - 1])), MainSound.self.Sound_Tips_Talks);
                Sub_SetOpenBoxAndMystery(mystID, itemID, addNum);
            }
        }
        /// <summary>
        /// Shared by box and secret-room replies to add the received count to the map inventory.
        /// Only positive item IDs are stored; anything else only logs.
        /// </summary>
        void Sub_SetOpenBoxAndMystery(int ID, int itemID, int addNum)
        {
            if (itemID > 0)
            {
                RandomMap.self.fn_SetItem(itemID, addNum, false);
            }
            else
            {
                Debug.Log("打开失败！");
            }
        }
        /// <summary>
        /// 请求使用温泉
        /// </summary>
        /// <param name="id"></param>
        public void reqUseHotSpring(int id)//不需要通过阵法了
        {
            Debug.Log("请求使用温泉  " + id);
            baseCall("reqUseHotSpring", id);
        }
        public void respUseHotSpring(int id,int errorCode)
        {
            Debug.Log("接收使用温泉");
            // Codes 1 and 2 only log and return, so the spring node stays closed. Any other code
            // marks it used and shows the tip.
            if (errorCode == 1)
            {
                Debug.Log("类型发送错误！");
                return;
            }
            else if (errorCode == 2)
            {
                Debug.Log("温泉已被使用过！");
                return;
            }
            fn_SetAvatar_isOpen(id, 1);
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_UseSpring"), MainSound.self.Sound_RenShen);
        }
        /// <summary>
        /// 请求休息(内务)
        /// </summary>
        public void reqTakeReset()//不需要通过阵法了
        {
            Debug.Log("请求内务休息");
            baseCall("reqTakeReset");
        }
        public void respTakeReset(int Sta,int errorCode)
        {
            Debug.Log("接收内务休息 Sta：" + Sta+"  errorCode:"+errorCode);
            // The hero's display name comes from the HeroSkillList table by CurHeroID_Base, and is
            // then localized for the tip text.
            string name = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, CurHeroID_Base, "heroName").ToString();
            // Code 1 means stamina is already full and shows a tip. Code 2 shows an info message.
            // Neither code changes the screen.
            if (errorCode == 1)
            {
               Debug.Log("耐力满值！");                
              RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NotSleep").Replace("xxx", Localization.Get(name)), null);
              return;
            }
            if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_InnNoUse"));
                return;
            }
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_Sleep").Replace("xxx", Localization.Get(name)).Replace("yyy", Sta.ToString()), null);
            // After a successful rest, the home screen plays the sleep animation. On the map
            // screen the inn frame is closed instead, and on any other screen only the tip shows.
            if (UI_ShowMode.self.D_Home.activeSelf)
            {
                Sleep.self.Shell_StartShowSleep();
                
            }
            else if (UI_ShowMode.self.M_Map.activeSelf)
            {
                RandomMap.self.fn_OpenInnFrame(false);
            }
        }
        /// <summary>
        /// 请求使用客栈(回血)
        /// </summary>
        /// <param name="id"></param>
        public void reqUseInn(int id)//不需要通过阵法了
        {
            Debug.Log("请求使用客栈");
            baseCall("reqUseInn", id);
        }
        public void respUseInn(int id,int hp, int errorCode)
        {
            Debug.Log("接收使用客栈  "+errorCode);
            string name = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, CurHeroID_Base, "heroName").ToString();
            if (errorCode == 1)
            {
               Debug.Log("血量充足不需要休息！");
               DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_InnNoSleep"));
               return;
            }
            if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_InnNoUse"));
                return;
            }
            // The localized hero name is put in front of the message, and "xxx" in the message is
            // replaced by the HP value from the server.
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get(name) + Localization.Get("IDS_OPENFRAME_IllSleep").Replace("xxx", hp.ToString()), MainSound.self.Sound_RenShen);
        }
        /// <summary>
        /// 请求使用物品
        /// </summary>
        /// <param name="itemID"></param>           //物品ID
        /// <param name="battleID"></param>    //当前遇怪id
        public void reqIllusoryUseItem(int itemID,int battleID)
        {
            Debug.Log("请求使用物品："+itemID+"  battleID:"+ battleID);
            baseCall("reqIllusoryUseItem", itemID, battleID);
        }
        public void respIllusoryUseItem(int itemID, int battleID, int errorCode,int itemCount)
        {
            Debug.Log("收到使用物品：" + itemID + "  battleID:" + battleID + "  errorCode:" + errorCode + "  itemCount:" + itemCount);
            // Any positive code aborts without touching the inventory. Code 3 (HP already full) is
            // the only one logged.
            if (errorCode > 0)
            {
                if (errorCode == 3) { Debug.Log("当前血量满值"); }
                return;
            }
            if (itemID == 3)//复活石
            {
                usedRevive = true;
            }
            else if (itemID == 5)  //共情石
            {
                // Item 5 reveals the current battle node by marking it open. Item 3 only sets
                // usedRevive.
                fn_SetAvatar_isOpen(battleID, 1); //阅览地图 打开当前点
            }
            
            // The new count from the server is stored first, and fn_UsedItem then runs against the
            // updated inventory.
            RandomMap.self.fn_SetItem(itemID, itemCount,true);
            //存储物品后使用物品
            RandomMap.self.fn_UsedItem(itemID);
        }
        /// <summary>
        /// Scans MapList for the first node with this id, sets its "isOpen" and refreshes the map
        /// icon when a RandomMap exists. An id with no matching node changes nothing. Every entry
        /// must be a Dictionary&lt;string, object&gt; holding an int "id", or the casts throw.
        /// </summary>
        void fn_SetAvatar_isOpen(int id, int open)
        {
            for (int i = 0; i < MapList.Count; i++)
            {
                Dictionary<string, object> MapListInfo = (Dictionary<string, object>)MapList[i];
                if ((int)MapListInfo["id"] == id)
                {
                    MapListInfo["isOpen"] = open;
                   
                    Debug.Log("fn_SetAvatar_isOpen - open:" + open +"  RandomMap:"+ RandomMap.self);
                    // RandomMap.self is a Unity object, so this checks that the map scene object
                    // still exists before updating its icon.
                    if (RandomMap.self)
                    {
                        RandomMap.self.fn_SetIconOpen(id, (open == 1));
                    }
                    break;
                }
            }
        }
        /// <summary>
        /// 设置围墙可见
        /// </summary>
        /// <param name="id"></param>
        /// <param name="view"></param>
        public void fn_SetView(int id, int view)
        {
            // Same scan as fn_SetAvatar_isOpen, but it only sets the node's "view" value. It
            // updates no UI.
            for (int i = 0; i < MapList.Count; i++)
            {
                Dictionary<string, object> MapListInfo = (Dictionary<string, object>)MapList[i];
                if ((int)MapListInfo["id"] == id)
                {
                    MapListInfo["view"] =  view;
                    break;
                }
            }
        }
        /// <summary>
        /// 当前点是否完成
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        bool fn_isLevelDone(int id)
        {
            // Returns true if any node with this id has "isOpen" equal to 1. It returns false for
            // an unknown id or an empty MapList.
            foreach (Dictionary<string, object> MapListInfo in MapList)
            {
                if ((int)MapListInfo["id"] == id)
                {
                    if ((int)MapListInfo["isOpen"] == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 当前围墙是否可见
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public bool fn_isLevelView(int id)
        {
            // Returns true if any node with this id has "view" equal to 1, and false otherwise,
            // including for an empty list.
            foreach (Dictionary<string, object> MapListInfo in MapList)
            {
                if ((int)MapListInfo["id"] == id)
                {
                    if ((int)MapListInfo["view"] == 1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        ///当前地图是否完成（战胜最终boss）
        /// </summary>
        /// <returns></returns>
        public bool fn_isMapDone()
        {
            bool hasEndBattle = false;
            // Every node must carry an int "iconType", and every node with iconType 8 must carry
            // an int "isOpen".
            foreach (Dictionary<string, object> MapListInfo in MapList)
            {
                if ((int)MapListInfo["iconType"] == 8)  //包含的type8 是最终boss
                {
                    hasEndBattle = true;
                    Debug.Log("hasEndBattle:" + hasEndBattle+ "  isOpen:" + ((int)MapListInfo["isOpen"] == 1));
                    if ((int)MapListInfo["isOpen"] == 1)
                    {
                        // The map counts as done as soon as any iconType 8 node is open.
                        return true;  //如果有并且打开了（代表已战胜）
                    }
                }
            }
            // Both the path with no boss node and the path with only unopened boss nodes return
            // false.
            if (!hasEndBattle) { return false; }  //没有传的话返回假

            return false; //如果有没打开的（第六层 有boss） 则为假
        }
        public int fn_GetIllusoryHP()
        {
            // Reads the property from the avatar returned by UI.inst.player(), not from this
            // instance.
            return (int)UI.inst.player().getDefinedProperty("illusoryHP");
        }
        //请求金版复活
        public void reqIllusoryRecovery()
        {
            Debug.Log("请求金板复活");
            int gold = (int)getDefinedProperty("gold");
            // Checked locally so no request is sent with no gold. The server can still reject with
            // code 2.
            if (gold <= 0)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
                return;
            }
            baseCall("reqIllusoryRecovery");
        }
        //回应复活
        public void respIllusoryRecovery(int errorCode)
        {
            Debug.Log("回应金板复活");
            if (errorCode == 1)
            {
                Debug.Log("你还活着！");
                return;
            }
            // Code 1 (still alive) only logs. Code 2 shows the no-gold message. Any other code
            // reopens the maze scene.
            if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
                return;
            }
            Debug.Log("成功复活！");
            UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Illusory, false);
        }
        //请求金版刷新
        public void reqIllusoryRefresh()
        {
            Debug.Log("胜利后请求金板刷新");
            int gold = (int)getDefinedProperty("gold");
            if (gold <= 0)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
                return;
            }       
            // Local map state is cleared before the server replies. Until new data is stored
            // through reqSetIllusoryDataList, fn_isLevelDone and fn_isLevelView find no nodes.
            MapParamArray = new int[7];
            MapList = new List<object>();
            baseCall("reqIllusoryRefresh");
        }
        //回应刷新
        public void respIllusoryRefresh(int errorCode)
        {
            Debug.Log("回应金板刷新");
            // Code 1 (battle not finished) only logs. Code 2 shows the no-gold message. Any other
            // code reopens the maze scene.
            if (errorCode == 1)
            {
                Debug.Log("战场还没结束！");
                return;
            }
            if (errorCode == 2)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoGoldRefresh"));
                return;
            }
            Debug.Log("成功刷新！");
            UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.M_Illusory, false);
        }

        public void onIllusoryAward(int awardType, int awardID, int lastDate,int num,int errorID)
        {   //lastData 传输过来的松动时间 值是 大于1也就是1970年1月1日以来多少天 
            // The logged value is lastDate minus LocalTime.GetDateNum(), that is, the number of
            // days remaining.
            Debug.Log("迷途幻境奖励  awardType：" + awardType + "  awardID:" + awardID + "  lastTime:" + (lastDate- LocalTime.GetDateNum()) + "  num:" + num + "  errorID:" + errorID);
            
            if (errorID == 0)
            {
                // Award types above 1 are also passed to sub_respRecruitEquip along with lastDate
                // and num. Types 0 and 1 only open the award frame.
                if (awardType > 1)
                {
                    sub_respRecruitEquip(awardID, lastDate,num);  //武将：1  宝物：2等等
                }
                // Any non-zero errorID skips the frame and the node update, and is only logged.
                open_IllusoryAward(awardType, awardID,num);
            }
            else
            {
                Debug.Log("遇到错误：" + errorID);
            }

        }
        //打开奖励界面
        public void open_IllusoryAward(int awardType, int awardID,int num)
        {
            // The node currently shown on the map, RandomMap.self.CurIconID, is marked open for
            // every award type, including types with no case below.
            fn_SetAvatar_isOpen(RandomMap.self.CurIconID, 1); //打开 

            GeneralResources GR = GeneralResources.self;
            switch (awardType)
            {
                case 0:
                    RandomMap.self.fn_OpenFrame_Award(Localization.Get("IDS_OPENFRAME_AwardCopper").Replace("xxx", num.ToString()),GR.IconCopper,46);
                    break;
                case 1:     //特殊处理武将招募，需要刷新军备界面
                    // For recruit awards, the first IllusoryJson row whose "MapType" equals
                    // awardID gives "DoneContent", which is used as the localization key for the
                    // name.
                    LitJson.JsonData firstSoldierNameInfo = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.IllusoryJson, "MapType", awardID.ToString());
                    string SoldierName = firstSoldierNameInfo["DoneContent"].ToString();
                    // Icon arrays are 1-based by awardID, so awardID 1 uses SoldierIcon[0].
                    RandomMap.self.fn_OpenFrame_Award(Localization.Get(SoldierName), GR.SoldierIcon[awardID-1], 60);
                    break;
                case 2:
                    // Equipment names come from HeroEquipList by awardID, are localized, and
                    // replace "xxx" in the award text.
                    string EquipName = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, awardID, "equipName").ToString(); 
                    RandomMap.self.fn_OpenFrame_Award(Localization.Get("IDS_OPENFRAME_AwardEquip").Replace("xxx", Localization.Get(EquipName)), GR.EquipIcon[awardID-1], 80);
                    break;
                case 3:
                    // Types 3 and 4 show the received count num instead of a name, and take their
                    // icon from EquipIcon by awardID.
                    RandomMap.self.fn_OpenFrame_Award(Localization.Get("IDS_OPENFRAME_AwardRenShen").Replace("xxx", num.ToString()), GR.EquipIcon[awardID - 1], 80);
                    break;
                case 4:
                    RandomMap.self.fn_OpenFrame_Award(Localization.Get("IDS_OPENFRAME_AwardTanChaLing").Replace("xxx", num.ToString()), GR.EquipIcon[awardID - 1], 80);
                    break;
            }
        }
        #endregion

        #region //战场信息
        /// <summary>
        /// 请求信息
        /// </summary>
        public void reqBattleInfo()
        {
            Debug.Log("请求战斗信息  reqBattleInfo inBattle:" + inBattle);
            // Sent to the cell part of the entity rather than the base.
            cellCall("reqBattleInfo", 1);
        }
        /// <summary>
        /// （收到服务器断线玩家用数据库记录情况补充的Avatar属性-配合重登录 在战场上掉线时才会用到）
        /// </summary>
        public void respBattleInfo(Dictionary<string, object> BATTLE_INFOS, int normal_reConnect)//新特法改的
        {
            Debug.Log("收到respBattleInfo：" + BATTLE_INFOS.Count+"  normal_reConnect:"+ normal_reConnect);//normal_reConnect：0重登录   1正常登陆
           
            // The data is only stored here. fn_SetBattleInfos applies it later, and
            // normal_reConnect is used only in the log.
            DB_BATTLE_INFOS = BATTLE_INFOS;

            // Clears the UI's relogin flag once the reconnection data has arrived.
            UI.inst.startRelogin = false;

        }
        public void fn_SetBattleInfos()
        {
            // Requires "space", "player1" and "player2" in the data stored by respBattleInfo. The
            // dictionary is emptied at the end, so a second call without a new respBattleInfo
            // throws on these lookups.
            Dictionary<string, object> space = (Dictionary<string, object>)DB_BATTLE_INFOS["space"];
            Dictionary<string, object> player1 = (Dictionary<string, object>)DB_BATTLE_INFOS["player1"];
            Dictionary<string, object> player2 = (Dictionary<string, object>)DB_BATTLE_INFOS["player2"];

            // Swaps the two entries so player1 is the local avatar. Example: if player1's avatarID
            // belongs to the opponent, player1 and player2 trade places before playerA and playerB
            // are filled.
            if ((int)player1["avatarID"] != UI.inst.playerA().id)
            {
                Dictionary<string, object> keep = player1;
                player1 = player2;
                player2 = keep;
            }
            int SpaceType = (int)space["spaceType"];
            int roundNum = (int)space["roundNum"];
            int actionAvatarID = (int)space["actionAvatarID"];
            int redRound = (int)space["redRound"];
            int dec = (int)space["dec"];
            RedRound1 = redRound;
            Dec1 = dec;
            int mapID = (int)space["mapID"];
            int musicID = (int)space["musicID"];

            BG_BGM bg_bgm = World.self.bg_bgm;
            if (bg_bgm)
            {
                // The map and music are set up only when the battle scene is not already loaded
                // and the background object exists.
                if (!UI.inst.player().isLoadedBattle)
                {
                    // Space type 4 forces map 1 whatever mapID the server sent.
                    if (SpaceType == 4)
                    {
                        mapID = 1;
                    }
                    World.self.fn_SetMap_id(mapID);
                    World.self.fn_SetBGM_id(musicID);

                    World.self.bg_bgm.fn_SetBattleLandMap(mapID);
                    World.self.bg_bgm.fn_SetBattleBGM(musicID);
                    bg_bgm.fn_PlayBattleBGM();
                }
            }
            Debug.Log("处理respBattleInfo：  roundNum:" + roundNum + "  actionAvatarID:" + actionAvatarID + "  bg_bgm:" + bg_bgm);

            //最终生成玩家身心各项属性
            UI.inst.playerA().fn_SetPlayerBattle(player1);//我方	
            UI.inst.playerB().fn_SetPlayerBattle(player2);//敌方	

            UI.inst.playerA().fn_SetPlayerHero(player1, actionAvatarID, roundNum);//我方	
            UI.inst.playerB().fn_SetPlayerHero(player2, actionAvatarID, roundNum);//敌方	

            // The data is consumed here, so the next reconnection needs a fresh respBattleInfo.
            DB_BATTLE_INFOS = new Dictionary<string, object>();
        }
        public void fn_SetPlayerBattle(Dictionary<string, object> player)
        {
            fn_SetAvatarName("name");
            
            Dictionary<string, object> soldiersInfoListD = (Dictionary<string, object>)player["soldiersInfoList"];
            Dictionary<string, object> barrackInfoListD = (Dictionary<string, object>)player["barrackInfoList"];
            // Both soldier lists come wrapped in dictionaries under the key "values".
            List<object> soldiersInfoList = (List<object>)soldiersInfoListD["values"];//战场里的武将----
            List<object> barrackInfoList = (List<object>)barrackInfoListD["values"];//硬盘里的武将/////

            List<object> enrageList = (List<object>)player["enrageList"];//此用户正在怒气进程中的武将
            Dictionary<string, object> teamsInfoListD = (Dictionary<string, object>)player["teamsInfoList"];//编排	
            List<object> reserveList = (List<object>)player["reserveList"];//此用户已拥有的武将

            List<object> teamsInfoList = (List<object>)teamsInfoListD["values"];
            Dictionary<string, object> equipInfo = (Dictionary<string, object>)player["equipInfo"];
            Debug.Log("-SetDB: " + avatarName + "  soldiersInfoList:" + soldiersInfoList.Count + "  enrageList:" + enrageList.Count + "  teamsInfoList:" + teamsInfoList.Count + "  barrackInfoList:" + barrackInfoList.Count + " heroID" + ((Dictionary<string, object>)player["heroInfo"])["heroID"]);

            // Owned soldier IDs are copied into a new list each time, replacing the previous
            // library.
            SoldierLibraryID = new List<int>();
            foreach (int value in reserveList)
            {
                SoldierLibraryID.Add(value);
            }
            // The order matters: the library is set first, then the soldiers on the field are
            // built from it, and then the barracks are reset.
            playerScript.fn_SetSoldierLibrary(SoldierLibraryID);      //1创建武将 

            playerScript.fn_InitSoldiers(soldiersInfoList);                 //2.设置武将

            playerScript.fn_ResetBarrack(barrackInfoList);               //设置军备营


            // Only soldiers that exist in SoldiersSets get their rage damage effect replayed.
            // Other IDs are skipped.
            foreach (int enrageID in enrageList)
            {
                //防止迟到的伤害信息
                if (!playerScript.SoldiersSets.ContainsKey(enrageID)) { continue; }
                playerScript.SoldiersSets[enrageID].Relogin_JianDamageEffect();
            }
            foreach (Dictionary<string, object> tk in teamsInfoList)
            {
                int teamID = (int)tk["teamID"];
                int waitingTimes = (int)tk["waitingTimes"];
                List<object> members = (List<object>)tk["members"];
                int firstNo = 0;

                // Members missing from SoldiersSets are skipped. firstNo only counts members that
                // were found.
                foreach (int SoldierID in members)
                {
                    if (!playerScript.SoldiersSets.ContainsKey(SoldierID)) { continue; }

                    SoldierScript teamSoldier = playerScript.SoldiersSets[SoldierID];
                    teamSoldier.Team_Index = teamID;        //保存编排id

                    // The first member found links to the last ID in the member list, if that
                    // soldier exists. Example: members [12, 7, 30] with 12 missing link 7 to 30.
                    if (firstNo == 0)
                    {
                        int lastID = (int)members[members.Count - 1];
                        if (playerScript.SoldiersSets.ContainsKey(lastID))
                        {
                            playerScript.fn_CreateLinkLine(teamSoldier.transform, playerScript.SoldiersSets[lastID].transform, false);
                        }
                    }

                    // Every member found gets the team's waiting time and keeps the team ID in
                    // Team_Index.
                    teamSoldier.fn_SetWT(waitingTimes, false);
                    firstNo++;
                }
            }
            int equipID = (int)equipInfo["equipID"];
            int BaoZhuVal = (int)equipInfo["baozhuValue"];


            Debug.Log(avatarName + "  重载宝物值：  equipID:" + equipID + "  baozhuValue:" + BaoZhuVal + "  barrackInfoList:"+ barrackInfoList.Count);
            // Equipment is rebuilt only when an equipID is set. A treasure value of 0 leaves the
            // earlier BaoZhuHp in place.
            if (equipID > 0)
            {
                if (BaoZhuVal > 0)
                {
                    BaoZhuHp = BaoZhuVal;
                }
                fn_InitEquip(false);
            }
        }

        /// <summary>
        /// （收到服务器断线玩家用数据库记录情况补充的Avatar属性-配合重登录 在战场上掉线时才会用到）
        /// </summary>
        public void fn_SetPlayerHero(Dictionary<string, object> player, int actionAvatarID, int roundNum)
        {
            //---------------------以下是休顿法 分开属性部分-------------------------------------------------------
            int id = (int)player["avatarID"];

            selfID = (uint)id;

            int remainTime = (int)player["remainTime"];
            int actionPoint = (int)player["actionPoint"];
            // This side is acting when its avatar ID matches actionAvatarID from the space data.
            isSelfRound = (id == actionAvatarID);

            Dictionary<string, object> heroInfoD = (Dictionary<string, object>)player["heroInfo"];

            int heroID = (int)heroInfoD["heroID"];
            int heroHp = (int)heroInfoD["heroHp"];
            int heroPos = (int)heroInfoD["heroPos"];
            int heroPower = (int)heroInfoD["heroPower"];
            int heroForce = (int)heroInfoD["heroForce"];
            Dictionary<string, object> heroSkillD = (Dictionary<string, object>)heroInfoD["heroSkill"];
            List<object> buffList = (List<object>)heroSkillD["buffList"];
            List<object> idList = (List<object>)heroSkillD["idList"];

            //------------------------------------
            int spaceType = (int)getDefinedProperty("spaceType");
            Debug.Log("heroID:" + heroID);
            // A non-player side shows no hero (ID 0) in space type 4, or in type 5 when the
            // tutorial level is above 100. Example: the opponent in type 5 at level 101 gets 0.
            int newHeroID = (!isPlayer() && (spaceType == 4 || (spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100))) ? 0 : heroID;

            Debug.Log("fn_SetHero_Init  在重载战斗数据中设置  newHeroID:" + newHeroID);
            playerScript.fn_SetHero_Init(newHeroID, heroPos);    // 初始化英雄显示         +
            playerScript.fn_HeroSkill_Init(newHeroID);        //英雄技能图标

            playerScript.fn_InitPlayer2();

            // Skill state is restored only when either buffList or idList has entries.
            if (buffList.Count > 0 || idList.Count > 0)
            {
                playerScript.SkillScript.fn_SetRelogin(buffList, idList);
            }

            fn_SetHeroHp_All(heroHp, true);
            fn_SetHeroAp_All(actionPoint);
            fn_SetHeroPw_All(heroPower);
            fn_SetHeroFc_All(heroForce);

            Debug.Log(avatarName + "  isSelfRound:" + isSelfRound + "  isPlayer():" + isPlayer() + "  spaceType:" + spaceType + "  id:" + id + "  actionAvatarID:" + actionAvatarID + "  heroPos:" + heroPos + "  remainTime:" + remainTime);
            // Only the acting side starts its timer, using the round number and the time
            // remaining.
            if (isSelfRound)
            {
                playerScript.fn_BurnerStart(roundNum, remainTime);
            }
        }
        #endregion

        #region //选择国家、领赏
        /// <summary>
        /// 选择俸禄数值
        /// </summary>
        /// <param name="stateSalary"></param>
        public void onNeedChooseState(List<object>stateSalary)
        {
            Debug.Log("需要选择国家:" + stateSalary.Count);
            isNeedChooseState = true;
            // StatesSalary must be at least as long as the received list, or the index write
            // throws.
            for (int i = 0; i < stateSalary.Count; i++)
            {
                StatesSalary[i] = (int)stateSalary[i];
            }
        }
        /// <summary>
        /// 请求选择国家
        /// </summary>
        /// <param name="StateId"></param>
        public void reqChooseState(int StateId)
        {
            Debug.Log("reqChooseState:" + StateId);
            baseCall("reqChooseState",StateId);
        }
        /// <summary>
        /// 返回选择国家
        /// </summary>
        /// <param name="StateId"></param>
        /// <param name="errorId"></param>
        public void respChooseState(int StateId,int errorId)
        {
            Debug.Log("返回选择国家：  StateId:"+StateId+"  errorId:"+errorId);
            // errorId is only logged. The chosen state is applied and the new-player guide starts
            // whatever the code.
            isNeedChooseState = false;
            Country = StateId;           
            UI.inst.player().reqSetTutorialID(1);
            UI_ShowMode.self.fn_StartNewGuide();
            if (Z_SelectCountry.self)
            {
                // The selection window is closed only if it still exists.
                Z_SelectCountry.self.fn_CloseSelectCountry(StateId);
            }          
        }
        /// <summary>
        /// 接收领赏状态（itemID:1 俸禄  2新手奖）
        /// </summary>
        /// <param name="itemID"></param>
        public void fn_AddSetSalary(int itemID)
        {
            // Item 1 uses the current salary and item 2 the novice salary. A value of 0 adds
            // nothing and skips the badge update.
            int addSalary = (int)getDefinedProperty("currSalary");
            if (itemID == 2) { addSalary = (int)getDefinedProperty("noviceSalary"); }
            if (addSalary == 0) { return; }

            Dictionary<string, int> info = new Dictionary<string, int>();
            info["Salary"] = addSalary;
            info["ItemID"] = itemID;

            // A reward whose ItemID is already pending is not added again. The existing entry
            // keeps its old Salary, and only the panel is refreshed.
            if (getLingShangItem(itemID) == -1)
            {
                List_LingShang.Add(info);
                if (ZhengWu1_SetParament.self)
                {
                    ZhengWu1_SetParament.self.fn_AddItem();
                    ZhengWu1_SetParament.self.fn_RefurbishItems();
                }              
            }
            else
            {
                if (ZhengWu1_SetParament.self)
                {
                    ZhengWu1_SetParament.self.fn_RefurbishItems();
                }
            }
            // The badge is rechecked whether or not a new entry was added.
            fn_CheckCornShow();
        }

        /// <summary>
        /// 请求领取俸禄
        /// </summary>
        public void reqReceiveStateSalary()
        {
            Debug.Log("请求领取俸禄");
            baseCall("reqReceiveStateSalary");
        }
        /// <summary>
        /// 返回领取俸禄
        /// </summary>
        /// <param name="errorCode"></param>
        public void respReceiveStateSalary(int errorCode)
        {
            Debug.Log("返回领取俸禄  errorCode：" + errorCode);
            if (errorCode == 0)
            {
                // Requires a pending ItemID 1 entry. With none, getLingShangItem returns -1 and
                // the list index throws.
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_GetSalary").Replace( "xxx", List_LingShang[getLingShangItem(1)]["Salary"].ToString()), MainSound.self.Sound_Coin);
                // The entry is removed only when the reward panel exists. Otherwise it stays
                // pending in List_LingShang.
                if (ZhengWu1_SetParament.self)
                {
                    List_LingShang.RemoveAt(getLingShangItem(1));
                    ZhengWu1_SetParament.self.fn_CheckRemoveOneItem();
                    fn_CheckCornShow();
                }
            }
        }
        /// <summary>
        /// 查询当前物品读取顺序数
        /// </summary>
        /// <param name="ItemID"></param>
        /// <returns></returns>
        int getLingShangItem(int ItemID)
        {
            // Returns the index of the first entry with this ItemID, or -1 when there is none.
            for (int i = 0; i < List_LingShang.Count; i++)
            {
                Dictionary<string, int> Item = List_LingShang[i];
                if (Item["ItemID"] == ItemID)
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 是否有领赏或者完成任务（内务可用）
        /// </summary>
        public void fn_CheckCornShow()
        {
            // Does nothing when the court screen is absent.
            if (C_CourtMain.self == null) { return; }
            bool isLingShang = false;
            bool isQuest = false;
            if (List_LingShang.Count > 0)  //如果有俸禄或者新手奖励
            {
                isLingShang = true;
            }
            // Any quest whose progress has reached its "limit" from the Quest table raises the
            // quest badge. Example: schedule 5 with limit 5 counts.
            foreach (Dictionary<string, int> Quest in List_Quests)
            {
                int schedule = Quest["questSchedule"];
                int limit = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.Quest, Quest["questID"], "limit").ToString());
                if (schedule >= limit)
                {
                    isQuest = true;
                    break;
                }
            }
            C_CourtMain.self.fn_ShowCourtCornShow(isLingShang,isQuest);
        }

        /// <summary>
        /// 请求领取新手补助
        /// </summary>
        public void reqReceiveNoviceSalary()
        {
            Debug.Log("请求领赏");
            baseCall("reqReceiveNoviceSalary");
        }
        public void respReceiveNoviceSalary(int errorCode)
        {
            Debug.Log("返回领取俸禄  errorCode：" + errorCode);
            if (errorCode == 0)
            {
                // Same flow as the salary reply, but for the ItemID 2 entry. Without one, the
                // index is -1 and the lookup throws.
                RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_GetNovice").Replace("xxx", List_LingShang[getLingShangItem(2)]["Salary"].ToString()), MainSound.self.Sound_Coin);
                if (ZhengWu1_SetParament.self)
                {
                    List_LingShang.RemoveAt(getLingShangItem(2));
                    ZhengWu1_SetParament.self.fn_CheckRemoveOneItem();
                    fn_CheckCornShow();
                }
            }
        }
        /// <summary>
        /// 处理升级和任务完成提示
        /// </summary>
        public void fn_AddShowTipsInfo(int heroID_questID,int oldValue,int newValue)
        {
            // Each tip is stored as [hero or quest ID, old value, new value] and queued.
            int[] QuestInfo = new int[] { heroID_questID,oldValue,newValue};
            QuestTipsList.Add(QuestInfo);
            // The queue is shown only when both the tips object and the UI mode object exist.
            // Otherwise the entry waits in QuestTipsList.
            if (LevelUpQuestTips.self  &&UI_ShowMode.self)
            {
                LevelUpQuestTips.self.Shell_StartLoopQuestTipsShow();
            }
        }
        #endregion
    }
}
