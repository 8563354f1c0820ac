using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KBEngine;
using UnityEngine;
using Xunit;

// The hero skills in battle, driven as the host does; the battle's lines are BattleTests' (OPP is bob's entity id).
public class SkillsTests
{
    static string Lines(string name) { return (string)typeof(BattleTests).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue(); }
    static void Perform(string lines)
    {
        foreach (string line in lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            Program.Perform(line.Replace("OPP", KBEngineApp.app.entities.Values.Where(e => !e.isPlayer()).Select(e => e.id).DefaultIfEmpty().Last().ToString())
                .Replace("ALICE", KBEngineApp.app.entity_id.ToString()));
    }
    static PlayerScript Player(int n) { return n == 1 ? MainManager.self.Player1 : MainManager.self.Player2; }
    static string[] Sent() { return Server.requests.Where(r => r.kind == "cellCall").Select(r => r.ToString().Substring(r.ToString().IndexOf('.') + 1)).ToArray(); }

    // Alice, with hero HERO, starts her first round with two uses of her skill; front row: 1 (DAO), 2 (QIANG), 3 (DAO).
    static void Battle(int hero)
    {
        Game.Start("alice");
        Perform(Lines("Matched").Replace("set player heroID 1", "set player heroID " + hero) + "\nset player heroSkillUseRemain 2");
        Perform(Lines("Started"));
    }

    // The server's results of alice's action OID: AP, the heroes' HP, power, force, her soldiers, both fronts.
    static string Results(int oID, int oppHp, string soldiers)
    {
        string ids = string.Join(",", soldiers.Split(',').Select(s => "{\"id\":" + s + ",\"hp\":3}"));
        string members = string.Join(",", soldiers.Split(',').Select(s => "{\"id\":" + s + ",\"teamID\":0}"));
        return $$"""
            server player onUpdateAp [{{oID}}, 5]
            server player onUpdateHp [{{oID}}, 10, {{oppHp}}]
            server player onUpdatePower [{{oID}}, 0, 0]
            server player onUpdateForce [{{oID}}, 0, 0]
            server player onAlignmentInfo [{{oID}}, {"values":[{{ids}}]}, {"members":[{{members}}], "waitingTimes":[]}, {"values":[]}]
            server OPP oppFroutMoveResult [{{oID}}, {"values":[]}, {"values":[]}]
            server player oppFroutMoveResult [{{oID}}, {"values":[]}, {"values":[]}]
            """;
    }

    // The job: Zhao Gao's skill (a pick skill: hero 18, click_drag 1) changes a soldier. The button turns the pick
    // mode on, a drop on an empty block is refused, a drop on soldier 2 sends reqSkill with its side and id; the
    // server's answer puts its new soldier (41, a JIAN) in that block; the button is usable again.
    [Fact]
    public void APickSkillGoesFromTheButtonToTheServerAndBackOnTheBlocks()
    {
        Battle(18);
        PlayerScript me = Player(1);
        Assert.Equal("E_ZhaoGao", me.SkillScript.GetType().Name);
        Perform("""
            touch down Player1_View/SkillButtonScript
            touch up Player1_View/SkillButtonScript
            touch down Player1/BlockRef20
            touch up Player1/BlockRef20
            """);
        Assert.DoesNotContain(Sent(), r => r.StartsWith("reqSkill"));
        Perform("""
            touch down Player1/BlockRef01
            touch drag Player1/BlockRef01 0 0
            touch up Player1/BlockRef01
            """);
        Assert.Equal("reqSkill(1, 1, 2, 0, (1.0, 1.0), (1.0, 1.0))", Sent().Last());
        Assert.False(me.ActivePlayer);
        Perform("""server player respSkill [1, 1, {"values":[{"id":41,"typeID":3,"posID":1,"hp":3}]}, {"values":[]}, [1, 2], {"values":[]}, [-1, -1], [1, 1]]""");
        Perform(Results(1, 10, "1,41,3") + "\nwait 4");
        Assert.False(me.SoldiersSets.ContainsKey(2));
        Assert.Same(me.SoldiersSets[41], me.Blocks[1, 0].soldierScript);
        Assert.Equal(SoldierScript.SoldierType.JIAN, me.SoldiersSets[41].soldierType);
        Assert.Equal(5, me.ActionPoints);
        Assert.True(me.ActivePlayer);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Each hero id reaches its own class, set up from its HeroSkillList row: here through a rejoin's battle
    // information (heroInfo.heroID of each side): the class the row names, linked to its player and blocks, the only
    // live skill on the player, the skill's cost on the button, the power bar or the cool-down. Hero id 0 (no hero) has
    // no class: the old one is cleared and destroyed, nothing replaces it, and the battle goes on.
    [Fact]
    public void EachHeroIdGetsItsSkillClassSetUpFromItsRow()
    {
        Battle(1);
        for (int id = 1; id <= 70; id++)
        {
            Perform(Lines("Rejoin").Replace("\"heroID\":2,", "\"heroID\":" + (71 - id) + ",").Replace("\"heroID\":1,\"heroHp\":9", "\"heroID\":" + id + ",\"heroHp\":9"));
            foreach (PlayerScript p in new[] { Player(1), Player(2) })
            {
                int hero = p == Player(1) ? id : 71 - id;
                LitJson.JsonData row = JSonLoader.self.HeroSkillList[hero.ToString()];
                Assert.Equal(row["className"].ToString(), p.SkillScript.GetType().Name.Substring(2));
                Assert.Same(p, p.SkillScript.playerScript);
                Assert.Same(p.oppScript.Blocks, p.SkillScript.oppBlocks);
                Assert.Single(p.GetComponents<HeroClass.Skill_Base>(), s => s);
                Assert.Equal((int)row["power"] > 0, p.fn_IsPowerSkill());
            }
            Assert.Contains("SkillButtonScript/Child1/Child0: " + JSonLoader.self.HeroSkillList[id.ToString()]["actionCost"], Game.Show("Player1_View/SkillButtonScript"));
        }
        Perform(Lines("Rejoin").Replace("\"heroID\":2,", "\"heroID\":0,") + "\nwait 2");
        Assert.True(Player(2).SkillScript == null);
        Assert.DoesNotContain(Player(2).GetComponents<HeroClass.Skill_Base>(), s => s);
        Assert.True(Player(1).ActivePlayer);
        Assert.Empty(EngineLoop.exceptions);
    }
}
