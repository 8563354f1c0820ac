/*
 * Runs the panel that converts poetry of one hero type into another type of the same class.
 * fn_OpenPanel sets the class label key and fills the drop-down with every other hero type. It
 * picks the first option as the default target and sets the amount range. The drop-down then
 * changes TargetHeroType through fn_SelectPoetryItem. Click_SendOK sends source, target, class and
 * amount, and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoetryTrans : MonoBehaviour {
	
	public static PoetryTrans self;
	
	public Text Text_Poetry;
	public Text Text_ToPoetry;

	public Text Text_MinNum;
	public Text Text_MaxNum;
	public Text InputText;
	public int InputValue;
	public Slider slider;

	public int CurHeroType;
	public int TargetHeroType = 1;
	/// <summary>
	/// Localization key for the class name. It has to be set before fn_SetDownList, because both
	/// the option texts and the target label are built from it.
	/// </summary>
	string ClassKeyTo = string.Empty;
	int ClassLV = 1;
	public int MinNum = 1;
	public int MaxNum = 100;

	public RectTransform TransItem_Scroll;

	public void fn_Init(){
		self = this;
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Two per converted item: 7 in stock gives a maximum of 3.
	/// </summary>
	int fn_GetMaxGlodLimit(int CurPoetryNum){
		int max = CurPoetryNum / 2;
		slider.maxValue = max;
		Text_MaxNum.text = max.ToString();
		return max;
	}

	public void fn_OpenPanel(int heroType, int classLv, int CurPoetryNum){
		// Conversion keeps the class, unlike combining, which sends the class above.
		ClassLV = classLv;//需兑换年代等级
		ClassKeyTo = (classLv==1)? "IDS_FRAMEINFO_HasPoetry1" : ((classLv==2)? "IDS_FRAMEINFO_HasPoetry2" : "IDS_FRAMEINFO_HasPoetry3");

		CurHeroType = heroType;//来源
		Text_Poetry.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(heroType, classLv) + ": " + CurPoetryNum;

		fn_SetDownList(heroType);//下方下拉框
		// Only valid after fn_SetDownList has refilled the children. The default target is child
		// 1: hero type 1, or type 2 when the source is type 1.
		TargetHeroType = TransItem_Scroll.GetChild(1).GetComponent<Item_Parament>().ItemID;//目标

		string CurName = Localization.Get( UI_ShowMode.self.fn_GetHeroTypeKeyName(TargetHeroType) );
		Text_ToPoetry.text = Localization.Get(ClassKeyTo).Replace("xxx", CurName);
		
		Text_MinNum.text = MinNum.ToString();
		slider.minValue = MinNum;
		MaxNum = fn_GetMaxGlodLimit(CurPoetryNum);
		InputValue = MinNum;
		slider.value = InputValue;
		
		// The list is forced shut so that a new opening never shows it already expanded.
		Click_CloseDownList();
		transform.gameObject.SetActive(true);
	}
	
	void fn_UpdateInOutShow(){
		InputText.text = InputValue.ToString();
	}

	public void Drag_Slider(){
		InputValue = (int)slider.value;
		fn_UpdateInOutShow();
	}
	
	public void Click_AddMoney(int value){
		InputValue = Mathf.Clamp(InputValue + value, MinNum, MaxNum);
		slider.value = InputValue;
		fn_UpdateInOutShow();
	}

	/// <summary>
	/// Walks hero types 1 to 10 and skips the source, so children 1 to 9 receive the other nine
	/// types in order. Child 0 is never written. With source 3, children 1 and 2 get types 1 and 2,
	/// and children 3 to 9 get types 4 to 10. TransItem_Scroll must have at least ten children.
	/// </summary>
	void fn_SetDownList(int RemoveHeroType){
		int i=0;
		for(int HeroType=1; HeroType<=10; HeroType++){
			if(HeroType == RemoveHeroType) continue;
			i++;
			string CurName = Localization.Get( UI_ShowMode.self.fn_GetHeroTypeKeyName(HeroType) );
			Transform ChildItem = TransItem_Scroll.GetChild(i);
			ChildItem.GetComponent<Item_Parament>().ItemID = HeroType;
			ChildItem.Find("Text_Poetry").GetComponent<Text>().text = Localization.Get(ClassKeyTo).Replace("xxx", CurName);
		}
	}

	/// <summary>
	/// The highlight is moved to the current target before the list appears.
	/// </summary>
	public void Click_OpenDownList(){
		fn_SetDownListSelectPos();
		TransItem_Scroll.gameObject.SetActive(true);
	}

	public void fn_SelectPoetryItem(int ItemID){
		TargetHeroType = ItemID;
		string CurName = Localization.Get( UI_ShowMode.self.fn_GetHeroTypeKeyName(TargetHeroType) );
		Text_ToPoetry.text = Localization.Get(ClassKeyTo).Replace("xxx", CurName);
		fn_SetDownListSelectPos();
		Click_CloseDownList();
	}

	void fn_SetDownListSelectPos(){
		// Starts at child 1 to match the option children filled by fn_SetDownList. The first match
		// wins.
		for(int i=1; i<TransItem_Scroll.childCount; i++){
			if(TransItem_Scroll.GetChild(i).GetComponent<Item_Parament>().ItemID == TargetHeroType){
				TransItem_Scroll.Find("SelectingItem").GetComponent<RectTransform>().anchoredPosition =
					TransItem_Scroll.GetChild(i).GetComponent<RectTransform>().anchoredPosition;
				break;
			}
		}
	}

	public void Click_CloseDownList(){
		TransItem_Scroll.gameObject.SetActive(false);
	}

	public void Click_SendOK(){
		if(InputValue > 0){
			UI.inst.player().reqPoetryTranslate(CurHeroType, TargetHeroType, ClassLV, InputValue);
		}
		
		transform.gameObject.SetActive(false);
	}
}
