/*
 * Player profile panel that fills a details view from a server dictionary and handles renaming for
 * a gold cost. Click_ViewSelfPlayerInfo asks the server for the player's own details by selfID.
 * fn_ViewPlayerInfo writes such a dictionary into fixed paths under Bottom, then switches to the
 * player info scene. A rename is checked against gold and the current name before reqChangeName is
 * sent. fn_respMoidName then refreshes the name label from the avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// Set only by fn_Init, so it stays null until fn_Init is called.
    /// </summary>
    public static PlayerInfo self;

    public UI_ShowMode ShowScript;
    public CJ_SetParament CJScript;
    public GeneralResources ResScript;
    public GameObject ModifButton;
    public GameObject Black_ModifName;
    public InputField inputField_Rename;

    public string PlayerName = "东方霸主";
    public GeneralResources.CountryName PlayerCountry = GeneralResources.CountryName.秦;
    public int ComandNum = 2;
    public int ComandNumMax = 3;

    public bool RevoltOk = false;
    public void fn_Init()
    {
        self = this;
    }
    void Start()
    {
        fn_InitPlaceholderText();
    }
    void fn_InitPlaceholderText()
    {
        inputField_Rename.transform.Find("Placeholder").GetComponent<Text>().text = Localization.Get("IDS_LOGIN_PlayerName");
    }
    /// <summary>
    /// Shows or hides child 1 of every row under the scroll list's content, using the same flag for
    /// all rows.
    /// </summary>
    public void Click_FightList(bool Self_Other)
    {
        Transform obj = transform.Find("ScroollList_State").GetChild(0).GetChild(0);
        for (int i = 0; i < obj.childCount; i++)
        {
            obj.GetChild(i).GetChild(1).gameObject.SetActive(Self_Other);
        }
    }
    /// <summary>
    /// Every key read here must exist, or the indexer throws. The int and ulong casts unbox, so
    /// values must be boxed as exactly those types.
    /// </summary>
    public void fn_ViewPlayerInfo(Dictionary<string, object> PLAYER_DETAILS_INFO)
    {
        KBEngine.Avatar player1 = UI.inst.player();

        int official = (int)PLAYER_DETAILS_INFO["official"];
        Transform BottomObj = transform.FindChild("Bottom");

        Text Text_Name = BottomObj.FindChild("PlayerName/Text_Name").GetComponent<Text>();
        Text Text_Country = BottomObj.FindChild("Image_Country/Text_Value").GetComponent<Text>();
        Text Text_Official = BottomObj.FindChild("Image_Official/Text_Value").GetComponent<Text>();
        Text Text_Heros = BottomObj.FindChild("Image_Heros/Text_Value").GetComponent<Text>();
        Text Text_LoginDay = BottomObj.FindChild("Image_LoginDay/Text_Value").GetComponent<Text>();
        Text Text_IllusoryNum = BottomObj.FindChild("Image_IllusoryNum/Text_Value").GetComponent<Text>();
        Text Text_MatchWin = BottomObj.FindChild("Image_MatchWin/Text_Value").GetComponent<Text>();
        Text Text_ComboNum = BottomObj.FindChild("Image_ComboNum/Text_Value").GetComponent<Text>();
        Text Text_QunYingWin = BottomObj.FindChild("Image_QunYingWin/Text_Value").GetComponent<Text>();
        Text Text_DianFeng3Num = BottomObj.FindChild("Image_DianFeng3Num/Text_Value").GetComponent<Text>();
        Text Text_DianFeng1Num = BottomObj.FindChild("Image_DianFeng1Num/Text_Value").GetComponent<Text>();

        Text_Name.text = PLAYER_DETAILS_INFO["name"].ToString();
        Text_Country.text = Z_SelectCountry.self.fn_GetStateKeyName((int)PLAYER_DETAILS_INFO["state"]);
        Text_Official.text = "士";
        Text_Heros.text = PLAYER_DETAILS_INFO["herosNum"].ToString();
        Text_LoginDay.text = PLAYER_DETAILS_INFO["loginAccDateNum"].ToString();
        Text_IllusoryNum.text = PLAYER_DETAILS_INFO["illusoryFinishTimes"].ToString();
        Text_MatchWin.text = PLAYER_DETAILS_INFO["winCount"].ToString();
        Text_ComboNum.text = PLAYER_DETAILS_INFO["maxComboWin"].ToString();
        Text_QunYingWin.text = PLAYER_DETAILS_INFO["ladderLevelMax"].ToString();
        Text_DianFeng3Num.text = PLAYER_DETAILS_INFO["ladderSeniorTopThreeTimes"].ToString();
        Text_DianFeng1Num.text = PLAYER_DETAILS_INFO["ladderSeniorChampionTimes"].ToString();

        // The rename button appears only when the viewed id matches the local player's.
        bool isSelf = player1.selfID == (ulong)PLAYER_DETAILS_INFO["id"];
        ModifButton.SetActive(isSelf);

        // The panel is filled before the scene switch.
        ShowScript.fn_SwitchUIScene(UI_ShowMode.SwitchedScene.N_PlayerInfo, false);
    }
    public void Click_ViewSelfPlayerInfo()
    {
        KBEngine.Avatar player1 = UI.inst.player();
        player1.reqPlayerDetailsInfo(player1.selfID);
    }
    /// <summary>
    /// Opening the rename panel needs at least 50 gold; Click_ModifName repeats the same check
    /// before sending.
    /// </summary>
    public void Click_OpenModifNamePanel()
    {
        if ((int)UI.inst.player().getDefinedProperty("gold") >= 50)
        {
            Black_ModifName.SetActive(true);
        }
        else
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_NotGold"));
        }
    }
    public void Click_ModifName()
    {
        KBEngine.Avatar player1 = UI.inst.player();
        if ((int)player1.getDefinedProperty("gold") >= 50)
        {
            // A blank name and one equal to the current name are each refused with a notice; the
            // panel closes only when the request is sent.
            if (inputField_Rename.text.Trim() != string.Empty)
            {
                if (inputField_Rename.text.Trim() != player1.avatarName)
                {
                    player1.reqChangeName(inputField_Rename.text);
                    Black_ModifName.SetActive(false);
                }
                else
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_SameName"));
                }
            }
            else
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustInputName"));
            }
        }
        else
        {
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_PLAYERINFO_NotGold"));
        }
    }
    public void fn_respMoidName()
    {
        // The label reads the name from the avatar rather than from the input, so it shows
        // whatever name the avatar holds.
        transform.FindChild("Bottom/PlayerName/Text_Name").GetComponent<Text>().text = UI.inst.player().avatarName;
    }
}
