/*
 * Base behaviour for recycled scrolling lists. Subclasses supply the rows through
 * fn_Init_GetListData, fill cells in fn_SetParament and add sound and display refresh through the
 * other virtual hooks. fn_SetInitParament must run first: it loads the data, measures row pitch
 * and viewport height, takes the first child as the content and spawns up to ListHeight_Count + 1
 * cells. Scroll handling then recycles those cells between the ends, with CurStartPos and
 * CurEndPos as the rows shown by the first and last child. fn_GotoListPos moves the content to a
 * row through a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using KBEngine;
using GameObject = UnityEngine.GameObject;

namespace CopyItem
{
    public class Root_SetParament : MonoBehaviour
    {
        public List<Dictionary<string, int>> DictList = new List<Dictionary<string, int>>();

        [HideInInspector]
        public JSonLoader jsonScript;

        public RectTransform Scrooll_ItemParent;
        public GameObject Ref_ItemCell;

        public string[,] Array2D_Base;

        private int ItemHigh;
        private int MainListHigh;

        public int ListHeight_Count;
        public int Gap;
        private int CopyCount_Item;

        /// <summary>
        /// Row shown by child 0 and by the last child. The two move together by one for each
        /// recycled cell.
        /// </summary>
        public int CurStartPos;
        public int CurEndPos;

        [HideInInspector]
        public GeneralResources ResScript;
        [HideInInspector]
        public MainSound SoundScript;

        /// <summary>
        /// The scroll row and content height handled last, so fn_ScroollPos does nothing when
        /// neither has changed.
        /// </summary>
        private int BackPosY, BackScrollSize = 0;

        /// <summary>
        /// True while fn_MoveToPos runs, so that only one move runs at a time.
        /// </summary>
        private bool isMove;

        private float curtime = 0;

        void Awake()
        {

        }

        // Use this for initialization
        void Start()
        {

        }

        void OnDisable()
        {
            // Deactivating the object stops its coroutines before they reach the line that clears
            // isMove, so the flag is reset here.
            isMove = false;
        }

        public void fn_SetScrollEnabled(bool enable)
        {
            ScrollRect sc = GetComponent<ScrollRect>();
            if (sc)
            {
                sc.enabled = enable;
            }
        }

        public void fn_SetInitParament()
        {
            if (UI.inst == null) return;

            jsonScript = JSonLoader.self;

            DictList = fn_Init_GetListData();

            // Without a reference cell, ItemHigh keeps its previous value.
            if (Ref_ItemCell)
            {
                ItemHigh = (int)Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y + Gap;
            }

            MainListHigh = (int)GetComponent<RectTransform>().sizeDelta.y;
            Scrooll_ItemParent = transform.GetChild(0).GetComponent<RectTransform>();

            ResScript = GameObject.Find("UIManager").GetComponent<GeneralResources>();
            SoundScript = Camera.main.GetComponent<MainSound>();

            // One cell more than fit in view covers a partly shown row at each edge.
            CopyCount_Item = ListHeight_Count + 1;

            CurEndPos = CopyCount_Item - 1;

            fn_CopyItem();
        }

        public void fn_ResetScroollSize()
        {
            // Content height is rows × pitch, e.g. 12 × 110 = 1320. An empty list gives 0.
            Scrooll_ItemParent.sizeDelta = new Vector2(Scrooll_ItemParent.sizeDelta.x, ItemHigh * (DictList.Count));
        }

        public void fn_CopyItem()
        {
            int TempCount = Mathf.Min(CopyCount_Item, DictList.Count);
            for (int i = 0; i < TempCount; ++i)
            {
                fn_AddItem();
            }
        }

        public void fn_AddItem()
        {
            // The count is read before the new cell is added, and it sets the new cell's slot.
            int Count = Scrooll_ItemParent.childCount;
            fn_ResetScroollSize();

            // The content is resized even when the pool is full and no cell is added.
            if (Count < CopyCount_Item)
            {
                RectTransform TempTrans = Instantiate(Ref_ItemCell).GetComponent<RectTransform>();
                TempTrans.SetParent(Scrooll_ItemParent);
                int index = Scrooll_ItemParent.childCount - 1;
                TempTrans.name = Ref_ItemCell.name + "_" + index;
                // The cell sits at row Count + CurStartPos: with Count 3, CurStartPos 5, pitch 110
                // and gap 10 it goes to y = -885.
                TempTrans.localPosition = new Vector3(0, -ItemHigh * (Count + CurStartPos) - Gap / 2f, 0);
                TempTrans.localScale = Vector3.one;
                int LoadIdx = index + CurStartPos;
                if ((LoadIdx) < DictList.Count)
                {
                    // The cell is passed as null, so the override has to find the cell itself,
                    // e.g. through fn_GetItemRect.
                    fn_SetParament((LoadIdx), null);
                }
            }
        }

        public void fn_CheckRemoveOneItem()
        {
            if (DictList.Count < CopyCount_Item)
            {
                // DestroyImmediate removes the child at once, so childCount is already lower for
                // the recycling and refresh below.
                DestroyImmediate(Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount - 1).gameObject);
            }

            // When scrolled past row 0, the content moves up one row and cells are recycled to
            // match.
            if (CurStartPos > 0)
            {
                Scrooll_ItemParent.anchoredPosition = new Vector2(0, Scrooll_ItemParent.anchoredPosition.y - ItemHigh);
                fn_ScroollPos();
            }
            fn_RefurbishItems();
        }

        public void fn_RefurbishItems()
        {
            for (int i = 0; i < Scrooll_ItemParent.childCount; i++)
            {
                // Child i shows the scroll row plus i: at y 230 with pitch 110, child 0 shows row
                // 2. The loop stops at the first child past the last row, and later cells keep
                // their content.
                int LoadIdx = i + (int)(Scrooll_ItemParent.anchoredPosition.y / ItemHigh);
                if (LoadIdx > DictList.Count - 1)
                {
                    break;
                }

                fn_SetParament(LoadIdx, Scrooll_ItemParent.GetChild(i).GetComponent<RectTransform>());
            }

            fn_ResetScroollSize();

            fn_RefurbishShow();
        }

        public virtual void fn_RefurbishShow()
        {

        }

        public void fn_ScroollPos()
        {
            int scrollPos = (int)(Scrooll_ItemParent.anchoredPosition.y / ItemHigh);
            int scrollSize = (int)Scrooll_ItemParent.sizeDelta.y;
            // Also runs when only the content height has changed. Then the row delta is 0, no cell
            // moves and only the stored values are updated.
            if (scrollPos == BackPosY && scrollSize == BackScrollSize)
                return;

            int tempPos = scrollPos - BackPosY;

            if (tempPos > 0)
            {
                for (int i = 0; i < Mathf.Abs(tempPos); i++)
                {
                    // Moving forward: the top cell goes one pitch below the last cell and becomes
                    // last in sibling order.
                    float currentY = Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount - 1).GetComponent<RectTransform>().anchoredPosition.y - ItemHigh;
                    RectTransform t = Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>();

                    t.SetAsLastSibling();

                    CurStartPos += 1;
                    CurEndPos += 1;
                    t.anchoredPosition = new Vector2(0, currentY);
                    // Rows past the end leave the moved cell's old content as it was.
                    if (CurEndPos < DictList.Count)
                    {
                        fn_SetParament(CurEndPos, t);
                    }
                }
            }
            else
            {
                for (int i = 0; i < Mathf.Abs(tempPos); i++)
                {
                    float currentY = Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y + ItemHigh;
                    RectTransform t = Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount - 1).GetComponent<RectTransform>();

                    t.SetAsFirstSibling();
                    t.anchoredPosition = new Vector2(0, currentY);

                    CurStartPos -= 1;
                    CurEndPos -= 1;

                    // Rows before 0 are not filled, so the cell keeps its old content.
                    if (CurStartPos >= 0)
                    {
                        fn_SetParament(CurStartPos, t);
                    }
                }
            }

            //限制音效播放次数
            if (Time.time - curtime > 0.1f)
            {
                fn_PlaySound_SetParament();
                curtime = Time.time;
            }

            BackPosY = scrollPos;
            BackScrollSize = (int)Scrooll_ItemParent.sizeDelta.y;
        }

        public virtual List<Dictionary<string, int>> fn_Init_GetListData()
        {
            return new List<Dictionary<string, int>>();
        }

        public virtual RectTransform fn_GetItemRect(int i)
        {

            // Only valid for rows in view, because children are in row order from CurStartPos.
            return Scrooll_ItemParent.GetChild(i - CurStartPos).GetComponent<RectTransform>();
        }

        public void fn_GotoListPos(int itemPos, bool move = true)
        {
            // The maximum scroll is content height minus viewport, e.g. 20 × 110 - 500 = 1700. It
            // is 0 when there are fewer rows than ListHeight_Count.
            int max_pos = DictList.Count >= ListHeight_Count ? (DictList.Count * ItemHigh - MainListHigh) : 0;
            int DestPos = Mathf.Clamp(itemPos * ItemHigh, 0, max_pos);
            Debug.Log(transform.parent.name + "  " + transform.parent.gameObject.activeSelf + "  " + gameObject.activeSelf);

            // A coroutine cannot start on an inactive GameObject, so every ancestor's activeSelf
            // is checked first.
            if (fn_isHierarchyUpActive(transform))
            {
                StartCoroutine(fn_MoveToPos(DestPos, move));
            }
        }

        private bool fn_isHierarchyUpActive(Transform curTrans)
        {
            if (curTrans == null || !curTrans.gameObject.activeSelf)
            {
                return false;
            }

            if (curTrans.parent)
            {
                return fn_isHierarchyUpActive(curTrans.parent);
            }
            return true;
        }

        IEnumerator fn_MoveToPos(int DestPos, bool move = true)
        {
            // A call made while a move is running is dropped, not queued.
            if (isMove) yield break;

            KBEngine.Avatar me = UI.inst.player();

            isMove = true;
            float CurPos = Scrooll_ItemParent.anchoredPosition.y;
            if (move)
            {
                // The speed factor rises with distance: 150 px or less gives 1, 225 gives 1.5, 300
                // or more gives 2. Each frame then moves 650 × deltaTime × factor.
                float Speed = Mathf.Clamp(Mathf.Abs(DestPos - CurPos) / 150, 1, 2);

                // The exact comparison ends the loop because MoveTowards returns the target itself
                // once it is within one step.
                while (CurPos != DestPos)
                {
                    CurPos = Mathf.MoveTowards(CurPos, DestPos, (Time.deltaTime * 650) * Speed);
                    Scrooll_ItemParent.anchoredPosition = new Vector2(0, CurPos);
                    yield return null;
                }
            }
            else
            {
                // Without animation it waits one frame, then jumps only if the player's
                // isDoneNewGuide is true. Otherwise the position stays.
                yield return null;
                if (me.isDoneNewGuide())
                {
                    Scrooll_ItemParent.anchoredPosition = new Vector2(0, DestPos);
                }
            }
            isMove = false;
        }

        public virtual void fn_SetParament(int i, RectTransform CurItem = null)
        {

        }

        public virtual void fn_PlaySound_SetParament()
        {

        }

        /// <summary>
        /// Builds the number digit by digit from localized strings: 307 becomes IDS_NUMBER_3, _0
        /// and _7. Numbers of four or more characters leave the text unchanged.
        /// </summary>
        public void fn_SetNum(Text TextNum, int Num)
        {
            string TempStr = Num.ToString();

            switch (TempStr.Length)
            {
                case 1:
                    TextNum.text = fn_ChangeCn(TempStr);
                    break;
                case 2:
                    TextNum.text = fn_ChangeCn(TempStr.Substring(0, 1)) + fn_ChangeCn(TempStr.Substring(1, 1));
                    break;
                case 3:
                    TextNum.text = fn_ChangeCn(TempStr.Substring(0, 1)) + fn_ChangeCn(TempStr.Substring(1, 1)) + fn_ChangeCn(TempStr.Substring(2, 1));
                    break;
            }
        }

        public string fn_ChangeCn(string NumStr)
        {
            // Any input that is not one digit returns an empty string.
            string Text = string.Empty;
            switch (NumStr)
            {
                case "0":
                    Text = Localization.Get("IDS_NUMBER_0");
                    break;
                case "1":
                    Text = Localization.Get("IDS_NUMBER_1");
                    break;
                case "2":
                    Text = Localization.Get("IDS_NUMBER_2");
                    break;
                case "3":
                    Text = Localization.Get("IDS_NUMBER_3");
                    break;
                case "4":
                    Text = Localization.Get("IDS_NUMBER_4");
                    break;
                case "5":
                    Text = Localization.Get("IDS_NUMBER_5");
                    break;
                case "6":
                    Text = Localization.Get("IDS_NUMBER_6");
                    break;
                case "7":
                    Text = Localization.Get("IDS_NUMBER_7");
                    break;
                case "8":
                    Text = Localization.Get("IDS_NUMBER_8");
                    break;
                case "9":
                    Text = Localization.Get("IDS_NUMBER_9");
                    break;
            }
            return Text;
        }

    }



}
