/*
 * Shows the end-of-battle results screen. fn_Init caches UI children from the three panel roots,
 * and the fn_Set... methods store the battle's outcome values in fields. IE_ShowEndPanel then
 * plays them back as a timed sequence. It picks the win or lose greeting panel, resets the level
 * text and experience bar to the old values, and opens the end panel. For fights other than friend
 * fights it then shows the stamina/HP changes, fills the experience bar (twice after a level-up)
 * and, on a win, reveals earned remark badges one by one before enabling the exit button. fn_Init
 * and the setters must run before IE_ShowEndPanel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BattleStatistics : MonoBehaviour
{
    /// <summary>
    /// Set by fn_InitSelf or fn_Init, so it stays null until one of them has run.
    /// </summary>
    public static BattleStatistics self;
    public RectTransform TopPanel;
    public RectTransform OppPanel;
    public RectTransform StatPanel;

    #region 参数
    //---战斗外部参数
    public int MatchMode = 0;
    /// <summary>
    /// NewExp is the bar target at the old level. NextNewExp is the target for the bar refilled
    /// from 0 after a level-up, and it is read only when NewLV &gt; 0.
    /// </summary>
    public int OldExp = 0;
    public int NewExp = 0;
    public int NextNewExp = 0;
    public int OldLV = 0;
    /// <summary>
    /// 0 means no level-up happened.
    /// </summary>
    public int NewLV = 0;
    public int OldScore = 0;
    public int NewScore = 0;
    public int OldMin = 0;
    public int OldMax = 0;
    public int AddScore = 0;
    public int ComboWin = 0;
    public string OldTitle;
    public string NewTitle;
    //---UI Hero
    Text Text_ST;
    Text Text_HP;
    /// <summary>
    /// Shown stamina and HP. fn_ShowHpDec adds DecST/DecHP to them.
    /// </summary>
    int ST;
    int HP;
    /// <summary>
    /// Starting HP, kept so fn_ShowRemarks can spot a win where the avatar's HP is unchanged.
    /// </summary>
    int initHP;
    int DecST;
    int DecHP;

    /// <summary>
    /// Read from MainManager in fn_SetWinLose. A value of 3 or less earns the remark at Remarks
    /// child 2.
    /// </summary>
    int BattleTime;

    public int RankUpDown = 0;
    public int NextNewScore = 0;
    public int NextNewMin = 0;
    public int NextNewMax = 0;
    #endregion

    //---UI
    Text Text_LV;
    Text Text_Score;
    Slider ExpSlider;

    Image HeroPic;
    Image OppHeroPic;
    Image Image_WinLose;

    /// <summary>
    /// Index 0 is the win sprite and index 1 the lose sprite.
    /// </summary>
    public Sprite[] Win_Lose_Sprites = new Sprite[2];

    Text Text_OppHeroName;
    /// <summary>
    /// Opponent avatar name, used for the friend-list lookups and the friend request.
    /// </summary>
    string OppMyUserName = string.Empty;
    Text Text_OppLV;
    /// <summary>
    /// Compared in fn_ShowRemarks against the player's old level and strength.
    /// </summary>
    int OppLV;
    int OppStrength;

    Button AddFriendButton;

    RectTransform PanelHello_Win;
    RectTransform PanelHello_Lose;
    /// <summary>
    /// Set by fn_SetWinLose. Click_ReqBattleAffterTalk disables this panel's buttons, so
    /// fn_SetWinLose has to run first.
    /// </summary>
    RectTransform CurPanelHello;
    RectTransform Remarks;

    Button ExitButton;
    public HeroTalk TalkScript;

    /// <summary>
    /// When true, IE_ShowEndPanel skips the stamina/HP, experience and remark animations.
    /// </summary>
    bool isFriendFight = false;

    void Start()
    {
    }

    /// <summary>
    /// Sets only the static reference. fn_Init is still needed before the end panel can be shown.
    /// </summary>
    public void fn_InitSelf()
    {
        self = this;
    }

    /// <summary>
    /// Looks up every widget by its child path under TopPanel, OppPanel or StatPanel. ButtonExit is
    /// looked up under StatPanel's parent. Each path must exist, or the GetComponent call on the
    /// missing transform fails.
    /// </summary>
    public void fn_Init()
    {
        self = this;
        HeroPic = TopPanel.FindChild("HeroBG/HeroPic").GetComponent<Image>();
        Text_ST = TopPanel.FindChild("HeroBG/Text_St").GetComponent<Text>();
        Text_HP = TopPanel.FindChild("HeroBG/Text_Hp").GetComponent<Text>();
        Image_WinLose = TopPanel.FindChild("Image_WinLost").GetComponent<Image>();

        OppHeroPic = OppPanel.FindChild("Panel_OppPlayer/OppBG/OppPic").GetComponent<Image>();
        Text_OppHeroName = OppPanel.FindChild("Panel_OppPlayer/Text_OppHeroName").GetComponent<Text>();
        AddFriendButton = OppPanel.FindChild("Panel_OppPlayer/Button_Req").GetComponent<Button>();
        Text_OppLV = OppPanel.FindChild("Panel_OppPlayer/Text_OppLV").GetComponent<Text>();

        PanelHello_Win = OppPanel.FindChild("PanelHello_Win").GetComponent<RectTransform>();
        PanelHello_Lose = OppPanel.FindChild("PanelHello_Lose").GetComponent<RectTransform>();

        ExpSlider = StatPanel.FindChild("Panel_Exp/Slider_Exp").GetComponent<Slider>();
        Text_LV = StatPanel.FindChild("Panel_Exp/Text_LV").GetComponent<Text>();

        Remarks = StatPanel.FindChild("Remarks").GetComponent<RectTransform>();
        // Enumerating a RectTransform visits its direct children. Every remark starts hidden so
        // that only those earned in fn_ShowRemarks appear.
        foreach(RectTransform r in Remarks)
        {
            r.gameObject.SetActive(false);
        }

        Text_Score = StatPanel.FindChild("Panel_Score/Text_Score").GetComponent<Text>();
        ExitButton = StatPanel.parent.FindChild("ButtonExit").GetComponent<Button>();
    }

    /// <summary>
    /// Activates the greeting panel that matches the outcome (true = win) and records it in
    /// CurPanelHello. It also takes the battle time here for the remark checks.
    /// </summary>
    public void fn_SetWinLose(bool win_lose)
    {
        if (win_lose)
        {
            PanelHello_Win.gameObject.SetActive(true);
            PanelHello_Lose.gameObject.SetActive(false);
            CurPanelHello = PanelHello_Win;
        }
        else
        {
            PanelHello_Win.gameObject.SetActive(false);
            PanelHello_Lose.gameObject.SetActive(true);
            CurPanelHello = PanelHello_Lose;
        }
        BattleTime = MainManager.self.fn_GetBattleTime();

        // Spectators get no greeting panel, and therefore no talk buttons.
        if (World.self.isWatchMode)
        {
            CurPanelHello.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The defaults nextNewExp = 0 and newLV = 0 mean "no level-up", and the second bar fill is
    /// then skipped.
    /// </summary>
    public void fn_SetExpParament(int oldExp, int newExp, int oldLV, int nextNewExp = 0, int newLV = 0)
    {
        OldExp = oldExp;
        OldLV = oldLV;
        NewExp = newExp;
        NextNewExp = nextNewExp;
        NewLV = newLV;
    }

    /// <summary>
    /// The values are added, not subtracted, so losses arrive as negatives. For example, decHp -1
    /// with HP 10 shows 9.
    /// </summary>
    public void fn_SetParament_StaminaHP(int decSt, int decHp)
    {
        DecST = decSt;
        DecHP = decHp;
    }

    /// <summary>
    /// Stores the score, rank and title values. Of these, only OldScore and NewScore are logged
    /// here.
    /// </summary>
    public void fn_SetStatisticsParament(int matchMode, int oldScore, int newScore, int oldMin, int oldMax, int comboWin, string oldTitle, int rankUpDown = 0, int nextNewScore = 0, int nextNewMin = 0, int nextNewMax = 0, string newTitle="")
    {
        MatchMode = matchMode;
        OldScore = oldScore;
        NewScore = newScore;
        Debug.Log("OldScore:" + OldScore + "  NewScore:" + NewScore);
        OldMin = oldMin;
        OldMax = oldMax;
        OldTitle = oldTitle;
        ComboWin = comboWin;
        RankUpDown = rankUpDown;
        NextNewScore = nextNewScore;
        NextNewMin = nextNewMin;
        NextNewMax = nextNewMax;
        NewTitle = newTitle;
    }

    /// <summary>
    /// Copies hp into initHP as well, for the no-damage remark. The icon is taken from HeroIcon at
    /// index heroID.
    /// </summary>
    public void fn_SetHeroInfo(int sta, int hp, int heroID)
    {
        ST = sta;
        HP = hp;
        initHP = hp;
        Text_ST.text = ST.ToString();
        Text_HP.text = HP.ToString();
        HeroPic.sprite = GetComponent<MainManager>().HeroIcon[heroID];
    }

    public void fn_SetOppInfo(string oppHeroName, int oppLV, int heroID, string oppAvtName)
    {
        KBEngine.Avatar player = UI.inst.player();



        // The icon index is heroID - 1. For example, heroID 1 uses HeroIcon[0].
        OppHeroPic.sprite = GetComponent<MainManager>().HeroIcon[heroID - 1];

        OppMyUserName = oppAvtName;
        Text_OppHeroName.text = oppAvtName;
        Text_OppLV.text = oppLV.ToString();
        OppLV = oppLV;

        Debug.Log(player.avatarName + "  heroID:" + heroID + "  CurHeroID_Base:" + player.CurHeroID_Base);
        // The strength column of HeroSkillList, parsed to int. fn_ShowRemarks compares it with the
        // player's strength for the underdog remark.
        OppStrength = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroID, "strength").ToString());
        
        // The button is enabled only when both lookups return -1, meaning the name is neither a
        // friend nor already in the pending request list.
        bool isNotFriend = player.HasFriendPos_byName(OppMyUserName) == -1 && player.HasReqAddPos_byName(OppMyUserName) == -1;
        Debug.Log(OppMyUserName + "不是朋友isNotFriend:" + isNotFriend);
        AddFriendButton.interactable = isNotFriend;
    }

    /// <summary>
    /// Sends the request through the current player and then disables the button so the request
    /// cannot be sent twice. Nothing happens without a UI instance.
    /// </summary>
    public void Click_ReqAddFriend()
    {
        if (UI.inst)
        {
            Debug.Log("请求好友:" + Text_OppHeroName.text);
            UI.inst.player().reqAddFriend(0, OppMyUserName);
            AddFriendButton.interactable = false;
        }
    }

    /// <summary>
    /// Shows the chosen talk line, then disables every button in the current greeting panel and
    /// fades each button's first-child text to alpha 0.2. This allows one reply per battle.
    /// </summary>
    public void Click_ReqBattleAffterTalk(int tID)
    {
        TalkScript.fn_ShowTalk_Me(tID);

        Debug.Log("Click_ReqBattleAffterTalk:  opp:" + World.self.opp + "  playerB:" + UI.inst.playerB());

        Button[] btns = CurPanelHello.GetComponentsInChildren<Button>();
        foreach (Button b in btns)
        {
            b.interactable = false;
            Text text = b.transform.GetChild(0).GetComponent<Text>();
            text.color = new Color(text.color.r, text.color.g, text.color.b, .2f);
        }
    }

    /// <summary>
    /// Puts the level text and experience bar back to the old level and experience on a 0–100
    /// scale. It also hides the exit button until the sequence finishes.
    /// </summary>
    void fn_ResetBars()
    {
        Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + OldLV.ToString();
        fn_ResetSlider(ExpSlider, OldExp, 0, 100);
        ExitButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// waitTime delays everything after the panel choice, including the music switch.
    /// </summary>
    public IEnumerator IE_ShowEndPanel(bool win_lose,float waitTime=0)
    {
        fn_SetWinLose(win_lose);

        yield return new WaitForSeconds(waitTime);


        BG_BGM.self.fn_SwitchEndSound(win_lose);
        fn_ResetBars();

        Image_WinLose.sprite = Win_Lose_Sprites[win_lose?0:1];
        // Only assigns the win or lose clip. Playing it is left to the Animation component.
        Image_WinLose.GetComponent<Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip(win_lose ? "ImageAnim_Win" : "ImageAnim_Lose");


        MainManager.self.EndPanel.SetActive(true);

        if (!isFriendFight)
        {
            // The half-second pause and the floating numbers are skipped when both changes are 0.
            if (DecST != 0 || DecHP != 0)
            {
                yield return new WaitForSeconds(.5f);
                fn_ShowHpDec();
            }

            yield return new WaitForSeconds(.5f);
            // Yielding on StartCoroutine waits until the bar reaches NewExp before the level-up
            // check.
            yield return StartCoroutine(IE_BarNumShow(ExpSlider, OldExp, NewExp));
            Debug.Log(ExpSlider.name + "  OldExp:" + OldExp + "  NewExp:" + NewExp);
            // On a level-up it shows the notice, switches the text to the new level, empties the
            // bar and fills it again to NextNewExp.
            if (NewLV > 0)
            {
                LevelUpQuestTips.self.Shell_ShowLevelUp(false);
                Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + NewLV.ToString();
                fn_ResetSlider(ExpSlider, 0, 0, 100);
                yield return StartCoroutine(IE_BarNumShow(ExpSlider, 0, NextNewExp));
                Debug.Log(ExpSlider.name + "  NextNewExp:" + NextNewExp);
            }

            if (win_lose)
            {
                yield return StartCoroutine(fn_ShowRemarks());
            }
        }

        // Reached in every path, but only after all the awaited animations.
        ExitButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Collects the earned remarks as Remarks children by index, and stops at once if there is no
    /// player-A avatar. HP equal to initHP gives child 0; otherwise HP exactly 1 gives child 1.
    /// Battle time ≤ 3 gives 2, 30+ kills gives 3, and 6+ skill uses gives 4. An opponent at least
    /// 5 levels higher or 3 strength stronger gives 5; for example, OppLV 12 against OldLV 7
    /// qualifies.
    /// </summary>
    public IEnumerator fn_ShowRemarks()
    {
        KBEngine.Avatar avatar = UI.inst.playerA();
        Debug.Log(avatar);
        if (avatar == null)
            yield break;
        List<Transform> RemarksState = new List<Transform>();
        int curHp = avatar.HeroHp;

        if (curHp == initHP)
        {
            RemarksState.Add(Remarks.GetChild(0));
        }
        else if (curHp == 1)
        {
            RemarksState.Add(Remarks.GetChild(1));
        }

        //BattleTime
        if (BattleTime <= 3)
        {
            RemarksState.Add(Remarks.GetChild(2));
        }

        if (avatar.playerScript.KillNum >= 30)
        {
            RemarksState.Add(Remarks.GetChild(3));
        }

        if (avatar.playerScript.UseSkillNum >= 6)
        {
            RemarksState.Add(Remarks.GetChild(4));
        }
        int meStrength = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, avatar.HeroID_Battle, "strength").ToString());
        if (OppLV - OldLV >= 5 || OppStrength - meStrength >= 3)
        {
            RemarksState.Add(Remarks.GetChild(5));
        }
        
        
        Debug.Log("ShowRemarks - curHp:" + curHp + "  initHP:" + initHP + "  BattleTime:" + BattleTime + 
            "  KillNum:" + avatar.playerScript.KillNum + "  UseSkillNum:" + avatar.playerScript.UseSkillNum + "  OppLV-OldLV:" + (OppLV - OldLV) + "  OppStrength-meStrength:" + (OppStrength - meStrength));

        // The list position, not the child index, becomes the slot, so the earned remarks stack
        // without gaps.
        for(int i = 0; i < RemarksState.Count; i++)
        {
            Transform child = RemarksState[i];
            if (child != null)
            {
                yield return StartCoroutine(IE_ShowRemark(child, i));
            }
        }
    }

    /// <summary>
    /// Places the remark at y = -32 * i, so the third remark sits at -64. It plays a sound, then
    /// over about 1/3 s (3 × deltaTime per frame) fades alpha 0→1 while the scale shrinks from 2 to
    /// 1.
    /// </summary>
    public IEnumerator IE_ShowRemark(Transform remark, int i)
    {
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Sharp);
        float delay = 0;
        CanvasGroup cg = remark.GetComponent<CanvasGroup>();
        cg.alpha = 0;
        remark.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, (float)(i * -32));
        remark.gameObject.SetActive(true);
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 3);
            cg.alpha = delay;
            remark.localScale = Vector3.one*Mathf.Lerp(2, 1, delay);
            yield return null;
        }
    }




    #region 增长动画
    /// <summary>
    /// 重置
    /// </summary>
    void fn_ResetSlider(Slider slider,float oldScore,float min,float max,Text Text_Num=null)
    {
        // When min equals max the minimum becomes 0. For example, min = max = 100 gives a 0–100
        // range.
        slider.minValue = min != max ? min : 0f;
        slider.maxValue = max;
        slider.value = oldScore;

        if (Text_Num)
        {
            Text_Num.text = ((int)oldScore).ToString() + " / " + max.ToString();
        }
    }

    /// <summary>
    /// Moves the bar 50 units/s without a text label, or 10 units/s with one, so 0→100 takes 2 s
    /// without text. MoveTowards lands exactly on newValue, which ends the equality loop.
    /// </summary>
    IEnumerator IE_BarNumShow(Slider slider, float oldScore, float newValue, Text Text_Num = null)
    {
        float speed = Text_Num ? 1 : 5;
        while (slider.value != newValue)
        {
            slider.value = Mathf.MoveTowards(slider.value, newValue, Time.deltaTime * 10 * speed);
            if (Text_Num)
            {
                Text_Num.text = ((int)slider.value).ToString() + " / " + slider.maxValue.ToString();
            }
            yield return null;
        }
    }

    /// <summary>
    /// Counts the score text toward newValue at 20 units per second, showing the truncated integer
    /// each frame.
    /// </summary>
    IEnumerator IE_NumShow(float oldScore, float newValue)
    {
        while (oldScore != newValue)
        {
            oldScore = Mathf.MoveTowards(oldScore, newValue, Time.deltaTime * 20);
            Text_Score.text = ((int)oldScore).ToString();
            yield return null;
        }
    }

    /// <summary>
    /// For each non-zero change, it spawns a floating number at the text's position, offset down by
    /// half the text's height. It then adds the change to the stored value and refreshes the label.
    /// </summary>
    void fn_ShowHpDec()
    {

        if (DecST != 0)
        {
            float Dis = -.5f * Text_ST.transform.GetComponent<RectTransform>().sizeDelta.y;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_ST.transform.position, new Vector2(0, Dis), Text2DMove.NumberColor.White, DecST, -1, 1.5f);
            ST += DecST;
            Text_ST.text = ST.ToString();
        }
        if (DecHP != 0)
        {
            float Dis = -.5f * Text_HP.transform.GetComponent<RectTransform>().sizeDelta.y;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_HP.transform.position,new Vector2(0, Dis), Text2DMove.NumberColor.Red_Normal, DecHP, -1, 1.5f);
            HP += DecHP;
            Text_HP.text = HP.ToString();
        }
    }
    #endregion
}
