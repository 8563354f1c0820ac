/*
 * Shows queued match-reward popups one at a time. Start waits two seconds and then opens the first
 * reward. Each open takes the head entry of the player's MatchAwards list and fills either the
 * copper frame or the item frame from that int array. The isOpen flag lets only one popup show at
 * a time. Closing the popup clears the flag and immediately opens the next queued reward, so the
 * queue drains one click at a time.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class AwardShow : MonoBehaviour
{
    public static AwardShow self;

    public Transform Black_MatchAward_Copper;//奖励铜币
    public Transform Black_MatchAward_Item;//奖励道具
    Transform CurFrame;
    bool isOpen;

    IEnumerator Start()
    {
        self = this;
        yield return new WaitForSeconds(2);
        fn_CheckOpenFrame();
    }

    /// <summary>
    /// 打开并检测奖励弹窗
    /// </summary>
    public void fn_CheckOpenFrame()
    {
        var player = UI.inst.player();
        // Nothing happens when the queue is empty or a popup is already showing; the award stays
        // queued until Click_CloseAndCheckNextAward clears isOpen.
        if (player.MatchAwards.Count == 0 || isOpen)
        {
            return;
        }
        isOpen = true;
        //播放声音
        if ((MainSound.self && LevelUpQuestTips.self))
        {
            // The sound only plays when both singletons exist, so a missing sound object does not
            // stop the popup.
            MainSound.self.fn_PlayEffectSound(LevelUpQuestTips.self.Sound_LevelUp, true);
        }
        int[] pushAward = player.MatchAwards[0];
        // The entry is removed before it is shown, so each award is displayed once; int[] uses
        // reference equality, so this removes exactly the head entry just read.
        player.MatchAwards.Remove(pushAward);   
        //奖励类型  奖励数量  获得道具  道具类型  可能要用的ID  铜币、道具、卡片  排名
        int awardType = pushAward[0];       // 奖励类型
        int awardCount = pushAward[1];      // 奖励数量
        Debug.Log("fn_CheckOpenFrame  AwardsCount：" + player.MatchAwards.Count + "  isOpen:" + isOpen + "  matchMode:" + awardType);
        // Array layout as used below: [0] award type, [1] count, [2] item type, [3] item id, [4]
        // poetry type, [5] title id. The copper branch reads only [0] and [1].
        if (awardType == 2)
        {
            //铜钱
            Black_MatchAward_Copper.gameObject.SetActive(true);
            CurFrame = Black_MatchAward_Copper;
                    // The copper text takes no substitutions, so all four extra arguments are
                    // empty.
                    UI.fn_SetExtText(Black_MatchAward_Copper.FindChild("Frame/Bottom/ContentBoard/Text_Content"),
                        Localization.Get("IDS_MATCH_AwardCopperContent"),string.Empty,string.Empty,string.Empty,string.Empty);
            Text cpptext = Black_MatchAward_Copper.FindChild("Frame/Text_Copper").GetComponent<Text>();
            cpptext.text = awardCount.ToString();
        }
        else
        {
            //道具
            int itemType = pushAward[2];
            Black_MatchAward_Item.gameObject.SetActive(true);
            CurFrame = Black_MatchAward_Item;
            Transform textConten = Black_MatchAward_Item.FindChild("Frame/Bottom/ContentBoard/Text_Content");
            // Type 3 uses the fixed five-win text. Any other non-copper type is a ranking reward,
            // where 0 picks the weekly name and every other value picks the monthly name.
            if (awardType == 3)
            {
                //5连胜
                UI.fn_SetExtText(textConten, Localization.Get("IDS_MATCH_Award5WinContent"), string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                //常规排名    
                var tID = pushAward[5];
                var titleName = "IDS_MATCH_AWARD_Title" + tID;
                var awardName = awardType == 0? "IDS_MATCH_WeekName" : "IDS_MATCH_MouthName";
                // "xxx" becomes the week or month name and "yyy" the title string; for example
                // pushAward[5] = 4 looks up "IDS_MATCH_AWARD_Title4".
                UI.fn_SetExtText( textConten, Localization.Get( "IDS_MATCH_AwardItemContent" ).Replace( "xxx", Localization.Get( awardName ) )
                                                                .Replace("yyy", Localization.Get( titleName ) ), string.Empty, string.Empty, string.Empty, string.Empty );
            }
            RectTransform rectIcon = Black_MatchAward_Item.FindChild("Frame/ImageIcon").GetComponent<RectTransform>();
            Image imgIcon = rectIcon.GetComponent<Image>();
            Text nameText = rectIcon.Find("Text_Name").GetComponent<Text>();
            rectIcon.gameObject.SetActive(true);
            string itemName = string.Empty;
            int eId = pushAward[3];
            // For an item type not handled below, the icon is still shown and itemName stays
            // empty, so the label reads only " X count".
            if (itemType == 1)
            {
                //获得金币
                rectIcon.GetComponent<Image>().sprite = GeneralResources.self.IconGold;
                rectIcon.sizeDelta = new Vector2(46,46); 
                itemName = Localization.Get("IDS_RESNAME_Gold");
            }
            else if (itemType == 5)
            {
                Debug.Log("awardTypeID:" + itemType);
                //获得铜钱
                rectIcon.GetComponent<Image>().sprite = GeneralResources.self.IconCopper;
                rectIcon.sizeDelta = new Vector2(46, 46);
                itemName = Localization.Get("IDS_MATCH_AwardCopper");

            }
            else if (itemType == 2 || itemType == 3)
            {
                Debug.Log("awardTypeID:" + itemType);
                //获得装备 & 气息
                rectIcon.GetComponent<Image>().sprite = GeneralResources.self.EquipIcon[eId - 1];
                itemName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, eId, "equipName").ToString());
                rectIcon.sizeDelta = new Vector2(120, 120);
            }
            else if (itemType == 4)
            {
                //获得诗词
                int pType = pushAward[4];
                // Poetry icons are indexed by poetry type minus one, while the name is built from
                // both the item id and the poetry type.
                rectIcon.GetComponent<Image>().sprite = GeneralResources.self.PoetryIcon[pType - 1];
                rectIcon.sizeDelta = new Vector2(120, 120);
                itemName = UI_ShowMode.self.fn_GetPoetryTypeKeyName(eId, pType);
            }
            Debug.Log("奖励：" + itemName + " X " + awardCount);
            // Example: {0, 3, 4, 7, 2, 5} is a weekly rank reward that shows PoetryIcon[1] at
            // 120x120 and the label "<name> X 3".
            nameText.text = itemName + " X " + awardCount;
        }
    }
    /// <summary>
    /// isOpen must be cleared before the call below, or fn_CheckOpenFrame would return at once and
    /// the remaining queued awards would never show.
    /// </summary>
    public void Click_CloseAndCheckNextAward()
	{
        isOpen = false;
        CurFrame.gameObject.SetActive(false);
        fn_CheckOpenFrame();
    }
}
