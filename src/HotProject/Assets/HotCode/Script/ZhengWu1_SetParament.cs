/*
 * Lists the player's List_LingShang entries. Awake runs the base setup, fn_Init_GetListData
 * records the static self and returns that list, and fn_SetParament draws entry i with its salary,
 * text and id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;

public class ZhengWu1_SetParament : CopyItem.Root_SetParament
{
    public static ZhengWu1_SetParament self;

    void Awake()
    {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        Avatar player = UI.inst.player();
        return player.List_LingShang;
    }

    /// <summary>
    /// 重写设置值
    /// </summary>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;

        if (CurItem == null) CurItem = fn_GetItemRect(i);
        Text Text_AwardNum = CurItem.FindChild("Text_AwardNum").GetComponent<Text>();
        Text_AwardNum.text = DictList[i]["Salary"].ToString();

        Transform Text_Introduce = CurItem.FindChild("Text_Introduce");
        int ItemID = DictList[i]["ItemID"];
        // ItemID 1 picks the salary text key, 2 the novice text key, and any other id the literal
        // key "??".
        UI.fn_SetTextKey(Text_Introduce, ItemID == 1 ? "IDS_QUEST_SalaryIntroduce" : ItemID == 2 ? "IDS_QUEST_NoviceIntroduce" : "??");

        CurItem.GetComponent<Item_Parament>().ItemID = ItemID;
    }

}
