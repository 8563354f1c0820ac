/*
 * Fills the hero catalogue. The list data holds one "id" entry per row of
 * JSonLoader.self.HeroSkillList, and fn_SetParament turns a row into a cell whose look depends on
 * avatar.fn_GetHeroHaveState. fn_RefurbishShow writes the owned-over-total counter and passes it
 * to ZJ_ShareScript as flag 1. While enabled, it listens to LocalizationManager.OnLocalize and
 * redraws the items on a language change.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LitJson;

public class Book1_Heros : CopyItem.Root_SetParament
{
	public static Book1_Heros self;
	public Text Text_Num;

	void Awake ()
	{
		fn_SetInitParament ();
		// fn_RefurbishShow reads DictList.Count, so it relies on the list being set by the call
		// above.
		fn_RefurbishShow ();
	}

	public override List<Dictionary<string,int>> fn_Init_GetListData ()
	{
		// self is assigned only when the list data is built.
		self = this;
		List<Dictionary<string,int>> TempDictList = new List<Dictionary<string, int>> ();
		
		for (int i=0; i<JSonLoader.self.HeroSkillList.Count; i++) {
			JsonData temp = JSonLoader.self.HeroSkillList [i];
			Dictionary<string,int> ListData = new Dictionary<string, int> ();
			ListData.Add ("id", int.Parse (temp ["id"].ToString ()));
			TempDictList.Add (ListData);
		}
		return TempDictList;
	}

	public override void fn_SetParament (int i, RectTransform CurItem = null)
	{
		// Indexes below CurStartPos are skipped without touching the cell.
		if (i < CurStartPos) {
			return;
		}

		KBEngine.Avatar avatar = UI.inst.player ();
		if (CurItem == null)
			CurItem = fn_GetItemRect (i);
		GameObject Sprite_BG = CurItem.FindChild ("Sprite_BG").gameObject;
		GameObject Text_Title = CurItem.FindChild ("Text_Title").gameObject;
		// This local Text_Num is the cell's child object and hides the field of the same name.
		GameObject Text_Num = CurItem.FindChild ("Text_Num").gameObject;
		GameObject Text_Introduce = CurItem.FindChild ("Text_Introduce").gameObject;
		int index = DictList [i] ["id"];

		string HeroName = jsonScript.GetTableInfo (jsonScript.HeroSkillList, index, "heroName").ToString ();
		string HeroIntroduce = jsonScript.GetTableInfo (jsonScript.HeroSkillList, index, "skillIntroduce").ToString ();
		int HeroType = int.Parse (jsonScript.GetTableInfo (jsonScript.HeroSkillList, index, "heroType").ToString ());
		int HeroStrength = int.Parse (jsonScript.GetTableInfo (jsonScript.HeroSkillList, index, "strength").ToString ());
		fn_SetNum (Text_Num.GetComponent<Text> (), index);
		int haveState = avatar.fn_GetHeroHaveState (index);
		// State 0 shows the Unknown placeholder and disables ClickHeroIcon so the cell ignores
		// clicks; any other state shows the details.
		if (haveState == 0) {
			Sprite_BG.SetActive (true);
			Text_Title.SetActive (true);
			Text_Title.GetComponent<Text> ().text = Localization.Get ("IDS_BOOKTABLE_Unknown"); 
			Text_Introduce.SetActive (false);
			Text_Num.SetActive (true);
			CurItem.GetComponent<ClickHeroIcon> ().enabled = false;
		} else {
			Sprite_BG.SetActive (false);
			Text_Title.SetActive (false);
			Text_Introduce.SetActive (true);
			Text_Num.SetActive (true);
			Text_Introduce.GetComponent<Text> ().text = Localization.Get (HeroIntroduce);
			Text_Introduce.transform.FindChild ("Text_Name").GetComponent<Text> ().text = Localization.Get (HeroName);
			Image Sprite_Icon = Text_Introduce.transform.FindChild ("Sprite_Icon").GetComponent<Image> ();
			Text Text_StrengthNum = Text_Introduce.transform.FindChild ("Text_StrengthNum").GetComponent<Text> ();
			Image HeroTypeSprite = Text_Introduce.transform.FindChild ("Icon_HeroType").GetComponent<Image> ();
			// heroType is one-based (type 2 uses HeroType[1]), while HeroIcon is indexed by the
			// row position i, so the icon order must follow HeroSkillList.
			HeroTypeSprite.sprite = ResScript.HeroType [HeroType - 1];
			Sprite_Icon.sprite = ResScript.HeroIcon [i];
			Text_StrengthNum.text = HeroStrength.ToString ();
			// State 1 grays the icon and 2 shows it normally; any other value keeps the material
			// the cell already had.
			if (haveState == 1) {
				Sprite_Icon.material = ResScript.GrayMaterial;
			} else if (haveState == 2) {
				Sprite_Icon.material = ResScript.NormalMaterial;
			}
			
			CurItem.GetComponent<ClickHeroIcon> ().enabled = true;
			CurItem.GetComponent<ClickHeroIcon> ().HeroId = index;
		}
		if (gameObject.activeSelf) {
			ZJ_ShareScript.self.fn_SetScrollArrowShow (Scrooll_ItemParent, 0, 0);
		}
	}

	public override void fn_RefurbishShow ()
	{
		
		KBEngine.Avatar avatar = UI.inst.player ();
		string numText = avatar.List_Hero.Count + " / " + DictList.Count;
		// With 12 heroes owned out of 40 rows, numText is "12 / 40".
		Text_Num.text = Localization.Get ("IDS_BOOKTABLE_HaveHero") + numText;
		ZJ_ShareScript.self.fn_ShowText_Flag (1, numText);
	}

	public override void fn_PlaySound_SetParament ()
	{
		SoundScript.fn_PlayEffectSound (SoundScript.Sound_DaDa);
	}

	public void OnLocalize ()
	{
		fn_RefurbishItems ();
		
	}
	protected void OnEnable ()
	{
		
		// Refreshing right after subscribing keeps the cells in the current language even if it
		// changed while disabled.
		LocalizationManager.OnLocalize += OnLocalize;
		OnLocalize ();
	}
	
	protected void OnDisable ()
	{
		if (LocalizationManager.OnLocalize != null) {
			LocalizationManager.OnLocalize -= OnLocalize;
		}
	}

}
