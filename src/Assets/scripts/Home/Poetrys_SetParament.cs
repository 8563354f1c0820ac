/*
 * Supplies the player's poetry list to a generic list base and fills each row. fn_Init_GetListData
 * also registers this instance and initialises the combine and convert panels, so their self
 * fields are set when the list is built. fn_SetParament reads a row's type, class and count. It
 * sets the row's texts and sprites, and enables the two action buttons by count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class Poetrys_SetParament : CopyItem.Root_SetParament {
	
	public static Poetrys_SetParament self;
	public PoetryCombine poetryCombineScritp;
	public PoetryTrans poetryTransScript;
	
	/// <summary>
	/// Each entry is expected to hold the keys "type", "class" and "num". A missing key throws in
	/// fn_SetParament.
	/// </summary>
	public List<Dictionary<string, int>> Temp_Poetrys = new List<Dictionary<string, int>>();

	public override List<Dictionary<string, int>> fn_Init_GetListData(){
		KBEngine.Avatar player = UI.inst.player();
		self = this;
		poetryCombineScritp.fn_Init();
		poetryTransScript.fn_Init();
		return player.List_Poetrys;
	}
	
	public override void fn_SetParament(int i, RectTransform CurItem = null){
		// Indices before CurStartPos are left untouched.
		if(i < CurStartPos) return;
		
		// When no row is passed in, the row for index i is looked up from the base list.
		if(null == CurItem){
			CurItem = fn_GetItemRect(i);
		}

		Text Text_Name = CurItem.FindChild("Text_Name").GetComponent<Text>();
		Text Text_Introduce = CurItem.FindChild("Text_Introduce").GetComponent<Text>();
		Transform BG = CurItem.FindChild("BG");
		Image Image_Icon = BG.Find("Sprite_Icon").GetComponent<Image>();
		Image Image_Frame = BG.Find("Sprite_Frame").GetComponent<Image>();
		Image Image_HeroType = BG.Find("Icon_HeroType").GetComponent<Image>();
		Text Text_Number = CurItem.FindChild("Img_Number/Text_Num").GetComponent<Text>();

		Button Button_ComPoetry = CurItem.FindChild("ButtonCombine").GetComponent<Button>();
		Button Button_TransPoetry = CurItem.FindChild("ButtonTrans").GetComponent<Button>();

		int HeroType = DictList[i]["type"];
		int Class = DictList[i]["class"];
		int Number = DictList[i]["num"];

		string id = (Class==1) ? "IDS_POETRYLIST_Introduce1" : ((Class==2) ? "IDS_POETRYLIST_Introduce2" : "IDS_POETRYLIST_Introduce3");
		Text_Name.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(HeroType, Class);
		Text_Introduce.text = Localization.Get(id).Replace("xxx", Localization.Get( UI_ShowMode.self.fn_GetHeroTypeKeyName(HeroType) ) );
		// Class and hero type are 1-based, so class 1 uses sprite slot 0. Values outside the array
		// sizes throw.
		Image_Icon.sprite = ResScript.PoetryIcon[Class - 1];
		Image_Frame.sprite = ResScript.Icon_Frame[Class - 1];
		Image_HeroType.sprite = ResScript.HeroType[HeroType - 1];
		Text_Number.text = Number.ToString();

		// Combining needs 5 at class 1 and 2 at class 2, and is never offered at class 3.
		// Converting needs 2 at any class. These match the divisors the panels use for their
		// maxima.
		Button_ComPoetry.enabled = Class==1 ? (Number >= 5) : (Class==2 ? (Number >= 2) : false);
		Button_TransPoetry.enabled = Number >= 2;

		// Slot 0 is the disabled look. Combine uses slot 2 when enabled and convert uses slot 1.
		Button_ComPoetry.GetComponent<Image>().sprite = ResScript.BuyButtons[Button_ComPoetry.enabled ? 2 : 0];
		Button_TransPoetry.GetComponent<Image>().sprite = ResScript.BuyButtons[Button_TransPoetry.enabled ? 1 : 0];

		Button_ComPoetry.transform.Find("Text").GetComponent<Text>().text = Localization.Get("IDS_FRAMEINFO_ButtonCombine") + "(" + ((Class==1)? 5 : 2) +")";
		Button_TransPoetry.transform.Find("Text").GetComponent<Text>().text = Localization.Get("IDS_FRAMEINFO_ButtonTrans") + "(" + 2 +")";
		
		// The row keeps its hero type and class in Item_Parament for later use.
		CurItem.GetComponent<Item_Parament>().ItemID = HeroType;
		CurItem.GetComponent<Item_Parament>().contentID = Class;
	}
}
