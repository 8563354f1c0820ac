/*
 * Checks helpers the UI depends on by calling them directly after Game.Start: localized text
 * assembly, the word filter, which avatars count as fighters, and the Avatar's expiry-tip queue.
 */
using System.Collections.Generic;
using KBEngine;
using UnityEngine;
using Xunit;
using GameObject = UnityEngine.GameObject;

// The rules the jobs rest on, in the game's own added classes.
public class RulesTests
{
    [Fact]
    public void LocalizedTextJoinsItsTranslatedPartsAndFollowsTheLanguage()
    {
        Game.Start("alice");
        var text = new GameObject("Text_Title").AddComponent<LocalizationText>();
        // The translated keys are joined in order. A key the table lacks comes out as itself, and
        // the empty keys add nothing.
        UI.fn_SetExtText(text.transform, "IDS_TAGNAME_AttackTown", "IDS_NOT_IN_TABLE", "", "", "");
        Assert.Equal("攻城IDS_NOT_IN_TABLE", text.text);
        try
        {
            // After the switch the same component re-renders from its stored keys, here as the raw
            // keys. The finally block restores Chinese for the tests that follow.
            Localization.SwitchLanguage("English");
            Assert.Equal("IDS_TAGNAME_AttackTownIDS_NOT_IN_TABLE", text.text);
        }
        finally { Localization.SwitchLanguage("Chinese"); }
        // A single key replaces the joined ones.
        UI.fn_SetTextKey(text.transform, "IDS_TAGNAME_FightForKing");
        Assert.Equal("争王", text.text);
    }

    [Fact]
    public void WordFilterStarsOrDropsTheLongestListedWord()
    {
        Game.Start("alice");
        // With true, each character of the matched word becomes a star; with false, the word is
        // removed. A word not on the list is unchanged.
        Assert.Equal("你是**吗", DFACheck.self.fn_FilterStr("你是傻逼吗", true));
        Assert.Equal("你是吗", DFACheck.self.fn_FilterStr("你是傻逼吗", false));
        Assert.Equal("***!", DFACheck.self.fn_FilterStr("草泥马!", true));
        Assert.Equal("傻子", DFACheck.self.fn_FilterStr("傻子", true));
    }

    [Fact]
    public void FightersAreTheAvatarsInBattleAndPlayerAIsSelfUnlessWatching()
    {
        Game.Start("alice");
        var me = UI.inst.player();
        var fighter = new Dictionary<string, object> { { "inBattle", 1 } };
        Entity opp = Server.Enter("Avatar", "bob", fighter);
        Server.Set(me, "inBattle", 1);
        // While the player is in battle, playerA is the player and playerB the opponent.
        Assert.Same(me, UI.inst.playerA());
        Assert.Same(opp, UI.inst.playerB());
        Assert.True(me.isPlayerA());

        Server.Set(me, "inBattle", 0);
        Entity other = Server.Enter("Avatar", "carol", fighter);
        Assert.False(UI.inst.isFighter(me.id));
        // Once the player leaves battle, A and B are the other two fighters in order of entry.
        Assert.Same(opp, UI.inst.playerA());
        Assert.Same(other, UI.inst.playerB());
        Assert.False(me.isPlayerA());
    }

    [Fact]
    public void ExpiryTipsComeOutByKindWithTheirIdsTogether()
    {
        Game.Start("alice");
        var me = UI.inst.player();
        // Tips are grouped by kind in first-seen order, and the ids of one kind collect into one
        // list. After the last kind is removed, the key comes back null.
        me.fn_AddTimeEndTips("STILLEQUIPS", 3);
        me.fn_AddTimeEndTips("USESOLDIERS", 2);
        me.fn_AddTimeEndTips("STILLEQUIPS", 4);
        var next = me.fn_GetNextTimeEndTips();
        Assert.Equal("STILLEQUIPS", next.Key);
        Assert.Equal(new List<int> { 3, 4 }, (List<int>)next.Value);
        me.fn_RemoveTimeEndTips(next.Key);
        Assert.Equal("USESOLDIERS", me.fn_GetNextTimeEndTips().Key);
        me.fn_RemoveTimeEndTips("USESOLDIERS");
        Assert.Null(me.fn_GetNextTimeEndTips().Key);
    }
}
