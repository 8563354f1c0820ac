/*
 * Keeps the avatar's local record of heroes, equipment, soldiers and strategies in step with the
 * server, across recruiting, dismissing, using items, activating abilities and the hero and
 * treasure searches. Each req method sends a call through baseCall. The matching resp method
 * applies the server's result to the shared lists and lookup tables (List_Hero/List_Hero_Still,
 * List_Equip/List_Equip_Still, List_Soldier/List_Soldier_Still, HeroID_LastDate, EquipID_CanUse,
 * SoldierID_CanUse, Equip_Status, StrategyList). It then refreshes whichever UI panels are open
 * through their static self instances. Several req methods raise a full-screen black overlay, and
 * their resp counterparts lower it as their first step.
 */
namespace KBEngine
{
    using System;
    using System.Collections.Generic;
    using LitJson;
    using UnityEngine;

    public partial class Avatar : GameObject
    {
        /// <summary>
        /// Linear Contains over StrategyList; an id added more than once by fn_AddStrategy still
        /// just reports true.
        /// </summary>
        public bool fn_InStrategy_Hero(int numId)
        {
            return this.StrategyList.Contains(numId);
        }

        /// <summary>
        /// Returns 0 when the equipment has no entry. Otherwise it returns the stored value, which
        /// code in this class sets to 1 when the item is found and to 2 when it is acquired.
        /// </summary>
        public int fn_GetEquipHaveState(int EquipID)
        {
            int state = 0;
            if (this.Equip_Status.ContainsKey(EquipID))
            {
                state = this.Equip_Status[EquipID];
            }
            return state;
        }

        /// <summary>
        /// Maps the HeroID_LastDate entry to a state: a positive value gives 1, exactly -1 gives 2,
        /// and a missing key or any other value gives 0. respRecruitHero writes -1, so a recruited
        /// hero reports 2. A hero found by respVisitHero keeps the lastDate from its translated
        /// info, which gives 1 when that value is positive.
        /// </summary>
        public int fn_GetHeroHaveState(int HeroID)
        {
            int state = 0;
            if (this.HeroID_LastDate.ContainsKey(HeroID))
            {
                if (this.HeroID_LastDate[HeroID] > 0)
                {
                    state = 1;
                }
                else if (this.HeroID_LastDate[HeroID] == -1)
                {
                    state = 2;
                }
            }
            return state;
        }

        /// <summary>
        /// Linear search by the value under IdKey, returning the first matching index or -1. Every
        /// dictionary in the list must hold IdKey, or the indexer throws KeyNotFoundException. The
        /// fn_GetListPosID_* wrappers below only choose the list and its key name: equipment uses
        /// "equipID", heroes "HeroID", soldiers "typeID".
        /// </summary>
        private int GetListPos(List<Dictionary<string, int>> List, int id, string IdKey)
        {
            for (int i = 0; i < List.Count; i++)
            {
                if (List[i][IdKey] == id)
                {
                    return i;
                }
            }
            return -1;
        }

        public int fn_GetListPosID_Equip(int EquipID)
        {
            return this.GetListPos(this.List_Equip, EquipID, "equipID");
        }

        public int fn_GetListPosID_Hero(int HeroID)
        {
            return this.GetListPos(this.List_Hero, HeroID, "HeroID");
        }

        public int fn_GetListPosID_HeroStill(int HeroID)
        {
            return this.GetListPos(this.List_Hero_Still, HeroID, "HeroID");
        }

        public int fn_GetListPosID_Soldier(int TypeID)
        {
            return this.GetListPos(this.List_Soldier, TypeID, "typeID");
        }

        public int fn_GetListPosID_SoldierStill(int TypeID)
        {
            return this.GetListPos(this.List_Soldier_Still, TypeID, "typeID");
        }

        /// <summary>
        /// Requires HeroID to be in List_Hero: a -1 position from the lookup makes the list indexer
        /// throw ArgumentOutOfRangeException. The returned dictionary is the list's own entry, so
        /// writes to it change List_Hero directly.
        /// </summary>
        public Dictionary<string, int> GetHeroInfoDict(int HeroID)
        {
            int index = this.fn_GetListPosID_Hero(HeroID);
            return this.List_Hero[index];
        }

        /// <summary>
        /// Fills Equip_Status from the server's collection message. The message must have a
        /// "values" list whose elements are dictionaries with boxed int "equipID" and "status".
        /// </summary>
        public void onEquipCollection(Dictionary<string, object> EQUIP_COLLECTION_LIST)
        {
            List<object> equipList = (List<object>) EQUIP_COLLECTION_LIST["values"];
            foreach (Dictionary<string, object> equipInfo in equipList)
            {
                int equipID = (int) equipInfo["equipID"];
                int status = (int) equipInfo["status"];
                // Dictionary.Add throws on a repeated equipID, so the message must list each id
                // once and Equip_Status must not already hold it, for example from an earlier
                // call.
                this.Equip_Status.Add(equipID, status);
            }
            Debug.Log("收到宝物状态表：" + this.Equip_Status.Count);
        }

        /// <summary>
        /// Value 1 only adds a missing entry and never lowers an existing 2 back to 1. Value 2
        /// always ends as 2, whether or not the entry already exists. Any other value is ignored.
        /// </summary>
        private void fn_CheckAddEquipStatus(int equipID, int value)
        {
            if (value == 1)
            {
                if (!this.Equip_Status.ContainsKey(equipID))
                {
                    this.Equip_Status.Add(equipID, 1);
                }
            }
            else if (value == 2)
            {
                if (this.Equip_Status.ContainsKey(equipID))
                {
                    this.Equip_Status[equipID] = 2;
                }
                else
                {
                    this.Equip_Status.Add(equipID, 2);
                }
            }
        }

        public void onHearsayStrategy(List<object> StrategyList)
        {
            // The foreach unboxes every element to int, so each element of the list must be a
            // boxed int or the loop throws InvalidCastException.
            foreach (int strategyID in StrategyList)
            {
                this.fn_AddStrategy(strategyID);
            }
            Debug.Log("收到策略消息：" + this.StrategyList.Count);
        }

        /// <summary>
        /// Appends without a duplicate check; StrategyList can hold the same id several times.
        /// </summary>
        private void fn_AddStrategy(int StraID)
        {
            this.StrategyList.Add(StraID);
        }

        /// <summary>
        /// Equipment the server has removed is taken out of whichever local list holds it. Ids in
        /// EquipID_CanUse with value 1 leave List_Equip, other known ids leave List_Equip_Still
        /// with a "STILLEQUIPS" tip, and ids not in EquipID_CanUse leave List_Equip. The
        /// EquipID_CanUse entry itself is left in place.
        /// </summary>
        public void onRemoveEquipInfo(int equipID)
        {
            if (this.EquipID_CanUse.ContainsKey(equipID))
            {
                Debug.Log("在CanUse列表 onRemoveEquipInfo:" + equipID);
                if (this.EquipID_CanUse[equipID] == 1)
                {
                    this.Sub_RemoveEquipList(equipID);
                }
                else
                {
                    // Removing inside a foreach is only valid because the loop breaks straight
                    // after the Remove. Continuing to enumerate a List<T> after changing it throws
                    // InvalidOperationException. The same remove-then-break pattern is used in
                    // every loop below.
                    foreach (Dictionary<string, int> stillInfo in this.List_Equip_Still)
                    {
                        if (stillInfo["equipID"] == equipID)
                        {
                            this.List_Equip_Still.Remove(stillInfo);
                            if (StayEquip_SetParament.self != null)
                            {
                                StayEquip_SetParament.self.fn_CheckRemoveOneItem();
                            }
                            this.fn_AddTimeEndTips("STILLEQUIPS", equipID);
                            if (UI_ShowMode.self != null)
                            {
                                UI_ShowMode.self.fn_WaitOpenTipsSequence(2f);
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                Debug.Log("移除物品：" + equipID);
                this.Sub_RemoveEquipList(equipID);
                // Only ids up to 0x1f (31) queue a "USEEQUIPS" tip. fn_SortEquipList and
                // respUseItem handle ids 0x20 and up separately.
                if (equipID <= 0x1f)
                {
                    this.fn_AddTimeEndTips("USEEQUIPS", equipID);
                    if (UI_ShowMode.self != null)
                    {
                        UI_ShowMode.self.fn_WaitOpenTipsSequence(2f);
                    }
                }
            }
        }

        /// <summary>
        /// Drops a hero from the waiting list only, with a "STILLHEROS" tip. List_Hero and
        /// HeroID_LastDate are not touched, and an id not in List_Hero_Still does nothing.
        /// </summary>
        public void onRemoveHeroInfo(int heroID)
        {
            foreach (Dictionary<string, int> stillInfo in this.List_Hero_Still)
            {
                if (stillInfo["HeroID"] == heroID)
                {
                    this.List_Hero_Still.Remove(stillInfo);
                    if (StayHero_SetParament.self != null)
                    {
                        StayHero_SetParament.self.fn_CheckRemoveOneItem();
                    }
                    this.fn_AddTimeEndTips("STILLHEROS", heroID);
                    if (UI_ShowMode.self != null)
                    {
                        UI_ShowMode.self.fn_WaitOpenTipsSequence(2f);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Fire-and-forget request; the result arrives in respActivateHeroAbility.
        /// </summary>
        public void reqActivateHeroAbility(int HeorID, int AbilityID)
        {
            Debug.Log("reqActivateHeroAbility");
            base.baseCall("reqActivateHeroAbility", new object[] { HeorID, AbilityID });
        }

        /// <summary>
        /// On success it writes the new ability point total and the ability's level into the hero's
        /// dictionary, under the field name from GetAbilityName_ByID. It then advances the tutorial
        /// only while the HeroAbility panel is open: guide 4 goes to 5 and guide 5 goes to 6.
        /// </summary>
        public void respActivateHeroAbility(int HeroID, int AbilityID, int AbilityPoint, int ErrorCode)
        {
            Debug.Log("respActivateHeroAbility  ErrorCode：" + ErrorCode + "  HeorID:" + HeroID + "  AbilityID:" + AbilityID + "  AbilityPoint:" + AbilityPoint);
            if (ErrorCode == 0)
            {
                // GetHeroInfoDict requires the hero to be in List_Hero, so a success code for a
                // hero not held locally throws here.
                Dictionary<string, int> heroInfoDict = this.GetHeroInfoDict(HeroID);
                heroInfoDict["AbilityPoint"] = AbilityPoint;
                // The level comes from the HeroAbilityList table row for AbilityID, read as a
                // string and parsed to int.
                heroInfoDict[this.GetAbilityName_ByID(AbilityID)] = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "level").ToString());
                if (HeroAbility.self != null)
                {
                    HeroAbility.self.fn_AbilityLevelUp(HeroID, AbilityID);
                    if (this.guide == 4)
                    {
                        this.reqSetTutorialID(5);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                    else if (this.guide == 5)
                    {
                        this.reqSetTutorialID(6);
                        UI_ShowMode.self.fn_StartNewGuide();
                    }
                }
                return;
            }
            // Codes 1 to 7 each push a message naming the hero, ability or point count involved.
            // Any other non-zero code changes nothing and shows nothing.
            switch (ErrorCode)
            {
                case 1:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 1,没有这个主将：" + HeroID);
                    break;

                case 2:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 2,还没获得这个主将：" + HeroID);
                    break;

                case 3:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 3,主将已经有了这个能力：" + HeroID + "  " + AbilityID);
                    break;

                case 4:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 4,没有这个能力的设定：" + AbilityID);
                    break;

                case 5:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 5,还没有解锁前置能力：" + AbilityID);
                    break;

                case 6:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 6,能力点不足：" + AbilityPoint);
                    break;

                case 7:
                    DnyamicInfoManager.self.fn_AddShowDnyInfo("ER 7,主将类型不可学习的能力：" + HeroID);
                    break;
            }
        }

        /// <summary>
        /// On success the hero is removed from both List_Hero and HeroID_LastDate, so
        /// fn_GetHeroHaveState then returns 0 for it. Error codes 1 to 3 are only logged.
        /// </summary>
        public void respDismissHero(int heroID, int errorID)
        {
            // Lowers the overlay raised by reqDismissHero on every outcome, so the screen is not
            // left blocked after a refusal.
            this.fn_ShowFullScreenBlack(false);
            if (errorID == 0)
            {
                Debug.Log("已成功辞退主将：" + heroID);
                foreach (Dictionary<string, int> heroInfo in this.List_Hero)
                {
                    if (heroInfo["HeroID"] == heroID)
                    {
                        this.List_Hero.Remove(heroInfo);
                        this.HeroID_LastDate.Remove(heroID);
                        if (Hero_SetParament.self != null)
                        {
                            Hero_SetParament.self.fn_CheckRemoveOneItem();
                        }
                        if (Book1_Heros.self != null)
                        {
                            Book1_Heros.self.fn_RefurbishItems();
                        }
                        break;
                    }
                }
                Dismiss_SetParament.self.fn_RemoveItem(heroID);
            }
            else if (errorID == 1)
            {
                Debug.Log("你作弊，并没有招募该主将");
            }
            else if (errorID == 2)
            {
                Debug.Log("已过了辞退期");
            }
            else if (errorID == 3)
            {
                Debug.Log("不能辞退当前使用的主将！");
            }
        }

        /// <summary>
        /// Moves the entries with equipID 0x20 to 0x23 (32 to 35) to the front in ascending id
        /// order, while the other entries keep their relative order. Example: ids [5, 34, 32, 7]
        /// collect [32, 34] and end as [32, 34, 5, 7].
        /// </summary>
        private void fn_SortEquipList()
        {
            List<Dictionary<string, int>> items = new List<Dictionary<string, int>>();
            // Only the first entry with each id is moved, because the inner loop breaks once it
            // finds one. Absent ids are skipped.
            for (int i = 0x20; i <= 0x23; i++)
            {
                foreach (Dictionary<string, int> equipInfo in this.List_Equip)
                {
                    if (equipInfo["equipID"] == i)
                    {
                        items.Add(equipInfo);
                        this.List_Equip.Remove(equipInfo);
                        break;
                    }
                }
            }
            this.List_Equip.InsertRange(0, items);
        }

        /// <summary>
        /// Only logs the copper amount and clears the waiting flag set by reqExchangeCoin; no
        /// currency value is applied here.
        /// </summary>
        public void respExchangeCoin(int Copper, int errorID)
        {
            Debug.Log("金版换铜币：" + Copper + "  errorID:" + errorID);
            this.isWaitingReq = false;
        }

        /// <summary>
        /// Treats errorID 0 or below as success. It handles only soldier types already in
        /// SoldierID_CanUse: value 1 refreshes the expiry of the entry in List_Soldier, and any
        /// other value promotes the entry from List_Soldier_Still. Unknown types change nothing.
        /// </summary>
        public void respRecruitBarrack(int sTypeID, int lastDate, int errorID)
        {
            this.fn_ShowFullScreenBlack(false);
            Debug.Log("返回训练士兵：" + sTypeID + "  lastDate:" + lastDate + "  错误代码：" + errorID + "  查找列表：" + KBEngine.Avatar.getJsonSoldierName(sTypeID) + "  ContType:" + this.SoldierID_CanUse.ContainsKey(sTypeID) + "  CanUse:" + (this.SoldierID_CanUse.ContainsKey(sTypeID) ? this.SoldierID_CanUse[sTypeID] : 0));
            if (errorID <= 0)
            {
                if (this.SoldierID_CanUse.ContainsKey(sTypeID))
                {
                    if (this.SoldierID_CanUse[sTypeID] == 1)
                    {
                        Dictionary<string, int> soldierInfo = this.List_Soldier[this.fn_GetListPosID_Soldier(sTypeID)];
                        // -1 passes through unchanged; any other server date becomes an offset
                        // from LocalTime.GetDateNum(). Example: lastDate 120 with GetDateNum() 100
                        // stores 20.
                        soldierInfo["lastDate"] = (lastDate == -1) ? -1 : (lastDate - LocalTime.GetDateNum());
                        if (Soldier_SetParament.self != null)
                        {
                            Soldier_SetParament.self.fn_UpdateItem(sTypeID);
                        }
                    }
                    else
                    {
                        foreach (Dictionary<string, int> stillInfo in this.List_Soldier_Still)
                        {
                            if (stillInfo["typeID"] == sTypeID)
                            {
                                // Removal from the waiting list and its panel comes before adding
                                // to List_Soldier, so the two lists never hold the entry at the
                                // same time.
                                this.List_Soldier_Still.Remove(stillInfo);
                                if (StaySoldier_SetParament.self != null)
                                {
                                    StaySoldier_SetParament.self.fn_CheckRemoveOneItem();
                                }
                                // The lookup table and the entry's own canUse field are both set
                                // to 1, so later calls take the refresh path above.
                                this.SoldierID_CanUse[sTypeID] = 1;
                                stillInfo["canUse"] = 1;
                                stillInfo["lastDate"] = (lastDate == -1) ? -1 : (lastDate - LocalTime.GetDateNum());
                                this.List_Soldier.Add(stillInfo);
                                if (Soldier_SetParament.self != null)
                                {
                                    Soldier_SetParament.self.fn_AddItem();
                                    Soldier_SetParament.self.fn_RefurbishItems();
                                    // The scroll position is looked up after the Add, so the type
                                    // is found at its new index at the end of List_Soldier.
                                    Soldier_SetParament.self.fn_GotoListPos(this.fn_GetListPosID_Soldier(sTypeID), true);
                                }
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// On success it applies the purchase or rental through sub_respRecruitEquip. It then
        /// scrolls the equipment panel to the item, but only if the panel's parent object is
        /// active, and moves tutorial step 8 to 9. errorID 3 shows the no-money message; 4 and the
        /// other codes are only logged.
        /// </summary>
        public void respRecruitEquip(int equipID, int lastDate, int num, int errorID)
        {
            this.fn_ShowFullScreenBlack(false);
            Debug.Log(string.Concat(new object[] { 
                "购买和租赁宝物成功：", equipID, "  lastTime:", lastDate - LocalTime.GetDateNum(), "  errorID:", errorID, "  是否存在：", this.EquipID_CanUse.ContainsKey(equipID), "  num:", num
             }));
            if (errorID == 0)
            {
                this.sub_respRecruitEquip(equipID, lastDate, num);
                if ((Equip_SetParament.self != null) && Equip_SetParament.self.transform.parent.gameObject.activeSelf)
                {
                    Equip_SetParament.self.fn_GotoListPos(this.fn_GetListPosID_Equip(equipID), true);
                }
                if (this.guide == 8)
                {
                    this.reqSetTutorialID(9);
                    UI_ShowMode.self.fn_StartNewGuide();
                }
            }
            else if (errorID == 4)
            {
                Debug.Log("能力或晋级之书购买次数不足  " + errorID);
            }
            else
            {
                Debug.Log("遇到错误：" + errorID);
                if (errorID == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(global::Localization.Get("IDS_DNYINFO_NoMoney"));
                }
            }
        }

        /// <summary>
        /// Handles three cases. Owned equipment (EquipID_CanUse value 1) gets a new expiry and adds
        /// num to its count. Equipment waiting in List_Equip_Still is promoted to List_Equip with
        /// num as its count. Unknown equipment goes to fn_UpdateNewEquipOrUseItem. Each case ends
        /// by refreshing the Eq panel.
        /// </summary>
        private void sub_respRecruitEquip(int equipID, int lastDate, int num)
        {
            if (this.EquipID_CanUse.ContainsKey(equipID))
            {
                if (this.EquipID_CanUse[equipID] == 1)
                {
                    Dictionary<string, int> equipInfo = this.List_Equip[this.fn_GetListPosID_Equip(equipID)];
                    // Unlike respRecruitBarrack there is no -1 case: the date is always stored as
                    // an offset from LocalTime.GetDateNum().
                    equipInfo["lastDate"] = lastDate - LocalTime.GetDateNum();
                    equipInfo["num"] += num;
                    if (Equip_SetParament.self != null)
                    {
                        Equip_SetParament.self.fn_UpdateItem(equipID);
                    }
                    this.fn_UpdateShopList(equipInfo);
                }
                else
                {
                    // The waiting entry is found by this loop, but the fields are written through
                    // the dictionary returned by fn_GetListInfo_EquipStill, while the loop's own
                    // entry is the one removed and added to List_Equip.
                    foreach (Dictionary<string, int> stillEquip in this.List_Equip_Still)
                    {
                        if (stillEquip["equipID"] == equipID)
                        {
                            Dictionary<string, int> stillInfo = this.fn_GetListInfo_EquipStill(equipID);
                            this.EquipID_CanUse[equipID] = 1;
                            stillInfo["canUse"] = 1;
                            stillInfo["lastDate"] = lastDate - LocalTime.GetDateNum();
                            // The count is replaced by num, not added to it, since the item was
                            // not owned before.
                            stillInfo["num"] = num;
                            this.List_Equip_Still.Remove(stillEquip);
                            StayEquip_SetParament.self.fn_CheckRemoveOneItem();
                            this.List_Equip.Add(stillEquip);
                            // Re-sorting after the Add keeps ids 0x20 to 0x23 at the front of
                            // List_Equip.
                            this.fn_SortEquipList();
                            if (Equip_SetParament.self != null)
                            {
                                Equip_SetParament.self.fn_AddItem();
                                Equip_SetParament.self.fn_RefurbishItems();
                            }
                            this.fn_UpdateShopList(stillInfo);
                            // Marks the item as acquired (status 2) in Equip_Status, overwriting
                            // an earlier "found" status of 1.
                            this.fn_CheckAddEquipStatus(equipID, 2);
                            if (Book2_Equips.self != null)
                            {
                                Book2_Equips.self.fn_RefurbishItems();
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                // Unknown equipment is created with the same offset conversion.
                // fn_UpdateNewEquipOrUseItem marks it usable only if the offset is positive.
                int date = lastDate - LocalTime.GetDateNum();
                this.fn_UpdateNewEquipOrUseItem(equipID, date, num);
            }
            if (Eq_SetParament.self != null)
            {
                Eq_SetParament.self.fn_UpdateItem(equipID);
            }
        }

        /// <summary>
        /// Treats errorID 0 or below as success. It then moves the hero from List_Hero_Still to
        /// List_Hero, stores the dismiss deadline and the price paid, and updates the hero, dismiss
        /// and book panels. Heroes not in List_Hero_Still change nothing. Codes 1 and 2 are only
        /// logged, and 3 shows the no-money message.
        /// </summary>
        public void respRecruitHero(int heroID, int errorID, int recruitDate, int recruitPriceType, int recruitePrice)
        {
            this.fn_ShowFullScreenBlack(false);
            string resultText = (errorID == 0) ? "招募主将成功：" : "招募主将失败：";
            Debug.Log(resultText + heroID + "  错误代码：" + errorID + "  查找列表：" + heroID);
            if (errorID <= 0)
            {
                foreach (Dictionary<string, int> heroInfo in this.List_Hero_Still)
                {
                    if (heroInfo["HeroID"] == heroID)
                    {
                        this.List_Hero_Still.Remove(heroInfo);
                        StayHero_SetParament.self.fn_CheckRemoveOneItem();
                        // Stores how many days remain to dismiss the hero. Example: recruitDate
                        // 100, DismissDayNum 3 and today 101 give 2.
                        heroInfo["recruitDate"] = (recruitDate + this.DismissDayNum) - LocalTime.GetDateNum();
                        heroInfo["recruitPriceType"] = recruitPriceType;
                        heroInfo["recruitPrice"] = recruitePrice;
                        this.List_Hero.Add(heroInfo);
                        // -1 marks the hero as recruited; fn_GetHeroHaveState maps it to 2 and
                        // respVisitHero uses it to skip the "waiting hero" log.
                        this.HeroID_LastDate[heroID] = -1;
                        if (Hero_SetParament.self != null)
                        {
                            Hero_SetParament.self.fn_AddItem();
                            Hero_SetParament.self.fn_RefurbishItems();
                            // Runs after the Add so the lookup finds the hero at its new index. It
                            // is only reached when the hero panel is open, and the tutorial step 2
                            // to 3 is tied to the same condition.
                            HeroConfig.self.fn_GotoHeroPos(this.fn_GetListPosID_Hero(heroID), true);
                            if (this.guide == 2)
                            {
                                this.reqSetTutorialID(3);
                                UI_ShowMode.self.fn_StartNewGuide();
                            }
                        }
                        if (Dismiss_SetParament.self != null)
                        {
                            Dismiss_SetParament.self.fn_AddNewDictList(heroInfo);
                            Dismiss_SetParament.self.fn_AddItem();
                            Dismiss_SetParament.self.fn_RefurbishItems();
                        }
                        if (Book1_Heros.self != null)
                        {
                            Book1_Heros.self.fn_RefurbishItems();
                        }
                        break;
                    }
                }
            }
            else if (errorID == 1)
            {
                Debug.Log("您并没有寻访到这位主将！");
            }
            else if (errorID == 2)
            {
                Debug.Log("您用错了货币！");
            }
            else if (errorID == 3)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(global::Localization.Get("IDS_DNYINFO_NoMoney"));
            }
        }

        /// <summary>
        /// On success, ids 0x20 to 0x22 each give their own feedback for the current hero
        /// (CurHeroID_Base). Codes 1 to 4 open a tip frame; codes 3 and 4 put the hero's localized
        /// name in place of "xxx".
        /// </summary>
        public void respUseItem(int itemID, int errorCode)
        {
            Debug.Log("接收使用物品：" + itemID + "  errorCode:" + errorCode);
            // Resolved before the switch because the success message for item 0x20 and error codes
            // 3 and 4 all need the current hero's name.
            string jsonHeroName = KBEngine.Avatar.getJsonHeroName(this.CurHeroID_Base);
            switch (errorCode)
            {
                case 0:
                    if (itemID == 0x20)
                    {
                        MainSound.self.Click_PlayEffectSound(MainSound.self.Sound_RenShen);
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(global::Localization.Get("IDS_OPENFRAME_UseRenShen").Replace("xxx", global::Localization.Get(jsonHeroName)));
                    }
                    // Starts a new if chain, so 0x20 is handled only by the block above. 0x21
                    // shows a level-up from 0 to the current level, and 0x22 from OldHeroLevel to
                    // the current level.
                    if (itemID == 0x21)
                    {
                        MainSound.self.Click_PlayEffectSound(MainSound.self.Sound_Awards);
                        this.LevelUpInfo = new int[] { this.CurHeroID_Base, 0, this.fn_GetListInfo_Hero(this.CurHeroID_Base)["Level"] };
                        LevelUpQuestTips.self.Shell_ShowLevelUp(true);
                    }
                    else if (itemID == 0x22)
                    {
                        this.LevelUpInfo = new int[] { this.CurHeroID_Base, this.OldHeroLevel, this.fn_GetListInfo_Hero(this.CurHeroID_Base)["Level"] };
                        LevelUpQuestTips.self.Shell_ShowLevelUp(true);
                    }
                    break;

                case 1:
                    RandomMap.self.fn_OpenFrame_Tips(global::Localization.Get("IDS_OPENFRAME_NoItem"), null);
                    break;

                case 2:
                    RandomMap.self.fn_OpenFrame_Tips(global::Localization.Get("IDS_OPENFRAME_NotUse"), null);
                    break;

                case 3:
                    RandomMap.self.fn_OpenFrame_Tips(global::Localization.Get("IDS_OPENFRAME_NoRenShen").Replace("xxx", global::Localization.Get(jsonHeroName)), null);
                    break;

                case 4:
                    RandomMap.self.fn_OpenFrame_Tips(global::Localization.Get("IDS_OPENFRAME_NoUpBook").Replace("xxx", global::Localization.Get(jsonHeroName)), null);
                    break;
            }
        }

        /// <summary>
        /// Turns a treasure-search outcome into a localized result text and any local state change,
        /// then always reports it to Finding with category 2. The outcomes are: 0 nothing, 1
        /// equipment, 2 master with hint 0 to 3, 3 strategy, 4 and 5 consumable items, 6 an "all
        /// equipment" message. EQUIP_INFO must hold a boxed int "equipID" for every outcome, since
        /// it is read before the switch.
        /// </summary>
        public void respVisitEquip(int VisitID, Dictionary<string, object> EQUIP_INFO, int OtherID_Count, int rata)
        {
            Debug.Log("寻宝结果：0一无所获1宝物2专家3兵法：" + VisitID + "  EQUIP_ID:" + (int) EQUIP_INFO["equipID"] + "  OtherID:" + OtherID_Count + "  rata" + rata);
            string resultText = string.Empty;
            int visitID = VisitID;
            int equipID = (int) EQUIP_INFO["equipID"];
            switch (VisitID)
            {
                case 0:
                    resultText = Localization.Get("IDS_INTERNAL_FindNone");
                    Debug.Log("　　一无所获，获得运气+2");
                    break;

                case 1:
                {
                    string jsonEquipName = KBEngine.Avatar.getJsonEquipName(equipID);
                    resultText = Localization.Get("IDS_INTERNAL_FindedEquip").Replace("xxx", Localization.Get(jsonEquipName));
                    // Equipment already in EquipID_CanUse, owned or waiting, only logs and changes
                    // no local state.
                    if (this.EquipID_CanUse.ContainsKey(equipID))
                    {
                        if (this.EquipID_CanUse[equipID] == 1)
                        {
                            Debug.Log("寻得已有宝物：" + equipID + "  返还铜币：" + OtherID_Count);
                        }
                        else
                        {
                            Debug.Log("寻得静候宝物：" + equipID + "  复位静候时间:" + EQUIP_INFO["lastDate"]);
                        }
                        break;
                    }
                    // New finds go to the waiting list. EquipID_CanUse takes the translated
                    // entry's canUse value, and Equip_Status records status 1.
                    Dictionary<string, int> equipInfo = this.fn_Translate_Equip(EQUIP_INFO);
                    this.List_Equip_Still.Add(equipInfo);
                    int canUse = equipInfo["canUse"];
                    Debug.Log("  equipID:  canUse:" + canUse);
                    this.EquipID_CanUse.Add(equipID, canUse);
                    Debug.Log("　　寻得新宝物：" + equipID);
                    if (StayEquip_SetParament.self != null)
                    {
                        StayEquip_SetParament.self.fn_AddItem();
                        StayEquip_SetParament.self.fn_RefurbishItems();
                    }
                    this.fn_CheckAddEquipStatus(equipID, 1);
                    if (Book2_Equips.self != null)
                    {
                        Book2_Equips.self.fn_RefurbishItems();
                    }
                    break;
                }
                case 2:
                    resultText = Localization.Get("IDS_INTERNAL_MasterBx");
                    Debug.Log("遇到礼仪老师：" + OtherID_Count + "  输入4个秘技方法");
                    // Hint values outside 0 to 3 leave just the master's base text.
                    if (OtherID_Count == 0)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterBx0");
                    }
                    else if (OtherID_Count == 1)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterBx1");
                    }
                    else if (OtherID_Count == 2)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterBx2");
                    }
                    else if (OtherID_Count == 3)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterBx3");
                    }
                    break;

                case 3:
                {
                    // Finds the Book3_BaseList row whose numId equals the strategy id. Its
                    // "introduce" value is a localization key and is appended to the found-manual
                    // text.
                    JsonData manual = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.Book3_BaseList, "numId", OtherID_Count.ToString());
                    string introduce = manual["introduce"].ToString();
                    resultText = Localization.Get("IDS_INTERNAL_FindedManual") + Localization.Get(introduce);
                    this.fn_AddStrategy(OtherID_Count);
                    Debug.Log("寻得兵法策略 第" + OtherID_Count + "篇：" + introduce);
                    break;
                }
                case 6:
                    resultText = Localization.Get("IDS_INTERNAL_AllEquip").Replace("xxx", OtherID_Count.ToString());
                    Debug.Log(resultText);
                    break;

                default:
                    // Handles outcomes 4 and 5; any other unlisted outcome reports an empty result
                    // text.
                    if ((VisitID == 4) || (VisitID == 5))
                    {
                        if (VisitID == 4)
                        {
                            resultText = Localization.Get("IDS_INTERNAL_GetRenShen");
                            Debug.Log(resultText);
                        }
                        else if (VisitID == 5)
                        {
                            resultText = Localization.Get("IDS_INTERNAL_GetZhenCha");
                            Debug.Log(resultText);
                        }
                        // From here on OtherID_Count carries the equipID, so Finding receives the
                        // item id instead of the server's count.
                        OtherID_Count = equipID;
                        int date = 0;
                        Dictionary<string, int> equipInfo = this.fn_GetListInfo_Equip(equipID);
                        // count minus the current num is always 1, so each find adds exactly one
                        // item. With date 0, a new entry is created with canUse 0 and no
                        // EquipID_CanUse entry; an existing entry gets lastDate 0.
                        int count = ((equipInfo != null) ? equipInfo["num"] : 0) + 1;
                        this.fn_UpdateNewEquipOrUseItem(equipID, date, count - ((equipInfo != null) ? equipInfo["num"] : 0));
                        if (Eq_SetParament.self != null)
                        {
                            Eq_SetParament.self.fn_UpdateItem(equipID);
                        }
                    }
                    break;
            }
            Finding.self.respWaitingFinding(2, visitID, OtherID_Count, resultText, false);
        }

        /// <summary>
        /// The hero-search counterpart of respVisitEquip, reporting to Finding with category 1. The
        /// outcomes are: 0 nothing, 1 hero, 2 master hint, 3 strategy, 4 a hero already held. Only
        /// outcome 4 sets the isHero flag passed to Finding.
        /// </summary>
        public void respVisitHero(int VisitID, Dictionary<string, object> HERO_INFO, int OtherID, int rata)
        {
            Debug.Log("寻将结果：1主将2老师3兵法：" + VisitID + "  OtherID:" + OtherID + "  rata:" + rata);
            int visitID = VisitID;
            string resultText = string.Empty;
            bool isHero = VisitID == 4;
            switch (VisitID)
            {
                case 0:
                    resultText = Localization.Get("IDS_INTERNAL_FindNone");
                    Debug.Log("一无所获，获得运气+2" + "  幸运为：" + rata);
                    break;

                case 1:
                {
                    int heroID = (int) HERO_INFO["HeroID"];
                    string jsonHeroName = KBEngine.Avatar.getJsonHeroName(heroID);
                    resultText = global::Localization.Get("IDS_INTERNAL_FindedHero").Replace("xxx", global::Localization.Get(jsonHeroName));
                    // A hero already in HeroID_LastDate changes nothing. The log line is only
                    // written when the hero is still waiting rather than recruited (-1).
                    if (this.HeroID_LastDate.ContainsKey(heroID))
                    {
                        if (this.HeroID_LastDate[heroID] != -1)
                        {
                            Debug.Log("寻得静候主将：" + heroID + "  复位静候时间:" + HERO_INFO["lastDate"] + "  " + jsonHeroName);
                        }
                        break;
                    }
                    // A new hero goes to the waiting list, and its translated lastDate becomes its
                    // HeroID_LastDate value, which drives fn_GetHeroHaveState.
                    Dictionary<string, int> heroInfo = this.fn_Translate_Hero(HERO_INFO);
                    this.List_Hero_Still.Add(heroInfo);
                    int lastDate = heroInfo["lastDate"];
                    this.HeroID_LastDate.Add(heroID, lastDate);
                    Debug.Log("寻得新主将：" + heroID + "  " + jsonHeroName);
                    if (StayHero_SetParament.self != null)
                    {
                        StayHero_SetParament.self.fn_AddItem();
                        StayHero_SetParament.self.fn_RefurbishItems();
                    }
                    if (Book1_Heros.self != null)
                    {
                        Book1_Heros.self.fn_RefurbishItems();
                    }
                    break;
                }
                case 2:
                    resultText = Localization.Get("IDS_INTERNAL_MasterDr");
                    Debug.Log("遇到礼仪老师：" + OtherID);
                    if (OtherID == 0)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterDr0");
                    }
                    else if (OtherID == 1)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterDr1");
                    }
                    else if (OtherID == 2)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterDr2");
                    }
                    else if (OtherID == 3)
                    {
                        resultText = resultText + Localization.Get("IDS_INTERNAL_MasterDr3");
                    }
                    break;

                case 3:
                {
                    JsonData manual = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.Book3_BaseList, "numId", OtherID.ToString());
                    string introduce = manual["introduce"].ToString();
                    resultText = global::Localization.Get("IDS_INTERNAL_FindedManual") + global::Localization.Get(introduce);
                    this.fn_AddStrategy(OtherID);
                    Debug.Log("寻得主将策略：" + OtherID);
                    break;
                }
                case 4:
                {
                    string heroName = KBEngine.Avatar.getJsonHeroName((int) HERO_INFO["HeroID"]);
                    // "xxx" becomes the hero's localized name and "yyy" the hero type name for
                    // OtherID.
                    resultText = global::Localization.Get("IDS_INTERNAL_HaveHero").Replace("xxx", global::Localization.Get(heroName)).Replace("yyy", global::Localization.Get(UI_ShowMode.self.fn_GetHeroTypeKeyName(OtherID)));
                    int heroID = (int) HERO_INFO["HeroID"];
                    Debug.Log(resultText);
                    this.fn_SetAndAdd_Poetry(OtherID, 1, 1);
                    // After fn_SetAndAdd_Poetry has used the type id, OtherID is replaced with the
                    // hero id for the Finding report.
                    OtherID = heroID;
                    break;
                }
            }
            Finding.self.respWaitingFinding(1, visitID, OtherID, resultText, isHero);
        }

        /// <summary>
        /// Removes the first List_Equip entry for equipID; an id not in the list does nothing.
        /// </summary>
        private void Sub_RemoveEquipList(int equipID)
        {
            foreach (Dictionary<string, int> equipInfo in this.List_Equip)
            {
                if (equipInfo["equipID"] == equipID)
                {
                    string useId = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, equipID, "useId").ToString();
                    // Entries whose HeroEquipList table row has useId "0" are zeroed and pushed to
                    // the shop list and Eq panel before removal, so those views see an empty item.
                    if (useId == "0")
                    {
                        equipInfo["lastDate"] = 0;
                        equipInfo["num"] = 0;
                        this.fn_UpdateShopList(equipInfo);
                        if (Eq_SetParament.self != null)
                        {
                            Eq_SetParament.self.fn_UpdateItem(equipID);
                        }
                    }
                    this.List_Equip.Remove(equipInfo);
                    if (Equip_SetParament.self != null)
                    {
                        Equip_SetParament.self.fn_CheckRemoveOneItem();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// The current hero is refused locally, before the overlay is raised and without a server
        /// call, so no respDismissHero arrives for that case.
        /// </summary>
        public void reqDismissHero(int heroID)
        {
            if (heroID == this.CurHeroID_Base)
            {
                Debug.Log("不能辞退当前使用的主将！");
            }
            else
            {
                this.fn_ShowFullScreenBlack(true);
                Debug.Log("辞退主将：" + heroID);
                base.baseCall("reqDismissHero", new object[] { heroID });
            }
        }

        public void reqExchangeCoin(int GoldNum)
        {
            base.baseCall("reqExchangeCoin", new object[] { GoldNum });
            // Set after the call is sent and cleared again by respExchangeCoin.
            this.isWaitingReq = true;
        }

        /// <summary>
        /// The overlay raised here is lowered by respRecruitBarrack; reqRecruitEquip and
        /// reqRecruitHero pair the same way with their resp methods.
        /// </summary>
        public void reqRecruitBarrack(int sTypeID, int useGold)
        {
            this.fn_ShowFullScreenBlack(true);
            Debug.Log("训练士兵：  tID:" + sTypeID + "  useGold:" + useGold);
            base.baseCall("reqRecruitBarrack", new object[] { sTypeID, useGold });
        }

        public void reqRecruitEquip(int equipID, int useGold)
        {
            this.fn_ShowFullScreenBlack(true);
            Debug.Log("租赁宝物：" + useGold + "  eID:" + equipID);
            base.baseCall("reqRecruitEquip", new object[] { equipID, useGold });
        }

        public void reqRecruitHero(int heroID, int useGold)
        {
            this.fn_ShowFullScreenBlack(true);
            Debug.Log("招募主将  useGold：" + useGold + "  ID:" + heroID);
            base.baseCall("reqRecruitHero", new object[] { heroID, useGold });
        }

        public void reqUseItem(int itemID)
        {
            Debug.Log("请求使用物品：" + itemID);
            base.baseCall("reqUseItem", new object[] { itemID });
        }

        /// <summary>
        /// The result arrives in respVisitEquip. The log shows useGold as a true/false value of
        /// useGold == 1, while the raw int is what is sent.
        /// </summary>
        public void reqVisitEquip(int useGold, int technicID)
        {
            Debug.Log(string.Concat(new object[] { "寻访宝物：  useGold:", useGold == 1, "  秘技：", technicID }));
            base.baseCall("reqVisitEquip", new object[] { useGold, technicID });
        }

        /// <summary>
        /// Adds a new List_Equip entry or updates an existing one, then syncs the equipment panel
        /// and the shop list. respVisitEquip and sub_respRecruitEquip both use it.
        /// </summary>
        private void fn_UpdateNewEquipOrUseItem(int equipID, int date, int num)
        {
            if (this.fn_GetListInfo_Equip(equipID) == null)
            {
                Dictionary<string, int> newInfo = new Dictionary<string, int>();
                newInfo["equipID"] = equipID;
                newInfo["lastDate"] = date;
                newInfo["num"] = num;
                // Only a positive date makes the new entry usable and registers it in
                // EquipID_CanUse with 1. A date of 0 or below leaves it unregistered, so
                // onRemoveEquipInfo treats it through its not-registered branch.
                newInfo["canUse"] = (date > 0) ? 1 : 0;
                newInfo["useRec1"] = 0;
                newInfo["useRec2"] = 0;
                newInfo["useCurr"] = 0;
                if (date > 0)
                {
                    this.EquipID_CanUse.Add(equipID, 1);
                    if (Book2_Equips.self != null)
                    {
                        Book2_Equips.self.fn_RefurbishItems();
                    }
                }
                this.List_Equip.Add(newInfo);
                // Sorting after the Add moves a new id from 0x20 to 0x23 to the front instead of
                // leaving it at the end.
                this.fn_SortEquipList();
                if (Equip_SetParament.self != null)
                {
                    Equip_SetParament.self.fn_AddItem();
                    Equip_SetParament.self.fn_RefurbishItems();
                }
                this.fn_UpdateShopList(newInfo);
            }
            else
            {
                // Relies on fn_GetListInfo_Equip and fn_GetListPosID_Equip finding the same entry.
                // The date is overwritten, while num is added to the current count.
                Dictionary<string, int> equipInfo = this.List_Equip[this.fn_GetListPosID_Equip(equipID)];
                equipInfo["lastDate"] = date;
                equipInfo["num"] += num;
                if (Equip_SetParament.self != null)
                {
                    Equip_SetParament.self.fn_UpdateItem(equipID);
                }
                this.fn_UpdateShopList(equipInfo);
            }
        }
    }
}
