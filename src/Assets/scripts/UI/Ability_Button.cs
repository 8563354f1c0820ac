/*
 * Drives one ability tile on the hero ability screen. It fills the name and skill-point cost
 * labels from the ability table, tells a short tap from a press-and-hold, and routes taps by the
 * tile's state. A press records Time.time and starts a timer; if the pointer is still down after
 * ClickTimeRange, the tips panel opens. Release closes the tips and turns delay into the press
 * length. The click handler, which Unity calls after pointer up, acts only when that length is
 * under ClickTimeRange.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class Ability_Button : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerClickHandler {
    public enum STATE {
        STATE_OFF,STATE_ACTIVABLE,STATE_ON,STATE_NOTLEARNABLE
    }
    public int AbilityID;
    public int Level;

    public int AbilityType;
    public int CostValue; // 技能点花费 
    public  STATE state;

	private bool isLearnable = true;

	bool isDown ;
	private HeroConfig ConfigScript; 
	/// <summary>
	/// Holds the press start time between pointer down and up, then the press duration, which
	/// OnPointerClick compares with ClickTimeRange.
	/// </summary>
	private float delay;
    private Image NameLab;

	void Awake()
    {
        ConfigScript = HeroConfig.self;
        NameLab = transform.Find("NameLab").GetComponent<Image>();
        fn_SetAbilityName_Cost();

    }

	void Start () {
	}

    public void fn_SetAbilityName_Cost(bool isShowNextCost = false)
    {
        string NameStr = Localization.Get(
            JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "content").ToString()
        );
        // Only the text before the first full-width colon becomes the label; a string without that
        // colon is used whole.
        string[] strary = NameStr.Split('：');
        NameLab.transform.Find("Text_Name").GetComponent<Text>().text = strary[0];

        // With isShowNextCost the cost is read from row AbilityID + 1, so the tile shows the price
        // of the next level instead of the current one.
        int ID =  isShowNextCost ? AbilityID + 1:AbilityID;
        CostValue = int.Parse( JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList,ID, "costValue").ToString());
        transform.Find("Image_Cost/Text").GetComponent<Text>().text = CostValue.ToString();
    }

    public void fn_SetSingleButtonValue(int abilityID,int level,int abilityType,int heroType)
    {
        AbilityID = abilityID;
        AbilityType = abilityType;
        Level = level;
        Debug.Log("fn_SetSuperStaminaValue:" + abilityID + "  heroType:" + heroType);
        string NameStr = Localization.Get(
           JSonLoader.self.GetTableInfo(JSonLoader.self.HeroAbilityList, AbilityID, "content").ToString()
        );
        string[] strary = NameStr.Split('：');


        // The displayed maximum is one less than the hero type's limit; a limit of 5 shows levels
        // out of 4.
        int MaxLevel = HeroAbility.self.GetMaxLimit_ByHeroType( abilityType,heroType)-1;
        string TrainStr = string.Empty;
        // Only ability type 8 shows a level counter and refreshes the cost; with Level 2 and
        // MaxLevel 4 the name gets " 2/4" and the cost of AbilityID + 1 is shown.
        if (abilityType == 8)
        {
            TrainStr = " " + Level + "/" + MaxLevel;
            Debug.Log("Level:" + Level + "  max:" + MaxLevel);
            fn_SetAbilityName_Cost(Level < MaxLevel);
        }
        NameLab.transform.Find("Text_Name").GetComponent<Text>().text = strary[0]  + TrainStr;
    }



	public void OnPointerClick(PointerEventData eventData)
    {

        if (delay < ConfigScript.ClickTimeRange)
        {
            Debug.Log("OnPointerClick 判断各种状态，显示信息或确定弹窗  ID:" +AbilityID);



            if ( state == STATE.STATE_ON  )
            { 
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_HasAbility"));
            }
            else if (state == STATE.STATE_ACTIVABLE)
            {
                // Ability points are read from the hero currently open in HeroAbility.
                System.Collections.Generic.Dictionary<string, int> HeroDict = UI.inst.player().GetHeroInfoDict(HeroAbility.self.OpenHeroID);

                if (HeroDict["AbilityPoint"] >= CostValue)
                {
                    Debug.Log("允许解锁能力(弹窗)");
					HeroAbility.self.fn_OpenAddAbility(AbilityID,GetComponent<RectTransform>());
                }
                else
                {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_NotEnoughAbility"));
                }
            }else if (state == STATE.STATE_OFF)
            {
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_NotOnAbility"));
			} else if (state == STATE.STATE_NOTLEARNABLE) {
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NOTLEARNABLE"));
			}
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;
        delay = Time.time;
        StartCoroutine(IE_WaitIconShowTime());
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;
        delay = Time.time - delay;

        HeroAbility.self.fn_CloseAbilityTips();
    }

    IEnumerator IE_WaitIconShowTime()
    {
        yield return new WaitForSeconds(ConfigScript.ClickTimeRange);
        if (isDown)
            HeroAbility.self.fn_OpenAbilityTips(AbilityID,Level, GetComponent<RectTransform>().anchoredPosition,state);
    }
}
