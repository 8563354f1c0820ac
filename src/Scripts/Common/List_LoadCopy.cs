/*
 * Builds a recycled vertical list from tab-separated text. The text becomes a column-by-row string
 * grid that is shared with the Root_SetParament component on the same object. The content is sized
 * to the row count, and only ListHeight_Count + 1 cells are spawned. fn_ScroollPos must be called
 * on each scroll change. It moves cells from one end to the other and asks SetScript to fill them,
 * while CurStartPos and CurEndPos track the rows shown by the first and last cell.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class List_LoadCopy : MonoBehaviour {

    public List<Dictionary<string, int>> DictList = new List<Dictionary<string, int>>();

    public TextAsset List_Base;
    RectTransform Scrooll_ItemParent;
    public GameObject Ref_ItemCell;

    public string[,] Array2D_Base;
    private int LenghtCount;
    private int ItemHigh;
    public int ListHeight_Count;
    public int Gap;
    private int CopyCount_ZhuJian;

    private int CurStartPos;
    private int CurEndPos;

    CopyItem.Root_SetParament SetScript;

    void Awake()
    {
        // Row pitch is the cell height plus the gap, e.g. 100 + 10 = 110.
        ItemHigh = (int)Ref_ItemCell.GetComponent<RectTransform>().sizeDelta.y + Gap;
        Scrooll_ItemParent = transform.GetChild(0).GetComponent<RectTransform>();
    }

    void Start()
    {
        SetScript = GetComponent<CopyItem.Root_SetParament>();

        // One cell more than fit in view, so a partly scrolled row at either edge still has a
        // cell.
        CopyCount_ZhuJian = ListHeight_Count + 1;

        // The last cell starts on row ListHeight_Count, because the first cell shows row 0.
        CurEndPos = CopyCount_ZhuJian - 1;

        // TrimEnd drops trailing newlines so no empty last row is made, and SetScript receives the
        // same array object.
        SetScript.Array2D_Base = Array2D_Base = fn_TextListLoad(List_Base.text.TrimEnd().Split('\n'));
        LenghtCount = Array2D_Base.GetLength(1);
        // Dimension 1 holds the rows, so the content height is rows × pitch.
        Scrooll_ItemParent.sizeDelta = new Vector2(Scrooll_ItemParent.sizeDelta.x, ItemHigh * LenghtCount);
        fn_CopyItem(Scrooll_ItemParent, Ref_ItemCell);
    }

    public void fn_SetInitListParament(List<Dictionary<string, int>> List)
    {
        // Switches the row count to the dictionary list, resizes the content and spawns cells
        // through fn_CopyItem.
        DictList = List;
        LenghtCount = DictList.Count;

        Scrooll_ItemParent.sizeDelta = new Vector2(Scrooll_ItemParent.sizeDelta.x, ItemHigh * LenghtCount);

        fn_CopyItem(Scrooll_ItemParent, Ref_ItemCell);
    }

    private string[,] fn_TextListLoad(string[] Array_Base)
    {
        // The column count comes from the first line alone, so every line that is not skipped must
        // have at least that many tab fields.
        int CoumnsMax = Array_Base[0].Split('\t').Length;
        string[,] Array2D = new string[CoumnsMax, Array_Base.Length];

        for (int i = 0; i < Array_Base.Length; i++)
        {
            // Lines of length 0 or 1, such as a lone carriage return, are skipped and leave that
            // row's entries null.
            if (Array_Base[i].Length > 1)
            {
                string[] lo_tempArray = Array_Base[i].Split('\t');
                for (int j = 0; j < CoumnsMax; j++)
                {
                    Array2D[j, i] = lo_tempArray[j];
                }
            }
        }
        return Array2D;
    }

    private void fn_CopyItem(RectTransform parent, GameObject RefItem)
    {

        for (int i = 0; i < Mathf.Min(LenghtCount, CopyCount_ZhuJian); i++)
        {
            RectTransform TempTrans = Instantiate(RefItem).GetComponent<RectTransform>();
            TempTrans.SetParent(parent);
            TempTrans.localScale = Vector3.one;
            // Gap / 2 is integer division: with pitch 110 and gap 10, cell 2 sits at y = -225.
            TempTrans.localPosition = new Vector3(0, -ItemHigh * i - Gap / 2, 0);
            TempTrans.name = RefItem.name + "_" + i;

            SetScript.fn_SetParament(i, TempTrans);
        }
    }

    int ChangePos, BackPosY = 0;
    float curtime = 0;
    public void fn_ScroollPos()
    {
        // Whole rows scrolled, truncated: an anchored y of 350 with pitch 110 gives 3.
        ChangePos = (int)(Scrooll_ItemParent.anchoredPosition.y / ItemHigh);

        if (ChangePos != BackPosY)
        {
            int tempPos = ChangePos - BackPosY;
            bool UpOrDown = tempPos > 0 ? true : false;

            if (UpOrDown)
            {
                // Scrolling down the list: the top cell is moved below the current last cell and
                // takes the next row.
                for (int i = 0; i < Mathf.Abs(tempPos); i++)
                {
                    float currentY = Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount - 1).GetComponent<RectTransform>().anchoredPosition.y - ItemHigh;
                    RectTransform t = Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>();

                    t.SetAsLastSibling();

                    CurStartPos += 1;
                    CurEndPos += 1;
                    t.anchoredPosition = new Vector2(0, currentY);
                    // Past the last row, the cell is kept but its children are hidden instead of
                    // filled.
                    if (CurEndPos < LenghtCount)
                    {
                        SetScript.fn_SetParament(CurEndPos, t);
                    }
                    else
                    {
                        for (int index = 0; index < t.childCount; index++)
                        {
                            t.GetChild(index).gameObject.SetActive(false);
                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < Mathf.Abs(tempPos); i++)
                {
                    // Scrolling back: the bottom cell moves one pitch above the first cell and
                    // takes the row before it.
                    float currentY = Scrooll_ItemParent.GetChild(0).GetComponent<RectTransform>().anchoredPosition.y + ItemHigh;
                    RectTransform t = Scrooll_ItemParent.GetChild(Scrooll_ItemParent.childCount - 1).GetComponent<RectTransform>();

                    t.SetAsFirstSibling();
                    t.anchoredPosition = new Vector2(0, currentY);

                    // If the recycled cell was past the end, its hidden children are shown again
                    // before it is filled.
                    if (CurEndPos >= LenghtCount)
                    {
                        for (int index = 0; index < t.childCount; index++)
                        {
                            t.GetChild(index).gameObject.SetActive(true);
                        }
                    }

                    CurStartPos -= 1;
                    CurEndPos -= 1;

                    SetScript.fn_SetParament(CurStartPos, t);
                }
            }

            //限制音效播放次数
            if (Time.time - curtime > 0.1f)
            {
                SetScript.fn_PlaySound_SetParament();
                curtime = Time.time;
            }

            // Storing the handled row means the next call only processes the change since this
            // one.
            BackPosY = ChangePos;
        }
    }

    public void fn_UpdateItem(int UpdateIndex, string UpdateArray)
    {
        // Overwrites row UpdateIndex column by column, with as many columns as the new line has
        // fields.
        string[] lo_tempArray = UpdateArray.Split('\t');

        for (int j = 0; j < lo_tempArray.Length; j++)
        {
            Array2D_Base[j, UpdateIndex] = lo_tempArray[j];
        }

        // Children stay in row order, so the cell for a visible row is child UpdateIndex -
        // CurStartPos.
        int ItemIdx = UpdateIndex - CurStartPos;
        if (UpdateIndex >= CurStartPos && UpdateIndex <= CurEndPos)
        {
            SetScript.fn_SetParament(UpdateIndex, Scrooll_ItemParent.GetChild(ItemIdx).GetComponent<RectTransform>());
        }
    }

    void Update()
    {

    }
}
