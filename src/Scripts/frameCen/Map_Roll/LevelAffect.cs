/*
 * A spinning draw. fn_StartRun picks a pair of localization-key rows by player.MapParamArray[6]
 * and steps a text label through the normal row, with the delay per step shrinking from 0.3 s to
 * 0.1 s. The stop button becomes usable only at that minimum delay. Stopping turns the last shown
 * entry into affectID and passes it to RandomMap.fn_reqEntryBattle. The super button, usable only
 * when the power slider is full, switches to the second row, while cancel stops everything without
 * sending a result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class LevelAffect : MonoBehaviour
{
    public static LevelAffect self;

    /// <summary>
    /// Also used as the rate in IE_DecSpeed: the delay falls 0.1 per second, so going from 0.3 to
    /// 0.1 takes about 2 s.
    /// </summary>
    const float MinSpeed = 0.1f;
    public Button Button_Super;
    public Button ButtonQian;
    public Button ButtonCancel;
    public Slider Slider_Power;

    public RectTransform ChouQuText;
    Text Qian;

    /// <summary>
    /// Row 0 is the normal row and row 1 is used after Click_UseSuper. Rows differ in length per
    /// type, which changes the ID range.
    /// </summary>
    string[][] type1HP_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type1HP_1","IDS_ILLUSORY_type1HP_2","IDS_ILLUSORY_type1HP_3","IDS_ILLUSORY_type1HP_4"},
        new string[]{"IDS_ILLUSORY_type1HP_s1","IDS_ILLUSORY_type1HP_s2","IDS_ILLUSORY_type1HP_s3"},
    };
    string[][] type2AP_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type2AP_1","IDS_ILLUSORY_type2AP_2","IDS_ILLUSORY_type2AP_3"},
        new string[]{"IDS_ILLUSORY_type2AP_s1","IDS_ILLUSORY_type2AP_s2","IDS_ILLUSORY_type2AP_s3"},
    };
    string[][] type3PW_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type3PW_1","IDS_ILLUSORY_type3PW_2","IDS_ILLUSORY_type3PW_3"},
        new string[]{"IDS_ILLUSORY_type3PW_s1","IDS_ILLUSORY_type3PW_s2","IDS_ILLUSORY_type3PW_s3"},
    };
    string[][] type4SK_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type4SK_1","IDS_ILLUSORY_type4SK_2","IDS_ILLUSORY_type4SK_3","IDS_ILLUSORY_type4SK_4"},
        new string[]{"IDS_ILLUSORY_type4SK_s1","IDS_ILLUSORY_type4SK_s2","IDS_ILLUSORY_type4SK_s3"},
    };
    string[][] type5CB_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type5CB_1","IDS_ILLUSORY_type5CB_2"},
        new string[]{"IDS_ILLUSORY_type5CB_s1","IDS_ILLUSORY_type5CB_s2","IDS_ILLUSORY_type5CB_s3"},
    };
    string[][] type6SD_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type6SD_1","IDS_ILLUSORY_type6SD_2","IDS_ILLUSORY_type6SD_3"},
        new string[]{"IDS_ILLUSORY_type6SD_s1","IDS_ILLUSORY_type6SD_s2","IDS_ILLUSORY_type6SD_s3"},
    };
    string[][] type7CP_Array =
    {
        new string[]{"IDS_ILLUSORY_Nothing","IDS_ILLUSORY_type7CP_1","IDS_ILLUSORY_type7CP_2","IDS_ILLUSORY_type7CP_3"},
        new string[]{"IDS_ILLUSORY_type7CP_s1","IDS_ILLUSORY_type7CP_s2","IDS_ILLUSORY_type7CP_s3"},
    };

    /// <summary>
    /// Values of MapParamArray[6] outside 1 to 7 keep the previous selection, which on the first
    /// run is this empty array.
    /// </summary>
    string[][] CurItem_Array = new string[0][];

    float CurSpeed;
    bool isRun;
    bool isPower;

    /// <summary>
    /// Starts at -1 so the first increment shows index 0.
    /// </summary>
    int Loop_i = -1;

    public int affectID;
    public string affectText = string.Empty;

    void Awake()
    {
        self = this;
        Button_Super.onClick.AddListener(Click_UseSuper);
        ButtonQian.onClick.AddListener(Click_StopQian);
        Qian = ButtonQian.transform.GetChild(0).GetComponent<Text>();
    }

    void fn_Init()
    {
        KBEngine.Avatar player = UI.inst.player();
        ChouQuText.gameObject.SetActive(false);
        ButtonQian.interactable = false;
        ButtonCancel.interactable = true;
        Qian.text = Localization.Get("IDS_ILLUSORY_Nothing");
        isPower = false;
        // Both values are parsed from RandomMap's texts, and the super button is enabled only at
        // full power.
        Slider_Power.maxValue = int.Parse(RandomMap.self.Text_MaxPower.text);
        Slider_Power.value = int.Parse(RandomMap.self.Text_Power.text);
        Button_Super.interactable = Slider_Power.value == Slider_Power.maxValue;
        Debug.Log("fn_Init  GodType:" + player.MapParamArray[6]);
        switch (player.MapParamArray[6])
        {
            case 1:
                CurItem_Array = type1HP_Array;
                break;			
			case 2:
                CurItem_Array = type2AP_Array;
                break;			
			case 3:
                CurItem_Array = type3PW_Array;
                break;			
			case 4:
                CurItem_Array = type4SK_Array;
                break;			
			case 5:
                CurItem_Array = type5CB_Array;
                break;			
			case 6:
                CurItem_Array = type6SD_Array;
                break;			
			case 7:
                CurItem_Array = type7CP_Array;
                break;
        }
    }

    public void fn_StartRun()
    {
        fn_Init();
        // Started by name so Click_CancelQian can stop it by name.
        StartCoroutine("IE_LoopTypeText");
    }

    public void Click_UseSuper()
    {
        // Stopping before starting leaves only one deceleration running and restarts it at 0.3 s.
        StopCoroutine("IE_DecSpeed");
        StartCoroutine("IE_DecSpeed");
        // Reset so the next step shows index 0 of the super row.
        Loop_i = -1;
        isPower = true;
        Button_Super.interactable = false;
        ChouQuText.gameObject.SetActive(false);
    }

    public void Click_StopQian()
    {
        // The loop exits after its current wait, and the result is whatever entry was shown last.
        isRun = false;
        ButtonQian.interactable = false;
    }

    public void Click_CancelQian()
    {
        StopCoroutine("IE_DecSpeed");
        // With the loop stopped, its tail never runs, so no battle request is sent.
        StopCoroutine("IE_LoopTypeText");
        isRun = false;
    }

    IEnumerator IE_LoopTypeText()
    {
        isRun = true;
        // StartCoroutine runs IE_DecSpeed up to its first yield, so CurSpeed is already 0.3 before
        // the first wait.
        StartCoroutine("IE_DecSpeed");
        Loop_i = -1;
        while (isRun)
        {
            string[] addItem = CurItem_Array[isPower ? 1 : 0];
            Loop_i = (Loop_i + 1) % addItem.Length;
            Qian.text = Localization.Get(addItem[Loop_i]);
            // Centres the label: with 5 entries, index 0 sits at -40 and index 4 at +40.
            float mul = ((addItem.Length - 1) / 2f - Loop_i) * -20;
            Qian.rectTransform.anchoredPosition = new Vector2(mul, 0);
            MainSound.self.fn_ClickDaDa();
            yield return new WaitForSeconds(CurSpeed);
        }
        // Super results follow the normal IDs: for type1HP, super index 2 gives 5+2 = 7.
        affectID = isPower ? CurItem_Array[0].Length + Loop_i : Loop_i;
        // Stores the localization key, not the translated text.
        affectText = CurItem_Array[isPower ? 1 : 0][Loop_i];
        fn_LastAffectID();
    }
    IEnumerator IE_DecSpeed()
    {
        CurSpeed = 0.3f;
        while (CurSpeed > MinSpeed)
        {
            CurSpeed -= Time.deltaTime * MinSpeed;
            // The clamp and the enabling of stop are tied together, so stopping is possible only
            // after the full slowdown.
            if (CurSpeed < MinSpeed)
            {
                CurSpeed = MinSpeed;
                ButtonQian.interactable = true;
                ChouQuText.gameObject.SetActive(true);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Cancel and super are locked before the request so the result cannot be changed.
    /// </summary>
    void fn_LastAffectID()
    {
        Debug.Log("最终结果：" + affectID);
        Button_Super.interactable = false;
        ButtonCancel.interactable = false;
        RandomMap.self.fn_reqEntryBattle(affectID);
    }

    void Update()
    {

    }
}
