/*
 * Fills each row of the equipment list built from the player's List_Equip_Still, using the same
 * HeroEquipList fields as Equip_SetParament. Here the use button, buy limit and wearing-hero panel
 * are hidden on every row, while the buy button is set to a price mode. Strength and a raised
 * frame tier appear only for items whose useId reads "1". fn_UpdateItem redraws one row in place
 * by its stored ItemID, and a language change redraws all rows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using CopyItem;
using LitJson;

public class StayEquip_SetParament : Root_SetParament {

    /// <summary>
    /// Assigned on each fn_Init_GetListData call; it is null before the first call.
    /// </summary>
    public static StayEquip_SetParament self;

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        KBEngine.Avatar player = UI.inst.player();

        // Returns the player's own list object rather than a copy.
        return player.List_Equip_Still;

    }

    /// <summary>
    /// 参数设置
    /// </summary>
    /// <param name="i">数据列表下标</param>
    /// <param name="CurItem">刷新项</param>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indices below CurStartPos return early and leave the row untouched.
        if (i < CurStartPos)
        {
            return;
        }
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
        int EquipID = DictList[i]["equipID"];

        #region 装备名
        Text Equip_Name = CurItem.Find("Text_Name").GetComponent<Text>();
        Equip_Name.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString());
        #endregion

        #region 装备简介
        Text Equip_Introduce = CurItem.Find("Text_Introduce").GetComponent<Text>();
        Equip_Introduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipIntroduce").ToString());
        #endregion

        #region 装备外框和图标
        Transform Equip_Parament = CurItem.Find("Equip");
        Image Equip_EquipImg = Equip_Parament.Find("Sprite_Icon").GetComponent<Image>();
        Image Equip_FrameImg = Equip_Parament.Find("Sprite_Frame").GetComponent<Image>();
        // Equipment IDs start at 1, so ID 1 uses icon 0.
        Equip_EquipImg.sprite = ResScript.EquipIcon[EquipID - 1];
        #endregion

        #region 训练值
        // The value is compared as text, so only a table value of exactly "1" counts. A useId of 0
        // and any other value are treated alike.
        bool Is_Use = jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString() == "1";
        int Equip_Strength_Int = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString());

        Transform Equip_Strength = CurItem.Find("Img_Strength");

        // Stays 0 for items that are not usable, so they always get the lowest frame. Otherwise it
        // is ceil(strength / 3) - 1, e.g. strength 5 gives 1.
        int ImgNum = 0;

        if (Is_Use)
        {
            Equip_Strength.gameObject.SetActive(true);
            // The label is set straight from Localization.Get, not through a LocalizationText key.
            Equip_Strength.Find("Text_Str").GetComponent<Text>().text = Localization.Get("IDS_ITEM_Strength");
            Equip_Strength.Find("Text_Num").GetComponent<Text>().text = Equip_Strength_Int.ToString();
            ImgNum = Mathf.CeilToInt((float)(Equip_Strength_Int / 3f)) - 1;
        }
        else
        {
            Equip_Strength.gameObject.SetActive(false);
        }
        Equip_FrameImg.sprite = ResScript.Icon_Frame[ImgNum];
        #endregion

        #region 其他装饰图片
        GameObject Equip_GuoBaoImg = CurItem.Find("Img_GuoBao").gameObject;
        int Equip_inShop = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "inShop").ToString());

        // Same badge rule as the equipment list: inShop 2 gets GuoBao, inShop 0 with strength 9
        // gets ZhenBao, and any other item hides the badge.
        if (Equip_inShop == 2)    //国宝
        {
            Equip_GuoBaoImg.SetActive(true);
            Equip_GuoBaoImg.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_ITEM_GuoBao");
        }
        else if (Equip_inShop == 0 && Equip_Strength_Int == 9)   //珍宝
        {
            Equip_GuoBaoImg.SetActive(true);
            Equip_GuoBaoImg.transform.GetChild(0).GetComponent<Text>().text = Localization.Get("IDS_ITEM_ZhenBao");
        }
        else
        {
            Equip_GuoBaoImg.SetActive(false);
        }
        #endregion

        #region 天数
        GameObject Equip_DayObj = CurItem.Find("Text_DayStr").gameObject;
        // Uses the stay-days key. A lastDate of 0 or below hides the day text.
        Equip_DayObj.GetComponent<LocalizationText>().KeyString = "IDS_ITEM_StayDays";

        int Equip_lastDate = DictList[i]["lastDate"];
        if (Equip_lastDate > 0)
        {
            Equip_DayObj.SetActive(true);
            Text Equip_DayText = Equip_DayObj.transform.GetChild(0).GetComponent<Text>();
            Equip_DayText.text = Equip_lastDate.ToString();
        }
        else
        {
            Equip_DayObj.SetActive(false);
        }
        #endregion

        #region 按钮显示方式
        GameObject Equip_UseButton = CurItem.FindChild("UseButton").gameObject;
        // The use button is hidden for every row. The buy button's active state is not changed
        // here; only its price mode is set.
        Equip_UseButton.SetActive(false);
        GameObject Equip_BuyButton = CurItem.FindChild("BuyButton_Both").gameObject;

        BuyButton_OpenWin BuyBtn = Equip_BuyButton.GetComponent<BuyButton_OpenWin>();
        int copper = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "copper").ToString());
        int gold = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "gold").ToString());

        // Copper only gives COPPER and gold only gives GOLD. Both above zero, or both zero, give
        // BOTH with the gold amount.
        int Value = copper > 0 && gold == 0 ? 0 : (copper == 0 && gold > 0 ? 1 : 2);
        if (Value == 0)
        {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.COPPER, copper);
        }
        else if (Value == 1)
        {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, gold);
        }
        else if (Value == 2)
        {
            BuyBtn.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.BOTH, gold);
        }
        #endregion

        #region 董卓限购和已装备
        // The buy limit and wearing-hero panel are hidden for every row in this list.
        CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);

        CurItem.Find("Equip_UseHero").gameObject.SetActive(false);
        #endregion

        #region 参数记录
        // Only ItemID is recorded; isUseItem is not set for these rows.
        CurItem.GetComponent<Item_Parament>().ItemID = EquipID;
        #endregion
    }

    public void fn_UpdateItem(int itemID)
    {
        KBEngine.Avatar player = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            // Matches the first row with this ID and redraws it at the index returned by
            // fn_GetListPosID_EquipStill. Nothing happens if no row matches.
            if (item.GetComponent<Item_Parament>().ItemID == itemID)
            {
                fn_SetParament(player.fn_GetListPosID_EquipStill(itemID), item);
                break;

            }
        }
    }

    #region 语言支持
    public void OnLocalize()
    {
        fn_RefurbishItems();
    }

    // Localize the component on enable
    protected void OnEnable()
    {
        // Subscribes and then refreshes at once. OnDisable removes the handler, so handlers do not
        // pile up across enables.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    // Remove the callback, when the object is no longer active.
    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null) LocalizationManager.OnLocalize -= OnLocalize;
    }
    #endregion
}
