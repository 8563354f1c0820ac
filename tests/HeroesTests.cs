/*
 * Drives the hero page end to end through a simulated engine loop and a fake server. Each test
 * logs in with canned hero, barrack and equipment collections, opens the page, then performs
 * clicks, touches and drags on scene paths. It checks the requests sent and the text the scene
 * shows after scripted server replies. Login resets the engine, the server and stored preferences
 * first, so the only state tests share is statics that outlive EngineLoop.Reset. Drag works from
 * paths under Page, and Last renders the newest request as method(args) for one-line assertions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using KBEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Heroes, soldiers and equipment: the hero page's lists, drags and replies.
public class HeroesTests
{
    /// <summary>
    /// Root of the hero page. It ends with a slash because Drag and many Show calls append child
    /// paths straight onto it.
    /// </summary>
    const string Page = "Canvas/B_HeroSetting/";
    /// <summary>
    /// One pushed argument: a list holding an object whose values array has three heroes. Heroes 1
    /// and 2 have lastDate -1 and land in List_Hero, while hero 3 (lastDate 99999) lands in the
    /// waiting list. Hero 2's recruitPrice of 50 and recruitDate of today's date number feed the
    /// dismiss test's refund. Hero 1's AbilityPoint 2 feeds the ability test.
    /// </summary>
    static readonly string Heroes = "[{\"values\":[" +
        "{\"HeroID\":1,\"EquipID\":0,\"SoldierID1\":1,\"SoldierID2\":2,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":5,\"HeroHp\":30,\"Level\":3,\"Exp\":40,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[1,3],\"AbilityPoint\":2}," +
        "{\"HeroID\":2,\"EquipID\":0,\"SoldierID1\":1,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":4,\"HeroHp\":25,\"Level\":1,\"Exp\":0,\"lastDate\":-1,\"recruitPriceType\":1,\"recruitPrice\":50,\"recruitDate\":" + LocalTime.GetDateNum() + ",\"Abilities\":[],\"AbilityPoint\":0}," +
        "{\"HeroID\":3,\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":3,\"HeroHp\":20,\"Level\":1,\"Exp\":0,\"lastDate\":99999,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}]}]";
    /// <summary>
    /// Barrack types 1 and 2 start usable with lastDate -1, type 3 has lastDate 99999, and type 4
    /// is not usable. The inventory test later changes types 2 and 3.
    /// </summary>
    const string Barracks = "[{\"values\":[{\"typeID\":1,\"canUse\":1,\"lastDate\":-1},{\"typeID\":2,\"canUse\":1,\"lastDate\":-1},{\"typeID\":3,\"canUse\":1,\"lastDate\":99999},{\"typeID\":4,\"canUse\":0,\"lastDate\":0}]}]";
    /// <summary>
    /// Equip 2 is usable and equip 4 is not. The equipment test drags the first equipment cell and
    /// expects equip 2 in the request.
    /// </summary>
    const string Equips = "[{\"values\":[{\"equipID\":2,\"canUse\":1,\"lastDate\":99999,\"useRec1\":1,\"useRec2\":0,\"useCurr\":1,\"num\":0},{\"equipID\":4,\"canUse\":0,\"lastDate\":98000,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":0}]}]";

    // Logs alice in with the collections the server pushes before the main UI comes up, goes back to the main city
    // and opens the hero page.
    public static Avatar Login(params string[] pushes)
    {
        // Clearing requests, exceptions and preferences before the start scene loads keeps one
        // test's leftovers out of the next test's assertions.
        EngineLoop.Reset();
        Server.Reset();
        PlayerPrefs.DeleteAll();
        Scenes.Register();
        EngineLoop.LoadSceneNow("Start", LoadSceneMode.Single);
        // One frame lets the Start scene run its startup before the login arrives.
        EngineLoop.Frame();
        var me = (Avatar)Server.Login("alice");
        // Makes hero 1 the current hero. The tests see CurHeroID_Base as 1 until a successful
        // change reply.
        Server.Set(me, "heroIDB", 1);
        // Pushes come in pairs of method name and JSON text. Each JSON array root becomes a list
        // whose items are the call's arguments, so "[{values:[...]}]" passes one argument. An odd
        // count of pushes throws on pushes[i + 1].
        for (int i = 0; i < pushes.Length; i += 2)
            Server.Call(me, pushes[i], ((List<object>)Server.Plain(JsonDocument.Parse(pushes[i + 1]).RootElement)).ToArray());
        // One second lets the pushed data reach the UI. The two go-back clicks, the tutorial
        // variant first, then return to the main city.
        Program.Run(1f);
        Program.Perform("click Canvas UI_ShowMode fn_GoBack_Tut");
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        Program.Perform("wait 1");
        return me;
    }
    static Avatar OpenHeroPage(params string[] more)
    {
        // Default pushes come first and extra ones are appended, so an extra update applies after
        // the full lists. "[[1]]" passes the single argument [1].
        Avatar me = Login(new[] { "onHeroInfoList", Heroes, "onBarrackInfoList", Barracks, "onEquipInfoList", Equips,
            "onEquipCollection", "[{\"values\":[{\"equipID\":2,\"status\":2},{\"equipID\":4,\"status\":1}]}]", "onHearsayStrategy", "[[1]]" }.Concat(more).ToArray());
        // After the scene switch, the one-second wait lets the page build its lists before any
        // test reads them.
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 7");
        Program.Perform("wait 1");
        return me;
    }
    /// <summary>
    /// Presses the source, holds for hold seconds, drags onto the target with a (0, -300) offset
    /// and releases there. Slot and equipment drags pass 0.
    /// </summary>
    static void Drag(string from, string to, float hold = 0.5f)
    {
        Program.Perform("touch down " + Page + from);
        Program.Run(hold);
        Program.Perform("touch drag " + Page + to + " 0 -300");
        Program.Perform("touch up " + Page + to);
    }
    /// <summary>
    /// Example: a request reqSetSoldier with args 1, 3, 3 gives "reqSetSoldier(1,3,3)". It throws
    /// if no request has been sent.
    /// </summary>
    static string Last() { return Server.requests.Last().method + "(" + string.Join(",", Server.requests.Last().args) + ")"; }

    [Fact]
    public void TheRosterListsTheHeroesAndDraggingOneOntoThePortraitMakesItTheCurrentHero()
    {
        OpenHeroPage();
        // Roster cell 1 is hero 2 and waiting cell 0 is hero 3, matching the lastDate split in
        // Heroes.
        Assert.Contains("Ref_ItemCell_1/Sprite_BG/Sprite_StaHp/Text_Name: 胡亥", Game.Show(Page + "List_Heros/List_Heros_Main"));
        Assert.Contains("List_Waiting/Scrooll_Parent/Ref_ItemCell_0/Text_Name: 周幽王", Game.Show(Page + "List_Heros"));

        int sent = Server.requests.Count;
        // Cell 0 is hero 1, already the current hero, so the drag sends nothing and only the tip
        // appears in clientapp.
        Drag("List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0/Sprite_BG/Sprite_Icon", "List_Heros/List_Heros_Main/HeroPortrait_Parent/Hero_Portrait");
        Assert.Equal(sent, Server.requests.Count);
        Assert.Equal("clientapp: IDS_DNYINFO_EarlySetHero", Game.Show("clientapp"));
        Drag("List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_1/Sprite_BG/Sprite_Icon", "List_Heros/List_Heros_Main/HeroPortrait_Parent/Hero_Portrait");
        Assert.Equal("reqChangeHero(2)", Last());
        // A reply whose second value is 0 applies the change. The portrait then shows hero 2's
        // HeroHp of 25.
        Program.Perform("server player respChangeHero [2,0]");
        Assert.Equal(2, UI.inst.player().CurHeroID_Base);
        Assert.Contains("Text_Hero_HP: 25", Game.Show(Page + "List_Heros/List_Heros_Main/HeroPortrait_Parent"));
        // Only exceptions whose stack traces mention the drag or hero-list code fail the test.
        Assert.DoesNotContain(EngineLoop.exceptions, e => e.StackTrace.Contains("Icon_Drag") || e.StackTrace.Contains("Hero_SetParament"));
    }

    [Fact]
    public void HeroRepliesAndUpdates()
    {
        Avatar me = OpenHeroPage();
        // A nonzero second value (3) leaves hero 1 current, and the portrait keeps hero 1's HeroHp
        // of 30.
        Program.Perform("server player respChangeHero [2,3]");
        Assert.Equal(1, me.CurHeroID_Base);
        Assert.Contains("Text_Hero_HP: 30", Game.Show(Page + "List_Heros/List_Heros_Main/HeroPortrait_Parent"));

        // an update of another owned hero redraws its row, not the current hero's portrait
        string hero2 = "{\"HeroID\":2,\"EquipID\":0,\"SoldierID1\":1,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":6,\"HeroHp\":28,\"Level\":2,\"Exp\":10,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":1}";
        Program.Perform("server player onUpdateHeroInfo [" + hero2 + "]");
        Assert.Contains("Ref_ItemCell_1/Sprite_BG/Sprite_StaHp/Text_HP: 28", Game.Show(Page + "List_Heros/List_Heros_Main"));
        Assert.Contains("Text_Hero_HP: 30", Game.Show(Page + "List_Heros/List_Heros_Main/HeroPortrait_Parent"));
        // Stamina stays at hero 1's 5, even though hero 2's update carried Stamina 6.
        Assert.Equal(5, me.Stamina);
        // an update of a hero she doesn't hold (yet) changes none of her lists
        Program.Perform("server player onUpdateHeroInfo [" + hero2.Replace("\"HeroID\":2", "\"HeroID\":5") + "]");
        Assert.Equal(new[] { 1, 2 }, me.List_Hero.Select(h => h["HeroID"]));
        // The unknown hero 5 gets no have-state, so the call returns 0.
        Assert.Equal(0, me.fn_GetHeroHaveState(5));

        // a waiting hero's update and removal
        Program.Perform("server player onUpdateHeroInfo [" + hero2.Replace("\"HeroID\":2", "\"HeroID\":3").Replace("\"lastDate\":-1", "\"lastDate\":99990") + "]");
        // The stored lastDate is relative. For example, with a date number of 99000, the pushed
        // 99990 is stored as 990.
        Assert.Equal(99990 - LocalTime.GetDateNum(), me.List_Hero_Still[0]["lastDate"]);
        Program.Perform("server player onRemoveHeroInfo [3]");
        Assert.Empty(me.List_Hero_Still);
        Assert.DoesNotContain("周幽王", Game.Show(Page + "List_Heros"));
        Assert.DoesNotContain(EngineLoop.exceptions, e => e.StackTrace.Contains("Avatar"));
    }

    [Fact]
    public void SoldiersAreDraggedIntoAHerosSlotsAndOff()
    {
        Avatar me = OpenHeroPage();
        // The True argument opens the soldier side of the extension. The equipment test passes
        // False. The two-second wait lets the panel finish opening.
        Program.Perform("click " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0/Soldiers_Bottom HeroConfig Click_OpenExtend True");
        Program.Perform("wait 2");
        // soldiers is the pulled-out soldier list, and slots is the first hero's row in the
        // extension.
        string soldiers = "List_Extend/List_Soldiers_Main/Scrooll_Parent/", slots = "Scrooll_Hero/Ref_ItemCell_0/Soldiers_Bottom/";
        // another hero's update leaves the pulled-out row alone
        Program.Perform("server player onUpdateHeroInfo [" + Heroes.Substring(Heroes.IndexOf("{\"HeroID\":2"), Heroes.IndexOf(",{\"HeroID\":3") - Heroes.IndexOf("{\"HeroID\":2")) + "]");
        Assert.Contains("Text_Name: 秦始皇", Game.Show(Page + "Scrooll_Hero/Ref_ItemCell_0"));
        int sent = Server.requests.Count;
        // Dropping soldier cell 0 onto Slot2 sends nothing.
        Drag(soldiers + "Ref_ItemCell_0/Sprite_Icon", slots + "Slot2");
        Assert.Equal(sent, Server.requests.Count);

        // Slot2 is zero-based, so the request names slot 3. The reply [1,3,3] sets SoldierID3 to
        // 3.
        Drag(soldiers + "Ref_ItemCell_2/Sprite_Icon", slots + "Slot2");
        Assert.Equal("reqSetSoldier(1,3,3)", Last());
        Program.Perform("server player respSetSoldier [1,3,3]");
        // This reply arrives without a matching request and is still applied. Afterwards slot 4
        // holds 2, and slot 2, which started with soldier 2, reads 0.
        Program.Perform("server player respSetSoldier [1,4,2]");
        // The final assertions read this same dictionary after later replies. They rely on each
        // reply updating the hero's entry in place.
        Dictionary<string, int> hero = me.fn_GetListInfo_Hero(1);
        Assert.Equal(new[] { 1, 0, 3, 2, 0 }, Enumerable.Range(1, 5).Select(i => hero["SoldierID" + i]));

        Program.Perform("wait 1");
        // Dropping Slot0 onto the extension with no hold clears slot 1, so the request carries
        // soldier 0.
        Drag(slots + "Slot0", "List_Extend", 0);
        Assert.Equal("reqSetSoldier(1,1,0)", Last());
        Program.Perform("server player respSetSoldier [1,1,0]");
        // A reply carrying -2 leaves SoldierID5 at 0.
        Program.Perform("server player respSetSoldier [1,5,-2]");
        Assert.Equal(0, hero["SoldierID1"]);
        Assert.Equal(0, hero["SoldierID5"]);
        Assert.DoesNotContain(EngineLoop.exceptions, e => e.StackTrace.Contains("Icon_Drag") || e.StackTrace.Contains("Avatar"));
    }

    [Fact]
    public void EquipmentIsDraggedOntoAHeroAndOffAndTheRowShowsIt()
    {
        Avatar me = OpenHeroPage();
        Program.Perform("click " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0/Equip/Equip_Icon HeroConfig Click_OpenExtend False");
        Program.Perform("wait 2");
        // The first equipment cell is equip 2, dropped on hero 1's equip icon.
        Drag("List_Extend/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_0/Equip/Sprite_Icon", "Scrooll_Hero/Ref_ItemCell_0/Equip/Equip_Icon", 0);
        Assert.Equal("reqSetEquip(1,2)", Last());
        Program.Perform("server player respSetEquip [1,2]");
        Assert.Equal(2, me.fn_GetListInfo_Hero(1)["EquipID"]);
        Assert.Equal(Page + "Scrooll_Hero/Ref_ItemCell_0/Equip/Text_Name: 玛瑙带钩", Game.Show(Page + "Scrooll_Hero/Ref_ItemCell_0/Equip"));
        // A reply with -1 leaves the hero's EquipID at 2.
        Program.Perform("server player respSetEquip [1,-1]");
        Assert.Equal(2, me.fn_GetListInfo_Hero(1)["EquipID"]);

        Drag("Scrooll_Hero/Ref_ItemCell_0/Equip/Equip_Icon", "List_Extend", 0);
        Assert.Equal("reqSetEquip(1,0)", Last());
        Program.Perform("server player respSetEquip [1,0]");
        // Once the reply [1,0] applies, the row's Equip node shows no text.
        Assert.Equal("", Game.Show(Page + "Scrooll_Hero/Ref_ItemCell_0/Equip"));
    }

    [Fact]
    public void InventoriesFollowTheServerAndARowOpensItsInfoPage()
    {
        // a soldier's update at login, before the page's lists are built, shows once the soldier tab opens (no list yet,
        // as at the app's start: statics outlive EngineLoop.Reset)
        Soldier_SetParament.self = null;
        Avatar me = OpenHeroPage("onUpdateBarrackInfo", "[{\"typeID\":2,\"canUse\":1,\"lastDate\":99000}]");
        // Label 3 shows the equipment lists. The assertions after it read List_Equips and find no
        // hero list on the page.
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 3");
        Program.Perform("server player onUpdateEquipInfo [{\"equipID\":4,\"canUse\":0,\"lastDate\":99000,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":0}]");
        // Same relative storage as heroes: 99000 minus today's date number.
        Assert.Equal(99000 - LocalTime.GetDateNum(), me.fn_GetListInfo_EquipStill(4)["lastDate"]);
        // Equip 1 becomes usable and shows as cell 1 of the main equipment list.
        Program.Perform("server player onUpdateEquipInfo [{\"equipID\":1,\"canUse\":1,\"lastDate\":0,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":0}]");
        Assert.Contains("Ref_ItemCell_1/Text_Name: 琥珀带钩", Game.Show(Page + "List_Equips/List_Equips_Main"));
        Assert.DoesNotContain("List_Heros_Main", Game.Show("Canvas/B_HeroSetting"));

        Program.Perform("server player onUpdateBarrackInfo [{\"typeID\":3,\"canUse\":0,\"lastDate\":0}]");
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 2");
        // The type 3 barrack made unusable is listed in waiting cell 1. Main cell 1 shows type 2's
        // remaining days from the login push: 99000 minus the date number.
        Assert.Contains("Ref_ItemCell_1/Text_Name: 剑兵", Game.Show(Page + "List_Soldiers/List_Waiting"));
        Assert.Contains("Ref_ItemCell_1/Text_DayStr/Child0: " + (99000 - LocalTime.GetDateNum()), Game.Show(Page + "List_Soldiers/List_Soldiers_Main"));
        // and back to usable
        Program.Perform("server player onUpdateBarrackInfo [{\"typeID\":3,\"canUse\":1,\"lastDate\":-1}]");
        Assert.DoesNotContain("剑兵", Game.Show(Page + "List_Soldiers/List_Waiting"));
        // Set usable again, type 3 leaves the waiting list and takes main cell 2.
        Assert.Contains("Ref_ItemCell_2/Text_Name: 剑兵", Game.Show(Page + "List_Soldiers/List_Soldiers_Main"));

        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 1");
        // A touch down followed at once by the click counts as a tap and opens hero 2's info page.
        Program.Perform("touch down " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_1/Level_Bottom");
        Program.Perform("click " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_1 Item_Parament Click_OpenHeroInfo");
        Assert.Contains("Canvas/K_HeroData/Text_Name: 胡亥", Game.Show("Canvas/K_HeroData"));
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        // The same quick press-and-click on soldier cell 0 opens its info page.
        Program.Perform("touch down " + Page + "List_Soldiers/List_Soldiers_Main/Scrooll_Parent/Ref_ItemCell_0/Text_Name");
        Program.Perform("click " + Page + "List_Soldiers/List_Soldiers_Main/Scrooll_Parent/Ref_ItemCell_0 Item_Parament Click_OpenSoldierInfo");
        Assert.Contains("Canvas/L_SoldierData/Text_Class: 刀兵", Game.Show("Canvas/L_SoldierData"));

        // a slow press is not a tap
        Program.Perform("click Canvas UI_ShowMode fn_GoBack");
        // A one-second hold between the press and the click leaves the info page inactive.
        Program.Perform("touch down " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0/Level_Bottom");
        Program.Perform("wait 1");
        Program.Perform("click " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0 Item_Parament Click_OpenHeroInfo");
        Assert.False(Program.Find("Canvas/K_HeroData").activeInHierarchy);
        // Unlike the other tests, this one fails on any exception at all.
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void AnAbilityWithEnoughPointsIsConfirmedAndRequested()
    {
        Avatar me = OpenHeroPage();
        Program.Perform("click " + Page + "List_Heros/List_Heros_Main/Scrooll_Parent/Ref_ItemCell_0/Abilitys Item_Parament Click_OpenHeroAbility");
        // Hero 1's two ability points are shown.
        Assert.Contains("Canvas/Black_Ability/Text_AbilityPoint: 2", Game.Show("Canvas/Black_Ability"));
        Program.Perform("touch click Canvas/Black_Ability/Panel_Equip/Ability2");
        // Clicking an ability with enough points opens the confirm panel. The request goes out
        // only on confirm.
        Assert.True(Program.Find("Canvas/Black_Ability/Black_AddAbility").activeSelf);
        Program.Perform("click Canvas/Black_Ability HeroAbility Click_EnterAddAbility");
        Assert.Equal("reqActivateHeroAbility(1,2)", Last());
        // The reply raises the value under GetAbilityName_ByType(1) to 2, and the points text
        // drops to 0.
        Program.Perform("server player respActivateHeroAbility [1,2,0,0]");
        Assert.Equal(2, me.fn_GetListInfo_Hero(1)[me.GetAbilityName_ByType(1)]);
        Assert.Equal("Canvas/Black_Ability/Text_AbilityPoint: 0", Game.Show("Canvas/Black_Ability/Text_AbilityPoint"));

        // too few points: only a tip; the server's error leaves the hero as it was
        int sent = Server.requests.Count;
        // With 0 points left, Ability4 sends no request.
        Program.Perform("touch click Canvas/Black_Ability/Panel_BackSoldier/Ability4");
        Assert.Equal(sent, Server.requests.Count);
        // A reply whose last value is 6 leaves the value under GetAbilityName_ByType(3) at 0.
        Program.Perform("server player respActivateHeroAbility [1,4,0,6]");
        Assert.Equal(0, me.fn_GetListInfo_Hero(1)[me.GetAbilityName_ByType(3)]);

        // the super-stamina panel is redrawn for the hero whose ability went up
        Program.Perform("server player respActivateHeroAbility [1,10,0,0]");
        Assert.DoesNotContain(EngineLoop.exceptions, e => e.StackTrace.Contains("HeroAbility"));
    }

    [Fact]
    public void ARecentlyRecruitedHeroIsDismissedWithItsRefund()
    {
        Avatar me = OpenHeroPage();
        Program.Perform("click Canvas/B_HeroSetting DismissHero Click_OpenDismissListWindow");
        // Only hero 2 is offered for dismissal, in cell 0.
        Assert.Contains("Ref_ItemCell_0/Text_Dismiss/Text_Num: 3", Game.Show(Page + "dis_SetPara"));
        Program.Perform("click " + Page + "dis_SetPara/Scrooll_Parent/Ref_ItemCell_0 Item_Parament Click_OpenAskHeroDismiss");
        Assert.Contains("<胡亥>", Game.Show(Page + "Text_Content"));
        // The refund shown is hero 2's recruitPrice of 50.
        Assert.Equal(Page + "Text_MoneyNum: 50金版。", Game.Show(Page + "Text_MoneyNum"));
        Program.Perform("click Canvas/B_HeroSetting DismissHero Click_DismissHero");
        Assert.Equal("reqDismissHero(2)", Last());
        // The success reply removes hero 2: the dismiss list empties, its info lookup returns null
        // and its have-state reads 0.
        Program.Perform("server player respDismissHero [2,0]");
        Assert.Equal("", Game.Show(Page + "dis_SetPara"));
        Assert.Null(me.fn_GetListInfo_Hero(2));
        Assert.Equal(0, me.fn_GetHeroHaveState(2));

        // the current hero is never sent
        int sent = Server.requests.Count;
        // Calling the avatar directly with the current hero 1 sends no request.
        me.reqDismissHero(1);
        Assert.Equal(sent, Server.requests.Count);
    }

    [Fact]
    public void TheManorBooksShowWhatThePlayerHasCollected()
    {
        OpenHeroPage();
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene 8");
        // The hero book's counter reads 2, which matches the two heroes in List_Hero.
        Assert.Equal("Canvas/E_Guide/LableArray0/Child1: 2 / 70", Game.Show("Canvas/E_Guide/LableArray0"));
        string heroes = Game.Show("Canvas/E_Guide/ScroollArray0");
        Assert.Contains("Ref_ItemCell_1/Text_Introduce/Text_Name: 胡亥", heroes);
        // Cell 3, whose hero is not held, shows the unknown title key.
        Assert.Contains("Ref_ItemCell_3/Text_Title: IDS_BOOKTABLE_Unknown", heroes);
        // Each move is followed by a one-second wait before the next book's list is read.
        Program.Perform("click Canvas/E_Guide ZJ_ShareScript fn_MoveZhuJian 2");
        Program.Perform("wait 1");
        // Equip 2, which the onEquipCollection push listed with status 2, appears in the second
        // book.
        Assert.Contains("Ref_ItemCell_1/Text_Introduce/Text_Name: 玛瑙带钩", Game.Show("Canvas/E_Guide/ScroollArray1"));
        Program.Perform("click Canvas/E_Guide ZJ_ShareScript fn_MoveZhuJian 3");
        Program.Perform("wait 1");
        string bases = Game.Show("Canvas/E_Guide/ScroollArray2");
        Assert.Contains("Ref_ItemCell_1/Text_Name: 合纵", bases);
        Assert.Contains("Ref_ItemCell_2/Text_Title: IDS_BOOKTABLE_Unknown", bases);
        // The strategy books are read without moving to them.
        Assert.Contains("Ref_ItemCell_1/Child2: 秦始皇：", Game.Show("Canvas/E_Guide/Book4_HeroStrategy"));
        Assert.Contains("Ref_ItemCell_4/Child2: 戟兵：", Game.Show("Canvas/E_Guide/Book5_SoldierStrategy"));
    }
}
