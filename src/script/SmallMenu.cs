/*
 * Shows a small pop-up action menu beside a tapped list entry, such as a friend, chat or member
 * row. Click_OpenMenu reads the entry's IDs from its Button_ParaIDs, picks which action buttons to
 * show and stacks them. It then tells a single tap from a double tap: a single tap shows the menu
 * after 0.3 seconds, while a second tap within that time opens a chat instead. Positions are
 * worked out in a 720 by 1280 reference space, calibrated half a second after Start. The action
 * handlers act on the stored IDs, mostly hiding the menu afterwards, and Update hides it when a
 * press lands elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;

public class SmallMenu : MonoBehaviour {

	/// <summary>
	/// Top and bottom padding of the menu; CapV is the gap between stacked buttons.
	/// </summary>
	private const int TopBottomHeitht = 12;
	private const int CapV = 10;
	/// <summary>
	/// Window in seconds for a second tap to count as a double tap.
	/// </summary>
	private const float ClickTimeRange = 0.3f;

	public static SmallMenu self;
	public RectTransform MenuRect;
	public RectTransform ArrowRect;
	public RectTransform[] RectBottomArray = new RectTransform[7];
	public List<RectTransform> ButtonArray = new List<RectTransform>();
	public RectTransform MenuPosHelper;

	/// <summary>
	/// One visibility flag per entry of ButtonArray; Start sizes it to 11, so ButtonArray must not
	/// hold more than 11 buttons.
	/// </summary>
	bool[] SwitchArray;
	RectTransform CurLimitRect;
	int ButtonHeight;
	int ArrowHeight;

	public ulong pID;//mostMixID - 2
	public int eID;
	public int tID;//sendTalksFriendsMgr的list顺序
	/// <summary>
	/// 0 means no tap is pending; otherwise it holds the time of the first tap.
	/// </summary>
	float ClickTolerance_Time = 0f;
	EventSystem EvtSys;
	/// <summary>
	/// Calibration values for fn_Pos3DtoScreenPos, set by fn_Get3DScreenDate.
	/// </summary>
	Vector3 Pos3DMin, Pos3DMax, ScreenSize3D;

	void Awake() {
		SmallMenu.self = this;
		Debug.Log(("SmallMenu Awake"));
	}

	void Start() {
		this.SwitchArray = new bool[11];
		// Every button is assumed to share the first button's height.
		this.ButtonHeight = (int)this.ButtonArray[0].sizeDelta.y;
		this.ArrowHeight = (int)this.ArrowRect.sizeDelta.y;
		this.EvtSys = EventSystem.current;
		this.ClickTolerance_Time = 0f;
		this.StartCoroutine(fn_DelayInit());
	}

	IEnumerator fn_DelayInit() {
		// Calibration runs only after this delay; until then ScreenSize3D is still zero.
		yield return new WaitForSeconds(0.5f);
		this.fn_Get3DScreenDate();
	}

	bool InClickTimeRange() {
		return Time.time - ClickTolerance_Time < ClickTimeRange;
	}

	public bool fn_GetMenuShow() {
		return this.MenuRect.gameObject.activeSelf;
	}

	public void fn_SetMenuShow(bool show) {
		this.MenuRect.gameObject.SetActive(show);
	}

	void fn_Get3DScreenDate() {
		// Moves the helper to the corners of a 720 by 1280 area centred on its anchor and records
		// their world positions, giving the world-space origin and size of the reference space.
		this.MenuPosHelper.anchoredPosition = new Vector2(-360f, -640f);
		this.Pos3DMin = this.MenuPosHelper.position;
		this.MenuPosHelper.anchoredPosition = new Vector2(360f, 640f);
		this.Pos3DMax = this.MenuPosHelper.position;
		this.ScreenSize3D = this.Pos3DMax - this.Pos3DMin;
	}

	void fn_ResetSwitchFalse() {
		for (int i = 0; i < this.SwitchArray.Length; i++) {
			this.SwitchArray[i] = false;
		}
	}

	void fn_SetMenuMode(int ModeId) {
		GameObject curSelect = this.EvtSys.currentSelectedGameObject;
		// Falls back to the parent's Button_ParaIDs when the selected object has none; if neither
		// has one, pID, tID and eID keep their previous values.
		Button_ParaIDs curPara = curSelect.GetComponent<Button_ParaIDs>();
		if(curPara == null) {//bg层透明点击板块没有
			curPara = curSelect.transform.parent.GetComponent<Button_ParaIDs>();
		}
		if(curPara) {
			this.pID = curPara.pID;
			this.tID = curPara.ListID;
			this.eID = curPara.eID;
        }

		// Each mode chooses the area the menu must fit in and which buttons show, clearing all
		// flags first.
		switch (ModeId) {
		case 0://stAlly && mostMix
			this.CurLimitRect = this.RectBottomArray[0];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[2] = true;
			break;

		case 1://自己
			this.CurLimitRect = this.RectBottomArray[1];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[2] = true;
			break;

		case 2://selList
			this.CurLimitRect = this.RectBottomArray[2];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[2] = true;
			this.SwitchArray[4] = true;
			this.SwitchArray[6] = true;
			this.SwitchArray[7] = true;
			break;

		case 3://imList
			this.CurLimitRect = this.RectBottomArray[3];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[3] = true;
			break;

		case 7://imList 观战
			this.CurLimitRect = this.RectBottomArray[3];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[2] = true;
			this.SwitchArray[5] = true;
			// Tints the watch button from the eID just read.
			this.fn_SetWatchBattleShow(this.eID);
			break;

		case 4://chatList
			this.CurLimitRect = this.RectBottomArray[4];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[2] = true;
			this.SwitchArray[5] = true;
			break;

		case 5://ImPlayerList
			this.CurLimitRect = this.RectBottomArray[5];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[1] = true;
			this.SwitchArray[3] = true;
			this.SwitchArray[8] = true;
			if(curPara) {//点击自己返回自己信息
				// Replaces eID with the player's own id.
				this.eID = UI.inst.player().id;
            }
			break;

		case 6://member
			this.CurLimitRect = this.RectBottomArray[6];
			this.fn_ResetSwitchFalse();

			this.SwitchArray[0] = true;
			this.SwitchArray[9] = true;
			break;
		}

		// Visible buttons stack downward in flag order. With a button height of 60, HSize is 70,
		// and three visible buttons sit at y -12, -82 and -152.
		int count = 0;
		int HSize = this.ButtonHeight + SmallMenu.CapV;
		for(int i = 0; i < this.ButtonArray.Count; i++) {
			if(this.SwitchArray[i]) {
				this.ButtonArray[i].gameObject.SetActive(true);
				this.ButtonArray[i].anchoredPosition = new Vector2(0,
																   -(HSize * count + TopBottomHeitht));
				count++;
			}
			else {
				this.ButtonArray[i].gameObject.SetActive(false);
			}
		}

		// Fits the height to the stack: 70 * 3 + 24 - 10 = 224, which leaves 12 units below the
		// last button's bottom edge at -212.
		this.MenuRect.sizeDelta = new Vector2(this.MenuRect.sizeDelta.x,
											  HSize * count + TopBottomHeitht*2 - CapV);
	}

	public void fn_SetWatchBattleShow(int eid) {
		eID = eid;
		// Only eID 2 leaves the button white; any other value grays it.
		this.ButtonArray[5].GetComponent<Image>().color = eid == 2 ? Color.white : Color.gray;
	}

	Rect fn_GetRectRange(RectTransform RefRect) {
		Vector2 center = this.fn_Pos3DtoScreenPos(RefRect.position);

		// Builds the rect's corners in reference space from its converted position, pivot and
		// size. With pivot (0.5, 0.5), size (200, 100) and position (360, 640), it spans 260 to
		// 460 across and 590 to 690 up.
		Vector2 p1 = center - Vector2.Scale(RefRect.pivot, RefRect.sizeDelta);
		Vector2 p2 = center + Vector2.Scale(new Vector2(RefRect.pivot.x, 1
																		 - RefRect.pivot.y),
											RefRect.sizeDelta);
		return Rect.MinMaxRect(p1.x, p1.y, p2.x, p2.y);
	}

	public void Click_OpenMenu(int ModeId) {
		this.fn_SetMenuMode(ModeId);

		// On the first tap, stores its time and starts the delayed show. A second tap within 0.3
		// seconds opens the chat and clears the time, so the pending coroutine then does not show
		// the menu.
		if(this.ClickTolerance_Time == 0f) {
			this.ClickTolerance_Time = Time.time;
			this.StartCoroutine(IE_WaitTime_ShowMenu());
		}
		else if(this.InClickTimeRange()) {
			this.Click_OpenFriendTalk();
			this.ClickTolerance_Time = 0f;
			return;
		}
	}

	IEnumerator IE_WaitTime_ShowMenu() {
		yield return new WaitForSeconds(SmallMenu.ClickTimeRange);
		// Skipped when a double tap has already cleared the time.
		if(ClickTolerance_Time != 0f) {
			ClickTolerance_Time = 0f;
			this.fn_ShowMenus();
		}
	}

	void fn_ShowMenus() {
		// Uses the still-selected list entry as the anchor for the menu and arrow.
		RectTransform ControlRect = this.EvtSys.currentSelectedGameObject.GetComponent<RectTransform>();
		Vector2 curPivotPos = Vector2.Scale(ControlRect.sizeDelta, ControlRect.pivot)
							  - 0.5f * ControlRect.sizeDelta;
		Vector3 RealPos = this.fn_Pos3DtoScreenPos(ControlRect.position);
		Rect LimitArea = this.fn_GetRectRange(this.CurLimitRect);
		float MenuHeight = this.MenuRect.sizeDelta.y;

		// Reference y counts up from the bottom of the 1280-unit area, so the values added below
		// are shifted down by that full height.
		float MenuPosY = - 1280f;
		float ArrowOffset = TopBottomHeitht + ButtonHeight/2;

		float topRemain = RealPos.y - LimitArea.yMin;//CurButton到小菜单之间的空间剩余
		// With more than half the menu height of room between the entry and the bottom of the
		// limit area, the menu y is the entry y plus ArrowOffset, which is 12 plus half a button
		// height.
		if(topRemain > MenuHeight/2) {
			MenuPosY += RealPos.y + ArrowOffset;
		}
		else {
			float remain2 = RealPos.y - LimitArea.yMin;
			if(topRemain > remain2) {
				MenuPosY += LimitArea.yMin + MenuHeight;
			}
			else {
				MenuPosY += RealPos.y + MenuHeight - ArrowOffset;
			}
		}

		// Entries on the right half of the 720-wide space get the menu on their left, and entries
		// on the left half get it on their right. With a 200-wide entry and a 180-wide menu,
		// offset is 100 + 24 + 90 = 214, so an entry at x 500 puts the menu at 286, anchored at
		// 286 - 360 = -74.
		bool SetLeft = RealPos.x > 360f;
		float offset = ControlRect.sizeDelta.x/2 + TopBottomHeitht*2 + MenuRect.sizeDelta.x/2;
		float FinalMenuX = RealPos.x + offset * (SetLeft ? -1 : 1);

		this.MenuRect.anchoredPosition = new Vector2(FinalMenuX - 360f,
													 MenuPosY);
		// The arrow takes its y from the entry but is set to x 88 or -88, and is turned 180
		// degrees about y to point the other way.
		float ArrowPosX = SetLeft ? 88 : -88;
		float ArrowAngle = SetLeft ? 0 : 180;
		this.ArrowRect.position = ControlRect.position;
		this.ArrowRect.anchoredPosition = new Vector2(ArrowPosX,
												this.ArrowRect.anchoredPosition.y);
		this.ArrowRect.eulerAngles = new Vector3(0, ArrowAngle, 0);

		this.fn_SetMenuShow(true);
	}

	Vector3 fn_Pos3DtoScreenPos(Vector3 OrgPos) {
		// Normalises against the calibrated corners and scales to 720 by 1280; a point midway
		// between the corners maps to (360, 640). Depth is dropped.
		Vector3 ret = OrgPos - this.Pos3DMin;
		ret.x = ret.x / this.ScreenSize3D.x * 720f;
		ret.y = ret.y / this.ScreenSize3D.y * 1280f;
		ret.z = 0f;
		return ret;
	}

	Vector2 fn_ChangeRealPos2D(Vector2 OrgPos) {
		// Scales pixel coordinates to the same 720 by 1280 space using the screen size.
		return new Vector2(OrgPos.x/Screen.width*720f, OrgPos.y/Screen.height*1280f);
	}

	public void Click_ViewPlayerInfo() {
		Debug.Log(("打开查看玩家信息！"));
		UI.inst.player().reqPlayerDetailsInfo(this.pID);
		this.fn_SetMenuShow(false);
	}

	public void Click_OpenFriendTalk() {
		// Keeps the current conversation when it is already with this player.
		if(UI.inst.player().curTalkID != this.pID) {
			SendTalks_Friend.self.fn_OpenNewTalk(this.pID);
		}
		this.fn_SetMenuShow(false);
	}

	public void Click_reqAddFriend_byID() {
		UI.inst.player().reqAddFriend(this.pID, string.Empty);
		this.fn_SetMenuShow(false);
	}

	public void Click_reqBattleWatch() {
		// Only eID 2 sends the watch request and closes the menu; 0, 1 and 3 each show a localized
		// notice and leave the menu open.
		if(eID == 2) {
			UI.inst.player().reqBattleWatch(this.pID);
			UI_ShowMode.self.fn_SetWatchBattlePara(1, this.pID);
			this.fn_SetMenuShow(false);
		}
		else if(eID == 0) {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotOnLine"));
        }
		else if(eID == 1) {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotBattle"));
		}
		else if(eID == 3) {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_PlayerBusy"));
		}
	}

	public void Click_ChallengeFriend() {
		KBEngine.Avatar player = UI.inst.player();
		// A challenge needs a hero to be set; the menu stays open either way.
		if(player.CurHeroID_Base > 0) {
			string name = player.fn_GetFriendName(pID);
			player.reqFreeChallenge(pID, name);
			ChallengeFriend.self.OpenFrame(1, name, Localization.Get("IDS_FRIEND_WaitChallenge"));//这里目标嘚是在线的，没有他离线的信息
			Debug.Log("name:" + name + "  pID:" + pID);
        }
		else {
			DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_MustSetHero"));
		}
	}

	public void Click_OpenBreakWindow() {
		// tID is used directly as an index into the player's FriendList_Info.
		string _playerName = UI.inst.player().FriendList_Info[this.tID].name;
		MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Dong, true);
		SendTalks_Friend.self.fn_OpenBreakWindow(_playerName);
		this.fn_SetMenuShow(false);
	}

	public void Click_BreakFriend() {
		UI.inst.player().reqRemoveFriend(this.pID);
		this.fn_SetMenuShow(false);
	}

	void fn_CheckNotPickMenu() {
		// Any press with at most one touch while the menu is shown closes it, unless the selected
		// object is the menu itself or one of its buttons; it also closes when nothing is
		// selected.
		if(Input.GetMouseButtonDown(0) && Input.touchCount <= 1
		   && this.MenuRect.gameObject.activeSelf) {
			RectTransform CurSelectRect = EvtSys.currentSelectedGameObject ?
										  this.EvtSys.currentSelectedGameObject.GetComponent<RectTransform>()
																	    : null;
			if(CurSelectRect == null
			   || (CurSelectRect != this.MenuRect
				   && !this.ButtonArray.Contains(CurSelectRect))) {
				this.fn_SetMenuShow(false);
			}
		}
	}

	void Update() {
		this.fn_CheckNotPickMenu();
	}
}
