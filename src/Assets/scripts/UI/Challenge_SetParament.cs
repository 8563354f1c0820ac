/*
 * Fills the 1V1 arena challenger list. Each row shows the entry owner as 1P, plus the jackpot and
 * entrance cost. The entry's online flag, status and startChallenge flag decide which button
 * (challenge, watch, busy, offline or none) appears and whether the 2P or waiting text is shown.
 * Button_ParaIDs on the row stores the owner DBID, the list id and an action code (eID) for the
 * button handler. Single rows can be refreshed by list id, and all rows can be destroyed before a
 * rebuild.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CopyItem;
/// <summary>
/// 1V1竞技场_挑战者列表
/// </summary>
public class Challenge_SetParament : Root_SetParament
{
    public static Challenge_SetParament self;
    
    void Awake()
    {
        fn_SetInitParament();
    }
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        // The static instance is assigned when the base class asks for list data.
        self = this;
        var player = UI.inst.player();
        return player.ChallengeList_ID;

    }


    public override void fn_SetParament( int i, RectTransform CurItem = null )
    {
        if ( i < CurStartPos )
        {
            return;
        }

        var player = UI.inst.player();

        if ( CurItem == null )
        {
            CurItem = fn_GetItemRect( i );
        }
        // The row's "id" is the key into ChallengeList_Info and is also stored as ListID, so
        // fn_UpdateItem can find this row again.
        int playerListID = DictList[i]["id"];
        KBEngine.Avatar.OneVsOneInfo List_Info = player.ChallengeList_Info[playerListID];

        //1P
        Transform Player1P = CurItem.FindChild("1P");
        fn_SetPlayerShow(Player1P,List_Info,true);
        //2P
        GameObject Player2P = CurItem.FindChild("2P").gameObject;
        //WaitPlayer2P
        GameObject WaitOpp = CurItem.FindChild("Text_WaitOpp").gameObject;
        //Jackpot
        Text JackpotText = CurItem.FindChild("Image_Center/Text_Jackpot").GetComponent<Text>();
        JackpotText.text = List_Info.jackpot.ToString();
        //ClgButton
        Text EntranceCost = CurItem.FindChild("Image_Center/Button_Clg/Text_Entrance").GetComponent<Text>();
        EntranceCost.text = List_Info.entranceCost.ToString();

        int onlineStatus = List_Info.status;        //状态 0可挑战者1排队中2战斗中3观战中
        int isOnline = List_Info.isonline;          //是否在线 0不在线1在线
        int startChallenge = List_Info.startChallenge; //是否开始挑战

        Button_ParaIDs paraIDs = CurItem.GetComponent<Button_ParaIDs>();
        paraIDs.pID = List_Info.DBID_1P;
        paraIDs.ListID = playerListID;
        // eID defaults to 0. Only a joinable entry sets it to 1 (challenge) and a fighting entry
        // sets it to 2 (watch).
        paraIDs.eID = 0;

        if (isOnline == 1)
        {
            //在线状态

            if (List_Info.DBID_1P == player.GetAvatarDBID())
            {
                    // On the player's own entry the button is hidden (sprID -1) and the row shows
                    // the waiting text instead of a 2P.
                    fn_SetChallengeButtonStatus(CurItem,false,"NONE",-1);
                WaitOpp.SetActive(true);
                Player2P.SetActive(false);
            }
            else
            {
                // A started challenge outranks status, so the row shows as busy and unclickable
                // whatever the status value is.
                if (startChallenge == 1)
                {
                    fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Busy", 2);
                    WaitOpp.SetActive(false);
                    Player2P.SetActive(false);
                }
                else if (onlineStatus == 1)  //onlineStatus == 1
                {
                        // sprID 0 is the only style that shows the entrance cost, so only a
                        // joinable entry displays its copper price.
                        fn_SetChallengeButtonStatus(CurItem,true, "IDS_STATUS_Challenger",0);


                        paraIDs.eID = 1;
                    WaitOpp.SetActive(true);
                    Player2P.SetActive(false);

                }
                else
                {
                    Debug.Log("status:" + onlineStatus);
                    if (onlineStatus == 2)
                {
                        // Watching is allowed only for an online entry that is in battle; the 2P
                        // group is shown and filled below.
                        fn_SetChallengeButtonStatus(CurItem, true,"IDS_TAGNAME_WatchBattle",1);
                        paraIDs.eID = 2;
                        Player2P.SetActive(true);
                }
                    else if (onlineStatus == 3)
                    {
                            fn_SetChallengeButtonStatus(CurItem, false, "IDS_STATUS_Busy", 2);
                        Player2P.SetActive(false);
                    }
                    WaitOpp.SetActive(false);
                    // The 2P fields are filled in both the status 2 and status 3 cases, even when
                    // the group is hidden.
                    fn_SetPlayerShow(Player2P.transform, List_Info, false);

                }
            }

        }
        else
        {
                //不在线
                if (onlineStatus == 2 || onlineStatus == 3)
                {
                    // Offline entries are never clickable: in-battle or spectating ones show busy,
                    // and all others show offline.
                    fn_SetChallengeButtonStatus(CurItem, false,"IDS_STATUS_Busy",2);
                    fn_SetPlayerShow(Player2P.transform, List_Info, false);
                }
                else
                {
                    fn_SetChallengeButtonStatus(CurItem,false,"IDS_STATUS_Offline",2);
                }

                WaitOpp.SetActive(false);
            Player2P.SetActive(false);
        }

    }

    /// <summary>
    /// sprID picks the look. -1 hides the button; 0 is the copper style, with the label shifted 32
    /// units left to make room for the cost and row background 0; 1 and 2 use row background 1.
    /// sprID also indexes ButtonSprites, which has three slots. onOff sets raycastTarget, which
    /// decides whether the button takes clicks.
    /// </summary>
    void fn_SetChallengeButtonStatus(RectTransform CurItem,bool onOff,string contentKey,int sprID)
    {
        Image btn_Image = CurItem.FindChild("Image_Center/Button_Clg").GetComponent<Image>();
        Text btnText = btn_Image.transform.FindChild( "Text" ).GetComponent<Text>();
        btnText.text = Localization.Get( contentKey );
        GameObject CopperText = btn_Image.transform.FindChild("Text_Entrance").gameObject;
        bool isCopper = (sprID == 0);
        btnText.GetComponent<RectTransform>().anchoredPosition = new Vector2( (isCopper ? -32 : 0), 0 );
        CopperText.SetActive( isCopper );
        CurItem.GetComponent<Image>().sprite = OneVsOneMain.self.BottomListSprites[isCopper ? 0 : 1];
        if ( sprID == -1 )
        {
            btn_Image.gameObject.SetActive( false );
        }
        else
        {
            btn_Image.gameObject.SetActive( true );
            btn_Image.sprite = OneVsOneMain.self.ButtonSprites[sprID];
            btn_Image.raycastTarget = onOff;
        }
    }

    /// <summary>
    /// Shows the 2P group filled with the second player's data and hides the waiting text.
    /// </summary>
    void fn_Set2PShow(RectTransform CurItem,KBEngine.Avatar.OneVsOneInfo List_Info)
    {
        GameObject Player2P = CurItem.FindChild("2P").gameObject;
        GameObject WaitOpp = CurItem.FindChild("Text_WaitOpp").gameObject;
        WaitOpp.SetActive(false);
        Player2P.SetActive(true);
        fn_SetPlayerShow(Player2P.transform, List_Info, false);
    }

    /// <summary>
    /// P1_P2 true reads the _1P fields and false reads the _2P fields. Both groups must have the
    /// same child paths.
    /// </summary>
    void fn_SetPlayerShow(Transform playerGroup, KBEngine.Avatar.OneVsOneInfo List_Info,bool P1_P2)
    {
        //Division
        Text DivisionText =playerGroup.FindChild("Icon_DivisionBottom/Text_Division").GetComponent<Text>();
        DivisionText.text = (P1_P2? List_Info.Division_1P:List_Info.Division_2P).ToString();
        //playerName
        Text Player1P_Name = playerGroup.FindChild("Text_PlayerName").GetComponent<Text>();
        Player1P_Name.text = P1_P2? List_Info.Name_1P: List_Info.Name_2P;
        //WinCount
        Text WinCountText = playerGroup.FindChild("Panel_Gains/Icon_Win/Text_WinCount").GetComponent<Text>();
        WinCountText.text = (P1_P2 ? List_Info.WinCount_1P : List_Info.WinCount_2P).ToString();
        //FightCount
        Text LoseCountText = playerGroup.FindChild("Panel_Gains/Icon_Lose/Text_LoseCount").GetComponent<Text>();
        LoseCountText.text = (P1_P2 ? List_Info.LoseCount_1P : List_Info.LoseCount_2P).ToString();
    }
    public int fn_GetItemCount()
    {
        return Scrooll_ItemParent.childCount;
    }
    /// <summary>
    /// Refreshes only the first instantiated row whose ListID matches. Its data index is recomputed
    /// through fn_GetListPosID_1V1, because a row's position can differ from the list id. If no row
    /// matches, nothing changes.
    /// </summary>
    public void fn_UpdateItem(int listID)
    {
        var player = UI.inst.player();
        foreach( RectTransform item in Scrooll_ItemParent )
        {
            var itemIDs = item.GetComponent<Button_ParaIDs>();
            if ( itemIDs.ListID == listID )
            {
                fn_SetParament( player.fn_GetListPosID_1V1( listID ), item );
                break;
            }
        }
    }
    public void fn_ClearAllItem()
    {
        // The loop runs backwards because DestroyImmediate detaches each child at once, which
        // would shift the indices of a forward loop.
        for ( int i = Scrooll_ItemParent.childCount - 1 ; i >= 0 ; i-- )
        {
            GameObject.DestroyImmediate( Scrooll_ItemParent.GetChild( i ).gameObject );
        }
        fn_ResetScroollSize();
    }
}
