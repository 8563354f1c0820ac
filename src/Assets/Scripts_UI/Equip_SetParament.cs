/*
 * Fills each row of the equipment list from the player's List_Equip entry and the HeroEquipList
 * table: name, description, icon, frame, badge, remaining days, buy or use button, and the heroes
 * wearing the item. The table's useId picks the row mode: 1 shows the strength value and a priced
 * buy button, while 0 shows the owned count and a use button. fn_UpdateItem redraws one row in
 * place by matching the ItemID stored on each row. A language change redraws every row through
 * OnLocalize.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CopyItem;
using UnityEngine.EventSystems;
using LitJson;

public class Equip_SetParament : Root_SetParament
{
    /// <summary>
    /// Assigned on each fn_Init_GetListData call; it is null before the first call.
    /// </summary>
    public static Equip_SetParament self;
    /// <summary>
    /// Background for the wearing hero whose ID equals useCurr; NameSpace2 is used for any other
    /// wearer.
    /// </summary>
    public Sprite NameSpace1;
    public Sprite NameSpace2;

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        KBEngine.Avatar player = UI.inst.player();
        self = this;
        // Returns the player's own list object rather than a filtered copy.
        return player.List_Equip;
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

        #region 训练值和数量
        int Equip_UseID = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "useId").ToString());
        // A useId other than 0 or 1 sets neither flag. In that case neither button branch below
        // runs, and both buttons keep their previous active state.
        bool Is_Use = Equip_UseID == 1;
        bool Is_UseItem = Equip_UseID == 0;
        Transform Equip_Strength = CurItem.Find("Img_Strength");
        LocalizationText Equip_StrengthText = Equip_Strength.Find("Text_Str").GetComponent<LocalizationText>();
        // The label key and the number switch together. A usable item shows its table strength,
        // e.g. 6; any other item shows the owned count from num.
        Equip_StrengthText.KeyString = Is_Use ? "IDS_ITEM_Strength" : "IDS_ITEM_Have";
        int Equip_Strength_Int = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString());
        int Equip_Num = DictList[i]["num"];
        int Equip_CurNum = Is_Use ? Equip_Strength_Int : Equip_Num;
        Text Equip_NumText = Equip_Strength.Find("Text_Num").GetComponent<Text>();
        Equip_NumText.text = Equip_CurNum.ToString();
        #endregion

        #region 购买和使用按钮
        GameObject Equip_BuyButton = CurItem.FindChild("BuyButton_Both").gameObject;
        GameObject Equip_UseButton = CurItem.FindChild("UseButton").gameObject;
        #endregion

        #region 其他装饰图片
        GameObject Equip_GuoBaoImg = CurItem.Find("Img_GuoBao").gameObject;
        int Equip_inShop = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "inShop").ToString());

        // Badge rule: inShop 2 gets the GuoBao label, and inShop 0 with strength 9 gets ZhenBao.
        // Every other item hides the badge, so a reused row does not keep an old label.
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
        Equip_DayObj.GetComponent<LocalizationText>().KeyString = "IDS_ITEM_DelayTime";

        int Equip_lastDate = DictList[i]["lastDate"];
        // A lastDate of 0 or below hides the day text entirely.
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
        if (Is_Use)
        {
            Equip_BuyButton.SetActive(true);
            Equip_UseButton.SetActive(false);
            int ImgNum = 0;
            if (Is_Use)
            {
                // The frame tier is ceil(strength / 3) - 1: strength 1-3 gives 0, 4 gives 1 and 9
                // gives 2.
                ImgNum = Mathf.CeilToInt((float)(Equip_Strength_Int / 3f)) - 1;
            }
            Equip_FrameImg.sprite = ResScript.Icon_Frame[ImgNum];

            BuyButton_OpenWin BuyBtn = Equip_BuyButton.GetComponent<BuyButton_OpenWin>();
            int copper = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "copper").ToString());
            int gold = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "gold").ToString());

            // Price mode: copper only (e.g. 100/0) gives 0, which is COPPER, and gold only (0/50)
            // gives 1, which is GOLD. Both above zero, or both zero, give 2, which sets BOTH with
            // the gold amount.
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
        }
        else if (Is_UseItem)
        {
            Equip_BuyButton.SetActive(false);
            Equip_UseButton.SetActive(true);
        }
        #endregion

        #region 董卓限购和已装备
        // The buy limit text is hidden for every row of this list.
        CurItem.Find("Text_BuyLimit").gameObject.SetActive(false);

        // Shows or hides the panel of heroes wearing this item.
        fn_SetUsedHero_Equip(i, CurItem);
        #endregion

        #region 设置按钮交互
        // A use button whose count is zero stays visible but cannot be pressed.
        Equip_UseButton.GetComponent<Button>().interactable = Equip_Num > 0;
        #endregion
        #region 参数记录
        // Both values are stored on the row; fn_UpdateItem later matches rows on ItemID.
        CurItem.GetComponent<Item_Parament>().isUseItem = Is_UseItem;
        CurItem.GetComponent<Item_Parament>().ItemID = EquipID;
        #endregion
    }

    /// <summary>
    /// 装备中者已装备设置
    /// </summary>
    /// <param name="i"></param>
    /// <param name="CurItem"></param>
    private void fn_SetUsedHero_Equip(int i, RectTransform CurItem)
    {
        Transform UseHero = CurItem.Find("Equip_UseHero");

        // A slot counts as worn when its ID is above 0. If neither slot is worn, the whole panel
        // is hidden and its names are left as they were.
        int heroId1 = DictList[i]["useRec1"];   //使用的第一个武将ID
        int heroId2 = DictList[i]["useRec2"];   //使用的第二个武将ID
        bool isWear = heroId1 > 0 || heroId2 > 0;

        UseHero.gameObject.SetActive(isWear);
        if (isWear)
        {
            Transform Hero1 = UseHero.Find("Image_Hero1");
            Transform Hero2 = UseHero.Find("Image_Hero2");
            Text nameText1 = Hero1.GetChild(0).GetComponent<Text>();
            Text nameText2 = Hero2.GetChild(0).GetComponent<Text>();

            int curHeroId = DictList[i]["useCurr"];   //当前选中的武将ID
            // Each slot is filled or cleared on its own, so the second wearer can show while the
            // first slot is empty. The wearer whose ID equals useCurr gets NameSpace1.
            if (heroId2 > 0)
            {
                nameText2.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, heroId2, "heroName").ToString());
                Hero2.GetComponent<Image>().enabled = true;
                Hero2.GetComponent<Image>().sprite = curHeroId == heroId2 ? NameSpace1 : NameSpace2;
            }
            else
            {
                nameText2.text = string.Empty;
                Hero2.GetComponent<Image>().enabled = false;
            }

            if (heroId1 > 0)
            {
                nameText1.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, heroId1, "heroName").ToString());
                Hero1.GetComponent<Image>().enabled = true;
                Hero1.GetComponent<Image>().sprite = curHeroId == heroId1 ? NameSpace1 : NameSpace2;
            }
            else
            {
                nameText1.text = string.Empty;
                Hero1.GetComponent<Image>().enabled = false;
            }
        }

    }

    public void fn_UpdateItem(int itemID)
    {
        KBEngine.Avatar player = UI.inst.player();
        // Only the first row carrying this ID is redrawn, and nothing changes if no row has it.
        // The data index comes from the player's list rather than from the row's position.
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.GetComponent<Item_Parament>().ItemID == itemID)
            {
                fn_SetParament(player.fn_GetListPosID_Equip(itemID), item);
                break;

            }
        }
    }

    /// <summary>
    /// 刷新显示
    /// </summary>
    public override void fn_RefurbishShow()
    {
        // Relies on HeroConfig.self having been assigned before this runs.
        HeroConfig.self.fn_UpdateUIDragOn_Equip();//刷新背包中装备数据
    }

    #region 语言支持
    public void OnLocalize()
    {
        fn_RefurbishItems();
    }

    // Localize the component on enable
    protected void OnEnable()
    {
        // Subscribing and then refreshing at once redraws all rows on each enable. OnDisable
        // removes the handler, so repeated enables do not stack duplicate handlers.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    // Remove the callback, when the object is no longer active.
    protected void OnDisable()
    {
        // The null check skips removal when no handler is registered at all.
        if (LocalizationManager.OnLocalize != null) LocalizationManager.OnLocalize -= OnLocalize;
    }
    #endregion
}
