/*
 * Runs the panel that combines one hero type's poetry into the next class up. fn_OpenPanel fills
 * the labels and sets the slider range from the current count. The slider and the step buttons
 * keep InputValue, the slider and the label in step. Click_SendOK sends the chosen amount to the
 * player object and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PoetryCombine : MonoBehaviour {
	
	/// <summary>
	/// Set only by fn_Init, so the panel can be reached before its GameObject has ever been active.
	/// </summary>
	public static PoetryCombine self;

	public LocalizationText Text_Introduce;
	public Text Text_Poetry;
	public Text Text_ToPoetry;

	public Text Text_MinNum;
	public Text Text_MaxNum;
	public Text InputText;
	public int InputValue;
	public Slider slider;

	public int CurHeroType;
	/// <summary>
	/// The class being produced, one above the class the panel was opened for.
	/// </summary>
	int ClassLV = 1;
	public int MinNum = 1;
	public int MaxNum = 100;

	public void fn_Init(){
		self = this;
	}

	void Start () {
	
	}

	/// <summary>
	/// Class 1 costs 5 per result and higher classes cost 2, so 12 class‑1 poetry gives a maximum
	/// of 2. The slider, the label and MaxNum share this value.
	/// </summary>
	int fn_GetMaxGlodLimit(int classLv, int poetryNum){
		int max = classLv==1 ? (poetryNum / 5) : (poetryNum / 2);
		slider.maxValue = max;
		Text_MaxNum.text = max.ToString();
		return max;
	}

	public void fn_OpenPanel(int heroType, int classLv, int poetryNum){
		// The request carries the target class, so class 1 input sends 2.
		ClassLV = classLv + 1;
		CurHeroType = heroType;//兑换的职业

		string id = classLv==1 ? "IDS_FRAMEINFO_ComPoetIntroduce1" : "IDS_FRAMEINFO_ComPoetIntroduce2";
		Text_Introduce.KeyString = id;
		
		string idPoetryNumGet = classLv==1 ? "IDS_FRAMEINFO_HasPoetry1" : "IDS_FRAMEINFO_HasPoetry2";
		string idPoetryConver = classLv==1 ? "IDS_FRAMEINFO_HasPoetry2" : "IDS_FRAMEINFO_HasPoetry3";
		string CurName = Localization.Get( UI_ShowMode.self.fn_GetHeroTypeKeyName(heroType) );
		
		Text_Poetry.text = Localization.Get(idPoetryNumGet).Replace("xxx", CurName) + ": " + poetryNum;
		Text_ToPoetry.text = Localization.Get(idPoetryConver).Replace("xxx", CurName);
		
		Text_MinNum.text = MinNum.ToString();
		slider.minValue = MinNum;
		MaxNum = fn_GetMaxGlodLimit(classLv, poetryNum);
		// Each opening starts again at the minimum, not at the last chosen amount.
		InputValue = MinNum;
		slider.value = InputValue;
		
		transform.gameObject.SetActive(true);
	}
	
	void fn_UpdateInOutShow(){
		InputText.text = InputValue.ToString();
	}
	
	public void Drag_Slider(){
		InputValue = (int)slider.value;
		fn_UpdateInOutShow();
	}
	
	public void Click_AddMoney(int value){
		// The clamp keeps step-button changes inside the range shown by the slider.
		InputValue = Mathf.Clamp(InputValue + value, MinNum, MaxNum);
		slider.value = InputValue;
		fn_UpdateInOutShow();
	}

	public void Click_SendOK(){
		// The panel closes whether or not a request is sent.
		if(InputValue > 0){
			UI.inst.player().reqPoetryCombine(CurHeroType, ClassLV, InputValue);
		}
		
		transform.gameObject.SetActive(false);
	}
}
