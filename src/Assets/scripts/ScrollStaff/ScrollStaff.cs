/*
 * Shows a staff panel whose content scrolls upward on its own while the panel is open, restarting
 * from the top each time it opens. A tutorial tap effect plays on open and close when a tutorial
 * is present.
 */
using UnityEngine;

public class ScrollStaff : MonoBehaviour {

	public static ScrollStaff self;

	public RectTransform Panel_Staff;

	int LimitPos = 3200;

	RectTransform Scroll_Parent;


	void Start () {
		self = this;

		Scroll_Parent = Panel_Staff.Find ("Scroll_Parent").GetComponent<RectTransform> ();

		// The scroll limit is the content height minus 1280, so content 4480 high stops at 3200.
		LimitPos = (int)Scroll_Parent.sizeDelta.y - 1280;
	}

	public void Click_OpenStaff(){
		Panel_Staff.gameObject.SetActive (true);
		Scroll_Parent.anchoredPosition = Vector2.zero;

		if (TutorialLevel.self)
			TutorialLevel.self.fn_PlayFX ((int)ClickType.ct_TapEmpty);
	}
	public void Click_CloseStaff(){
		
		Panel_Staff.gameObject.SetActive (false);

		if (TutorialLevel.self)
			TutorialLevel.self.fn_PlayFX ((int)ClickType.ct_TapEmpty);
		
	}



	public void fn_ShowStaffButton(bool OnOff){
		transform.gameObject.SetActive (OnOff);
	}


	void Update () {
		if (Panel_Staff.gameObject.activeSelf) {
			if (Scroll_Parent.anchoredPosition.y < LimitPos) {

				// Scrolls at 50 units per second regardless of frame rate.
				float nowPosY = Scroll_Parent.anchoredPosition.y + Time.deltaTime*50;

				if (nowPosY > LimitPos)
					nowPosY = LimitPos;
				
				Scroll_Parent.anchoredPosition = new Vector2 (0,nowPosY);
			}
		}
	}
}
