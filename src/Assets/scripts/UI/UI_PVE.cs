/*
 * Builds and drives a PVE menu with four parts: a scrollable list of challenge items built from
 * the IllusoryJson table, a collapsible panel holding that list, two buttons placed under the
 * panel, and an overlay frame filled from RandomMap. fn_Init must be called from outside, since
 * Start does nothing. It caches the panel and label, creates the items, then marks them from the
 * player's MapParamArray[0] progress. The panel height decides the button positions, so every
 * resize is followed by Sub_SetIllRectPos.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_PVE : MonoBehaviour {

    /// <summary>
    /// Set in fn_Init, so it stays null until that call.
    /// </summary>
    public static UI_PVE self;

    public GameObject Black_EntryIllusory;
    public RectTransform ButtonRect_EntryMatch, ButtonRect_EntryIllusory,Ref_SoldierItem,Scrooll_Parent;
    public Sprite[] MaskBars = new Sprite[3];
    private RectTransform Panel_Soldiers;
    private Text Text_SoldiersDoneShow;
    public AnimationCurve AnimCurve;
    /// <summary>
    /// Full open height of Panel_Soldiers, stored once in fn_CreateItems and used as the target of
    /// every expand animation.
    /// </summary>
    private float PanelHeight;
    /// <summary>
    /// isExpend tells whether the panel is open. RunExpend is true while the expand coroutine runs
    /// and blocks a second start.
    /// </summary>
    private bool isExpend;
    private bool RunExpend;

    /// <summary>
    /// X offsets of the mask text: DonePosX for done or locked items, CurPosX for the current item.
    /// </summary>
    private int DonePosX = 36;
    private int CurPosX = 12;

    void Start () {
    }
	
    public void fn_Init()
    {
        self = this;
        Panel_Soldiers = transform.FindChild("Panel_Soldiers").GetComponent<RectTransform>();
        Text_SoldiersDoneShow = transform.FindChild("Button_Soldiers/Text_base").GetComponent<Text>();
        fn_CreateItems();
        fn_SetTutMenuInfo_PVE();
        fn_SetSoldierMenuInfo_PVE();
    }

	private void fn_CreateItems()
    {
        int Vertical = 10;
        // Row pitch is the item height plus a 10-unit gap. With an 80-high item, row i sits at -90
        // * (i - 1), so rows 1, 2 and 3 land at 0, -90 and -180.
        float ItemHight = Ref_SoldierItem.sizeDelta.y + Vertical;
        for(int i=1;i<JSonLoader.self.IllusoryJson.Count;i++)   //（第0行为空）
        {
            RectTransform CurItem = Instantiate(Ref_SoldierItem);
            CurItem.name = "SoldierItem_" + i;
            CurItem.SetParent(Scrooll_Parent);
            CurItem.anchoredPosition3D = new Vector3(0f, -ItemHight * (i - 1), 0f);  //根据子物体索引改变
            CurItem.localScale = Vector3.one;

            string Name = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i, "Title").ToString();
            int SoldierType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i, "MapType").ToString());
            CurItem.Find("Text").GetComponent<LocalizationText>().KeyString = Name;
            // MapType is 1-based, so type 1 picks SoldierIcon[0].
            CurItem.FindChild("TypeIcon/Icon").GetComponent<Image>().sprite = GeneralResources.self.SoldierIcon[SoldierType - 1];
            Button CurButton = CurItem.GetComponent<Button>();
            CurButton.onClick.AddListener(Click_OpenIllusoryFrame);
            CurItem.Find("LockMask").gameObject.SetActive(false);
        }
        // Content height leaves out the gap after the last row, so 12 children at 90 give 1070. It
        // counts every child of Scrooll_Parent, not only the ones created here.
        Scrooll_Parent.sizeDelta = new Vector2(Scrooll_Parent.sizeDelta.x, ItemHight * Scrooll_Parent.childCount - Vertical);
        Scrooll_Parent.anchoredPosition = new Vector2(0f, Panel_Soldiers.sizeDelta.y - Scrooll_Parent.sizeDelta.y);
        // The open panel shows seven rows: 90 * 7 - 10 = 620.
        Panel_Soldiers.sizeDelta = new Vector2(Panel_Soldiers.sizeDelta.x, ItemHight * 7 - Vertical);  //--7个item
        Sub_SetIllRectPos();
        PanelHeight = Panel_Soldiers.sizeDelta.y;
        // A nonzero progress value starts the panel open; zero starts it closed.
        fn_ExpendScrooll(UI.inst.player().MapParamArray[0] > 0 ? true : false);
    }

    private void fn_ExpendScrooll(bool OnOff)
    {
        isExpend = OnOff;
        Panel_Soldiers.sizeDelta = new Vector2(Panel_Soldiers.sizeDelta.x, OnOff ? PanelHeight : 0f);
        Sub_SetIllRectPos();
    }

    private void Sub_SetIllRectPos()
    {
        // The match button sits 10 units below the panel's bottom edge, and the illusory button
        // sits directly below it. Example: panel y -100 and height 620 put the match button at
        // -730.
        float AnchorPosY = Panel_Soldiers.anchoredPosition.y - Panel_Soldiers.sizeDelta.y - 10;

        ButtonRect_EntryMatch.anchoredPosition = new Vector2(0f, AnchorPosY);
        ButtonRect_EntryIllusory.anchoredPosition = new Vector2(0f, AnchorPosY - ButtonRect_EntryMatch.sizeDelta.y);
    }

    public void fn_SetTutMenuInfo_PVE()
    {
        GameObject TutFinishLab = transform.FindChild("Button_Tut/FinishLab").gameObject;
        TutFinishLab.SetActive(UI.inst.player().isDoneBaseLevel);
    }

    public void fn_SetSoldierMenuInfo_PVE()
    {
        Button EntryIllusoryButton = ButtonRect_EntryIllusory.GetComponent<Button>();
        int State = UI.inst.player().MapParamArray[0];
        GameObject FinishLab = transform.FindChild("Button_Soldiers/FinishLab").gameObject;

        // Progress 0 means every item is finished. All rows are locked with the done mask, the
        // counter reads n / n, and only then is the entry button enabled.
        if (State == 0)
        {
            for(int i=0;i<Scrooll_Parent.childCount;i++)
            {
                Transform CurItem = Scrooll_Parent.GetChild(i);
                CurItem.GetComponent<Button>().interactable = false;
                Transform CurMask = CurItem.Find("TopMask");
                Transform Mask_Text = CurMask.Find("Text");
                CurMask.GetComponent<Image>().sprite = MaskBars[1];
                Mask_Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(DonePosX, 0);
                Mask_Text.GetComponent<LocalizationText>().KeyString = "IDS_TUT_Done";
            }
            Text_SoldiersDoneShow.text = Scrooll_Parent.childCount + " / " + Scrooll_Parent.childCount;
            EntryIllusoryButton.interactable = true;
            FinishLab.SetActive(true);
        }
        else
        {
            // Children are read in creation order, so child i matches JSON row i + 1. The row
            // whose MapType equals State becomes current and clickable. Rows before it show done;
            // rows after it, once isGotIt is set, show the locked bar. Example: State matching the
            // third child (i = 2) shows "2 / n", meaning two rows are finished. If no row matches,
            // every row shows done and the counter text is left as it was.
            bool isGotIt = false;                  //Got choose
            for (int i = 0; i < Scrooll_Parent.childCount; i++)
            {
                Transform CurItem = Scrooll_Parent.GetChild(i);
                Button CurItemButton = CurItem.GetComponent<Button>();
                Transform CurMask = CurItem.Find("TopMask");
                Transform Mask_Text = CurMask.Find("Text");

                string Name = JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, i + 1, "Title").ToString();
                int SoldierType = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.IllusoryJson, (i + 1), "MapType").ToString());
                CurItem.GetChild(0).GetComponent<LocalizationText>().KeyString = Name;

                if (SoldierType == State)
                {
                    CurItemButton.interactable = true;
                    isGotIt = true;
                    CurMask.GetComponent<Image>().sprite = MaskBars[0];
                    Mask_Text.GetComponent<LocalizationText>().KeyString = "IDS_TUT_Current";
                    Mask_Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(CurPosX, 0);
                    Text_SoldiersDoneShow.text = i + " / " + Scrooll_Parent.childCount;

                }
                else
                {
                    CurItemButton.interactable = false;
                    CurMask.GetComponent<Image>().sprite = isGotIt ? MaskBars[2] : MaskBars[1];
                    Mask_Text.GetComponent<LocalizationText>().KeyString = isGotIt ? "IDS_TUT_NotLock" : "IDS_TUT_Done";
                    Mask_Text.GetComponent<RectTransform>().anchoredPosition = new Vector2(DonePosX, 0);
                }
            }
            EntryIllusoryButton.interactable = false;
            FinishLab.SetActive(false);
        }
    }

    /// <summary>
    /// Logs id, then fills the overlay with the same steps as Click_OpenIllusoryFrame.
    /// </summary>
    public void Click_Enter_GetSoldier(int id)
    {
        Debug.Log("id:"+id);
        Black_EntryIllusory.SetActive(true);
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);
        Transform Bottom = Black_EntryIllusory.transform.FindChild("Frame/Bottom");
        Text Content2 = Black_EntryIllusory.transform.FindChild("Frame/Text_Content2").GetComponent<Text>();
        for (int i = 1; i < Bottom.childCount; i++)      //img_tag0,无法隐藏
        {
            Bottom.GetChild(i).gameObject.SetActive(false);
        }
        // Bottom children 1 and up are hidden first, then the child at index State is shown.
        // States 1 to 4 each map to one child, while child 0 stays visible.
        int State = RandomMap.self.GetIllusoryState();
        Bottom.GetChild(State).gameObject.SetActive(true);
        Content2.text = Localization.Get(fn_GetContent2Text(State));

        Text LabBottom = Black_EntryIllusory.transform.FindChild("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text Lab_Content = Black_EntryIllusory.transform.FindChild("Frame/Text_Content").GetComponent<Text>();
        // Index 0 goes to the bottom label and index 1 to the main content text.
        string[] Titles = RandomMap.self.GetIllusoryTitle();
        LabBottom.text = Localization.Get(Titles[0]);
        Lab_Content.text = Localization.Get(Titles[1]);

        Text God = Black_EntryIllusory.transform.FindChild("Frame/Text_God").GetComponent<Text>();
        God.text = Localization.Get(RandomMap.self.GetIllusoryGod());
    }
   

    public void Click_OpenIllusoryFrame()
    {
        Black_EntryIllusory.SetActive(true);
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);
        Transform Bottom = Black_EntryIllusory.transform.FindChild("Frame/Bottom");
        Text Content2 = Black_EntryIllusory.transform.FindChild("Frame/Text_Content2").GetComponent<Text>();
        for(int i=1;i<Bottom.childCount;i++)      //img_tag0,无法隐藏
        {
            Bottom.GetChild(i).gameObject.SetActive(false);
        }
        int State = RandomMap.self.GetIllusoryState();
        Bottom.GetChild(State).gameObject.SetActive(true);
        Content2.text = Localization.Get(fn_GetContent2Text(State));

        Text LabBottom = Black_EntryIllusory.transform.FindChild("Frame/BottomFrame/LabBottom/Text").GetComponent<Text>();
        Text Lab_Content = Black_EntryIllusory.transform.FindChild("Frame/Text_Content").GetComponent<Text>();
        string[] Titles = RandomMap.self.GetIllusoryTitle();
        LabBottom.text = Localization.Get(Titles[0]);
        Lab_Content.text = Localization.Get(Titles[1]);

        Text God = Black_EntryIllusory.transform.FindChild("Frame/Text_God").GetComponent<Text>();
        God.text = Localization.Get(RandomMap.self.GetIllusoryGod());
    }

    /// <summary>
    /// Turns an overlay state into a localization key; states outside 1 to 4 return an empty
    /// string.
    /// </summary>
    private string fn_GetContent2Text(int state)
    {
        string StateWord = string.Empty;
        switch (state)
        {
            case 1:     //挑战新技能
                StateWord = "IDS_ILLUSORY_NewChallenge";
                break;
            case 2:     //继续挑战上一级
                StateWord = "IDS_ILLUSORY_Continue";
                break;
            case 3:     //没有解锁技能
                StateWord = "IDS_ILLUSORY_GoldRefurbish";
                break;
            case 4:     //上次挑战失败
                StateWord = "IDS_ILLUSORY_LoseRestart";
                break;
        }
        return StateWord;
    }

    public void Click_ExpendSoldiers()
    {
        if (!RunExpend)
        {
            StartCoroutine(IE_ExpendSoldiers());
        }
    }

    /// <summary>
    /// Runs for about a third of a second, since delay grows by 3 per second. When closing, the
    /// curve is read backwards from 1 to 0. isExpend flips only at the end, so during the run it
    /// still names the starting state.
    /// </summary>
    IEnumerator IE_ExpendSoldiers()
    {
        RunExpend = true;
        float delay = 0f;
        while (delay < 1f)
        {
            delay += Time.deltaTime * 3f;
            Panel_Soldiers.sizeDelta = new Vector2(Panel_Soldiers.sizeDelta.x, Mathf.Lerp(0f, PanelHeight, AnimCurve.Evaluate(isExpend ? 1f - delay : delay)));
            Sub_SetIllRectPos();
            yield return null;
        }
        RunExpend = false;
        isExpend = !isExpend;
    }
}
