/*
 * Fills rows of one list in three layouts chosen by copyMode. All values come from the base
 * class's string table Array2D_Base, whose column is the row index i. Awake finds GeneralResources
 * on the UIManager object, and it supplies hero, type, colour and equipment sprites indexed by the
 * same i. Child 0 is a top text used for uncollected or unnumbered entries, child 1 holds the
 * number, and child 2 holds the collected content.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZJ_SetParament : CopyItem.Root_SetParament
{
    GeneralResources ResourceScript;
    public ZJ_ShareScript ShareScript;
    public enum CopyMode { HERO, EQUIP, BOOK };
    public CopyMode copyMode = CopyMode.BOOK;

    public GameObject Panel_HeroInfo;

    void Awake()
    {
        // GameObject.Find runs once here; if no UIManager object exists, this line throws.
        ResourceScript = GameObject.Find("UIManager").GetComponent<GeneralResources>();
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

        GameObject F_Top = CurItem.GetChild(0).gameObject;
        GameObject F_numNot = CurItem.GetChild(1).gameObject;
        GameObject F_numYes = CurItem.GetChild(2).gameObject;

        if (copyMode == CopyMode.HERO)
        {
            string heroName = Array2D_Base[1, i];
            string title = Array2D_Base[2, i];
            string School = Array2D_Base[3, i];
            // Table row 6 holds ownership: 0 is uncollected, 1 tints the icon black and 2 leaves
            // it white. Int.Parse throws on a non-integer value.
            int OwnStatus = int.Parse(Array2D_Base[6, i]);

            // Hero entries are numbered by position, so column 0 shows 1.
            fn_SetNum(F_numNot.GetComponent<Text>(), i + 1);

            if (OwnStatus == 0)
            {
                F_Top.SetActive(true);
                F_numYes.SetActive(false);
                F_numNot.SetActive(true);
                // 未收集状态
                CurItem.GetComponent<ClickHeroIcon>().enabled = false;
            }
            else
            {
                F_Top.SetActive(false);
                F_numYes.SetActive(true);
                F_numNot.SetActive(true);
                F_numYes.GetComponent<Text>().text = School;

                F_numYes.transform.GetChild(0).GetComponent<Text>().text = heroName;

                // Every hero gets HeroType[1] as its type sprite, and the icon comes from
                // HeroIcon[i]. Background colours repeat through i modulo their count; for
                // example, with 5 colours, hero 7 gets colour 2.
                Image HeroBG = F_numYes.transform.GetChild(1).GetComponent<Image>();
                Image HeroIcon = F_numYes.transform.GetChild(2).GetComponent<Image>();
                Image HeroMask = F_numYes.transform.GetChild(3).GetComponent<Image>();
                Image HeroType = F_numYes.transform.GetChild(4).GetComponent<Image>();

                // 兵种图片
                HeroType.sprite = ResourceScript.HeroType[1];

                // 头像赋值
                HeroIcon.sprite = ResourceScript.HeroIcon[i];

                // 头像背景赋值
                HeroBG.color = ResourceScript.Hero_BGColor[i % ResourceScript.Hero_BGColor.Length];

                // 头像剪影赋值
                if (OwnStatus == 1)
                {
                    HeroIcon.color = Color.black;
                }
                else if (OwnStatus == 2)
                {
                    HeroIcon.color = Color.white;
                }
                // The click handler receives the row index as hero id and is re-enabled, because a
                // reused row may have been disabled in the uncollected branch.
                CurItem.GetComponent<ClickHeroIcon>().HeroId = i;
                CurItem.GetComponent<ClickHeroIcon>().enabled = true;

            }

        }
        else if (copyMode == CopyMode.EQUIP)
        {

            string equipName = Array2D_Base[1, i];
            string title = Array2D_Base[2, i];
            // Equipment ownership is in table row 3, and only 0 versus non-zero matters here.
            int OwnStatus = int.Parse(Array2D_Base[3, i]);

            fn_SetNum(F_numNot.GetComponent<Text>(), i + 1);

            if (OwnStatus == 0)
            {
                F_Top.SetActive(true);
                F_numYes.SetActive(false);
                F_numNot.SetActive(true);
                // 未收集状态
            }
            else
            {
                F_Top.SetActive(false);
                F_numYes.SetActive(true);
                F_numNot.SetActive(true);
                // Collected equipment shows table row 2 on child 2 and the name on child 2's first
                // child. The sprite EquipIcon[i] goes onto child 2's second child.
                F_numYes.GetComponent<Text>().text = title;

                F_numYes.transform.GetChild(0).GetComponent<Text>().text = equipName;

                Image EquipBG = F_numYes.transform.GetChild(1).GetComponent<Image>();
                Image EquipIcon = F_numYes.transform.GetChild(2).GetComponent<Image>();

                // 兵器图片
                EquipBG.sprite = ResourceScript.EquipIcon[i];
            }
        }

        else if (copyMode == CopyMode.BOOK)
        {


            string CurId = Array2D_Base[0, i];
            string introduce = Array2D_Base[1, i];
            // Only the first character of table row 2 is used as the collected flag, so 10 reads
            // as 1. An empty string makes Substring throw.
            string curNum = Array2D_Base[2, i].Substring(0,1);

            

            // An id of 0 marks an unnumbered entry that shows only the introduce text on top.
            if (CurId == "0")
            {
                F_numNot.gameObject.SetActive(false);
                F_Top.SetActive(true);
                F_numYes.SetActive(false);
                F_Top.GetComponent<Text>().text = introduce;
            }
            else
            {
                fn_SetNum(F_numNot.GetComponent<Text>(), int.Parse(CurId));
                
                // A flag other than 0 or 1 updates only the number and leaves the other children
                // as a previous fill left them.
                if (curNum == "0")
                {
                    F_numNot.gameObject.SetActive(true);

                    F_Top.SetActive(true);
                    F_numYes.SetActive(false);
                    F_Top.GetComponent<Text>().text = "未 知";
                }
                else if(curNum == "1")
                {

                    F_numNot.gameObject.SetActive(true);

                    F_Top.SetActive(false);
                    F_numYes.SetActive(true);
                    F_numYes.GetComponent<Text>().text = introduce;
                }
            }
        }
    }
    public override void fn_PlaySound_SetParament()
    {
        // The sound goes through the inspector-assigned ShareScript, so that reference must be
        // set.
        ShareScript.SoundScript.fn_PlayEffectSound(ShareScript.SoundScript.Sound_DaDa);
    }
}
