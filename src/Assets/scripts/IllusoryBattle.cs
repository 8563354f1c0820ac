/*
 * Drives the end-of-battle result dialog for the illusory mode. Awake caches the UI references,
 * and callers supply the hero stamina, HP and experience values through fn_SetHeroInfo,
 * fn_SetParament_StaminaHP and fn_SetExpParament. shell_ShowResult_Illusory then starts a
 * coroutine that animates each change in turn. The values captured earlier (illPow, IllHP, OldExp)
 * are the "before" side, and the "after" side is read again from the player's defined properties
 * while the coroutine runs, so the setters must be called before the result is shown. The exit
 * button stays hidden until every step, including the level-up and remark animations, has
 * finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class IllusoryBattle : MonoBehaviour
{
    /// <summary>
    /// Set to the current instance in fn_Init, so other scripts reach the dialog through this
    /// field.
    /// </summary>
    public static IllusoryBattle self;
    public RectTransform SkimButton;
    UnityEngine.UI.Button ButtonExit;
    public RectTransform GameEndIllusory_Black;
    /// <summary>
    /// Filled by fn_SetExpParament. The exp slider always runs on a 0 to 100 scale, so these act as
    /// positions on that scale.
    /// </summary>
    public int OldExp, NewExp, NextNewExp;
    public int OldLV,  NewLV;

    Text Text_ST;
    Text Text_HP;
    int ST;
    /// <summary>
    /// initHP keeps the HP seen in fn_SetHeroInfo, so fn_ShowRemarks can test for an unhurt hero
    /// after HP has been changed.
    /// </summary>
    int HP, initHP;
    /// <summary>
    /// Signed deltas that fn_ShowHpDec adds to ST and HP. DecST also decides whether that step runs
    /// at all.
    /// </summary>
    int DecST, DecHP;
    int BattleTime;

    Text Text_LV;
    Slider ExpSlider;

    /// <summary>
    /// Illusory power and HP as they stood when fn_SetHeroInfo ran. The result sequence compares
    /// them with fresh property reads to find the gain or loss.
    /// </summary>
    int illPow, IllHP;
    Slider PowSlider;
    Text Text_POW;
    Text Text_AddPOW;
    Text Text_IllHp;
    Text Text_IllHpMax;
    Text Text_Content;
    /// <summary>
    /// This default is replaced in fn_Init by the IllusoryPowerMax value from the base settings
    /// table.
    /// </summary>
    int illPowMax = 100;
    int IllHPMax = 10;

    Image Fragment;
    RectTransform Panel_IllPow;
    RectTransform Remarks;
    Image HeroPic;
    Image Image_WinLose;

    void Awake()
    {
        fn_Init();
    }

    void fn_Init()
    {
        self = this;
        // int.Parse throws if the table cell does not hold integer text, which stops the rest of
        // the setup.
        illPowMax = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "IllusoryPowerMax").ToString());
        // 角色信息
        RectTransform RT_TopPanel = GameEndIllusory_Black.FindChild("TopPanel").GetComponent<RectTransform>();
        HeroPic = RT_TopPanel.FindChild("HeroBG/HeroPic").GetComponent<Image>();
        Text_ST = RT_TopPanel.FindChild("HeroBG/Text_St").GetComponent<Text>();
        Text_HP = RT_TopPanel.FindChild("HeroBG/Text_Hp").GetComponent<Text>();
        Image_WinLose = RT_TopPanel.FindChild("Image_WinLost").GetComponent<Image>();

        //// 经验等级 //
        RectTransform RT_StatPanel = GameEndIllusory_Black.FindChild("StatPanel").GetComponent<RectTransform>();
        ExpSlider = RT_StatPanel.FindChild("Panel_Exp/Slider_Exp").GetComponent<Slider>();
        Text_LV = RT_StatPanel.FindChild("Panel_Exp/Text_LV").GetComponent<Text>();

        ButtonExit = GameEndIllusory_Black.FindChild("ButtonExit").GetComponent<UnityEngine.UI.Button>();
        ButtonExit.gameObject.SetActive(false);

        /////////// 幻境挑战
        RectTransform RT_Ill = GameEndIllusory_Black.FindChild("IllusoryPanel").GetComponent<RectTransform>();
        Text_IllHp = RT_Ill.FindChild("Text_IllHp").GetComponent<Text>();
        Text_IllHpMax = RT_Ill.FindChild("Text_IllHpMax").GetComponent<Text>();
        Text_Content = RT_Ill.FindChild("Text_Content").GetComponent<Text>();
        Panel_IllPow = RT_Ill.FindChild("Panel_IllPow").GetComponent<RectTransform>();
        Fragment = RT_Ill.FindChild("Fragment_Bottom/Fragment").GetComponent<Image>();

        Text_POW = Panel_IllPow.FindChild("Text_illPower").GetComponent<Text>();
        Text_AddPOW = Panel_IllPow.FindChild("Text_AddPower").GetComponent<Text>();
        PowSlider = Panel_IllPow.FindChild("Slider_Power").GetComponent<Slider>();

        // 评语
        Remarks = RT_StatPanel.FindChild("Remarks").GetComponent<RectTransform>();
        // All remark badges start hidden. fn_ShowRemarks later hands only the earned ones to
        // BattleStatistics to reveal.
        foreach (RectTransform rt in Remarks)
        {
            rt.gameObject.SetActive(false);
        }
    }

    void Start() { }


    public void fn_SetExpParament(int oldExp, int newExp, int oldLV, int nextNewExp = 0, int newLV = 0)
    {
        OldExp = oldExp;
        OldLV = oldLV;
        NewExp = newExp;
        NextNewExp = nextNewExp;
        NewLV = newLV;
    }

    void fn_ResetBars()
    {
        Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + OldLV.ToString();
        Debug.Log("fn_ResetBars  OldExp:" + OldExp);
        // The exp bar is reset to a fixed 0 to 100 range at OldExp.
        fn_ResetSlider(ExpSlider, OldExp, 0, 100);
        fn_ResetSlider(PowSlider, illPow, 0, illPowMax, Text_POW);
        ButtonExit.gameObject.SetActive(false);
    }

    void fn_ResetSlider(Slider slider, float oldScore, float min, float max, Text Text_Num = null)
    {
        // When min equals max, the lower bound falls back to 0. For example, min = max = 100 gives
        // a 0 to 100 bar instead of an empty range.
        slider.minValue = (min != max) ? min : 0;
        slider.maxValue = max;
        slider.value = oldScore;
        if (Text_Num)
        {
            Text_Num.text = ((int)oldScore).ToString() + " / " + max.ToString();
        }
    }

    IEnumerator IE_BarNumShow(Slider slider, float oldScore, float newValue, Text Text_Num = null)
    {
        // A bar with a number label moves 10 units per second, and a bar without one moves 50.
        float speed = (Text_Num) ? 1 : 5;
        // The loop also ends once the bar is full, so a target above the maximum stops at the
        // maximum. For example, an exp bar going from 80 toward 130 stops at 100.
        while (slider.value != newValue && slider.value < slider.maxValue)
        {
            slider.value = Mathf.MoveTowards(slider.value, newValue, Time.deltaTime * 10 * speed);
            if (Text_Num)
            {
                Text_Num.text = ((int)slider.value).ToString() + " / " + slider.maxValue.ToString();
            }
            yield return null;
        }
    }

    //### 进入 游戏结束 对话框
    public void shell_ShowResult_Illusory(PlayerScript Winner, float waitTime = 1)
    {
        // The player wins only when the winner's object is named "Player1".
        bool win_lose = Winner.name.Equals("Player1");
        StartCoroutine(Wait_ShowResult_Illusory(win_lose, waitTime));
    }

    IEnumerator Wait_ShowResult_Illusory(bool win_lose, float waitTime)
    {
        // The battle time is captured before the wait, for the later remark check.
        BattleTime = MainManager.self.fn_GetBattleTime();
        yield return new WaitForSeconds(waitTime);
        Debug.Log("迷途幻境 结束战斗对话框  win_lose:" + win_lose + "  DecST:" + DecST);
        BG_BGM.self.fn_SwitchEndSound(win_lose);
        fn_SetGodText(win_lose);
        // Sprite index 0 is the win image and index 1 is the lose image, matching the animation
        // clip chosen next.
        Image_WinLose.sprite = BattleStatistics.self.Win_Lose_Sprites[(win_lose) ? 0 : 1];
        Image_WinLose.GetComponent<Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip((win_lose) ? "ImageAnim_Win" : "ImageAnim_Lose");
        GameEndIllusory_Black.gameObject.SetActive(true);
        // Puts the bars at their old values before any animation starts.
        fn_ResetBars();
        if (DecST != 0)
        {
            yield return new WaitForSeconds(0.5f);
            fn_ShowHpDec();
        }

        float oldHPFrag = Fragment.fillAmount;
        float newHPFrag = GetIllHPFragment();
        if (oldHPFrag != newHPFrag)
        {
            yield return new WaitForSeconds(0.5f);
            // A target of 0 is animated up to a full fill and then snapped to 0 below. For
            // example, 0.8 becomes 1.0 and then 0.
            if (newHPFrag == 0)
            {
                newHPFrag = 1;
            }
            while (Fragment.fillAmount != newHPFrag)
            {
                // The fill moves at one full bar per second.
                Fragment.fillAmount = Mathf.MoveTowards(Fragment.fillAmount, newHPFrag, Time.deltaTime);
                yield return null;
            }
        }

        // Compares the fresh illusory HP with the value cached in fn_SetHeroInfo, and shows the
        // floating number only when they differ.
        if (GetIllHP() - IllHP != 0)
        {
            yield return new WaitForSeconds(0.5f);
            fn_ShowIllHpDec();
        }

        Text_IllHpMax.text = "/" + GetIllHPMax();
        if (newHPFrag == 1)
        {  // 满HP -> 0
            Fragment.fillAmount = 0;
        }


        yield return new WaitForSeconds(0.5f);
        int newPower = GetIllPower();
        // The power gain is the new property value minus the cached illPow, and it is shown as "+
        // n" when nonzero.
        fn_ShowAddPower(newPower - illPow);

        yield return StartCoroutine(IE_BarNumShow(PowSlider, illPow, newPower, Text_POW));
        yield return StartCoroutine(IE_BarNumShow(ExpSlider, OldExp, NewExp));
        Debug.Log(ExpSlider.name + "  OldExp:" + OldExp + "  NewExp:" + NewExp);

        // A positive NewLV means a level-up. The exp bar first runs to NewExp, then restarts at 0
        // and runs to NextNewExp at the new level.
        if (NewLV > 0)
        {
            LevelUpQuestTips.self.Shell_ShowLevelUp(false);
            // 等级提升
            Text_LV.text = Localization.Get("IDS_HEROINFO_Level") + " " + NewLV.ToString();
            fn_ResetSlider(ExpSlider, 0, 0, 100);
            yield return StartCoroutine(IE_BarNumShow(ExpSlider, 0, NextNewExp));
            Debug.Log(ExpSlider.name + "  NextNewExp:" + NextNewExp);
        }
        // Remarks are evaluated only on a win.
        if (win_lose)
        {
            yield return StartCoroutine(fn_ShowRemarks());
        }
        ButtonExit.gameObject.SetActive(true);
    }


    void fn_SetGodText(bool win_lose)
    {
        KBEngine.Avatar avatar = UI.inst.player();
        // The power panel is visible only when MapParamArray[0] is 0.
        Panel_IllPow.gameObject.SetActive((avatar.MapParamArray[0] == 0));
        if (win_lose)
        {
            int spid = avatar.SpID;
            // The copper line appears only when MapParamArray[6] is 7 and spid is neither 0 nor
            // 100. The amount shown is Coppers[spid].
            if (avatar.MapParamArray[6] == 7 && spid > 0 && spid != 100)
            {
                int[] Coppers = new int[] { 0, 6, 7, 8, 10, 12, 15 };
                Text_Content.text = Localization.Get("IDS_ILLUSORY_CopperText") + Coppers[spid];
            }
            else
            {
                Text_Content.gameObject.SetActive(false);
            }
        }
        else
        {
            Text_Content.gameObject.SetActive(false);
        }
    }

    int GetIllPower()
    {
        // The property value is unboxed with an int cast, so it must be stored as an int.
        return (int)UI.inst.player().getDefinedProperty("illusoryPower");
    }

    int GetIllHP()
    {
        return (int)UI.inst.player().getDefinedProperty("illusoryHP");
    }

    int GetIllHPMax()
    {
        return (int)UI.inst.player().getDefinedProperty("illusoryMaxHP");
    }

    float GetIllHPFragment()
    {
        // Fill amount is the fraction per fragment times the fragment count.
        float fragment = RandomMap.self.PerHPFragment * (int)UI.inst.player().getDefinedProperty("illusoryHPFragment");
        return fragment;
    }



    //### 角色信息相关
    public void fn_SetHeroInfo(int sta)
    {
        KBEngine.Avatar avatar = UI.inst.player();
        ST = sta;
        HP = avatar.HeroHp;
        initHP = HP;
        Text_ST.text = ST.ToString();
        Text_HP.text = HP.ToString();
        // HeroIcon is indexed from 0 while CurHeroID_Base starts at 1.
        HeroPic.sprite = GetComponent<MainManager>().HeroIcon[avatar.CurHeroID_Base - 1];

        // 幻境
        illPow = GetIllPower();
        IllHP = GetIllHP();
        IllHPMax = GetIllHPMax();
        Text_IllHp.text = IllHP.ToString();
        Text_IllHpMax.text = "/" + IllHPMax.ToString();
        Fragment.fillAmount = GetIllHPFragment();
        Text_AddPOW.gameObject.SetActive(false);
    }

    public void fn_SetParament_StaminaHP(int decSt, int decHp)
    {
        Debug.Log("decSt:" + decSt + "  decHp:" + decHp);
        DecST = decSt;
        DecHP = decHp;
    }

    void fn_ShowHpDec()
    {
        if (DecST != 0)
        {
            float space_Num = Text_ST.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_ST.transform.position, new Vector2(0, space_Num), Text2DMove.NumberColor.White, DecST);
            // The delta is added, so negative values lower the shown stamina and HP.
            ST += DecST;
            Text_ST.text = ST.ToString();
        }
        if (DecHP != 0)
        {
            float space_Num = Text_HP.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_HP.transform.position, new Vector2(0, space_Num), Text2DMove.NumberColor.Red_Normal, DecHP);
            HP += DecHP;
            Text_HP.text = HP.ToString();
        }
    }

    void fn_ShowIllHpDec()
    {
        int curHp = GetIllHP();
        // The change is the fresh illusory HP minus the cached value, so a loss appears as a
        // negative number.
        int DecHp = curHp - IllHP;
        if (DecHp != 0)
        {
            float space_Num = Text_IllHp.transform.GetComponent<RectTransform>().sizeDelta.y * -0.5f;
            MainManager.self.Player1.TextNumScript.fn_NumTextShow(Text_IllHp.transform.position, new Vector2(0, space_Num), Text2DMove.NumberColor.Red_Normal, DecHp);
            Text_IllHp.text = curHp.ToString();
        }
    }

    void fn_ShowAddPower(int DecPW)
    {
        if (DecPW != 0)
        {
            Text_AddPOW.text = "+ " + DecPW;
            Text_AddPOW.gameObject.SetActive(true);
        }
    }

    public void fn_ShowBossSkim()
    {
        int spid = UI.inst.player().SpID;
        // spid 0 or 100 hides the skim button. Any other value shows it with the LevelAffect text.
        if (spid == 0 || spid == 100)  // boss 难度设置 (普通 :0 , 英雄 :1)
        {
            SkimButton.gameObject.SetActive(false);
        }
        else
        {
            SkimButton.gameObject.SetActive(true);
            SkimButton.FindChild("Smear/Text").GetComponent<Text>().text = Localization.Get(LevelAffect.self.affectText);
        }
    }


    IEnumerator fn_ShowRemarks()
    {
        List<Transform> RemarksState = new List<Transform>();
        KBEngine.Avatar avatar = UI.inst.player();
        int curHp = avatar.playerScript.HitPoint;
        // Full HP and exactly 1 HP are exclusive badges, and the other three can each be added on
        // top.
        if (curHp == initHP)
        {
            RemarksState.Add(Remarks.GetChild(0)); // 毫发无伤
        }
        else if (curHp == 1)
        {
            RemarksState.Add(Remarks.GetChild(1)); // 残血
        }
        if (BattleTime <= 3)
        {
            RemarksState.Add(Remarks.GetChild(2)); // 叹为观止
        }
        if (avatar.playerScript.KillNum >= 30)
        {
            RemarksState.Add(Remarks.GetChild(3)); // 战无不胜
        }
        if (avatar.playerScript.UseSkillNum >= 6)
        {
            RemarksState.Add(Remarks.GetChild(4)); // 漂亮
        }
        Debug.Log("ShowRemarks - curHp:" + curHp + "  initHP:" + initHP + "  BattleTime:" + BattleTime + "  KillNum:" + avatar.playerScript.KillNum + "  UseSkillNum:" + avatar.playerScript.UseSkillNum);
        // Earned remarks play one after another, and each gets its order index.
        for (int i = 0; i < RemarksState.Count; i++)
        {
            Transform child = RemarksState[i];
            if (child != null)
            {
                yield return StartCoroutine(BattleStatistics.self.IE_ShowRemark(child, i));
            }
        }
    }

} // end Class
