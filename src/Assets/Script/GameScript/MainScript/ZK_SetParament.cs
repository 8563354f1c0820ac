/*
 * Fills one list row by writing table row 0 of column i into the row's first child text; columns
 * before CurStartPos are skipped.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZK_SetParament : CopyItem.Root_SetParament
{
    void Start()
    {

    }
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
        Text Text_Name1 = CurItem.GetChild(0).GetComponent<Text>();
        Text_Name1.text = Array2D_Base[0, i];
    }
}
