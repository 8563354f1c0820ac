/*
 * Fills a list of soldier strategy entries from JSonLoader's Book5_SoldierStrList with the same
 * scheme as the hero strategy list. The difference is that child 1 receives the number and child 2
 * the introduce text. fn_Init_GetListData builds one id/numId dictionary per JSON row and stores
 * this instance in the static self. fn_SetParament re-reads numId and introduce from jsonScript by
 * that id. fn_RefurbishShow is empty, so Text_Num is not written by this class.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;

public class Book5_SoldierStrategy : CopyItem.Root_SetParament
{
    public static Book5_SoldierStrategy self;
    public Text Text_Num;

    void Awake()
    {
        fn_SetInitParament();
    }
    
    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        // Self is set only once the list data has been requested, not in Awake.
        self = this;
        List<Dictionary<string, int>> DictList = new List<Dictionary<string, int>>();
        for (int i = 0; i < JSonLoader.self.Book5_SoldierStrList.Count; i++)
        {
            JsonData CurData = JSonLoader.self.Book5_SoldierStrList[i];
            Dictionary<string, int> Dict_Temp = new Dictionary<string, int>();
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

        if (CurItem == null)
        {
            CurItem = fn_GetItemRect(i);
        }

        // Child 2 is bound to F_numNot and child 1 to F_numYes, the reverse of the hero strategy
        // list. As a result fn_SetNum below writes into child 1, and the introduce text lands on
        // child 2.
        GameObject F_numNot = CurItem.GetChild(2).gameObject;
        GameObject F_numYes = CurItem.GetChild(1).gameObject;
        GameObject F_Top = CurItem.GetChild(0).gameObject;

        int CurId = DictList[i]["id"];
        // Int.Parse throws if the looked-up numId is not an integer string.
        int curNum = int.Parse(jsonScript.GetTableInfo(jsonScript.Book5_SoldierStrList, CurId, "numId").ToString());
        string introduce = jsonScript.GetTableInfo(jsonScript.Book5_SoldierStrList, CurId, "introduce").ToString();

        // A numId of 0 shows only child 0, carrying the introduce text.
        if (curNum == 0)
        {
            F_Top.SetActive(true);
            F_numYes.gameObject.SetActive(false);
            F_numNot.SetActive(false);

            F_Top.GetComponent<Text>().text = introduce;
        }
        else
        {
            fn_SetNum(F_numYes.GetComponent<Text>(), curNum);

            bool Unlock = true;
            if (!Unlock)
            {
                F_Top.SetActive(true);
                F_numYes.gameObject.SetActive(true);
                F_numNot.SetActive(false);

                F_Top.GetComponent<Text>().text = "未 知";
            }
            else
            {
                // Unlock is fixed to true above, so every numbered entry ends up here. Child 0 is
                // hidden, child 1 shows the number and child 2 the introduce text.
                F_Top.SetActive(false);
                F_numYes.gameObject.SetActive(true);
                F_numNot.SetActive(true);
                F_numNot.GetComponent<Text>().text = introduce;
            }
        }
    }


    public override void fn_RefurbishShow()
    {
    }
    public override void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }
}
