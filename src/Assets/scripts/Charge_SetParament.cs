/*
 * Fills the charge tab of the shop with one row per entry of the loaded charge table. The list
 * data keeps only each entry's id, and each row looks up its localized name, description and gold
 * cost in jsonScript.ChargeList by that id when it is drawn. fn_UpdateItem redraws a single row in
 * place, and while the component is enabled a language change redraws all rows.
 */
using UnityEngine;
using UnityEngine.UI;

//    For 道具商場
public class Charge_SetParament : CopyItem.Root_SetParament {
    public static Charge_SetParament self;
	// Use this for initialization
	void Awake () {
		fn_SetInitParament();
        Icon_Drag[] Drags = Scrooll_ItemParent.GetComponentsInChildren<Icon_Drag>();
        foreach (Icon_Drag drag in Drags) {
            drag.enabled = false;
        }
    }
	
	/// <summary>
	/// Also publishes this instance as self. Builds one dictionary per ChargeList entry holding
	/// only the key "id"; an empty ChargeList gives an empty list.
	/// </summary>
	public override System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>> fn_Init_GetListData(){
        self = this;
		System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>> List_Charge = new System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>>();
		
		for(int i=0;i<JSonLoader.self.ChargeList.Count;i++){
			LitJson.JsonData Charge = JSonLoader.self.ChargeList[i];
            System.Collections.Generic.Dictionary<string, int> ArrayNew = new System.Collections.Generic.Dictionary<string, int>();
            ArrayNew.Add("id", int.Parse(Charge["id"].ToString()));
            List_Charge.Add(ArrayNew);
		}
		return List_Charge;
	}
	
	public override void fn_SetParament(int i, RectTransform CurItem = null){
		// Indices before CurStartPos are not drawn.
		if(i < CurStartPos){
			return;
		}
		KBEngine.Avatar mainPlayer = UI.inst.player();
		if(CurItem == null){
            CurItem = fn_GetItemRect(i);
		}
		int ChargeID = DictList[i]["id"];
		Text Text_Name = CurItem.Find("Text_Name").GetComponent<Text>();
		Text_Name.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.ChargeList, ChargeID, "className").ToString());
		Text Text_Introduce = CurItem.Find("Text_Introduce").GetComponent<Text>();
		Text_Introduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.ChargeList, ChargeID, "content").ToString());
        int CostRMB = int.Parse(jsonScript.GetTableInfo(jsonScript.ChargeList, ChargeID, "rmb").ToString());
		int CostGold = int.Parse(jsonScript.GetTableInfo(jsonScript.ChargeList, ChargeID, "gold").ToString());
		string CostCopper = jsonScript.GetTableInfo(jsonScript.ChargeList, ChargeID, "copper").ToString();
		if(CostCopper == "0"){
			CostCopper = string.Empty;
		}
        GameObject BuyButton_Both = CurItem.FindChild("BuyButton_Both").gameObject;
        GameObject ButtonUse = CurItem.FindChild("UseButton").gameObject;
        BuyButton_Both.SetActive(true);
        ButtonUse.SetActive(false);
        CurItem.Find("Img_GuoBao").gameObject.SetActive(false);
        Transform EquipGrid = CurItem.Find("Equip");
		Image ImageIcon = EquipGrid.Find("Sprite_Icon").GetComponent<Image>();
		Image ImageFrame = EquipGrid.Find("Sprite_Frame").GetComponent<Image>();
		// The icon is a fixed EquipIcon slot and the first frame, the same for every charge entry.
		ImageIcon.sprite = ResScript.EquipIcon[35];
		ImageFrame.sprite = ResScript.Icon_Frame[0];
		
		CurItem.Find("Img_Strength").gameObject.SetActive(false);
		CurItem.Find("Text_DayStr").gameObject.SetActive(false);
		
		BuyButton_OpenWin Buy_OpenWin = BuyButton_Both.GetComponent<BuyButton_OpenWin>();

		// Example: with 500 gold and a cost of 300 the button gets TRANSLATE with 0; with 200 gold
		// it gets GRAY carrying the cost 300.
		if((mainPlayer.Gold >= CostGold)){
			Buy_OpenWin.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.TRANSLATE, 0);
		} else{
			Buy_OpenWin.fn_SetBuyButtonMode(
				BuyButton_OpenWin.BuyButtonMode.GRAY, CostGold);
		}

		CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);
		CurItem.Find("Equip_UseHero").gameObject.SetActive(false);
		// Tags the row with its id so fn_UpdateItem can find it later.
		CurItem.GetComponent<Item_Parament>().ItemID = ChargeID;
	}
	
	/// <summary>
	/// Finds the first shown row tagged with itemID and redraws it at the list position the player
	/// reports for that id; if no row matches, nothing changes.
	/// </summary>
	public void fn_UpdateItem(int itemID){
		KBEngine.Avatar mainPlayer = UI.inst.player();
		foreach(RectTransform child in Scrooll_ItemParent){
			if(child.GetComponent<Item_Parament>().ItemID == itemID){
				fn_SetParament(mainPlayer.fn_GetListPosID_Charge(itemID), child);
				break;
			}
		}
	}

	//---后台语言文字更换刷新
	public void OnLocalize()
	{
        fn_RefurbishItems();
	}
	
	// Register as an observer 注册语种更改观察
	protected void OnEnable ()
	{ 
		LocalizationManager.OnLocalize += OnLocalize;
		// Refreshes at once so rows built while disabled show the current language.
		OnLocalize();
	}
	
	// Remove change listener 移除
	protected void OnDisable ()
	{ 
		if (LocalizationManager.OnLocalize != null)
			LocalizationManager.OnLocalize -= OnLocalize; 
	}
}
