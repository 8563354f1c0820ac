/*
 * Drives a list of hero strategy entries built from JSonLoader's Book4_HeroStrList. Awake runs the
 * base class setup, and fn_Init_GetListData turns each JSON row into an id/numId dictionary and
 * publishes this instance in the static self. fn_SetParament then fills each visible row by
 * looking its id up again through jsonScript. It picks one of three layouts from the numId and
 * from whether the player holds that strategy. fn_RefurbishShow writes the held-versus-total count
 * into Text_Num.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class Book4_HeroStrategy : CopyItem.Root_SetParament
{
    public static Book4_HeroStrategy self;

    public Text Text_Num;

    void Awake()
    {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        // Self is assigned here rather than in Awake, so it stays null until fn_Init_GetListData
        // has run.
        self = this;

        List<Dictionary<string, int>> DictList = new List<Dictionary<string, int>>();
        for (int i = 0; i < JSonLoader.self.Book4_HeroStrList.Count; i++)
        {
            JsonData CurData = JSonLoader.self.Book4_HeroStrList[i];
            Dictionary<string, int> Dict_Temp = new Dictionary<string, int>();
            // Int.Parse throws if a row's id or numId is not an integer string, which stops the
            // whole list build.
            Dict_Temp.Add("id", int.Parse(CurData["id"].ToString()));
            Dict_Temp.Add("numId", int.Parse(CurData["numId"].ToString()));
            DictList.Add(Dict_Temp);
        }
        return DictList;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }
        KBEngine.Avatar player = UI.inst.player();

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        GameObject F_Top = CurItem.GetChild(0).gameObject;
        GameObject F_numNot = CurItem.GetChild(1).gameObject;
        GameObject F_numYes = CurItem.GetChild(2).gameObject;

        // The id stored at row position i keys the two table lookups below, which fetch numId and
        // introduce from the same JSON list.
        int CurId = DictList[i]["id"];
        int curNum = int.Parse(jsonScript.GetTableInfo(jsonScript.Book4_HeroStrList, CurId , "numId").ToString());
        string introduce = jsonScript.GetTableInfo(jsonScript.Book4_HeroStrList, CurId, "introduce").ToString();  
        

        // A numId of 0 marks an entry without a number: only child 0 is shown, and it holds the
        // introduce text.
        if (curNum == 0)
        {
            F_Top.SetActive(true);
            F_numNot.gameObject.SetActive(false);
            F_numYes.SetActive(false);

            F_Top.GetComponent<Text>().text = introduce;
        }
        else
        {
            fn_SetNum(F_numNot.GetComponent<Text>(), curNum);

            // For numbered entries, a strategy the player does not hold shows its number with
            // fixed placeholder text on top. A held one hides the top and shows the number plus
            // the introduce text. Example: numId 5 not held gives number 5 and the placeholder.
            bool Unlock = player.fn_InStrategy_Hero(curNum);
            if (!Unlock)
            {
                F_Top.SetActive(true);
                F_numNot.gameObject.SetActive(true);
                F_numYes.SetActive(false);

                F_Top.GetComponent<Text>().text = "未 知";
            }
            else
            {
                F_Top.SetActive(false);
                F_numNot.gameObject.SetActive(true);
                F_numYes.SetActive(true);
                F_numYes.GetComponent<Text>().text = introduce;
            }
        }
    }

    public override void fn_RefurbishShow()
    {
        KBEngine.Avatar player = UI.inst.player();
        // Counts every entry in the player's StrategyList against the number of list rows, for
        // example 3 / 20.
        Text_Num.text = "获得主将策略: " + player.StrategyList.Count + " / " + DictList.Count;
    }
    public override void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }

}
