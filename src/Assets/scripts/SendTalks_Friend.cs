/*
 * Runs the friend chat window on top of SendTalks_Root. other_Init points the base input at the
 * friend input, sets up the friend and request lists, and applies the talk count and character
 * limits from the player and local config. Opening a talk clears the bubbles, titles the bar with
 * the friend's name and has the player show stored messages and request new ones, and sending
 * passes through a word filter first. It also drives the two corner icons, the friend count text
 * and a throttled sound for new talks.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendTalks_Friend : SendTalks_Root {
	public static SendTalks_Friend self;

	[Header("TalksWindow")]
	public Friends_SetParament FriendList_Script;
	public Text Text_FrientNum;

	[Header("TalksWindow")]
	public Text TalkBarContent;
	public GameObject TalkTip;
	public InputField inputTalk;
	public Button sendButton;

	[Header("BreakWindow")]
	public GameObject BreakWindow;
	public Text BreakTip;

    [Header("ReqList")]
	public InputField inputAddName;
	public AddFriends_SetParament AddFriendList_Script;
    public GameObject Icon_ReqListCorn;
    public GameObject Icon_FrdButtonCorn;

    private float curTime;
    private int MaxStringNum = 200;

	public override void other_Init(){
		self = this;
		// Set before the JSonLoader check so the base input is wired even when setup stops early.
		InputText = inputTalk;
		if(JSonLoader.self == null){
			return;
		}
		KBEngine.Avatar mainPlayer = UI.inst.player();
		fn_ActiveTalkInput(false);
		FriendList_Script.fn_SetInitParament();
		AddFriendList_Script.fn_SetInitParament();
		if(mainPlayer != null){
			this.MaxTalkCount = mainPlayer.MaxTalkCount;
		}
		MaxStringNum = JSonLoader.self.GetLocalConfigure("MaxStringNum");
		inputTalk.characterLimit = MaxStringNum;
		// The request icon follows pending requests; the friend button icon also shows for unread
		// talks.
		bool ReqCornShow = mainPlayer.fn_HasUnclear_ReqFriend();
		fn_ShowReqCornIcon(ReqCornShow);
        fn_ShowFrdBtnCornIcon(ReqCornShow || mainPlayer.fn_HasUnclear_FriendTalk());
        fn_UpdateFriendNumShow();
	}

	public void fn_OpenBreakWindow(string pName) {
		// Puts the name in place of the xxx placeholder in the localized text.
		BreakTip.text = Localization.Get("IDS_FRIEND_EnterBreak").Replace("xxx", pName);
		BreakWindow.SetActive(true);
	}
	
	public void fn_OpenNewTalk(ulong pID){
		KBEngine.Avatar mainPlayer = UI.inst.player();
		if(!inputTalk.interactable){
			fn_ActiveTalkInput(true);
		}
		// The current talk id is set first so click_SendSelfTalk sends to this friend.
		mainPlayer.fn_SetCurTalk(pID);
		fn_ClearAllTalk();
		fn_SetTalkBarText(mainPlayer.fn_GetFriendName(pID));
		mainPlayer.fn_ShowLocalTalk(pID);
		mainPlayer.reqGetPrivateChat(pID);
	}
	
	public void fn_ActiveTalkInput(bool Active){
		inputTalk.interactable = Active;
		sendButton.interactable = Active;
		TalkTip.SetActive(!Active);
		if(!Active){
			fn_SetTalkBarText(Localization.Get("IDS_FRIEND_NotOpen"));
		}
	}
	
	public void fn_SetTalkBarText(string content){
		TalkBarContent.text = content;
	}
	
	public override void click_SendSelfTalk(){
		if(InputText.text == string.Empty){
			return;
		}
		if(!Check_FilterStr()){
			return;
		}
		KBEngine.Avatar mainPlayer = UI.inst.player();
		mainPlayer.sendPrivateChat(mainPlayer.curTalkID, InputText.text);
		InputText.text = string.Empty;
	}
	
	private bool Check_FilterStr() {
	    string _content = InputText.text;
		// Replaces the input with its filtered form and returns true only if nothing changed, so a
		// message with filtered words is not sent and stays in the input in filtered form.
		InputText.text = DFACheck.self.fn_FilterStr(_content, true);
	    return (_content == InputText.text);
	}
	
	public void click_reqAddFriend_byName(){
		if(inputAddName.text.Trim() == string.Empty){
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustInputName"));
            return;
		}
		UI.inst.player().reqAddFriend(0, inputAddName.text);
		inputAddName.text = string.Empty;
	}

	public void fn_replyAddFriend(ulong pID, int Yes_No){
		UI.inst.player().replyAddFriend(pID, Yes_No);
	}

	public void fn_ShowReqCornIcon(bool Show){
		Icon_ReqListCorn.SetActive(Show);
	}

	public void fn_ShowFrdBtnCornIcon(bool Show){
		Icon_FrdButtonCorn.SetActive(Show);
	}

    public void fn_NewTalkSoundTips() {
        // Plays at most once per 30 seconds, and curTime 0 means no sound yet: after a play at 100
        // s, a call at 120 s is skipped and one at 131 s plays.
        if (curTime == 0 || Time.time - curTime > 30) {
            Debug.Log("声响：" + curTime);
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Tips_Talks, true);
            curTime = Time.time;
        }
    }

	public void fn_UpdateFriendNumShow(){
		int[] FrdList = UI.inst.player().fn_GetFriendNum();
		// Shows the player's two values as first/second, for example 12/50.
		Text_FrientNum.text = FrdList[0] + "/" + FrdList[1];
	}
}
