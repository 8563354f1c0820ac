/*
 * Exchanges gold for copper at ten copper per gold through a slider window. fn_Init must run first
 * to set self, the window and the slider range, which runs from MinNum to the lower of MaxNum and
 * the player's gold. Sending passes the chosen gold to the player's exchange request and closes
 * the window.
 */
using UnityEngine;
using UnityEngine.UI;

//--- 银币转换
public class TransCopper : MonoBehaviour {
    public static TransCopper self;
    private const int TransMulti = 10;
    GameObject TransWindow;
    public Text Text_MinNum;
	public Text Text_MaxNum;
    public int MinNum = 1;
    public int MaxNum = 100;
    public Text InputText;
    public Text OutputText;
    public int InputGold;
    public Slider slider;
	
	void Start () {
	}

	int fn_GetMaxGlodLimit(){
		// With MaxNum 100 and 37 gold the limit is 37; without UI.inst it is MaxNum.
		int MaxGlodLimit = Mathf.Min(MaxNum, UI.inst != null?UI.inst.player().Gold:MaxNum);
		slider.maxValue = MaxGlodLimit;
		Text_MaxNum.text = MaxGlodLimit.ToString();
		return MaxGlodLimit;
	}

    public void fn_Init() {
        self = this;
        TransWindow = this.transform.gameObject;
        Text_MinNum.text = MinNum.ToString();
        slider.minValue = MinNum;
        fn_GetMaxGlodLimit();
        InputGold = MinNum;
        slider.value = InputGold;
    }
    public void fn_OpenTransWindow() {
		fn_GetMaxGlodLimit();
        TransWindow.SetActive(true);
    }
    void fn_UpdateInOutShow() {
        InputText.text = InputGold.ToString();
        OutputText.text = (InputGold * TransMulti).ToString();
    }

    public void Drag_Slider() {
        InputGold = (int)slider.value;
        fn_UpdateInOutShow();
    }
    public void Click_AddMoney(int value) {
        // Keeps the amount inside the slider range, so adding 10 at 35 with a limit of 37 gives
        // 37.
        InputGold = Mathf.Clamp(InputGold + value, MinNum, (int)slider.maxValue);
        slider.value = InputGold;
    }
    public void Click_SendTranslateCopper() {
        // Only a positive amount is sent, but the window closes either way.
        if (InputGold > 0) {
            UI.inst.player().reqExchangeCoin(InputGold);
        }
        TransWindow.SetActive(false);
    }
}
