/*
 * Drives a hero's skill-tree panel. Opening it reads the hero's level for each of eight ability
 * types from the player's hero info dictionary. It then sets every button on the matching panels
 * to on, activable, not learnable or locked, using the JSON ability and hero tables. Ordinary
 * panels unlock level by level, gated by prerequisites from the "prepose" column. Those
 * prerequisites are checked against the state already stored on other panels' buttons, so refresh
 * order matters. Activation goes through a confirmation overlay and a server request, then comes
 * back through fn_AbilityLevelUp, which refreshes the affected panels and plays an effect.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using KBEngine;
using LitJson;
using System.Collections.Generic;
using System;
using GameObject = UnityEngine.GameObject;


public class HeroAbility : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in fn_Init; other scripts reach the panel through it.
    /// </summary>
    public static HeroAbility self;
    /// <summary>
    /// Set by fn_OpenAbilityPanel; every activation request and the hero list refresh use this ID,
    /// so the panel must have been opened first.
    /// </summary>
    public int OpenHeroID;
    [HideInInspector]
    public EventSystem EvtSys;
    public Text Text_AbilityPoint;
    public Text Text_Title;
    /// <summary>
    /// Panels map to ability types 1 to 8 through GetPanel_ByType; in ordinary panels child i is
    /// the button for level i+1.
    /// </summary>
    public RectTransform Panel_Equip;
    public RectTransform Panel_Soldier;
    public RectTransform Panel_BackSoldier;
    public RectTransform Panel_CallHelp;
    public RectTransform Panel_CallHelpPos;
    public RectTransform Panel_MoraleAttack;
    public RectTransform Panel_SuperStamina;
    public RectTransform Panel_FarMove;

    public RectTransform Panel_AbilityTips;
    public RectTransform Panel_HeroGroup;

    public GameObject Black_AddAbility;

    /// <summary>
    /// Overlay sprites picked by fn_SetButtonShow: SkillChosen for activable, SkillNotLern for not
    /// learnable, SkillLock for any other non-on state.
    /// </summary>
    public Sprite SkillChosen;
    public Sprite SkillLock;
    public Sprite SkillNotLern;
    /// <summary>
    /// Connector line sprites: bright only when the owning button is on.
    /// </summary>
    public Sprite LineBright;
    public Sprite LineDark;

    /// <summary>
    /// Filled by fn_OpenAddAbility and read later by Click_EnterAddAbility and IE_AddAbilityEffect,
    /// so they describe the last button the confirmation overlay was opened for.
    /// </summary>
    private int AddingAbilityID;
    private RectTransform AddingAbilityRect;
    /// <summary>
    /// Must run before anything else uses self or EvtSys; it also starts the panel with the tips
    /// hidden.
    /// </summary>
    public void fn_Init()
    {
        self = this;
        EvtSys = EventSystem.current;
        fn_CloseAbilityTips();
    }

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// 打开技能面板
    /// </summary>
    public void fn_OpenAbilityPanel(int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player();
        gameObject.SetActive(true);
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Up, true);
        OpenHeroID = HeroID;
        // Keys come from GetAbilityName_ByType, so the hero dictionary must hold an entry for each
        // of the eight type names or the indexing below throws KeyNotFoundException.
        Dictionary<string, int> curHeroInfo = player.GetHeroInfoDict(HeroID);
        int heroType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroID, "heroType").ToString());
        Debug.Log("打开主将技能：" + HeroID + "  Equip:" + player.GetAbilityName_ByType(1) + "  Soldier:" + player.GetAbilityName_ByType(2) + "  SuperStamina:" + player.GetAbilityName_ByType(7) + "  " + curHeroInfo[player.GetAbilityName_ByType(7)]);
        fn_SetTitleName(heroType);
        fn_SetHeroImageName(HeroID);
        fn_SetAbilityPointText(HeroID);
        // Panels are refreshed in type order 1 to 8. Because fn_PreposeIsActive reads the state
        // already stored on another panel's button, a prerequisite on a panel refreshed later is
        // judged by its previous state.
        fn_SetAbilityPanle(Panel_Equip, curHeroInfo[player.GetAbilityName_ByType(1)], heroType);        //战士气场
        fn_SetAbilityPanle(Panel_Soldier, curHeroInfo[player.GetAbilityName_ByType(2)], heroType);      //降低士兵训练耗时
        fn_SetAbilityPanle(Panel_BackSoldier, curHeroInfo[player.GetAbilityName_ByType(3)], heroType);      //招募士兵返还
        fn_SetAbilityPanle(Panel_CallHelp, curHeroInfo[player.GetAbilityName_ByType(4)], heroType);        //呼叫支援
        fn_SetAbilityPanle(Panel_CallHelpPos, curHeroInfo[player.GetAbilityName_ByType(5)], heroType);        //指定支援位置
        fn_SetAbilityPanle(Panel_MoraleAttack, curHeroInfo[player.GetAbilityName_ByType(6)], heroType);     //无畏
        // Only this call passes HeroID, because the stamina branch reads the hero's own Level; the
        // other calls leave it at 0.
        fn_SetAbilityPanle(Panel_SuperStamina, curHeroInfo[player.GetAbilityName_ByType(7)], heroType, HeroID);     //强劲体能
        fn_SetAbilityPanle(Panel_FarMove, curHeroInfo[player.GetAbilityName_ByType(8)], heroType);     //远程调兵
      
        
        //显示引导
        UI_ShowMode.self.fn_StartNewGuide();
    }

    /// <summary>
    /// 刷新显示技能按钮状态
    /// </summary>
    void fn_SetAbilityPanle(RectTransform Panel, int Level, int heroType,int HeroID = 0)
    {
        if (Panel == null) { return; }
        if (Panel == Panel_FarMove)//远程调兵特殊处理
        {
            // Single-button panel: the ability ID is looked up for the current level, and is 0
            // when no table row has that type and level.
            int abilityID_far = GetAbility_ByTypeLevel(8, Level);
            Debug.Log("设置远程调兵  abilityID" + abilityID_far + "  Level:" + Level);
            Panel.GetChild(0).GetComponent<Ability_Button>().fn_SetSingleButtonValue(abilityID_far, Level, 8, heroType);
            // Counts the type-8 rows this hero type may learn, minus one. With 4 learnable rows
            // the threshold is 3, so levels 0 to 2 are activable and level 3 or above shows on;
            // this branch never yields not learnable.
            int type_NotLearn = GetMaxLimit_ByHeroType(8, heroType) - 1;
            Ability_Button.STATE tempState_far = Level < type_NotLearn ? Ability_Button.STATE.STATE_ACTIVABLE : Ability_Button.STATE.STATE_ON;
            fn_SetButtonShow(Panel.GetChild(0), tempState_far);
        }
        else if (Panel == Panel_SuperStamina)//强劲体能特殊处理
        {
            int abilityID_stamina = GetAbility_ByTypeLevel(7, Level);
            Debug.Log("设置强劲体能  abilityID" + abilityID_stamina + "  Level:" + Level);
            Panel.GetChild(0).GetComponent<Ability_Button>().fn_SetSingleButtonValue(abilityID_stamina, Level, 7, heroType);
            // Example: if the highest type-7 level is 5, a hero at ability level 5 shows on and a
            // lower level shows activable, but only when the hero itself is level 30 or more;
            // below that the button is not learnable regardless.
            bool flag_level = Level < GetMaxLevel_ByType(7);
            bool flag_heroLevel = UI.inst.player().GetHeroInfoDict(HeroID)["Level"] >= 30;//主将等级30级可领取技能
            Ability_Button.STATE tempState_stamina = flag_heroLevel ? (flag_level ? Ability_Button.STATE.STATE_ACTIVABLE : Ability_Button.STATE.STATE_ON) : Ability_Button.STATE.STATE_NOTLEARNABLE; ;
            fn_SetButtonShow(Panel.GetChild(0), tempState_stamina);
        }
        else
        {
            // AbilityLevel is the 1-based level of child i. Example with Level 2: children 0 and 1
            // are on, child 2 is activable if its prerequisites are on, and the rest are not
            // learnable.
            int AbilityLevel = 0;
            for (int i = 0; i < Panel.childCount; i++)
            {
                AbilityLevel++;
                int AbilityID = Panel.GetChild(i).GetComponent<Ability_Button>().AbilityID;
                Ability_Button.STATE tempState;
                if (AbilityLevel <= Level)
                {
                    tempState = Ability_Button.STATE.STATE_ON;
                }
                else if (AbilityLevel == Level + 1 && fn_PreposeIsActive(AbilityID))
                {
                    tempState = Ability_Button.STATE.STATE_ACTIVABLE;
                }
                else
                {
                    tempState = Ability_Button.STATE.STATE_NOTLEARNABLE;
                }
                string targetItem = "heroType_" + heroType.ToString();
                int targetLearn = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, targetItem).ToString());
                // The hero-type column overrides everything above, so even a level counted as on
                // displays as not learnable when this hero type cannot learn it.
                if (targetLearn != 1)
                {
                    tempState = Ability_Button.STATE.STATE_NOTLEARNABLE;
                }
                fn_SetButtonShow(Panel.GetChild(i), tempState);                
            }
        }
    }

    //获取某种技能的最大等级
    int GetMaxLevel_ByType(int typeID)
    {
        // Scans every table row of the given type and keeps the highest "level"; returns 0 when
        // the type has no rows.
        int level = 0;      
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData rowData = JSonLoader.self.HeroAbilityList[i];
            int rowType = int.Parse(rowData["type"].ToString());            
            if (rowType == typeID)
            {
                int rowLevel = int.Parse(rowData["level"].ToString());
                if (rowLevel > level)
                {
                    level = rowLevel;
                }
            }
        }
        return level;
    }


    //通过技能类型和等级获取技能ID(远程调兵和强劲体能)
    int GetAbility_ByTypeLevel(int typeID, int Level)
    {       
        // Returns the "id" of the first row matching both type and level, or 0 when none matches.
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData rowData = JSonLoader.self.HeroAbilityList[i];
            int rowType = int.Parse(rowData["type"].ToString());
            int rowLevel = int.Parse(rowData["level"].ToString());
            if (rowType == typeID && rowLevel == Level)
            {
                return int.Parse(rowData["id"].ToString());
            }
        }
        return 0;
    }

    //获取某个技能系最大上限根据英雄类型
    public int GetMaxLimit_ByHeroType(int AbilityType, int heroType)
    {
        // Counts matching rows rather than reading their levels, so the result is the number of
        // levels of this type that the hero type may learn.
        int level = 0;
        for (int i = 0; i < JSonLoader.self.HeroAbilityList.Count; i++)
        {
            JsonData rowData = JSonLoader.self.HeroAbilityList[i];
            int rowType = int.Parse(rowData["type"].ToString());
            if (rowType == AbilityType)//同类技能                
            {
                int learnHero = int.Parse(rowData["heroType_" + heroType.ToString()].ToString());//当前英雄是否可学
                if (learnHero == 1)
                {
                    level++;
                }
            }
        }
        return level;
    }

    //判断前置技能是否已经激活
    bool fn_PreposeIsActive(int abilityID)
    {
        // The prepose cell is stripped of brackets and split on commas. An empty cell leaves one
        // empty element, which counts as no prerequisite.
        string dStr = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, abilityID, "prepose").ToString();
        string[] preposeArr = dStr.Replace("[", string.Empty).Replace("]", string.Empty).Split(',');
        if (preposeArr.Length == 0 || preposeArr[0] == string.Empty)
        {
            return true;
        }
        else
        {
            int pos1ID = int.Parse(preposeArr[0]);
            // A first entry of 0 means no check at all, and any second entry is ignored.
            if (pos1ID == 0)//如果条件是强劲体能，则不检测前置技能
            {
                return true;
            }
            bool isActiveFirst = true, isActiveSecond = true;
            int pos1Type = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, pos1ID, "type").ToString());
            int pos1Level = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, pos1ID, "level").ToString());
            // A prerequisite is met when the button at child index level-1 of its type's panel is
            // on, which depends on panel children being ordered by level and already refreshed.
            isActiveFirst = GetPanel_ByType(pos1Type).GetChild(pos1Level - 1).GetComponent<Ability_Button>().state == Ability_Button.STATE.STATE_ON;
            // Only the first two entries are examined, and a second ID of 0 or less counts as
            // satisfied.
            if (preposeArr.Length == 2)
            {
                int pos2ID = int.Parse(preposeArr[1]);
                if (pos2ID > 0)
                {
                    int pos2Type = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, pos2ID, "type").ToString());
                    int pos2Level = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, pos2ID, "level").ToString());
                    isActiveSecond = GetPanel_ByType(pos2Type).GetChild(pos2Level - 1).GetComponent<Ability_Button>().state == Ability_Button.STATE.STATE_ON;
                }
            }
            bool tempFlag = isActiveFirst && isActiveSecond;
            return tempFlag;
        }
    }

    //设置按钮状态
    public void fn_SetButtonShow(Transform buttonTrans, Ability_Button.STATE ShowState)
    {
        Debug.Log("设置按钮  " + buttonTrans.name + "  " + ShowState);
        Text Btn_Text = buttonTrans.FindChild("NameLab/Text_Name").GetComponent<Text>();
        // Only STATE_OFF dims the button: image tint and text alpha drop to 0.3 while the text's
        // own RGB is kept.
        buttonTrans.GetComponent<Image>().color = ShowState == Ability_Button.STATE.STATE_OFF ? new Color(0.3f, 0.3f, 0.3f, 1f) : new Color(1f, 1f, 1f, 1f);
        Btn_Text.color = new Color(Btn_Text.color.r, Btn_Text.color.g, Btn_Text.color.b, ShowState == Ability_Button.STATE.STATE_OFF ? 0.3f : 1f);
        GameObject Cost_Image = buttonTrans.FindChild("Image_Cost").gameObject;
        Image TopOverlap_Image = buttonTrans.FindChild("TopOverlap").GetComponent<Image>();
        // Learned buttons hide the cost badge and overlay; every other state shows both, with the
        // overlay sprite telling the states apart.
        if (ShowState == Ability_Button.STATE.STATE_ON)
        {
            Cost_Image.SetActive(false);
            TopOverlap_Image.gameObject.SetActive(false);
        }
        else
        {
            Cost_Image.SetActive(true);
            TopOverlap_Image.gameObject.SetActive(true);
            TopOverlap_Image.sprite = ShowState == Ability_Button.STATE.STATE_ACTIVABLE ? SkillChosen : ShowState == Ability_Button.STATE.STATE_NOTLEARNABLE ? SkillNotLern : SkillLock;            
        }
        // The state stored here is what fn_PreposeIsActive reads later, so buttons must pass
        // through this method to take part in prerequisite checks.
        buttonTrans.GetComponent<Ability_Button>().state = ShowState;

        //线状态   
        Transform arrow = buttonTrans.Find("Image_Arrow");
        // The arrow children are optional; each one that exists turns bright only when this button
        // is on.
        Transform arrowDn = buttonTrans.Find("Image_ArrowDn");
        Transform arrowDn2 = buttonTrans.Find("Image_ArrowDn2");
        if (arrow) { arrow.GetComponent<Image>().sprite = ShowState == Ability_Button.STATE.STATE_ON ? LineBright : LineDark; }
        if (arrowDn) { arrowDn.GetComponent<Image>().sprite = ShowState == Ability_Button.STATE.STATE_ON ? LineBright : LineDark; }
        if (arrowDn2) { arrowDn2.GetComponent<Image>().sprite = ShowState == Ability_Button.STATE.STATE_ON ? LineBright : LineDark; }
     
    }

    /// <summary>
    /// 当有技能提升更新技能状态
    /// </summary>
    public void fn_AbilityLevelUp(int HeroID, int AbilityID)
    {
        KBEngine.Avatar player = UI.inst.player();
        // The effect uses AddingAbilityRect from the last confirmation, not the AbilityID passed
        // here.
        StartCoroutine(IE_AddAbilityEffect());
        fn_SetAbilityPointText(HeroID);
        int abilityType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "type").ToString());
        // The activated ability's own level becomes the panel level, so refreshing with it marks
        // every lower button on.
        int newLevel = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "level").ToString());
        RectTransform curPanel = GetPanel_ByType(abilityType);
        Debug.Log("curPanel:" + curPanel.name + "  type:" + abilityType + "  level:" + newLevel);
        if (curPanel == null) { return; }
        int heroType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, HeroID, "heroType").ToString());
        fn_SetAbilityPanle(curPanel, newLevel, heroType, HeroID);
        Dictionary<string, int> curHeroInfo = player.GetHeroInfoDict(HeroID);
        // The dependent panels are refreshed too: types 3 and 4 after type 2 changes, and type 5
        // after type 4. This re-evaluates buttons whose prerequisites may sit in the panel that
        // just changed.
        if (curPanel == Panel_Soldier)
        {
            fn_SetAbilityPanle(Panel_BackSoldier, curHeroInfo[player.GetAbilityName_ByType(3)], heroType);
            fn_SetAbilityPanle(Panel_CallHelp, curHeroInfo[player.GetAbilityName_ByType(4)], heroType);
        }
        else if (curPanel == Panel_CallHelp)
        {
            fn_SetAbilityPanle(Panel_CallHelpPos, curHeroInfo[player.GetAbilityName_ByType(5)],heroType);
        }
        //更新将领界面数据
        Hero_SetParament.self.fn_UpdateCurItem(OpenHeroID);
    }

    
    /// <summary>
    /// Plays the sound even when no button is remembered. The copy of the button's sprite sits
    /// under the button's grandparent at the same position. It fades from alpha 0 to 0.8 while
    /// shrinking from scale 2 to 1 over about a quarter second (deltaTime times 4), then is
    /// destroyed.
    /// </summary>
    IEnumerator IE_AddAbilityEffect()
    {
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Sharp, true);
        if (AddingAbilityRect == null) { yield break; }
        GameObject copy = new GameObject();
        RectTransform copyRect = copy.AddComponent<RectTransform>();
        Image CopyImg = copy.AddComponent<Image>();
        // Same component as CopyImg, fetched again from the new object.
        Image img = copyRect.GetComponent<Image>();
        img.sprite = AddingAbilityRect.GetComponent<Image>().sprite;
        img.color = new Color(1f, 1f, 1f, 0);
        copyRect.SetParent(AddingAbilityRect.parent.parent);
        copyRect.position = AddingAbilityRect.position;
        
        float delay = 0;
        while (delay < 1)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);        
            img.color = new Color(1f, 1f, 1f, delay * 0.8f);        
            copyRect.localScale = Vector3.one * Mathf.Lerp(2, 1, delay);                       
            yield return null;
        }
        Destroy(copyRect.gameObject); 
    }

    /// <summary>
    /// Returns null for any type outside 1 to 8.
    /// </summary>
    RectTransform GetPanel_ByType(int type)
    {
        RectTransform tempPanel = null;
        switch (type)
        {
            case 1:
                tempPanel = Panel_Equip;
                break;
            case 2:
                tempPanel = Panel_Soldier;
                break;
            case 3:
                tempPanel = Panel_BackSoldier;
                break;
            case 4:
                tempPanel = Panel_CallHelp;
                break;
            case 5:
                tempPanel = Panel_CallHelpPos;
                break;
            case 6:
                tempPanel = Panel_MoraleAttack;
                break;
            case 7:
                tempPanel = Panel_SuperStamina;
                break;
            case 8:
                tempPanel = Panel_FarMove;
                break;
        }
        return tempPanel;
    }

    /// <summary>
    /// 请求激活技能
    /// </summary>
    public void Click_ActivateAbility(int AbilityID)
    {        
        // Sends the request directly with the open hero and the given ID, without the confirmation
        // overlay or the type 7/8 ID adjustment.
        UI.inst.player().reqActivateHeroAbility(OpenHeroID, AbilityID);
    }


    /// <summary>
    /// 设置标题名称
    /// </summary>
    void fn_SetTitleName(int heroType)
    {
        // The localized hero type name replaces the "xxx" placeholder in the title template.
        string heroName = Localization.Get(UI_ShowMode.self.fn_GetHeroTypeKeyName(heroType));
        Text_Title.text = Localization.Get("IDS_TAGNAME_Ability").Replace("xxx", heroName);
    }


    /// <summary>
    /// 设置英雄图片
    /// </summary>
    void fn_SetHeroImageName(int HeroID)
    {
        JsonData rowData = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, HeroID);
        Image Img_HeroIcon = Panel_HeroGroup.FindChild("BG/Pic").GetComponent<Image>();
        Text Text_HeroName = Panel_HeroGroup.FindChild("Text_HeroName").GetComponent<Text>();
        // Icons are indexed by HeroID minus 1, so hero ID 1 uses the first sprite.
        Img_HeroIcon.sprite = GeneralResources.self.HeroIcon[HeroID - 1];
        Text_HeroName.text = Localization.Get(rowData["heroName"].ToString());
    }

    /// <summary>
    /// 设置剩余技能点
    /// </summary>
    void fn_SetAbilityPointText(int HeroID)
    {
        KBEngine.Avatar player = UI.inst.player();
        Text_AbilityPoint.text = player.GetHeroInfoDict(HeroID)["AbilityPoint"].ToString();
    }
    /// <summary>
    /// 打开技能Tip
    /// </summary>
    public void fn_OpenAbilityTips(int abilityID, int farRange, Vector3 pos, Ability_Button.STATE state)
    {
        Panel_AbilityTips.gameObject.SetActive(true);
        string cStr = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, abilityID, "content").ToString();
        // The localized content must contain a full-width colon: the part before it is the title
        // and the part after is the description.
        string[] cont = Localization.Get(cStr).Split('：');//中文冒号
        Panel_AbilityTips.Find("Text_Title").GetComponent<Text>().text = cont[0];
        string notShow = Localization.Get("IDS_LEVELUP_NotLearnable").Replace("xxx", cont[0]);
        // Not-learnable abilities show the template message built from the title instead of the
        // description.
        Panel_AbilityTips.Find("Text_Content").GetComponent<Text>().text = state == Ability_Button.STATE.STATE_NOTLEARNABLE ? notShow : cont[1];
        // A click above the origin (pos.y > 0) puts the tips 160 units below centre; otherwise 160
        // above.
        Panel_AbilityTips.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, pos.y > 0 ? -160 : 160);//根据鼠标点击点高度改变tips位置
    }

    public void fn_CloseAbilityTips()
    {
        Panel_AbilityTips.gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭技能面板
    /// </summary>
    public void Click_CloseAbilityPanel()
    {
        // Hiding the panel and restarting the guide is the close path; fn_OpenAbilityPanel
        // reactivates it.
        gameObject.SetActive(false);
        //显示引导
        UI_ShowMode.self.fn_StartNewGuide();
    }



    /// <summary>
    /// 确认激活技能
    /// </summary>
    public void fn_OpenAddAbility(int abilitiID, RectTransform abilityRect)
    {
        MainSound.self.fn_ClickSound();
        AddingAbilityID = abilitiID;
        AddingAbilityRect = abilityRect;
        Black_AddAbility.SetActive(true);
        Text Text_Content = Black_AddAbility.transform.FindChild("Frame/Bottom/ContentBoard/Text_Content").GetComponent<Text>();
        // Only the button label's text before the first space goes into the confirmation message.
        Text_Content.text = Localization.Get("IDS_ABILITY_FrameContend").Replace("xxx", abilityRect.Find("NameLab/Text_Name").GetComponent<Text>().text.Split(' ')[0]);
        //显示引导
        UI_ShowMode.self.fn_StartNewGuide();
    }

    /// <summary>
    /// 进入选择技能
    /// </summary>
    public void Click_EnterAddAbility()
    {
        // The single button of types 7 and 8 carries the ID for the hero's current level, so the
        // request sends the next ID (n becomes n+1), relying on consecutive IDs per level in the
        // table.
        int type = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AddingAbilityID, "type").ToString());
        //远程调兵、强劲体能特殊处理
        int addID = type == 7 || type == 8 ? AddingAbilityID + 1 : AddingAbilityID;
        UI.inst.player().reqActivateHeroAbility(OpenHeroID, addID);
        Black_AddAbility.SetActive(false);
    }

    /// <summary>
    /// 判断是否是强劲体力技能(新手指引要求)
    /// </summary>
    public bool fn_PickIsSuperStamina(RectTransform ButtonTrans)
    {
        // True only for a direct child of the stamina panel, i.e. its single button.
        return ButtonTrans.parent == Panel_SuperStamina;
    }

}
