/*
 * Handles the avatar's side of one-versus-one challenges and battles: it turns server callbacks
 * into UI updates or queued behaviours on the linked PlayerScript, and wraps outgoing requests
 * sent through baseCall or cellCall. Incoming challenges wait in Challenge1V1List, while
 * Challenger_1V1 and ChallengerName_1V1 hold the challenge being dealt with, so replies and
 * cancels refer to that pair. battleDataInit resets battle state and stores soldier data, which
 * fn_InitCreate later hands to the PlayerScript linked by fn_InitSetPlayerAvatar. Most battle
 * callbacks return early while UI.inst.startRelogin is set or no PlayerScript is linked, and each
 * move, attack or skill request advances OperateID.
 */
namespace KBEngine
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public partial class Avatar : GameObject
    {
        /// <summary>
        /// Rebuilds the challenge ranking from the server list, then resizes the ranking panel to
        /// one item per entry and refreshes it; an empty list clears both collections and removes
        /// every panel item.
        /// </summary>
        public void respGetChallengeRankingData(List<object> CHALLENGE_RANKING_DATA)
        {
            int DataCount = CHALLENGE_RANKING_DATA.Count;
            Debug.Log("respGetChallengeRankingData:" + DataCount);
            // Both collections are cleared, but ListID_clgRank is not reset here, so each refresh
            // keeps counting up and IDs from an earlier refresh are not reused.
            ChallengeRankList_ID.Clear();
            ChallengeRankList_Info.Clear();

            // countCount is the 1-based position in the incoming list and is stored as status;
            // ListID_clgRank is the dictionary key, and ChallengeRankList_ID keeps those keys in
            // list order.
            int countCount = 0;
            foreach (Dictionary<string, object> ChallengeData in CHALLENGE_RANKING_DATA)
            {
                countCount += 1;
                ListID_clgRank += 1;

                Dictionary<string, int> elementPosID = new Dictionary<string, int>();
                elementPosID.Add("id", ListID_clgRank);
                ChallengeRankList_ID.Add(elementPosID);

                ChallengeRankList_Info.Add(ListID_clgRank, new OneVsOneInfo()
                {
                    status = countCount,
                    Name_1P = ChallengeData["name"].ToString(),
                    WinCount_1P = (int)ChallengeData["winCount"],
                    LoseCount_1P = (int)ChallengeData["loseCount"],
                    Division_1P = (int)ChallengeData["division"]
                });

                Debug.Log(
                    ChallengeRankList_Info[ListID_clgRank].Name_1P + "  Win:" +
                    ChallengeRankList_Info[ListID_clgRank].WinCount_1P + "  Lose:" +
                    ChallengeRankList_Info[ListID_clgRank].LoseCount_1P + "  Division:" +
                    ChallengeRankList_Info[ListID_clgRank].Division_1P + "  ZhanJi:" +
                    (int)ChallengeData["point"]

                );
            }






            // The panel is only adjusted while its instance exists. Example: with 5 items shown
            // and 3 entries received, fn_CheckRemoveOneItem runs twice; with 2 shown and 3
            // received, fn_AddItem runs once.
            if (ChallengeRank_SetParament.self)
            {
                int Count_ItemOne = ChallengeRank_SetParament.self.fn_GetItemCount();
                if (Count_ItemOne < DataCount)
                {
                    for (int i = 0; i < DataCount - Count_ItemOne; i++)
                    {
                        ChallengeRank_SetParament.self.fn_AddItem();
                    }
                }
                else if (Count_ItemOne > DataCount)
                {
                    for (int i = 0; i < Count_ItemOne - DataCount; i++)
                    {
                        ChallengeRank_SetParament.self.fn_CheckRemoveOneItem();
                    }
                }
                ChallengeRank_SetParament.self.fn_RefurbishItems();
            }
        }

        /// <summary>
        /// Returns the key of the first ChallengeList_Info entry whose DBID_1P equals the
        /// defenderDBID value in the data, or -1 when none matches.
        /// </summary>
        public int fn_Find1V1ChallengeListID_ByData(Dictionary<string, object> CHALLENGE_DATA)
        {
            UInt64 defenderDBID = (UInt64)CHALLENGE_DATA["defenderDBID"];
            foreach (KeyValuePair<int, OneVsOneInfo> KV_PAIR in ChallengeList_Info)
            {
                if (KV_PAIR.Value.DBID_1P == defenderDBID)
                {
                    return KV_PAIR.Key;
                }
            }
            return -1;
        }
        /// <summary>
        /// Same linear search by DBID_1P as above, but returns the entry itself, or null when none
        /// matches.
        /// </summary>
        public OneVsOneInfo fn_Find1V1ChallengeData_ByDBID(UInt64 dbid)
        {
            foreach (KeyValuePair<int, OneVsOneInfo> KV_PAIR in ChallengeList_Info)
            {
                if (KV_PAIR.Value.DBID_1P == dbid)
                {
                    return KV_PAIR.Value;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches the queue of pending challengers by DBID and returns null when the challenger
        /// is not queued.
        /// </summary>
        public ChallengerClass fn_Find1V1ChallengeClass_ByDBID(UInt64 dbid)
        {
            foreach (ChallengerClass challenge in Challenge1V1List)
            {
                if (challenge.DBID == dbid)
                {
                    return challenge;
                }
            }
            return null;
        }
        /// <summary>
        /// Maps a list ID to its position in ChallengeList_ID, matching on the "id" key of each
        /// element.
        /// </summary>
        public int fn_GetListPosID_1V1(int listID)
        {
            return GetListPos(ChallengeList_ID, listID, "id");
        }

        /// <summary>
        /// Stores the target's dbid before sending, because reqCancelChallenge later cancels
        /// whatever Challenger_1V1 holds.
        /// </summary>
        public void reqChallenge(UInt64 dbid, string name)
        {
            Debug.Log("发送挑战请求 reqChallenge");
            Challenger_1V1 = dbid;
            baseCall("reqChallenge", new object[] { dbid, name });
        }
        
        /// <summary>
        /// Maps the challenge result code to localized text: 0 is acceptance, with the challenger's
        /// name put in for "xxx", and codes 1 to 5 pick a reason; any other code leaves the text
        /// empty.
        /// </summary>
        public void respChallenge(int errorCode, UInt64 dbid, string name)
        {
            Debug.Log(avatarName + "邀请返回信息  respChallenge:" + name + "  errorCode:" + errorCode);
            string strShow = string.Empty;
            if (errorCode == 0)
            {
                Debug.Log(name + " 同意，成功进入战斗");
                strShow = Localization.Get("IDS_FRIEND_AcceptChallenge").Replace("xxx", name);
            }
            else if (errorCode == 1)
            {
                strShow = Localization.Get("IDS_DNYINFO_SelfInBattle");
            }
            else if (errorCode == 2)
            {
                strShow = Localization.Get("IDS_DNYINFO_SelfInBattle"); ;
            }
            else if (errorCode == 3)
            {
                strShow = Localization.Get("IDS_FRIEND_NoOnline");
            }
            else if (errorCode == 4)
            {
                strShow = Localization.Get("IDS_FRIEND_InBattle");
            }
            else if (errorCode == 5)
            {
                strShow = Localization.Get("IDS_FRIEND_ByRefuse");
            }

            // The result is shown in frame mode 2 only while the one-versus-one window is open,
            // and the "xxx" placeholder is filled again here for texts that contain it.
            if (OneVsOneMain.self.isOpen())
            {
                strShow = strShow.Replace("xxx", name);
                OneVsOneMain.self.OpenFrame(2, strShow);
            }
        }

//接收方 判断开启弹窗
        public void onReqChallenge(UInt64 dbid, string name, int winCount, int loseCount, int division)
        {
            // Each incoming challenge is queued first, so it is kept even when it cannot be shown
            // yet.
            Challenge1V1List.Add(new ChallengerClass()
            {
                DBID = dbid,
                Name = name,
                Division = division,
                WinCount = winCount,
                LoseCount = loseCount
            });

            Debug.Log(
                "有挑战者：  " +
                "dbid:" + dbid +
                "  name:" + name +
                "  winCount:" + winCount +
                "  loseCount:" + loseCount +
                "  division:" + division);

            // While the challenge window is already open, the new challenger stays queued;
            // otherwise fn_CheckNextOpenFrame_1V1 takes the head of the queue and shows it.
            if (UI_ShowMode.self && OneVsOneMain.self && OneVsOneMain.self.isOpen())
            {
                return;
            }
            else
            {
                fn_CheckNextOpenFrame_1V1();
            }
        }

        /// <summary>
        /// Answers the challenge currently shown, using the dbid and name that
        /// fn_CheckNextOpenFrame_1V1 stored when it opened the prompt.
        /// </summary>
        public void reqReplyChallenge(int reply)
        {
            Debug.Log(
                "reqReplyChallenge" +
                "  name:" + ChallengerName_1V1 +
                "  reply:" + reply);
            baseCall("reqReplyChallenge", new object[] { Challenger_1V1, ChallengerName_1V1, reply });
        }

        /// <summary>
        /// Code 0 changes nothing. Any positive code shows a message for codes 1 to 4, then closes
        /// the window and moves on to the next queued challenger; a code above 4 shows no message
        /// but still closes the window.
        /// </summary>
        public void respReplyChallenge(int errorCode, UInt64 dbid, string name)
        {
            Debug.Log("接受结果错误 respReplyChallenge：" + name + "  errorCode:" + errorCode);
            if (errorCode > 0)
            {
                if (errorCode == 1)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SelfInBattle"));
                }
                else if (errorCode == 2 || errorCode == 3)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppNoOnLine"));
                }
                else if (errorCode == 4)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppCancel"));
                }
                OneVsOneMain.self.CloseFrame();
                fn_CheckNextOpenFrame_1V1();
            }
        }

        /// <summary>
        /// Cancels the challenge this avatar sent, identified by the dbid stored in reqChallenge.
        /// </summary>
        public void reqCancelChallenge()
        {
            Debug.Log("擂主A请求取消挑战 reqCancelChallenge:" + Challenger_1V1);
            baseCall("reqCancelChallenge", new object[] { Challenger_1V1 });
        }

        public void onReqChallengeCancel(UInt64 dbid)
        {
            Debug.Log("对手取消了挑战 dbid：" + dbid);
            // If the cancelled challenge is the one shown in the open window, the window switches
            // to frame mode 2 with a cancel message; in every other case the challenger, if still
            // queued, is simply dropped from the queue.
            if (OneVsOneMain.self && OneVsOneMain.self.isOpen() && dbid == Challenger_1V1)
            {
                OneVsOneMain.self.OpenFrame(2, Localization.Get("IDS_1VS1_OppCancel"));
            }
            else
            {
                ChallengerClass challenger = fn_Find1V1ChallengeClass_ByDBID(dbid);
                if (challenger != null)
                {
                    Challenge1V1List.Remove(challenger);
                }
            }
        }

        /// <summary>
        /// 自己是擂主时：检查是否还怕下一个弹窗
        /// </summary>
        public void fn_CheckNextOpenFrame_1V1()
        {
            // The queue is first in, first out: the head is made the current challenger, removed,
            // and then shown in frame mode 0. An empty queue or a missing window does nothing and
            // leaves the queue unchanged.
            Debug.Log("fn_CheckNextOpenFrame:" + Challenge1V1List.Count);
            if (Challenge1V1List.Count == 0 || OneVsOneMain.self == null)
            {
                return;
            }
            else
            {
                ChallengerClass ChallData = Challenge1V1List[0];
                Challenger_1V1 = ChallData.DBID;
                ChallengerName_1V1 = ChallData.Name;
                // The localized prompt is filled by placeholder: "xxx" gets the name, "yyy" the
                // wins, "zzz" the losses and "uuu" the division.
                string strShow = Localization.Get("IDS_1VS1_Challenge")
                    .Replace("xxx", ChallData.Name)
                    .Replace("yyy", ChallData.WinCount.ToString())
                    .Replace("zzz", ChallData.LoseCount.ToString())
                    .Replace("uuu", ChallData.Division.ToString());
                Challenge1V1List.Remove(ChallData);

                OneVsOneMain.self.OpenFrame(0, strShow);
            }
        }

        /// <summary>
        /// Sends a reply of 0 for every challenger still waiting in the queue and then empties it.
        /// The challenger already shown has been taken out of the queue, so it gets no reply here.
        /// </summary>
        public void fn_ClearAllChallenger_1V1()
        {
            Debug.Log("fn_ClearAllChallenger_1V1:" + Challenge1V1List.Count);
            if (Challenge1V1List.Count == 0)
            {
                return;
            }
            else
            {
                foreach (ChallengerClass ChallData in Challenge1V1List)
                {
                    Debug.Log("取消挑战 " + ChallData.DBID + "  " + ChallData.Name);
                    baseCall("reqReplyChallenge", new object[] { ChallData.DBID, ChallData.Name, 0 });
                }
                Challenge1V1List.Clear();
            }
        }


        public int GetOperateID { get { return OperateID; } }
        /// <summary>
        /// Move and attack requests add 2 and reqSkill adds 100; both steps are even, so the odd or
        /// even start value set in ResetAvatar is kept, for example 1 → 3 → 103.
        /// </summary>
        public void AddOperateID(int AddValue = 2) { OperateID += AddValue; }

        /// <summary>
        /// Called from battleDataInit to clear per-battle state. The offensive side starts
        /// OperateID at 1 and the other side at 2, and SoldierLibraryID is emptied before
        /// battleDataInit refills it.
        /// </summary>
        private void ResetAvatar(bool Offensive)
        {
            inBattle = true;
            curTalkID = 0;
            OperateID = Offensive ? 1 : 2;
            BaoZhuHp_Max = 0;
            SoldierLibraryID.Clear();
            avatarName = getDefinedProperty("name").ToString();
            UI.inst.isBattleStart = false;
            isSurrender = false;
        }

        /// <summary>
        /// Sets the hero HP on the avatar and on the PlayerScript. The maximum is only set while it
        /// is still 0, so the first value received becomes the maximum and later updates leave it
        /// alone.
        /// </summary>
        public void fn_SetHeroHp_All(int value, bool isRelogin = false)
        {
            Debug.Log(avatarName + "  设置初始HP：" + value);
            fn_SetAvatarHp(value);
            playerScript.fn_SetHeroHP(value);
            if (playerScript.HitPoints_Max == 0)
            {
                playerScript.fn_SetHeroHpMax(value);
            }
        }
        public void fn_SetAvatarHp(int value)
        {
            HeroHp = value;
        }

        /// <summary>
        /// A negative AP is clamped to 0 before it is stored and shown, for example -3 becomes 0.
        /// </summary>
        public void fn_SetHeroAp_All(int value)
        {
            Debug.Log(avatarName + "  设置初始AP：" + value);
            if (value < 0)
                value = 0;
            fn_SetAvatarAp(value);
            playerScript.fn_SetHeroAp(value);
        }
        public void fn_SetAvatarAp(int value)
        {
            HeroAp = value;
        }

        public void fn_SetHeroPw_All(int value)
        {
            Debug.Log(avatarName + "  设置初始Power：" + value);
            fn_SetAvatarPw(value);
            playerScript.fn_SetHeroPower(value);
        }
        public void fn_SetAvatarPw(int value)
        {
            HeroPower = value;
        }

        /// <summary>
        /// An oid of -10 sets both sides' HP at once, with the opponent's value written through the
        /// opponent's avatar; any other oid queues the pair (own, opponent) on the PlayerScript
        /// under that oid.
        /// </summary>
        public void onUpdateHp(int oid, int meHp, int oppHp)
        {
            Debug.Log(avatarName + "  收到血量更新消息  oID" + oid + "  meHp:" + meHp + "  oppHp:" + oppHp);
            if (oid == -10)
            {
                fn_SetHeroHp_All(meHp);
                playerScript.oppScript.AVATAR.fn_SetHeroHp_All(oppHp);
            }
            else if (playerScript)
            {
                playerScript.fn_AddSyncHeroHp(oid, new int[] { meHp, oppHp });
            }
        }

        /// <summary>
        /// Same split as onUpdateHp, but only this avatar's AP is carried.
        /// </summary>
        public void onUpdateAp(int oid, int meAp)
        {
            Debug.Log(avatarName + "  收到机动更新消息  oID" + oid +
                "  meAp:" + meAp
            );
            if (oid == -10)
            {
                fn_SetHeroAp_All(meAp);
            }
            else if (playerScript)
            {
                playerScript.fn_AddSyncHeroAp(oid, meAp);
            }
        }

        /// <summary>
        /// Same split as onUpdateHp, applied to power for both sides.
        /// </summary>
        public void onUpdatePower(int oid, int mePw, int oppPw)
        {
            Debug.Log(avatarName + "  收到气力更新消息  oID" + oid + "  mePw:" + mePw + "  oppPw:" + oppPw);
            if (oid == -10)
            {
                fn_SetHeroPw_All(mePw);
                playerScript.oppScript.AVATAR.fn_SetHeroPw_All(oppPw);
            }
            else if (playerScript)
            {
                playerScript.fn_AddSyncHeroPw(oid, new int[] { mePw, oppPw });
            }
        }

        /// <summary>
        /// Only stores the two values; this method applies no effect itself.
        /// </summary>
        public void onFatigueReduce(int redRound1, int dec1)
        {
            Debug.Log(avatarName + "  收到疲劳受损参数：  redRound1:" + redRound1 + "  dec1:" + dec1);
            RedRound1 = redRound1;
            Dec1 = dec1;
        }

        /// <summary>
        /// 重新请求初始化数据
        /// </summary>
        public void reqBattleDataInit()
        {
            Debug.Log("--重新请求战斗初始数据 reqBattleDataInit");
            cellCall("reqBattleDataInit");
        }

        /// <summary>
		/// 服务端角色信息
		/// </summary>
        public void battleDataInit(Byte offensive, Dictionary<string, System.Object> Soldier3Info, List<object> SoldierLibrary, int mapID, int bgmID, int LimitLV)
        {
            // Receives the battle setup. A byte of 1 makes this avatar the offensive side and any
            // other value the defensive side; ResetAvatar runs before the library is filled, so
            // IDs from an earlier battle are cleared first.
            if (isPlayer())
            {
                UI.inst.isBeforeVS_Disconnected = false;
            }

            Offensive = (offensive == 1);
            ResetAvatar(Offensive);
            LimitSoldierLV = LimitLV;

            // Only player A sets the shared background music and map, so the two avatars do not
            // both set them.
            if (isPlayerA())
            {
                World.self.fn_SetBGM_id(bgmID);
                World.self.fn_SetMap_id(mapID);
            }

            // The starting soldiers stay in Init3Soldiers until fn_InitCreate passes them to the
            // PlayerScript.
            Init3Soldiers = (List<object>)Soldier3Info["values"];
            Debug.Log("战斗初始数据:" + avatarName + "  先后手：" + Offensive +
                "  兵库数量：" + SoldierLibrary.Count +
                "  mapID:" + mapID +
                "  musicID:" + bgmID +
                "  LimitLV:" + LimitLV +
                "  Soldier3Info:" + Init3Soldiers.Count);
            foreach (object temp in SoldierLibrary)
            {
                SoldierLibraryID.Add((int)temp);
            }
        }
        /// <summary>
        /// Links the PlayerScript that every later battle callback relies on; while it is null,
        /// those callbacks return early.
        /// </summary>
        public void fn_InitSetPlayerAvatar(PlayerScript SetPlayerScript, Boolean HeroInit = true)
        {
            playerScript = SetPlayerScript;
            Debug.Log("fn_InitSetPlayerAvatar:" + playerScript + "  avatar:" + avatarName);
            playerScript.fn_InitPlayer(this, HeroInit);
        }

        /// <summary>
        /// 服务端角色信息
        /// </summary>
        public void fn_InitEquip(bool isInit)
        {
            playerScript.fn_SetEquip_Init((int)getDefinedProperty("equipID"), isInit);
        }

        public void fn_InitCreate()
        {
            // The blocks are created only when the PlayerScript has no child objects yet, so
            // repeated calls do not build them twice.
            if (playerScript.transform.childCount == 0)
            {
                playerScript.fn_CreateAllBlocks();
            }

            //战斗场景第一次创建
            if (SoldierLibraryID.Count > 0)
            {
                playerScript.fn_SetSoldierLibrary(SoldierLibraryID);
                playerScript.fn_InitSoldiers(Init3Soldiers);
                Init3Soldiers = new List<object>();
            }
        }

        public bool fn_HasInit3Soldiers()
        {
            return Init3Soldiers.Count > 0;
        }

        /// <summary>
        /// 很兵卡初始化完成->通知服务器可以开始战斗
        /// </summary>
        public void reqBeReady()
        {
            Debug.Log("准备完成：两个玩家都通过标题进入战场");
            cellCall("reqBeReady");
        }
        

        /// <summary>
        /// 服务器通告战斗开始
        /// </summary>
        public void battleStart()
        {
            Debug.Log("战斗开始：服务器最终发送的开始命令");

            // Starts the battle music, marks the battle as started and hides the title, except
            // when spaceType is 4, in which case the title is left as it is.
            World.self.bg_bgm.fn_PlayBattleBGM();

            if (!UI.inst.isBattleStart)
            {
                UI.inst.isBattleStart = true;
            }

            spaceType = (int)getDefinedProperty("spaceType");
            if (spaceType != 4)
            {
                playerScript.MainScript.HideTitle();
            }
        }
        /// <summary>
        /// 服务器通告本局开始
        /// </summary>
        public void roundStart(int roundNum, float roundTime, int CurPlayerIsSupply)
        {
            // A roundTime of -1 is replaced with three times PreIncenseTime, for example 10
            // becomes 30, and a supply flag of 1 becomes true.
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            isSelfRound = true;
            Debug.Log("回合开始  " + avatarName + "  回合数：" + roundNum + "  回合时间：" + roundTime + "  回合补兵：" + CurPlayerIsSupply);

            if (roundTime == -1)
            {
                roundTime = playerScript.MainScript.PreIncenseTime * 3;
            }
            playerScript.fn_PlayerRoundStart(roundNum, CurPlayerIsSupply == 1, roundTime);
        }

        /// <summary>
        /// Replaces the barrack soldiers with the server's list, and shows the barrack only for the
        /// player's own avatar.
        /// </summary>
        public void resetBarrack(Dictionary<string, System.Object> SOLDIERS_INFO_LIST)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            playerScript.fn_ClearBarrackSoldiers();
            List<object> Soldiers_Info = (List<object>)SOLDIERS_INFO_LIST["values"];
            playerScript.fn_ResetBarrack(Soldiers_Info);
            if (isPlayer())
            {
                playerScript.fn_BarrackShow();
            }
        }

        public void reqRoundEnd()
        {
            Debug.Log(avatarName + "  reqRoundEnd  inWorld:" + inWorld);
            Debug.Log("reqRoundEnd >> isReloginSetting:" + UI.inst.isReloginSetting + "  startRelogin:" + UI.inst.startRelogin);
            // No round-end request is sent while a relogin is in progress.
            if (!UI.inst.startRelogin)
            {
                cellCall("reqRoundEnd");
            }
        }

        /// <summary>
        /// 服务器通告本局结束
        /// </summary>
        public void roundEnd()
        {
            // Ends the round on the PlayerScript and clears isSelfRound, which roundStart set.
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            Debug.Log("结束回合：" + avatarName + "  isSelfRound:" + isSelfRound);
            playerScript.fn_PlayerRoundEnd();
            isSelfRound = false;
        }

        public void battleSupply(Dictionary<string, System.Object> SOLDIERS_INFO_LIST, int Start_End)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            List<object> Soldiers_Info = (List<object>)SOLDIERS_INFO_LIST["values"];
            Debug.Log(">>>>>>收到回合补兵 avatarName:" + avatarName +
                "  Start_End：" + Start_End +
                "  startRelogin:" + UI.inst.startRelogin +
                "  Count:" + Soldiers_Info.Count);

            // A Start_End value of 1 is passed as true and any other value as false.
            playerScript.fn_SetBattleSupplySoldiers(Soldiers_Info, Start_End == 1);
        }

        /// <summary>
        /// 请求移动士兵
        /// </summary>
        public void reqSoldierMove(int oID, int sID, int area, int posID)
        {
            Debug.Log("请求移动 reqSoldierMove： oID:" + oID + "  sID:" + sID);
            // The trailing 1 is sent as a fixed extra argument, as in the warp, team-move and
            // hero-move requests below.
            cellCall("reqSoldierMove", new object[] { oID, sID, area, posID, 1 });
            AddOperateID();
        }


        public void reqSoldiersWarp(int oID, int sID1, int sID2)
        {
            cellCall("reqSoldiersWarp", new object[] { oID, sID1, sID2, 1 });
            AddOperateID();
        }

        public void reqTeamMove(int oID, int teamID, int offsetValue)
        {
            Debug.Log("请求小队移动  oID：" + oID + "  teamID:" + teamID + "  offsetValue:" + offsetValue);
            cellCall("reqTeamMove", new object[] { oID, teamID, offsetValue, 1 });
            AddOperateID();
        }

        /// <summary>
        /// 移动主将
        /// </summary>
        public void reqMoveHero(int oID, int offsetPos)
        {
            cellCall("reqMoveHero", new object[] { oID, offsetPos, 1 });
            AddOperateID();
        }

        /// <summary>
        /// 请求攻击
        /// </summary>
        /// <param name="oID"></param>
        public void reqStartAttack(int oID, int pickID, int destID)
        {
            Debug.Log("请求攻击 reqStartAttack");
            cellCall("reqStartAttack", new object[] { oID, pickID, destID });
            AddOperateID();
        }

        public void reqSkill(int oID, Int32 para1, Int32 para2, Int32 para3, Vector2 pos1, Vector2 pos2)
        {
            Debug.Log("发送服务器技能数据： oID：" + oID +
                "  para1:" + para1 +
                " para2:" + para2 +
                " para3:" + para3 +
                " pos1:" + pos1 +
                " pos2:" + pos2);

            cellCall("reqSkill", new object[] { oID, para1, para2, para3, pos1, pos2 });
            AddOperateID(100);
        }

        /// <summary>
        /// Rebuilds the attack list, then either runs the skill at once, for the player's own
        /// avatar when AIStatus is 0, or queues it as a "UseSkill" behaviour; both paths get the
        /// same eight values in the same order.
        /// </summary>
        public void respSkill(int oID, int skillID, Dictionary<string, System.Object> soldiersData, Dictionary<string, System.Object> hpData, List<object> idList, Dictionary<string, System.Object> ATTACK_SOLDIERS_LIST, Vector2 pos1, Vector2 pos2)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            int AIStatus = (int)getDefinedProperty("AIStatus");
            Debug.Log("收到服务器技能数据：" + avatarName + "  oID:" + oID + "  skillID：" + skillID +
                "  pos1:" + pos1 +
                "  pos2:" + pos2 +
                "  AIStatus:" + AIStatus);

            List<object> @value = (List<object>)soldiersData["values"];
            List<object> @value1 = (List<object>)hpData["values"];
            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> AttackList = fn_RebuildFightList(ATTACK_SOLDIERS_LIST);
            if (isPlayer() && AIStatus == 0)
            {
                List<object> pramList = new List<object> { oID, skillID, @value, @value1, idList, AttackList, pos1, pos2 };
                playerScript.Exe_UseSkill(pramList);
            }
            else
            {
                List<object> pramList = new List<object> { oID, skillID, @value, @value1, idList, AttackList, pos1, pos2 };
                playerScript.fn_AddBehavior("UseSkill", pramList);
            }
        }

        /// <summary>
        /// A soldier ID of -1 is logged as an error and dropped; otherwise the move is queued as a
        /// behaviour instead of being applied at once.
        /// </summary>
        public void onSoldierMove(int oID, int sID, int area, int pID)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }
            if (sID == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到士兵移动信息出错： oID:" + oID);
                return;
            }
            Debug.Log(">>收到士兵移动信息： oID:" + oID + "  sID：" + sID + "  posID：" + pID);
            List<object> pramList = new List<object> { oID, sID, area, pID };
            playerScript.fn_AddBehavior("SoldierMove", pramList);
        }
        public void onSoldiersWarp(int oID, int sID1, int sID2)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }
            // A first soldier ID of -1 means the swap is logged and dropped.
            if (sID1 == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到士兵交换信息出错： oID:" + oID);
                return;
            }
            Debug.Log(">>收到士兵交换信息： oID:" + oID + "  sID1：" + sID1 + "  sID2：" + sID2);
            List<object> pramList = new List<object> { oID, sID1, sID2 };
            playerScript.fn_AddBehavior("SoldiersWarp", pramList);
        }

        public void onTeamMove(int oID, int teamID, int offsetValue)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }
            // A team ID of -1 means the team move is logged and dropped.
            if (teamID == -1)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到小队移动信息出错： oID:" + oID);
                return;
            }

            Debug.Log(">>收到小队移动信息： oID:" + oID + "  teamID:" + teamID + "  offsetValue:" + offsetValue);
            List<object> pramList = new List<object> { oID, teamID, offsetValue };
            playerScript.fn_AddBehavior("TeamMove", pramList);
        }
        public void onMoveHero(int oID, int offsetPos)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }
            // An offset of 0 is treated as an error and dropped, so only non-zero hero moves are
            // queued.
            if (offsetPos == 0)
            {
                Debug.Log("<color=#FF0000FF>ERROR</color>  --  收到移动主将信息出错： oID:" + oID);
                return;
            }
            Debug.Log(">>收到移动主将信息： oID:" + oID + "  offsetPos:" + offsetPos);
            List<object> pramList = new List<object> { oID, offsetPos };
            playerScript.fn_AddBehavior("MoveHero", pramList);
        }
        /// <summary>
        /// Groups the server's attack records first by attacking soldier ID and then by posY; each
        /// record becomes a dictionary of oppSoldierID, myHpDec, oppHpDec, extend and baozhuDec, in
        /// that order.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> fn_RebuildFightList(Dictionary<string, object> ATTACK_SOLDIERS_LIST)
        {
            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> AttackList = new Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>();
            List<object> defenders_Value = (List<object>)ATTACK_SOLDIERS_LIST["values"];

            foreach (Dictionary<string, object> Temp in defenders_Value)
            {
                int mySoldierID = (int)Temp["mySoldierID"];
                Dictionary<string, int> keyValues = new Dictionary<string, int>();
                keyValues.Add("oppSoldierID", (int)Temp["oppSoldierID"]);
                keyValues.Add("myHpDec", (int)Temp["myHpDec"]);
                keyValues.Add("oppHpDec", (int)Temp["oppHpDec"]);

                int tempExtend = (int)Temp["extend"];
                String extendValue = tempExtend.ToString();
                int BaoZhuHp = 0;
                // A two-character extend is split by digit: 37 gives extend 7 and baozhuDec 3,
                // while a single-digit value such as 5 keeps extend 5 with baozhuDec 0.
                if (extendValue.Length == 2)
                {
                    tempExtend = int.Parse(extendValue.Substring(1, 1));
                    BaoZhuHp = int.Parse(extendValue.Substring(0, 1));
                }
                keyValues.Add("extend", tempExtend);
                keyValues.Add("baozhuDec", BaoZhuHp);

                int Position = (int)Temp["posY"];
                // A record for a soldier and row that already exist is appended to that list;
                // otherwise the soldier's map and the row's list are created first.
                if (AttackList.ContainsKey(mySoldierID))
                {
                    if (AttackList[mySoldierID].ContainsKey(Position))
                    {
                        AttackList[mySoldierID][Position].Add(keyValues);
                    }
                    else
                    {
                        AttackList[mySoldierID].Add(Position, new List<Dictionary<string, int>>() { keyValues });
                    }
                }
                else
                {
                    AttackList.Add(mySoldierID, new Dictionary<int, List<Dictionary<string, int>>>());
                    AttackList[mySoldierID].Add(Position, new List<Dictionary<string, int>>() { keyValues });
                }
            }
            return AttackList;
        }
        public void onStartAttack(int oID, int teamID, int pickID, int posID, Dictionary<string, System.Object> ATTACK_SOLDIERS_LIST)
        {
            Debug.Log(">>收到攻击消息  oID：" + oID);
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> AttackList = fn_RebuildFightList(ATTACK_SOLDIERS_LIST);

            // The attack is queued as a behaviour before the logging loop below, which only writes
            // the attack list to the log.
            List<object> pramList = new List<object> { oID, teamID, pickID, posID, AttackList };
            playerScript.fn_AddBehavior("StartAttack", pramList);

            foreach (KeyValuePair<int, Dictionary<int, List<Dictionary<string, int>>>> KVP1 in AttackList)
            {
                Dictionary<int, SoldierScript> temp = playerScript.SoldiersSets;
                string SoldierFrom = string.Empty;
                // An attacker missing from this side's soldiers but present in the opponent's set
                // is looked up there instead, and its log line gets an extra prefix.
                if (!temp.ContainsKey(KVP1.Key) && playerScript.oppScript.SoldiersSets.ContainsKey(KVP1.Key))
                {
                    temp = playerScript.oppScript.SoldiersSets;
                    SoldierFrom = "内应 ";
                }
                string text = SoldierFrom + "--> " + temp[KVP1.Key].soldierType + " " + KVP1.Key;
                foreach (KeyValuePair<int, List<Dictionary<string, int>>> KVP2 in KVP1.Value)
                {
                    Debug.Log(text + "  AttPosY: " + KVP2.Key);
                    foreach (Dictionary<string, int> KVP3 in KVP2.Value)
                    {
                        string entryText = "---- ";
                        foreach (KeyValuePair<string, int> KVP4 in KVP3)
                        {
                            // For the oppSoldierID entry, the target's soldierType is added to the
                            // log line when the opponent has that soldier.
                            if (KVP4.Key.Equals("oppSoldierID"))
                            {
                                if (playerScript.oppScript.SoldiersSets.ContainsKey(KVP4.Value))
                                {
                                    entryText += playerScript.oppScript.SoldiersSets[KVP4.Value].soldierType + "  ";
                                }
                            }
                            entryText += KVP4.Key + "  " + KVP4.Value + "  ";
                        }
                        Debug.Log(entryText);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the value to the PlayerScript for display only, without the relogin check the
        /// other callbacks use.
        /// </summary>
        public void onUpdateAction_Show(int value)
        {
            playerScript.fn_AddAP_DnyShow(value);
        }

        public void changeTeamWaitTimes(int oID, Dictionary<string, System.Object> TEAM_WAITTIMES_INFO)
        {
            if (UI.inst.startRelogin || playerScript == null)
            {
                return;
            }

            // Passes the team wait-time results under the operation's oid to the PlayerScript.
            List<object> result = (List<object>)TEAM_WAITTIMES_INFO["values"];
            Debug.Log(avatarName + "  changeTeamWaitTimes 改变等待数： oID:" + oID + "  listCount:" + result.Count);
            playerScript.fn_AddTeamTimeResult(oID, result);
        }
    }
}
