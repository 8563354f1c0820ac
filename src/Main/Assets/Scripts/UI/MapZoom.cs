/*
 * Lets the user pan a map rect by dragging with the left mouse button and zoom it by dragging with
 * the right button.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MapZoom : MonoBehaviour, IDragHandler
{
    private RectTransform MapRect;
    private float Zoom = 1f;
    private Vector2 PosOffset = Vector2.zero;
    // Use this for initialization
    void Start()
    {
        MapRect = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (Input.GetMouseButton(1))
        {
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Input.GetMouseButton(0))
        {
            MapRect.anchoredPosition += eventData.delta;
        }
        if (Input.GetMouseButton(1))
        {
            // Each pixel of vertical drag changes the scale by 0.05, clamped to 0.2–1, so 4 pixels
            // up from 0.8 reaches 1.0. With both buttons held, pan and zoom apply together.
            Zoom += eventData.delta.y * 0.05f;
            Zoom = Mathf.Clamp(Zoom, 0.2f, 1f);
            MapRect.localScale = Vector3.one * Zoom;
        }
    }
}
