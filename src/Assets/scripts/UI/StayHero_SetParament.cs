/*
 * Fills a list from the player's List_Hero_Still. Each row shows a hero's name, skill text, icon,
 * a day count, strength, type and poetry count, plus a gold price on its buy button.
 * fn_SetParament renders one row by index. fn_UpdateItem re-renders the row holding a given hero.
 * Rows are redrawn when the component is enabled and whenever the localization changes.
 */
using UnityEngine;

using System.Collections.Generic;
using KBEngine;
using UnityEngine.UI;

public class StayHero_SetParament : CopyItem.Root_SetParament
{
    /// <summary>
    /// Assigned in fn_Init_GetListData; null until that runs.
    /// </summary>
    public static StayHero_SetParament self;

    void Start()
    {

    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        Avatar player = UI.inst.player();
        return player.List_Hero_Still;
    }


    /// <summary>
    /// Indices before CurStartPos are not rendered.
    /// </summary>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }
        Avatar player = UI.inst.player();

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        // A null row entry is logged with its index, and the row is left as it was.
        if (DictList[i] == null)
        {
            Debug.Log("空：" + i);
            return;
        }
        int HeroID = DictList[i]["HeroID"];


        Text TextName = CurItem.Find("Text_Name").GetComponent<Text>();
        TextName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());

        Text TextIntroduce = CurItem.Find("Text_Introduce").GetComponent<Text>();
        TextIntroduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "skillIntroduce").ToString());

        Image ImgIcon = CurItem.Find("Sprite_BG/Sprite_Icon").GetComponent<Image>();
        ImgIcon.sprite = ResScript.HeroIcon[HeroID - 1];

        Text Text_DayStr = CurItem.Find("Text_DayStr").GetComponent<Text>();
        Text_DayStr.gameObject.SetActive(true);
        // Shown as a plain number next to the day label.
        int lastDate = DictList[i]["lastDate"];
        Text Text_date = Text_DayStr.transform.GetChild(0).GetComponent<Text>();
        Text_date.text = lastDate.ToString();

        Image ImgStrengthBott = CurItem.Find("Img_Strength").GetComponent<Image>();
        Text TextStr = ImgStrengthBott.transform.Find("Text_Str").GetComponent<Text>();
        Text TextNum = ImgStrengthBott.transform.Find("Text_Num").GetComponent<Text>();
        int StrIndex = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());
        TextStr.text = Localization.Get("IDS_ITEM_Strength");
        TextNum.text = StrIndex.ToString();


        Image ImgHeroType = CurItem.FindChild("Icon_HeroType").GetComponent<Image>();
        int Herotype = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroType").ToString());
        ImgHeroType.sprite = ResScript.HeroType[Herotype - 1];

        BuyButton_OpenWin CompoundButton = CurItem.Find("BuyButton_Both").GetComponent<BuyButton_OpenWin>();

        int lastGold = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "gold").ToString());
        int poetryMax = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "poetryMax").ToString());
        int poetryClass = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "poetryClass").ToString());       

        int Heropoem_Num = 0;
        // Counts the player's poetry items that match the hero's type and poetry class; 0 when
        // there is no matching item.
        Dictionary<string, int> dict = player.fn_FindPoetryItem(Herotype, poetryClass);
        if (dict != null)
        {
            Heropoem_Num = dict["num"];
        }

        Text Text_HeroNum = CurItem.Find("Text_Poetry").GetComponent<Text>();
        Text_HeroNum.text = UI_ShowMode.self.fn_GetPoetryTypeKeyName(Herotype, poetryClass);


        Text Text_PoemNum = Text_HeroNum.transform.Find("Text_Num").GetComponent<Text>();
        // Shows the raw count, so it can exceed the maximum, for example "(7 / 5)".
        Text_PoemNum.text = "("+Heropoem_Num+" / "+ poetryMax+")";
        

        // Clamped only for the price: with 7 owned and a maximum of 5, the price is computed from
        // 5.
        if (Heropoem_Num > poetryMax)
        {
            Heropoem_Num = poetryMax;
        }
        int needPoem_Num = BuyManager.self.fn_GetLastGold_SubPoetry(lastGold, poetryClass, Heropoem_Num);


        CompoundButton.fn_SetBuyButtonMode(BuyButton_OpenWin.BuyButtonMode.GOLD, needPoem_Num);
      
        // The stored hero ID is how fn_UpdateItem later finds this row.
        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;


    }

    /// <summary>
    /// Matches rows on the hero ID stored by fn_SetParament and re-renders the first match at that
    /// hero's list position.
    /// </summary>
    public void fn_UpdateItem(int EquipID)
    {
        Avatar player = UI.inst.player();

        foreach (RectTransform ItemRect in Scrooll_ItemParent)
        {
            if (ItemRect.GetComponent<Item_Parament>().ItemID == EquipID)
            {
                fn_SetParament(player.fn_GetListPosID_HeroStill(EquipID), ItemRect);
                break;

            }

        }

    }



    public void OnLocalize()
    {
        fn_RefurbishItems();
    }


    protected void OnEnable()
    {
        LocalizationManager.OnLocalize += OnLocalize;

        // Calling OnLocalize here redraws all rows as soon as the component is enabled.
        OnLocalize();
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }



}
