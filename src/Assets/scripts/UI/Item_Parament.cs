/*
 * Holds the ids a list entry was built with and turns that entry's button clicks into calls on
 * singleton panels or on the player avatar, passing ItemID and, for the poetry entries, contentID
 * as well.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;
using System.Collections.Generic;


/// <summary>
/// 动态Item身上的参数
/// </summary>
public class Item_Parament : MonoBehaviour {

    /// <summary>
    /// Public and set from outside; only the hero and soldier info clicks use it.
    /// </summary>
    public HeroConfig mainCoufig;
    public int contentID;
    /// <summary>
    /// Written by the list builders, such as the soldier lists which store the soldier type id, and
    /// read by Icon_Drag to identify a dragged or targeted entry.
    /// </summary>
    public int ItemID;
    public bool isUseItem = false;
    void Start () {
	
	}

    public void Click_OpenHeroInfo()
    {
        mainCoufig.pb_OpenHeroInfo(ItemID);
    }
    public void Click_OpenSoldierInfo()
    {
        mainCoufig.pb_OpenSoldierInfo(ItemID);
    }
    public void Click_OpenHeroAbility()
    {
        HeroAbility.self.fn_OpenAbilityPanel(ItemID);
    }
    public void Click_UseItem()
    {     
        BuyManager.self.fn_OpenUseItemEnter(ItemID);
    }
    public void Click_OpenAskHeroDismiss()
    {
        DismissHero.self.fn_OpenDismissWindow(ItemID);
    }
    public void Click_LingShang()
    {
        KBEngine.Avatar player = UI.inst.player();
        // ItemID 1 and 2 choose between the two salary requests; any other value sends nothing.
        if (ItemID == 1)
        {
            player.reqReceiveStateSalary();
        }
        else if (ItemID == 2)
        {
            player.reqReceiveNoviceSalary();
        }

    }

    public void Click_QuestAward()
    {
        KBEngine.Avatar player = UI.inst.player();

        player.reqGetQuestAwards(ItemID);
    }

    public void Click_SelectPoetryItem()
    {
        PoetryTrans.self.fn_SelectPoetryItem(ItemID);
    }
    public void Click_OpenPoetryTransFrame()
    {
        // Looked up by ItemID together with contentID; when found its "num" entry is passed to the
        // panel, otherwise only a log line is written.
        Dictionary<string, int> poetryItem = UI.inst.player().fn_FindPoetryItem(ItemID, contentID);
        if (poetryItem != null)
        {
            PoetryTrans.self.fn_OpenPanel(ItemID, contentID, poetryItem["num"]);
        }
        else
        {
            Debug.Log("没有找到诗集 type：" + ItemID + "  class:" + contentID);
        }
    }

    public void Click_OpenPoetryCombineFrame()
    {
        Dictionary<string, int> poetryItem = UI.inst.player().fn_FindPoetryItem(ItemID, contentID);
        if (poetryItem != null)
        {
            PoetryCombine.self.fn_OpenPanel(ItemID, contentID, poetryItem["num"]);
        }
        else
        {
            Debug.Log("没有找到诗集 type：" + ItemID + "  class:" + contentID);
        }
    }
    
}
