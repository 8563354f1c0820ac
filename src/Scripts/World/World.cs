/*
 * Keeps one persistent object that listens to KBEngine world events, tracks which avatars are the
 * local fighter and the opponent, and loads or resets the BattleLand scene according to the
 * avatar's spaceType. onEnterWorld and onLeaveWorld fill and clear the shared me/opp fields.
 * addSpaceGeometryMapping then picks a loading coroutine, which waits on those fields or on the
 * UI.inst avatars and their battle info. It then binds the scene roots (MainManager, Player1,
 * Player2, BG_BGM) to the avatars. mapID and bgmID must be set before fn_SetInitScene runs.
 * UI.inst.isReloginSetting decides whether a load ends in reqBeReady or in a relogin restart that
 * clears that flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;



public class World : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently woken World replaces any earlier value.
    /// </summary>
    public static World self;

	/// <summary>
	/// Set by fn_SetEnterAvatar and cleared by onLeaveWorld; onAvatarEnterWorld also clears me.
	/// IE_LoadBattle polls until both are non-null.
	/// </summary>
	public KBEngine.Avatar me = null;
	public KBEngine.Avatar opp = null;
	public MainManager mainManager;
    public BG_BGM bg_bgm;

    /// <summary>
    /// Both IDs reach BG_BGM only inside fn_SetInitScene, so their setters must run before a normal
    /// battle load reaches that step; the boss and tutorial paths never apply them.
    /// </summary>
    private int mapID = 0;
    private int bgmID = 0;
    /// <summary>
    /// Copied from the avatar's "spaceType" property; 4 and 5 pick their own loaders in
    /// addSpaceGeometryMapping, and 3 adds a black-out step in IE_LoadBattle.
    /// </summary>
    private int spaceType;
	public bool isWatchMode;		// 是否是观战模式


    void Awake()
    {
        self = this;
        // The object survives LoadSceneAsync replacing the scene, so coroutines started here keep
        // running after BattleLand loads.
        DontDestroyOnLoad(this.transform.gameObject);
    }

    void Start()
	{
		// Each event name is routed to the public method of the same name on this object;
		// OnDestroy removes them all at once.
		KBEngine.Event.registerOut("addSpaceGeometryMapping", this, "addSpaceGeometryMapping");
		KBEngine.Event.registerOut("onEnterWorld", this, "onEnterWorld");
		KBEngine.Event.registerOut("onLeaveWorld", this, "onLeaveWorld");
		KBEngine.Event.registerOut("set_position", this, "set_position");
		KBEngine.Event.registerOut("set_direction", this, "set_direction");
		KBEngine.Event.registerOut("onAvatarEnterWorld", this, "onAvatarEnterWorld");
    }

    public void fn_SetMap_id(int id)
    {
        mapID = id;
    }

    public void fn_SetBGM_id(int id)
    {
        bgmID = id;
    }

    void OnDestroy()
	{
		// 注销所有关联的事件
		KBEngine.Event.deregisterOut(this);
	}

	/// <summary>
	/// respath is unused. With spaceType 4 the tutorial loads; with 5 the boss battle loads, or is
	/// reset when a relogin is in progress. For any other value a full load runs while
	/// isLoadedBattle is false, and a reset runs once it is true.
	/// </summary>
	public void addSpaceGeometryMapping(string respath)
	{
		KBEngine.Avatar avt = UI.inst.player();
		// Pending challenge lists are cleared and the 1v1 window closed only on a first load; a
		// reload keeps them.
		if (!(avt.isLoadedBattle))
		{
			// 新生成ChallengeFriend。避免鎖定UI狀態。
			avt.fn_ClearAllChallengeFriends();
			avt.fn_ClearAllChallenger_1V1();
			OneVsOneMain.self.fn_Close1V1();
		}
        TutorialLevel.self.fn_Set_isEntering(false);
        spaceType = (int)avt.getDefinedProperty("spaceType");


        Debug.Log("收到读取场景信息 addSpaceGeometryMapping  spaceType:" + spaceType + "  avatar.isLoadedBattle:" + avt.isLoadedBattle + "  isReloginSetting:" + UI.inst.isReloginSetting);


        if (spaceType == 4)         //教学
        {
            StartCoroutine(IE_LoadTutorialLevel());
        }
        else if (spaceType == 5)     //白棋&Boss
        {
            if (!UI.inst.isReloginSetting)
            {
                StartCoroutine(IE_LoadBattle_Boss());
            }
            else
            {
                StartCoroutine(IE_ResetBattle());
            }
        }
        else if (!avt.isLoadedBattle)
        {
            StartCoroutine(IE_LoadBattle());
        }
        else
        {
            StartCoroutine(IE_ResetBattle());
        }
	}


	/// <summary>
	/// Loads the scene only after both fighters are known and matching is confirmed. A fighter then
	/// sees the title and sends ready, while a watcher fetches and replays battle info.
	/// isLoadedBattle is set only at the very end, so later geometry events route to
	/// IE_ResetBattle.
	/// </summary>
	IEnumerator IE_LoadBattle()
	{
		// spaceType 3 closes the friend challenge frame and hides the small menu. It forces
		// isMatchOK true so the wait below does not block on matching, then blacks out the screen
		// over 1 second.
		if (spaceType == 3)
		{
			ChallengeFriend.self.CloseFrame ();
			MatchOpponent.self.isMatchOK = true;

            SmallMenu.self.fn_SetMenuShow(false);

            //黑幕
            yield return StartCoroutine(UI_ShowMode.self.fn_FullScreenBlack(1f));
        }

        // 等待进入游戏:包括连接上了proxy and 
        Debug.Log("isBeforeVS_Disconnected:" + UI.inst.isBeforeVS_Disconnected + "  isMatchOK:" + MatchOpponent.self.isMatchOK + "  isWatchMode:" + isWatchMode);
        // Polled once per frame; any one of the four conditions keeps the coroutine here.
        while (me == null || opp == null || !MatchOpponent.self.isMatchOK || UI.inst.isBeforeVS_Disconnected)
        {
            yield return null;
        }

        Debug.Log("正式载入场景" + me.getDefinedProperty("spaceType") + "  isLoadedBattle:" + UI.inst.player().isLoadedBattle + "  meName:" + me.avatarName);
        //加载场景
        yield return StartCoroutine(IE_LoadBattleScene());
		fn_SetInitScene (ref me, ref opp);	//整理所有基本物件，MainManager, Player1, Player2...

		Debug.Log("战场读取完成:所有基础场景都已建立");

		if (!isWatchMode)
		{
			//Dam Ani
			me.playerScript.fn_SetHeroInfoShow ();
			opp.playerScript.fn_SetHeroInfoShow ();

			//Title Wait 1 sec and hero move
			yield return StartCoroutine(BattleTitle.self.fn_PlayTitel_Front (me.Offensive));		//announce 1 attack 2 defense
			yield return new WaitForSeconds(1);
			// reqBeReady is held back until a relogin restart has cleared isReloginSetting.
			while (UI.inst.isReloginSetting)
			{
				yield return null;
			}
			me.reqBeReady ();
		}
		else
		{
			BattleTitle.self.fn_ShowBlackHide ();
			//update the battle UIs  by avatartype
			KBEngine.Avatar selfAvt = UI.inst.player ();
			selfAvt.reqBattleInfo ();


			// && binds tighter than ||, so this reads (isWatchMode && Count == 0) ||
			// isReloginSetting. Example: watch mode with 0 infos and no relogin keeps waiting; 3
			// infos and no relogin continues.
			while (isWatchMode && selfAvt.DB_BATTLE_INFOS.Count == 0 || UI.inst.isReloginSetting)
				//如果只有selfAvt.DB_BATTLE_INFOS.Count == 0  if it's not watchmode, still get the data but no display
			{
				yield return null;
			}

            //integrate with the battle data from DB:
            selfAvt.fn_SetBattleInfos();				//reset the battlelog

            me.playerScript.fn_SetHeroInfoShow();
            opp.playerScript.fn_SetHeroInfoShow();

            yield return new WaitForSeconds(0.5f);		//wait for the action sync
            StartCoroutine(BattleTitle.self.fn_BlackOut());
        }

        // The flag lives on the UI player avatar, not on me, which is what addSpaceGeometryMapping
        // checks next time.
        UI.inst.player().isLoadedBattle = true;
    }

    public void testTextPrint (string str)
    {
        // Appends one line to a Text on an object named "TextTest" when one exists; otherwise
        // nothing happens.
        GameObject textTest = GameObject.Find("TextTest");
        if(textTest)
        {
            Text text = textTest.GetComponent<Text>();
            text.text += str + "\n";
        }
    }

    /// <summary>
    /// The locals me and opp hide the fields and come from playerA/playerB. On a reload it resets
    /// the wave, clears both sides and reapplies HP from the level table. On a first load it loads
    /// the scene and waits until both avatars have created their three soldiers.
    /// </summary>
    public IEnumerator IE_LoadBattle_Boss()
    {
        KBEngine.Avatar me = UI.inst.playerA();
        Debug.Log("载入Boss场景" + me.getDefinedProperty("spaceType") + "  isLoadedBattle:" + me.isLoadedBattle);

        KBEngine.Avatar opp;
        if (me.isLoadedBattle)
        {
            mainManager.fn_ResetWave();
            fn_ClearAll();
            fn_SetInitHp_Vir();
            while (me == null || UI.inst.playerB() == null)
            {
                yield return null;
            }
            opp = UI.inst.playerB();
        }
        else
        {
            //加载场景
            yield return StartCoroutine(IE_LoadBattleScene());
            // Checks me first, since opp is fetched only after playerB exists; the next loop
            // repeats the soldier check for both.
            while (me == null || UI.inst.playerB() == null || (me != null && !me.fn_HasInit3Soldiers()))    //確認角色都進到world 並且攻防士兵都順利生成
            {
                yield return null;
            }
            opp = UI.inst.playerB();
            while (!me.fn_HasInit3Soldiers() || !opp.fn_HasInit3Soldiers())     //確認角色都進到world 並且攻防士兵都順利生成
            {
                yield return null;
            }

        }


        IllusoryBattle.self.fn_ShowBossSkim();     //每次白棋&Boss 加載場景後第一件事情
        fn_SetInitScene(ref me, ref opp);   //整理所有基本物件，MainManager, Player1, Player2...
        int level = TutorialLevel.self.fn_GetCurLevel();
        // Only levels numbered above 100 get a first tip here.
        if(level > 100)         //Novice have his own tips for level1-1
            TutorialBattle.self.fn_SetLevelFirstTip(level);

        me.playerScript.fn_SetHeroInfoShow();
        opp.playerScript.fn_SetHeroInfoShow();


        Debug.Log("战场读取完成:所有基础场景都已建立");
        me.isLoadedBattle = true;

        // A normal load asks the server to start; a relogin restarts the current round instead and
        // clears isReloginSetting.
        if (!UI.inst.isReloginSetting)
            me.reqBeReady();
        else
        {
            fn_ReloginStart();
        }


        //白棋&Boss bgm
        bg_bgm.fn_PlayBattleBGM();
    }

    public void fn_RetryNoviceBattle()
    {
        StartCoroutine(IE_ResetBattle());
    }
    /// <summary>
    /// Rebuilds the battle inside the already loaded scene. Player coroutines are stopped first so
    /// old timers do not act on the reset state. It then waits for both avatars and a non-empty
    /// battle info list, and rebinds the avatars to mainManager's players without the full-init
    /// flag. Finally it clears both sides, reapplies battle info and restarts the round.
    /// </summary>
    public IEnumerator IE_ResetBattle()
    {
        KBEngine.Avatar me = UI.inst.playerA();
        KBEngine.Avatar opp = UI.inst.playerB();

        //先關閉現有計時協同程序
        if(me != null && me.playerScript)
            me.playerScript.fn_StopAllCoroutines();
        if(opp != null && opp.playerScript)
            opp.playerScript.fn_StopAllCoroutines();

        Debug.Log("IE_ResetBattle  me:" + me + "  opp:" + opp + "  DB:" + UI.inst.player().DB_BATTLE_INFOS.Count);

        while (UI.inst.playerA() == null || UI.inst.playerB() == null || (UI.inst.player().DB_BATTLE_INFOS.Count == 0))
        {
            yield return null;
        }
        // Read again after the wait because the earlier values may have been null when captured.
        me = UI.inst.playerA();
        opp = UI.inst.playerB();

        if (mainManager)
            mainManager.fn_ResetWave();
        me.fn_InitSetPlayerAvatar(mainManager.Player1, false);
        opp.fn_InitSetPlayerAvatar(mainManager.Player2, false);

        //!!!equip 用relogin時不會更新

        fn_ClearAll();
        Debug.Log("重连后重置战场:  me.playerScript:" + me.playerScript + "  opp.playerScript:" + opp.playerScript);
        UI.inst.player().fn_SetBattleInfos(); //set the BATTLE_INFOS as its supposed to
        //Competition Information --># Relogin Fix#
        fn_ReloginStart();


    }

    /// <summary>
    /// Only the side whose round it is restarts its flow. Clearing isReloginSetting afterwards
    /// releases the loops in IE_LoadBattle that wait on it.
    /// </summary>
    private void fn_ReloginStart()
    {
        KBEngine.Avatar mePlayer = UI.inst.playerA();
        KBEngine.Avatar oppPlayer = UI.inst.playerB();

        Debug.Log("fn_ReloginStart isSelfRound:" + mePlayer.isSelfRound);
        if (mePlayer.isSelfRound)
        {
            mePlayer.playerScript.fn_ReloginStart();
        }
        else
        {
            oppPlayer.playerScript.fn_ReloginStart();
        }
        UI.inst.isReloginSetting = false;
    }



    /// <summary>
    /// Reads the "hp" and "hpOpp" columns of the current level's TutorialLevelJson row through
    /// ToString and int.Parse, so a non-integer entry throws FormatException.
    /// </summary>
    private void fn_SetInitHp_Vir()         //虛擬角色的hp主要在場景content
    {
        int me_hp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, TutorialLevel.self.fn_GetCurLevel(), "hp").ToString());
        int opp_hp = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, TutorialLevel.self.fn_GetCurLevel(), "hpOpp").ToString());
        mainManager.Player1.fn_SetHeroHP(me_hp);
        mainManager.Player2.fn_SetHeroHP(opp_hp);
    }

    public void fn_ClearAll()
    {
        // Both players run their relogin clear, which every reload path calls before reapplying
        // state.
        mainManager.Player1.fn_Relogin_ClearAll();
        mainManager.Player2.fn_Relogin_ClearAll();
    }

    public void Shell_NextTutorialLevel()
    {
        // spaceType is refreshed before loading because this entry does not pass through
        // addSpaceGeometryMapping.
        spaceType = (int)UI.inst.player().getDefinedProperty("spaceType");
        StartCoroutine(IE_LoadTutorialLevel());
    }

    // 执行载入教学关卡
    public IEnumerator IE_LoadTutorialLevel()
    {
        // The scene is loaded only on a first entry; a retry keeps the scene and just clears the
        // local player's WD_AP state.
        KBEngine.Avatar me = UI.inst.player();      //取得元素內容 先只有自己的 對手的要生成完才會去reqBattleInfo來更新BATTLE_INFOS
        Debug.Log("IE_LoadTutorialLevel - isLoadedBattle:" + me.isLoadedBattle);
        if (!me.isLoadedBattle)
            yield return StartCoroutine(IE_LoadBattleScene());      //到場景去抓物件 
        else
            me.playerScript.fn_ClearWD_AP();


        //為了等上一幀的clientAvatar 銷毀 再來抓物件
        yield return null;

        Debug.Log("  isDoneTut:" + TutorialBattle.self.isDoneTut + "  isReloginSetting:" + UI.inst.isReloginSetting);
        // If BattleLand is not a valid loaded scene, the coroutine stops here before any binding
        // and leaves isLoadedBattle unchanged.
        if (!SceneManager.GetSceneByName("BattleLand").IsValid())
        {
            Debug.Log("BattleLand场景无效");
            yield break;
        }

        GameObject[] gos = SceneManager.GetSceneByName("BattleLand").GetRootGameObjects();
        //從所有物件中抓出需要的物件
        foreach (GameObject root in gos)
        {
            if (root.name == "BG_BGM")
            {
                bg_bgm = root.GetComponent<BG_BGM>();
                break;  //只有一個 找到就跳
            }
        }

        Debug.Log("等待数据进入 me：" + me + "  BATTLE_INFOS:" + me.DB_BATTLE_INFOS.Count + "  playerB:" + UI.inst.playerB());

        // Waits for the opponent avatar and for at least one battle info entry on me.
        while (me == null || UI.inst.playerB() == null || (me.DB_BATTLE_INFOS.Count == 0) )
        {
            Debug.Log(me.DB_BATTLE_INFOS.Count + "  playerB:" + UI.inst.playerB());
            yield return null;
        }
        KBEngine.Avatar opp = UI.inst.playerB();
        Debug.Log("全部进入" + me.DB_BATTLE_INFOS.Count);

        //抓player1, player2物件
        me.fn_InitSetPlayerAvatar (GameObject.Find("Player1").GetComponent<PlayerScript>(), true);
        // Player objects are found by name; only me is bound with true.
        opp.fn_InitSetPlayerAvatar (GameObject.Find("Player2").GetComponent<PlayerScript>(), false);

        // A first load finds MainManager and builds its line blocks. A retry reuses the stored
        // mainManager, resets the wave, clears both sides and reloads HP from the level table.
        if(!me.isLoadedBattle)
        {
            mainManager = GameObject.Find("MainManager").GetComponent<MainManager>();
            mainManager.GetComponent<BattleStatistics>().fn_InitSelf();
            mainManager.fn_CreateLineBlocks ();
        }
        else
        {
            mainManager.fn_ResetWave();
            fn_ClearAll();
            fn_SetInitHp_Vir();
        }

        Debug.Log("读取教学关战场");
        //==create defensor and attacker=====
        me.fn_InitCreate();
        // Both sides create their units before me's battle info is applied below.
        opp.fn_InitCreate();

        //鎖死me就好
        if(me.DB_BATTLE_INFOS.Count != 0)//只有被試過才有東西輸入
        {
            me.fn_SetBattleInfos();//赋予me这个avatar的属性值到right
        }



        // Only the opponent receives the tutorial hero setup.
        opp.playerScript.fn_SetHero_Tutoria();

        //draw hand
        if (!TutorialBattle.self.isDoneTut && UI.inst.isReloginSetting && TutorialBattle.self.isHandShow)
        {
            //#教學沒死過 且 斷線了 再開始  isDoneTut只有locklevel才會改變
            TutorialBattle.self.fn_StartHandTips();
        }

        
        // Set before the final branch so a later retry takes the reload path above.
        me.isLoadedBattle = true;
        Debug.Log(">>IE_LoadTutorialLevel - isLoadedBattle:" + me.isLoadedBattle + "  isReloginSetting:" + UI.inst.isReloginSetting);

        if (!UI.inst.isReloginSetting)
        {
            StartCoroutine(Wait_SetTitleTextAndTalks());
        }
        else
        {
            fn_ReloginStart();
        }
    }

    /// <summary>
    /// Shows the level's novice talks and waits each frame until none remain. It then initialises
    /// that level's parameters, sends ready unless a relogin is running, and plays the title
    /// animation last.
    /// </summary>
    IEnumerator Wait_SetTitleTextAndTalks()
    {
        KBEngine.Avatar me = UI.inst.player();

        int level = TutorialLevel.self.fn_GetCurLevel();
        TutorialBattle.self.fn_SetNoviceTalks(level);
        while (TutorialBattle.self.fn_HasTalks())
            yield return null;
        TutorialBattle.self.fn_InitNovicePara(level);

        if (!UI.inst.isReloginSetting)
            me.reqBeReady();

        yield return StartCoroutine(TutorialBattle.self.Anim_TitleTextShow(level));
    }


    /// <summary>
    /// LoadSceneAsync in single mode replaces the open scenes. Yielding the AsyncOperation resumes
    /// the coroutine only once loading has finished.
    /// </summary>
    public IEnumerator IE_LoadBattleScene()
    {
        string SceneName = "BattleLand";
        AsyncOperation AsyncLoad = SceneManager.LoadSceneAsync(SceneName);
        yield return AsyncLoad;      //等待場景讀取
    }

    /// <summary>
    /// Scans BattleLand's root objects once and binds each of the four named roots to its manager
    /// or avatar. fn_InitPlayer2 runs after the loop, so both avatars are bound whatever the root
    /// order. It needs me and opp non-null with Player1 and Player2 present, because playerScript
    /// is used at the end.
    /// </summary>
    private void fn_SetInitScene (ref KBEngine.Avatar me, ref KBEngine.Avatar opp)
	{
		GameObject[] gos = SceneManager.GetSceneByName("BattleLand").GetRootGameObjects();
		//从所有物件中抓出需要的物件
		foreach(GameObject root in gos){
			if(root.name == "MainManager")
			{
				mainManager = root.GetComponent<MainManager> ();
				mainManager.GetComponent<BattleStatistics>().fn_Init();
				mainManager.fn_CreateLineBlocks ();
			}
			else if(root.name == "Player1")
			{
				me.fn_InitSetPlayerAvatar (root.GetComponent<PlayerScript>(), true);
				me.fn_InitEquip (true);		//mainmanager.player1 一般是我方 方便服務器計算 所以 1 就是 me
				me.fn_InitCreate();
			}
			else if(root.name == "Player2")
			{
				opp.fn_InitSetPlayerAvatar (root.GetComponent<PlayerScript>(), true);
				opp.fn_InitEquip (true);
				opp.fn_InitCreate();
			}
			else if(root.name == "BG_BGM")
			{
				bg_bgm = root.GetComponent<BG_BGM>();
                bg_bgm.fn_SetBattleLandMap(mapID);
                bg_bgm.fn_SetBattleBGM(bgmID);
            }
		}
		//hero initialize
		me.playerScript.fn_InitPlayer2 ();
		opp.playerScript.fn_InitPlayer2 ();
	}


	public void onAvatarEnterWorld(ulong rndUUID, int eid, KBEngine.Avatar avatar)
	{
        // me is cleared so the next onEnterWorld registers the local player again before the
        // newcomer.
        spaceType = (int)avatar.getDefinedProperty("spaceType");
        me = null;

        Debug.Log("onAvatarEnterWorld：" + avatar.id);
	}

	/// <summary>
	/// The local player's own entity is skipped. When another avatar enters and me is empty, the
	/// local player is registered first, then the newcomer.
	/// </summary>
	public void onEnterWorld(KBEngine.Entity entity)
	{

		KBEngine.Avatar avt = (KBEngine.Avatar)entity;
        if (avt.isPlayer())
        {
            return;
        }
		if (me == null) {
			fn_SetEnterAvatar (UI.inst.player ());
		}

		fn_SetEnterAvatar (avt);
	}

	private void fn_SetEnterAvatar (KBEngine.Avatar avt)
	{
		Debug.Log("onEnterWorld：<" + avt.getDefinedProperty("name") + ">进入  AIState:" + avt.getDefinedProperty("AIStatus") + "  avtName:" + avt.avatarName + "  avtID:" + avt.id);
		//get avatarname
		avt.fn_SetAvatarName ("name");//重新绑定名字到属性

		//check if the avatar is fighter
		if (UI.inst.isFighter (avt.id))
		{
			// The UI player becomes me and asks for battle data if it dropped before the versus
			// screen. playerA also becomes me. Any other fighter becomes opp and reports its
			// heroID to MatchOpponent.
			if (avt.id == UI.inst.player ().id)
			{
				me = avt;
                //relogin用到 mf_ServerHasThisAvatar
				if (UI.inst.isBeforeVS_Disconnected)
				{
					avt.reqBattleDataInit ();
				}
			}
			else if (avt.id == UI.inst.playerA().id)		//A是為guest預留
			{
				me = avt;
			}
			else
			{
				opp = avt;
				if (MatchOpponent.self)
				{
					{
						MatchOpponent.self.fn_SetMatchedOpp ((int)avt.getDefinedProperty("heroID"));
					}
				}
			}
		}
		else
		{
			// A non-fighter is a spectator: the local player switches on watch mode, and anyone
			// else triggers a notice with "xxx" replaced by their name.
			Debug.Log("观战者<" + avt.avatarName + ">进入");
			if (avt.id == UI.inst.player().id)
			{
				isWatchMode = true;
			}
			else
			{
				DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_WatcherEnter").Replace("xxx", avt.avatarName));
			}
		}
	}

	public void onLeaveWorld(KBEngine.Entity entity)
	{
		if(entity == null)
			return;
		Debug.Log ("销毁：" + entity.getDefinedProperty ("name") + "  hash:" + entity.GetHashCode ());
		// The cast assumes every entity is a KBEngine.Avatar; any other type throws
		// InvalidCastException. Clearing me or opp makes the loaders wait again.
		if ((KBEngine.Avatar)entity == me)
		{
			me = null;
		}
		else if ((KBEngine.Avatar)entity == opp)
		{
			opp = null;
		}
		Destroy(((KBEngine.Avatar)entity).renderObj);
	}

	public void fn_ExitBattle()
	{
		// Only watch mode is reset here; me, opp and the scene are left as they are.
		isWatchMode = false;
	}


	/// <summary>
	/// Registered for set_position and set_direction, but both bodies are empty, so these updates
	/// have no effect here.
	/// </summary>
	public void set_position(KBEngine.Entity obj)
	{

	}

	public void set_direction(KBEngine.Entity obj)
	{

	}
    void Update()
    {
        // M logs both fighters' operate IDs and hashes once both exist; L logs the player's
        // LevelRankID.
        if (Input.GetKeyDown(KeyCode.M))
        {
            KBEngine.Avatar myAvt = UI.inst.playerA ();
            KBEngine.Avatar oppAvt = UI.inst.playerB ();
            if (myAvt != null && oppAvt != null)
            {
                Debug.Log("me oID:" + myAvt.GetOperateID + "   opp oID:" + oppAvt.GetOperateID +
                    " me Hash:" + myAvt.GetHashCode () + " opp Hash:" + oppAvt.GetHashCode ());
            }
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            if(UI.inst.player() != null)
                Debug.Log("LevelRankID:" + UI.inst.player().LevelRankID);
        }
    }
}
