/*
 * Runs a message bar that opens or closes on a tap or a vertical swipe. It animates the bar's
 * height between the height read in Start and ExpandHight, and swaps the single-line view for the
 * full message list.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MessageBar : MonoBehaviour,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler,IDragHandler {

	public RectTransform Message_Bar,Button_Expand;
	public GameObject MainLine,AllMessage;
	public int ExpandHight = 500;
	private float OrgHight;
	private bool MessageIsExpand;
	private float InitTouchPosY = -1;
    private float SliderAmount;

    // Use this for initialization
    void Start () {
		OrgHight = Message_Bar.sizeDelta.y;
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
        InitTouchPosY = eventData.position.y;
        SliderAmount = 0;
    }

	public void OnDrag(PointerEventData eventData)
	{
        if(InitTouchPosY != eventData.position.y)
        {
            // Each drag delta is scaled against a 1280-unit screen height as a percentage, and the
            // total is damped by 0.9 per event. One drag of 100 units gives about 7.0, above the
            // release threshold of 5.
            SliderAmount += (eventData.delta.y / 1280f) * 100;
            SliderAmount *= 0.9f;
        }
        else
        {
            InitTouchPosY = -1;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SliderAmount > 5)
        {
            MessageIsExpand = true;
            fn_MessageExpand();
        }
        else if (SliderAmount < -5)
        {
            MessageIsExpand = false;
            fn_MessageExpand();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        MessageIsExpand = !MessageIsExpand;
        fn_MessageExpand();
    }

    private void fn_MessageExpand()
    {
        // Started and stopped by name, so a new toggle ends the running animation before the next
        // one starts.
        StopCoroutine("IE_MessageExpand");
        StartCoroutine("IE_MessageExpand");
    }

    private IEnumerator IE_MessageExpand()
    {
        float DestHight = 0f;
        if (MessageIsExpand)
        {
            MainLine.SetActive(false);
            AllMessage.SetActive(true);
            DestHight = ExpandHight;
        }
        else
        {
            MainLine.SetActive(true);
            AllMessage.SetActive(false);
            DestHight = OrgHight;
        }
        while (Message_Bar.sizeDelta.y != DestHight)
        {
            // Moves 1500 units per second and loops until the exact target height is reached; the
            // width is forced to 720.
            float CurHight = Mathf.MoveTowards(Message_Bar.sizeDelta.y, DestHight, Time.deltaTime * 1500f);
            Message_Bar.sizeDelta = new Vector2(720f, CurHight);
            yield return null;
        }
    }
}
