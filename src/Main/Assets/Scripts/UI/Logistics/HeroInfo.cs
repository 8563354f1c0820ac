/*
 * Fills a hero detail panel from one row of the hero skill table. fn_SetHeroInfo looks up the row
 * by hero id and writes numbers, localized names and star ratings into labels found by path under
 * InfoGroup. It takes the icon and class sprites from GeneralResources and points the guide button
 * at the hero's tactics entry. SetRectText resizes a text box to fit its new content, and
 * SoldierInfo calls it as well.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;
using UnityEngine.UI;


public class HeroInfo : MonoBehaviour {

    public RectTransform InfoGroup;

    public Text Text_Name;
    public Text Text_SkillName;
    public Text Text_StrNum;
    public Image Image_Class;
    public Text Text_Introduce;
    public Text Text_Skill;
    
    public ClickScroollGuide GuideButton;

    public RectTransform PickFrame;
	// Use this for initialization
	void Start ()
    {
	    
	}

    /// <summary>
    /// The empty text is measured first to get a base height of about one line, and only then is
    /// the real string assigned. The new height is base * (content / base + 1), which is the
    /// content height plus one base line. For example, a base of 20 and content of 60 give 20 * (3
    /// + 1) = 80. The width is kept.
    /// </summary>
    public void SetRectText(Text TextComp, string String)
    {
        TextComp.text = string.Empty;
        float Origional = TextComp.preferredHeight;
        TextComp.text = String;
        RectTransform rect = TextComp.GetComponent<RectTransform>();
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, (Origional * (TextComp.preferredHeight / Origional + 1)));
    }

    public void fn_SetHeroInfo(int HeroId)
    {
        JsonData data = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, HeroId);
        // Hero ids start at 1 while the sprite arrays are zero-based, so id 1 uses HeroIcon[0];
        // the same shift applies to HeroType below.
        InfoGroup.FindChild("Sprite_BG/Sprite_Icon").GetComponent<Image>().sprite = GeneralResources.self.HeroIcon[HeroId - 1];

        Text_StrNum.text = data["strength"].ToString();

        LocalizationText Text_PowerCD = InfoGroup.FindChild("Text_PW_CD").GetComponent<LocalizationText>();
        int Value_Power = int.Parse(data["power"].ToString());
        // A positive power value selects the max-power label key; zero or less switches the label
        // to the cooldown key, and the value shown below becomes coolDown instead of power.
        Text_PowerCD.KeyString = (Value_Power > 0) ? "IDS_HEROINFO_MaxPower" : "IDS_HEROINFO_CoolDown";

        InfoGroup.FindChild("Text_AP").GetChild(0).GetComponent<Text>().text = data["actionCost"].ToString();
        InfoGroup.FindChild("Text_PW_CD").GetChild(0).GetComponent<Text>().text = (Value_Power > 0) ? Value_Power.ToString() : data["coolDown"].ToString();
        InfoGroup.FindChild("Text_SkillNum").GetChild(0).GetComponent<Text>().text = data["useNum"].ToString();

        // The localized string is a '|'-separated list that classLimit indexes directly, so
        // classLimit must be a valid position in that list.
        string[] solor = Localization.Get("IDS_HEROINFO_SoldierLevelFull").Split('|');
        InfoGroup.FindChild("Text_SolLV").GetChild(0).GetComponent<Text>().text = solor[int.Parse(data["classLimit"].ToString())];

        int Value_Effect = int.Parse(data["effectStrength"].ToString());
        int Value_EaseUse = int.Parse(data["howEasy"].ToString());
        int Value_UseRate = int.Parse(data["useFrequent"].ToString());

        // This builds a five-slot rating: 3 gives "★★★☆☆" and 0 gives "☆☆☆☆☆". A value above 5 is
        // not trimmed and shows more than five stars.
        InfoGroup.FindChild("Text_EffectLV").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(Value_Effect, '★').PadRight(5, '☆');
        InfoGroup.FindChild("Text_EaseUseLV").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(Value_EaseUse, '★').PadRight(5, '☆');
        InfoGroup.FindChild("Text_UseRateLV").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(Value_UseRate, '★').PadRight(5, '☆');

        Text_Name.text = Localization.Get(data["heroName"].ToString());
        Text_SkillName.text = "<" + Localization.Get(data["skillName"].ToString()) + ">";
        Image_Class.sprite = GeneralResources.self.HeroType[int.Parse(data["heroType"].ToString()) - 1];

        SetRectText(Text_Skill, Localization.Get(data["skillIntroduce"].ToString()) + "\n\n\n" + Localization.Get(data["skillSpecial"].ToString()));
        SetRectText(Text_Introduce, Localization.Get(data["heroIntroduce"].ToString()));

        // Hero entries use guide id 3 here, while SoldierInfo uses 4 for soldier entries.
        GuideButton.GuideId = 3;
        GuideButton.GuidePos = int.Parse(data["tacticsID"].ToString());

        // Both text boxes go back to their anchor origin after resizing, which shows each from its
        // top.
        Text_Introduce.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Text_Skill.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }


}
