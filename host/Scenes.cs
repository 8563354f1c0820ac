// The game's scenes are missing: these builders name only the root objects and the scripts on them that the
// game's code looks up (GameObject.Find, GetRootGameObjects, X.self, Camera.main). Everything under them comes
// from the scripts' own serialized fields and lookups, through the Unity stand-in's placeholders.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("Start", BuildStart);
        EngineLoop.RegisterScene("MainUI", BuildMainUI);
        EngineLoop.RegisterScene("BattleLand", BuildBattleLand);
    }

    static GameObject Root(string name, params System.Type[] scripts)
    {
        var go = new GameObject(name);
        foreach (System.Type t in scripts) go.AddComponent(t);
        return go;
    }

    // The first scene: the persistent session objects the game reaches before any screen.
    static void BuildStart()
    {
        Root("clientapp", typeof(clientapp), typeof(World), typeof(UI), typeof(JSonLoader), typeof(NameListLoder),
            typeof(DnyamicInfoManager), typeof(DFACheck), typeof(TutorialLevel));
    }

    static void Camera(params System.Type[] scripts)
    {
        GameObject cam = Root("Main Camera", scripts);
        cam.tag = "MainCamera";
        cam.AddComponent<UnityEngine.Camera>();
    }

    static void BuildMainUI()
    {
        Camera(typeof(MainSound));
        Root("EventSystem", typeof(EventSystem));
        Root("UIManager", typeof(UI_Manager), typeof(GeneralResources));
        GameObject canvas = Root("Canvas", typeof(UI_ShowMode));
        canvas.transform.Find("Panel_RandomMap").gameObject.AddComponent<RandomMap>();
        // The friend and 1v1 challenge frames and the rows' small menu start closed; the menu holds its ten buttons
        // (its modes switch ButtonArray[0..9]); the friends' slide-out list's backdrop carries FriendPanel_Move.
        canvas.transform.Find("F_Friends").gameObject.AddComponent<ChallengeFriend>().EnterPanel.gameObject.SetActive(false);
        canvas.transform.Find("J_Match").gameObject.AddComponent<OneVsOneMain>().EnterPanel.gameObject.SetActive(false);
        SmallMenu menu = canvas.transform.Find("SmallMenu").gameObject.AddComponent<SmallMenu>();
        menu.MenuRect.gameObject.SetActive(false);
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
        canvas.AddComponent<AwardShow>();
        canvas.transform.Find("O_Setting/ScrollStaff").gameObject.AddComponent<ScrollStaff>();
        RandomMap.self.Panel_Frame_Tips = (RectTransform)canvas.transform.Find("RandomMapBottom/Panel_Frame_Tips");
        canvas.transform.Find("C_Court").gameObject.AddComponent<C_CourtMain>().ZhengWu_Black.gameObject.SetActive(false);
        canvas.transform.Find("C_Court/ZhengWu_Black").gameObject.AddComponent<ZhengWu_Main>();
        canvas.transform.Find("C_Court/ZhengWu_Black/Frame_LingShang").gameObject.AddComponent<ZhengWu1_SetParament>();
        canvas.transform.Find("C_Court/ZhengWu_Black/Frame_ZhengWu").gameObject.AddComponent<ZhengWu2_SetParament>();
        canvas.transform.Find("C_Court/C3_ShanCai").gameObject.AddComponent<C3_ShanCai>();
        List(canvas, "C_Court/Court_List", typeof(Court_SetParament), "List_Court");
        List(canvas, "P_KeXiangJu/KXJ_List", typeof(KXJ_SetParament), "List_KXJ");
        List(canvas, "P_KeXiangJu/ZK_List", typeof(ZK_SetParament), "List_ZK");
        List(canvas, "N_PlayerData/CJ_List", typeof(CJ_SetParament), "List_CJ");
        canvas.transform.Find("Panel_PoetrysScroll/Scrooll_ItemParent").parent.gameObject.AddComponent<Poetrys_SetParament>();
        canvas.transform.Find("D_Home/Sleep").gameObject.AddComponent<Sleep>();
        Finding finding = canvas.transform.Find("D_Home").gameObject.AddComponent<Finding>();
        finding.Text_Content = canvas.transform.Find("D_Home/ContentBottom/Text_Content").GetComponent<Text>();
        finding.Text_Tale = canvas.transform.Find("D_Home/TaleBottom/Text_Tale").GetComponent<Text>();
    }

    // A list that its scene fills from a text asset (List_LoadCopy), the scroll's content (its items' parent) first.
    static void List(GameObject canvas, string path, System.Type script, string data)
    {
        GameObject list = canvas.transform.Find(path + "/Scrooll_ItemParent").parent.gameObject;
        list.AddComponent(script);
        list.AddComponent<List_LoadCopy>().List_Base = Resources.Load<TextAsset>("Datas/" + data);
    }

    static void BuildBattleLand()
    {
        Camera();
        Root("EventSystem", typeof(EventSystem));
        Root("MainManager", typeof(MainManager), typeof(BattleStatistics), typeof(IllusoryBattle));
        Root("Player1", typeof(PlayerScript));
        Root("Player2", typeof(PlayerScript));
        Root("BG_BGM", typeof(BG_BGM));
    }
}
