/*
 * Holds the player entity's battle-result callbacks and its friend and challenge handling. Battle
 * callbacks flatten the server's nested dictionary and list payloads into int-keyed dictionaries
 * and hand them to playerScript; they are ignored while a relogin runs or before playerScript
 * exists. Result callbacks clear inBattle and isLoadedBattle, then either end the running match
 * through MainScript or, when no BattleStatistics panel exists, queue a message for later.
 * Incoming friend challenges wait in ChallengeFriendsList and are shown one at a time. Friends and
 * pending add requests are each kept as an ordered id list plus a dictionary keyed by a local
 * counter, and both must be changed together.
 */
namespace KBEngine
{
  using System;
  using UnityEngine;
  using System.Collections.Generic;
  using LitJson;

  public partial class Avatar : GameObject
  {
    /// <summary>
    /// Builds one dictionary per soldier id in the hp list holding hp and, when found, teamID,
    /// waitTime and crossID. Each nested search stops at its first match, so a soldier missing from
    /// members has only hp. For example, soldier 7 in team 2, team 2 with waitingTimes 3 and a
    /// cross entry refID 7 / newID 12 gives {hp, teamID 2, waitTime 3, crossID 12}.
    /// </summary>
    public void onAlignmentInfo(int oID, Dictionary<string, object> SOLDIERS_HP_INFO_LIST, Dictionary<string, object> SOLDIERS_TEAM_INFO_LIST, Dictionary<string, object> NEW_TEAM_SOLDIERS_LIST)
    {
      // Dropped during relogin or before the battle view is bound, because the result is handed to
      // playerScript.
      if (UI.inst.startRelogin || playerScript == null) return;

      List<object> SOLDIERS_HP = (List<object>)SOLDIERS_HP_INFO_LIST["values"];
      List<object> SOLDIERS_TEAM = (List<object>)SOLDIERS_TEAM_INFO_LIST["members"];
      List<object> TEAM_WAITINGTIMES = (List<object>)SOLDIERS_TEAM_INFO_LIST["waitingTimes"];
      List<object> NEW_TEAM_SOLDIERS = (List<object>)NEW_TEAM_SOLDIERS_LIST["values"];

      Dictionary<int, Dictionary<string, int>> AllSoldierInfo = new Dictionary<int, Dictionary<string, int>>();

      foreach (Dictionary<string, object> SOLDIER_HP in SOLDIERS_HP)
      {
        Dictionary<string, int> oneSoldierInfo = new Dictionary<string, int>();
        int soldierID = (int)SOLDIER_HP["id"];
        oneSoldierInfo.Add("hp", (int)SOLDIER_HP["hp"]);

        foreach (Dictionary<string, object> SOLDIER_TEAM in SOLDIERS_TEAM)
        {
          if (soldierID == (int)SOLDIER_TEAM["id"])
          {
            int teamID = (int)SOLDIER_TEAM["teamID"];
            oneSoldierInfo.Add("teamID", teamID);

            foreach (Dictionary<string, object> oneTeam in TEAM_WAITINGTIMES)
            {
              int waitTime = (int)oneTeam["waitingTimes"];
              if (teamID == (int)oneTeam["teamID"])
              {
                oneSoldierInfo.Add("waitTime", waitTime);

                if (NEW_TEAM_SOLDIERS.Count > 0)
                {
                  foreach(Dictionary<string, object> oneCross in NEW_TEAM_SOLDIERS)
                  {
                    if (soldierID == (int)oneCross["refID"])
                    {
                      oneSoldierInfo.Add("crossID", (int)oneCross["newID"]);
                      break;
                    }
                  }
                }
                break;
              }
            }
            break;
          }
        }
        // Dictionary.Add throws ArgumentException on a repeated key, so soldier ids in the hp list
        // must be unique.
        AllSoldierInfo.Add(soldierID, oneSoldierInfo );
      }
      Debug.Log("onAlignmentInfo - oID:" + oID + "  PlayerName:" + avatarName + "  形成小组数"+ TEAM_WAITINGTIMES.Count +"  所有成员数："+ SOLDIERS_HP.Count+"  交叉成员数："+ NEW_TEAM_SOLDIERS.Count  +"  AllSoldierInfo.Count: "+ AllSoldierInfo.Count);
      playerScript.fn_AddOperateResult(oID, AllSoldierInfo);
    }

    /// <summary>
    /// Maps soldierID to blockID and team id to average hp, then passes both maps with the
    /// operation id to playerScript. A repeated id in either list makes Add throw.
    /// </summary>
    public void oppFroutMoveResult(int oID, Dictionary<string, object> Soldiers_PosID, Dictionary<string, object> Team_AverageHP)
    {
      if (UI.inst.startRelogin || playerScript== null) return;

      List<object> SOLDIERS_POS = (List<object>)Soldiers_PosID["values"];
      List<object> TEAM_HP = (List<object>)Team_AverageHP["values"];

      Dictionary<int, int> AllSoldierPosInfo = new Dictionary<int, int>();
      foreach (Dictionary<string, object> SOLDIER_POS in SOLDIERS_POS)
      {
        AllSoldierPosInfo.Add( (int)SOLDIER_POS["soldierID"], (int)SOLDIER_POS["blockID"]);
      }

      Dictionary<int, int> AverageHP = new Dictionary<int, int>();
      foreach (Dictionary<string, object> oneTeam in TEAM_HP)
      {
        AverageHP.Add((int)oneTeam["id"], (int)oneTeam["hp"]);
      }
      Debug.Log("oppFroutMoveResult： oID:" + oID + "  Name:" + avatarName 
        + "  AllSoldierPosInfo:"+ AllSoldierPosInfo.Count + "  Team_AverageHP:"+ AverageHP.Count);

      playerScript.fn_AddOrderData_AverageHP(oID, AllSoldierPosInfo, AverageHP);
    }

    public void onResetBaoZhu(int equipID, int DefValue)
    {
      // Only DefValue is stored; equipID is only logged.
      BaoZhuHp = DefValue;
      Debug.LogWarning( avatarName+  "复位宝珠值：  equipID:" + equipID + "  宝珠值：" + DefValue);
    }

    //战斗动态消息
    public void reqBattleTalk(int id)
    {
      // Without World.self.me the request is dropped silently.
      if (World.self.me != null)
        cellCall("reqBattleTalk", new object[] { id });
    }
    public void onBattleTalk(int id)
    {
      if (!playerScript || playerScript.AVATAR == null) return;
      // The talk goes to this player's own side when this avatar is player A, and to the
      // opponent's side otherwise.
      if (playerScript.AVATAR.isPlayerA())
        playerScript.TalkScript.fn_ShowTalk_Me(id);
      else
        playerScript.TalkScript.fn_ShowTalk_Opp(id);
    }

    //退出战斗
    public void reqExitBattle(int num = 1)
    {
      Debug.Log("请求退出  inWorld:"+ inWorld +"  num:"+ num);
      // Nothing is sent when the entity is not in the world.
      if (inWorld)
      {
        cellCall("reqExitBattle", new object[] { });
        // num 2 sends the same exit request a second time; any other value sends it once.
        if (num == 2)
          cellCall("reqExitBattle", new object[] { });
      }
    }
    void fn_SetCurHeroStaminaHp(int stamina, int Hp)
    {
      Dictionary<string, int> heroInfo = fn_GetListInfo_Hero(CurHeroID_Base);
      heroInfo["Stamina"] = stamina;
      heroInfo["HeroHp"] = Hp;
    }

    public int fn_GetFarMoveNum(int HeroID)
    {
      Dictionary<string, int> heroInfo = GetHeroInfoDict(HeroID);
      // Reads the hero entry under the name GetAbilityName_ByType returns for type 8; the indexer
      // throws KeyNotFoundException if that key is absent.
      return heroInfo[GetAbilityName_ByType(8)];
    }

    //调用后备兵
    public void reqUseBarrackSpare()
    {
      Debug.Log("reqUseBarrackSpare");
      cellCall("reqUseBarrackSpare", new object[] { });
    }
    public void respUseBarrackSpare(int errorCode, int SpareType)
    {
      // Success shows a small "Spare" text with the spare type; errors are only logged.
      if (errorCode == 0)
      {
        Debug.Log("成功调用后备兵：" + SpareType);
        if (playerScript)
        {
          playerScript.shell_ShowSmallText("Spare", SpareType);
        }
      }
      else
        Debug.Log("respUseBarrackSpare: Error " + errorCode);
    }

    //呼救系统
    public void reqCallForHelp(int oID, int posX)
    {
      // The active selection is cancelled before the request. respCallForHelp calls
      // fn_CheckActiveAll if the reply comes back empty.
      playerScript.fn_CancelActive();

      Debug.Log("reqCallForHelp oID:" + oID + "  posX:" + posX);
      cellCall("reqCallForHelp", new object[] { oID, posX });
      AddOperateID(2);
    }
    public bool fn_isRobot()
    {
      // The property is unboxed as a byte, so any other stored type throws InvalidCastException.
      return (byte)getDefinedProperty("isRobot") == 1;
    }

    public void respCallForHelp(int oID, Dictionary<string, object> SOLDIERS_INFO_LIST)
    {
      if (UI.inst.startRelogin || playerScript == null) return;

      List<object> list = (List<object>)SOLDIERS_INFO_LIST["values"];
      // An empty soldier list counts as a failed call for help.
      if (list.Count == 0)
      {
        Debug.Log("<color=#FF0000FF>ERROR</color>  --  呼救出错： oID:" + oID);
        playerScript.fn_CheckActiveAll();
      }
      else
      {
        Debug.Log(">>收到求救信息： oID:" + oID);
        // The behaviour argument is a two-item list: oID first, then the raw soldier list.
        List<object> arg = new List<object>();
        arg.Add(oID);
        arg.Add(list);
        playerScript.fn_AddBehavior("CallForHelp", arg);
      }
    }


    //挑战系统
    public void onLadderBattleResult(int lose_win, int addExp, int newLv, int reason, int stamina, int Hp)
    {
      Debug.Log("============收到战后经验结算：  lose_win:" + lose_win + "  reason:" + reason + "  addExp:" + addExp
        + "  newLv:" + newLv + "  stamina:" + stamina + "  Hp：" + Hp);
      // The battle flags are cleared first, whatever the reason and whether or not the statistics
      // panel exists.
      inBattle = false;
      isLoadedBattle = false;

      if (BattleStatistics.self)
      {
        Dictionary<string, int> heroInfo = fn_GetListInfo_Hero(CurHeroID_Base);
        int oldStamina = heroInfo["Stamina"]; int oldHp = heroInfo["HeroHp"];
        // Stamina and hp are passed as changes from the stored hero values. For example, stamina
        // 40 against a stored 55 passes -15.
        BattleStatistics.self.fn_SetParament_StaminaHP(stamina - oldStamina, Hp - oldHp);

        int oldExp = heroInfo["Exp"];
        int oldLv = heroInfo["Level"];

        // Experience is treated as 0 to 99 within a level. For example, old 80 plus 30 gives
        // newExp 10.
        int newExp = (oldExp + addExp) % 100;
        int oldChange = newLv - oldLv;
        // With no level change the bar goes from oldExp to newExp at oldLv. On a level-up it fills
        // from oldExp to 100 at oldLv and then shows newExp at newLv, and LevelUpInfo records the
        // hero id, old level and new level.
        if (oldChange == 0)
        {
          Debug.Log("增加经验值：  oldExp:" + oldExp + "  newExp:" + newExp + "  oldLV:" + oldLv);
          BattleStatistics.self.fn_SetExpParament(oldExp, newExp, oldLv, 0, 0);
        }
        else
        {
          Debug.Log("增加经验值升级：  oldExp:" + oldExp + "  newExp:" + newExp + "  oldLV:" + oldLv);
          LevelUpInfo = new int[] { CurHeroID_Base, oldLv, newLv };
          BattleStatistics.self.fn_SetExpParament(oldExp, 100, oldLv, newExp, newLv);
        }

        // reason 1 only records the winner and does not end the game. For reasons 2 and 3,
        // fn_GameEnd receives the winning side: the opponent when lose_win is 0, and this player
        // otherwise.
        if (reason == 1)
        {
          playerScript.MainScript.WinPlayer = (lose_win == 0) ? playerScript.oppScript : playerScript;
        }
        else if (reason == 2)
        {
          if (lose_win == 0)
          {
            Debug.Log(avatarName + "  战败");
            playerScript.MainScript.fn_GameEnd(playerScript.oppScript, 1f);
          }
          else
          {
            Debug.Log(avatarName + "  胜利");
            playerScript.MainScript.fn_GameEnd(playerScript, 1.5f);
          }
        }
        else if (reason == 3)
        {
          // lose_win 1 here means the opponent left; an opponent talk with id -1 is shown before
          // the game ends.
          if (lose_win == 1)//对方下线
          {
            Debug.Log(avatarName + "  胜利  对手下线了!");
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppLeave"));

            playerScript.TalkScript.fn_ShowTalk_Opp(-1);
            playerScript.MainScript.fn_GameEnd(playerScript, 1.5f);
          }
          else
            playerScript.MainScript.fn_GameEnd(playerScript.oppScript, 1.5f);
        }
      }
      else if (reason == 3)
      {
        // With no statistics panel, only reason 3 leaves a trace: a localized last-battle line is
        // queued in initDnyInfoShowList.
        string ShowText = (lose_win == 1) ? "IDS_DNYINFO_LastBattleWin" : "IDS_DNYINFO_LastBattleLose";
        Debug.Log(avatarName + "  " + ShowText);
        initDnyInfoShowList.Add(Localization.Get(ShowText));
      }
    }

    public void onFreeChallengeBattleResult(int lose_win, int reason)
    {
      Debug.Log("============收到好友挑战结算：  lose_win:" + lose_win + "  reason:" + reason);
      Sub_ChallengeBattleResult(lose_win, reason);
    }
    /// <summary>
    /// Read-once: returns the stored 1V1 copper and zeroes it, so a second call returns 0.
    /// </summary>
    public int fn_GetResetCopperAward1V1()
    {
      int num = CopperAward1V1;
      CopperAward1V1 = 0;
      return num;
    }
    public void onChallengeBattleResult(int lose_win, int reason, int copper)
    {
      Debug.Log("============收到1V1挑战结算：  lose_win:" + lose_win + "  reason:" + reason + "  copper:"+ copper);
      // The copper award waits here until fn_GetResetCopperAward1V1 takes it.
      CopperAward1V1 = copper;
      Sub_ChallengeBattleResult(lose_win, reason);
    }
    /// <summary>
    /// Shared by friend and 1V1 challenges. It mirrors the ladder path without experience, stamina
    /// or reason 1. With the panel open, reason 3 with lose_win 0 does nothing here.
    /// </summary>
    private void Sub_ChallengeBattleResult(int lose_win, int reason)
    {
      inBattle = false;
      isLoadedBattle = false;
      if (BattleStatistics.self)
      {
        if (reason == 2)
        {
          if (lose_win == 0)
          {
            Debug.Log(avatarName + "  战败");
            playerScript.MainScript.fn_GameEnd(playerScript.oppScript, 1f);
          }
          else
          {
            Debug.Log(avatarName + "  胜利");
            playerScript.MainScript.fn_GameEnd(playerScript, 1.5f);
          }
        }
        else if (reason == 3)
        {
          if (lose_win == 1)//对方下线
          {
            Debug.Log(avatarName + "  胜利  对手下线了!");
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppLeave"));

            playerScript.TalkScript.fn_ShowTalk_Opp(-1);
            playerScript.MainScript.fn_GameEnd(playerScript, 1.5f);
          }
        }
      }
      else if (reason == 3)
      {
        string ShowText = (lose_win == 1) ? "IDS_DNYINFO_LastBattleWin" : "IDS_DNYINFO_LastBattleLose";
        Debug.Log(avatarName + "  " + ShowText);
        initDnyInfoShowList.Add(Localization.Get(ShowText));
      }
    }

    public void onBattleLose(int reason)
    {
      // Acts only in watch mode and never for reason 1. The match ends with the opponent of this
      // losing avatar as winner.
      if (!World.self.isWatchMode || reason == 1)
        return;

      Debug.Log("onBattleLose  战败者：" + avatarName + "  this.id:" + id + "  reason:" + reason);
      if (playerScript && playerScript.MainScript)
        playerScript.MainScript.fn_GameEnd(playerScript.oppScript, 1f);
    }

    public void reqBattleWatch(UInt64 dbid)
    {
      Debug.Log("reqBattleWatch:" + dbid);
      baseCall("reqBattleWatch", new object[] { dbid });
    }

    public void respBattleWatch(UInt64 dbid, int errorCode)
    {
      Debug.Log("respBattleWatch  dbid:" + dbid + "  errorCode:" + errorCode);
      // Success needs no action. Error 4 opens the wait-to-watch view. Other errors cancel
      // watching and show a message: 2 means not online, and 3 or 5 mean busy.
      if (errorCode != 0)
      {
        if (errorCode == 4)
        {
          UI_ShowMode.self.fn_OpenWaitWatch();
        }
        else
        {
          string sayText = string.Empty;
          if (errorCode == 2)
            sayText = "IDS_DNYINFO_NotOnLine";
          else if (errorCode == 3 || errorCode == 5)
            sayText = "IDS_DNYINFO_PlayerBusy";
          UI_ShowMode.self.Click_CancelWatchBattle();
          DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get(sayText));
        }
        return;
      }
    }

    public void onClientKickOff(int reason)
    {
      // Only reason 1 shows a message.
      if(reason == 1)
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlyLogIn"));
    }

    public void onUpdateForce(int oid, int meFc, int oppFc)
    {
      Debug.Log(avatarName + "  收到势力更新消息  oID"+ oid +"  meFc:"+ meFc + "  oppFc:" + oppFc);
      // -10 marks the initial sync and sets both sides at once. Any other oid queues the pair
      // {meFc, oppFc} on playerScript under that operation id.
      if (oid == -10) // 初始化
      {
        fn_SetHeroFc_All(meFc);
        playerScript.oppScript.AVATAR.fn_SetHeroFc_All(oppFc);
      }
      else
      {
        playerScript.fn_AddSyncHeroFc(oid, new int[2] { meFc, oppFc });
      }
    }

    public void fn_SetHeroFc_All(int value)
    {
      Debug.Log(avatarName + "  设置初始Force：" + value);
      fn_SetAvatarFc(value);
      playerScript.fn_SetHeroForce(value);
    }
    public void fn_SetAvatarFc(int value)
    {
      ForceValue = value;
    }

    public void onForceAttack(int NewOID)
    {
      Debug.Log("onForceAttack  OperateID:"+ OperateID +"  NewOID:"+ NewOID);
      // The server's operation id replaces the local one.
      OperateID = NewOID;
    }

    //好友基础
    public void reqFreeChallenge(UInt64 dbid, string name)
    {
      baseCall("reqFreeChallenge", new object[] { dbid, name });
    }
    public void onReqFreeChallenge(UInt64 dbid, string name)
    {
      // Every challenge is queued first. Outside the main screen the whole queue is declined with
      // reply 0. While a challenge or 1V1 window is open the entry waits; otherwise the head of
      // the queue is shown.
      ChallengeFriendsList.Add(new ChallengerClass { DBID = dbid, Name = name});
      Debug.Log("有挑战者:" + name +"  ChallengeFriendsList:"+ ChallengeFriendsList.Count);

      if (UI_ShowMode.self == null)
      {
        Debug.Log("收到挑战，但还没进入主界面(这里要加入判断优先1V1挑战模式)");
        fn_ClearAllChallengeFriends();
        return;
      }

      if ((UI_ShowMode.self && ChallengeFriend.self.isOpen()) || (OneVsOneMain.self && OneVsOneMain.self.isOpen()))
        return;
      fn_CheckNextOpenFrame_Friend();
    }

    public void respFreeChallenge(int errorID, UInt64 dbid, string name)
    {
      string Info = string.Empty;
      // The accept key set here is not reset by the chain below, which only handles error codes.
      // The frame updates in mode 2 only if the challenge window is open.
      if (errorID == 0)
        Info = "IDS_FRIEND_AcceptChallenge";

      if (errorID == 1)
        Info = "IDS_DNYINFO_SelfInBattle";
      else if (errorID == 2 || errorID == 3)
        Info = "IDS_FRIEND_NoOnline";
      else if (errorID == 4)
        Info = "IDS_FRIEND_InBattle";
      else if (errorID == 5)
        Info = "IDS_FRIEND_ByRefuse";

      if (ChallengeFriend.self.isOpen())
        ChallengeFriend.self.OpenFrame(2, name, Localization.Get(Info));
    }


    public void reqReplyFreeChallenge(int reply)
    {
      Debug.Log("reqReplyFreeChallenge:" + reply);
      // Answers the challenger last taken off the queue by fn_CheckNextOpenFrame_Friend.
      baseCall("reqReplyFreeChallenge", new object[] { Challenger, ChallengerName, reply });
    }
    public void respReplyFreeChallenge(int errorID, UInt64 dbid, string name)
    {
      if (errorID == 1)
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_SelfInBattle"));
      else if (errorID == 2 || errorID == 3)
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppNoOnLine"));
      else if (errorID == 4)
      {
        // Only error 4 also closes the challenge frame.
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OppCancel"));
        ChallengeFriend.self.CloseFrame();
      }
    }

    public void reqCancelFreeChallenge(UInt64 dbid)
    {
      baseCall("reqCancelFreeChallenge", new object[] { dbid });
      // The frame closes at once, without waiting for a server reply.
      ChallengeFriend.self.CloseFrame();
    }

    public void fn_CheckNextOpenFrame_Friend()
    {
      Debug.Log("fn_CheckNextOpenFrame_Friend:" + ChallengeFriendsList.Count);
      // Works first-in, first-out: the head becomes the current Challenger, is removed from the
      // queue, and is shown in mode 0.
      if (ChallengeFriendsList.Count == 0) return;

      Challenger = ChallengeFriendsList[0].DBID;
      ChallengerName = ChallengeFriendsList[0].Name;
      ChallengeFriendsList.RemoveAt(0);

      ChallengeFriend.self.OpenFrame(0, ChallengerName, Localization.Get("IDS_FRIEND_Challenge"));
    }

    //排队其他挑战信息  拒绝所有挑战
    public void fn_ClearAllChallengeFriends()
    {
      if (ChallengeFriendsList.Count == 0) return;

      // Declines each queued challenge with reply 0 and then empties the queue. The current
      // Challenger is not touched.
      foreach (ChallengerClass oneClass in ChallengeFriendsList)
      {
        baseCall("reqReplyFreeChallenge", new object[] { oneClass.DBID, oneClass.Name, 0 });
      }
      ChallengeFriendsList.Clear();
    }

    public void onSendFriendsList(Dictionary<string, object> FRIEND_INFO_LIST)
    {
      List<object> list = (List<object>)FRIEND_INFO_LIST["values"];
      Debug.Log("登陆收到好友数量：" + list.Count);

      foreach (Dictionary<string, object> dicInfo in list)
      {
        // Ids arrive boxed as UInt64. Each entry is added through fn_AddFriend with a fresh local
        // key, and no duplicate check is made.
        UInt64 pID = (UInt64)dicInfo["id"];
        string pName = dicInfo["name"].ToString();
        fn_AddFriend(pID, pName);
      }
      if (SendTalks_Friend.self)
        SendTalks_Friend.self.fn_UpdateFriendNumShow();
    }

    //玩家请求加为好友
    public void reqAddFriend(UInt64 reqID, string reqName)
    {
      Debug.Log("请求方名称：  reqID:" + reqID + "  name:" + reqName);
      // The tip shows for any name other than this avatar's own, even when the request below is
      // not sent.
      if (reqName != avatarName)
      {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReqAddFriend"));
      }
      // While this player is in a battle against a robot opponent, no request is sent.
      if (playerScript && playerScript.oppScript.AVATAR.inBattle)
      {
        if(!playerScript.oppScript.AVATAR.fn_isRobot())
          baseCall("reqAddFriend", new object[] { reqID, reqName });
      }
      else
        baseCall("reqAddFriend", new object[] { reqID, reqName });
    }

    //收到好友请求
    public void onReqAddFriend(Dictionary<string, object> FRIEND_INFO_LIST)
    {
      List<object> list = (List<object>)FRIEND_INFO_LIST["values"];
      Debug.Log("请求数量：" + list.Count);

      foreach (Dictionary<string, object> dicInfo in list)
      {
        // A player who already has a pending request is skipped. The lookup returns a pair with a
        // null Value when nothing matches.
        if (GetReqAddInfo_byUID((UInt64)dicInfo["id"]).Value != null) continue;

        Debug.Log("请求方ID:"+ dicInfo["id"] + "    " + dicInfo["id"].GetType());
        UInt64 pID = (UInt64)dicInfo["id"];
        string pName = dicInfo["name"].ToString();
        int pCountryID = (int)dicInfo["state"];
        // The tip shows only for a single request received after the initial batch that follows
        // login.
        if (!isInitLoadReq && list.Count == 1)
          DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReceiveReq").Replace("xxx", pName));

        // Each request gets a new key from the running ReqAddID. That key goes both into
        // ReqAddList_ID as {"id": key}, which sets display order, and into ReqAddList_Info, so a
        // removal must update both.
        ReqAddID++;
        Dictionary<string, int> idDic = new Dictionary<string, int>();
        idDic.Add("id", ReqAddID);
        ReqAddList_ID.Add(idDic);


        ReqAddInfo reqInfo = new ReqAddInfo { pID = pID, name = pName , country = pCountryID};
        ReqAddList_Info.Add(ReqAddID, reqInfo);

        if (AddFriends_SetParament.self)
        {
          AddFriends_SetParament.self.fn_AddItem();
          AddFriends_SetParament.self.fn_RefurbishItems();
        }

        if (SendTalks_Friend.self)
        {
          SendTalks_Friend.self.fn_ShowReqCornIcon(true);
          SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(true);
        }
      }
      // The first call clears the flag, so later single requests raise a tip.
      if (isInitLoadReq)
        isInitLoadReq = false;
    }

    public bool fn_HasUnclear_ReqFriend()
    {
      return ReqAddList_ID.Count > 0;
    }
    public bool fn_HasUnclear_FriendTalk()
    {
      foreach (KeyValuePair<int, FriendInfo> kvp in FriendList_Info)
      {
        if (kvp.Value.hasNewChat)
        {
          return true;
        }
      }
      return false;
    }

    public int[] fn_GetFriendNum()
    {
      // Returns a pair: current friend count, then MaxFriendNum.
      return new int[2] { FriendList_ID.Count , MaxFriendNum };
    }

    void fn_ShowReqAddList()
    {
      if (AddFriends_SetParament.self)
      {
        AddFriends_SetParament.self.fn_AddItem();
        AddFriends_SetParament.self.fn_RefurbishItems();
      }
    }

    //确认好友请求
    void fn_AddFriend(UInt64 pID, string pName)
    {
      // ListID only increments here, so keys stay unique after removals. The same key links the
      // FriendList_ID order entry to FriendList_Info.
      ListID++;
      Dictionary<string, int> idDic = new Dictionary<string, int>();
      idDic.Add("id", ListID);
      FriendList_ID.Add(idDic);

      FriendInfo friendInfo = new FriendInfo
      {
        pID = pID, eID = 0, name = pName, chatID = 0, hasNewChat = false, talks = new List<Dictionary<string, string>>()
      };
      FriendList_Info.Add(ListID, friendInfo);

      Debug.Log("增加好友：" + pName);
      if (Friends_SetParament.self)
      {
        Friends_SetParament.self.fn_AddItem();
        Friends_SetParament.self.fn_RefurbishItems();
      }
    }

    void fn_RemoveReqFriendsList(UInt64 reqID)
    {
      KeyValuePair<int, ReqAddInfo> targetInfo = GetReqAddInfo_byUID(reqID);
      if (targetInfo.Value != null)
      {
        ReqAddList_Info.Remove(targetInfo.Key);
        // Removes the matching order entry. The break is required because removing from a list and
        // then continuing its foreach throws InvalidOperationException.
        foreach (Dictionary<string, int> oneInfo in ReqAddList_ID)
        {
          if (oneInfo["id"] == targetInfo.Key)
          {
            ReqAddList_ID.Remove(oneInfo);
            break;
          }
        }
      }

      // The panel check runs even when nothing matched. The friend-button badge clears only when
      // no requests and no unread chats remain.
      AddFriends_SetParament.self.fn_CheckRemoveOneItem();
      if (!fn_HasUnclear_ReqFriend())
      {
        SendTalks_Friend.self.fn_ShowReqCornIcon(false);
        if (!fn_HasUnclear_FriendTalk())
        {
          SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(false);
        }
      }
    }

    //请求删除好友
    public void reqRemoveFriend(UInt64 pID)
    {
      Debug.Log("请求删除好友：" + pID);
      baseCall("reqRemoveFriend", new object[] { pID });
    }
    //收到删除好友
    public void respRemoveFriend(UInt64 pID, int errorID)
    {
      Debug.Log("收到删除好友：" + pID + "  errorID:" + errorID);
      if (errorID != 0)
      {
        return;
      }
      Debug.Log("删除好友原始： FriendsName_List:" + FriendList_ID.Count);

      // Lookup and removal mirror fn_RemoveReqFriendsList, including the break after Remove inside
      // the foreach.
      KeyValuePair<int, FriendInfo> targetInfo = GetFriendInfo_byUID(pID);
      if (targetInfo.Value != null)
      {
        FriendList_Info.Remove(targetInfo.Key);
        foreach (Dictionary<string, int> oneInfo in FriendList_ID)
        {
          if (oneInfo["id"] == targetInfo.Key)
          {
            FriendList_ID.Remove(oneInfo);
            break;
          }
        }
        Debug.Log("删除好友结果： FriendsName_List:" + FriendList_ID.Count
          + "  Friends_List:" + FriendList_ID.Count + "  删除：" + targetInfo.Value.name);
      }

      if (Friends_SetParament.self)
      {
        Friends_SetParament.self.fn_CheckRemoveOneItem();
      }

      // When the removed id is the open conversation, curTalkID goes back to 0, the chat is
      // cleared and its input is disabled.
      if (Check_IsCurTalkAndOpenFriend(pID))
      {
        curTalkID = 0;
        SendTalks_Friend.self.fn_ClearAllTalk();
        SendTalks_Friend.self.fn_ActiveTalkInput(false);
      }

      if (SendTalks_Friend.self)
        SendTalks_Friend.self.fn_UpdateFriendNumShow();
    }

    //玩家回应请求添加 
    public void replyAddFriend(UInt64 reqID, int Yes_No)
    {
      Debug.Log("接收方确认邀请："+ (Yes_No == 1)+ "  reqID：" + reqID);

      // The request is dropped locally right after sending, without waiting for the server's
      // answer.
      baseCall("replyAddFriend", new object[] { reqID, Yes_No });
      fn_RemoveReqFriendsList(reqID);
    }

    public void respAddFriend(UInt64 pID, string pName, int errorID)
    {
      Debug.Log("增加好友返回：" + pID + "  " + pName + "  errorID：" + errorID);
      if (errorID == 0)
      {
        // Success adds the friend locally. Code 4 means already a friend, 5 means a request to
        // self, and 2 or 3 mean the player was not found.
        fn_AddFriend(pID, pName);

        Debug.Log("总好友数：" + FriendList_ID.Count );
        if (SendTalks_Friend.self)
          SendTalks_Friend.self.fn_UpdateFriendNumShow();
      }
      else if (errorID == 4)
      {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_OldFriend"));
      }
      else if (errorID == 5)
      {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_ReqSelf"));
      }
      else if (errorID == 2 || errorID == 3)
      {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NoFindPlayer"));
      }
    }

    /// <summary>
    /// Returns the local dictionary key of the first friend with that name, or -1; the key is not a
    /// list position.
    /// </summary>
    public int HasFriendPos_byName(string name)
    {
      foreach (KeyValuePair<int, FriendInfo> kvp in FriendList_Info)
      {
        if (name == kvp.Value.name)
        {
          return kvp.Key;
        }
      }
      return -1;
    }

    public int HasReqAddPos_byName(string name)
    {
      foreach (KeyValuePair<int, ReqAddInfo> kvp in ReqAddList_Info)
      {
        if (name == kvp.Value.name)
        {
          return kvp.Key;
        }
      }
      return -1;
    }

    /// <summary>
    /// When nothing matches, the default pair has Key 0 and Value null, which callers test through
    /// Value.
    /// </summary>
    KeyValuePair<int, FriendInfo> GetFriendInfo_byUID(UInt64 pId)
    {
      foreach (KeyValuePair<int, FriendInfo> kvp in FriendList_Info)
      {
        if (pId == kvp.Value.pID)
        {
          return kvp;
        }
      }
      Debug.Log("没有找到KeyValuePair的相同值");
      return new KeyValuePair<int, FriendInfo>();
    }

    KeyValuePair<int, ReqAddInfo> GetReqAddInfo_byUID(UInt64 pId)
    {
      foreach (KeyValuePair<int, ReqAddInfo> kvp in ReqAddList_Info)
      {
        if (pId == kvp.Value.pID)
        {
          return kvp;
        }
      }
      Debug.Log("没有找到KeyValuePair的相同值");
      return new KeyValuePair<int, ReqAddInfo>();
    }

    public void sendPrivateChat(UInt64 recID, string talkText)
    {
      Debug.Log("发送聊天："+ talkText + "  recID:"+ recID);
      baseCall("sendPrivateChat", new object[] { recID, talkText });
    }
    public void onReciveNewChat(List<object> ID_LIST)
    {
      Debug.Log("新对话数量：" + ID_LIST.Count);
      // Ids arrive boxed as UInt64.
      foreach (UInt64 oneID in ID_LIST)
      {
        KeyValuePair<int, FriendInfo> targetInfo = GetFriendInfo_byUID(oneID);
        if(targetInfo.Value != null)
        {
          targetInfo.Value.hasNewChat = true;
          if (Friends_SetParament.self)
          {
            // While the small menu is hidden, the friend's order entry is moved to the front of
            // FriendList_ID, so friends with new messages are listed first.
            if (!SmallMenu.self.fn_GetMenuShow())
            {
              Dictionary<string, int> idDic = FriendList_ID[fn_GetListPosID_Friend(targetInfo.Key)];
              FriendList_ID.Remove(idDic);
              FriendList_ID.Insert(0, idDic);
            }
            if (Friends_SetParament.self)
            {
              Friends_SetParament.self.fn_RefurbishItems();
            }
          }
        }

        // An open conversation fetches its messages at once; otherwise the badge and sound signal
        // the new chat. This runs even when the id is not a known friend.
        if (Check_IsCurTalkAndOpenFriend(oneID))//当前打开窗口   对话申请
        {
          reqGetPrivateChat(oneID);
        }
        else
        {
          if (SendTalks_Friend.self)
          {
            SendTalks_Friend.self.fn_ShowFrdBtnCornIcon(true);
            SendTalks_Friend.self.fn_NewTalkSoundTips();
          }
        }
      }
    }
    //设置当前对话窗口
    public void fn_SetCurTalk(UInt64 pId)
    {
      curTalkID = pId;
      // The friend list is refreshed after curTalkID changes.
      Friends_SetParament.self.fn_RefurbishItems();
    }

    public string fn_GetFriendName(UInt64 pId)
    {
      foreach (KeyValuePair<int, FriendInfo> kvp in FriendList_Info)
      {
        if (pId == kvp.Value.pID)
        {
          return kvp.Value.name;
        }
      }
      // An unknown id gives an empty string.
      return string.Empty;
    }
  }
}
