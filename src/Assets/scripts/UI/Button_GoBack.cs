/*
 * On click hides CurPanel and then shows NewPanel, so an object assigned to both ends up active.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
public class Button_GoBack : MonoBehaviour,IPointerClickHandler{
	public GameObject CurPanel;
	public GameObject NewPanel;

	void Start () {
		
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		CurPanel.SetActive (false);
		NewPanel.SetActive (true);
	}

}
