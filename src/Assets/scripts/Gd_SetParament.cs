/*
 * Fills an equipment row from column i of Array2D_Base: row 0 is the icon index, rows 1 and 2 the
 * name and introduction, and row 3 a one-based frame level, so 3 picks Icon_Frame[2]. Children are
 * found by position and the strength image is hidden.
 */
using UnityEngine;
using UnityEngine.UI;

//    For 道具商場  弃用
public class Gd_SetParament : CopyItem.Root_SetParament {
    public GeneralResources ResourceScript;

	void Start () {
	}

    public override void fn_SetParament(int i, RectTransform CurItem = null) {
		if(i < CurStartPos){
			return;
		}
		if(CurItem == null){
            CurItem = fn_GetItemRect(i);
		}
        Text Text_ItemName = CurItem.GetChild(0).GetComponent<Text>();
        Text Text_Introduce = CurItem.GetChild(1).GetComponent<Text>();
		Image ImageIcon = CurItem.GetChild(2).GetComponent<Image>();
		Image ImageFrame = ImageIcon.transform.GetChild(0).GetComponent<Image>();
        Image ImageStr = ImageIcon.transform.GetChild(1).GetComponent<Image>();
		Text_ItemName.text = Array2D_Base[1, i];
		Text_Introduce.text = Array2D_Base[2, i];
        ImageIcon.sprite = ResourceScript.EquipIcon[int.Parse(Array2D_Base[0, i])];
		ImageFrame.sprite = ResourceScript.Icon_Frame[int.Parse(Array2D_Base[3, i])-1];
		ImageStr.gameObject.SetActive(false);
    }
}
