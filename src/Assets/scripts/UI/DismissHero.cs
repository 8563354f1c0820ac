/*
 * Runs the hero dismissal dialog. fn_OpenDismissWindow stores the hero id and fills the
 * confirmation with icon, frame, name, refund percent and the recorded recruit price.
 * Click_DismissHero then sends reqDismissHero for that stored id.
 */
using UnityEngine;
using UnityEngine.UI;

public class DismissHero : MonoBehaviour
{
	public static DismissHero self;
	public GameObject DismissList;
	public GameObject DismissAskWindow;
	public Dismiss_SetParament dis_SetPara;
	public Text Text_Content; 
	public Text Text_MoneyNum;
	public Text Text_NoBodyTips;
	public RectTransform Sprite_BG;
	int HeroID;

	void Start ()
	{
		self = this;
		dis_SetPara.fn_SetInitParament ();
	}

	public void Click_OpenDismissListWindow ()
	{
		DismissList.SetActive (true);
		MainSound.self.fn_ClickSound ();
		fn_CheckTipsShow ();
	}
	public void fn_CheckTipsShow ()
	{
		// The no-heroes tip shows only when Dismiss_SetParament's list is empty.
		Text_NoBodyTips.gameObject.SetActive (Dismiss_SetParament.self.DictList.Count == 0);

	}

	public void fn_OpenDismissWindow (int heroId)
	{
		HeroID = heroId;
		var TempDict = UI.inst.player().fn_GetListInfo_Hero (heroId);
		int tempRecruitRata = JSonLoader.self.GetLocalConfigure ("RecruitRata");
		string heroName = Localization.Get (JSonLoader.self.GetTableInfo (JSonLoader.self.HeroSkillList, heroId, "heroName").ToString ());
		int readPrice = TempDict ["recruitPrice"];
		// Price type 0 reads as 铜币, and any other value as 金版.
		string priceType = TempDict ["recruitPriceType"] == 0 ? "铜币" : "金版";
		int heroStrength = int.Parse (JSonLoader.self.GetTableInfo (JSonLoader.self.HeroSkillList, heroId, "strength").ToString ());

		Sprite_BG.FindChild ("Sprite_Icon").GetComponent<Image> ().sprite = GeneralResources.self.HeroIcon [heroId - 1];
		// Icons are one-based by hero id; frames go by strength in steps of three, so strength 1
		// to 3 uses frame 0 and strength 7 uses frame 2.
		Sprite_BG.FindChild ("Sprite_Frame").GetComponent<Image> ().sprite = GeneralResources.self.Icon_Frame [(heroStrength - 1) / 3];
		
		Text_Content.text = "\u3000\u3000确定要辞退<" + heroName + ">吗？\n将退还" + tempRecruitRata + "%的花费:";
		Text_MoneyNum.text = readPrice + priceType + "。";

		DismissAskWindow.SetActive (true);
		MainSound.self.fn_ClickSound ();
	}

	public void Click_DismissHero ()
	{
		MainSound.self.fn_ClickSound ();
		// HeroID is whatever fn_OpenDismissWindow last stored, so that call must come first.
		UI.inst.player().reqDismissHero ( HeroID);
	}
}
