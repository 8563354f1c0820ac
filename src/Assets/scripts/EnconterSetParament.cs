/*
 * Fills an opponent row from column i of Array2D_Base: row 0 is parsed as a flag sprite index, and
 * rows 1 to 4 go as text into the name, level, gold and child 5 labels.
 */
using UnityEngine;
using UnityEngine.UI;

//    For 對戰列表
public class EncOpp_SetParament : CopyItem.Root_SetParament {
	public override void fn_SetParament(int i, RectTransform CurItem = null){
		if(i < CurStartPos){
			return;
		}
        if (CurItem == null) {
            CurItem = fn_GetItemRect(i);
        }

        Image Image_Country = CurItem.GetChild(0).GetComponent<Image>();
        Image_Country.sprite = ResScript.FlagSprites[int.Parse(Array2D_Base[0,i])];
        // Only the first entry's flag is resized, to 47 by 44.
        if (i == 0) {
            Image_Country.GetComponent<RectTransform>().sizeDelta = new Vector2(47f, 44f);
        }
        Text Text_ItemName = CurItem.GetChild(1).GetChild(0).GetComponent<Text>();
        Text_ItemName.text = Array2D_Base[1, i];
        Text Text_Level = CurItem.GetChild(2).GetComponent<Text>();
        Text_Level.text = Array2D_Base[2, i];
        Text Text_Glod = CurItem.GetChild(3).GetComponent<Text>();
        Text_Glod.text = Array2D_Base[3, i];
		Text Text_Scroll = CurItem.GetChild(5).GetChild(0).GetComponent<Text>();
		Text_Scroll.text = Array2D_Base[4,i];
	}
}
