/*
 * Drives the top-level menu screen: it swaps full-screen pages and overlay panels, sets the header
 * bar and background for each page, and plays that page's music. Navigation rests on shared state.
 * CurFrame and CurScene hold the full page, BackScene holds the page before it, CurFrame_FS and
 * BackFrame_FS hold overlays, and WinOrFull records whether a full page or an overlay is in front.
 * Every page change goes through fn_SwitchUIScene, then fn_SwitchUIScene_Sub, and fn_GoBack
 * reverses it. That path re-runs fn_StartNewGuide, which reads the player's guide step and the
 * open panels to place a pulsing highlight, a moving hand and a tip. Queued coin and gold changes,
 * the one-at-a-time tips popup, a delayed battle-watch request and black fades run as coroutines.
 */
using KBEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using GameObject = UnityEngine.GameObject;

public class UI_ShowMode : MonoBehaviour
{


    /// <summary>
    /// The hand starts each cycle at 1.3 scale and shrinks toward 1 at 2 units per second, so each
    /// shrink or grow takes about 0.15 s.
    /// </summary>
    private const float HandMaxSize = 1.3f;
    private const float HandZoomMulti = 2f;
    private const float StayTime = 0.15f;

    public enum SwitchedScene
    {
        C_Court,
        D_Home,
        G_Shop,
        J_Match,
        P_KeXiangJu,
        M_Map,
        A_MainCity,
        B_HeroSetting,
        E_Guide,
        F_Friends,
        H_Encounter,
        I_Contend,
        K_HeroInfo,
        L_SoldierInfo,
        N_PlayerInfo,
        E_GuideMode,

        I2_Contend_GJ,
        O_Setting,
        Q_EquipInfo,

        T_Tutorial,
        M_Illusory,
        NONE
    }

    public enum Info_Mode
    {
        OFF,
        STANDARD,
        DECORATE,

        DECORATE_MONEY,
        STANDARD_CENTER_NOTMONEY,
        DECORATE_HERO_MONEY,
    }

    public enum BG_Mode
    {
        OFF,
        FULL,
        SMALL,
        SMALLMIDDLE
    }

    #region 钱币变动
    /// <summary>
    /// Coin and gold icons found under IF_MoneyInfo. Their first child holds the amount text, and
    /// animated copies are parented to CopyParent.
    /// </summary>
    RectTransform Rect_Copper;
    RectTransform Rect_Gold;
    RectTransform CopyParent;

    //钱币改变列表
    List<List<int>> AddCopperSequence = new List<List<int>>();//参数为 + - 变化值，变化后的值
    List<List<int>> AddGoldSequence = new List<List<int>>(); //参数为 + - 变化值，变化后的值

    /// <summary>
    /// True while a show coroutine is draining its queue. New changes then only enqueue, so no
    /// second coroutine starts.
    /// </summary>
    bool isLoop_Copper = false;
    bool isLoop_Gold = false;
    #endregion
    //新手引导
    public GameObject GuideFrame;
    public RectTransform Guide_Center;
    public RectTransform Guide_Center2;
    public RectTransform TextFrame_Tips;
    public RectTransform Image_Up;
    public GameObject TextFrame_Ask;
    public GameObject TextFrame_AskOk;

    /// <summary>
    /// The running hand animation, kept so fn_StopHandMotion can stop exactly this coroutine before
    /// a new one starts.
    /// </summary>
    IEnumerator curHandIEnumerator = null;
    public RectTransform HandRect;

    /// <summary>
    /// Indexed by Country minus 1 in fn_SetPlayerInfoUI. With seven entries, countries 1 to 7 map
    /// to slots 0 to 6.
    /// </summary>
    public Sprite[] CountryTextImages = new Sprite[7];
    public Sprite[] OfficialTextImages = new Sprite[6];

    Image Icon_Guo, Icon_JieJi;
    Text Text_Num_ShengWang, Text_Num_Cheng, Text_PlayerName;



    /// <summary>
    /// Set while a tip is being prepared, so repeated calls to fn_WaitOpenTipsSequence do not start
    /// overlapping coroutines.
    /// </summary>
    bool isOpenTips = false;
    int WatchModeID = 0; //1：群英赛战报观战 2：好友切磋观战
    ulong WatchBattlePID = 0;

    #region 引用

    /// <summary>
    /// Set in Awake and used by other scripts to reach the single instance.
    /// </summary>
    public static UI_ShowMode self = null;

    /// <summary>
    /// Background sprites indexed by the BG_Id given to fn_SetBGShow. The SMALLMIDDLE mode also
    /// reads slots 8 and 9 for the middle line.
    /// </summary>
    public Sprite[] BGPic = new Sprite[10];

    [Header("Top Info")]
    public GameObject IF_Parent;
    public GameObject IF_HeroSetting;
    public GameObject IF_PlayerInfo;
    public GameObject IF_MoneyInfo;
    public GameObject IF_CornerLeft;
    public GameObject IF_UINameInfo;
    public GameObject IF_CornerRight;

    [Header("Back Ground")]
    public GameObject BG_Parent;
    public GameObject BG_TopBar;
    public GameObject BG_SideLine;
    public GameObject BG_MiddelLine;
    public GameObject BG_Full;

    [Header("Transform Object")]
    public GameObject A_MainCity;
    public GameObject B_HeroSetting;
    public GameObject C_Court;
    public GameObject D_Home;
    public GameObject E_Guide;
    public GameObject F_Friends;
    public GameObject G_Shop;
    public GameObject H_Encounter;
    public GameObject I_Contend;
    public GameObject J_Match;
    public GameObject K_HeroData;
    public GameObject L_SoldierData;
    public GameObject N_PlayerData;
    public GameObject Q_EquipData;
    public GameObject P_KeXiangJu;

    public GameObject O_Setting;

    public GameObject M_Map;
    public GameObject Panel_RandomMap;
    public GameObject Panel_Pve;
    public GameObject Black_EntryIllusory;//野外入口直接跳入幻境
    public GameObject Black_Ability;
    public GameObject Panel_SelectCountry;
    public GameObject Panel_PoetrysScroll;
    public GameObject Black_WaitWatch;

    #region  Bottom Panel
    [Header("BottomPanel")]
    public GameObject BottomPanel = null; //底部面板
    public GameObject BT_MainButtonShow = null;
    public GameObject BT_GoBack = null;
    public GameObject BT_Friend = null;
    public GameObject BT_BattleList = null;
    public GameObject Panel_GoBack_Tut;
    #endregion  Bottom Panel


    #endregion

    [Header("Etc")]
    public Drag_City CityScript = null;
    public CanvasGroup UI_BlackFade;
    public MainSound SoundScript;
    public ZJ_ShareScript ZJ_Script;
    public TransCopper TransCopperScript;
    public GameObject Frame_Buy = null;

    SendTalks_Friend FriendTalk_Script;

    #region Soldier View
    [Header("SoldierView")]
    public GameObject ViewCamera;
    public GameObject SoldierHierarchy;
    public UI_TouchSoldierAnim TouchScript;
    #endregion

    private UI_Manager UIManager;



    #region 画面显示类型
    #endregion
    [Header("ViewFrameShow")]
    public GameObject CurFrame = null; //当前界面 使用动态显示；
    /// <summary>
    /// The overlay panel currently shown over CurFrame, or null. The overlay scenes open it without
    /// changing CurScene.
    /// </summary>
    public GameObject CurFrame_FS = null;
    public GameObject BackFrame_FS = null; //从其他面板打开的击溃面板，关闭后返回上级显示；比如从切磋窗口打开个人信息；

    /// <summary>
    /// 当前画面
    /// </summary>
    public SwitchedScene CurScene;  //小心，请非常清楚引导行为后画面的变化问题；

    /// <summary>
    /// The page shown before CurScene. It is updated only when switching to a different full page,
    /// and fn_GoBack uses it to leave B_HeroSetting.
    /// </summary>
    private SwitchedScene BackScene = SwitchedScene.NONE; //引导行为必须使用
    private SwitchedScene BackScene_Guide = SwitchedScene.NONE;

    private bool isGuideMode = false; //临时查看引导模式；

    #region 光明符窗口
    /// <summary>
    /// True while a full page is in front, false while an overlay is in front. fn_GoBack branches
    /// on it to decide between page navigation and closing the overlay.
    /// </summary>
    private bool WinOrFull = true; //Slect画面会使用这个参数； 返回时应对参数；
    /// <summary>
    /// Updated in Update to the time of each new primary press made with at most one touch.
    /// </summary>
    public float ClickTolerance_Time;



    #endregion

    /// <summary>
    /// Must run after IF_MoneyInfo is assigned, because the child paths are resolved here. The
    /// counters then start from the player's current copper and gold.
    /// </summary>
    private void fn_InitMoneyUI()
    {
        Avatar curPlayer = UI.inst.player();

        Rect_Copper = IF_MoneyInfo.transform.FindChild("I_Bottom_Copper/Icon_Copper").GetComponent<RectTransform>();
        Rect_Gold = IF_MoneyInfo.transform.FindChild("I_Bottom_Gold/Icon_Gold").GetComponent<RectTransform>();

        CopyParent = IF_MoneyInfo.transform.FindChild("I_CopyParent").GetComponent<RectTransform>();

        if (UI.inst)
        {
            fn_SetCopper(curPlayer.Copper);
            fn_SetGold(curPlayer.Gold);
        }
    }

    /// <summary>
    /// Writes straight into the text child of the copper icon, with no animation.
    /// </summary>
    public void fn_SetCopper(int Copper)
    {
        Rect_Copper.GetChild(0).GetComponent<Text>().text = Copper.ToString();
    }
    public void fn_SetGold(int Gold)
    {
        Rect_Gold.GetChild(0).GetComponent<Text>().text = Gold.ToString();
    }
    /// <summary>
    /// 动态改变UI钱币
    /// </summary>
    /// <param name="addCopper"> addCopper </param>
    /// <param name="Copper"> Copper </param>
    public void fn_ChangeCopper(int addCopper, int Copper)
    {
        Debug.Log("改变UI钱币：" + addCopper + "  player():" + UI.inst.player());
        if (UI.inst.player() == null)
        {
            return;
        }

        List<List<int>>SeqList = AddCopperSequence;
        List<int> curSeqDatas = new List<int>();
        curSeqDatas.Add(addCopper);
        curSeqDatas.Add(Copper);
        SeqList.Add(curSeqDatas);

        if (!isLoop_Copper)
        {
            // Started only when no loop is running. A running loop re-checks the queue count each
            // pass, so entries added meanwhile are still shown.
            StartCoroutine(IE_StartLoopShow_Copper());
        }
    }


    /// <summary>
    /// 动态改变UI钱币 - 金版
    /// </summary>
    public void fn_ChangeGold(int addGold, int Gold)
    {
        Debug.Log("改变UI金版：" + addGold + "  player():" + UI.inst.player());
        if (UI.inst.player() == null)
        {
            return;
        }

        List<List<int>> SeqList = AddGoldSequence;
        List<int> curSeqDatas = new List<int>();
        curSeqDatas.Add(addGold);
        curSeqDatas.Add(Gold);
        SeqList.Add(curSeqDatas);

        if (!isLoop_Gold)
        {
            StartCoroutine(IE_StartLoopShow_Gold());
        }
    }



    /// <summary>
    /// 循环执行钱币改变
    /// </summary>
    /// <returns></returns>
    IEnumerator IE_StartLoopShow_Copper()
    {
        isLoop_Copper = true;

        while (AddCopperSequence.Count > 0)
        {
            List<int> CurSeqCopper = AddCopperSequence[0];
            // Type 0 selects copper in IE_MoveIcon. Each entry runs as its own coroutine, so one
            // slow animation does not hold up the queue.
            StartCoroutine(IE_MoveIcon(0, CurSeqCopper[0], CurSeqCopper[1]));
            AddCopperSequence.RemoveAt(0);
            yield return new WaitForSeconds(0.5f);
        }
        if (UI.inst.player() != null)
        {
            fn_SetCopper(UI.inst.player().Copper);
        }
        isLoop_Copper = false;
    }

    /// <summary>
    /// Gold version of the copper loop. IE_MoveIcon receives type 1, and the label ends on the
    /// player's live gold value.
    /// </summary>
    IEnumerator IE_StartLoopShow_Gold()
    {
        isLoop_Gold = true;

        while (AddGoldSequence.Count > 0)
        {
            List<int> CurSeqGold = AddGoldSequence[0];            
            StartCoroutine(IE_MoveIcon(1, CurSeqGold[0], CurSeqGold[1]));
            AddGoldSequence.RemoveAt(0);
            yield return new WaitForSeconds(0.5f);
        }
        if (UI.inst.player() != null)
        {
            fn_SetGold(UI.inst.player().Gold);
        }
        isLoop_Gold = false;
    }



    /// <summary>
    /// 钱币增加过程动画效果
    /// </summary>
    IEnumerator IE_MoveIcon(int isCopper_Gold, int AddNum, int LastNum)
    {
        if (isCopper_Gold == 0)
        {
            if (AddNum > 0)
            {
                yield return StartCoroutine(IE_MoveShow(Rect_Copper, AddNum));
            }
            fn_SetCopper(LastNum);
        }
        else
        {
            if (AddNum > 0)
            {
                yield return StartCoroutine(IE_MoveShow(Rect_Gold, AddNum));
            }
            fn_SetGold(LastNum);
        }
    }


    /// <summary>
    /// 钱币改变的动态效果
    /// </summary>
    IEnumerator IE_MoveShow(RectTransform refRect, int AddNum)
    {
        RectTransform NewRect = Instantiate(refRect);
        NewRect.SetParent(CopyParent);
        NewRect.localScale = Vector3.one * 0.8f;
        NewRect.GetChild(0).GetComponent<Text>().text = AddNum.ToString();
        NewRect.localPosition = refRect.localPosition;

        // Positive change: the target is the icon's own spot and the start is moved 100 down.
        // Otherwise the start stays put and the target is 100 down.
        Vector2 destPos = NewRect.anchoredPosition + (AddNum > 0 ? Vector2.zero : -new Vector2(0, 100));
        NewRect.anchoredPosition += AddNum > 0 ?- new Vector2(0, 100): Vector2.zero;

        // MoveTowards lands exactly on destPos, so this exact comparison ends the loop.
        while (NewRect.anchoredPosition != destPos)
        {
            NewRect.anchoredPosition = Vector2.MoveTowards(NewRect.anchoredPosition, destPos, Time.deltaTime * 200);
            yield return null;
        }
        Destroy(NewRect.gameObject);
    }

    #region 新手引导
    /// <summary>
    /// Shows one guide hint for the player's current guide step, or returns once the guide is
    /// finished. Each call first clears any earlier hint. It then picks a highlight spot and a
    /// localized tip from CurScene and from whichever panels are open, so it has to be called again
    /// after each page switch or panel change. Page switches to the main city, home, hero setting,
    /// shop and match pages do this.
    /// </summary>
    public void fn_StartNewGuide()
    {
        Avatar curPlayer = UI.inst.player();
        if (curPlayer.isDoneNewGuide())
        {
            return;
        }

        fn_CloseAllGuidePanels();
        Debug.Log("fn_StartNewGuide:" + CurScene);

        switch (curPlayer.guide)
        {
            case 0://1,国家选择
                curPlayer.isNeedChooseState = true;

                if (curPlayer.isNeedChooseState)
                {
                    Debug.Log("----------需要选择国家：这里是临时修改变量----------");
                    // Random.Range with integers excludes the upper bound, so this asks for a
                    // state ID from 1 to 7.
                    curPlayer.reqChooseState(UnityEngine.Random.Range(1, 8));
                }
                break;
            case 1://2, 内务
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                Debug.Log("进入内务:" + CurScene);

                if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(-250, -20), new Vector2(200, 200));
                    fn_SetGuideTips(new Vector2(0, -300), "IDS_GUIDE_1GoHome");
                }
                else if (CurScene == SwitchedScene.D_Home)
                {
                    fn_SetClickPoint(new Vector2(-220, 24), new Vector2(130, 130));
                    fn_SetGuideTips(new Vector2(0, -260), "IDS_GUIDE_1FindHero");
                }

                break;
            case 2://3, 招募武将
                // With no entries in List_Hero_Still, this step sets tutorial ID 100, switches to
                // the first hero in List_Hero if there is one, and shows no hint.
                if (curPlayer.List_Hero_Still.Count == 0)
                {
                    curPlayer.reqSetTutorialID(100);
                    if (curPlayer.List_Hero.Count > 0)
                    {
                        curPlayer.reqChangeHero(curPlayer.List_Hero[0]["HeroID"]);
                    }

                    return; //由于功能修改： 玩家只需要保留两个武将；故较老的存档需要；
                }

                Debug.Log("在内务招募主将:" + CurScene);

                if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(-250, -20), new Vector2(200, 200));
                    fn_SetGuideTips(new Vector2(0, -260), "IDS_GUIDE_1FindHero");
                }
                else if (CurScene == SwitchedScene.D_Home)
                {//横竖都一样；
                    MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                    // On the home page, the hint depends on whether the last search result panel
                    // is showing: if so the player is pointed at it, otherwise at the way into
                    // hero setting.
                    if (Finding.self.LastResult.activeSelf)
                    {
                        fn_SetClickPoint(new Vector2(-120, -500), new Vector2(158, 58));
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                        fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                    }
                }
                else if (CurScene == SwitchedScene.B_HeroSetting)
                {//横竖都一样；
                    if (!Frame_Buy.activeSelf)
                    {
                        fn_SetClickPoint(new Vector2(275f, -306), new Vector2(120, 50)); //这个容易点空
                        fn_SetGuideTips(new Vector2(0, 40), "IDS_GUIDE_2RecruitHero");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-110, -136f), new Vector2(140, 50));
                    }
                }

                break;
            case 3://4,配置武将
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("配置主将:" + CurScene);

                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    // Two positions give two highlights, and the hand slides from the first to the
                    // second, which demonstrates a drag between them.
                    fn_SetClickPoint(new Vector2(-238, 332), new Vector2(170, 170), new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 30), "IDS_GUIDE_3SetHero");
                }
                break;
            case 4://5,装备技能 第一个技能
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else if (Black_Ability.activeSelf != true)
                {
                    fn_SetClickPoint(new Vector2(164f, 361f), new Vector2(60, 60));
                    fn_SetGuideTips(new Vector2(0, 70), "IDS_GUIDE_4aOpenAbility");
                }
                else if (HeroAbility.self.Black_AddAbility.activeSelf != true)
                {
                    fn_SetClickPoint(new Vector2(0, 142f), new Vector2(110, 110));
                    fn_SetGuideTips(new Vector2(0, -230), "IDS_GUIDE_4bClickAbility");
                }
                else
                {
                    fn_SetClickPoint(new Vector2(-106f, -94f), new Vector2(158, 66));
                }
                break;
            case 5://6,装备技能 第二个技能
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);

                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else if (Black_Ability.activeSelf != true)
                {
                    fn_SetClickPoint(new Vector2(164f, 361f), new Vector2(60, 60));
                    fn_SetGuideTips(new Vector2(0, 70), "IDS_GUIDE_4aOpenAbility");
                }
                else if (HeroAbility.self.Black_AddAbility.activeSelf != true)
                {
                    fn_SetClickPoint(new Vector2(-275, 325f), new Vector2(110, 110));
                    fn_SetGuideTips(new Vector2(0, 94), "IDS_GUIDE_5ClickAbility2");
                }
                else
                {
                    fn_SetClickPoint(new Vector2(-106f, -94f), new Vector2(158, 66));
                }

                break;
            case 6://7,装备兵种 先删除剑兵
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("配置兵种，先卸下剑兵:" + CurScene);

                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else if (Black_Ability.activeSelf)
                {
                    fn_SetClickPoint(new Vector2(-300f, -610), new Vector2(130, 60));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                }
                else if (HeroConfig.self.ExtendListIsOpen != true)
                {
                    fn_SetClickPoint(new Vector2(30, 286), new Vector2(320, 64));
                    fn_SetGuideTips(new Vector2(0, -50), "IDS_GUIDE_6aOpenSoldier");
                }
                else
                {
                    // A zero second size hides the second highlight, but the hand still slides
                    // from (-5, 186) to (0, 20). That shows a drag away from the slot with no
                    // target frame.
                    fn_SetClickPoint(new Vector2(-5, 186), new Vector2(96, 96), new Vector2(0, 20), new Vector2(0, 0));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_6bRemoveSoldier");
                }
                break;
            case 7://8, 装备兵种，增加骑兵
                // Without soldier 7 this step is skipped: tutorial ID 8 is requested and the guide
                // is run again for whatever step the player now has.
                if (!curPlayer.fn_HasSoldier(7))
                {
                    curPlayer.reqSetTutorialID(8);
                    self.fn_StartNewGuide();
                    return;
                }

                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("配置兵种，增加骑兵:" + CurScene);

                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else if (HeroConfig.self.ExtendListIsOpen != true)
                {
                    fn_SetClickPoint(new Vector2(30, 286), new Vector2(320, 64));
                    fn_SetGuideTips(new Vector2(0, 30), "IDS_GUIDE_6aOpenSoldier");
                }
                else
                {
                    fn_SetClickPoint(new Vector2(-276, -440), new Vector2(96, 96), new Vector2(-5, 186), new Vector2(96, 96));
                    fn_SetGuideTips(new Vector2(0, 410), "IDS_GUIDE_7SetQiSoldier");
                }
                break;
            case 8: // 9:引导到商店并购买保鸾符
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("引导到商店并购买:" + CurScene);

                if (CurScene == SwitchedScene.B_HeroSetting ||CurScene==SwitchedScene.D_Home)
                {
                    fn_SetClickPoint(new Vector2(-300, -610), new Vector2(130, 60));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                }
                else if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(80, -150), new Vector2(200, 200));
                    fn_SetGuideTips(new Vector2(0, 220), "IDS_GUIDE_8aClickShop");
                }
                else if (CurScene == SwitchedScene.G_Shop)
                {
                    if (!Frame_Buy.activeSelf)
                    {
                        fn_SetClickPoint(new Vector2(275f, -291), new Vector2(120, 46)); //这个容易点空
                        fn_SetGuideTips(new Vector2(0, 50), "IDS_GUIDE_8bBuyEquip");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-110, -136f), new Vector2(140, 50));
                    }
                }

                break;
            case 9: //10：装备保鸾符、镇妖侍；

                // Without equip 31 this step is skipped the same way, by requesting tutorial ID 10
                // and re-running the guide.
                if (!curPlayer.fn_HasEquip(31))
                {
                    curPlayer.reqSetTutorialID(10);
                    self.fn_StartNewGuide();
                    return;
                } 

                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("配置宝物:" + CurScene);


                if (CurScene != SwitchedScene.B_HeroSetting)
                {
                    fn_SetClickPoint(new Vector2(-300, 580), new Vector2(120, 120));
                    fn_SetGuideTips(new Vector2(0, 165), "IDS_GUIDE_EnterSet");
                }
                else
                {
                    Debug.Log("ExtendListIsOpen:"+ HeroConfig.self.ExtendListIsOpen);
                    if (HeroConfig.self.ExtendListIsOpen != true)
                    {
                        fn_SetClickPoint(new Vector2(276f, 324), new Vector2(96, 96));
                        fn_SetGuideTips(new Vector2(0, -50), "IDS_GUIDE_9aOpenEquip");
                    }
                    else
                    {
                        fn_SetClickPoint(new Vector2(-272f, 96), new Vector2(96, 96), new Vector2(276f, 324), new Vector2(96, 96));
                        fn_SetGuideTips(new Vector2(0, -150), "IDS_GUIDE_9bSetEquip");
                    }
                }
                break;
            case 10://11,引导到竞技场
                MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Bubble, true);
                Debug.Log("引导到竞技场:" + CurScene);

                if (CurScene == SwitchedScene.B_HeroSetting || CurScene == SwitchedScene.G_Shop)
                {
                    fn_SetClickPoint(new Vector2(-300, -610), new Vector2(130, 60));
                    fn_SetGuideTips(new Vector2(0, -200), "IDS_GUIDE_GoBack");
                }
                else if (CurScene == SwitchedScene.A_MainCity)
                {
                    fn_SetClickPoint(new Vector2(-205, 358), new Vector2(200, 180));
                    fn_SetGuideTips(new Vector2(0, 50), "IDS_GUIDE_10aOpenMatch");
                }
                else if (CurScene == SwitchedScene.J_Match)
                {
                    fn_SetClickPoint(new Vector2(0, -486), new Vector2(240, 72));
                    fn_SetGuideTips(new Vector2(0, -120), "IDS_GUIDE_10bStartMatch");
                }
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// 主角选择国家 1=魏 2=蜀 3=吴 4=群（袁绍） 5=群（袁术） 6=群（董卓） 7=群（孙权）
    /// </summary>
    public void Click_AskSelectState()
    {
        TextFrame_Ask.SetActive(false);
        Z_SelectCountry.self.fn_OpenSelectedCountry();
    }
    /// <summary>
    /// Only logs the country ID; it changes no state.
    /// </summary>
    public void fn_OpenFrame_AskOk(int CountryID)
    {
        Debug.Log("fn_OpenFrame_AskOk CountryID:" + CountryID);
    }

    /// <summary>
    /// 设置点击区间的动画
    /// </summary>
    /// <param name="size1"></param>
    private void fn_SetClickPoint(Vector2 pos1, Vector2 size1, Vector2 pos2 = default(Vector2), Vector2 size2 = default(Vector2))
    {
        GuideFrame.SetActive(true);
        Guide_Center.gameObject.SetActive(true);
        Guide_Center.anchoredPosition = pos1;
        Guide_Center.sizeDelta = size1;
        // These coroutines are started by name, and Unity's string StopCoroutine only stops
        // coroutines started by name. The old pulse is stopped this way before a new base size is
        // applied.
        StopCoroutine("IE_GuideFrameZoom1");
        StartCoroutine("IE_GuideFrameZoom1", size1);

        if (size2 != Vector2.zero)
        {
            Guide_Center2.gameObject.SetActive(true);
            Guide_Center2.anchoredPosition = pos2;
            Guide_Center2.sizeDelta = size2;
            StopCoroutine("IE_GuideFrameZoom2");
            StartCoroutine("IE_GuideFrameZoom2", size2);
        }
        else
        {
            Guide_Center2.gameObject.SetActive(false);
        }

        StartCoroutine(IE_HandMotion_Guide(pos1, pos2));
    }
    private IEnumerator IE_GuideFrameZoom1(Vector2 Size)
    {
        while (Guide_Center.gameObject.activeSelf)
        {
            // PingPong(Time.time * 3, 1) runs 0 to 1 and back every 2/3 s, so a 200-wide frame
            // swings between 200 and 220 on each axis.
            Guide_Center.sizeDelta = Size + Vector2.one * Mathf.PingPong(Time.time * 3, 1) * 20;
            yield return null;
        }
    }
    private IEnumerator IE_GuideFrameZoom2(Vector2 Size)
    {
        while (Guide_Center2.gameObject.activeSelf)
        {
            Guide_Center2.sizeDelta = Size + Vector2.one * Mathf.PingPong(Time.time * 3, 1) * 20;
            // Stretches Image_Up to fill the vertical gap between the bottom of the second frame
            // and the top of the first.
            Image_Up.sizeDelta = new Vector2(Image_Up.sizeDelta.x, Guide_Center2.offsetMin.y - Guide_Center.offsetMax.y);
            yield return null;
        }
    }
    /// <summary>
    /// The tip text comes from Localization by key, and pos places the tip box in anchored UI
    /// coordinates.
    /// </summary>
    private void fn_SetGuideTips(Vector2 pos, string content)
    {
        TextFrame_Tips.gameObject.SetActive(true);
        TextFrame_Tips.anchoredPosition = pos;
        TextFrame_Tips.Find("Text_Content").GetComponent<Text>().text = Localization.Get(content);
    }


    /// <summary>
    /// 异常后也保证关闭
    /// </summary>
    public void fn_CloseAllGuidePanels()
    {
        if (UI.inst.player().isDoneNewGuide())
        {
            return;
        }

        TextFrame_Tips.gameObject.SetActive(false);
        TextFrame_AskOk.SetActive(false);
        foreach (Transform TF in GuideFrame.transform)
        {
            TF.gameObject.SetActive(false);
        }
        GuideFrame.SetActive(false);
        fn_StopHandMotion();
    }


    /// <summary>
    /// 设置界面所有滚动列表的拖拽开启/禁止效果
    /// </summary>
    public void fn_EnableAllScrolls(bool enable)
    {
        Hero_SetParament.self.fn_SetScrollEnabled(enable);
        Soldier_SetParament.self.fn_SetScrollEnabled(enable);
        Equip_SetParament.self.fn_SetScrollEnabled(enable);
        Eq_SetParament.self.fn_SetScrollEnabled(enable);
    }


    /// <summary>
    /// 手指划动动画
    /// </summary>
    /// <param name="StartPos"></param>
    /// <param name="EndPos"></param>
    /// <returns></returns>
    public IEnumerator IE_HandMotion_Guide(Vector2 StartPos, Vector2 EndPos)
    {
        fn_StopHandMotion();
        if (EndPos == Vector2.zero)
        {
            EndPos = StartPos;
        }
        curHandIEnumerator = IE_HandMotion(StartPos, EndPos);
        yield return StartCoroutine(curHandIEnumerator);
    }


    /// <summary>
    /// 停止手指划屏动画
    /// </summary>
    public void fn_StopHandMotion()
    {
        if (curHandIEnumerator == null)
            return;

        StopCoroutine(curHandIEnumerator);
        HandRect.gameObject.SetActive(false);
    }
    /// <summary>
    /// Loops until stopped. Each pass waits 1 s, shows the hand at StartPos, shrinks it from 1.3 to
    /// 1, pauses 0.15 s, and slides it to EndPos unless this is a tap. It then pauses 0.15 s, grows
    /// it back to 1.3, hides it and waits 1 s. The shrink and grow scales and the slide speed of
    /// 1100 units per second are multiplied by the canvas scale factor.
    /// </summary>
    public IEnumerator IE_HandMotion(Vector2 StartPos, Vector2 EndPos)
    {
        bool Click_Drag = (StartPos == EndPos);

        // Looks up the Canvas object by name once per animation start. The factor keeps hand size
        // and speed consistent with the canvas scaling.
        float scale = GameObject.Find("Canvas").GetComponent<CanvasScaler>().scaleFactor; //搜索场景读取引用；

        while (true)
        {
            yield return new WaitForSeconds(1);

            HandRect.anchoredPosition = StartPos;
            HandRect.gameObject.SetActive(true);
            HandRect.localScale = Vector3.one * HandMaxSize;

            float curSize = HandMaxSize;

            while (curSize > 1f)
            {
                //收缩
                curSize = Mathf.MoveTowards(curSize, 1f, Time.deltaTime * HandZoomMulti);
                HandRect.localScale = Vector3.one * curSize * scale;
                yield return null;
            }

            yield return new WaitForSeconds(StayTime);

            if (!Click_Drag)
            {
                // The 0.01 threshold ends the slide, since MoveTowards converges exactly onto
                // EndPos.
                while (Vector2.Distance(HandRect.anchoredPosition, EndPos) > 0.01f)
                {
                    Vector2 pos = Vector2.MoveTowards(HandRect.anchoredPosition, EndPos, Time.deltaTime * 550 * HandZoomMulti * scale);
                    HandRect.anchoredPosition = pos;
                    yield return null;
                }
            }

            yield return new WaitForSeconds(StayTime);

            while (curSize < HandMaxSize)
            {
                //变大
                curSize = Mathf.MoveTowards(curSize, HandMaxSize, Time.deltaTime * HandZoomMulti);
                HandRect.localScale = Vector3.one * curSize * scale;
                yield return null;
            }
            HandRect.gameObject.SetActive(false);
            yield return new WaitForSeconds(1);
        }
    }
    #endregion

    #region 玩家信息UI
    /// <summary>
    /// Resolves the header widgets by child path and fills them from the current player. Country 0
    /// or 1 both use sprite 0, because the index is clamped at zero. Official indexes
    /// OfficialTextImages directly, so it has to stay within 0 to 5.
    /// </summary>
    public void fn_SetPlayerInfoUI()
    {
        Avatar curPlayer = UI.inst.player();

        Icon_Guo = IF_PlayerInfo.transform.FindChild("Icon_Guo").GetComponent<Image>();
        Icon_JieJi = IF_PlayerInfo.transform.FindChild("Icon_JieJi").GetComponent<Image>();
        Text_Num_ShengWang = IF_PlayerInfo.transform.FindChild("Icon_Two/Text_Num_ShengWang").GetComponent<Text>();
        Text_Num_Cheng = IF_PlayerInfo.transform.FindChild("Icon_Two/Text_Num_Cheng").GetComponent<Text>();
        Text_PlayerName = IF_PlayerInfo.transform.FindChild("Text_PlayerName").GetComponent<Text>();
        if (UI.inst)
        {
            int imgID = curPlayer.Country - 1;
            if (imgID < 0)
                imgID = 0;
            Icon_Guo.sprite = CountryTextImages[imgID];
            Icon_JieJi.sprite = OfficialTextImages[curPlayer.Official];
            Text_Num_ShengWang.text = curPlayer.Reputation.ToString();
            Text_Num_Cheng.text = curPlayer.CityNum.ToString();
            Text_PlayerName.text = curPlayer.avatarName;
        }
    }

    /// <summary>
    /// Refreshes only the name label. It relies on fn_SetPlayerInfoUI having run first to resolve
    /// Text_PlayerName.
    /// </summary>
    public void fn_ModifPlayerName()
    {
        Avatar curPlayer = UI.inst.player();
        Text_PlayerName.text = curPlayer.avatarName;
    }
    #endregion

    /// <summary>
    /// 开始检查玩家信息列表，并顺序显示
    /// </summary>
    public void fn_WaitOpenTipsSequence(float waitDelay = 0)
    {
        Avatar curPlayer = UI.inst.player();
        Debug.Log("AllTips.Count:" + curPlayer.AllTips.Count);

        if (isOpenTips || curPlayer.AllTips.Count == 0)
            return;

        isOpenTips = true;

        StartCoroutine(IE_WaitOpenTipsSequence(waitDelay));
    }


    /// <summary>
    /// Takes the next tip entry from the player, removes it, and turns its key and ID list into a
    /// popup message. A null key ends the sequence. The DAYQUESTS key opens a court frame instead
    /// of a popup, and only on a day-change login. isOpenTips is cleared on every exit path.
    /// </summary>
    IEnumerator IE_WaitOpenTipsSequence(float waitDelay)
    {
        Avatar curPlayer = UI.inst.player();
        if (waitDelay > 0)
            yield return new WaitForSeconds(waitDelay);
        
        KeyValuePair<string, object> ListObj = curPlayer.fn_GetNextTimeEndTips();
        if (this.transform == null || ListObj.Key == null)
        {
            isOpenTips = false;
            yield break;
        }

        string key = ListObj.Key;
        List<int> listValue = (List<int>)ListObj.Value;
        
        curPlayer.fn_RemoveTimeEndTips(key);
        Debug.Log(key + "  " + listValue.Count);
        if (listValue.Count > 0)
        {
            Debug.Log("ListObj[0]:" + listValue[0]);
        }

        String tipsStr = string.Empty;


        if (key == "MESSAGE")
        {
            tipsStr = "公告信息暂时用Tips代替！ \n" + listValue;
        }else
        if (key == "MATCH_QY")
        {
            tipsStr = "群英赛成绩暂时用Tips代替！";
        }
        else
        if (key == "MATCH_DF")
        {
            tipsStr = "巅峰赛成绩暂时用Tips代替！";
        }
        else
        if (key == "STILLHEROS")
        {
            // The localized template's xxx placeholder is replaced by the joined names of the
            // listed IDs.
            tipsStr = Localization.Get("IDS_POPUP_StillHero").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroSkillList, listValue, "heroName")); 
        }
        else
        if (key == "STILLEQUIPS")
        {
            tipsStr = Localization.Get("IDS_POPUP_StillEquip").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroEquipList, listValue, "equipName")); 
        }
        else
        if (key == "USEEQUIPS")
        {
            tipsStr = Localization.Get("IDS_POPUP_UseEquip").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroEquipList, listValue, "equipName")); 
        }
        else
        if (key == "USESOLDIERS")
        {
            tipsStr = Localization.Get("IDS_POPUP_UseSoldier").Replace("xxx", Sub_GetAllName_Table(JSonLoader.self.HeroSoldierList, listValue, "name"));
        }
        else
        if (key == "DAYQUESTS" && UI.inst.isChangeDay_Login)
        {
            C_CourtMain.self.Click_OpenFrame(2);
        }

        if (tipsStr != string.Empty)
        {
            RandomMap.self.fn_OpenFrame_Tips(tipsStr, null);
        }

        isOpenTips = false;
    }



    /// <summary>
    /// Joins the localized name field of each ID's table row, with a comma after every name. IDs
    /// [3, 5] give "NameA,NameB,", and an empty list gives an empty string.
    /// </summary>
    private string Sub_GetAllName_Table(LitJson.JsonData jsonData, List<int> ListObj,string name)
    { //拼接所有字符串；
        string str = string.Empty;
        foreach (int curInt in ListObj)
        {
            str += Localization.Get(JSonLoader.self.GetTableInfo(jsonData, curInt, name).ToString()) + ",";
        }
        return str;
    }


    public void Click_NextTipsInfo()
    {
        fn_WaitOpenTipsSequence();
    }

    public void Click_OpenHelp_Find()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_HELP_FindTitle", "IDS_HELP_Find");
    }

    public void Click_OpenHelp_LevelUp()
    {
        RandomMap.self.fn_OpenFrame_Help("IDS_HELP_LevelUpTitle", "IDS_HELP_HeroLevelUp");
    }


    //战报 "使用观战"
    public void fn_SetWatchBattlePara(int modeID, ulong pID)
    {
        WatchModeID = modeID;
        WatchBattlePID = pID;
    }

    /// <summary>
    /// Shows the waiting panel and schedules one watch request for 10 seconds later.
    /// Click_CancelWatchBattle cancels it if it has not fired yet.
    /// </summary>
    public void fn_OpenWaitWatch()
    {
        Black_WaitWatch.SetActive(true);
        Invoke("fn_LoopReqWatchBattle", 10);
    }
    /// <summary>
    /// Mode 1 sends the request through SmallMenu, mode 2 sends it for the stored battle ID, and
    /// any other mode sends nothing.
    /// </summary>
    void fn_LoopReqWatchBattle()
    {
        if (WatchModeID == 1)
        {
            SmallMenu.self.Click_reqBattleWatch();
        }
        else if (WatchModeID == 2)
        {
            UI.inst.player().reqBattleWatch(WatchBattlePID); 
        }
    }
    public void Click_CancelWatchBattle()
    {
        Debug.Log("Click_CancelWatchBattle");
        CancelInvoke("fn_LoopReqWatchBattle");
        Black_WaitWatch.SetActive(false);
    }


    void Awake()
    {
        self = this;
        Avatar curPlayer = UI.inst.player();
        Debug.Log("isDoneNewGuide:" + curPlayer.isDoneNewGuide() + "  " + curPlayer.get_tutorialID());
    }


    /// <summary>
    /// Initializes every page script, then the money and header UI, then picks the first page. An
    /// unfinished base level goes to the tutorial if the TutGoBack pref is 0, the guide is
    /// unfinished, or this is the first login on a new day. Otherwise, a just-finished tutorial
    /// shows a story picture. In any other case the scene stored by UI_Manager is restored.
    /// </summary>
    void Start()
    {
        Avatar curPlayer = UI.inst.player();
        UIManager = UI_Manager.self;
        // CurFrame and BackScene must be set before any switch, because fn_SwitchUIScene hides
        // CurFrame first.
        CurFrame = A_MainCity;
        BackScene = SwitchedScene.A_MainCity;

        E_Guide.GetComponent<ZJ_ShareScript>().fn_Init();
        B_HeroSetting.GetComponent<HeroConfig>().fn_Init();
        Black_Ability.GetComponent<HeroAbility>().fn_Init();

        G_Shop.GetComponentInChildren<Eq_SetParament>().fn_SetInitParament();
        Panel_PoetrysScroll.GetComponentInChildren<Poetrys_SetParament>().fn_SetInitParament();
        D_Home.GetComponent<Finding>().fn_Init();
        C_Court.GetComponent<C_CourtMain>().fn_Init();
        J_Match.GetComponent<MatchScript>().fn_Init();
        F_Friends.GetComponent<ChallengeFriend>().fn_Init();
        Panel_SelectCountry.GetComponent<Z_SelectCountry>().fn_Init();
        N_PlayerData.GetComponent<PlayerInfo>().fn_Init();
        FriendTalk_Script = F_Friends.GetComponent<SendTalks_Friend>();
        O_Setting.GetComponent<O_Setting>().fn_Init();
        FriendTalk_Script.fn_Init();
        TransCopperScript.fn_Init();
        Panel_Pve.GetComponent<UI_PVE>().fn_Init();

        //确保主将从本地刷新；不从服务器刷新；
        if (Hero_SetParament.self)
        {
            Hero_SetParament.self.fn_ChangePortraitColor((curPlayer.CurHeroID_Base > 0));
            Hero_SetParament.self.fn_ChangeHero_Show((int)UI.inst.player().getDefinedProperty("heroIDB"), false);
        }

        fn_InitMoneyUI();
        fn_SetPlayerInfoUI();

        CurScene = SwitchedScene.A_MainCity;

        if (!curPlayer.isDoneNewGuide())
        {
            self.fn_EnableAllScrolls(false);
        }



        Debug.Log("CurScene:" + CurScene + "  CurSceneMode:" + UIManager.CurSceneMode + "  isFirstLogin:" + UI.inst.isFirstLogin + "  isDoneBaseLevel:" + curPlayer.isDoneBaseLevel + "  isFirstDoneTut:" + curPlayer.isFirstDoneTut + "  isDoneNewGuide:" + curPlayer.isDoneNewGuide());
        // Example: base level unfinished, TutGoBack pref 1, guide finished, and an ordinary login.
        // No clause holds, so the tutorial is skipped and the later branches run.
        if (!curPlayer.isDoneBaseLevel && ((fn_GetGoBack() == 0) || !curPlayer.isDoneNewGuide() || (UI.inst.isChangeDay_Login && UI.inst.isFirstLogin))) //没有完成教学，需要继续做教学
        {
            UI.inst.isFirstLogin = false;
            fn_SwitchUIScene(SwitchedScene.T_Tutorial);
        }
        else if (curPlayer.isFirstDoneTut)
        {
            curPlayer.isFirstDoneTut = false;
            RandomMap.self.fn_ShowStoryPic(-5);
        }
        else //游戏跳转： 从协议获取 场景跳转uiScene 
        {
            // Copies the scene kept by UI_Manager so the player returns to the page they left, and
            // re-shows it through the normal switch path.
            CurScene = UIManager.CurSceneMode;
            Click_SwitchCurScene();
            Debug.Log("> QuestTipsList:" + curPlayer.List_Quests.Count + "  " + CurScene + "  " + UI.inst.isChangeDay_Login);

            if (OneVsOneMain.self)
            {
                OneVsOneMain.self.Check_CancelSelfChallengeList();
            }

            curPlayer.fn_CheckNextOpenFrame_1V1();
        }
    }


    /// <summary>
    /// Re-applies CurScene. On the main city with the guide finished it also starts the queued
    /// tips.
    /// </summary>
    public void Click_SwitchCurScene()//切换回当前场景；
    {
        fn_SwitchUIScene(CurScene);
        if ((CurScene == SwitchedScene.A_MainCity) && UI.inst.player().isDoneNewGuide())
        {
            fn_WaitOpenTipsSequence();
        }
    }

    /// <summary>
    /// 设置界面信息显示
    /// </summary>
    /// <param name="InfoMode"></param>
    /// <param name="CenterName"></param>
    /// <param name="CityName"></param>
    private void fn_SetUIInfoShow(Info_Mode InfoMode, string CenterName, string CityName = "")
    {
        switch (InfoMode)
        {
            case Info_Mode.OFF:
                IF_Parent.SetActive(false);
                break;
            case Info_Mode.STANDARD:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(true);
                IF_MoneyInfo.SetActive(true);

                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(false);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.DECORATE:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(false);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(false);

                IF_CornerLeft.SetActive(true);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(true);
                break;
            case Info_Mode.DECORATE_MONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(false);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(true);

                IF_CornerLeft.SetActive(true);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.STANDARD_CENTER_NOTMONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(false);

                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
            case Info_Mode.DECORATE_HERO_MONEY:
                IF_Parent.SetActive(true);
                IF_HeroSetting.SetActive(true);
                IF_PlayerInfo.SetActive(false);
                IF_MoneyInfo.SetActive(true);

                IF_CornerLeft.SetActive(false);
                IF_UINameInfo.SetActive(true);
                IF_CornerRight.SetActive(false);
                break;
        }
        UI.fn_SetExtText(IF_UINameInfo.transform.GetChild(0), CityName, CenterName, string.Empty, string.Empty, string.Empty);
    }


    /// <summary>
    /// 设置界面背景
    /// </summary>
    /// <param name="BGMode"></param>
    private void fn_SetBGShow(BG_Mode BGMode, int BG_Id)
    {
        switch (BGMode)
        {
            case BG_Mode.OFF:
                BG_Parent.SetActive(false);
                break;
            case BG_Mode.FULL:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(false);
                BG_SideLine.SetActive(false);
                BG_MiddelLine.SetActive(false);
                BG_Full.SetActive(true);
                BG_Full.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
            case BG_Mode.SMALL:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(true);
                BG_SideLine.SetActive(true);
                BG_MiddelLine.SetActive(false);
                BG_Full.SetActive(false);
                BG_TopBar.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
            case BG_Mode.SMALLMIDDLE:
                BG_Parent.SetActive(true);
                BG_TopBar.SetActive(true);
                BG_SideLine.SetActive(true);
                BG_MiddelLine.SetActive(true);

                if (BG_Id == 5)
                {
                    BG_MiddelLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -54);
                    BG_MiddelLine.GetComponent<Image>().sprite = BGPic[8];
                }
                else if (BG_Id == 6)
                {
                    BG_MiddelLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 262);
                    BG_MiddelLine.GetComponent<Image>().sprite = BGPic[9];
                }

                BG_Full.SetActive(false);
                BG_TopBar.GetComponent<Image>().sprite = BGPic[BG_Id];
                break;
        }
    }


    /// <summary>
    /// Button IDs follow their own numbering, not the enum order. For example, 7 opens
    /// B_HeroSetting at the current hero. IDs not listed do nothing.
    /// </summary>
    public void Click_SwitchUIScene(int SceneId)
    {
        switch (SceneId)
        {
            case 1:
                fn_SwitchUIScene(SwitchedScene.D_Home);
                break;
            case 2:
                fn_SwitchUIScene(SwitchedScene.G_Shop);
                break;
            case 7:
                fn_SwitchUIScene(SwitchedScene.B_HeroSetting, true);
                break;
            case 8:
                fn_SwitchUIScene(SwitchedScene.E_Guide);
                break;
            case 9:
                if (CurScene != SwitchedScene.F_Friends)
                {
                    fn_SwitchUIScene(SwitchedScene.F_Friends);  //<--不可以强制打开，这样会导致 群英赛DudeScrollList 创建两次
                }
                break;
            case 10:
                fn_SwitchUIScene(SwitchedScene.H_Encounter);
                break;
            case 5:
                fn_SwitchUIScene(SwitchedScene.M_Map);
                break;
            case 19:
                fn_SwitchUIScene(SwitchedScene.T_Tutorial);
                break;
            case 20:
                fn_SwitchUIScene(SwitchedScene.M_Illusory);
                break;
        }
    }

    /// <summary>
    /// 切换界面
    /// </summary>
    public void fn_SwitchUIScene(SwitchedScene UIScene, bool goCurHero = false)
    {
        WinOrFull = true;
        isGuideMode = false;

        CurFrame.SetActive(false);

        // When the soldier-info overlay was showing, its preview camera and spawned model are torn
        // down before moving on.
        if (CurFrame_FS == L_SoldierData) //selectbattle 重复打开面板点击判定错误；
        {
            fn_CloseSoldierView();
        }

        if (UIScene != SwitchedScene.F_Friends && UIScene != SwitchedScene.K_HeroInfo &&
            UIScene != SwitchedScene.L_SoldierInfo && UIScene != SwitchedScene.N_PlayerInfo &&
            UIScene != SwitchedScene.E_GuideMode && UIScene != SwitchedScene.Q_EquipInfo && UIScene != SwitchedScene.O_Setting && CurScene != UIScene)
        {
            BackScene = CurScene;
            CurScene = UIScene;

            if (E_Guide.activeSelf)
            {
                E_Guide.SetActive(false);
            }
            if (CurFrame_FS)
            {
                CurFrame_FS.SetActive(false);
            }
            CurFrame_FS = null;
            BackFrame_FS = null;
        }

        fn_SwitchUIScene_Sub(UIScene, goCurHero);
    }

    /// <summary>
    /// Turns on the preview camera with bloom off, and has the touch script copy the model for the
    /// given 1-based soldier ID, passed on as 0-based.
    /// </summary>
    public void fn_SoldierViewRender(int SoldierId)
    {
        ViewCamera.SetActive(true);
        ViewCamera.GetComponent<BloomOptimized>().enabled = false;
        SoldierHierarchy.SetActive(true);
        TouchScript.fn_CopyViewSoldier(SoldierId - 1);
    }

    /// <summary>
    /// Reverses fn_SoldierViewRender: camera off, bloom back on, and the first child under
    /// SoldierParent destroyed when there is one.
    /// </summary>
    void fn_CloseSoldierView()
    {
        Debug.Log(">>>fn_CloseSoldierView");
        ViewCamera.SetActive(false);
        ViewCamera.GetComponent<BloomOptimized>().enabled = true;
        
        Transform soldierPara = SoldierHierarchy.transform.Find("SoldierParent");
        if (soldierPara.childCount > 0)
        {
            Destroy(soldierPara.GetChild(0).gameObject);
        }

        SoldierHierarchy.SetActive(false);
    }

    /// <summary>
    /// Applies a page without the bookkeeping in fn_SwitchUIScene. It clears guide hints, sets the
    /// bottom buttons (the main city shows the main buttons, every other page shows the back
    /// button) and configures the header, background and frame per page. Overlay scenes fall to the
    /// default branch. Afterwards it reports CurScene, not the overlay, to UI_Manager and plays
    /// that scene's music.
    /// </summary>
    public void fn_SwitchUIScene_Sub(SwitchedScene UIScene, bool goCurHero = false)
    {
        fn_CloseAllGuidePanels();
        Debug.Log("切换场景：" + UIScene + "  BackScene:" + BackScene + "  goCurHero:" + goCurHero);

        if (UIScene == SwitchedScene.A_MainCity)
        {
            BottomPanel.SetActive(true);

            BT_MainButtonShow.SetActive(true);
            BT_GoBack.SetActive(false);
        }
        else
        {
            BT_MainButtonShow.SetActive(false);
            BT_GoBack.SetActive(true);
            CityScript.fn_ResetButtonAll();
        }

        switch (UIScene)
        {
            case SwitchedScene.A_MainCity:
                fn_SetUIInfoShow(Info_Mode.STANDARD, string.Empty);
                fn_SetBGShow(BG_Mode.OFF, -1);
                CurFrame = A_MainCity;
                CurFrame.SetActive(true);

                if (PeopleMain.self)
                {
                    PeopleMain.self.fn_Run();
                }
                // Pages that take part in the guide call fn_StartNewGuide last, after the frame is
                // active, so the hint can read the panel states it depends on.
                fn_StartNewGuide();
                break;
            case SwitchedScene.B_HeroSetting:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_HeroConfig");
                fn_SetBGShow(BG_Mode.SMALL, 7);
                CurFrame = B_HeroSetting;
                Debug.Log("------------切换主将配置--------------");
                B_HeroSetting.GetComponent<HeroConfig>().fn_Open(goCurHero);
                BottomPanel.SetActive(true);

                fn_StartNewGuide();
                break;
            case SwitchedScene.C_Court:
                fn_SetUIInfoShow(Info_Mode.STANDARD, string.Empty);
                fn_SetBGShow(BG_Mode.FULL, 0);
                CurFrame = C_Court;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.D_Home:
                fn_SetUIInfoShow(Info_Mode.STANDARD, string.Empty);
                fn_SetBGShow(BG_Mode.FULL, 1);
                CurFrame = D_Home;
                CurFrame.SetActive(true);

                Sleep.self.Shell_StartShowSleep();
                CurFrame.GetComponent<Finding>().Click_SetCurPlayBGMColor(4);
                BottomPanel.SetActive(true);

                fn_StartNewGuide();
                break;
            case SwitchedScene.E_Guide:
                fn_SetUIInfoShow(Info_Mode.OFF, string.Empty);
                fn_SetBGShow(BG_Mode.FULL, 1);
                CurFrame = E_Guide;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.G_Shop:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Shop");
                fn_SetBGShow(BG_Mode.SMALLMIDDLE, 5);
                CurFrame = G_Shop;
                CurFrame.SetActive(true);

                BottomPanel.SetActive(true);

                Debug.Log("-->>Shop.Count:" + UI.inst.player().List_Shop.Count);

                fn_StartNewGuide();
                break;
            case SwitchedScene.P_KeXiangJu:
                fn_SetUIInfoShow(Info_Mode.DECORATE_MONEY, "IDS_TAGNAME_KeXiangJu");
                fn_SetBGShow(BG_Mode.SMALLMIDDLE, 6);
                CurFrame = P_KeXiangJu;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.H_Encounter:
                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "IDS_TAGNAME_AttackTown");
                fn_SetBGShow(BG_Mode.OFF, 3);
                CurFrame = H_Encounter;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.I_Contend:
                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "IDS_TAGNAME_FightForTown");
                fn_SetBGShow(BG_Mode.FULL, 2);
                CurFrame = I_Contend;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.I2_Contend_GJ:
                fn_SetUIInfoShow(Info_Mode.STANDARD_CENTER_NOTMONEY, "IDS_TAGNAME_FightForKing");
                fn_SetBGShow(BG_Mode.FULL, 2);
                // Uses the same frame as I_Contend, with a different title.
                CurFrame = I_Contend;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.J_Match:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Match");
                fn_SetBGShow(BG_Mode.FULL, 2);
                CurFrame = J_Match;
                CurFrame.SetActive(true);
                CurFrame.GetComponent<MatchScript>().fn_FrameIn();
                Panel_Pve.SetActive(false);

                fn_StartNewGuide();
                break;
            case SwitchedScene.M_Map:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_World");
                fn_SetBGShow(BG_Mode.OFF, -1);
                CurFrame = M_Map;
                CurFrame.SetActive(true);
                break;
            case SwitchedScene.T_Tutorial:
                fn_SetUIInfoShow(Info_Mode.DECORATE, "IDS_TAGNAME_Tutorial");
                fn_SetBGShow(BG_Mode.OFF, -1);
                CurFrame = Panel_RandomMap;
                CurFrame.SetActive(true);
                BottomPanel.SetActive(false);
                Black_EntryIllusory.SetActive(false);
                RandomMap.self.fn_LoadTutMap();
                Panel_Pve.SetActive(false);
                break;
            case SwitchedScene.M_Illusory:
                fn_SetUIInfoShow(Info_Mode.DECORATE_HERO_MONEY, "IDS_TAGNAME_Illusory");
                fn_SetBGShow(BG_Mode.OFF, -1);
                CurFrame = Panel_RandomMap;
                CurFrame.SetActive(true);
                BottomPanel.SetActive(false);
                Black_EntryIllusory.SetActive(false);
                RandomMap.self.fn_CreateOrLoadMap();
                Panel_Pve.SetActive(false);
                break;
                
            default:
                // Marks that an overlay is in front, so fn_GoBack closes it instead of leaving the
                // page. The header and background are hidden under the overlay.
                WinOrFull = false;

                // An overlay opened on top of friends records friends as its return target, which
                // fn_GoBack uses to reopen the friends list.
                if (CurFrame_FS == F_Friends)
                {
                    BackFrame_FS = CurFrame_FS;
                }
                IF_Parent.SetActive(false);
                BG_Parent.SetActive(false);

                switch (UIScene)
                {
                    case SwitchedScene.F_Friends:
                        if (CurFrame_FS && CurFrame_FS.activeSelf)
                        {
                            CurFrame_FS.SetActive(false); //backFrame  在activeframe时会产生特殊错误； 利用关闭前面的动态画面避免；
                        }
                        CurFrame_FS = F_Friends;                        
                        break;
                    case SwitchedScene.K_HeroInfo:
                        CurFrame_FS = K_HeroData;
                        break;
                    case SwitchedScene.L_SoldierInfo:
                        CurFrame_FS = L_SoldierData;
                        break;
                    case SwitchedScene.N_PlayerInfo:
                        CurFrame_FS = N_PlayerData;
                        break;
                    case SwitchedScene.Q_EquipInfo:
                        CurFrame_FS = Q_EquipData;
                        break;
                    case SwitchedScene.O_Setting:
                        CurFrame_FS = O_Setting;
                        break;
                    
                }
                if (CurFrame_FS)
                {
                    CurFrame_FS.SetActive(true);
                }
                
                break;
        }
        UIManager.fn_SetCurrentScene(CurScene);

        SoundScript.fn_Play_BGM(SoundScript.fn_SelectBGM(CurScene), true); //UI界面  

    }

    /// <summary>
    /// Runs the overlay branch for guide mode without hiding CurFrame or changing CurScene. It then
    /// hides any overlay and shows E_Guide on top, so the page underneath stays as it is.
    /// </summary>
    public void fn_SwitchGuide()
    {
        //防止闪
        fn_SwitchUIScene_Sub(SwitchedScene.E_GuideMode);
        if (CurFrame_FS)
        {
            CurFrame_FS.SetActive(false);
        }

        Debug.Log("xxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxxx");
        E_Guide.SetActive(true);

        isGuideMode = true;
    }

    #region 快速进入画面 -- 内部固定安排了 CurFrame 关闭和 CurFrame_FS 关闭；
    /// <summary>
    /// 玩家点击按钮调用
    /// index 0 C_Court
    /// 1 D_Home
    /// 2 G_Shop
    /// 5 M_Map
    /// 6 A_MainCity
    /// </summary>
    /// <param name="SceneId"></param>
    public void Click_QuickEnterScene(int SceneId)
    {
        if (PlayerPrefs.GetInt("UseBlackFade") == 1)
        {
            StartCoroutine(IE_EnterScene((SwitchedScene)SceneId));
            return;
        }
        fn_EnterScene((SwitchedScene)SceneId);
    }

    #region  iSystem
    public void fn_QuickEnterScene(SwitchedScene Scene) //程序调用
    {
        fn_EnterScene(Scene);
    }
    #endregion

    /// <summary>
    /// Closes the player-info and friends overlays, optionally forces the PVE panel on, shows the
    /// bottom panel and switches. Returning to the main city with the guide finished also starts
    /// pending tips.
    /// </summary>
    void fn_EnterScene(SwitchedScene Scene, bool ShowPVE = false)
    {
        Avatar curPlayer = UI.inst.player();
        if (N_PlayerData.activeSelf)
            N_PlayerData.SetActive(false);
        if (F_Friends.activeSelf)
            F_Friends.SetActive(false);
        if (ShowPVE)//强制显示PVE面板，或者哪天忘记配置了；
        {
            Panel_Pve.SetActive(true);
        }
        BottomPanel.SetActive(true);
        fn_SwitchUIScene(Scene);

        if ((Scene == SwitchedScene.A_MainCity) && curPlayer.isDoneNewGuide())
        {//从城外切换回来时检查玩家信息；解决城中任务弹窗没法显示的问题；
            fn_WaitOpenTipsSequence();
        }
    }

    /// <summary>
    /// Same as fn_EnterScene, but behind a black fade, and it returns early when the scene is
    /// already current. Alpha rises at 2 per second (0.5 s) while the music fades over 0.5 s. The
    /// page switches at full black, holds 0.5 s, then fades out at 3 per second (about 0.33 s).
    /// </summary>
    IEnumerator IE_EnterScene(SwitchedScene Scene, bool ShowPVE = false)
    {
        Debug.Log("CurScene:" + CurScene + "  Scene:" + Scene);
        if (Scene == CurScene)
        {
            yield break;
        }
        Avatar curPlayer = UI.inst.player();


        UI_BlackFade.gameObject.SetActive(true);
        UI_BlackFade.alpha = 0;
        float delay = 0;
        StartCoroutine(SoundScript.IE_FadeBGM_Off(0.5f));
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2f);
            UI_BlackFade.alpha = delay;
            yield return null;
        }


        if (N_PlayerData.activeSelf)
            N_PlayerData.SetActive(false);
        if (F_Friends.activeSelf)
            F_Friends.SetActive(false);
        if (ShowPVE)//强制显示PVE面板，或者哪天忘记配置了；
        {
            Panel_Pve.SetActive(true);
        }
        BottomPanel.SetActive(true);
        fn_SwitchUIScene(Scene);

        yield return new WaitForSeconds(0.5F);
        while (delay > 0)
        {
            delay = Mathf.Clamp01(delay - Time.deltaTime * 3f);
            UI_BlackFade.alpha = delay;
            yield return null;
        }
        UI_BlackFade.gameObject.SetActive(false);

        if ((Scene == SwitchedScene.A_MainCity) && curPlayer.isDoneNewGuide())
        {//从城外切换回来时检查玩家信息；解决城中任务弹窗没法显示的问题；
            fn_WaitOpenTipsSequence();
        }
    }
    #endregion

    /// <summary>
    /// Reads the TutGoBack pref; 0 when it has never been set. fn_GoBack writes 1 the first time it
    /// runs while the tutorial's leave panel is showing.
    /// </summary>
    private int fn_GetGoBack()
    {
        Debug.Log("fn_GetGoBack()  TutGoBack:" + PlayerPrefs.GetInt("TutGoBack"));
        return PlayerPrefs.GetInt("TutGoBack");
    }

    /// <summary>
    /// In the tutorial before the base level is done, leaving first shows the leave panel when
    /// TutGoBack is 0, on a day-change login, or while the guide is unfinished. All other cases go
    /// straight to fn_GoBack.
    /// </summary>
    public void fn_GoBack_Tut()
    {
        Avatar curPlayer = UI.inst.player();
        Debug.Log(CurScene + "  " + curPlayer.isDoneBaseLevel);
        if (CurScene == UI_ShowMode.SwitchedScene.T_Tutorial && (!curPlayer.isDoneBaseLevel))
        {//只有教学关可以播放这句话；
            if ((fn_GetGoBack() == 0) || (UI.inst.isChangeDay_Login) || (!curPlayer.isDoneNewGuide()))
            {
                Panel_GoBack_Tut.SetActive(true);
                return;
            }

        }
        fn_GoBack();
    }

    /// <summary>
    /// Closing the tutorial leave panel records TutGoBack as 1. From a full page, hero setting
    /// returns to BackScene, E_Guide to home, H_Encounter to the map, and any other page to the
    /// main city. From an overlay, player info opened from friends reopens friends. Otherwise the
    /// overlay closes, the header, background and page come back, and the current page is
    /// re-applied.
    /// </summary>
    public void fn_GoBack()
    {
        Debug.Log("WinOrFull:" + WinOrFull + "  BackScene:" + BackScene + "   CurScene:" + CurScene + "  isGuideMode:" + isGuideMode);

        if (Panel_GoBack_Tut.activeSelf)
        {
            PlayerPrefs.SetInt("TutGoBack", 1);
            Panel_GoBack_Tut.SetActive(false);
        }
        if (WinOrFull)
        {
            bool goToMainCity = false;
            Debug.Log("CurScene:" + CurScene + "  BackScene:" + BackScene);
            switch (CurScene)
            {
                case SwitchedScene.B_HeroSetting://从武将配置窗口跳回
                    fn_SwitchUIScene(BackScene);
                    break;
                case SwitchedScene.E_Guide:
                    fn_SwitchUIScene(SwitchedScene.D_Home);
                    break;
                case SwitchedScene.H_Encounter://战报场景
                    fn_EnterScene(SwitchedScene.M_Map);
                    break;
                default:
                    goToMainCity = true;
                    break;
            }
            if (goToMainCity)
            {
                if (PlayerPrefs.GetInt("UseBlackFade") == 1)
                {
                    StartCoroutine(IE_EnterScene(SwitchedScene.A_MainCity));
                } 
                else
                {
                    fn_EnterScene(SwitchedScene.A_MainCity);
                }
            }

            return;
        }

        if ((BackFrame_FS == F_Friends) && (CurFrame_FS == N_PlayerData))
        {
            //从竞技场的点击信息返回竞技场的朋友列表；
            CurFrame_FS.SetActive(false);
            BackFrame_FS.SetActive(true);           

            BackFrame_FS = null;
            CurFrame_FS = F_Friends;
        }
        else
        {//从通用面板返回
            // WinOrFull is set before the switch, and fn_SwitchUIScene sets it again. Re-applying
            // CurScene equals the current scene, so BackScene is kept.
            WinOrFull = true;
            if (L_SoldierData.activeSelf)
            {//selectbattle 重复打开面板点击判定错误；
                fn_CloseSoldierView();
            }
            CurFrame_FS.SetActive(false);
            CurFrame_FS = null;

            IF_Parent.SetActive(true);
            BG_Parent.SetActive(true);
            CurFrame.SetActive(true);
            fn_SwitchUIScene(CurScene);
        }
    }


    /// <summary>
    /// 强制显示PVE画面；PVE完毕；
    /// </summary>
    public void fn_GoBack_PVE(bool ShwoPVE=true)
    {
        fn_EnterScene(SwitchedScene.A_MainCity, ShwoPVE);
    }


    /// <summary>
    /// Started by name so that the named StopCoroutine call cancels a fade still running before the
    /// new target starts.
    /// </summary>
    public void fn_StartFullScreenBlack(float FadeTarget)
    {//渐变FadeTarget
        StopCoroutine("fn_FullScreenBlack");
        StartCoroutine("fn_FullScreenBlack", FadeTarget);
    }
    /// <summary>
    /// Moves alpha toward FadeTarget at 1 per second, so 0 to 1 takes one second. The overlay is
    /// activated first for a non-zero target and deactivated once a zero target is reached.
    /// </summary>
    public IEnumerator fn_FullScreenBlack(float FadeTarget)
    {
        if (FadeTarget > 0)
        {
            UI_BlackFade.gameObject.SetActive(true);
        }
        while (UI_BlackFade.alpha != FadeTarget)
        {
            UI_BlackFade.alpha = Mathf.MoveTowards(UI_BlackFade.alpha, FadeTarget, Time.deltaTime);
            yield return null;
        }

        if (FadeTarget == 0)
        {
            UI_BlackFade.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 根据武将类型获取类型名；
    /// </summary>
    /// <param name="typeID"></param>
    /// <returns></returns>
    public string fn_GetHeroTypeKeyName(int typeID)
    {
        string key = string.Empty;
        switch (typeID)
        {
            case 1:  //1魏将
                key = "IDS_HEROTABLE_Type1";
                break;
            case 2:  //2蜀将
                key = "IDS_HEROTABLE_Type2";
                break;
            case 3:  //3吴将
                key = "IDS_HEROTABLE_Type3";
                break;
            case 4:  //4群雄
                key = "IDS_HEROTABLE_Type4";
                break;
            case 5:  //5名将
                key = "IDS_HEROTABLE_Type5";
                break;
            case 6:  //6奇将
                key = "IDS_HEROTABLE_Type6";
                break;
            case 7: //7女将
                key = "IDS_HEROTABLE_Type7";
                break;
            case 8: //8渊将
                key = "IDS_HEROTABLE_Type8";
                break;
            case 9: //9何将
                key = "IDS_HEROTABLE_Type9";
                break;
            case 10://10闻将
                key = "IDS_HEROTABLE_Type10";
                break;
        }
        return key;
    }


    /// <summary>
    /// 获取诗科可以找到什么类型的武将--严格 Class 级别 -- 不同阶数武将需要 不同语言；
    /// </summary>
    /// <returns></returns>
    public string fn_GetPoetryTypeKeyName(int Type,int Class)
    {
        string strClassFormat = Class == 1 ? "IDS_FRAMEINFO_HasPoetry1" : (Class == 2 ? "IDS_FRAMEINFO_HasPoetry2" : "IDS_FRAMEINFO_HasPoetry3");
        string curHeroType = Localization.Get(fn_GetHeroTypeKeyName(Type));
        return Localization.Get(strClassFormat).Replace("xxx", curHeroType);
    }


    public void Click_NoAction()
    {
        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_MAIN_NoAction"));
    }


    /// <summary>
    /// A press counts only with at most one touch, so the time is not updated during multi-touch.
    /// The Q key asks the player object to refresh quests.
    /// </summary>
    void Update()
    {
        if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
        {
            ClickTolerance_Time = Time.time;
        }

        if (Input.GetKeyDown(KeyCode.Q))
        {
            UI.inst.player().reqDebugRefreshQuest();
        }
    }
}
