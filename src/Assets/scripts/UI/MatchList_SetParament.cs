/*
 * Fills the rows of two scrolling match lists, one for friends and one for the top ranking, each
 * through the CopyItem.Root_SetParament hooks. fn_Init_GetListData stores the instance in the
 * static self, caches the rank-level JSON, and returns the player's list of id dictionaries.
 * fn_SetParament resolves the row's id to a MatchListInfo and writes it into child objects found
 * by fixed paths and indices. fn_UpdateItem refreshes one existing row in place, and
 * fn_ClearAllItem empties the list.
 */
using KBEngine;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MatchListFrd_SetParament : CopyItem.Root_SetParament
{
    public static MatchListFrd_SetParament self;

    private JsonData MatchJson;
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        // Later calls to fn_UpdateItem or fn_ClearAllItem go through self, so this hook must run
        // first.
        self = this;
        Avatar player = UI.inst.player();
        MatchJson = JSonLoader.self.RankLevel;
        return player.FriendRankList_ID;
    }
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indices before CurStartPos are ignored and no row is touched.
        if (i < CurStartPos) return;
        Avatar player = UI.inst.player();
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        // The id from the list data is also the key into FriendRankList_Info, so both player
        // collections must agree.
        int HeroID = DictList[i]["id"];
        Avatar.MatchListInfo Info = player.FriendRankList_Info[HeroID];

        Text RankText = CurItem.FindChild("Rank_Icon/Text_RankStr").GetComponent<Text>();
        Text RankTitle = CurItem.FindChild("Rank_Icon/Text_RankTitle").GetComponent<Text>();
        // A rank with no key in the JSON falls back to the key equal to the table's entry count.
        // With rank 57 absent and 20 entries, the key is "20".
        string RankStr = (MatchJson.Contains(Info.rank.ToString()) ? Info.rank : MatchJson.Count).ToString();
        UI.fn_SetTextKey(RankText.transform, MatchJson[RankStr]["title"].ToString());

        RankTitle.text = player.fn_GetTitleNum_QY(Info.rank).ToString();

        // Children 2, 3 and 5 are fixed positions in the row prefab, so reordering the prefab puts
        // values in the wrong widgets.
        Text Name = CurItem.transform.GetChild(2).GetChild(0).GetComponent<Text>();
        Name.text = Info.name;

        Image Camp = CurItem.transform.GetChild(3).GetComponent<Image>();
        Camp.sprite = ResScript.FlagSprites[Info.state];

        Text Integral = CurItem.transform.GetChild(5).GetComponent<Text>();
        Integral.text = Info.point.ToString();

        // These values stay on the row's button, so a click knows the player and fn_UpdateItem can
        // find the row again by ListID.
        CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
        CurItem.GetComponent<Button_ParaIDs>().ListID = HeroID;
    }

    //更新表格
    public void fn_UpdateItem(int listID)
    {
        Avatar player = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.GetComponent<Button_ParaIDs>().ListID == listID)
            {
                //基础鉴于当前最多10个，就算10个再来10个也不会太多，所以这里遍历取得对应编号为何行，如果是重复调用的话这么做就不行，但这里不会。
                fn_SetParament(player.fn_GetListPosID_MatchFriend(listID), item);
                break;
            }
        }
    }

    //清楚现存的英雄数量
    public void fn_ClearAllItem()
    {
        // Goes backwards so that each removal leaves lower indices valid. DestroyImmediate lowers
        // childCount at once, before the size is reset.
        for (int i = Scrooll_ItemParent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(Scrooll_ItemParent.GetChild(i).gameObject);
        }
        fn_ResetScroollSize();
    }
}
public class MatchListTop_SetParament : CopyItem.Root_SetParament
{
    public static MatchListTop_SetParament self;

    private JsonData MatchJson;
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        Avatar player = UI.inst.player();
        MatchJson = JSonLoader.self.RankLevel;
        return player.TopRankList_ID;
    }
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos) return;
        Avatar player = UI.inst.player();
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        int HeroID = DictList[i]["id"];
        Avatar.MatchListInfo Info = player.TopRankList_Info[HeroID];
      
        Text Rank = CurItem.FindChild("Rank_Icon/Text_RankTitle").GetComponent<Text>();
        // Shows the list id itself as the rank text, not a rank looked up from the JSON.
        Rank.text = HeroID.ToString();
        
        Transform NameAira = CurItem.transform.GetChild(2);
        Text Name = NameAira.GetChild(0).GetComponent<Text>();
        Name.text = Info.name;

        Image Camp = CurItem.transform.GetChild(3).GetComponent<Image>();
        Camp.sprite = ResScript.FlagSprites[Info.state];

        Image Status = NameAira.GetChild(1).GetComponent<Image>();
        // Statuses 0, 1 and 2 pick the icon with the same index, and any other value, including a
        // negative one, picks icon 3.
        Status.sprite = MatchScript.self.StatusIcons[Info.status == 0 ? 0 : 
            (Info.status == 1 ? 1 : 
            (Info.status == 2 ?2:3))];

        Text Integral = CurItem.transform.GetChild(5).GetComponent<Text>();
        Integral.text = Info.point.ToString();

        CurItem.GetComponent<Button_ParaIDs>().pID = Info.pID;
        // Stores the raw status, not the clamped icon index.
        CurItem.GetComponent<Button_ParaIDs>().eID = Info.status;
        CurItem.GetComponent<Button_ParaIDs>().ListID = HeroID;
    }

    //更新表格
    public void fn_UpdateItem(int listID)
    {
        Avatar player = UI.inst.player();
        foreach (RectTransform item in Scrooll_ItemParent)
        {
            if (item.GetComponent<Button_ParaIDs>().ListID == listID)
            {
                //基础鉴于当前最多10个，就算10个再来10个也不会太多，所以这里遍历取得对应编号为何行，如果是重复调用的话这么做就不行，但这里不会。
                fn_SetParament(player.fn_GetListPosID_MatchTop(listID), item);
                break;
            }
        }
    }

    //清楚现存的英雄数量
    public void fn_ClearAllItem()
    {
        for (int i = Scrooll_ItemParent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(Scrooll_ItemParent.GetChild(i).gameObject);
        }
        fn_ResetScroollSize();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
        }
    }
}
