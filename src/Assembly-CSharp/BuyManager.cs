/*
 * Runs the recruit/buy confirmation window and the use-item prompt. BuyButton_OpenWin calls
 * fn_OpenBuyWindow, which stores the content and item IDs and fills the icon, texts and prices
 * from that item's JSON table row. fn_SetButtonsAlignMode lays out the copper and gold buttons and
 * caches the prices in curCopper and curGold. click_BuyOK checks the chosen currency against those
 * cached prices, then sends the matching recruit request. For heroes, the poetry toggle lowers the
 * gold price through fn_GetLastGold_ByHeroData. fn_OpenUseItemEnter and Click_UseItem share the
 * chosen item through UseItemID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using KBEngine;

public class BuyManager : MonoBehaviour {

	/// <summary>
	/// Set in Start, so calls made before this object's Start find it null.
	/// </summary>
	public static BuyManager self;

	public RectTransform Frame_Buy;	//招募/購買窗口
	public int BuyContentID ;	//可能購買的內容編號：1.人才 2.兵 3.人才裝備
	public int BuyItemID ;	//可能購買的物件編號：1~X(ContentID:1 人才編號 2.兵編號 3.人才裝備編號)
	//以下是關於用物品的變數
	[Header ("UseItem")]
	public RectTransform Frame_UseItem;	//人參/能力書/經驗書要用之前會顯示此框
	public Toggle Toggle_UsePoetry ;	//招募人才時是否使用該職業物品以降低消耗元寶
	public int UseItemID ;	//使用物品的itemID

	/// <summary>
	/// Prices from the last fn_SetButtonsAlignMode call; click_BuyOK compares the player's money
	/// against these.
	/// </summary>
	private int curCopper, curGold;
	public int UsePoetry = 2;	//招募人才消耗詩詞數量！氣勢2，血性10，文武詩34~100

	// Use this for initialization
	void Start () {
		self = this;
	}

	public void Click_ToggleChange_UsePoetry()
	{
		// Only hero recruitment (content 1) has poetry pricing. BuyItemID above 0 means a buy
		// window has been opened since startup.
		if (BuyItemID > 0 && BuyContentID == 1)
		{
			//依是否勾選詩詞加成,修改所需元寶;
			Text within_UI_ConsumerNum;	//購買者需要付出的銅錢或元寶數量顯示窗
			within_UI_ConsumerNum = Frame_Buy.FindChild ("Bottom_Red/Button_Gold/Text_Num").GetComponent<Text> ();
			// Only the gold button's label is rewritten with the new price.
			within_UI_ConsumerNum.text = fn_GetLastGold_ByHeroData ().ToString ();
		}
	}

	//根據人物編號與詩詞加成選項計算總價
	int fn_GetLastGold_ByHeroData()
	{
		// Reads the hero's row keyed by BuyItemID, so this needs fn_OpenBuyWindow to have run
		// first.
		JsonData Data = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSkillList, BuyItemID);
		int Gold = int.Parse (Data ["gold"].ToString ());
		int Gold_Last = Gold;
		
		//以下依是否使用詩詞再加成所需詩詞數量！
		if (Toggle_UsePoetry.isOn) {
			int poetryMax = int.Parse (Data ["poetryMax"].ToString ());
			int heroType = int.Parse (Data ["heroType"].ToString ());
			int poetryClass = int.Parse (Data ["poetryClass"].ToString ());
			
			Dictionary<string, int> Poetry_Could_Use = UI.inst.player ().fn_FindPoetryItem (heroType, poetryClass);
			// A null result means the player has no matching poetry item, so the full table price
			// stays.
			if (Poetry_Could_Use != null) {
				// Uses the smaller of owned and allowed poems. Own 5, max 3, class 2, base 500
				// gives 500 − 3 × 50 = 350.
				Gold_Last = fn_GetLastGold_SubPoetry (Gold, poetryClass, Mathf.Min (Poetry_Could_Use ["num"], poetryMax));
			}
		}

		return Gold_Last;
	}

	//購買有三種模式、僅銅錢、僅元寶、銅錢、元寶皆亦可
	public void fn_OpenBuyWindow( BuyButton_OpenWin.BuyButtonMode buyMode , int contentID , int itemID )
	{
		KBEngine.Avatar Hero = UI.inst.player ();
		// While the new-player guide is unfinished, its panels are closed before the window opens.
		if (!Hero.isDoneNewGuide ()) {
			UI_ShowMode.self.fn_CloseAllGuidePanels();	//引導時,要關閉所有畫面
		}
		
		MainSound.self.fn_ClickSound();

		Text Word_Title;
		Text Word2;
		Transform Top_Align;	//上方字串說明,兵排列不同於武將
		Image Icon_HeroType;
		Text Toggle_PoetryTypeText;

		((RectTransform)Frame_Buy.parent).gameObject.SetActive (true);
		BuyContentID = contentID;	//可能購買的內容編號：1.人才 2.兵 3.人才裝備
		BuyItemID = itemID;	//可能購買的物件編號：1~X(ContentID:1 人才編號 2.兵編號 3.人才裝備編號)

		Word_Title = Frame_Buy.FindChild ("Bottom/LabBottom/Text").GetComponent<Text> ();
		Word2 = Frame_Buy.FindChild ("Text_Content").GetComponent<Text> ();
		Top_Align = Frame_Buy.FindChild ("Text_Strength").GetComponent<Transform> ();
		Icon_HeroType = Frame_Buy.FindChild ("Icon_HeroType").GetComponent<Image> ();
		RectTransform Icon_In_RT = Frame_Buy.FindChild ("LastIcon").GetComponent<RectTransform> ();
		// Every icon slot is hidden first, so only the slot for this content type shows.
		foreach (RectTransform Item in Icon_In_RT) {
			Item.gameObject.SetActive (false);
		}
		Toggle_PoetryTypeText = Toggle_UsePoetry.transform.Find ("Label").GetComponent<Text> ();
		switch (contentID) {
		case 1:
			Word_Title.text = Localization.Get ("IDS_INTERNAL_RecruitHero");
			RectTransform MaskCutIt = Icon_In_RT.FindChild ("Sprite_Hero").GetComponent<RectTransform> ();
			MaskCutIt.gameObject.SetActive (true);
			// Icon arrays are indexed itemID − 1, so item IDs start at 1. The same goes for
			// heroType below.
			MaskCutIt.FindChild ("Sprite_Icon").GetComponent<Image> ().sprite = GeneralResources.self.HeroIcon [itemID - 1];
			JsonData Data = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSkillList, itemID);
			string TempName = Data ["heroName"].ToString ();
			Top_Align.GetChild (0).GetComponent<Text>().text = Data ["strength"].ToString ();
			Icon_HeroType.gameObject.SetActive (true);
			int heroType = int.Parse(Data["heroType"].ToString());
			Icon_HeroType.sprite = GeneralResources.self.HeroType[heroType-1];
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_INTERNAL_AskBuyHero").Replace ("xxx", Localization.Get(TempName)),string.Empty,string.Empty,string.Empty,string.Empty);
			int poetryMax = int.Parse(Data["poetryMax"].ToString());
			int poetryClass = int.Parse(Data["poetryClass"].ToString());
			Dictionary<string,int> Poetry_Could_Use = Hero.fn_FindPoetryItem(heroType,poetryClass);
			int ItemNum = (Poetry_Could_Use != null ? Poetry_Could_Use["num"] : 0);	//沒有道具,則設0
			Toggle_PoetryTypeText.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(heroType,poetryClass) + " ("
				+ ItemNum + " / " 
				+ poetryMax + ")";
			Toggle_UsePoetry.isOn = ItemNum > 0;	//有詩詞道具則自動勾選
			Toggle_UsePoetry.interactable = ItemNum > 0;	//當有道具時此物件才可互動
			Toggle_UsePoetry.graphic.enabled = ItemNum > 0;	//當有道具時此物件才可互動
			Toggle_UsePoetry.gameObject.SetActive(true);

			//尚未選中文武詩前,先以沒有詩詞的最大元寶數量顯示之！
			fn_SetButtonsAlignMode( buyMode ,
			                       int.Parse(Data["copper"].ToString()),
			                       fn_GetLastGold_ByHeroData());

			UI_ShowMode.self.fn_StartNewGuide();	//引導重起,下一個引導將由此開始
			break;
		case 2:
			Word_Title.text = Localization.Get ("IDS_INTERNAL_TrainSoldier");
			UnityEngine.UI.Image MaskCutItSoldier = Icon_In_RT.FindChild ("Sprite_Soldier").GetComponent<Image> ();
			MaskCutItSoldier.gameObject.SetActive (true);
			MaskCutItSoldier.sprite = GeneralResources.self.SoldierIcon [itemID - 1];
			JsonData DataSoldier = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSoldierList, itemID);
			string TempNameSoldier = DataSoldier ["name"].ToString ();
			Top_Align.GetChild (0).GetComponent<Text>().text = DataSoldier ["class"].ToString ();
			Icon_HeroType.gameObject.SetActive (false);
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_INTERNAL_AskBuySoldier").Replace ("xxx", Localization.Get(TempNameSoldier)),string.Empty,string.Empty,string.Empty,string.Empty);

			fn_SetButtonsAlignMode( buyMode ,
			                       int.Parse(DataSoldier["copper"].ToString()),
			                       int.Parse(DataSoldier["gold"].ToString()));
			// The poetry toggle applies only to heroes, so it is hidden for soldiers and
			// equipment.
			Toggle_UsePoetry.gameObject.SetActive(false);
			break;
		case 3:
			Word_Title.text = Localization.Get ("IDS_INTERNAL_BuyEquip");
			UnityEngine.UI.Image MaskCutItEquip = Icon_In_RT.FindChild ("Sprite_Equip/Equip").GetComponent<Image> ();
			// The equipment image is nested one level down, so its parent slot is what gets shown.
			MaskCutItEquip.transform.parent.gameObject.SetActive (true);
			MaskCutItEquip.sprite = GeneralResources.self.EquipIcon [itemID - 1];
			JsonData DataEquip = JSonLoader.self.GetTableRow (JSonLoader.self.HeroEquipList, itemID);
			string TempNameEquip = DataEquip ["equipName"].ToString ();
			Top_Align.GetChild (0).GetComponent<Text>().text = DataEquip ["strength"].ToString ();
			Icon_HeroType.gameObject.SetActive (false);
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_INTERNAL_AskBuyEquip").Replace ("xxx", Localization.Get(TempNameEquip)),string.Empty,string.Empty,string.Empty,string.Empty);

			fn_SetButtonsAlignMode( buyMode ,
			                       int.Parse(DataEquip["copper"].ToString()),
			                       int.Parse(DataEquip["gold"].ToString()));
			Toggle_UsePoetry.gameObject.SetActive(false);

			UI_ShowMode.self.fn_StartNewGuide();	//引導重起,下一個引導將由此開始
			break;
		}
	}

	//此函式為設定選購窗上掛的兩個按鈕，同時以銅錢及元寶購買時，異常時將不會購買！
	void fn_SetButtonsAlignMode( BuyButton_OpenWin.BuyButtonMode buyMode , int Copper , int Gold )
	{
		RectTransform Frame_BuyButtons = Frame_Buy.FindChild ("Bottom_Red").GetComponent<RectTransform>();	//當做購買按鈕的框
		RectTransform Button_Copper = Frame_BuyButtons.FindChild ("Button_Copper").GetComponent<RectTransform> ();
		RectTransform Button_Gold = Frame_BuyButtons.FindChild ("Button_Gold").GetComponent<RectTransform> ();
		RectTransform Button_Cancel = Frame_BuyButtons.FindChild ("Button_Cancel").GetComponent<RectTransform> ();

		// Both labels and both cached prices are written whatever the mode, even when one button
		// stays hidden.
		Frame_BuyButtons.FindChild ("Button_Copper/Text_Num").GetComponent<Text> ().text = Copper.ToString ();
		Frame_BuyButtons.FindChild ("Button_Gold/Text_Num").GetComponent<Text> ().text = Gold.ToString ();

		curCopper = Copper;
		curGold = Gold;

		// One currency puts its button at −110 and cancel at 110, while BOTH spreads them to −170,
		// 0 and 170. Modes with no case keep the earlier visibility and positions.
		switch( buyMode )
		{
		case BuyButton_OpenWin.BuyButtonMode.COPPER:
			Button_Copper.gameObject.SetActive(true);
			Button_Gold.gameObject.SetActive(false);
			Button_Copper.anchoredPosition = new Vector2(-110, 0);
			Button_Cancel.anchoredPosition = new Vector2(110, 0);
			break;
		case BuyButton_OpenWin.BuyButtonMode.GOLD:
			Button_Copper.gameObject.SetActive(false);
			Button_Gold.gameObject.SetActive(true);
			Button_Gold.anchoredPosition = new Vector2(-110, 0);
			Button_Cancel.anchoredPosition = new Vector2(110, 0);
			break;
		case BuyButton_OpenWin.BuyButtonMode.BOTH:
			Button_Copper.gameObject.SetActive(true);
			Button_Gold.gameObject.SetActive(true);
			Button_Copper.anchoredPosition = new Vector2(-170, 0);
			Button_Gold.anchoredPosition = new Vector2(0, 0);
			Button_Cancel.anchoredPosition = new Vector2(170, 0);
			break;
		}
	}

	//0代表使用銅錢，不足時要跳提示；1代表使用元寶，不足時也要跳提示！
	public void click_BuyOK ( int Copper_Gold_0_1 )
	{
		KBEngine.Avatar Hero = UI.inst.player ();
		MainSound.self.fn_PlayEffectSound ( (Copper_Gold_0_1 == 0) ? MainSound.self.Sound_Coin : MainSound.self.Sound_Gold, true );

		((RectTransform)Frame_Buy.parent).gameObject.SetActive (false);

		if (Copper_Gold_0_1 == 0) {
			if (Hero.Copper < curCopper) {
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_OPENFRAME_NoCopper"));
				return;
			}
		} else if (Copper_Gold_0_1 == 1) {
			if (Hero.Gold < curGold) {
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_NoMoney"));
				return;
			}
		}

		switch (BuyContentID) {
		case 1:	//人才
			// The 0/1 currency choice is passed unchanged to each server request.
			Hero.reqRecruitHero ( BuyItemID , Copper_Gold_0_1 );
			break;
		case 2:	//兵
			Hero.reqRecruitBarrack ( BuyItemID , Copper_Gold_0_1 );
			break;
		case 3:	//裝備
			Hero.reqRecruitEquip ( BuyItemID , Copper_Gold_0_1 );
			break;
		}
		UI_ShowMode.self.fn_CloseAllGuidePanels();
	}
	//參數為所選物件ID
	//若物件為其中一項,則依模板顯示字串,以固定物件顯示；
	public void fn_OpenUseItemEnter ( int itemID )
	{
		Text Word_Title;
		Text Word2;

		Word_Title = Frame_UseItem.FindChild("Frame/Bottom/LabBottom/Text").GetComponent<Text>();
		Word2 = Frame_UseItem.FindChild("Frame/Bottom/ContentBoard/Text_Content").GetComponent<Text>();
		// The current base hero's name fills the "xxx" slot in each prompt text.
		string Temp = JSonLoader.self.GetTableInfo( JSonLoader.self.HeroSkillList , UI.inst.player().CurHeroID_Base , "heroName" ).ToString();

		UseItemID = itemID;
		// Only items 32, 33 and 34 open the frame; any other ID just updates UseItemID.
		if (itemID == 32) {	//人参
			Word_Title.text = Localization.Get ("IDS_EQUIPTABLE_Name32");
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_USEITEM_RenShen").Replace ("xxx", Localization.Get(Temp)),string.Empty,string.Empty,string.Empty,string.Empty);
			Frame_UseItem.gameObject.SetActive (true);
		} else if (itemID == 33) {
			Word_Title.text = Localization.Get ("IDS_EQUIPTABLE_Name33");
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_USEITEM_NengLiZhiShu").Replace ("xxx", Localization.Get(Temp)),string.Empty,string.Empty,string.Empty,string.Empty);
			Frame_UseItem.gameObject.SetActive (true);
		}else if (itemID == 34) {
			Word_Title.text = Localization.Get ("IDS_EQUIPTABLE_Name34");
			UI.fn_SetExtText (Word2.transform, Localization.Get ("IDS_USEITEM_JinJiZhiShu").Replace ("xxx", Localization.Get(Temp)),string.Empty,string.Empty,string.Empty,string.Empty);
			Frame_UseItem.gameObject.SetActive (true);
		}
	}

	//使用物件鈕
	public void Click_UseItem ()
	{
		KBEngine.Avatar Hero = UI.inst.player ();

		// Sends whichever item fn_OpenUseItemEnter last stored.
		Hero.reqUseItem (UseItemID);

		Frame_UseItem.gameObject.SetActive (false);
	}

	public int fn_GetLastGold_SubPoetry ( int Gold , int poetryClass , int poetryNum )
	{
		// Class 1 takes 10 gold off per poem, class 2 takes 50 and any other class takes 100. For
		// example, 300 gold with class 2 and 4 poems gives 300 − 200 = 100.
		int Gold1Poetry = (poetryClass == 1 ? 10 : (poetryClass == 2 ? 50 : 100));	//根據文武詩來減少元寶
		int GoldLast = Gold - (poetryNum * Gold1Poetry);

		return GoldLast;
	}
}
