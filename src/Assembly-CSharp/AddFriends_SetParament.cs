/*
 * Fills each row of a scrolling friend-request list from the player's pending add-friend data. The
 * base scroll view gets its row list from fn_Init_GetListData, which also records this instance in
 * the static self. fn_SetParament fills one row, using the row's "id" to look up ReqAddList_Info.
 * fn_UpdateItem lets other code refresh a single visible row by its request ID.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using LitJson;
using KBEngine;

public class AddFriends_SetParament : CopyItem.Root_SetParament {
	public static AddFriends_SetParament self;

	// Use this for initialization
	void Start () {
	}

	public override List<Dictionary<string,int>> fn_Init_GetListData(){
		KBEngine.Avatar Player = UI.inst.player ();

		self = this;

		return Player.ReqAddList_ID;
	}
	
	//最後的自訂設定欄位依序填入
	public override void fn_SetParament( int i , RectTransform CurItem = null )
	{
		// Indices before CurStartPos are not filled, so the call does nothing for them.
		if (i < CurStartPos) {
			return ;
		}

		KBEngine.Avatar Player = UI.inst.player ();

		if(CurItem == null)
			CurItem = fn_GetItemRect( i );

		// The row's "id" is the key into ReqAddList_Info, not a position in it.
		int ReqID = DictList [i] ["id"];


		Image Icon = CurItem.FindChild ("Flag_Country").GetComponent<Image> ();
		Icon.sprite = GeneralResources.self.FlagSprites [Player.ReqAddList_Info [ReqID].country];

		UI.fn_SetExtText (CurItem.FindChild ("Text_Content"),
		                  "<",Player.ReqAddList_Info [ReqID].name,">",
		                  "IDS_Friend_Request",string.Empty);

		//將獨特參數設定於此
		CurItem.GetComponent<Button_ParaIDs> ().pID = Player.ReqAddList_Info [ReqID].pID;
		// ListID is stored on the row so fn_UpdateItem can find the row again by request ID.
		CurItem.GetComponent<Button_ParaIDs> ().ListID = ReqID;
	}

	//提供給外部程式來呼叫之函式
	public void fn_UpdateItem( int transListID )
	{
		KBEngine.Avatar Player = UI.inst.player ();

		foreach(RectTransform Item in Scrooll_ItemParent )
		{
			if( Item.GetComponent<Button_ParaIDs>().ListID == transListID )
			{
				// The list position is looked up from the request ID, and only the first matching
				// row is refreshed.
				fn_SetParament( Player.fn_GetListPosID_ReqAddFriend (transListID) , Item );
				break;
			}
		}
	}
}
