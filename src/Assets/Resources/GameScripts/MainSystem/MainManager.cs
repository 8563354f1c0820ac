/*
 * Runs one battle scene as a singleton MonoBehaviour: it drives the incense-stick round timer, the
 * round-end button and the round hand-off, and it plays screen effects, tutorial hand hints and
 * sounds for the two PlayerScript objects. Update advances the battle clock and, while RunTime is
 * set, burns RoundTime down; when it reaches zero fn_RoundEnd runs, the same path the end button
 * uses. fn_RoundReady must come before Burner_RunStop(true), because it sets RoundTime,
 * CurIncenseNum and CurIncense, which the per-frame timer reads. Awake publishes self and wires
 * the players and buttons, and Start then replaces PreIncenseTime with the table value and applies
 * the saved display settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using KBEngine;
using LitJson;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using GameObject = UnityEngine.GameObject;

/// <summary>
/// 单场景系统管理
/// 处理场景内的状态切换
/// 
/// </summary>
public class MainManager : MonoBehaviour
{
    #region Enum Managers

    /// <summary>
    /// Values run from 0 to 6 in declaration order, as the explicit 0 on the first member sets.
    /// </summary>
    public enum CountryName
    {
        齐 = 0, 楚, 燕, 韩, 赵, 魏, 秦
    }

    /// <summary>
    /// 场景状态管理
    /// </summary>
    public enum SceneState
    {
        REDAY,      // 准备状态  | 匹配到对手之后开始
        GAMESTART,  // 游戏开始  | 摆兵结束开始到第一回合开始前
        ROUNDSTART, // 第x回合开始 | 到结束讨论出胜败之前
        WAITPLAY,   // 等待对方操作 | 
        ROUNDEND,   // 回合结束 | 开始至方选择结束或到时结束
        GAMEEND     // 完全结束 | 由任意一方胜利之后
    }

    #endregion

    /// <summary>
    /// Hand-hint scale at the start and end of a hint; the hand zooms between this and 1.
    /// </summary>
    private const float HandMaxSize = 1.3f;
    /// <summary>
    /// Zoom speed in scale units per second, so going from 1.3 to 1 takes 0.15 seconds.
    /// </summary>
    private const float HandZoomMulti = 2.0f;
    /// <summary>
    /// Shared short pause in seconds: the hand-hint hold, the delay before a soldier is destroyed,
    /// and the gap between force fly points.
    /// </summary>
    private const float StayTime = 0.15f;
    public int PreIncenseTime = 20;    //单个香炉计时时长  --策划表格 BaseSetting 20
    /// <summary>
    /// Last whole second that played the warning drum; a drum plays only when the floored remaining
    /// time differs from it.
    /// </summary>
    private int WarningNum = 5;     // 5 4 3 2 1 警告
    public Sprite[] RoundText = new Sprite[2];
    public Sprite[] ButtonColorSprites = new Sprite[3];
    /// <summary>
    /// Seconds left in the current round; fn_UpdateRoundTime counts it down and never lets it go
    /// below zero.
    /// </summary>
    private float RoundTime;
    /// <summary>
    /// -1 means the battle clock has not started; Start sets it to 0 and Update then adds frame
    /// time to it.
    /// </summary>
    private float BattleTime = -1;
    public Color[] CountryColor = new Color[7];     //国家特色颜色

    #region 管理元素
    public GameObject Burner;   //香炉对象
    public bool RunTime;      // 计时运行中
    [Header("Shaer Icon")]
    public Sprite[] HeroIcon = new Sprite[72];   //英雄图标
    public Sprite[] EquipIcon = new Sprite[32];    //装备图标
    public Sprite[] BufferIcon = new Sprite[24];   //buffer图标   
    public Color[] LightWallColor = new Color[3];   // 光墙颜色
    public Color[] StartFXColor = new Color[3];   // 开局特效颜色
    public Color[] BaoZhuColor = new Color[3];    // 爆竹特效的颜色
    public Sprite[] HoleIcon = new Sprite[2];   // 不拖拽时0 拖拽时1
    [Header("Resources")]
    public Sprite[] InjuredLights = new Sprite[2];   // 伤害灯图标
    public Sprite[] SkillButtonSprites = new Sprite[5];   // 能力按钮图标
    public Texture[] HpBottoms = new Texture[2];
    [Header("BlockSoldier")]
    public Transform[] SoldiersLibrary = new Transform[12];
    public string[] SoldiersName = new string[12]; 
    public Sprite[] TeamIcons = new Sprite[2];   //队伍的icon
    public Transform Incenses, LightPoint;
    public GameObject Burner_Light;
    /// <summary>
    /// Sticks still showing, i.e. the ceiling of RoundTime / PreIncenseTime; a change in this value
    /// switches the incense layout.
    /// </summary>
    public int CurIncenseNum = 0;//当前香炉数
    /// <summary>
    /// The stick that is burning now; fn_UpdateRoundTime moves it down as its share of time runs
    /// out.
    /// </summary>
    private RectTransform CurIncense;   

    public RectTransform BigIncenses;
    public RectTransform LastIncText;

    /// <summary>
    /// Filled by fn_CreateLineBlocks with one block per column, at Coord_X 0 to 5.
    /// </summary>
    private BlockScript[] BattleLineBlocks = new BlockScript[6];
    [HideInInspector]
    public int ExtraTime_Player1, ExtraTime_Player2; // 测试用
    /// <summary>
    /// Cached by fn_SetVolume and passed to PlayClipAtPoint, which does not use the AudioSource
    /// volumes.
    /// </summary>
    private float GlobalVolume = 1;
    #endregion

    #region Incense
    /// <summary>
    /// 最后一个香炉出现下的文本
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_LastIncText()
    {
        // Resets opacity and scale first, because the same text object is reused each time the
        // last stick appears.
        LastIncText.gameObject.SetActive(true);
        CanvasGroup cg = LastIncText.GetComponent<CanvasGroup>();
        cg.alpha = 1;
        LastIncText.localScale = Vector3.one;
        float rata = 0;
        // Holds the text at full size for one second, then grows it to three times its size and
        // fades it out over one second.
        yield return new WaitForSeconds(1.0f);
        while (rata != 1)
        {
            rata = Mathf.MoveTowards(rata, 1, Time.deltaTime);
            // At rata 0.25 this gives 1.5, so the value drops below 1 only after rata passes 0.5
            // and reaches 0 at rata 1.
            cg.alpha = (1 - rata) * 2;
            LastIncText.localScale = Vector3.one * (1 + rata * 2);
            yield return null;
        }
        LastIncText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 大香炉显示与收回
    /// </summary>
    /// <param name="InOut"></param>
    public void fn_BigIncInOut(bool InOut)
    {
        // Stopping by name first means a new show/hide request cancels an unfinished slide instead
        // of running two slides against each other.
        StopCoroutine("IE_BigIncInOut");
        StartCoroutine("IE_BigIncInOut", InOut);
    }
    IEnumerator IE_BigIncInOut(bool InOut)
    {
        // Slides to x 0 to show and to x -35 to hide, at 100 units per second, so a full slide
        // takes 0.35 seconds.
        int pos = InOut ? 0 : -35;
        if (InOut)
        {
            BigIncenses.gameObject.SetActive(true);
            // Showing always restarts from the hidden position, even if a hide was half done.
            BigIncenses.anchoredPosition = new Vector2(-35, BigIncenses.anchoredPosition.y);
        }
        // MoveTowards lands exactly on the target, so the exact comparison ends the loop.
        while (BigIncenses.anchoredPosition.x != pos)
        {
            BigIncenses.anchoredPosition = new Vector2(Mathf.MoveTowards(BigIncenses.anchoredPosition.x, pos, Time.deltaTime * 100),
                BigIncenses.anchoredPosition.y);
            yield return null;
        }
        if (!InOut)
            BigIncenses.gameObject.SetActive(false);
    }

    /// <summary>
    /// 数字缩放
    /// </summary>
    /// <param name="num">香炉余数</param>
    /// <returns> (余数-1)缩放</returns>
    IEnumerator IE_ZoomIncenseNum(int num)
    {
        // The real label shows the new count at once, while a copy of it scales up and fades out
        // on top as a pop effect.
        Text_IncenseNum.text = num.ToString();
        RectTransform Rect_IncNum = Text_IncenseNum.GetComponent<RectTransform>();

        RectTransform NumText = Instantiate(Text_IncenseNum.gameObject).GetComponent<RectTransform>();
        NumText.SetParent(Rect_IncNum.parent);
        NumText.anchoredPosition = Rect_IncNum.anchoredPosition;
        NumText.rotation = Rect_IncNum.rotation;
        Color color = NumText.GetComponent<Text>().color;
        Color colorOut = NumText.GetComponent<Outline>().effectColor;
        float Delay = 0;
        while (Delay < 1)
        {
            // At a rate of 4 per second the pop lasts 0.25 seconds; the clamp makes the last frame
            // reach exactly 1 so the copy ends fully faded.
            Delay += Time.deltaTime * 4;
            if (Delay > 1)
                Delay = 1;
            // Scale goes from 1 to 3, and text and outline alpha fall along different curves so
            // the outline fades faster.
            NumText.localScale = Vector3.one * (1 + Mathf.Pow(Delay, 0.8f) * 2);
            color.a = Mathf.Pow(1 - Delay, 0.8f);
            colorOut.a = Mathf.Pow(1 - Delay, 1.5f);
            NumText.GetComponent<Text>().color = color;
            NumText.GetComponent<Outline>().effectColor = colorOut;
            yield return null;
        }
        Destroy(NumText.gameObject);
    }

    /// <summary>
    /// 不同根香炉下的位置
    /// </summary>
    /// <param name="IncenseNum"></param>
    void fn_ChangeIncenseMode(int IncenseNum)
    {
        // Child order is reversed: child 0 holds the third stick and child 2 the last one.
        RectTransform Incense3 = Incenses.GetChild(0).GetComponent<RectTransform>();
        RectTransform Incense2 = Incenses.GetChild(1).GetComponent<RectTransform>();
        RectTransform Incense1 = Incenses.GetChild(2).GetComponent<RectTransform>();
        // More than three sticks left uses the large artwork on the last-stick slot.
        bool big = IncenseNum > 3;
        Incense1.FindChild("Incense").gameObject.SetActive(!big);
        Incense1.FindChild("Incense_Big").gameObject.SetActive(big);

        // Shows the number of sticks left after the burning one: with 3 sticks it shows 2, and
        // with 1 it shows 0.
        StartCoroutine(IE_ZoomIncenseNum(Mathf.Clamp(IncenseNum - 1, 0, 99)));
        // The warning text and the large incense bar appear only when the final stick starts on
        // Player1's turn.
        if (self.fn_IsCurrentPlayer(Player1) && IncenseNum == 1)
        {
            StartCoroutine(IE_LastIncText());
            fn_BigIncInOut(true);
        }
        // Every stick that stays visible is reset to its full height; any count other than 1 or 2
        // shows all three slots.
        switch (IncenseNum)
        {
            case 1:
                CurIncense = Incense1.GetChild(0).GetComponent<RectTransform>();
                Incense3.gameObject.SetActive(false);
                Incense2.gameObject.SetActive(false);
                Incense1.gameObject.SetActive(true);
                Incense1.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                fn_PlayGlobalSound(Sound_TimeOver);
                break;
            case 2:
                CurIncense = Incense2.GetChild(0).GetComponent<RectTransform>();
                Incense3.gameObject.SetActive(false);
                Incense2.gameObject.SetActive(true);
                Incense1.gameObject.SetActive(true);
                Incense2.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                Incense1.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                
                break;
            default:
                CurIncense = Incense3.GetChild(0).GetComponent<RectTransform>();
                Incense3.gameObject.SetActive(true);
                Incense2.gameObject.SetActive(true);
                Incense1.gameObject.SetActive(true);
                Incense3.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                Incense2.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                Incense1.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                break;

        }
        // Moves the glow point onto the burning stick so it sits at that stick's tip.
        LightPoint.SetParent(CurIncense);
        LightPoint.GetComponent<RectTransform>().anchoredPosition = new Vector3(0, 41);

    }

    /// <summary>
    /// 初始化回合
    /// 通知计时  -roundTime
    /// </summary>
    /// <param name="roundNum"></param>
    /// <param name="active"></param>
    /// <param name="roundTime"></param>
    public void fn_RoundReady(int roundNum, bool active, float roundTime)
    {
        // The label reads as the player's round when active, or as the opponent acting otherwise.
        Text_RoundEnd.text = Localization.Get(active ? "IDS_BURNER_Round" : "IDS_BATTLE_OppAction");
        RoundTime = roundTime;
        Text_DecRound.text = roundNum.ToString();//递减轮数显示

        // Example with PreIncenseTime 20: roundTime 45 gives 3 sticks, 40 gives 2, and 0.5 gives
        // 1.
        CurIncenseNum = fn_CeilToIncsNum(RoundTime);
        Debug.Log("fn_RoundReady 香炉时间：" + roundTime + "  CurIncenseNum:" + CurIncenseNum);
        fn_ChangeIncenseMode(CurIncenseNum);
        // Passing false lays out the sticks for the new time without spending any of it.
        fn_UpdateRoundTime(false);

        // The end button ends up gray unless it is enabled, because fn_EndButtonEnable sets the
        // color again right after.
        fn_SetEndColor(0);
        // Only the side that owns the turn, and only when its avatar is the local player, can end
        // the round early.
        fn_EndButtonEnable(active && CurPlayer.AVATAR.isPlayer()); // roundStart 阶段 才可以结束
    }

    /// <summary>
    /// 停止香炉计时
    /// </summary>
    public void Burner_RunStop(bool Run)
    {
        // UpdateBurnerRun reads this flag each frame, so setting it starts or pauses the countdown
        // without losing RoundTime.
        RunTime = Run;
        LightPoint.gameObject.SetActive(Run);
        // Color 1 marks a live timer on the local player's turn; otherwise the button goes back to
        // color 0.
        fn_SetEndColor(Run && CurPlayer.AVATAR.isPlayer()? 1 : 0);
    }

    public void fn_ShowBurner_Light(bool show)
    {
        Burner_Light.SetActive(show);
    }

    /// <summary>
    /// 香炉燃烧结束
    /// </summary>
    public void fn_BurnerEnd()
    {
        // Pauses the timer, slides the large bar out and turns off the burner glow; used both at
        // round end and at game end.
        Burner_RunStop(false);
        fn_BigIncInOut(false);
        fn_ShowBurner_Light(false);
    }

    /// <summary>
    /// 香炉数量监控 --注意！3根时计时的高度是 225-55
    /// </summary>
    /// <param name="updateTime">是否更新选择时间（计时器）</param>
    private void fn_UpdateRoundTime(bool updateTime)
    {
        if (updateTime)
        {
            // The countdown uses unscaled seconds per frame only as far as Time.deltaTime allows;
            // any time scale change slows it too.
            RoundTime -= Time.deltaTime;
            if (RoundTime < 0)
                RoundTime = 0;
        }
        int Num = fn_CeilToIncsNum(RoundTime);
        // Crossing a multiple of PreIncenseTime drops the count by one, and the new layout is
        // drawn instead of moving a stick on that frame.
        if (Num != CurIncenseNum)  // 降1为空
        {
            CurIncenseNum = Num;
            fn_ChangeIncenseMode(Num); //进入新的香炉状态
        }
        else
        {
            // Parsed as (RoundTime % PreIncenseTime) / PreIncenseTime. Example with 20: RoundTime
            // 45 gives 5/20 = 0.25, so rata is 0.75 and the stick drops to about -65.75.
            float rata = 1 - RoundTime % PreIncenseTime / PreIncenseTime;
            // An exact multiple gives rata 1, which would show the stick as burnt out; it is drawn
            // full instead.
            if (rata == 1)
                rata = 0;
            float height = Mathf.Lerp(-8, -85, rata);
            CurIncense.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height);
            if (BigIncenses.gameObject.activeSelf)
            {
                // The large bar falls by up to 1050 units along the same rata.
                BigIncenses.GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -rata * 1050);
                // Below four seconds the drum plays once as each whole second goes by, at 3, 2, 1
                // and 0, and only while the large bar is shown.
                if (RoundTime < 4 && RoundTime > 0 && Mathf.FloorToInt(RoundTime) != WarningNum)
                {
                    WarningNum = Mathf.FloorToInt(RoundTime);
                    fn_PlayGlobalSound(Sound_Drum);//最后警告
                }
            }
        }
    }

    //求每部分香炉内从多大范围的delay转为1以下的数
    public int fn_CeilToIncsNum(float roundTime)
    {
        // The ceiling counts a partly burnt stick as whole; exactly 0 seconds gives 0 sticks.
        return Mathf.CeilToInt(roundTime / PreIncenseTime);
    }

    /// <summary>
    /// 香炉计时完成   某一方到时未结束，香炉结束
    /// </summary>
    void UpdateBurnerRun()
    {
        // Runs from Update every frame, but does nothing while the burner is stopped.
        if (RunTime)
        {
            fn_UpdateRoundTime(true);
            if (RoundTime <= 0)
            {
                Debug.Log("到时结束:  RoundTime:" + RoundTime);
                // Clearing the flag before fn_RoundEnd makes a timeout trigger the round end once,
                // not on every later frame.
                RunTime = false;
                fn_RoundEnd();
            }
        }
    }

    #endregion
    #region Initial
    private void Awake()
    {
        // The singleton must be set before fn_Init and before any other Awake or Start reads
        // MainManager.self.
        self = this;
        fn_Init();
        TitleScript.Init();

    }
    private void Start()
    {
        BattleTime = 0;

        // The table value replaces the inspector default of PreIncenseTime for the whole battle.
        PreIncenseTime = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "PreIncenseTime").ToString());
        // Each option counts as on only when its saved value is exactly 1, so a missing key means
        // off.
        isShowBattleCamera = PlayerPrefs.GetInt("ShowBattleView") == 1;
        ProjectorCamera.SetActive(PlayerPrefs.GetInt("ShowBattleShadow") == 1);
        bool Show = PlayerPrefs.GetInt("ShowBattleOutline") == 1;
        mainCamera.GetComponent<EdgeDetection>().enabled = Show;
        battleCamera.GetComponent<EdgeDetection>().enabled = Show;
        if (Show)
        {
            // 1280*720 -1024*768ipad-1280*800 
            bool big = Screen.height > 1280;
            mainCamera.GetComponent<EdgeDetection>().sampleDist = big ? 1 : 0.5f;
            battleCamera.GetComponent<EdgeDetection>().sampleDist = big ? 1.5f : 1;
        }
        isUseAttackShake = PlayerPrefs.GetInt("UseAttackShake") == 1;
    }

    // 初始化
    void fn_Init()
    {
        // Both players are looked up by their object names, so scene objects named exactly Player1
        // and Player2 are required.
        Player1 = GameObject.Find("Player1").GetComponent<PlayerScript>();
        Player2 = GameObject.Find("Player2").GetComponent<PlayerScript>();
        Debug.Log("Init  Player1:" + Player1 + "  Player2:" + Player2);
        audioSource = GetComponent<AudioSource>();
        // audioSource must be set before this call, because fn_SetVolume writes its volume.
        fn_SetVolume();

        ButtonExit = EndPanel.transform.Find("ButtonExit").GetComponent<Button>();
        ButtonExit.onClick.AddListener(fn_ExitBattle);
        // The end button starts disabled until fn_RoundReady or another caller enables it for the
        // local player's turn.
        fn_EndButtonEnable(false);
        EndButton.onClick.AddListener(fn_RoundEnd);
        // Allows the first line-wave of the battle to play.
        fn_ResetWave();
    }
    #endregion
    #region FX
    //士兵死亡效果
    public void fn_AttackSpark(Vector3 Pos, int size = 0)
    {
        StartCoroutine(IE_AttackSpark(Pos, size));
    }
    IEnumerator IE_AttackSpark(Vector3 Pos, int size = 0)
    {
        // Spawned half a unit above the hit point and given a random roll so repeated sparks look
        // different.
        GameObject FX_Spark = Instantiate(AttackFlash.gameObject, Pos + Vector3.up * 0.5f, Quaternion.identity) as GameObject;
        // A separate material per spark lets each one step its own texture offset without changing
        // the shared asset.
        Material mat = Instantiate(AttackFlash.GetComponent<Renderer>().sharedMaterial);
        FX_Spark.GetComponent<Renderer>().material = mat;
        FX_Spark.transform.localEulerAngles = new Vector3(60, 0, UnityEngine.Random.Range(0, 360));
        if (size == 0)
            size = 1;
        FX_Spark.transform.localScale = Vector3.one * (1.5f + size * 0.5f);
        // Three frames of a horizontal strip, at offsets 0, 1/3 and 2/3, each shown for 0.03
        // seconds.
        for (int i = 0; i < 3; i++)
        {
            mat.SetTextureOffset("_MainTex", new Vector2(i / 3f, 0));
            yield return new WaitForSeconds(0.03f);
        }
        // The material copy is destroyed together with the spark so it does not pile up.
        DestroyImmediate(mat);
        DestroyImmediate(FX_Spark);
    }
    //超重动画
    public void fn_FlashWT(Vector2 pos2D)
    {
        fn_PlaySound(Sound_SkillIntensify);
        RectTransform text = Instantiate(RefFlash.gameObject).GetComponent<RectTransform>();
        text.SetParent(WavePlane.parent);
        text.localScale = Vector3.one;
        // The fixed sibling index sets where the flash sits in its parent's draw order; the
        // attackable text uses 13.
        text.SetSiblingIndex(12);
        text.anchoredPosition = pos2D;
        text.gameObject.SetActive(true);
        // The copy removes itself after 0.3 seconds, so no caller needs to clean it up.
        Destroy(text.gameObject, 0.3f);
    }
    //攻打可动态化提示
    public void fn_ZoomAttackbleText(Vector2 pos2D)
    {
        RectTransform text = Instantiate(AttackbleText.gameObject).GetComponent<RectTransform>();
        text.SetParent(WavePlane.parent);
        text.SetSiblingIndex(13);
        text.anchoredPosition = pos2D;
        text.gameObject.SetActive(true);
        Destroy(text.gameObject, 0.5f);
    }
    #endregion
    #region RoundEnd

    public void fn_SetEndColor(int ColorIndex)
    {
        // Index 0 is the idle color and 1 the active one; the array has three sprites.
        ButtonColor.sprite = ButtonColorSprites[ColorIndex];
    }

    /// <summary>
    /// 结束回合按钮 -- Avatar 限定自己回合
    /// </summary>
    /// <param name="Enable"></param>
    public void fn_EndButtonEnable(bool Enable)
    {
        // Interactivity, button color and burner light always change together here.
        EndButton.interactable = Enable;
        fn_SetEndColor(Enable ? 1 : 0);
        BurnerLight.enabled = Enable;
    }

    public void fn_SetRedRoundText(int roundNum, int dec)
    {
        // Stores the round and decrease values and shows the round number in the same label
        // fn_RoundReady uses.
        RedRound = roundNum;
        Dec = dec;
        Text_DecRound.text = roundNum.ToString();
    }

    public void Click_ShowDecText()
    {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleDecHPTip"));
    }

    /// <summary>
    /// 设置全局游戏的操作权
    /// </summary>
    /// <param name="P1_P2"></param>
    public void fn_SetCurrentPlayer(bool P1_P2)
    {
        Debug.Log("Player1:" + Player1 + "  Player2:" + Player2);
        // true selects Player1 and false Player2; fn_IsCurrentPlayer and the round-end logic read
        // the result.
        PlayerScript CurrentPlayer = P1_P2 ? Player1 : Player2;
        CurPlayer = CurrentPlayer;
    }

    public bool fn_IsCurrentPlayer(PlayerScript ThisPlayer)
    {
        return ThisPlayer == CurPlayer;
    }

    #endregion

    // 创建分隔线Block
    public void fn_CreateLineBlocks()
    {
        // Builds the six blocks only while the line has no children, so later calls do nothing.
        if (BattleLine.childCount == 0)
        {
            for (int i = 0; i < 6; i++)
            {
                Transform newLine = Instantiate(BlockRef) as Transform;
                newLine.parent = BattleLine;
                newLine.gameObject.tag = "Block_BattleLine";
                // Names run from BattleLineBlock00 to BattleLineBlock05.
                newLine.name = "BattleLineBlock" + i.ToString().PadLeft(2, '0');
                newLine.GetComponent<Renderer>().material.color = Color.yellow * 0.7f;
                BattleLineBlocks[i] = newLine.GetComponent<BlockScript>();
                BattleLineBlocks[i].Coord_X = i;
                // Blocks sit one unit apart from -2.5 to 2.5, centered on the line's origin.
                newLine.localPosition = new Vector3(-2.5f + i, 0, 0);
                newLine.GetComponent<BlockScript>().AreaID = 0;
            }
        }
    }

    public void HideTitle()
    {
        StartCoroutine(TitleScript.fn_PlayTitel_Last());
    }

    public void HideTitle_Black()
    {
        StartCoroutine(TitleScript.fn_BlackOut());
    }

    public void fn_GameEnd(PlayerScript Winner, float waitTime = 1)
    {
        fn_BurnerEnd();
        fn_EndButtonEnable(false);
        // The winner side is decided by object name, in the same way fn_Init finds the players.
        bool player1 = Winner.name.Equals("Player1");
        Debug.Log("Win:" + Winner.name);
        if (EndPanel)
        {
            // Both players lose their active state before the statistics panel opens.
            Player1.fn_CancelActive();
            Player2.fn_CancelActive();
            // 胜利名词
            StartCoroutine(GetComponent<BattleStatistics>().IE_ShowEndPanel(player1, waitTime));
        }
    }

    public void fn_ExitBattle()
    {
        var ui = UI.inst.player();
        Debug.Log("退出战场  inWorld:" + ui.inWorld);
        Debug.Log("Player1KillNum:" + Player1.KillNum + "  Player2KillNum:" + Player2.KillNum);
        // Sends the exit request first, then disables the button so it cannot be sent twice before
        // the scene changes.
        ui.reqExitBattle(2);
        ButtonExit.interactable = false;
        World.self.fn_ExitBattle();

        UI.inst.fn_ResetToMainUI();
    }

    public void fn_RoundEnd()
    {
        // In an unfinished tutorial the round cannot end until the current step's Next entry is
        // "end"; until then only a hint is shown.
        if (Player1.spaceType == (int)ROOM_SPACETYPE.TUTORIAL && !TutorialBattle.self.isDoneTut)
        {
            if (TutorialBattle.self.CurTutRow != null && TutorialBattle.self.CurTutRow["Next"].ToString() != "end")
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                return;
            }
            else
                TutorialBattle.self.fn_StopFrameZoomSize();
        }
        // The local side waits for its own actions to finish; the other side is ended only when
        // its AIStatus is above 0, and otherwise nothing happens here.
        bool isPlayer = CurPlayer.fn_isPlayer1();
        Debug.Log("结束回合：isPlayer：" + isPlayer + "  Sequence.Count:" + Player1.WD_BehaviorSequence.Count);
        if (isPlayer)
        {
            //如果是自己点击，等动作处理完成 且已发送到服务器后才会继续 
            StartCoroutine(IE_DelayEndRound(true));
        }
        else if ((int)CurPlayer.AVATAR.getDefinedProperty("AIStatus") > 0)
            //如果是对手时间到， 只在AIStatus操作完毕后才触发
            StartCoroutine(IE_DelayEndRound(false));
    }

    //对方的结束由对方的计时器触发，这个要100%调用回合结束
    IEnumerator IE_DelayEndRound(bool isPlayer)
    {
        Debug.Log("IE_DelayEndRound:" + isPlayer + "  WD_BehaviorSequence:" + Player1.WD_BehaviorSequence.Count + "  isReloginSetting:" + UI.inst.isReloginSetting);
        // Waits until Player1 has no queued behaviors, so every queued action is handled before
        // the round-end request goes out.
        if (isPlayer)
            while (Player1.WD_BehaviorSequence.Count > 0)
                yield return null;

        Debug.Log("执行结束  CurPlayerHP:" + CurPlayer.oppScript.HitPoint);
        // Stops the timer and disables the button for both sides before the request is sent.
        fn_BurnerEnd();
        fn_EndButtonEnable(false);

        //如果对手正常化将不会调用 roundEnd 触发对方回合结束
        if (!isPlayer && CurPlayer.oppScript.HitPoint <= 0)
            yield break;

        CurPlayer.fn_CancelActive();

        // The round-end request is sent only while the avatar is in the world.
        if (CurPlayer.AVATAR.inWorld)
            CurPlayer.AVATAR.reqRoundEnd();
    }

    /// <summary>
    /// 回合开始时的戟的动画
    /// </summary>
    /// <param name="isSelfRound2"></param>
    /// <returns></returns>
    public IEnumerator IE_SwordMotion(bool isSelfRound2)
    {
        // P1_P2 true means the sword comes in from the left with the first round-text sprite; it
        // is the inverse of isSelfRound2.
        bool P1_P2 = !isSelfRound2;
        fn_SwordShow(true, P1_P2);
        // Ending the opponent banner also stops the pulse loop in IE_ShowOppActionText, which runs
        // only while the banner is active.
        if (P1_P2) Text_OppAction.SetActive(false);
        RectTransform Sword = RoundSword.transform.FindChild("BigSword").GetComponent<RectTransform>();
        RectTransform TextRound = RoundSword.transform.FindChild("Text_Round").GetComponent<RectTransform>();
        CanvasGroup TextCG = TextRound.GetComponent<CanvasGroup>();

        // Three phases of 0.2, 0.8 and 0.4 seconds, 1.4 seconds in all. For P1_P2 the sword goes
        // -1120, then -60, then 0, then 1120.
        float StartPos = 1120 * (P1_P2 ? -1 : 1);
        float EndPos = 60 * (P1_P2 ? -1 : 1);
        float CurDelay = 0;
        float Delay = 0.2f;
        while (CurDelay < Delay)
        {
            CurDelay += Time.deltaTime;
            // Mathf.Lerp clamps t, so an overshooting last frame still stops exactly at EndPos.
            Sword.anchoredPosition = new Vector2(Mathf.Lerp(StartPos, EndPos, CurDelay / Delay), 0);
            TextRound.localScale = Mathf.Lerp(0.8f, 0.95f, CurDelay / Delay) * Vector3.one;
            TextCG.alpha = CurDelay / Delay;
            yield return null;
        }
        StartPos = 60 * (P1_P2 ? -1 : 1);
        EndPos = 0;
        CurDelay = 0;
        Delay = 0.8f;
        while (CurDelay < Delay)
        {
            CurDelay += Time.deltaTime;
            Sword.anchoredPosition = new Vector2(Mathf.Lerp(StartPos, EndPos, CurDelay / Delay), 0);
            TextRound.localScale = Mathf.Lerp(0.95f, 1, CurDelay / Delay) * Vector3.one;
            yield return null;
        }
        StartPos = 0;
        EndPos = 1120 * (P1_P2 ? 1 : -1);
        CurDelay = 0;
        Delay = 0.4f;
        while (CurDelay < Delay)
        {
            CurDelay += Time.deltaTime;
            Sword.anchoredPosition = new Vector2(Mathf.Lerp(StartPos, EndPos, CurDelay / Delay), 0);
            // The text grows from 1 to 5 times its size while fading out.
            TextRound.localScale = Mathf.Lerp(1, 5, CurDelay / Delay) * Vector3.one;
            TextCG.alpha = 1 - CurDelay / Delay;
            yield return null;
        }
        fn_SwordShow(false, P1_P2);
    }

    public IEnumerator IE_ShowOppActionText()
    {
        Text_OppAction.gameObject.SetActive(true);
        Image img = Text_OppAction.GetComponent<Image>();
        float curTime = Time.time;
        // Pulses alpha between 0.4 and 0.9 over a two-second cycle until another call deactivates
        // the banner.
        while (Text_OppAction.activeSelf)
        {
            img.color = new Color(1, 1, 1, .4f + Mathf.PingPong(Time.time - curTime, 1) * .5f);
            yield return null;
        }
    }
    public void fn_SwordShow(bool ShowHide, bool P1orP2 = true)
    {
        RoundSword.SetActive(ShowHide);
        if (ShowHide)
        {
            RectTransform Sword = RoundSword.transform.FindChild("BigSword").GetComponent<RectTransform>();
            // Starts the sword off screen on the side the motion enters from, and mirrors it for
            // the second side.
            Sword.anchoredPosition = new Vector2(1120 * (P1orP2 ? -1 : 1), 0);
            Sword.eulerAngles = new Vector3(0, P1orP2 ? 0 : 180, 0);
            RoundSword.transform.FindChild("Text_Round").GetChild(0).GetComponent<Image>().sprite = RoundText[P1orP2 ? 0 : 1];
            Sword.GetComponent<Image>().color = P1orP2 ? new Color(0.02f, 0.27f, 0.31f)
                : new Color(0.53f, 0.08f, 0.1f);
        }
    }

    public void fn_Disconnected()
    {
        // Only Player1 loses its active state here, and the end button is turned off.
        Player1.fn_CancelActive();
        fn_EndButtonEnable(false);
    }

    public int fn_GetBattleTime()
    {
        // Casts to int before dividing, so it returns whole minutes: 150 seconds gives 2.
        return (int)BattleTime / 60;
    }

    public void fn_ShowErrorText(bool show, string tips = "", int oID = 0)
    {
        Temp_TextError.gameObject.SetActive(show);
        // Overwrites the text even when hiding it, so the next show does not keep old tips.
        Temp_TextError.text = "网络不畅\r\n" + tips + " " + oID;
    }

    public IEnumerator IE_ShowWaitConnect(object dictObj, int oID, string tips)
    {
        // The argument must be a Dictionary<int, object>, or this cast throws.
        var dict = (Dictionary<int, object>)dictObj;

        var text = "网络不畅\r\n" + tips + " " + oID;
        Temp_TextError.text = text;
        float delay = 0;
        // Polls once per frame until a reply keyed by oID shows up; a relogin ends the wait early
        // and leaves the error text as it is.
        while (!dict.ContainsKey(oID))
        {
            if (UI.inst.startRelogin)
                yield break;
            
            delay += Time.deltaTime;
            // The error text is shown and logged only after each full second of waiting, so short
            // waits never show it.
            if (delay >= 1)
            {
                Temp_TextError.gameObject.SetActive(true);
                if (CurPlayer)
                    Debug.Log(CurPlayer.AVATAR.avatarName + "  " + text);
                delay = 0;
            }
            yield return null;
        }
        Temp_TextError.gameObject.SetActive(false);
    }

    /// <summary>
    /// 士兵死亡烟雾
    /// </summary>
    /// <param name="soldier"></param>
    public void fn_CartoonSmokeFX(Transform soldier)
    {
        GameObject FX_Smoke = Instantiate(PS_CarSmoke.gameObject,
            soldier.position + Vector3.up * 0.2f, Quaternion.Euler(-90, UnityEngine.Random.Range(0, 360), 0)) as GameObject;
        Destroy(FX_Smoke, 0.5f);
    }

    public void fn_DestroySoldier(GameObject soldier)
    {
        // Destruction waits StayTime, 0.15 seconds, so a death effect can start first.
        Destroy(soldier, StayTime);
    }

    #region Update
    void Update()
    {
        //开局计时

        if (BattleTime > -1)
        {
            // Starts counting only after Start sets BattleTime to 0.
            BattleTime += Time.deltaTime;
            // Shown in minutes with two decimals: 90 seconds shows 1.50.
            Temp_TextCounter.text = (BattleTime / 60).ToString("f2");
        }

        UpdateBurnerRun();


        // Space forces Player1's hero and D forces Player2's, each starting IE_ForceHero with 0.6.
        if (Input.GetKeyDown(KeyCode.Space))
            StartCoroutine(Player1.IE_ForceHero(0.6f));

        if (Input.GetKeyDown(KeyCode.D))
            StartCoroutine(Player2.IE_ForceHero(0.6f));
    }
    #endregion

    #region Audio
    public void fn_SetVolume()
    {
        GlobalVolume = UI.inst.fn_GetGlobalVolume();
        // RunSource and audioSource get the same global volume.
        RunSource.volume = audioSource.volume = GlobalVolume;
    }
    public void fn_PlaySound(AudioClip Sound)
    {
        // Replaces the clip on the single effects source, cutting off any sound still playing on
        // it.
        audioSource.clip = Sound;
        audioSource.Play();
    }

    public void fn_PlayLoopSound(AudioClip Sound)
    {
        // Starts only when the loop source is idle, so a call with another clip while a loop plays
        // is ignored.
        if (!RunSource.isPlaying)
        {
            RunSource.clip = Sound;
            RunSource.Play();
        }
    }

    public void fn_StopLoopSound()
    {
        RunSource.Stop();
    }

    public void fn_PlayGlobalSound(AudioClip Sound)
    {
        // The Unity null check skips playback once this manager has been destroyed.
        if (this)
            AudioSource.PlayClipAtPoint(Sound, RunSource.transform.position, GlobalVolume);
    }

    public IEnumerator fn_DelayPlaySound(AudioClip Sound)
    {
        yield return new WaitForSeconds(0.5f);
        audioSource.clip = Sound;
        audioSource.Play();
    }
    #endregion

    #region HandMotion-Tutorial
    public IEnumerator IE_HandMotion_Tutorial(Vector3 startPos, Vector3 endPos)
    {
        // Any earlier hint is stopped first, and the new enumerator is stored so
        // fn_StopHandMotion_Tutorial can stop it.
        fn_StopHandMotion_Tutorial();
        curHandIEnumerator = IE_HandMotion(startPos, endPos);
        yield return StartCoroutine(curHandIEnumerator);
    }

    public void fn_StopHandMotion_Tutorial()
    {
        if (curHandIEnumerator == null)
            return;
        StopCoroutine(curHandIEnumerator);
        fn_HideHand();
        // Stopping hides the hand and Player1's drag arrow, while the hint draws Player2's arrow.
        Player1.fn_DragArrowShow(false, new Vector3());
    }

    IEnumerator curHandIEnumerator;

    /// <summary>
    /// 转动展示的
    /// </summary>
    /// <param name="startPos"></param>
    /// <param name="endPos"></param>
    /// <returns></returns>
    public IEnumerator IE_HandMotion(Vector3 startPos, Vector3 endPos)
    {
        // Equal start and end points make a click hint: the hand zooms in, waits and zooms out
        // without moving.
        bool Click_Drag = startPos == endPos;
        float scale = GameObject.Find("Canvas").GetComponent<CanvasScaler>().scaleFactor;

        Vector2 StartPos = Camera.main.WorldToScreenPoint(startPos);
        Vector2 EndPos = Camera.main.WorldToScreenPoint(endPos);
        // Screen coordinates are made relative to the screen center to use them as anchored
        // positions.
        Vector2 HalfOffset = new Vector3(Screen.width, Screen.height) / 2;
        HandRect.anchoredPosition = StartPos - HalfOffset;
        EndPos -= HalfOffset;
        HandRect.gameObject.SetActive(true);
        HandRect.localScale = Vector3.one * HandMaxSize;
        // The parent's 1/scale and the hand's curSize * scale cancel out, so the hand's size on
        // screen stays at curSize.
        HandRect.parent.localScale = Vector3.one / scale;

        float curSize = HandMaxSize;
        //zoom half
        while (curSize > 1)
        {
            // Zooming from 1.3 to 1 at 2 per second takes 0.15 seconds, as does the zoom out at
            // the end.
            curSize = Mathf.MoveTowards(curSize, 1, Time.deltaTime * HandZoomMulti);
            HandRect.localScale = Vector3.one * curSize * scale;
            yield return null;
        }
        yield return StartCoroutine(Wait_StayTime());

        if (!Click_Drag)
            while (Vector2.Distance(HandRect.anchoredPosition, EndPos) > 0.01f)
            {
                // Moves at 1100 units per second times the canvas scale, and redraws the drag
                // arrow from the start point to the hand in screen coordinates.
                Vector2 pos = Vector2.MoveTowards(HandRect.anchoredPosition, EndPos, Time.deltaTime * 1100 * scale);
                HandRect.anchoredPosition = pos;
                Player2.fn_DragArrow(StartPos, pos + HalfOffset);
                yield return null;
            }

        yield return StartCoroutine(Wait_StayTime());
        Player2.fn_DragArrowShow(false, new Vector3());

        //zoom out
        while (curSize < HandMaxSize)
        {
            curSize = Mathf.MoveTowards(curSize, HandMaxSize, Time.deltaTime * HandZoomMulti);
            HandRect.localScale = Vector3.one * curSize * scale;
            yield return null;
        }
        fn_HideHand();
    }

    public IEnumerator Wait_HandZoomTime()
    {
        // Waits as long as a hint's zoom-in plus one hold, 0.15 + 0.15 seconds, without drawing
        // anything.
        float curSize = HandMaxSize;
        //zoom half
        while (curSize > 1)
        {
            curSize = Mathf.MoveTowards(curSize, 1, Time.deltaTime * HandZoomMulti);
            if (curSize < 1) curSize = 1;
            yield return null;
        }
        yield return Wait_StayTime();
    }

    public IEnumerator Wait_StayTime()
    {
        yield return new WaitForSeconds(StayTime);
    }

    public IEnumerator Wait_StayTimeMore()
    {
        yield return new WaitForSeconds(0.4f);
    }

    public void fn_HideHand()
    {
        HandRect.gameObject.SetActive(false);
    }
    #endregion

    #region BattleLine
    public void fn_ResetWave()
    {
        // The next shell_StartLineWave call can play a wave again.
        isUsedWave = false;
    }

    public void shell_StartLineWave(Transform KillHeroTrans)
    {
        // Only the first call after a reset plays a wave, so several kills in a row start a single
        // wave.
        if (!isUsedWave)
        {
            isUsedWave = true;
            StartCoroutine(IE_StartLineWave(KillHeroTrans));
        }
    }

    bool isUsedWave;
    Material SubMat, SubMatForce;

    IEnumerator IE_StartLineWave(Transform KillHeroTrans)
    {
        KillHeroTrans.FindChild("PS_MotionLine").GetComponent<ParticleSystem>().Play(true);
        // The hero's screen position goes through fn_GetRealPos, and (360, 640) is subtracted to
        // place the wave on it.
        WavePlane.anchoredPosition = UI.inst.fn_GetRealPos(
            Camera.main.WorldToScreenPoint(KillHeroTrans.position), true) - new Vector2(360, 640);
        Image WaveImage = WavePlane.GetComponent<Image>();
        Color orgColor = WaveImage.color;
        Image SubImg = WavePlane.GetChild(0).GetComponent<Image>();
        // The material is copied once and reused, so setting _Alpha does not change the shared
        // asset.
        if (SubMat == null)
        {
            SubMat = Instantiate(SubImg.material);
            SubImg.material = SubMat;
        }
        SubMat.SetFloat("_Alpha", 0);
        orgColor.a = 0;
        WaveImage.color = orgColor;
        WavePlane.gameObject.SetActive(true);
        
        float alpha = 0;
        float Scale = 1;
        // Fades in while the game runs at a scale other than 1. If the scale is already 1, both
        // loops are skipped and the plane is hidden at once.
        while (Time.timeScale != 1)
        {
            alpha += Time.deltaTime * 10;
            // Alpha tops out at 0.8, about 0.08 seconds in, and the child material reaches 0.8 *
            // 0.52 = 0.416.
            if (alpha > .8f)
                alpha = .8f;
            orgColor.a = alpha;
            WaveImage.color = orgColor;
            SubMat.SetFloat("_Alpha", alpha * 0.52f);

            Scale += Time.deltaTime * 3;
            WavePlane.localScale = Vector3.one * Scale;
            yield return null;
        }
        while (alpha > 0)
        {
            // Once normal speed returns the wave fades out at 2 per second, from 0.8 to 0 in 0.4
            // seconds, and keeps growing by 3 per second.
            alpha -= Time.deltaTime * 2;
            orgColor.a = alpha;
            WaveImage.color = orgColor;
            SubMat.SetFloat("_Alpha", alpha * 0.52f);

            Scale += Time.deltaTime * 3;
            WavePlane.localScale = Vector3.one * Scale;
            yield return null;
        }
        WavePlane.gameObject.SetActive(false);
    }

    /// <summary>
    /// 气力爆发中的飞点
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public IEnumerator IE_ShowForceFlyPoint(PlayerScript player)
    {
        float height = player.Sld_Force.GetComponent<RectTransform>().sizeDelta.y;
        Vector2 StartPos = player.fn_GetRectViewCoord(player.Sld_Force.gameObject);
        Vector2 EndPos = player.fn_GetObjectViewCoord(player.HeroTrans);
        StartCoroutine(player.fn_SkillFX(false));
        // Five points start from the force slider, from its full height down to one fifth of it,
        // one every StayTime.
        int count = 5;
        for (int i = 0; i < count; i++)
        {
            StartCoroutine(player.FX_PointFly(
                StartPos + new Vector2(0, height * ((float)(count - i) / count)),
                EndPos,
                "Force"));
            yield return new WaitForSeconds(StayTime);
        }
    }
    #endregion

    #region ForceWave
    public IEnumerator IE_StartForceWave(PlayerScript player)
    {
        fn_PlayGlobalSound(Sound_ForceAttack);
        ForceWave.anchoredPosition = UI.inst.fn_GetRealPos(
            player.mainCamera.WorldToScreenPoint(player.HeroTrans.position), true) - new Vector2(360, 640);
        // The wave is turned 180 degrees for the second player so it points toward the other side.
        ForceWave.localEulerAngles = new Vector3(0, 0, player.fn_isPlayer1() ? 0 : 180);

        RectTransform ForceWave2 = ForceWave.Find("ForceWave2").GetComponent<RectTransform>();
        Image WaveImage2 = ForceWave2.GetComponent<Image>();
        Color orgColor = WaveImage2.color;

        // Copied once, as in the line wave, so alpha changes stay on this wave.
        if (SubMatForce == null)
        {
            SubMatForce = Instantiate(WaveImage2.material);
            WaveImage2.material = SubMatForce;
        }

        SubMatForce.SetFloat("_Alpha", 0);
        orgColor.a = 0;
        WaveImage2.color = orgColor;
        ForceWave.gameObject.SetActive(true);

        float alpha = 0;
        float Scale = 1;
        float delay = 0;
        while (delay < 1)
        {
            // delay reaches 1 in about 0.83 seconds; alpha caps at 0.4 after 0.08 seconds, and
            // scale caps at 2 after about 0.67 seconds.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 1.2f);

            alpha = Mathf.Clamp(alpha + Time.deltaTime * 5, 0, .4f);
            SubMatForce.SetFloat("_Alpha", alpha);

            Scale = Mathf.Clamp(Scale + Time.deltaTime * 1.5f, 0, 2);
            ForceWave.localScale = Vector3.one * Scale;
            // The inner wave rises by delay^1.5 * 600: at delay 0.5 it is about 212 units up.
            ForceWave2.anchoredPosition = new Vector2(0, Mathf.Pow(delay, 1.5f) * 600);
            yield return null;
        }

        ForceWave.gameObject.SetActive(false);
    }
    #endregion


    #region 游戏单例+创建BlockSoldier
    /// <summary>
    /// Set in Awake; other scripts reach the battle through it.
    /// </summary>
    public static MainManager self;

    [Header("Players")]
    public GraphicRaycaster GR;
    public bool isShowBattleCamera;
    public bool isUseAttackShake;
    public GameObject ProjectorCamera;
    public Camera mainCamera;
    public Camera battleCamera;
    public PlayerScript Player1;
    public PlayerScript Player2;
    /// <summary>
    /// Set by fn_SetCurrentPlayer; decides who may end the round and which avatar sends the
    /// round-end request.
    /// </summary>
    public PlayerScript CurPlayer;
    public PlayerScript WinPlayer;
    [Header("Title GameEnd")]
    public BattleTitle TitleScript;
    public GameObject RoundSword;
    public GameObject Text_OppAction;
    public GameObject EndPanel;
    /// <summary>
    /// Not read or written by any method here.
    /// </summary>
    public bool isRoundGap;
    private Button ButtonExit;
    public int RedRound;
    public int Dec;
    [Header("Incense")]
    public GameObject IncNumBottom;
    public Text Text_IncenseNum;
    public Text Text_SelfOpp;
    public Text Text_RoundEnd;
    public Text Text_RoundNum;
    public Text Text_DecRound;
    public Image BurnerLight;
    public Button EndButton;
    public Image ButtonColor;
    [Header("Debug")]
    public Text Temp_RandomID;
    public Text Temp_TextCounter;
    public Text Temp_TextError;
    public Text Text_EndRoundPrint;
    public SceneState sceneState;
    private int Round;
    private int PlayerAlternate;
    private int ActionPoint;
    public Transform Ref_HeroBufferIcon;
    public Transform Ref_SoldierBufferIcon;
    public AnimationCurve AnimCurve;
    public Transform TextNum_Parent;
    public Transform BlockRef;
    public Transform BattleLine;
    [Header("SkillHelper")]
    public Transform SkillObjects_Parent;
    public Transform AlignRow4Arrow;
    public Transform SnareYin;
    public Transform SnareYang;
    public Transform Hole;
    public Transform FireChain;
    public Transform Flag;
    public Transform Crane;
    public Transform KillCross;
    public RectTransform RefFlash;
    public RectTransform JiGuang;
    public RectTransform AttackbleText;
    public Transform AttackFlash;
    public Transform PS_Spark;
    public Transform PS_CarSmoke;
    [Header("Audio")]
    public AudioClip Sound_HeartJump;
    public AudioClip Sound_ButtonDown;
    public AudioClip Sound_ButtonUp;
    public AudioClip Sound_EndRound;
    public AudioClip Sound_Blade;
    public AudioClip Sound_Blade2;
    public AudioClip Sound_Blade3;
    public AudioClip Sound_Bow;
    public AudioClip Sound_BowDef;
    public AudioClip Sound_Throw;
    public AudioClip Sound_Bumb;
    public AudioClip Sound_WoodShaky;
    public AudioClip Sound_BrokenDef;
    public AudioClip Sound_Move;
    public AudioClip Sound_Team;
    public AudioClip Sound_Dead_Man;
    public AudioClip Sound_Dead_Women;
    public AudioClip Sound_MaSi;
    public AudioClip Sound_Attack;
    public AudioClip Sound_RenRun;
    public AudioClip Sound_MaRun;
    public AudioClip Sound_JuRun;
    public AudioClip Sound_JuCollision;
    [Header("Audio - Skill")]
    public AudioClip Sound_SkillIntensify;
    public AudioClip Sound_SkillWeaken;
    public AudioClip Sound_SkillChange;
    public AudioClip Sound_SkillTweet;
    public AudioClip Sound_SkillHorn;
    public AudioClip Sound_SkillYin;
    public AudioClip Sound_SkillHoly;
    public AudioClip Sound_PutDown;
    public AudioClip Sound_TimeOver;
    public AudioClip Sound_Drum;
    public AudioClip Sound_Tips;
    public AudioClip Sound_DaDa;
    public AudioClip Sound_Bubble;
    public AudioClip Sound_Click;
    [Header("Audio - Other")]
    public AudioClip Sound_DrumLong;
    public AudioClip Sound_FastDaDa;
    public AudioClip Sound_Sharp;
    public AudioClip Sound_ForceAttack;
    [Header("Audio - Voices")]
    public List<AudioClip> Sounds_HengList;
    public List<AudioClip> Sounds_HengList_Opp;
    public AudioSource audioSource;
    public AudioSource RunSource;
    [Header("HandHelper")]
    public RectTransform HandRect;
    public RectTransform CircularRect;
    public RectTransform CircularParent;
    [Header("WaveMotion")]
    public RectTransform WavePlane;
    public RectTransform ForceWave;
    #endregion
}
