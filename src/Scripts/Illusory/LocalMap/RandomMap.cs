/*
 * Generates, restores and displays a scrolling route map of linked icons and roads, along with HP,
 * power, item counts and the panels opened from icons. fn_CreateNew resets shared state through
 * fn_Init, then walks a random path over the three-column grid GirdArray. Each step creates an
 * icon and a road, picks the icon's type from the remaining counts and queues the node in saveData
 * for fn_SaveData. fn_CreateOrLoadMap and fn_LoadTutMap instead pass stored or fixed IconSaveData
 * lists to fn_LoadData, which rebuilds them in order. Click handlers act on CurIconID, set by
 * fn_SetClickIconID, and mostly forward requests to the player object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

using Bag = System.Collections.Generic.Dictionary<string, object>;
using BagArr = System.Collections.Generic.List<object>;

public class RandomMap : MonoBehaviour
{
    /// <summary>
    /// Values 1 to 5 are the item IDs used by fn_SetItem, Click_Items and Click_UseItem; the enum
    /// itself only appears in a log cast that turns an itemID into its name.
    /// </summary>
    public enum ItemType
    {
        侦察令 = 1,
        灵药,
        回魂丹,
        鸡血,
        火药,
    }
    /// <summary>
    /// Per-item counts held locally; field order follows item IDs 1 to 5 (search is ID 1, gunpowder
    /// ID 5), and fn_SetItem mirrors each change to the player object.
    /// </summary>
    public struct ItemsData{
        public int search;
        public int drugs;
        public int revive;
        public int chickenBlood;
        public int gunpowder;
    }

    /// <summary>
    /// During generation x is the column (0 to 2, the first GirdArray index) and y the step along
    /// the path (the second index); fn_LoadData reuses the struct to hold pixel positions instead.
    /// </summary>
    public struct CroodXY
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// One main-path icon as created by fn_CreateNew, kept so its IconParam can be queued for
    /// saving three steps later.
    /// </summary>
    private struct IconData
    {
        public int PosX;
        public int PosY;
        public CroodXY OffsetPos;
        public RectTransform IconRect;
    }

    private const int OneLastAward = 1;

    /// <summary>
    /// Set in Awake so other scripts, and the guard in fn_SetItem, can reach the live instance.
    /// </summary>
    public static RandomMap self;
    public RectTransform ScrollParent;
    public RectTransform ScrollBranch;
    /// <summary>
    /// Height and scroll factor of ScrollBranch relative to ScrollParent; with 1.5 the branch layer
    /// is half again as tall and moves half again as far.
    /// </summary>
    public float BranchDeep = 1.5f;
    public RectTransform IconRef;
    public RectTransform RoadRef;
    public RectTransform IconParent;
    public RectTransform RoadParent;

    public RectTransform Panel_RandomMap;
    public GameObject BottomPanel;

    public Transform PS;
    /// <summary>
    /// Indexed by fn_SetIcon: 0 to 7 and 12 are the main sprites, 8, 9 and 11 the second sprites
    /// passed to IconParam.fn_SetIcon2Sprite, so the array must hold at least 13 entries.
    /// </summary>
    public Sprite[] Icons = new Sprite[13];

    public Text Text_Hp;
    public Text Text_MaxHp;
    public Text Text_Power;
    public Text Text_MaxPower;
    public Image Fragment;

    /// <summary>
    /// Main-path icons still to place; fn_Init sets it to Battles + Inn + 1 and the generation loop
    /// in fn_CreateNew runs until it reaches 0. Turning a slot into a feeder gives that slot back
    /// by incrementing it.
    /// </summary>
    public int MasterTatal = 0;
    /// <summary>
    /// Side icons (boxes, mysteries, hot springs) not yet placed; only the on-path feeder branch of
    /// fn_CreateIcon_Master and fn_TryCreateFeeder decrement it.
    /// </summary>
    private int FeederTatal = 0;

    /// <summary>
    /// Occupancy grid sized 3 by Battles*3 in fn_Init; a cell is set to 1 when an icon is placed
    /// there, and non-zero cells are excluded as next directions.
    /// </summary>
    private int[,] GirdArray;

    /// <summary>
    /// Count of consecutive sideways steps (x changed); a forward step resets it to 0, and values 1
    /// or 2 forbid stepping back.
    /// </summary>
    private int CurRowID = 0;

    /// <summary>
    /// Count of consecutive forward steps (y grew); a sideways step resets it. Sideways moves need
    /// it above 1, and forward moves stop once it reaches 3.
    /// </summary>
    private int CurCluID = 0;

    /// <summary>
    /// Main-path icons placed since the last on-path feeder, capped at 4.
    /// </summary>
    private int ConnectBattlesNum = 0;

    /// <summary>
    /// Main-path icons placed since the last feeder; the chance of turning the next slot into a
    /// feeder grows by 30 points per icon.
    /// </summary>
    private int CurFeederGapID = 0;
    /// <summary>
    /// Smallest gap before a feeder may appear, computed in fn_Init from the totals.
    /// </summary>
    private int FeederMinGap = 0;
   
    /// <summary>
    /// How many steps the save order lags behind icon creation in fn_CreateNew.
    /// </summary>
    private int FeederFollowDist3 = 3;

    /// <summary>
    /// y of the latest icon placed farther from y 0 than the icon it links to; fn_SetLastMapSizePos
    /// sizes the scroll content from it.
    /// </summary>
    public int backPosY = 0;//记录Y坐标值；

    /// <summary>
    /// Shift added to every generated icon position after the grid and jitter terms.
    /// </summary>
    private Vector2 OrgOffset = new Vector2(-60, 130);

    /// <summary>
    /// Counts read from MapParamArray[1..5] for the current map; Inn is spent as inns are placed.
    /// </summary>
    class MapData
    {
        public int Battles;
        public int Boxs;
        public int Mystery;
        public int Inn;
        public int HotSpring;
    }
    private MapData mapData = new MapData();

    /// <summary>
    /// Pool of side icons still to place, one entry per icon as {kind, index, 1}: kind 1 is box, 2
    /// mystery, 3 hot spring. The index counts from 1 within its kind and becomes the icon number,
    /// and fn_SetRandomFeeder removes each entry it uses.
    /// </summary>
    private List<List<int>> FeederData = new List<List<int>>();

    /// <summary>
    /// True while the tutorial map is shown; it selects tutorial behaviour in fn_SetIcon,
    /// sub_SetIcon, the colour choice in fn_Init and the revive check in fn_LoadData.
    /// </summary>
    public bool Tut_Ill = true;
    /// <summary>
    /// These two flags keep fn_LoadTutMap and fn_CreateOrLoadMap from rebuilding a map already on
    /// screen; entering one mode clears the other flag, so switching back rebuilds.
    /// </summary>
    public bool isTutLoaded;
    public bool isIllLoaded;
    /// <summary>
    /// Copper a skim attack needs; read from BaseSetting in Start and compared in
    /// Click_TestEntryBattle.
    /// </summary>
    private int illBattleCopper = 0;
    /// <summary>
    /// Threshold the inn wait compares against; replaced from BaseSetting in Start.
    /// </summary>
    private int SleepTime = 60;

    /// <summary>
    /// Fill amount per HP fragment: with illusoryHPFragment set to 5 it is 0.2, so 3 fragments fill
    /// 0.6 of the bar.
    /// </summary>
    public float PerHPFragment;

    /// <summary>
    /// Per-instance copy of the background material, created on the first colour change.
    /// </summary>
    private Material MapMat;

    /// <summary>
    /// Phase handed to each new sword animation; steps by 2 modulo 12.
    /// </summary>
    private int SwordAnimOffset;

    void Awake()
    {
        // Assigned in Awake so the reference exists before any Start method runs.
        self = this;
    }

    void Start()
    {
        var json = JSonLoader.self;
        // Each setting goes through int.Parse, so a non-integer table value throws here and the
        // rest of the setup is skipped.
        illBattleCopper = int.Parse(json.GetTableInfo(json.BaseSetting, 1, "illBattleCopper").ToString());
        SleepTime = int.Parse(json.GetTableInfo(json.BaseSetting, 1, "SleepTime").ToString());
        // 1f keeps the division in floating point; an integer 1 would give 0 for any fragment
        // count above 1.
        PerHPFragment = 1f / int.Parse(json.GetTableInfo(json.BaseSetting, 1,"illusoryHPFragment").ToString());
        Panel_Battle.FindChild("Frame/Bottom/Button_AttackSkim/Text_skimNum").GetComponent<Text>().text = illBattleCopper.ToString();
        fn_SetMaxPowerShow(int.Parse(json.GetTableInfo(json.BaseSetting, 1, "IllusoryPowerMax").ToString()));
        fn_SetHPFragmentShow();
    }

    //重连
    public int GetIllusoryState() 
    {
        var player = UI.inst.player();
        // Returns 1 when alive with no stored map, 2 with a map in progress, 3 with the map
        // finished, and 4 when HP is 0 or less; HP is tested first, so any stored map is ignored
        // once HP runs out.
        int state = 0;
        int hp = player.fn_GetIllusoryHP();
        Debug.Log("GetIllusoryState:  MapCount:" + player.MapList.Count + "  isIllLoaded:" +isIllLoaded + "  illusoryHP:" + hp);
        if (hp > 0)
        {
            if (player.MapList.Count == 0)
            {
                state = 1;
            }
            else if (!player.fn_isMapDone())
            {
                state = 2;
            }
            else
            {
                state = 3;
            }
        }
        else
        {
            state = 4;
        }
        Debug.Log("illusoryState:" + state);
        return state;
    }

    public string[] GetIllusoryTitle()
    {
        var player = UI.inst.player();
        // MapParamArray[0] selects the IllusoryJson row whose MapType matches; the returned pair
        // is title, then content.
        int mapType = player.MapParamArray[0];
        var json= JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.IllusoryJson, "MapType", mapType.ToString());
        string title = json["Title"].ToString();
        string content = json["Content"].ToString();

        Debug.Log("GetIllusoryTitle:  MapType:" + mapType + "  Title:" + title);
        return new string[] { title, content };
    }

    public string GetIllusoryGod()
    {
        var player = UI.inst.player();
        // Index 6 of MapParamArray, the same value fn_Init uses as the colour theme, serves here
        // as the row ID for the God column.
        int mapType = player.MapParamArray[6];
        Debug.Log("GetIllusoryGod:  GodType:" + mapType);
        string text  = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, mapType, "God").ToString();
        Debug.Log("GetIllusoryGod2: GodText:" + text);
        return text;
    }

    public void fn_LoadTutMap()
    {
        Debug.Log("fn_LoadTutMap  isTutLoaded:" + isTutLoaded);
        // The story picture is requested on every call; fn_ShowStoryPic itself skips id 0 unless
        // the player's first-entry check passes.
        fn_ShowStoryPic(0);
        Debug.Log("----------这里需开启底条界面判断----------");
        // Tut_Ill is set before the early return, so the mode switches even when the tutorial map
        // is already built.
        Tut_Ill = true;
        if (isTutLoaded) return;
        isTutLoaded = true;
        // Clearing isIllLoaded makes the next fn_CreateOrLoadMap rebuild the normal map, since the
        // tutorial has replaced its icons.
        isIllLoaded = false;
        InitTut();
        fn_LoadData(tutData);
        // Tutorial mode hides HP, items, the fragment bar, power and the skim button.
        fn_SetModePartShow(false,false);
    }

    public void fn_CreateOrLoadMap()
    {
        var player = UI.inst.player();
        Debug.Log(">>>>>>>>>>>>>>>>>>>>fn_CreateOrLoadMap  isIllLoaded:" + isIllLoaded + "  Tut_Ill:" + Tut_Ill + "  MapList:" + player.MapList.Count);
        // The mode flag changes before the early return, as in fn_LoadTutMap.
        Tut_Ill = false;
        if (isIllLoaded) return;
        isTutLoaded = false;
        isIllLoaded = true;
        // No stored nodes means a new map is generated and saved; otherwise the stored node list
        // is rebuilt as saved.
        if (player.MapList.Count == 0)
        {
            fn_CreateNew();
        }
        else{
            fn_SetData_AndLoad(player.MapList);
        }
        // The flag shows the power readout and the skim attack button only when MapParamArray[0]
        // is 0.
        bool CheckGunPower = player.MapParamArray[0] == 0;//隐戒不消耗火药
        fn_SetModePartShow(true, CheckGunPower);
    }

    /// <summary>
    /// Resets generation counters, reads the map counts, clears the previous map's objects and
    /// refreshes the readouts; both generation and loading call it first.
    /// </summary>
    private void fn_Init()
    {
        var player = UI.inst.player();
        Debug.Log("初始化");
        CurRowID = 0;
        CurCluID = 0;
        CurFeederGapID = 0;
        backPosY = 0;
        ConnectBattlesNum = 0;
        SequenceNum = 0;

        int[] MapParam = new int[] { };
        int MapThemeID = 0;
        if (player != null)
        {
            MapParam = player.MapParamArray;
            MapThemeID = MapParam[6];
        }

        mapData = new MapData();
        // Only a map with at least one battle recomputes the totals, the feeder pool and the grid.
        if (MapParam[1]>0)
        {
            mapData = new MapData
            {
                Battles = MapParam[1],
                Boxs = MapParam[2],
                Mystery = MapParam[3],
                Inn = MapParam[4],
                HotSpring = MapParam[5],
            };

            FeederTatal = mapData.Boxs + mapData.Mystery + mapData.HotSpring;
            MasterTatal = mapData.Battles + mapData.Inn + 1;//1是终点战斗；
            // Integer division: Battles 10 and Inn 1 give MasterTatal 12, and with 4 feeders 12/4
            // - 1 = 2, which is also the cap. With 6 battles and no inn, 7/4 - 1 = 0; more feeders
            // than main slots gives -1.
            FeederMinGap = FeederTatal>0? Mathf.Min(MasterTatal / FeederTatal - 1, 2):0;//支线最小分隔距离
            FeederData.Clear();
            // Three columns by Battles*3 rows; a new array also clears every occupied cell from
            // the previous map.
            GirdArray = new int[3, mapData.Battles * 3];
            // Entries are added grouped by kind, but fn_SetRandomFeeder draws them at random, so
            // this order does not fix the placement order.
            for (int b = 1; b <= mapData.Boxs; b++)
            {
                FeederData.Add(new List<int>() { 1, b, 1 });
            }
            for (int m = 1; m <= mapData.Mystery; m++)
            {
                FeederData.Add(new List<int>() { 2, m, 1 });
            }
            for (int h = 1; h <= mapData.HotSpring; h++)
            {
                FeederData.Add(new List<int>() { 3, h, 1 });
            }
            Debug.Log("FeederMinGap:" + FeederMinGap + "  FeederTatal:" + FeederTatal + "  MasterTatal:" + MasterTatal + "  BattlesCount:" + mapData.Battles);
        }

        if (player != null)
        {
            Debug.Log("fn_Init  illusoryHP:" + (int)player.getDefinedProperty("illusoryHP"));
        }

        //一开始必须清空物体，才能正确显示场景图
        for (int i = IconParent.childCount - 1; i >= 0; i--)
        {
            // DestroyImmediate removes children at once, so childCount is already 0 when building
            // starts; fn_RandomDir_Master and fn_CopyIcon read childCount and would otherwise
            // count children still waiting for end-of-frame destruction.
            DestroyImmediate(IconParent.GetChild(i).gameObject);
        }
        for (int i = RoadParent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(RoadParent.GetChild(i).gameObject);
        }
        // Scroll returns to the top before the new content is sized.
        ScrollParent.anchoredPosition = Vector2.zero;
        if(player!=null){
            fn_SetHpShow((int)player.getDefinedProperty("illusoryHP"));
            fn_SetMaxHpShow((int)player.getDefinedProperty("illusoryMaxHP"));
            fn_SetPowerShow((int)player.getDefinedProperty("illusoryPower"));
            fn_SetHPFragmentShow();
            // Items are written with absolute counts from the player's stored list.
            fn_GetItems(player.ItemsList);
        }
        // The tutorial always uses theme 0; other maps use MapParamArray[6].
        fn_SetMapColor(Tut_Ill? 0: MapThemeID);
    }

    private void fn_SetMapColor(int GodType)
    {
        // The material is instantiated once and assigned back to the image, so hue changes affect
        // only this image and not the shared material asset.
        if (MapMat==null)
        {
            var image = ScrollParent.GetChild(0).GetComponent<Image>();
            MapMat = Instantiate(image.material);
            image.material = MapMat;
        }
        
        int Hue = 0;
        float Sat = 1f;
        float Val = 1f;
        // Unlisted theme IDs keep Hue 0, saturation 1 and value 1; each listed case overrides only
        // the values it sets.
        switch(GodType)
        {
            case 0:
                Hue = 156;
                Sat = 0.9f;
                Val = 0.7f;
                break;
            case 1:
                Hue = 112;
                Sat = 0.9f;
                break;
            case 2:
                Hue = 150;
                Sat = 0.9f;
                break;
            case 3:
                Hue = 190;
                Sat = 0.7f;
                break;
            case 4:
                Hue = 32;
                Sat = 0.9f;
                break;
            case 5:
                Hue = 306;
                break;
            case 6:
                Hue = 335;
                break;
            case 7:
                Hue = 350;
                Sat = 1.2f;
                break;
        }
        Debug.Log(MapMat.name + "  GodType:" + GodType + "  Hue:" + Hue + "  Sat:"+ Sat +"  Val:"+ Val);
        // These property names must match the shader on the first child of ScrollParent.
        MapMat.SetInt("_Hue", Hue);
        MapMat.SetFloat("_Saturation", Sat);
        MapMat.SetFloat("_Value", Val);
    }

    public void fn_CreateNew()
    {
        Debug.Log("创建新地图");
        var player = UI.inst.player();
        // A player whose map parameters give 0 battles gets no map, and nothing is saved.
        if (player != null && player.MapParamArray[1] == 0)
        {
            return;
        }
        fn_Init();
        
        // saveData starts empty, so the list sent by fn_SaveData holds only this map's nodes.
        saveData.Clear();

        // Random.Range with int bounds excludes the maximum, so the start column is 0, 1 or 2; the
        // start row is 0.
        int randomID = Random.Range(0, 3);//随机第一列；
        int curCol = 0;
        var nextcrood = new CroodXY() { x = randomID, y = curCol };

        // Jitter carried from icon to icon; each step rerandomises only one axis, so icons on a
        // straight run keep the same jitter on the other axis.
        CroodXY offset = new CroodXY();
        int count = 0;

        //随机出生点最后一格生成
        var StartRect = fn_CreateIcon_Master(randomID, curCol, null, nextcrood, 0, ref offset);// CreateStart
        // The null back rect passed above makes the first icon the start node, which uses no
        // MasterTatal slot; BackRoadRect keeps it so its roads can be opened after generation.
        var BackRoadRect = StartRect;
        var BackIconRect = StartRect;

        List<IconData> iconDataList = new List<IconData>();
        int feederPos = 0;
        // The start node is queued immediately; every later main node is queued three steps after
        // it is created.
        fn_AddSaveData(false, StartRect.GetComponent<IconParam>());
        while (MasterTatal > 0)//非起点战斗还需要1战斗
        {
            // Direction codes: 0 moves to column x-1, 1 forward to y+1, 2 to column x+1, 3 back to
            // y-1.
            int nextDir = fn_RandomDir_Master(randomID, curCol);
            switch (nextDir)
            {
                default: break;
                case 0: randomID--; break;
                case 1: curCol++; break;
                case 2: randomID++; break;
                case 3: curCol--; break;
            }
            // count is the 1-based step index of the new icon.
            count++;
            var iconRect = fn_CreateIcon_Master(randomID, curCol, BackIconRect, nextcrood, count, ref offset);
            // The road runs from the previous icon to the new one; nextcrood still holds the
            // previous grid position here, which decides whether the road is turned sideways.
            fn_CopyRoad(randomID, curCol, iconRect, BackIconRect, nextcrood);
            nextcrood = new CroodXY() { x = randomID, y = curCol };
            BackIconRect = iconRect;
            iconDataList.Add(new IconData() { PosX = randomID, PosY = curCol, OffsetPos = offset, IconRect = iconRect });

            // At count 4 the first path icon (index 0) is queued, at count 5 the second, one per
            // step. After the loop the icons from feederPos on are queued, so with N icons the
            // last three (indexes N-3 to N-1) follow and none repeats; with N of 3 or less the
            // loop queues them all.
            int FeederPos = count - FeederFollowDist3;
            if (FeederPos > 0)
            {
                Debug.Log(">>FeederPos:" + FeederPos);
                var bRect = iconDataList[FeederPos - 1];
                fn_AddSaveData(false, bRect.IconRect.GetComponent<IconParam>());
                feederPos = FeederPos;
            }
        }
        for (int i = feederPos; i < iconDataList.Count; i++)
        {
            fn_AddSaveData(false, iconDataList[i].IconRect.GetComponent<IconParam>());
        }
        //存储
        fn_SaveData();

        // Content size is set only after every icon exists, because backPosY changes while icons
        // are placed.
        fn_SetLastMapSizePos();

        // Opening roads starts from the start icon, held in BackRoadRect since before the loop.
        BackRoadRect.GetComponent<IconParam>().fn_OpenRoad();
        fn_SetBattleIconActive();

        PlayerRect.gameObject.SetActive(true);
        fn_SetScrollCenterPos();
    }


    /// <summary>
    /// Sets the scroll content height to |backPosY| + 400 and the branch layer to that times
    /// BranchDeep: backPosY 2330 gives 2730 and, with 1.5, 4095.
    /// </summary>
    private void fn_SetLastMapSizePos()
    {
        Debug.Log("backPosY:" + backPosY+ "  FeederTatal:"+ FeederTatal);
        int PlusPosY = Mathf.Abs(backPosY) + 400;

        ScrollParent.sizeDelta = new Vector2(ScrollParent.sizeDelta.x, PlusPosY);
        ScrollBranch.sizeDelta = new Vector2(ScrollParent.sizeDelta.x, PlusPosY* BranchDeep);

        // Icon and road layers are pinned to the content origin, so icon positions are measured
        // from it.
        RoadParent.anchoredPosition = Vector2.zero;
        IconParent.anchoredPosition = Vector2.zero;
    }

    //是否第一次行进，也就是第一次分支，首次分支不能分叉
    private int fn_RandomDir_Master(int curX, int curY)
    {
        Debug.Log("RandomDir:" + curX + "  " + curY);
        // While only the start icon exists, the first move is forced forward.
        if (IconParent.childCount <= 1) return 1;

        // Candidates start as all four directions, each check below removes one, and the survivor
        // is picked uniformly.
        List<int> dirArray = new List<int>() { 0, 1, 2, 3 };
        // Left is dropped at column 0, when the left cell is taken, or before two consecutive
        // forward steps, so a sideways turn needs at least two forward steps first; right follows
        // the same rule at column 2.
        if (curX == 0 || GirdArray[curX - 1, curY] != 0 || CurCluID <= 1) dirArray.Remove(0);//第一岔第三种情况
        if (curX == 2 || GirdArray[curX + 1, curY] != 0 || CurCluID <= 1) dirArray.Remove(2);//第一岔第一种情况
        // Back is dropped on row 0, when the cell below is taken, or right after one or two
        // sideways steps.
        if (curY == 0 || CurRowID == 2 || (curY > 0 && GirdArray[curX, curY - 1] != 0) || CurRowID == 1) dirArray.Remove(3);
        // Forward is dropped after three forward steps in a row, forcing a turn, or when the cell
        // ahead is taken. Example: at column 0 after two forward steps, left and back go, and the
        // pick is between forward and right.
        if (CurCluID == 3 || GirdArray[curX, curY + 1] != 0) dirArray.Remove( 1);//第一盆第二种情况
       
        string remain = string.Empty;
        foreach (var item in dirArray)
        {
            remain = remain + item+" ";
        }
        int temp = dirArray[Random.Range(0, dirArray.Count)];
        Debug.Log("dirArray:" + remain+"  randomDir:"+temp + "  CurID:"+ CurRowID);
        return temp;
    }

    //创建图标（战斗图标和支路图标），传入上一次坐标
    //backRect可能为空
    private RectTransform fn_CreateIcon_Master(int posX, int posY, RectTransform backRect, CroodXY backCrood, int count, ref CroodXY backOffset)
    {
        // Places one main-path icon at grid (posX, posY), jitters it, links it to backRect and
        // chooses its type from the remaining counts; a null backRect marks the start icon.
        // backOffset is updated in place for the next call, and CurRowID and CurCluID advance from
        // the move just made.
        Debug.Log("------ Create: " + posX + "  " + posY + "  count:"+count);
        GirdArray[posX, posY] = 1;

        // A forward move rerandomises the y jitter and any other move the x jitter, each in -2 to
        // 2 and scaled by 10 px below.
        if (posY != backCrood.y)
        {
            backOffset.y = fn_GetRandomOffset();
        }
        else
        {
            backOffset.x = fn_GetRandomOffset();
        }

        // Example: grid (1, 3) with jitter (2, -1) gives (2, 4)*200 + (20, -10) + (-60, 130) =
        // (360, 920).
        Vector2 vec = new Vector2(posX + 1, posY + 1) * 200 + new Vector2(backOffset.x, backOffset.y) * 10 + OrgOffset;
        RectTransform curRect = fn_CopyIcon(vec, backRect ? (int)backRect.anchoredPosition.y : 0, backRect);

        if (!backRect)
        {
            // The start icon hides its first child, the one fn_SetIconNumText writes the number
            // into, and is created open.
            curRect.GetChild(0).gameObject.SetActive(false);
            fn_SetIcon(curRect, IconParam.IconType.Start, 0, true);
            Debug.Log("空块位置1：" + posX + "  " + posY);
        }
        else
        {
            // Every non-start icon widens the feeder gap and uses one main slot before its type is
            // chosen.
            CurFeederGapID++;
            MasterTatal--;
            int randomBox = Random.Range(0, 100);
            Debug.Log("RandomEmpty:" + randomBox + "  childCount:" + IconParent.childCount + "  MasterTatal:" + MasterTatal + "  FeederTatal:"+ FeederTatal);
            // On-path feeder: it needs pool entries, a gap above FeederMinGap, a roll of 0-99 no
            // higher than gap*30 (gap 1 passes 31 of 100 rolls, gap 2 passes 61, gap 4 or more
            // always), and more than one main slot left, so this slot is never the end battle or
            // award box.
            if (FeederData.Count > 0 && CurFeederGapID > FeederMinGap && randomBox <= CurFeederGapID * 30 && MasterTatal>1)
            {
                fn_SetRandomFeeder(curRect);
                CurFeederGapID = 0;
                //创建为支线减1数
                MasterTatal++;
                // The slot goes back to MasterTatal because a feeder does not count as a main
                // icon, and ConnectBattlesNum restarts.
                FeederTatal--;
                ConnectBattlesNum = 0;
            }
            else
            {
                // Inn chance: inns left, more than one slot left, fewer than 70% of Battles
                // remaining, and a roll of at least remaining/Battles*100 - 30. With Battles 10
                // and MasterTatal 5 the bar is 20, so 80 of 100 rolls pass; at MasterTatal 2 it is
                // -10 and every roll passes.
                if (mapData.Inn > 0 && MasterTatal > 1 && MasterTatal < mapData.Battles * 0.7f && Random.Range(0,100) >= (float)MasterTatal / (float)mapData.Battles * 100 - 30)//减30增加旅店概率
                {
                    fn_SetIcon(curRect, IconParam.IconType.Inn, 0, true);
                    mapData.Inn--;
                }
                else if (MasterTatal > 1)
                {
                    fn_SetIcon(curRect, IconParam.IconType.Battle, count);
                }
                else if (MasterTatal == 1)
                {
                    fn_SetIcon(curRect, IconParam.IconType.EndBattle, count);
                }
                else if(MasterTatal == 0)
                {
                    fn_SetIcon(curRect, IconParam.IconType.AwardBox, count);
                }

                ConnectBattlesNum = Mathf.Clamp(ConnectBattlesNum + 1, 0, 4);
            }
        }

        // Counters follow the move: forward increments CurCluID and clears CurRowID, sideways does
        // the reverse, and a back step or the start icon leaves both unchanged.
        if (posY > backCrood.y)
        {
            CurRowID = 0;
            CurCluID++;
        }
        else if (backCrood.x != posX)
        {
            CurRowID++;
            CurCluID = 0;
        }
        Debug.Log("------ EndCreate CurRowID:" + CurRowID + "  CurCluID:"+ CurCluID);
        return curRect;
    }

    /// <summary>
    /// Places a side icon like fn_CreateIcon_Master but chooses no type, negates y and scales
    /// jitter by 20; backRect must be non-null. Example: grid (2, 3) with jitter (1, 0) gives (3,
    /// -4)*200 + (20, 0) + (-60, 130) = (560, -670).
    /// </summary>
    private RectTransform fn_CreateIcon_Feeder(int posX, int posY, CroodXY backCrood, ref CroodXY backOffset, RectTransform backRect)
    {
        Debug.Log("CreateFeeder: " + posX + "  " + posY);
        GirdArray[posX, posY] = 1;

        if (posY != backCrood.y)
        {
            backOffset.y = fn_GetRandomOffset();
        }
        else
        {
            backOffset.x = fn_GetRandomOffset();
        }
        Vector2 vec = new Vector2(posX + 1, -(posY + 1)) * 200 + new Vector2(backOffset.x, backOffset.y) * 20 + OrgOffset;
        RectTransform curRect = fn_CopyIcon(vec, (int)backRect.anchoredPosition.y, backRect);

        return curRect;
    }

    /// <summary>
    /// Applies a node type to an icon: sprite, second sprite, sword child, number plate and button
    /// state, then records the type on IconParam and shows it open or closed. The icon prefab needs
    /// Swords and NumBottom children, since their components are read without null checks.
    /// </summary>
    private void fn_SetIcon(RectTransform IconRect, IconParam.IconType iconType, int num = 0, bool open = false)
    {
        var player = UI.inst.player();
        RectTransform sword = IconRect.FindChild("Swords").GetComponent<RectTransform>();
        bool numBool = false;
        int SpriteID = 0;
        switch (iconType)
        {
            case IconParam.IconType.Empty:
                SpriteID = 0;
                IconRect.GetComponent<Button>().enabled = false;//enabled活用是为了触发Animation效果
                break;
            case IconParam.IconType.Start:
                SpriteID = 6;
                IconRect.GetComponent<Button>().enabled = false;
                break;
            case IconParam.IconType.Battle:
                SpriteID = 1;
                numBool = true;
                IconRect.GetComponent<IconParam>().fn_SetIcon2Sprite(Icons[1], Icons[8]);
                sword.localScale = new Vector3(0.9f, 0.9f, 1);
                // Swords are switched on only for closed battles; an open battle keeps whatever
                // sword state it already had.
                if (!open) sword.gameObject.SetActive(true);
                break;
            case IconParam.IconType.EndBattle:
                SpriteID = 7;
                IconRect.GetComponent<IconParam>().fn_SetIcon2Sprite(Icons[7], Icons[8]);
                sword.localScale = new Vector3(0.7f, 0.7f, 1);
                sword.anchoredPosition = new Vector2(-12, 0);
                if (!open) sword.gameObject.SetActive(true);
                break;
            case IconParam.IconType.Inn:
                SpriteID = 5;
                break;
            case IconParam.IconType.Mystery:
                SpriteID = 3;
                break;
            case IconParam.IconType.HotSpring:
                SpriteID = 4;
                IconRect.GetComponent<IconParam>().fn_SetIcon2Sprite(Icons[4], Icons[11]);
                break;
            case IconParam.IconType.Box:
                SpriteID = 2;
                IconRect.GetComponent<IconParam>().fn_SetIcon2Sprite(Icons[2], Icons[9]);
                break;
            case IconParam.IconType.AwardBox:
                SpriteID = 12;
                IconRect.GetComponent<IconParam>().fn_SetIcon2Sprite(Icons[12], Icons[9]);
                // PS is reparented under the award icon; Click_EndToGetAward moves it back before
                // the icons are destroyed.
                if (PS)
                {
                    PS.parent = IconRect;
                    PS.localPosition = Vector3.zero;
                    PS.gameObject.SetActive(true);
                }
                break;
        }
        // NumBottom is shown only for plain battles.
        IconRect.FindChild("NumBottom").gameObject.SetActive(numBool);

        //Refresh用
        if (!Tut_Ill && player.MapList.Count==0)
        {
            num = mapData.Battles + mapData.Inn + 1 - MasterTatal;
        }
        if (iconType == IconParam.IconType.Battle || iconType == IconParam.IconType.EndBattle)
        {
            fn_SetIconNumText(IconRect, num, iconType == IconParam.IconType.Battle);
            // Each new sword starts two phase steps after the previous one (2, 4, ... 10, 0), so
            // neighbouring swords animate out of step.
            SwordAnimOffset = (SwordAnimOffset + 2) % 12;
            IconRect.FindChild("Swords").GetComponent<SwordRot>().fn_SetOffset(SwordAnimOffset);
        }
        else if (iconType == IconParam.IconType.Box)
        {
            // Boxes store their number but keep the plate hidden, since show defaults to false.
            fn_SetIconNumText(IconRect, num);
        }

        Sprite spr = Icons[SpriteID];
        // The object name combines the sprite name and the number stored on IconParam.
        IconRect.name = spr.name + "_" + IconRect.GetComponent<IconParam>().num;
        IconRect.GetComponent<IconParam>().iconType = iconType;
        IconRect.GetComponent<Image>().sprite = spr;
        IconRect.sizeDelta = new Vector2(spr.texture.width, spr.texture.height);//控制大小和Sprite一致
        IconRect.GetComponent<IconParam>().fn_SetIconOpen_Show(open);
    }

    /// <summary>
    /// Stores num on IconParam and writes it into the first child's text; that child shows only
    /// when num is non-zero and show is true.
    /// </summary>
    private void fn_SetIconNumText(RectTransform IconRect, int num, bool show = false)
    {
        var icon = IconRect.GetComponent<IconParam>();
        icon.num = num;
        var bottom = IconRect.GetChild(0);
        bottom.gameObject.SetActive(num != 0 && show);
        bottom.GetChild(0).GetComponent<Text>().text = num.ToString();
    }

    /// <summary>
    /// Creates a road centred between the new icon's stored posXY and the previous icon's position
    /// and stretched to their distance: icons at (360, 720) and (360, 920) give a road of length
    /// 200 centred at (360, 820). It is registered on both icons.
    /// </summary>
    private RectTransform fn_CopyRoad(int posX, int posY, RectTransform curRect, RectTransform backRect, CroodXY backPos, bool isFeeder = false)
    {
        RectTransform RoadRect = Instantiate(RoadRef);
        RoadRect.SetParent(RoadParent);
        RoadRect.localScale = Vector3.one;
        Vector3 midPos = (curRect.GetComponent<IconParam>().posXY + backRect.anchoredPosition) / 2;
        RoadRect.anchoredPosition3D = midPos;
        RoadRect.name = RoadRef.name + (RoadParent.childCount - 1);
        int LineLong = (int)Vector2.Distance(curRect.GetComponent<IconParam>().posXY, backRect.anchoredPosition);
        RoadRect.sizeDelta = new Vector2(RoadRect.sizeDelta.x, LineLong);
        // During generation these are grid columns; fn_LoadData passes pixel x, and because a
        // forward step keeps the previous x jitter, its x stays equal and the road stays upright.
        bool needRotate = backPos.x != posX;
        if (needRotate)
        {
            RoadRect.localEulerAngles = new Vector3(0, 0, 90);
        }
        // Roads start at 20% alpha.
        RoadRect.GetComponent<Image>().color = new Color(1, 1, 1, 0.2f);
        curRect.GetComponent<IconParam>().fn_AddRoad(RoadRect);
        backRect.GetComponent<IconParam>().fn_AddRoad(RoadRect);
        return RoadRect;
    }

    /// <summary>
    /// Instantiates an icon at pos under IconParent, numbers it by sibling index unless
    /// childOrder_ID is given (fn_LoadData passes the stored ids), and links it both ways with
    /// backRect when there is one.
    /// </summary>
    private RectTransform fn_CopyIcon(Vector2 pos, int backY, RectTransform backRect, int childOrder_ID = -1)
    {
        RectTransform IconRect = Instantiate(IconRef);
        IconRect.SetParent(IconParent);
        IconRect.localScale = Vector3.one;
        IconRect.anchoredPosition3D = pos;
        if (childOrder_ID == -1) childOrder_ID = IconParent.childCount - 1;
        IconRect.GetComponent<IconParam>().id = childOrder_ID;
        IconRect.GetComponent<IconParam>().posXY = pos;
        // backPosY moves only when the new icon is farther from y 0 than its link; with no link
        // the comparison is against 0.
        if (Mathf.Abs(pos.y) > Mathf.Abs(backRect ? backRect.anchoredPosition.y : 0))
        {
            backPosY = (int)pos.y;
        }
        if (backRect)
        {
            backRect.GetComponent<IconParam>().fn_AddIcon(IconRect);
            IconRect.GetComponent<IconParam>().fn_AddIcon(backRect);
        }
        return IconRect;
    }


    /// <summary>
    /// Tries to grow a side branch of up to two icons from grid (posX, posY) beside backRectOld.
    /// The first branch icon becomes a battle if more than two main slots remain, otherwise a
    /// random feeder that ends the branch; a second icon is always a random feeder. Every branch
    /// icon created is queued for saving as a feeder.
    /// </summary>
    private void fn_TryCreateFeeder(int posX, int posY, RectTransform backRectOld, CroodXY backOffsetOld)
    {
        // No branch grows from the icons with ids 0 and 1.
        if (backRectOld.GetComponent<IconParam>().id < 2)
        {
            return;
        }
        Debug.Log("TryCreateFeeder  CurFeederGapID:" + CurFeederGapID + "  MasterTatal:" + MasterTatal + "  FeederTatal:" + FeederTatal+"  posX:"+ posX+"  posY:"+ posY);
        if (FeederTatal == 0)
        {
            return;
        }
        // While main slots remain, a gap below FeederMinGap blocks the branch and a gap up to
        // FeederMinGap + 2 still skips it on 31 of 100 rolls; beyond that it always proceeds.
        if (MasterTatal > 0)
        {
            if (CurFeederGapID < FeederMinGap)
            {
                return;
            }
            else if (CurFeederGapID <= FeederMinGap + 2)
            {
                if (Random.Range(0, 100) <= 30)
                {
                    return;
                }
            }
        }
        else
        {
            Debug.Log("--------------------MasterTatal为0了--------------------" );
        }

        CroodXY backCrood = new CroodXY();
        CroodXY backOffset;
        RectTransform backRect;
        backCrood.x = posX;//过去将上一次数据保存下来，避免动态获取错误
        backCrood.y = posY;
        backOffset = backOffsetOld;
        backRect = backRectOld;

        //生成支线个数为2,为了支路间往斜边进行拉线而非直线
        //支线走的位置会影响下一个战斗
        for (int i = 0; i < 2; i++)
        {
            // posX and posY move with each step, so the second icon continues from the first.
            int randomDir = fn_RandomDir_Feeder(posX, posY, i);
            if (randomDir > -1)
            {
                // Any usable direction restarts the feeder gap.
                CurFeederGapID = 0;
            }
            switch (randomDir)
            {
                default:
                    break;
                case 0:
                    posX--;
                    break;
                case 1:
                    posY++;
                    break;
                case 2:
                    posX++;
                    break;
                case 3:
                    posY--;
                    break;
                // No free direction: on the first step nothing has been built, so it just returns.
                // On the second, the first branch icon, already saved as a battle, becomes a
                // random feeder, its main slot is returned, and its saveData entry, the last one
                // added, is replaced.
                case -1:
                    if (i == 1)
                    {
                        MasterTatal++;
                        fn_SetRandomFeeder(backRect);
                        saveData.RemoveAt(saveData.Count - 1);
                        fn_AddSaveData(true, backRect.GetComponent<IconParam>());
                    }
                    return;
            }

            Debug.Log("支线第" + (i + 1) + "次  MasterTatal:" + MasterTatal + "  FeederTatal:" + FeederTatal);
            var newFeederRect = fn_CreateIcon_Feeder(posX, posY, backCrood, ref backOffset, backRect);
            fn_CopyRoad(posX, posY, newFeederRect, backRect, backCrood,  true);
            
            backCrood = new CroodXY() { x = posX, y = posY };
            backRect = newFeederRect;

            if (i == 0)
            {
                // The parent icon records its first branch icon, and the branch uses up one side
                // slot.
                backRectOld.GetComponent<IconParam>().FeederrRect = newFeederRect;
                FeederTatal--;
                if (MasterTatal > 2)
                {
                    MasterTatal--;
                    fn_SetIcon(newFeederRect, IconParam.IconType.Battle);
                    newFeederRect.GetComponent<IconParam>().isFeeder = true;
                }
                else
                {
                    fn_SetRandomFeeder(newFeederRect);
                    fn_AddSaveData(true, newFeederRect.GetComponent<IconParam>());
                    return;//不生成第二个支线
                }
            }
            else
            {
                fn_SetRandomFeeder(newFeederRect);
            }
            fn_AddSaveData(true,newFeederRect.GetComponent<IconParam>());
        }

    }

    /// <summary>
    /// Gives CurRect a random type from the pool, passes the entry's index as the icon number and
    /// removes the entry. A hot spring is redrawn by recursion while more than two entries remain
    /// and any of them is not a hot spring; a pool of {box, hot spring} accepts it.
    /// </summary>
    private void fn_SetRandomFeeder(RectTransform CurRect)
    {
        // An empty pool leaves the icon unchanged.
        if (FeederData.Count == 0) return;

        var data = FeederData[Random.Range(0, FeederData.Count)];
        IconParam.IconType type = IconParam.IconType.Start;
        switch (data[0])
        {
            case 1: type = IconParam.IconType.Box; break;
            case 2: type = IconParam.IconType.Mystery; break;
            case 3:
                if (FeederData.Count > 2 && FeederData.Exists(f => f[0] != 3))
                {
                    fn_SetRandomFeeder(CurRect); return;
                }
                type= IconParam.IconType.HotSpring; break;
        }
        // An unknown kind leaves type as Start, so the icon is not changed, but the entry is still
        // removed.
        if(type!= IconParam.IconType.Start)
            fn_SetIcon(CurRect, type, data[1]);
        FeederData.Remove(data);
    }

    /// <summary>
    /// Same neighbour checks as fn_RandomDir_Master without the run-length limits, returning -1
    /// when nothing is free. On the second branch step (one_Two 1) it also refuses to step back
    /// into row 0.
    /// </summary>
    private int fn_RandomDir_Feeder(int curX, int curY, int one_Two)
    {
        Debug.Log("RandomDir2:" + curX + "  " + curY);
        List<int> dirArray = new List<int>() { 0, 1, 2, 3 };
        if (curX == 0 || GirdArray[curX - 1, curY] != 0) dirArray.Remove(0);//第一支线情况一
        if (curX == 2 || GirdArray[curX + 1, curY] != 0) dirArray.Remove(2);
        if (curY == 0 || (curY>0 && (GirdArray[curX, curY - 1] != 0 || (one_Two==1 && curY-1==0)))) dirArray.Remove(3);//第二支线情况二
        if (GirdArray[curX, curY + 1] != 0) dirArray.Remove(1);

        string remain = string.Empty;
        foreach (var item in dirArray)
        {
            remain = remain + item + " ";
        }
        Debug.Log("dirArray2:" + remain);
        if (dirArray.Count == 0) return -1;

        int temp = dirArray[Random.Range(0, dirArray.Count)];
        Debug.Log("dirArray2:" + remain + "  randomDir:" + temp+"  CurRowID:"+CurRowID);
        return temp;
    }

    /// <summary>
    /// With int bounds the maximum is excluded, so the jitter is -2 to 2.
    /// </summary>
    private int fn_GetRandomOffset()
    {
        return Random.Range(-2, 3);
    }

    /// <summary>
    /// Keeps the branch layer in step: x follows ScrollParent and y moves BranchDeep times as far.
    /// </summary>
    public void Drag_ScrollMap()
    {
        ScrollBranch.anchoredPosition = new Vector2(ScrollParent.anchoredPosition.x, ScrollParent.anchoredPosition.y * BranchDeep);
    }

    void Update()
    {
        // While the map panel is open, the marker's first child bobs between y -30 and -45;
        // PingPong over 0.5 repeats every second.
        if (Panel_RandomMap.gameObject.activeSelf)
            PlayerRect.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -30 - Mathf.PingPong(Time.time, 0.5f) * 30);
    }

    /// <summary>
    /// Indexed by itemID - 1; each entry needs a child named Text for its count, and entry 3 also
    /// an Image_Used child.
    /// </summary>
    public Transform[] ItemIcons = new Transform[5];
    public ItemsData itemsData;
    /// <summary>
    /// Abs_Rel true sets the count to addNum and false adds addNum: search 2 with addNum 1 becomes
    /// 3. The new count goes to the label, to the search or gunpowder button when the battle panel
    /// is open, and finally to the player object.
    /// </summary>
    public void fn_SetItem(int itemID, int addNum, bool Abs_Rel = false)
    {
        var player = UI.inst.player();
        int itemNum = 0;
        switch (itemID)
        {
            case 1: 
                itemsData.search = Abs_Rel? addNum: itemsData.search + addNum;
                itemNum = itemsData.search;
                // Changing the search count also calls player.fn_SetView for the current icon.
                player.fn_SetView(CurIconID,1);
                break;
            case 2:
                itemsData.drugs = Abs_Rel ? addNum : itemsData.drugs + addNum;
                itemNum = itemsData.drugs;
                break;
            case 3:
                itemsData.revive = Abs_Rel ? addNum : itemsData.revive + addNum;
                itemNum = itemsData.revive;
                break;
            case 4:
                itemsData.chickenBlood = Abs_Rel ? addNum : itemsData.chickenBlood + addNum;
                itemNum = itemsData.chickenBlood;
                // Changing chicken blood refreshes its used marker.
                fn_SetBloodState();
                break;
            case 5:
                itemsData.gunpowder = Abs_Rel ? addNum : itemsData.gunpowder + addNum;
                itemNum = itemsData.gunpowder;
                break;
        }
        Debug.Log("物品变更 Abs_Rel:" +Abs_Rel + "  item:"+(ItemType)itemID + "  " + (Abs_Rel? addNum: itemNum + addNum));
        // Labels are touched only while the singleton instance still exists.
        if (self && self.transform)
        {
            ItemIcons[itemID - 1].FindChild("Text").GetComponent<Text>().text = itemNum.ToString();
            if (Panel_Battle.gameObject.activeSelf)
            {
                if(itemID == 1)
                {
                    Sub_SetButton_Search(true);
                }
                else if(itemID == 5)
                {
                    Sub_SetButton_Gunpowder();
                }
            }
        }
        player.fn_SetItemNum(itemID, itemNum);
    }

    //只存储背包在illusoryItemsList（地图生成和EndLevel时候reqSetIllusoryDataItems存储服务器）
    public void fn_GetItems(BagArr ItemsList)
    {
        foreach (Bag item in ItemsList)
        {
            fn_SetItem((int)item["id"], (int)item["num"],true);
        }
        fn_SetBloodState();
    }

    public void fn_ResetItemsData()
    {
        // Every count returns to 0; the labels are not refreshed here.
        itemsData = new ItemsData();
    }

    public void fn_SetBloodState()
    {
        // ItemIcons[3] holds item ID 4; its marker shows when illusoryChickenbloodUsed is 1.
        var image = ItemIcons[3].FindChild("Image_Used").GetComponent<Image>();
        var player = UI.inst.player();
        image.enabled = (int)player.getDefinedProperty("illusoryChickenbloodUsed") == 1;
    }

    /// <summary>
    /// Reacts after an item has been used: 1 reveals the current battle's details, 2 and 4 post a
    /// notice, and 5 closes the battle panel, posts a notice and opens the current icon; 3 has no
    /// reaction.
    /// </summary>
    public void fn_UsedItem(int itemID)
    {
        switch (itemID)
        {
            case 1:
                fn_SetBattleFrameText(true);
                break;
            case 2:
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedLingYao"));
                break;
            case 4:
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedJiXue"));
                break;
            case 5:
                Panel_Battle.gameObject.SetActive(false);
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedHuoYao"));
                CurIconParam.respOpenIcon(true);
                break;
        }
    }

    public int CurIconID = 0;
    private IconParam CurIconParam;
    /// <summary>
    /// Stores the icon that later click handlers and requests act on.
    /// </summary>
    public void fn_SetClickIconID(int iconID, IconParam iconParam)
    {
        CurIconID = iconID;
        CurIconParam = iconParam;
    }
    
    private List<RectTransform> IconRectList = new List<RectTransform>();
    /// <summary>
    /// An icon already in IconRectList is ignored, so the marker moves to an icon only the first
    /// time it is passed here.
    /// </summary>
    public void fn_SetCurBattlePos(RectTransform iconRect)
    {
        if (IconRectList.Contains(iconRect)) return;
        IconRectList.Add(iconRect);
        PlayerRect.anchoredPosition = iconRect.anchoredPosition;
    }

    public void fn_SetIconOpen(int id, bool open)
    {
        // Forwards only when id matches the selected icon; other ids are ignored.
        if (CurIconParam && CurIconParam.id == id)
        {
            CurIconParam.respOpenIcon(open);
        }
    }

    //记录数据：Json列表，超过已知关卡就给随机关卡数据，并且寻找选择的序列
    //某个关卡战斗了删除该数据，战胜之后随机关卡数
    public RectTransform Panel_Mystery;
    public RectTransform Panel_Battle;
    public RectTransform Panel_BattleAward;			
    public RectTransform Panel_Box;
    public RectTransform Panel_Inn;			
    public RectTransform Panel_HotSpring;	
    public RectTransform Panel_Frame_Award;  	
    public RectTransform Panel_ItemFrame;	
    public RectTransform Black_TutBattleFrame;
    /// <summary>
    /// Title and introduction come from the TutorialLevelJson row keyed by CurIconID, passed
    /// through Localization.
    /// </summary>
    public void fn_OpenTutBattleFrame(bool open)
    {
        Black_TutBattleFrame.gameObject.SetActive(open);
        if (!open) return;
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_ListOpen);
        Text tutTitle = Black_TutBattleFrame.FindChild("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text tutContent = Black_TutBattleFrame.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();

        tutTitle.text = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, CurIconID, "levelName").ToString());
        tutContent.text = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, CurIconID, "introduce").ToString());
    }

    public void fn_OpenBattleFrame()
    {
        // Same three checks as Click_TestEntryBattle: a main hero, non-zero stamina (a tip
        // otherwise) and HP not 0; any failure leaves the panel closed.
        var player = UI.inst.player();
        if (player.CurHeroID_Base == 0)
        {
            Debug.Log("必须配置主将");
            return;
        }
        if (player.Stamina == 0)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoStamina"));
            return;
        }
        if ((int)player.getDefinedProperty("illusoryHP") == 0)
        {
            Debug.Log("没有足够血量了");
            return;
        }

        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_ListOpen);
        Panel_Battle.gameObject.SetActive(true);

        // Battle details are shown only if player.fn_isLevelView reports this icon as viewed.
        bool isView = player.fn_isLevelView(CurIconID);
        Debug.Log("是否被侦察：" + isView);
        fn_SetBattleFrameText(isView);
        Sub_SetButton_Gunpowder();
    }

    //底条火药按钮设置
    private void Sub_SetButton_Gunpowder()
    {
        // Needs CurIconParam set; the gunpowder button stays disabled on the end battle even with
        // gunpowder in stock.
        var button = Panel_Battle.FindChild("Frame/Bottom/Button_Gunpowder").GetComponent<Button>();
        var text = button.transform.FindChild("ItemsNum").GetComponent<Text>();
        text.text = "(" + itemsData.gunpowder + ")";
        Debug.Log(button + "  CurIconParam：" + CurIconParam + "  itemsData："+ itemsData);
        button.interactable = itemsData.gunpowder > 0 && !(CurIconParam.iconType == IconParam.IconType.EndBattle);
    }

    //底条侦察按钮设置
    private void Sub_SetButton_Search(bool show)
    {
        // Enabled only with search items left and the details still hidden.
        var button = Panel_Battle.FindChild("Frame/Bottom/Button_Search").GetComponent<Button>();
        var text = button.transform.FindChild("ItemsNum").GetComponent<Text>();
        text.text = "(" + itemsData.search + ")";
        button.interactable = itemsData.search > 0 && !show;
    }

    private void fn_SetBattleFrameText(bool show)
    {
        var player = UI.inst.player();
        Text txt_heroValue = Panel_Battle.FindChild("Frame/Text_Hero").GetComponent<Text>();
        Text txt_hpValue = Panel_Battle.FindChild("Frame/Text_Hp").GetComponent<Text>();
        Text txt_soldierValue = Panel_Battle.FindChild("Frame/Text_Soldier").GetComponent<Text>();
        Text txt_equipValue = Panel_Battle.FindChild("Frame/Text_Equip").GetComponent<Text>();

        Sub_SetButton_Search(show);
        if(!show)
        {
            txt_equipValue.text = txt_soldierValue.text = txt_hpValue.text = txt_heroValue.text = Localization.Get("IDS_GENERAL_Unknown");
        }
        else
        {
            // The config array is read as hero, HP, soldiers, equipment, in that order.
            string[] str = player.fn_GetBattleConfig(CurIconID);
            txt_heroValue.text = str[0];
            txt_hpValue.text = str[1];
            txt_soldierValue.text = str[2];
            txt_equipValue.text = str[3];
        }
    }
    //确认战斗出发按钮-打开的窗口方法（折子戏侦察中和后做分离和界面差异化）
    public void fn_OpenBattleAffectFrame(bool open)
    {
        // LevelAffect runs only when MapParamArray[0] is 0, the same value that enables power and
        // the skim button.
        var player = UI.inst.player();
        Panel_BattleAward.gameObject.SetActive(open);
        if (open && player.MapParamArray[0] == 0)//确认参加战斗前的天象播放
        {
            LevelAffect.self.fn_StartRun();//战斗前随机娱乐
        }
    }

    public void fn_OpenBoxFrame(bool open)
    {
        Panel_Box.gameObject.SetActive(open);
    }

    public void fn_OpenInnFrame(bool open)
    {
        Panel_Inn.gameObject.SetActive(open);
        // Each opening starts a new wait coroutine.
        if (open)
        {
            StartCoroutine(IE_ShowInnTime());
        }
    }

    /// <summary>
    /// Keeps the OK button disabled and fills the slider from Sleep.self.fn_GetModTime every 0.2 s
    /// until the value reaches SleepTime or the panel is closed or destroyed; the ready text and
    /// enabled button are applied once the loop ends.
    /// </summary>
    private IEnumerator IE_ShowInnTime()
    {
        //疗养
        Text Text_SleepTime = Panel_Inn.transform.FindChild("Frame/Text_SleepTime").GetComponent<Text>();
        Slider sld_Time = Panel_Inn.transform.FindChild("Frame/Slider_Time").GetComponent<Slider>();
        Button Button_Ok = Panel_Inn.transform.FindChild("Frame/Bottom/Button_Ok").GetComponent<Button>();
        Button_Ok.interactable = false;
        Text_SleepTime.text = Localization.Get("IDS_ILLUSORY_NotTime");
        Debug.Log("  fn_GetModTime:" + Sleep.self.fn_GetModTime() + "  " + Panel_Inn.gameObject.activeSelf + "  SleepTime:"+SleepTime);
        while (Panel_Inn && Panel_Inn.gameObject.activeSelf && Sleep.self.fn_GetModTime()<SleepTime)
        {
            sld_Time.value = Sleep.self.fn_GetModTime();
            yield return new WaitForSeconds(0.2f);
        }
        Text_SleepTime.text = Localization.Get("IDS_ILLUSORY_BeTime");
        sld_Time.value = sld_Time.maxValue;
        Button_Ok.interactable = true;
    }

    /// <summary>
    /// The timestamp difference divided by 60: a difference of 900 gives 15.
    /// </summary>
    private float fn_GetModTime()
    {
        return (float)(LocalTime.GetLongTime() - (uint)UI.inst.player().getDefinedProperty("lastWatchAddTimestamp"))/60;
    }

    public void fn_OpenHotSpringFrame(bool open)
    {
        Panel_HotSpring.gameObject.SetActive(open);
    }


    public void fn_OpenMysteryFrame(bool open)
    {
        Panel_Mystery.gameObject.SetActive(open);
    }

    public void fn_OpenFrame_Tips(string str, AudioClip audio = null)
    {
		if(audio)
			MainSound.self.fn_PlayEffectSound(audio);
        // Closing the other panels first leaves the tip as the only frame open.
        Click_CloseAllPanel();
        Text awardText = Panel_Frame_Tips.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();
        awardText.text = str;
        Panel_Frame_Tips.gameObject.SetActive(true);
    }

    //打开帮助窗口
    public void fn_OpenFrame_Help(string title, string str)
    {
        Click_CloseAllPanel();
        Text titleText = Panel_Frame_Help.FindChild("Frame/LabBottom/Text").GetComponent<Text>();//标题
        titleText.text = Localization.Get(title);

        Text awardText = Panel_Frame_Help.FindChild("Frame/ContentBoard/Scroll_Parent/Text_Content").GetComponent<Text>();//内容
        Debug.Log(str);
        awardText.text = Localization.Get(str);
        // The text rect's height is set to its preferred height, so the scroll area fits the whole
        // localised text.
        awardText.GetComponent<RectTransform>().sizeDelta = new Vector2(awardText.GetComponent<RectTransform>().sizeDelta.x, awardText.preferredHeight);
        Panel_Frame_Help.gameObject.SetActive(true);
    }
    
    public void fn_OpenFrame_Award(string str, Sprite spr, int size)
    {
        Debug.Log("打开奖励窗口，需要装饰图标");
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Awards);
        Text awardText = Panel_Frame_Award.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();
        awardText.text = str;
        var Rect_Icon = Panel_Frame_Award.FindChild("Frame/IconItem").GetComponent<RectTransform>();
        // The icon is square, size by size.
        Rect_Icon.sizeDelta = new Vector2(size, size);
        Rect_Icon.GetComponent<Image>().sprite = spr;
        Panel_Frame_Award.gameObject.SetActive(true);
    }
    //RandomMapBottom
    public RectTransform Panel_Frame_Tips;
    public RectTransform Panel_Frame_Help;
    /// <summary>
    /// Closing the inn here does not start its wait coroutine, since fn_OpenInnFrame starts it only
    /// when opening.
    /// </summary>
    public void Click_CloseAllPanel()
    {
        Panel_Frame_Tips.gameObject.SetActive(false);
        Panel_Frame_Help.gameObject.SetActive(false);
        fn_OpenBoxFrame(false);
        fn_OpenMysteryFrame(false);
        fn_OpenHotSpringFrame(false);
        fn_OpenInnFrame(false);
    }

    /// <summary>
    /// Localisation keys indexed by itemID - 1.
    /// </summary>
    public string[] ItemNameKey = new string[] { "IDS_ILLUSORY_ItemName1", "IDS_ILLUSORY_ItemName2", "IDS_ILLUSORY_ItemName3", "IDS_ILLUSORY_ItemName4", "IDS_ILLUSORY_ItemName5" };
    //字典的触发5个物体Unity设置参考界面，这5种物体是在BottomFrame中
    public void Click_Items(int itemID)
    {
        // Use buttons appear only for items 2 and 4; when one is shown the close button moves 100
        // px right, otherwise it is centred.
        var player = UI.inst.player();
        Text titleText = Panel_ItemFrame.FindChild("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();//标题
        Text contentText = Panel_ItemFrame.FindChild("Frame/BottomFrame/ContentBoard/Text_Content").GetComponent<Text>();//内容
        Transform bottomRect = Panel_ItemFrame.FindChild("Frame/Bottom");
        RectTransform closeRect = bottomRect.FindChild("Button_Close").GetComponent<RectTransform>();
        Button UseDrugs = bottomRect.FindChild("Button_UseDrugs").GetComponent<Button>();
        Button UseChickenBlood = bottomRect.FindChild("Button_UseBlood").GetComponent<Button>();
        UseDrugs.gameObject.SetActive(false);
        UseChickenBlood.gameObject.SetActive(false);
        switch (itemID)
        {
            case 1:
                titleText.text = Localization.Get("IDS_ILLUSORY_ItemName1");
                contentText.text = Localization.Get("IDS_ILLUSORY_ItemExplain1");
                closeRect.anchoredPosition = Vector2.zero;
                break;
            case 2:
                titleText.text = Localization.Get("IDS_ILLUSORY_ItemName2");
                contentText.text = Localization.Get("IDS_ILLUSORY_ItemExplain2");
                UseDrugs.gameObject.SetActive(true);
                UseDrugs.interactable = player.fn_GetItemNum(2) > 0;
                closeRect.anchoredPosition = new Vector2(100, 0);
                break;
            case 3:
                titleText.text = Localization.Get("IDS_ILLUSORY_ItemName3");
                contentText.text = Localization.Get("IDS_ILLUSORY_ItemExplain3");
                closeRect.anchoredPosition = Vector2.zero;
                break;
            case 4:
                titleText.text = Localization.Get("IDS_ILLUSORY_ItemName4");
                contentText.text = Localization.Get("IDS_ILLUSORY_ItemExplain4");
                UseChickenBlood.gameObject.SetActive(true);
                // Chicken blood is usable only with stock and while illusoryChickenbloodUsed is 0.
                UseChickenBlood.interactable = player.fn_GetItemNum(4) > 0 && (int)player.getDefinedProperty("illusoryChickenbloodUsed") == 0;
                closeRect.anchoredPosition = new Vector2(100, 0);
                break;
            case 5:
                titleText.text = Localization.Get("IDS_ILLUSORY_ItemName5");
                contentText.text = Localization.Get("IDS_ILLUSORY_ItemExplain5");
                closeRect.anchoredPosition = Vector2.zero;
                break;
        }
        Panel_ItemFrame.gameObject.SetActive(true);
    }
    public void Click_UseItem(int itemID)
    {
        var player = UI.inst.player();
        switch (itemID)
        {
            case 1:
                Debug.Log("使用侦察 CurIconID:" + CurIconID + "  ItemNum:"+ player.fn_GetItemNum(itemID));
                break;
            case 2:
                Debug.Log("使用灵药");
                break;
            case 4:
                Debug.Log("使用鸡血");
                break;
            case 5:
                Debug.Log("使用火药 CurIconID:" + CurIconID);
                break;
        }
        Panel_ItemFrame.gameObject.SetActive(false);
        // The request is sent only when the player holds at least one of the item; the frame
        // closes either way.
        if (player.fn_GetItemNum(itemID) > 0)
        {
            player.reqIllusoryUseItem(itemID, CurIconID);
        }
    }

    public void Click_reqIllusoryOpenBox()
    {
        // A random 1 to 5 (upper bound excluded) is sent with the box request.
        int num = Random.Range(1, 6);
        UI.inst.player().reqIllusoryOpenBox(CurIconID, num);
    }

    public void Click_Entry5TutBattle()
    {
        MainSound.self.fn_ClickSound();
        TutorialLevel.self.fn_EntryLevel(CurIconID);
    }

    public void Click_TestEntryBattle(bool useSkim)
    {
        var player = UI.inst.player();
        if (player.CurHeroID_Base == 0)
        {
            Debug.Log("必须配置主将");
            return;
        }
        if (player.Stamina == 0)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoStamina"));
            return;
        }
        if ((int)player.getDefinedProperty("illusoryHP") == 0)
        {
            Debug.Log("没有足够血量了");
            return;
        }

        // A skim attack needs illBattleCopper copper and then opens the confirmation panel; a
        // plain attack sends the battle request directly with 100.
        if (useSkim)//侦察后Button_Attack无变化
        {
            if ((int)player.getDefinedProperty("copper") < illBattleCopper)
            {
                fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_NoCopper"));
                return;
            }
            fn_OpenBattleAffectFrame(true);
        }
        else
        {
            player.reqEnterIllusoryBattle(CurIconID, 100);
        }
    }

    //Award框传送数据
    public void Click_EndToGetAward()
    {
        // Clearing isIllLoaded lets the next entry rebuild the map.
        isIllLoaded = false;

        // PS is moved off the award icon so it is not destroyed with the icons when fn_Init clears
        // IconParent.
        PS.parent = ScrollParent;
        Panel_Frame_Award.gameObject.SetActive(false);
        UI_PVE.self.fn_SetSoldierMenuInfo_PVE();
        UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.A_MainCity,false);
    }


    public void fn_reqIllusoryOpenMystery(int rotatePosID)
    {
        UI.inst.player().reqIllusoryOpenMystery(CurIconID, rotatePosID);
    }

    //点击关卡宝箱选择后展示下一步按钮，该按钮
    public void fn_reqEntryBattle(int afId)
    {
        UI.inst.player().reqEnterIllusoryBattle(CurIconID,afId);
    }

    public void Click_reqUseHotSpring()
    {
        UI.inst.player().reqUseHotSpring(CurIconID);
    }

    public void Click_reqUseInn()
    {
        UI.inst.player().reqTakeReset();
    }

    public void Click_reqIllusoryRecovery()
    {
        UI.inst.player().reqIllusoryRecovery();
    }

    public void Click_reqIllusoryRefresh()
    {
        UI.inst.player().reqIllusoryRefresh();
    }

    public void Click_CreateOrLoadMap()
    {
        UI_ShowMode.self.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.M_Illusory);
    }

    public void fn_SetHpShow(int value)
    {
        Text_Hp.text = value.ToString();
    }
    public void fn_SetMaxHpShow(int value)
    {
        Text_MaxHp.text = value.ToString();
    }
    public void fn_SetPowerShow(int value)
    {
        Text_Power.text = value.ToString();
    }
    public void fn_SetMaxPowerShow(int value)
    {
        Text_MaxPower.text = value.ToString();
    }

    public void fn_SetHPFragmentShow()
    {
        var player = UI.inst.player();
        Fragment.fillAmount = PerHPFragment * (int)player.getDefinedProperty("illusoryHPFragment");
    }

    //存储数据待客户端服务器传递时用
    public RectTransform PlayerRect;
    /// <summary>
    /// Dictionaries describing each node in save order; fn_SaveData sends them, and
    /// fn_TryCreateFeeder may replace the last entry.
    /// </summary>
    private BagArr saveData = new BagArr();

    /// <summary>
    /// One stored node: posX and posY are anchored pixel positions, not grid cells, and id becomes
    /// the IconParam id when rebuilt.
    /// </summary>
    private struct IconSaveData
    {
        public RectTransform rect;
        public bool isFeeder;
        public int id;
        public int posX;
        public int posY;
        public IconParam.IconType iconType;
        public int num;
        public int view;
        public bool isOpen;//保存战斗和宝箱是否开启数值
    }

    /// <summary>
    /// tutData holds the fixed tutorial route; loadData the route decoded from the player's map
    /// list.
    /// </summary>
    private List<IconSaveData> tutData = new List<IconSaveData>();
    private List<IconSaveData> loadData = new List<IconSaveData>();
    public void InitTut()
    {
        // Four fixed nodes in a column at x 360: the start and three battles whose ids are
        // tutorial level ids, each open once the player has finished that level.
        tutData.Clear();
        var player = UI.inst.player();
        tutData.Add(new IconSaveData { isFeeder = false, id = 0, posX = 360, posY = 180, iconType = IconParam.IconType.Start, num = 0, isOpen = true });
        tutData.Add(new IconSaveData { isFeeder = false, id = 101, posX = 360, posY = 400, iconType = IconParam.IconType.Battle, num = 1, isOpen=player.DoneLevelsList.Contains(101) });
        tutData.Add(new IconSaveData { isFeeder = false, id = 102, posX = 360, posY = 640, iconType = IconParam.IconType.Battle, num = 2, isOpen = player.DoneLevelsList.Contains(102) });
        tutData.Add(new IconSaveData { isFeeder = false, id = 200, posX = 360, posY = 880, iconType = IconParam.IconType.Battle, num = 3, isOpen = player.DoneLevelsList.Contains(200) });
        // The award particle is hidden because the tutorial route has no award box.
        PS.gameObject.SetActive(false);
    }

    public void fn_SetData_AndLoad(BagArr MapList)
    {
        Debug.Log("读取原地图 LoadData:" + MapList.Count);
        //这里读取存储数据（存储到服务器），需要知道图标坐标，生成关联Rect，从抓取的数据来看，数据的非支线的Y是正向增加的，直接根据字典读取就行，当前Y，上次Y用于计算
        loadData.Clear();
        // Every value must be a boxed int; 1 marks isFeeder and isOpen, anything else false. view
        // is not read.
        foreach (Bag item in MapList)
        {
            loadData.Add(
                new IconSaveData
                {
                    isFeeder = (int)item["isFeeder"] == 1,
                    id = (int)item["id"],
                    posX = (int)item["posX"],
                    posY = (int)item["posY"],
                    iconType = (IconParam.IconType)(int)item["iconType"],
                    num = (int)item["num"],
                    isOpen = (int)item["isOpen"] == 1,
                });
        }
        fn_LoadData(loadData);
    }

    //读取存储数据（存储到服务器），需要知道图标坐标，生成关联Rect，从抓取的数据来看，数据的非支线的Y是正向增加的，直接根据字典读取就行，当前Y，上次Y用于计算
    private void fn_LoadData(List<IconSaveData> loadData)
    {
        // Rebuilds icons and roads in list order. A main entry links to the previous main entry
        // and a feeder entry to the entry before it, main or feeder, so a side branch must follow
        // the main node it grows from. The list must not be empty, since its first entry is where
        // roads are opened from.
        fn_Init();
        RectTransform BackRoadRect = null;
        RectTransform BackIconRect = null;

        CroodXY BackPos = new CroodXY();
        RectTransform RectFeederParent = null;
        CroodXY FeederParentRect = new CroodXY();


        for (int i = 0; i < loadData.Count; i++)
        {
            var data = loadData[i];
            if(!data.isFeeder)
            {
                // The stored id is reused, so icon ids match the saved data.
                var currRect = fn_CopyIcon(new Vector2(data.posX, data.posY), BackPos.y, BackIconRect, data.id);
                sub_SetIcon(currRect, data);
                if (i == 0)
                {
                    BackRoadRect = currRect;//回到原点的时候使用
                }
                else
                {
                    fn_CopyRoad(data.posX, data.posY, currRect, BackIconRect, BackPos);
                }
                BackPos = new CroodXY() { x = data.posX, y = data.posY };
                BackIconRect = currRect;
                // After a main entry, any following feeder branches from it.
                FeederParentRect = BackPos;
                RectFeederParent = currRect;
            }
            else
            {
                var currRect = fn_CopyIcon(new Vector2(data.posX, data.posY), FeederParentRect.y, RectFeederParent, data.id);
                sub_SetIcon(currRect, data);
                fn_CopyRoad(data.posX, data.posY, currRect, RectFeederParent, FeederParentRect, isFeeder: true);
                FeederParentRect = new CroodXY() { x = data.posX, y = data.posY };
                RectFeederParent = currRect;
            }
        }
        fn_SetLastMapSizePos();
        BackRoadRect.GetComponent<IconParam>().fn_OpenRoad();
        fn_SetBattleIconActive();
        fn_SetScrollCenterPos();
        // The revive notice is checked only on the normal map.
        if (!Tut_Ill)
        {
            fn_CheckUseRevive();
        }
    }
    
    private void fn_SetScrollCenterPos()
    {
        Debug.Log(ScrollParent.name + "  PlayerRectPosY:" + PlayerRect.anchoredPosition.y + "  Size:" + ScrollParent.sizeDelta.y + "  newPos:" + (Mathf.Abs(PlayerRect.anchoredPosition.y) - 640));
        // y = size - markerY - 640, clamped to 0..size - 1280: size 2730 with the marker at y 920
        // gives 1170.
        ScrollParent.anchoredPosition = new Vector2(0, Mathf.Clamp(ScrollParent.sizeDelta.y - PlayerRect.anchoredPosition.y - 640, 0, ScrollParent.sizeDelta.y - 1280));
    }

    //宝箱/关卡图标是否开启旋转状态
    public void fn_SetBattleIconActive()
    {
        // Swords rotate only on battle icons that have at least one open and at least one closed
        // road.
        foreach (RectTransform childRect in IconParent)
        {
            IconParam icon = childRect.GetComponent<IconParam>();
            if (icon.iconType == IconParam.IconType.Battle)
            {
                int openCount = 0;
                int notOpenCount = 0;
                foreach (var road in icon.Roads)
                {
                    if (road.GetComponent<RoadParam>().isOpen)
                    {
                        openCount++;
                    }
                    else
                    {
                        notOpenCount++;
                    }
                }
                childRect.FindChild("Swords").GetComponent<SwordRot>().isActive = openCount>0 && notOpenCount>0;
            }
        }
    }

    private void fn_CheckUseRevive()
    {
        var player = UI.inst.player();
        // The notice appears once; the flag is cleared after showing it.
        if (player.usedRevive)
        {
            fn_OpenFrame_Tips(Localization.Get("IDS_OPENFRAME_Revive"));
            player.usedRevive = false;
        }
    }

    private void sub_SetIcon(RectTransform newRect, IconSaveData data)
    {
        var player = UI.inst.player();
        // Normal maps use the saved open state; the tutorial asks the player whether the level
        // with this id is done.
        bool isOpenValue = !Tut_Ill ? data.isOpen : player.fn_isDoneLevel(data.id);
        fn_SetIcon(newRect, data.iconType, data.num, isOpenValue);
        newRect.GetComponent<IconParam>().isFeeder = data.isFeeder;
    }

    /// <summary>
    /// Running number given to main-path battles in save order; fn_Init resets it.
    /// </summary>
    int SequenceNum = 0;
    private void fn_AddSaveData(bool IsFeeder, IconParam iconPara)
    {
        // Builds one node dictionary from the icon's current position and type and appends it to
        // saveData.
        Vector2 curPos = iconPara.GetComponent<RectTransform>().anchoredPosition;
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("isFeeder", IsFeeder? 1:0);
        data.Add("id", iconPara.id);
        data.Add("posX", (int)curPos.x);//位置数据包括id
        data.Add("posY", (int)curPos.y);
        data.Add("iconType", (int)iconPara.iconType);
        bool iconBattle = iconPara.iconType == IconParam.IconType.Battle;
        // Main-path battles get the next SequenceNum as both saved and displayed number, replacing
        // the number fn_SetIcon gave; every other node, including branch battles, is saved with 0.
        // A path of start, battle, inn, battle saves 0, 1, 0, 2.
        if (!IsFeeder && iconBattle)
        {
            SequenceNum++;
            Debug.Log("id:" + iconPara.id + "  NewNum:" + SequenceNum + "  iconType:" + iconPara.iconType);
            fn_SetIconNumText(iconPara.GetComponent<RectTransform>(), SequenceNum, iconBattle);//支线SequenceNum可以统一加的
        }
        else
        {
            iconPara.num = 0;
            fn_SetIconNumText(iconPara.GetComponent<RectTransform>(), 0);
        }
        data.Add("num", iconPara.num);
        data.Add("view", 0);//数据用关卡ID替换（在2-1的level文件中）
        data.Add("isOpen", iconPara.isOpen? 1 : 0);
        saveData.Add(data);
    }

    private void fn_SaveData()
    {
        var player = UI.inst.player();
        // Without a player nothing is sent, and saveData keeps its entries.
        if (player != null)
        {
            player.reqSetIllusoryDataList(saveData);
        }
        Debug.Log("存储地图数据");
    }

    public GameObject Text_TutTip;
    /// <summary>
    /// showHp toggles the HP texts, item icons and fragment bar; isIllusory toggles the power texts
    /// and the skim button; the tutorial tip is hidden either way.
    /// </summary>
    public void fn_SetModePartShow(bool showHp ,bool isIllusory)
    {
        Text_Hp.gameObject.SetActive(showHp);
        Text_MaxHp.gameObject.SetActive(showHp);
        Text_Power.gameObject.SetActive(isIllusory);
        Text_MaxPower.gameObject.SetActive(isIllusory);
        Button button_Skim = Panel_Battle.FindChild("Frame/Bottom/Button_AttackSkim").GetComponent<Button>();
        button_Skim.interactable = isIllusory;
        button_Skim.gameObject.SetActive(isIllusory);
        foreach (var item in ItemIcons)
        {
            item.gameObject.SetActive(showHp);
        }
        Fragment.transform.parent.gameObject.SetActive(showHp);
        Text_TutTip.SetActive(false);
    }

    //测试时候可以把fn_ShowStoryPic中开局的ID添加负号
    [Header("Story Pic")]
    public GameObject StoryPicsPanel;
    public GameObject EnterButton;
    /// <summary>
    /// Id 0 is the opening story and appears only when the player's first-entry check passes; any
    /// other id shows the ending text with the picture's first child visible.
    /// </summary>
    public void fn_ShowStoryPic(int id)
    {
        var player = UI.inst.player();
        bool isFirstShow = id == 0;
        if (isFirstShow && !player.fn_isFirstEntryStory()) return;
        StoryPicsPanel.SetActive(true);
        Text titleText = StoryPicsPanel.transform.FindChild("Panel_Title/Text_Title").GetComponent<Text>();
        RectTransform rectPic = StoryPicsPanel.transform.FindChild("PicFrame/Pic").GetComponent<RectTransform>();
        string title = Localization.Get(isFirstShow? "IDS_TUTSTORY_StartTitle" : "IDS_TUTSTORY_EndTitle");
        string content = Localization.Get(isFirstShow? "IDS_TUTSTORY_StartContent": "IDS_TUTSTORY_EndContent");
        Text contentText = StoryPicsPanel.transform.FindChild("Text_Info").GetComponent<Text>();
        titleText.text = title;
        id = Mathf.Abs(id);
        if (isFirstShow)
        {
            rectPic.GetChild(0).gameObject.SetActive(false);
        }
        else
        {
            rectPic.GetChild(0).gameObject.SetActive(true);
        }
        EnterButton.SetActive(false);
        // Both coroutines run together; the text one reveals EnterButton when it finishes.
        StartCoroutine(Anim_ZoomPic(rectPic));
        StartCoroutine(Anim_DnyTextShow2(contentText, content));
    }

    /// <summary>
    /// Fades the text in over about half a second, as alpha rises by twice the frame time, then
    /// shows EnterButton.
    /// </summary>
    private IEnumerator Anim_DnyTextShow2(Text text, string AllString)
    {
        text.text = AllString;
        text.gameObject.SetActive(true);
        var clr = text.color;
        text.color = new Color(clr.r, clr.g, clr.b, 0);
        float delay = 0;
        while (delay < 1)
        {
            delay += Time.deltaTime * 2;
            text.color = new Color(clr.r, clr.g, clr.b, delay);
            yield return null;
        }
        EnterButton.SetActive(true);
    }
    /// <summary>
    /// Types one character per 0.01 s wait and stops early if the panel closes or the text is
    /// destroyed; EnterButton is shown either way.
    /// </summary>
    private IEnumerator Anim_DnyTextShow(Text text, string AllString)
    {
        text.text = string.Empty;
        text.gameObject.SetActive(true);
        string CurString = string.Empty;
        while (StoryPicsPanel.activeSelf && text && CurString.Length != AllString.Length)
        {
            CurString = CurString + AllString[CurString.Length];
            text.text = CurString;
            if (CurString .Length < AllString.Length - 2)//不重复播放最后两个字
            {
                TutorialLevel.self.fn_PlayFX(1);
            }
            yield return new WaitForSeconds(0.01f);
        }
        EnterButton.SetActive(true);
    }
    /// <summary>
    /// Scale swings between 0.95 and 1, taking 8 s each way, until the panel is hidden or
    /// destroyed.
    /// </summary>
    private IEnumerator Anim_ZoomPic(RectTransform rectPic)
    {
        //开启缩放动画
        float curTime = Time.time;
        while (StoryPicsPanel && StoryPicsPanel.activeSelf)
        {
            rectPic.localScale = Vector3.one * Mathf.Lerp(0.95f, 1f, Mathf.PingPong((Time.time - curTime) / 8, 1));
            yield return null;
        }
    }


}
