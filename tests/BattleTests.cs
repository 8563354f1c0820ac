using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;
using GameObject = UnityEngine.GameObject;

public class BattleTests
{
    // What the server sends when alice (hero 1) is matched with bob (hero 2): the fighters, their
    // first soldiers and soldier library, the battle space; then the first values, the start and alice's round.
    static readonly string[] Matched =
    {
        "click Canvas UI_ShowMode fn_GoBack_Tut",
        "click Canvas UI_ShowMode fn_GoBack",
        "server player onHeroInfoList [{\"values\":[{\"HeroID\":1,\"EquipID\":0,\"SoldierID1\":1,\"SoldierID2\":2,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":10,\"HeroHp\":10,\"Level\":1,\"Exp\":0,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}]}]",
        "set player heroIDB 1",
        "set player heroID 1",
        "set player inBattle 1",
        "set player spaceType 1",
        "enter Avatar bob {\"inBattle\":1,\"heroID\":2,\"heroIDB\":2,\"spaceType\":1}",
        "server player battleDataInit [1, {\"values\":[{\"id\":1,\"typeID\":1,\"posID\":0,\"hp\":3},{\"id\":2,\"typeID\":2,\"posID\":7,\"hp\":3},{\"id\":3,\"typeID\":1,\"posID\":14,\"hp\":3}]}, [1,2], 1, 1, 3]",
        "server OPP battleDataInit [0, {\"values\":[{\"id\":101,\"typeID\":1,\"posID\":0,\"hp\":3},{\"id\":102,\"typeID\":2,\"posID\":7,\"hp\":3},{\"id\":103,\"typeID\":1,\"posID\":14,\"hp\":3}]}, [1,2], 1, 1, 3]",
        "space battle",
        "wait 10",
    };
    static readonly string[] Started =
    {
        "server player onUpdateHp [-10, 10, 10]",
        "server player onUpdateAp [-10, 5]",
        "server OPP onUpdateAp [-10, 0]",
        "server player onUpdatePower [-10, 0, 0]",
        "server player battleStart",
        "wait 2",
        "server player roundStart [1, 60, 0]",
        "server player onUpdateHp [-1, 10, 10]",
        "server player onUpdatePower [-1, 0, 0]",
        "server player onUpdateAp [-1, 5]",
        "server player changeTeamWaitTimes [-1, {\"values\":[]}]",
        "server player onAlignmentInfo [-1, {\"values\":[{\"id\":1,\"hp\":3},{\"id\":2,\"hp\":3},{\"id\":3,\"hp\":3}]}, {\"members\":[{\"id\":1,\"teamID\":0},{\"id\":2,\"teamID\":0},{\"id\":3,\"teamID\":0}],\"waitingTimes\":[]}, {\"values\":[]}]",
        "wait 2",
    };

    // OPP stands for bob's entity id.
    static void Perform(params string[] lines)
    {
        foreach (string line in lines)
            Program.Perform(line.Replace("OPP", KBEngineApp.app.entities.Values.Where(e => !e.isPlayer()).Select(e => e.id).DefaultIfEmpty().Last().ToString()));
    }
    static PlayerScript Player(int n) { return GameObject.Find("Player" + n).GetComponent<PlayerScript>(); }
    static string[] Sent() { return Server.requests.Select(r => r.method).ToArray(); }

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
        Assert.Same(me.SoldiersSets[2], me.Blocks[1, 1].soldierScript);
        Assert.Equal(SoldierScript.SoldierType.QIANG, me.SoldiersSets[2].soldierType);
        Assert.Contains("reqBeReady", Sent());
        Assert.Contains("TitelInfoShow_opp/Text_PlayerName: bob", Game.Show("MainManager/TitleScript"));

        Perform(Started);
        Assert.True(me.ActivePlayer);
        Assert.False(opp.ActivePlayer);
        Assert.Equal(5, me.ActionPoints);
        Assert.Equal("MainManager/Text_RoundEnd: 我方回合", Game.Show("MainManager/Text_RoundEnd"));
        Assert.Empty(EngineLoop.exceptions);
    }
}
