/*
 * Runs the battle chat panel. A short click on this object fans out five preset talk buttons, or a
 * single exit button in space types 4 and 5 and in watch mode; the panel hides again after five
 * seconds or on an outside click. The chosen talk is sent to the server and shown as a large
 * bubble for two seconds; opponent talks use a second bubble. Update polls two timers every frame:
 * one makes a robot opponent sometimes talk once per round, and one shows an animated thinking
 * bubble during the opponent's turn. isTalkOn and AutoHideTime_Talks are shared between the click
 * handler and the show and hide coroutines.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using KBEngine;
using LitJson;
using Avatar = KBEngine.Avatar;
using GameObject = UnityEngine.GameObject;

public class HeroTalk : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    /// <summary>
    /// Set in Start to the last instance that started.
    /// </summary>
    public static HeroTalk self;
    public PlayerScript playerScript;
    public RectTransform[] TalkArray = new RectTransform[5];
    public RectTransform TalkExit;
    bool isTalkOn = false;
    /// <summary>
    /// Rest positions recorded in Start; slot 4 is also used as the rest position of TalkExit.
    /// </summary>
    Vector2[] TalkOrgPosArray = new Vector2[5];
    public AnimationCurve ShowCurve;
    /// <summary>
    /// Seconds left before the open panel hides itself; a click resets it to 5.
    /// </summary>
    float AutoHideTime_Talks = 5;

    public GameObject SurrenderWindow;

    public GameObject TalkFrameSelf;
    public GameObject TalkFrameOpp;
    public GameObject TalkThinkOpp;

    Vector2 TalkFrameSelf_OrgPos;
    Vector2 TalkFrameOpp_OrgPos;
    float DownTime;


    /// <summary>
    /// Time of the last opponent talk or thinking bubble; both wait checks measure from it.
    /// </summary>
    public float OppTalkLastTime = 0;
    float RandomWaitTime = 8;
    float AutoAIWaitTime = 6;
    bool CheckTalkWait = false;
    Avatar avatarA = null;
    bool isShowed = false;
    bool isRoundStart = false;
    void Start()
    {
        for (int i = 0; i < TalkArray.Length; i++)
        {
            TalkOrgPosArray[i] = TalkArray[i].anchoredPosition;
        }

        TalkFrameSelf_OrgPos = TalkFrameSelf.GetComponent<RectTransform>().anchoredPosition;
        TalkFrameOpp_OrgPos = TalkFrameOpp.GetComponent<RectTransform>().anchoredPosition;

        // The surrender window must hold Surrender/Button_Ok and Surrender/Button_Cancel, or
        // GetComponent is called on a missing child.
        Button Button_Opk = SurrenderWindow.transform.FindChild("Surrender/Button_Ok").GetComponent<Button>();
        Button Button_Cel = SurrenderWindow.transform.FindChild("Surrender/Button_Cancel").GetComponent<Button>();
        Button_Opk.onClick.AddListener(Click_ExitButton);
        Button_Cel.onClick.AddListener(Click_CancelButton);
        self = this;
    }

    IEnumerator IE_ShowTalks()
    {
        isTalkOn = true;
        float Delay = 1;
        for (int i = 0; i < TalkArray.Length; i++)
        {
            TalkArray[i].gameObject.SetActive(true);
        }

        while (Delay > 0)
        {
            // Each frame subtracts the frame time and then raises the result to 1.4, so the value
            // shrinks faster than linearly; for example, 0.984 becomes about 0.978.
            Delay = Mathf.Clamp01(Delay - Time.deltaTime);
            Delay = Mathf.Pow(Delay, 1.4f);
            for (int i = 0; i < TalkArray.Length; i++)
            {
                // Each button lerps between its rest position and 70 percent of it by the curve's
                // value at Delay, so its final pose is given by the curve at 0.
                TalkArray[i].anchoredPosition = Vector2.Lerp(TalkOrgPosArray[i], TalkOrgPosArray[i]*0.7f, ShowCurve.Evaluate(Delay));
            }
            yield return null;
        }

        // Counts down only while the panel stays open; IE_HideTalks clears isTalkOn and ends this
        // wait early.
        while (AutoHideTime_Talks > 0 && isTalkOn)
        {
            AutoHideTime_Talks -= Time.deltaTime;
            if (AutoHideTime_Talks< 0)
            {
                AutoHideTime_Talks = 0;
            }
            yield return null;
        }
        // Skipped if something else already started hiding, so the hide does not run twice.
        if (isTalkOn)
        {
            StartCoroutine(IE_HideTalks());
        }   
    }

    IEnumerator IE_ShowTalkExit()
    {
        isTalkOn = true;
        float Delay = 1;
        TalkExit.gameObject.SetActive(true);
        while (Delay > 0)
        {
            Delay = Mathf.Clamp01(Delay - Time.deltaTime);
            Delay = Mathf.Pow(Delay, 1.4f);
            // The exit button uses the rest position of talk slot 4 rather than its own.
            TalkExit.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[4], TalkOrgPosArray[4] * 0.7f, ShowCurve.Evaluate(Delay));
            yield return null;
        }

        while (AutoHideTime_Talks > 0 && isTalkOn)
        {
            AutoHideTime_Talks -= Time.deltaTime;
            if (AutoHideTime_Talks < 0)
            {
                AutoHideTime_Talks = 0;
            }
            yield return null;
        }
        if (isTalkOn)
        {
            StartCoroutine(IE_HideTalks());
        }
    }


    IEnumerator IE_HideTalks()
    {
        // Cleared first so any show coroutine still waiting stops its countdown.
        isTalkOn = false;
        float Delay = 1;
        while (Delay > 0)
        {
            Delay = Mathf.Clamp01(Delay - Time.deltaTime);
            Delay = Mathf.Pow(Delay, 3);

            for (int i = 0; i < TalkArray.Length; i++)
            {
                // Moves back from 80 percent of the rest position to the full rest position as
                // Delay falls; cubing the value makes the move faster than when showing.
                TalkArray[i].anchoredPosition = Vector2.Lerp(TalkOrgPosArray[i]*0.8f, TalkOrgPosArray[i], Delay);
            }

            // TalkExit is moved and hidden too, whichever of the two panels was shown.
            TalkExit.anchoredPosition = Vector2.Lerp(TalkOrgPosArray[4]*0.8f, TalkOrgPosArray[4], Delay);
            yield return null;
        }
        for (int i = 0; i < TalkArray.Length; i++)
        {
            TalkArray[i].gameObject.SetActive(false);
        }
        TalkExit.gameObject.SetActive(false);
    }

    
    public void OnPointerDown(PointerEventData eventData)
    {
        {
            DownTime = Time.time;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Counts as a click only if released within 0.3 seconds of the press recorded in
        // OnPointerDown.
        if (Time.time - DownTime<=0.3f)
        {
            AutoHideTime_Talks = 5;
            if (!isTalkOn)
            {
                playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_DaDa);
                // Space types 4 and 5 and watch mode get only the exit button instead of the talk
                // list.
                if (playerScript.spaceType == 4 || playerScript.spaceType == 5 || World.self.isWatchMode)
                    StartCoroutine(IE_ShowTalkExit());
                else
                    StartCoroutine(IE_ShowTalks());
                
                TalkFrameSelf.SetActive(false);
                TalkFrameOpp.SetActive(false);
            }
        }        
    }


    private bool fn_IsInArray(RectTransform Rect)
    {
        bool InArray = false;
        for (int i = 0; i < TalkArray.Length; i++)
        {
            if (Rect == TalkArray[i])
            {
                InArray = true;
                break;
            }
        }
        return InArray;
    }

    void fn_ShowSurrenderWindow(bool OnOff)
    {
        SurrenderWindow.SetActive(OnOff);

        if (OnOff)
        {
            LocalizationText Text_Tittle = SurrenderWindow.transform.FindChild("Surrender/Bottom/LabBottom/Text").GetComponent<LocalizationText>();
            LocalizationText Text_Content = SurrenderWindow.transform.FindChild("Surrender/Bottom/ContentBoard/Text_Content").GetComponent<LocalizationText>();
            LocalizationText Text_ExitButton = SurrenderWindow.transform.FindChild("Surrender/Button_Ok/Text").GetComponent<LocalizationText>();
            // The title and the OK button share one key; watch mode shows exit texts and otherwise
            // surrender texts.
            Text_Tittle.KeyString = Text_ExitButton.KeyString = World.self.isWatchMode ? "IDS_BATTLE_WatchExit" : "IDS_BATTLE_Surrender";
            Text_Content.KeyString = World.self.isWatchMode ? "IDS_BATTLE_WatchExitText" : "IDS_BATTLE_SurrenderText";
        }
            
    }

    public void Click_SendTalk(int id)
    {
        // Button 5 opens the surrender window instead of sending a talk; either way the panel
        // hides.
        if (id == 5)
        {
            fn_ShowSurrenderWindow(true);
        }
        else
        {
            fn_ShowTalk_Me(id);
        }
        StartCoroutine(IE_HideTalks());
    }

    public void Click_LeaveNovice()
    {
        Avatar player = UI.inst.player();
        // Space type 4, or type 5 with a tutorial level above 100, leaves at once; all other cases
        // go through the surrender window.
        if (playerScript.spaceType == 4 || (playerScript.spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100))
        {
            TutorialBattle.self.Shell_LeaveNovice();
            player.reqLeaveNovice();
        }
        else
            fn_ShowSurrenderWindow(true);
    }


    public void fn_ShowTalk_Me(int id)
    {
        Avatar player = UI.inst.player();
        // Talk 0 is shown only locally and never sent to the server.
        if (player != null && id != 0)
            player.reqBattleTalk(id);
        StartCoroutine(IE_ShowTalk_Big(true, id));
        // Stopping by name before restarting means each new bubble gets a full two seconds instead
        // of being cut short by an earlier timer.
        StopCoroutine("IE_HideTalk_Me");
        StartCoroutine("IE_HideTalk_Me");
    }

    public void fn_ShowTalk_Opp(int id)
    {
        // A real opponent talk removes the thinking bubble and restarts the random wait, so the
        // two never overlap.
        fn_HideThinkFrame();
        fn_SetWaitTime();
        StartCoroutine(IE_ShowTalk_Big(false, id));
        StopCoroutine("IE_HideTalk_Opp");
        StartCoroutine("IE_HideTalk_Opp");
    }

    IEnumerator IE_ShowTalk_Big(bool me_opp, int id)
    {
        string Text_Tok = string.Empty;

        // Ids -1 to 15 map to localization keys; any other id keeps an empty key.
        switch (id)
        {
            case -1:
              Text_Tok = "IDS_BATTLE_TalkReceiveLeave";
            break;
            case 0:
                Text_Tok = "IDS_BATTLE_TalkReceive0";
            break;
            case 1:
            Text_Tok = "IDS_BATTLE_TalkReceive1";
            break;
            case 2:
            Text_Tok = "IDS_BATTLE_TalkReceive2";
            break;
            case 3:
            Text_Tok = "IDS_BATTLE_TalkReceive3";
            break;
            case 4:
            Text_Tok = "IDS_BATTLE_TalkReceive4";
            break;
            case 5:
            Text_Tok = "IDS_BATTLE_TalkReceive5";
            break;
            case 6:
            Text_Tok = "IDS_BATTLE_TalkReceive6";
            break;
            case 7:
            Text_Tok = "IDS_BATTLE_TalkReceive7";
            break;
            case 8:
            Text_Tok = "IDS_BATTLE_TalkReceive8";
            break;
            case 9:
            Text_Tok = "IDS_BATTLE_TalkReceive9";
            break;
            case 10:
            Text_Tok = "IDS_BATTLE_TalkReceive10";
            break;
            case 11:
            Text_Tok = "IDS_BATTLE_TalkReceive11";
            break;
            case 12:
            Text_Tok = "IDS_BATTLE_TalkReceive12";
            break;
            case 13:
            Text_Tok = "IDS_BATTLE_TalkReceive13";
            break;
            case 14:
            Text_Tok = "IDS_BATTLE_TalkReceive14";
            break;
            case 15:
            Text_Tok = "IDS_BATTLE_TalkReceive15";
            break;
        }

        // Talk 0 is shown without the bubble sound.
        if(id != 0)
            playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_Bubble);

        RectTransform CurTalkFrame = (me_opp ? TalkFrameSelf : TalkFrameOpp).GetComponent<RectTransform>();
        Vector2 OrgPos = me_opp ? TalkFrameSelf_OrgPos : TalkFrameOpp_OrgPos;
        CurTalkFrame.gameObject.SetActive(true);
        CurTalkFrame.GetChild(0).GetComponent<Text>().text = Localization.Get(Text_Tok);

        float Delay = 1;
        while (Delay > 0)
        {
            Delay = Mathf.Clamp01(Delay - Time.deltaTime);
            Delay = Mathf.Pow(Delay, 1.3f);
            CurTalkFrame.anchoredPosition = Vector2.Lerp(OrgPos, OrgPos * 0.4f, ShowCurve.Evaluate(Delay));
            // The bubble grows from 0.3 to full scale while it moves from 40 percent of its rest
            // position to the full rest position, both following the curve.
            CurTalkFrame.localScale = Vector2.Lerp(Vector2.one, Vector2.one*0.3f, ShowCurve.Evaluate(Delay));
            
            yield return null;
        }   

    }

    IEnumerator IE_HideTalk_Me()
    {
        float AutoHideTime_Big = 2;
        while (AutoHideTime_Big > 0)
        {
            AutoHideTime_Big -= Time.deltaTime;
            yield return null;
        }
        TalkFrameSelf.SetActive(false);

    }

    IEnumerator IE_HideTalk_Opp()
    {
        float AutoHideTime_Big = 2;
        while (AutoHideTime_Big > 0)
        {
            AutoHideTime_Big -= Time.deltaTime;
            yield return null;
        }
        TalkFrameOpp.SetActive(false);
    }


    public void Click_ExitButton()
    {
        UnityEngine.Debug.Log(">> 投降退出");
        playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_DaDa);
        fn_ShowSurrenderWindow(false);
        if (World.self.isWatchMode)
        {
            MainManager.self.fn_ExitBattle();
        }
        else
        {
            Avatar _player = UI.inst.player();
            _player.isSurrender = true;
            // Outside watch mode, surrender is flagged on the avatar before the exit request is
            // sent.
            _player.reqExitBattle(1);//退出

            // Outside space types 4 and 5, the player's own talk bubble 5 is shown. In type 5 the
            // illusory result shows only below tutorial level 100, so level 100 shows neither.
            if (playerScript.spaceType != 4 && playerScript.spaceType != 5)
                fn_ShowTalk_Me(5);
            else if (playerScript.spaceType == 5)
            {
                if (TutorialLevel.self.fn_GetCurLevel() < 100)
                    IllusoryBattle.self.shell_ShowResult_Illusory(playerScript.oppScript, 0.2f);
            }
        }
    }
    public void Click_CancelButton()
    {
        playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_DaDa);
        fn_ShowSurrenderWindow(false);
    }


    ///对面对话
    void fn_CheckShowOppTalk_Wait()
    {
        if (avatarA == null)
            avatarA = UI.inst.playerA();
        
        // The thinking bubble starts only on the opponent's turn, while the end panel is hidden,
        // checking is on and the random wait has passed.
        if (avatarA != null && !avatarA.isSelfRound && !MainManager.self.EndPanel.activeSelf && CheckTalkWait && Time.time - OppTalkLastTime > RandomWaitTime)
        {
            StopCoroutine("IE_ShowThinkFrame");
            StartCoroutine("IE_ShowThinkFrame");
        }        
    }

    IEnumerator IE_ShowThinkFrame()
    {
        // Resetting the wait time at once makes the condition in fn_CheckShowOppTalk_Wait false,
        // so the bubble is not restarted on every frame.
        fn_SetWaitTime();
        TalkThinkOpp.SetActive(true);
        Text Text_Think = TalkThinkOpp.transform.GetChild(0).GetComponent<Text>();
        byte count = 0;
        Text_Think.text = string.Empty;
        while (count < 9 && TalkThinkOpp.activeSelf)
        {
            // The cycle runs ".", "..", "...", "...", then empty, then again up to "...". That is
            // nine 0.3 second steps, about 2.7 seconds, unless the frame is hidden sooner.
            int curId = count % 5;

            Text_Think.text = curId != 4 ? (curId < 3 ? Text_Think.text + "." : "...") : string.Empty;
            yield return new WaitForSeconds(0.3f);
            count++;
        }
        fn_HideThinkFrame();
    }

    public void fn_HideThinkFrame()
    {
        TalkThinkOpp.SetActive(false);
    }
    public void fn_StartCheckTalkWait(bool Check)
    {
        CheckTalkWait = Check;
        if (Check)
        {
            fn_SetWaitTime();
        }
    }
    void fn_SetWaitTime()
    {
        OppTalkLastTime = Time.time;
        // The integer overload excludes its upper bound, so the wait is 5 to 15 whole seconds.
        RandomWaitTime = Random.Range(5, 16);
    }

    public void fn_StartRandomAIAutoTalk() 
    {
        isRoundStart = true;
        isShowed = false;
        OppTalkLastTime = Time.time;
        // On round "1" the robot waits 2 or 3 seconds, and later 4 to 7.
        if (MainManager.self.Text_DecRound.text == "1")
        AutoAIWaitTime = Random.Range(2, 4);
        else
            AutoAIWaitTime = Random.Range(4, 8);
    }

    public void fn_RandomAIAutoTalk_Wait()
    {
        // The guards allow at most one talk per round, only from a robot opponent, only outside
        // space types 4 and 5, and only after AutoAIWaitTime has passed.
        if (playerScript.oppScript.AVATAR == null) return;
        if (playerScript.spaceType == 4 || playerScript.spaceType == 5) return;
        if (!playerScript.oppScript.AVATAR.fn_isRobot()) return;
        if (isShowed || !isRoundStart) return;
        if (Time.time - OppTalkLastTime < AutoAIWaitTime) return;
        if (playerScript.AVATAR.isSelfRound && !playerScript.ActivePlayer) return;
        int Rann = UnityEngine.Random.Range(0, 100);
        if (MainManager.self.Text_DecRound.text == "1")
        {
            // Round 1 gives a 20 percent chance of talk 1. isShowed is set even when the roll
            // fails, so there is no retry that round.
            if (Rann < 20)
                fn_ShowTalk_Opp(1);
            isShowed = true;
        }
        else
        {
            if (MainManager.self.EndPanel.activeSelf)
                return;
            isShowed = true;
            // Later rounds give a 5 percent chance. Range(1, 4) yields 1 to 3, and 3 is changed to
            // 4, so the talk is 1, 2 or 4.
            if (Rann < 5)
            {
                Rann = UnityEngine.Random.Range(1, 4);

                if (Rann == 3)
                {
                    Rann = 4;
                }
                fn_ShowTalk_Opp(Rann);
            }
        }
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            GameObject SelectObj = playerScript.EvtSys.currentSelectedGameObject;
            // Because && binds tighter than ||, the panel hides whenever nothing is selected.
            // Otherwise it hides only if the panel is open and the selection is some other object
            // that is neither a talk button nor the exit button.
            if (SelectObj == null || SelectObj != gameObject && SelectObj && !fn_IsInArray(SelectObj.GetComponent<RectTransform>()) && SelectObj != TalkExit.gameObject && isTalkOn)
                StartCoroutine(IE_HideTalks());
        }
        // Both timers are polled every frame, after the click handling.
        fn_RandomAIAutoTalk_Wait();
        fn_CheckShowOppTalk_Wait();
    }
}
