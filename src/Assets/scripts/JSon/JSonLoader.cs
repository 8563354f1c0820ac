/*
 * Loads the game's data tables from text assets under the Resources "Datas" folder and parses each
 * one into a LitJson JsonData. The tables are kept in public fields on a single instance, which is
 * reached through the static self. fn_Init loads every table and builds the sorted HeroLevels
 * list. The helper methods then read a row by numeric key, a row by a column value, or a single
 * cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using LitJson;

public class JSonLoader : MonoBehaviour {
	/// <summary>
	/// Set in Awake. Other components, such as the name loader, call through it, so this object
	/// must be awake before they load.
	/// </summary>
	public static JSonLoader self;
	public JsonData HeroSkillList;
	public JsonData HeroSoldierList;
	public JsonData HeroEquipList;

	public JsonData Book3_BaseList; //迷雾庄园怪物配置

	public JsonData Book4_HeroStrList;//迷雾庄园 英雄加成表
	public JsonData Book5_SoldierStrList;//迷雾庄园 特殊英雄配置表

	public JsonData HeroLevelList;
	public List<int>HeroLevels = new List<int>();
	public JsonData HeroAbilityList;
	public JsonData ChargeList;
	public JsonData LocalConfigureList;
	public JsonData BaseSetting;
	public JsonData CountryIntroduce;
	public JsonData Quest;
	public JsonData MatchRegulation;
	public JsonData RankLevel;
	public JsonData TutorialLevelJson;
	public JsonData TutorialJson;
	public JsonData IllusoryJson;


	string heroSkillPath = "d_hero.py.datas";
	string heroSoldierPath = "d_soldiers.py.datas";
	string heroEquipPath = "d_equip.py.datas";
	string Book3_BasePath = "d_Book3_Base.py.datas";
	string Book4_HeroStrPath = "d_Book4_HeroStr.py.datas";
	string Book5_SoldierStrPath = "d_Book5_SoldierStr.py.datas";
	string HeroLevelPath = "d_HeroLevel.py.datas";
	string HeroAbilityPath = "d_Ability.py.datas";
	string chargePath = "d_charge.py.datas";
	string LocalConfigurePath = "LocalConfigure.py.datas";
	string BaseSettingPath = "d_baseSetting.py.datas";
	string CountryIntroducePath = "d_countryIntroduce.py.datas";
	string QuestPath = "d_quest.py.datas";
	string MatchRegulationPath = "d_MatchRegulation.py.datas";
	string RankLevelPath = "d_RankLevel.py.datas";
	string TutorialLevelPath = "d_tutorialLevel.py.datas";
	string TutorialPath = "d_Tutorial.py.datas";
	string IllusoryPath = "d_Illusory.py.datas";
	void Awake(){
		self = this;
	}

	void Start () {
	}

	public void fn_Init(){
		HeroSkillList 		= LoadJsonFromFile (heroSkillPath);
		HeroSoldierList 	= LoadJsonFromFile(heroSoldierPath);
		HeroEquipList 		= LoadJsonFromFile(heroEquipPath);
		// HeroLevelList must be assigned before fn_AddToHeroList reads it on the next line.
		HeroLevelList 		= LoadJsonFromFile(HeroLevelPath);
		fn_AddToHeroList ();
		HeroAbilityList	    = LoadJsonFromFile(HeroAbilityPath);
		Book3_BaseList 		= LoadJsonFromFile(Book3_BasePath);
		Book4_HeroStrList 	= LoadJsonFromFile(Book4_HeroStrPath);
		Book5_SoldierStrList = LoadJsonFromFile(Book5_SoldierStrPath);
		ChargeList			= LoadJsonFromFile(chargePath);
		LocalConfigureList	= LoadJsonFromFile(LocalConfigurePath);
		BaseSetting			= LoadJsonFromFile(BaseSettingPath);
		CountryIntroduce	= LoadJsonFromFile(CountryIntroducePath);
		MatchRegulation		= LoadJsonFromFile (MatchRegulationPath);
		RankLevel			= LoadJsonFromFile (RankLevelPath);
		TutorialLevelJson   = LoadJsonFromFile (TutorialLevelPath);
		TutorialJson        = LoadJsonFromFile (TutorialPath);
		IllusoryJson        = LoadJsonFromFile (IllusoryPath);
		Quest = LoadJsonFromFile (QuestPath);
	}


	public JsonData LoadJsonFromFile(string filePathName)
	{
		string jsonString = string.Empty;
		// ToString on the loaded TextAsset gives its text. If no asset exists at this path, the
		// load returns null and ToString throws.
		jsonString = Resources.Load("Datas/" + filePathName).ToString();
		// The asset is loaded a second time to pass it to ResourceManager's fn_RemoveData with
		// true. Its text was already copied out above.
		ResourceManager.fn().fn_RemoveData (Resources.Load("Datas/" + filePathName) as TextAsset, true);
		JsonData data = new JsonData();
		// Empty text leaves a new empty JsonData in place of null.
		if (jsonString != string.Empty)
		{
			data = JsonMapper.ToObject(jsonString);
		}
		return data;
	}

	public JsonData GetTableRow(JsonData Table, int id){
		string strid = id.ToString ();
		// Rows are keyed by the id as a string, so id 12 looks up "12". A missing id gives null.
		if (Table.Contains (strid)) {
			return Table [strid];
		}else {
			return null;
		}
	}

	public JsonData GetTableRow_ByValue(JsonData Table, string Content , string value){
		// Walks the table by index, as an array, and compares each row's column text to value. It
		// returns the first match, or null if none matches.
		for (int i = 0; i < Table.Count; i++) {
			JsonData row = Table [i];
			if (row [Content].ToString () == value) {
				return row;
			}
		}
		return null;
	}

	public object GetTableInfo(JsonData Table, int keyId, string valueName){
		bool result = false;
		JsonData row = new JsonData ();
		string strid = keyId.ToString ();
		if (Table.Contains (strid)) {
			row = Table [strid];
			if (row.Contains (valueName)) {
				result = true;
			}
		}
		// Returns the cell as JsonData, or string.Empty when the row or the column is missing, so
		// callers can call ToString on the result either way.
		return result ? row[valueName] : string.Empty;
	}

	public int GetLocalConfigure(string ConfigureName){
		// Reads the column from the row keyed "1" through JsonData's explicit int conversion, so
		// the value must be stored as an integer.
		return (int)LocalConfigureList ["1"] [ConfigureName];
	}

	/// <summary>
	/// 添加英雄所有技能点到一表里头
	/// </summary>
	void fn_AddToHeroList(){
		// Keys are read as "1" through Count, so the table's rows must be numbered consecutively
		// from 1.
		for (int i = 1; i <= HeroLevelList.Count; i++) {
			JsonData item = HeroLevelList [i.ToString ()];
			int level = int.Parse (item["Level"].ToString());
			int EffectId = int.Parse(item ["EffectId"].ToString ());
			if (EffectId != 7 && EffectId != 8) {
				HeroLevels.Add (level);
			}
		}
		HeroLevels.Sort ();
		string content = " -> HeroLevels:";
		for (int i = 0; i < HeroLevels.Count; i++) {
			// Levels are joined with no separator, so 5 and 10 log as " -> HeroLevels:510".
			content += HeroLevels[i];
		}
		Debug.Log (content);
	}
}
