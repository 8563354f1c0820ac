// The game's scenes are missing: these builders name only the root objects and the scripts on them that the
// game's code looks up (GameObject.Find, GetRootGameObjects, X.self, Camera.main). Everything under them comes
// from the scripts' own serialized fields and lookups, through the Unity stand-in's placeholders.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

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
        // The match screen: its five rank balls, the 1v1 lists on their panels, and the match award popups.
        canvas.transform.Find("J_Match").gameObject.AddComponent<MatchScript>().Rank5Icon_Group.GetChild(4);
        canvas.transform.Find("J_Match").GetComponent<OneVsOneMain>().ClgListPanel.AddComponent<Challenge_SetParament>();
        canvas.transform.Find("J_Match").GetComponent<OneVsOneMain>().RankListPanel.AddComponent<ChallengeRank_SetParament>();
        canvas.AddComponent<AwardShow>();
        SmallMenu menu = canvas.transform.Find("SmallMenu").gameObject.AddComponent<SmallMenu>();
        menu.MenuRect.gameObject.SetActive(false);
        for (int i = 0; i < 10; i++) menu.ButtonArray.Add((RectTransform)menu.MenuRect.Find("ButtonArray" + i));
        canvas.transform.Find("F_Friends/FriendPanel_Move").gameObject.AddComponent<FriendPanel_Move>();
        canvas.transform.Find("Panel_RandomMap/IconRef/NumBottom");
        canvas.transform.Find("Panel_RandomMap/Panel_Battle").gameObject.SetActive(false);
        canvas.transform.Find("Panel_RandomMap/Panel_BattleAward").gameObject.AddComponent<LevelAffect>().gameObject.SetActive(false);
        canvas.transform.Find("Panel_RandomMap/Panel_Mystery").gameObject.AddComponent<Fan>();
        canvas.transform.Find("D_Home").gameObject.AddComponent<Sleep>();
        canvas.transform.Find("M_Map/Map").gameObject.AddComponent<MapZoom>();
        canvas.transform.Find("M_Map/Map/Tower").gameObject.AddComponent<TowerParament>();
    }

    static void BuildBattleLand()
    {
        Camera();
        Root("EventSystem", typeof(EventSystem));
        Root("MainManager", typeof(MainManager), typeof(BattleStatistics), typeof(IllusoryBattle));
        Root("Player1", typeof(PlayerScript));
        Root("Player2", typeof(PlayerScript));
        Root("BG_BGM", typeof(BG_BGM));
        // The report's level-up toast and its six remarks.
        Root("LevelUpQuestTips", typeof(LevelUpQuestTips));
        Object.FindObjectOfType<BattleStatistics>().StatPanel.Find("Remarks").GetChild(5);
    }
}
