/*
 * Slides a list panel open or shut when it is clicked, with a sound, a button animation and a
 * blocking cover while it moves. OnPointerClick flips ListOnOff and starts IE_MoveList, which
 * moves the frame to x 0 to open it or x 720 to close it. isListMove drops clicks until the slide
 * ends. People_Talk, set through Click_SetPeopleTalk, decides the sibling order of CourtButtons
 * and whether they are hidden after opening. The P key calls fn_SetListOn, which marks the list
 * open and shows it without moving it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class Button_ExpandList : MonoBehaviour, IPointerClickHandler
{
	public MainSound SoundScript;
	public AudioClip OpenSound;
	public AudioClip CloseSound;

	public RectTransform ListFrame;
	public RectTransform CourtButtons ;
	public AnimationCurve MoveCurveOpen = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public AnimationCurve MoveCurveClose = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	public RectTransform ChallengeButton;	//要那個按鈕鏡向
	Animator ChallengeButtonAnim;	//動畫(位於Button_Collect中)
	public GameObject Shelter_Rect;	//移動時要打開的蓋板！
	[HideInInspector]
	public bool ListOnOff;

	bool isListMove;

	bool People_Talk=true ;

	public void Click_SetPeopleTalk ( bool SetValue )
	{
		People_Talk = SetValue;
	}

	void Awake()
	{
		if (ChallengeButton) {
			ChallengeButtonAnim = ChallengeButton.GetComponent <Animator> ();
		}
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		// A click during a slide is ignored, so ListOnOff cannot change while a coroutine is still
		// moving the frame.
		if (isListMove == true) return;
		ListOnOff = !ListOnOff;
		StartCoroutine(IE_MoveList( ListOnOff ? 0 : 720));
	}

	public void fn_SetListOn ()
	{
		ListOnOff = true;
		ListFrame.gameObject.SetActive(true);
	}
	
	public IEnumerator IE_MoveList( int TargetValue )
	{
		isListMove = true;
		Shelter_Rect.SetActive (true);
		ListFrame.gameObject.SetActive(true);

		float MoveSpeed = 0;
		AnimationCurve CurCurve ;
		if (ListOnOff) {
			SoundScript.fn_PlayEffectSound(OpenSound , true);
			// ChallengeButtonAnim is only set in Awake when ChallengeButton exists, so every use
			// of it goes through the same check.
			if( ChallengeButton ) ChallengeButtonAnim.Play ("Base Layer.OpenButton");
			
			//打開此收合面板時：設定好介面所在畫板的階級
			if( CourtButtons )
			{
				if( People_Talk ) CourtButtons.SetSiblingIndex(2);	//讓對話框在徵收道具鈕前面(手指指的那個對話框！)
				else CourtButtons.SetSiblingIndex(1);				//讓對話框在徵收道具鈕下層
			}

			CurCurve = MoveCurveOpen;
			// The curve time goes up by deltaTime × speed, so opening takes about 0.8 s (1 / 1.25)
			// and closing takes 0.5 s.
			MoveSpeed = 1.25f;
		}
		else
		{
			SoundScript.fn_PlayEffectSound(CloseSound , true);
			if( ChallengeButton ) ChallengeButtonAnim.Play ("Base Layer.CloseButton");

			if( CourtButtons && !People_Talk )
			{
				CourtButtons.gameObject.SetActive(true);
				CourtButtons.SetSiblingIndex(1);	//讓對話框在徵收道具鈕下層
			}

			CurCurve = MoveCurveClose;
			MoveSpeed = 2f;
		}
		float CurPosX = ListFrame.anchoredPosition.x;
		float TimeProceed = 0;
		while (TimeProceed < 1)
		{
			// MoveTowards clamps TimeProceed at 1. At 60 fps with speed 2 it grows about 0.033 per
			// frame, so closing takes about 30 frames.
			TimeProceed = Mathf.MoveTowards(TimeProceed, 1, Time.deltaTime * MoveSpeed);
			float PosX = Mathf.Lerp( CurPosX , TargetValue , CurCurve.Evaluate(TimeProceed) );
			ListFrame.anchoredPosition = new Vector2(PosX , 0);
			yield return null;
		}
		// Sets the exact target at the end, since the curve's value at time 1 may not be exactly
		// 1.
		ListFrame.anchoredPosition = new Vector2(TargetValue , 0);

		if (ListOnOff) {
			// With People_Talk off, the court buttons are hidden once the list is open, and they
			// are shown again when closing starts.
			if( CourtButtons && !People_Talk )
			{
				CourtButtons.gameObject.SetActive(false);
				CourtButtons.SetSiblingIndex(2);	//讓對話框在徵收道具鈕前面(手指指的那個對話框！)
			}
		}
		else
		{
			// A closed list is deactivated only after it has slid fully out.
			ListFrame.gameObject.SetActive(false);
		}

		Shelter_Rect.SetActive (false);
		isListMove = false;
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.P) )
		{
			fn_SetListOn();
		}
	}
}
