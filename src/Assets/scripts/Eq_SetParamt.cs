/*
 * Fills the equipment tab of the shop from the player's shop list, whose entries carry id,
 * strength, num, lastDate, copper and gold. Each row mixes those values with fields read from
 * jsonScript.HeroEquipList by id: name, introduction, useId, inShop and className. useId chooses
 * whether strength or an owned count is shown, the frame level and the day or buy limit badge,
 * while copper and gold choose the buy button mode. fn_UpdateItem redraws one row, and a language
 * change redraws all rows.
 */
using UnityEngine;
using UnityEngine.UI;

//    For 道具商場
public class Eq_SetParament : CopyItem.Root_SetParament {
    public static Eq_SetParament self;

	/// <summary>
	/// Turns off dragging on every item icon under the list parent.
	/// </summary>
	void Awake () {
        Icon_Drag[] Drags = Scrooll_ItemParent.GetComponentsInChildren<Icon_Drag>();
        foreach (Icon_Drag drag in Drags) {
            drag.enabled = false;
        }
    }
	
	/// <summary>
	/// Has the player refresh its shop list before returning it; rows index List_Shop by i.
	/// </summary>
	public override System.Collections.Generic.List<System.Collections.Generic.Dictionary<string, int>> fn_Init_GetListData(){
        KBEngine.Avatar mainPlayer = UI.inst.player();
        Debug.Log("------获取商店装备信息------  Country:" + mainPlayer.Country);
        self = this;
        mainPlayer.fn_onShopList();
        return mainPlayer.List_Shop;
	}
	
	public override void fn_SetParament(int i, RectTransform CurItem = null){
		if(i < CurStartPos){
			return;
		}

		KBEngine.Avatar mainPlayer = UI.inst.player();
		if(CurItem == null){
            CurItem = fn_GetItemRect(i);
		}
		int EquipID = DictList[i]["id"];
        Text Text_ItemName = CurItem.GetChild(0).GetComponent<Text>();
		Text_ItemName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());
        GameObject Img_GuoBao = CurItem.Find("Img_GuoBao").gameObject;
		int inShop = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "inShop").ToString());
        // inShop 2 shows this badge and the buy limit label, and its buy button is grayed unless
        // Official is above 1.
        Img_GuoBao.SetActive(inShop == 2);
        Img_GuoBao.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_ITEM_GuoBao");
        Text Text_Introduce = CurItem.Find("Text_Introduce").GetComponent<Text>();
		Text_Introduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipIntroduce").ToString());
        Transform EquipGrid = CurItem.Find("Equip");
		Image ImageIcon = EquipGrid.Find("Sprite_Icon").GetComponent<Image>();
		Image ImageFrame = EquipGrid.Find("Sprite_Frame").GetComponent<Image>();
		// The icon index is the id minus one, so id 7 uses EquipIcon[6].
		ImageIcon.sprite = ResScript.EquipIcon[EquipID-1];
		
		int UseId = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString());
		Transform Img_StrImg = CurItem.Find("Img_Strength");
        LocalizationText TargetText = Img_StrImg.Find("Text_Str").GetComponent<LocalizationText>();
        Text TargetNumText = Img_StrImg.Find("Text_Num").GetComponent<Text>();
		int strength = DictList[i]["strength"];
		// useId 1 shows strength, 0 and 2 show the owned count, 3 blanks both labels; any other
		// value leaves the labels as they were.
		if(UseId == 1){
            TargetText.KeyString = "IDS_ITEM_Strength";
			TargetNumText.text = strength.ToString();
        } else if (UseId == 0 || UseId == 2) {
            TargetText.KeyString = "IDS_ITEM_Have";
			int num = DictList[i]["num"];
			TargetNumText.text = num.ToString();
        } else if (UseId == 3) {
            TargetText.text = string.Empty;
            TargetNumText.text = string.Empty;
        }
        //-----Equip Frame
        int FrameLevel = 0;
		if(UseId == 1){
			// Every three strength points raise the frame one step: strength 1 to 3 gives 0, 5
			// gives ceil(5/3)-1 = 1, 9 gives 2.
			FrameLevel = Mathf.CeilToInt(strength/3f)-1;
		}
		ImageFrame.sprite = ResScript.Icon_Frame[FrameLevel];
		//------DayStr Could Use Days
		string TypeName = jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "className").ToString();
		GameObject Text_DayStr = CurItem.Find("Text_DayStr").gameObject;
        Text DayStrText = Text_DayStr.transform.GetChild(0).GetComponent<Text>();
		int LastDate = DictList[i]["lastDate"];
		// A positive lastDate on a useId 1 item shows remaining days; the two listed className
		// values with useId 0 show the player's matching buy limit instead; everything else hides
		// the badge.
		if(UseId == 1 && LastDate > 0){
            Text_DayStr.SetActive(true);
            DayStrText.text = LastDate.ToString();
		} else if(UseId == 0 && (TypeName == "NengLiZhiShu" || TypeName == "JinJiZhiShu")){
            Text_DayStr.SetActive(true);
			Text_DayStr.GetComponent<LocalizationText>().KeyString = "IDS_ITEM_BuyLimit";
			if(TypeName == "NengLiZhiShu"){
                DayStrText.text = mainPlayer.Shop_AblityBookLimit.ToString();
			} else if(TypeName == "JinJiZhiShu"){
                DayStrText.text = mainPlayer.Shop_LevelBookLimit.ToString();
			}
		} else{
            Text_DayStr.SetActive(false);
		}
		//------BuyButton
        GameObject BuyButton_Both = CurItem.FindChild("BuyButton_Both").gameObject;
        GameObject ButtonUse = CurItem.FindChild("UseButton").gameObject;
        BuyButton_Both.SetActive(true);
        ButtonUse.SetActive(false);
        BuyButton_OpenWin Buy_OpenWin = BuyButton_Both.GetComponent<BuyButton_OpenWin>();
        //-----Copper  GoldBuy
        int EquipCopper = DictList[i]["copper"];
        int EquipGold = DictList[i]["gold"];
        // 0 means copper only, 1 gold only, 3 both zero, and 2 any other mix; copper 0 and gold 50
        // gives 1 and a GOLD button for 50.
        int CostType = EquipCopper > 0 && EquipGold == 0 ? 0 : EquipCopper == 0 && EquipGold > 0 ? 1 : (EquipCopper == 0 && EquipGold == 0 ? 3 : 2);
        int MyOfficial = mainPlayer.Official;
        // Items with inShop other than 2 always take the price mode; inShop 2 items need Official
        // above 1, else the button is GRAY with the gold price.
        if (inShop != 2|| (inShop == 2 && MyOfficial > 1)) {
            if (CostType == 0) {
                Buy_OpenWin.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, EquipCopper);
            }
            else if (CostType == 1) {
                Buy_OpenWin.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, EquipGold);
            }
            else if (CostType == 3) {
                Buy_OpenWin.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.TRANSLATE, 0);
            }
            else {
                Buy_OpenWin.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, EquipGold);
            }
		} else{
			Buy_OpenWin.fn_SetBuyButtonMode(
			BuyButton_OpenWin.BuyButtonMode.GRAY, EquipGold);
		}
        CurItem.Find("Text_BuyLimit").gameObject.SetActive(inShop == 2);
        CurItem.Find("Equip_UseHero").gameObject.SetActive(false);
		CurItem.GetComponent<Item_Parament>().ItemID = EquipID;
	}
	
	/// <summary>
	/// Finds the first shown row tagged with itemID and redraws it at the shop list position the
	/// player reports; no match changes nothing.
	/// </summary>
	public void fn_UpdateItem(int itemID){
		KBEngine.Avatar mainPlayer = UI.inst.player();
		foreach(RectTransform child in Scrooll_ItemParent){
			if(child.GetComponent<Item_Parament>().ItemID == itemID){
				fn_SetParament(mainPlayer.fn_GetListPosID_Shop(itemID), child);
				break;
			}
		}
	}

    //---后台语言文字更换刷新
    public void OnLocalize() {
        fn_RefurbishItems();
    }

    // Register as an observer 注册语种更改观察
    protected void OnEnable() {
        LocalizationManager.OnLocalize += OnLocalize;
        // Refreshes at once so rows show the current language.
        OnLocalize();
    }

    // Remove change listener 移除
    protected void OnDisable() {
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }
}
