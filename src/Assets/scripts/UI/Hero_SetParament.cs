/*
 * Fills a scrolling list with the player's heroes and keeps each row and a separate portrait panel
 * in step with hero, soldier and equipment changes. fn_Init_GetListData supplies the player's
 * List_Hero as the row data and also caches the portrait texts. fn_SetParament renders one row by
 * index into that row's named child objects. Each fn_req method forwards a user action to the
 * player object, and the matching _Show or resp method redraws only what changed. Soldier and
 * equipment updates target CurRectItem, so fn_SetCurRectItem must be called before those responses
 * arrive. While enabled, the component redraws all rows whenever the localization changes.
 */
using UnityEngine;

using System.Collections.Generic;
using KBEngine;
using UnityEngine.UI;

public class Hero_SetParament : CopyItem.Root_SetParament
{
    /// <summary>
    /// Assigned in fn_Init_GetListData, so it stays null until that has run; if several instances
    /// initialize, the last one wins.
    /// </summary>
    public static Hero_SetParament self;

    /// <summary>
    /// Must contain the children Text_Hero_HP, Text_Hero_ST and Hero_Portrait, which are looked up
    /// by name.
    /// </summary>
    public RectTransform HeroPortrait_Parent;

    /// <summary>
    /// Sprites for lit and unlit ability points, used by fn_SetAbilityFlagShow.
    /// </summary>
    public Sprite  AbilityOn;
    public Sprite AbilityOff;

    UI_ShowMode UI_ShowScript;

    /// <summary>
    /// Cached in fn_Init_GetListData; fn_ChangeHero_Show compares against their current text, so
    /// init must run first.
    /// </summary>
    Text Text_HeroHP,Text_HeroST;

    /// <summary>
    /// Row that fn_SetSoldier_Show and fn_respSetEquip write into.
    /// </summary>
    public RectTransform CurRectItem;

    /// <summary>
    /// Besides returning the rows, sets self and caches the portrait HP and stamina texts.
    /// </summary>
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        Avatar player = UI.inst.player();

        UI_ShowScript = UI_ShowMode.self;

        Text_HeroHP = HeroPortrait_Parent.FindChild("Text_Hero_HP").GetComponent<Text>();
        Text_HeroST = HeroPortrait_Parent.FindChild("Text_Hero_ST").GetComponent<Text>();

        return player.List_Hero;

    }


    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indices before CurStartPos are not rendered.
        if (i < CurStartPos)
        {
            return;
        }
        Avatar player = UI.inst.player();

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        // The shared alternate item is skipped when looked up by index; to fill it, a caller
        // passes the rect to use explicitly, as fn_UpdateCurItem and fn_UpdateItem do.
        if (CurItem == HeroConfig.self.AlternateItem)
        {
            return;
        }

        int HeroID = DictList[i]["HeroID"];
        
        Transform SpriteBg = CurItem.Find("Sprite_BG"); 
        Image ImgHeroIcon = SpriteBg.Find("Sprite_StaHp").GetComponent<Image>();              
        Text TextName = ImgHeroIcon.transform.Find("Text_Name").GetComponent<Text>();
        TextName.text = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroName").ToString());


        Image ImgHero = SpriteBg.Find("Sprite_Icon").GetComponent<Image>();
        // Icon arrays are indexed by ID minus one, so IDs start at 1; hero 3 uses element 2.
        ImgHero.sprite = ResScript.HeroIcon[HeroID - 1];

        Image Checkmark = CurItem.Find("Sprite_Checkmark").GetComponent<Image>();
        // The checkmark is shown only on the row of the player's current hero.
        Checkmark.enabled = (player.CurHeroID_Base == HeroID);

        int Stamina = DictList[i]["Stamina"];
        Text TextSta = ImgHeroIcon.transform.Find("Text_Sta").GetComponent<Text>();
        TextSta.text = Stamina.ToString();

        int HeroHp = DictList[i]["HeroHp"];
        Text TextHp = ImgHeroIcon.transform.Find("Text_HP").GetComponent<Text>();
        TextHp.text = HeroHp.ToString();       

        int Level = DictList[i]["Level"];
        Text TextLevel = CurItem.FindChild("Level_Bottom/Text_LevelNum").GetComponent<Text>();
        TextLevel.text = Level.ToString();

        int Exp = DictList[i]["Exp"];
        Slider SliderExp = CurItem.Find("ExpBar_Bottom").GetComponent<Slider>();
        // Exp is read as a percentage: 45 gives a bar value of 0.45, and 100 fills it.
        SliderExp.value = Exp / 100f;
        

        Transform Ability_Soldier = CurItem.FindChild("Abilitys/Abi_Soldier");
        Transform Ability_Equip = CurItem.FindChild("Abilitys/Abi_Equip");
        // Ability type 1 drives the equipment points and type 2 the soldier points.
        fn_SetAbilityFlagShow(Ability_Equip, 1, HeroID);
        fn_SetAbilityFlagShow(Ability_Soldier, 2, HeroID);


        // Five soldier slots in order; an ID of 0 means the slot is empty.
        List<int> SoldierIndex = new List<int>() { DictList[i]["SoldierID1"], DictList[i]["SoldierID2"], DictList[i]["SoldierID3"], DictList[i]["SoldierID4"], DictList[i]["SoldierID5"] };
        Transform SoldiersTrans = CurItem.FindChild("Soldiers_Bottom");
        for (int p = 0; p < SoldierIndex.Count; p++)
        {
            Image ImgIcol = SoldiersTrans.GetChild(p).GetComponent<Image>();
            // An empty slot shows the blank slot sprite and cannot be dragged.
            ImgIcol.sprite = SoldierIndex[p] > 0 ? ResScript.SoldierIcon[SoldierIndex[p] - 1] : ResScript.Soldier_Slot;
            ImgIcol.GetComponent<Icon_Drag>().PickableOn = SoldierIndex[p] > 0;

            if (p == 4)
            {
                // The fifth slot's lock overlay is active when the row's value under the type-3
                // ability name is 0.
                bool UnLocked = DictList[i][player.GetAbilityName_ByType(3)] == 0;
                SoldiersTrans.GetChild(4).Find("Sprite_Lock").gameObject.SetActive(UnLocked);
            }

        }


        // The arrow's width depends on the soldier in the fifth slot.
        fn_SetSlotArrow(SoldiersTrans, SoldierIndex[4]);


        Transform EquipTrans = CurItem.Find("Equip");
        Image Equip_IconImg = EquipTrans.Find("Equip_Icon").GetComponent<Image>();
        Text TextEquip_Name = EquipTrans.Find("Text_Name").GetComponent<Text>();

        int EquipID = DictList[i]["EquipID"];
        bool EquipOn = EquipID > 0;
        Equip_IconImg.GetComponent<Icon_Drag>().PickableOn = EquipOn;
        // The name lookup runs even when EquipID is 0.
        TextEquip_Name.text = (Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "equipName").ToString()));

        Equip_IconImg.sprite = EquipOn ? ResScript.EquipIcon[EquipID - 1] : ResScript.Soldier_Slot;

        Image Sprite_EquipFrame = EquipTrans.Find("Sprite_Frame").GetComponent<Image>();
        int EquipStrIndex = 0;
        if (EquipOn)
        {
            int StreingthNum = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroEquipList, EquipID, "strength").ToString());
            // Groups strength in threes: 1 to 3 give frame 0, 4 to 6 give frame 1, 7 gives 2. With
            // no equipment the frame index stays 0.
            EquipStrIndex = Mathf.CeilToInt((float)StreingthNum / 3) - 1;
        }       
        Sprite_EquipFrame.sprite = ResScript.Icon_Frame[EquipStrIndex];        


        Image ImgStrengthBott = CurItem.Find("Sprite_Strength").GetComponent<Image>();
        Text TextStr = ImgStrengthBott.transform.Find("Text_Str").GetComponent<Text>();
        Text TextNum = ImgStrengthBott.transform.Find("Text_Num").GetComponent<Text>();
        int StrIndex = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "strength").ToString());
        TextStr.text = Localization.Get("IDS_ITEM_Strength");
        TextNum.text = StrIndex.ToString();

        Image StrengthImg = SpriteBg.Find("Sprite_Frame").GetComponent<Image>();
        // Integer division gives the same grouping as the equipment frame: strength 5 becomes (5 -
        // 1) / 3 = 1.
        StrengthImg.sprite = ResScript.Icon_Frame[(StrIndex - 1) / 3];

        Image ImgHeroType = CurItem.FindChild("Icon_HeroType").GetComponent<Image>();
        int Heroclass = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID, "heroType").ToString());
        ImgHeroType.sprite = ResScript.HeroType[Heroclass - 1];

        // The stored hero ID is how fn_ChangeHero_Show and fn_UpdateItem later find this row.
        CurItem.GetComponent<Item_Parament>().ItemID = HeroID;

      

    }

    /// <summary>
    /// Lights the first of three points, then the second when the level is above 1 and the third
    /// when it is above 2; level 2 lights two points. If the hero's info has no entry for this
    /// ability, only the first point is lit.
    /// </summary>
    void fn_SetAbilityFlagShow(Transform flagTrans, int type, int HeroId)
    {
        Avatar player = UI.inst.player();

        flagTrans.Find("Point1").GetComponent<Image>().sprite = AbilityOn;
        flagTrans.Find("Point2").GetComponent<Image>().sprite = AbilityOff;
        flagTrans.Find("Point3").GetComponent<Image>().sprite = AbilityOff;

        Dictionary<string, int> dict_info = player.GetHeroInfoDict(HeroId);
        if (!dict_info.ContainsKey(player.GetAbilityName_ByType(type)))
        {
            return;
        }
        int SoldierAbilityLv = dict_info[player.GetAbilityName_ByType(type)];

        if (SoldierAbilityLv > 1)
        {
            flagTrans.Find("Point2").GetComponent<Image>().sprite = AbilityOn;
        }
        if (SoldierAbilityLv > 2)
        {
            flagTrans.Find("Point3").GetComponent<Image>().sprite = AbilityOn;
        }
    
}

    /// <summary>
    /// Sends the request only; the display is updated through fn_ChangeHero_Show.
    /// </summary>
    public void fn_reqChangeHero(int HeroID)
    {
        Avatar player = UI.inst.player();

        if (player != null)
        {
            player.reqChangeHero(HeroID);
        }
    }

    /// <summary>
    /// Updates the portrait panel and moves the checkmarks to the chosen hero; does nothing when
    /// the player has no info for that hero.
    /// </summary>
    public void fn_ChangeHero_Show(int HeroID, bool PlaySound = true)
    {
        Avatar player = UI.inst.player();


        if (PlaySound)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, true);
        }



        Dictionary<string, int> dict_Info = player.fn_GetListInfo_Hero(HeroID);
        if (dict_Info != null)
        {

            // Text changes and the zoom effect happen only when the value actually differs.
            if (Text_HeroHP.text != dict_Info["HeroHp"].ToString())
            {
                Text_HeroHP.text = dict_Info["HeroHp"].ToString();
                HeroConfig.self.shell_ZoomNum(Text_HeroHP.transform);
            }


            if (Text_HeroST.text != dict_Info["Stamina"].ToString())
            {
                Text_HeroST.text = dict_Info["Stamina"].ToString();
                HeroConfig.self.shell_ZoomNum(Text_HeroST.transform);
            }
            // After the block the text equals the dictionary value, so the player's Stamina takes
            // that value.
            player.Stamina = int.Parse(Text_HeroST.text);

            

            Debug.Log(HeroPortrait_Parent.name+"  HeroID:"+HeroID+ "  CurUseHeroID:" + player.CurHeroID_Base);
            HeroPortrait_Parent.FindChild("Hero_Portrait").GetComponent<Image>().sprite = ResScript.HeroIcon[HeroID - 1];          
            fn_ChangePortraitColor(true);

            // Only children that carry Item_Parament get their checkmark set.
            foreach (Transform tf in transform.FindChild("Scrooll_Parent"))
            {
                if (tf.GetComponent<Item_Parament>())
                {
                    tf.FindChild("Sprite_Checkmark").GetComponent<Image>().enabled = (tf.GetComponent<Item_Parament>().ItemID == HeroID);
                }

            }


        }
    }


    /// <summary>
    /// Image color tints the sprite, so white shows it normally and black darkens it completely.
    /// </summary>
    public void fn_ChangePortraitColor(bool isColor)
    {
        HeroPortrait_Parent.FindChild("Hero_Portrait").GetComponent<Image>().color = isColor ? Color.white : Color.black;
    }

    /// <summary>
    /// Sends the request only; the display is updated through fn_SetSoldier_Show.
    /// </summary>
    public void fn_reqSetSoldier(int HeroID, int SlotID, int TypeID)
    {
        Avatar player = UI.inst.player();

        if (player != null)
        {
            player.reqSetSoldier(HeroID, SlotID, TypeID);
        }
    }

    /// <summary>
    /// SlotID is 1-based. A TypeID of 0 clears the slot and a positive one shows that soldier; both
    /// play a sound. A negative TypeID keeps the sprite and re-enables dragging if the slot is not
    /// empty.
    /// </summary>
    public void fn_SetSoldier_Show(int HeroID, int SlotID, int TypeID)
    {
        Transform SoldierBottom = CurRectItem.FindChild("Soldiers_Bottom");
        Transform CurSlotTrans = SoldierBottom.GetChild(SlotID - 1);
        if (TypeID >= 0)
        {

            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, false);

            bool CanOn = TypeID > 0;
            CurSlotTrans.GetComponent<Image>().sprite = CanOn ? ResScript.SoldierIcon[TypeID - 1] : ResScript.Soldier_Slot;
            CurSlotTrans.GetComponent<Icon_Drag>().PickableOn = CanOn;           
            

        }



        else if (CurSlotTrans.GetComponent<Image>().sprite != ResScript.Soldier_Slot)
        {
            CurSlotTrans.GetComponent<Icon_Drag>().PickableOn = true;
            
        }


        if (SlotID == 5)
        {
            // A TypeID of 0 or less hides the arrow.
            fn_SetSlotArrow(SoldierBottom,TypeID);
        }



    }

    /// <summary>
    /// Soldier class 1 sets the width to 420, class 2 to 285 and class 3 to 150. Any other class
    /// keeps the previous width but still shows the arrow. An ID of 0 or less hides it.
    /// </summary>
    public void fn_SetSlotArrow(Transform SoldierBottom,int SwitchSlot5)
    {
        RectTransform ArrowRect= SoldierBottom.Find("SlotArrow").GetComponent<RectTransform>();
        if (SwitchSlot5 > 0)
        {
            ArrowRect.gameObject.SetActive(true);

            int Slot5Class = int.Parse(jsonScript.GetTableInfo(jsonScript.HeroSoldierList, SwitchSlot5, "class").ToString());
            if (Slot5Class == 1)
            {
                ArrowRect.sizeDelta=new Vector2(420f, ArrowRect.sizeDelta.y);
            }
            else if (Slot5Class == 2)
            {
                ArrowRect.sizeDelta = new Vector2(285f, ArrowRect.sizeDelta.y);
            }
            else if (Slot5Class == 3)
            {
                ArrowRect.sizeDelta = new Vector2(150f, ArrowRect.sizeDelta.y);
            }

        }
        else
        {
             ArrowRect.gameObject.SetActive(false);
         }

        


    }


    /// <summary>
    /// Sends the request only; the display is updated through fn_respSetEquip.
    /// </summary>
    public void fn_reqSetEquip(int HeroID, int EquipID)
    {
        Avatar player = UI.inst.player();

        if (player != null)
        {
            player.reqSetEquip(HeroID, EquipID);
        }
    }

    /// <summary>
    /// Same rules as fn_SetSoldier_Show: 0 clears the icon, a positive ID shows it, and a negative
    /// ID only re-enables dragging on a non-empty icon.
    /// </summary>
    public void fn_respSetEquip(int HeroID, int EquipID)
    {

        Transform EquipTrans = CurRectItem.FindChild("Equip");
        Image Equip_IconImg = EquipTrans.Find("Equip_Icon").GetComponent<Image>();

        if (EquipID >= 0)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Down, false);

            bool CanOn = EquipID > 0;
            Equip_IconImg.sprite = CanOn ? ResScript.EquipIcon[EquipID - 1] : ResScript.Soldier_Slot;
            Equip_IconImg.GetComponent<Icon_Drag>().PickableOn = CanOn;         
            

        }



        else if (Equip_IconImg.sprite != ResScript.Soldier_Slot)
        {
            Equip_IconImg.GetComponent<Icon_Drag>().PickableOn = true;
           
        }


    }


    public void fn_SetCurRectItem(RectTransform curRect)
    {
        CurRectItem = curRect;
    }

    /// <summary>
    /// If the rect for the hero's index is the alternate item, which fn_SetParament would skip,
    /// HeroConfig's current rect is rendered instead.
    /// </summary>
    public void fn_UpdateCurItem(int HeroID)
    {

        Avatar player = UI.inst.player();

        int i = player.fn_GetListPosID_Hero(HeroID);
        fn_SetParament(i, fn_GetItemRect(i) == HeroConfig.self.AlternateItem ? HeroConfig.self.CurRectItem : null);
    }


    /// <summary>
    /// Renders the first child whose stored ID matches, or the alternate item when HeroConfig's
    /// current hero matches, then stops. Does nothing if Scrooll_ItemParent is missing.
    /// </summary>
    public void fn_UpdateItem(int HeroID)
    {
        Avatar player = UI.inst.player();
        Debug.Log("fn_UpdateItem:"+ HeroID + "  Scrooll_ItemParent:"+ Scrooll_ItemParent);

        if (Scrooll_ItemParent)
        {
            foreach (RectTransform ItemRect in Scrooll_ItemParent)
            {
                Item_Parament ItemPar = ItemRect ? ItemRect.GetComponent<Item_Parament>() : null;
                if (ItemPar && ItemPar.ItemID == HeroID)
                {
                    fn_SetParament(player.fn_GetListPosID_Hero(HeroID), ItemRect);
                    break;

                }
                else if (ItemRect.name== "AlternateItem" && HeroConfig.self.CurHeroID == HeroID)
                {
                    fn_SetParament(player.fn_GetListPosID_Hero(HeroID), HeroConfig.self.CurRectItem);
                    break;
                }

            }

          

        }

    

    }




    /// <summary>
    /// Redraws every row so that the localized texts are refreshed.
    /// </summary>
    public void OnLocalize()
    {
        fn_RefurbishItems();
    }


    protected void OnEnable()
    {
        // Unlike the stay list, enabling does not redraw immediately; redraws wait for a
        // localization change.
        LocalizationManager.OnLocalize += OnLocalize;
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
            LocalizationManager.OnLocalize -= OnLocalize;
    }

}
