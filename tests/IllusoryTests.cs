using System.Collections.Generic;
using System.Linq;
using KBEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The city panorama, the world map, the PVE panel and the illusory map, driven as the host drives them.
public class IllusoryTests
{
    const string Map = "Canvas/Panel_RandomMap";

    static void Do(params string[] lines) { foreach (string line in lines) Program.Perform(line); }

    // The requests of that name, without the entity id (each test logs a new Avatar in).
    static string Requests(string method)
    {
        return string.Join("\n", Server.requests.Where(r => r.method == method).Select(r => r.ToString().Substring(r.ToString().IndexOf('.') + 1)));
    }

    // Back in the main city with a main hero (stamina 5, level 1, exp 20) and 3/5 illusory HP, 40 power, 2 fragments.
    static void Start()
    {
        Game.Start("alice");
        Do("click Canvas UI_ShowMode fn_GoBack_Tut", "click Canvas UI_ShowMode fn_GoBack", "wait 1",
            "server player onHeroInfoList [{\"values\":[{\"HeroID\":1,\"EquipID\":0,\"SoldierID1\":1,\"SoldierID2\":2,\"SoldierID3\":3,\"SoldierID4\":0,\"SoldierID5\":0,"
            + "\"Stamina\":5,\"HeroHp\":10,\"Level\":1,\"Exp\":20,\"lastDate\":-1,\"recruitPriceType\":0,\"recruitPrice\":0,\"recruitDate\":0,\"Abilities\":[],\"AbilityPoint\":0}]}]",
            "server player respChangeHero [1,0]",
            "set player illusoryHP 3", "set player illusoryMaxHP 5", "set player illusoryPower 40", "set player illusoryHPFragment 2");
    }

    // A saved map: start, battle 1, box, mystery, hot spring, inn, battle 2, the end battle and the award box, in a line.
    static string SavedMap(params int[] open)
    {
        int[] types = { 6, 1, 2, 3, 4, 5, 1, 7, 8 };
        var rows = types.Select((t, i) => "{\"isFeeder\":0,\"id\":" + i + ",\"posX\":" + (i < 3 ? 330 : 530) + ",\"posY\":" + (330 + 200 * i)
            + ",\"iconType\":" + t + ",\"num\":" + (i == 1 ? 1 : i == 6 ? 2 : 0) + ",\"view\":0,\"isOpen\":" + (i == 0 || open.Contains(i) ? 1 : 0) + "}");
        return "server player onSendIllusoryDataList [0,{\"values\":[" + string.Join(",", rows) + "]},2]";
    }

    // The pushes of the login reach the main UI when it is built again, as after a battle.
    static void EnterSavedMap(params int[] open)
    {
        Do(SavedMap(open), "server player onSendIllusoryItemList [{\"values\":[{\"id\":1,\"num\":1},{\"id\":2,\"num\":1},{\"id\":4,\"num\":1},{\"id\":5,\"num\":2}]}]",
            "server player onSendIllusoryBattleDataList [{\"values\":[{\"id\":1,\"heroID\":2,\"hp\":8,\"equipID\":1,\"soldierID1\":1,\"soldierID2\":2,\"soldierID3\":3,\"soldierID4\":4,\"soldierID5\":0}]}]",
            "click clientapp UI fn_ResetToMainUI", "wait 1", "click Canvas UI_ShowMode fn_GoBack_PVE True",
            "click " + Map + " RandomMap Click_CreateOrLoadMap", "wait 1");
    }

    [Fact]
    public void ThePanoramaPansAndHidesItsSignpostsAndTheWorldMapShowsATower()
    {
        Start();
        Drag_City city = UI_ShowMode.self.CityScript;
        float x = city.CityDown.anchoredPosition.x;
        Do("touch drag Canvas/CityScript 120 0", "touch up Canvas/CityScript", "frames 5");
        Assert.True(city.CityDown.anchoredPosition.x > x);

        Do("click Canvas/CityScript Drag_City fn_ShowAllButtons Canvas/BT_MainButtonShow", "wait 1");
        Assert.Equal("显示路标", Program.Find("Canvas/BT_MainButtonShow").GetComponent<Text>().text);
        Do("click Canvas/CityScript Drag_City fn_ClickMainButton 5", "wait 1");
        Assert.Equal(UI_ShowMode.SwitchedScene.A_MainCity, UI_ShowMode.self.CurScene);
        Do("click Canvas/CityScript Drag_City fn_ShowAllButtons Canvas/BT_MainButtonShow", "wait 1",
            "click Canvas/CityScript Drag_City fn_ClickMainButton 5", "wait 1");
        Assert.Equal(UI_ShowMode.SwitchedScene.M_Map, UI_ShowMode.self.CurScene);

        var map = Program.Find("Canvas/M_Map/Map").GetComponent<RectTransform>();
        Vector2 at = map.anchoredPosition;
        Do("touch down Canvas/M_Map/Map", "touch drag Canvas/M_Map/Map 40 -30", "touch up Canvas/M_Map/Map");
        Assert.Equal(at + new Vector2(40, -30), map.anchoredPosition);
        Input.mouseHeld[1] = true;   // the right button zooms, down to a fifth
        Do("touch drag Canvas/M_Map/Map 0 -10");
        Assert.Equal(0.5f, map.localScale.x, 3);
        Do("touch drag Canvas/M_Map/Map 0 -100");
        Input.mouseHeld[1] = false;
        Assert.Equal(0.2f, map.localScale.x, 3);

        Do("click Canvas/M_Map/Map/Tower TowerParament Click_TowerIcon");
        string info = Game.Show("Canvas/M_Map/Map/Tower/TowerInfoScript");
        Assert.Contains("Text_TowerName: 南武城", info);
        Assert.Contains("Text_State: 被韩国进攻", info);
        Do("click Canvas/M_Map/Map/Tower/TowerInfoScript TowerInfo Click_EnterEncounter", "wait 1");
        Assert.Equal(UI_ShowMode.SwitchedScene.H_Encounter, UI_ShowMode.self.CurScene);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ThePvePanelMarksTheCurrentSoldierMapAndItsEntryWindowOffersANewChallenge()
    {
        Start();
        Do("server player onSendIllusoryTemplate [3,4,1,1,1,1,2]", "click clientapp UI fn_ResetToMainUI", "wait 1",
            "click Canvas UI_ShowMode fn_GoBack_PVE True");
        string items = Game.Show("Canvas/Panel_Pve/Scrooll_Parent");
        Assert.Contains("SoldierItem_1/Text: 刀兵幻境", items);
        Assert.Contains("SoldierItem_1/TopMask/Text: 当前", items);
        Assert.Contains("SoldierItem_2/TopMask/Text: 未解锁", items);
        Assert.Equal("Canvas/Panel_Pve/Button_Soldiers/Text_base: 0 / 2", Game.Show("Canvas/Panel_Pve/Button_Soldiers"));

        Do("touch click Canvas/Panel_Pve/Scrooll_Parent/SoldierItem_1");
        string window = Game.Show("Canvas/Panel_Pve/Black_EntryIllusory");
        Assert.Contains("Text_Content2: 挑战新的幻境", window);
        Assert.Contains("LabBottom/Text: 刀兵幻境", window);
        Assert.Contains("Text_God: 天象：攻击", window);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ANewMapIsMadeFromTheTemplateAndSavedAndASavedMapIsLoadedWithoutSaving()
    {
        Start();
        Random.InitState(14);
        Do("server player onSendIllusoryTemplate [0,4,1,1,1,1,2]", "click Canvas UI_ShowMode fn_GoBack_PVE True",
            "click " + Map + " RandomMap Click_CreateOrLoadMap", "wait 1");
        Server.Request save = Server.requests.Single(r => r.method == "reqSetIllusoryDataList");
        var rows = (List<object>)((Dictionary<string, object>)save.args[0])["values"];
        Assert.Equal(6, (int)((Dictionary<string, object>)rows[0])["iconType"]);
        Assert.Contains(rows, r => (int)((Dictionary<string, object>)r)["iconType"] == 7);
        Assert.Contains(rows, r => (int)((Dictionary<string, object>)r)["iconType"] == 8);
        Assert.Same(rows, UI.inst.player().MapList);
        Assert.Equal("Canvas/Panel_RandomMap/Text_Hp: 3", Game.Show(Map + "/Text_Hp"));
        Assert.Equal("Canvas/Panel_RandomMap/Text_Power: 40", Game.Show(Map + "/Text_Power"));
        Assert.Equal("Canvas/Panel_RandomMap/Text_MaxPower: 100", Game.Show(Map + "/Text_MaxPower"));
        Assert.Equal(0.4f, RandomMap.self.Fragment.fillAmount, 3);

        Start();
        EnterSavedMap();
        Assert.DoesNotContain(Server.requests, r => r.method == "reqSetIllusoryDataList");
        Assert.Equal(9, Program.Find(Map + "/IconParent").transform.childCount);
        Assert.Equal("Canvas/Panel_RandomMap/ItemIcons4/Text: 2", Game.Show(Map + "/ItemIcons4"));
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void FightingANodeAsksTheServerAndItsResultOpensTheRoadsBehindIt()
    {
        Start();
        EnterSavedMap();
        Do("click " + Map + "/IconParent/Icons1_2 IconParam Click_IconType");
        Assert.False(RandomMap.self.Panel_Battle.gameObject.activeSelf);

        Do("click " + Map + "/IconParent/Icons1_1 IconParam Click_IconType");
        Assert.Contains("Text_Hero: 未知", Game.Show(Map + "/Panel_Battle/Frame"));
        Do("click " + Map + " RandomMap Click_TestEntryBattle False");
        Assert.Equal("reqEnterIllusoryBattle(1, 100)", Requests("reqEnterIllusoryBattle"));

        // full power: the roulette may draw from the super list; the drawn effect goes with the request
        Do("set player illusoryPower 100", "click " + Map + " RandomMap Click_TestEntryBattle True");
        Assert.True(LevelAffect.self.Button_Super.interactable);
        Do("wait 4", "touch click " + Map + "/Panel_BattleAward/ButtonQian", "wait 1");
        Assert.EndsWith("reqEnterIllusoryBattle(1, " + LevelAffect.self.affectID + ")", Requests("reqEnterIllusoryBattle"));
        Do("server player respEnterIllusoryBattle [3]");
        Assert.False(RandomMap.self.Panel_BattleAward.gameObject.activeSelf);

        Do("set player inBattle 1", "set player spaceType 5", "space illusory", "wait 1",
            "server player onIllusoryBattleResult [1,1,4,30,0]");
        Dictionary<string, int> hero = UI.inst.player().fn_GetListInfo_Hero(1);
        Assert.Equal(1, hero["Level"]);
        Assert.Equal(50, hero["Exp"]);
        Assert.Equal(4, hero["Stamina"]);

        Do("set player inBattle 0", "click clientapp UI fn_ResetToMainUI", "wait 1", "click Canvas UI_ShowMode fn_GoBack_PVE True",
            "click " + Map + " RandomMap Click_CreateOrLoadMap", "wait 1", "click " + Map + "/IconParent/Icons1_2 IconParam Click_IconType");
        Assert.True(RandomMap.self.Panel_Battle.gameObject.activeSelf);
        Assert.Empty(EngineLoop.exceptions);
    }

    [Fact]
    public void ItemsBoxesTheWheelTheSpringAndTheInnAskTheServerAndShowItsAnswers()
    {
        Start();
        EnterSavedMap();
        Do("click " + Map + "/IconParent/Icons1_1 IconParam Click_IconType", "click " + Map + " RandomMap Click_UseItem 1",
            "server player respIllusoryUseItem [1,1,0,0]");
        Assert.Contains("Text_Hero: 胡亥", Game.Show(Map + "/Panel_Battle/Frame"));
        Do("click " + Map + " RandomMap Click_UseItem 5", "server player respIllusoryUseItem [5,1,0,1]");
        Assert.True(Program.Find(Map + "/IconParent/Icons1_1").GetComponent<IconParam>().isOpen);

        Do("click " + Map + "/IconParent/Icons2_0 IconParam Click_IconType", "click " + Map + " RandomMap Click_reqIllusoryOpenBox",
            "server player respIllusoryOpenBox [2,4,1]");
        Assert.Equal("Canvas/Panel_RandomMap/Panel_Frame_Tips/Frame/BottomFrame/ContentBoard/Text_Content: 获得鸡血 1个", Game.Show(Map + "/Panel_Frame_Tips"));
        Assert.Equal("Canvas/Panel_RandomMap/ItemIcons3/Text: 2", Game.Show(Map + "/ItemIcons3"));

        Do("click " + Map + "/IconParent/Icons3_0 IconParam Click_IconType", "click " + Map + "/Panel_Mystery Fan Click_StartRotate", "wait 6",
            "click " + Map + "/Panel_Mystery Fan Click_StopRotate", "wait 13");
        Assert.Matches(@"^reqIllusoryOpenMystery\(3, [1-8]\)$", Requests("reqIllusoryOpenMystery"));

        Do("click " + Map + "/IconParent/Icons4_0 IconParam Click_IconType", "click " + Map + " RandomMap Click_reqUseHotSpring",
            "server player respUseHotSpring [4,0]");
        Assert.Contains("温泉疗养", Game.Show(Map + "/Panel_Frame_Tips"));

        Do("click " + Map + "/IconParent/Icons5_0 IconParam Click_IconType", "wait 1");
        Assert.Contains("Text_SleepTime: 可以休息", Game.Show(Map + "/Panel_Inn"));
        Do("click " + Map + " RandomMap Click_reqUseInn");
        Assert.Equal("reqTakeReset()", Requests("reqTakeReset"));
        Assert.Empty(EngineLoop.exceptions);
    }

    // The award box ends the map; a refresh that the gold check refuses keeps it, one that passes asks the server,
    // whose reply makes a new map; a revive asks the server.
    [Fact]
    public void TheAwardEndsTheMapWhichIsRefreshedOrRevivedOnlyWithGold()
    {
        Start();
        EnterSavedMap(1, 2, 3, 4, 6, 7);
        Do("click " + Map + "/IconParent/Icons12_0 IconParam Click_IconType", "server player respIllusoryOpenBox [8,0,0]",
            "server player onIllusoryAward [0,0,0,500,0]");
        Assert.Equal("Canvas/Panel_RandomMap/Panel_Frame_Award/Frame/BottomFrame/ContentBoard/Text_Content: 获得铜币500", Game.Show(Map + "/Panel_Frame_Award"));
        Do("click " + Map + " RandomMap Click_EndToGetAward", "click Canvas UI_ShowMode fn_GoBack_PVE True");
        Assert.Equal(3, RandomMap.self.GetIllusoryState());

        Do("set player gold 0", "click " + Map + " RandomMap Click_reqIllusoryRefresh");
        Assert.Equal(3, RandomMap.self.GetIllusoryState());
        Assert.DoesNotContain(Server.requests, r => r.method == "reqIllusoryRefresh");

        Do("set player gold 50", "click " + Map + " RandomMap Click_reqIllusoryRefresh", "server player onSendIllusoryTemplate [0,3,1,0,0,0,3]",
            "server player respIllusoryRefresh [0]");
        Assert.Equal(UI_ShowMode.SwitchedScene.M_Illusory, UI_ShowMode.self.CurScene);
        Assert.Single(Server.requests, r => r.method == "reqSetIllusoryDataList");

        Do("set player illusoryHP 0", "click " + Map + " RandomMap Click_reqIllusoryRecovery");
        Assert.Equal(4, RandomMap.self.GetIllusoryState());
        Assert.Equal("reqIllusoryRecovery()", Requests("reqIllusoryRecovery"));
        Assert.Empty(EngineLoop.exceptions);
    }
}
