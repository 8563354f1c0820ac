/*
 * Shows queued hint texts one at a time on this object's Text, each for two seconds. A single
 * coroutine drains the queue, and isShowing stops a second one from starting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 动态提示：提示信息排队，逐条显示一段时间后隐藏
/// </summary>
public class DnyamicInfoManager : MonoBehaviour
{
    public static DnyamicInfoManager self;

    const float ShowTime = 2f;
    readonly Queue<string> Infos = new Queue<string>();
    bool isShowing;

    void Awake()
    {
        self = this;
    }

    public void fn_AddShowDnyInfo(string info)
    {
        Debug.Log("DnyInfo: " + info);
        Infos.Enqueue(info);
        // A message added while the coroutine is running is picked up by its loop, so no second
        // coroutine is needed.
        if (!isShowing)
            StartCoroutine(IE_ShowInfos());
    }

    IEnumerator IE_ShowInfos()
    {
        isShowing = true;
        Text Text_Info = GetComponent<Text>();
        while (Infos.Count > 0)
        {
            Text_Info.text = Infos.Dequeue();
            yield return new WaitForSeconds(ShowTime);
        }
        // The text is cleared only after the last queued message has had its time.
        Text_Info.text = string.Empty;
        isShowing = false;
    }
}
