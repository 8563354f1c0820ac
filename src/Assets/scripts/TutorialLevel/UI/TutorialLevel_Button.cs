/*
 * Keeps a static reference to the live instance and offers a coroutine that fades a black overlay
 * from transparent to opaque over about one second.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutorialLevel_Button : MonoBehaviour
{
    public static TutorialLevel_Button self;
    public CanvasGroup BlackFade;

    private void Start()
    {
        self = this;
    }

    public IEnumerator IE_FadeOut()
    {
        BlackFade.gameObject.SetActive(true);
        BlackFade.alpha = 0;
        float t = 0;
        while (t < 1)
        {
            // Clamping ends the loop with alpha exactly 1.
            t = Mathf.Clamp01(t + Time.deltaTime);
            BlackFade.alpha = t;
            yield return null;
        }
    }
}
