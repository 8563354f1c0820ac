/*
 * Fades two edge shadows on a scroll view by how far the content sits from each end. Start caches
 * the viewport, its first child as the content, the two shadow images and the up shadow's starting
 * alpha as the full strength, then applies it once. fn_DragShadow must be called again after each
 * scroll change.
 */
using UnityEngine;
using UnityEngine.UI;

public class Drag_EdgeShadow : MonoBehaviour
{

    RectTransform MainList;
    RectTransform ScrollList;

    Image ShadowUP;
    Image ShadowDN;

    private int ShowDistance = 150;
    float AlphaValue;

    public bool HorV;

    // Use this for initialization
    void Start()
    {
        MainList = GetComponent<RectTransform>();
        ScrollList = MainList.GetChild(0).GetComponent<RectTransform>();

        ShadowUP = MainList.FindChild("Shadow_UP").GetComponent<Image>();
        ShadowDN = MainList.FindChild("Shadow_DN").GetComponent<Image>();
        AlphaValue = ShadowUP.color.a;

        fn_DragShadow();
    }

    public void fn_DragShadow()
    {
        // The horizontal offset is negated so that scrolling forward gives a positive distance
        // from the start.
        float TempPos = HorV ? ScrollList.anchoredPosition.x*-1f : ScrollList.anchoredPosition.y;
        float ListSize = HorV ? ScrollList.sizeDelta.x : ScrollList.sizeDelta.y;
        float MainListSize = HorV ? MainList.sizeDelta.x : MainList.sizeDelta.y;

        ShadowUP.color = new Color(ShadowUP.color.r, ShadowUP.color.g, ShadowUP.color.b, Mathf.Clamp(TempPos, 0, ShowDistance) / ShowDistance * AlphaValue);
        // The distance left to the far end sets the lower shadow: list 1000, view 400, offset 500
        // gives 100, so alpha is 100/150 of full.
        ShadowDN.color = new Color(ShadowDN.color.r, ShadowDN.color.g, ShadowDN.color.b, Mathf.Clamp(ListSize - MainListSize - TempPos, 0, ShowDistance) / ShowDistance * AlphaValue);
    }
}
