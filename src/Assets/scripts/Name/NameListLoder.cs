/*
 * Builds random display names by drawing one text entry from each of three name tables, loaded
 * through JSonLoader, and joining the entries in one of three patterns. Long results are then cut
 * short.
 */
using UnityEngine;
using System;
using LitJson;

public class NameListLoder : MonoBehaviour {

	public static NameListLoder self;
	public JsonData nameA;
	public JsonData nameB;
	public JsonData nameS;
	string fileNameA = "d_name_a.py.datas";
	string fileNameB = "d_name_b.py.datas";
	string fileNameS = "d_name_s.py.datas";
	//-----------------------------
	void Awake()
	{
		self = this;
	}
	void Start ()
	{
	}

	public void Init(){
        DontDestroyOnLoad (transform.gameObject);
		nameA = JSonLoader.self.LoadJsonFromFile (fileNameA);
		nameB = JSonLoader.self.LoadJsonFromFile (fileNameB);
		nameS = JSonLoader.self.LoadJsonFromFile (fileNameS);

	}


	public string fn_GetRandomName()
	{

		// Keys are drawn from 0 to Count-1. A key missing from a table makes that part an empty
		// string.
		string Astr = JSonLoader.self.GetTableInfo (nameA, UnityEngine.Random.Range (0, nameA.Count), "text").ToString ();
		string Bstr = JSonLoader.self.GetTableInfo (nameB, UnityEngine.Random.Range (0, nameB.Count), "text").ToString ();
		string Sstr = JSonLoader.self.GetTableInfo (nameS, UnityEngine.Random.Range (0, nameS.Count), "text").ToString ();

		string outName = string.Empty;

		// rate 0–69 gives s+a+b (70%), 70–84 gives s+b (15%), and 85–99 gives a+b (15%).
		int rate = UnityEngine.Random.Range (0, 100);
		if (rate < 70) {
			//s+a+b
			outName = Sstr + Astr + Bstr;
		} else if (rate < 85) {
			//s+b
			outName = Sstr + Bstr;
		} else if (rate < 100) {
			//a+b
			outName = Astr + Bstr;
		}

		// 限制6个字符
		if(outName.Length>7)
		{
			// An 8-character name becomes 6 characters, while a 7-character name is kept whole.
			outName = outName.Substring(0,6);
		}
		return outName;
	}

}
