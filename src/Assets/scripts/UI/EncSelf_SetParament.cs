/*
 * Fills a row of a flag-and-score list from the base class's two-dimensional string array. Each
 * column i is one entry, and rows 0 to 4 hold the flag index, name, title, score and copper. Row
 * children are addressed by position, so the prefab's child order must match the indices used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CopyItem;

//========================
// 继承脚本的注意事项，如果变量要被继承类使用 必须写成'protected'(受保护的)权限
//========================
public class EncSelf_SetParament : Root_SetParament
{
    public override void fn_SetParament( int i, RectTransform CurItem = null )
    {
        if ( i < CurStartPos )
        {
            return;
        }

        if ( CurItem == null )
        {
            CurItem = fn_GetItemRect( i );
        }
        var Icon = CurItem.GetChild( 0 ).GetComponent<Image>();
        // Row 0 must parse as an integer index into FlagSprites; int.Parse throws on any other
        // text.
        Icon.sprite = ResScript.FlagSprites[int.Parse( Array2D_Base[0, i] )];
        if ( i == 0 )
        {
            // Only the first entry's icon is resized to 47x44; other rows keep their prefab size.
            Icon.GetComponent<RectTransform>().sizeDelta = new Vector2( 47f, 44f );
        }
        var Name = CurItem.GetChild( 1 ).GetChild( 0 ).GetComponent<Text>();
        Name.text = Array2D_Base[1, i];
        var Title = CurItem.GetChild( 2 ).GetComponent<Text>();
        Title.text = Array2D_Base[2, i];
        var Score = CurItem.GetChild( 3 ).GetComponent<Text>();
        Score.text = Array2D_Base[3, i];
        // Copper goes to child 5; child 4 is not touched.
        var Copper = CurItem.GetChild( 5 ).GetChild( 0 ).GetComponent<Text>();
        Copper.text = Array2D_Base[4, i];
    }
}
