/*
 * A shop buy button that changes its look to match its payment mode, then on click either shows a
 * notice or opens the purchase window. fn_SetBuyButtonMode stores the mode and price and sets the
 * sprite, text colour, coin icon and cover. OnPointerClick reads those values and the parent's
 * Item_Parament to decide what happens. Pointer down, up, enter and exit darken or restore the
 * button through IE_FadeToValue. That coroutine is started by name so the handlers can stop it by
 * name before starting a new fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class BuyButton_OpenWin : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler, IPointerEnterHandler
{

	Image Img;
	Image Img2;
	private bool isDown;	//按鈕是否被按住不放
	public Color TextColor_Copper;
	public Color TextColor_Gold;
	public Sprite Sprite_CopperBut;
	public Sprite Sprite_GoldBut;
	public Sprite Sprite_GrayBut;
	public Sprite Sprite_Copper;
	public Sprite Sprite_Gold;
	public TransCopper TransCopperScript;	//轉換銅錢按鈕的變數
	RectTransform Rect_TextNum;
	RectTransform Rect_IconMoney;
	/// <summary>
	/// Awake always fetches ButtonCover, so this field is set for the button's whole life and only
	/// shown in BOTH mode.
	/// </summary>
	GameObject Cover;	//此值存在表示為銅錢與元寶都可以轉換的按鈕狀態，要蓋一個CoverImage在按鈕下！
	int ButtonMoneyNum;
	Item_Parament ParentItem;
	/// <summary>
	/// Current brightness used for both images: 1 is full colour and 0.8 is the pressed shade.
	/// </summary>
	float ColorValue = 1 ;
	/// <summary>
	/// Brightness step per frame: going from 1 to 0.8 takes 7 frames (0.2 / 0.03 ≈ 6.7).
	/// </summary>
	float Speed= 0.03f  ;

	public enum BuyButtonMode{ COPPER,GOLD,BOTH,GRAY,TRANSLATE };
	public BuyButtonMode BuyButton_Mode ;

	void Awake()
	{
		Img = GetComponent<Image>();
		Rect_TextNum = transform.FindChild ("Text_Num").GetComponent<RectTransform> ();
		Rect_IconMoney = transform.FindChild ("Icon_Money").GetComponent<RectTransform> ();
		Cover = transform.FindChild ("ButtonCover").gameObject;
		Img2 = transform.FindChild ("ButtonCover").GetComponent<Image> ();
		// The button must sit directly under an object that has Item_Parament, because clicks read
		// ItemID and contentID from it.
		ParentItem = transform.parent.GetComponent<Item_Parament> ();
	}

	// Use this for initialization
	void Start () {
	
	}

	//設定此按鈕為什麼類型的購買按鈕，銅錢轉換:"TRANSLATE"
	public void fn_SetBuyButtonMode( BuyButtonMode Mode , int MoneyNum )
	{
		BuyButton_Mode = Mode ;
		ButtonMoneyNum = MoneyNum ;

		// BOTH looks the same as GOLD except that the cover is shown. GRAY swaps only the button
		// sprite and keeps the gold colours.
		switch( Mode )
		{
		case BuyButtonMode.COPPER:
			Img.sprite = Sprite_CopperBut ;
			Rect_TextNum.GetComponent<Text> ().color = TextColor_Copper ;
			Rect_IconMoney.GetComponent<Image> ().sprite = Sprite_Copper ;
			Cover.SetActive ( false );
			Rect_TextNum.GetComponent<Text> ().text = MoneyNum.ToString();
			break;
		case BuyButtonMode.GOLD:
			Img.sprite = Sprite_GoldBut ;
			Rect_TextNum.GetComponent<Text> ().color = TextColor_Gold ;
			Rect_IconMoney.GetComponent<Image> ().sprite = Sprite_Gold ;
			Cover.SetActive ( false );
			Rect_TextNum.GetComponent<Text> ().text = MoneyNum.ToString();
			break;
		case BuyButtonMode.BOTH:
			Img.sprite = Sprite_GoldBut ;
			Rect_TextNum.GetComponent<Text> ().color = TextColor_Gold ;
			Rect_IconMoney.GetComponent<Image> ().sprite = Sprite_Gold ;
			Cover.SetActive ( true );
			Rect_TextNum.GetComponent<Text> ().text = MoneyNum.ToString();
			break;
		case BuyButtonMode.GRAY:
			Img.sprite = Sprite_GrayBut ;		
			Rect_TextNum.GetComponent<Text> ().color = TextColor_Gold ;
			Rect_IconMoney.GetComponent<Image> ().sprite = Sprite_Gold ;
			Cover.SetActive ( false );
			Rect_TextNum.GetComponent<Text> ().text = MoneyNum.ToString();
			break;
		case BuyButtonMode.TRANSLATE:
			Img.sprite = Sprite_GoldBut ;		
			Rect_TextNum.GetComponent<Text> ().color = TextColor_Gold ;
			Rect_IconMoney.GetComponent<Image> ().sprite = Sprite_Gold ;
			Cover.SetActive ( false );
			Rect_TextNum.GetComponent<Text> ().text = "..."; //下注對話框會重新設定按鈕文字...
			break;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		KBEngine.Avatar Player = UI.inst.player ();

		// GRAY and TRANSLATE are tested first, so they never reach the item or money checks.
		if (BuyButton_Mode == BuyButtonMode.GRAY) {
			DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_OnlyKingBuy"));
		} else if (BuyButton_Mode == BuyButtonMode.TRANSLATE) {
			TransCopperScript.fn_OpenTransWindow ();
		} else if (ParentItem.ItemID == 33 || ParentItem.ItemID == 34) {	//如果是兵書購買
			if ((ParentItem.ItemID == 33 && Player.Shop_AblityBookLimit > 0)
				|| (ParentItem.ItemID == 34 && Player.Shop_LevelBookLimit > 0)) {
				//有剩餘能購買兵書的次數
				BuyManager.self.fn_OpenBuyWindow(BuyButton_Mode, ParentItem.contentID, ParentItem.ItemID);
			} else {
				//購買兵書達到上限
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_ITEM_BuyEmpty"));
			}
		} else {
			// Only a single-currency mode is checked against the price here. BOTH goes straight to
			// the window, where click_BuyOK checks the currency the player picks.
			if (BuyButton_Mode == BuyButtonMode.COPPER) {
				if (Player.Copper < ButtonMoneyNum) {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_OPENFRAME_NoCopper"));
					return ;
				}
			} else if (BuyButton_Mode == BuyButtonMode.GOLD) {
				if (Player.Gold < ButtonMoneyNum) {
					DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get("IDS_DNYINFO_NoMoney"));
					return ;
				}
			}
			else if (BuyButton_Mode == BuyButtonMode.BOTH) {
			//若以上都是,則錢足夠,不用在此判斷,會在BuyManager中判斷!
			}
			
			BuyManager.self.fn_OpenBuyWindow (BuyButton_Mode, ParentItem.contentID, ParentItem.ItemID);
		}
	}

	public IEnumerator IE_FadeToValue( float TargetValue )
	{
		// MoveTowards lands exactly on the target, so the exact comparison ends the loop.
		while (ColorValue != TargetValue) {
			ColorValue = Mathf.MoveTowards (ColorValue, TargetValue, Speed);
			Img.color = new Color(1 * ColorValue, 1 * ColorValue, 1 * ColorValue, 1);
			if(Cover)
				Img2.color = new Color(1 * ColorValue, 1 * ColorValue, 1 * ColorValue, 1);

			yield return null;
		}
	}
	public void OnPointerDown(PointerEventData eventData )
	{
		isDown = true;
		// StopCoroutine with a string only stops coroutines started with the same string, which is
		// why every start here uses the name.
		StopCoroutine ("IE_FadeToValue") ;	//瀏覽到按鈕時也要註銷之前的Coroutine！
		StartCoroutine ("IE_FadeToValue", 0.8f);
	}
	public void OnPointerUp(PointerEventData eventData)
	{
		isDown = false;
		StopCoroutine ("IE_FadeToValue") ;	//瀏覽到按鈕時也要註銷之前的Coroutine！
		StartCoroutine ("IE_FadeToValue", 1f);
	}
	public void OnPointerEnter(PointerEventData eventData)
	{
		// Dragging back onto the button while still held darkens it again, undoing the fade from
		// OnPointerExit.
		if (isDown) {
			StopCoroutine ("IE_FadeToValue") ;	//瀏覽到按鈕時也要註銷之前的Coroutine！
			StartCoroutine ("IE_FadeToValue", 0.8f);
		}
	}
	public void OnPointerExit(PointerEventData eventData)
	{
		StopCoroutine ("IE_FadeToValue") ;	//瀏覽到按鈕時也要註銷之前的Coroutine！
		StartCoroutine ("IE_FadeToValue", 1f);
	}
}
