/*
 * Tutorial level button: stores its level number and done flag, enters that level through
 * TutorialLevel when clicked, and plays an effect while enlarging on press.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LevelSetting : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public int LevelID;
	public bool isDone;

	// Use this for initialization
	void Start()
	{
	}

	public void fn_SetDone(bool done)
	{
		isDone = done;
	}

	public void Click_EnterLevel()
	{
		Debug.Log("进入关卡：" + LevelID);
		TutorialLevel.self.fn_EntryLevel(LevelID);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		TutorialLevel.self.fn_PlayFX(1);
		transform.GetComponent<RectTransform>().localScale = Vector3.one * 1.1f;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		// Release resets scale to exactly one, so the button's resting scale is assumed to be one.
		transform.GetComponent<RectTransform>().localScale = Vector3.one * 1;
	}
}
