/*
 * On each enable, while UI.inst exists, fades this window's CanvasGroup from 0 to 1 at 4 per
 * second, adding the group if absent. It also scales the first child, or the window itself when
 * UseChild is off, from 0.7 toward 1 along UI.inst.AnimCurve.
 */
using UnityEngine;
using System.Collections;

public class WinOpenAnim : MonoBehaviour
{
    CanvasGroup cg;
    public bool UseChild = true;

    void Start()
    {

    }
    void OnEnable()
    {
        if (UI.inst)
        {
            StartCoroutine(IE_FadeShowWindow());
        }
    }

    IEnumerator IE_FadeShowWindow()
    {
        Transform trans = UseChild ? transform.GetChild(0) : transform;

        if (!transform.GetComponent<CanvasGroup>())
            transform.gameObject.AddComponent<CanvasGroup>();

        cg = transform.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        while (cg.alpha < 1f)
        {
            cg.alpha += Time.deltaTime * 4f;
            trans.localScale = Vector3.one * Mathf.Clamp01(0.7f + UI.inst.AnimCurve.Evaluate(cg.alpha) * 0.3f);
            yield return null;
        }
    }
}
