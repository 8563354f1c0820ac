using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KBEngine;
using UnityEngine;
using Xunit;

// The hero skills in battle, driven as the host does; the battle's lines are BattleTests' (OPP is bob's entity id).
public class SkillsTests
{
    /// <summary>
    /// Reads a constant script from BattleTests; GetRawConstantValue throws for a field that is not
    /// a const, so the named field must stay a const string.
    /// </summary>
    static string Lines(string name) { return (string)typeof(BattleTests).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue(); }
    static void Perform(string lines)
    {
        // Lines are trimmed, so indented raw strings work, and blank or '#' lines are skipped. OPP
        // and ALICE are replaced line by line, so a line can name bob's entity once an earlier
        // line has created it; with no non-player entity OPP becomes 0.
        foreach (string line in lines.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
            Program.Perform(line.Replace("OPP", KBEngineApp.app.entities.Values.Where(e => !e.isPlayer()).Select(e => e.id).DefaultIfEmpty().Last().ToString())
                .Replace("ALICE", KBEngineApp.app.entity_id.ToString()));
    }
    /// <summary>
    /// Any n other than 1 gives Player2.
    /// </summary>
    static PlayerScript Player(int n) { return n == 1 ? MainManager.self.Player1 : MainManager.self.Player2; }
    /// <summary>
    /// Keeps cell calls only, cut after the first '.', e.g. "reqSkill(1, 1, 2, 0, ...)"; a call
    /// without a '.' is kept whole.
    /// </summary>
    static string[] Sent() { return Server.requests.Where(r => r.kind == "cellCall").Select(r => r.ToString().Substring(r.ToString().IndexOf('.') + 1)).ToArray(); }

    // Alice, with hero HERO, starts her first round with two uses of her skill; front row: 1 (DAO), 2 (QIANG), 3 (DAO);
    // bob has equipment OPPEQUIP.
    static void Battle(int hero, int oppEquip = 0)
    {
        Game.Start("alice");
        // Both replacements need the exact text in BattleTests.Matched; if it differs they change
        // nothing, and alice keeps hero 1 and bob no equipment. The skill uses are set before the
        // Started lines run.
        Perform(Lines("Matched").Replace("set player heroID 1", "set player heroID " + hero).Replace("\"spaceType\":1}", "\"spaceType\":1,\"equipID\":" + oppEquip + "}")
            + "\nset player heroSkillUseRemain 2");
        Perform(Lines("Started"));
    }

    // The server's results of alice's action OID: AP, the heroes' HP, power, force, her soldiers (an id, or id:team),
    // both fronts.
    static string Results(int oID, int oppHp, string soldiers)
    {
        // "1:1,2" becomes (1, team 1) and (2, team 0).
        var all = soldiers.Split(',').Select(s => s.Split(':')).Select(s => (id: s[0], team: s.Length > 1 ? s[1] : "0")).ToList();
        // Every listed soldier comes back at 3 HP.
        string ids = string.Join(",", all.Select(s => "{\"id\":" + s.id + ",\"hp\":3}"));
        string members = string.Join(",", all.Select(s => "{\"id\":" + s.id + ",\"teamID\":" + s.team + "}"));
        // Waiting times only for teams other than 0, once each: "1:1,4:1,2" gives one entry, for
        // team 1.
        string waits = string.Join(",", all.Select(s => s.team).Where(t => t != "0").Distinct().Select(t => "{\"teamID\":" + t + ",\"waitingTimes\":0}"));
        // With $$, single braces are JSON and {{...}} interpolates. Alice's hero is set to 10 HP
        // and her AP to 5.
        return $$"""
            server player onUpdateAp [{{oID}}, 5]
            server player onUpdateHp [{{oID}}, 10, {{oppHp}}]
            server player onUpdatePower [{{oID}}, 0, 0]
            server player onUpdateForce [{{oID}}, 0, 0]
            server player onAlignmentInfo [{{oID}}, {"values":[{{ids}}]}, {"members":[{{members}}], "waitingTimes":[{{waits}}]}, {"values":[]}]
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
        // The first drop is on the empty block of posID 20; BlockRefNN names the block of posID
        // NN.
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
        // Soldier 2's id is the third value.
        Assert.Equal("reqSkill(1, 1, 2, 0, (1.0, 1.0), (1.0, 1.0))", Sent().Last());
        // Alice stays inactive until the answer and its results have played out.
        Assert.False(me.ActivePlayer);
        // New soldier 41 goes to posID 1, the block soldier 2 stood on.
        Perform("""server player respSkill [1, 1, {"values":[{"id":41,"typeID":3,"posID":1,"hp":3}]}, {"values":[]}, [1, 2], {"values":[]}, [-1, -1], [1, 1]]""");
        Perform(Results(1, 10, "1,41,3") + "\nwait 4");
        Assert.False(me.SoldiersSets.ContainsKey(2));
        // posID 1 is Blocks[1, 0]; posIDs count six to a row, so posID 12 is Blocks[0, 2].
        Assert.Same(me.SoldiersSets[41], me.Blocks[1, 0].soldierScript);
        Assert.Equal(SoldierScript.SoldierType.JIAN, me.SoldiersSets[41].soldierType);
        // The AP comes from Results' onUpdateAp.
        Assert.Equal(5, me.ActionPoints);
        Assert.True(me.ActivePlayer);
        Assert.True(SkillButtonOn());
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
        // Alice takes id and bob 71 - id, so each side goes through all 70 ids and the two never
        // share one.
        for (int id = 1; id <= 70; id++)
        {
            // Bob's replacement runs first: alice's new text for hero 2 would otherwise be matched
            // by it too.
            Perform(Lines("Rejoin").Replace("\"heroID\":2,", "\"heroID\":" + (71 - id) + ",").Replace("\"heroID\":1,\"heroHp\":9", "\"heroID\":" + id + ",\"heroHp\":9"));
            foreach (PlayerScript p in new[] { Player(1), Player(2) })
            {
                int hero = p == Player(1) ? id : 71 - id;
                LitJson.JsonData row = JSonLoader.self.HeroSkillList[hero.ToString()];
                // Class names carry a two-character prefix, as "E_ZhaoGao" for the row's
                // "ZhaoGao".
                Assert.Equal(row["className"].ToString(), p.SkillScript.GetType().Name.Substring(2));
                Assert.Same(p, p.SkillScript.playerScript);
                Assert.Same(p.oppScript.Blocks, p.SkillScript.oppBlocks);
                // The predicate uses Unity's bool conversion, so a replaced component still
                // attached but destroyed is not counted.
                Assert.Single(p.GetComponents<HeroClass.Skill_Base>(), s => s);
                Assert.Equal((int)row["power"] > 0, p.fn_IsPowerSkill());
            }
            // Only alice's button is shown, so only her hero's cost is checked.
            Assert.Contains("SkillButtonScript/Child1/Child0: " + JSonLoader.self.HeroSkillList[id.ToString()]["actionCost"], Game.Show("Player1_View/SkillButtonScript"));
        }
        // Bob gets hero 0; the wait lets the destroyed component go.
        Perform(Lines("Rejoin").Replace("\"heroID\":2,", "\"heroID\":0,") + "\nwait 2");
        // Unity's == treats a destroyed component as null, which Assert.Null would not.
        Assert.True(Player(2).SkillScript == null);
        Assert.DoesNotContain(Player(2).GetComponents<HeroClass.Skill_Base>(), s => s);
        Assert.True(Player(1).ActivePlayer);
        Assert.Empty(EngineLoop.exceptions);
    }

    // Alice's field for a skill's effect, rebuilt from the server's battle information (the rejoin) with hero HERO:
    // front row 1 (DAO), 2 (QIANG), 3 (DAO, 2 HP); column team 1 of DAO 1, 4, 5 at (0,0), (0,1), (0,2); barrack 11
    // (DAO); bob: row team 2 of DAO 101, 102, 103 at (0,0), (1,0), (2,0), his hero at 2, his belt hook (equipment 1);
    // alice's round, 6 AP.
    // With BUFFS and IDS, alice's hero carries what its skill left on the field (heroInfo.heroSkill).
    static void Field(int hero, string buffs = "", string ids = "")
    {
        Battle(hero);
        // Only alice's buffList and idList are replaced: the pattern ends at the "player2" key.
        // Soldiers 4 and 5 go to posIDs 6 and 12, that is (0,1) and (0,2).
        string rejoin = Lines("Rejoin").Replace("\"buffList\":[],\"idList\":[]}}},\"player2\"", "\"buffList\":[" + buffs + "],\"idList\":[" + ids + "]}}},\"player2\"").Replace("\"heroID\":1,\"heroHp\":9", "\"heroID\":" + hero + ",\"heroHp\":9")
            .Replace("{\"id\":3,\"typeID\":1,\"posID\":2,\"hp\":2}]}", "{\"id\":3,\"typeID\":1,\"posID\":2,\"hp\":2},{\"id\":4,\"typeID\":1,\"posID\":6,\"hp\":3},{\"id\":5,\"typeID\":1,\"posID\":12,\"hp\":3}]}");
        // The last "equipID":0 in the text is taken as bob's; 11 is the length of "\"equipID\":0".
        // Without a match Remove throws.
        int equip = rejoin.LastIndexOf("\"equipID\":0");
        rejoin = rejoin.Remove(equip, 11).Insert(equip, "\"equipID\":1");
        const string noTeam = "\"teamsInfoList\":{\"values\":[]}";
        // The first empty team list is alice's; her team 1 becomes soldiers 1, 4 and 5. Without a
        // match Remove throws.
        int team = rejoin.IndexOf(noTeam);
        // Bob's entity gets equipment 1 before the rejoin lines run.
        Perform("set OPP equipID 1\n" + rejoin.Remove(team, noTeam.Length).Insert(team, "\"teamsInfoList\":{\"values\":[{\"teamID\":1,\"waitingTimes\":0,\"members\":[1,4,5]}]}"));
    }

    // What the server answers to a hero's skill (hero, soldiers, hp, idList, alice's soldiers after it), and what
    // alice's or bob's side shows after it.
    static readonly List<(int hero, string soldiers, string hp, string ids, string after, Action<PlayerScript, PlayerScript> check)> Answers = new()
    {
        // A: Zhao She, a new barrack; Ping Yuan Jun and Song Xiang Gong, soldiers from behind; Xiang Yan takes soldier 2 off.
        (35, "{\"id\":21,\"typeID\":2,\"posID\":1,\"hp\":3},{\"id\":22,\"typeID\":3,\"posID\":2,\"hp\":3}", "", "", "1:1,2,3,4:1,5:1",
            (me, opp) => Assert.Equal(22, me.Barrack.GetChild(1).GetComponent<BlockScript>().soldierScript.sID)),
        (15, "{\"id\":21,\"typeID\":2,\"posID\":3,\"hp\":3}", "", "", "1:1,2,3,4:1,5:1,21", (me, opp) => Assert.Same(me.SoldiersSets[21], me.Blocks[3, 0].soldierScript)),
        (7, "{\"id\":21,\"typeID\":2,\"posID\":4,\"hp\":3}", "", "", "1:1,2,3,4:1,5:1,21", (me, opp) => Assert.Same(me.SoldiersSets[21], me.Blocks[4, 0].soldierScript)),
        // Mi Yue's buff on her hero.
        (70, "", "", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.BufferCount)),
        (39, "", "", "2", "1:1,3,4:1,5:1", (me, opp) => Assert.False(me.SoldiersSets.ContainsKey(2))),
        // B: Qi Huan Gong breaks team 1 (its soldiers' HP), Wu Zi Xu swaps two soldiers, Sun Bin two blocks, Pang Juan two of bob's;
        // Gui Gu Zi swaps a soldier with bob's; Wei Ran moves soldiers; Sun Wu moves team 1 and others; Wu Qi moves bob's team.
        (4, "", "{\"id\":1,\"hp\":2},{\"id\":4,\"hp\":2},{\"id\":5,\"hp\":0}", "1", "1,2,3,4", (me, opp) => Assert.Equal(0, me.SoldiersSets[4].Team_Index)),
        (23, "", "", "2,3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[2], me.Blocks[2, 0].soldierScript)),
        (33, "", "", "1,3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[2], me.Blocks[3, 0].soldierScript)),
        (34, "", "", "0,3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(opp.SoldiersSets[101], opp.Blocks[3, 0].soldierScript)),
        (62, "", "", "2,102", "1:1,3,4:1,5:1,102", (me, opp) => Assert.Same(opp, opp.SoldiersSets[2].playerScript)),
        (29, "{\"id\":2,\"posID\":3},{\"id\":3,\"posID\":4}", "", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[3], me.Blocks[4, 0].soldierScript)),
        (31, "{\"id\":2,\"posID\":3}", "", "1,1,2,0", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[4], me.Blocks[1, 1].soldierScript)),
        // Si Ma Cuo makes soldier 2 one of team 1 (a copy of its soldiers).
        (37, "", "{\"id\":1,\"hp\":3},{\"id\":4,\"hp\":3},{\"id\":5,\"hp\":3},{\"id\":2,\"hp\":3}", "1", "1:1,2:1,3,4:1,5:1", (me, opp) => Assert.Equal((SoldierScript.SoldierType.DAO, 1), (me.SoldiersSets[2].soldierType, me.SoldiersSets[2].Team_Index))),
        (32, "", "", "2,6", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(opp.SoldiersSets[102], opp.Blocks[1, 1].soldierScript)),
        // C: Qin Mu Gong and Yue Yi heal team 1 and set its wait; Xin Ling Jun's buff on his hero; Lian Po pays with his own HP;
        // Meng Tian sets bob's team's wait; Mo Zi's peace on soldiers of both sides; Zhuang Zi's heart on the hero.
        (8, "", "{\"id\":1,\"hp\":4},{\"id\":4,\"hp\":4},{\"id\":5,\"hp\":4}", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(2, me.SoldiersSets[4].Team_ReadyTime)),
        (40, "", "{\"id\":1,\"hp\":4},{\"id\":4,\"hp\":4},{\"id\":5,\"hp\":4}", "1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[5].Team_ReadyTime)),
        (13, "", "", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.BufferCount)),
        (43, "", "", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(10, me.HitPoint)),
        (49, "", "", "2,3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(3, opp.SoldiersSets[103].Team_ReadyTime)),
        (55, "{\"id\":2},{\"id\":101}", "", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[101].BufferCount)),
        (60, "", "", "0,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.True(me.skl_GetSetHeroXC)),
        // D: Wu Ling Wang's bows for team 1; Gou Jian's wait on soldier 2; Shang Yang's HP on both sides; Meng Ao's and
        // Meng Wu's power up and down; Bo Le's horses; Lu Ban's wood; Kong Zi's kindness on bob's team; Meng Zi's bond of
        // alice's team 1 with her team 3;
        // Lao Zi hides team 1; Meng Jiang Nv silences bob's soldiers.
        (10, "", "", "1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[1].BufferCount)),
        (12, "", "", "2,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(2, me.SoldiersSets[2].skl_GetSet_WXCD)),
        (21, "", "{\"id\":2,\"hp\":1},{\"id\":102,\"hp\":1}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].HitPoint)),
        (47, "", "{\"id\":2,\"hp\":5}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].BufferCount)),
        (48, "", "{\"id\":102,\"hp\":2}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (52, "", "", "1,1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(3, me.SoldiersSets[5].Ma_JumpGap)),
        (53, "", "", "1,1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[4].BufferCount)),
        (56, "", "", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.True(opp.SoldiersSets[101].bf_Using_RenDe)),
        (57, "", "", "1,3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(3, me.SoldiersSets[5].skl_GetSetYiJieTeam)),
        (59, "", "", "1,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[1].BufferCount)),
        (67, "", "", "101,102", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(SoldierScript.SoldierType.NORMAL, opp.SoldiersSets[102].soldierType)),
        // E: new soldiers for old ones: Chu Zhuang Wang's roar on team 1; Guan Zhong, Zhang Yi, Gong Sun Yan, Han Fei change
        // soldier 2, Zhao Kuo soldiers 2 and 3, Dong Shi soldier 2 after soldier 3; Su Qin puts new ones where the server
        // says; Li Si changes bob's soldier 102.
        (6, "", "", "1,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[4].BufferCount)),
        (22, "{\"id\":42,\"typeID\":4,\"posID\":1,\"hp\":3}", "", "2", "1:1,42,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[42], me.Blocks[1, 0].soldierScript)),
        (25, "{\"id\":42,\"typeID\":4,\"posID\":1,\"hp\":3}", "", "2", "1:1,42,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[42], me.Blocks[1, 0].soldierScript)),
        (27, "{\"id\":42,\"typeID\":4,\"posID\":1,\"hp\":3}", "", "2", "1:1,42,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[42], me.Blocks[1, 0].soldierScript)),
        (61, "{\"id\":42,\"typeID\":4,\"posID\":1,\"hp\":3}", "", "2", "1:1,42,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[42], me.Blocks[1, 0].soldierScript)),
        (36, "{\"id\":42,\"typeID\":4,\"posID\":1,\"hp\":3},{\"id\":43,\"typeID\":4,\"posID\":2,\"hp\":3}", "", "2,3", "1:1,42,43,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[43], me.Blocks[2, 0].soldierScript)),
        (66, "{\"id\":42,\"typeID\":1,\"posID\":1,\"hp\":3}", "", "2,3", "1:1,42,3,4:1,5:1", (me, opp) => Assert.False(me.SoldiersSets.ContainsKey(2))),
        (26, "{\"id\":42,\"typeID\":2,\"posID\":3,\"hp\":3}", "", "2", "1:1,42,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[42], me.Blocks[3, 0].soldierScript)),
        (19, "{\"id\":142,\"typeID\":2,\"posID\":1,\"hp\":3}", "", "102,1,0", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(SoldierScript.SoldierType.QIANG, opp.SoldiersSets[142].soldierType)),
        // F: Qin Shi Huang's light hits soldiers of both sides; Wei Yi Gong's crane carries soldier 2 into bob's hero;
        // Xian Zhen makes bob's team attack alice's hero; Bai Qi's slaughter.
        (1, "", "{\"id\":2,\"hp\":1},{\"id\":101,\"hp\":0}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.False(opp.SoldiersSets.ContainsKey(101))),
        (9, "", "", "2,3,3", "1:1,3,4:1,5:1", (me, opp) => Assert.False(me.SoldiersSets.ContainsKey(2))),
        (38, "", "{\"id\":101,\"hp\":2}", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.False(opp.SoldiersSets.ContainsKey(101))),
        (41, "", "", "3", "1:1,2,3,4:1,5:1", (me, opp) => Assert.True(me.UsingRenTu)),
        // Zhou You Wang's beacon: a new column team 3.
        (3, "{\"id\":44,\"typeID\":1,\"posID\":3,\"hp\":3},{\"id\":45,\"typeID\":1,\"posID\":9,\"hp\":3},{\"id\":46,\"typeID\":1,\"posID\":15,\"hp\":3}", "", "3", "1:1,2,3,4:1,5:1,44:3,45:3,46:3", (me, opp) => Assert.Equal(3, me.SoldiersSets[46].Team_Index)),
        // G: Hu Hai's and Qu Yuan's HP on alice's soldiers, Chun Shen Jun's on team 1 and others; Li Mu's care for team 1;
        // Bian Que's medicine; Li Ji moves soldier 2.
        (2, "", "{\"id\":2,\"hp\":1}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].HitPoint)),
        (64, "", "{\"id\":3,\"hp\":3}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(3, me.SoldiersSets[3].HitPoint)),
        (16, "", "{\"id\":1,\"hp\":3},{\"id\":4,\"hp\":3},{\"id\":5,\"hp\":3},{\"id\":2,\"hp\":1}", "1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal((1, 1), (me.SoldiersSets[4].BufferCount, me.SoldiersSets[2].HitPoint))),
        (42, "", "", "1,1,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[5].BufferCount)),
        (54, "", "{\"id\":2,\"hp\":3}", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].BufferCount)),
        (68, "{\"id\":2,\"posID\":4}", "", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[2], me.Blocks[4, 0].soldierScript)),
        // H: Jin Wen Gong moves alice's hero, Wang Jian bob's, Xun Zi both; Chen Zhen's flag on bob's field; Wang Li seals
        // bob's skill, Wang Ben binds his hero; Meng Yi, Xi Shi and Xia Ji on bob's soldiers.
        (5, "", "", "1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(4, me.HeroPos1)),
        (44, "", "", "1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(3, opp.HeroPos1)),
        (58, "", "", "-1,1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal((4, 1), (me.HeroPos1, opp.HeroPos1))),
        (28, "", "", "1,9,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(SoldierScript.SoldierType.FLAG, opp.slfBlocks[9].soldierScript.soldierType)),
        (46, "", "", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.BufferCount)),
        (45, "", "", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.BufferCount)),
        (50, "", "", "2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[103].BufferCount)),
        (65, "", "", "101,102", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (69, "", "", "102,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        // I: Meng Chang Jun's hole, its rounds; Lv Bu Wei takes bob's belt hook; Tian Dan's fire on bob's block 8; Zou Yan's
        // two snares on the battle line.
        (14, "", "", "105,2,1", "1:1,2,3,4:1,5:1", (me, opp) => Assert.False(me.SkillScript.fn_isButtonabel_Special())),
        (20, "", "", "0,0", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(PlayerScript.PlayerEquip.琥珀带钩, me.playerEquip2)),
        (30, "", "", "8", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "FireChain(Clone)"))),
        (63, "", "", "1,2,3,3,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal((1, 1), (MainManager.self.BattleLine.GetChild(1).childCount, me.BattleLine.GetChild(2).childCount))),
        // J: Fu Chai takes bob's 102 into alice's barrack; Guo Kai takes its HP; Fan Li sends soldier 2 to bob's field as a
        // traitor; Jing Ke's soldier 2 dies striking bob's 102 (a team's soldier at 0 HP stays, grayed).
        (11, "", "", "102,2", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Same(me.SoldiersSets[102], me.Barrack.GetChild(1).GetComponent<BlockScript>().soldierScript)),
        (17, "", "{\"id\":102,\"hp\":0}", "", "1:1,2,3,4:1,5:1", (me, opp) => Assert.Equal(0, opp.SoldiersSets[102].HitPoint)),
        (24, "", "", "1,2,9,0", "1:1,3,4:1,5:1", (me, opp) => Assert.True(opp.SoldiersSets[2].GetSet_TRAITOR)),
        (51, "", "{\"id\":102,\"hp\":0}", "2", "1:1,3,4:1,5:1", (me, opp) => Assert.Equal((false, 0), (me.SoldiersSets.ContainsKey(2), opp.SoldiersSets[102].HitPoint))),
    };

    // The fights a skill's answer carries (ATTACK_SOLDIERS_LIST), as onStartAttack's.
    static readonly Dictionary<int, string> Fights = new()
    {
        [9] = "{\"mySoldierID\":2,\"oppSoldierID\":0,\"myHpDec\":3,\"oppHpDec\":1,\"extend\":0,\"posY\":6}",
        [38] = "{\"mySoldierID\":101,\"oppSoldierID\":0,\"myHpDec\":3,\"oppHpDec\":1,\"extend\":0,\"posY\":6},{\"mySoldierID\":102,\"oppSoldierID\":0,\"myHpDec\":3,\"oppHpDec\":1,\"extend\":0,\"posY\":6}",
    };

    /// <summary>
    /// Each hero id should appear once in Answers, as the test takes the first entry for it.
    /// </summary>
    public static IEnumerable<object[]> Heroes() { return Answers.Select(a => new object[] { a.hero }); }

    // A hero's skill played out on the blocks, soldiers and heroes the server's answer names, then the results synced.
    [Theory]
    [MemberData(nameof(Heroes))]
    public void ASkillsEffectFollowsTheServersAnswer(int hero)
    {
        UseSkill(hero);
        var a = Answers.First(x => x.hero == hero);
        Assert.Empty(EngineLoop.exceptions);
        // Checks run after the results and the waits, on the final state.
        a.check(Player(1), Player(2));
        Assert.True(Player(1).ActivePlayer);
        // The title shows the name of the hero's PlayerHero value.
        Assert.Equal(((PlayerScript.PlayerHero)hero).ToString(), Program.Find("MainManager/TitleScript/TitelInfoShow_me/Img_HeroName/Text_HeroName").GetComponent<UnityEngine.UI.Text>().text);
    }

    // Alice's skill (hero HERO, operation 1) as the server answers it on the rebuilt field.
    static void UseSkill(int hero)
    {
        var a = Answers.First(x => x.hero == hero);
        Field(hero);
        // Operation 1; bob's hero ends at 7 HP. A hero with no entry in Fights gets null, which
        // interpolates as nothing and leaves the fight list empty.
        Perform($$"""
            server player respSkill [1, 1, {"values":[{{a.soldiers}}]}, {"values":[{{a.hp}}]}, [{{a.ids}}], {"values":[{{Fights.GetValueOrDefault(hero)}}]}, [-1, -1], [-1, -1]]
            """ + "\n" + Results(1, 7, a.after) + "\nwait 6");
    }

    // The round hooks: Mi Yue's buff lasts until the end of alice's round; Xin Ling Jun's until the start of her next
    // one (after bob's round), which also takes back its action point; Zhao She's free skill costs again then.
    [Fact]
    public void SkillsEndAtTheirRoundsEndOrNextStart()
    {
        UseSkill(70);
        Assert.Equal(1, Player(1).BufferCount);
        // Mi Yue's buff ends when alice ends her round.
        Perform(Lines("EndButton"));
        Assert.Equal(0, Player(1).BufferCount);

        foreach (int hero in new[] { 13, 35 })
        {
            UseSkill(hero);
            // Zhao She (35) leaves no buff; Xin Ling Jun (13) keeps his past her round's end.
            Assert.Equal(hero == 13 ? 1 : 0, Player(1).BufferCount);
            // Only the part of Started from alice's roundStart is replayed, so the battle is not
            // set up again; without that text IndexOf gives -1 and Substring throws.
            Perform(Lines("EndButton") + "\n" + Lines("BobsRoundStart") + "\nwait 3\nserver OPP roundEnd\nwait 2\n" + Lines("Started").Substring(Lines("Started").IndexOf("server player roundStart")));
            Assert.Equal(0, Player(1).BufferCount);
            // At the next round's start the button shows the cost again.
            Assert.Contains("SkillButtonScript/Child1/Child0: " + JSonLoader.self.HeroSkillList[hero.ToString()]["actionCost"], Game.Show("Player1_View/SkillButtonScript"));
            Assert.True(Player(1).ActivePlayer);
        }
        Assert.Empty(EngineLoop.exceptions);
    }

    // Bob's skill (Hu Hai, hero 2) in his round: his respSkill waits in his behaviour queue, the hand shows the drag
    // between the blocks the answer names, his soldier 102 takes its new HP; alice sends nothing.
    [Fact]
    public void TheOpponentsSkillIsReplayedOnHisSide()
    {
        Battle(1);
        // Bob's round starts only after alice ends hers.
        Perform(Lines("EndButton") + "\n" + Lines("BobsRoundStart"));
        int sent = Server.requests.Count;
        // respSkill's last two pairs name the blocks the hand drags between.
        Perform("""
            server OPP onAlignmentInfo [-1, {"values":[{"id":101,"hp":3},{"id":102,"hp":3},{"id":103,"hp":3}]}, {"members":[{"id":101,"teamID":2},{"id":102,"teamID":2},{"id":103,"teamID":2}], "waitingTimes":[{"teamID":2,"waitingTimes":1}]}, {"values":[]}]
            wait 3
            server OPP respSkill [2, 1, {"values":[]}, {"values":[{"id":102,"hp":1}]}, [], {"values":[]}, [1, 1], [7, 1]]
            server OPP onUpdateAp [2, 3]
            server OPP onUpdateHp [2, 8, 10]
            server OPP onUpdatePower [2, 0, 0]
            server OPP onUpdateForce [2, 0, 0]
            wait 8
            """);
        Assert.Equal(1, Player(2).SoldiersSets[102].HitPoint);
        Assert.Equal(3, Player(2).ActionPoints);
        // The queue is empty once the wait has let bob's respSkill play out.
        Assert.Empty(Player(2).WD_BehaviorSequence);
        // Alice sends nothing during bob's replay.
        Assert.Equal(sent, Server.requests.Count);
        Assert.Empty(EngineLoop.exceptions);
    }

    public static IEnumerable<object[]> ClickHeroes()
    {
        // Hero table rows by id; click_drag 0 marks click skills, any other value pick skills.
        LitJson.JsonData rows = LitJson.JsonMapper.ToObject(Resources.Load("Datas/d_hero.py.datas").ToString());
        return Enumerable.Range(1, 70).Where(id => (int)rows[id.ToString()]["click_drag"] == 0).Select(id => new object[] { id });
    }

    // A click skill (click_drag 0) is asked of the server by a click on its button, with what the class packs (bob has
    // his belt hook: Lv Bu Wei takes equipment).
    [Theory]
    [MemberData(nameof(ClickHeroes))]
    public void AClickSkillIsAskedOfTheServerByItsButton(int hero)
    {
        // Bob gets equipment 1 so that Lv Bu Wei's condition is met.
        Battle(hero, 1);
        Perform("touch click Player1_View/SkillButtonScript");
        // Only the operation number is fixed; the rest is what each class packs.
        Assert.StartsWith("reqSkill(1, ", Sent().Last());
        Assert.Empty(EngineLoop.exceptions);
    }

    static bool SkillButtonOn() { return Program.Find("Player1_View/SkillButtonScript").GetComponent<UnityEngine.UI.Button>().interactable; }

    // The skill's button at the start of alice's round: Qi Huan Gong's power bar (power 8) is on only when full (here
    // after a rejoin with 8 power); Qin Shi Huang's cool-down (2 rounds from the server) keeps it off; Lv Bu Wei's own
    // condition keeps it off while bob has no equipment, and a click then sends nothing.
    [Fact]
    public void ASkillsButtonFollowsItsPowerItsCoolDownAndItsCondition()
    {
        Battle(4);
        Assert.False(SkillButtonOn());
        // Rejoin with hero 4 at 8 power, enough to fill its bar.
        Perform(Lines("Rejoin").Replace("\"heroID\":1,\"heroHp\":9,\"heroPos\":3,\"heroPower\":2", "\"heroID\":4,\"heroHp\":9,\"heroPos\":3,\"heroPower\":8"));
        Assert.True(SkillButtonOn());

        Game.Start("alice");
        // A fresh battle; the cool-down is set before Started, so the round begins with it.
        Perform(Lines("Matched") + "\nset player heroSkillUseRemain 2\nset player skillCoolDown 2\n" + Lines("Started"));
        Assert.False(SkillButtonOn());

        // Bob has no equipment here.
        Battle(20);
        Assert.False(SkillButtonOn());
        Perform("touch click Player1_View/SkillButtonScript");
        Assert.DoesNotContain(Sent(), r => r.StartsWith("reqSkill"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // What a rejoin's battle information says a hero's skill left on the field (hero, buffList as [x, y] pairs, idList),
    // and how the field shows it again.
    static readonly List<(int hero, string buffs, string ids, Action<PlayerScript, PlayerScript> check)> Left = new()
    {
        (3, "", "2", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].BufferCount)),
        (6, "[1,2]", "", (me, opp) => Assert.Equal(1, me.SoldiersSets[1].BufferCount)),
        (10, "", "1", (me, opp) => Assert.Equal(1, me.SoldiersSets[4].BufferCount)),
        (12, "[2,2]", "", (me, opp) => Assert.Equal(2, me.SoldiersSets[2].skl_GetSet_WXCD)),
        (13, "", "1", (me, opp) => Assert.Equal(1, me.BufferCount)),
        (14, "", "3,2,0,110,2,0", (me, opp) => Assert.False(me.SkillScript.fn_isButtonabel_Special())),
        (19, "[102,2]", "", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (20, "", "1", (me, opp) => Assert.Equal(PlayerScript.PlayerEquip.琥珀带钩, me.playerEquip2)),
        (24, "", "102", (me, opp) => Assert.True(opp.SoldiersSets[102].GetSet_TRAITOR)),
        (28, "[9,2]", "", (me, opp) => Assert.Equal(SoldierScript.SoldierType.FLAG, opp.slfBlocks[9].soldierScript.soldierType)),
        (30, "", "8", (me, opp) => Assert.Equal(1, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "FireChain(Clone)"))),
        (41, "", "3", (me, opp) => Assert.True(me.UsingRenTu)),
        (42, "[1,2],[101,2]", "", (me, opp) => Assert.Equal((1, 1), (me.SoldiersSets[1].BufferCount, opp.SoldiersSets[101].BufferCount))),
        (45, "", "2", (me, opp) => Assert.Equal(1, opp.BufferCount)),
        (46, "", "2", (me, opp) => Assert.Equal(1, opp.BufferCount)),
        (47, "", "2", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].BufferCount)),
        (48, "", "102", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (50, "", "103", (me, opp) => Assert.Equal(1, opp.SoldiersSets[103].BufferCount)),
        (53, "", "4", (me, opp) => Assert.Equal(1, me.SoldiersSets[4].BufferCount)),
        (54, "[2,2]", "", (me, opp) => Assert.Equal(1, me.SoldiersSets[2].BufferCount)),
        (55, "[2,0],[101,0]", "2", (me, opp) => Assert.Equal((1, 1), (me.SoldiersSets[2].BufferCount, opp.SoldiersSets[101].BufferCount))),
        (56, "", "101", (me, opp) => Assert.True(opp.SoldiersSets[101].bf_Using_RenDe)),
        (59, "[1,2]", "", (me, opp) => Assert.Equal(1, me.SoldiersSets[1].BufferCount)),
        (60, "[0,2]", "", (me, opp) => Assert.True(me.skl_GetSetHeroXC)),
        (63, "", "1,1,3,2,0,2,3,2", (me, opp) => Assert.Equal((1, 1), (me.BattleLine.GetChild(1).childCount, me.BattleLine.GetChild(2).childCount))),
        (65, "[102,1]", "", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (67, "", "102", (me, opp) => Assert.Equal(SoldierScript.SoldierType.NORMAL, opp.SoldiersSets[102].soldierType)),
        (69, "[102,2]", "", (me, opp) => Assert.Equal(1, opp.SoldiersSets[102].BufferCount)),
        (70, "", "2", (me, opp) => Assert.Equal((1, BlockScript.DisplayState.LOCK), (me.BufferCount, opp.Barrack.GetChild(1).GetComponent<BlockScript>().displayState))),
    };

    public static IEnumerable<object[]> Rejoining() { return Left.Select(a => new object[] { a.hero }); }

    // The relogin hook: a rejoin rebuilds what the hero's skill left (buffs, flags, fires, snares, seals, taken
    // equipment) from the battle information.
    [Theory]
    [MemberData(nameof(Rejoining))]
    public void ARejoinRestoresWhatASkillLeft(int hero)
    {
        var a = Left.First(x => x.hero == hero);
        Field(hero, a.buffs, a.ids);
        Assert.Empty(EngineLoop.exceptions);
        a.check(Player(1), Player(2));
    }

    // The server's later word on a skill (hero, skillID 2 or 3, soldiers, hp, idList: fn_SkillOut_More), on the field
    // a rejoin left it, or after the skill itself where the hero has no relogin hook, and what the field shows after
    // it: mostly a buff that ends.
    static readonly List<(int hero, int skill, string soldiers, string hp, string ids, Action<PlayerScript, PlayerScript> check)> Later = new()
    {
        (3, 2, "", "", "4", (me, opp) => Assert.False(me.SoldiersSets.ContainsKey(4))),
        (6, 2, "{\"id\":51,\"typeID\":2,\"posID\":0,\"hp\":3},{\"id\":54,\"typeID\":2,\"posID\":6,\"hp\":3},{\"id\":55,\"typeID\":2,\"posID\":12,\"hp\":3}", "", "1,0",
            (me, opp) => Assert.Equal((false, 1), (me.SoldiersSets.ContainsKey(4), me.SoldiersSets[55].Team_Index))),
        (12, 3, "", "", "2", (me, opp) => Assert.Equal((0, 0), (me.SoldiersSets[2].skl_GetSet_WXCD, me.SoldiersSets[2].BufferCount))),
        (28, 2, "", "", "9", (me, opp) => Assert.True(opp.slfBlocks[9].soldierScript == null)),
        (30, 3, "", "", "0,8", (me, opp) => Assert.Equal(0, UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "FireChain(Clone)"))),
        (41, 3, "", "", "2", (me, opp) => Assert.Equal(2, me.LastPower)),
        (42, 2, "", "{\"id\":1,\"hp\":2}", "1", (me, opp) => Assert.Equal(2, me.SoldiersSets[1].HitPoint)),
        (45, 2, "", "", "", (me, opp) => Assert.Equal(0, opp.BufferCount)),
        (46, 2, "", "", "", (me, opp) => Assert.Equal(0, opp.BufferCount)),
        (47, 2, "", "{\"id\":2,\"hp\":3}", "", (me, opp) => Assert.Equal(0, me.SoldiersSets[2].BufferCount)),
        (48, 2, "", "{\"id\":102,\"hp\":3}", "", (me, opp) => Assert.Equal(0, opp.SoldiersSets[102].BufferCount)),
        (56, 2, "", "", "2", (me, opp) => Assert.Equal((false, 0), (opp.SoldiersSets[101].bf_Using_RenDe, opp.SoldiersSets[101].BufferCount))),
        (59, 3, "", "", "1", (me, opp) => Assert.Equal(0, me.SoldiersSets[1].BufferCount)),
        (57, 2, "", "", "1,0", (me, opp) => Assert.Equal(0, me.SoldiersSets[5].skl_GetSetYiJieTeam)),
        (60, 2, "", "", "0,1", (me, opp) => Assert.Equal((false, 0), (me.skl_GetSetHeroXC, me.BufferCount))),
        (65, 2, "", "", "102", (me, opp) => Assert.Equal(0, opp.SoldiersSets[102].BufferCount)),
        (69, 2, "", "", "102", (me, opp) => Assert.Equal(0, opp.SoldiersSets[102].BufferCount)),
        (70, 3, "", "", "", (me, opp) => Assert.Equal((0, BlockScript.DisplayState.NORMAL), (me.BufferCount, opp.Barrack.GetChild(1).GetComponent<BlockScript>().displayState))),
    };

    public static IEnumerable<object[]> Ending() { return Later.Select(a => new object[] { a.hero }); }

    // skillID > 1 goes to fn_SkillOut_More: the flag falls, the fire goes out, the seal, the bind, the charm, the hidden
    // team, the locked barrack end; Zhou You Wang's beacon soldiers leave, Chu Zhuang Wang's team is rebuilt.
    [Theory]
    [MemberData(nameof(Ending))]
    public void ASkillsLaterWordEndsWhatItLeft(int hero)
    {
        var a = Later.First(x => x.hero == hero);
        // FirstOrDefault on value tuples gives hero 0 when none matches; no Later entry has hero
        // 0, so the comparison tells whether the hero has a Left entry.
        var left = Left.FirstOrDefault(x => x.hero == hero);
        if (left.hero == hero)
            Field(hero, left.buffs, left.ids);
        else
            UseSkill(hero);
        // Operation 2; the soldiers after it are the field's own, unchanged.
        Perform($$"""
            server player respSkill [2, {{a.skill}}, {"values":[{{a.soldiers}}]}, {"values":[{{a.hp}}]}, [{{a.ids}}], {"values":[]}, [-1, -1], [-1, -1]]
            """ + "\n" + Results(2, 7, "1:1,2,3,4:1,5:1") + "\nwait 4");
        Assert.Empty(EngineLoop.exceptions);
        a.check(Player(1), Player(2));
    }

    // The after-attack hook: Bian Que's medicine on soldier 4 of team 1; in the team's attack (soldier 1 kills 101 and
    // dies on bob's hero) the server says the medicine saves soldier 4 at 2 HP (skillID 2: kept until the attack is
    // over); after the attack the hook sets its HP (the medicine's buff stays, its rounds gone: used).
    [Fact]
    public void AMedicineTakesEffectAfterTheAttack()
    {
        Field(54);
        // Operation 901 lays the medicine on soldier 4.
        Perform("""
            server player respSkill [901, 1, {"values":[]}, {"values":[{"id":4,"hp":3}]}, [2], {"values":[]}, [-1, -1], [-1, -1]]
            """ + "\n" + Results(901, 7, "1:1,2,3,4:1,5:1") + "\nwait 6");
        Assert.Equal(1, Player(1).SoldiersSets[4].BufferCount);
        // Soldier 1 at posID 0 attacks towards bob's block of posID 5.
        Perform("touch down Player1/BlockRef00\ntouch drag Player2/BlockRef05 0 0\ntouch up Player2/BlockRef05");
        string attack = Sent().Last();
        Assert.StartsWith("reqStartAttack(", attack);
        // "reqStartAttack(" is 15 characters, so "reqStartAttack(3, ..." gives 3.
        int oID = int.Parse(attack.Substring(15, attack.IndexOf(',') - 15));
        Perform($$"""
            server player respSkill [{{oID}}, 2, {"values":[]}, {"values":[{"id":4,"hp":2}]}, [], {"values":[]}, [-1, -1], [-1, -1]]
            server player onStartAttack [{{oID}}, 1, 0, 5, {"values":[{"mySoldierID":1,"oppSoldierID":101,"myHpDec":0,"oppHpDec":3,"extend":0,"posY":0},{"mySoldierID":1,"oppSoldierID":0,"myHpDec":3,"oppHpDec":2,"extend":0,"posY":6}]}]
            server player onUpdateHp [{{oID}}, 9, 7]
            server OPP oppFroutMoveResult [{{oID}}, {"values":[]}, {"values":[]}]
            server player onUpdatePower [{{oID}}, 1, 0]
            server player onUpdateForce [{{oID}}, 0, 0]
            """ + "\n" + Results(oID, 7, "2,3,4,5").Split('\n')[4] + $$"""

            server player onUpdateAp [{{oID}}, 4]
            wait 8
            """);
        Assert.Empty(EngineLoop.exceptions);
        // The HP comes from the hook; the buff stays on.
        Assert.Equal((2, 1), (Player(1).SoldiersSets[4].HitPoint, Player(1).SoldiersSets[4].BufferCount));
    }

    public static IEnumerable<object[]> PickHeroes()
    {
        LitJson.JsonData rows = LitJson.JsonMapper.ToObject(Resources.Load("Datas/d_hero.py.datas").ToString());
        // The complement of ClickHeroes: every id with a non-zero click_drag.
        return Enumerable.Range(1, 70).Where(id => (int)rows[id.ToString()]["click_drag"] != 0).Select(id => new object[] { id });
    }

    // A pick skill's mode: the button turns it on (fn_SkillMode_Reset shows the targets), a finger goes down on soldier
    // 2 and up on bob's soldier 101 (PickDown, Drag, isSkillUseable); Zou Yan's and Meng Chang Jun's picks on the battle
    // line's blocks 1 and 4 (his third on bob's soldier 101) send them; if nothing was sent, the button turns the mode off.
    [Theory]
    [MemberData(nameof(PickHeroes))]
    public void APickSkillsModeTakesAFingerAndTheButtonTurnsItOff(int hero)
    {
        // Bob gets equipment 1, as in the click test.
        Battle(hero, 1);
        // From soldier 2 at posID 1 to bob's soldier 101 at posID 0.
        Perform("""
            touch down Player1_View/SkillButtonScript
            touch up Player1_View/SkillButtonScript
            touch down Player1/BlockRef01
            touch drag Player2/BlockRef00 0 0
            touch up Player2/BlockRef00
            """);
        if (hero == 14 || hero == 63)
        {
            // Hero 14 takes all three picks, hero 63 the first two.
            foreach (string block in new[] { "MainManager/BattleLine/BattleLineBlock01", "MainManager/BattleLine/BattleLineBlock04", "Player2/BlockRef00" }.Take(hero == 14 ? 3 : 2))
                Perform("touch down " + block + "\ntouch up " + block);
            Assert.Equal(hero == 14 ? "reqSkill(1, 1, 4, 200, (0.0, 2.0), (0.0, 2.0))" : "reqSkill(1, 1, 4, 0, (4.0, 0.0), (4.0, 0.0))", Sent().Last());
        }
        // If nothing was sent, the same button must turn the mode off without an exception;
        // Sent().Last() throws if no cell call has been sent at all.
        if (!Sent().Last().StartsWith("reqSkill"))
            Perform("touch down Player1_View/SkillButtonScript\ntouch up Player1_View/SkillButtonScript");
        Assert.Empty(EngineLoop.exceptions);
    }

    // A pick skill's target is the block the finger is released on: its soldier (Xiang Yan, Guan Zhong, Han Fei: a
    // single soldier), alice's team (Si Ma Cuo: a team with a soldier of its kind at its end) or bob's (Meng Jiang Nv),
    // not the pressed block's. The field from a rejoin: alice's column team 1 (DAO 1, 4, 5) with DAO 6 behind it, 2
    // (QIANG), 3 (DAO), row team 2 (DAO 7, 8, 9) beside 3; bob's row team 2 (101, 102, 103) and column team 1 (QIANG
    // 104, 105, 106) in his column 5. The finger goes from soldier 3 to soldier 2, from team 1 to team 2.
    [Theory]
    [InlineData(39, "Player1/BlockRef02", "Player1/BlockRef01")]
    [InlineData(22, "Player1/BlockRef02", "Player1/BlockRef01")]
    [InlineData(61, "Player1/BlockRef02", "Player1/BlockRef01")]
    [InlineData(37, "Player1/BlockRef06", "Player1/BlockRef04")]
    [InlineData(67, "Player2/BlockRef05", "Player2/BlockRef01")]
    public void APickSkillTakesTheBlockTheFingerIsReleasedOn(int hero, string down, string up)
    {
        // Each entry starts with a comma so it can follow an existing one: Soldiers(1, (4, 6))
        // gives ,{"id":4,"typeID":1,"posID":6,"hp":3}.
        static string Soldiers(int type, params (int id, int pos)[] s) { return string.Concat(s.Select(x => $",{{\"id\":{x.id},\"typeID\":{type},\"posID\":{x.pos},\"hp\":3}}")); }
        Battle(hero);
        // Alice's team 1 (4, 5, 6 at posIDs 6, 12, 18) is a column and her team 2 (7, 8, 9 at 3,
        // 4, 5) a row; bob's 104 to 106 at 5, 11 and 17 fill his column 5.
        Perform(Lines("Rejoin").Replace("\"heroID\":1,\"heroHp\":9", "\"heroID\":" + hero + ",\"heroHp\":9")
            .Replace("\"hp\":2}", "\"hp\":2}" + Soldiers(1, (4, 6), (5, 12), (6, 18), (7, 3), (8, 4), (9, 5)))
            .Replace("\"teamsInfoList\":{\"values\":[]}", "\"teamsInfoList\":{\"values\":[{\"teamID\":1,\"waitingTimes\":0,\"members\":[1,4,5]},{\"teamID\":2,\"waitingTimes\":0,\"members\":[7,8,9]}]}")
            .Replace("\"posID\":2,\"hp\":3}", "\"posID\":2,\"hp\":3}" + Soldiers(2, (104, 5), (105, 11), (106, 17)))
            .Replace("[101,102,103]}", "[101,102,103]},{\"teamID\":1,\"waitingTimes\":1,\"members\":[104,105,106]}"));
        Perform($"""
            touch down Player1_View/SkillButtonScript
            touch up Player1_View/SkillButtonScript
            touch down {down}
            touch drag {up} 0 0
            touch up {up}
            """);
        // Whatever block was pressed, the request names the one released on.
        Assert.StartsWith("reqSkill(1, 2, 0, 0, ", Sent().Last());
        Assert.Empty(EngineLoop.exceptions);
    }

    // Wei Ran's skill moves a single soldier the way the finger drags it. A drag let go off the board (on the skill
    // button) leaves his mode on with the round's picks shown, team 1's soldiers among them: a far drag from soldier 4 of
    // team 1 sends nothing (it took its direction from the last drag's start); one from soldier 3 sends its move.
    [Fact]
    public void WeiRansDragFromATeamsSoldierSendsNothing()
    {
        Field(29);
        // The first drag ends on the skill button, off the board.
        Perform("""
            touch down Player1_View/SkillButtonScript
            touch up Player1_View/SkillButtonScript
            touch down Player1/BlockRef02
            touch drag Player1_View/SkillButtonScript 0 0
            touch up Player1_View/SkillButtonScript
            touch down Player1/BlockRef06
            touch drag Player1/BlockRef06 200 0
            touch up Player1/BlockRef06
            """);
        // The drag from soldier 4 of team 1 at posID 6 sent nothing.
        Assert.DoesNotContain(Sent(), r => r.StartsWith("reqSkill"));
        Perform("touch down Player1/BlockRef02\ntouch drag Player1/BlockRef02 200 0\ntouch up Player1/BlockRef02");
        // From soldier 3 at posID 2 the move is sent.
        Assert.StartsWith("reqSkill(1, 2, 4, 0, ", Sent().Last());
        Assert.Empty(EngineLoop.exceptions);
    }
}
