using System.Linq;
using KBEngine;
using UnityEngine;
using Xunit;

// The tutorial: its map, entering a level, the guided battle and what follows it.
public class TutorialTests
{
    const string Map = "Canvas/Panel_RandomMap";

    // Job 1: a new user's tutorial map; a level not yet reached refuses, the first one opens its frame and enters once.
    [Fact]
    public void TutorialMapOpensTheFirstLevelAndAsksToEnterItOnce()
    {
        Game.Start("tina");
        Program.Perform("click " + Map + "/IconParent/Icons1_2 IconParam Click_IconType");
        Assert.Equal("", Game.Show(Map + "/Black_TutBattleFrame"));

        Program.Perform("click " + Map + "/IconParent/Icons1_1 IconParam Click_IconType");
        Assert.Contains("LabBottom/Text: 第一关 排兵布阵", Game.Show(Map + "/Black_TutBattleFrame"));
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        Program.Perform("click " + Map + " RandomMap Click_Entry5TutBattle");
        Assert.Equal("baseCall Avatar(" + UI.inst.player().id + ").reqEnterNovice(101)",
            Assert.Single(Server.requests, r => r.method == "reqEnterNovice").ToString());
        Assert.Empty(EngineLoop.exceptions);
    }

    // Passing the level whose next is -5 (the end story) completes the base tutorial: back in the world the player
    // gets the end story and the main city instead of the tutorial map; an earlier level does not.
    [Fact]
    public void PassingTheLastLevelEndsTheTutorialWithTheEndStory()
    {
        Game.Start("tina");
        Avatar player = UI.inst.player();
        player.fn_AddDoneLevel(101);
        Assert.False(player.isDoneBaseLevel);
        player.fn_AddDoneLevel(200);
        Assert.True(player.isDoneBaseLevel && player.isFirstDoneTut);

        Program.Perform("leave player");
        Program.Perform("enter player");
        Program.Perform("wait 1");
        Assert.Equal(UI_ShowMode.SwitchedScene.A_MainCity, UI_ShowMode.self.CurScene);
        Assert.Contains("Text_Title: 出山", Game.Show(Map + "/StoryPicsPanel"));
        Assert.False(player.isFirstDoneTut);
    }
}
