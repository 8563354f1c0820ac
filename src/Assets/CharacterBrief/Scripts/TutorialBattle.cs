/*
 * Runs the in-battle tutorial UI: it reads per-level rows from `TutorialLevelJson` (title, intro
 * texts, hand-tip positions, talks) and step-by-step guide rows from `TutorialJson`. It shows them
 * as typewriter text, dialogue frames, a looping hand-pointer animation, pulsing highlight frames
 * and result panels. `fn_InitNovicePara` must run before `fn_ShowNoviceText` and `fn_GetNextText`,
 * since it fills `LevelText` and `posArray` and resets the text and talk cursors. Guide steps
 * advance through `Click_NextTip`, which picks a panel from each row and stores it in the shared
 * `CurTutRow`. `tipPos1`/`tipPos2` are written by several methods and read by the hand-tip
 * coroutine. A level result arrives through `fn_SetNoviceResult` and is consumed by
 * `IE_ShowNoviceResult`, which waits until that value is no longer -1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;


public class TutorialBattle : MonoBehaviour
{
    /// <summary>
    /// Singleton handle set in `Awake`; if more than one instance wakes, the last one wins.
    /// </summary>
    public static TutorialBattle self;
    private MainManager MainScript;

    public RectTransform NoticeResult;
    public RectTransform LastResult;
    public RectTransform TitleFrame;
    public RectTransform TalksParent;
    public Text TitleText;
    public Text IntroduceText;
    /// <summary>
    /// Intro texts of the current level, split on '*'; indexed by `CurTextID`.
    /// </summary>
    private string[] LevelText;
    /// <summary>
    /// Index of the intro text on screen; -1 means none, and `fn_GetNextText` wraps back to -1
    /// after the last text.
    /// </summary>
    private int CurTextID = -1;
    /// <summary>
    /// Index into `talksArray`; -1 before the first talk, so the first `Click_NextTalk` shows entry
    /// 0.
    /// </summary>
    private int CutTalkID = -1;
    public GameObject Text_TutDone;

    private IEnumerator HandTipIE;
    /// <summary>
    /// One hand-tip entry per intro text id: "0", "100" or "area1,pos1,area2,pos2", parsed in
    /// `fn_ShowNoviceText`.
    /// </summary>
    private string[] posArray = new string[] { };
    /// <summary>
    /// Start point of the hand motion; `Vector3.zero` means no tip, and `fn_StartHandTips` then
    /// does nothing.
    /// </summary>
    private Vector3 tipPos1 = Vector3.zero;
    private Vector3 tipPos2 = Vector3.zero;
    private Vector2 simTipPos = Vector2.zero;
    public RectTransform HPAP_Black;
    public RectTransform Skill_Black;
    public RectTransform BombFrame_Black;
    public RectTransform TipFrame_Black;
    public RectTransform ViewFrame;
    public RectTransform Button_ViewSkill;
    public RectTransform SimTips;
    public RectTransform MaskFrame;
    public RectTransform TutorialEnd_Black;
    private Image Image_WinLose;
    public bool isHandShow;
    /// <summary>
    /// True while no guide sequence is running; `fn_SetLevelFirstTip` clears it and `Click_NextTip`
    /// sets it again when the rows end.
    /// </summary>
    public bool isDoneTut = true;
    private string[] talksArray = new string[] { };

    /// <summary>
    /// Pending level result: -1 means not yet known; `IE_ShowNoviceResult` branches on 0, 1, 2 and
    /// 3 and sets it back to -1 on most paths.
    /// </summary>
    public int WD_NoviceResult = -1;
    void Awake()
    {
        self = this;
        MainScript = GetComponent<MainManager>();
        // Needs `TutorialEnd_Black` assigned and a `MainManager` on the same GameObject, or
        // `Awake` throws before the script is usable.
        Image_WinLose = TutorialEnd_Black.FindChild("LastResult/TopPanel/Image_WinLost").GetComponent<Image>();
    }

    void Start()
    {
    }
    // 设置教学关的计算结果
    public void fn_SetNoviceResult(int value){
        WD_NoviceResult = value;
    }
    public void fn_ShowNoviceResult()
    {
        Debug.Log("打开教学关结果界面:"+WD_NoviceResult);
        StartCoroutine(IE_ShowNoviceResult());
    }
    /// <summary>
    /// Shows the end-of-level outcome once a result exists, branching on `WD_NoviceResult` and on
    /// the level's `nextLevel` column.
    /// </summary>
    IEnumerator IE_ShowNoviceResult()
    {
        Debug.Log("计算结果显示： WD_NoviceResult "+WD_NoviceResult);
        // The hand pointer is stopped first so it does not keep looping over the result panel.
        fn_StopHandTips();
        // The level is read before the wait, so the panel refers to the level that was current
        // when the coroutine started.
        int curLevel = TutorialLevel.self.fn_GetCurLevel();
        // Polls once per frame until `fn_SetNoviceResult` stores a value.
        while (WD_NoviceResult == -1)
        {
            yield return null;
        }
        // Result 0 leaves the value at 0 and shows nothing; a later call then skips the wait
        // unless a new value is set.
        if(WD_NoviceResult==0)
            yield break;

        // Result 2 clears the pending value and shows no panel.
        if(WD_NoviceResult==2)
        {
            WD_NoviceResult = -1 ;
            yield break ;
        }

        MainScript.fn_EndButtonEnable(false);

        int nextLevelValue = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, curLevel, "nextLevel").ToString());
        // With `nextLevel` -5 only `LastResult` is shown after one second; no notice panel, music
        // switch or text hiding happens on this path.
        if(nextLevelValue == -5)
        {
            yield return new WaitForSeconds(1f);
            LastResult.gameObject.SetActive(true);
        }
        else
        {
            Transform NoticeTrans = NoticeResult.Find("NoticeResult");
            Text txt = NoticeTrans.FindChild("BottomFrame/Text_Tale").GetComponent<Text>();
            Button Button_Reset = NoticeTrans.FindChild("Button_Reset").GetComponent<Button>();
            Button Button_Restart = NoticeTrans.FindChild("Button_Restart").GetComponent<Button>();
            Button Button_LeaveNovice = NoticeTrans.FindChild("Button_LeaveNovice").GetComponent<Button>();
            Button Button_Next = NoticeTrans.FindChild("Button_Next").GetComponent<Button>();
            
            // Values other than 1 and 3 still show `NoticeResult`, with the text and buttons left
            // as they were last set.
            if (WD_NoviceResult == 1)
            {
                Debug.Log("操作错误");
                yield return new WaitForSeconds(1f);
                txt.text = "很遗憾，没有通过。";
                Button_Reset.gameObject.SetActive(true);
                Button_Restart.gameObject.SetActive(false);
                Button_LeaveNovice.gameObject.SetActive(false);
                Button_Next.interactable = false;
            }
            else if (WD_NoviceResult == 3)
            {
                // The "done" title animation runs alongside this coroutine; the extra 1.5 s wait
                // lets it finish before the panel decides what to show.
                yield return new WaitForSeconds(.5f);
                StartCoroutine(Anim_TitleDoneShow());
                yield return new WaitForSeconds(1.5f);
                int isBase = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, curLevel, "base").ToString());  
                int nextIsBase = nextLevelValue > 0 ? int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, nextLevelValue, "base").ToString()) : 0;
                Debug.Log("成功过关 nextLevelValue:"+nextLevelValue+"  curLevel:"+curLevel+"  isBase:"+isBase+"  nextIsBase:"+nextIsBase);
                // Auto-advance case: for example, current level 5 with base 1 whose `nextLevel` is
                // 6, also base 1, goes straight to level 6 with no panel. Levels 60 and above
                // always show the panel.
                if(isBase==1 && curLevel < 60 && nextLevelValue > 0 && nextIsBase == 1){
                    Click_EntryNextLevel() ;
                    WD_NoviceResult = -1 ;
                    yield break ;
                }                
                txt.text = "恭喜您！顺利通过！";
                Button_Reset.gameObject.SetActive(false);
                Button_Restart.gameObject.SetActive(true);
                // A `nextLevel` of 0 offers leaving the tutorial; any other value offers the
                // next-level button.
                if (nextLevelValue == 0)
                {
                    Button_LeaveNovice.gameObject.SetActive(true);
                }
                else
                {
                    Button_Next.gameObject.SetActive(true);
                }
                Button_Next.interactable = true;
            }
            NoticeResult.gameObject.SetActive(true);
            // The win music plays only for result 3; every other value that reaches here gets the
            // lose music.
            BG_BGM.self.fn_SwitchEndSound(WD_NoviceResult == 3);
            fn_HideNoviceText();
        }
        WD_NoviceResult = -1;
    }


    public void Click_RestartCurLevel()
    {
        NoticeResult.gameObject.SetActive(false);
        // Asks the server side to re-enter the same level, rather than reloading it locally.
        UI.inst.player().reqEnterNovice(TutorialLevel.self.fn_GetCurLevel());
    }

    public void Click_reqResetLevel()
    {
        NoticeResult.gameObject.SetActive(false);
        UI.inst.player().reqResetNovice();
    }

    public void Click_LeaveNovice()
    {
        UI.inst.player().reqLeaveNovice();
    }
    /// <summary>
    /// Cleanup run when leaving the tutorial: clears the loaded-battle flag and stops the text, the
    /// battle music and both hand-motion sources.
    /// </summary>
    public void Shell_LeaveNovice()
    {
        UI.inst.player().isLoadedBattle = false;
        fn_HideNoviceText();
        World.self.bg_bgm.fn_StopBattleBGM();
        fn_StopHandTips();
        World.self.mainManager.fn_StopHandMotion_Tutorial();
    }
    /// <summary>
    /// Moves on after a level: a positive next level is requested from the player object; otherwise
    /// the battle music stops and `TutorialLevel` re-enters the tutorial with that value.
    /// </summary>
    public void Click_EntryNextLevel()
    {
        int nextLevel = TutorialLevel.self.fn_GetNextLevel();
        Debug.Log("nextLevel:"+nextLevel);
        if (nextLevel > 0)
        {
            UI.inst.player().reqEnterNovice(nextLevel);
        }
        else
        {
            if (World.self.bg_bgm)
            {
                World.self.bg_bgm.fn_StopBattleBGM();
            }
            StartCoroutine(TutorialLevel.self.IE_EntryTutorial(true, nextLevel));
        }
        NoticeResult.gameObject.SetActive(false);
        LastResult.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fades the title in over about a third of a second while its height shrinks from 150 to 88,
    /// holds it for 2 s, then reverses. The `cg` checks end the loops if the CanvasGroup is
    /// destroyed mid-animation.
    /// </summary>
    public IEnumerator Anim_TitleTextShow(int level)
    {
        TitleFrame.gameObject.SetActive(true);
        RectTransform TitleRect = TitleFrame.GetComponent<RectTransform>();
        CanvasGroup cg = TitleFrame.GetComponent<CanvasGroup>();
        TitleRect.sizeDelta = new Vector2(TitleRect.sizeDelta.x, 150f);
        cg.alpha = 0f;
        // One frame is yielded before fading, so the reset alpha and height are applied before the
        // first step.
        yield return null ;
        while (cg && cg.alpha < 1f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.deltaTime * 3f);
            TitleRect.sizeDelta = new Vector2(TitleRect.sizeDelta.x,Mathf.Lerp(150f,88f,cg.alpha));
            yield return null;
        }
        yield return new WaitForSeconds(2f);
        while (cg && cg.alpha > 0f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 0f, Time.deltaTime * 3f);
            TitleRect.sizeDelta = new Vector2(TitleRect.sizeDelta.x,Mathf.Lerp(88f,150f,1f-cg.alpha));
            yield return null;
        }
        if (TitleFrame)
        {
            TitleFrame.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the "done" text in at rate 3 while its scale drops from 2 to 1, holds it for 1 s, then
    /// fades it out faster (rate 5, about 0.2 s) while it grows back toward 2.
    /// </summary>
    public IEnumerator Anim_TitleDoneShow()
    {
        Text_TutDone.SetActive(true);
        RectTransform TitleRect = Text_TutDone.GetComponent<RectTransform>();
        CanvasGroup cg = Text_TutDone.GetComponent<CanvasGroup>();
        TitleRect.localScale = Vector3.one * 2;
        cg.alpha = 0f;
        while (cg && cg.alpha < 1f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 1f, Time.deltaTime * 3f);
            TitleRect.localScale = Vector3.one * Mathf.Lerp(2f, 1f, cg.alpha);
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        while (cg && cg.alpha > 0f)
        {
            cg.alpha = Mathf.MoveTowards(cg.alpha, 0f, Time.deltaTime * 5f);
            TitleRect.localScale = Vector3.one * Mathf.Lerp(2f, 1f, cg.alpha);
            yield return null;
        }
        Text_TutDone.SetActive(false);
    }

    /// <summary>
    /// Loads the level's localized talk string split on '*'. An empty string splits to one empty
    /// entry, so the talk frame is hidden. Otherwise the first talk is shown, which relies on
    /// `CutTalkID` being -1, as `fn_InitNovicePara` and a finished talk sequence leave it.
    /// </summary>
    public void fn_SetNoviceTalks(int level)
    {
        string talks = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "talks").ToString());
        talksArray = talks.Split(new char[] { '*' });
        if (talksArray.Length > 0 && talksArray[0] != string.Empty)
        {
            TalksParent.gameObject.SetActive(true);
            Click_NextTalk();
        }
        else
        {
            TalksParent.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Prepares a level's intro: title, intro texts, hand-tip entries and reset cursors, and also
    /// the guide sequence for levels above 100.
    /// </summary>
    public void fn_InitNovicePara(int level)
    {
        TitleFrame.gameObject.SetActive(true);
        Debug.Log("fn_SetNoviceText: Level:" + level);
        int textPos = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "textPos").ToString());
        // `textPos` 0 puts the intro text at vertical position -380; any other value puts it at
        // 450. The horizontal position is kept.
        int x = textPos == 0 ? -380 : 450;
        IntroduceText.rectTransform.anchoredPosition = new Vector2(IntroduceText.rectTransform.anchoredPosition.x, x);

        TitleText.text = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "levelName").ToString());
        // The intro strings are stored as they appear in the table, split on '*', and are not
        // passed through `Localization` here.
        LevelText = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "introduce").ToString().Split(new char[] { '*' });
        CurTextID = -1;
        CutTalkID = -1;
        string posStr = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "handTip").ToString();
        posArray = posStr.Split(new char[] { '*' });
        // `Split` always returns at least one element, so `posArray[0]` exists even for an empty
        // column.
        Debug.Log("posArray:"+posArray.Length+"  posArray[0]:"+posArray[0]);

        // 如果是第几回合之后的关卡
        if(level>100){
            fn_SetLevelFirstTip(level);
        }
    }
    public int fn_GetCurTextID()
    {
        return CurTextID;
    }

    /// <summary>
    /// Schedules the round-end hint only when no guide sequence is active. Stopping the coroutine
    /// by name first keeps just one 5-second wait running.
    /// </summary>
    public void Shell_CheckRoundEndHandTip()
    {
        if(!isDoneTut){
            return ;
        }
        StopCoroutine("IE_WaitRoundEndHandTip");
        StartCoroutine("IE_WaitRoundEndHandTip");
    }
    /// <summary>
    /// After 5 s, points the hand at the end position only when the first three barrack slots hold
    /// no soldiers and the player has 0 action points. `Barrack` must have at least three children.
    /// </summary>
    IEnumerator IE_WaitRoundEndHandTip()
    {
        var avatar = UI.inst.player();
        Debug.Log(">> IE_WaitRoundEndHandTip");
        var delay = 5f ;
        while(delay>0){
            delay -= Time.deltaTime ;
            yield return null ;
        }
        var isHasSoldier = false ;
        for(int i=0;i<3;i++){
            if(avatar.playerScript.Barrack.GetChild(i).childCount>0){
                isHasSoldier = true ;
                break ;
            }
        }
        Debug.Log("isHasSoldier:"+isHasSoldier+"  isDoneTut:"+isDoneTut);
        // `isDoneTut` is checked again because a guide sequence may have started during the wait.
        if(isDoneTut && !isHasSoldier && avatar.playerScript.ActionPoints == 0){
            fn_SetEndHandTipPos();
            fn_StartHandTips();
        }
    }

    void fn_SetEndHandTipPos()
    {
        Debug.Log(">> fn_SetEndHandTipPos");
        // 直接按教学关的回合结束提示位置
        tipPos1 = new Vector3(3.8f, 0f, -.6f);
        tipPos2 = tipPos1 ;
    }

    /// <summary>
    /// Shows intro text `id` with typewriter animation and starts its hand tip; ids below 0 or
    /// above 100 are ignored.
    /// </summary>
    public void fn_ShowNoviceText(int id)
    {
        if (id <= -1 || id > 100)
        {
            return;
        }
        Debug.Log("显示主文本  id:" + id + "  posArray.Length:" + posArray.Length + "  pos:" + (posArray[0]) + "    LevelTextLength:" + LevelText.Length);
        // Cleared so that an empty or unrecognised tip entry leaves the hand off:
        // `fn_StartHandTips` returns early on a zero `tipPos1`.
        tipPos1 = Vector3.zero;
        // Text is shown only when `id` is in range and the intro column was not empty.
        if (id <= LevelText.Length-1 && LevelText[0] != string.Empty)
        {
            CurTextID = id;
            shell_Anim_DnyTextShow(IntroduceText, LevelText[CurTextID]);
        }

        if (id <= posArray.Length-1 && posArray[0] != string.Empty)
        {
            string curPosStr = posArray[id];
            Debug.Log("TipsPos:" + curPosStr);
            if (curPosStr != string.Empty)
            {
                if(curPosStr == "0"){
                    fn_SetEndHandTipPos();    
                }else if(curPosStr == "100"){
                    tipPos1 = new Vector3(3.82f, 0f, -7.2f);
                    tipPos2 = tipPos1 ;
                }else{
                    // Example "3,0,2,4": from barrack slot 0 of Player1 to child 4 of Player2. An
                    // area value other than those handled leaves that tip point unchanged: zero
                    // for `tipPos1`, the previous value for `tipPos2`.
                    string[] Array = curPosStr.Split(new char[] { ',' });
                    int area1 = int.Parse(Array[0]);
                    int pos1 = int.Parse(Array[1]);
                    int area2 = int.Parse(Array[2]);
                    int pos2 = int.Parse(Array[3]);
                    if (area1 == 1)
                    {
                        tipPos1 = GetComponent<MainManager>().Player1.transform.GetChild(pos1).position;
                    }
                    else if (area1 == 3)
                    {
                        tipPos1 = GetComponent<MainManager>().Player1.Barrack.GetChild(pos1).position;
                    }
                    if (area2 == 1)
                    {
                        tipPos2 = GetComponent<MainManager>().Player1.transform.GetChild(pos2).position;
                    }
                    else if (area2 == 2)
                    {
                        tipPos2 = GetComponent<MainManager>().Player2.transform.GetChild(pos2).position;
                    }
                }
                fn_StartHandTips();
            }
        }
    }
    public void fn_HideNoviceText()
    {
        IntroduceText.gameObject.SetActive(false);
    }

    private IEnumerator DnyTextIE;
    private Text DnyText;
    /// <summary>
    /// Starts the typewriter effect on `text`. Only a running animation on the same Text is
    /// stopped, so an animation on a different Text keeps going.
    /// </summary>
    public void shell_Anim_DnyTextShow(Text text, string AllString)
    {
        if (DnyTextIE != null && DnyText == text)
        {
            StopCoroutine(DnyTextIE);
        }
        DnyText = text;
        DnyTextIE = Anim_DnyTextShow(text, AllString);
        StartCoroutine(DnyTextIE);
    }
    /// <summary>
    /// Reveals a string one character per 0.02 s with a tick sound, then shows the full rich-text
    /// string and enables a sibling `Button_Ok` if one exists.
    /// </summary>
    IEnumerator Anim_DnyTextShow(Text text, string AllString)
    {
        string newStr = AllString;
        // Removes every "<...>" tag before revealing, so partial markup never shows; for example
        // "a<b>c</b>" is revealed as "a", then "ac".
        while (newStr.Contains("<"))
        {//<color=#FFCC00FF>开篇池</color>
            int start = newStr.IndexOf("<");
            int end = newStr.IndexOf(">");
            newStr = newStr.Replace(newStr.Substring(start, end - start + 1), string.Empty);
        }

        text.gameObject.SetActive(true);
        string CurString = string.Empty;
        while (CurString.Length != newStr.Length)
        {
            CurString += newStr[CurString.Length];
            text.text = CurString;
            // The tick sound is skipped for the last characters, counted against the length of the
            // string with its tags still in.
            if(CurString.Length<AllString.Length-2){
                TutorialLevel.self.fn_PlayFX(1);
            }
            yield return new WaitForSeconds(0.02f);
        }
        // Puts the tags back once all plain characters are shown.
        text.text = AllString;
        yield return new WaitForSeconds(.1f);
        // The OK button is enabled only now, so it cannot be pressed mid-typing.
        Transform Button_Ok = text.transform.parent.FindChild("Button_Ok");
        if (Button_Ok)
        {
            Button_Ok.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Advances the dialogue. Past the last entry, or with no talks, it resets the cursor and list
    /// and hides the frame.
    /// </summary>
    public void Click_NextTalk()
    {
        CutTalkID += 1;
        if (talksArray.Length == 0 || CutTalkID >= talksArray.Length)
        {
            CutTalkID = -1;
            talksArray = new string[] { };
            TalksParent.gameObject.SetActive(false);
            return;
        }
        // Even indices use the opponent frame and odd indices the player frame, so talks alternate
        // starting with the opponent.
        bool isMyTalk = CutTalkID % 2 == 1;
        Transform talkFrame = TalksParent.FindChild(isMyTalk ? "FrameMe" : "FrameOpp");
        TalksParent.FindChild("FrameMe").gameObject.SetActive(isMyTalk);
        TalksParent.FindChild("FrameOpp").gameObject.SetActive(!isMyTalk);
        // Voice lines play only for the first two talks: a random one of four for the player, and
        // the level's `VoiceID` for the opponent.
        if (CutTalkID <= 1)
        {
            if (isMyTalk)
            {
                MainScript.fn_PlaySound(MainScript.Sounds_HengList[UnityEngine.Random.Range(0, 4)]);
            }
            else
            {
                int level = TutorialLevel.self.fn_GetCurLevel();
                // `VoiceID` is 1-based in the table; 0 or less gives no voice.
                int voiceId = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, level, "VoiceID").ToString()) - 1;
                if (voiceId >= 0)
                {
                    MainScript.fn_PlaySound(MainScript.Sounds_HengList_Opp[voiceId]);
                }
            }
        }

        shell_Anim_DnyTextShow(talkFrame.FindChild("Text").GetComponent<Text>(), talksArray[CutTalkID]);
        // Each call starts another arrow coroutine; each one ends when its frame or the frame's
        // parent is deactivated.
        StartCoroutine(IE_DownArrorMotion(talkFrame.gameObject));
    }

    public bool fn_HasTalks()
    {
        return talksArray.Length > 0 && talksArray[0] != string.Empty;
    }

    /// <summary>
    /// Steps `CurTextID` and returns it, wrapping to -1 after the last text; with three texts,
    /// calls return 0, 1, 2, -1, 0.
    /// </summary>
    public int fn_GetNextText()
    {
        Debug.Log("CurTextID:"+CurTextID+"  LevelText:"+LevelText);
        if (LevelText == null)
        {
            return -1;
        }
        CurTextID += 1;
        if (CurTextID >= LevelText.Length)
        {
            CurTextID = -1;
        }
        return CurTextID;
    }


    /// <summary>
    /// Restarts the hand-tip loop from the current `tipPos1`/`tipPos2`; it does nothing while
    /// `tipPos1` is zero.
    /// </summary>
    public void fn_StartHandTips()
    {
        if (tipPos1 == Vector3.zero)
        {
            return;
        }
        fn_StopHandTips();
        HandTipIE = IE_ShowHandTips();
        StartCoroutine(HandTipIE);
    }

    /// <summary>
    /// Acts only once a hand-tip coroutine has been created, and also cancels a pending round-end
    /// hint.
    /// </summary>
    public void fn_StopHandTips()
    {
        if (HandTipIE == null)
        {
            return;
        }
        isHandShow = false ;
        GetComponent<MainManager>().fn_StopHandMotion_Tutorial();
        StopCoroutine(HandTipIE);
        StopCoroutine("IE_WaitRoundEndHandTip");
    }



    /// <summary>
    /// `isHandShow` keeps a second loop from starting. Otherwise it plays one hand motion between
    /// the tip points, waits 2 s and repeats until stopped.
    /// </summary>
    public IEnumerator IE_ShowHandTips()
    {
        if(isHandShow){
            yield break ;
        }
        isHandShow = true ;
        while (true)
        {
            yield return StartCoroutine(GetComponent<MainManager>().IE_HandMotion_Tutorial(tipPos1, tipPos2));

            yield return new WaitForSeconds(2f);
        }
    }

    IEnumerator IE_DownArrorMotion(GameObject talkFrame)
    {
        RectTransform Image_Arror = talkFrame.transform.FindChild("Text_DownArror").GetComponent<RectTransform>();
        Texture2D tex = Image_Arror.GetComponent<Image>().sprite.texture;
        while (talkFrame.activeSelf && talkFrame.transform.parent.gameObject.activeSelf)
        {
            // The arrow height oscillates between 27 and 35 every second.
            Image_Arror.sizeDelta = new Vector2(24f, Mathf.PingPong(Time.time, 0.5f) * 16 + 28 - 1);
            yield return null;
        }
    }

    public JsonData CurTutRow;
    private int CurTipID;
    public int area1;
    public int pos1;
    public int area2;
    public int pos2;
    public bool isPickHero;
    public bool isRelogined ;
    // 根据关卡ID 定位到引导的第一帧
    public void fn_SetLevelFirstTip(int level){
        Debug.Log("------------------"+level);
        CurTutRow = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.TutorialJson,"Level",level.ToString());
        if(CurTutRow!=null){
            CurTipID = (int)CurTutRow["id"]-1 ;
            isDoneTut = false ;
        }     
    }
    // 验证当前关有无引导配置
    public bool fn_TestHasLevel(){
        int level = TutorialLevel.self.fn_GetCurLevel();
        return JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.TutorialJson,"Level",level.ToString())!=null ;
    }

    // 按引导ID配置数据
    public void Click_NextTip(){
        if(!fn_TestHasLevel()||isDoneTut){
            return ;
        }
        CurTipID++ ;
        isRelogined = false ;
        CurTutRow = JSonLoader.self.GetTableRow_ByValue(JSonLoader.self.TutorialJson,"id", CurTipID.ToString());
        var FramePos = CurTutRow!=null?CurTutRow["FramePos"].ToString():string.Empty ;
        var Down = CurTutRow!=null?CurTutRow["Down"].ToString():string.Empty ;
        var Next = CurTutRow!=null?CurTutRow["Next"].ToString():string.Empty ;
        // `Down` is overwritten with `Next` and afterwards only logged; `fn_ShowTip` reads the
        // row's own `Down` column.
        Down = Next ;
        var cacheNext  = Next;
        Debug.Log(CurTutRow+"  CurTipID:"+CurTipID+"  FramePos:"+FramePos+"  Down:"+Down);
        ((Transform)Button_ViewSkill).gameObject.SetActive(CurTutRow!=null && CurTutRow["Title"].ToString().Equals("IDS_TUTTABLE_Title105_2")) ;
        if(CurTutRow!=null && cacheNext!="done"){
            if(cacheNext == "hpap"){
                Click_ShowOrgFrame();
            }else if(cacheNext == "bomb" ){
                fn_ShowTipBomb();
            }else if(cacheNext=="skillShow"){
                fn_ShowTip_SkillShow();
            }else{
                fn_ShowTip();
            }
            isDoneTut = false ;
        }else{
            fn_StopFrameZoomSize();
            isDoneTut = true;
        }
    }

    /// <summary>
    /// Hides all guide overlays so that each step shows just one.
    /// </summary>
    void fn_ClosePanels(){
        ((Transform)BombFrame_Black).gameObject.SetActive(false);
        ((Transform)TipFrame_Black).gameObject.SetActive(false);
        ((Transform)HPAP_Black).gameObject.SetActive(false);
        ((Transform)Skill_Black).gameObject.SetActive(false);
        ((Transform)ViewFrame).gameObject.SetActive(false);
    }

    public void fn_ShowTip_SkillShow()
    {
        fn_ClosePanels();
        ((Transform)Skill_Black).gameObject.SetActive(true);
        StartCoroutine(IE_DownArrorMotion(((Transform)Skill_Black).gameObject));
    }

    public void Click_ShowOrgFrame()
    {
        fn_ClosePanels();
        TipFrame_Black.gameObject.SetActive(true);
        ViewFrame.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the bomb window: plays the row's 1-based voice, fills title, button text and hero
    /// picture, and types the introduction. The hidden OK button is re-enabled when typing ends,
    /// because it is a sibling of the text.
    /// </summary>
    void fn_ShowTipBomb()
    {
        int voiceId = int.Parse(CurTutRow["VoiceID"].ToString()) - 1;
        if (voiceId >= 0)
        {
            MainScript.fn_PlaySound(MainScript.Sounds_HengList[voiceId]);
        }
        fn_ClosePanels();
        BombFrame_Black.gameObject.SetActive(true);
        RectTransform framePanel = BombFrame_Black.FindChild("Frame").GetComponent<RectTransform>();
        var Text_Title = framePanel.FindChild("Text_Title").GetComponent<Text>();
        var Text_Tips = framePanel.FindChild("Text").GetComponent<Text>();
        var Btn_Close = framePanel.FindChild("Button_Ok").gameObject;
        Btn_Close.gameObject.SetActive(false);
        var Btn_Title = Btn_Close.transform.FindChild("Text").GetComponent<Text>();
        Btn_Title.text = Localization.Get(CurTutRow["answer"].ToString());  
        Text_Title.text = Localization.Get(CurTutRow["Title"].ToString());
        shell_Anim_DnyTextShow(Text_Tips, Localization.Get(CurTutRow["Introduce"].ToString()));

        var Image_Pic = framePanel.FindChild("HeroPic").GetComponent<Image>();
        Image_Pic.sprite = MainManager.self.Player1.Img_HeroPic.sprite;
        return ;
    }

    /// <summary>
    /// True while any of the three guide windows is visible.
    /// </summary>
    public bool fn_CheckTutWinOpening()
    {
        return TipFrame_Black.gameObject.activeSelf || BombFrame_Black.gameObject.activeSelf
            || Skill_Black.gameObject.activeSelf;
    }
    // 显示引导信息
    public void fn_ShowTip()
    {
        // Cleared first so that a row without `Down`/`Up` leaves no stale area, position or hero
        // pick.
        area1 = 0;
        pos1 = 0;
        area2 = 0;
        pos2 = 0;
        isPickHero = false;
        Debug.Log("显示引导信息 CtrlNum：" + CurTutRow["CtrlNum"].ToString());
        Vector2 fPos = Vector2.zero;
        Vector2 fSize = Vector2.zero;
        string winPos = CurTutRow["WinPos"].ToString();
        // With `WinPos` set, the row is a text window placed by "x,y" and sized by `WinSize`;
        // without it, the row is a hand-pointer step.
        if (winPos != string.Empty)
        {
            int voiceId = int.Parse(CurTutRow["VoiceID"].ToString()) - 1;
            if (voiceId >= 0)
            {
                MainScript.fn_PlaySound(MainScript.Sounds_HengList[voiceId]);
            }
            fn_ShowSimTips(false);
            fn_ClosePanels();
            TipFrame_Black.gameObject.SetActive(true);
            RectTransform framePanel = TipFrame_Black.FindChild("Frame").GetComponent<RectTransform>();
            var Text_Title = framePanel.FindChild("Text_Title").GetComponent<Text>();
            var Text_Tips = framePanel.FindChild("Text").GetComponent<Text>();
            var Image_Pic = framePanel.FindChild("HeroPic").GetComponent<Image>();
            Image_Pic.sprite = MainManager.self.Player1.Img_HeroPic.sprite;
            string[] Framesize = winPos.Split(new char[] { ',' });
            framePanel.anchoredPosition = new Vector2(int.Parse(Framesize[0].ToString()), int.Parse(Framesize[1].ToString()));
            string[] size = CurTutRow["WinSize"].ToString().Split(new char[] { ',' });
            framePanel.sizeDelta = new Vector2(int.Parse(size[0].ToString()), int.Parse(size[1].ToString()));

            string cornerDir = CurTutRow["CornerDir"].ToString();
            RectTransform corner = framePanel.FindChild("Corner").GetComponent<RectTransform>();
            // The size is reset on every call because the "left" case narrows it to 100.
            corner.sizeDelta = new Vector2(150f,30f);
            corner.gameObject.SetActive(true);
            // Each direction anchors the pointer corner to a different edge and rotates it. An
            // unlisted value keeps the previous anchors and rotation, but the corner is shown.
            if (cornerDir == "right")
            {
                corner.anchorMin = new Vector2(1f,0.5f);
                corner.anchorMax = new Vector2(1f,0.5f);
                corner.anchoredPosition = new Vector2(-8,-22);
                corner.localEulerAngles = new Vector3(0f,0f,-32f);
            }
            else if (cornerDir == "left1")
            {
                corner.anchorMin = new Vector2(0f,0.5f);
                corner.anchorMax = new Vector2(0f,0.5f);
                corner.anchoredPosition = new Vector2(8,-50);
                corner.localEulerAngles = new Vector3(0f,180f,-32f);
            }
            else if (cornerDir == "left")
            {
                corner.anchorMin = new Vector2(0f,0.5f);
                corner.anchorMax = new Vector2(0f,0.5f);
                corner.anchoredPosition = new Vector2(8,-22);
                corner.localEulerAngles = new Vector3(0f,180f,-32f);
                corner.sizeDelta = new Vector2(100f,30f);
            }
            else if (cornerDir == "up")
            {
                corner.anchorMin = new Vector2(0.5f,1f);
                corner.anchorMax = new Vector2(0.5f,1f);
                corner.anchoredPosition = new Vector2(-27f, -8f);
                corner.localEulerAngles = new Vector3(0f,0f,58f);
            }
            else if (cornerDir == "down1")
            {
                corner.anchorMin = new Vector2(0.5f,0f);
                corner.anchorMax = new Vector2(0.5f,0f);
                corner.anchoredPosition = new Vector2(160f,14f);
                corner.localEulerAngles = new Vector3(0f,180f,238f);
            }
            else if (cornerDir == "down")
            {
                corner.anchorMin = new Vector2(0.5f,0f);
                corner.anchorMax = new Vector2(0.5f,0f);
                corner.anchoredPosition = new Vector2(-27, 14f);
                corner.localEulerAngles = new Vector3(0f,0f,238f);
            }
            else if (cornerDir == "none")
            {
                corner.gameObject.SetActive(false);
            }
            var Btn_Close = framePanel.FindChild("Button_Ok").gameObject;
            // Hidden until the typewriter animation re-enables it.
            Btn_Close.gameObject.SetActive(false);

            var Btn_Title = Btn_Close.transform.FindChild("Text").GetComponent<Text>();
            Btn_Title.text = Localization.Get(CurTutRow["answer"].ToString());
            Text_Title.text = Localization.Get(CurTutRow["Title"].ToString());
            shell_Anim_DnyTextShow(Text_Tips, Localization.Get(CurTutRow["Introduce"].ToString()));

            StartCoroutine(IE_DownArrorMotion(framePanel.gameObject));
        }
        else
        {
            TipFrame_Black.gameObject.SetActive(false);
            //1,3>0,0*2,0 我方兵营0,1,2,3>>第一行第二行 对方前排，行号0,1,2  这只方格
            string down = CurTutRow["Down"].ToString();
            if (down == string.Empty)
            {
                fn_StopHandTips();
                return;
            }
            // Both "0" and "0.0" forms are accepted, and the same goes for "100".
            if (down == "0" || down == "0.0")
            {
                tipPos1 = new Vector3(3.8f, 0f, -0.6f);
                tipPos2 = tipPos1 ;
            }
            else if (down == "100" || down=="100.0")
            {
                tipPos1 = new Vector3(3.82f, 0f, -7.2f);
                tipPos2 = tipPos1 ;
            }
            else
            {
                // `Down` and `Up` are "area,pos" pairs giving the start and end of the hand
                // motion, with the areas handled as in `fn_ShowNoviceText`.
                string[] downpos = down.ToString().Split(new char[] { ',' });
                string[] uppos = CurTutRow["Up"].ToString().Split(new char[] { ',' });
                area1 = int.Parse(downpos[0]);
                pos1 = int.Parse(downpos[1]);
                area2 = int.Parse(uppos[0]);
                pos2 = int.Parse(uppos[1]);
                // Example: pos1 38 gives 38 % 6 = 2; if either of Player1's hero positions is 2,
                // `isPickHero` is set.
                if(pos1>35){
                    PlayerScript ps0 = MainManager.self.Player1;
                    // 当角色Pos比较大时，说明为治疗药水
                    int DebonusChar = pos1%6;
                    if(DebonusChar==ps0.HeroPos1 || DebonusChar==ps0.HeroPos2){
                        isPickHero = true;
                    }
                }
                if (area1 == 1)
                {
                    tipPos1 = GetComponent<MainManager>().Player1.transform.GetChild(pos1).position;
                }
                else if (area1 == 3)
                {
                    tipPos1 = GetComponent<MainManager>().Player1.Barrack.GetChild(pos1).position;
                }
                if (area2 == 1)
                {
                    tipPos2 = GetComponent<MainManager>().Player1.transform.GetChild(pos2).position;
                }
                else if (area2 == 2)
                {
                    tipPos2 = GetComponent<MainManager>().Player2.transform.GetChild(pos2).position;
                }
                // The highlight frame follows the end point: its world position goes to screen,
                // through `fn_GetRealPos`, then is shifted by (360, 640) into the frame's anchored
                // space at a fixed 110 size.
                fPos = UI.inst.fn_GetRealPos(RectTransformUtility.WorldToScreenPoint(Camera.main, tipPos2), true) - new Vector2(360, 640);
                fSize = new Vector2(110f,110f);
            }
            // 显示模拟层提示
            string simTipPos = (string)CurTutRow["SimTipPos"].ToString() ;
            if (simTipPos != string.Empty)
            {
                string[] sizeStrs = simTipPos.Split(new char[] { ',' });
                 this.simTipPos = new Vector2((float)(int.Parse(sizeStrs[0].ToString()) ), (float)(int.Parse(sizeStrs[1].ToString()) ));
                fn_ShowSimTips(true);
            }else{
                fn_ShowSimTips(false);
            }       
            fn_StartHandTips();
        }
        // An explicit `FramePos`/`FrameSize` replaces any frame position computed from the hand
        // tip.
        string framepos = CurTutRow["FramePos"].ToString();
        if (framepos != string.Empty)
        {
            string[] posStrs = framepos.Split(new char[] { ',' });
            fPos = new Vector2((float)(int.Parse(posStrs[0].ToString()) ), (float)(int.Parse(posStrs[1].ToString()) ));
            string[] sizeStrs = CurTutRow["FrameSize"].ToString().Split(new char[] { ',' });
            fSize = new Vector2((float)(int.Parse(sizeStrs[0].ToString()) ), (float)(int.Parse(sizeStrs[1].ToString()) ));
        }
        // A zero position hides the frame; otherwise the running pulse is replaced so that only
        // one coroutine drives `ViewFrame`.
        if (fPos != Vector2.zero)
        {
            ViewFrame.gameObject.SetActive(true);
            if (curFrameZoomSize != null)
            {
                StopCoroutine(curFrameZoomSize);
            }
            curFrameZoomSize = IE_FrameZoomSize(fPos, fSize);
            StartCoroutine(curFrameZoomSize);
        }else{
            ViewFrame.gameObject.SetActive(false);
        }
    }

    IEnumerator curSimTips;
    public void fn_ShowSimTips(bool show)
    {
        if(show)
        {
            SimTips.gameObject.SetActive(true);
            if (curSimTips != null)
            {
                StopCoroutine(curSimTips);
            }
            curSimTips = IE_ShowSimTips();
            StartCoroutine(curSimTips);
        }else{
            SimTips.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Pops the floating tip in from double size; `delay` grows by 1.5 per second, so the scale
    /// settles in about 0.67 s. It then pulses between 1 and 1.1 until hidden.
    /// </summary>
    IEnumerator IE_ShowSimTips()
    {
        var delay = 0f ;
        SimTips.anchoredPosition = simTipPos ;
        SimTips.localScale = Vector3.one*2  ;
        ((Transform)SimTips).FindChild("Text_Tips").GetComponent<Text>().text = Localization.Get(CurTutRow["Introduce"].ToString());
        while(SimTips.gameObject.activeSelf && delay<1){
            delay += Time.deltaTime*1.5f;
            SimTips.localScale = Vector3.Lerp(SimTips.localScale,Vector3.one,delay);
            yield return null ;
        }
        var curTime = Time.time;
        while(SimTips.gameObject.activeSelf){
            var value = Mathf.PingPong(Time.time-curTime,0.5f)*0.2f ;
            SimTips.localScale = Vector3.one*(1f+value);  
            yield return null ;
        }
    }


    IEnumerator curFrameZoomSize;
    /// <summary>
    /// Places the highlight frame and pulses it while active, copying its rect to `MaskFrame`
    /// whenever the mask is shown.
    /// </summary>
    IEnumerator IE_FrameZoomSize(Vector2 pos, Vector2 size)
    {
        ViewFrame.anchoredPosition = pos;
        ViewFrame.sizeDelta = size;
        while (ViewFrame.gameObject.activeSelf)
        {
            // `PingPong` minus 15 spans -15 to 15 and is clamped to 0 through 20, so the frame
            // stays at its base size for half of each cycle and grows by up to 15 for the other
            // half.
            ViewFrame.sizeDelta = size+Vector2.one*Mathf.Clamp(Mathf.PingPong(Time.time * 80, 30) - 15, 0f, 20f);
            if(MaskFrame.gameObject.activeSelf){
                MaskFrame.anchoredPosition = ViewFrame.anchoredPosition ;
                MaskFrame.sizeDelta = ViewFrame.sizeDelta ;
            }
            yield return null;
        }
    }
    public void fn_StopFrameZoomSize()
    {
        if (curFrameZoomSize != null)
        {
            StopCoroutine(curFrameZoomSize);
        }
        ViewFrame.gameObject.SetActive(false);
    }

    /// <summary>
    /// A win is recorded at once, before the 1 s delay; the panel then shows the localized result,
    /// the win or lose sprite (index 0 or 1) and the matching animation clip.
    /// </summary>
    public IEnumerator Wait_ShowResult_Tutorial(bool win_lose)
    {
        if(win_lose){
            // 添加完成过的关卡
            int curLevel = TutorialLevel.self.fn_GetCurLevel();
            UI.inst.player().fn_AddDoneLevel(curLevel);
        }
        yield return new WaitForSeconds(1f);
        BG_BGM.self.fn_SwitchEndSound(win_lose);
        Debug.Log("教学关 结束战斗对话框  win_lose:"+win_lose);
        Text Text_Title = TutorialEnd_Black.FindChild("LastResult/Bottom/LabBottom/Text").GetComponent<Text>();
        Text Text_Str = TutorialEnd_Black.FindChild("LastResult/Bottom/ContentBoard/Text_Content").GetComponent<Text>();
        Text_Title.text = Localization.Get(win_lose ? "IDS_MATCH_Win" : "IDS_MATCH_Lose");
        Text_Str.text = Localization.Get(win_lose ? "IDS_TUTEND_Win" : "IDS_TUTEND_Lose");
        Image_WinLose.sprite = BattleStatistics.self.Win_Lose_Sprites[win_lose ? 0 : 1];
        Image_WinLose.GetComponent<Animation>().clip = Image_WinLose.GetComponent<Animation>().GetClip(win_lose ? "ImageAnim_Win" : "ImageAnim_Lose");
        TutorialEnd_Black.gameObject.SetActive(true);
    }

    /// <summary>
    /// Closes the end panel. `&amp;&amp;` binds tighter than `||`, so spaceType 4 always requests
    /// leaving, while spaceType 5 does so only above level 100.
    /// </summary>
    public void Click_BackTutorialMap()
    {
        int spaceType = MainManager.self.Player1.spaceType;
        if (spaceType == 4 || spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100)
        {
             UI.inst.player().reqLeaveNovice();
        }
        TutorialEnd_Black.gameObject.SetActive(false);
    }

}
