using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

// The tutorial: its map, entering a level, the guided battle and what follows it.
public class TutorialTests
{
    /// <summary>
    /// Every tutorial-map click goes through this panel's path.
    /// </summary>
    const string Map = "Canvas/Panel_RandomMap";

    /// <summary>
    /// One side of respBattleInfo: 60 seconds, 3 action points and reserve [1,2,3] are always the
    /// same. barrack is put in raw as the list's items, so "" gives an empty barrack.
    /// </summary>
    static string Side(int id, int hero, int hp, string barrack)
    {
        return "{\"avatarID\":" + id + ",\"remainTime\":60,\"actionPoint\":3,\"soldiersInfoList\":{\"values\":[]},\"barrackInfoList\":{\"values\":[" + barrack
            + "]},\"enrageList\":[],\"teamsInfoList\":{\"values\":[]},\"reserveList\":[1,2,3],\"equipInfo\":{\"equipID\":0,\"baozhuValue\":0},\"heroInfo\":{\"heroID\":"
            + hero + ",\"heroHp\":" + hp + ",\"heroPos\":2,\"heroPower\":0,\"heroForce\":0,\"heroSkill\":{\"buffList\":[],\"idList\":[]}}}";
    }

    // What the server sends after reqEnterNovice: the player and the level's AI opponent in battle, the battle's
    // data (a soldier of type 1 in the player's first barrack), the tutorial space.
    // (With newOpponent false, the level starts again in the same battle with the same opponent.)
    static void ServerEntersLevel(string barrack = "{\"id\":1,\"typeID\":1,\"posID\":1,\"hp\":3}", bool newOpponent = true, int hero = 1)
    {
        // The old opponent leaves only when a new one enters. With newOpponent false it stays, so
        // playerB still resolves below.
        if (UI.inst.playerB() != null && newOpponent)
            Program.Perform("leave " + UI.inst.playerB().id);
        Program.Perform("set player spaceType 4");
        Program.Perform("set player inBattle 1");
        if (newOpponent)
            Program.Perform("enter Avatar 教头 {\"inBattle\":1,\"isRobot\":1,\"spaceType\":4}");
        // Needs an opponent already present, so newOpponent false only works after an earlier
        // call.
        int me = UI.inst.player().id, opp = UI.inst.playerB().id;
        // The player acts first with hero HP 10. The opponent has HP 5, which ServerStartsRound
        // and the HitPoint check expect.
        Program.Perform("server player respBattleInfo [{\"space\":{\"spaceType\":4,\"roundNum\":1,\"actionAvatarID\":" + me
            + ",\"redRound\":0,\"dec\":0,\"mapID\":1,\"musicID\":1},\"player1\":" + Side(me, hero, 10, barrack)
            + ",\"player2\":" + Side(opp, 70, 5, "") + "}, 1]");
        Program.Perform("space battle_tutorial");
        // The battle scene loads over several frames before the talk shows.
        Program.Perform("wait 3");
    }

    // The start and the player's first round, with the opponent's hero HP as the server counts it.
    static void ServerStartsRound(int oppHp)
    {
        // An oppHp of 0 makes the opponent's hero fall at the round's start, which the winning
        // test uses.
        foreach (string line in new[] { "battleStart", "roundStart [1, 60, 0]", "onUpdateHp [-1, 10, " + oppHp + "]", "onUpdatePower [-1, 0, 0]",
            "onUpdateAp [-1, 3]", "changeTeamWaitTimes [-1, {\"values\":[]}]",
            "onAlignmentInfo [-1, {\"values\":[]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]" })
            Program.Perform("server player " + line);
        Program.Perform("wait 3");
    }

    // The first barrack's soldier dragged to column 2's front block (operation oID), spending the last action point.
    static void MoveSpendingLastPoint(int oID)
    {
        Program.Perform("touch down Player1_View/Barrack/BlockRef0");
        Program.Perform("touch drag Player1/BlockRef02 0 0");
        Program.Perform("touch up Player1/BlockRef02");
        Program.Perform("server player onUpdateAp [" + oID + ", 0]");
        // The moved soldier is id 1 with HP 3, as in the default barrack.
        Program.Perform("server player onAlignmentInfo [" + oID + ", {\"values\":[{\"id\":1,\"hp\":3}]}, {\"members\":[{\"id\":1,\"teamID\":0}], \"waitingTimes\":[]}, {\"values\":[]}]");
        Program.Perform("wait 2");
    }

    // The hero's skill (operation 1) done, its last action point spent, nothing else changed.
    static void ServerRepliesSkill()
    {
        // oppFroutMoveResult goes to both avatars, so the opponent's id is needed.
        int opp = UI.inst.playerB().id;
        // HP 10 and 5 repeat the round's start, so only the action points change.
        foreach (string line in new[] { "player respSkill [1, 1, {\"values\":[]}, {\"values\":[]}, [], {\"values\":[]}, [-1,-1], [-1,-1]]",
            "player onUpdateHp [1, 10, 5]", "player onUpdateAp [1, 0]", "player onUpdatePower [1, 0, 0]", "player onUpdateForce [1, 0, 0]",
            "player oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]", opp + " oppFroutMoveResult [1, {\"values\":[]}, {\"values\":[]}]",
            "player onAlignmentInfo [1, {\"values\":[]}, {\"members\":[],\"waitingTimes\":[]}, {\"values\":[]}]" })
            Program.Perform("server " + line);
        Program.Perform("wait 3");
    }

    static void EnterFirstLevel()
    {
        Game.Start("tina");
        Program.Perform("click " + Map + "/IconParent/Icons1_1 IconParam Click_IconType");
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        ServerEntersLevel();
    }

    /// <summary>
    /// Each request's args joined by commas, in the order sent; empty when there was none.
    /// </summary>
    static string[] Sent(string method)
    {
        return Server.requests.Where(r => r.method == method).Select(r => string.Join(",", r.args)).ToArray();
    }

    // Job 1: a new user's tutorial map; a level not yet reached refuses, the first one opens its frame and enters once.
    [Fact]
    public void TutorialMapOpensTheFirstLevelAndAsksToEnterItOnce()
    {
        Game.Start("tina");
        Program.Perform("click " + Map + "/IconParent/Icons1_2 IconParam Click_IconType");
        // A level not reached yet leaves the frame closed.
        Assert.Equal("", Game.Show(Map + "/Black_TutBattleFrame"));

        Program.Perform("click " + Map + "/IconParent/Icons1_1 IconParam Click_IconType");
        Assert.Contains("LabBottom/Text: 第一关 排兵布阵", Game.Show(Map + "/Black_TutBattleFrame"));
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        // The second click must not send again; Single checks that.
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        Assert.Equal("baseCall Avatar(" + UI.inst.player().id + ").reqEnterNovice(101)",
            Assert.Single(Server.requests, r => r.method == "reqEnterNovice").ToString());
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 2: the space of type 4 loads BattleLand for the level: the opponent's talk, the player's answer, then the
    // level's title and reqBeReady.
    [Fact]
    public void EnteringALevelTalksThenShowsItsTitleAndGetsReady()
    {
        EnterFirstLevel();
        Assert.Equal("MainManager/TalksParent/FrameOpp/Text: 来者何人，报上名来！", Game.Show("MainManager/TalksParent"));
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        Program.Perform("wait 1");
        Assert.Equal("MainManager/TalksParent/FrameMe/Text: 在下初出茅庐，请赐教。", Game.Show("MainManager/TalksParent"));
        // reqBeReady waits until the last talk is closed.
        Assert.Empty(Sent("reqBeReady"));
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        Assert.Equal("", Game.Show("MainManager/TalksParent"));
        Assert.Equal("MainManager/TitleText: 第一关 排兵布阵", Game.Show("MainManager/TitleText"));
        Assert.Single(Sent("reqBeReady"));
        Assert.Equal(5, MainManager.self.Player2.HitPoint);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 3: the first round walks the level's guide rows: a tip to read, then the move from the first barrack to
    // column 2 with the hand and the short tip, where a drop elsewhere or ending the round is refused; the move
    // done, the guide lets the round end.
    [Fact]
    public void GuidedStepsLeadTheMoveAndRefuseOtherActions()
    {
        EnterFirstLevel();
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        ServerStartsRound(5);
        Assert.Contains("Frame/Text_Title: 兵营", Game.Show("MainManager/TipFrame_Black"));

        Program.Perform("click MainManager TutorialBattle Click_NextTip");
        TutorialBattle tut = TutorialBattle.self;
        Assert.Equal("", Game.Show("MainManager/TipFrame_Black"));
        Assert.Contains("Text_Tips: 把兵营里的士兵拖到这一列。", Game.Show("MainManager/SimTips"));
        // The guide row's source and target, which the drag below has to match.
        Assert.Equal(new[] { 3, 0, 1, 2 }, new[] { tut.area1, tut.pos1, tut.area2, tut.pos2 });
        Assert.True(tut.isHandShow);

        // While the guide waits for the move, ending the round only shows the notice.
        Program.Perform("click MainManager MainManager fn_RoundEnd");
        Assert.Equal("clientapp: 请按提示操作", Game.Show("clientapp"));
        // The drop on BlockRef01 is refused without a request, so only the BlockRef02 drop is
        // sent.
        foreach (string to in new[] { "BlockRef01", "BlockRef02" })
        {
            Program.Perform("touch down Player1_View/Barrack/BlockRef0");
            Program.Perform("touch drag Player1/" + to + " 0 0");
            Program.Perform("touch up Player1/" + to);
        }
        Assert.Equal(new[] { "1,1,1,2,1" }, Sent("reqSoldierMove"));
        // Two action points remain, yet the move alone takes the guide to its "end" row.
        Program.Perform("server player onUpdateAp [1, 2]");
        Program.Perform("server player onAlignmentInfo [1, {\"values\":[{\"id\":1,\"hp\":3}]}, {\"members\":[{\"id\":1,\"teamID\":0}], \"waitingTimes\":[]}, {\"values\":[]}]");
        Program.Perform("wait 2");
        Assert.Equal("end", tut.CurTutRow["Next"].ToString());
        Program.Perform("click MainManager MainManager fn_RoundEnd");
        Program.Perform("wait 2");
        Assert.Single(Sent("reqRoundEnd"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 3, the skill step of level 102: the tip asks for the hero's skill; the skill's reply moves the guide on
    // to ending the round, which is then let through; the next round finds the guide done. Lian Po's skill (hero 43)
    // plays out in a frame: the AP the server sends after the HP still shows.
    [Fact]
    public void SkillStepAdvancesOnTheSkillsReplyThenLetsTheRoundEnd()
    {
        Game.Start("tina");
        // Enters the level directly, without the map.
        TutorialLevel.self.fn_EntryLevel(102);
        ServerEntersLevel(hero: 43);
        // Leaves the skill button usable.
        Program.Perform("set player heroSkillUseRemain 2");
        ServerStartsRound(5);
        Assert.Contains("Frame/Text_Title: 主将技能", Game.Show("MainManager/TipFrame_Black"));

        Program.Perform("touch down Player1_View/SkillButtonScript");
        Program.Perform("touch up Player1_View/SkillButtonScript");
        Assert.Single(Sent("reqSkill"));
        ServerRepliesSkill();
        Assert.Equal("", Game.Show("MainManager/TipFrame_Black"));
        // The HP came before the AP in the reply, and the AP of 0 must still show.
        Assert.Equal(0, MainManager.self.Player1.ActionPoints);
        Program.Perform("click MainManager MainManager fn_RoundEnd");
        Program.Perform("wait 2");
        Assert.Single(Sent("reqRoundEnd"));

        // isDoneTut changes only when the next round starts, not at roundEnd.
        Assert.False(TutorialBattle.self.isDoneTut);
        Program.Perform("server player roundEnd");
        Program.Perform("wait 2");
        ServerStartsRound(5);
        Assert.True(TutorialBattle.self.isDoneTut);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Once a level's guide is done (level 200's only row), spending the last action point with an empty barrack
    // brings the hand to the end of the round after a while.
    [Fact]
    public void AfterTheGuideTheHandPointsAtTheRoundEndOnceMovesAreSpent()
    {
        Game.Start("tina");
        TutorialLevel.self.fn_EntryLevel(200);
        // An empty barrack leaves the skill as the only action.
        ServerEntersLevel("");
        Program.Perform("set player heroSkillUseRemain 2");
        ServerStartsRound(5);
        Assert.True(TutorialBattle.self.isDoneTut);
        Program.Perform("touch down Player1_View/SkillButtonScript");
        Program.Perform("touch up Player1_View/SkillButtonScript");
        ServerRepliesSkill();
        // The hand waits a while after the last point is spent, so it is not shown at once.
        Assert.False(TutorialBattle.self.isHandShow);
        Program.Perform("wait 5");
        Assert.True(TutorialBattle.self.isHandShow);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 4: the opponent's hero falls: the level is done and the end panel says so; back on the map (the server
    // moves the player out of the battle) the next level opens and loads its battle again.
    [Fact]
    public void WinningALevelMarksItDoneAndTheMapEntersTheNext()
    {
        EnterFirstLevel();
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        Program.Perform("click MainManager TutorialBattle Click_NextTalk");
        ServerStartsRound(0);
        Assert.Contains("ContentBoard/Text_Content: 恭喜过关！", Game.Show("MainManager/TutorialEnd_Black"));
        Assert.Contains(101, UI.inst.player().DoneLevelsList);

        Program.Perform("click MainManager TutorialBattle Click_BackTutorialMap");
        Assert.Single(Sent("reqLeaveNovice"));
        // Acts out the server moving the player out of the battle: the opponent leaves, inBattle
        // clears, and the player enters again.
        Program.Perform("leave " + UI.inst.playerB().id);
        Program.Perform("set player inBattle 0");
        Program.Perform("leave player");
        Program.Perform("enter player");
        Program.Perform("wait 1");
        Program.Perform("click " + Map + "/IconParent/Icons1_2 IconParam Click_IconType");
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        Assert.Equal(new[] { "101", "102" }, Sent("reqEnterNovice"));
        ServerEntersLevel();
        Assert.Equal("MainManager/TitleText: 第二关 主将技能", Game.Show("MainManager/TitleText"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 4 on novice levels (1 and 2, the Tut map's): once a move spends the last action point the server's result
    // shows: a failure offers the reset (the level starts again in place), a pass of base level 1 goes on to level 2
    // in the same battle, a pass of level 2 (next 0) offers a restart or to leave.
    [Fact]
    public void NoviceResultOffersResetNextLevelRestartAndLeave()
    {
        Game.Start("tina");
        // Novice levels 1 and 2 have no talk, so the round starts straight away.
        TutorialLevel.self.fn_EntryLevel(1);
        ServerEntersLevel();
        ServerStartsRound(5);
        MoveSpendingLastPoint(1);
        Program.Perform("server player onNoviceResult [1]");
        Program.Perform("wait 2");
        TutorialBattle tut = TutorialBattle.self;
        // In these runs onNoviceResult [1] shows the failure and [3] the pass.
        Assert.Contains("Text_Tale: 很遗憾，没有通过。", Game.Show("MainManager/NoticeResult"));
        Assert.True(tut.NoticeResult.Find("NoticeResult/Button_Reset").gameObject.activeSelf);
        Program.Perform("click MainManager TutorialBattle Click_reqResetLevel");
        Assert.Single(Sent("reqResetNovice"));

        // The reset keeps the opponent and the battle.
        ServerEntersLevel(newOpponent: false);
        ServerStartsRound(5);
        MoveSpendingLastPoint(3);
        Program.Perform("server player onNoviceResult [3]");
        Program.Perform("wait 3");
        // Level 2 is asked for without a click, as the pass of level 1 leads on.
        Assert.Equal(new[] { "1", "2" }, Sent("reqEnterNovice"));

        // Level 2 enters with a new opponent.
        ServerEntersLevel();
        Assert.Equal("MainManager/TitleText: 新手二 一击制胜", Game.Show("MainManager/TitleText"));
        ServerStartsRound(5);
        MoveSpendingLastPoint(5);
        Program.Perform("server player onNoviceResult [3]");
        Program.Perform("wait 3");
        Assert.Contains("Text_Tale: 恭喜您！顺利通过！", Game.Show("MainManager/NoticeResult"));
        Assert.True(tut.NoticeResult.Find("NoticeResult/Button_LeaveNovice").gameObject.activeSelf);
        Assert.Equal(new[] { 1, 2 }, UI.inst.player().DoneLevelsList);
        Program.Perform("click MainManager TutorialBattle Click_RestartCurLevel");
        // A restart asks for the same level again.
        Assert.Equal(new[] { "1", "2", "2" }, Sent("reqEnterNovice"));
        Program.Perform("click MainManager TutorialBattle Click_LeaveNovice");
        Assert.Single(Sent("reqLeaveNovice"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // A novice level whose next is -5 ends the tutorial: its pass shows the last panel, whose button leaves for the map.
    [Fact]
    public void PassingTheLastNoviceLevelLeavesForTheMapAfterTheLastPanel()
    {
        Game.Start("tina");
        TutorialLevel.self.fn_EntryLevel(3);
        ServerEntersLevel();
        ServerStartsRound(5);
        MoveSpendingLastPoint(1);
        Program.Perform("server player onNoviceResult [3]");
        Program.Perform("wait 2");
        Assert.True(TutorialBattle.self.LastResult.gameObject.activeSelf);
        Assert.True(UI.inst.player().isDoneBaseLevel);
        Program.Perform("click MainManager TutorialBattle Click_EntryNextLevel");
        Assert.Single(Sent("reqLeaveNovice"));
        // Leaving clears the battle flag before the map loads.
        Assert.False(UI.inst.player().isLoadedBattle);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Passing the level whose next is -5 (the end story) completes the base tutorial: back in the world the player
    // gets the end story and the main city instead of the tutorial map; an earlier level does not.
    [Fact]
    public void PassingTheLastLevelEndsTheTutorialWithTheEndStory()
    {
        Game.Start("tina");
        Avatar player = UI.inst.player();
        // Level 101 alone does not complete the base tutorial.
        player.fn_AddDoneLevel(101);
        Assert.False(player.isDoneBaseLevel);
        player.fn_AddDoneLevel(200);
        Assert.True(player.isDoneBaseLevel && player.isFirstDoneTut);

        // Entering the world again is what shows the end story and the main city.
        Program.Perform("leave player");
        Program.Perform("enter player");
        Program.Perform("wait 1");
        Assert.Equal(UI_ShowMode.SwitchedScene.A_MainCity, UI_ShowMode.self.CurScene);
        Assert.Contains("Text_Title: 出山", Game.Show(Map + "/StoryPicsPanel"));
        // The flag is cleared once the story shows, so the story comes only once.
        Assert.False(player.isFirstDoneTut);
    }
}
