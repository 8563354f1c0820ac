/*
 * Runs a search screen where the player pays copper or gold to look for a hero (door scene) or an
 * equipment item (box scene). Click_Finding sets the mode and checks the balance, then starts
 * IE_StartFinding. That coroutine resets the UI, can play an intro, and ends in Sub_ShowRawGroup,
 * which shows the door or box through a raw image. Each open goes to fn_reqFindResult, which sends
 * the request through the player object. The reply comes back through respWaitingFinding, whose
 * IE_WaitingFinding types the result and zooms its icon in with IE_ZoomFindedItem. The session
 * flags, LuckRandom, TechID, CurFindNum, FindResult and LastIconRect are shared across these
 * steps. Up to FindMax opens are allowed per session, and collected icons gather in
 * IconsShowBottom until Click_Close clears them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Finding : MonoBehaviour {
    /// <summary>
    /// Opens allowed per session: fn_reqFindResult returns early once CurFindNum equals it, and
    /// IE_WaitingFinding only re-enables picking while CurFindNum is below it, so with 5 the
    /// counter runs "(1/5)" to "(5/5)".
    /// </summary>
    private int FindMax = 5;
    /// <summary>
    /// PlayerPrefs key for inputField's text; Start seeds it with a localized default when the
    /// stored string is empty, and Click_InputPaiBian overwrites it.
    /// </summary>
    private const string keyStr = "PaiBianText";
    /// <summary>
    /// Assigned only in fn_Init, not in Start, so any reader of Finding.self depends on fn_Init
    /// having been called.
    /// </summary>
    public static Finding self;
    
    public RectTransform Panel_FindHero, Panel_FindEquip;
    public AnimationCurve AnimCurve;

    public GameObject Plane_Finding;
    public GameObject Frame_Finding;
    public RectTransform IconsShowBottom;
    /// <summary>
    /// Icon of the last zoomed hero or equipment result that may be copied to the bottom strip; it
    /// stays null for other results and for heroes with hasHero set, which makes fn_reqFindResult
    /// skip the copy.
    /// </summary>
    private RectTransform LastIconRect;

    public GameObject Text_MoreFind;
    /// <summary>
    /// LastResult child index of the last zoom, set in IE_ZoomFindedItem: 1 hero, 2 equipment, 3
    /// book; 4 and 5 are also stored but drawn on child 3; -1 before any zoom.
    /// </summary>
    public int FindResult = -1;
    /// <summary>
    /// Reset to 0 in IE_StartFinding and incremented once per open in fn_reqFindResult;
    /// IE_WaitingFinding plays the opening animation only when it is 1.
    /// </summary>
    public int CurFindNum;

    public Toggle Toggle_Quickly;

    public GameObject Img_Finding;
    public GameObject DoorUIGroup;   
    public GameObject BoxUIGroup;  
    private GameObject ButtonOpen; 

    public GameObject LastButtons;
    public GameObject LastResult;

    public Text Text_Title;
    public Text Text_Content; 
    public Text Text_Tale;
    private GameObject ContentBottom;
    private GameObject PoetryIcon;

    public UI_ShowMode UIScript;
    public HeroConfig ConfigScript;
    public MainSound SoundScript;

    public GameObject DoorHierarchy;
    public GameObject BoxHierarchy; 

    public Touch3DDoor DoorScript;
    public Touch3DBox BoxScript;
    private RawImage RawImg_Door;
    private RawImage RawImg_Box;

    public GameObject RenderCamera;    
    private float InitPosY;
    /// <summary>
    /// Set by Click_WaitingEnd to cut the intro wait short; IE_StartFinding clears it just before
    /// that wait.
    /// </summary>
    private bool WaitingEnd = false;

    /// <summary>
    /// Chosen from 1 to 3 per session in Sub_ShowRawGroup, passed to the door or box model, and
    /// compared with OpenMode in fn_reqFindResult.
    /// </summary>
    private int LuckRandom;
    /// <summary>
    /// Selects the tale text and colour in fn_OpenText: 0, 1, 2 or -1 as set by fn_reqFindResult.
    /// </summary>
    private int TechID;
    /// <summary>
    /// True for a hero search (door objects), false for an equipment search (box objects).
    /// </summary>
    private bool isHero_Equip;
    /// <summary>
    /// 0 means copper, 1 means gold; it picks the balance check and is passed to the visit request.
    /// </summary>
    public int useGold_Copper;
    public InputField inputField;
    /// <summary>
    /// OtherID of a ResultType 3 result, otherwise 0; used by Click_OpenHeroSetting when it
    /// switches to the guide scene.
    /// </summary>
    int StrategyID;
    
    [Header("BGM")]
    public GameObject Button_BGM, Panel_BGM;
    public RectTransform Panel_Scroll;


    public void fn_Init() {
        self = this;
    }

    void Start() {
        // Resting Y of the frame; IE_StartFinding starts the frame 80 units below it and raises it
        // back.
        InitPosY = Frame_Finding.transform.localPosition.y;

        RawImg_Door = DoorScript.GetComponent<RawImage>();
        RawImg_Box = BoxScript.GetComponent<RawImage>();     

        ContentBottom = Text_Content.transform.parent.gameObject;
        PoetryIcon = ContentBottom.transform.Find("PoetryIcon").gameObject;

        // PlayerPrefs.GetString returns an empty string for a missing key, so a first run also
        // gets the localized default.
        if (PlayerPrefs.GetString(keyStr) == string.Empty) {
            PlayerPrefs.SetString(keyStr, Localization.Get("IDS_INTERNAL_PaiBian")); 
        }
        inputField.text = PlayerPrefs.GetString(keyStr);
        Toggle_Quickly.isOn = fn_GetQuicklyFind();

        fn_SetDistortPara();

        // Slides the two panels in after a half-second delay.
        StartCoroutine(IE_MoveFrameIn(true));
    }

    /// <summary>
    /// Reads a three-state setting: 0 (unset) is written back as 1, so quick find defaults to on
    /// and is saved on the first call; 1 means on and 2 means off.
    /// </summary>
    public bool fn_GetQuicklyFind() {
        if (PlayerPrefs.GetInt("QuicklyFind") == 0) {
            PlayerPrefs.SetInt("QuicklyFind", 1);
        }
        return PlayerPrefs.GetInt("QuicklyFind") == 1;
    }

    public void Click_ToggleQuicklyFind() {
        // Off is stored as 2, not 0, because fn_GetQuicklyFind would treat 0 as unset and turn it
        // back on.
        PlayerPrefs.SetInt("QuicklyFind", Toggle_Quickly.isOn ? 1 : 2);
    }

    void fn_SetDistortPara() {
        Img_Finding.GetComponent<Image>().material.SetFloat("_Distort", 0.4f);
    }

    /// <summary>
    /// Snaps the hero panel to x = -550 and the equipment panel to x = 550, then eases both to ±155
    /// along AnimCurve over about 0.83 s (rate 1.2 per second). The BGM panel is hidden first and
    /// the BGM button shown at the end.
    /// </summary>
    public IEnumerator IE_MoveFrameIn(bool isDelay = false) {
        Panel_BGM.SetActive(false);
        float initX = 550f;
        Panel_FindHero.anchoredPosition = new Vector2(-initX, Panel_FindHero.anchoredPosition.y);
        Panel_FindEquip.anchoredPosition = new Vector2(initX, Panel_FindEquip.anchoredPosition.y);
        if(isDelay){ 
            yield return new WaitForSeconds(0.5f);
        }
        float delay = 0f;
        while (delay < 1f){
            // MoveTowards stops exactly at 1, so the last frame uses the curve's end value and the
            // loop then exits.
            delay = Mathf.MoveTowards(delay, 1f, Time.deltaTime * 1.2f);
            float PosX = Mathf.Lerp(initX, 155, AnimCurve.Evaluate(delay));
            Panel_FindHero.anchoredPosition = new Vector2(-PosX, Panel_FindHero.anchoredPosition.y);
            Panel_FindEquip.anchoredPosition = new Vector2(PosX, Panel_FindEquip.anchoredPosition.y);
            yield return null;
        }
        Button_BGM.SetActive(true);         
    }

    /// <summary>
    /// Reverse of IE_MoveFrameIn, from ±155 out to ±550 in 0.5 s with a squared ease-in; at delay
    /// 0.5 the x is 155 + 395 × 0.25 = 253.75. The BGM panel is shown afterwards.
    /// </summary>
    public IEnumerator IE_MoveFrameOut() {
        Button_BGM.SetActive(false);   
        float initX = 155f;
        Panel_FindHero.anchoredPosition = new Vector2(-initX, Panel_FindHero.anchoredPosition.y);
        Panel_FindEquip.anchoredPosition = new Vector2(initX, Panel_FindEquip.anchoredPosition.y);
        float delay = 0f;
        while (delay < 1f) {
            delay = Mathf.MoveTowards(delay, 1f, Time.deltaTime * 2f);
            float PosX = Mathf.Lerp(initX, 550, Mathf.Pow(delay,2));
            Panel_FindHero.anchoredPosition = new Vector2(-PosX, Panel_FindHero.anchoredPosition.y);
            Panel_FindEquip.anchoredPosition = new Vector2(PosX, Panel_FindEquip.anchoredPosition.y);
            yield return null;
        }
        Panel_BGM.SetActive(true);    
    }

    /// <summary>
    /// Fixed prices: 20 copper or 10 gold, the same thresholds fn_CheckMoneyEnough applies.
    /// </summary>
    public bool fn_CheckCopperEnough() {
        return UI.inst.player().Copper >= 20;
    }
    public bool fn_CheckGoldEnough() {
      return UI.inst.player().Gold >= 10;        
    }
    
    /// <summary>
    /// Checks the currency chosen by useGold_Copper, so Click_Finding must set that first; on a
    /// shortfall it opens a tip with the matching message and returns false.
    /// </summary>
    public bool fn_CheckMoneyEnough(){
        bool isEnough;
        isEnough = ((useGold_Copper == 0) ? (UI.inst.player().Copper >= 20) : (UI.inst.player().Gold >= 10));
        if (!isEnough) {
           RandomMap.self.fn_OpenFrame_Tips(Localization.Get(useGold_Copper==0?"IDS_OPENFRAME_NoCopper" : "IDS_DNYINFO_NoMoney"), null);
        }
        return isEnough;
    }

    /// <summary>
    /// VisitMode 1–4 maps to hero or equipment and to copper or gold; mode 2 is refused until the
    /// player's new guide is done. Any other value leaves the previous session's flags in place.
    /// </summary>
    public void Click_Finding(int VisitMode) {
        if (VisitMode == 2 && !UI.inst.player().isDoneNewGuide()) return;
        UI_ShowMode.self.fn_CloseAllGuidePanels();            
        switch (VisitMode) {
            case 1: isHero_Equip = true; useGold_Copper = 0; break;//铜钱，找主将
            case 2: isHero_Equip = true; useGold_Copper = 1; break;//金元，找主将
            case 3: isHero_Equip = false; useGold_Copper = 0; break;//铜钱，找神兵
            case 4: isHero_Equip = false; useGold_Copper = 1; break;//金元，找神兵
        }
        if (!fn_CheckMoneyEnough()) return; 
        StartCoroutine(IE_StartFinding());      
    }

    /// <summary>
    /// Resets the session counter and result UI, then picks the door or box open button. With quick
    /// find off it plays the intro frame and music; with it on it stops the music. Either way it
    /// ends in Sub_ShowRawGroup.
    /// </summary>
    IEnumerator IE_StartFinding(){
        CurFindNum = 0;
        Text_MoreFind.SetActive(false);
        LastResult.SetActive(false);
        Text_Tale.transform.parent.gameObject.SetActive(false);
        Plane_Finding.SetActive(true);
        Text_Title.text = Localization.Get(isHero_Equip ? "IDS_INTERNAL_FindHero" : "IDS_INTERNAL_FindEquip");

        float MoveAmount = 80f;
        // The frame rises 80 units at 80 units per second, so about one second; alpha = 1 -
        // remaining/80, so 40 units short gives 0.5.
        float CurPosY = InitPosY - MoveAmount;
        Frame_Finding.transform.localPosition = new Vector3(0f, CurPosY, 0f);
        Img_Finding.GetComponent<Image>().raycastTarget = false; //此时禁止点开始寻访
        Text_Tale.gameObject.SetActive(false);
        ContentBottom.gameObject.SetActive(false);
        PoetryIcon.SetActive(false);

        DoorUIGroup.SetActive(false);
        BoxUIGroup.SetActive(false);
        // ButtonOpen is chosen here each session; fn_reqFindResult and IE_WaitingFinding use it,
        // so those need this to have run first.
        ButtonOpen = isHero_Equip ? DoorUIGroup.transform.FindChild("Button_Open").gameObject : BoxUIGroup.transform.FindChild("Button_Open").gameObject;
        ButtonOpen.SetActive(true);
        ButtonOpen.GetComponent<Image>().raycastTarget = true;  
        LastButtons.SetActive(false);
        // reset = true forces the view button hidden even if it is still visible from the last
        // session.
        fn_ShowViewButton(false, true);
        SoundScript.fn_SetCurBGM();
        if (!fn_GetQuicklyFind()){
            Img_Finding.SetActive(true);
            StartCoroutine(SoundScript.IE_PlayBGM_Part());
            while (CurPosY < InitPosY) {
                CurPosY += Time.deltaTime * 80f;
                if (CurPosY > InitPosY) {
                    CurPosY = InitPosY;
                }
                float alpha = 1f - (InitPosY - CurPosY) / MoveAmount;
                Img_Finding.GetComponent<Image>().material.SetColor("_MainColor", new Color(1f, 1f, 1f, 1f) * alpha);
                Frame_Finding.transform.localPosition = new Vector3(0f, CurPosY, 0f);
                yield return null;
            }
            fn_Start1by1StringShow(Localization.Get(isHero_Equip? "IDS_INTERNAL_FindText1A" : "IDS_INTERNAL_FindText1B"));
            Img_Finding.GetComponent<Image>().raycastTarget = true; //点击继续寻访接触禁止
            WaitingEnd = false;
            // Waits until the BGM part ends or the player clicks through with Click_WaitingEnd.
            while (SoundScript.isPlayingPart && !WaitingEnd) {
                yield return null;
            }
            Img_Finding.SetActive(false);
        }
        else{
            SoundScript.fn_StopCurBGM();//立即澈底关掉现有的音乐
        }
        Sub_ShowRawGroup();
    }

    /// <summary>
    /// Appends one character every 0.04 s into Text_Content and stops early if Plane_Finding is
    /// hidden; an empty string never enters the loop. The typing sound skips the last two
    /// characters: a 10-character string plays it at lengths 1 to 7.
    /// </summary>
    IEnumerator IE_TextShow_OnebyOne(string AllString){
        string CurString = "";
        while (CurString.Length != AllString.Length && Plane_Finding.activeSelf) {
            CurString += AllString[CurString.Length];
            Text_Content.text = CurString;
            if (CurString.Length < AllString.Length - 2) {
                SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDaFast, true);
            }
            yield return new WaitForSeconds(0.04f);
        }
    }
	
	/// <summary>
	/// Same typing effect for any Text at 0.02 s per character, after activating it; it is started
	/// by reference, so fn_Start1by1StringShow's stop by name does not cancel it.
	/// </summary>
	IEnumerator Anim_DnyTextShow(Text text, string AllString){
		text.gameObject.SetActive(true);
		string CurString = "";
        while (CurString.Length != AllString.Length && Plane_Finding.activeSelf) {
            CurString += AllString[CurString.Length];
            text.text = CurString;
            if (CurString.Length < AllString.Length - 2) {
                SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDaFast, true);
            }
            yield return new WaitForSeconds(0.02f);
        }
	}

    void Sub_ShowRawGroup(){
        // The integer Random.Range excludes its upper bound, so LuckRandom is 1, 2 or 3.
        LuckRandom = Random.Range(1, 4);
        Debug.Log("LuckRandom:" + LuckRandom);
        if (isHero_Equip) {
            DoorScript.fn_ShowRandomModel(LuckRandom);
            RawImg_Door.color = Color.white;

            BoxHierarchy.SetActive(false);
            DoorHierarchy.SetActive(true);

            DoorUIGroup.SetActive(true);
            DoorScript.fn_ResetAnimation();
            fn_Start1by1StringShow(Localization.Get("IDS_INTERNAL_FindText2A"));
        }
        else {
            BoxScript.fn_ShowRandomModel(LuckRandom);
            RawImg_Box.color = Color.white;

            DoorHierarchy.SetActive(false);
            BoxHierarchy.SetActive(true);

            BoxUIGroup.SetActive(true);
            BoxScript.fn_ResetAnimation();
            fn_Start1by1StringShow(Localization.Get("IDS_INTERNAL_FindText2B"));
        }
        // Turns on the camera that renders the door or box into its raw image; Click_Close turns
        // it off.
        RenderCamera.SetActive(true);   
    }

    void fn_Start1by1StringShow(string AllString) {
        ContentBottom.gameObject.SetActive(true);
        // Cancels a typing run already in progress so two strings are not written into
        // Text_Content at once; the string-named start is what makes this stop by name work.
        StopCoroutine("IE_TextShow_OnebyOne");
        StartCoroutine("IE_TextShow_OnebyOne", AllString);
    }
    /// <summary>
    /// Child 0 of LastButtons is the view button, and child 1 moves 100 units right while it shows
    /// and is centred otherwise. A hide without reset is ignored while child 0 is visible.
    /// </summary>
    void fn_ShowViewButton(bool show , bool reset = false) {
        if (!show && !reset && LastButtons.transform.GetChild(0).gameObject.activeSelf) {
            return;
        }
        LastButtons.transform.GetChild(0).gameObject.SetActive(show);
        LastButtons.transform.GetChild(1).localPosition = show ? Vector3.right * 100f : Vector3.zero;
    }

    /// <summary>
    /// Records FindResult and puts the sprite on LastResult: children 1 and 2 use their
    /// Sprite_Icon, other values use child 3's own image. It restarts the particles, then scales
    /// from 0 to 1 with a squared ease while rising on a sine arc that peaks 150 above the start.
    /// That takes 1/(0.7 × playSpeed) s, about 1.43 s normally or 0.71 s with quick find, before
    /// the last buttons and the guide appear.
    /// </summary>
    public IEnumerator IE_ZoomFindedItem(int findResult , Sprite sprite, float playSpeed, bool hasHero = false) {
        FindResult = findResult;
        SoundScript.fn_Play_BGM(SoundScript.BG_FindSucceed, false);
        LastResult.SetActive(true);
        Transform child = LastResult.transform.GetChild(3);
        if (findResult == 1 || findResult == 2) {
            child = LastResult.transform.GetChild(FindResult);
            child.FindChild("Sprite_Icon").GetComponent<Image>().sprite = sprite;  
            // With hasHero set, no icon is recorded, so this result is not copied to the bottom
            // strip.
            if (!hasHero) {
                LastIconRect = child.FindChild("Sprite_Icon").GetComponent<RectTransform>();
            } else {
                LastIconRect = null;
            }
        } else {
            child.GetComponent<Image>().sprite = sprite;   
            LastIconRect = null;
        }
        child.gameObject.SetActive(true);

        ParticleSystem PS = LastResult.transform.FindChild("PS_HolyRay").GetComponent<ParticleSystem>();
        // Stop before Play restarts the effect from its beginning.
        PS.Stop();
        PS.Play();
        RectTransform rectLastResult = LastResult.GetComponent<RectTransform>();
        float posY = rectLastResult.anchoredPosition.y;

        float Delay = 0f;
        while (Delay < 1f) {
            Delay += Time.deltaTime * 0.7f * playSpeed;
            // The clamp keeps the final frame at scale 1 even when Delay overshoots 1.
            float rata = Mathf.Clamp01(Mathf.Pow(Delay, 2));
            LastResult.transform.localScale = Vector3.one * rata;
            rectLastResult.anchoredPosition = new Vector2(0, posY + Mathf.Sin(rata * Mathf.PI) * 150f); 
            yield return null;
        }
        LastButtons.SetActive(true);
        UI_ShowMode.self.fn_StartNewGuide();
    }

    /// <summary>
    /// Sets TechID from OpenMode: 0 gives 0, a match with LuckRandom gives 1, anything else gives
    /// 2, and -1 is overwritten to -1 after the request. It counts the open, updates the label and
    /// sends the visit request. It then copies the previous result's icon to the bottom strip and
    /// hides the previous result.
    /// </summary>
    public void fn_reqFindResult(int OpenMode) {
        if (CurFindNum == FindMax) return;
        var player = UI.inst.player();
        Debug.Log("isHero_Equip:" + isHero_Equip + "  TechID:" + TechID);
        // The open button stays unclickable until IE_WaitingFinding re-enables it after the
        // result.
        ButtonOpen.GetComponent<Image>().raycastTarget = false;
        PoetryIcon.SetActive(false);
        ContentBottom.gameObject.SetActive(false);

        if (OpenMode == 0) {
            TechID = 0;   //绝对失败
        } else if (OpenMode == LuckRandom){
            TechID = 1;   //绝对成功
        }else{
            TechID = 2;   //非绝对失败
        }
        CurFindNum++;
        Text_MoreFind.transform.GetChild(0).GetComponent<Text>().text = "(" + CurFindNum + "/" + FindMax + ")";
        Text_MoreFind.SetActive(true);
        if (isHero_Equip) {
            player.reqVisitHero(useGold_Copper, 0);
            if (player.guide == 1) {
                // For a hero visit while the player's guide value is 1, the tutorial is moved on
                // to 2.
                player.reqSetTutorialID(2);
            }
        } else {
            player.reqVisitEquip(useGold_Copper, 0);
        }
        if (OpenMode == -1) {
            TechID = -1;    //超级愤怒
        }
        // StartCoroutine runs IE_MoveToBottom up to its first yield, so the icon is cloned before
        // the lines below hide LastResult's children. fn_CheckHasEquip keeps the same sprite from
        // being added twice.
        if (LastIconRect && !fn_CheckHasEquip()) {
            StopCoroutine("IE_MoveToBottom");
            StartCoroutine("IE_MoveToBottom");
        }

        LastResult.SetActive(false);
        LastResult.transform.GetChild(1).gameObject.SetActive(false);
        LastResult.transform.GetChild(2).gameObject.SetActive(false);
        LastResult.transform.GetChild(3).gameObject.SetActive(false);
    }

    /// <summary>
    /// Matches by sprite reference against every icon already in the strip; it reads LastIconRect,
    /// so it may only be called when that is set.
    /// </summary>
    bool fn_CheckHasEquip() {
        foreach (RectTransform child in IconsShowBottom) {
            if (child.GetComponent<Image>().sprite == LastIconRect.GetComponent<Image>().sprite) {
                return true;
            }
        }
        return false;
    }

    

    /// <summary>
    /// Clones the last result's icon into IconsShowBottom at its current world position. Each frame
    /// every strip icon grows or shrinks toward 100 × 100 and moves toward its GetPos slot, twice
    /// as fast with quick find. The loop ends when the new icon is in place or the strip is hidden
    /// by Click_Close.
    /// </summary>
    IEnumerator IE_MoveToBottom() {
        IconsShowBottom.gameObject.SetActive(true);
        float playSpeed = fn_GetQuicklyFind() ? 2 : 1;
        RectTransform Sprite_Icon = LastResult.transform.GetChild(FindResult).FindChild("Sprite_Icon").GetComponent<RectTransform>();
        RectTransform newIcon = Instantiate(Sprite_Icon, Sprite_Icon.position, Quaternion.identity, IconsShowBottom.transform) as RectTransform;
        newIcon.localScale = Vector3.one;

        while (IconsShowBottom.gameObject.activeSelf && newIcon.anchoredPosition != GetPos(IconsShowBottom.childCount, newIcon)) {
            foreach (RectTransform child in IconsShowBottom) {
                float scaleSpeed = Time.deltaTime * 100f * playSpeed;
                float destSize = Mathf.MoveTowards(child.sizeDelta.x, 100f, scaleSpeed);
                child.sizeDelta = new Vector2(destSize, destSize);
                Vector2 pos = GetPos(IconsShowBottom.childCount, child);
                child.anchoredPosition = Vector2.MoveTowards(child.anchoredPosition, pos, Time.deltaTime * 500f * playSpeed);
            }
            yield return null;
        }
    }

    Vector2 GetPos(int ChildCount, RectTransform curRect) {
        // Centres the row 160 apart: x = (index - (count - 1)/2) × 160, so three icons sit at
        // -160, 0 and 160, and two at -80 and 80.
        return new Vector2(((ChildCount - 1) / -2f + curRect.GetSiblingIndex()) * 160f, 0);
    }

    /// <summary>
    /// Entry point for a search reply; hero_equip is 1 for a hero and 2 for equipment, and the work
    /// is deferred to IE_WaitingFinding.
    /// </summary>
    public void respWaitingFinding(int hero_equip/*1主将，2神兵*/, int ResultType, int OtherID, string ResultText, bool hasHero = false) {
        Debug.Log("respWaitingFinding");
        StartCoroutine(IE_WaitingFinding(hero_equip, ResultType, OtherID, ResultText, hasHero));
    }

    /// <summary>
    /// Waits 0.3/playSpeed s, then plays the door or box animation with false and waits for it to
    /// finish.
    /// </summary>
    IEnumerator IE_Nothing(int hero_equip, float playSpeed) {
        yield return new WaitForSeconds(0.3f / playSpeed);
        if (hero_equip == 1) {
            yield return StartCoroutine(DoorScript.Call_PlayAnimation(playSpeed, false));
        } else {
            yield return StartCoroutine(BoxScript.Call_PlayAnimation(playSpeed, false));
        }
    }

    /// <summary>
    /// Maps TechID to one of four localized texts and colours, A keys for heroes and B keys for
    /// equipment; any other TechID keeps the current text. It then shows the tale box and types it
    /// out.
    /// </summary>
    void fn_OpenText() {
        if (TechID == 0) {
            Text_Tale.text = Localization.Get(isHero_Equip ? "IDS_INTERNAL_ButlerNormalA" : "IDS_INTERNAL_ButlerNormalB");
            Text_Tale.color = Color.white;
        } else if (TechID == 1) {
            Text_Tale.text = Localization.Get(isHero_Equip ? "IDS_INTERNAL_ButlerHappyA" : "IDS_INTERNAL_ButlerHappyB");
            Text_Tale.color = new Color(0.58f, 1, 0.5f, 1);
        } else if (TechID == 2) {
            Text_Tale.text = Localization.Get(isHero_Equip ? "IDS_INTERNAL_ButlerCoolA" : "IDS_INTERNAL_ButlerCoolB");
            Text_Tale.color = new Color(0.5f, 0.7f, 0.9f, 1);
        } else if (TechID == -1) {
            Text_Tale.text = Localization.Get(isHero_Equip ? "IDS_INTERNAL_ButlerAngryA":"IDS_INTERNAL_ButlerAngryB");
            Text_Tale.color = new Color(0.9f, 0.32f, 0.32f, 1f);
        }
        Text_Tale.transform.parent.gameObject.SetActive(true);
        Text_Tale.gameObject.SetActive(true);
        StartCoroutine(Anim_DnyTextShow(Text_Tale, Text_Tale.text));
    }

    /// <summary>
    /// Ownership state of the last hero or equipment result, reset to 2 for each reply;
    /// Click_OpenHeroSetting treats any other value as a reason to open hero settings.
    /// </summary>
    int curIsHasHeroEquip= 2;
    /// <summary>
    /// After 0.2 s it plays the opening animation on the first open only, without waiting for it,
    /// fires the ray effect and types ResultText. It then branches on ResultType, zooming the
    /// matching icon except for 0 and 6. While opens remain, picking is enabled again.
    /// </summary>
    IEnumerator IE_WaitingFinding(int hero_equip/*1主将，2神兵*/, int ResultType, int OtherID, string ResultText, bool hasHero) {
        ButtonOpen.SetActive(false);
        curIsHasHeroEquip = 2;
        yield return new WaitForSeconds(0.2f);//等标题完全出来
        float playSpeed = fn_GetQuicklyFind() ? 2 : 1;
        if (CurFindNum == 1) {
            if (isHero_Equip) {
                StartCoroutine(DoorScript.Call_PlayAnimation(playSpeed,true));
            } else {
                StartCoroutine(BoxScript.Call_PlayAnimation(playSpeed,true));
            }
        }       
           
        if (hero_equip == 1) {
            DoorScript.fn_PlayRayFX();
        } else if (hero_equip == 2) {
            BoxScript.fn_PlayRayFX();
        }
        Debug.Log("动画播放完就显示结果文字与出现动态物品");
        // FindResult still holds the previous zoom's index here, since IE_ZoomFindedItem sets it
        // later; when it is 3, a line break follows each full-width colon.
        if (FindResult == 3) {  //当是兵书时，要换行
            ResultText = ResultText.Replace("：", "：\n");
        }
        fn_Start1by1StringShow(ResultText);
        LastResult.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 134f);
        // Types 0 and 6 skip the zoom; type 0 hides the tale box and plays the fail music, and
        // type 6 plays the success music.
        if (ResultType == 0 || ResultType == 6) { //如果寻访失败
            yield return new WaitForSeconds(1.2f / playSpeed);
            LastButtons.SetActive(true);
            fn_ShowViewButton(false);
            if (ResultType == 0) {
                Text_Tale.transform.parent.gameObject.SetActive(false);
                SoundScript.fn_Play_BGM(SoundScript.BG_FindFail, false);
            } else {
                SoundScript.fn_Play_BGM(SoundScript.BG_FindSucceed, false);
            }
        } else if (ResultType == 2 || ResultType == 3) {   //当寻访拿到的是诗集或者是兵书
            Debug.Log("ResultType:" + ResultType + "  OtherID:" + OtherID);
            StrategyID = ResultType == 3 ? OtherID : 0;
            fn_ShowViewButton(false);
            yield return StartCoroutine(IE_ZoomFindedItem(3, GeneralResources.self.IconBook, playSpeed));
        } else {
            if (hero_equip == 2 && (ResultType == 4 || ResultType == 5)) { //如果寻访到的神兵是装备或者是宝石  
                Debug.Log("ResultType:" + ResultType + "  OtherID:" + OtherID);
                fn_ShowViewButton(false);
                // OtherID is 1-based in these icon arrays: OtherID 1 reads index 0. Type 5 always
                // uses the first poetry icon.
                Sprite sprt =ResultType==4? GeneralResources.self.EquipIcon[OtherID - 1]: GeneralResources.self.PoetryIcon[0];
                yield return StartCoroutine(IE_ZoomFindedItem(ResultType, sprt, playSpeed));
            } else {
                if (hero_equip == 1) {//如果寻访到的是主将
                    // Hero results sit at y 93 instead of the 134 set above.
                    LastResult.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 93f);
                    fn_ShowViewButton(!hasHero);
                    curIsHasHeroEquip = UI.inst.player().fn_GetHeroHaveState(OtherID);
                    yield return StartCoroutine(IE_ZoomFindedItem(1, GeneralResources.self.HeroIcon[OtherID - 1], playSpeed, hasHero));
                    Debug.Log("判断是否已有主将并显示诗集图标:" + hasHero);
                    PoetryIcon.SetActive(hasHero);                 
                } //如果寻访到的是装备
                else if (hero_equip == 2) {
                    fn_ShowViewButton(true);
                    curIsHasHeroEquip = UI.inst.player().fn_GetEquipHaveState(OtherID);
                    yield return StartCoroutine(IE_ZoomFindedItem(2, GeneralResources.self.EquipIcon[OtherID - 1], playSpeed));
                }
            }
        }
        // After the FindMax-th open nothing is re-enabled, so no further open is possible until a
        // new session.
        if (CurFindNum < FindMax) {
            if (isHero_Equip) {
                DoorScript.fn_SetRawImagePickable(true);
            } else {
                BoxScript.fn_SetRawImagePickable(true);
            }
            ButtonOpen.GetComponent<Image>().raycastTarget = true;
        }
    }
    /// <summary>
    /// Ends the intro wait in IE_StartFinding and fades the BGM out over 0.3 s.
    /// </summary>
    public void Click_WaitingEnd() {
        WaitingEnd = true;
        StartCoroutine(SoundScript.IE_FadeBGM_Off(0.3f));
    }

    //点开获得相应的英雄/神兵详解界面
    public void Click_OpenHeroSetting() {       
        // Opens hero settings on label 1 (hero) or 3 (equipment) if any icon was collected or the
        // last result has an ownership state other than 2. Otherwise it goes to the guide scene
        // scrolled to StrategyID. The search screen is closed in either case.
        Debug.Log("Click_OpenHeroSetting childCount:" +IconsShowBottom.childCount);
        if (IconsShowBottom.childCount > 0 || curIsHasHeroEquip !=2) {
            ConfigScript.fn_ClickCurrentLabel(isHero_Equip ? 1 : 3);
            UIScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.B_HeroSetting,false);
        } else {
            UI_ShowMode.self.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.E_Guide,false);
            ZJ_ShareScript.self.fn_SetScrooll3Pos(StrategyID);
            ZJ_ShareScript.self.fn_MoveZhuJian(3);
        }
        Click_Close();
    }

    /// <summary>
    /// Hides every part of the search screen and restores the current BGM.
    /// </summary>
    public void Click_Close() {
        Text_Tale.transform.parent.gameObject.SetActive(false);
        LastResult.SetActive(false);
        RenderCamera.SetActive(false);
        DoorHierarchy.SetActive(false);
        BoxHierarchy.SetActive(false);
        Plane_Finding.SetActive(false);
        // Destroys back to front so the indexes stay valid; DestroyImmediate leaves childCount at
        // 0 right away.
        for(int i=IconsShowBottom.childCount-1;i>=0;i--) {
            DestroyImmediate(IconsShowBottom.GetChild(i).gameObject);
        }
        LastIconRect = null;
        IconsShowBottom.gameObject.SetActive(false);
        SoundScript.fn_PlayCurBGM();
    }

    public void Click_InputPaiBian() {
        PlayerPrefs.SetString(keyStr, inputField.text);
    }

    public void Click_Play_BGM(AudioClip clip) {
        SoundScript.fn_ClickSound();
        SoundScript.fn_Play_BGM(clip,true);
    }

    /// <summary>
    /// id is 1-based: every row goes back to the default colour, then row id - 1 is highlighted.
    /// </summary>
    public void Click_SetCurPlayBGMColor(int id){
        foreach (Transform child in Panel_Scroll) {
            Color defCol = new Color(1f, 0.92f, 0.82f);
            child.FindChild("Image_Play").GetComponent<Image>().color = defCol;
            child.FindChild("Text").GetComponent<Text>().color = defCol;
        }
        Panel_Scroll.GetChild(id-1).FindChild("Image_Play").GetComponent<Image>().color = new Color(0.9f, 0.65f, 0.4f);
        Panel_Scroll.GetChild(id-1).FindChild("Text").GetComponent<Text>().color = new Color(0.9f, 0.65f, 0.4f);    
    }

    public void Click_OpenBGM() {
        // Slides the search panels out; IE_MoveFrameOut shows the BGM panel at the end.
        StartCoroutine(IE_MoveFrameOut());
    }

    public void Click_Goback_BGMtoFind() {
        // Slides the panels back in without the half-second delay used at Start.
        StartCoroutine(IE_MoveFrameIn());
    }
}
