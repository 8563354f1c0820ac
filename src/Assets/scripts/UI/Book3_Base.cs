/*
 * Fills the basic-tactics catalogue from JSonLoader.self.Book3_BaseList, with each entry keeping
 * the row's id and numId. Rows with numId 0 are section headings drawn as brown title text. The
 * other rows are numbered entries shown as Unknown until avatar.fn_InStrategy_Hero(numId) is true,
 * and then as a name and description split from one localized string. fn_RefurbishShow leaves
 * headings out of the total and sends the counter to ZJ_ShareScript as flag 3.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

public class Book3_Base : CopyItem.Root_SetParament
{
    public static Book3_Base self;
    public Text Text_Num;

    void Awake()
    {
        fn_SetInitParament();
    }

    public override List<Dictionary<string, int>> fn_Init_GetListData()
    {
        self = this;
        var tempDictList = new List<Dictionary<string, int>>();

        for (var i = 0; i < JSonLoader.self.Book3_BaseList.Count; i++)
        {
            var temp = JSonLoader.self.Book3_BaseList[i];
            var ListData = new Dictionary<string, int>();
            ListData.Add("id", int.Parse(temp["id"].ToString()));
            ListData.Add("numId", int.Parse(temp["numId"].ToString()));
            tempDictList.Add(ListData);
        }
        // This counter uses the full row count, headings included; fn_RefurbishShow overwrites it
        // with the localized label and a total without headings.
        Text_Num.text = "基础战法: " + tempDictList.Count + " / " + tempDictList.Count;
        return tempDictList;
    }

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        if (i < CurStartPos)
        {
            return;
        }
        
        var avatar = UI.inst.player();
        if (CurItem == null)
            CurItem = fn_GetItemRect(i);
        var Sprite_BG = CurItem.FindChild("Sprite_BG").gameObject;
        var Text_Title = CurItem.FindChild("Text_Title").gameObject;
        // The local Text_Num is the cell's child; Text_Introduce here holds the Text_Name child
        // and Text_Intro the Text_Introduce child.
        var Text_Num = CurItem.FindChild("Text_Num").gameObject;
        var Text_Introduce = CurItem.FindChild("Text_Name").gameObject;
        var Text_Intro = CurItem.FindChild("Text_Introduce").gameObject;
        var index = DictList[i]["id"];
        var numId = DictList[i]["numId"];

        string HeroIntroduce = jsonScript.GetTableInfo(jsonScript.Book3_BaseList, index, "introduce").ToString();
        // numId 0 marks a heading: only the title shows, in brown, and no number is set.
        if (numId == 0)
        {
            Sprite_BG.SetActive(false);
            Text_Title.SetActive(true);
            Text_Num.gameObject.SetActive(false);
            Text_Introduce.SetActive(false);
            Text_Intro.SetActive(false);
            Text_Title.GetComponent<Text>().text = Localization.Get(HeroIntroduce);
            Text_Title.GetComponent<Text>().color = new Color(0.45f, 0.2f, 0.1f);
        }
        else
        {
            fn_SetNum(Text_Num.GetComponent<Text>(), numId);
            // Unlocking is tested with numId, the same value passed to fn_SetNum.
            if (!avatar.fn_InStrategy_Hero(numId))
            {
                Sprite_BG.SetActive(true);
                Text_Title.SetActive(true);
                Text_Num.gameObject.SetActive(true);
                Text_Introduce.SetActive(false);
                Text_Intro.SetActive(false);
                Text_Title.GetComponent<Text>().text = Localization.Get("IDS_BOOKTABLE_Unknown");
                Text_Title.GetComponent<Text>().color = Color.white;
            }
            else
            {
                Sprite_BG.SetActive(false);
                Text_Title.SetActive(false);
                Text_Num.gameObject.SetActive(true);
                Text_Introduce.SetActive(true);
                Text_Intro.SetActive(true);
                // The localized text must contain a full-width colon '：'; the part before it
                // becomes the name and the part after it the description, and without one
                // tempList[1] is out of range.
                var tempList = Localization.Get(HeroIntroduce).Split('：');
                Text_Introduce.GetComponent<Text>().text = tempList[0];
                Text_Intro.GetComponent<Text>().text = tempList[1];
            }
        }
        if (gameObject.activeSelf)
        {
            ZJ_ShareScript.self.fn_SetScrollArrowShow(Scrooll_ItemParent, 0, 0);
        }
    }

    public override void fn_RefurbishShow()
    {
        var avatar = UI.inst.player();
        // Headings are subtracted from the total: 30 rows with 5 headings give "n / 25", where n
        // is StrategyList.Count.
        var AllNum = DictList.Count;
        foreach (var m_dict in DictList)
        {
            var numId = m_dict["numId"];
            if (numId == 0)
                AllNum--;
        }
        var numText = avatar.StrategyList.Count + " / " + AllNum;
        Text_Num.text = Localization.Get("IDS_BOOKTABLE_HaveIntroduce") + numText;
        ZJ_ShareScript.self.fn_ShowText_Flag(3, numText);
    }

    public override void fn_PlaySound_SetParament()
    {
        SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa);
    }

    public void OnLocalize()
    {
        fn_RefurbishItems();

    }

    protected void OnEnable()
    {
        // Refreshing right after subscribing applies any language change made while disabled.
        LocalizationManager.OnLocalize += OnLocalize;
        OnLocalize();
    }

    protected void OnDisable()
    {
        if (LocalizationManager.OnLocalize != null)
        {
            LocalizationManager.OnLocalize -= OnLocalize;
        }
    }


}
