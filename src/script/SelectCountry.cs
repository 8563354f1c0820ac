/*
 * Drives the country selection panel. On opening, it fills in each country's salary from the
 * player's StatesSalary, grays out and disables every country whose salary is 0, and preselects
 * the country with the lowest positive salary. Clicking a country moves the cursor and frame to it
 * and shows its name and introduction. Entering sends the clicked country to the server.
 * fn_CloseSelectCountry stores the final country, hides the panel and refreshes the player UI.
 */
using UnityEngine;
using UnityEngine.UI;
using KBEngine;

public class Z_SelectCountry : MonoBehaviour {

	public static Z_SelectCountry self;
	[HideInInspector]
	public int SelectCountry;		//点击的可选国家按钮
	[HideInInspector]
	public int Country;				//选择的国家

	public Text Text_Name;			//显示国家名
	public Text Text_Introduce;		//显示国家介绍

	public RectTransform SelectCountryParent;//可选择的国家的父物体
	public RectTransform CountryListParent;	//国家薪水名单显示
	public RectTransform Cursor;	//光标
	public RectTransform Frame;		//框框

	public Button EnterButton;

	void Start() {

	}

	//初始化按钮
	public void fn_Init() {
		// Must run before anything uses the static self reference.
		self = this;
	}

	//打开选择国家，可选国家，判断是否可选
	public void fn_OpenSelectedCountry() {
		this.gameObject.SetActive (true);

		// Array index i is a 0-based child index, while country IDs are i + 1.
		int[] ChoosenCountry = UI.inst.player().StatesSalary;
		int SmallSalary = ChoosenCountry[0];
		int SmallSalaryCountry = 1;
		for (int i = 0; i < ChoosenCountry.Length; i++) {
			fn_SetSalary(i, ChoosenCountry[i]);
			if(ChoosenCountry[i] == 0) {
				fn_CloseCountry(i);
			}
			else {
				// A starting value of 0 is replaced by the first positive entry, and after that
				// smaller positives win. For [0, 50, 30], index 0 is closed, country 2 takes 50,
				// and then country 3 takes 30 and is preselected. If no entry is positive, country
				// 1 stays selected.
				if(SmallSalary == 0 && ChoosenCountry[i] > 0) {
					SmallSalary = ChoosenCountry[i];
					SmallSalaryCountry = i + 1;
				}
				if(ChoosenCountry[i] < SmallSalary) {
					SmallSalary = ChoosenCountry[i];
					SmallSalaryCountry = i + 1;
				}
			}
		}
		this.Click_SelectCountry(SmallSalaryCountry);
	}

	/// <summary>
	/// Takes a 0-based child index of SelectCountryParent, not a 1-based country ID.
	/// </summary>
	void fn_CloseCountry(int CountryID) {
		Image CountryPic = this.SelectCountryParent.GetChild(CountryID).GetComponent<Image>();
		CountryPic.color = Color.gray;
		CountryPic.GetComponent<Button>().enabled = false;
	}

	//打开界面根据国家显示每个国家薪水
	void fn_SetSalary(int ChildID, int salary) {
		Text CountrySalary = this.CountryListParent.GetChild(ChildID).FindChild("Text_Num").GetComponent<Text>();
		CountrySalary.text = salary.ToString();
	}

	//根据选择的国家确定光标位置
	void fn_CursorPos(int CountryID) {
		// Snaps the cursor onto the country's salary row, then shifts it 110 units left in
		// anchored space.
		RectTransform CursorRec = this.CountryListParent.GetChild(CountryID - 1).GetComponent<RectTransform>();
		Cursor.position = CursorRec.position;
		Cursor.anchoredPosition = Cursor.anchoredPosition + new Vector2(-110f, 0);
	}

	//根据选择的国家确定框位置
	void fn_FramePos(int CountryID) {
		Frame.position = this.SelectCountryParent.GetChild(CountryID - 1).position;
	}

	//根据选择的国家确定国家信息
	void fn_CountryIntroduce(int CountryID) {
		Text_Name.text = JSonLoader.self.GetTableInfo(JSonLoader.self.CountryIntroduce, CountryID, "countryName").ToString();
		Text_Introduce.text = JSonLoader.self.GetTableInfo(JSonLoader.self.CountryIntroduce, CountryID, "countryIntroduce").ToString();
	}

	//点击可选择的国家按钮选择国家
	public void Click_SelectCountry(int CountryID) {
		Debug.Log("点击可选国家：" + CountryID);
		// Only records the clicked country; Country is set separately by fn_CloseSelectCountry.
		SelectCountry = CountryID;
		fn_CursorPos(CountryID);
		fn_FramePos(CountryID);
		fn_CountryIntroduce(CountryID);
	}

	//点击进入游戏
	public void Click_Enter() {
		Avatar player = UI.inst.player();
		// Sends the clicked country, which is the preselected lowest-salary one unless the user
		// picked another, then requests tutorial ID 1.
		player.reqChooseState(SelectCountry);
		player.reqSetTutorialID(1);
	}

	//关闭选择国家
	public void fn_CloseSelectCountry(int CountryID) {
		Country = CountryID;
		this.gameObject.SetActive (false);
		Debug.Log("关闭选择国家");
		UI_ShowMode.self.fn_SetPlayerInfoUI();
		UI_ShowMode.self.fn_OpenFrame_AskOk(CountryID);
		UI.inst.player().fn_onShopList();
	}

	//根据国家编号获取国家的名字
	public string fn_GetStateKeyName(int country) {
		string a = string.Empty;
		switch(country) {
			case 1:
				a = "IDS_STATES_1Qi"; break;
			case 2:
				a = "IDS_STATES_2Chu"; break;
			case 3:
				a = "IDS_STATES_3Yan"; break;
			case 4:
				a = "IDS_STATES_4Han"; break;
			case 5:
				a = "IDS_STATES_5Zhao"; break;
			case 6:
				a = "IDS_STATES_6Wei"; break;
			case 7:
				a = "IDS_STATES_7Qin"; break;
		}
		return Localization.Get(a);
	}
}
