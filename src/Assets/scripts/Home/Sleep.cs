/*
 * Drives the home screen's sleep button and the sleep transition. Awake reads the cooldown length
 * from the base settings table. IE_ShowSleepTime polls the minutes passed since the player's last
 * reset timestamp and keeps the button locked with a countdown until the cooldown ends.
 * Click_EnterSleep plays a fade-to-black with a 2-second ADV screen and sends the reset request at
 * once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Sleep : MonoBehaviour {
	
	public static Sleep self;

	public CanvasGroup BlackFade;
	public MainSound SoundScript;

	public GameObject Text_Sleep;
	public GameObject ADV;

	public Button Button_Sleep;
	Image TimeBar;
	Text Text_CountDown;
	/// <summary>
	/// The config value read in Awake replaces this default.
	/// </summary>
	int SleepTime = 60;

	void Awake () {
		self = this;
		SleepTime = int.Parse( JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "SleepTime").ToString() );
		TimeBar = Button_Sleep.transform.FindChild("TimeBar").GetComponent<Image>();
		Text_CountDown = Button_Sleep.transform.FindChild("Text_CountDown").GetComponent<Text>();
	}

	void Start () {
	
	}

	public void Shell_StartShowSleep(){
		StartCoroutine(IE_ShowSleepTime());
	}

	IEnumerator IE_ShowSleepTime(){
		float ScrTime=fn_GetModTime();
		
		Button_Sleep.interactable = false;

		Debug.Log("ShowSleepTime:"+ LocalTime.GetLongTime() +"  "+GetResetTime()+"  "+ ScrTime );

		Text_CountDown.text = (SleepTime - ScrTime).ToString();
		Text_CountDown.gameObject.SetActive(true);
		
		// The loop also ends when the home panel is hidden, and that unlocks the button even
		// before the cooldown is over.
		while(UI_ShowMode.self.D_Home.activeSelf && ScrTime < SleepTime){
			ScrTime = fn_GetModTime();
			// The fill moves between 0.112 and 0.888 instead of 0 to 1.
			TimeBar.fillAmount = Mathf.Lerp(0.112f, 0.888f, ScrTime / SleepTime);
			Text_CountDown.text = Mathf.CeilToInt(SleepTime - ScrTime).ToString();
			yield return new WaitForSeconds(0.2f);
		}
		Text_CountDown.text = (SleepTime - fn_GetModTime()).ToString();
		Text_CountDown.gameObject.SetActive(false);
		TimeBar.fillAmount = 0.888f;
		Button_Sleep.interactable = true;
	}
	
	public float fn_GetModTime(){
		// The unsigned difference is divided by 60 with integer division before the float cast, so
		// the result is whole units. A difference of 150 gives 2.
		return (float)((LocalTime.GetLongTime() - (uint)UI.inst.player().getDefinedProperty("lastTakeResetTimestamp")) / 60u);
	}
	
	uint GetResetTime(){
		return (uint)UI.inst.player().getDefinedProperty("lastTakeResetTimestamp")/60;
	}
	

	public void Click_EnterSleep(){
		StartCoroutine(IE_EnterSleep());
		// The request goes out right away and does not wait for the animation.
		UI.inst.player().reqTakeReset();
	}

	IEnumerator IE_EnterSleep(){
		Text_Sleep.SetActive(true);

		BlackFade.gameObject.SetActive(true);
		BlackFade.alpha = 0f;
		float delay = 0;
		StartCoroutine(SoundScript.IE_FadeBGM_Off(0.6f));
		// The alpha reaches 1 after about one second of frames.
		while(delay < 1){
			delay = Mathf.Clamp01(delay + Time.deltaTime);
			BlackFade.alpha = delay;
			yield return null;
		}

		ADV.SetActive(true);
		yield return new WaitForSeconds(2);
		ADV.SetActive(false);
		Text_Sleep.SetActive(false);

		while(delay > 0){
			// The 0.666 factor stretches the fade back in to about 1.5 seconds.
			delay = Mathf.Clamp01(delay - Time.deltaTime * 0.666f);
			BlackFade.alpha = delay;
			yield return null;
		}

		BlackFade.gameObject.SetActive(false);
		SoundScript.fn_Play_BGM(SoundScript.BG_Home, true);
	}
}
