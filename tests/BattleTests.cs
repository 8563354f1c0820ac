using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The battle, driven as the host does: OPP in an action line stands for bob's entity id.
public class BattleTests
{
    // What the server sends when alice (hero 1) is matched with bob (hero 2): alice's hero, the fighters, their
    // first soldiers and soldier library, the battle space.
    const string Matched = """
        click Canvas UI_ShowMode fn_GoBack_Tut
        click Canvas UI_ShowMode fn_GoBack
        wait 1
        server player onHeroInfoList [{"values":[{"HeroID":1,"EquipID":0,"SoldierID1":1,"SoldierID2":2,"SoldierID3":0,"SoldierID4":0,"SoldierID5":0,"Stamina":10,"HeroHp":10,"Level":1,"Exp":0,"lastDate":-1,"recruitPriceType":0,"recruitPrice":0,"recruitDate":0,"Abilities":[3,4,5],"AbilityPoint":0}]}]
        set player heroIDB 1
        set player heroID 1
        set player inBattle 1
        set player spaceType 1
        enter Avatar bob {"inBattle":1,"heroID":2,"heroIDB":2,"spaceType":1}
        server player battleDataInit [1, {"values":[{"id":1,"typeID":1,"posID":0,"hp":3},{"id":2,"typeID":2,"posID":7,"hp":3},{"id":3,"typeID":1,"posID":14,"hp":3}]}, [1,2], 1, 1, 3]
        server OPP battleDataInit [0, {"values":[{"id":101,"typeID":1,"posID":0,"hp":3},{"id":102,"typeID":1,"posID":7,"hp":3},{"id":103,"typeID":1,"posID":14,"hp":3}]}, [1,2], 1, 1, 3]
        space battle
        wait 10
        """;
    // The first values, the start and alice's first round.
    const string Started = """
        server player onUpdateHp [-10, 10, 10]
        server player onUpdateAp [-10, 8]
        server OPP onUpdateAp [-10, 0]
        server player onUpdatePower [-10, 0, 0]
        server player battleStart
        wait 2
        server player roundStart [1, 60, 0]
        server player onUpdateHp [-1, 10, 10]
        server player onUpdatePower [-1, 0, 0]
        server player onUpdateAp [-1, 8]
        server player changeTeamWaitTimes [-1, {"values":[]}]
        server player onAlignmentInfo [-1, {"values":[{"id":1,"hp":3},{"id":2,"hp":3},{"id":3,"hp":3}]}, {"members":[{"id":1,"teamID":0},{"id":2,"teamID":0},{"id":3,"teamID":0}], "waitingTimes":[]}, {"values":[]}]
        wait 2
        """;
    // Alice's round: barrack soldiers onto the field, a swap, the hero, a team's move and attack, a call for help;
    // each with the server's answers.
    const string Round = """
        set player reserveSpare 2
        server player resetBarrack [{"values":[{"id":11,"typeID":1,"posID":1,"hp":3},{"id":13,"typeID":1,"posID":3,"hp":3}]}]
        frames 2
        # drag barrack soldier 11 (DAO) behind soldier 1
        touch down Player1_View/Barrack/BlockRef0
        touch drag Player1/BlockRef06 0 0
        touch up Player1/BlockRef06
        server player onUpdateAp [1, 7]
        server player onAlignmentInfo [1, {"values":[{"id":1,"hp":3},{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3}]}, {"members":[{"id":1,"teamID":0},{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":0}], "waitingTimes":[]}, {"values":[]}]
        wait 2
        # and 13 (DAO) behind it: a column team of three
        touch down Player1_View/Barrack/BlockRef2
        touch drag Player1/BlockRef12 0 0
        touch up Player1/BlockRef12
        server player onUpdateAp [3, 6]
        server player onAlignmentInfo [3, {"values":[{"id":1,"hp":3},{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3},{"id":13,"hp":3}]}, {"members":[{"id":1,"teamID":1},{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":1},{"id":13,"teamID":1}], "waitingTimes":[{"teamID":1,"waitingTimes":0}]}, {"values":[]}]
        wait 2
        # swap soldiers 2 (QIANG) and 3 (DAO) in the front row
        touch down Player1/BlockRef01
        touch drag Player1/BlockRef02 0 0
        touch up Player1/BlockRef02
        server player onUpdateAp [5, 5]
        server player onAlignmentInfo [5, {"values":[{"id":1,"hp":3},{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3},{"id":13,"hp":3}]}, {"members":[{"id":1,"teamID":1},{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":1},{"id":13,"teamID":1}], "waitingTimes":[{"teamID":1,"waitingTimes":0}]}, {"values":[]}]
        wait 2
        # the hero one block right
        set player heroMN 1
        touch down Player1/BlockRef38
        touch drag Player1/BlockRef40 0 0
        touch up Player1/BlockRef40
        server player onUpdateAp [7, 4]
        wait 2
        # move the column team one column right
        touch down Player1/BlockRef00
        touch drag Player1/BlockRef07 0 0
        touch up Player1/BlockRef07
        server player changeTeamWaitTimes [9, {"values":[]}]
        server player onUpdateAp [9, 3]
        server player onAlignmentInfo [9, {"values":[{"id":1,"hp":3},{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3},{"id":13,"hp":3}]}, {"members":[{"id":1,"teamID":1},{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":1},{"id":13,"teamID":1}], "waitingTimes":[{"teamID":1,"waitingTimes":0}]}, {"values":[]}]
        wait 3
        # the column team attacks
        touch down Player1/BlockRef01
        touch drag Player2/BlockRef05 0 0
        touch up Player2/BlockRef05
        # the server plays the attack: soldier 1 hits bob's 101 for 3
        server player onStartAttack [11, 1, 1, 5, {"values":[{"mySoldierID":1,"oppSoldierID":101,"myHpDec":0,"oppHpDec":3,"extend":0,"posY":0},{"mySoldierID":1,"oppSoldierID":0,"myHpDec":3,"oppHpDec":2,"extend":0,"posY":6}]}]
        server player onUpdateHp [11, 10, 8]
        server OPP oppFroutMoveResult [11, {"values":[]}, {"values":[]}]
        server player onUpdatePower [11, 1, 0]
        server player onUpdateForce [11, 0, 0]
        server player onAlignmentInfo [11, {"values":[{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3},{"id":13,"hp":3}]}, {"members":[{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":0},{"id":13,"teamID":0}], "waitingTimes":[]}, {"values":[]}]
        server player onUpdateAp [11, 0]
        wait 8
        # call for help: the server sends a soldier to column 3
        click Player1 PlayerScript Click_CallForHelp -1
        server player respCallForHelp [13, {"values":[{"id":21,"typeID":2,"posID":3,"hp":3}]}]
        server player onUpdateHp [13, 10, 8]
        server player onAlignmentInfo [13, {"values":[{"id":2,"hp":3},{"id":3,"hp":3},{"id":11,"hp":3},{"id":13,"hp":3},{"id":21,"hp":3}]}, {"members":[{"id":2,"teamID":0},{"id":3,"teamID":0},{"id":11,"teamID":0},{"id":13,"teamID":0},{"id":21,"teamID":0}], "waitingTimes":[]}, {"values":[]}]
        set player callForHelpUsed 1
        wait 3
        """;
    // Alice's barrack is empty: she takes her spare soldiers, then picks a soldier and drags one in without AP.
    const string Spare = """
        # the spare barrack
        click Player1 PlayerScript Click_UseBarrackSpare
        server player respUseBarrackSpare [0, 1]
        server player resetBarrack [{"values":[{"id":31,"typeID":4,"posID":1,"hp":3}]}]
        set player reserveSpareUsed 1
        wait 1
        # a harmless mistake: no AP left, pick a soldier
        touch down Player1/BlockRef01
        touch up Player1/BlockRef01
        touch down Player1_View/Barrack/BlockRef0
        touch drag Player1/BlockRef05 0 0
        touch up Player1/BlockRef05
        """;
    /// <summary>
    /// The click sends reqRoundEnd. The server's roundEnd then hands the round on, after which
    /// alice is no longer the active player.
    /// </summary>
    const string EndButton = """
        # end the round with the button
        touch click MainManager/EndButton
        server player roundEnd
        wait 2
        """;
    // Bob's round after alice's, as the server replays it: his barrack soldier, a broken move, his hero, his row
    // team's attack on alice's soldiers 3 and 13 and her hero with the results, a failed skill, the end.
    // The start of bob's round: his barrack, the round, his first values.
    const string BobsRoundStart = """
        server OPP resetBarrack [{"values":[{"id":111,"typeID":1,"posID":1,"hp":3}]}]
        server OPP roundStart [2, 60, 0]
        server OPP onUpdateHp [-1, 8, 10]
        server OPP onUpdatePower [-1, 0, 1]
        server OPP onUpdateAp [-1, 5]
        server OPP changeTeamWaitTimes [-1, {"values":[]}]
        """;
    /// <summary>
    /// A raw string literal ends without a newline, so joined parts need "\n" between them, or the
    /// last line of one runs into the first line of the next. Timeouts is built the same way.
    /// </summary>
    const string OppRound = BobsRoundStart + "\n" + """
        server OPP onAlignmentInfo [-1, {"values":[{"id":102,"hp":3},{"id":103,"hp":3}]}, {"members":[{"id":102,"teamID":0},{"id":103,"teamID":0}], "waitingTimes":[]}, {"values":[]}]
        wait 3
        # bob drags his barrack soldier to (0,0): a row team
        server OPP onSoldierMove [2, 111, 1, 0]
        server OPP onUpdateAp [2, 4]
        server OPP onAlignmentInfo [2, {"values":[{"id":102,"hp":3},{"id":103,"hp":3},{"id":111,"hp":3}]}, {"members":[{"id":102,"teamID":2},{"id":103,"teamID":2},{"id":111,"teamID":2}], "waitingTimes":[{"teamID":2,"waitingTimes":0}]}, {"values":[]}]
        wait 4
        # a broken move, then the hero
        server OPP onSoldierMove [4, -1, 1, 6]
        server OPP onMoveHero [4, -1]
        server OPP onUpdateAp [4, 3]
        wait 4
        # the team attacks: 111 kills alice's 3 (posY 0) and hits her hero, 102 dies on her 13 (posY 1), 103 hits her hero
        server OPP onStartAttack [6, 2, 0, 0, {"values":[{"mySoldierID":111,"oppSoldierID":3,"myHpDec":1,"oppHpDec":3,"extend":0,"posY":0},{"mySoldierID":111,"oppSoldierID":0,"myHpDec":2,"oppHpDec":1,"extend":0,"posY":6},{"mySoldierID":102,"oppSoldierID":13,"myHpDec":3,"oppHpDec":1,"extend":0,"posY":1},{"mySoldierID":103,"oppSoldierID":0,"myHpDec":3,"oppHpDec":1,"extend":0,"posY":6}]}]
        server OPP onUpdateAp [6, 2]
        server OPP onUpdateHp [6, 8, 7]
        server player oppFroutMoveResult [6, {"values":[]}, {"values":[]}]
        server OPP onUpdatePower [6, 1, 1]
        server OPP onUpdateForce [6, 0, 0]
        server OPP onAlignmentInfo [6, {"values":[]}, {"members":[], "waitingTimes":[]}, {"values":[]}]
        wait 10
        # a skill that failed
        server OPP respSkill [8, 0, {"values":[]}, {"values":[]}, [], {"values":[]}, [0, 0], [0, 0]]
        wait 3
        server OPP roundEnd
        wait 2
        """;
    // Alice ends her round; the server ends the ladder battle (alice wins), then bob's hero loses his last HP to
    // fatigue at the start of his round.
    const string HeroDies = """
        touch click MainManager/EndButton
        server player roundEnd
        wait 2
        # fatigue: bob's hero loses his last HP at the start of his round
        server player onLadderBattleResult [1, 20, 1, 1, 9, 10]
        server OPP onFatigueReduce [2, 8]
        server OPP roundStart [2, 60, 0]
        server OPP onUpdateHp [-1, 0, 10]
        server OPP onUpdatePower [-1, 0, 0]
        server OPP onUpdateAp [-1, 5]
        wait 8
        """;
    // ALICE stands for alice's entity id.
    const string Rejoin = """
        # the connection drops in alice's round; the plugin logs in again, the server sends the space and the battle
        relogin
        space battle
        # a move of bob's that arrives before the battle information is dropped
        server OPP onTeamMove [2, 2, 1]
        server player respBattleInfo [{"space":{"spaceType":1,"roundNum":1,"actionAvatarID":ALICE,"redRound":10,"dec":1,"mapID":1,"musicID":1},"player1":{"avatarID":ALICE,"remainTime":40,"actionPoint":6,"soldiersInfoList":{"values":[{"id":1,"typeID":1,"posID":0,"hp":3},{"id":2,"typeID":2,"posID":1,"hp":3},{"id":3,"typeID":1,"posID":2,"hp":2}]},"barrackInfoList":{"values":[{"id":11,"typeID":1,"posID":1,"hp":3}]},"enrageList":[],"teamsInfoList":{"values":[]},"reserveList":[1,2],"equipInfo":{"equipID":0,"baozhuValue":0},"heroInfo":{"heroID":1,"heroHp":9,"heroPos":3,"heroPower":2,"heroForce":0,"heroSkill":{"buffList":[],"idList":[]}}},"player2":{"avatarID":OPP,"remainTime":0,"actionPoint":0,"soldiersInfoList":{"values":[{"id":101,"typeID":1,"posID":0,"hp":3},{"id":102,"typeID":1,"posID":1,"hp":3},{"id":103,"typeID":1,"posID":2,"hp":3}]},"barrackInfoList":{"values":[]},"enrageList":[],"teamsInfoList":{"values":[{"teamID":2,"waitingTimes":1,"members":[101,102,103]}]},"reserveList":[1,2],"equipInfo":{"equipID":0,"baozhuValue":0},"heroInfo":{"heroID":2,"heroHp":7,"heroPos":2,"heroPower":0,"heroForce":0,"heroSkill":{"buffList":[],"idList":[]}}}}, 0]
        wait 2
        """;
    // Alice lets the burner run out; bob's round is played by the server's AI, which marks its last move done.
    const string Timeouts = """
        wait 61
        server player roundEnd
        wait 2
        # bob is played by the server's AI
        set OPP AIStatus 1
        """ + "\n" + BobsRoundStart + "\n" + """
        server OPP onAlignmentInfo [-1, {"values":[{"id":101,"hp":3},{"id":102,"hp":3},{"id":103,"hp":3}]}, {"members":[{"id":101,"teamID":2},{"id":102,"teamID":2},{"id":103,"teamID":2}], "waitingTimes":[{"teamID":2,"waitingTimes":1}]}, {"values":[]}]
        wait 3
        server OPP onSoldierMove [2, 111, 1, 6]
        server OPP onUpdateAp [2, 4]
        server OPP onAlignmentInfo [2, {"values":[{"id":101,"hp":3},{"id":102,"hp":3},{"id":103,"hp":3},{"id":111,"hp":3}]}, {"members":[{"id":101,"teamID":2},{"id":102,"teamID":2},{"id":103,"teamID":2},{"id":111,"teamID":0}], "waitingTimes":[{"teamID":2,"waitingTimes":1}]}, {"values":[]}]
        wait 4
        set OPP AIStatus 2
        wait 3
        """;

    static void Perform(string lines)
    {
        // Blank lines and lines starting with "#" are skipped; every other line is one
        // Program.Perform step.
        foreach (string line in lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            Program.Perform(line.Replace("OPP", KBEngineApp.app.entities.Values.Where(e => !e.isPlayer()).Select(e => e.id).DefaultIfEmpty().Last().ToString())
                .Replace("ALICE", KBEngineApp.app.entity_id.ToString()));
    }
    /// <summary>
    /// Any n other than 1 gives Player2.
    /// </summary>
    static PlayerScript Player(int n) { return n == 1 ? MainManager.self.Player1 : MainManager.self.Player2; }
    /// <summary>
    /// Only cell calls count; other kinds of request are left out.
    /// </summary>
    static string[] Sent() { return Server.requests.Where(r => r.kind == "cellCall").Select(r => r.ToString()).ToArray(); }
    static void Battle() { Game.Start("alice"); Perform(Matched); Perform(Started); }

    // Job 1: the match's messages load BattleLand, set up both players' heroes, skills, blocks and soldiers, send
    // reqBeReady after the title; battleStart and roundStart give alice her round.
    [Fact]
    public void EnteringABattleSetsUpBothPlayersAndStartsTheRound()
    {
        Game.Start("alice");
        Perform(Matched);
        PlayerScript me = Player(1), opp = Player(2);
        Assert.Same(opp, me.oppScript);
        Assert.Equal(PlayerScript.PlayerHero.秦始皇, me.playerHero);
        Assert.Equal("G_HuHai", opp.SkillScript.GetType().Name);
        Assert.Equal(3, me.SoldiersSets.Count);
        // Soldier 2 stands at Blocks[1, 1] here, and at Blocks[1, 0] once the round has begun.
        Assert.Same(me.SoldiersSets[2], me.Blocks[1, 1].soldierScript);
        Assert.Null(me.Blocks[2, 1].soldierScript);
        Assert.Equal(SoldierScript.SoldierType.QIANG, me.SoldiersSets[2].soldierType);
        // reqBeReady has already gone out during Matched's ten-second wait.
        Assert.Contains("cellCall Avatar(" + UI.inst.player().id + ").reqBeReady()", Sent());
        Assert.Contains("TitelInfoShow_opp/Text_PlayerName: bob", Game.Show("MainManager/TitleScript"));

        Perform(Started);
        Assert.True(me.ActivePlayer);
        Assert.False(opp.ActivePlayer);
        Assert.Equal(8, me.ActionPoints);
        Assert.Same(me.SoldiersSets[2], me.Blocks[1, 0].soldierScript);
        Assert.Equal("MainManager/Text_RoundEnd: 我方回合", Game.Show("MainManager/Text_RoundEnd"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 2: each action of alice's round goes through the touch handling on the blocks to its request, with the
    // operation id raised by 2 each time; the server's answers let the round go on until the end button.
    [Fact]
    public void ARoundsActionsSendTheirRequests()
    {
        Battle();
        Perform(Round);
        // The spare button shows while the spare barrack is unused and hides once the spare
        // barrack is taken.
        Assert.True(Program.Find("Player1_View/Button_BarrackSpare").activeSelf);
        Perform(Spare);
        Assert.False(Program.Find("Player1_View/Button_BarrackSpare").activeSelf);
        Assert.Equal("Player1_View/Barrack/BlockRef0/SoldiersLibrary3(Clone)/NumberBottom/Child0: 3", Game.Show("Player1_View/Barrack"));
        // The drag without AP gives only this tip, so no request comes between reqUseBarrackSpare
        // and reqRoundEnd.
        Assert.Equal("clientapp: 机动力不足", Game.Show("clientapp"));
        Perform(EndButton);
        int id = UI.inst.player().id;
        // Each action's first argument is its operation id: 1, 3, 5 and so on up to 13.
        // reqUseBarrackSpare and reqRoundEnd carry no operation id.
        Assert.Equal(new[] { "reqBeReady()", "reqSoldierMove(1, 11, 1, 6, 1)", "reqSoldierMove(3, 13, 1, 12, 1)", "reqSoldiersWarp(5, 2, 3, 1)",
            "reqMoveHero(7, 1, 1)", "reqTeamMove(9, 1, 1, 1)", "reqStartAttack(11, 1, 5)", "reqCallForHelp(13, -1)", "reqUseBarrackSpare()", "reqRoundEnd()" },
            Sent().Select(r => r.Replace("cellCall Avatar(" + id + ").", "")));
        PlayerScript me = Player(1), opp = Player(2);
        // The third value of onUpdateHp is the other side's HP. Alice's [11, 10, 8] leaves bob
        // with 8, and bob's [6, 8, 7] leaves alice with 7.
        Assert.Equal(8, opp.HitPoint);
        // Soldier 101 had 3 HP and took 3, so it is gone.
        Assert.False(opp.SoldiersSets.ContainsKey(101));
        // typeID 2 is a QIANG, as it was for soldier 2 at the start.
        Assert.Equal(SoldierScript.SoldierType.QIANG, me.SoldiersSets[21].soldierType);
        Assert.False(me.ActivePlayer);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 3: bob's moves arrive as server messages on his Avatar and are replayed in order on Player2, each waiting
    // for its results (AP, teams, HP, order, power, force); a broken move is dropped; alice sends nothing.
    [Fact]
    public void TheOpponentsMovesAreReplayedWithTheirResults()
    {
        Battle();
        Perform(Round);
        Perform(Spare);
        Perform(EndButton);
        int sent = Server.requests.Count;
        Perform(OppRound);
        PlayerScript me = Player(1), opp = Player(2);
        // Replaying bob's moves sends nothing.
        Assert.Equal(sent, Server.requests.Count);
        Assert.Equal(7, me.HitPoint);
        // Soldier 3 took all 3 of its HP and is gone; soldier 13 took 1 and keeps 2.
        Assert.Equal((false, 2), (me.SoldiersSets.ContainsKey(3), me.SoldiersSets[13].HitPoint));
        Assert.Equal(1, opp.HeroPos1);
        // Bob's last onAlignmentInfo lists no soldiers, and his sets follow it.
        Assert.Empty(opp.SoldiersSets);
        // Every queued move was used up, including the broken one.
        Assert.Empty(opp.WD_BehaviorSequence);
        Assert.False(opp.ActivePlayer);
        Assert.Empty(EngineLoop.exceptions);
    }

    static bool Shown(string path) { return Program.Find(path).activeInHierarchy; }

    // Job 4: a hero's HP reaching 0 ends the battle: the end panel shows the win and the experience; its exit
    // button sends reqExitBattle twice and brings back the main city.
    [Fact]
    public void AHerosDeathEndsTheBattleAndTheExitLeadsBackToTheMainCity()
    {
        Battle();
        Perform(HeroDies);
        // The ladder result arrives before bob's hero reaches 0 HP, and alice is still the winner.
        Assert.Same(Player(1), MainManager.self.WinPlayer);
        Assert.True(Shown("MainManager/EndPanel"));
        Assert.True(Shown("MainManager/OppPanel/PanelHello_Win"));
        // Level 1 is the third value of the ladder result.
        Assert.Equal("MainManager/EndPanel/StatPanel/Panel_Exp/Text_LV: 等级 1", Game.Show("MainManager/EndPanel/StatPanel/Panel_Exp"));
        int sent = Sent().Length;
        Perform("touch click MainManager/EndPanel/ButtonExit\nwait 2");
        // The text after the first '.' drops "cellCall Avatar(id).", leaving just the request.
        Assert.Equal(new[] { "reqExitBattle()", "reqExitBattle()" }, Sent().Skip(sent).Select(r => r.Substring(r.IndexOf('.') + 1)));
        Assert.False(SceneManager.GetSceneByName("BattleLand").isLoaded);
        Assert.Equal("Canvas/IF_PlayerInfo/Text_PlayerName: alice", Game.Show("Canvas/IF_PlayerInfo/Text_PlayerName"));
        Assert.Equal(UI_ShowMode.SwitchedScene.A_MainCity, UI_ShowMode.self.CurScene);
        Assert.True(Shown("Canvas/IF_Parent"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Surrender asks the server once to leave; the server's results end the battle by
    // their reason: a lose shows the lose panel, a challenge the opponent left is won with a notice.
    [Fact]
    public void SurrenderAndTheServersResultsEndTheBattle()
    {
        Battle();
        Perform("click MainManager/TalkScript HeroTalk Click_SendTalk 5\ntouch click MainManager/TalkScript/SurrenderWindow/Surrender/Button_Ok");
        Assert.True(UI.inst.player().isSurrender);
        // Surrender sends reqExitBattle once, whereas the end panel's exit button sends it twice.
        Assert.Equal(1, Sent().Count(r => r.EndsWith("reqExitBattle()")));
        Perform("server player onLadderBattleResult [0, 5, 1, 2, 9, 8]\nwait 3");
        Assert.True(Shown("MainManager/OppPanel/PanelHello_Lose"));
        Assert.False(Shown("MainManager/OppPanel/PanelHello_Win"));

        // A second battle from a fresh start within the same test.
        Battle();
        Perform("server player onChallengeBattleResult [1, 3, 50]\nwait 1");
        // The notice comes first; the win panel shows only after the further wait.
        Assert.Equal("clientapp: 对手已离开", Game.Show("clientapp"));
        Perform("wait 2");
        Assert.True(Shown("MainManager/OppPanel/PanelHello_Win"));
        // The third value, 50, is the copper kept for the won challenge.
        Assert.Equal(50, UI.inst.player().fn_GetResetCopperAward1V1());
        Assert.Empty(EngineLoop.exceptions);
    }

    // Job 5: after a disconnect in alice's round, the relogin holds the battle messages back, the space rebuilds the
    // battle from the server's battle information: soldiers, barrack, teams, heroes' HP, AP, places, and alice's turn.
    [Fact]
    public void RejoiningABattleRebuildsItFromTheServersInformation()
    {
        Battle();
        Perform(Rejoin);
        PlayerScript me = Player(1), opp = Player(2);
        // Both relogin flags are down again once the battle is rebuilt.
        Assert.False(UI.inst.isReloginSetting);
        Assert.False(UI.inst.startRelogin);
        // Barrack soldier 11 counts among the soldiers, beside 1, 2 and 3.
        Assert.Equal(new[] { 1, 2, 3, 11 }, me.SoldiersSets.Keys.OrderBy(k => k));
        // Soldier 3 is the one with 2 HP in the battle information.
        Assert.Equal(2, me.Blocks[2, 0].soldierScript.HitPoint);
        Assert.Equal(2, opp.SoldiersSets[103].Team_Index);
        // HP, AP and the hero's place come straight from heroInfo and actionPoint: 9, 7, 6 and 3.
        Assert.Equal(9, me.HitPoint);
        Assert.Equal(7, opp.HitPoint);
        Assert.Equal(6, me.ActionPoints);
        Assert.Equal(3, me.HeroPos1);
        // actionAvatarID is alice, so her round goes on.
        Assert.True(me.ActivePlayer);
        // Bob's onTeamMove arrived before the battle information and was dropped, so nothing is
        // queued for him.
        Assert.Empty(opp.WD_BehaviorSequence);
        Assert.Empty(EngineLoop.exceptions);
    }

    // A round ends without the end button: alice's when the burner runs out, an AI's when the server marks its last
    // move done; then the client asks the server to end it for that Avatar.
    [Fact]
    public void TheBurnerOrTheAIsLastMoveEndsTheRound()
    {
        Battle();
        Perform(Timeouts);
        // Bob's id is taken to be the highest entity id.
        int alice = UI.inst.player().id, bob = KBEngineApp.app.entities.Keys.Max();
        // Both round ends are asked for by the client: alice's after her wait runs past the
        // round's time, and bob's on his Avatar once AIStatus turns 2.
        Assert.Equal(new[] { "cellCall Avatar(" + alice + ").reqRoundEnd()", "cellCall Avatar(" + bob + ").reqRoundEnd()" }, Sent().Where(r => r.EndsWith("reqRoundEnd()")));
        // The end button stays off during bob's round.
        Assert.False(MainManager.self.EndButton.interactable);
        Assert.Empty(EngineLoop.exceptions);
    }
}
