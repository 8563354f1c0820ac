/*
 * Feeds a scrolling list of recruited heroes that can be dismissed. The initial data is the
 * player's heroes, filtered to those with a positive recruitDate. Each visible row is filled from
 * that hero's HeroSkillList table entry. Rows are added and removed through fn_AddNewDictList and
 * fn_RemoveItem, which edit the inherited DictList; fn_SetParament reads DictList by row index.
 */
using UnityEngine;
using System.Collections.Generic;
using CopyItem;
using UnityEngine.UI;
using LitJson;




public class Dismiss_SetParament : Root_SetParament
{
    /// <summary>
    /// Assigned on each fn_Init_GetListData call so other code can reach the latest instance; it
    /// stays null until the first call.
    /// </summary>
    public static Dismiss_SetParament self;

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;

        return fn_GetDismissList();

    }

    private List<Dictionary<string, int>> fn_GetDismissList()
    {
        KBEngine.Avatar player = UI.inst.player();
        List<Dictionary<string, int>> Dismiss_HeroList = new List<Dictionary<string, int>>();
        // The new list holds the same dictionary objects as player.List_Hero, so a change to an
        // entry shows in both. A hero whose recruitDate is 0 or below is left out.
        foreach (Dictionary<string, int> HEROS_INFO in player.List_Hero)
        {
            int recruitDate = HEROS_INFO["recruitDate"];
            if (recruitDate > 0)
            {
                Dismiss_HeroList.Add(HEROS_INFO);
            }

        }
        return Dismiss_HeroList;
    }

    /// <summary>
    /// 添加武将数据列表
    /// </summary>
    /// <param name="HEROS_INFO"></param>
    public void fn_AddNewDictList(Dictionary<string, int> HEROS_INFO)
    {

        // Appends as given, with no check on recruitDate or on a HeroID that is already in the
        // list.
        DictList.Add(HEROS_INFO);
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
        // fn_GetItemRect supplies the row when the caller passes none.
        int HeroID = DictList[i]["HeroID"];

        #region 武将Text和图标
        // Children are found by position: name at 0, skill text at 1, and the icon at 2, which
        // holds the frame at 0 and the portrait at 1.
        Text HeroName = CurItem.GetChild(0).GetComponent<Text>();
        HeroName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());

        Text HeroSkillIntroduce = CurItem.GetChild(1).GetComponent<Text>();
        HeroSkillIntroduce.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "skillIntroduce").ToString());

        Image Image = CurItem.GetChild(2).GetComponent<Image>();
        Image Image_Frame = Image.transform.GetChild(0).GetComponent<Image>();
        Image Image_Choose = Image.transform.GetChild(1).GetComponent<Image>();

        int Heros_Strength = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());

        // Hero IDs start at 1, so ID 1 uses icon 0. Background colors cycle by row, e.g. row 5
        // with four colors gets color 1.
        Image_Choose.sprite = ResScript.HeroIcon[HeroID - 1];
        Image.color = ResScript.Hero_BGColor[i % ResScript.Hero_BGColor.Length];
        // The frame tier is (strength - 1) / 3, so strength 1-3 gives frame 0, 4-6 gives 1 and 7-9
        // gives 2.
        Image_Frame.sprite = ResScript.Icon_Frame[(Heros_Strength - 1) / 3];
        #endregion

        #region 离散天数
        Text HeroDismissText = CurItem.FindChild("Text_Dismiss/Text_Num").GetComponent<Text>();
        HeroDismissText.text = DictList[i]["recruitDate"].ToString();
        #endregion

        #region 参数记录
        // Records the hero ID on the row so the row can be matched to its data later.
        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;
        #endregion
    }

    public void fn_RemoveItem(int HeroID)
    {
        foreach (Dictionary<string, int> item in DictList)
        {
            if (item["HeroID"] == HeroID)
            {
                // The break is required, because continuing a foreach after Remove throws on the
                // next step. Only the first entry with this HeroID is removed, and
                // fn_CheckRemoveOneItem runs even when nothing matched.
                DictList.Remove(item);
                break;
            }
        }
        fn_CheckRemoveOneItem();
    }
}
