/*
 * Lays out chat bubbles in a scrolling content rect by hand: each bubble is copied from the self
 * or other template, sized to its text and placed below the running height CurRectHeight. fn_Init
 * must run first so ParentHeight holds the viewport height that decides when the content grows and
 * jumps to the bottom. Once MaxTalkCount bubbles exist the oldest is removed and the rest shift
 * up; subclasses hook in through other_Init and click_SendSelfTalk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

//    For 信息聊天
//---描述：聊天內容處理
public class SendTalks_Root : MonoBehaviour {
	/// <summary>
	/// Vertical gap counted after each bubble.
	/// </summary>
	private const int CapHeight = 30;
    public InputField InputText;
    public RectTransform TalksScrooll_Parent;
	int ParentHeight;
	int CurRectHeight;

	public RectTransform Ref_TalkItem_me;
	public RectTransform Ref_TalkItem_opp;
	public int MaxTalkCount = 30;

	public int TalkFrameWidth = 500;

	void Awake(){
	}

	public void fn_Init(){
		ParentHeight = (int)TalksScrooll_Parent.parent.GetComponent<RectTransform>().sizeDelta.y;
		other_Init();
	}
	

	public virtual void other_Init(){}
	void Start () {
	}

    public void Shell_CreateAllTalks(List<string[]> TalksArray){
        StartCoroutine(IE_AddAllTalks(TalksArray));
    }
    /// <summary>
    /// Adds one talk per frame; each entry holds the name at index 0 and the text at index 1.
    /// </summary>
    IEnumerator IE_AddAllTalks(List<string[]> TalksArray){
		foreach(string[] talk in TalksArray){
			fn_CheckRemoveFirstTalk();
			fn_NewTalkBar(talk[0], talk[1]);
			yield return null;
		}
	}
	
	void fn_CheckRemoveFirstTalk(){
		if(TalksScrooll_Parent.childCount >= MaxTalkCount){
			RectTransform FirstChild = TalksScrooll_Parent.GetChild(0).GetComponent<RectTransform>();
			int DestroyItemH = (int)FirstChild.sizeDelta.y;
			// DestroyImmediate removes the child at once, so the shift loop below and later
			// childCount checks no longer see it.
			DestroyImmediate(FirstChild.gameObject);
			CurRectHeight -= (DestroyItemH + CapHeight);
			fn_CheckSetScrooll();
			//---------更改位置
			foreach(RectTransform talk in TalksScrooll_Parent){
				talk.anchoredPosition = new Vector2(talk.anchoredPosition.x, talk.anchoredPosition.y + DestroyItemH + CapHeight);
			}
		}
	}
	
	void fn_NewTalkBar(string playerName, string talk){
		// A bubble whose name equals the local avatar name uses the self template.
		bool TalkIsMe = (playerName == UI.inst.player().avatarName);
		RectTransform Ref_Talk = TalkIsMe ? Ref_TalkItem_me : Ref_TalkItem_opp;
		RectTransform TalkPrefab = Instantiate(Ref_Talk).GetComponent<RectTransform>();
		TalkPrefab.sizeDelta = new Vector2(TalkFrameWidth, TalkPrefab.sizeDelta.y);
		Text ContentText = TalkPrefab.transform.FindChild("Text_Content").GetComponent<Text>();
		Text NameText = TalkPrefab.transform.FindChild("TalkTitle/Text_Name").GetComponent<Text>();
		NameText.text = playerName;
		ContentText.text = talk;
		TalkPrefab.gameObject.SetActive(true);
		// Height is read after the text is set and the bubble shown. Example: text height 40 on an
		// empty list gives height 100 at y -15, and CurRectHeight becomes 130.
		int NewTalkHeight = (int)ContentText.preferredHeight + 60;
		int LocalCurY = CurRectHeight+15;
		TalkPrefab.SetParent(TalksScrooll_Parent);
		TalkPrefab.localScale = Vector3.one;
		TalkPrefab.localPosition = Vector3.zero;
		TalkPrefab.anchoredPosition = new Vector2(0, -LocalCurY);
		TalkPrefab.sizeDelta = new Vector2(TalkPrefab.sizeDelta.x, NewTalkHeight);
		CurRectHeight += (NewTalkHeight + CapHeight);
		//---------当前聊天框到达父对象大小则设置滚动对象
		fn_CheckSetScrooll();
	}
	
	void fn_CheckSetScrooll(){
		if(CurRectHeight > ParentHeight){
			TalksScrooll_Parent.sizeDelta = new Vector2(TalksScrooll_Parent.sizeDelta.x, CurRectHeight);
			// Aligns the content bottom with the viewport: ParentHeight 400 and CurRectHeight 530
			// give a 530 tall content shifted up by 130.
			TalksScrooll_Parent.anchoredPosition = new Vector2(TalksScrooll_Parent.anchoredPosition.x, (TalksScrooll_Parent.sizeDelta.y - ParentHeight));
		}
	}
	
	/// <summary>
	/// Resets height tracking, content size and scroll, then destroys every bubble from last to
	/// first.
	/// </summary>
	public void fn_ClearAllTalk(){
		CurRectHeight = 0;
		TalksScrooll_Parent.sizeDelta = 
			new Vector2(TalksScrooll_Parent.sizeDelta.x, ParentHeight);
		TalksScrooll_Parent.anchoredPosition = new Vector2(TalksScrooll_Parent.anchoredPosition.x, 0);
		for(int i = TalksScrooll_Parent.childCount-1; i>=0; i--){
			DestroyImmediate(TalksScrooll_Parent.GetChild(i).gameObject);
		}
	}

	public virtual void click_SendSelfTalk(){}
}
