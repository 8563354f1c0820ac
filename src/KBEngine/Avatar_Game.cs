/*
 * Handles the avatar's friend chat, player details, hero, barrack and equipment lists, shop list
 * and hero loadout changes, as server requests (baseCall) and their response callbacks. The
 * initial list callbacks split each server entry into an active list or a "Still" list, and record
 * a per-id lookup (HeroID_LastDate, SoldierID_CanUse, EquipID_CanUse). The later update callbacks
 * read that lookup to decide which list slot to replace or which list to move an entry into. The
 * fn_Translate_* helpers turn server dictionaries into Dictionary<string,int> rows and convert a
 * positive lastDate into days left relative to LocalTime.GetDateNum(). Loadout requests show the
 * black screen and set isWaitingReq before calling the server, and their responses clear both. UI
 * panels are reached through static self references, and each is touched only when that reference
 * is set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

namespace KBEngine
{
  	public partial class Avatar : GameObject
  	{
        //读取好友对话
        public void fn_ShowLocalTalk(ulong pId)
        {
            // Shows the chat history already cached on the friend's FriendInfo, without asking the
            // server. Each stored talk is a dictionary with "name" and "content" keys, and is
            // flattened into a two-element string array for the chat panel.
            FriendInfo info = GetFriendInfo_byUID(pId).Value;
            Debug.Log("读取本地存储的对话，数量：" + info.talks.Count + "  当前对话curTalkID：" + curTalkID + "  pId:" + pId);
            List<string[]> talks = new List<string[]>();
            foreach (Dictionary<string, string> o in info.talks)
            {
                talks.Add(new string[] { o["name"], o["content"] });
            }
            // The panel is given the whole cached history in stored order, oldest first, because
            // respGetPrivateChat drops from index 0 and appends at the end.
            SendTalks_Friend.self.Shell_CreateAllTalks(talks);
        }


        public void reqGetPrivateChat(ulong pId)
        {
            // Sends the friend id together with the chatID of the newest cached message.
            // respGetPrivateChat overwrites that chatID with the highest id it receives.
            FriendInfo info = GetFriendInfo_byUID(pId).Value;
            Debug.Log("请求对话内容：" + pId + "  curTalkID:" + curTalkID);
            if (info != null)
            {
                int lastChatID = info.chatID;

                Debug.Log("curTalkID:" + curTalkID + "  chatID:" + lastChatID);

                // isWaitingReq is set only when the request is really sent. It is cleared at the
                // end of respGetPrivateChat. When the friend is not found, only the error is
                // logged.
                baseCall("reqGetPrivateChat", pId, lastChatID);
                isWaitingReq = true;

            }
            else
            {
                Debug.Log("请求错误，玩家ID：" + pId);
            }
        }

        public void respGetPrivateChat(Dictionary<string, object> CHAT_INFO_LIST)
        {
            // The payload is a list under the "values" key, and each element is a dictionary with
            // chatID, senderID, reciverID, senderName and content.
            List<object> Infos = (List<object>)CHAT_INFO_LIST["values"];
            Debug.Log("请求到的对话量:  " + Infos.Count  + "  curTalkID:" + curTalkID);
            if (Infos.Count == 0)
                return;
            // Sorts ascending by chatID, so talks are stored and displayed in order and the last
            // element is the newest; for example, chatIDs 7, 3, 5 become 3, 5, 7, and lastChatID
            // becomes 7.
            Infos.Sort(delegate(object a, object b)
            {
                Dictionary<string, object> DataInfo_A = (Dictionary<string, object>)a;
                Dictionary<string, object> DataInfo_B = (Dictionary<string, object>)b;
                return ((int)DataInfo_A["chatID"]).CompareTo((int)DataInfo_B["chatID"]);
            });


            //此处的说话者与被说话者都不是自己
            Dictionary<string, object> DataInfo_Last = (Dictionary<string, object>)Infos[Infos.Count - 1];
            ulong LastSenderID = (ulong)DataInfo_Last["senderID"];
            ulong LastReciverID = (ulong)DataInfo_Last["reciverID"];
            int lastChatID = (int)DataInfo_Last["chatID"];

            // The other party is taken from the newest message alone: if selfID is 10 and that
            // message went from 10 to 42, oppID is 42. If it came from 42, the sender itself is
            // used. Every message in the batch is then filed under that one friend.
            ulong oppID = (LastSenderID != selfID) ? LastSenderID : LastReciverID;
            Debug.Log("对话量:  " + Infos.Count + "  oppID:" + oppID + "  LastSenderID:" + LastSenderID + "  LastReciverID:" + LastReciverID + "  selfID:" + selfID);
            // The Key of the returned pair is kept because fn_UpdateItem below refreshes the
            // friend list row by that key, not by uid.
            KeyValuePair<int, FriendInfo> frdInfo = GetFriendInfo_byUID(oppID);
            FriendInfo info = frdInfo.Value;

            List<string[]> AllTalks = new List<string[]>();
            foreach (Dictionary<string, object> Data in Infos)
            {
                string name = Data["senderName"].ToString();
                string content = Data["content"].ToString();
                
                if (info != null)
                {
                    //记录对话
                    if (info.talks.Count >= MaxTalkCount)
                    {
                        info.talks.RemoveAt(0);
                    }
                    Dictionary<string, string> NewTalk = new Dictionary<string, string>();
                    NewTalk.Add("name", name);
                    NewTalk.Add("content", content);
                    // The same lastChatID, the newest after sorting, is written on every pass, so
                    // the cached chatID always marks the latest message received.
                    info.chatID = lastChatID;   //保存ID等于存储了最新的时间
                    info.talks.Add(NewTalk);
                    // AllTalks holds only this response's messages, not the full cache. The panel
                    // is therefore given just the new batch.
                    AllTalks.Add(new string[] { name, content });
                }
            }

            // The new batch is rendered, and the unread flag cleared, only if this friend's
            // conversation is the one currently open. Otherwise hasNewChat is left as it was, and
            // only the cache grows.
            if (info != null && Check_IsCurTalkAndOpenFriend(oppID))
            {
                info.hasNewChat = false;
                Friends_SetParament.self.fn_UpdateItem(frdInfo.Key);

                Debug.Log("最终请求对话量显示：" + info.talks.Count);
                SendTalks_Friend.self.Shell_CreateAllTalks(AllTalks);
            }
            // The corner icon on the friend button is hidden only when no friend requests and no
            // friend talks remain unread.
            if(!fn_HasUnclear_ReqFriend()  &&  !fn_HasUnclear_FriendTalk())
            {
                SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(false);
            }
            // Cleared on every path that reaches the end, pairing with reqGetPrivateChat.
            isWaitingReq = false;

        }

        bool Check_IsCurTalkAndOpenFriend(ulong talkId)
        {
            // True only when the talk id matches the open conversation and the friend chat panel
            // exists. This keeps responses for other friends from drawing into the open panel.
            return curTalkID == talkId && SendTalks_Friend.self != null;
        }

        public void reqPlayerDetailsInfo(ulong uId)
        {
            Debug.Log("请求查看好友信息："+uId);
            // The reply arrives in respPlayerDetailsInfo.
            baseCall("reqPlayerDetailsInfo", uId);
        }

        public void respPlayerDetailsInfo(Dictionary<string, object> PLAYER_DETAILS_INFO)
        {
            Debug.Log("玩家数据信息量:  " + PLAYER_DETAILS_INFO.Count);
            // The raw details dictionary is cached on PlayerDetailsInfo and also handed straight
            // to the PlayerInfo panel for display.
            PlayerDetailsInfo = PLAYER_DETAILS_INFO;
            PlayerInfo.self.fn_ViewPlayerInfo(PLAYER_DETAILS_INFO);
        }

        public void onHeroInfoList(Dictionary<string, object> HERO_INFO_LIST)
        {
            // Every hero is recorded in HeroID_LastDate with its converted lastDate.
            // Dictionary.Add throws if a HeroID repeats.
            List<object> Infos = (List<object>)HERO_INFO_LIST["values"];
            Debug.Log(">TimeDay:" + LocalTime.GetDateNum() + "  listinfos:" + Infos.Count);

            foreach (Dictionary<string, object> Data in Infos)
            {
                int heroID = (int)Data["HeroID"];
                Dictionary<string, int> NewInfo = fn_Translate_Hero(Data);
                int lastDate = NewInfo["lastDate"];

                HeroID_LastDate.Add(heroID, lastDate);
                // The converted lastDate decides placement: -1 goes to List_Hero and a positive
                // value (days left) goes to List_Hero_Still. Any other value is kept only in
                // HeroID_LastDate. For example, a raw lastDate of 20 on day 15 becomes 5 and goes
                // to the still list, while a raw 15 on day 15 becomes 0 and goes to neither list.
                if (lastDate == -1)
                {
                    List_Hero.Add(NewInfo);
                }
                else if (lastDate > 0)
                {
                    List_Hero_Still.Add(NewInfo);
                }
            }
            Debug.Log("--打印所有主将配置：" + List_Hero.Count + "  静候：" + List_Hero_Still.Count);
        }

        public void onBarrackInfoList(Dictionary<string, object> BARRACK_INFO_LIST)
        {
            List<object> Infos = (List<object>)BARRACK_INFO_LIST["values"];
            
            foreach (Dictionary<string, object> Data in Infos)
            {
                Dictionary<string, int> NewInfo = fn_Translate_Soldier(Data);
                int typeID = (int)Data["typeID"];
                // canUse arrives boxed as a byte. Unboxing with (byte) before widening to int is
                // required, because a direct (int) unbox of a boxed byte throws
                // InvalidCastException.
                int canUse = (byte)Data["canUse"]; 
                // The lookup keeps each type's usable state from load time, and
                // onUpdateBarrackInfo later compares against it. A repeated typeID makes Add
                // throw.
                SoldierID_CanUse.Add(typeID, canUse);

                // Only a canUse of exactly 1 counts as usable. Every other value goes to
                // List_Soldier_Still.
                if (canUse == 1)
                {
                    List_Soldier.Add(NewInfo);
                }
                else
                {
                    List_Soldier_Still.Add(NewInfo);
                }
            }
            Debug.Log("兵种数：" + List_Soldier.Count);
            foreach (Dictionary<string, int> NewInfo in List_Soldier)
            {
                string s = string.Empty +getJsonSoldierName(NewInfo["typeID"]);
                foreach (KeyValuePair<string, int> kvp in NewInfo)
                {
                    s += "  " + kvp.Key + ":" + kvp.Value;
                }
            }
        }

        public void onEquipInfoList(Dictionary<string, object> EQUIP_INFO_LIST)
        {
            List<object> Infos = (List<object>)EQUIP_INFO_LIST["values"];

            foreach (Dictionary<string, object> Data in Infos)
            {
                Dictionary<string, int> NewInfo = fn_Translate_Equip(Data);
                int equipID = (int)Data["equipID"];
                int num = (int)Data["num"];
                int canUse = (byte)Data["canUse"];

                int lastDate = NewInfo["lastDate"];

                // Only equips whose converted lastDate is still positive, meaning they have days
                // left, are recorded in EquipID_CanUse. fn_HasEquip and onUpdateEquipInfo rely on
                // that lookup.
                if (lastDate > 0)
                {
                    EquipID_CanUse.Add(equipID, canUse);
                }


                // An equip counts as active if it is usable or the player holds at least one. For
                // example, canUse 0 with num 3 goes to List_Equip, while canUse 0 with num 0 goes
                // to List_Equip_Still.
                if (canUse == 1 || num > 0) //需求，判断装备数为0时，且为可使用才增加，解决4中可消耗装备的可使用值policyID都是-1
                {
                    List_Equip.Add(NewInfo);
                }
                else
                {
                    List_Equip_Still.Add(NewInfo);
                }
            }
            
            // Runs once, after both equipment lists are filled and before the lists are logged.
            fn_SortEquipList();

            Debug.Log("装备数：" + List_Equip.Count);
            foreach (Dictionary<string, int> NewInfo in List_Equip)
            {
                string s = string.Empty + Localization.Get(getJsonEquipName(NewInfo["equipID"]));
                foreach (KeyValuePair<string, int> kvp in NewInfo)
                {
                    s += "  " + kvp.Key + ":" + kvp.Value;
                }
                Debug.Log(s);
            }


            foreach (Dictionary<string, int> NewInfo in List_Equip_Still)
            {
                string s = string.Empty + Localization.Get(getJsonEquipName(NewInfo["equipID"]));
                foreach (KeyValuePair<string, int> kvp in NewInfo)
                {
                    s += "  " + kvp.Key + ":" + kvp.Value;
                }
                Debug.Log(s);
            }
        }

        public void fn_onShopList()
        {
            Debug.Log("------fn_onShopList:" + List_Shop.Count);
            // Rebuilds List_Shop from scratch from the HeroEquipList JSON table each time it is
            // called.
            if (List_Shop.Count > 0)
                List_Shop.Clear();
            for (int i = 0; i < JSonLoader.self.HeroEquipList.Count; i++)
            {
                JsonData ret_json = JSonLoader.self.HeroEquipList[i];
                Dictionary<string, int> shopInfo = new Dictionary<string, int>();
                int id = int.Parse(ret_json["id"].ToString());
                int inShop = int.Parse(ret_json["inShop"].ToString());

                //本国专属商品
                bool isCountryItem = false;
                // Rows with inShop 2 are country-specific. The switch maps each Country value 1 to
                // 7 to one item id, and only the row with that id is kept. Any other Country
                // leaves countryItemID at 0.
                if (inShop == 2)
                {
                    int countryItemID = 0;
                    switch (Country)
                    {
                        case 1: countryItemID = 24; break;
                        case 2: countryItemID = 18; break;
                        case 3: countryItemID = 17; break;
                        case 4: countryItemID = 6; break;
                        case 5: countryItemID = 3; break;
                        case 6: countryItemID = 14; break;
                        case 7: countryItemID = 23; break;
                    }
                    if (id == countryItemID)
                        isCountryItem = true;
                }

                // Rows with inShop 1 are always listed. The price and use fields are parsed from
                // the JSON row as strings.
                if (inShop == 1 || isCountryItem)
                {
                    shopInfo.Add("id", id);
                    shopInfo.Add("strength", int.Parse(ret_json["strength"].ToString()));
                    shopInfo.Add("copper", int.Parse(ret_json["copper"].ToString()));
                    shopInfo.Add("gold", int.Parse(ret_json["gold"].ToString()));
                    shopInfo.Add("inShop", inShop);
                    int useId = int.Parse(ret_json["useId"].ToString());
                    shopInfo.Add("useId", useId);

                    int num = 0;
                    int lastDate = 0;
                    // The shop row copies the player's held count and lastDate from
                    // fn_GetListInfo_Equip when that returns an entry, and defaults both to 0
                    // otherwise. The shop view is therefore only as current as the equipment data
                    // already loaded.
                    Dictionary<string, int> equipInfo = fn_GetListInfo_Equip(id);
                    if (equipInfo != null)
                    {
                        num = equipInfo["num"];
                        lastDate = equipInfo["lastDate"];
                    }
                    shopInfo.Add("num", num);
                    shopInfo.Add("lastDate", lastDate);

                    List_Shop.Add(shopInfo);
                }
            }
            //排序 把本国专属商品放在id为32的商品之前
            int count_1 = 0;
            int count_2 = 0;
            // count_1 ends at the index of the last inShop 2 row seen before the first id 32 row,
            // and count_2 at that id 32 row. For example, with the country item at index 5 and id
            // 32 at index 8, removing index 5 shifts id 32 to index 7, and inserting at 8-1=7
            // places the country item directly before it. A country item after id 32 is never
            // seen, because the loop breaks first.
            for (int i = 0; i < List_Shop.Count; i++)
            {
                if (List_Shop[i]["inShop"] == 2)
                {
                    count_1 = i;
                }
                else if (List_Shop[i]["id"] == 32)
                {
                    count_2 = i;
                    break;
                }
            }
            if (count_1 > 0)
            {
                Dictionary<string, int> tmp = new Dictionary<string, int>();
                tmp = List_Shop[count_1];
                List_Shop.RemoveAt(count_1);
                List_Shop.Insert(count_2 - 1, tmp);
            }
        }

        /// <summary>
        /// Updates the shop rows whose "id" equals the "equipID" of a translated equip row, copying
        /// its lastDate and num so the shop shows current holdings. onUpdateEquipInfo calls this
        /// before it touches the equipment lists.
        /// </summary>
        void fn_UpdateShopList(Dictionary<string, int> shopList)    //更新商店列表
        {
            Debug.Log("在商店中查找并更新：");
            int id = shopList["equipID"];
            for (int i = 0; i < List_Shop.Count; i++)
            {
                if (List_Shop[i]["id"] == id)
                {
                    List_Shop[i]["lastDate"] = shopList["lastDate"];
                    List_Shop[i]["num"] = shopList["num"];
                }
            }
        }

        /// <summary>
        /// Turns one server hero record into a flat int row. A positive lastDate becomes days left
        /// (raw minus today), and a positive recruitDate becomes recruitDate + DismissDayNum -
        /// today; for example, recruitDate 100, DismissDayNum 7 and today 104 give 3. Ability types
        /// 1 to 8 are each stored under their table name, with the highest owned level of that type
        /// as the value (0 if none). Add throws if two types resolve to the same name.
        /// </summary>
        Dictionary<string, int> fn_Translate_Hero(Dictionary<string, object> HERO_INFO)
        {
            int heroID = (int)HERO_INFO["HeroID"];
            int equipID = (int)HERO_INFO["EquipID"];
            int soldierID1 = (int)HERO_INFO["SoldierID1"];
            int soldierID2 = (int)HERO_INFO["SoldierID2"];
            int soldierID3 = (int)HERO_INFO["SoldierID3"];
            int soldierID4 = (int)HERO_INFO["SoldierID4"];
            int soldierID5 = (int)HERO_INFO["SoldierID5"];
            int stamina = (int)HERO_INFO["Stamina"];
            int heroHp = (int)HERO_INFO["HeroHp"];
            int level = (int)HERO_INFO["Level"];
            int exp = (int)HERO_INFO["Exp"];

            int lastDate = (int)HERO_INFO["lastDate"];                  //未知>0才减，-1容易被减小，而 <-1会造成bug，我屏蔽了减法
            if (lastDate > 0)
                lastDate -= LocalTime.GetDateNum();              
            int recruitPriceType = (int)HERO_INFO["recruitPriceType"];
            int recruitPrice = (int)HERO_INFO["recruitPrice"];
            int recruitDate = (int)HERO_INFO["recruitDate"];
            if (recruitDate > 0)
                recruitDate = recruitDate + DismissDayNum - LocalTime.GetDateNum();
            List<object> HeroAbilities = (List<object>)HERO_INFO["Abilities"];
      
            int AbilityPoint = (int)HERO_INFO["AbilityPoint"];

            Dictionary<string, int> NewInfo = new Dictionary<string, int>();

            NewInfo.Add("HeroID", heroID);
            NewInfo.Add("EquipID", equipID);
            NewInfo.Add("SoldierID1", soldierID1);
            NewInfo.Add("SoldierID2", soldierID2);
            NewInfo.Add("SoldierID3", soldierID3);
            NewInfo.Add("SoldierID4", soldierID4);
            NewInfo.Add("SoldierID5", soldierID5);
            NewInfo.Add("Stamina", stamina);
            NewInfo.Add("HeroHp", heroHp);
            NewInfo.Add("Level", level);
            NewInfo.Add("Exp", exp);
            NewInfo.Add("lastDate", lastDate);
            NewInfo.Add("recruitPriceType", recruitPriceType);
            NewInfo.Add("recruitPrice", recruitPrice);
            NewInfo.Add("recruitDate", recruitDate);
            NewInfo.Add("AbilityPoint", AbilityPoint);



            Debug.Log("------Abilities------  " + HeroAbilities.Count);
            NewInfo.Add(GetAbilityName_ByType(1), GetAbilityMaxLevel(HeroAbilities, 1));
            NewInfo.Add(GetAbilityName_ByType(2), GetAbilityMaxLevel(HeroAbilities, 2));
            NewInfo.Add(GetAbilityName_ByType(3), GetAbilityMaxLevel(HeroAbilities, 3));
            NewInfo.Add(GetAbilityName_ByType(4), GetAbilityMaxLevel(HeroAbilities, 4));
            NewInfo.Add(GetAbilityName_ByType(5), GetAbilityMaxLevel(HeroAbilities, 5));
            NewInfo.Add(GetAbilityName_ByType(6), GetAbilityMaxLevel(HeroAbilities, 6));
            NewInfo.Add(GetAbilityName_ByType(7), GetAbilityMaxLevel(HeroAbilities, 7));
            NewInfo.Add(GetAbilityName_ByType(8), GetAbilityMaxLevel(HeroAbilities, 8));
            Debug.Log("HeroID" + heroID + "  Ability_Equip:" + NewInfo[GetAbilityName_ByType(1)] + "  Ability_Soldier:" + NewInfo[GetAbilityName_ByType(2)]
                + "  Ability_BackSoldier:" + NewInfo[GetAbilityName_ByType(3)] + "  Ability_CallHelp:" + NewInfo[GetAbilityName_ByType(4)]
                + "  Ability_CallHelpPos:" + NewInfo[GetAbilityName_ByType(5)] + "  Ability_MoraleAttack:" + NewInfo[GetAbilityName_ByType(6)]
                + "  Ability_SuperStamina:" + NewInfo[GetAbilityName_ByType(7)]);
            return NewInfo;
        }

            /// <summary>
            /// Reads the "name" column of the HeroAbilityList row with this id.
            /// </summary>
            public string GetAbilityName_ByID(int id)
            {
                
                return JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, id, "name").ToString();
            }
            /// <summary>
            /// Takes the "name" of the row that GetTableRow_ByValue returns for this "type" value.
            /// fn_Translate_Hero uses the result as a dictionary key.
            /// </summary>
            public string GetAbilityName_ByType(int typeID)
            {
                return JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.HeroAbilityList, "type", typeID.ToString())["name"].ToString();
            }
        /// <summary>
        /// Scans HeroAbilityList in order and returns the "maxForce" of the first row matching both
        /// type and level, or 0 when no row matches.
        /// </summary>
        public int GetValue_ByType_ByLevel(int Type,int Level)
        {
            for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
            {
                JsonData ret_json = JSonLoader.self.HeroAbilityList[i];
                int id = int.Parse(ret_json["type"].ToString());
                int level = int.Parse(ret_json["level"].ToString());
                if (id == Type && level == Level)
                    return int.Parse(ret_json["maxForce"].ToString());
            }
            return 0;
        }
        /// <summary>
        /// Returns the highest "level" among table rows whose id the hero owns and whose type
        /// matches, or 0 if none. The scan stops at the first row that fails after a match. For
        /// example, with rows 11, 12 and 13 of type 2 at levels 1, 2 and 3 and the hero owning 11
        /// and 12, the result is 2, and anything after row 13 is not checked.
        /// List&lt;object&gt;.Contains compares by Equals, so the owned ids must be boxed ints to
        /// match.
        /// </summary>
        public int GetAbilityMaxLevel(List<object> HeroAbilities, int typeID)
        {
            bool isFind = false;
            int level = 0;
            for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
            {
                JsonData ret_json = JSonLoader.self.HeroAbilityList[i];
                int id = int.Parse(ret_json["id"].ToString());
                int type = int.Parse(ret_json["type"].ToString());
                if (HeroAbilities.Contains(id) && type == typeID)
                {
                    isFind = true;
                    int curLevel = int.Parse(ret_json["level"].ToString());
                    if (curLevel > level)
                        level = curLevel;
                }
                else if (isFind)
                    break;
            }
            return level;
        }

        /// <summary>
        /// Builds the soldier row used by both the barrack lists and the updates, with lastDate
        /// turned into days left when positive and canUse unboxed from a byte.
        /// </summary>
        Dictionary<string, int> fn_Translate_Soldier(Dictionary<string, object> BARRACK_INFO)
        {
            int typeID = (int)BARRACK_INFO["typeID"];
            int canUse = (byte)BARRACK_INFO["canUse"];              //解锁
            int lastDate = (int)BARRACK_INFO["lastDate"];           //未知>0才减，-1容易被减小，而 <-1会造成bug，我屏蔽了减法
            if(lastDate > 0)
                lastDate -= LocalTime.GetDateNum();
             

            Dictionary<string, int> NewInfo = new Dictionary<string, int>();

            NewInfo.Add("typeID", typeID);
            NewInfo.Add("lastDate", lastDate);
            NewInfo.Add("canUse", canUse);
            
            return NewInfo;
        }


        /// <summary>
        /// Builds the equip row stored in List_Equip and List_Equip_Still and passed to
        /// fn_UpdateShopList. A positive lastDate becomes days left; the use counters are copied as
        /// given and logged when either useRec value is positive.
        /// </summary>
        Dictionary<string, int> fn_Translate_Equip(Dictionary<string, object> EQUIP_INFO)
        {
            int equipID = (int)EQUIP_INFO["equipID"];
            int canUse = (byte)EQUIP_INFO["canUse"];
            int lastDate = (int)EQUIP_INFO["lastDate"];
            if (lastDate > 0)
                lastDate -= LocalTime.GetDateNum();
            int useRec1 = (int)EQUIP_INFO["useRec1"];
            int useRec2 = (int)EQUIP_INFO["useRec2"];
            int useCurr = (int)EQUIP_INFO["useCurr"];
            if (useRec1 > 0 || useRec2 > 0)
                Debug.Log("useRec1:" + useRec1 + "  useRec2:" + useRec2 + "  useCurr:" + useCurr);
            int num = (int)EQUIP_INFO["num"];

            Dictionary<string, int> NewInfo = new Dictionary<string, int>();

            NewInfo.Add("equipID", equipID);
            NewInfo.Add("canUse", canUse);
            NewInfo.Add("lastDate", lastDate);
            NewInfo.Add("useRec1", useRec1);
            NewInfo.Add("useRec2", useRec2);
            NewInfo.Add("useCurr", useCurr);
            NewInfo.Add("num", num);

            return NewInfo;
        }

        //更改武将属性(替换武将时)
        public void onUpdateHeroInfo(Dictionary<string, object> HERO_INFO)
        {
            // The hero's current Level is saved to OldHeroLevel before the row is replaced, so the
            // previous level stays readable after the update.
            int heroID = (int)HERO_INFO["HeroID"];
            if (fn_GetListInfo_Hero(heroID) != null)
                OldHeroLevel = fn_GetListInfo_Hero(heroID)["Level"];
            Debug.Log("onUpdateHeroInfo:" + heroID + "  LastDate:" + (HeroID_LastDate.ContainsKey(heroID) ? HeroID_LastDate[heroID].ToString() : "none"));
            Dictionary<string, int> NewInfo = fn_Translate_Hero(HERO_INFO);
            // Placement follows the lastDate recorded at load in HeroID_LastDate, which this
            // method never changes. A hero with -1 is replaced in List_Hero, one with a positive
            // value in List_Hero_Still, and a hero missing from the lookup is ignored.
            if (HeroID_LastDate.ContainsKey(heroID))
            {
                if (HeroID_LastDate[heroID] == -1)
                {
                    List_Hero[fn_GetListPosID_Hero(heroID)] = NewInfo;
                    Debug.Log("更新主将信息：" + heroID + "  " + Hero_SetParament.self);
                    if (Hero_SetParament.self && Hero_SetParament.self.transform)
                    {
                        Hero_SetParament.self.fn_UpdateItem(heroID);

                        // Besides refreshing its list item, the displayed hero is redrawn only
                        // when the updated hero is the current base hero.
                        if (heroID == CurHeroID_Base)
                            Hero_SetParament.self.fn_ChangeHero_Show(heroID, true);
                        
                    }
                    
                }
                else if (HeroID_LastDate[heroID] > 0)
                {
                    Debug.Log("id范围错误  HeroID：" + heroID);
                    Debug.Log("id范围错误 ListPos:" + fn_GetListPosID_HeroStill(heroID));
                    List_Hero_Still[fn_GetListPosID_HeroStill(heroID)] = NewInfo;

                    if (StayHero_SetParament.self)
                    {
                        StayHero_SetParament.self.fn_UpdateItem(heroID);
                    }
                }
            }
        }

        //更改预备队属性，兵种资料
        public void onUpdateBarrackInfo(Dictionary<string, object> BARRACK_INFO)
        {
            // Applies one barrack change against the state stored in SoldierID_CanUse. Usable to
            // usable replaces the row in place. Usable to unusable moves it to the still list and
            // queues an end-of-time tip. Unusable to usable moves it back. Unusable to unusable
            // replaces it in the still list.
            Dictionary<string, int> NewInfo = fn_Translate_Soldier(BARRACK_INFO);
            int typeID = (int)BARRACK_INFO["typeID"];
            int canUse = (byte)BARRACK_INFO["canUse"];
            int lastDate = (int)BARRACK_INFO["lastDate"];
            Debug.Log("onUpdateBarrackInfo:  typeID:" + typeID + "  canUse:" + canUse + "  lastDate:" + lastDate);

            if (SoldierID_CanUse.ContainsKey(typeID))   //如果是升级社稷获得的新兵种，会报错
            {
                if (SoldierID_CanUse[typeID] == 1)
                {
                    if (canUse == 1)
                    {
                        List_Soldier[fn_GetListPosID_Soldier(typeID)] = NewInfo;
                        if (Soldier_SetParament.self)
                            Soldier_SetParament.self.fn_UpdateItem(typeID);
                    }
                    else
                    {
                        // The type is removed from List_Soldier by matching typeID, then its new
                        // row is appended to List_Soldier_Still. The soldier and still-soldier
                        // panels are refreshed in that order.
                        List_Soldier.RemoveAll(delegate(Dictionary<string, int> soldier) { return soldier["typeID"] == typeID; });
                        if (Soldier_SetParament.self)
                        {
                            Soldier_SetParament.self.fn_CheckRemoveOneItem();
                        }
                        List_Soldier_Still.Add(NewInfo);
                        if (StaySoldier_SetParament.self)
                        {
                            StaySoldier_SetParament.self.fn_AddItem();
                            StaySoldier_SetParament.self.fn_RefurbishItems();

                            // The tip is queued, and the tips sequence started with 2f, only while
                            // the still-soldier panel exists.
                            fn_AddTimeEndTips("USESOLDIERS", typeID);

                            if (UI_ShowMode.self)
                                UI_ShowMode.self.fn_WaitOpenTipsSequence(2f);
                        }

                    }
                }
                else if (canUse == 1)
                {
                    List_Soldier_Still.RemoveAll(delegate(Dictionary<string, int> soldier) { return soldier["typeID"] == typeID; });
                    if (StaySoldier_SetParament.self)
                        StaySoldier_SetParament.self.fn_CheckRemoveOneItem();
                    List_Soldier.Add(NewInfo);
                    if (Soldier_SetParament.self)
                    {
                        Soldier_SetParament.self.fn_AddItem();
                        Soldier_SetParament.self.fn_RefurbishItems();
                    }
                }
                else
                {
                    List_Soldier_Still[fn_GetListPosID_SoldierStill(typeID)] = NewInfo;
                    if (StaySoldier_SetParament.self)
                    {
                        StaySoldier_SetParament.self.fn_UpdateItem(typeID);
                    }
                }
                // The stored state is updated only after the branches above, because they compare
                // against the previous value.
                SoldierID_CanUse[typeID] = canUse;
            }
            else    //在兵禁中并不存在，属于新兵种
            {
                Debug.Log("新解锁兵种：" + typeID);
                // A type not seen at load is added to the lookup and to List_Soldier whatever its
                // canUse value.
                SoldierID_CanUse.Add(typeID, canUse);
                List_Soldier.Add(NewInfo);
                if (Soldier_SetParament.self)
                {
                    Soldier_SetParament.self.fn_AddItem();
                   Soldier_SetParament.self.fn_RefurbishItems();
                }

            }

        }

        public void onUpdateEquipInfo(Dictionary<string, object> EQUIP_INFO)
        {
            Dictionary<string, int> NewInfo = fn_Translate_Equip(EQUIP_INFO);
            int equipID = (int)EQUIP_INFO["equipID"];
            Debug.Log("更换装备信息:" + equipID);

            // The shop rows and the Eq panel are refreshed before the equipment lists, for every
            // update.
            fn_UpdateShopList(NewInfo);
            if (Eq_SetParament.self)
            {
                Eq_SetParament.self.fn_UpdateItem(equipID);
            }

            // An equip counts as known if it was recorded as time-limited at load or is found by
            // fn_GetListInfo_Equip. Known equips keep the side chosen from EquipID_CanUse, which
            // is not changed here. Those without an entry, or marked usable, are replaced in
            // List_Equip, and the rest in List_Equip_Still.
            if (EquipID_CanUse.ContainsKey(equipID) || fn_GetListInfo_Equip(equipID) != null)   //已在装备表中（限时宝物或道具）
            {
                if (!EquipID_CanUse.ContainsKey(equipID) || EquipID_CanUse[equipID] == 1)
                {
                    List_Equip[fn_GetListPosID_Equip(equipID)] = NewInfo;
                    if (Equip_SetParament.self)
                    {
                        Equip_SetParament.self.fn_UpdateItem(equipID);
                    }
                }
                else
                {
                    List_Equip_Still[fn_GetListPosID_EquipStill(equipID)] = NewInfo;
                    if (StayEquip_SetParament.self)
                    {
                        StayEquip_SetParament.self.fn_UpdateItem(equipID);
                    }
                }
            }
               
            else   //不在装备表中，属于新装备
            {
                // An equip never seen before is appended to List_Equip without checking its
                // canUse.
                List_Equip.Add(NewInfo);
                if (Equip_SetParament.self)
                {
                    Equip_SetParament.self.fn_AddItem();
                    Equip_SetParament.self.fn_RefurbishItems();
                }
            }

        }


        //战场中UI的变化
        public void fn_ShowFullScreenBlack(bool On_Off)
        {
            // Turning the screen on and off passes 0.2f and 0f to fn_StartFullScreenBlack.
            // isWaitingReq is set to the same flag, so each req/resp pair below marks the avatar
            // busy for the request's duration.
            if (On_Off)
                UI_ShowMode.self.fn_StartFullScreenBlack(0.2f);
            else
                UI_ShowMode.self.fn_StartFullScreenBlack(0f); 
            isWaitingReq = On_Off;
        }
        //更改武将
        public void reqChangeHero(int HeroID)
        {
            // The black screen and isWaitingReq are set before the server call. respChangeHero
            // clears them.
            fn_ShowFullScreenBlack(true);
            baseCall("reqChangeHero", HeroID);
        }
        //  int errorID;    //错误代码 0设置成功/1英雄不可用/2设置城池中不存在的英雄/3设置英雄失败/-1背包不存在Hero/-2Hero数据异常
        public void respChangeHero(int HeroID, int errorID)
        {
            // errorID 0 means success; the codes are listed in the comment above.
            Debug.Log("收到替换主将："+ HeroID   +"  errorID:" + errorID + "  Hero_SetParament.self:"+  Hero_SetParament.self + "  get_tutorialID:" + get_tutorialID());
            if (errorID == 0)
            {
                // The base hero changes only on success, and the panel is redrawn only while it
                // exists.
                CurHeroID_Base = HeroID;
                if (Hero_SetParament.self)
                {
                    Hero_SetParament.self.fn_ChangeHero_Show(HeroID, true);

                    if (guide == 3)                             //需求。更换主将后跳新手界面，如果自动更换武将是0，无法引导
                    {
                        reqSetTutorialID(4);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
      
                }
            }
            // Runs on success and on error alike, so a failed change still clears the busy state.
            fn_ShowFullScreenBlack(false);
        }

        //替换士兵
        public void reqSetSoldier(int HeroID, int SlotID, int TypeID)
        {
            // The black screen is cleared in respSetSoldier.
            Debug.Log("reqSetSoldier:  SlotID:" + SlotID + "  TypeID:" + TypeID);
            fn_ShowFullScreenBlack(true);
            baseCall("reqSetSoldier", HeroID, SlotID, TypeID);
        }
        //typeID众兵种，需令服务器设置，-1禁止替换/-2不可替换/-3替换失败
        public void respSetSoldier(int HeroID, int SlotID, int TypeID)
        {
            // A TypeID of 0 or more is the type now in the slot, with 0 meaning empty, and a
            // negative value is an error code. The busy state is cleared before anything else.
            fn_ShowFullScreenBlack(false);
            Debug.Log("更改士兵：  SlotID:" + SlotID + "  TypeID:" + TypeID);
            Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero(HeroID);
            string key = "SoldierID" + SlotID;
            if (HeroInfo != null && HeroInfo.ContainsKey(key))
            {
                if (TypeID >= 0)
                {
                    //如果领兵中已存在
                    for (int i = 1; i <= 5; i++)
                    {
                        // A positive type may occupy only one slot. For example, with slots
                        // [5,8,0,0,0], setting slot 3 to 8 clears slot 2, giving [5,0,8,0,0]. Each
                        // cleared slot is redrawn and a notice shown only while the hero panel
                        // exists.
                        string key2 = "SoldierID" + i;
                        if (HeroInfo[key2] == TypeID && TypeID > 0 && SlotID != i)
                        {
                            HeroInfo[key2] = 0;
                            if (Hero_SetParament.self)
                            {
                                Hero_SetParament.self.fn_SetSoldier_Show(HeroID,i, 0);
                                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get(getJsonSoldierName(TypeID)) + "前移");
                            }
                        }
                    }

                    //如果是服务器主动发放的下阵
                    if (TypeID == 0 && (Time.time - CurTime_For_respSetSoldierDown) < 0.2f)
                    {
                        // Shown when an emptying arrives within 0.2 s of the previous successful
                        // response. HeroInfo[key] still holds the old type here, because it is
                        // overwritten after this check.
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SoldierDownST").Replace("xxx", Localization.Get(getJsonSoldierName(HeroInfo[key]))));
                    }
                    // Updated on every success. respSetEquip also updates it, which moves the 0.2
                    // s window.
                    CurTime_For_respSetSoldierDown = Time.time;

                    HeroInfo[key] = TypeID;

                }
                else
                {
                    // Codes -1 to -7 map to localized messages. Any other negative code leaves s
                    // empty and shows nothing.
                    string s = string.Empty;
                    switch (TypeID)
                    {
                        case -1: s = Localization.Get("IDS_DNYINFO_SoldierError1"); break;
                        case -2: s = Localization.Get("IDS_DNYINFO_SoldierError2"); break;
                        case -3: s = Localization.Get("IDS_DNYINFO_SoldierError3"); break;
                        case -4: s = Localization.Get("IDS_DNYINFO_SoldierError4"); break;
                        case -5: s = Localization.Get("IDS_DNYINFO_SoldierError5"); break;
                        case -6: s = Localization.Get("IDS_DNYINFO_SoldierError6"); break;
                        case -7: s = Localization.Get("IDS_DNYINFO_SoldierError7"); break;

                    
                    }
                    if (s != string.Empty)
                    {
                        Debug.Log("错误：" + TypeID + "  " + s);
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(s);
                    }
                }

                // The panel receives TypeID even when it is an error code.
                if (Hero_SetParament.self)
                {
                    Hero_SetParament.self.fn_SetSoldier_Show(HeroID, SlotID, TypeID);
                }

                //开始引导时触发
                if (TypeID == 0)                                    //下阵兵种
                {
                    // Tutorial step 6 advances to 7 only when a slot is emptied. Step 7 advances
                    // to 8 on any nonzero TypeID, error codes included.
                    if (guide == 6)
                    {
                        reqSetTutorialID(7);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                }
           
                else   if (guide == 7)
                 {
                        reqSetTutorialID(8);
                        UI_ShowMode.self.fn_StartNewGuide();
                 }
            }
        }


        /// <summary>
        /// Returns the 1-based slot (1 to 5) of the first slot holding the given positive type. It
        /// returns 0 when the type is not found or is 0 or negative.
        /// </summary>
        public int   fn_GetSoldier_InLib(int HeroID,int TypeID)
        {
            Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero(HeroID);
            for (int i = 1; i <= 5; i++)
            {
                if (HeroInfo["SoldierID" + i] == TypeID && TypeID > 0)
                    return i;
            }
            return 0;
        }
        //有中阵兵种
        public bool fn_HasMidSoldier(int HeroID)
        {
            // Slot 3 is the one checked. An empty slot gives false, and otherwise the result is
            // true when the type's "class" in HeroSoldierList is 2 or more.
            Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero(HeroID);
            int id = HeroInfo["SoldierID" + 3];
            if (id == 0)
                return false;

            int lev = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, id, "class").ToString());

            return lev >= 2;
        }
        //获得某个兵种是不是可用的
        public bool fn_HasSoldier(int TypeID)
        {
            // True only when the type was recorded and its last known canUse is exactly 1.
            if (SoldierID_CanUse.ContainsKey(TypeID) && SoldierID_CanUse[TypeID] == 1)
                return true;
            else
                return false;
        }
        //获得某个装备是不是可用的
        public bool fn_HasEquip(int EquipID)
        {
            // EquipID_CanUse is filled at load only for equips with days left, so an equip without
            // a positive lastDate at load returns false here.
            if (EquipID_CanUse.ContainsKey(EquipID) && EquipID_CanUse[EquipID] == 1)
                return true;
            else
                return false;
        }
        //更改装备：更改兵种和装备时，因为IDS表数据要小，所以用更改的方法，而没用引用/
        public void reqSetEquip(int HeroID, int EquipID)
        {
            // The black screen is cleared in respSetEquip.
            fn_ShowFullScreenBlack(true);
            baseCall("reqSetEquip", HeroID, EquipID);
        }
        /// <summary>
        /// An EquipID of 0 or more is the hero's new equip, with 0 meaning removed, and -1 to -3
        /// are error codes mapped to localized messages. Only a nonzero equip advances tutorial
        /// step 9 to 10. Any hero found in the list ends with fn_respSetEquip, whether the change
        /// succeeded or failed.
        /// </summary>
        public void respSetEquip(int HeroID, int EquipID)
        {
            fn_ShowFullScreenBlack(false);
            Debug.Log("更改宝物：  HeroID:" + HeroID + "  EquipID:" + EquipID);
            Dictionary<string, int> HeroInfo = fn_GetListInfo_Hero(HeroID);
            
            if (HeroInfo != null)
            {
                if (EquipID >= 0)
                {
                    HeroInfo["EquipID"] = EquipID;

                    if (EquipID == 0)
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_RemoveEquip").Replace("xxx", Localization.Get(getJsonHeroName(HeroID))));
                    }
                    else if (guide == 9)
                    {
                        reqSetTutorialID(10);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                    CurTime_For_respSetSoldierDown = Time.time;
                    if (Hero_SetParament.self)
                    {
                        Hero_SetParament.self.fn_UpdateCurItem(HeroID);
                    }
     

                }
                else
                {
                    string s = string.Empty;
                    switch (EquipID)
                    {
                        case -1: s = Localization.Get("IDS_DNYINFO_HeroError1"); break;
                        case -2: s = Localization.Get("IDS_DNYINFO_HeroError2"); break;
                        case -3: s = Localization.Get("IDS_DNYINFO_HeroError3"); break; 
                    }
                    if (s != string.Empty)
                    {
                        Debug.Log("错误：" + EquipID + "  " + s);
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(s);
                    }
                }

                if (Hero_SetParament.self)
                {
                    Hero_SetParament.self.fn_respSetEquip(HeroID, EquipID);
                }
            }
            
        }
        

        public void reqVisitHero(int useGold,int technicID)
        {
            // useGold is sent as an int and logged as true when it equals 1. The technicID is
            // passed through unchanged.
            Debug.Log("寻访主将：  useGold:" + (useGold == 1) + "  秘技："+technicID);
            baseCall("reqVisitHero", useGold, technicID);
        }
       
        
     
}
}
