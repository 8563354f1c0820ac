/*
 * Drives the main-city UI in xUnit tests by issuing Program.Perform command strings, feeding
 * scripted server calls, and then checking what Game.Show prints, which objects are active and
 * which clips play. Every test begins with City, so each later step assumes the city screen is up
 * with the tutorial map left behind. Asked searches Server.requests to see what the client sent.
 * Tip reads the RandomMap tips frame. Bgm reads the music clip. Several tests end by requiring
 * EngineLoop.exceptions to be empty, so an exception logged during any frame fails them.
 */
using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using GameObject = UnityEngine.GameObject;

// The main city: screens, money, player info, country, guide, notices, settings, sound, the row menu and toasts.
public class MainCityTests
{
    // Logs in and goes back from the tutorial map to the main city, as host/example.txt does.
    static Avatar City(string account)
    {
        Game.Start(account);
        // Leaving the tutorial map takes two go-back clicks, first the tutorial handler and then
        // the general one. The one-second wait lets timed transitions run before the caller
        // asserts anything.
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        // Returns the player Avatar so tests can use its selfID, guide step and name.
        return UI.inst.player();
    }

    static GameObject Find(string path) { return Program.Find(path); }
    /// <summary>
    /// Assumes the music AudioSource is the main camera's first child. Sound effects such as
    /// Sound_Enter are read from the camera's own AudioSource instead.
    /// </summary>
    static string Bgm() { return Camera.main.transform.GetChild(0).GetComponent<AudioSource>().clip.name; }
    static bool Asked(string method, params object[] args)
    {
        // Arguments are compared with SequenceEqual on boxed values, so the types must match: a
        // boxed int 20002 never equals a boxed ulong 20002. That is why callers cast ids to ulong.
        return Server.requests.Any(r => r.method == method && r.args.SequenceEqual(args));
    }
    /// <summary>
    /// Success and refusal messages that use the RandomMap tips frame land in this text, so one
    /// helper serves them all.
    /// </summary>
    static string Tip() { return RandomMap.self.Panel_Frame_Tips.Find("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>().text; }

    [Fact]
    public void SignpostsAndButtonsSwitchScreensWithTitleBackgroundAndMusicAndGoBack()
    {
        City("alice");
        UI_ShowMode ui = UI_ShowMode.self;
        // Scene 2 is the shop. Its title, the BGPic5 top-bar sprite and the BG_Shop music are all
        // checked straight after the click, with no wait.
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 2");
        Assert.Equal(UI_ShowMode.SwitchedScene.G_Shop, ui.CurScene);
        Assert.Equal("Canvas/IF_UINameInfo/Child0: 商城", Game.Show("Canvas/IF_UINameInfo"));
        Assert.Equal("BGPic5", ui.BG_TopBar.GetComponent<Image>().sprite.name);
        Assert.Equal("BG_Shop", Bgm());
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        // Unlike the shop switch, going back needs the one-second wait before the city is active
        // and BG_City plays.
        Program.Perform("wait 1");
        Assert.True(ui.A_MainCity.activeSelf);
        Assert.False(ui.G_Shop.activeSelf);
        Assert.Equal("BG_City", Bgm());

        // the settings signpost opens O_Setting over the city; back returns to the city
        Program.Perform("click Canvas/CityScript Drag_City fn_ClickMainButton 6");
        Assert.True(ui.O_Setting.activeSelf);
        // IF_Parent is hidden while settings are open and comes back together with the city. This
        // back click needs no wait.
        Assert.False(ui.IF_Parent.activeSelf);
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Assert.False(ui.O_Setting.activeSelf);
        Assert.True(ui.A_MainCity.activeSelf && ui.IF_Parent.activeSelf);
        Assert.Equal(UI_ShowMode.SwitchedScene.A_MainCity, ui.CurScene);

        // the home signpost fades to D_Home, starts its sleep countdown and is remembered for the next return
        Program.Perform("click Canvas/CityScript Drag_City fn_ClickMainButton 1");
        // The enter sound starts at once on the camera's own source, before the wait that
        // completes the fade to home.
        Assert.Equal("Sound_Enter", Camera.main.GetComponent<AudioSource>().clip.name);
        Program.Perform("wait 1");
        Assert.True(ui.D_Home.activeSelf);
        // The home switch is checked on UI_Manager.CurSceneMode rather than on
        // UI_ShowMode.CurScene.
        Assert.Equal(UI_ShowMode.SwitchedScene.D_Home, UI_Manager.self.CurSceneMode);
        Assert.Equal("BG_Home", Bgm());
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void GoldRaisedByTheServerFloatsItsGainThenShowsInTheTopBar()
    {
        City("alice");
        // Gold rises from 100 to 150. After three frames, a floating Icon_Gold clone under
        // I_CopyParent shows the gain of 150 - 100 = 50, while the top bar still reads 100.
        Program.Perform("set player gold 150");
        Program.Perform("frames 3");
        Assert.Contains("I_CopyParent/Icon_Gold(Clone)/Child0: 50", Game.Show("Canvas/IF_MoneyInfo"));
        Assert.Contains("Icon_Gold/Child0: 100", Game.Show("Canvas/IF_MoneyInfo"));
        // After a second the clone is gone and the bar shows 150 gold next to the unchanged 1000
        // copper.
        Program.Perform("wait 1");
        Assert.Equal("Canvas/IF_MoneyInfo/I_Bottom_Copper/Icon_Copper/Child0: 1000\nCanvas/IF_MoneyInfo/I_Bottom_Gold/Icon_Gold/Child0: 150",
            Game.Show("Canvas/IF_MoneyInfo"));
    }

    /// <summary>
    /// Builds the reply the details panel reads. In the tests, state 7 appears as the country 秦 and
    /// winCount 9 as the match-win value.
    /// </summary>
    static Dictionary<string, object> Details(ulong id, string name)
    {
        return new Dictionary<string, object> {
            { "id", id }, { "name", name }, { "state", 7 }, { "official", 0 }, { "herosNum", 2 }, { "loginAccDateNum", 5 },
            { "illusoryFinishTimes", 1 }, { "winCount", 9 }, { "maxComboWin", 3 }, { "ladderLevelMax", 4 },
            { "ladderSeniorTopThreeTimes", 0 }, { "ladderSeniorChampionTimes", 0 } };
    }

    [Fact]
    public void PlayerDetailsOpenForSelfWithRenameAndTheNewNameShowsOnBadgeAndDetails()
    {
        Avatar me = City("alice");
        // Viewing one's own info only sends reqPlayerDetailsInfo with selfID. The panel fills when
        // the reply is fed in and one EngineLoop.Frame has run.
        Program.Perform("click Canvas/N_PlayerData PlayerInfo Click_ViewSelfPlayerInfo");
        Assert.True(Asked("reqPlayerDetailsInfo", me.selfID));
        Server.Call(me, "respPlayerDetailsInfo", Details(me.selfID, "alice"));
        EngineLoop.Frame();
        string shown = Game.Show("Canvas/N_PlayerData/Bottom");
        Assert.Contains("PlayerName/Text_Name: alice", shown);
        Assert.Contains("Image_Country/Text_Value: 秦", shown);
        Assert.Contains("Image_MatchWin/Text_Value: 9", shown);
        // The rename button shows because the reply's id equals selfID.
        Assert.True(PlayerInfo.self.ModifButton.activeSelf);

        Program.Perform("click Canvas/N_PlayerData PlayerInfo Click_OpenModifNamePanel");
        Program.Perform("type Canvas/N_PlayerData/inputField_Rename 白起");
        Program.Perform("click Canvas/N_PlayerData PlayerInfo Click_ModifName");
        // The typed name is sent as is. Code 0 in the reply then updates both the top-left badge
        // and the open details panel, and shows the success tip.
        Assert.True(Asked("reqChangeName", "白起"));
        Program.Perform("server player respChangeName [0, \"白起\"]");
        Assert.Equal("改名成功！", Tip());
        Assert.Equal("Canvas/IF_PlayerInfo/Text_PlayerName: 白起", Game.Show("Canvas/IF_PlayerInfo/Text_PlayerName"));
        Assert.Contains("PlayerName/Text_Name: 白起", Game.Show("Canvas/N_PlayerData/Bottom"));

        // another player's details: no rename button
        Server.Call(me, "respPlayerDetailsInfo", Details(20002, "bob"));
        Assert.False(PlayerInfo.self.ModifButton.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void RenameIsRefusedForTheSameNameTooLittleGoldAndTheServersErrors()
    {
        City("alice");
        // Typing the current name and then confirming sends no reqChangeName at all.
        Program.Perform("type Canvas/N_PlayerData/inputField_Rename alice");
        Program.Perform("click Canvas/N_PlayerData PlayerInfo Click_ModifName");
        Program.Perform("server player respChangeName [2, \"bob\"]");
        // 49 gold is one short of the 50 needed, so even opening the rename panel is refused with
        // a message.
        Program.Perform("set player gold 49");
        Program.Perform("click Canvas/N_PlayerData PlayerInfo Click_OpenModifNamePanel");
        Assert.DoesNotContain(Server.requests, r => r.method == "reqChangeName");
        // clientapp shows queued messages in turn rather than replacing them. The name-used text
        // is still there after two seconds, the gold text only after four, and nothing after six.
        Assert.Equal("clientapp: 该名字已被使用。", Game.Show("clientapp"));
        Program.Perform("wait 2");
        Assert.Equal("clientapp: 该名字已被使用。", Game.Show("clientapp"));
        Program.Perform("wait 2");
        Assert.Equal("clientapp: 金币不足50，无法改名。", Game.Show("clientapp"));
        Program.Perform("wait 2");
        Assert.Equal("", Game.Show("clientapp"));
        // No refused path reaches the stored name, so it stays alice.
        Assert.Equal("alice", UI.inst.player().avatarName);
    }

    [Fact]
    public void ChoosingACountryPreselectsTheCheapestOpenOneSendsTheChoiceAndStartsTheGuide()
    {
        City("alice");
        Program.Perform("set player tutorialID 0");
        // Seven counts, one per country. The row whose count is 0 gets a disabled select button,
        // and the panel opens with 燕 already chosen.
        Program.Perform("server player onNeedChooseState [[300, 0, 200, 250, 0, 400, 500]]");
        Program.Perform("click Canvas UI_ShowMode Click_AskSelectState");
        Assert.Contains("Text_Name: 燕", Game.Show("Canvas/Panel_SelectCountry"));
        Assert.Contains("CountryListParent/Child1/Text_Num: 0", Game.Show("Canvas/Panel_SelectCountry"));
        Assert.False(Find("Canvas/Panel_SelectCountry/SelectCountryParent/Child1").GetComponent<Button>().enabled);
        Program.Perform("click Canvas/Panel_SelectCountry Z_SelectCountry Click_SelectCountry 7");
        Assert.Contains("Text_Name: 秦", Game.Show("Canvas/Panel_SelectCountry"));
        // Confirming sends both the chosen state 7 and tutorial step 1 in the same action.
        Program.Perform("click Canvas/Panel_SelectCountry Z_SelectCountry Click_Enter");
        Assert.True(Asked("reqChooseState", 7));
        Assert.True(Asked("reqSetTutorialID", 1));

        // Reply code 0 closes the panel and sets the flag icon: state 7 shows the sprite
        // CountryTextImages6. The guide tip for step 1, pointing to home, appears at once.
        Program.Perform("server player respChooseState [7, 0]");
        Assert.False(Find("Canvas/Panel_SelectCountry").activeSelf);
        Assert.Equal("CountryTextImages6", Find("Canvas/IF_PlayerInfo/Icon_Guo").GetComponent<Image>().sprite.name);
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 点击内务，前往府邸。", Game.Show("Canvas/TextFrame_Tips"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void TheGuideOverlayFollowsTheStepAndTheScreenAndSkipsAStepWithNothingToSet()
    {
        Avatar me = City("alice");
        Program.Perform("set player tutorialID 0");
        Program.Perform("server player respChooseState [3, 0]");
        Program.Perform("set player tutorialID 1");
        // Setting tutorialID to 1 on the player is enough to show the guide frame.
        Assert.True(UI_ShowMode.self.GuideFrame.activeSelf);
        Program.Perform("click Canvas/CityScript Drag_City fn_ClickMainButton 1");
        Program.Perform("wait 2");
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 在府邸中寻访武将。", Game.Show("Canvas/TextFrame_Tips"));

        // step 2 on the hero page (the buy window closed), step 4 once the abilities open (their confirm closed)
        Program.Perform("server player onHeroInfoList [{\"values\":[" + string.Join(",", new[] { "3,\"lastDate\":99999", "1,\"lastDate\":-1" }.Select(h => "{\"HeroID\":" + h + ",\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":3,\"HeroHp\":20,\"Level\":1,\"Exp\":0,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":1}")) + "]}]");
        // The step is set on the Avatar directly, with no click. The tip changes only when the
        // next screen or panel opens.
        me.reqSetTutorialID(2);
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 7");
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 招募寻访到的武将。", Game.Show("Canvas/TextFrame_Tips"));
        me.reqSetTutorialID(4);
        Program.Perform("click Canvas/Black_Ability HeroAbility fn_OpenAbilityPanel 1");
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 点击技能，装备第一个技能。", Game.Show("Canvas/TextFrame_Tips"));

        // step 7 (add the cavalry) without cavalry goes on to step 8, which points at the way back from home
        me.reqSetTutorialID(7);
        // fn_StartNewGuide re-evaluates the current step. Here it both moves me.guide to 8 and
        // reports 8 to the server.
        UI_ShowMode.self.fn_StartNewGuide();
        Assert.Equal(8, me.guide);
        Assert.True(Asked("reqSetTutorialID", 8));
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 点击返回。", Game.Show("Canvas/TextFrame_Tips"));
        // Step 8's tip depends on the screen: at home it points back, and in the shop it asks for
        // a purchase.
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 2");
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 购买宝物。", Game.Show("Canvas/TextFrame_Tips"));

        // step 8's purchase of equipment 31 leads to step 9, which sets it
        Program.Perform("server player respRecruitEquip [31,99999,0,0]");
        Assert.Equal(9, me.guide);
        Assert.Equal("Canvas/TextFrame_Tips/Text_Content: 点击主将头像，进入主将配置。", Game.Show("Canvas/TextFrame_Tips"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ExpiredItemsQueueOneNoticeAKindAndTheNextComesOnClick()
    {
        City("alice");
        // Three removals give a notice that names only two items, each followed by a comma. Once
        // the notice is shown, the queue AllTips is empty.
        Program.Perform("server player onRemoveEquipInfo [3]");
        Program.Perform("server player onRemoveEquipInfo [4]");
        Program.Perform("server player onRemoveEquipInfo [40]");
        Program.Perform("wait 3");
        Assert.Equal("以下宝物已用完：血石带钩,碧雕玉珩,", Tip());
        Assert.Empty(UI.inst.player().AllTips);
        // Opening the find help shows its own frame and hides the tips frame.
        Program.Perform("click Canvas UI_ShowMode Click_OpenHelp_Find");
        Assert.Equal("Canvas/RandomMapBottom/Panel_Frame_Help/Frame/LabBottom/Text: 寻访", Game.Show("Canvas/RandomMapBottom/Panel_Frame_Help/Frame/LabBottom"));
        Assert.False(RandomMap.self.Panel_Frame_Tips.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsKeepTheTogglesAndVolumeAndLimitTheDailyFeedback()
    {
        City("alice");
        Program.Perform("click Canvas/CityScript Drag_City fn_ClickMainButton 6");
        const string group = "Canvas/O_Setting/Frame/Bottom/Group1/";
        // ShowBattleGrid starts at 2. Each setting is stored as 1 or 2: the grid toggle turns 2
        // into 1, and the fade toggle stores 2.
        Assert.Equal(2, PlayerPrefs.GetInt("ShowBattleGrid"));
        // The touch flips the Toggle itself, and the handler invoked next reads it into
        // PlayerPrefs. Both steps are needed.
        Program.Perform("touch click " + group + "Toggle_ShowGrid");
        Program.Perform("click " + group + "Toggle_ShowGrid Canvas/O_Setting:O_Setting Click_ToggleChange_Grid");
        Assert.Equal(1, PlayerPrefs.GetInt("ShowBattleGrid"));
        Program.Perform("touch click " + group + "Toggle_UseBlackFade");
        Program.Perform("click " + group + "Toggle_UseBlackFade Canvas/O_Setting:O_Setting Click_ToggleUseBlackFade");
        Assert.Equal(2, PlayerPrefs.GetInt("UseBlackFade"));
        // The value is set on the Slider first, and the handler then copies it to the global
        // volume and to the music source.
        Find(group + "Slider_Volume/Slider").GetComponent<Slider>().value = 0.4f;
        Program.Perform("click " + group + "Slider_Volume/Slider Canvas/O_Setting:O_Setting Drag_SliderVolume");
        Assert.Equal(0.4f, UI.inst.fn_GetGlobalVolume());
        Assert.Equal(0.4f, Camera.main.transform.GetChild(0).GetComponent<AudioSource>().volume);

        // A send with the field still empty adds no request, since the list below holds exactly
        // the three typed texts.
        Program.Perform("click Canvas/O_Setting O_Setting Click_SendMessage");
        for (int i = 1; i <= 4; i++)
        {
            Program.Perform("type Canvas/O_Setting/InputField_Message 建议" + i);
            Program.Perform("click Canvas/O_Setting O_Setting Click_SendMessage");
        }
        // Of four typed messages, only the first three are sent. The counter reads 3/3, and the
        // fourth is refused with the daily-limit message.
        Assert.Equal(new[] { "建议1", "建议2", "建议3" }, Server.requests.Where(r => r.method == "reqSendSuggest").Select(r => (string)r.args[0]));
        Assert.Equal("Canvas/O_Setting/Text_NumShow: 3/3", Game.Show("Canvas/O_Setting/Text_NumShow"));
        Assert.Equal("留言已发送，感谢您的意见！", Tip());
        Assert.Equal("clientapp: 今日留言次数已用完。", Game.Show("clientapp"));

        // back in the city, a signpost now switches at once, without the black fade
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        // Signpost 0 is the court. Its screen and music are both checked right after the click.
        Program.Perform("click Canvas/CityScript Drag_City fn_ClickMainButton 0");
        Assert.True(UI_ShowMode.self.C_Court.activeSelf);
        Assert.Equal("BG_Court", Bgm());
    }

    [Fact]
    public void TheHomeJukeboxPlaysTheChosenTune()
    {
        City("alice");
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 1");
        // Scene 1 is home. The two-second wait covers its fade before the jukebox button is used.
        Program.Perform("wait 2");
        Program.Perform("click Canvas/D_Home Finding Click_OpenBGM");
        Program.Perform("wait 1");
        Assert.True(Finding.self.Panel_BGM.activeSelf);
        // The tune named in the click replaces the music at once.
        Program.Perform("click Canvas/D_Home Finding Click_Play_BGM BG_Tut");
        Assert.Equal("BG_Tut", Bgm());
        Program.Perform("click Canvas/D_Home Finding Click_Goback_BGMtoFind");
        Assert.False(Finding.self.Panel_BGM.activeSelf);
    }

    [Fact]
    public void AHeroLevelledUpByAnItemShowsTheLevelUpToastThenHidesIt()
    {
        City("alice");
        // The template leaves out Level, so each use appends its own value.
        const string hero = "\"HeroID\": 1, \"Exp\": 50, \"Stamina\": 10, \"HeroHp\": 10, \"EquipID\": 0, \"AbilityPoint\": 0, \"Abilities\": [], "
            + "\"SoldierID1\": 0, \"SoldierID2\": 0, \"SoldierID3\": 0, \"SoldierID4\": 0, \"SoldierID5\": 0, \"lastDate\": -1, \"recruitDate\": 0, \"recruitPrice\": 0, \"recruitPriceType\": 0";
        Program.Perform("server player onHeroInfoList [{\"values\": [{" + hero + ", \"Level\": 2}]}]");
        // heroIDB picks hero 1 as the hero the item is used on.
        Program.Perform("set player heroIDB 1");
        Program.Perform("server player onUpdateHeroInfo [{" + hero + ", \"Level\": 3}]");
        // The update raised hero 1 from level 2 to level 3. After the item reply, the toast
        // reports 3 - 2 = 1 level gained and the new level 3.
        Program.Perform("server player respUseItem [34, 0]");
        Program.Perform("wait 1");
        Assert.Equal("Canvas/LevelUpQuestTips/Panel_LevelUp/Text_Introduce: 秦始皇 升了 1 级，能力提升！\nCanvas/LevelUpQuestTips/Panel_LevelUp/Text_Level: 秦始皇 等级 3",
            Game.Show("Canvas/LevelUpQuestTips"));
        // Two more seconds hide the toast, leaving Game.Show empty.
        Program.Perform("wait 2");
        Assert.Equal("", Game.Show("Canvas/LevelUpQuestTips"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ThePlayerRowMenuActsOnTheRowsPlayer()
    {
        Avatar me = City("alice");
        var row = new GameObject("FriendRow", typeof(Button), typeof(Button_ParaIDs));
        row.transform.SetParent(Find("Canvas/F_Friends").transform, false);
        row.GetComponent<Button_ParaIDs>().pID = 20002;
        Program.Perform("click Canvas/F_Friends/FriendRow Canvas/SmallMenu:SmallMenu Click_OpenMenu 2");
        Program.Perform("wait 0.5");
        Assert.True(SmallMenu.self.MenuRect.gameObject.activeSelf);
        // For list kind 2, the fifth menu button shows and the fourth is hidden.
        Assert.True(SmallMenu.self.ButtonArray[4].gameObject.activeSelf);
        Assert.False(SmallMenu.self.ButtonArray[3].gameObject.activeSelf);
        Program.Perform("click Canvas/SmallMenu/MenuRect/ButtonArray0 Canvas/SmallMenu:SmallMenu Click_ViewPlayerInfo");
        // Viewing info sends the row's id as a ulong and closes the menu.
        Assert.True(Asked("reqPlayerDetailsInfo", (ulong)20002));
        Assert.False(SmallMenu.self.MenuRect.gameObject.activeSelf);
        // The menu still holds the row's player after closing: adding a friend sends 20002 with an
        // empty second argument.
        Program.Perform("click Canvas/SmallMenu/MenuRect/ButtonArray2 Canvas/SmallMenu:SmallMenu Click_reqAddFriend_byID");
        Assert.True(Asked("reqAddFriend", (ulong)20002, ""));

        // watching a player who is not on line is refused with a toast
        Program.Perform("click Canvas/SmallMenu/MenuRect/ButtonArray5 Canvas/SmallMenu:SmallMenu Click_reqBattleWatch");
        // No request is sent while eID is unset. The not-online toast follows two seconds later.
        Assert.DoesNotContain(Server.requests, r => r.method == "reqBattleWatch");
        Program.Perform("wait 2");
        Assert.Equal("clientapp: 对方不在线。", Game.Show("clientapp"));

        // a player in battle can be watched from the arena list's menu; a tap outside closes the menu
        row.GetComponent<Button_ParaIDs>().eID = 2;
        Program.Perform("click Canvas/F_Friends/FriendRow Canvas/SmallMenu:SmallMenu Click_OpenMenu 7");
        Program.Perform("wait 0.5");
        Program.Perform("touch down Canvas/IF_PlayerInfo");
        // A touch on another object closes the open menu.
        Assert.False(SmallMenu.self.MenuRect.gameObject.activeSelf);
        Program.Perform("click Canvas/SmallMenu/MenuRect/ButtonArray5 Canvas/SmallMenu:SmallMenu Click_reqBattleWatch");
        // The watch click after the menu closed still carries 20002.
        Assert.True(Asked("reqBattleWatch", (ulong)20002));
        Assert.Empty(EngineLoop.exceptions);
    }
}
