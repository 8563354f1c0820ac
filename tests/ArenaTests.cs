// The arena: the ladder screen, starting a ladder match, the 1v1 arena, watching a battle and the battle report.
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using GameObject = UnityEngine.GameObject;

/// <summary>
/// Each test drives the game through text commands given to Program.Perform and reads the UI back
/// with Game.Show, whose text the asserts match as lines of "path: text" joined by newlines, for
/// example "clientapp: ..." for the tip or "MainManager/TopPanel/HeroBG/Text_Hp: 18".
/// </summary>
public class ArenaTests
{
    /// <summary>
    /// A server command carrying a hero list with one hero, HeroID 1, at level 3 with 20 HP and 0
    /// stamina; EnterBattle turns the stamina into 10 by replacing the exact text "\"Stamina\": 0",
    /// so that text must stay spelled this way.
    /// </summary>
    const string Hero = "server player onHeroInfoList [{\"values\": [{\"HeroID\": 1, \"EquipID\": 0, \"SoldierID1\": 0, \"SoldierID2\": 0, \"SoldierID3\": 0, \"SoldierID4\": 0, \"SoldierID5\": 0, \"Stamina\": 0, \"HeroHp\": 20, \"Level\": 3, \"Exp\": 40, \"lastDate\": -1, \"recruitPriceType\": 0, \"recruitPrice\": 0, \"recruitDate\": 0, \"Abilities\": [], \"AbilityPoint\": 0}]}]";

    /// <summary>
    /// Builds one arena entry as JSON text; challengerDBID is 0 when challenger is empty and 10003
    /// for any other name, and the other counts and costs are fixed. The names are put into the
    /// quotes as they are, so they must be plain words without quotes or backslashes.
    /// </summary>
    static string Entry(int dbid, string name, int status, string challenger = "")
    {
        return "{\"defenderDBID\": " + dbid + ", \"defenderName\": \"" + name + "\", \"defenderDivision\": 3, \"defenderWinCount\": 7, \"defenderLoseCount\": 2, "
            + "\"startChallenge\": 0, \"status\": " + status + ", \"isonline\": 1, \"jackpot\": 400, \"entranceCost\": 50, \"challengerDBID\": " + (challenger == "" ? 0 : 10003)
            + ", \"challengerName\": \"" + challenger + "\", \"challengerDivision\": 2, \"challengerWinCount\": 4, \"challengerLoseCount\": 1}";
    }

    // Logs in, goes from the tutorial map to the main city, then to the match screen.
    static void StartOnMatchScreen(string account, params string[] before)
    {
        Game.Start(account);
        // The extra lines run after login and before the tutorial map is left, so the server state
        // they set is already there when the match screen opens.
        foreach (string line in before) Program.Perform(line);
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        Program.Perform("click Canvas UI_ShowMode Click_QuickEnterScene 3");
        Program.Perform("wait 2");
    }

    // Takes the server's battle result and comes back to the match screen as a battle's exit does (the main UI
    // reloads, MainManager.fn_ExitBattle): what the score panel shows.
    static string BackAfterBattle(string result)
    {
        // The result arrives while still on the match screen; fn_ResetToMainUI and the two-second
        // wait then rebuild the main UI before the score panel is read.
        Program.Perform(result);
        Program.Perform("click clientapp UI fn_ResetToMainUI");
        Program.Perform("wait 2");
        return Game.Show("Canvas/J_Match/Panel_AddScore");
    }

    /// <summary>
    /// Keeps the text of each recorded request after its first ")." and joins them with newlines,
    /// so EndsWith checks compare the latest calls in their order; a request text without ")." has
    /// IndexOf give -1, so only its first character is dropped.
    /// </summary>
    static string Requests() { return string.Join("\n", Server.requests.Select(r => r.ToString().Substring(r.ToString().IndexOf(").") + 2))); }

    /// <summary>
    /// activeSelf is the object's own flag, so an object whose own flag is set counts as active
    /// even under an inactive parent.
    /// </summary>
    static bool Active(string path) { return Program.Find(path).activeSelf; }

    // Job 1: rules, rankings, following, world rank; after a won battle the score bar climbs into the next rank;
    // the full five-win box is claimed and its reward pops up.
    [Fact]
    public void LadderScreenShowsRankingsAndTheScoreAfterABattle()
    {
        StartOnMatchScreen("alice", "server player onLadderCommon [2, 3]", "server player onLadderBattle [5, 20, 120, 300, 2, 4]");
        Program.Perform("server player respLadderRandomRules [1, 1, 0, 0, 1, 1, []]");
        Program.Perform("server player respLadderRankPos [12, 734]");
        Program.Perform("server player respLadderFriendRankList [{\"values\": [{\"id\": 10002, \"name\": \"bob\", \"ladderLevel\": 5, \"state\": 2, \"ladderPointWeek\": 40}]}]");
        string screen = Game.Show("Canvas/J_Match");
        Assert.Contains("Text_CurAndMax_QY: 20/50", screen);
        // The month rank 734 from respLadderRankPos is asserted to show as 700+.
        Assert.Contains("Text_WorldRank_Moon: 700+", screen);
        Assert.Contains("Text_HeroSoldier: IDS_MATCHTABLE_Introduce1_1", screen);
        Assert.Contains("List_HY/List_Scrooll/Scrooll_ItemParent/Ref_ItemCell_0/Child2/Child0: bob", screen);

        Program.Perform("click Canvas/J_Match MatchScript Click_SwitchList 2");
        // Switching to list 2 is expected to send two requests in this order: the following list
        // first, then the week ranking.
        Assert.EndsWith("reqAddWeekRankFollowing()\nreqLadderWeekRankList()", Requests());
        Program.Perform("server player respLadderWeekRankList [[{\"dbid\": 10003, \"name\": \"carol\", \"state\": 3, \"point\": 90, \"status\": 0}]]");
        Program.Perform("server player onLadderWeekRankStatusChange [10003, 2]");
        // The status change for dbid 10003 is expected to reach the row already drawn for carol:
        // its eID becomes the new status 2.
        Assert.Equal(2, Program.Find("Canvas/J_Match/List_DF/List_Scrooll/Scrooll_ItemParent/Ref_ItemCell_0").GetComponent<Button_ParaIDs>().eID);

        Assert.Contains("Child0: IDS_MATCH_ConWin +35", BackAfterBattle("server player onLadderBattle [6, 5, 150, 330, 3, 5]"));
        // The eight-second wait lets the score bar run through its climb before the new score 5/60
        // and the next rank's title are read.
        Program.Perform("wait 8");
        Assert.Contains("Text_CurAndMax_QY: 5/60", Game.Show("Canvas/J_Match"));
        Assert.Contains("Child2/Text_TitleStr: IDS_RANKTABLE_Title3", Game.Show("Canvas/J_Match/Rank5Icon_Group"));

        Program.Perform("click Canvas/J_Match MatchScript Click_reqLadderStarRewards");
        Program.Perform("server player respLadderStarRewards [2, 3, 0, 1]");
        Assert.Contains("Text_Name: 血石带钩 X 1", Game.Show("Canvas/Black_MatchAward_Item"));
        // Send in the event system catches a handler's exception and passes it to
        // EngineLoop.Report instead of letting it escape, so this check on EngineLoop.exceptions
        // is where such a failure shows.
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void WorldRanksAreCappedAndRoundedAndNoScoreMeansNoRank()
    {
        StartOnMatchScreen("alice");
        // 250 and 60000 are asserted to show as 200+ and 50000+.
        MatchScript.self.fn_SetWorldRank(250, 60000, 10, 10);
        Assert.Equal("200+", MatchScript.self.Text_WorldRank_Week.text);
        Assert.Equal("50000+", MatchScript.self.Text_WorldRank_Moon.text);
        // With the third argument 0 the week shows "0" even though a rank of 200 is given, while
        // the month rank 500 shows as it is, without a plus.
        MatchScript.self.fn_SetWorldRank(200, 500, 0, 10);
        Assert.Equal("0", MatchScript.self.Text_WorldRank_Week.text);
        Assert.Equal("500", MatchScript.self.Text_WorldRank_Moon.text);
    }

    // Job 2: without a hero the match is refused with a tip; with one it is asked for, cancelled, asked again,
    // and the opponent entering the battle ends the wait.
    [Fact]
    public void LadderMatchNeedsAHeroCanBeCancelledAndEndsWhenTheOpponentEnters()
    {
        StartOnMatchScreen("alice");
        Program.Perform("click Canvas/J_Match MatchOpponent Click_StartMatch");
        Assert.Equal("clientapp: 请先设置主将", Game.Show("clientapp"));
        // Without a hero set, only the tip appears and no match request is recorded.
        Assert.DoesNotContain("reqAddLadderMate", Requests());

        Program.Perform(Hero);
        Program.Perform("set player heroIDB 1");
        Program.Perform("click Canvas/J_Match MatchOpponent Click_StartMatch");
        // The cancel button is read only after three seconds, and the asserts below expect it to
        // be usable then but not just after a new start.
        Program.Perform("wait 3");
        Button cancel = MatchOpponent.self.Btn_Cancel;
        Assert.True(cancel.interactable);
        Program.Perform("click Canvas/J_Match MatchOpponent Click_CancelMatch");
        Program.Perform("click Canvas/J_Match MatchOpponent Click_StartMatch");
        Assert.False(cancel.interactable);
        // Cancelling and starting again record the add, cancel and add requests in that order.
        Assert.EndsWith("reqAddLadderMate()\nreqCancelLadderMate()\nreqAddLadderMate()", Requests());

        Program.Perform("set player inBattle 1");
        Program.Perform("enter Avatar bob {\"inBattle\": 1, \"heroID\": 2}");
        // Right after the opponent enters, the match is not yet marked done; the three-second wait
        // is what lets isMatchOK turn true.
        Assert.False(MatchOpponent.self.isMatchOK);
        Program.Perform("wait 3");
        Assert.True(MatchOpponent.self.isMatchOK);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 3: the entries, your own entry created and withdrawn, a challenge sent and cancelled, challenges received,
    // refused, cancelled by the challenger and accepted, today's ranking, and the copper won shown after the battle.
    [Fact]
    public void OneVsOneArenaEntriesChallengesAndRanking()
    {
        StartOnMatchScreen("alice");
        Program.Perform("click Canvas/J_Match MatchScript Click_SwitchPanel 2");
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_CreateChallenge");
        Program.Perform("server player respNewChallenge [0]");
        // The list holds bob's entry with status 1 and alice's own entry, dbid 10001 with status
        // 0, which is what makes the cancel button with its cost appear.
        Program.Perform("server player respOpenChallengeDataList [[" + Entry(10002, "bob", 1) + ", " + Entry(10001, "alice", 0) + "]]");
        Assert.True(Active("Canvas/J_Match/Button_Cancel"));
        Assert.Contains("Button_Cancel/Text_Num: -20", Game.Show("Canvas/J_Match/Button_Cancel"));
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_RemovelChallenge");
        Program.Perform("server player respRemoveChallenge [0]");
        // After the server confirms the removal, the create button is back, and bob's entry is the
        // first row.
        Assert.True(Active("Canvas/J_Match/Button_Create"));
        Assert.Contains("Ref_ItemCell_0/1P/Text_PlayerName: bob", Game.Show("Canvas/J_Match/ClgListPanel"));

        string row = "Canvas/J_Match/ClgListPanel/Scrooll_ItemParent/Ref_ItemCell_0 Button_ParaIDs Click_Req1V1Challenge";
        Program.Perform("click " + row);
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_ReqCancel");
        // The row's click sends bob's dbid and name, and the cancel uses the same dbid.
        Assert.EndsWith("reqChallenge(10002, \"bob\")\nreqCancelChallenge(10002)", Requests());

        Program.Perform("server player onReqChallenge [10003, \"carol\", 4, 1, 2]");
        // Two challenges arrive; the panel shows carol first, and refusing her brings up dave's.
        Program.Perform("server player onReqChallenge [10004, \"dave\", 1, 1, 1]");
        Assert.Contains("Text_Content: carol（4胜 1负，段位2）", Game.Show("Canvas/J_Match/EnterPanel"));
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_ReqNot");
        Assert.Contains("Text_Content: dave（1胜 1负，段位1）", Game.Show("Canvas/J_Match/EnterPanel"));
        // Dave's cancel replaces his challenge with the cancelled tip, which Click_OkAndClose
        // dismisses before carol challenges again.
        Program.Perform("server player onReqChallengeCancel [10004]");
        Assert.Contains("Text_Content: 对方取消了挑战。", Game.Show("Canvas/J_Match/EnterPanel"));
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_OkAndClose");
        Program.Perform("server player onReqChallenge [10003, \"carol\", 4, 1, 2]");
        Program.Perform("click Canvas/J_Match OneVsOneMain Click_AcceptChallenge");
        // The refusal is expected to send 0 and the acceptance 1, each with carol's dbid and name.
        Assert.EndsWith("reqReplyChallenge(10003, \"carol\", 0)\nreqReplyChallenge(10003, \"carol\", 1)", Requests());

        Program.Perform("click Canvas/J_Match OneVsOneMain Click_SwitchList 2");
        Program.Perform("server player respGetChallengeRankingData [[{\"name\": \"carol\", \"winCount\": 9, \"loseCount\": 1, \"division\": 4, \"point\": 30}]]");
        Assert.Contains("Button_Name/Text_Name: carol", Game.Show("Canvas/J_Match/RankListPanel"));

        // The copper 150 in the challenge result is asserted to appear as the win line on the
        // score panel.
        Assert.Contains("Child0: 胜利 +150IDS_MATCH_AwardCopper", BackAfterBattle("server player onChallengeBattleResult [1, 2, 150]"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 4: a weekly-ranking row's menu: its watch button on a player not online only tips; when the player's
    // battle starts, the open menu follows and asks to watch; the server says wait, the game asks again after ten
    // seconds until cancelled. An arena fight's watch button: a busy player ends the wait with a tip.
    [Fact]
    public void WatchingABattleWaitsRetriesAndCancels()
    {
        StartOnMatchScreen("alice");
        Program.Perform("click Canvas/J_Match MatchScript Click_SwitchList 2");
        Program.Perform("server player respLadderWeekRankList [[{\"dbid\": 10003, \"name\": \"carol\", \"state\": 3, \"point\": 90, \"status\": 0}]]");
        Program.Perform("click Canvas/J_Match/List_DF/List_Scrooll/Scrooll_ItemParent/Ref_ItemCell_0 Canvas/SmallMenu:SmallMenu Click_OpenMenu 7");
        // The half-second wait lets the opened menu settle before its watch button is clicked.
        Program.Perform("wait 0.5");
        Program.Perform("click Canvas/SmallMenu SmallMenu Click_reqBattleWatch");
        // The row's status is still 0, so the watch only gives the not-online tip and sends
        // nothing.
        Assert.Equal("clientapp: 对方不在线。", Game.Show("clientapp"));
        Program.Perform("server player onLadderWeekRankStatusChange [10003, 2]");
        Program.Perform("click Canvas/SmallMenu SmallMenu Click_reqBattleWatch");
        // After status 2 the click sends reqBattleWatch, and the reply code 4 opens the wait
        // panel.
        Program.Perform("server player respBattleWatch [10003, 4]");
        Assert.True(Active("Canvas/Black_WaitWatch"));
        Program.Perform("wait 10");
        // Ten seconds later a second request for 10003 has been sent.
        Assert.Equal(2, Server.requests.Count(r => r.ToString().EndsWith("reqBattleWatch(10003)")));
        Program.Perform("server player respBattleWatch [10003, 4]");
        Program.Perform("click Canvas UI_ShowMode Click_CancelWatchBattle");
        // After the cancel, eleven seconds pass with no third request and the wait panel is
        // closed.
        Program.Perform("wait 11");
        Assert.False(Active("Canvas/Black_WaitWatch"));
        Assert.Equal(2, Server.requests.Count(r => r.method == "reqBattleWatch"));

        Program.Perform("click Canvas/J_Match MatchScript Click_SwitchPanel 2");
        // An entry with status 2 and a challenger shows carol as the second player, and clicking
        // that row asks to watch instead of to challenge.
        Program.Perform("server player respOpenChallengeDataList [[" + Entry(10002, "bob", 2, "carol") + "]]");
        Assert.Contains("Ref_ItemCell_0/2P/Text_PlayerName: carol", Game.Show("Canvas/J_Match/ClgListPanel"));
        Program.Perform("click Canvas/J_Match/ClgListPanel/Scrooll_ItemParent/Ref_ItemCell_0 Button_ParaIDs Click_Req1V1Challenge");
        Program.Perform("server player respBattleWatch [10002, 3]");
        Assert.EndsWith("reqBattleWatch(10002)", Requests());
        // The reply code 3 ends the watch with the busy tip.
        Assert.Equal("clientapp: 对方正忙。", Game.Show("clientapp"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // In the battle scene with bob, set up as the battle's entry does (World.fn_SetInitScene, fn_SetHeroInfoShow);
    // what the scene would hold is set here: each player's opponent, and no placeholder children on them, so that
    // their blocks get created.
    static MainManager EnterBattle()
    {
        Game.Start("alice");
        // The hero is given 10 stamina, so that the battle report can show it falling to 9.
        Program.Perform(Hero.Replace("\"Stamina\": 0", "\"Stamina\": 10"));
        foreach (string line in new[] { "set player heroIDB 1", "set player heroID 1", "set player inBattle 1", "enter Avatar bob {\"inBattle\": 1, \"heroID\": 2, \"heroLevel\": 9}" })
            Program.Perform(line);
        SceneManager.LoadScene("BattleLand");
        // Two frames let the loaded scene's objects start before MainManager.self and the players
        // are read.
        Program.Perform("frames 2");
        KBEngine.Avatar me = UI.inst.player(), opp = UI.inst.playerB();
        MainManager main = MainManager.self;
        foreach (PlayerScript p in new[] { main.Player1, main.Player2 })
            foreach (Transform t in p.transform.Cast<Transform>().ToList()) t.SetParent(new GameObject(p.name + "_View").transform, false);
        // Each player must point at the other before the blocks and avatars below are set up; the
        // calls then run in the order the battle's entry uses.
        main.Player1.oppScript = main.Player2; main.Player2.oppScript = main.Player1;
        main.GetComponent<BattleStatistics>().fn_Init();
        main.fn_CreateLineBlocks();
        me.fn_InitSetPlayerAvatar(main.Player1, true); me.fn_InitEquip(true); me.fn_InitCreate();
        opp.fn_InitSetPlayerAvatar(main.Player2, true); opp.fn_InitEquip(true); opp.fn_InitCreate();
        BG_BGM.self.fn_SetBattleLandMap(0); BG_BGM.self.fn_SetBattleBGM(0);
        main.Player1.fn_InitPlayer2(); main.Player2.fn_InitPlayer2();
        main.Player1.fn_SetHeroInfoShow(); main.Player2.fn_SetHeroInfoShow();
        return main;
    }

    // Job 5: the server's result of a won ladder battle: stamina and HP fall, the experience bar fills into a new
    // level, the remarks for a short fight against a stronger opponent; a greeting and the add-friend button; exit.
    [Fact]
    public void BattleReportShowsAWinWithItsLosses()
    {
        MainManager main = EnterBattle();
        // By the two report tests, the first value 1 picks the win panels and 0 the lose ones; the
        // third value 4 is shown as the level, and 9 and 18 as stamina and HP.
        Program.Perform("server player onLadderBattleResult [1, 70, 4, 2, 9, 18]");
        // The eight-second wait lets the report's bars and panels finish before they are read.
        Program.Perform("wait 8");
        Assert.True(main.EndPanel.activeSelf);
        string report = Game.Show("MainManager");
        Assert.Contains("TopPanel/HeroBG/Text_St: 9\nMainManager/TopPanel/HeroBG/Text_Hp: 18", report);
        Assert.Contains("StatPanel/Panel_Exp/Text_LV: 等级 4", report);
        Assert.Contains("Text_Level: 秦始皇 等级 4", Game.Show("LevelUpQuestTips"));
        Transform remarks = Program.Find("MainManager/EndPanel/StatPanel/Remarks").transform;
        // Of the six remark children, only the third and the sixth are expected to be shown.
        Assert.Equal(new[] { false, false, true, false, false, true }, Enumerable.Range(0, 6).Select(i => remarks.GetChild(i).gameObject.activeSelf));
        Assert.True(Active("MainManager/OppPanel/PanelHello_Win"));
        Assert.True(Active("MainManager/EndPanel/ButtonExit"));

        Program.Perform("click MainManager BattleStatistics Click_ReqBattleAffterTalk 3");
        Program.Perform("click MainManager BattleStatistics Click_ReqAddFriend");
        Assert.Single(Server.requests, r => r.method == "reqBattleTalk");
        Assert.EndsWith("reqAddFriend(0, \"bob\")", Requests());
        // After the friend request, the opponent panel's request button is expected to be
        // disabled, and only one reqBattleTalk is recorded for the greeting.
        Assert.False(Program.Find("MainManager/OppPanel/Panel_OppPlayer/Button_Req").GetComponent<Button>().interactable);
        Program.Perform("click MainManager MainManager fn_ExitBattle");
        // The exit is expected to record reqExitBattle twice in a row and to leave MainUI loaded.
        Assert.Contains("reqExitBattle()\nreqExitBattle()", Requests());
        Assert.True(SceneManager.GetSceneByName("MainUI").isLoaded);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void BattleReportOfALossHasNoRemarks()
    {
        MainManager main = EnterBattle();
        Program.Perform("server player onLadderBattleResult [0, 10, 3, 2, 9, 18]");
        Program.Perform("wait 8");
        Assert.True(Active("MainManager/OppPanel/PanelHello_Lose"));
        Assert.False(Active("MainManager/OppPanel/PanelHello_Win"));
        Assert.Contains("StatPanel/Panel_Exp/Text_LV: 等级 3", Game.Show("MainManager"));
        // Enumerating the Transform gives its direct children, and none of the remarks may be
        // shown after a loss.
        Assert.All(Program.Find("MainManager/EndPanel/StatPanel/Remarks").transform.Cast<Transform>(), r => Assert.False(r.gameObject.activeSelf));
        Assert.Empty(EngineLoop.exceptions);
    }
}
