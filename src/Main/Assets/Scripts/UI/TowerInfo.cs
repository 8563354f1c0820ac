/*
 * Drives a tower info popup. fn_SetBaseInfo fills in the fixed stats and flag and hides the
 * optional labels and every action button after the first. One state setter then writes the status
 * text, turns on its labels and buttons and moves the close button aside. The setters are the
 * fn_SetTowerInfo overloads, fn_Revoltable, fn_RevoltUnable and fn_SetTowerInfo_King. No setter
 * hides anything, so calling one without fn_SetBaseInfo first leaves earlier buttons visible. The
 * Click_ methods are button callbacks that send the player to a scene through UI_ShowMode.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerInfo : MonoBehaviour
{
    public enum TowerState
    {
        EmptyOrSdandard,
        ContendEmpty,
        Attackable,
        EnterFight,
        Revoltable,
        RevoltUnable,
        ContinueRevolt,
        JoinRevoltFight,
        HelpRevolter,
        HelpKing,
        WithstandRevolt
    }

    public Text Text_TowerName;
    public Text Text_Defense;
    public Text Text_Density;
    public Text Text_DensityDefAdd;
    public Text Text_Isolate;
    public Text Text_AddLimit;

    public Text Text_State;

    public Text Text_Peoples;
    public Text Text_Comand;

    public GameObject Label_Peoples;
    public GameObject Label_Comand;

    public Image Img_TowerCountry;

    public Transform Buttons;

    public GameObject Button_Attack;
    public GameObject Button_AttackNo;
    public GameObject Button_EnterFight;
    public GameObject Button_ContendTower;
    public GameObject Button_Revolt;
    public GameObject Button_ContinueRevolt;
    public GameObject Button_HelpRevolter;
    public GameObject Button_HelpKing;
    public GameObject Button_WithstandRevolt;

    public RectTransform Button_Close;

    public UI_ShowMode UIScript;
    public GeneralResources ResScript;
    public DnyamicInfoManager DnyInfoManager;

    public GameObject[] ButtonsArray = new GameObject[9];
    /// <summary>
    /// Start replaces this with the array from ResScript, so the eight-slot allocation matters only
    /// before Start runs.
    /// </summary>
    Sprite[] FlagSprites = new Sprite[8];
    // Use this for initialization
    void Start()
    {
        FlagSprites = ResScript.FlagSprites;
    }


    /// <summary>
    /// Maps isolation levels 0 to 5 to an upper limit that falls from 100 to 30, so 4 gives 50. Any
    /// value outside 0–5 gives 0.
    /// </summary>
    int fn_CalculateLimitUp(int Isolate)
    {
        int Return = 0;
        switch (Isolate)
        {
            case 0:
                Return = 100;
                break;
            case 1:
                Return = 90;
                break;
            case 2:
                Return = 80;
                break;
            case 3:
                Return = 70;
                break;
            case 4:
                Return = 50;
                break;
            case 5:
                Return = 30;
                break;
        }
        return Return;
    }
    /// <summary>
    /// No listed country uses index 0. A country not listed returns null, which clears the flag
    /// image.
    /// </summary>
    Sprite fn_GetCountryFlag(GeneralResources.CountryName Country)
    {
        Sprite ReturnImage = null;
        switch (Country)
        {
            case GeneralResources.CountryName.齐:
                ReturnImage = FlagSprites[1];
                break;
            case GeneralResources.CountryName.楚:
                ReturnImage = FlagSprites[2];
                break;
            case GeneralResources.CountryName.燕:
                ReturnImage = FlagSprites[3];
                break;
            case GeneralResources.CountryName.韩:
                ReturnImage = FlagSprites[4];
                break;
            case GeneralResources.CountryName.赵:
                ReturnImage = FlagSprites[5];
                break;
            case GeneralResources.CountryName.魏:
                ReturnImage = FlagSprites[6];
                break;
            case GeneralResources.CountryName.秦:
                ReturnImage = FlagSprites[7];
                break;
        }
        return ReturnImage;
    }

    public void fn_SetBaseInfo(string TowerName, GeneralResources.CountryName Country, int Defense, int Density, int AdditionDefense, int Isolate)
    {
        Text_TowerName.text = TowerName;
        Text_Defense.text = Defense.ToString();
        Text_Density.text = Density.ToString();
        Text_DensityDefAdd.text = AdditionDefense.ToString();
        Text_Isolate.text = Isolate.ToString();
        Text_AddLimit.text = fn_CalculateLimitUp(Isolate).ToString();
        Img_TowerCountry.sprite = fn_GetCountryFlag(Country);

        // The popup is reset here, so this must be called before the state setter for the same
        // tower.
        fn_OffAll();
    }

    void fn_OffAll()
    {
        Label_Peoples.SetActive(false);
        Label_Comand.SetActive(false);

        // The loop starts at child 1, so the first child of Buttons stays as it is and every later
        // child is hidden.
        for (int i = 1; i < Buttons.childCount; ++i)
        {
            Buttons.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// This only writes status text and centres the close button, and it turns on no action button.
    /// The value "无" is shown as is, an attacker equal to the tower's country is shown as an
    /// uprising, and any other attacker is shown as an attack by that country.
    /// </summary>
    public void fn_SetTowerInfo(string AttackCountry, string TowerCountry)
    {
        if (AttackCountry == "无")
        {
            Text_State.text = "无";

        }
        else if (AttackCountry == TowerCountry)
        {
            Text_State.text = "发生起义";
        }
        else
        {
            Text_State.text = "被" + AttackCountry + "国进攻";
        }
        // Close button offsets used in this class: centred with no action button, 110 when one
        // action button is shown, 150 when both help buttons are shown.
        Button_Close.anchoredPosition = Vector2.zero;
    }

    /// <summary>
    /// For the player's own empty tower waiting to be taken: shows the number of contenders and the
    /// contend button.
    /// </summary>
    public void fn_SetTowerInfo(int ContendNum)
    {
        Text_State.text = "我方空城，待争夺";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = ContendNum.ToString();
        Button_ContendTower.SetActive(true);
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }

    /// <summary>
    /// A positive command count shows the Attack button; zero or less shows AttackNo instead. The
    /// label reads as a fraction, such as "3/5".
    /// </summary>
    public void fn_SetTowerInfo(int ComandNum, int ComandNumMax)
    {
        if (ComandNum > 0)
            Button_Attack.SetActive(true);
        else
            Button_AttackNo.SetActive(true);

        Text_State.text = "可进攻";
        Label_Comand.SetActive(true);
        Text_Comand.text = ComandNum.ToString() + "/" + ComandNumMax.ToString();
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }

    /// <summary>
    /// For a tower under attack: shows the enter-fight button and both sides' counts as "attacker
    /// country count - tower country count".
    /// </summary>
    public void fn_SetTowerInfo(string AttackCountry, int AttackNum, string TowerCountry, int TowerNum)
    {
        Button_EnterFight.SetActive(true);

        Text_State.text = "被" + AttackCountry + "国进攻";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = AttackCountry + "国" + AttackNum.ToString() + " - " + TowerCountry + "国" + TowerNum.ToString();
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }

    /// <summary>
    /// This and fn_RevoltUnable use the same revolt button and differ only in its interactable flag
    /// and the status text.
    /// </summary>
    public void fn_Revoltable()
    {
        Button_Revolt.SetActive(true);
        Button_Revolt.GetComponent<Button>().interactable = true;
        Text_State.text = "都城，可发动起义";
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }
    public void fn_RevoltUnable()
    {
        Button_Revolt.SetActive(true);
        Button_Revolt.GetComponent<Button>().interactable = false;
        Text_State.text = "都城，起义条件不足";
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }
    /// <summary>
    /// For an uprising started by the named player: shows the continue button and the rebel count.
    /// </summary>
    public void fn_SetTowerInfo(string PlayerName, int RevoltNum)
    {
        Button_ContinueRevolt.SetActive(true);
        Text_State.text = PlayerName + "发动起义";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = RevoltNum.ToString();
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }
    /// <summary>
    /// Both help buttons are shown and both can be pressed.
    /// </summary>
    public void fn_SetTowerInfo(string PlayerName, int RevoltNum, int TowerNum)
    {
        Button_HelpRevolter.SetActive(true);
        Button_HelpKing.SetActive(true);
        Button_HelpRevolter.GetComponent<Button>().interactable = true;
        Button_HelpKing.GetComponent<Button>().interactable = true;

        Text_State.text = PlayerName + "发动起义";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = "义军" + RevoltNum.ToString() + " - 国君" + TowerNum.ToString();
        Button_Close.anchoredPosition = new Vector2(150f, 0f);
    }

    /// <summary>
    /// Both help buttons stay visible, but only one can be pressed: true leaves help-revolter
    /// usable, false leaves help-king usable.
    /// </summary>
    public void fn_SetTowerInfo(string PlayerName, int RevoltNum, int TowerNum, bool Revolter_King)
    {
        Button_HelpRevolter.SetActive(true);
        Button_HelpKing.SetActive(true);

        if (Revolter_King)
        {
            Button_HelpRevolter.GetComponent<Button>().interactable = true;
            Button_HelpKing.GetComponent<Button>().interactable = false;
        }
        else
        {
            Button_HelpRevolter.GetComponent<Button>().interactable = false;
            Button_HelpKing.GetComponent<Button>().interactable = true;
        }

        Text_State.text = PlayerName + "发动起义";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = "义军" + RevoltNum.ToString() + " - 国君" + TowerNum.ToString();
        Button_Close.anchoredPosition = new Vector2(150f, 0f);
    }
    /// <summary>
    /// The ruler's view of an uprising: shows only the withstand button together with both sides'
    /// counts.
    /// </summary>
    public void fn_SetTowerInfo_King(string PlayerName, int RevoltNum, int TowerNum)
    {
        Button_WithstandRevolt.SetActive(true);
        Text_State.text = PlayerName + "发动起义";
        Label_Peoples.SetActive(true);
        Text_Peoples.text = "义军" + RevoltNum.ToString() + " - 国君" + TowerNum.ToString();
        Button_Close.anchoredPosition = new Vector2(110f, 0f);
    }


    /// <summary>
    /// Every callback below with a body passes a target scene to UIScript.fn_QuickEnterScene, and
    /// each uses the encounter scene except Click_ContendTower.
    /// </summary>
    public void Click_EnterEncounter()
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }
    public void Click_EnterEncounterNo()
    {

    }

    public void Click_EnterFight()
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }

    public void Click_Defense()
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }

    /// <summary>
    /// This is the only callback that opens the contend scene instead of the encounter scene.
    /// </summary>
    public void Click_ContendTower()
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.I_Contend);
    }
    public void Click_Revolt(bool isStart)
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }

    public void Click_ContinueRevolt(bool Revolter_King)
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }
    public void Click_WithstandRevolt()
    {
        UIScript.fn_QuickEnterScene(UI_ShowMode.SwitchedScene.H_Encounter);
    }
    void Update()
    {

    }

}
