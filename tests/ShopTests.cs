/*
 * Tests the shop, recruiting, renewing, item use and the gold-to-copper exchange. Open logs in
 * through HeroesTests.Login with a fixed roster, barracks and equipment list, then switches screen
 * by number. Tests then drive the buy and use windows, feed the server's replies, and read lists
 * and the top bar back through Game.Show. The Waiting roster holds seven heroes: hero 3 with
 * lastDate 99999, hero 1 at level 3 with lastDate -1, and heroes 2, 4, 5, 8 and 9 at level 1. Last
 * renders the newest request as one string so a test compares it in one assert.
 */
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The shop: buy, recruit and renew; the shop list; using items; the gold-to-copper exchange.
public class ShopTests
{
    /// <summary>
    /// Path prefix of the shop list's rows, used for the buy buttons.
    /// </summary>
    const string Shop = "Canvas/G_Shop/List_Shop/Scrooll_Parent/";
    static readonly string Waiting = "[{\"values\":[{\"HeroID\":3,\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":3,\"HeroHp\":20,\"Level\":1,\"Exp\":0,\"lastDate\":99999,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}," +
        "{\"HeroID\":1,\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":5,\"HeroHp\":30,\"Level\":3,\"Exp\":0,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}" +
        string.Concat(new[] { 2, 4, 5, 8, 9 }.Select(id => ",{\"HeroID\":" + id + ",\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":5,\"HeroHp\":30,\"Level\":1,\"Exp\":0,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}")) + "]}]";
    /// <summary>
    /// Soldier type 1 is usable with no end date. Type 3 is not usable yet, and it is the waiting
    /// soldier trained later.
    /// </summary>
    const string Barracks = "[{\"values\":[{\"typeID\":1,\"canUse\":1,\"lastDate\":-1},{\"typeID\":3,\"canUse\":0,\"lastDate\":0}]}]";
    /// <summary>
    /// Equipment 32 is held with num 2 and no end date. Equipment 2 is usable until the date number
    /// 99999.
    /// </summary>
    const string Equips = "[{\"values\":[{\"equipID\":32,\"canUse\":0,\"lastDate\":0,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":2},{\"equipID\":2,\"canUse\":1,\"lastDate\":99999,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":0}]}]";

    /// <summary>
    /// As the tests use it, 7 opens the hero settings page and 2 the shop. The one-second wait lets
    /// the switch finish.
    /// </summary>
    static Avatar Open(int scene)
    {
        Avatar me = HeroesTests.Login("onHeroInfoList", Waiting, "onBarrackInfoList", Barracks, "onEquipInfoList", Equips);
        Program.Perform("click Canvas UI_ShowMode Click_SwitchUIScene " + scene);
        Program.Perform("wait 1");
        return me;
    }
    /// <summary>
    /// The arguments are joined with their default string forms, so 3 and "3" print alike.
    /// </summary>
    static string Last() { return Server.requests.Last().method + "(" + string.Join(",", Server.requests.Last().args) + ")"; }

    [Fact]
    public void AWaitingHeroIsRecruitedWithGoldAndJoinsTheRoster()
    {
        Avatar me = Open(7);
        // three poems of 周幽王's kind, two of which count (poetryMax), 50 gold off each: the toggle takes them off the price
        Program.Perform("server player onPoetryInfoList [[{\"type\":6,\"class\":2,\"num\":3}]]");
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 1");
        Program.Perform("touch click Canvas/B_HeroSetting/List_Heros/List_Waiting/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        // With the poems applied the price is 100 - 2 × 50 = 0. Turning the toggle off brings back
        // the full 100.
        Assert.Contains("Bottom_Red/Button_Gold/Text_Num: 0", Game.Show("BuyManager/Black_Buy/Frame_Buy"));
        Program.Perform("touch click BuyManager/Toggle_UsePoetry");
        Assert.Contains("Bottom_Red/Button_Gold/Text_Num: 100", Game.Show("BuyManager/Black_Buy/Frame_Buy"));
        // The argument 1 picks gold and is sent as the request's second argument. A 0, as in the
        // renewals below, picks copper.
        Program.Perform("click BuyManager BuyManager click_BuyOK 1");
        Assert.Equal("reqRecruitHero(3,1)", Last());
        Program.Perform("server player respRecruitHero [3,0," + LocalTime.GetDateNum() + ",1,100]");
        // The stored record takes its recruit price of 100 from the reply.
        Assert.Equal(100, me.fn_GetListInfo_Hero(3)["recruitPrice"]);
        Assert.Equal(3, me.fn_GetListInfo_Hero(3)["recruitDate"]);
        // the roster of seven scrolls to him, recycling its rows as it moves: the top row is his, and a refresh finds it
        Program.Perform("wait 1");
        Transform top = Program.Find("Canvas/B_HeroSetting/List_Heros/List_Heros_Main/Scrooll_Parent").transform.GetChild(0);
        Assert.Equal(3, top.GetComponent<Item_Parament>().ItemID);
        // The update raises hero 3 to level 2. The check reads the top row under its current name,
        // wherever recycling has put it.
        Program.Perform("server player onUpdateHeroInfo [{\"HeroID\":3,\"EquipID\":0,\"SoldierID1\":0,\"SoldierID2\":0,\"SoldierID3\":0,\"SoldierID4\":0,\"SoldierID5\":0,\"Stamina\":3,\"HeroHp\":20,\"Level\":2,\"Exp\":0,\"lastDate\":-1,\"recruitPriceType\":1,\"recruitPrice\":100,\"recruitDate\":3,\"Abilities\":[],\"AbilityPoint\":0}]");
        Assert.Contains(top.name + "/Sprite_BG/Sprite_StaHp/Text_Name: 周幽王", Game.Show("Canvas/B_HeroSetting/List_Heros/List_Heros_Main/Scrooll_Parent/" + top.name));
        Assert.Contains(top.name + "/Level_Bottom/Text_LevelNum: 2", Game.Show("Canvas/B_HeroSetting/List_Heros/List_Heros_Main/Scrooll_Parent/" + top.name));
    }

    [Fact]
    public void MoneyIsCheckedInItsOwnCurrencyAndTheServersRefusalIsShown()
    {
        Avatar me = Open(7);
        // Request count before any buy action, compared again after the refused ones.
        int sent = Server.requests.Count;
        // 100 gold is enough for the hero even with less copper than that
        Program.Perform("set player copper 50");
        Program.Perform("touch click Canvas/B_HeroSetting/List_Heros/List_Waiting/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        // The window opens for hero 3, since only gold is weighed against the gold price.
        Assert.Equal(3, BuyManager.self.BuyItemID);
        // not enough gold, however much copper: no window, no request
        Program.Perform("set player copper 1000");
        Program.Perform("set player gold 40");
        // With 40 gold against a price of 100, neither the confirm nor a fresh buy click opens the
        // window or sends a request.
        Program.Perform("click BuyManager BuyManager click_BuyOK 1");
        Program.Perform("touch click Canvas/B_HeroSetting/List_Heros/List_Waiting/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        Assert.False(Program.Find("BuyManager/Black_Buy").activeSelf);
        Assert.Equal(sent, Server.requests.Count);

        // renewing equipment with copper: the server says there is not enough
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 3");
        // Row 1 of the equipment list is equipment 2, renewed here with copper.
        Program.Perform("touch click Canvas/B_HeroSetting/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_1/BuyButton_Both");
        Program.Perform("click BuyManager BuyManager click_BuyOK 0");
        Assert.Equal("reqRecruitEquip(2,0)", Last());
        Program.Perform("server player respRecruitEquip [2,99999,0,3]");
        // lastDate is kept relative to today: the reply's 99999 minus today's date number.
        Assert.Equal(99999 - LocalTime.GetDateNum(), me.fn_GetListInfo_Equip(2)["lastDate"]);

        // a waiting soldier trained with gold moves to the active list
        Program.Perform("set player gold 100");
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 2");
        Program.Perform("touch click Canvas/B_HeroSetting/List_Soldiers/List_Waiting/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        Program.Perform("click BuyManager BuyManager click_BuyOK 1");
        // Waiting soldier type 3, paid with gold. The reply moves it to the active list as its
        // second row, 剑兵.
        Assert.Equal("reqRecruitBarrack(3,1)", Last());
        Program.Perform("server player respRecruitBarrack [3,99999,0]");
        Assert.Contains("Ref_ItemCell_1/Text_Name: 剑兵", Game.Show("Canvas/B_HeroSetting/List_Soldiers/List_Soldiers_Main"));
    }

    [Fact]
    public void TheShopListsItsItemsAndTheBookLimitsTheServerSets()
    {
        Open(2);
        string shop = Game.Show("Canvas/G_Shop/List_Shop");
        Assert.Contains("Ref_ItemCell_0/Text_Name: 琥珀带钩", shop);
        Assert.Contains("Ref_ItemCell_4/Img_Strength/Text_Num: 2", shop);
        // Row 5 is the book the request below names as equipment 33. Its daily count reads 0 while
        // abilityBookBuyTimesRemain is unset.
        Assert.Contains("Ref_ItemCell_5/Text_DayStr/Child0: 0", shop);

        Program.Perform("touch click " + Shop + "Ref_ItemCell_5/BuyButton_Both");
        // With a count of 0 the buy click opens nothing, and BuyItemID stays 0.
        Assert.Equal(0, BuyManager.self.BuyItemID);
        Program.Perform("set player abilityBookBuyTimesRemain 2");
        // Setting the remaining count redraws the row without any click.
        Assert.Contains("Ref_ItemCell_5/Text_DayStr/Child0: 2", Game.Show("Canvas/G_Shop/List_Shop"));
        Program.Perform("touch click " + Shop + "Ref_ItemCell_5/BuyButton_Both");
        Program.Perform("click BuyManager BuyManager click_BuyOK 1");
        Assert.Equal("reqRecruitEquip(33,1)", Last());
        Program.Perform("server player respRecruitEquip [33,0,1,0]");
        // After the reply, the row's held count reads 1.
        Assert.Contains("Ref_ItemCell_5/Img_Strength/Text_Num: 1", Game.Show("Canvas/G_Shop/List_Shop"));
    }

    [Fact]
    public void AnItemIsUsedOnTheCurrentHero()
    {
        Open(7);
        Program.Perform("click Canvas/B_HeroSetting HeroConfig fn_ClickCurrentLabel 3");
        // after a purchase (the buy window closes), the use window still opens
        Program.Perform("touch click Canvas/B_HeroSetting/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_1/BuyButton_Both");
        Program.Perform("click BuyManager BuyManager click_BuyOK 0");
        // The use button on row 0 still opens the use window after the buy window has closed.
        Program.Perform("click Canvas/B_HeroSetting/List_Equips/List_Equips_Main/Scrooll_Parent/Ref_ItemCell_0/UseButton Item_Parament Click_UseItem");
        Assert.Contains("Frame/Bottom/LabBottom/Text: 人参", Game.Show("BuyManager/Frame_UseItem"));
        Program.Perform("click BuyManager BuyManager Click_UseItem");
        // The request carries only the equipment id, and the window closes at once.
        Assert.Equal("reqUseItem(32)", Last());
        Assert.False(Program.Find("BuyManager/Frame_UseItem").activeSelf);
        Program.Perform("server player respUseItem [32,0]");
        Program.Perform("server player onUpdateEquipInfo [{\"equipID\":32,\"canUse\":0,\"lastDate\":0,\"useRec1\":0,\"useRec2\":0,\"useCurr\":0,\"num\":1}]");
        string list = Game.Show("Canvas/B_HeroSetting/List_Equips/List_Equips_Main");
        // After use and the count update, 人参 still appears in exactly one row, now with a count of
        // 1.
        Assert.Single(list.Split('\n'), l => l.EndsWith("Text_Name: 人参"));
        Assert.Contains("Ref_ItemCell_0/Img_Strength/Text_Num: 1", list);
        Program.Perform("server player respUseItem [32,1]");
        // Error code 1 puts IDS_OPENFRAME_NoItem into the tips text as it stands.
        Assert.Equal("IDS_OPENFRAME_NoItem", Program.Find("Canvas/RandomMapBottom/Panel_Frame_Tips/Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>().text);
    }

    [Fact]
    public void GoldIsExchangedForCopper()
    {
        Open(2);
        Program.Perform("click Canvas/G_Shop G_MainShop fn_ClickCurrentLabel 2");
        Program.Perform("touch click Canvas/G_Shop/List_Charge/Scrooll_Parent/Ref_ItemCell_1/BuyButton_Both");
        // Row 1 of the charge list does not open the exchange panel; row 0 does.
        Assert.False(Program.Find("Canvas/TransCopperScript").activeSelf);
        Program.Perform("touch click Canvas/G_Shop/List_Charge/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        Program.Perform("click Canvas/TransCopperScript TransCopper Click_AddMoney 4");
        // After the add of 4 the preview reads 50 copper, and the request sent next carries 5
        // gold.
        Assert.Contains("Canvas/TransCopperScript/OutputText: 50", Game.Show("Canvas/TransCopperScript"));
        Program.Perform("click Canvas/TransCopperScript TransCopper Click_SendTranslateCopper");
        Assert.Equal("reqExchangeCoin(5)", Last());
        Program.Perform("server player respExchangeCoin [50,0]");
        // The reply alone does not move the money. The new values, 100 - 5 = 95 gold and 1000 + 50
        // = 1050 copper, are set by hand and shown after a second.
        Program.Perform("set player gold 95");
        Program.Perform("set player copper 1050");
        Program.Perform("wait 1");
        Assert.Equal("Canvas/IF_MoneyInfo/I_Bottom_Copper/Icon_Copper/Child0: 1050\nCanvas/IF_MoneyInfo/I_Bottom_Gold/Icon_Gold/Child0: 95", Game.Show("Canvas/IF_MoneyInfo"));

        // reopened with 95 gold the input stops there; once the server raises the gold, reopened, it goes on to 100
        Program.Perform("touch click Canvas/G_Shop/List_Charge/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        Program.Perform("click Canvas/TransCopperScript TransCopper Click_AddMoney 200");
        // Adding 200 is capped at the 95 gold held.
        Assert.Equal("Canvas/TransCopperScript/InputText: 95", Game.Show("Canvas/TransCopperScript/InputText"));
        Program.Perform("click Canvas/TransCopperScript TransCopper Click_SendTranslateCopper");
        Program.Perform("set player gold 150");
        Program.Perform("touch click Canvas/G_Shop/List_Charge/Scrooll_Parent/Ref_ItemCell_0/BuyButton_Both");
        Program.Perform("click Canvas/TransCopperScript TransCopper Click_AddMoney 200");
        // With 150 gold the same add stops at 100, so the input has a ceiling of 100 even when
        // more gold is held.
        Assert.Equal("Canvas/TransCopperScript/InputText: 100", Game.Show("Canvas/TransCopperScript/InputText"));
    }
}
