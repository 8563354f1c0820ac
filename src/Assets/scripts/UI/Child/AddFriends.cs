/*
 * Fills one row of a copied list item from the base class's two-dimensional string table. The
 * column is the row index i, and table rows 0, 1 and 2 go to the item's first three Text children.
 */
using UnityEngine;
using UnityEngine.UI;
public class AddFriends : CopyItem.Root_SetParament
{
    // Use this for initialization
    void Start()
    {

    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }

        // When no item is passed in, the row's RectTransform is looked up by its index.
        if (CurItem == null) { CurItem = fn_GetItemRect(i); }

        Text Text_Account = CurItem.GetChild(0).GetComponent<Text>();
        Text_Account.text = Array2D_Base[0, i];

        Text Text_Name = CurItem.GetChild(1).GetComponent<Text>();
        Text_Name.text = Array2D_Base[1, i];

        Text Text_Level = CurItem.GetChild(2).GetComponent<Text>();
        Text_Level.text = Array2D_Base[2, i];

        // The fourth child's first child gets the same fixed label for every row, whatever the
        // table holds.
        Text Text_State = CurItem.GetChild(3).GetChild(0).GetComponent<Text>();
        Text_State.text = "建 设";
    }
}
