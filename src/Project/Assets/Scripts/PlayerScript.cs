/*
 * Drives one side of a two-player grid battle: it holds this side's board of BlockScript cells,
 * the hero's portrait, position and animator, and the round buttons, and reads most of its rules
 * from the KBEngine avatar. The expected order is Awake (needs oppScript and the UI references),
 * then fn_InitPlayer (stores the avatar and spaceType and places the hero), then
 * fn_CreateAllBlocks, then fn_InitPlayer2, which copies the opponent's Blocks and so needs that
 * side's board already built. Later calls such as fn_ActiveCallHelpBtn and fn_SetHeroInfoShow read
 * AVATAR, Blocks and table data set by those steps. fn_Relogin_ClearAll tears the board and the
 * per-round data back down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using LitJson;


public partial class PlayerScript : MonoBehaviour {
	const int SkillIconID_ShuFu = 22;
	const int SkillIconID_XinCheng = 23;
	const int SkillIconID_ZhenShe = 21;
	const int RenTu_CellPow = 20;
	/// <summary>
	/// Fetched from the "HeroParent" child in fn_SetHeroAnimInit; until then fn_SetAnimState does
	/// nothing.
	/// </summary>
	private Animator Anim;
	[HideInInspector]
	public AnimState CurAnimState;
	/// <summary>
	/// Set by fn_InitPlayer; almost every other method here reads it, so it must be assigned first.
	/// </summary>
	public KBEngine.Avatar AVATAR;
	public bool ActivePlayer = false;
	[Header("Players")]
	public MainManager MainScript;
	private Transform Player;
	private Transform oppPlayer;
	/// <summary>
	/// Read in Awake, so it must already be assigned in the Inspector before the scene starts.
	/// </summary>
	public PlayerScript oppScript;
	public Transform GroupLink;
	public Text2DMove TextNumScript;
	public RectTransform ComboRect;
	public Transform PickFrame;
	private Transform PickFrame_Row;
	private Transform PickFrame_Column;
	public bool MouseDown = false;
	public OperaMode operaMode;
	[Header("Blocks")]
	public BlockScript[,] Blocks;
	[Header("Blocks")]
	public BlockScript[,] oppBlocks;
	private float InitTouchPosY = -1f;
	private Transform PickBlock_1;
	private Transform PickBlock_2;
	public Transform Barrack;
	public Transform BattleLine;
	public Dictionary<int, SoldierScript> SoldiersSets = new Dictionary<int, SoldierScript>();
	public Transform[] SoldierLibrary = new Transform[5];
	[Header("Hero")]
	public MainManager.CountryName Country;
	public Text Text_HeroName;
	public Image Img_HeroPic;
	public Image Img_EquipPic;
	[HideInInspector]
	public Sprite EmptySlotSprite;
	public Image Text_HeroMoveGem;
	public Transform HeroTrans;
	private float HeroInitZ;
	public Material Mtl_HeroPiFeng;
	private Color HeroInitColor;
	public int HitPoint;
	public int HitPoints_Max;
	public Text Text_HitPoint;
	public Text Text_ActionPoint;
	public int ActionPoints;
	public RectTransform InjuredLight;
	public RectTransform Icon_TanHao;
	public RectTransform InfoShow_Player;
	public RectTransform InfoShow_Soldier;
	/// <summary>
	/// The two columns in front of the hero; fn_SetHero_Init always sets HeroPos2 to HeroPos1 + 1.
	/// </summary>
	public int HeroPos1 = 2;
	public int HeroPos2 = 3;
	private Dictionary<int, int[]> WD_SyncHeroFc = new Dictionary<int, int[]>();
	private Dictionary<int, int[]> WD_SyncHeroHp = new Dictionary<int, int[]>();
	private Dictionary<int, int> WD_SyncHeroAp = new Dictionary<int, int>();
	private Dictionary<int, int[]> WD_SyncHeroPw = new Dictionary<int, int[]>();
	private List<int> HPArray = new List<int>();
	private List<int> APArray = new List<int>();
	public List<object> WD_BehaviorSequence = new List<object>();
	private Dictionary<int, Dictionary<int, Dictionary<string, int>>> WD_OperateResultList = new Dictionary<int, Dictionary<int, Dictionary<string, int>>>();
	private Dictionary<int, List<object>> WD_TeamWaitTime = new Dictionary<int, List<object>>();
	private Dictionary<int, List<Dictionary<int,int>>> WD_FroutOrder_AverageHP = new Dictionary<int, List<Dictionary<int, int>>>();
	private int backOID = -100;
	private Dictionary<int, List<object>> WD_BlocksResultData = new Dictionary<int, List<object>>();
	[Header("Skill_Other")]
	public Transform[] HeroBuffers = new Transform[4];
	private int SoldierSlotNum = 3;
	private ArrayList PowerBowArray = new ArrayList();
	private ArrayList PowArray = new ArrayList();

	private static Dictionary<string, int> nr;
	private static Dictionary<string, int> ns;
	private Dictionary<int, int> DecHpDict_Lao = new Dictionary<int, int> ();
	/// <summary>
	/// Instance arrays below are sized from these at construction, so changing them afterwards does
	/// not resize an existing instance's arrays.
	/// </summary>
	public static int LISTNUM_X = 6;
	public static int LISTNUM_Y = 6;
	public static int PreIncenseTime = 20;
	public int SkillLimitSoldierLV = 3;
	[HideInInspector]
	public int MaxSkillNum = 1;

	private int pickOne_DragTow = 1;
	/// <summary>
	/// Both triggers are cleared so an attack queued before re-initialisation does not play; the
	/// Idel state is forced only if the hero is not already in the lose animation.
	/// </summary>
	private void fn_SetHeroAnimInit()
	{
		Anim = HeroTrans.FindChild ("HeroParent").GetComponent<Animator>();
		Anim.ResetTrigger ("AttackTrigger");
		Anim.ResetTrigger ("InvertAttackTrigger");
		if (!Anim.GetCurrentAnimatorStateInfo (0).IsName ("Base Layer.ZhuJiang_Lose"))
		{
			fn_SetAnimState(AnimState.Idel);
		}
	}
	/// <summary>
	/// Idel and Lose drive the integer parameter "State" (0 and 1), while the two attacks are
	/// one-shot triggers fired only from the idle state, so a request during another animation is
	/// dropped.
	/// </summary>
	public void fn_SetAnimState(AnimState animState)
	{
		if(Anim)
		{
			AnimatorStateInfo uStatusInfo = Anim.GetCurrentAnimatorStateInfo(0);
			switch(animState)
			{
			case AnimState.Idel:
				Anim.SetInteger ("State", 0);
				break;
			case AnimState.Attack:
				if (uStatusInfo.IsName ("Base Layer.ZhuJiang_Idel"))
				{
					Anim.SetTrigger ("AttackTrigger");
				}
				break;
			case AnimState.InvertAttack:
				if (uStatusInfo.IsName ("Base Layer.ZhuJiang_Idel"))
				{
					Anim.SetTrigger ("InvertAttackTrigger");
				}
				break;
			case AnimState.Lose:
				Anim.SetInteger ("State", 1);
				break;
			}
			CurAnimState = animState;
		}
	}
	private int MoveNum;
	
	/// <summary>
	/// Setting the count refreshes the movable indicator at once, using fn_TestHeroMoveble's
	/// answer.
	/// </summary>
	public void fn_SetMoveNum(int value)
	{
		MoveNum = value;
		fn_HeroMovableShow (fn_TestHeroMoveble ());
	}
	public RectTransform DragArrow;
	private float DragArrowOrgW;
	[HideInInspector]
	public int IncenseNum;

	[HideInInspector]
	public EventSystem EvtSys;
	[HideInInspector]
	public int spaceType;
	/// <summary>
	/// References are cached before anything uses them: oppScript must be set, DragArrow's starting
	/// width is kept for later scaling, and the empty equip sprite is saved so a relogin can
	/// restore it.
	/// </summary>
	void Awake ()
	{
		Player = transform;
		oppPlayer = oppScript.transform;
		fn_InitPickFrame();
		DragArrowOrgW = DragArrow.sizeDelta.x;
		EvtSys = EventSystem.current;
		Awake_SetSkillUI ();
		
		Img_HeroPic.enabled = false;
		Text_HitPoint.enabled = false;
		EmptySlotSprite = Img_EquipPic.sprite;
		// Creates an empty scene object per player, named for example "Player1_MoveObject".
		MoveObject = new GameObject().transform;
		MoveObject.name = Player.name+"_MoveObject";
	}
	private bool isNextAddAP = false;
	public GameObject AttackArrow;
	private float SliderAmount;
	private bool TouchOK;
	private bool Attackable;
	private bool isHidding;
	private float curHeroDamageColorValue;
	private float ClickTolerance_Time;
	private int DoubleClickCount;
	private FX_Hole skl_FrontHole;
	public int ForceValue;
	private int Force_Max;
	public Slider Sld_Force;
	public Text CurForceText;
	public Text MaxForceText;
	private bool isHasForceAbility;
	private bool isHPShowLoop;
	private bool HeartJump;
	private bool isAPShowLoop;
	[Header("Equips")]
	public GameObject Icon_Shield;
	private Text ShieldHPText;
	[HideInInspector]
	public int ShieldHP;
	private Vector3 WallBasePos;
	public GameObject PS_LightWall;
	public ParticleSystem PS_StartFX;
	private bool HasWarning;
	private bool isDanger;
	public bool GetSet_ActivePlayer
	{
		set
		{
			ActivePlayer = value;
		}
		get{return ActivePlayer;}
	}
	/// <summary>
	/// Turning off clears the AP text and hides the spare button; turning on for the second player
	/// starts the opponent action text; the first player's call-help button is always
	/// re-initialised and then shown or hidden.
	/// </summary>
	public void fn_RoundObjectShow(bool OnOff)
	{
		if (!OnOff) {
			Text_ActionPoint.text = "0";
			fn_ActiveBarrackSpareBtn (false);
		}
		if (OnOff && !fn_isPlayer1 ()) {
			StartCoroutine (MainScript.IE_ShowOppActionText ());
		}
		if (fn_isPlayer1 ()) {
			fn_SetCallHelpButton_Init ();
			fn_ActiveCallHelpBtn (OnOff);
		}
	}
	public void fn_ViewObjectShow(bool OnOff)
	{
		MainScript.Burner.SetActive(OnOff);
		fn_ActiveCallHelpBtn (OnOff);
		fn_ActiveBarrackSpareBtn (OnOff);
	}
	/// <summary>
	/// Hides every child of the shared TextNum_Parent, including any belonging to the other side.
	/// </summary>
	public void fn_ViewTextNumHide()
	{
		foreach (Transform trans in MainScript.TextNum_Parent)
		{
			trans.gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Returns early without touching the button when it is missing or the ability is off. The
	/// button is shown only when OnOff is true, hero HP is above 1, "callForHelpUsed" is 0 and a
	/// cell in front of the hero is empty.
	/// </summary>
	public void fn_ActiveCallHelpBtn(bool OnOff)
	{
		bool activeCall = fn_GetActiveCall ();
		if (Button_CallForHel_Parent == null || !activeCall)
			return;
		
		if (OnOff) {
			fn_CallHelpBtn_Follow ();
		}
		bool CallSuccess = (int)AVATAR.getDefinedProperty ("callForHelpUsed") == 0;
		Debug.Log ("callForHelpUsed  OnOff:" + OnOff + "  " + (int)AVATAR.getDefinedProperty ("callForHelpUsed") + "  Ability_CallHelp:" + AVATAR.List_Hero [AVATAR.fn_GetListPosID_Hero (AVATAR.CurHeroID_Base)] [AVATAR.GetAbilityName_ByType (4)] + "  Ability_CallHelpPos:"+AVATAR.List_Hero [AVATAR.fn_GetListPosID_Hero (AVATAR.CurHeroID_Base)] [AVATAR.GetAbilityName_ByType (5)]+"  isActiveCall:"+activeCall);
		Button_CallForHel_Parent.SetActive (OnOff && Button_CallForHel_Parent != null 
			&& AVATAR.HeroHp > 1 && activeCall && CallSuccess && Check_HeroFrontHasEmpty());
	}
	/// <summary>
	/// False in spaceType 4 or when the avatar has no heroes; otherwise the current hero's ability
	/// of type 4 must be above 0.
	/// </summary>
	private bool fn_GetActiveCall()
	{
		return spaceType != 4 && AVATAR.List_Hero.Count>0 && AVATAR.GetHeroInfoDict (AVATAR.CurHeroID_Base) [AVATAR.GetAbilityName_ByType (4)] > 0;
	}
	/// <summary>
	/// Stops at the first empty cell; with HeroPos1 = 2 it scans columns 2 and 3, rows 0 to
	/// LISTNUM_Y - 1, so the extra row is not checked.
	/// </summary>
	private bool Check_HeroFrontHasEmpty()//检查武将前是否有空位
	{
		for (int i = HeroPos1; i <= HeroPos2; i++) {
			for (int j = 0; j < LISTNUM_Y; j++) {
				if (Blocks [i, j].soldierScript == null) {
					return true;
				}
			}
		}
		return false;
	}
	/// <summary>
	/// The spare button needs the hero's type-3 ability, "reserveSpareUsed" equal to 0,
	/// "reserveSpare" above 0 and an empty barrack; spaceType 4 never shows it.
	/// </summary>
	private void fn_ActiveBarrackSpareBtn(bool OnOff)
	{
		if (Button_BarrackSpare == null || spaceType == 4)
			return;
		
		bool activeBackup = AVATAR.List_Hero.Count>0 && AVATAR.GetHeroInfoDict (AVATAR.CurHeroID_Base) [AVATAR.GetAbilityName_ByType (3)] > 0;
		bool isUseble = (int)AVATAR.getDefinedProperty ("reserveSpareUsed") == 0;
		bool hasBackSoldier = (int)AVATAR.getDefinedProperty ("reserveSpare") > 0;
		Debug.Log (Player.name+"  fn_ActiveBarrackSpareBtn:" + OnOff + "  isActiveBack:"+activeBackup+"  "+AVATAR.getDefinedProperty ("reserveSpareUsed") + "  isUseble:"+isUseble+"  "+AVATAR.getDefinedProperty ("reserveSpareUsed") + "  hasBackSoldier:"+hasBackSoldier);
		Button_BarrackSpare.SetActive (OnOff && isUseble && activeBackup && hasBackSoldier && fn_GetBarrackSoldiersCount ()==0);
	}

	/// <summary>
	/// Side identity comes from the GameObject name alone, and many branches depend on it.
	/// </summary>
	public bool fn_isPlayer1()
	{
		return Player.name.Equals ("Player1");
	}
	public void fn_SetHeroInfoShow()
	{
		string SoldierInfoString = string.Empty;
		// Holds up to five soldier names; slots with no library entry stay null and are passed on
		// as null.
		string[] SoldierInfoSets = new string[5];
		for (int i = 0; i < AVATAR.SoldierLibraryID.Count; i++)
		{
			string SoldierInfo = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, AVATAR.SoldierLibraryID[i],"simName").ToString();
			SoldierInfoString += SoldierInfo;
			SoldierInfoSets [i] = SoldierInfo;
		}

		// Chooses the "me" or "opp" title panel according to which side this is.
		Transform InfoTrans = MainScript.TitleScript.transform.FindChild (fn_isPlayer1 () ? "TitelInfoShow_me" : "TitelInfoShow_opp");
		string HeroNameKey = JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, (int)playerHero,"heroName").ToString();
		UI.fn_SetTextKey (InfoTrans.FindChild("Img_HeroName/Text_HeroName"), HeroNameKey);
		InfoTrans.FindChild ("Text_PlayerName").GetComponent<Text>().text = AVATAR.avatarName;
		// Without an equipment ID the "IDS_GENERAL_None" key is shown instead of a table lookup.
		string EquipNameKey = (int)playerEquip > 0 ? JSonLoader.self.GetTableInfo(JSonLoader.self.HeroEquipList, (int)playerEquip, "equipName").ToString() : "IDS_GENERAL_None";
		UI.fn_SetTextKey(InfoTrans.FindChild("Img_Equip/Text_EquipName"),EquipNameKey);
		UI.fn_SetExtText (InfoTrans.FindChild ("Img_Soldier/Text_Soldiers"), SoldierInfoSets [0], SoldierInfoSets [1], SoldierInfoSets [2], SoldierInfoSets [3], SoldierInfoSets [4]);
		InfoTrans.FindChild ("Img_Wins/Text_WinsNum").GetComponent<Text>().text = AVATAR.getDefinedProperty ("winCountC").ToString ();
		int Hid = AVATAR.HeroID_Battle;
		// Icon arrays are indexed from zero while hero IDs start at 1, hence Hid - 1.
		InfoTrans.FindChild ("HeroGroup/HeroPic").GetComponent<Image>().sprite = MainScript.HeroIcon [Hid - 1];
		if (playerEquip!=PlayerEquip.无) {
			InfoTrans.FindChild ("HeroGroup/EquipBG/Icon_Equip").GetComponent<Image>().sprite = MainScript.EquipIcon [(int)playerEquip - 1];
		}
		int HeroLevel = (int)AVATAR.getDefinedProperty ("heroLevel");

		// The first player clones its info panel, places the clone at y = -688 and then points
		// InfoShow_Player at the clone, so every later write in this method, and any later call,
		// works on the newest copy.
		if (fn_isPlayer1 ()) {
			RectTransform NewInfoShow = (GameObject.Instantiate (InfoShow_Player.gameObject) as GameObject).GetComponent<RectTransform>();
			NewInfoShow.SetParent(InfoShow_Player.parent);
			NewInfoShow.anchoredPosition = new Vector2(InfoShow_Player.anchoredPosition.x, -688f);
			InfoShow_Player = NewInfoShow;
		}

		// For the local player the level comes from the hero list rather than the "heroLevel"
		// property; spaceType 4 and 5 send stamina to IllusoryBattle, other modes send stamina, HP
		// and icon index to BattleStatistics.
		if (AVATAR.id == UI.inst.player().id)
		{
			Dictionary<String, int> HeroInfoDict = AVATAR.fn_GetListInfo_Hero(AVATAR.CurHeroID_Base);
			HeroLevel = HeroInfoDict ["Level"];
			Debug.Log (">>>>>> fn_SetHeroInfoShow:  Stamina:" + HeroInfoDict ["Stamina"] + "  HeroHp:" + HeroInfoDict ["HeroHp"] + "  HeroID:" + Hid);
			if (spaceType != 4 && spaceType != 5) {
				MainScript.GetComponent<BattleStatistics> ().fn_SetHeroInfo (HeroInfoDict ["Stamina"], HeroInfoDict ["HeroHp"], Hid - 1);
			} else {
				MainScript.GetComponent<IllusoryBattle> ().fn_SetHeroInfo (HeroInfoDict ["Stamina"]);
			}
		} else {
			// The opponent's panel receives the name text, level, hero enum value and account
			// name.
			MainScript.GetComponent<BattleStatistics>().fn_SetOppInfo(Text_HeroName.GetComponent<Text>().text, HeroLevel, (int)playerHero, AVATAR.avatarName);
		}
		
		//------------- 武将信息 -------------------
		(InfoShow_Player.FindChild ("Text_HeroName").GetComponent<Text> ()).text = Text_HeroName.text;
		// HeroSkillData must already be loaded by the skill setup, or these lookups fail.
		UI.fn_SetTextKey(InfoShow_Player.FindChild ("Text_SkillName"), HeroSkillData ["skillName"].ToString ());
		UI.fn_SetTextKey(InfoShow_Player.FindChild ("Text_SkillIntroduce"), HeroSkillData ["skillIntroduce"].ToString ());

		UI.fn_SetTextKey(InfoShow_Player.FindChild ("Text_EquipName"),EquipNameKey);

		// HeroEquipData is loaded only by fn_SetEquip_Init when an item is equipped, so the
		// description is read only in that case.
		if (playerEquip!=PlayerEquip.无) {
			UI.fn_SetTextKey(InfoShow_Player.FindChild ("Text_EquipIntroduce"), HeroEquipData ["equipIntroduce"].ToString ());
		}
		UI.fn_SetExtText (InfoShow_Player.FindChild ("Text_Soldiers"), SoldierInfoSets [0], SoldierInfoSets [1], SoldierInfoSets [2], SoldierInfoSets [3], SoldierInfoSets [4]);
		(InfoShow_Player.FindChild ("Text_HeroLV").GetComponent<Text> ()).text = HeroLevel + "";
	}
	private void fn_OpenSoldierInfo(SoldierScript.SoldierType soldierType)
	{
		MainScript.fn_PlaySound (MainScript.Sound_Click);
		// Soldier table IDs are the enum value plus one, for example the enum value 0 reads row 1.
		int SoldierID = (int)soldierType + 1;
		JsonData HeroSoldierData = JSonLoader.self.GetTableRow (JSonLoader.self.HeroSoldierList, SoldierID);
		RectTransform Special = InfoShow_Soldier.FindChild ("ScrollParent/Text_Special").GetComponent<RectTransform>();
		Text Restrain = InfoShow_Soldier.FindChild ("Text_Restrain").GetComponent<Text>();
		UI.fn_SetExtText (InfoShow_Soldier.FindChild ("Text_Title"), HeroSoldierData["name"].ToString(), "IDS_SOLDIERINFO_TeXing", string.Empty, string.Empty, string.Empty);
		UI.fn_SetTextKey (Special, HeroSoldierData ["specialIntroduce"].ToString ());
		Restrain.text = Localization.Get(HeroSoldierData ["Restrain"].ToString ());
		(InfoShow_Soldier).gameObject.SetActive (true);
	}
	/// <summary>
	/// Stores the avatar and spaceType, places the hero with its front at column 2, and either sets
	/// up skills or hides the force UI.
	/// </summary>
	public void fn_InitPlayer(KBEngine.Avatar selfAvatar, bool InitSkill)
	{
		AVATAR = selfAvatar;
		spaceType = (int)AVATAR.getDefinedProperty ("spaceType");
		Debug.Log (">>> fn_InitPlayer    spaceType:"+spaceType+"  InitSkill:"+InitSkill+"  CurHeroID_Base:"+AVATAR.CurHeroID_Base+"  HeroID_Battle:"+AVATAR.HeroID_Battle+"  AVATAR:"+AVATAR.avatarName);
		fn_SetHero_Init (AVATAR.HeroID_Battle, 2);
		if (InitSkill) {
			fn_HeroSkill_Init (AVATAR.HeroID_Battle);
		} else {
			fn_ActiveForceUI(false);
		}
	}
	
	/// <summary>
	/// Battle blocks must exist before the copy. slfBlocks is filled row by row as i + j *
	/// LISTNUM_X: cell (2, 3) lands at 2 + 3 * 6 = 20, and the last cell (5, 6) at 41, the array's
	/// last index.
	/// </summary>
	public void fn_CreateAllBlocks()
	{
		fn_CreateBattleBlocks ();
		for (int j = 0; j < LISTNUM_Y + 1; j++) {
			for (int i = 0; i < LISTNUM_X; i++) {
				slfBlocks [i + j * LISTNUM_X] = Blocks [i, j];
			}
		}
		fn_CreateBarrackBlocks ();
	}
	public PlayerHero playerHero = PlayerHero.秦始皇;
	/// <summary>
	/// An ID of 0 or less shows icon 70 and leaves playerHero unchanged. The hero's z is cached the
	/// first time, and x is shifted by (pos1 - 2) mirrored per side: pos1 = 3 gives x = 1 for
	/// Player1 and x = -1 for the other player.
	/// </summary>
	public void fn_SetHero_Init(int hID, int pos1 = 2)
	{
		if (hID > 0) {
			Img_HeroPic.sprite = MainScript.HeroIcon [hID - 1];
			Debug.Log(AVATAR.avatarName+" 主将编号："+hID+"  pos1:"+pos1+"  HeroPic"+Img_HeroPic.sprite);
			playerHero = (PlayerHero)hID;
		} else {
			Img_HeroPic.sprite = MainScript.HeroIcon[70];
		}
		if (!Img_HeroPic.enabled)
			Img_HeroPic.enabled = true;
		
		Mtl_HeroPiFeng.SetColor ("_MainColor", MainScript.CountryColor [(int)Country]);
		HeroInitColor = MainScript.CountryColor [(int)Country];
		fn_SetHeroAnimInit();

		if(HeroInitZ == 0)
			HeroInitZ = HeroTrans.position.z;
		int op = fn_isPlayer1()?1:-1;
		HeroTrans.position = new Vector3 ((pos1-2)*op, 0,HeroInitZ);
		
		HeroPos1 = pos1;
		HeroPos2 = pos1+1;
	}
	/// <summary>
	/// The button is reset before the skill component is added and its parameters set.
	/// </summary>
	public void fn_HeroSkill_Init(int hID)
	{
		SkillButtonScript.fn_ResetButton ();
		fn_AddSkillComponent (hID);
		fn_SetSkillParament (hID);
	}

	/// <summary>
	/// Only the opponent side is changed: icon 70 and a name read from the tutorial table for the
	/// current level.
	/// </summary>
	public void fn_SetHero_Tutoria()
	{
		bool isPlayer1 = fn_isPlayer1();
		Debug.Log ("fn_SetHero_Tutoria - spaceType:"+spaceType+"  "+isPlayer1+"  "+TutorialLevel.self.fn_GetCurLevel());
		if (!isPlayer1) {//教学模式
			int HeroID = 70;
			string OpponentName = JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, TutorialLevel.self.fn_GetCurLevel(),"oppHeroName").ToString();
			Text_HeroName.text = Localization.Get(OpponentName);
			Img_HeroPic.sprite = MainScript.HeroIcon [HeroID];
		}
	}
	public PlayerEquip playerEquip = PlayerEquip.无;
	public PlayerEquip playerEquip2 = PlayerEquip.无;
	private JsonData HeroEquipData;
	[Header("SupplySoldiers")]
	public RectTransform Text_SupplySoldiers;
	public GameObject Button_CallForHel_Parent;
	public Text SkillDragText;
	public GameObject Button_BarrackSpare;
	private List<object> WD_BattleSupplySoldiers;
	private int ExdSupplyNum;
	private bool isStartEndSupply;
	public bool isLoopBehavior;
	private bool isAttackDone;
	private int ErrorCount;
	[HideInInspector]
	public int BufferCount;
	private bool skl_HeroIsUseXC;
	private int skl_XC_RoundNum;
	private int skl_SkillSealRound;
	public RectTransform Rect_SealLock;
	private int skl_BindHeroRound;
	public Transform Panel_RenTu;
	public int LastPower;
	private int RenTu_Pow;
	[Header("Skills")]
	public Button_Skill SkillButtonScript;
	public GameObject BT_ConerR;
	private Text Text_FreezeRound;
	public GameObject BT_Power;
	private RectTransform Rect_PowerBar;
	private RectTransform Rect_AddPowerText;
	private Text Text_SkillConsume;
	private Text Text_PowerCur;
	private Text Text_PowerMax;
	private bool isLoopAddPower;

	/// <summary>
	/// eID 0 only resets playerEquip to 无 and leaves the icon, data and shield HP untouched; with
	/// isInit the shield HP is filled to the table's maxValue.
	/// </summary>
	public void fn_SetEquip_Init(int eID, bool isInit)
	{
		playerEquip = (PlayerEquip)eID;
		if (eID > 0) {
			Img_EquipPic.sprite = MainScript.EquipIcon [eID - 1];
			HeroEquipData = JSonLoader.self.GetTableRow (JSonLoader.self.HeroEquipList, eID);
			AVATAR.BaoZhuHp_Max = (int)HeroEquipData ["maxValue"];
			if (isInit)
				AVATAR.BaoZhuHp = AVATAR.BaoZhuHp_Max;
			Debug.Log (AVATAR.avatarName+"  equipID:"+playerEquip +"  isInit:"+isInit);
			fn_AddEquipEffect_Init(true, playerEquip);
		}
	}
	private int SkillConsume;
	private int SkillConsume_Org;

	public int UseSkillNum;
	private int SkillNum;
	[HideInInspector]
	public int SkillFreezeRound;
	private int SkillFreezeRound_Max;
	private Vector2 SkillTalk_OrgPos;
	public HeroTalk TalkScript;
	/// <summary>
	/// Needs the opponent's Blocks already built. The skill script receives this player before the
	/// skill button receives that script, and the round buttons start hidden and disabled.
	/// </summary>
	public void fn_InitPlayer2()
	{
		oppBlocks = oppScript.Blocks;
		
		SkillScript.fn_SetInitParament (this);
		
		SkillButtonScript.fn_SetInitParament (this, SkillScript, Click_Drag);
		Debug.Log (AVATAR.avatarName+"  SkillConsume："+SkillConsume);
		fn_RoundObjectShow (false);
		fn_ActiveBarrackSpareBtn (false);
		fn_SetSkillMode (false);
		fn_SetSkillConsume (SkillConsume);
		SkillButtonScript.fn_ButtonDisabled();
		if (spaceType == 4) {
			Img_HeroPic.GetComponent<ShowHeroInfo> ().enabled = false;
		}
		AVATAR.fn_CreateSetBlockText ();
	}
	private bool Click_Drag;
	bool isSkillPowerMode = false;
	public int SkillPower = 0;
	private int SkillPower_Max;
	bool isSkillMode = false;
	private bool isCallHelpPosMode;
	[HideInInspector]
	public bool UsingRenTu = false;
	public int FarMoveNum;

	public HeroClass.Skill_Base SkillScript;
	public JsonData HeroSkillData;
	public Animation SkillTextAnim;
	public Transform Ref_Trail;
	/// <summary>
	/// Resets per-round data and empties the board; in spaceType 4 the operate-result and team-wait
	/// tables are kept.
	/// </summary>
	public void fn_Relogin_ClearAll()
	{
		Debug.Log ("执行 fn_ReloginPlayer");
		ActivePlayer = false;
		ComboNum = -1;
		MainScript.fn_StopLoopSound();
		if (spaceType != 4) {
			WD_OperateResultList = new Dictionary<int, Dictionary<int, Dictionary<string, int>>> ();
			WD_TeamWaitTime = new Dictionary<int, List<object>> ();
		}
		fn_ClearWD_AP();
		WD_BehaviorSequence = new List<object> ();
		WD_FroutOrder_AverageHP = new Dictionary<int, List<Dictionary<int, int>>> ();
		WD_BlocksResultData = new Dictionary<int, List<object>>();
		
		MainScript.fn_ShowErrorText( false, string.Empty, 0);
		Text_SupplySoldiers.gameObject.SetActive(false);
		SkillTextAnim.gameObject.SetActive(false);
		fn_ResetDecHp_Lao ();
		fn_TanHao_Follow ();
		//清场
		for (int i = 0; i < LISTNUM_X; i++) {
			for (int j = 0; j < (LISTNUM_Y+1); j++) {
				Blocks [i, j].fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
				SoldierScript Sscript = Blocks [i, j].soldierScript;
				if (Sscript != null) {
					if (Sscript.fn_NotTraitor ()) {
						DestroyRemoveSoldierSets (Sscript.sID);
					} else {
						oppScript.DestroyRemoveSoldierSets (Sscript.sID);
					}
				}
			}
		}
		// The barrack has three cells, taken from its first three children.
		for (byte b = 0; b < 3; b++) {
			BlockScript Barrack_BlockS = Barrack.GetChild (b).GetComponent<BlockScript> ();
			
			Barrack_BlockS.fn_ChangeDisplayState (BlockScript.DisplayState.NORMAL);
			if (Barrack_BlockS.soldierScript) {
				DestroyRemoveSoldierSets (Barrack_BlockS.soldierScript.sID);
			}
		}
		Transform DebugBlocks = ComboRect.parent.Find("Debug_Panel/DebugBlocksText");

		if (DebugBlocks)
			for (int i = DebugBlocks.childCount - 1; i >= 0; i--) {
				GameObject.DestroyImmediate (DebugBlocks.GetChild (i).gameObject);
			}
		// Only the first child under each column's battle line is destroyed.
		for (byte b = 0; b < LISTNUM_X; b++) {
			Transform LeftLine = BattleLine.GetChild (b);
			if(LeftLine.childCount > 0)
				GameObject.DestroyImmediate (LeftLine.GetChild (0).gameObject);
		}
		
		Transform SkillObject_Parent = MainScript.SkillObjects_Parent;
		for (int i = SkillObject_Parent.childCount - 1; i >= 0; i--) {
			GameObject.DestroyImmediate (SkillObject_Parent.GetChild (i).gameObject);
		}
		
		fn_RemoveAllBuffer ();
		// Equipment and shield are cleared so the next fn_SetEquip_Init starts empty.
		playerEquip = PlayerEquip.无;
		playerEquip2 = PlayerEquip.无;
		Img_EquipPic.sprite = EmptySlotSprite;
		AVATAR.BaoZhuHp = 0;
		fn_HideShield();
		AttackArrow.SetActive (false);
	}
	public int AttackHeroOderID;


	[HideInInspector]
	public int KillNum = 0;
	public Camera mainCamera;
	public Camera battleCamera;
	public Transform MoveObject;
	public Transform CheckObject;
	public List<SoldierScript> AttackSoldiers = new List<SoldierScript> ();
	private int ComboNum = -1;
	private float AttackDelay = 0.44f;
	/// <summary>
	/// One entry per cell of the LISTNUM_X by LISTNUM_Y area, excluding the extra row.
	/// </summary>
	private bool[] ConnectDone = new bool[LISTNUM_X*LISTNUM_Y];
	private int[] CrossStatus = new int[LISTNUM_X*LISTNUM_Y];
	private int[] LineConnect = new int[LISTNUM_Y];
	/// <summary>
	/// Flat view of Blocks filled by fn_CreateAllBlocks, including the extra row: 6 * 7 = 42 cells.
	/// </summary>
	public BlockScript[] slfBlocks = new BlockScript[LISTNUM_X*(LISTNUM_Y+1)];
	private bool isFirst = true;
}
