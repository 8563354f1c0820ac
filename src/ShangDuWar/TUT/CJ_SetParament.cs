/*
 * Fills one row of a list from column i of Array2D_Base. Row 0 holds the name, row 1 the caption,
 * row 2 the maximum and row 3 the current count. It relies on the item's child order: the name
 * under child 0, the slider as child 1 with its count text as that slider's child 1, the caption
 * as child 2, the button as child 3 and the done icon as child 4.
 */
using UnityEngine;
using UnityEngine.UI;

public class CJ_SetParament : CopyItem.Root_SetParament {

    [HideInInspector] public bool isSelf_Other;     //false,自己；  true,他人

    // Use this for initialization
    void Start () {

	}

    public override void fn_SetParament(int i, RectTransform CurItem = null)
    {
        // Indices below CurStartPos are ignored.
        if (i < CurStartPos)
        {
            return;
        }
        if (CurItem == null)
        {
            // If the caller passed no item, it is looked up by index.
            CurItem = fn_GetItemRect(i);
        }

        Text LabName = CurItem.GetChild(0).GetChild(0).GetComponent<Text>();
        LabName.text = Array2D_Base[0, i];
        // Both values go through int.Parse, so a cell that is not an integer throws here.
        int MaxNum = int.Parse(Array2D_Base[2, i]);
        int CurNum = int.Parse(Array2D_Base[3, i]);
        Transform ImgStep = CurItem.GetChild(1);
        // The division is done in float, so a current count of 3 with a maximum of 5 gives a
        // slider value of 0.6 and the label "3/5".
        ImgStep.GetComponent<Slider>().value = (float)CurNum / (float)MaxNum;
        ImgStep.GetChild(1).GetComponent<Text>().text = CurNum + "/" + MaxNum;

        Text LabTrans = CurItem.GetChild(2).GetComponent<Text>();
        LabTrans.text = Array2D_Base[1, i];

        GameObject SortBtn = CurItem.GetChild(3).gameObject;
        GameObject Got_Icon = CurItem.GetChild(4).gameObject;
        if (CurNum == MaxNum)   //达到最高等级，隐藏“升级”按钮
        {
            SortBtn.SetActive(false);
            Got_Icon.gameObject.SetActive(true);
        }
        else
        {
            // When viewing another player's list, the button stays hidden even before the maximum
            // is reached.
            SortBtn.SetActive(!isSelf_Other);  //非自时，隐藏按钮
            Got_Icon.gameObject.SetActive(false);
        }
    }
}
