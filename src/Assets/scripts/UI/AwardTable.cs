/*
 * Fills the two reward tables from the rank-level JSON rows and opens the panel that holds them.
 * Start must run first, because it looks up the frames and row parents that both fill methods use.
 * Each fill method scans every row, keeps only rows with a nonzero copper value and the matching
 * mode, and then either clones a template row or reuses an existing child at the same index. A
 * kept row's position in the list, not its index in the JSON, decides where it goes.
 */
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class AwardTable : MonoBehaviour
{
	public Transform Black_AwardTable;

	public Transform ref_QunYing;
	public Transform ref_DianFeng;
	private Transform Frame_QunYing;
	private Transform Frame_DianFeng;

	private Transform ParentQY;
	private Transform ParentDF;

	/// <summary>
	/// Holds room for three sprites; nothing in this file reads them.
	/// </summary>
	public Sprite[] TitleIcons = new Sprite[ 3 ];

	// Use this for initialization
	void Start()
	{
		Frame_QunYing = Black_AwardTable.FindChild( "Frame_QunYing" );
		Frame_DianFeng = Black_AwardTable.FindChild( "Frame_DianFeng" );

		ParentQY = Frame_QunYing.FindChild( "ParentQY" );
		ParentDF = Frame_DianFeng.FindChild( "ParentDF" );
	}
	//添加或者紧激活显示
	void fn_CreateSet_TableQY( bool CreateOrSet = false ) {
		// Counts kept rows only, so skipped JSON entries leave no gaps in the children or in the
		// layout.
		int TableIndex = 0;
		for( int i = 0; i < JSonLoader.self.RankLevel.Count; i++ ) {
			JsonData JData = JSonLoader.self.RankLevel[ i ];

			if( JData[ "copper" ].ToString() == "0" ) {//跳过不显示0的数据
				continue;
			}
			if( JData[ "mode" ].ToString() != "0" )//群英会;
				continue;

			// With CreateOrSet false, ParentQY must already hold one child per kept row in the
			// same order, as from an earlier call with true; otherwise GetChild fails.
			RectTransform Rect_item = (
				CreateOrSet ?
					Instantiate( ref_QunYing )
				:
					ParentQY.GetChild( TableIndex )
				).GetComponent<RectTransform>();
            TableIndex++;
            if ( CreateOrSet ) {
                Rect_item.SetParent( ParentQY );
                Rect_item.localScale = Vector3.one;
                // TableIndex has already been incremented, so the first row sits one row height
                // below the top. With a height of 40, the third kept row lands at y = -120.
                Rect_item.anchoredPosition3D = new Vector3( 0, -TableIndex * Rect_item.sizeDelta.y ,0);
            }
            
            Rect_item.FindChild( "Text_Rank" ).GetComponent<Text>().text = JData[ "rank" ].ToString();
			Rect_item.FindChild ("Text_Copper").GetComponent<Text>().text = JData["copper"].ToString ();
			Rect_item.FindChild ("Text_Reputation").GetComponent<Text>().text = JData ["reputation"].ToString ();
			Rect_item.FindChild ("Text_Item").GetComponent<Text>().text = Localization.Get (JData ["AwardText"].ToString ());
		}
	}
	void fn_CreateSet_TableDF( bool CreateOrSet = false ) {
		int TableIndex = 0;

		for( int i = 0; i < JSonLoader.self.RankLevel.Count; i++ ) {
			JsonData JData = JSonLoader.self.RankLevel[ i ];

			if( JData[ "copper" ].ToString() == "0" ) {//跳过不显示0的数据
				continue;
			}
			// Uses the same filter as the other table, but keeps mode "1" instead of "0".
			if( JData[ "mode" ].ToString() != "1" )//典峰榜;
				continue;

			RectTransform Rect_item = (
				CreateOrSet ?
					Instantiate( ref_DianFeng )
					:
					ParentDF.GetChild( TableIndex )
					).GetComponent<RectTransform>();

            TableIndex++;
            if ( CreateOrSet ) {
                Rect_item.SetParent( ParentDF );
                Rect_item.localScale = Vector3.one;
                Rect_item.anchoredPosition3D = new Vector3( 0, -TableIndex * Rect_item.sizeDelta.y, 0 );
            }
            string Conditiond = JData ["Condition"].ToString ();
			Rect_item.FindChild ("Text_Rank").GetComponent<Text>().text = JData ["rank"].ToString ();
			// Only the condition key IDS_MATCH_TABLE_ConditionDFST gets the row's baseScore
			// appended after its localized text; every other condition shows its localized text
			// alone.
			Rect_item.FindChild ("Text_Condition").GetComponent<Text>().text = Localization.Get(Conditiond)+(Conditiond.Equals("IDS_MATCH_TABLE_ConditionDFST") ?
				JData["baseScore"] : string.Empty);
			Rect_item.FindChild ("Text_Copper").GetComponent<Text>().text = JData ["copper"].ToString ();
			Rect_item.FindChild ("Text_Reputation").GetComponent<Text>().text = JData ["reputation"].ToString ();
			Rect_item.FindChild ("Text_Item").GetComponent<Text>().text = Localization.Get (JData ["AwardText"].ToString ());
		}
	}
	
	public void Click_OpenAwardTable() 
	{
		MainSound.self.fn_ClickSound();
		Black_AwardTable.gameObject.SetActive (true);
	}
}
