/*
 * Lists the player's quests, one row per entry in List_Quests, each showing a reward, progress and
 * a claim button. Awake runs the base setup, and fn_Init_GetListData records the instance in the
 * static self and returns the quest list. For each row, fn_SetParament reads questID and progress
 * from the entry and looks up the rest of the quest in the Quest table. It then picks which reward
 * to show and writes the text, slider, icon and button state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using KBEngine;

public class ZhengWu2_SetParament : CopyItem.Root_SetParament
{
    public static ZhengWu2_SetParament self;

    void Awake()
    {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;

        Avatar player = UI.inst.player();
        return player.List_Quests;
    }

    /// <summary>
    /// 重写设置值
    /// </summary>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;

        if (CurItem == null) CurItem = fn_GetItemRect(i);
        int questID = DictList[i]["questID"];
        // Table values come back as objects and are parsed through their string form, so a
        // non-integer cell makes int.Parse throw.
        int behavior = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "behavior").ToString());
        int questSchedule = DictList[i]["questSchedule"];
        int limit = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "limit").ToString());
        int equipId = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "equipId").ToString());
        string questIntroduce = jsonScript.GetTableInfo(jsonScript.Quest, questID, "questIntroduce").ToString();
        int copper = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "copper").ToString());
        int gold = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "gold").ToString());
        int copper_equip_poetry = 0; //0是铜钱  1是黄金  2是Equip  3是诗词

        // The reward falls through in order: copper if non-zero, else gold, else the equipment
        // count unless behavior is 6, else one poetry item. copper ends up holding the shown
        // amount, e.g. copper 0 and gold 5 shows 5 with the gold icon.
        if (copper == 0)
        {
            if (gold > 0)
            {
                copper = gold;
                copper_equip_poetry = 1;
            }
            else
            {
                if (behavior != 6)
                {
                    copper = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, questID, "equipNum").ToString());
                    copper_equip_poetry = 2;
                }
                else
                {
                    copper = 1;
                    copper_equip_poetry = 3;
                }
            }
        }

        Transform Text_Introduce = CurItem.FindChild("Text_Introduce");
        Image Icon_Award = CurItem.FindChild("Icon_Award").GetComponent<Image>();
        Text Text_AwardNum = CurItem.FindChild("Text_AwardNum").GetComponent<Text>();
        Text Text_CurNum = CurItem.FindChild("Text_CurNum").GetComponent<Text>();
        Text Text_Max = CurItem.FindChild("Text_Max").GetComponent<Text>();
        Slider Slider = CurItem.FindChild("Slider").GetComponent<Slider>();
        Button Button_LingQu = CurItem.FindChild("Button_LingQu").GetComponent<Button>();

        UI.fn_SetTextKey(Text_Introduce, questIntroduce);
        Text_AwardNum.text = copper.ToString();
        Text_CurNum.text = questSchedule.ToString();
        Text_Max.text = limit.ToString();
        Slider.maxValue = limit;
        Slider.value = questSchedule;

        Debug.Log("questID:" + questID + "  copper_equip_poetry:" + copper_equip_poetry + "  questSchedule:" + questSchedule);
        if (copper_equip_poetry == 0)
        {
            Icon_Award.sprite = ResScript.IconCopper;
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 46;
        }
        else if (copper_equip_poetry == 1)
        {
            Icon_Award.sprite = ResScript.IconGold;
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 46;
        }
        else if (copper_equip_poetry == 2)
        {
            // equipId counts from 1, so it is shifted down by one to index EquipIcon.
            Icon_Award.sprite = ResScript.EquipIcon[equipId - 1];
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 48;
        }
        else if (copper_equip_poetry == 3)
        {
            Icon_Award.sprite = ResScript.PoetryIcon[0];
            Icon_Award.GetComponent<RectTransform>().sizeDelta = Vector2.one * 60;
        }

        // The claim button becomes clickable, and its label switches to the receive key, only once
        // progress reaches limit; e.g. 3 of 5 stays disabled.
        Button_LingQu.interactable = questSchedule >= limit;
        Button_LingQu.transform.Find("Text").GetComponent<LocalizationText>().KeyString = questSchedule >= limit ? "IDS_GENERAL_Receive" : "IDS_GENERAL_NoReceive";

        // Stores questID on the row's Item_Parament component.
        CurItem.GetComponent<Item_Parament>().ItemID = questID;
    }

}
