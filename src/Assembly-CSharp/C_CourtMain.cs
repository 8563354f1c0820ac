/*
 * Shows the court notice badges and switches between two panels under a shared dark backdrop.
 * fn_Init sets self and asks the player object to check the badges, which is expected to come back
 * through fn_ShowCourtCornShow. Click_OpenFrame shows the backdrop with one of the two frames.
 */
using UnityEngine;

public class C_CourtMain : MonoBehaviour {

	public static C_CourtMain self;
	public GameObject Icon_CourtCorn ;	//遊戲主畫面掛在畫面左下角的公告簡易黑底圖示
	public GameObject Icon_ButCorn_LS ;		//掛在徵收道具按鈕右上角的公告簡易圖示
	public GameObject Icon_ButCorn_ZW ;		//掛在政務按鈕右上角的公告簡易圖示

	public Transform ZhengWu_Black;	//兩個介面的黑底(總背板)

	// Use this for initialization
	void Start () {
	
	}

	public void fn_Init()
	{
		self = this;

		UI.inst.player ().fn_CheckCornShow ();
	}

	public void fn_ShowCourtCornShow(bool LingShang , bool ZhengWu)
	{
		// The corner icon shows when either badge is on.
		Icon_CourtCorn.SetActive (LingShang || ZhengWu);
		Icon_ButCorn_LS.SetActive (LingShang);
		Icon_ButCorn_ZW.SetActive (ZhengWu);
	}

	public void Click_OpenFrame(int winID)
	{
		Transform Frame_LingShan = ZhengWu_Black.FindChild ("Frame_LingShang");
		Transform Frame_ZhengWu = ZhengWu_Black.FindChild ("Frame_ZhengWu");

		ZhengWu_Black.gameObject.SetActive (true);
		// Only winID 1 opens LingShang; any other value opens ZhengWu.
		if (winID == 1) {
			Frame_LingShan.gameObject.SetActive(true);
			Frame_ZhengWu.gameObject.SetActive(false);
		} else {
			Frame_LingShan.gameObject.SetActive(false);
			Frame_ZhengWu.gameObject.SetActive(true);
		}
	}
}
