/*
 * Runs a tutorial level-selection panel built from a fixed UI hierarchy. It has four tab flags,
 * each owning a scrolling group of big rows, and each big row holds a done/total counter plus a
 * list of small level rows that fold in and out. Start walks that hierarchy once, zeroes the
 * counters and gathers the LevelSettings so fn_SetLevelDone can mark levels finished later.
 * Click_Flag switches tabs by sliding the old and new groups sideways row by row while the tabs
 * cross-fade, and Click_LabMove folds or unfolds a big row and shifts the rows below it. Shared
 * fields track the open flag, group and big row, and the isMoving counter blocks new clicks until
 * the slide and shift coroutines finish. fn_SetTutState reports the open flag, big row and scroll
 * offset to UI_Manager, the same three values fn_LabReset takes to rebuild a layout.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;


public class Tut : MonoBehaviour {
    /// <summary>
    /// Height of one small level row; every fold, unfold and row shift is a whole multiple of it.
    /// </summary>
    const int labSmallHeight = 80;
    /// <summary>
    /// Height of one big row; row i rests at (i + 1) * -88 below the group top when nothing above
    /// it is unfolded.
    /// </summary>
    const int labBigHeight = 88;
    /// <summary>
    /// Units per second for fold and shift animations, so three small rows (240 units) take 0.4 s.
    /// </summary>
    const int labMoveSpeed = 600;
    /// <summary>
    /// Set in Awake so other components can reach the panel without a reference.
    /// </summary>
    public static Tut self = null;

    public Color hightlightedColor;
    public Color normalColor, IconNoDoneColor, IconDoneColor;
    private RectTransform nowSelectRect_Flag;
    public RectTransform openStateRect_Flag, flagRoot;
    /// <summary>
    /// openStateLabBigID is -1 when no big row in the open group is unfolded.
    /// </summary>
    public int openStateFlagID, openStateLabBigID;
    /// <summary>
    /// Count of running IE_LabGroupMove and IE_LabBigMoveTo coroutines; both click handlers return
    /// at once while it is above zero.
    /// </summary>
    int isMoving = 0;
    public RectTransform labRoot;
    public RectTransform openStateLabGroupScroll;
    RectTransform nowSelectLabGroupScroll;
    RectTransform nowSelectLabBigRect;
    public RectTransform openStateLabBigRect;
    public RectTransform ScrollArrowUP, ScrollArrowDN;
    public AnimationCurve curve_V;

    /// <summary>
    /// Parameters written by Click_LabMove just before it starts the fold coroutines. Rows
    /// firstStartIndex+1..firstEndIndex shift by firstMoveChildCount small heights, rows after
    /// firstEndIndex shift by secondCount, and countMax sets the duration.
    /// </summary>
    private int countMax, countMin, firstStartIndex, firstEndIndex, firstMoveChildCount, secondCount;
    /// <summary>
    /// True only when one big row closes and another opens, which enables the second shifted range
    /// in IE_LabBigMoveTo.
    /// </summary>
    private bool isInitMove;
    /// <summary>
    /// Each row's y taken before a shift, so targets stay fixed while rows are already moving.
    /// </summary>
    public List<float> initPosYList = new List<float>();
    /// <summary>
    /// Every LevelSetting in flag, big row and small row order, filled once in Start.
    /// </summary>
    public List<LevelSetting> levelSettingList = new List<LevelSetting>();
    void Awake () {
        self = this;
    }

	void Start () {
        // Assumes labRoot has at least four flag children. Each big row's child 0 holds its small
        // rows, and child 1 holds the done-count and total texts.
        for(int flag = 0; flag < 4; flag++) {
            RectTransform labGroup = labRoot.GetChild(flag).GetChild(0).GetComponent<RectTransform>();//LabGroup
            for(int labBig = 0; labBig < labGroup.childCount; labBig++) {
                RectTransform labSmallRoot = labGroup.GetChild(labBig).GetChild(0).GetComponent<RectTransform>();
                RectTransform doneAndCount = labGroup.GetChild(labBig).GetChild(1).GetComponent<RectTransform>();
                // Starts at "0" because fn_SetLevelDone parses this text and adds one.
                doneAndCount.GetChild(0).GetComponent<Text>().text = "0";
                doneAndCount.GetChild(1).GetComponent<Text>().text = "/" + labSmallRoot.childCount;
                for(int s = 0; s < labSmallRoot.childCount; s++) {
                    // The LevelSetting sits on the third child of each small row.
                    LevelSetting levelSetting = labSmallRoot.GetChild(s).GetChild(2).GetComponent<LevelSetting>();
                    levelSettingList.Add(levelSetting);
                }
            }
        }
        fn_Init();
	}

    private void fn_Init() {
        // Until a tab is opened, the scroll arrows and fn_ScrollList work on the first flag's
        // group.
        nowSelectLabGroupScroll = labRoot.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        StartCoroutine(Loop_PingPangArrow());
        UI.inst.player().fn_GetLevelListSetLabs();
        UI_Manager.self.fn_SetTutOpenState();
        fn_ScrollList();
    }

    /// <summary>
    /// Acts on the first LevelSetting whose LevelID matches. A level already done changes nothing,
    /// so repeated calls never count twice.
    /// </summary>
    public void fn_SetLevelDone(int finishID) {
        foreach(LevelSetting setting in levelSettingList) {
            if(setting.LevelID == finishID) {
                if(!setting.isDone) {
                    setting.fn_SetDone(true);
                    // The small row's first child is its icon; it is recolored and its label text
                    // replaced.
                    setting.GetComponent<RectTransform>().parent.GetChild(0).GetComponent<Image>().color = IconDoneColor;
                    setting.GetComponent<RectTransform>().parent.GetChild(0).GetChild(0).GetComponent<Text>().text = "完成";
                    // Three parents up from the LevelSetting is the big row: small row, small-row
                    // root, big row.
                    Transform labBigRoot = setting.transform.parent.parent.parent;
                    Text doneNumText = labBigRoot.GetChild(1).GetChild(0).GetComponent<Text>();
                    // The count lives only in the text. With 3 of 4 done, "3" becomes "4", which
                    // equals the small-row count, so the color is copied from the "/4" text.
                    int doneNum = int.Parse(doneNumText.text) + 1;
                    doneNumText.text = doneNum.ToString();
                    if(doneNum == labBigRoot.GetChild(0).childCount) {
                        doneNumText.color = labBigRoot.GetChild(1).GetChild(1).GetComponent<Text>().color;
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Rebuilds a layout without animation. flagID picks the tab, labBigID the big row shown
    /// unfolded (or -1 for none), and posY the scroll offset.
    /// </summary>
    public void fn_LabReset(int flagID,int labBigID,float posY) {
        //先關掉原本打開的labGroup,恢復預設值(搜尋)
        RectTransform openState_Text = null;
        RectTransform nowSelectState_Text = null;
        // The previous tab goes back to its resting look (y 20, name text at -38, normal colors),
        // the same end state IE_FlagMove gives.
        if (openStateRect_Flag != null) {
            openStateLabGroupScroll.gameObject.SetActive(false);
            openStateRect_Flag.anchoredPosition = new Vector2(openStateRect_Flag.anchoredPosition.x, 20);
            openState_Text = openStateRect_Flag.GetChild(0).GetComponent<RectTransform>();
            openState_Text.anchoredPosition = new Vector2(openState_Text.anchoredPosition.x,-38);
            openStateRect_Flag.GetChild(0).GetComponent<Text>().color = normalColor;
            openStateRect_Flag.GetChild(1).GetComponent<Text>().color = normalColor;
            openStateRect_Flag.GetComponent<Image>().color = normalColor;
        }
        //開起要打開的labGroup (使用先前別人搜尋好的資料)
        nowSelectRect_Flag = flagRoot.GetChild(flagID).GetComponent<RectTransform>();
        // The chosen tab gets the raised look: y 0, name text at -31, highlight colors.
        nowSelectRect_Flag.anchoredPosition = new Vector2(nowSelectRect_Flag.anchoredPosition.x, 0);
        nowSelectState_Text = nowSelectRect_Flag.GetChild(0).GetComponent<RectTransform>();
        nowSelectState_Text.anchoredPosition = new Vector2(nowSelectState_Text.anchoredPosition.x, -31);
        nowSelectRect_Flag.GetChild(0).GetComponent<Text>().color = hightlightedColor;
        nowSelectRect_Flag.GetChild(1).GetComponent<Text>().color = hightlightedColor;
        nowSelectRect_Flag.GetComponent<Image>().color = hightlightedColor;
        openStateRect_Flag = nowSelectRect_Flag;
        nowSelectLabGroupScroll = labRoot.GetChild(flagID).GetChild(0).GetComponent<RectTransform>();
        nowSelectLabGroupScroll.gameObject.SetActive(true);
        nowSelectLabGroupScroll.anchoredPosition = new Vector2(0, 0);//歸零
        // Searches for a row already unfolded in this group; if it is not labBigID, its small rows
        // are stacked back to y 0.
        openStateLabBigRect = GetOpenStateLabBigRect(nowSelectLabGroupScroll);//尋找被開啟的大Lab
        openStateLabBigID = GetOpenBigLabID(openStateLabBigRect);
        if (openStateLabBigRect != null && openStateLabBigRect.parent.GetSiblingIndex() != labBigID) {           
            for(int child = 0; child < openStateLabBigRect.childCount; child++) {
                openStateLabBigRect.GetChild(child).GetComponent<RectTransform>().anchoredPosition = 
                    new Vector2(openStateLabBigRect.GetChild(child).GetComponent<RectTransform>().anchoredPosition.x, 0);
            }
        }
        // Example: labBigID 1 with 3 small rows places row 0 at -88, row 1 at -176, and row 2 at
        // -264 - 240 = -504, leaving room for the unfolded rows.
        if(labBigID > -1) {
            RectTransform labSmallRoot = nowSelectLabGroupScroll.GetChild(labBigID).GetChild(0).GetComponent<RectTransform>();
            for (int child = 0; child < nowSelectLabGroupScroll.childCount; child++) {
                RectTransform rectTrans = nowSelectLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                if (child <= labBigID) {
                    rectTrans.anchoredPosition = new Vector2(0, (child+1) * -labBigHeight);
                }
                else {
                    rectTrans.anchoredPosition = new Vector2(0, (child + 1) * -labBigHeight - (labSmallRoot.childCount * labSmallHeight));
                }
            }
            // Small row c goes to (count - c) * -80, so the last sits just under the header and
            // the first lowest.
            for(int child = labSmallRoot.childCount - 1; child >= 0; child--) {
                RectTransform rectTrans = labSmallRoot.GetChild(child).GetComponent<RectTransform>();
                rectTrans.anchoredPosition = new Vector2(rectTrans.anchoredPosition.x, (labSmallRoot.childCount - child) * -labSmallHeight);
            }//這裡的labBigRect是使用已有資料,不是真的搜尋得到(狀態會不正確)
            openStateLabBigRect = labSmallRoot;
            openStateLabBigID = labBigID;
        }
        // Height is rows * 88 + 320 and does not include unfolded small rows; 4 rows give 672.
        nowSelectLabGroupScroll.sizeDelta = new Vector2(nowSelectLabGroupScroll.sizeDelta.x, nowSelectLabGroupScroll.childCount * labBigHeight + 320);
        // The saved offset is applied only after the size is set.
        nowSelectLabGroupScroll.anchoredPosition = new Vector2(0, posY);
        openStateLabGroupScroll = nowSelectLabGroupScroll;

        openStateFlagID = flagID;
    }

    /// <summary>
    /// The flag rect comes from EventSystem's selected object while nowSelectFlagID picks the
    /// group, so both must refer to the same tab.
    /// </summary>
    public void Click_Flag(int nowSelectFlagID) {
        if(isMoving > 0) {
            return;
        }
        nowSelectRect_Flag = EventSystem.current.currentSelectedGameObject.GetComponent<RectTransform>();
        // Clicking the tab that is already open does nothing.
        if(nowSelectRect_Flag != openStateRect_Flag) {
            TutorialLevel.self.fn_PlayFX(2);
            nowSelectLabGroupScroll = labRoot.GetChild(nowSelectFlagID).GetChild(0).GetComponent<RectTransform>();
            openStateLabBigRect = GetOpenStateLabBigRect(nowSelectLabGroupScroll);//尋找被開啟的大Lab
            openStateLabBigID = GetOpenBigLabID(openStateLabBigRect);

            nowSelectLabGroupScroll.sizeDelta = new Vector2(nowSelectLabGroupScroll.sizeDelta.x, nowSelectLabGroupScroll.childCount * labBigHeight + 320);
            nowSelectLabGroupScroll.anchoredPosition = new Vector2(0, nowSelectLabGroupScroll.anchoredPosition.y);
            // Moving to a higher flag ID gives dis -1: the old group leaves to the left and the
            // new one enters from the right.
            int dis = nowSelectFlagID > openStateFlagID ? -1 : 1;   //大於 right to left , 小於 left to right
            // The old container is moved to 720 * dis while its rows go to -720 * dis, so they
            // still appear in place; sliding the rows to x 0 then carries them off screen.
            openStateLabGroupScroll.anchoredPosition = new Vector2(720 * dis, openStateLabGroupScroll.anchoredPosition.y);
            for (int child = 0; child < nowSelectLabGroupScroll.childCount; child++) {
                RectTransform rectTrans = nowSelectLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                // The new container sits at x 0 with its rows 720 units to the opposite side, so
                // they slide into view.
                rectTrans.anchoredPosition = new Vector2(720 * -dis, rectTrans.anchoredPosition.y);
            }

            for(int child = 0; child < openStateLabGroupScroll.childCount; child++) {   //先移動過去Pos值歸零,列表選單在此列表一範圍內才能直接看到動態
                RectTransform rectTrans = openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                rectTrans.anchoredPosition = new Vector2(720 * -dis, rectTrans.anchoredPosition.y);
            }
            
            nowSelectLabGroupScroll.gameObject.SetActive(true);//新labGroup設為開啟
            // Both groups animate at once, and each coroutine raises isMoving. The old group ends
            // with its container offset and is then deactivated.
            StartCoroutine(IE_LabGroupMove(nowSelectLabGroupScroll));//整個LabGroup 移動
            StartCoroutine(IE_LabGroupMove(openStateLabGroupScroll));
            // The coroutines have already taken their arguments, so reassigning the field here
            // does not redirect them.
            openStateLabGroupScroll = nowSelectLabGroupScroll;

            // IE_FlagMove still sees the old tab in openStateRect_Flag and replaces it only when
            // its fade ends.
            StartCoroutine(IE_FlagMove());

            openStateFlagID = nowSelectFlagID;
            fn_ScrollList();
        }
    }

    /// <summary>
    /// Index of the big row that owns the given small-row root, or -1 when none is open.
    /// </summary>
    private int GetOpenBigLabID(RectTransform openStateLabBigRect) {
        return openStateLabBigRect ? openStateLabBigRect.parent.GetSiblingIndex() : -1;
    }

    /// <summary>
    /// Returns the small-row root of the first big row whose first small row has a negative y, or
    /// null. The y is truncated to int, so -0.5 counts as closed. Every big row needs at least one
    /// small row.
    /// </summary>
    private RectTransform GetOpenStateLabBigRect(RectTransform nowSelecGroupScroll) {
        RectTransform openStateLabBigRect = null;
        for(int child = 0; child < nowSelecGroupScroll.childCount; child++) {
            RectTransform tira = nowSelecGroupScroll.GetChild(child).GetComponent<RectTransform>();
            int labBigPosY = (int)tira.GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition.y;
            if(labBigPosY < 0) {
                openStateLabBigRect = tira.GetChild(0).GetComponent<RectTransform>();
                break;
            }
            else {  //在所有labBigRoot Pos值都都等於0的情況下
                // Returning null here gives the same result as letting the loop finish.
                if (child == nowSelecGroupScroll.childCount - 1 && labBigPosY == 0) {
                    return null;
                }
            }
        }
        return openStateLabBigRect;
    }

    /// <summary>
    /// True when a big row lies wholly above the visible top. Example: scroll y 300, row 2, nothing
    /// open: 300 - 264 = 36, which is at least 0, so the row counts as out.
    /// </summary>
    private bool inTopOut(RectTransform openStateLabSmallParent,RectTransform labBigRoot) {
        float bigPosy = 0;
        if (openStateLabSmallParent) {
            int openStateLabBigRoot = openStateLabSmallParent.parent.GetSiblingIndex();
            // Unfolded small rows push this row down only when the open row is at or above it.
            int openExtendCount = (openStateLabSmallParent && openStateLabBigRoot <= labBigRoot.GetSiblingIndex()) ? openStateLabSmallParent.childCount : 0;
            bigPosy = labBigRoot.parent.GetComponent<RectTransform>().anchoredPosition.y - (openExtendCount * labSmallHeight)
                - ((labBigRoot.GetSiblingIndex() + 1) * labBigHeight);
        }
        else {
            bigPosy = labBigRoot.parent.GetComponent<RectTransform>().anchoredPosition.y - ((labBigRoot.GetSiblingIndex() + 1) * labBigHeight);
        }
        return bigPosy >= 0;
    }

    /// <summary>
    /// Compares the row's bottom edge, not counting unfolded small rows, against scroll offset plus
    /// the scroll's own height.
    /// </summary>
    private bool inButtomOut(RectTransform labBigRoot) {
        RectTransform labSmallScroll = labBigRoot.parent.GetComponent<RectTransform>();
        return ((labBigRoot.GetSiblingIndex() + 1) * labBigHeight) > (labSmallScroll.anchoredPosition.y + labSmallScroll.sizeDelta.y);
    }

    /// <summary>
    /// Slides one group's rows horizontally to x 0 with a stagger. Rows outside the view snap to 0
    /// at once, and the unfolded small rows move as separate items.
    /// </summary>
    private IEnumerator IE_LabGroupMove(RectTransform labGroupScroll) {
        isMoving++;
        List<RectTransform> moveList = new List<RectTransform>();
        List<RectTransform> labSmallList = new List<RectTransform>();
        RectTransform openStateLabSmallParent = null;
        for (int child = 0; child < labGroupScroll.childCount; child++) {
            RectTransform labBigRoot = labGroupScroll.GetChild(child).GetComponent<RectTransform>();
            //找到被打開的小Lab根結點 (搜尋)
            if (openStateLabSmallParent == null) {
                // The int cast means any offset under one unit counts as closed.
                if (Mathf.Abs((int)labBigRoot.GetChild(0).GetChild(0).GetComponent<RectTransform>().anchoredPosition.y) > 0.01f) {
                    openStateLabSmallParent = labBigRoot.GetChild(0).GetComponent<RectTransform>();
                }
            }
            //選擇要被移動的名單
            if (inTopOut(openStateLabSmallParent,labBigRoot) || inButtomOut(labBigRoot)) {
                labBigRoot.anchoredPosition = new Vector2(0, labBigRoot.anchoredPosition.y);
            }
            else {
                moveList.Add(labBigRoot);
                if (openStateLabSmallParent && openStateLabSmallParent.parent.GetSiblingIndex() == child) {
                    // Small rows are queued last-first, right after their big row.
                    for (int s = openStateLabSmallParent.childCount - 1; s >= 0; s--) {
                        RectTransform labSmall = openStateLabSmallParent.GetChild(s).GetComponent<RectTransform>();
                        moveList.Add(labSmall);
                        labSmallList.Add(labSmall);
                    }
                }
            }
        }
        // Small rows are lifted into the group so they slide on their own stagger instead of
        // riding their big row. SetParent keeps world position by default, so nothing jumps.
        // Walking the list backwards attaches the first child first, and the restore below uses
        // the same order, so the original sibling order comes back.
        for (int s = labSmallList.Count - 1; s >= 0; s--) {
            labSmallList[s].SetParent(labGroupScroll);
        }
        int count = moveList.Count;
        // value grows at 1600 units per second and paces both the stagger and the slide distance.
        float value = 0, value_bk = 0, mutil = 1600;
        int sort = 0;
        bool notDone = true;
        yield return null;
        while (notDone) {//開始移動labBig,用動畫進行 (text,text,image 移動)
            bool isDone = true;
            value += Time.deltaTime * mutil;
            // While items remain unstarted, each frame advances at most 50, so at most one new
            // item starts per frame. Item i starts once value reaches 50 * i, at least 50 / 1600 =
            // 0.03125 s apart.
            if (sort < count - 1) {
                value = Mathf.Min(value, value_bk + 50);   //疊加開始的等待時間( 50/mutil = delay )
            }
            float dt_spd = value - value_bk;    //單位時間穿越的距離
            sort = (int)(value / 50);
            // With an empty list, sort clamps to -1, no item moves, and the loop ends on the first
            // pass.
            if (sort >= count-1) {
                sort = count - 1;
            }
            for (int i = 0; i < count; i++) {
                RectTransform rectTrans = moveList[i];
                if (i <= sort) {
                    rectTrans.anchoredPosition = new Vector2(Mathf.MoveTowards(rectTrans.anchoredPosition.x, 0, dt_spd), rectTrans.anchoredPosition.y);
                    // The move ends once every started item sits at x 0.
                    if (rectTrans.anchoredPosition.x != 0 && isDone) {
                        isDone = false;
                    }
                }
            }
            value_bk = value;
            if (isDone) {
                notDone = false;
            }
            yield return null;
        }
        for(int s = labSmallList.Count - 1; s >= 0; s--) {
            labSmallList[s].SetParent(openStateLabSmallParent);
        }
        // Only the outgoing group's container is still offset by 720, so only it gets hidden.
        if(labGroupScroll.anchoredPosition.x != 0) {
            labGroupScroll.gameObject.SetActive(false);
        }
        isMoving--;
    }

    /// <summary>
    /// Over 0.2 s, raises the new tab from y 20 to 0 and its name text from -38 to -31 while fading
    /// it to the highlight; the old tab does the reverse. Lerp clamps t, so a final delay above 1
    /// lands exactly on the end values. This coroutine does not touch isMoving.
    /// </summary>
    private IEnumerator IE_FlagMove() {
        Text nowSelectFlagName_Text = nowSelectRect_Flag.GetChild(0).GetComponent<Text>();
        Text nowSelectFlagNum_Text = nowSelectRect_Flag.GetChild(1).GetComponent<Text>();
        Image nowSelectedFlagImage = nowSelectRect_Flag.GetComponent<Image>();
        Text openStateFlagName_Text = null;
        Text openStateFlagNum_Text = null;
        Image openStateFlageImage = null;
        if (openStateRect_Flag != null) {
            openStateFlagName_Text = openStateRect_Flag.GetChild(0).GetComponent<Text>();
            openStateFlagNum_Text = openStateRect_Flag.GetChild(1).GetComponent<Text>();
            openStateFlageImage = openStateRect_Flag.GetComponent<Image>();
        }
        

        float delay = 0;
        while(delay < 1) {
            delay += Time.deltaTime / 0.2f;
            nowSelectRect_Flag.anchoredPosition = new Vector2(nowSelectRect_Flag.anchoredPosition.x, Mathf.Lerp(20, 0, delay));
            nowSelectFlagName_Text.rectTransform.anchoredPosition = 
                new Vector2(nowSelectFlagName_Text.rectTransform.anchoredPosition.x, Mathf.Lerp(-38, -31, delay));
            nowSelectedFlagImage.color = Color.Lerp(normalColor, hightlightedColor, delay);
            nowSelectFlagName_Text.color = Color.Lerp(normalColor, hightlightedColor, delay);
            nowSelectFlagNum_Text.color = Color.Lerp(normalColor, hightlightedColor, delay);
            if (openStateRect_Flag != null) {
                openStateRect_Flag.anchoredPosition = new Vector2(openStateRect_Flag.anchoredPosition.x, Mathf.Lerp(0, 20, delay));
                openStateFlagName_Text.rectTransform.anchoredPosition = 
                    new Vector2(openStateFlagName_Text.rectTransform.anchoredPosition.x, Mathf.Lerp(-31, -38, delay));
                openStateFlageImage.color = Color.Lerp(hightlightedColor , normalColor, delay);
                openStateFlagName_Text.color = Color.Lerp(hightlightedColor, normalColor, delay);
                openStateFlagNum_Text.color = Color.Lerp(hightlightedColor, normalColor, delay);
            }
            yield return null;
        }
        openStateRect_Flag = nowSelectRect_Flag;
    }

    /// <summary>
    /// Folds or unfolds the big row whose button was clicked. The button's parent is the big row,
    /// and its child 0 holds the small rows.
    /// </summary>
    public void Click_LabMove() {         //LabBig 移動
        if (isMoving > 0) {
            return;
        }
        TutorialLevel.self.fn_PlayFX(1);
        int tra = 0, nowSelectLabSmallCount = 0, openStateLabSmallCount = 0;
        initPosYList.Clear();
        nowSelectLabBigRect = EventSystem.current.currentSelectedGameObject.GetComponent<RectTransform>().parent.GetChild(0).GetComponent<RectTransform>();
        nowSelectLabSmallCount = nowSelectLabBigRect.childCount;
        tra = nowSelectLabBigRect.parent.GetSiblingIndex();
        // Row positions are recorded before any coroutine starts, as fixed bases for the shift
        // targets.
        for(int child = 0; child < openStateLabGroupScroll.childCount; child++) {
            initPosYList.Add(openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>().anchoredPosition.y);
        }
        if(openStateLabBigRect != null) {
            openStateLabBigID = GetOpenBigLabID(openStateLabBigRect);
            openStateLabSmallCount = openStateLabBigRect.childCount;
        }
        if(nowSelectLabBigRect != openStateLabBigRect) {
            // Nothing open: the clicked row unfolds and every row after it moves down by its
            // small-row count.
            if(openStateLabBigRect == null) {
                countMax = nowSelectLabSmallCount;
                firstStartIndex = tra;
                firstMoveChildCount = nowSelectLabSmallCount * -1;
                firstEndIndex = openStateLabGroupScroll.childCount - 1;
                isInitMove = false;
                StartCoroutine(IE_LabBigUnfold(nowSelectLabBigRect, true));
                StartCoroutine(IE_LabBigMoveTo());
                openStateLabBigRect = nowSelectLabBigRect;
                openStateLabBigID = GetOpenBigLabID(openStateLabBigRect);
                openStateLabSmallCount = openStateLabBigRect.childCount;
            }
            else {
                // Clicked row below the open one. Example: row 1 open with 4, click row 3 with 2.
                // Rows 2 to 3 move up 320, and rows 4 and beyond move up (4 - 2) * 80 = 160 once
                // the animation passes countMin * 80 = 160.
                if(tra > openStateLabBigID) {
                    firstStartIndex = openStateLabBigID;
                    firstEndIndex = tra;
                    firstMoveChildCount = openStateLabSmallCount;
                    secondCount = openStateLabSmallCount - nowSelectLabSmallCount;
                }
                else {
                    // Clicked row above the open one: rows tra+1..openID move down by the new
                    // count, and rows after the open row move by the difference of the two counts.
                    firstStartIndex = tra;
                    firstEndIndex = openStateLabBigID;
                    firstMoveChildCount = nowSelectLabSmallCount * -1;
                    secondCount = openStateLabSmallCount - nowSelectLabSmallCount;
                }
                countMax = Mathf.Max(nowSelectLabSmallCount, openStateLabSmallCount);
                countMin = Mathf.Min(nowSelectLabSmallCount, openStateLabSmallCount);
                isInitMove = true;
                // The old row folds through its own reference before the field is reassigned. Both
                // folds read the same countMax, so they run as long as the shift.
                StartCoroutine(IE_LabBigUnfold(openStateLabBigRect, false));
                StartCoroutine(IE_LabBigMoveTo());
                openStateLabBigRect = nowSelectLabBigRect;
                openStateLabBigID = GetOpenBigLabID(openStateLabBigRect);
                StartCoroutine(IE_LabBigUnfold(nowSelectLabBigRect, true));
            }
        }
        else {
            // Clicking the open row folds it, and every row after it moves up by its small-row
            // count.
            countMax = nowSelectLabSmallCount;
            firstStartIndex = tra;
            firstMoveChildCount = nowSelectLabSmallCount;
            firstEndIndex = openStateLabGroupScroll.childCount - 1;
            isInitMove = false;
            StartCoroutine(IE_LabBigUnfold(openStateLabBigRect, false));
            StartCoroutine(IE_LabBigMoveTo());
            openStateLabBigRect = null;
            openStateLabBigID = -1;
        }
        // Reports the new open row to UI_Manager.
        fn_SetTutState();
    }
    /// <summary>
    /// Moves row ranges vertically. curValue advances at 600 units per second up to countMax * 80,
    /// curve_V maps that fraction to an eased distance, and each frame rows move by the growth in
    /// that eased distance toward targets built from initPosYList.
    /// </summary>
    private IEnumerator IE_LabBigMoveTo() {
        isMoving++;
        RectTransform childMove;
        float curValue = 0;
        float dt_speed = Time.deltaTime * labMoveSpeed;
        float maxValue = countMax * labSmallHeight;
        float smoothLerp = 0;
        float smoothLerp_bk = 0;
        while (curValue < maxValue) {
            dt_speed = Time.deltaTime * labMoveSpeed;
            curValue += dt_speed;   //單位時間移動的距離
            float rata = curValue / maxValue;
            smoothLerp = curve_V.Evaluate(rata) * maxValue;
            float dt_smooth = smoothLerp - smoothLerp_bk;   //單位時間輪廓線移動的距離
            for (int child = firstStartIndex + 1; child <= firstEndIndex; child++) {
                childMove = openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x,
                    Mathf.MoveTowards(childMove.anchoredPosition.y, initPosYList[child] + (firstMoveChildCount * labSmallHeight), dt_smooth)); //因opane時Pos改變,所以將目的值設為固定值
            }
            // The second range starts only after countMin * 80, so in the example above it begins
            // halfway through the 320-unit move.
            if (isInitMove && curValue > countMin * labSmallHeight) {
                for (int child = firstEndIndex + 1; child < openStateLabGroupScroll.childCount; child++) {
                    childMove = openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                    childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x,
                        Mathf.MoveTowards(childMove.anchoredPosition.y, initPosYList[child] + (secondCount * labSmallHeight), dt_smooth));
                }
            }
            smoothLerp_bk = smoothLerp;
            yield return null;
        }
        // Rows are placed exactly on their targets. With countMax 0 the loop never runs, and this
        // step does the whole move.
        for (int child = firstStartIndex + 1; child <= firstEndIndex; child++) {    //翻轉折角specialCase校正 (應對 0 個)
            childMove = openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
            childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x, initPosYList[child] + (firstMoveChildCount * labSmallHeight));
        }
        if (isInitMove && curValue > countMin * labSmallHeight) {
            for (int child = firstEndIndex + 1; child < openStateLabGroupScroll.childCount; child++) {
                childMove = openStateLabGroupScroll.GetChild(child).GetComponent<RectTransform>();
                childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x, initPosYList[child] + (secondCount * labSmallHeight));
            }
        }
        isMoving--;
    }
    /// <summary>
    /// Opening moves small row c toward (count - c) * -80; closing moves every small row toward y
    /// 0. Timing matches IE_LabBigMoveTo because both read countMax and advance at 600 units per
    /// second, but this coroutine does not touch isMoving.
    /// </summary>
    private IEnumerator IE_LabBigUnfold(RectTransform openedRect, bool isOpenOrClose) {
        int openChildCount = openedRect.childCount;
        RectTransform childMove = null;
        float curValue = 0;
        float dt_speed = Time.deltaTime * labMoveSpeed;
        float maxValue = countMax * labSmallHeight;
        float smoothLerp = 0;
        float smoothLerp_bk = 0;
        while (curValue < maxValue) {
            dt_speed = Time.deltaTime * labMoveSpeed;
            curValue += dt_speed;   //單位時間移動的距離
            float rata = curValue / maxValue;
            smoothLerp = curve_V.Evaluate(rata) * maxValue;
            float dt_smooth = smoothLerp - smoothLerp_bk;   //單位時間輪廓線移動的距離
            for (int child = openChildCount - 1; child >= 0; child--) {
                childMove = openedRect.GetChild(child).GetComponent<RectTransform>();
                if (isOpenOrClose) {
                    childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x, 
                        Mathf.MoveTowards(childMove.anchoredPosition.y, (openChildCount - child) * -labSmallHeight, dt_smooth));
                }
                else {
                    childMove.anchoredPosition = new Vector2(childMove.anchoredPosition.x, 
                        Mathf.MoveTowards(childMove.anchoredPosition.y, 0, dt_smooth));
                }
            }
            smoothLerp_bk = smoothLerp;
            yield return null;
        }
    }

    /// <summary>
    /// Shows or hides the scroll arrows for the current group, then reports the state.
    /// </summary>
    public void fn_ScrollList() {
        if(nowSelectLabGroupScroll == null) {
            return;
        }
        float posY = nowSelectLabGroupScroll.anchoredPosition.y;
        // The up arrow appears once the group is scrolled past 0.001.
        ScrollArrowUP.gameObject.SetActive(posY < 0.001f ? false : true);
        // The down arrow hides once the viewport bottom reaches content height. Example: content
        // 672 in a 500 viewport shows it while y is below 172.
        ScrollArrowDN.gameObject.SetActive((posY + nowSelectLabGroupScroll.parent.GetComponent<RectTransform>().sizeDelta.y) 
            > nowSelectLabGroupScroll.sizeDelta.y - 0.001f ? false : true);
        fn_SetTutState();
    }
    /// <summary>
    /// Does nothing until a group has been opened, since there is no scroll offset to report.
    /// </summary>
    private void fn_SetTutState() {
        if(openStateLabGroupScroll == null) {
            return;
        }
        UI_Manager.self.fn_SetTutOpenState_Para(openStateFlagID, openStateLabBigID, openStateLabGroupScroll.anchoredPosition.y);
    }

    /// <summary>
    /// Bobs the arrows 0 to 15 units at 25 units per second (a 1.2 s cycle) in opposite directions,
    /// for the object's lifetime. Their x is forced to 0.
    /// </summary>
    private IEnumerator Loop_PingPangArrow() {
        float yPosUp = ScrollArrowUP.anchoredPosition.y;
        float yPosDn = ScrollArrowDN.anchoredPosition.y;
        while (true) {
            ScrollArrowUP.anchoredPosition = new Vector2(0, yPosUp + Mathf.PingPong(Time.time * 25, 15));
            ScrollArrowDN.anchoredPosition = new Vector2(0, yPosDn - Mathf.PingPong(Time.time * 25, 15));
            yield return null;
        }
    }
}
