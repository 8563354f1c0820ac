/*
 * Runs the ladder matchmaking overlay, from the start request to the opponent reveal.
 * Click_StartMatch checks that a hero is set, sends the ladder request, and starts IE_WaitMatch.
 * That coroutine shows an animated sprite strip and polls each frame until fn_SetMatchedOpp stores
 * a nonzero opponent id. It then plays a drum, waits one second, fades to black and sets
 * isMatchOK. Click_CancelMatch sends the cancel request and stops every coroutine, so isMatchOK
 * stays false after a cancel.
 */
using KBEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;

public class MatchOpponent : MonoBehaviour {
	public static MatchOpponent self;

    public GameObject Black_MatchOpp;

    public RawImage sprite;

	public float gap = 0.1f;
	public int fps = 30;
	int Count;
	int CurPos=-1;
	bool isPlayer;



    [Header("Macht")]
    public Button Btn_Fight;
    public Button Btn_Cancel;

    int OppHeroId;
    float MachtTime;
    float DelayLimit = 2;
    public bool isMatchOK = true;

    public void fn_Init()
    {
        self = this;
    }
	// Use this for initialization
	void Start () 
    {
        self = this;
		// Gives the number of frames in the vertical strip; a gap of 0.1 gives 10 frames.
		Count = Mathf.CeilToInt(1f / gap);
    }
	public void fn_OpenMatchOpp()
	{
		Black_MatchOpp.SetActive (true);
		isPlayer = true;

		StartCoroutine (StartPlaySprite ());
	}
	public void fn_CloseMatchOpp()
	{
		isPlayer = false;
		Black_MatchOpp.SetActive (false);
	}
	IEnumerator StartPlaySprite()
	{
		// Starts one step before 0 so that the first pass shows frame 0.
		CurPos = -1;
		while (isPlayer) 
		{
			CurPos++;
			if (CurPos >= Count)
				CurPos = 0;
			// Shows a band of height gap starting at CurPos/Count; with 10 frames, frame 3 starts
			// at v = 0.3.
			sprite.uvRect = new Rect(0, CurPos / (float)Count, 1, gap);
			// At 30 fps each frame stays on screen about 0.033 s, until fn_CloseMatchOpp clears
			// isPlayer.
			yield return new WaitForSeconds(1f / fps);
		}
	}
    /// <summary>
    /// 开始匹配
    /// </summary>
    public void Click_StartMatch()
    {
		if(UI.inst) {
			Avatar player = UI.inst.player ();
            MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Drum, true);
            int LimitHp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.BaseSetting, 1, "BaseHp").ToString());
            // Only posts a warning when stamina is 0 and the hero's HP is above the table limit;
            // matching still goes ahead.
            if (player.Stamina == 0 && player.CurHeroID_Base > 0 && (int)player.fn_GetListInfo_Hero(player.CurHeroID_Base)["HeroHp"] > LimitHp)
            {
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_EnterDecHP"));
            }
			if (player.CurHeroID_Base > 0) {
				// Cleared before the request so the wait loop cannot end on a stale id. An
				// opponent id of 0 never ends the loop.
				OppHeroId = 0;
				player.reqAddLadderMate ();
				StartCoroutine(IE_WaitMatch());
			} else {
				DnyamicInfoManager.self.fn_AddShowDnyInfo (Localization.Get ("IDS_DNYINFO_MustSetHero"));
			}
		}
    }

    IEnumerator IE_WaitMatch()
    {
        fn_OpenMatchOpp();
        fn_DissableCancelButton();
        MachtTime = 0;
        isMatchOK = false;
        Debug.Log("OppHeroId:" + OppHeroId + "  isReloginSetting:");
        while (OppHeroId == 0)
        {
            MachtTime += Time.deltaTime;

            if (UI.inst.isReloginSetting)
            {
                UI.inst.isBeforeVS_Disconnected = true;
            }
            // Cancel becomes clickable only after DelayLimit seconds (2 by default), and never
            // while the disconnect flag is set, which a relogin raises.
            if (MachtTime > DelayLimit && !UI.inst.isBeforeVS_Disconnected)
            {
                Btn_Cancel.interactable = true;
            }
            yield return null;
        }
        // Cancel is disabled again once an opponent is found, so the reveal and the fade cannot be
        // cancelled.
        fn_DissableCancelButton();
        MainSound.self.fn_PlayEffectSound(MainSound.self.Sound_Drum3, true);

        Debug.Log("找到敌方主将：" + Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, OppHeroId, "heroName").ToString()) + "  Time:" + Time.time);
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(UI_ShowMode.self.fn_FullScreenBlack(1));

		isMatchOK = true;
    }
    /// <summary>
    /// 设置匹配到的敌方将领
    /// </summary>
    /// <param name="oppHeroId"></param>
    public void fn_SetMatchedOpp(int oppHeroId)
    {
        Debug.Log("SetMatchedOpp:" + oppHeroId);
        OppHeroId = oppHeroId;
		// Alongside the id, this switches off rank following in MatchScript.
		MatchScript.self.fn_RankFollowing (false);
    }
	public void fn_DissableCancelButton()
	{
		Btn_Cancel.interactable = false;
	}
    /// <summary>
    /// 取消匹配
    /// </summary>
    public void Click_CancelMatch()
    {
		if(UI.inst) {
			UI.inst.player ().reqCancelLadderMate ();
			StopAllCoroutines ();
			GetComponent<MatchOpponent> ().fn_CloseMatchOpp ();
		}
	}
}
