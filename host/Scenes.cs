// The game's scenes are missing: these builders name only the root objects and the scripts on them that the
// game's code looks up (GameObject.Find, GetRootGameObjects, X.self, Camera.main). Everything under them comes
// from the scripts' own serialized fields and lookups, through the Unity stand-in's placeholders, except what the
// Inspector would set there for the screens the jobs reach: row prefabs' icons and buttons, list sizes, wiring of a
// control to its script, panels that start hidden.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Each scene name is bound to its builder; BattleLand also names the three roots its builder
    /// creates.
    /// </summary>
    public static void Register()
    {
        EngineLoop.RegisterScene("Start", BuildStart);
        EngineLoop.RegisterScene("MainUI", BuildMainUI);
        EngineLoop.RegisterScene("BattleLand", BuildBattleLand, "MainManager", "Player1", "Player2");
    }

    /// <summary>
    /// A root object named as the game looks it up, with the given scripts added in the order
    /// listed.
    /// </summary>
    static GameObject Root(string name, params System.Type[] scripts)
    {
        var go = new GameObject(name);
        foreach (System.Type t in scripts) go.AddComponent(t);
        return go;
    }

    // The first scene: the persistent session objects the game reaches before any screen.
    static void BuildStart()
    {
        GameObject app = Root("clientapp", typeof(clientapp), typeof(World), typeof(UI), typeof(JSonLoader), typeof(NameListLoder),
            typeof(DnyamicInfoManager), typeof(DFACheck), typeof(TutorialLevel));
        // UIManager outlives the main UI (its IE_EnterUIScene unloads BattleLand and loads MainUI, and the main UI
        // comes back on its CurSceneMode): it is kept with the session objects.
        GeneralResources art = Root("UIManager", typeof(UI_Manager), typeof(GeneralResources)).GetComponent<GeneralResources>();
        // UIManager goes under clientapp so it is kept with the session objects; false keeps its
        // local position rather than its world one.
        art.transform.SetParent(app.transform, false);
        System.Array.Resize(ref art.EquipIcon, 36); // the Inspector's size: ids up to 35, and EquipIcon[35] (UI_CopyItemSC.cs:56)
    }

    /// <summary>
    /// The tag is what Camera.main looks for, so each scene's camera is found through it.
    /// </summary>
    static GameObject Camera(string name, params System.Type[] scripts)
    {
        GameObject cam = Root(name, scripts);
        cam.tag = "MainCamera";
        cam.AddComponent<UnityEngine.Camera>();
        return cam;
    }

    static void BuildMainUI()
    {
        // Each scene builds its own EventSystem, because the UI's pointer and click events are
        // dispatched through it.
        Root("EventSystem", typeof(EventSystem));
        BuyManager buy = Root("BuyManager", typeof(BuyManager)).GetComponent<BuyManager>();
        // UI_ShowMode sits on the main camera with MainSound (Icon_Drag.cs:49, ClickScroollGuide.cs:14).
        GameObject canvas = Camera("Canvas", typeof(MainSound), typeof(UI_ShowMode));
        // The black fade starts clear and hidden, as each of its fades ends (UI_ShowMode.fn_FullScreenBlack).
        canvas.GetComponent<UI_ShowMode>().UI_BlackFade.alpha = 0;
        canvas.GetComponent<UI_ShowMode>().UI_BlackFade.gameObject.SetActive(false);
        // The buy window sits on its backdrop, which BuyManager shows and hides (Frame_Buy.parent) and the guide
        // checks (UI_ShowMode.Frame_Buy); it starts hidden.
        buy.Frame_Buy.SetParent(buy.transform.Find("Black_Buy"), false);
        (canvas.GetComponent<UI_ShowMode>().Frame_Buy = buy.Frame_Buy.parent.gameObject).SetActive(false);
        // RandomMap is added first, because the tips, help and fragment wiring further down fetch
        // it with GetComponent.
        canvas.transform.Find("Panel_RandomMap").gameObject.AddComponent<RandomMap>();
        // The friend and 1v1 challenge frames and the rows' small menu start closed; the menu holds its ten buttons
        // (its modes switch ButtonArray[0..9]); the friends' slide-out list's backdrop carries FriendPanel_Move.
        canvas.transform.Find("F_Friends").gameObject.AddComponent<ChallengeFriend>().EnterPanel.gameObject.SetActive(false);
        canvas.transform.Find("J_Match").gameObject.AddComponent<OneVsOneMain>().EnterPanel.gameObject.SetActive(false);
        // The match screen: its five rank balls, the 1v1 lists on their panels, and the match award popups.
        canvas.transform.Find("J_Match").gameObject.AddComponent<MatchScript>().Rank5Icon_Group.GetChild(4);
        canvas.transform.Find("J_Match/List_HY/List_Scrooll").gameObject.AddComponent<MatchListFrd_SetParament>();
        canvas.transform.Find("J_Match/List_DF/List_Scrooll").gameObject.AddComponent<MatchListTop_SetParament>();
        canvas.transform.Find("F_Friends/FriendList_Script").gameObject.AddComponent<Friends_SetParament>();
        canvas.transform.Find("F_Friends/AddFriendList_Script").gameObject.AddComponent<AddFriends_SetParament>();
        // OneVsOneMain was added to J_Match just above; its two list panels are GameObjects, so
        // the list scripts go straight on them.
        canvas.transform.Find("J_Match").GetComponent<OneVsOneMain>().ClgListPanel.AddComponent<Challenge_SetParament>();
        canvas.transform.Find("J_Match").GetComponent<OneVsOneMain>().RankListPanel.AddComponent<ChallengeRank_SetParament>();
        canvas.AddComponent<AwardShow>();
        SmallMenu menu = canvas.transform.Find("SmallMenu").gameObject.AddComponent<SmallMenu>();
        menu.MenuRect.gameObject.SetActive(false);
        // The names run ButtonArray0 to ButtonArray9, so with the list empty beforehand, index i
        // holds the button named with i.
        for (int i = 0; i < 10; i++) menu.ButtonArray.Add((RectTransform)menu.MenuRect.Find("ButtonArray" + i));
        canvas.transform.Find("F_Friends/FriendPanel_Move").gameObject.AddComponent<FriendPanel_Move>();
        canvas.transform.Find("Panel_RandomMap/IconRef/NumBottom");
        canvas.transform.Find("Panel_RandomMap/Panel_Battle").gameObject.SetActive(false);
        canvas.transform.Find("Panel_RandomMap/Panel_BattleAward").gameObject.AddComponent<LevelAffect>().gameObject.SetActive(false);
        canvas.transform.Find("Panel_RandomMap/Panel_Mystery").gameObject.AddComponent<Fan>();
        canvas.transform.Find("M_Map/Map").gameObject.AddComponent<MapZoom>();
        canvas.transform.Find("M_Map/Map/Tower").gameObject.AddComponent<TowerParament>();
        canvas.transform.Find("A_MainCity").gameObject.AddComponent<PeopleMain>();
        canvas.transform.Find("LevelUpQuestTips").gameObject.AddComponent<LevelUpQuestTips>();
        canvas.transform.Find("O_Setting/ScrollStaff").gameObject.AddComponent<ScrollStaff>();
        // The tips and help frames sit under RandomMapBottom, outside the map panel; the cast
        // throws if the found transform is not a RectTransform.
        canvas.transform.Find("Panel_RandomMap").GetComponent<RandomMap>().Panel_Frame_Tips = (RectTransform)canvas.transform.Find("RandomMapBottom/Panel_Frame_Tips");
        canvas.transform.Find("Panel_RandomMap").GetComponent<RandomMap>().Panel_Frame_Help = (RectTransform)canvas.transform.Find("RandomMapBottom/Panel_Frame_Help");
        // The backdrop starts hidden; an inactive object still takes the scripts added to it
        // below.
        canvas.transform.Find("C_Court").gameObject.AddComponent<C_CourtMain>().ZhengWu_Black.gameObject.SetActive(false);
        canvas.transform.Find("C_Court/ZhengWu_Black").gameObject.AddComponent<ZhengWu_Main>();
        canvas.transform.Find("C_Court/ZhengWu_Black/Frame_LingShang").gameObject.AddComponent<ZhengWu1_SetParament>();
        canvas.transform.Find("C_Court/ZhengWu_Black/Frame_ZhengWu").gameObject.AddComponent<ZhengWu2_SetParament>();
        C3_ShanCai handout = canvas.transform.Find("C_Court/C3_ShanCai").gameObject.AddComponent<C3_ShanCai>();
        // The slider's new value is dropped, because both handlers take no argument.
        handout.Slider_Money.onValueChanged.AddListener(value => handout.Drag_Slider_Money());
        handout.Slider_Count.onValueChanged.AddListener(value => handout.Drag_Slider_Count());
        List(canvas, "C_Court/Court_List", typeof(Court_SetParament), "List_Court");
        List(canvas, "P_KeXiangJu/KXJ_List", typeof(KXJ_SetParament), "List_KXJ");
        List(canvas, "P_KeXiangJu/ZK_List", typeof(ZK_SetParament), "List_ZK");
        List(canvas, "N_PlayerData/CJ_List", typeof(CJ_SetParament), "List_CJ");
        canvas.transform.Find("Panel_PoetrysScroll/Scrooll_ItemParent").parent.gameObject.AddComponent<Poetrys_SetParament>();
        canvas.transform.Find("D_Home/Sleep").gameObject.AddComponent<Sleep>();
        Finding finding = canvas.transform.Find("D_Home").gameObject.AddComponent<Finding>();
        finding.Text_Content = canvas.transform.Find("D_Home/ContentBottom/Text_Content").GetComponent<Text>();
        finding.Text_Tale = canvas.transform.Find("D_Home/TaleBottom/Text_Tale").GetComponent<Text>();
        // The hero page (hidden) and its lists (their content object, rows shown, row prefab), the row prefabs' icons
        // that are dragged or dropped on, and buy buttons, as the Inspector sets them.
        HeroConfig config = canvas.GetComponent<UI_ShowMode>().B_HeroSetting.GetComponent<HeroConfig>();
        config.gameObject.SetActive(false);
        config.transform.Find("PickIcon").gameObject.SetActive(false);
        config.List_Heros_Main.SetParent(config.List_Heros, false); // each tab holds its main list (HeroConfig.cs:345 puts it back there)
        config.List_Soldiers_Main.SetParent(config.List_Soldiers, false);
        config.List_Equips_Main.SetParent(config.List_Equips, false);
        // The out argument also stores each main list's content object in HeroConfig's matching
        // Scrooll_ field.
        GameObject heroRow = List(config.List_Heros_Main.GetComponent<Hero_SetParament>(), out config.Scrooll_Hero);
        heroRow.AddComponent<Item_Parament>(); // its page is linked in the prefab: a copy keeps the link
        Icon(heroRow, "Sprite_BG/Sprite_Icon", Icon_Drag.DragMode.DRAG_HERO, Icon_Drag.DropMode.NONE);
        // There are five soldier slots, Slot0 to Slot4, and each can be dragged out of or dropped
        // onto.
        for (int slot = 0; slot < 5; slot++) Icon(heroRow, "Soldiers_Bottom/Slot" + slot, Icon_Drag.DragMode.DRAG_SOLDIERREMOVE, Icon_Drag.DropMode.DROP_SOLDIER);
        Icon(heroRow, "Equip/Equip_Icon", Icon_Drag.DragMode.DRAG_EQUIPREMOVE, Icon_Drag.DropMode.DROP_EQUIP);
        // The waiting hero list's row is bought as a hero (1); its content object is not kept.
        Buy(List(config.List_Heros.Find("List_Waiting").GetComponent<StayHero_SetParament>(), out _), 1);
        GameObject soldierRow = List(config.List_Soldiers_Main.GetComponent<Soldier_SetParament>(), out config.Scrooll_Soldier);
        Icon(soldierRow, "Sprite_Icon", Icon_Drag.DragMode.DRAG_SOLDIER, Icon_Drag.DropMode.NONE);
        Buy(soldierRow, 2);
        Buy(List(config.List_Soldiers.Find("List_Waiting").GetComponent<StaySoldier_SetParament>(), out config.Scrooll_SoldierWait), 2);
        GameObject equipRow = List(config.List_Equips_Main.GetComponent<Equip_SetParament>(), out config.Scrooll_Equip);
        Icon(equipRow, "Equip/Sprite_Icon", Icon_Drag.DragMode.DRAG_EQUIP, Icon_Drag.DropMode.NONE);
        Buy(equipRow, 3);
        Buy(List(config.List_Equips.Find("List_Waiting").GetComponent<StayEquip_SetParament>(), out config.Scrooll_EquipWait), 3);
        DismissHero dismiss = config.gameObject.AddComponent<DismissHero>();
        // The Dismiss_SetParament is stored in dis_SetPara in the same expression that passes it
        // on.
        List(dismiss.dis_SetPara = config.transform.Find("dis_SetPara").gameObject.AddComponent<Dismiss_SetParament>(), out _);
        // The manor books: each scroll's list (the books' page starts hidden).
        ZJ_ShareScript books = canvas.GetComponent<UI_ShowMode>().E_Guide.GetComponent<ZJ_ShareScript>();
        books.gameObject.SetActive(false);
        // Scroll 0 holds the heroes' book, 1 the equipment's and 2 the base book; books four and
        // five are found by name.
        List(books.ScroollArray[0].gameObject.AddComponent<Book1_Heros>(), out _);
        List(books.ScroollArray[1].gameObject.AddComponent<Book2_Equips>(), out _);
        List(books.ScroollArray[2].gameObject.AddComponent<Book3_Base>(), out _);
        List(books.transform.Find("Book4_HeroStrategy").gameObject.AddComponent<Book4_HeroStrategy>(), out _);
        List(books.transform.Find("Book5_SoldierStrategy").gameObject.AddComponent<Book5_SoldierStrategy>(), out _);
        // The shop: the buy window's poetry toggle (its checkmark; it calls BuyManager.Click_ToggleChange_UsePoetry),
        // the two tabs' lists (the exchange tab starts hidden) and their row prefabs' buy buttons; the exchange window
        // (hidden), whose slider calls TransCopper.Drag_Slider.
        buy.Toggle_UsePoetry.graphic = buy.Toggle_UsePoetry.transform.Find("Background/Checkmark").gameObject.AddComponent<UnityEngine.UI.Image>();
        // The new on/off value is dropped, because the handler takes no argument.
        buy.Toggle_UsePoetry.onValueChanged.AddListener(on => buy.Click_ToggleChange_UsePoetry());
        G_MainShop shop = canvas.GetComponent<UI_ShowMode>().G_Shop.AddComponent<G_MainShop>();
        shop.List_Charge.gameObject.SetActive(false);
        Eq_SetParament shopList = shop.List_Shop.gameObject.AddComponent<Eq_SetParament>();
        GameObject shopRow = List(shopList, out _);
        shopList.ListHeight_Count = 5; // the shop's list is taller: five rows
        shopRow.transform.Find("Text_Name"); // its first child: the item's name (Eq_SetParamt.cs:33)
        Buy(shopRow, 3);
        Buy(List(shop.List_Charge.gameObject.AddComponent<Charge_SetParament>(), out _), 3);
        // The local and UI_ShowMode.TransCopperScript both end up with the same TransCopper
        // component.
        TransCopper exchange = canvas.GetComponent<UI_ShowMode>().TransCopperScript = canvas.transform.Find("TransCopperScript").gameObject.AddComponent<TransCopper>();
        exchange.slider.onValueChanged.AddListener(value => exchange.Drag_Slider());
        // It is hidden only after its slider is wired.
        exchange.gameObject.SetActive(false);
        // The ability tree: its panels' buttons and the abilities set on them (the panel starts hidden).
        HeroAbility ability = canvas.GetComponent<UI_ShowMode>().Black_Ability.GetComponent<HeroAbility>();
        ability.gameObject.SetActive(false);
        ability.Black_AddAbility.SetActive(false);
        // Each id names its button: 1 finds Ability1, 11 finds Ability11, and AbilityID gets the
        // same number.
        Abilities(ability.Panel_Equip, 1, 2);
        Abilities(ability.Panel_Soldier, 3);
        Abilities(ability.Panel_BackSoldier, 4);
        Abilities(ability.Panel_CallHelp, 5);
        Abilities(ability.Panel_CallHelpPos, 6);
        Abilities(ability.Panel_MoraleAttack, 7, 8);
        Abilities(ability.Panel_SuperStamina, 9);
        Abilities(ability.Panel_FarMove, 11);
        // the HP-fragment bar is a frame of its own inside the map panel (fn_SetModePartShow hides the Fragment's parent)
        canvas.transform.Find("Panel_RandomMap").GetComponent<RandomMap>().Fragment.transform.SetParent(canvas.transform.Find("Panel_RandomMap/FragmentFrame"), false);
        // Every recycled list (not those loaded whole from a text asset) shows four rows unless set above, and its
        // scroll view calls its fn_ScroollPos when its content moves (onValueChanged).
        foreach (CopyItem.Root_SetParament list in canvas.GetComponentsInChildren<CopyItem.Root_SetParament>(true).Where(l => l.GetComponents<List_LoadCopy>().Length == 0))
        {
            // Only zero is replaced, so the shop's five set above stays.
            if (list.ListHeight_Count == 0) list.ListHeight_Count = 4;
            // Each list needs a ScrollRect on its own object, or the next line throws.
            ScrollRect scroll = list.GetComponent<ScrollRect>();
            scroll.content = list.Scrooll_ItemParent;
            // The foreach variable is fresh on each iteration, so each listener calls its own
            // list.
            scroll.onValueChanged.AddListener(position => list.fn_ScroollPos());
        }
    }

    // A list that its scene fills from a text asset (List_LoadCopy), four rows, the scroll's content (its items' parent) first.
    static void List(GameObject canvas, string path, System.Type script, string data)
    {
        // The script goes on the scroll view, which is the parent of its content object
        // Scrooll_ItemParent.
        GameObject list = canvas.transform.Find(path + "/Scrooll_ItemParent").parent.gameObject;
        list.AddComponent(script);
        List_LoadCopy load = list.AddComponent<List_LoadCopy>();
        // Resources.Load gives null when no text asset sits at Datas/<data> under a Resources
        // folder.
        load.List_Base = Resources.Load<TextAsset>("Datas/" + data);
        load.ListHeight_Count = 4;
    }

    // A scrolled list: its content object "Scrooll_Parent" is its first child. Gives its row prefab.
    static GameObject List(CopyItem.Root_SetParament list, out RectTransform content)
    {
        content = list.Scrooll_ItemParent;
        // The content is renamed and moved to the first sibling so it is found both by name and as
        // child 0.
        content.name = "Scrooll_Parent";
        content.SetAsFirstSibling();
        return list.Ref_ItemCell;
    }

    // A row prefab's buy button, and the kind of thing the row holds (1 hero, 2 soldier, 3 equipment).
    static void Buy(GameObject row, int content)
    {
        // Each call adds a new Item_Parament; the hero row gets its own without a buy button.
        row.AddComponent<Item_Parament>().contentID = content;
        row.transform.Find("BuyButton_Both").gameObject.AddComponent<BuyButton_OpenWin>();
    }

    // An ability panel's buttons, each with the ability the Inspector sets on it.
    static void Abilities(RectTransform panel, params int[] ids)
    {
        foreach (int id in ids) panel.Find("Ability" + id).gameObject.AddComponent<Ability_Button>().AbilityID = id;
    }

    // An icon of a row prefab: a button that is dragged, or dropped on, in the given modes.
    static void Icon(GameObject row, string path, Icon_Drag.DragMode drag, Icon_Drag.DropMode drop)
    {
        GameObject icon = row.transform.Find(path).gameObject;
        icon.AddComponent<UnityEngine.UI.Button>();
        Icon_Drag d = icon.AddComponent<Icon_Drag>();
        d.dragMode = drag;
        d.dropMode = drop;
    }

    // A player's children are the blocks it creates: what its fields hold sits elsewhere in the scene. Its team link
    // prefab is LineRendererPF (the game looks for a team's link as "LineRendererPF(Clone)"); its battle line is
    // MainManager's. Player2 with its objects faces Player1 across the line (SoldierScript.InvertValue, oppBlocks[5 - x]).
    static void Player(string name, MainManager main, float facing)
    {
        // The player and a separate view object are both turned to the facing: 0 for Player1, and
        // 180 about the vertical axis for Player2.
        Transform player = Root(name, typeof(PlayerScript)).transform, view = new GameObject(name + "_View").transform;
        player.eulerAngles = view.eulerAngles = new Vector3(0, facing, 0);
        // The children are copied to a list first, because reparenting while walking the transform
        // would change what is being walked.
        foreach (Transform t in player.Cast<Transform>().ToList()) t.SetParent(view, false);
        // Instantiate names each copy after its source plus "(Clone)", so this name makes the team
        // links "LineRendererPF(Clone)".
        player.GetComponent<PlayerScript>().GroupLink.name = "LineRendererPF";
        player.GetComponent<PlayerScript>().BattleLine = main.BattleLine;
    }

    // The soldier prefabs are assets, not scene objects (kept under an inactive root): prefab i is of soldier type i
    // (fn_CreateNewSoldier takes SoldiersLibrary[typeID - 1]; fn_OpenSoldierInfo: typeID = soldierType + 1), and its
    // soldiers run (a team's attack moves by RunSpeed until it is done) and cost their type's "cost" in d_soldiers
    // (ActionConsume). The flag (Chen Zhen's skill plants it) is a soldier prefab of type FLAG.
    static void Prefabs(Transform[] soldiers, Transform flag)
    {
        Transform assets = new GameObject("Prefabs").transform;
        // The inactive root keeps the prefabs out of the running scene; copies are made from them.
        assets.gameObject.SetActive(false);
        // Only types 0 to BAO get a prefab; any extra array entries are left as they are.
        for (int i = 0; i < soldiers.Length && i <= (int)SoldierScript.SoldierType.BAO; i++)
        {
            soldiers[i].SetParent(assets, false);
            SoldierScript soldier = soldiers[i].gameObject.AddComponent<SoldierScript>();
            soldier.soldierType = (SoldierScript.SoldierType)i;
            soldier.RunSpeed = 3f;
            // The table's ids start at 1, so prefab 0 reads row 1's cost. A value that fails to
            // parse leaves ActionConsume at 0.
            int.TryParse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, i + 1, "cost").ToString(), out soldier.ActionConsume);
        }
        flag.SetParent(assets, false);
        // The flag sits under the same inactive root but has no speed or cost set.
        flag.gameObject.AddComponent<SoldierScript>().soldierType = SoldierScript.SoldierType.FLAG;
    }

    static void BuildBattleLand()
    {
        Camera("Main Camera");
        Root("EventSystem", typeof(EventSystem));
        GameObject main = Root("MainManager", typeof(MainManager), typeof(BattleStatistics), typeof(TutorialBattle), typeof(IllusoryBattle));
        // The prefabs are set up before the players are created.
        Prefabs(main.GetComponent<MainManager>().SoldiersLibrary, main.GetComponent<MainManager>().Flag);
        // the tutorial's "heng" voices (TutorialBattle picks one of the first four for the player's talk)
        main.GetComponent<MainManager>().Sounds_HengList.AddRange(new[] { new AudioClip(), new AudioClip(), new AudioClip(), new AudioClip() });
        // the buff icons: the heroes' and soldiers' buff ids go up to 25 (Mi Yue's 24, Zhuang Zi's soldier icon 25)
        main.GetComponent<MainManager>().BufferIcon = Enumerable.Range(0, 26).Select(i => new Sprite()).ToArray();
        // the HP bottoms: HP, AP, and the flag's (SoldierScript.fn_SetSoldierText takes 2 for a FLAG)
        main.GetComponent<MainManager>().HpBottoms = new Texture[] { new Texture(), new Texture(), new Texture() };
        // The end panel holds the statistics: BattleStatistics finds the exit button beside StatPanel, MainManager in EndPanel.
        main.GetComponent<BattleStatistics>().StatPanel.SetParent(main.GetComponent<MainManager>().EndPanel.transform, false);
        Player("Player1", main.GetComponent<MainManager>(), 0);
        Player("Player2", main.GetComponent<MainManager>(), 180);
        Root("BG_BGM", typeof(BG_BGM));
        // The report's level-up toast and its six remarks.
        Root("LevelUpQuestTips", typeof(LevelUpQuestTips));
        Object.FindObjectOfType<BattleStatistics>().StatPanel.Find("Remarks").GetChild(5);
    }
}
