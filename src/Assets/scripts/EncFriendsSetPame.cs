/*
 * Gives the friends battle list the player's FriendList_ID list object itself and, per row, only
 * resolves the row's RectTransform.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

//    For 對戰列表
public class EncFriends_SetParament : CopyItem.Root_SetParament {
    public static EncFriends_SetParament self;

	public override List<Dictionary<string,int>> fn_Init_GetListData(){
        self = this;
        KBEngine.Avatar mainPlayer = UI.inst.player();
		return mainPlayer.FriendList_ID;
	}
	
	public override void fn_SetParament(int i, RectTransform CurItem = null){
		if(i < CurStartPos){
			return;
		}

		if(CurItem == null){
            CurItem = fn_GetItemRect(i);
		}
	}
}
