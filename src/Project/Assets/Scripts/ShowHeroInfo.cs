/*
 * Shows InfoPanel while the pointer is held on this object and hides it on release; InfoPanel must
 * be assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 按住主将头像时显示主将信息，松开隐藏（教学关卡中关闭）
/// </summary>
public class ShowHeroInfo : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public GameObject InfoPanel;

    public void OnPointerDown(PointerEventData eventData)
    {
        InfoPanel.SetActive(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        InfoPanel.SetActive(false);
    }
}
