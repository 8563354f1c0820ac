/*
 * Tests the court and home screens by scripting a session. Each test logs carol in through Enter,
 * which leaves the tutorial map for the city and quick-enters a scene by its number, then drives
 * the UI with Program.Perform command lines through Do. Results are read back three ways: On
 * checks a GameObject's own active flag, Game.Show dumps the texts under a path, and Requests
 * joins every request sent so far. Server answers are fed as "server player" lines, so a test can
 * play both sides of an exchange in order. Several tests end by asserting that
 * EngineLoop.exceptions is empty.
 */
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The court (salary, daily quests, the lists, betting) and the home (poetry, sleep, search).
public class CourtHomeTests
{
    /// <summary>
    /// Paths of the first row in the salary frame and in the quest frame; the constants below are
    /// the tips panel, the first poetry row and the betting list root, reused by both the click
    /// lines and the assertions.
    /// </summary>
    const string Salary = "Canvas/C_Court/ZhengWu_Black/Frame_LingShang/Scrooll_ItemParent/Ref_ItemCell_0";
    const string Quest = "Canvas/C_Court/ZhengWu_Black/Frame_ZhengWu/Scrooll_ItemParent/Ref_ItemCell_0";
    const string Tips = "Canvas/RandomMapBottom/Panel_Frame_Tips";
    const string Poetry = "Canvas/Panel_PoetrysScroll/Scrooll_ItemParent/Ref_ItemCell_0";
    const string KXJ = "Canvas/P_KeXiangJu/KXJ_List";

    // Logs in, goes back from the tutorial map to the city, then to the scene (UI_ShowMode.SwitchedScene number).
    static Avatar Enter(int scene)
    {
        Game.Start("carol");
        // The two go-back clicks leave the tutorial map for the city before the quick jump; each
        // one-second wait lets the scene switch run before the next line or assertion.
        Do("click Canvas UI_ShowMode fn_GoBack_Tut", "click Canvas UI_ShowMode fn_GoBack", "wait 1",
            "click Canvas UI_ShowMode Click_QuickEnterScene " + scene, "wait 1");
        // Returns carol's Avatar so that a test can inspect its lists after the server's answers.
        return UI.inst.player();
    }
    /// <summary>
    /// Runs each line in order through Program.Perform, the same command language the battle
    /// scripts use: click, touch, set, server and wait.
    /// </summary>
    static void Do(params string[] lines) { foreach (string l in lines) Program.Perform(l); }
    /// <summary>
    /// Reads activeSelf, so an object under an inactive parent still counts as on; only the
    /// object's own flag matters.
    /// </summary>
    static bool On(string path) { return Program.Find(path).activeSelf; }
    /// <summary>
    /// Every request since the start, one per line; tests check the latest with EndsWith and
    /// absence with DoesNotContain.
    /// </summary>
    static string Requests() { return string.Join("\n", Server.requests.Select(r => r.ToString())); }

    [Fact]
    public void CourtBadgesFollowSalaryAndFinishedQuestsAndTheFramesOpen()
    {
        Enter(0);
        Assert.False(On("Canvas/C_Court/Icon_CourtCorn"));
        // A salary of 300 lights the court badge and the salary button's badge but not the quest
        // button's.
        Do("set player currSalary 300");
        Assert.True(On("Canvas/C_Court/Icon_CourtCorn") && On("Canvas/C_Court/Icon_ButCorn_LS"));
        Assert.False(On("Canvas/C_Court/Icon_ButCorn_ZW"));
        // Quest 1 at schedule 3 reaches the maximum of 3 that the quest row shows, so it counts as
        // finished and lights the quest badge.
        Do("server player onQuestInfoList [[{\"questID\":1,\"questSchedule\":3}]]");
        Assert.True(On("Canvas/C_Court/Icon_ButCorn_ZW"));

        // Frame 2 opens the quest frame and hides the salary frame; frame 1 opens the salary frame
        // in the next test.
        Do("click Canvas/C_Court C_CourtMain Click_OpenFrame 2");
        Assert.True(On("Canvas/C_Court/ZhengWu_Black/Frame_ZhengWu"));
        Assert.False(On("Canvas/C_Court/ZhengWu_Black/Frame_LingShang"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SalaryAndNoviceRewardAreCollectedRowByRow()
    {
        Avatar player = Enter(0);
        // With both salaries set, the salary list holds two rows: the daily pay of 300 first, then
        // the novice reward of 500.
        Do("set player currSalary 300", "set player noviceSalary 500", "click Canvas/C_Court C_CourtMain Click_OpenFrame 1");
        Assert.Equal(Salary + "/Text_AwardNum: 300\n" + Salary + "/Text_Introduce: 每日俸禄", Game.Show(Salary));

        Do("click " + Salary + " Item_Parament Click_LingShang");
        Assert.EndsWith("reqReceiveStateSalary()", Requests());
        // A nonzero result leaves both rows in place. Only result 0 removes the collected row and
        // shows a tip with the amount, after which row 0 becomes the 500 novice reward.
        Do("server player respReceiveStateSalary [1]");
        Assert.Equal(2, player.List_LingShang.Count);
        Do("server player respReceiveStateSalary [0]");
        Assert.Contains("Text_Content: 领取俸禄：300铜钱", Game.Show(Tips));
        Assert.Equal(Salary + "/Text_AwardNum: 500\n" + Salary + "/Text_Introduce: 初期赏赐", Game.Show(Salary));

        Do("click " + Salary + " Item_Parament Click_LingShang", "server player respReceiveNoviceSalary [0]");
        Assert.EndsWith("reqReceiveNoviceSalary()", Requests());
        Assert.Contains("领取初期赏赐：500铜钱", Game.Show(Tips));
        // With both rows collected, the list is empty and the court badge goes off.
        Assert.Empty(player.List_LingShang);
        Assert.False(On("Canvas/C_Court/Icon_CourtCorn"));
    }

    [Fact]
    public void DailyQuestsListFromTheServerAndAFinishedOneIsRewarded()
    {
        Avatar player = Enter(0);
        // Quest 1 is finished (3 of 3) and quest 2 is not, so the first row shows quest 1 with its
        // award of 200 and the 领取 label.
        Do("server player onQuestInfoList [[{\"questID\":1,\"questSchedule\":3},{\"questID\":2,\"questSchedule\":1}]]",
            "click Canvas/C_Court C_CourtMain Click_OpenFrame 2");
        Assert.Equal(string.Join("\n", Quest + "/Text_Introduce: 赢得3场对战", Quest + "/Text_AwardNum: 200", Quest + "/Text_CurNum: 3",
            Quest + "/Text_Max: 3", Quest + "/Button_LingQu/Text: 领取"), Game.Show(Quest));

        Do("click " + Quest + " Item_Parament Click_QuestAward");
        Assert.EndsWith("reqGetQuestAwards(1)", Requests());
        // As with salary, a nonzero result code changes nothing. With 0, the finished quest leaves
        // the list and row 0 becomes quest 2, shown as unfinished with its button disabled, and
        // the quest badge clears.
        Do("server player respGetQuestAwards [1,2]");
        Assert.Equal(2, player.List_Quests.Count);
        Do("server player respGetQuestAwards [1,0]");
        Assert.Contains(Quest + "/Text_CurNum: 1", Game.Show(Quest));
        Assert.Contains(Quest + "/Button_LingQu/Text: 未完成", Game.Show(Quest));
        Assert.False(Program.Find(Quest + "/Button_LingQu").GetComponent<Button>().interactable);
        Assert.False(On("Canvas/C_Court/Icon_ButCorn_ZW"));

        // the search quest goes from 1 to 2: its progress pops up (a quest not listed before does not)
        Do("server player onQuestInfoList [[{\"questID\":2,\"questSchedule\":2},{\"questID\":3,\"questSchedule\":1}]]", "wait 0.5");
        // Only quest 2's change produces a tip; after the half-second wait it is on screen and
        // QuestTipsList has been drained.
        Assert.Contains("Panel_QuestUpdate/Text_Introduce: 寻访5次", Game.Show("Canvas/LevelUpQuestTips"));
        Assert.Empty(player.QuestTipsList);
    }

    [Fact]
    public void CourtAndBettingListsLoadTheirTablesAndTheBetWindowTakesTheRowsAmounts()
    {
        Enter(4);
        // Scene 4 is the betting list: row 0 lists two sides, each with a name and a number, then
        // a city cell with its name and amounts.
        Assert.Equal(string.Join("\n", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child1/Child0: 齐", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child1/Child1: 3",
            KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child2/Child0: 楚", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child2/Child1: 3",
            KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child0: 临淄", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child1: 20",
            KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child2: 10", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child3: 0",
            KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child4: 50", KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child5: 0",
            KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child3/Child6: 130"), Game.Show(KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0"));

        // Opening the bet window from row 0 copies that row's values in: the second side, the
        // city, a bet of 50, and a maximum of 150 that also starts as the input amount.
        Do("click " + KXJ + "/Scrooll_ItemParent/Ref_ItemCell_0/Child6 KXJ_SetParament Click_OpenBetWindow");
        Assert.True(On(KXJ + "/BetWindow"));
        Assert.Equal(new[] { "楚国", "临淄", "50", "150", "150" }, new[] { "Text_Country2", "Text_City", "Text_BetMoney", "Text_MaxNum", "InputText" }
            .Select(t => Program.Find(KXJ + "/" + t).GetComponent<Text>().text));
        // Click_AddMoney shifts the amount by its argument and is capped at the maximum: 150 - 10
        // = 140, then +10 and +10 stop at 150, and the slider follows.
        Do("click " + KXJ + " KXJ_SetParament Click_AddMoney -10");
        Assert.Equal("140", Program.Find(KXJ + "/InputText").GetComponent<Text>().text);
        Do("click " + KXJ + " KXJ_SetParament Click_AddMoney 10", "click " + KXJ + " KXJ_SetParament Click_AddMoney 10");
        Assert.Equal(150, Program.Find(KXJ + "/slider").GetComponent<Slider>().value);
        // Setting the slider directly and then running Drag_Slider copies its value into the input
        // text.
        Program.Find(KXJ + "/slider").GetComponent<Slider>().value = 75;
        Do("click " + KXJ + " KXJ_SetParament Drag_Slider");
        Assert.Equal("75", Program.Find(KXJ + "/InputText").GetComponent<Text>().text);

        // Back in the court (scene 0), the court list has loaded its table, and its third row
        // names 刘邦.
        Do("click Canvas UI_ShowMode Click_QuickEnterScene 0", "wait 1");
        Assert.Contains("Court_List/Scrooll_ItemParent/Ref_ItemCell_2/Child1: 刘邦", Game.Show("Canvas/C_Court/Court_List"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Only the stronger side of a city war may be backed, and a side whose bets reached the limit may not.
    [Fact]
    public void BetButtonsFollowTheFightValuesAndTheBetLimit()
    {
        Enter(4);
        // Reads the interactable flags of a row's two bet buttons, children 5 and 6.
        bool[] Buttons(int row) { return new[] { 5, 6 }.Select(c => Program.Find(KXJ + "/Scrooll_ItemParent/Ref_ItemCell_" + row + "/Child" + c).GetComponent<Button>().interactable).ToArray(); }
        // Row 0 allows both bets, row 1 only the first, and row 2 neither; row 1's city cell
        // Child5 reads 66.
        Assert.Equal(new[] { true, true }, Buttons(0));
        Assert.Equal(new[] { true, false }, Buttons(1));
        Assert.Equal(new[] { false, false }, Buttons(2));
        Assert.Contains("Ref_ItemCell_1/Child3/Child5: 66", Game.Show(KXJ + "/Scrooll_ItemParent/Ref_ItemCell_1"));
    }

    // An achievement row offers its owner the upgrade until it is full; a full one shows it is got.
    [Fact]
    public void AchievementRowsOfferTheUpgradeToTheirOwnerUntilFull()
    {
        Enter(14);
        const string cj = "Canvas/N_PlayerData/CJ_List/Scrooll_ItemParent/Ref_ItemCell_";
        // Row 0, at 3/10, shows child 3 and hides child 4; row 1 shows the reverse, the got state.
        Assert.Equal(new[] { true, false, false, true }, new[] { cj + "0/Child3", cj + "0/Child4", cj + "1/Child3", cj + "1/Child4" }.Select(On));
        Assert.Contains(cj + "0/Child1/Child1: 3/10", Game.Show(cj + "0"));
    }

    // The handout: the number of shares follows the money (ten a hundred, at most a hundred).
    [Fact]
    public void HandoutCountIsBoundByTheMoney()
    {
        Enter(0);
        const string c3 = "Canvas/C_Court/C3_ShanCai";
        // The starting money allows ten shares, so asking for 50 more stops at 10.
        Assert.Contains("Text_MaxCount: 10", Game.Show(c3));
        Do("click " + c3 + " C3_ShanCai fn_AddCount 50");
        Assert.Contains("Text_CurCount: 10", Game.Show(c3));
        // One money step raises the money to 200 and the cap to 20; taking 100 back brings the
        // count down to 10 again.
        Do("click " + c3 + " C3_ShanCai fn_AddMoney 1", "click " + c3 + " C3_ShanCai fn_AddCount 50");
        Assert.Contains("Text_CurMoney: 200", Game.Show(c3));
        Assert.Contains("Text_CurCount: 20", Game.Show(c3));
        Do("click " + c3 + " C3_ShanCai fn_AddMoney -100");
        Assert.Contains("Text_CurCount: 10", Game.Show(c3));
        // At 5000, ten shares per hundred would give 500, but the maximum stops at 100.
        Program.Find(c3 + "/Slider_Money").GetComponent<Slider>().value = 5000;
        Do("click " + c3 + " C3_ShanCai Drag_Slider_Money");
        Assert.Contains("Text_MaxCount: 100", Game.Show(c3));
    }

    [Fact]
    public void PoetryIsListedCombinedAndTranslated()
    {
        Avatar player = Enter(6);
        // Seven poems of type 2, class 1; resetting to the main UI rebuilds the list, so the row
        // shows the set's name and a combine cost of 5.
        Do("server player onPoetryInfoList [[{\"type\":2,\"class\":1,\"num\":7}]]", "click clientapp UI fn_ResetToMainUI", "wait 1");
        Assert.Contains(Poetry + "/Text_Name: 蜀将诗集·上卷", Game.Show(Poetry));
        Assert.Contains(Poetry + "/ButtonCombine/Text: 合成(5)", Game.Show(Poetry));

        Do("click " + Poetry + " Item_Parament Click_OpenPoetryCombineFrame");
        Assert.Contains("Text_Poetry: 蜀将诗集·上卷: 7\nCanvas/Panel_PoetrysScroll/poetryCombineScritp/Text_ToPoetry: 蜀将诗集·中卷", Game.Show("Canvas/Panel_PoetrysScroll/poetryCombineScritp"));
        Do("click Canvas/Panel_PoetrysScroll/poetryCombineScritp PoetryCombine Click_AddMoney 3",
            "click Canvas/Panel_PoetrysScroll/poetryCombineScritp PoetryCombine Click_SendOK");
        Assert.EndsWith("reqPoetryCombine(2, 2, 1)", Requests());
        // The server first removes 5 of class 1, then result 0 adds one of class 2: 7 - 5 = 2 are
        // left in class 1, matching the row's number.
        Do("server player onPoetryRemove [2,1,5]", "server player respPoetryCombine [2,2,1,0]");
        Assert.Equal(new[] { "2/1/2", "2/2/1" }, player.List_Poetrys.Select(p => p["type"] + "/" + p["class"] + "/" + p["num"]));
        Assert.Contains(Poetry + "/Img_Number/Text_Num: 2", Game.Show(Poetry));

        // The translate frame starts on another type; choosing child 3 of the drop-down switches
        // the target to type 4.
        Do("click " + Poetry + " Item_Parament Click_OpenPoetryTransFrame");
        Assert.Equal("魏将诗集·上卷", Program.Find("Canvas/Panel_PoetrysScroll/poetryTransScript/Text_ToPoetry").GetComponent<Text>().text);
        Do("click Canvas/Panel_PoetrysScroll/poetryTransScript PoetryTrans Click_OpenDownList",
            "click Canvas/Panel_PoetrysScroll/poetryTransScript/TransItem_Scroll/Child3 Item_Parament Click_SelectPoetryItem");
        Assert.Equal("群雄诗集·上卷", Program.Find("Canvas/Panel_PoetrysScroll/poetryTransScript/Text_ToPoetry").GetComponent<Text>().text);
        Do("click Canvas/Panel_PoetrysScroll/poetryTransScript PoetryTrans Click_SendOK");
        Assert.EndsWith("reqPoetryTranslate(2, 4, 1, 1)", Requests());
        // A nonzero result adds nothing, so fn_FindPoetryItem(4, 1) stays null. Only after the
        // removal of 2 and result 0 does type 4 class 1 appear, and type 2 class 1 is gone.
        Do("server player respPoetryTranslate [4,1,1,2]");
        Assert.Null(player.fn_FindPoetryItem(4, 1));
        Do("server player onPoetryRemove [2,1,2]", "server player respPoetryTranslate [4,1,1,0]");
        Assert.Equal(new[] { "2/2/1", "4/1/1" }, player.List_Poetrys.Select(p => p["type"] + "/" + p["class"] + "/" + p["num"]));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SleepRestoresStaminaAndCountsDownToTheNextRest()
    {
        Enter(1);
        Button sleep = Program.Find("Canvas/D_Home/Sleep/Button_Sleep").GetComponent<Button>();
        Assert.True(sleep.interactable);
        // Entering sleep sends reqTakeReset and shows the sleeping text at once, before any answer
        // arrives.
        Do("click Canvas/D_Home/Sleep Sleep Click_EnterSleep");
        Assert.EndsWith("reqTakeReset()", Requests());
        Assert.True(On("Canvas/D_Home/Sleep/Text_Sleep"));
        // The answer [0,1] gives the no-rest case: a tip says the hero needs none.
        Do("server player respTakeReset [0,1]");
        Assert.Contains("精神饱满，无需休息", Game.Show(Tips));

        // lastTakeResetTimestamp is set 600 seconds back before the answer of 40 stamina; the
        // countdown then reads 50 and the button stays disabled.
        Do("set player lastTakeResetTimestamp " + (LocalTime.GetLongTime() - 600), "server player respTakeReset [40,0]", "wait 1");
        Assert.Contains("休息了一晚，恢复耐力40", Game.Show(Tips));
        Assert.Equal("Canvas/D_Home/Sleep/Button_Sleep/Text_CountDown: 50", Game.Show("Canvas/D_Home/Sleep/Button_Sleep"));
        Assert.False(sleep.interactable);
        // Four more seconds hide the sleeping text again.
        Do("wait 4");
        Assert.False(On("Canvas/D_Home/Sleep/Text_Sleep"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void SearchKnocksTheDoorAndShowsTheServersResult()
    {
        Enter(1);
        // With 5 gold, search 2 shows 黄金不足 and sends no request.
        Do("set player gold 5", "click Canvas/D_Home Finding Click_Finding 2");
        Assert.Contains("Text_Content: 黄金不足", Game.Show(Tips));
        Assert.DoesNotContain("reqVisit", Requests());

        Do("click Canvas/D_Home Finding Click_Finding 1", "wait 1");
        Assert.Equal("Canvas/D_Home/Text_Title: 寻访主将", Game.Show("Canvas/D_Home/Text_Title"));
        // Two knocks send nothing; the third knock sends reqVisitHero(0, 0).
        Do("touch down Canvas/D_Home/DoorScript", "touch down Canvas/D_Home/DoorScript", "wait 0.5");
        Assert.DoesNotContain("reqVisit", Requests());
        Do("touch down Canvas/D_Home/DoorScript", "wait 0.5");
        Assert.EndsWith("reqVisitHero(0, 0)", Requests());
        // HeroID 0 shows 一无所获, and the counter reads (1/5).
        Do("server player respVisitHero [0,{\"HeroID\":0},0,2]", "wait 2");
        Assert.Equal("Canvas/D_Home/ContentBottom/Text_Content: 一无所获", Game.Show("Canvas/D_Home/ContentBottom"));
        Assert.Equal("Canvas/D_Home/Text_MoreFind/Child0: (1/5)", Game.Show("Canvas/D_Home/Text_MoreFind"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // Five searches a visit; the box opens on the third knock the first time, then on each.
    [Fact]
    public void SearchStopsAtFiveAndTheBoxWantsThreeKnocksFirst()
    {
        Enter(1);
        // On the first opening, two clicks on the box send nothing; the third sends the request,
        // and the answer shows the equip's name.
        Do("click Canvas/D_Home Finding Click_Finding 3", "wait 1", "touch click Canvas/D_Home/BoxScript", "touch click Canvas/D_Home/BoxScript", "wait 0.5");
        Assert.DoesNotContain("reqVisit", Requests());
        Do("touch click Canvas/D_Home/BoxScript", "wait 0.5", "server player respVisitEquip [1,{\"equipID\":3,\"canUse\":1,\"lastDate\":-1,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":1},3,2]", "wait 2");
        Assert.Equal("Canvas/D_Home/ContentBottom/Text_Content: 寻得神兵血石带钩", Game.Show("Canvas/D_Home/ContentBottom"));
        // a ginseng found twice: one more each time, as the shop's row counts
        for (int i = 0; i < 2; i++) Do("touch click Canvas/D_Home/BoxScript", "wait 0.5", "server player respVisitEquip [4,{\"equipID\":32},0,2]", "wait 2");
        // These five clicks would make eight searches, but requests stop at five in total and the
        // counter reads (5/5).
        for (int i = 0; i < 5; i++) Do("touch click Canvas/D_Home/BoxScript", "wait 0.5");
        Assert.Equal(5, Server.requests.Count(r => r.ToString().Contains("reqVisitEquip(0, 0)")));
        Assert.Equal("Canvas/D_Home/Text_MoreFind/Child0: (5/5)", Game.Show("Canvas/D_Home/Text_MoreFind"));
        // Scene 2 is the shop, where the fifth row shows the ginseng count.
        Do("click Canvas UI_ShowMode Click_QuickEnterScene 2", "wait 1");
        const string ginseng = "Canvas/G_Shop/List_Shop/Scrooll_Parent/Ref_ItemCell_4/Img_Strength/Text_Num";
        Assert.Equal(ginseng + ": 2", Game.Show(ginseng));
    }
}
