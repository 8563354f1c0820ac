/*
 * Click_OnGuide calls fn_SwitchGuide on the UI_ShowMode component that Start fetches from the main
 * camera.
 */
using UnityEngine;

public class ClickScroollGuide : MonoBehaviour
{

    public int GuideId = 0;
    public int GuidePos = 0;

    UI_ShowMode UIShowScript = null;
    public ZJ_ShareScript ZJ_Script;

    void Start()
    {
        UIShowScript = Camera.main.GetComponent<UI_ShowMode>();
    }

    public void Click_OnGuide()
    {

        UIShowScript.fn_SwitchGuide();

    }

}
