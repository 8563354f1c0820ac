/*
 * Runs the match screen: a ladder panel (id 1) and a 1V1 panel (id 2), a friend list and a peak
 * ranking list, a five-ball rank carousel and the score bar that plays out after a match. fn_Init
 * must run first. It sets the static self, initialises the sibling MatchOpponent and OneVsOneMain
 * components, caches the five-win button and restores the panel and list last saved in
 * PlayerPrefs. Update re-sends throttled ranking and world-rank requests while following or on the
 * ladder panel, and wobbles the five-win box when it is full. fn_FrameIn slides FrameUP in and
 * then plays the player's pending rankPara result, or the 1V1 copper change when there is none.
 * Temporary flash copies made by the coroutines are tracked in TitleFlashList so that OnDisable
 * can destroy any still alive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using LitJson;
using GameObject = UnityEngine.GameObject;

public class MatchScript : MonoBehaviour
{
    /// <summary>
    /// Minimum gap in seconds between repeated friend-list, peak-list and world-rank requests,
    /// measured as Time.time minus the matching Player.BackTime_* value. Setting a back-time to
    /// -FreezenTime makes the next check pass at once, because Time.time is never negative.
    /// </summary>
    private const float FreezenTime = 60.0F;

    /// <summary>
    /// Assigned in fn_Init rather than Awake, so it is null until fn_Init has run.
    /// </summary>
    public static MatchScript self;

    public RectTransform Panel_QY;     //启元
    public RectTransform Panel_1V1;
    public Button LabButton_QY;
    public Button LabButton_1V1;
    public RectTransform Parent_CopperAward;
    public RectTransform Parent_5WinBox;
    public GameObject StartButton;
    //0：启元 1：1V1
    public Sprite[] MainLabSprites = new Sprite[2];

    [Header("Score")] //启元
    public RectTransform WeekIconsParent;   //周：7 月：12
    public RectTransform MonthIconsParent;
    public Text Text_ScoreWeek;
    public Text Text_ScoreMoon;
    public Text Text_WorldRank_Week;
    public Text Text_WorldRank_Moon;
    public Text Text_ComboWin;
    public Text Text_ComboWinMax;
    /// <summary>
    /// Day of week last passed to fn_SetIcon_Time (1 Monday to 7 Sunday). It starts at 0, which
    /// fn_isRulerDay rejects, so the ruler checks do nothing until the icons have been set.
    /// </summary>
    int WeekDayNum;
    /// <summary>
    /// True while the ladder panel is shown; Update re-checks the world rank and wobbles the
    /// five-win box only while this is set.
    /// </summary>
    bool isOpenedDF = true;

    [Header("Group_Yuan")]  //段位
    public Transform Rank5Icon_Group;
    public Slider Slider_LevelScore;
    public Text Text_CurAndMax_QY;
    //上边底为0 下边底为1
    public Sprite[] Rank_Bottoms = new Sprite[2];

    [Header("List")]
    //好友: 0， 巅峰：1
    public Sprite[] LabSprites = new Sprite[2];
    //0：historyWin  1:levelScore
    public Sprite[] TitleIcons = new Sprite[2];
    public Sprite[] StatusIcons = new Sprite[4];
    public Image Lab_HY;
    public Image Lab_DF;
    public RectTransform List_HY;
    public RectTransform List_DF;
    /// <summary>
    /// Both start at 0, so the first Click_SwitchPanel or Click_SwitchList with 1 or 2 is never
    /// skipped as a repeat.
    /// </summary>
    int CurPanel;
    int CurList;
    /// <summary>
    /// Set only by fn_RankFollowing; while true, Update calls fn_CheckUpdateRankList_DF every
    /// frame, and that call sends a request once each FreezenTime.
    /// </summary>
    bool isFollowing;   //是否处于跟随状态

    [Header("Rulers")]
    public GameObject ButtonRuler;
    public GameObject ButtonRulerLight;
    public RectTransform RulesGroup;
    public LocalizationText Text_NoRuler;
    public LocalizationText Text_HeroSoldier;
    public LocalizationText Text_Equip;

    [Header("FrameAnim")]
    public RectTransform FrameUP;
    /// <summary>
    /// isListMove is true while a frame slide coroutine runs and isOpenFrame after a full slide in;
    /// fn_FrameOut and IE_MoveFrameIn_Entry read both to avoid starting overlapping slides.
    /// </summary>
    bool isListMove;
    bool isListMove_RulerRank;
    bool isOpenFrame;
    public AnimationCurve MoveCurveOpen = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0.0F), new Keyframe(1, 1.0F) });
    public AnimationCurve MoveCurveClose = new AnimationCurve(new Keyframe[] { new Keyframe(0, 0.0F), new Keyframe(1, 1.0F) });

    [Header("RankBar")]
    public RectTransform Panel_AddScore;    //增减分显示
    /// <summary>
    /// Looked up under Parent_5WinBox in fn_Init; fn_SetWin5Show dereferences it, so that method
    /// can only run after fn_Init.
    /// </summary>
    RectTransform Button_5WinAwardBox;      //五胜宝箱
    bool isFull5Win;
    /// <summary>
    /// These fields are copied from the player's rankPara by fn_SetStatisticsParament and then
    /// drive IE_ShowRankBar and IE_Show5WinUp. Old5Win + Win5Up is the final five-win count shown.
    /// </summary>
    int MatchMode;
    int OldScore;   //原先分数
    int NewScore;   //现在分数
    int OldMax;
    int OldLevelRankID;
    int NewLevelRankID;
    int ComboWin;
    int Old5Win;   //五胜不变
    int Win5Up;    //五胜增加的数量
    int RankUpDown; //段位有无改变，0没变，1升级，-1降级
    int NextNewScore;
    int NextNewMax;

    //战绩等级 01234
    public int TestLadderPoint = 590;
    /// <summary>
    /// Starting rank for the debug keys 3 and 4, which play the carousel and then step this value
    /// by one.
    /// </summary>
    int TestLV = 1;
    /// <summary>
    /// Rest positions of the Rank5Icon_Group children, captured by fn_InitYuanPos; index 2 is the
    /// centre ball. The array has five slots and is indexed by childCount, so the group can hold at
    /// most five children.
    /// </summary>
    Vector2[] YuanPos = new Vector2[5];     //中下左上右
    /// <summary>
    /// Scale and tint of every ball except the centre one; the centre ball is shown at full size in
    /// white.
    /// </summary>
    float YuanSmallScale = 0.65f;
    Color YuanDarkColor = new Color(0.55F, 0.55F, 0.55F, 1);
    /// <summary>
    /// Live flash copies made by IE_Show5WinUp and FlashText; each coroutine removes its own copy
    /// when it finishes.
    /// </summary>
    List<RectTransform> TitleFlashList = new List<RectTransform>();

    void Start()
    {
        // Captures ball positions before anything animates them, then applies the day-change reset
        // of the ruler state.
        fn_InitYuanPos();
        fn_ChangeDayResetRulerState();
    }

    #region//-------------------------Init--------------------

    public void fn_Init()
    {
        // Sibling components are initialised before the UI.inst check, so they are set up even
        // when the method returns early.
        self = this;
        this.GetComponent<MatchOpponent>().fn_Init();
        this.GetComponent<OneVsOneMain>().fn_Init();
        if (UI.inst == null) return;

        Debug.Log("------------------Match Init------------------");
        Avatar Player = UI.inst.player();
        // Cached here because fn_SetWin5Show and the Update wobble use this button directly.
        Button_5WinAwardBox = Parent_5WinBox.FindChild("5WinAwardBox/Button_5WinAwardBox").GetComponent<RectTransform>();
        Player.reqLadderRandomRules();
        Player.fn_SetInitMatchAllParament();
        // Runs the switches for the saved panel and list. Click_SwitchList with 2 sends a forced
        // peak-list request and sets BackTime_DF. The two assignments below then move both
        // back-times 60 s into the past, so the next throttled check sends at once.
        Click_SwitchPanel(fn_GetMatchPanel());
        Click_SwitchList(fn_GetRankListPanel());
        Player.BackTime_DF = -FreezenTime;  //进入界面先请求一次
        Player.BackTime_HY = -FreezenTime;  
        List_HY.FindChild("List_Scrooll").GetComponent<MatchListFrd_SetParament>().fn_SetInitParament();
        Debug.Log("-------------  " + List_HY.FindChild("List_Scrooll").transform.parent.name);
        List_DF.FindChild("List_Scrooll").GetComponent<MatchListTop_SetParament>().fn_SetInitParament();
        // Positions are captured again here, in case fn_Init runs after Start or after the balls
        // have moved.
        fn_InitYuanPos();
    }

    public void OnDisable()
    {
        // Nothing is reset when UI_ShowMode.self is null.
        if (UI_ShowMode.self == null) return;
        Panel_AddScore.gameObject.SetActive(false);
        if (UI.inst.hasKBEngineApp())
            UI.inst.player().fn_ResetParament_DF();
        if (TitleFlashList.Count > 0)
        {
            // Flash copies whose coroutine has not finished would otherwise stay in the hierarchy.
            // The loop runs backwards and skips entries already destroyed.
            for (int i = TitleFlashList.Count - 1; i >=0 ; i--)
            {
                if (TitleFlashList[i])
                    Destroy(TitleFlashList[i].gameObject);
            }
            TitleFlashList.Clear();
        }
        isOpenedDF = false;
        isFollowing = false;
        // Paints the final five-win count so that an interrupted flash still leaves the correct
        // icons.
        fn_SetWin5Show(Old5Win + Win5Up);
    }

    //进来时重置为当前界面状态
    public void fn_RankFollowing(bool following)
    {
        // Keeps isFollowing and the server-side following state matched; passing false also stops
        // the per-frame peak-list polling in Update.
        Avatar Player = UI.inst.player();
        isFollowing = following;
        if (following)
            Player.reqAddWeekRankFollowing();
        else
            Player.reqRemoveWeekRankFollowing();
    }

    #endregion

    #region//-------------------------顶部信息--------------------

    /// <summary>
    /// Paints the first weekNum week icons and the first moonNum month icons white and the rest a
    /// grey-blue; for example, weekNum 3 lights children 0, 1 and 2. The weekNum value is kept as
    /// WeekDayNum for the ruler checks.
    /// </summary>
    public void fn_SetIcon_Time(int weekNum, int moonNum)    //1黄  2红  3绿  4红
    {
        WeekDayNum = weekNum;
        Color grayClr = new Color(0.2f, 0.46f, 0.62f);
        for (int i = 0; i < WeekIconsParent.childCount; i++)
        {
            WeekIconsParent.GetChild(i).GetComponent<Image>().color = (i < weekNum) ? Color.white : grayClr;
        }
        for (int i = 0; i < MonthIconsParent.childCount; i++)
        {
            MonthIconsParent.GetChild(i).GetComponent<Image>().color = (i < moonNum) ? Color.white : grayClr;
        }
    }

    //周三周六开放攻略选择  1周一  2周二  3周三  4周四  5周五  6周六  7周日
    bool fn_isRulerDay(int timeNum)
    {
        // True only for days 3 and 6 in the 1 (Monday) to 7 (Sunday) numbering.
        return timeNum == 3 || timeNum == 6;
    }

    public void fn_SetRulerTextShow(int timeNum)
    {
        // On other days the hero-soldier and equipment texts are hidden and the no-ruler key is
        // shown.
        bool showRuler = fn_isRulerDay(timeNum);
        Text_NoRuler.KeyString = showRuler ? "IDS_MATCH_TABLE_Ruler" : "IDS_MATCH_TABLE_NoRuler";
        Text_HeroSoldier.gameObject.SetActive(showRuler);
        Text_Equip.gameObject.SetActive(showRuler);
    }

    //攻略按钮光圈显示状态，11点~14    17点~20点
    bool fn_ShowRulerLight()
    {
        if (!fn_isRulerDay(WeekDayNum)) return false;
            // Each setting is cut at the first colon and parsed as a whole hour. A value like
            // "11:30" gives 11, so minutes are ignored, and a value with no number before the
            // colon makes int.Parse throw.
            int start1 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time1Start").ToString().Split(':')[0]);
            int end1 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time1End").ToString().Split(':')[0]);
            int start2 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time2Start").ToString().Split(':')[0]);
            int end2 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time2End").ToString().Split(':')[0]);
            int curHour = System.DateTime.Now.Hour;
            // && binds tighter than ||, so the test is true inside either half-open window
            // [start1, end1) or [start2, end2). With 11 and 14, for example, hours 11 to 13 give
            // true and hour 14 gives false.
            if (curHour >= start1 && curHour < end1 || curHour >= start2 && curHour < end2)
                return true;
        return false;
    }

    /// <summary>
    /// 显示状态，0：不做变换  1：显示  2：结束
    /// </summary>
    /// <returns></returns>
    int fn_GetShowRulerState()
    {
        // PlayerPrefs returns 0 when the key was never saved, so a fresh install starts in state
        // 0.
        return PlayerPrefs.GetInt("ShowRulerState");
    }

    public void fn_SetShowRulerState(int value)
    {
        // The state is saved before the tip is shown. State 0 is saved without a tip; states 1 and
        // 2 each open a tip through RandomMap.
        PlayerPrefs.SetInt("ShowRulerState",value);
        Debug.Log("fn_SetShowRulerState:" + value);
        if(value == 1)
        RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_MATCH_RulerOnTip"));
        else if (value == 2)
            RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_MATCH_RulerOffTip"));
    }
    
    void fn_ChangeDayResetRulerState()
    {
        Debug.Log("isChangeDay_Login: "+UI.inst.isChangeDay_Login+"  RulerState:"+ fn_GetShowRulerState());
        // On the first login of a new day the state goes back to 0, so that day's first window can
        // switch it on again with a tip.
        if (UI.inst.isChangeDay_Login)
            fn_SetShowRulerState(0);
        fn_CheckActiveRuler();
    }
    
    /// <summary>
    /// 判断指定的时间来决定是否激活策略开放的设置
    /// </summary>
    void fn_CheckActiveRuler()
    {
        // A small state machine for state 0, 1 or 2. Each branch fires only from one expected
        // state, so repeated calls inside the same window do not repeat the tip. With windows 11
        // to 14 and 17 to 20, for example: hour 12 with state 0 gives 1; hour 15 with state 1
        // gives 2; hour 18 with state 2 gives 1. Hours between the windows with state 0 leave it
        // unchanged.
        if (!fn_isRulerDay(WeekDayNum)) return;
        int start1 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time1Start").ToString().Split(':')[0]);
        int end1 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time1End").ToString().Split(':')[0]);
        int start2 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time2Start").ToString().Split(':')[0]);
        int end2 = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "time2End").ToString().Split(':')[0]);
        int curHour = DateTime.Now.Hour;
        if (curHour >= start1 && curHour < end1 && fn_GetShowRulerState() == 0)
            fn_SetShowRulerState(1);
        else if (curHour >= end1 && curHour < start2 && fn_GetShowRulerState() == 1)//早上活动开启后晚上到点没打开
            fn_SetShowRulerState(2);
        else if (curHour >= start2 && curHour < end2 && fn_GetShowRulerState() == 2 )//早上活动关闭、但晚上规则还是死的
            fn_SetShowRulerState(1);
        else if(curHour > end2 && fn_GetShowRulerState() == 1)// 早上开了、但晚上没过点开启、不应该自动关闭
            fn_SetShowRulerState(2);
        Debug.Log($"fn_CheckActiveRuler  curHour:{curHour}  RulerState:{fn_GetShowRulerState()}");
    }

    #endregion

    #region//-------------------------巅峰模式--------------------

    //First  1.犹豫第一时间没有记录下OldScore的数据，导致发送的消息中为负，此时需要第一时间设置slider与NumText
    //2.在记录下OldScore的数据后，已经设置过一遍了，此时的播放间隔，可以更好展示分数变化
    public void fn_SetUIParament_DF(int matchMode,int levelScore, int maxScore,int levelRankID, int scoreWeek, int scoreMoon, int comboWin,int win5Num)
    {
        //一定要先重置最大值，再设置值，否则，由于数值的限制，值不会改变
        Debug.Log($"★fn_SetUIParament_DF:  levelRankID:{levelRankID}  levelScore:{levelScore}  maxScore:{maxScore}  win5Num:{win5Num}");
        // Snaps the bar and its text with no animation; the animated path is IE_ShowRankBar.
        fn_ResetSlider(Slider_LevelScore, levelScore, maxScore, Text_CurAndMax_QY);
        fn_SetYuanGroupInfo(levelRankID);
        Text_ScoreWeek.text = scoreWeek.ToString();
        Text_ScoreMoon.text = scoreMoon.ToString();
        // Mode 0 shows the copper award read from the RankLevel entry for levelRankID. Any other
        // mode shows the five-win box and its icons instead.
        if (matchMode == 0)
        {
            Debug.Log("阶段铜币显示");
            Parent_CopperAward.FindChild("Text_Num").GetComponent<Text>().text = JSonLoader.self.RankLevel[levelRankID.ToString()]["copper"].ToString();
            Parent_CopperAward.gameObject.SetActive(true);
            Parent_5WinBox.gameObject.SetActive(false);
        }
        else
        {
            Debug.Log("切换五胜宝箱");
            Parent_CopperAward.gameObject.SetActive(false);
            Parent_5WinBox.gameObject.SetActive(true);
            fn_SetWin5Show(win5Num);
        }
        fn_SetComboWinShow(comboWin);
    }

    public void fn_SetWin5Show(int win5Num)
    {
        // The first win5Num icons turn white and the rest grey-blue.
        Transform WinIcons = Parent_5WinBox.FindChild("5WinIcons");
        Color grayClr = new Color(0.2f, 0.46f, 0.62f);
        for (int i = 0; i < WinIcons.childCount; i++)
        {
            WinIcons.GetChild(i).GetComponent<Image>().color = (i < win5Num) ? Color.white : grayClr;
        }
        // The box button is enabled, and Update's wobble runs, only when the count is exactly 5;
        // both 4 and 6 leave it off.
        isFull5Win = (win5Num == 5);
        Button_5WinAwardBox.GetComponent<Button>().enabled = isFull5Win;
    }

    void fn_SetComboWinShow(int comboWin)
    {
        Text_ComboWin.text = comboWin.ToString();
        // The maximum is read from the player's "maxComboWin" property each time, not stored.
        Text_ComboWinMax.text = "/" + UI.inst.player().getDefinedProperty("maxComboWin");
    }

    #endregion

    #region//-------------------------列表切换--------------------

    //进来时，根据面板和列表显示状态重置，记录状态时：巅峰模式，好友模式榜
    public void Click_SwitchPanel(int id)
    {
        // A repeated id does nothing. An id other than 1 or 2 is still stored in CurPanel but
        // changes nothing else.
        if (CurPanel == id) return;             //重复读写
        CurPanel = id;
        if(id == 1)     //启元
        {
            isOpenedDF = true;
            LabButton_QY.GetComponent<Image>().sprite = MainLabSprites[0];
            LabButton_1V1.GetComponent<Image>().sprite = MainLabSprites[1];
            Panel_QY.gameObject.SetActive(true);
            StartButton.SetActive(true);
            Panel_1V1.gameObject.SetActive(false);
            fn_SetMatchPanel(1);
            // Throttled: it sends a world-rank request only if FreezenTime has passed since the
            // last one. The peak-list following is restored only when that list is the current
            // one.
            fn_CheckUpdateWorldRank();                      //状态还原            
            if (CurList == 2)                               //好友列表状态
                fn_RankFollowing(true);
            OneVsOneMain.self.fn_Close1V1();
        }
        else if(id == 2)
        {
            // Turning following off stops Update from polling the peak list while the 1V1 panel is
            // shown.
            isOpenedDF = false;
            LabButton_QY.GetComponent<Image>().sprite = MainLabSprites[1];
            LabButton_1V1.GetComponent<Image>().sprite = MainLabSprites[0];
            Panel_QY.gameObject.SetActive(false);
            StartButton.SetActive(false);
            Panel_1V1.gameObject.SetActive(true);
            fn_SetMatchPanel(2);
            fn_RankFollowing(false);
            OneVsOneMain.self.fn_Open1V1();
        }
    }

    //当前面板 1启元  2在野
    void fn_SetMatchPanel(int panelID)
    {
        // Saved so that fn_Init can reopen the same panel next time.
        PlayerPrefs.SetInt("MatchPanel", panelID);
    }

    int fn_GetMatchPanel()
    {
        // A stored 0 means the value was never saved. The ladder panel is also forced while the
        // player has not finished the new-player guide.
        if (PlayerPrefs.GetInt("MatchPanel") == 0
            || !UI.inst.player().isDoneNewGuide())  //第一次游戏则重置
            fn_SetMatchPanel(1);//设置为巅峰
        return PlayerPrefs.GetInt("MatchPanel");
    }

    void fn_SetRankListPanel(int panelID)
    {
        PlayerPrefs.SetInt("RankListPanel", panelID);
    }

    int fn_GetRankListPanel()
    {
        // A stored 0 means the value was never saved, so the friend list (1) is used by default.
        if (PlayerPrefs.GetInt("RankListPanel") == 0)     //第一次游戏则重置
            fn_SetRankListPanel(1);                     //设置为好友
        return PlayerPrefs.GetInt("RankListPanel");
    }

    //进来时，根据面板和列表显示状态重置，记录状态时：巅峰模式，好友模式榜
    public void Click_SwitchList(int id)
    {
        if (CurList == id) return;             //重复读写
        Avatar Player = UI.inst.player();
        CurList = id;
        if (id == 1)
        {
            // Seconds since the last friend-list request, compared with FreezenTime below.
            float delayTime = Time.time - Player.BackTime_HY;
            Debug.Log("切换列表显示： 好友  delayTime:" + delayTime.ToString("f1") + "  FreezenTime:" + FreezenTime);
            Lab_HY.sprite = LabSprites[0];
            Lab_DF.sprite = LabSprites[1];
            List_HY.gameObject.SetActive(true);
            List_DF.gameObject.SetActive(false);
            fn_SetRankListPanel(1);
            // A new request, and the switch-off of peak following, happen only after FreezenTime
            // has passed. Within that window the list is only shown, and isFollowing keeps its
            // previous value.
            if (delayTime >= FreezenTime)   //好友表要间隔60s
            {
                Debug.Log("请求更新排名列表: 好友表：已过时间：  " + delayTime);
                Player.BackTime_HY = Time.time;
                Player.reqLadderFriendRankList();
                fn_RankFollowing(false);
            }
        }
        else if (id == 2)
        {
            Debug.Log("切换列表显示： 巅峰");
            Lab_HY.sprite = LabSprites[1];
            Lab_DF.sprite = LabSprites[0];
            List_HY.gameObject.SetActive(false);
            List_DF.gameObject.SetActive(true);
            fn_SetRankListPanel(2);
            // Forcing the request means switching to this list always refreshes it at once and
            // turns following on.
            fn_CheckUpdateRankList_DF(true);    //切换时首次需要直接请求一次
        }
    }
    
    void fn_CheckUpdateRankList_DF(bool ForceReq = false)
    {
        Avatar Player = UI.inst.player();
        // Called every frame by Update while following, so a request goes out once per
        // FreezenTime. For example, with BackTime_DF 100, nothing is sent at 159.9 s and a request
        // is sent at 160 s, which sets BackTime_DF to 160. ForceReq skips the wait.
        if (Time.time - Player.BackTime_DF >= FreezenTime || ForceReq)   //巅峰表要间隔60s
        {
            Debug.Log("请求更新排名列表： 巅峰表：已过时间：  " + (Time.time - Player.BackTime_DF));
            Player.BackTime_DF = Time.time;
            fn_RankFollowing(true);     //double check
            Player.reqLadderWeekRankList();
        }
    }
    
    public void fn_ForceReqLadderRankList()
    {
        Avatar Player = UI.inst.player();
        // The timer is restarted as well, so Update's next throttled poll waits a full FreezenTime
        // after this forced request.
        Player.BackTime_DF = Time.time; 
        Player.reqLadderWeekRankList();
    }

    //检测更新世界排名
    void fn_CheckUpdateWorldRank()  //1V1不进 fn_CheckActiveRuler
    {
        Avatar Player = UI.inst.player();
        // The ruler light and the ruler state are refreshed only on this FreezenTime cadence, so
        // they can lag an hour change by up to 60 s. The state check is also skipped unless this
        // object is active and the ladder panel is current.
        if (Time.time - Player.BackTime_PM >= FreezenTime)  //世界排行要间隔60s
        {
            Player.BackTime_PM = Time.time;
            Player.reqLadderRankPos();
            //按钮攻略光圈
            ButtonRulerLight.SetActive(fn_ShowRulerLight());
            if (gameObject.activeSelf && CurPanel == 1)                     //1V1界面平常不需要检测
                fn_CheckActiveRuler();
        }
    }
    
    public void fn_SetWorldRank(int weekRank, int monthRank, int weekScore, int mouthScore)
    {
        // A score of 0 shows rank 0, and ranks are capped at 50000. Above 200 for the week (500
        // for the month), only the first digit is kept, padded with zeros, with a plus sign added.
        // For example, week rank 1234 shows "1000+" and 350 shows "300+", while month rank 350
        // shows "350".
        if (weekScore == 0)
            weekRank = 0;
        else if (weekRank > 50000)
            weekRank = 50000;
        string weekRankStr = weekRank.ToString();
        if(weekRank > 200)      //尾巴为加号
            weekRankStr = weekRankStr.Substring(0, 1).PadRight(weekRankStr.Length, '0')+"+";
        Text_WorldRank_Week.text = weekRankStr;
        if (mouthScore == 0)
            monthRank = 0;
        else if (monthRank > 50000)
            monthRank = 50000;
        string monthRankStr = monthRank.ToString();
        if (monthRank > 500)      //尾巴为加号
            monthRankStr = monthRankStr.Substring(0, 1).PadRight(monthRankStr.Length, '0')+"+";
        Text_WorldRank_Moon.text = monthRankStr;
    }

    #endregion

    
    public void Click_reqLadderStarRewards()
    {
        // Forwards the click straight to the player's star-rewards request.
        UI.inst.player().reqLadderStarRewards();
    }



    void Update()
    {
        // Following and the ladder panel are gated separately, so the peak list can still be
        // polled while isOpenedDF is false.
        if (isFollowing)    //巅峰等级界面并且处于跟随状态才时时监测
            fn_CheckUpdateRankList_DF();
        if (isOpenedDF)
        {
            fn_CheckUpdateWorldRank();
            if (isFull5Win)
            {
                // f runs over [0.25, 4.25) once every 4/3 s, and the box moves only while f ≤
                // 1.75, which gives 0.5 s of wobble per cycle. At both f = 0.25 and f = 1.75
                // PingPong gives 0.25, which puts the box at x 0 and angle 0, so each wobble
                // starts and ends at rest.
                float f = (Time.time * 3) % 4 + 0.25f;
                if (f <= 1.75f)
                {
                    Button_5WinAwardBox.anchoredPosition = new Vector2((Mathf.PingPong(f, 0.5f) * -20) + 5, 0);   //位置幅度减小→X轴上下波动10，Y轴不变
                    Button_5WinAwardBox.localEulerAngles = new Vector3(0, 0, (Mathf.PingPong(f, 0.5f) * 16) - 4); //角度幅度变大→90°上下晃动5°
                }
            }
        }

		//启元段位内刷新 ，模拟向上刷新服务器验证场景
        if (Input.GetKeyDown(KeyCode.Alpha1))   //上去跑一圈
        {
            UI.inst.player().reqDebugSetLadderPoint(0, TestLadderPoint);
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))   //五个分数全到，递升
        {
            UI.inst.player().reqCheckGetLadderFinalRewards(0);
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))   //递降
        {
            StartCoroutine(IE_YuanMove(TestLV, 1));
            TestLV++;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))   //下降
        {
            StartCoroutine(IE_YuanMove(TestLV, -1));
            TestLV--;
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))   //重置分值
        {
            UI.inst.player().reqDebugSetLadderPoint(2, 0);
        }
    }

    #region//-------------------------FrameAnim--------------------

    public void fn_FrameIn()
    {
        // Entry point for the slide-in and the result playback; the sequence lives in
        // IE_MoveFrameIn_Entry.
        StartCoroutine(IE_MoveFrameIn_Entry());
    }

    public IEnumerator IE_MoveFrameIn_Entry()
    {
        if (!isOpenFrame && !isListMove)
        {
            // On a fresh entry the frame is parked at x 720 and waits until the black fade's alpha
            // drops to 0.2 or below before sliding. If the frame is already open or moving, it
            // snaps to x 0 instead.
            FrameUP.anchoredPosition = new Vector2(720, FrameUP.anchoredPosition.y);
            while ( UI_ShowMode.self.UI_BlackFade.alpha > 0.2f)
                yield return null;
            yield return StartCoroutine(IE_MoveFrameIn(FrameUP));
        }
        else
        {
            FrameUP.anchoredPosition = new Vector2(0, FrameUP.anchoredPosition.y);
        }
        yield return new WaitForSeconds(0.1f);
        // hasData is cleared inside IE_ShowRankBar, so a given result plays only once.
        if (UI.inst.player().rankPara.hasData)
        {
            // StartCoroutine runs IE_ShowRankBar up to its first yield right away, so
            // fn_SetStatisticsParament has already filled Old5Win and Win5Up when they are read
            // below.
            StartCoroutine(IE_ShowRankBar());
            Debug.Log("显示五胜星数：  Old5Win:" + Old5Win + "  Win5Up:" + Win5Up);
            if (Win5Up > 0)
                StartCoroutine(IE_Show5WinUp(Old5Win));
        }
        else//1V1 铜币
        {
            Debug.Log("判断一下是否是1V1，并显示增减金额");
            fn_Show1V1AddCopper();
        }
    }

    public IEnumerator IE_MoveFrameIn(RectTransform Frame)
    {
        // TimeProceed goes from 0 to 1 at 1.25 per second, so the slide takes 0.8 s and follows
        // MoveCurveOpen from the starting x to 0.
        isListMove = true;
        Frame.gameObject.SetActive(true);
        float MoveSpeed = 1.25f;
        bool isPlayed = false;
        Vector2 CurPos = Frame.anchoredPosition;
        float TimeProceed = 0;
        while (TimeProceed < 1)
        {
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime * MoveSpeed);
            float PosX = Mathf.Lerp(CurPos.x, 0, MoveCurveOpen.Evaluate(TimeProceed));
            Frame.anchoredPosition = new Vector2(PosX, CurPos.y);
            yield return null;
            // The collision sound plays once, after 65% of the slide, and only for FrameUP.
            if (TimeProceed > 0.65f && !isPlayed && Frame == FrameUP)
            {
                isPlayed = true;
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_CollisionDB);
            }
        }
        isOpenFrame = true;
        isListMove = false;
    }

    public void fn_FrameOut()
    {
        // Slides out only when the frame is fully open and no slide is running; otherwise the call
        // is ignored.
        if (isOpenFrame && !isListMove)
        {
            FrameUP.anchoredPosition = new Vector2(0, FrameUP.anchoredPosition.y);
            StartCoroutine(IE_MoveFrameOut(FrameUP));
        }
    }

    public IEnumerator IE_MoveFrameOut(RectTransform Frame)
    {
        isListMove = true;
        // At 2.5 per second the slide-out takes 0.4 s and moves toward x 720 along MoveCurveClose.
        float MoveSpeed = 2.5f;
        Vector2 CurPos = Frame.anchoredPosition;
        float TimeProceed = 0;
        while (TimeProceed < 1)
        {
            TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime * MoveSpeed);
            float PosX = Mathf.Lerp(CurPos.x, 720, MoveCurveClose.Evaluate(TimeProceed));
            Frame.anchoredPosition = new Vector2(PosX, CurPos.y);
            yield return null;
        }
        isOpenFrame = false;
        isListMove = false;
    }

    #endregion

    #region//-------------------------RankBar--------------------

    void fn_SetStatisticsParament()
    {
        Avatar.RankParament rankPara = UI.inst.player().rankPara;
        // Clears hasData on the player's rankPara first so that the same result is not played
        // again; the rest copies the result into this object's fields.
        UI.inst.player().rankPara.hasData = rankPara.hasData = false;
        MatchMode = rankPara.matchMode;
        OldScore = rankPara.oldLevelScore;
        NewScore = rankPara.newLevelScore;
        OldLevelRankID = rankPara.oldLevelRankID;
        OldMax = rankPara.oldMax;
        ComboWin = rankPara.comboWin;
        Old5Win = rankPara.old5Win;
        Win5Up = rankPara.win5Up;
        RankUpDown = rankPara.rankUpDown;
        NextNewScore = rankPara.nextNewLevelScore;
        NewLevelRankID = rankPara.nextLevelRankID;
        NextNewMax = rankPara.nextNewMax;
    }

    IEnumerator IE_ShowRankBar()
    {
        Avatar Player = UI.inst.player();
        // Read before fn_SetStatisticsParament clears it, so the score popup below shows only when
        // a result was pending.
        bool hasData = Player.rankPara.hasData;
        fn_SetStatisticsParament();
        // Target of the first bar phase: NewScore when the rank did not change, a full bar
        // (OldMax) on promotion, and an empty bar (0) on demotion.
        int FirstNewScore = (RankUpDown == 0) ? NewScore : (RankUpDown > 0) ? OldMax : 0;
        //bar条升降展示
        if (hasData)
        {
            // For example, unchanged 80 to 95 gives +15. A promotion with OldScore 80, OldMax 100
            // and NextNewScore 15 gives 20 + 15 = 35. A demotion with OldScore 10, NextNewMax 100
            // and NextNewScore 90 gives -(10 + 10) = -20.
            int addScore = (RankUpDown == 0) ? NewScore - OldScore : (RankUpDown > 0) ? OldMax - OldScore + NextNewScore : -(OldScore + (NextNewMax - NextNewScore));
            fn_ShowAddScore(addScore);
        }
        Debug.Log($"★前期参数：  hasData:{Player.rankPara.hasData}  OldScore:{OldScore}  NewScore:{NewScore}  NextNewScore:{NextNewScore}  OldMax:{OldMax}  NextNewMax:{NextNewMax}");
        //先把bar条分值显示出来
        yield return StartCoroutine(IE_BarNumShow(Slider_LevelScore, OldScore, FirstNewScore, OldMax, Text_CurAndMax_QY));
        Debug.Log($"--显示战绩1--  OldScore:{OldScore}  NewScore:{NewScore}  Max:{OldMax}  RankUpDown:{RankUpDown}  NewLevelRankID:{NewLevelRankID}  FirstNewScore:{FirstNewScore}");
        // The carousel is started without waiting for it. The bar is refilled to 0 on a rise, or
        // to a full NextNewMax on a fall, and then animates to NextNewScore; in the demotion
        // example above it drops from 100 to 90.
        if (RankUpDown != 0)
        {
            //原地转圈
            StartCoroutine(IE_YuanMove(OldLevelRankID, RankUpDown));
            //重置最大值（上升则最大值变0，下降则最大值变成下显示的那个等级的最大值）
            int resetValue = (RankUpDown > 0) ? 0 : NextNewMax;
            Debug.Log($"--显示战绩2--  NextNewScore:{NextNewScore}  NextNewMax:{NextNewMax}  RankUpDown:{RankUpDown}  resetValue:{resetValue}");
            fn_ResetSlider(Slider_LevelScore, resetValue, NextNewMax, Text_CurAndMax_QY);
            //再播放后续bar条分值
            yield return StartCoroutine(IE_BarNumShow(Slider_LevelScore, resetValue, NextNewScore, NextNewMax, Text_CurAndMax_QY));
        }
        // When a promotion lands on NewLevelRankID 17, a tip is queued after a 2 s wait.
        if (RankUpDown > 0 && NewLevelRankID == 17)
        {
            yield return new WaitForSeconds(2);
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_MATCH_ToTopLevelTip"));
        }
    }

    IEnumerator IE_Show5WinUp(int oldWin5Num)
    {
        Transform WinIcons = Parent_5WinBox.FindChild("5WinIcons");
        // Clones the icon at index oldWin5Num, the first icon still grey. oldWin5Num must be below
        // the icon count, because GetChild throws otherwise. Only one flash plays, however large
        // Win5Up is.
        Transform orgIcon = WinIcons.GetChild(oldWin5Num);
        RectTransform flashImg = Instantiate(orgIcon, WinIcons) as RectTransform;
        flashImg.GetComponent<Image>().color = Color.white;
        TitleFlashList.Add(flashImg);
        Color clr = flashImg.GetComponent<Image>().color;
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Strength);
        float delay = 1;
        while (flashImg && delay > 0)
        {
            // delay goes from 1 to 0 at 3 per second, about 0.33 s. Over that time the copy
            // shrinks from scale 4 to 1 and fades from alpha 0 to 1.
            delay = Mathf.Clamp01(delay - Time.deltaTime * 3);
            flashImg.localScale = Vector3.one * (1 + Mathf.Pow(delay, 0.8f) * 3);
            clr.a = Mathf.Pow(1 - delay, 0.8f);
            flashImg.GetComponent<Image>().color = clr;
            yield return null;
        }
        TitleFlashList.Remove(flashImg);
        Destroy(flashImg.gameObject);
        fn_SetWin5Show(Old5Win + Win5Up);
    }

#endregion

    #region//-------------------------段位候选球--------------------

    void fn_InitYuanPos()
    {
        // Captures each child's anchored position as its rest slot; IE_YuanMove and
        // fn_ResetYuanPosClr move children relative to these slots.
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            Transform curYuan = Rank5Icon_Group.GetChild(i);
            YuanPos[i] = curYuan.GetComponent<RectTransform>().anchoredPosition;
        }
    }

    void fn_ResetYuanPosClr(int levelRankID,int dir)
    {
        // Puts every ball back on its rest slot: index 2 at full size in white, the others small
        // and dark.
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            Transform curYuan = Rank5Icon_Group.GetChild(i);
            curYuan.GetComponent<RectTransform>().anchoredPosition = YuanPos[i];
            curYuan.localScale = Vector3.one * ((i == 2) ? 1 : YuanSmallScale);
            curYuan.GetComponent<Image>().color = (i == 2) ? Color.white : YuanDarkColor;
        }
    }

    public IEnumerator IE_YuanMove(int levelRankID, int dir)
    {
        float delay = 0;
        while (delay != 1)
        {
            // Runs for 0.5 s at 2 per second. The loop ends because Clamp01 reaches exactly 1.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            int i = 0;
            for (; i < Rank5Icon_Group.childCount; i++)
            {
                // Each ball at index i + dir moves from its own slot toward slot i. With dir 1,
                // balls 1 to 4 shift one slot toward 0 and ball 0, which has no slot to move to,
                // stays put. The old centre ball darkens and shrinks while ball 2 + dir brightens
                // and grows.
                int ci = i + dir;
                if (ci < 0 || ci>= Rank5Icon_Group.childCount) continue;
                Transform yuan = Rank5Icon_Group.GetChild(ci);
                yuan.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(YuanPos[ci], YuanPos[i], delay);
                if (ci == 2)
                {
                    yuan.GetComponent<Image>().color = Color.Lerp(Color.white, YuanDarkColor, delay);
                    yuan.localScale = Vector3.one * Mathf.Lerp(1, YuanSmallScale, delay);
                }
                else if (ci == 2 + dir)
                {
                    yuan.GetComponent<Image>().color = Color.Lerp(YuanDarkColor, Color.white, delay);
                    yuan.localScale = Vector3.one * Mathf.Lerp(YuanSmallScale, 1,  delay);
                }
            }
            yield return null;
        }
        // Balls snap back to their own slots and are relabelled one rank over, so the shift only
        // appears to happen while the labels actually move.
        fn_ResetYuanPosClr(levelRankID, dir);
        fn_SetYuanGroupInfo(levelRankID + dir);
        //播放铜币声音
        MainSound.self.fn_PlayEffectSound(dir > 0 ? MainSound.self.Sound_Sharp : MainSound.self.Sound_Weaken);
        StartCoroutine(FlashText(dir));
        // A rise plays the level flash twice, 0.15 s apart; a fall plays it once.
        if (dir > 0)    //升级时铜币增两次
        {
            yield return new WaitForSeconds(0.15f);
            StartCoroutine(FlashText(dir));
        }
    }

    IEnumerator FlashText(int dir)
    {
        Transform yuanCenter = Rank5Icon_Group.GetChild(2);
        // Copies the centre ball's level text with Outline and Shadow turned off, so that only the
        // fading copy changes.
        RectTransform flashText = Instantiate(yuanCenter.FindChild("Text_Level"), yuanCenter) as RectTransform;
        TitleFlashList.Add(flashText);
        Color clr = flashText.GetComponent<Text>().color;
        flashText.GetComponent<Outline>().enabled = false;
        flashText.GetComponent<Shadow>().enabled = false;
        float delay = 0;
        while (flashText && delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 3);
            // Alpha fades from 1 to 0 over about 0.33 s. The scale grows from 1 to 4 on a rise and
            // shrinks from 4 to 1 otherwise.
            flashText.localScale = Vector3.one * (1 + Mathf.Pow((dir>0)?delay:1-delay, 0.8f) * 3);
            clr.a = Mathf.Pow(1 - delay, 0.8f);
            flashText.GetComponent<Text>().color = clr;
            yield return null;
        }
        TitleFlashList.Remove(flashText);
        Destroy(flashText.gameObject);
    }

    //等级球
    public void fn_SetYuanGroupInfo(int levelRankID)
    {
        for (int i = 0; i < Rank5Icon_Group.childCount; i++)
        {
            Transform curYuan = Rank5Icon_Group.GetChild(i);
            Text Text_TitleStr = curYuan.FindChild("Text_TitleStr").GetComponent<Text>();
            Text Text_LevelStr = curYuan.FindChild("Text_Level").GetComponent<Text>();
            JsonData rankData = JSonLoader.self.RankLevel;
            // Child i shows rank levelRankID + i - 2, with a lower limit of 1; for example,
            // levelRankID 2 gives 1, 1, 2, 3, 4.
            int showRankID = levelRankID + i - 2;
            if (showRankID < 1) showRankID = 1;
            // An ID missing from the RankLevel table looks up its title under the key equal to the
            // table's entry count. The level number still comes from fn_GetTitleNum_QY with the
            // unmatched ID.
            string levelStr = ((rankData.Contains(showRankID.ToString())) ? showRankID : rankData.Count).ToString();
            int showTitleNum = UI.inst.player().fn_GetTitleNum_QY(showRankID);
            Text_LevelStr.text = showTitleNum.ToString();

            UI.fn_SetTextKey(Text_TitleStr.transform, rankData[levelStr]["title"].ToString());
            // IDs up to 16 use the first bottom sprite and higher IDs use the second.
            curYuan.GetComponent<Image>().sprite = Rank_Bottoms[(showRankID <= 16) ? 0 : 1];
        }
    }

    #endregion

    #region//-------------------------增减分和UI显示公共方法--------------------

    void fn_ShowAddScore(int addScore)   //显示进度条差额  Text_AddScore
    {
        Debug.Log("--fn_ShowAddScore--  OldScore:"+OldScore+"  NewScore:"+NewScore);
        // A zero change or a missing panel shows nothing. A gain uses the combo-win key when
        // ComboWin is above 1, and a loss uses the lose key.
        if (Panel_AddScore == null || addScore == 0) return;
        string statusKey = string.Empty;
        if (addScore > 0)
        {
            statusKey = (ComboWin > 1) ? "IDS_MATCH_ConWin" : "IDS_MATCH_Win";  //ComboWin  连赢数
        }
        else
        {
            statusKey = "IDS_MATCH_Lose";
        }
        // A positive value gets " +" in front, while a negative value already carries its minus
        // sign from ToString. For example, 35 gives " +35" and -20 gives " -20".
        string addStr = ((addScore > 0) ? " +" : ((addScore == 0) ? " -" : " ") ) + addScore;  //符号
        Panel_AddScore.GetChild(0).GetComponent<LocalizationText>().fn_SetExtText(statusKey, addStr, string.Empty, string.Empty, string.Empty);
        StartCoroutine(IE_ShowAddScore());
    }

    void fn_Show1V1AddCopper()   //1V1显示增减铜币
    {
        // The amount comes from the player's fn_GetResetCopperAward1V1 each time, and the extra
        // award-copper key is passed so that the label names copper.
        int addCopper = UI.inst.player().fn_GetResetCopperAward1V1();
        if (Panel_AddScore == null || addCopper == 0) return;
        Debug.Log("--fn_Show1V1AddCopper--  AddCopper:"+ addCopper);
        string statusKey = (addCopper > 0) ? "IDS_MATCH_Win" : "IDS_MATCH_Lose";
        string addStr = ((addCopper > 0) ? " +" : ((addCopper == 0) ? " -" : " ")) + addCopper;  //符号
        Panel_AddScore.GetChild(0).GetComponent<LocalizationText>().fn_SetExtText(statusKey, addStr, "IDS_MATCH_AwardCopper", string.Empty, string.Empty);
        StartCoroutine(IE_ShowAddScore());
    }

    IEnumerator IE_ShowAddScore()     //增减分展示
    {
        // The panel fades in while rising from y 220 to 310 over 0.5 s, holds for 1.5 s, then
        // fades out while rising to 460 over 0.5 s and is hidden, about 2.5 s in all.
        CanvasGroup cg = Panel_AddScore.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        Panel_AddScore.anchoredPosition = new Vector2(0, 220);
        Panel_AddScore.gameObject.SetActive(true);
        Panel_AddScore.gameObject.SetActive(true);
        float delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = delay;
            Panel_AddScore.anchoredPosition = new Vector2(0, Mathf.Lerp(220, 310, delay));
            yield return null;
        }
        yield return new WaitForSeconds(1.5f);
        delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = 1 - delay;
            Panel_AddScore.anchoredPosition = new Vector2(0, Mathf.Lerp(310, 460, delay));
            yield return null;
        }
        Panel_AddScore.gameObject.SetActive(false);
    }

    /// <summary>
    /// maxValue is set before value because Slider clamps value to the current maximum. The text
    /// truncates the score, so 37.6 with max 100 shows "37/100".
    /// </summary>
    void fn_ResetSlider(Slider sliderBar, float oldScore, float max, Text Text_Num = null)   //服务器传来的数必须直接在重置时强行赋值
    {
        //重置分值
        sliderBar.maxValue = max;
        sliderBar.value = oldScore;
        if (Text_Num)
            Text_Num.text = (int)oldScore + "/" + max;  //只能重置变成这样
    }

    IEnumerator IE_BarNumShow(Slider sliderBar, float oldScore, float newValue, int max, Text Text_Num = null)     //分值滚动展示
    {
        // The score moves 10 points per second, so 80 to 100 takes 2 s. MoveTowards lands exactly
        // on newValue, which ends the loop.
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 10);
            sliderBar.value = oldScore;
            if (Text_Num)
                Text_Num.text = (int)oldScore + "/" + max;
            yield return null;
        }
    }

    IEnumerator IE_NumShow(float oldScore, float newValue,Text Text_Num)     //分值滚动展示
    {
        // Same 10-per-second roll as IE_BarNumShow, but only the integer text is updated and no
        // slider.
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 10);
            Text_Num.text = ((int)oldScore).ToString();
            yield return null;
        }
    }

    #endregion
}
