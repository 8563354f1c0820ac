/*
 * Fills one ranking row from the shared two-dimensional string table, copying entry i of its first
 * five rows into the row's text children by child position.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class Court_SetParament : CopyItem.Root_SetParament
{
    // Use this for initialization
    void Start()
    {
        
    }

    /// <summary>
    /// 重写设置值
    /// </summary>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indexes before CurStartPos are skipped. When no item is passed, the item for i is looked
        // up.
        if (i < CurStartPos) return;

        if (CurItem == null) CurItem = fn_GetItemRect(i);
        Text Text_PaiWei = CurItem.GetChild(0).GetChild(0).GetComponent<Text>();
        Text_PaiWei.text = Array2D_Base[0, i];

        Text Text_PlayerName = CurItem.GetChild(1).GetComponent<Text>();
        Text_PlayerName.text = Array2D_Base[1, i];

        Text Text_Gold = CurItem.GetChild(2).GetComponent<Text>();
        Text_Gold.text = Array2D_Base[2, i];

        Text Text_BiWu = CurItem.GetChild(3).GetComponent<Text>();
        Text_BiWu.text = Array2D_Base[3, i];

        Text Text_JingJie = CurItem.GetChild(4).GetComponent<Text>();
        Text_JingJie.text = Array2D_Base[4, i];
    }

}
