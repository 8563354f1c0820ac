/*
 * Shows two animated pop-ups: quest progress tips drained from the player's QuestTipsList, and a
 * hero level-up panel fed from LevelUpInfo. Each tip is an int array of id, old value and new
 * value. A single drain coroutine, guarded by isLoop, shows queued quest tips one after another.
 * Tips added after the queue empties need another Shell_StartLoopQuestTipsShow call. The level-up
 * display runs on its own and clears LevelUpInfo once started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class LevelUpQuestTips : MonoBehaviour
{
    public static LevelUpQuestTips self;

    public RectTransform Panel_QuestUpdate;
    public RectTransform Panel_LevelUp;
    public AudioClip Sound_LevelUp;
    public AudioClip Sound_Quest;
    /// <summary>
    /// True while the drain coroutine runs, and reset only after the queue is empty.
    /// </summary>
    bool isLoop;
    JSonLoader jsonScript;
    void Start()
    {
        self = this;
        isLoop = false;
        jsonScript = JSonLoader.self;
        // Shows any tips queued before this object started.
        Shell_StartLoopQuestTipsShow();
    }

    public void Shell_StartLoopQuestTipsShow()
    {
        if (!isLoop)
            StartCoroutine(fn_StartLoopQuestTipsShow());
    }
    //开启循环模式,读取有没有提示需要显示。没有提示需要显示则停止循环模式。新的提示到来会再次开启
    private IEnumerator fn_StartLoopQuestTipsShow()
    {
        // Set before the first yield, and StartCoroutine runs up to that point at once, so an
        // immediate second shell call sees true and starts no parallel loop.
        isLoop = true;
        KBEngine.Avatar Player = UI.inst.player();
        // The count is read on each pass, so tips appended while one is showing are picked up by
        // the same loop.
        while (Player.QuestTipsList.Count > 0)
        {
            int[] FirstTips = Player.QuestTipsList[0];
            // Removed before it is shown, so the list holds only tips that are still pending.
            Player.QuestTipsList.Remove(FirstTips);
            yield return StartCoroutine(IE_ShowQuestTips(FirstTips));
        }
        isLoop = false;
    }

    //显示提示内容
    IEnumerator IE_ShowQuestTips(int[] Tips)
    {
        int HeroID_QuestID = Tips[0];
        int OldValue = Tips[1];
        int NewValue = Tips[2];



        Transform Text_Introduce = Panel_QuestUpdate.FindChild("Text_Introduce");
        Text Text_CurNum = Panel_QuestUpdate.FindChild("Text_CurNum").GetComponent<Text>();
        Text Text_Max = Panel_QuestUpdate.FindChild("Text_Max").GetComponent<Text>();
        Slider slider = Panel_QuestUpdate.FindChild("Slider").GetComponent<Slider>();
        Text Text_AwardNum = Panel_QuestUpdate.FindChild("Text_AwardNum").GetComponent<Text>();

        // The limit column must parse as an int, or int.Parse throws.
        int maxCount = int.Parse(jsonScript.GetTableInfo(jsonScript.Quest, HeroID_QuestID, "limit").ToString());
        string introduce = jsonScript.GetTableInfo(jsonScript.Quest, HeroID_QuestID, "questIntroduce").ToString();

        slider.minValue = 0;
        slider.maxValue = maxCount;
        slider.value = OldValue;

        // The slider's maxValue is maxCount, so it can never hold a larger value; without this
        // clamp the rise loop below would never reach its target and would not end.
        if (NewValue > maxCount)
            NewValue = maxCount;

        UI.fn_SetTextKey(Text_Introduce, introduce);
        Text_Max.text = maxCount.ToString();
        Text_CurNum.text = OldValue.ToString();
        Text_AwardNum.text = jsonScript.GetTableInfo(jsonScript.Quest, HeroID_QuestID, "copper").ToString();



        CanvasGroup cg = Panel_QuestUpdate.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_QuestUpdate;
        int offsetY = -400;
        cg.alpha = 0;
        rt.gameObject.SetActive(true);

        float delay = 0f;
        while (delay < 1f) //0.25秒
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4);
            cg.alpha = delay;
            // With offsetY -400, the panel rises from -466 to -380 while it fades in.
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-66, 20, delay) + offsetY);
            yield return null;
        }
        AudioSource.PlayClipAtPoint(Sound_Quest, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.2f);

        //数值上升
        while (slider.value != NewValue)
        {
            // The step is maxCount per second, so a full bar always takes one second: with a limit
            // of 10, going from 3 to 7 takes 0.4s. MoveTowards lands exactly on the target, so the
            // != test ends the loop.
            slider.value = Mathf.MoveTowards(slider.value, NewValue, maxCount * Time.deltaTime);
            Text_CurNum.text = ((int)slider.value).ToString();
            yield return null;
        }
        yield return new WaitForSeconds(0.6f);

        delay = 0f;
        while (delay < 1f)
        {
            // Fades out in about 1/6 s while rising from -380 to -280.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
            cg.alpha = 1 - delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(20, 120, delay) + offsetY);
            yield return null;
        }


        rt.gameObject.SetActive(false);
    }

    //武将升级提示
    public void Shell_ShowLevelUp(bool Hide = true)
    {
        KBEngine.Avatar Player = UI.inst.player();
        Debug.Log("Shell_ShowLevelUp:" + Player.LevelUpInfo[0]);
        // Index 0 holds the hero id, and 0 means nothing is pending.
        if (Player.LevelUpInfo[0] > 0)
        {
            StartCoroutine(IE_ShowLevelUp(Player.LevelUpInfo, Hide));
            // The coroutine keeps the old array reference, and the player gets a fresh zeroed one,
            // so repeated calls do nothing until new info arrives.
            Player.LevelUpInfo = new int[3];
        }
    }

    //显示提示内容
    private IEnumerator IE_ShowLevelUp(int[] Tips, bool Hide)
    {
        int HeroID_QuestID = Tips[0];
        int OldValue = Tips[1];
        int NewValue = Tips[2];
        Debug.Log("OldValue:" + OldValue + "  NewValue:" + NewValue);

        string HeroName = Localization.Get(jsonScript.GetTableInfo(jsonScript.HeroSkillList, HeroID_QuestID, "heroName").ToString());
        Text Text_Introduce = Panel_LevelUp.FindChild("Text_Introduce").GetComponent<Text>();
        Text Text_Level = Panel_LevelUp.FindChild("Text_Level").GetComponent<Text>();


        JsonData LevelData = jsonScript.GetTableRow_ByValue(jsonScript.HeroLevelList, "Level", NewValue.ToString());
        // If no level row matches NewValue, a fallback key is used. xxx becomes the hero name and
        // yyy the levels gained, so going from 3 to 5 shows 2.
        string LevelIntroduce = Localization.Get((LevelData != null) ? LevelData["IntroduceKey"].ToString() : "IDS_LEVELUP_AddAbility").Replace("xxx", HeroName).Replace("yyy", (NewValue - OldValue).ToString());

        string prefix = Localization.Get("IDS_LEVELUP_Prefix").Replace("xxx", Localization.Get(HeroName));


        Text_Level.text = prefix.Replace("yyy", OldValue.ToString());
        Text_Introduce.text = LevelIntroduce;
        CanvasGroup cg = Panel_LevelUp.GetComponent<CanvasGroup>();
        RectTransform rt = Panel_LevelUp;
        int offsetY = -80;
        cg.alpha = 0;
        rt.gameObject.SetActive(true);
        float delay = 0f;
        while (delay < 1f)
        {
            // Fades in over 0.5s while moving from -150 to -100.
            delay = Mathf.Clamp01(delay + Time.deltaTime * 2);
            cg.alpha = delay;
            rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-70, -20, delay) + offsetY);
            yield return null;
        }
        AudioSource.PlayClipAtPoint(Sound_LevelUp, Camera.main.transform.position, UI.inst.fn_GetGlobalVolume());
        yield return new WaitForSeconds(0.1f);

        Text_Level.text = prefix.Replace("yyy", NewValue.ToString());
        // With Hide false the panel stays visible, and something else must deactivate it.
        if (Hide)
        {
            yield return new WaitForSeconds(1.5f);
            delay = 0f;
            while (delay < 1f)
            {
                delay = Mathf.Clamp01(delay + Time.deltaTime * 6);
                cg.alpha = 1 - delay;
                rt.anchoredPosition = new Vector2(0, Mathf.Lerp(-20, 120, delay) + offsetY);
                yield return null;
            }
            rt.gameObject.SetActive(false);
        }
    }
}
