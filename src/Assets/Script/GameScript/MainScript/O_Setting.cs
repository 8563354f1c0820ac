/*
 * Settings panel that mirrors PlayerPrefs flags into toggles, forwards volume and language
 * changes, and sends feedback messages under a daily count. Each flag uses 0 for unset, 1 for on
 * and 2 for off, so a missing key can be told apart from an explicit off. Each getter writes its
 * default on first read, and each click handler writes 1 or 2 from its toggle. fn_Init must run
 * before any handler, since it looks up the toggles and slider the handlers read.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class O_Setting : MonoBehaviour
{
    Toggle Toggle_ShowGrid;
    Toggle Toggle_ShowOutline;
    Toggle Toggle_ShowView;
    Toggle Toggle_ShowShadow;
    Toggle Toggle_Shake;
    Toggle Toggle_UseBlackFade;
    Slider Slider_Volume;

    public InputField InputField_Message;
    public InputField InputField_Email;
    public Text Text_NumShow;

    /// <summary>
    /// Daily message limit, replaced in fn_Init from the base settings table.
    /// </summary>
    int MessageNum = 3;
    /// <summary>
    /// Last text sent by this instance, held in memory only, so an immediate repeat can be refused.
    /// </summary>
    string backMessage = string.Empty;
    void Start()
    {

    }
    public void fn_Init()
    {
        Toggle_ShowGrid = transform.FindChild("Frame/Bottom/Group1/Toggle_ShowGrid").GetComponent<Toggle>();
        Toggle_ShowOutline = transform.FindChild("Frame/Bottom/Group1/Toggle_ShowOutline").GetComponent<Toggle>();
        Toggle_ShowShadow = transform.FindChild("Frame/Bottom/Group1/Toggle_ShowShadow").GetComponent<Toggle>();
        Toggle_ShowView = transform.FindChild("Frame/Bottom/Group1/Toggle_ShowView").GetComponent<Toggle>();
        Toggle_Shake = transform.FindChild("Frame/Bottom/Group1/Toggle_Shake").GetComponent<Toggle>();
        Toggle_UseBlackFade = transform.FindChild("Frame/Bottom/Group1/Toggle_UseBlackFade").GetComponent<Toggle>();

        Slider_Volume = transform.FindChild("Frame/Bottom/Group1/Slider_Volume/Slider").GetComponent<Slider>();

        Toggle_ShowGrid.isOn = fn_GetShowBattleGrid();
        Toggle_ShowOutline.isOn = fn_GetShowBattleOutline();
        Toggle_ShowShadow.isOn = fn_GetShowBattleShadow();
        Toggle_ShowView.isOn = fn_GetShowBattleView();
        Toggle_Shake.isOn = fn_GetUseAttackShake();
        Toggle_UseBlackFade.isOn = fn_GetUseBlackFade();

        Slider_Volume.value = UI.inst.fn_GetGlobalVolume();
        // The table value goes through its string form, so it must be integer text.
        MessageNum = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "MessageNum").ToString());
        // On the first login of a new day, the sent-message counter stored in PlayerPrefs restarts
        // at 0.
        if (UI.inst.isChangeDay_Login)
        {
            PlayerPrefs.SetInt("MessageNum", 0);
        }
        fn_SetNumShow();
    }
    void fn_SetNumShow()
    {
        // Shows messages sent today over the limit, for example 1/3.
        Text_NumShow.text = PlayerPrefs.GetInt("MessageNum") + "/" + MessageNum;
    }
    #region 战斗动画设置
    /// <summary>
    /// The grid flag defaults to off (2) when unset; the flags below default to on (1).
    /// </summary>
    bool fn_GetShowBattleGrid()
    {
        if (PlayerPrefs.GetInt("ShowBattleGrid") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleGrid", 2);
        }
        return PlayerPrefs.GetInt("ShowBattleGrid") == 1;
    }
    public void Click_ToggleChange_Grid()
    {
        PlayerPrefs.SetInt("ShowBattleGrid", Toggle_ShowGrid.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleOutline()
    {
        if (PlayerPrefs.GetInt("ShowBattleOutline") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleOutline", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleOutline") == 1;
    }
    public void Click_ToggleChange_Outline()
    {
        PlayerPrefs.SetInt("ShowBattleOutline", Toggle_ShowOutline.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleShadow()
    {
        if (PlayerPrefs.GetInt("ShowBattleShadow") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleShadow", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleShadow") == 1;
    }
    public void Click_ToggleChange_Shadow()
    {
        PlayerPrefs.SetInt("ShowBattleShadow", Toggle_ShowShadow.isOn ? 1 : 2);
    }

    bool fn_GetShowBattleView()
    {
        if (PlayerPrefs.GetInt("ShowBattleView") == 0)
        {
            PlayerPrefs.SetInt("ShowBattleView", 1);
        }
        return PlayerPrefs.GetInt("ShowBattleView") == 1;
    }
    public void Click_ToggleChange_View()
    {
        PlayerPrefs.SetInt("ShowBattleView", Toggle_ShowView.isOn ? 1 : 2);
    }
    #endregion
    #region 攻击震动
    bool fn_GetUseAttackShake()
    {
        if (PlayerPrefs.GetInt("UseAttackShake") == 0)
        {
            PlayerPrefs.SetInt("UseAttackShake", 1);
        }
        return PlayerPrefs.GetInt("UseAttackShake") == 1;
    }
    public void Click_ToggleUseAttackShake()
    {
        PlayerPrefs.SetInt("UseAttackShake", Toggle_Shake.isOn ? 1 : 2);
    }
    #endregion
    #region 分镜
    public bool fn_GetUseBlackFade()
    {
        if (PlayerPrefs.GetInt("UseBlackFade") == 0)
        {
            PlayerPrefs.SetInt("UseBlackFade", 1);
        }
        return PlayerPrefs.GetInt("UseBlackFade") == 1;
    }
    public void Click_ToggleUseBlackFade()
    {
        PlayerPrefs.SetInt("UseBlackFade", Toggle_UseBlackFade.isOn ? 1 : 2);
    }
    #endregion
    #region 音量控制
    /// <summary>
    /// Volume is stored through UI.inst; MainSound is refreshed only when an instance exists.
    /// </summary>
    public void Drag_SliderVolume()
    {
        UI.inst.fn_SetGlobalVolume(Slider_Volume.value);
        if (MainSound.self)
        {
            MainSound.self.fn_SetVolume();
        }
    }
    #endregion
    #region 语言切换
    public void Click_SwitchLanguages(string LanguageName)
    {
        Localization.SwitchLanguage(LanguageName);
    }
    #endregion
    #region 留言相关
    /// <summary>
    /// Removes one trailing character per call whenever the laid-out text is taller than its box,
    /// so an overflow of several characters takes several calls. The limit notice appears only when
    /// isEnd is true.
    /// </summary>
    public void Input_StringLimit(bool isEnd)
    {
        float TextHeight = InputField_Message.textComponent.preferredHeight;
        Rect BackImageSize = InputField_Message.textComponent.rectTransform.rect;
        string MessageText;
        if (TextHeight > BackImageSize.height)
        {
            MessageText = InputField_Message.text;
            if (MessageText != string.Empty)
            {
                InputField_Message.text = InputField_Message.textComponent.text = MessageText.Substring(0, MessageText.Length - 1);
                if (isEnd)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_StrLimit"));
                }
            }
        }
        Debug.Log(UI.inst.fn_GetGlobalVolume());
    }
    public void Click_SendMessage()
    {
        // This local holds the count sent today and hides the field of the same name;
        // this.MessageNum is the limit.
        int MessageNum = PlayerPrefs.GetInt("MessageNum");
        // Checks run in order: blank text, daily limit, then same text as the last send. Each
        // refusal leaves the counter unchanged.
        if (InputField_Message.text.Trim() == string.Empty)
        {
            Debug.Log("不能发送空内容");
            return;
        }
        if (MessageNum >= this.MessageNum)
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_NumLimit"));
            return;
        }
        if (InputField_Message.text == this.backMessage)
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_SETTINGS_SameText"));
            return;
        }
        // The count and remembered text are updated before the request is sent; then both inputs
        // clear and the counter label refreshes.
        PlayerPrefs.SetInt("MessageNum", MessageNum + 1);
        backMessage = InputField_Message.text;
        KBEngine.Avatar player1 = UI.inst.player();
        player1.reqSendSuggest(InputField_Message.text, InputField_Email.text);
        InputField_Message.text = string.Empty;
        InputField_Email.text = string.Empty;

        RandomMap.self.fn_OpenFrame_Tips(Localization.Get("IDS_SETTINGS_SendSuccess"), null);
        fn_SetNumShow();
    }
    #endregion
}
