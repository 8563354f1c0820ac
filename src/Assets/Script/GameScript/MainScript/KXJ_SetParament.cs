/*
 * Fills one row of a scrolling betting list from a string table and drives the bet window opened
 * from a row's side buttons. fn_SetParament reads nine table rows for column i and writes them
 * into fixed child slots. It also computes payouts with fn_CalculateGain and decides which side
 * buttons can be pressed. Each button's P_ButtonIndex records the column and side, and
 * Click_OpenBetWindow reads it back from the selected object to seed the slider. Drag_Slider and
 * Click_AddMoney then keep AddBetMoney, the slider and the input text in step, bounded by MinNum
 * and the room left under HighLimit.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class KXJ_SetParament : CopyItem.Root_SetParament
{
    public GameObject BetWindow;
    public Text Text_Country1;
    public Text Text_Country2;
    public Text Text_City;
    Text Text_BetCountry;
    public Text Text_BetMoney;
    public Text Text_MaxNum;
    public RectTransform GreenArrow;
    /// <summary>
    /// Arrow position as authored, captured in Start; the second side mirrors it across the x axis,
    /// so Start must run before any bet window opens.
    /// </summary>
    Vector2 InitArrowPos;

    int MinNum = 10;
    /// <summary>
    /// Cap on the total bet per side: a side whose bet reaches it gets a disabled button, and the
    /// window offers at most HighLimit minus what is already bet.
    /// </summary>
    int HighLimit = 200;
    /// <summary>
    /// Amount already bet on the chosen side, parsed from the row when the window opens.
    /// </summary>
    int BetMoney;
    int AddBetMoney;           //下注的金额
    /// <summary>
    /// Room left under HighLimit; used as the slider maximum and the clamp ceiling.
    /// </summary>
    int MaxNum;

    public Slider slider;
    public Text InputText;

    EventSystem EvtSys;
    static Dictionary<string, int> nx;
    public Sprite[] FlagSprites = new Sprite[7];
    public Sprite[] ButtonSprites = new Sprite[4];
    public string[] ButtonTexts = new string[7];

    void Start()
    {
        EvtSys = EventSystem.current;
        InitArrowPos = GreenArrow.anchoredPosition;
    }
    /// <summary>
    /// Expected row layout: children 1 and 2 are the two sides (name at child 0, fight value at
    /// child 1), child 3 holds level, k, bet and payout texts, and children 5 and 6 are the side
    /// buttons.
    /// </summary>
    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Columns before CurStartPos are skipped; when no row is passed in, fn_GetItemRect
        // supplies the row for column i.
        if (i < CurStartPos) return;
        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }
        //战斗双方
        Transform TransInfo1 = CurItem.GetChild(1);
        Transform TransInfo2 = CurItem.GetChild(2);
        //赔率
        Transform TransOdds = CurItem.GetChild(3);

        Text Text_Name1 = TransInfo1.GetChild(0).GetComponent<Text>();
        Text Text_Name2 = TransInfo2.GetChild(0).GetComponent<Text>();
        Text Text_Fight1 = TransInfo1.GetChild(1).GetComponent<Text>();
        Text Text_Fight2 = TransInfo2.GetChild(1).GetComponent<Text>();
        Text Text_Level = TransOdds.GetChild(0).GetComponent<Text>();
        Text Text_State1 = TransOdds.GetChild(1).GetComponent<Text>();
        Text Text_State2 = TransOdds.GetChild(2).GetComponent<Text>();
        Text Text_Odds1 = TransOdds.GetChild(3).GetComponent<Text>();
        Text Text_Odds2 = TransOdds.GetChild(4).GetComponent<Text>();
        Text Text_Pay1 = TransOdds.GetChild(5).GetComponent<Text>();
        Text Text_Pay2 = TransOdds.GetChild(6).GetComponent<Text>();
        Text_Name1.text = Array2D_Base[0, i];
        Text_Name2.text = Array2D_Base[1, i];
        Text_Level.text = Array2D_Base[4, i];

        TransInfo1.GetComponent<Image>().sprite = FlagSprites[fn_GetFlag(Text_Name1.text)];
        TransInfo2.GetComponent<Image>().sprite = FlagSprites[fn_GetFlag(Text_Name2.text)];

        // Table rows 2 to 8 must hold integer text, since int.Parse throws on empty or non-numeric
        // text.
        int Win1 = int.Parse(Array2D_Base[2, i]);
        int Win2 = int.Parse(Array2D_Base[3, i]);
        int k1 = int.Parse(Array2D_Base[5, i]);
        int k2 = int.Parse(Array2D_Base[6, i]);
        int g1 = int.Parse(Array2D_Base[7, i]);
        int g2 = int.Parse(Array2D_Base[8, i]);
        Text_Fight1.text = Win1.ToString();
        Text_Fight2.text = Win2.ToString();
        Text_State1.text = k1.ToString();
        Text_State2.text = k2.ToString();
        Text_Odds1.text = g1.ToString();
        Text_Odds2.text = g2.ToString();
        Button Button1 = CurItem.GetChild(5).GetComponent<Button>();
        Button Button2 = CurItem.GetChild(6).GetComponent<Button>();
        P_ButtonIndex BtnIndex1 = Button1.GetComponent<P_ButtonIndex>();
        P_ButtonIndex BtnIndex2 = Button2.GetComponent<P_ButtonIndex>();
        // Both buttons store the column, and Att_Def is true only on the first side's button, so
        // Click_OpenBetWindow knows which name and bet text to use.
        BtnIndex1.ItemIndex = i;
        BtnIndex2.ItemIndex = i;
        BtnIndex1.Att_Def = true;
        BtnIndex2.Att_Def = false;
        Text ButtonText_On1 = CurItem.GetChild(5).GetChild(0).GetComponent<Text>();
        Text ButtonText_On2 = CurItem.GetChild(6).GetChild(0).GetComponent<Text>();

        // Payout stays 0 for a side with no bet yet; otherwise that side's k is passed first and
        // the other side's k second.
        int Pay1 = 0, Pay2 = 0;
        if (g1 > 0)
        {
            Pay1 = fn_CalculateGain(k1, k2, g1);
        }
        if (g2 > 0)
        {
            Pay2 = fn_CalculateGain(k2, k1, g2);
        }
        Text_Pay1.text = Pay1.ToString();
        Text_Pay2.text = Pay2.ToString();

        // With equal fight values, each side stays open while its bet is under HighLimit, showing
        // sprite and text 0 before any bet and 1 after. At or above the cap, the side is disabled
        // with text 6. A gap of two or more opens only the larger side, and only if it already has
        // a bet. Every other case, including a gap of one, disables both with text 2.
        if (Win1 == Win2)
        {
            if (g1 < HighLimit)          //获胜金额是否达上限
            {
                Button1.interactable = true;
                Button1.GetComponent<Image>().sprite = (g1 == 0) ? ButtonSprites[0] : ButtonSprites[1];
                ButtonText_On1.text = (g1 == 0) ? ButtonTexts[0] : ButtonTexts[1];
            }
            else
            {
                Button1.interactable = false;
                Button1.GetComponent<Image>().sprite = ButtonSprites[2];
                ButtonText_On1.text = ButtonTexts[6];
            }
            if (g2 < HighLimit)
            {
                Button2.interactable = true;
                Button2.GetComponent<Image>().sprite = (g2 == 0) ? ButtonSprites[0] : ButtonSprites[1];
                ButtonText_On2.text = (g2 == 0) ? ButtonTexts[0] : ButtonTexts[1];
            }
            else
            {
                Button2.interactable = false;
                Button2.GetComponent<Image>().sprite = ButtonSprites[2];
                ButtonText_On2.text = ButtonTexts[6];
            }
        }
        else if (Win1 - Win2 >= 2 && g1 > 0)     //只允许压一个攻方（战力大的一方）
        {
            Button1.interactable = true;
            Button2.interactable = false;
            Button1.GetComponent<Image>().sprite = ButtonSprites[3];
            Button2.GetComponent<Image>().sprite = ButtonSprites[2];
            ButtonText_On1.text = ButtonTexts[3];
            ButtonText_On2.text = ButtonTexts[4];
        }
        else if (Win2 - Win1 >= 2 && g2 > 0)     //只允许压一个攻方（战力大的一方）
        {
            Button1.interactable = false;
            Button2.interactable = true;
            Button1.GetComponent<Image>().sprite = ButtonSprites[2];
            Button2.GetComponent<Image>().sprite = ButtonSprites[3];
            ButtonText_On1.text = ButtonTexts[4];
            ButtonText_On2.text = ButtonTexts[3];
        }
        else
        {
            Button1.interactable = false;
            Button2.interactable = false;
            Button1.GetComponent<Image>().sprite = ButtonSprites[2];
            Button2.GetComponent<Image>().sprite = ButtonSprites[2];
            ButtonText_On1.text = ButtonTexts[2];
            ButtonText_On2.text = ButtonTexts[2];
        }


        // Alternating row tint: even columns white, odd columns cream.
        if (i % 2 == 0)
        {
            CurItem.GetComponent<Image>().color = Color.white;
        }
        else if (i % 2 == 1)
        {
            CurItem.GetComponent<Image>().color = new Color(1, 0.95f, 0.85f);
        }
    }
    /// <summary>
    /// Payout is the bet plus 80% of the bet scaled by Lost/Win. Anything above 5x the bet is cut
    /// to a fifth, and the total is capped at 10x the bet. Example with Win 100, Lost 300, bet 100:
    /// 240 + 100 = 340, and no cap applies.
    /// </summary>
    int fn_CalculateGain(int Win, int Lost, int CurBet)
    {
        int FinalNum = (int)((float)Lost / Win * CurBet * 0.8f + CurBet);
        int Limit = CurBet * 5;
        // Example with Win 10, Lost 100, bet 50: 450 exceeds 250, so (200 * 0.2) + 250 = 290,
        // which is under the 500 ceiling.
        if (FinalNum > Limit)
        {
            FinalNum = (int)((FinalNum - Limit) * 0.2f) + Limit;
        }
        int Limit_1 = CurBet * 10;
        if (FinalNum > Limit_1)
        {
            FinalNum = Limit_1;
        }
        return FinalNum;
    }
    /// <summary>
    /// Maps seven known side names to FlagSprites indices 0 to 6; any other name, including empty,
    /// falls back to 0.
    /// </summary>
    int fn_GetFlag(string CountryName)
    {
        int Index = 0;
        switch (CountryName)
        {
            case "齐": Index = 0; break;
            case "楚": Index = 1; break;
            case "燕": Index = 2; break;
            case "韩": Index = 3; break;
            case "赵": Index = 4; break;
            case "魏": Index = 5; break;
            case "秦": Index = 6; break;
            default: break;
        }
        return Index;

    }
    #region 下注窗
    /// <summary>
    /// Must be wired to a row's side button: the selected object is that button, and its parent is
    /// a row laid out as fn_SetParament expects.
    /// </summary>
    public void Click_OpenBetWindow()
    {
        BetWindow.SetActive(true);
        Transform TransPokeBuy = EvtSys.currentSelectedGameObject.transform.parent;
        Transform TransOdds = TransPokeBuy.GetChild(3);
        Text_Country1.text = TransPokeBuy.GetChild(1).GetChild(0).GetComponent<Text>().text + "国";
        Text_Country2.text = TransPokeBuy.GetChild(2).GetChild(0).GetComponent<Text>().text + "国";
        Text_City.text = TransOdds.GetChild(0).GetComponent<Text>().text;

        P_ButtonIndex BtnIndex = EvtSys.currentSelectedGameObject.GetComponent<P_ButtonIndex>();
        // The first side takes slot 1 and odds child 3, with the arrow as authored. The other side
        // takes slot 2 and odds child 4, with the arrow mirrored in x and turned 180 degrees about
        // y.
        if (BtnIndex.Att_Def)
        {
            Text_BetCountry = TransPokeBuy.GetChild(1).GetChild(0).GetComponent<Text>();
            Text_BetMoney.text = TransOdds.GetChild(3).GetComponent<Text>().text;
            GreenArrow.anchoredPosition = InitArrowPos;
            GreenArrow.eulerAngles = Vector3.zero;
        }
        else
        {
            Text_BetCountry = TransPokeBuy.GetChild(2).GetChild(0).GetComponent<Text>();
            Text_BetMoney.text = TransOdds.GetChild(4).GetComponent<Text>().text;
            GreenArrow.anchoredPosition = Vector2.Scale(InitArrowPos, new Vector2(-1, 1));
            GreenArrow.eulerAngles = new Vector3(0, 180, 0);
        }

        // The bet text must parse as an integer. Example: 50 already bet gives MaxNum 150, and the
        // slider and AddBetMoney both start at that full remainder.
        BetMoney = int.Parse(Text_BetMoney.text);
        MaxNum = HighLimit - BetMoney;
        Text_MaxNum.text = MaxNum.ToString();
        slider.maxValue = MaxNum;
        slider.value = MaxNum;
        AddBetMoney = MaxNum;

        InputText.text = MaxNum.ToString();
    }
    public void Drag_Slider()
    {
        // The slider value is truncated into AddBetMoney, while the input shows the slider's float
        // text.
        AddBetMoney = (int)slider.value;
        InputText.text = slider.value.ToString();
    }
    /// <summary>
    /// Only the sign of value matters when the amount is not a multiple of 10. Example with
    /// AddBetMoney 137: positive adds 3 to reach 140; non-positive subtracts 7 to reach 130. On an
    /// exact multiple, positive adds 10, while a negative value is applied as passed, so -10 from
    /// 130 gives 120.
    /// </summary>
    public void Click_AddMoney(int value)
    {
        int min = AddBetMoney % 10;
        if (value > 0)
        {
            value = 10 - min;
        }
        else if (min > 0)
        {
            value = -min;
        }
        // The result is kept within MinNum and MaxNum and pushed back to the slider and the input.
        AddBetMoney = Mathf.Clamp(AddBetMoney + value, MinNum, MaxNum);
        slider.value = AddBetMoney;
        InputText.text = AddBetMoney.ToString();
    }
    #endregion
}
