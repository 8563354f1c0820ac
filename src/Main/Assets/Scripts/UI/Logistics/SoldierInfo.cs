/*
 * Fills a soldier detail panel from one row of the soldier table, looked up by id. It sets the
 * icon and rank frame from ResScript, the localized name and rank labels, HP, cost and three star
 * ratings. The intro text is sized through HeroInfo.SetRectText, the restrain text goes through
 * UI.fn_SetTextKey, and the guide button is pointed at the soldier's tactics entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using LitJson;
using UnityEngine.UI;

public class SoldierInfo : MonoBehaviour {

    public GeneralResources ResScript;
    public HeroInfo HeroInfoScript;

    public RectTransform InfoGroup;
    public RectTransform Icon_BG;
    public Text Text_Class;
    public Text Text_Level;
    public Text Text_HP;
    public Text Text_AP;
    public Text Text_Introduce;
    public Text Text_Speciality;
    public Text Text_Sologen;
    public RectTransform Text_Restrain;

    public ClickScroollGuide GuideButton;

    public UI_TouchSoldierAnim TouchScript;
    // Use this for initialization
    void Awake()
    {
    }
    public void fn_SetSoldierInfo(int SoldierId)
    {
        JsonData data = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSoldierList, SoldierId);
        // Soldier ids start at 1 while SoldierIcon is zero-based, so id 1 uses index 0.
        Icon_BG.GetComponent<Image>().sprite = ResScript.SoldierIcon[SoldierId - 1];

        // A class of 2 or 3 picks the mid or advanced rank label, and any other value falls back
        // to the basic one. The frame lookup below uses class - 1 directly, so class must be at
        // least 1 and within Icon_Frame.
        int TypeStr = int.Parse(data["class"].ToString());
        string language = "IDS_CONFIG_SoldierBas";
        if (TypeStr == 2)
            language = "IDS_CONFIG_SoldierMid";
        else if (TypeStr == 3)
            language = "IDS_CONFIG_SoldierAdv";
        Text_Level.text = Localization.Get(language);

        Icon_BG.GetChild(0).GetComponent<Image>().sprite = ResScript.Icon_Frame[TypeStr - 1];

        Text_Class.text = Localization.Get(data["name"].ToString());
        Text_HP.text = data["maxHP"].ToString();
        Text_AP.text = data["cost"].ToString();
        
        // Same five-slot star format as the hero panel, so 2 gives "★★☆☆☆".
        InfoGroup.FindChild("Text_AttLv").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(int.Parse(data["AttLv"].ToString()), '★').PadRight(5, '☆');
        InfoGroup.FindChild("Text_DefLv").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(int.Parse(data["DefLv"].ToString()), '★').PadRight(5, '☆');
        InfoGroup.FindChild("Text_EasLv").GetChild(0).GetComponent<Text>().text = string.Empty.PadRight(int.Parse(data["EasLv"].ToString()), '★').PadRight(5, '☆');
        
        // The soldier intro and the special text are joined by one blank line, and the combined
        // text is sized with the shared helper.
        HeroInfoScript.SetRectText(Text_Introduce, Localization.Get(data["soldierIntroduce"].ToString()) + "\n\n" + Localization.Get(data["specialIntroduce"].ToString()));

        UI.fn_SetTextKey(Text_Restrain.transform, data["Restrain"].ToString());

        GuideButton.GuideId = 4;
        GuideButton.GuidePos = int.Parse(data["tacticsID"].ToString());

        Text_Sologen.text = data["verseIntroduce"].ToString();
        RectTransform Rect_Introduce =Text_Introduce.GetComponent<RectTransform>();
        Rect_Introduce.anchoredPosition = Vector2.zero;
        // This overwrites the height SetRectText set, using the plain preferred height, so the
        // extra base line that helper adds does not remain for this box.
        Rect_Introduce.sizeDelta = new Vector2(Rect_Introduce.sizeDelta.x, Text_Introduce.preferredHeight);
    }
}
