/*
 * Lets the player drag hero, soldier and equipment icons in the hero configuration panel and drop
 * them on targets, turning a finished drop into a request through Hero_SetParament. A press arms
 * the drag and copies the pressed sprite and a frame sprite into one shared PickIcon found under
 * HeroConfig. The icon is then shown by fn_ShowDragIcon, either from a coroutine or when the
 * pointer leaves the pressed element, and that method may refuse and cancel the drag. While
 * dragging, OnDrag moves the icon and toggles its glow according to what lies under the pointer.
 * Release hides the icon, sends the matching request and switches off the target highlights.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using UnityEngine.UI;





/// <summary>
/// One component serves both as a drag source (dragMode) and as a drop target (dropMode); for
/// soldier and equipment drags a drop counts only when the object under the pointer has an
/// Icon_Drag whose dropMode matches.
/// </summary>
public class Icon_Drag : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler,IPointerExitHandler{

    /// <summary>
    /// Looked up only in hero mode, so it and Hero_Frame_Light stay null for every other mode.
    /// </summary>
    GameObject Hero_Portrait;
    GameObject Hero_Frame_Light;
    HeroConfig ConfigScript;

    /// <summary>
    /// Shared by all Icon_Drag components under the same HeroConfig, so only one drag icon can be
    /// visible at a time.
    /// </summary>
    RectTransform PickIcon;
    Image Sprite_Icon, PickIconLight, PickIconFrame;
    /// <summary>
    /// Set on press; cleared on release or when fn_ShowDragIcon refuses, and the delayed coroutine
    /// checks it so an early release never shows the icon.
    /// </summary>
    bool isDraging = false;
    /// <summary>
    /// Gates the two remove modes: another component sets it when a soldier lands in a slot with
    /// sibling index 3 or more, or when equipment is dropped; a remove drag clears it again.
    /// </summary>
    public bool PickableOn = false;

    /// <summary>
    /// The REMOVE variants drag out of an occupied slot and, on release, send an empty value for
    /// it.
    /// </summary>
    public enum DragMode
    {
        NONE,
        DRAG_HERO,
        DRAG_SOLDIER,
        DRAG_SOLDIERREMOVE,
        DRAG_EQUIP,
        DRAG_EQUIPREMOVE,
    }
    public DragMode dragMode = DragMode.NONE;
    public enum DropMode 
    {
        NONE,
        DROP_HERO,
        DROP_SOLDIER,
        DROP_EQUIP,
    }
    public DropMode dropMode = DropMode.NONE;

    MainSound SoundScript;
    GeneralResources ResourceScript;

    /// <summary>
    /// Resolves everything the pointer handlers use, so it must run before any pointer event: main
    /// camera MainSound, then UI_ShowMode, then B_HeroSetting's HeroConfig, then PickIcon and its
    /// three children.
    /// </summary>
    void Start () {
        if (dragMode == DragMode.DRAG_HERO) {
            Hero_Portrait = GameObject.Find("Hero_Portrait");
            // The glow frame is a sibling of the portrait under the same parent.
            Hero_Frame_Light = Hero_Portrait.transform.parent.Find("Hero_Frame_Light").gameObject;
        }
        SoundScript = Camera.main.GetComponent<MainSound>();
        ConfigScript = SoundScript.GetComponent<UI_ShowMode>().B_HeroSetting.GetComponent<HeroConfig>();
        PickIcon = ConfigScript.transform.Find("PickIcon").GetComponent<RectTransform>();
        Sprite_Icon = PickIcon.FindChild("Sprite_Icon").GetComponent<Image>();
        PickIconLight = PickIcon.FindChild("Slot_Light").GetComponent<Image>();
        PickIconFrame = PickIcon.FindChild("Sprite_Frame").GetComponent<Image>();
        ResourceScript = GameObject.Find("UIManager").GetComponent<GeneralResources>();
    }
    /// <summary>
    /// A press starts a drag only when this Image has a sprite, and for remove modes only while
    /// PickableOn is true.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        Image iptHeroImg = gameObject.GetComponent<Image>();
        if (iptHeroImg.sprite && gameObject.GetComponent<Icon_Drag>())
        {
            if (dragMode == DragMode.DRAG_HERO || 
                dragMode == DragMode.DRAG_SOLDIER || 
                dragMode == DragMode.DRAG_EQUIP ||
                ((dragMode == DragMode.DRAG_SOLDIERREMOVE || dragMode == DragMode.DRAG_EQUIPREMOVE) && PickableOn))
            {
                isDraging = true;
                // The entry's Item_Parament sits on the parent of the hit object or, failing that,
                // on its grandparent, because icons are nested at different depths in the
                // different list entries.
                Transform CurSelectedTransform = eventData.pointerCurrentRaycast.gameObject.transform.parent;
                Item_Parament tempItemParament = CurSelectedTransform.GetComponent<Item_Parament>();
                if (tempItemParament == null) {
                    tempItemParament = CurSelectedTransform.parent.GetComponent<Item_Parament>();
                }
                if (tempItemParament) {
                    // If no Item_Parament is found, nothing shows the icon at press time; only
                    // OnPointerExit can show it later.
                    StartCoroutine(IE_WaitIconShowTime(tempItemParament.ItemID));
                }
                
                Sprite_Icon.sprite = iptHeroImg.sprite;
                // The frame sprite comes from a different place per mode: a sibling Sprite_Frame
                // for hero, equip and equip-remove, the first child for soldier, and an own child
                // Sprite_Frame for soldier-remove; the PickIcon background is off for both soldier
                // modes.
                switch (gameObject.GetComponent<Icon_Drag>().dragMode)
                {
                    case Icon_Drag.DragMode.DRAG_HERO:
                        PickIcon.GetComponent<Image>().enabled = true;
                        PickIconFrame.sprite = iptHeroImg.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
                        break;
                    case Icon_Drag.DragMode.DRAG_SOLDIER:
                        PickIcon.GetComponent<Image>().enabled = false;
                        PickIconFrame.sprite = iptHeroImg.transform.GetChild(0).GetComponent<Image>().sprite;
                        break;
                    case Icon_Drag.DragMode.DRAG_EQUIP:
                        PickIcon.GetComponent<Image>().enabled = true;
                        PickIconFrame.sprite = iptHeroImg.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
                        break;
                    case Icon_Drag.DragMode.DRAG_SOLDIERREMOVE:
                        PickIcon.GetComponent<Image>().enabled = false;
                        PickIconFrame.sprite = iptHeroImg.transform.Find("Sprite_Frame").GetComponent<Image>().sprite;
                        break;
                    case Icon_Drag.DragMode.DRAG_EQUIPREMOVE:
                        PickIcon.GetComponent<Image>().enabled = true;
                        PickIconFrame.sprite = iptHeroImg.transform.parent.Find("Sprite_Frame").GetComponent<Image>().sprite;
                        break;
                }

                // Placed under the pointer now so the icon appears in the right spot when it is
                // later activated.
                PickIcon.localPosition = UI.inst.fn_GetRealPos(eventData.position, true);
            }
            
        }
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        if (isDraging)
        {
            isDraging = false;
            // Hidden before any drop handling, so the icon disappears whether or not the drop is
            // accepted.
            PickIcon.gameObject.SetActive(false);
            GameObject selectObject = eventData.pointerCurrentRaycast.gameObject;
            // A drop is handled only when released over some object other than the source;
            // releasing on nothing or on itself sends no request.
            if (selectObject && selectObject != gameObject)
            {
                Icon_Drag item = selectObject.GetComponent<Icon_Drag>();
                switch (dragMode)
                {
                    case Icon_Drag.DragMode.DRAG_HERO:
                        if (eventData.pointerCurrentRaycast.gameObject.Equals(Hero_Portrait))
                        {
                            // The hero's id is read from the pressed object's grandparent, not
                            // from the portrait.
                            Item_Parament itemParament = eventData.selectedObject.transform.parent.parent.GetComponent<Item_Parament>();
                            Hero_SetParament.self.fn_reqChangeHero(itemParament.ItemID);
                        }
                        break;
                    case Icon_Drag.DragMode.DRAG_SOLDIER:
                        if (item && item.dropMode == Icon_Drag.DropMode.DROP_SOLDIER)
                        {
                            Transform slotTran = selectObject.transform;
                            Item_Parament heroParament = slotTran.parent.parent.GetComponent<Item_Parament>();
                            Item_Parament soldierParament = eventData.selectedObject.transform.parent.GetComponent<Item_Parament>();
                            // Slot number is 1-based: sibling index 2 is sent as slot 3; slots
                            // from index 3 up become draggable for removal.
                            if (slotTran.GetSiblingIndex() >= 3)
                            {
                                item.PickableOn = true;
                            }
                            Debug.Log("HeroID:" + heroParament.ItemID + "  Slot:" + (slotTran.GetSiblingIndex() + 1) + "  TypeID:" + soldierParament.ItemID);
                            Hero_SetParament.self.fn_reqSetSoldier(heroParament.ItemID, slotTran.GetSiblingIndex() + 1, soldierParament.ItemID);
                        }
                        break;
                    case Icon_Drag.DragMode.DRAG_EQUIP:
                        if (item && item.dropMode == Icon_Drag.DropMode.DROP_EQUIP)
                        {
                            item.PickableOn = true;
                            Item_Parament equipParament = eventData.pointerCurrentRaycast.gameObject.transform.parent.parent.GetComponent<Item_Parament>();
                            Item_Parament equipHeroParament = eventData.rawPointerPress.transform.parent.parent.GetComponent<Item_Parament>();
                            // The request is skipped when the pressed sprite equals the slot's
                            // current sprite, so dropping the same equipment again sends nothing;
                            // it passes the target's grandparent ItemID first and the pressed
                            // object's grandparent ItemID second.
                            if (eventData.rawPointerPress.GetComponent<Image>().sprite != eventData.pointerCurrentRaycast.gameObject.GetComponent<Image>().sprite)
                            {
                                Hero_SetParament.self.fn_reqSetEquip(equipParament.ItemID, equipHeroParament.ItemID);
                            }
                        }
                        break;
                    case Icon_Drag.DragMode.DRAG_SOLDIERREMOVE:
                        PickableOn = false;
                        Transform soldierSlotTran = eventData.pointerDrag.gameObject.transform;
                        Item_Parament heroParament1 = soldierSlotTran.parent.parent.GetComponent<Item_Parament>();
                        // Type id 0 is sent for the slot the drag started from, using the same
                        // 1-based slot numbering as above.
                        Hero_SetParament.self.fn_reqSetSoldier(heroParament1.ItemID, soldierSlotTran.GetSiblingIndex() + 1, 0);
                        break;
                    case Icon_Drag.DragMode.DRAG_EQUIPREMOVE:
                        PickableOn = false;
                        Item_Parament curHeroParament = eventData.pointerDrag.gameObject.transform.parent.parent.GetComponent<Item_Parament>();
                        Hero_SetParament.self.fn_reqSetEquip(curHeroParament.ItemID, 0);
                        break;
                    default:
                        break;
                }
                
            }

            // Target highlights are switched off even when the drop missed; the remove modes lit
            // nothing, so they have no case here.
            switch (dragMode)
            {
                case Icon_Drag.DragMode.DRAG_HERO:
                    Hero_Frame_Light.SetActive(false);
                    break;
                case Icon_Drag.DragMode.DRAG_SOLDIER:
                    ConfigScript.fn_ShowSoldierSlotLight(false, 0);
                    break;
                case Icon_Drag.DragMode.DRAG_EQUIP:
                    ConfigScript.fn_ShowEquipLight(false, 0);
                    break;
            }
            
        }
        
    }

    /// <summary>
    /// Acts only on a change of state, so calls on every drag event reassign nothing; turning it
    /// off keeps the last sprite.
    /// </summary>
    void fn_ShowDragIconLight(bool OnOff,Sprite LightSprite = null)
    {
        if (PickIconLight.enabled != OnOff)
        {
            PickIconLight.enabled = OnOff;
            if (OnOff) {
                PickIconLight.sprite = LightSprite;
            }
        }
    }

    /// <summary>
    /// The glow comes on only when the target's own highlight is already lit, as set by HeroConfig
    /// when the icon appeared; over an accepting target whose light is off, the glow is left as it
    /// was, and remove modes change it only when over nothing or over the source.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
       if (isDraging) {
            PickIcon.localPosition = UI.inst.fn_GetRealPos(eventData.position, true);
           
           GameObject selectObject = eventData.pointerCurrentRaycast.gameObject;
            if (selectObject && selectObject != gameObject)
            {
                Icon_Drag item = selectObject.GetComponent<Icon_Drag>();
                switch (dragMode)
                {
                    case Icon_Drag.DragMode.DRAG_HERO:
                        if (selectObject.Equals(Hero_Portrait))
                        {
                            if (Hero_Frame_Light.gameObject.activeSelf)
                            {
                                fn_ShowDragIconLight(true, ResourceScript.SlotLight_Enable);
                            }

                        }
                        else
                        {
                            fn_ShowDragIconLight(false);
                        }
                        break;
                    case Icon_Drag.DragMode.DRAG_SOLDIER:
                        if (item && item.dropMode == Icon_Drag.DropMode.DROP_SOLDIER)
                        {
                            // A soldier slot's light is its own child, while an equipment slot's
                            // light is a child of the slot's parent.
                            Image slotLightImg = selectObject.transform.FindChild("Slot_Light").GetComponent<Image>();
                            if (slotLightImg.enabled)
                            {
                                fn_ShowDragIconLight(true, slotLightImg.sprite);
                            }

                        }
                        else
                        {
                            fn_ShowDragIconLight(false);
                        }
                        break;
                    case Icon_Drag.DragMode.DRAG_EQUIP:
                        if (item && item.dropMode == Icon_Drag.DropMode.DROP_EQUIP)
                        {
                            Image equipLightImg = selectObject.transform.parent.FindChild("Slot_Light").GetComponent<Image>();
                            if (equipLightImg.enabled)
                            {
                                fn_ShowDragIconLight(true, equipLightImg.sprite);
                            }
                        }
                        else
                        {
                            fn_ShowDragIconLight(false);
                        }
                        break;
                }
            }
            else
            {
                // Reached when the pointer is over nothing or over the source itself.
                fn_ShowDragIconLight(false);
            }
       }
       
        
    }
    /// <summary>
    /// Hero and soldier drags wait ClickTimeRange seconds, so a press released sooner never shows
    /// the icon because OnPointerUp has already cleared isDraging; equipment modes reach no yield,
    /// so the icon shows synchronously inside StartCoroutine.
    /// </summary>
    private IEnumerator IE_WaitIconShowTime(int itemID)
    {
        if (dragMode == DragMode.DRAG_HERO || dragMode == DragMode.DRAG_SOLDIER)
        {
            yield return new WaitForSeconds(ConfigScript.ClickTimeRange);
        }
        if (isDraging)
        {
            fn_ShowDragIcon(itemID);
        }
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the pressed element during a drag shows the icon at once, without the
        // coroutine's wait.
        if (isDraging)
        {
            GameObject selectObject = eventData.selectedObject;
            if (selectObject)
            {
                Transform CurSelectedTransform = eventData.selectedObject.gameObject.transform.parent;
                Item_Parament tempItemParament = CurSelectedTransform.GetComponent<Item_Parament>();
                if (tempItemParament == null) {
                    tempItemParament = CurSelectedTransform.parent.GetComponent<Item_Parament>();
                }
                if (tempItemParament) {
                    fn_ShowDragIcon(tempItemParament.ItemID);
                }
            }
        }
    }

    /// <summary>
    /// The activeSelf guard makes this run at most once per drag, whichever of the coroutine or
    /// OnPointerExit comes first; a hero already set as CurHeroID_Base, or a soldier for which
    /// fn_GetSoldier_InLib returns above 0 for the current hero, cancels the drag with a message,
    /// after which OnDrag and OnPointerUp do nothing.
    /// </summary>
    void fn_ShowDragIcon(int itemID)
    {
        KBEngine.Avatar player = UI.inst.player();
        if (PickIcon.gameObject.activeSelf==false)
        {
            if (dragMode == DragMode.DRAG_HERO)
            {
                if (itemID == player.CurHeroID_Base)
                {
                    isDraging = false;
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlySetHero"));
                    return;
                }
                Hero_Frame_Light.SetActive(true);
            }
            else if (dragMode == DragMode.DRAG_SOLDIER)
            {
                if (player.fn_GetSoldier_InLib(ConfigScript.CurHeroID, itemID) > 0)
                {
                    isDraging = false;
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EarlySetSoldier"));
                    return;
                }
                ConfigScript.fn_ShowSoldierSlotLight(true, itemID);
            }
            else if (dragMode == DragMode.DRAG_EQUIP)
            {
                ConfigScript.fn_ShowEquipLight(true, itemID);
            }
            PickIcon.gameObject.SetActive(true);
            // The glow starts off and is switched on by OnDrag only over a lit target.
            PickIconLight.enabled = false;
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_Up, true);
        }
    }

}
