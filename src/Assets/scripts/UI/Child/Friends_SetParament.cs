/*
 * Fills friend list rows from the current player's friend data. fn_Init_GetListData returns the
 * player's FriendList_ID and stores this instance in self. Each row's id indexes FriendList_Info
 * for the name, the new-chat marker, the pID and the talk highlight. fn_UpdateItem redraws only
 * the item whose button carries a given list id.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class Friends_SetParament : CopyItem.Root_SetParament {
    public static Friends_SetParament self;

    public Sprite StandardImg;
    public Sprite TalkImg;

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;

        KBEngine.Avatar player = UI.inst.player();
        return player.FriendList_ID;
    }



    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }

        KBEngine.Avatar player = UI.inst.player();

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        RectTransform F_Friend = CurItem.FindChild("F_Friend").GetComponent < RectTransform >();
        Text Text_Name = F_Friend.FindChild("Text_Name").GetComponent<Text>();

        // The row's id is a key into FriendList_Info, not a row position. It is also stored on the
        // button as ListID so fn_UpdateItem can find this item again.
        int listID = DictList[i]["id"];

        Text_Name.text = player.FriendList_Info[listID].name;


        GameObject CornerIcon = CurItem.FindChild("Sprite_CornerIcon").gameObject;

        // The corner icon is set on or off every time because row items are reused for different
        // friends.
        if (player.FriendList_Info[listID].hasNewChat == true)
        {
            CornerIcon.SetActive(true);
        }
        else {
            CornerIcon.SetActive(false);
        }

        Button_ParaIDs friend_pId = F_Friend.GetComponent<Button_ParaIDs>();
        friend_pId.pID = player.FriendList_Info[listID].pID;
        friend_pId.ListID = listID;

        // The friend matching curTalkID gets TalkImg and every other row gets StandardImg, so a
        // reused row loses a stale highlight.
        if (friend_pId.pID == player.curTalkID) {
            F_Friend.GetComponent<Image>().sprite = TalkImg;
        }
        else {
            F_Friend.GetComponent<Image>().sprite = StandardImg;
        }

    }

    /// <summary>
    /// Scans the children of Scrooll_ItemParent for the item holding listID and refills it at the
    /// position fn_GetListPosID_Friend reports. If no child matches, nothing changes.
    /// </summary>
    public void fn_UpdateItem(int listID) {
        KBEngine.Avatar player = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.FindChild("F_Friend").GetComponent<Button_ParaIDs>().ListID == listID) {
                fn_SetParament(player.fn_GetListPosID_Friend(listID), item);
                break;
            }    
        }
        
    }
}
