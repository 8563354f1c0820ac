/*
 * Fills the rows of today's 1V1 arena ranking. The player's ChallengeRankList_ID is the list data,
 * and each row's "id" keys into ChallengeRankList_Info for the shown values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;
/// <summary>
/// 1V1竞技场_今日排名
/// </summary>
public class ChallengeRank_SetParament : Root_SetParament
{
    public static ChallengeRank_SetParament self;

    void Awake()
    {
        fn_SetInitParament();
    }
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        // The static instance is assigned when the base class asks for list data, not in Awake.
        self = this;
        var player = UI.inst.player();
        return player.ChallengeRankList_ID;
    }

    public override void fn_SetParament( int i, RectTransform CurItem = null )
    {
        // Indexes below CurStartPos are not filled here.
        if ( i < CurStartPos )
        {
            return;
        }

        var player = UI.inst.player();

        if ( CurItem == null )
        {
            CurItem = fn_GetItemRect( i );
        }

        // The row's "id" value is a key into ChallengeRankList_Info, not a position, so the
        // dictionary must already hold that key.
        int playerListID = DictList[i]["id"];
        KBEngine.Avatar.OneVsOneInfo List_Info = player.ChallengeRankList_Info[playerListID];
        Transform Rank_Icon = CurItem.FindChild( "Rank_Icon" );
        Text RankText = Rank_Icon.FindChild( "Text_Rank" ).GetComponent<Text>();
        // The rank column shows the entry's status field.
        RankText.text = List_Info.status.ToString();
        Text NameText = CurItem.FindChild( "Button_Name/Text_Name" ).GetComponent<Text>();
        NameText.text = List_Info.Name_1P;
        Text DivisionText = CurItem.FindChild( "Icon_DivisionBottom/Text_Division" ).GetComponent<Text>();
        DivisionText.text = List_Info.Division_1P.ToString();
        Text WinText = CurItem.FindChild( "Icon_Win/Text_WinCount" ).GetComponent<Text>();
        WinText.text = List_Info.WinCount_1P.ToString();
        Text FightText = CurItem.FindChild( "Icon_Lose/Text_LoseCount" ).GetComponent<Text>();
        FightText.text = List_Info.LoseCount_1P.ToString();
    }

    public int fn_GetItemCount()
    {
        // This counts instantiated row objects under the scroll parent, which can differ from the
        // length of the data list.
        return Scrooll_ItemParent.childCount;
    }
}
