// The game's scenes are missing: these builders name only the root objects and the scripts on them that the
// game's code looks up (GameObject.Find, GetRootGameObjects, X.self, Camera.main). Everything under them comes
// from the scripts' own serialized fields and lookups, through the Unity stand-in's placeholders.
using System.Linq;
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
    }

    // A player's children are the blocks it creates: what its fields hold sits elsewhere in the scene.
    static void Player(string name)
    {
        Transform player = Root(name, typeof(PlayerScript)).transform, view = new GameObject(name + "_View").transform;
        foreach (Transform t in player.Cast<Transform>().ToList()) t.SetParent(view, false);
    }

    // The soldier prefabs are assets, not scene objects (kept under an inactive root): prefab i is of soldier type i
    // (fn_CreateNewSoldier takes SoldiersLibrary[typeID - 1]; fn_OpenSoldierInfo: typeID = soldierType + 1), and its
    // soldiers run (a team's attack moves by RunSpeed until it is done).
    static void Prefabs(Transform[] soldiers)
    {
        Transform assets = new GameObject("Prefabs").transform;
        assets.gameObject.SetActive(false);
        for (int i = 0; i < soldiers.Length && i <= (int)SoldierScript.SoldierType.BAO; i++)
        {
            soldiers[i].SetParent(assets, false);
            SoldierScript soldier = soldiers[i].gameObject.AddComponent<SoldierScript>();
            soldier.soldierType = (SoldierScript.SoldierType)i;
            soldier.RunSpeed = 3f;
        }
    }

    static void BuildBattleLand()
    {
        Camera();
        Root("EventSystem", typeof(EventSystem));
        MainManager main = Root("MainManager", typeof(MainManager), typeof(BattleStatistics), typeof(TutorialBattle)).GetComponent<MainManager>();
        Prefabs(main.SoldiersLibrary);
        // The end panel holds the statistics: BattleStatistics finds the exit button beside StatPanel, MainManager in EndPanel.
        main.GetComponent<BattleStatistics>().StatPanel.SetParent(main.EndPanel.transform, false);
        Player("Player1");
        Player("Player2");
        Root("BG_BGM", typeof(BG_BGM));
    }
}
