/*
 * Fills soldier entries of a scrolling list from the player's List_Soldier and the HeroSoldierList
 * table, building on Root_SetParament, which supplies DictList, the item rectangles and the full
 * refresh. Each entry gets a name, an introduction, an icon, a class frame and label, cost and max
 * HP, a remaining-days count, and either a buy button or a Text_Naver label. fn_UpdateItem redraws
 * the one row holding a given type, and the whole list redraws on enable and on every language
 * change.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CopyItem;

public class Soldier_SetParament : Root_SetParament{
    /// <summary>
    /// Assigned only when the base class asks for list data, so it stays null until then.
    /// </summary>
    public static Soldier_SetParament self;
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        KBEngine.Avatar player = UI.inst.player();
        return player.List_Soldier;
    }
	/// <summary>
	/// Indexes below CurStartPos are ignored; a null CurItem is fetched from the base class by
	/// index.
	/// </summary>
	public override void fn_SetParament(int i,RectTransform CurItem = null)
	{
		if(i<CurStartPos){
			return;
		}
		if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
		int typeID= DictList[i]["typeID"];

        Text Text_Name = CurItem.Find("Text_Name").GetComponent<Text>();
        Text_Name.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSoldierList,typeID,"name").ToString());
        Text Text_Introduce= CurItem.Find("Text_Introduce").GetComponent<Text>();
        Text_Introduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSoldierList,typeID,"soldierIntroduce").ToString());
        Image SpriteIcon =CurItem.Find("Sprite_Icon").GetComponent<Image>();
        // Type ids and classes are 1-based: typeID 3 takes SoldierIcon[2], and class 2 takes
        // Icon_Frame[1].
        SpriteIcon.sprite = ResScript.SoldierIcon[typeID-1];
        Image SpriteFrame = SpriteIcon.transform.GetChild(0).GetComponent<Image>();
        int curClass = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, typeID, "class").ToString());
        SpriteFrame.sprite = ResScript.Icon_Frame[curClass - 1];
        Text Img_Class = CurItem.Find("Img_Class").GetChild(0).GetComponent<Text>();
        // Class 1 and 2 get their own label; any other class gets the advanced label.
        Img_Class.text = Localization.Get(curClass == 1 ? "IDS_CONFIG_SoldierBas" : (curClass == 2 ? "IDS_CONFIG_SoldierMid" : "IDS_CONFIG_SoldierAdv"));
        GameObject Text_DayStr = CurItem.Find("Text_DayStr").gameObject;
        int lastDate = DictList[i]["lastDate"];
        // A positive lastDate shows the count; zero or below hides the whole day text.
        if (lastDate > 0) {
            Text_DayStr.SetActive(true);
            Text Text_Day = Text_DayStr.transform.GetChild(0).GetComponent<Text>();
            Text_Day.text = lastDate.ToString();
        }
        else {
            Text_DayStr.SetActive(false);
        }

  
        Text Sprite_AP = CurItem.Find("Sprite_AP").GetChild(0).GetComponent<Text>() ;
        Sprite_AP.text =jsonScript.GetTableInfo(jsonScript.HeroSoldierList, typeID, "cost").ToString();
        Text Sprite_HP = CurItem.Find("Sprite_HP").GetChild(0).GetComponent<Text>();
        Sprite_HP.text = jsonScript.GetTableInfo(jsonScript.HeroSoldierList, typeID, "maxHP").ToString();
        GameObject Text_Naver= CurItem.Find("Text_Naver").gameObject;
		BuyButton_OpenWin Button_Buy= CurItem.Find("BuyButton_Both").GetComponent<BuyButton_OpenWin>();

        // The buy button appears only for classes above 1 that still have days left; otherwise
        // Text_Naver is shown instead.
        if(curClass>1 && lastDate>0)
        {
            Button_Buy.gameObject.SetActive(true);
            Text_Naver.SetActive(false);
			int copper=int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList,typeID,"copper").ToString());
			int gold=int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList,typeID,"gold").ToString());
			// Copper 50 with gold 0 gives 0 (COPPER, 50); copper 0 with gold 10 gives 1 (GOLD,
			// 10); both positive or both zero give 2 (BOTH, with the gold price).
			int buyType=( copper>0 && gold==0 )?0 : ( (copper==0 && gold>0)?1:2);
			if(buyType==0){
				Button_Buy.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER,copper);
			}
			else if(buyType==1){
				Button_Buy.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD,gold);
			}
			else if(buyType==2){
				Button_Buy.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH,gold);
			}
        }
        else
        {
            Button_Buy.gameObject.SetActive(false);
            Text_Naver.SetActive(true);
        }

        // Stored so fn_UpdateItem and Icon_Drag can find this row by soldier type.
        CurItem.GetComponent<Item_Parament>().ItemID = typeID;


	}
	/// <summary>
	/// Scans the instantiated rows for the matching ItemID and maps the type to its list index with
	/// fn_GetListPosID_Soldier; if no row matches, nothing is redrawn.
	/// </summary>
	public void fn_UpdateItem(int itemID){
		KBEngine.Avatar player = UI.inst.player();
		foreach(RectTransform CurItem in Scrooll_ItemParent){
			if(CurItem.GetComponent<Item_Parament>().ItemID==itemID){
				fn_SetParament(player.fn_GetListPosID_Soldier(itemID),CurItem);
				break;
			}
		}
	}
    public void OnLocalize()
    {
        fn_RefurbishItems();
    }
    /// <summary>
    /// Subscribes and redraws at once, so entries shown after enabling use the current language.
    /// </summary>
    protected void OnEnable()
    {
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
        {
            LocalizationManager.OnLocalize -= OnLocalize;
        }
    }
}
