/*
 * Drives the hero configuration panel: three tabbed lists (heroes, soldiers, equipment) and an
 * extra list that slides in under a chosen hero row so soldiers or equipment can be dragged onto
 * it. Opening runs a chain of coroutines in a fixed order: scroll the hero list so the row is at
 * the top, lift the row out of the scroll content behind a placeholder, grow the row, move the
 * soldier or equipment main list into the extra list, and slide that list in. Closing runs the
 * chain in reverse and then puts the row back. The fields isMove, isExtendOpening and
 * ExtendListIsOpen are shared by these methods so that tab switches and new moves are refused
 * while an animation runs. fn_Init must run first, because it records the heights and positions
 * that every layout step is computed from. The same component also lights soldier and equipment
 * slots during drags and opens hero or soldier detail screens on short clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class HeroConfig : MonoBehaviour {

    //項目展開高度
    private const int con_ExtendY = 130;
    //本物件static化
    public static HeroConfig self;

    /// <summary>
    /// Used for the new-guide step after opening, for switching to the detail screens, and as the
    /// source of ClickTolerance_Time in the click-time check.
    /// </summary>
    public UI_ShowMode UISwitchScript;

    //Ref連結
    [Header("RectTransformRef")]
    public RectTransform Scrooll_Hero;
    /// <summary>
    /// Hero scroll content; its anchoredPosition.y is the scroll offset that fn_MoveToTop animates,
    /// and the current row is lifted out of it and put back into it.
    /// </summary>
    public RectTransform Scrooll_Soldier;
    public RectTransform Scrooll_SoldierWait;
    public RectTransform Scrooll_Equip;
    public RectTransform Scrooll_EquipWait;
    //列表標題
    public RectTransform Label_Heros;
    public RectTransform Label_Soldiers;
    public RectTransform Label_Equips;
    public RectTransform Label_Soldiers_Close;
    public RectTransform Label_Equips_Close;
    //List列表
    public RectTransform List_Heros;
    public RectTransform List_Soldiers;
    public RectTransform List_Equips;
    //額外開啟的列表
    public RectTransform List_Extend;
    //額外列表開啟時才可見的標題框
    public RectTransform TopFrame_Expand;
    //主表的參考
    public RectTransform List_Heros_Main;
    public RectTransform List_Soldiers_Main;
    public RectTransform List_Equips_Main;
    //原本主物件弄到父層Lists,替換用主物件
    public RectTransform AlternateItem;
    //移動額外列表時不可觸碰其他物件
    public Image TouchObstacle;
    //裝有所有列表的上層父物件
    public RectTransform Lists;
    //標題標籤亮暗背景
    public Sprite LabSpriteHigh;
    public Sprite LabSpriteDark;
    //目前顯示的列表
    private int CurrentLabel;
    //兵、裝列表標題高度
    private int con_LabelLocalPosY;
    //外框高度
    private int con_OutHeight;
    //兵士列表高度
    private int con_SE_MainListHeight;
    //英雄列表高度
    private float con_MainHeroListSizeY;
    //項目高度
    private int ItemHeight;
    //開啟額外列表時上方標題
    private int con_TitelHeight;
    //展開動畫曲線
    public AnimationCurve SlowCurve;
    //目前所在的英雄
    private int CurHeroListId;
    //目前被選中的項目
    public RectTransform CurRectItem;
    //目前英雄ID
    public int CurHeroID;
    //目前項目的兵士欄位與裝備按鈕
    private Button CurSlot_Button;
    /// <summary>
    /// Both are looked up under the current row in IE_OpenExtend; IE_CloseExtend and the icon
    /// methods use them directly, so an open must have set them first.
    /// </summary>
    private Button CurEquip_Button;
    //額外列表是兵士(true)或裝備(false)
    private bool SoldierOrEquip = false;
    //額外列表是否開啟
    public bool ExtendListIsOpen = false;
    //額外列表開關進行中
    private bool isExtendOpening = false;
    //點擊列表點擊音效
    private MainSound SoundScript;
    //事件類
    private EventSystem EvtSys;
    //點擊時間範圍
    [HideInInspector]
    public float ClickTimeRange = 0.3f;

    //移動列表時不可操作
    public bool isMove = false;

    void Start() {
        //目前尚無腳本
    }

    /// <summary>
    /// Must run before any other method: it sets self and records the measured sizes that later
    /// layout calculations use, then hides the panel until fn_Open.
    /// </summary>
    public void fn_Init() {
        self = this;
        
        // Row height comes from the hero list's cell template and turns list positions into pixel
        // offsets, e.g. position 3 with 120-pixel rows is an offset of 360.
        ItemHeight = (int)List_Heros_Main.GetComponent<Hero_SetParament>().Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y;
        
        // Applied again to whichever soldier or equipment main list fn_ResetMainList returns to
        // its tab.
        con_SE_MainListHeight = (int)List_Soldiers_Main.sizeDelta.y;
        // Visible height of the hero main list; the extended soldier row shrinks it and closing
        // restores it.
        con_MainHeroListSizeY = List_Heros_Main.sizeDelta.y;
        //連結音效腳本
        SoundScript = Camera.main.GetComponent<MainSound>();
        EvtSys = EventSystem.current;
        List_Soldiers.gameObject.SetActive(false);
        List_Equips.gameObject.SetActive(false);
        // CurrentLabel starts at 0, so this call always passes the not-yet-shown check and sets up
        // the hero tab; ExtendListIsOpen is still false, so no close is started.
        fn_ClickCurrentLabel(1);

        // Hidden before the child lists initialize; fn_Open activates it again.
        this.gameObject.SetActive(false);
        //初始化主英雄列表
        List_Heros_Main.GetComponent<Hero_SetParament>().fn_SetInitParament();
        //初始化待命英雄列表
        List_Heros.FindChild("List_Waiting").GetComponent<StayHero_SetParament>().fn_SetInitParament();
        //兵士列表先主後靜
        List_Soldiers_Main.GetComponent<Soldier_SetParament>().fn_SetInitParament();
        List_Soldiers.FindChild("List_Waiting").GetComponent<StaySoldier_SetParament>().fn_SetInitParament();
        //裝備
        List_Equips_Main.GetComponent<Equip_SetParament>().fn_SetInitParament();
        List_Equips.FindChild("List_Waiting").GetComponent<StayEquip_SetParament>().fn_SetInitParament();
        // The label base y, the frame height and the title height measured here feed
        // fn_ExtendItem, fn_ResetMainList and IE_CloseExtend.
        con_LabelLocalPosY = (int)Label_Soldiers.anchoredPosition.y;
        con_OutHeight = (int)List_Heros.sizeDelta.y;
        con_TitelHeight = (int)TopFrame_Expand.sizeDelta.y;
    }

    /// <summary>
    /// 點選Label切換列表
    /// 英雄、兵士、裝備
    /// </summary>
    /// <param name="LabelValue"></param>
    public void fn_ClickCurrentLabel(int LabelValue) {
        //列表移動時不可操作
        if (isMove == true) return;
        //該列表尚未切換 且 額外列表不在開關過程中
        if (CurrentLabel != LabelValue && isExtendOpening == false) {
            //點選其他Label自動収納額外列表
            if (this.gameObject.activeSelf && ExtendListIsOpen == true) {
                // Animated close with the row moving back up; it is started but not awaited, so
                // the tab switch below happens at once while the close plays.
                StartCoroutine(IE_CloseExtend(true, true));
            }
            //改放置當前Label值
            CurrentLabel = LabelValue;
            // A value outside 1 to 3 still updates CurrentLabel but changes no list.
            switch (LabelValue) {
                case 1:
                    // Sibling index 2 sets the chosen list's draw order relative to the other
                    // children of its parent.
                    List_Heros.SetSiblingIndex(2);
                    List_Heros.gameObject.SetActive(true);
                    List_Soldiers.gameObject.SetActive(false);
                    List_Equips.gameObject.SetActive(false);
                    //Lab亮暗切換
                    Label_Heros.GetComponent<Image>().sprite = LabSpriteHigh;
                    Label_Soldiers.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Equips.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 1;
                    Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    // Only the hero tab enables row dragging; the other tabs turn dragging off in
                    // both their main and waiting lists, and IE_OpenExtend turns it back on for
                    // the extra list.
                    fn_SetUIDragOn(Scrooll_Hero, true);
                    break;
                case 2:
                    List_Soldiers.SetSiblingIndex(2);
                    List_Heros.gameObject.SetActive(false);
                    List_Soldiers.gameObject.SetActive(true);
                    List_Equips.gameObject.SetActive(false);
                    //Lab亮暗切換
                    Label_Heros.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Soldiers.GetComponent<Image>().sprite = LabSpriteHigh;
                    Label_Equips.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
                    Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    fn_SetUIDragOn(Scrooll_Soldier, false);
                    fn_SetUIDragOn(Scrooll_SoldierWait, false);
                    break;
                case 3:
                    List_Equips.SetSiblingIndex(2);
                    List_Heros.gameObject.SetActive(false);
                    List_Soldiers.gameObject.SetActive(false);
                    List_Equips.gameObject.SetActive(true);
                    //Lab亮暗切換
                    Label_Heros.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Soldiers.GetComponent<Image>().sprite = LabSpriteDark;
                    Label_Equips.GetComponent<Image>().sprite = LabSpriteHigh;
                    Label_Heros.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    Label_Soldiers.GetChild(0).GetComponent<CanvasGroup>().alpha = 0.2f;
                    Label_Equips.GetChild(0).GetComponent<CanvasGroup>().alpha = 1f;
                    fn_SetUIDragOn(Scrooll_Equip, false);
                    fn_SetUIDragOn(Scrooll_EquipWait, false);
                    break;
            }
        }
    }

    /// <summary>
    /// 開啟列表UI介面
    /// </summary>
    /// <param name="goCurHero"></param>
    public void fn_Open(bool goCurHero) {
        //列表移動時不可操作
        if (isMove == true) return;
        KBEngine.Avatar player = UI.inst.player();
        //開啟列表
        this.gameObject.SetActive(true);
        Debug.Log("CurUseHeroID:" + player.CurHeroID_Base + "  goCurHero:" + goCurHero + "  ExtendListIsOpen:" + ExtendListIsOpen);
        //額外列表開啟中則直接收起
        if (goCurHero) {
            // The coroutine receives the value before the next line clears it, so reopening with
            // the extra list open first closes it instantly and then jumps to the current hero.
            StartCoroutine(IE_GotoCurHero(ExtendListIsOpen));
            ExtendListIsOpen = false;
        }
    }

    //移動至目前英雄位置（額外列表開啟中則先收起）
    private IEnumerator IE_GotoCurHero(bool closeExtend) {
        // Closes without animation (its isMove parameter is false), so the jump below starts from
        // the restored layout.
        if (closeExtend)
            yield return StartCoroutine(IE_CloseExtend(false, false));
        if (List_Heros.gameObject.activeSelf) {
            //取得列表列位置
            KBEngine.Avatar player = UI.inst.player();
            // Row index of the player's current hero; fn_GotoHeroPos turns it into a clamped pixel
            // offset.
            int pos = player.fn_GetListPosID_Hero(player.CurHeroID_Base);
            // move false sets the position after one frame instead of animating it.
            fn_GotoHeroPos(pos, false);
        }
    }

    /// <summary>
    /// 移動至指定英雄位置
    /// </summary>
    /// <param name="heroPos"></param>
    public void fn_GotoHeroPos(int heroPos, bool move = true) {
        KBEngine.Avatar player = UI.inst.player();
        //計算可移動的最大值
        int MaxPos = player.List_Hero.Count >= 4 ? (player.List_Hero.Count * ItemHeight) - (int)con_MainHeroListSizeY : 0;
        //限制在範圍內
        int lastPos = Mathf.Clamp(heroPos * ItemHeight, 0, MaxPos);
        Debug.Log("heroPos:" + heroPos+"  maxPos:"+ MaxPos + "  lastPos:" + lastPos);
        //移動列表
        StartCoroutine(fn_MoveToTop(lastPos, move));
    }

    /// <summary>
    /// 移動英雄列表至指定位置
    /// </summary>
    /// <returns></returns>
    public IEnumerator fn_MoveToTop(int DestPos, bool move = true) {
        //列表移動時不可操作
        if (isMove == true) yield break;
        KBEngine.Avatar avatar = UI.inst.player();
        // Held true until the end, so fn_ClickCurrentLabel, fn_Open, Click_OpenExtend and further
        // fn_MoveToTop calls return immediately in the meantime.
        isMove = true;
        float CurPos = Scrooll_Hero.anchoredPosition.y;
        if (move) {
            //依距離決定移動速度
            float Speed = Mathf.Clamp(Mathf.Abs(DestPos - CurPos) / 150, 1f, 2f);
            while (CurPos != DestPos) {
                // MoveTowards lands exactly on DestPos, so the equality test ends the loop.
                CurPos = Mathf.MoveTowards(CurPos, DestPos, Time.deltaTime * 650 * Speed);
                Scrooll_Hero.anchoredPosition = new Vector2(0, CurPos);
                yield return null;
            }
        }else {
            //等待一幀再設定位置(未等待時Scrooll_Hero.sizeDelta尚未更新)
            yield return null;
            //必須已完成新手引導
            if (avatar.isDoneNewGuide()) {
                Scrooll_Hero.anchoredPosition = new Vector2(0, DestPos);
            }
        }
        // Cleared on both paths, including when the guide check skipped the assignment.
        isMove = false;
    }

    /// <summary>
    /// 展開或收合目前項目
    /// </summary>
    /// <param name="InitValue"></param>
    /// <param name="DestValue"></param>
    /// <param name="LabelOffset"></param>
    /// <returns></returns>
    public IEnumerator fn_ExtendItem(int InitValue, int DestValue, float LabelOffset) {
        // Soldier slot container of the current row; it is only animated when the extra list is
        // for soldiers.
        RectTransform Slot_Parent = CurRectItem.FindChild("Soldiers_Bottom").GetComponent<RectTransform>();
        // The label of the tab being extended, moved down together with the row.
        RectTransform CurLabel = SoldierOrEquip ? Label_Soldiers : Label_Equips;

        float Value = InitValue;
        // Value runs from InitValue to DestValue at 600 units per second; opening uses 0 to 130
        // and closing uses 130 to 0.
        while (Value != DestValue) {
            //每幀變化量
            float DeltaValue = Time.deltaTime * 600;
            Value = Mathf.MoveTowards(Value, DestValue, DeltaValue);
            // Fraction of the full extension of 130: Value 65 gives 0.5, which SlowCurve maps to
            // the blend factor for the slot offset and scale.
            float Rata = Value / 130;

            if (SoldierOrEquip) {
                // The row grows by Value while the slot container slides from x 30 to 0 and scales
                // from 0.5 to 1 along the curve.
                CurRectItem.sizeDelta = new Vector2(CurRectItem.sizeDelta.x, Value + ItemHeight);
                //兵士欄位位移與縮放
                Slot_Parent.anchoredPosition = new Vector2(Mathf.Lerp(30f, 0f, SlowCurve.Evaluate(Rata)), Slot_Parent.anchoredPosition.y);
                Slot_Parent.localScale = Mathf.Lerp(0.5f, 1f, SlowCurve.Evaluate(Rata)) * Vector3.one;
                // The hero main list is shifted down and shortened by the same Value.
                List_Heros_Main.anchoredPosition = new Vector2(0, -Value);
                List_Heros_Main.sizeDelta = new Vector2(List_Heros_Main.sizeDelta.x, con_MainHeroListSizeY - Value);
            }
            // For equipment only this label moves; the row and the lists keep their size.
            CurLabel.anchoredPosition = new Vector2(CurLabel.anchoredPosition.x, con_LabelLocalPosY - Value);
            yield return null;
        }
    }

    /// <summary>
    /// 移動額外列表
    /// </summary>
    /// <param name="DestPos"></param>
    /// <param name="OpenList"></param>
    /// <returns></returns>
    public IEnumerator fn_MoveExtendList(float DestPos, bool OpenList) {
        float CurPos = List_Extend.anchoredPosition.y;
        //計算距離
        float Distance = Mathf.Abs(DestPos - CurPos);
        while (CurPos != DestPos) {
            float DeltaValue = Time.deltaTime * 2000;
            CurPos = Mathf.MoveTowards(CurPos, DestPos, DeltaValue);
            List_Extend.anchoredPosition = new Vector2(0, CurPos);
            float rata = 1- CurPos / Distance;
            // Multiplying rata by 3 makes the shade reach its 0.6 alpha after a third of the way
            // in, and when closing it fades only over the last third; Lerp clamps the factor at 1.
            TouchObstacle.color = new Color(0, 0, 0, Mathf.Lerp(0, 0.6f, rata*3));
            yield return null;
        }
    }

    /// <summary>
    /// 重貼列表和相關UI位置
    /// </summary>
    /// <param name="OpenOrClose"></param>
    private void fn_ResetMainList(bool OpenOrClose) {
        // SoldierOrEquip picks which main list moves; it must be set before this call and stay the
        // same between the open call and the close call.
        RectTransform List_SE_Main = SoldierOrEquip ? List_Soldiers_Main : List_Equips_Main;
        if (OpenOrClose == true) {
            List_SE_Main.SetParent(List_Extend);
            List_SE_Main.SetAsFirstSibling();
            float SE_Range = SoldierOrEquip ? con_ExtendY : 0;
            // Example with a 900 frame, 120 rows, 130 extension and a 60 title: soldiers place the
            // list at y -310 with height 590, and equipment (no extension) at y -180 with height
            // 720.
            List_SE_Main.anchoredPosition = new Vector2(0, -(ItemHeight + SE_Range + con_TitelHeight));
            float MainListHeight = con_OutHeight - ItemHeight - SE_Range - con_TitelHeight;
            List_SE_Main.sizeDelta = new Vector2(List_SE_Main.sizeDelta.x, MainListHeight);
            // The inner scroll content is reset to the top before the list's own fn_ScroollPos
            // runs.
            RectTransform Scroll_Parent = List_SE_Main.FindChild("Scrooll_Parent").GetComponent<RectTransform>();
            Scroll_Parent.anchoredPosition = new Vector2(0, 0);
            //重設捲動位置
            if (SoldierOrEquip) {
                List_Soldiers_Main.GetComponent<Soldier_SetParament>().fn_ScroollPos();
            }else {
                List_Equips_Main.GetComponent<Equip_SetParament>().fn_ScroollPos();
            }
            List_Extend.gameObject.SetActive(true);
            // Starts at frame height minus row and extension (650 for soldiers or 780 for
            // equipment in the example), the same offset IE_CloseExtend slides it back to;
            // fn_MoveExtendList then moves it to 0.
            List_Extend.anchoredPosition = new Vector2(0, con_OutHeight - ItemHeight - SE_Range);
            List_Extend.sizeDelta = new Vector2(List_Extend.sizeDelta.x, con_OutHeight);
            TopFrame_Expand.anchoredPosition = new Vector2(0, List_SE_Main.anchoredPosition.y);
            if (SoldierOrEquip) {
                Label_Soldiers_Close.gameObject.SetActive(true);
                Label_Equips_Close.gameObject.SetActive(false);
            }else {
                Label_Soldiers_Close.gameObject.SetActive(false);
                Label_Equips_Close.gameObject.SetActive(true);
            }
        } else {
            if (SoldierOrEquip) {
                // Returned to its own tab; SetAsFirstSibling below makes it that tab's first child
                // again.
                List_Soldiers_Main.SetParent(List_Soldiers);
                Label_Soldiers_Close.gameObject.SetActive(false);
            }else {
                List_Equips_Main.SetParent(List_Equips);
                Label_Equips_Close.gameObject.SetActive(false);
            }
            List_SE_Main.SetAsFirstSibling();
            List_SE_Main.anchoredPosition = new Vector2(0, 0);
            // con_SE_MainListHeight was measured from the soldier main list, and it is applied
            // here to whichever list returns.
            List_SE_Main.sizeDelta = new Vector2(List_SE_Main.sizeDelta.x, con_SE_MainListHeight);
            //關閉額外列表
            List_Extend.gameObject.SetActive(false);
        }
    }

    /// <summary>
    //自列表中Item選出
    /// </summary>
    /// <param name="BreakOrLink"></param>
    private void fn_CurItem_BreakOrLink(bool BreakOrLink) {
        // The row's own Image is shown while the row is lifted out and hidden once it is back in
        // the list.
        CurRectItem.GetComponent<Image>().enabled = BreakOrLink;
        if (BreakOrLink) {
            // The placeholder takes the row's sibling index and position in the scroll content, so
            // the rows below keep their places.
            AlternateItem.SetParent(Scrooll_Hero);
            AlternateItem.SetSiblingIndex(CurRectItem.GetSiblingIndex());
            AlternateItem.position = CurRectItem.position;
            // Lifted under this panel's first child, out of the scroll content, so scrolling or
            // resizing the hero list no longer moves it.
            CurRectItem.SetParent(this.transform.GetChild(0));
        }else {
            CurRectItem.SetParent(Scrooll_Hero);
            // The placeholder's index is read while it is still in the content, so the row returns
            // to the same slot before the placeholder leaves.
            CurRectItem.SetSiblingIndex(AlternateItem.GetSiblingIndex());
            AlternateItem.SetParent(this.transform.GetChild(0));
            // The position is recomputed from the stored list index, e.g. index 3 with 120-pixel
            // rows gives y -360.
            CurRectItem.anchoredPosition = new Vector2(0, -ItemHeight * CurHeroListId);
        }
    }

    //開啟裝備列表拖曳
    public void fn_UpdateUIDragOn_Equip() {
        // While SoldierOrEquip is false, equipment rows marked as used stay locked.
        fn_SetUIDragOn(Scrooll_Equip, true);
    }

    /// <summary>
    //設置列表項目是否可拖曳
    /// </summary>
    /// <param name="ParentRect"></param>
    /// <param name="Enable"></param>
    private void fn_SetUIDragOn(RectTransform ParentRect, bool Enable) {
        for (int i = 0; i < ParentRect.childCount; i++) {
            Transform ChildObj = ParentRect.GetChild(i);

            // Children with no Icon_Drag anywhere below them are left untouched.
            if (ChildObj && ChildObj.GetComponentInChildren<Icon_Drag>()) {
                bool realEnable = Enable;

                // Only when enabling in equipment mode are rows marked isUseItem kept
                // non-draggable; disabling always applies.
                if (SoldierOrEquip == false && Enable) {
                    //該項目已被使用
                    if (ChildObj.GetComponent<Item_Parament>().isUseItem) {
                        realEnable = false;
                    }
                }

                ChildObj.GetComponentInChildren<Icon_Drag>().enabled = realEnable;
            }
        }
    }

    /// <summary>
    //設置目前項目圖示是否可用
    /// </summary>
    /// <param name="OnOff"></param>
    private void fn_SetCurIconEnable(bool OnOff) {
        // Requires CurRectItem and both current buttons to be set; it is called with false when
        // the extra list opens and with true at the end of closing.
        Icon_Drag _Icon_Drag = CurRectItem.GetComponentInChildren<Icon_Drag>();
        _Icon_Drag.enabled = OnOff;
        _Icon_Drag.GetComponent<Button>().enabled = OnOff;
        //欄位與裝備按鈕
        CurSlot_Button.enabled = OnOff;
        CurEquip_Button.enabled = OnOff;
    }

    /// <summary>
    /// 依額外列表類型切換可操作按鈕
    /// </summary>
    private void fn_SetButtonInvertEnable() {
        //兵士列表開啟時開放兵士欄位拖曳
        if (SoldierOrEquip) {
            // Sub_GetSoldierSlotCount returns 5, so the slot button needs at least five children,
            // each with an Icon_Drag.
            for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++) {
                CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = true;
            }
            // Soldier mode: the soldier slots accept drags, and the equipment button stays
            // clickable but cannot be dragged.
            CurEquip_Button.enabled = true;
            CurEquip_Button.GetComponent<Icon_Drag>().enabled = false;
        }else {
            // Equipment mode is the reverse: the equipment icon is draggable and the soldier slots
            // are not.
            CurSlot_Button.enabled = true;
            CurEquip_Button.GetComponent<Icon_Drag>().enabled = true;
            for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++) {
                CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = false;
            }
        }
    }

    /// <summary>
    /// 關閉所有圖示拖曳
    /// </summary>
    private void fn_CloseAllIconDrag() {
        // Used at the start of closing so nothing on the row can be dragged during the animation.
        CurEquip_Button.GetComponent<Icon_Drag>().enabled = false;
        for (int i = 0; i < Sub_GetSoldierSlotCount(CurSlot_Button.transform); i++) {
            CurSlot_Button.transform.GetChild(i).GetComponent<Icon_Drag>().enabled = false;
        }
    }

    /// <summary>
    /// 開啟額外列表
    /// </summary>
    /// <param name="Soldier_Equip">兵士或裝備(true兵 false裝)</param>
    public void Click_OpenExtend(bool Soldier_Equip) {
        //列表移動時不可操作
        if (isMove == true) return;
        //目標為被點選物件的上層
        Transform Target = EvtSys.currentSelectedGameObject.transform.parent;
        // For soldiers the clicked object sits one level below the row; for equipment
        // (Equip/Equip_Icon) it sits two levels below, so one more parent is taken.
        if (Soldier_Equip == false)
            Target = Target.parent;
        //取得目前英雄項目
        CurRectItem = Target.GetComponent<RectTransform>();
        // Recorded for the slot-light checks and the hero data lookups.
        CurHeroID = CurRectItem.GetComponent<Item_Parament>().ItemID;
        StartCoroutine(IE_OpenExtend(Soldier_Equip));
    }

    /// <summary>
    /// 打開拉伸列表
    /// </summary>
    public IEnumerator IE_OpenExtend(bool Soldier_Equip) {
        KBEngine.Avatar avatar = UI.inst.player();
        //若額外列表已開啟則先收起
        if (ExtendListIsOpen == true) {
            // An extra list that is already open is closed first, animated but without moving the
            // row up, and this coroutine waits for that close.
            yield return StartCoroutine(IE_CloseExtend(false, true));
        }
        SoldierOrEquip = Soldier_Equip;
        // Both flags are set before the first yield; isExtendOpening stays true until the end and
        // blocks tab switches in between.
        ExtendListIsOpen = true;
        isExtendOpening = true;
        //設定目前英雄項目
        Hero_SetParament.self.fn_SetCurRectItem(CurRectItem);
        //目前項目的欄位與裝備按鈕
        CurSlot_Button = CurRectItem.FindChild("Soldiers_Bottom").GetComponent<Button>();
        CurEquip_Button = CurRectItem.FindChild("Equip/Equip_Icon").GetComponent<Button>();
        // The row's icons and buttons are locked during the animation; IE_CloseExtend unlocks them
        // at its end.
        fn_SetCurIconEnable(false);
        //取得目前英雄於列表中的位置
        CurHeroListId = avatar.fn_GetListPosID_Hero(CurRectItem.GetComponent<Item_Parament>().ItemID);
        //阻擋其他物件的點擊
        TouchObstacle.gameObject.SetActive(true);
        // The blocker starts transparent; fn_MoveExtendList fades it in.
        TouchObstacle.color = Color.clear;

        //移動列表對準該Icon
        yield return StartCoroutine(fn_MoveToTop(CurHeroListId * ItemHeight));
        //停用英雄列表捲動
        List_Heros_Main.GetComponent<ScrollRect>().enabled = false;
        //將目前項目自列表中取出
        fn_CurItem_BreakOrLink(true);
        //點擊列表點擊音效
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_ListOpen, true);
        //展開項目
        yield return StartCoroutine(fn_ExtendItem(0, con_ExtendY, -100));
        //設定額外列表位置
        fn_ResetMainList(true);
        //移入額外列表
        yield return StartCoroutine(fn_MoveExtendList(0, true));
        //隱藏英雄列表
        List_Heros.gameObject.SetActive(false);
        //切換可操作按鈕
        fn_SetButtonInvertEnable();
        //開啟額外列表項目拖曳
        fn_SetUIDragOn(SoldierOrEquip ? Scrooll_Soldier : Scrooll_Equip, true);
        //開啟拉伸列表完成
        isExtendOpening = false;

        //⇩⇩新手設置⇩⇩
        UISwitchScript.fn_StartNewGuide();
    }

    /// <summary>
    /// 收起額外列表
    /// </summary>
    /// <param name="isSwitchExtend">是否因切換列表而收起</param>
    /// <returns></returns>
    public IEnumerator IE_CloseExtend(bool isSwitchExtend, bool isMove = true) {
        //關閉操作(關閉鎖定按鈕DRAG)
        isExtendOpening = true;
        // CurSlot_Button and CurEquip_Button must already have been set by IE_OpenExtend.
        CurSlot_Button.enabled = false;
        CurEquip_Button.enabled = false;
        fn_CloseAllIconDrag();

        //顯示英雄列表
        List_Heros.gameObject.SetActive(true);
        //收起的目標位置
        float DestPos = con_OutHeight - ItemHeight - (SoldierOrEquip ? con_ExtendY : 0);

        // This isMove is the parameter, which hides the field of the same name; false skips every
        // animation and applies the collapsed layout directly.
        if (isMove) {
            //點擊列表收起音效
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_ListClose, true);

            //移出額外列表
            yield return StartCoroutine(fn_MoveExtendList(DestPos, false));
            //還原主列表
            fn_ResetMainList(false);
            //收合項目
            yield return StartCoroutine(fn_ExtendItem(con_ExtendY, 0, 100));

            //切換列表時將目前項目移回
            if (isSwitchExtend) {
                // Only when switching tabs does the row slide up one row height before it is put
                // back.
                yield return StartCoroutine(IE_MoveCurRect());
            }
        } else {
            //額外列表直接移至目標位置
            List_Extend.anchoredPosition = new Vector2(0, DestPos);
            //還原主列表
            fn_ResetMainList(false);
            //直接還原項目
            RectTransform Slot_Parent = CurRectItem.FindChild("Soldiers_Bottom").GetComponent<RectTransform>();
            if (SoldierOrEquip) {
                CurRectItem.sizeDelta = new Vector2(CurRectItem.sizeDelta.x, ItemHeight);
                Slot_Parent.anchoredPosition = new Vector2(30, Slot_Parent.anchoredPosition.y);
                Slot_Parent.localScale = 0.5f * Vector3.one;
            }
            //還原英雄主列表
            List_Heros_Main.anchoredPosition = new Vector2(0, 0);
            List_Heros_Main.sizeDelta = new Vector2(List_Heros_Main.sizeDelta.x, con_MainHeroListSizeY);
            //Label
            RectTransform CurLabel = SoldierOrEquip ? Label_Soldiers : Label_Equips;
            CurLabel.anchoredPosition = new Vector2(CurLabel.anchoredPosition.x, con_LabelLocalPosY);
        }

        //將目前項目放回列表
        fn_CurItem_BreakOrLink(false);
        List_Heros_Main.GetComponent<ScrollRect>().enabled = true;

        //計算可捲動的最大值
        float MaxPos = Scrooll_Hero.sizeDelta.y > con_MainHeroListSizeY ? Scrooll_Hero.sizeDelta.y - con_MainHeroListSizeY : 0;
        // The target is the row's own offset capped at the limit, e.g. index 9 with 120-pixel rows
        // is 1080, capped to 800.
        int lastPos = Mathf.Min(CurHeroListId * ItemHeight, (int)MaxPos);
        //移動列表
        yield return StartCoroutine(fn_MoveToTop(lastPos));
        //超出範圍時加長內容
        if (Scrooll_Hero.anchoredPosition.y > MaxPos) {
            Scrooll_Hero.sizeDelta = new Vector2(Scrooll_Hero.sizeDelta.x, Scrooll_Hero.anchoredPosition.y + List_Heros_Main.sizeDelta.y);
        }
        // Re-enables the icons and buttons that IE_OpenExtend locked.
        fn_SetCurIconEnable(true);
        //還原狀態
        TouchObstacle.gameObject.SetActive(false);
        ExtendListIsOpen = false;
        isExtendOpening = false;
    }

    /// <summary>
    /// 將目前項目上移一格
    /// </summary>
    /// <returns></returns>
    private IEnumerator IE_MoveCurRect() {
        // SetParent keeps the world position by default, so the row starts where it was shown and
        // only its anchored values change.
        CurRectItem.SetParent(Lists);
        float CurPos = CurRectItem.anchoredPosition.y;
        float DestPos = CurPos + ItemHeight;
        while (CurPos != DestPos) {
            // Moves up by one row height at 500 units per second.
            CurPos = Mathf.MoveTowards(CurPos, DestPos, Time.deltaTime * 500);
            CurRectItem.anchoredPosition = new Vector2(0, CurPos);
            yield return null;
        }
        // One extra frame passes before the caller puts the row back.
        yield return null;
    }

    //供按鈕呼叫收起額外列表
    public void IE_fn_CloseExtend() {
        // Animated close without the row moving up.
        StartCoroutine(IE_CloseExtend(false));
    }

    public void fn_LimitScroollMax() {
    }

    //取得目前英雄等級
    private int fn_GetHeroLevel() {
        KBEngine.Avatar avatar = UI.inst.player();
        // The Level field of the current hero's list entry.
        return avatar.fn_GetListInfo_Hero(this.CurHeroID)["Level"];
    }

    /// <summary>
    /// 顯示兵士欄位提示燈
    /// </summary>
    /// <param name="OnOff">開或關</param>
    /// <param name="PickTypeID">拖曳中的兵士類型(0為不判斷)</param>
    public void fn_ShowSoldierSlotLight(bool OnOff, int PickTypeID = 0) {
        //目前項目的兵士欄位
        Transform Curbase = CurRectItem.Find("Soldiers_Bottom");
        if (OnOff == true) {
            KBEngine.Avatar avatar = UI.inst.player();
            //取得兵士階級
            int Type = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, PickTypeID, "class").ToString());

            //該英雄是否已擁有此兵士
            bool HaveInList = avatar.fn_GetSoldier_InLib(CurHeroID, PickTypeID) > 0;
            //英雄裝備ID
            int GTEquipID = avatar.fn_GetListInfo_Hero(CurHeroID)["EquipID"];
            //英雄能力資料
            Dictionary<string, int> CurHeroDict = avatar.GetHeroInfoDict(CurHeroID);
            //依能力決定欄位數
            int SlotCnt = CurHeroDict[avatar.GetAbilityName_ByType(3)] == 0 ? 4 : 5;

            // Four slots when the ability of type 3 is 0, otherwise five; with four, the fifth
            // light is not turned on here.
            for (int i = 0; i < SlotCnt; i++) {
                //取得欄位提示燈
                Image light = Curbase.GetChild(i).FindChild("Slot_Light").GetComponent<Image>();
                //開啟提示燈
                light.gameObject.SetActive(true);
                
                // With PickTypeID 0 the lights are only shown and keep whatever sprite they had.
                if (OnOff && PickTypeID > 0) {
                    // If the hero already owns this soldier type, every slot is disabled.
                    if (HaveInList)
                        //已擁有此兵士
                        light.sprite = GeneralResources.self.SlotLight_Disable;
                    else {
                        //兵士階級不超過英雄可用階級
                        if (Type <= CurHeroDict[avatar.GetAbilityName_ByType(2)]) {
                            light.sprite = GeneralResources.self.SlotLight_Enable;
                        }else
                            light.sprite = GeneralResources.self.SlotLight_Disable;
                            
                        //依兵士階級判斷欄位(1基礎兵/2中階兵/3高階兵)
                        if (Type == 1) {
                            // Class 1 is enabled in every slot, overriding the rank check above.
                            light.sprite = GeneralResources.self.SlotLight_Enable;
                        }else if(Type == 2){
                            // Class 2 is never enabled in the first two slots, and elsewhere only
                            // if the rank allows it.
                            if (i < 2 || Type > CurHeroDict[avatar.GetAbilityName_ByType(2)])
                                light.sprite = GeneralResources.self.SlotLight_Disable;
                            else {
                                light.sprite = GeneralResources.self.SlotLight_Enable;
                            }
                        }else if (Type == 3) {
                            //高階兵只能放在後方欄位
                            if ((GTEquipID != 30 && (i < 3 || (i == 3 && !avatar.fn_HasMidSoldier(CurHeroID))))
                                //裝備30時可多放一個高階兵
                                || (GTEquipID == 30 && i < 2) 
                                || Type > CurHeroDict[avatar.GetAbilityName_ByType(2)])
                                light.sprite = GeneralResources.self.SlotLight_Disable;
                            else {
                                // Class 3 example with the rank allowing it: without equipment 30,
                                // five slots light only index 4, plus index 3 when
                                // fn_HasMidSoldier is true, and four slots with no mid soldier
                                // light none; with equipment 30, indexes 2 to 4 light.
                                light.sprite = GeneralResources.self.SlotLight_Enable;
                            }
                        }
                    }
                }
            }
        } else {
            // The off branch always hides five lights, whatever slot count the hero has.
            for (int i = 0; i < Sub_GetSoldierSlotCount(Curbase); i++) {
                //關閉提示燈
                Curbase.GetChild(i).FindChild("Slot_Light").gameObject.SetActive(false);
            }
        }
    }
    

    /// <summary>
    /// 顯示裝備欄位提示燈
    /// </summary>
    /// <param name="OnOff"></param>
    /// <param name="PickEquipID">拖曳中的裝備ID(0為不判斷)</param>
    public void fn_ShowEquipLight(bool OnOff, int PickEquipID = 0) {
        //目前項目的裝備提示燈
        UnityEngine.UI.Image light = CurRectItem.Find("Equip/Slot_Light").GetComponent<UnityEngine.UI.Image>();
        //開啟或關閉
        light.gameObject.SetActive(OnOff);
        //判斷是否可裝備
        if (OnOff && PickEquipID > 0) {
            KBEngine.Avatar avatar = UI.inst.player();
            //裝備所需力量
            int Str = Mathf.CeilToInt(int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, PickEquipID, "strength").ToString()) / 3f);
            Dictionary<string, int> CurHeroDict = avatar.GetHeroInfoDict(CurHeroID);
            //英雄力量
            int HorseStr = CurHeroDict[avatar.GetAbilityName_ByType(1)];
            // Enabled when the hero's ability of type 1 is at least that requirement.
            light.sprite = Str <= HorseStr ? GeneralResources.self.SlotLight_Enable : GeneralResources.self.SlotLight_Disable;
        }
    }

    //取得兵士欄位數
    private int Sub_GetSoldierSlotCount(Transform Soldiers_Bottom) {
        // Always 5, the count used by the off branch of the slot lights and by the button methods.
        return 5;
    }

    /// <summary>
    /// 判斷是否在點擊時間範圍內
    /// </summary>
    /// <returns></returns>
    private bool InClickTimeRange() {
        // True when less than ClickTimeRange (0.3 s by default) has passed since
        // UISwitchScript.ClickTolerance_Time; for example 0.2 s passes and 0.5 s does not.
        return Time.time - UISwitchScript.ClickTolerance_Time < ClickTimeRange;
    }
    
    /// <summary>
    /// 開啟英雄資訊
    /// </summary>
    public void pb_OpenHeroInfo(int HeroId) {
        KBEngine.Avatar p_player = UI.inst.player();
        //必須已完成新手引導
        if (!p_player.isDoneNewGuide())
            return;
        Debug.Log("----------OpenHeroInfo: 暂未加入(配置)----------"+ "  InClickTimeRange:" + InClickTimeRange()+ "  HeroId:" + HeroId);
        //判斷是否為點擊
        if (InClickTimeRange())
        {
            //点击音效
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

            //切換至英雄資訊畫面
            UISwitchScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.K_HeroInfo, false);
            //載入英雄資料
            UISwitchScript.K_HeroData.GetComponent<HeroInfo>().fn_SetHeroInfo(HeroId);
        }
    }

    /// <summary>
    /// The same guide and click checks as pb_OpenHeroInfo, then it renders the soldier view before
    /// loading the soldier's data.
    /// </summary>
    public void pb_OpenSoldierInfo(int SoldierId)
    {
        KBEngine.Avatar p_player = UI.inst.player();
        Debug.Log("----------OpenSoldierInfo: 暂未加入(配置)----------");
        //必須已完成新手引導
        if (!p_player.isDoneNewGuide())
            return;
        //判斷是否為點擊
        if (InClickTimeRange())
        {
            //点击音效
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);

            //切換至兵士資訊畫面
            UISwitchScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.L_SoldierInfo, false);
            //繪製兵士外觀
            UISwitchScript.fn_SoldierViewRender(SoldierId);
            //載入兵士資料
            UISwitchScript.L_SoldierData.GetComponent<SoldierInfo>().fn_SetSoldierInfo(SoldierId);
        }
    }


    /// <summary>
    /// 數字縮放動畫
    /// </summary>
    /// <param name="trans"></param>
    public void shell_ZoomNum(Transform trans) {
        // Coroutines cannot be started on an inactive GameObject, so the call is skipped while the
        // panel is hidden.
        if (gameObject.activeSelf)
            StartCoroutine(IE_ZoomNum(trans));
    }

    IEnumerator IE_ZoomNum(Transform trans) {
        float ShowTime = 0.3f;
        float Delay = ShowTime;
        while (Delay > 0) {
            Delay -= Time.deltaTime;
            if (Delay < 0)
                Delay = 0;
            // A triangle over 0.3 s: Delay 0.3 gives 0, 0.15 gives 1 and 0 gives 0, so the scale
            // goes from 1 to 2 and back to 1.
            float Rata = (1 - Mathf.Abs(1 - Delay / ShowTime * 2)) * 1f;
            trans.transform.localScale = (1 + Rata) * Vector3.one;
            yield return null;
        }
        trans.transform.localScale = Vector3.one;
    }
}
