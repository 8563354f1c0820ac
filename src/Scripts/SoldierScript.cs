/*
 * Replays one soldier piece's part in a grid battle between two players and keeps its hit points,
 * wait time, buff icons and skill counters. Combat results are not computed here: fn_SetFightData
 * supplies a table keyed by a Y coordinate, and fn_CheckAttack, fn_StartGongShoot and fn_PaoAttack
 * turn its entries into animations, damage popups, shield loss and removals. The soldier is
 * registered in its parent BlockScript's soldierScript and in the owning PlayerScript's
 * SoldiersSets, and both entries are cleared when it is destroyed. Buff icons use two slots, and
 * the skill counters only tick when fn_SoldierEvent_RoundStart and fn_SoldierEvent_RoundEnd are
 * called.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoldierScript : MonoBehaviour 
{
	/// <summary>
	/// Values start at 1. skl_YMJR_TestEnabel rejects ADVANCED.
	/// </summary>
	public enum SoldierClass
	{
		BASE = 1,
		MIDDLECLASS = 2,
		ADVANCED = 3
	}

	public enum SoldierType
	{
		/// <summary>
		/// NONE is -1, so DAO is 0 and the rest count up from there. NONE is also OrgSoldierType's
		/// value until Awake copies soldierType into it. NORMAL is the type set by silencing,
		/// CAPTIVATE by skl_MeiHuo, and FLAG and CAPTIVATE are both excluded by
		/// fn_NotFlag_Captivate.
		/// </summary>
		NONE = -1,
		DAO , 
		QIANG , 
		JIAN , 
		JI ,
		GONG ,
		DUN ,
		QI ,
		JU ,
		MA ,
		PAO ,
		BAO ,
		DEAD ,
		NORMAL ,
		FLAG ,
		CAPTIVATE
	}

	/// <summary>
	/// fn_SetAnimState maps Idel, Run, RunAttack and Shoot to the Animator's integer "State" as 0,
	/// 1, 2 and 3. Attack and Jump fire triggers instead.
	/// </summary>
	public enum AnimState
	{
		Idel , 
		Run , 
		Attack,
		Jump,
		Shoot,
		RunAttack
	}

	/// <summary>
	/// Picks the tint used by IE_Shockwave. Weaken is the only mode whose ring shrinks; all the
	/// others grow.
	/// </summary>
	public enum ShockColor
	{
		Intensify,
		Weaken,
		Change,
		Healing
	}

    /// <summary>
    /// Tells fn_DestroySelf which player's power to update when this soldier dies. None updates
    /// neither player.
    /// </summary>
    public enum PowerAddTo
    {
        None,
        Self,
        Opp,
        Both
    }

    public enum AbilityType     //主将能力类型（d_Ability 的 type），5 调动（援军位置）
    {
        调动 = 5
    }

    //技能图标
    private const int SkillIconID_YMJR = 1;
    /// <summary>
    /// These IDs index MainScript.BufferIcon. Buff icons are told apart only by comparing their
    /// textures, so an ID is what fn_RemoveBuffer and fn_SetBufferNum use to find an icon.
    /// </summary>
    private const int SkillIconID_QiangGong = 2;
    private const int SkillIconID_ChenMo = 4;
    private const int SkillIconID_Yi = 5;
    private const int SkillIconID_Lao = 6;
    private const int SkillIconID_JiLi = 7;
    private const int SkillIconID_XiaoRuo = 8;
    private const int SkillIconID_JiHua = 9;
    private const int SkillIconID_JianAi = 13;
    private const int SkillIconID_ZhiYin = 17;
    private const int SkillIconID_ZhiLiao = 18;
    private const int SkillIconID_MeiHuo = 19;
    private const int SkillIconID_XinCheng = 25;
    [HideInInspector] public Animator Anim;
	[HideInInspector] public AnimState CurAnimState;
	public PlayerScript playerScript;
	public PlayerScript OppPlayerScript;
	public SoldierClass soldierClass;
	public SoldierType soldierType;
	public bool isTRAITOR;
    /// <summary>
    /// Key of this soldier in playerScript.SoldiersSets; fn_DestroySelf removes that entry. In
    /// fight data an opponent ID of 0 means the opposing hero, not a soldier.
    /// </summary>
    public int sID = -1;
    [HideInInspector]
	public int HitPointMax;
	/// <summary>
	/// fn_UpdateHP clamps this to 0..9. fn_SetHP writes it unclamped.
	/// </summary>
	public int HitPoint = 2;
	public int ActionConsume;
    /// <summary>
    /// Static, so every soldier shares it. It is the world units per second used by fn_MoveTo.
    /// </summary>
    private static float MoveSpeed = 12;
    public float RunSpeed;
	public bool isMoving;
	/// <summary>
	/// Index 0 makes fn_CheckDestroy remove a dead soldier at once. Every skill test that checks
	/// this field requires a value above 0.
	/// </summary>
	public int Team_Index;
	/// <summary>
	/// Wait time shown on the link line by fn_SetWT. A value of 0 switches the line to its ready
	/// look.
	/// </summary>
	public int Team_ReadyTime;
	private Transform HpBottom;
	public MainManager MainScript;
	public WeaponFX WeapFXScript;
	private Transform ShockWaveFX;
    [HideInInspector] public Text2DMove TextNumScript;
	// Attack Paramenter
	[HeaderAttribute("AttackParament")] public bool isAttacking;
	public bool isAttackStep;
	/// <summary>
	/// Seconds of wind-up before damage lands in IE_AttackAnim. The rest of the swing waits
	/// playerScript.GetAttackDelay minus this value.
	/// </summary>
	private float HalfDelay = 0.22f;
	/// <summary>
	/// A sign that IE_RotateDao scales by -40 degrees. The same value turns the model away, and its
	/// negation turns it back.
	/// </summary>
	private int Dao_LeftCenterRight;
	private int Ma_DestPointY;
	private bool Ma_isJump;
	/// <summary>
	/// Default 2. skl_QianLiMa raises it to 3, and skl_QBMa_TestEnabel only passes while it is
	/// still 2.
	/// </summary>
	[HideInInspector] public int Ma_JumpGap = 2;
	[HideInInspector] public bool Gong_PassiveShooted;
	/// <summary>
	/// Cleared for good by fn_QiShieldEffect(false). While it is set, the first breaking hit shows
	/// the broken label.
	/// </summary>
	private bool Qi_FirstAttack = true;
	public bool Jian_isInjured;
	public Transform Pao_Explode;
	public Transform Pao_ExplodeCross;
	/// <summary>
	/// Evaluated at flight progress 0..1 in fn_PaoAttack. The result is multiplied by a quarter of
	/// the throw distance to get the stone's height.
	/// </summary>
	public AnimationCurve Parabola;
	/// <summary>
	/// Rounded world Z at attack start, times InvertValue(), so player 2's value is negated. It is
	/// the base key into FightData.
	/// </summary>
	public int InitAttackPosY;
	/// <summary>
	/// Set by a tunnel (extend 5) entry in fn_CheckAttack. The X part shifts the column of the
	/// block Ma shakes; the Y part is added to every later FightData key.
	/// </summary>
	public int HoleOffsetMoveX;
	private int HoleOffsetMoveY;
	/// <summary>
	/// Maps a Y key to a list of entries. Each entry carries the keys "extend", "oppSoldierID",
	/// "oppHpDec", "myHpDec" and "baozhuDec". All reads use the indexer, so an entry missing a key
	/// throws KeyNotFoundException.
	/// </summary>
	private Dictionary<int , List<Dictionary<string , int>>> FightData;
	/// <summary>
	/// isPushing and orgLocalPos are set by IE_AttackPush. IE_BackAttackPush, started from
	/// fn_ResetParament_Passive, clears and uses them.
	/// </summary>
	private bool isPushing;
	private Vector3 orgLocalPos;
	/// <summary>
	/// While true, fn_DamageSoldierShow skips the red flash so the faded alpha set by
	/// fn_SetSoldierGrayColor is kept.
	/// </summary>
	private bool isGrayOrRestore;
	/// <summary>
	/// Set just before fn_DestroySelf. It makes later fn_CheckDestroy calls from other coroutines
	/// return early.
	/// </summary>
	private bool isDestroy;

	//技能相关
	[HideInInspector]	public int BufferCount;	//士兵技能buffer数量
	/// <summary>
	/// Two icon slots, filled from index 0. BufferCount is the number of filled leading slots.
	/// </summary>
	[HideInInspector]	public Transform[] SoldierBuffers = new Transform[2];
	/// <summary>
	/// The type captured in Awake. It is restored after CAPTIVATE or NORMAL ends and is used for Z
	/// offsets and for fn_NotRushTeam.
	/// </summary>
	[HideInInspector]	public SoldierType OrgSoldierType = SoldierType.NONE;
	private bool bf_PowerUp;
	private bool bf_PowerDn;
	private bool bf_Silent;			//沉默
	/// <summary>
	/// Counts down at each round end. A value of 1 is the hidden state: skl_NotHidden returns false
	/// and the model is faded. A value of 0 means the soldier is not hidden.
	/// </summary>
	private int bf_HiddenRound;
	private int bf_XC_RoundNum = 2;
	private int bf_WXCD_Num;
	private bool bf_WoodUp;
	private bool bf_UsedYMJR;
	private int bf_YMJR_RoundNum;
	private bool bf_Using_XC;
	private bool bf_Used_XC;
	private int bf_YiJie_RelationTeamNum;
	private bool bf_YiJie_Share;
	private bool bf_RenDe_NoKill;
    [HideInInspector]	public bool bf_JiHua;
	private int bf_YYDL_Yi;
	public int bf_YYDL_Lao;
    [HideInInspector]	public bool bf_Used_RecoverHP;
	private int XMLY_RoundNum;
	private bool bf_Used_XMLY;
	private int bf_QuCai;
	/// <summary>
	/// bf_MeiHuoRound and bf_JianRound start at -1. Their countdown methods only act above 0, so an
	/// unused skill is never touched.
	/// </summary>
	private int bf_MeiHuoRound = -1;
	/// <summary>
	/// True from Start for a PAO. fn_SoldierEvent_RoundStart clears it for a PAO whose Team_Index
	/// is above 0.
	/// </summary>
	[HideInInspector]	public bool Pao_Init_Attacked;
	private int bf_JianRound = -1;

	/// <summary>
	/// Relies on a fixed child layout. It needs a child named "NumberBottom" for the number panel,
	/// and Awake takes child 1 as the model that carries the Animator and WeaponFX. The damage
	/// flash, gray fade, Dao rotation and Ma bob read child 1 as well, and fn_QiShieldEffect reads
	/// child 3 as the shield.
	/// </summary>
	private void Awake()
	{
		//Get MainManager Script !
		GameObject Ref_game = GameObject.Find("MainManager");
		if(Ref_game) {
			MainScript = Ref_game.GetComponent<MainManager>();
		}

		//Damage number !
		HpBottom = transform.FindChild("NumberBottom");
		// With isShow false the method only deactivates the panel, so playerScript does not have
		// to be set yet.
		fn_SetSoldierText(false ,string.Empty);

		//Get Animation !
		if(transform.childCount > 1) {
			Anim = transform.GetChild(1).GetComponent<Animator>();
			if(Anim) {
				WeapFXScript = Anim.GetComponent<WeaponFX>();
			}
		}
	
		//Get Shock Effect !
		OrgSoldierType = soldierType;
		ShockWaveFX = transform.FindChild("ShockWaveFX");
		if(ShockWaveFX) {
			// The effect object stays active with its renderer off, so IE_Shockwave only has to
			// toggle the renderer.
			ShockWaveFX.gameObject.SetActive(true);
			ShockWaveFX.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	public bool GetSet_TRAITOR
	{
		get {
			return isTRAITOR;
		}
		set {
			isTRAITOR = value;
		}
	}

	/// <summary>
	/// fn_UpdateHP shows popups through TextNumScript for non-flag soldiers. It is only copied here
	/// if playerScript is already assigned when Start runs.
	/// </summary>
	void Start()
	{
		if(playerScript) {
			TextNumScript = playerScript.TextNumScript;
		}
		Pao_Init_Attacked = soldierType == SoldierType.PAO;
	}
	
	public bool fn_NotFlag_Captivate()
	{
		return !(soldierType == SoldierType.FLAG || soldierType == SoldierType.CAPTIVATE);
	}

	public bool fn_NotFlag()
	{
		return !(soldierType == SoldierType.FLAG);
	}

	public bool fn_NotTraitor()
	{
		return !GetSet_TRAITOR;
	}

	//非队长和倒戈军
	public bool fn_Not_FCT()
	{
		// Excludes FLAG, CAPTIVATE and traitor soldiers.
		return fn_NotFlag_Captivate() && fn_NotTraitor();
	}

	public bool fn_Not_Normal()
	{
		return soldierType != SoldierType.NORMAL;
	}

	public bool fn_NotAll_FCTN()
	{
		// fn_Not_FCT, and also excludes NORMAL, the type left by fn_SoldierTypeNormal and
		// fn_QuCai.
		return fn_NotFlag_Captivate() && fn_NotTraitor() && fn_Not_Normal();
	}
	
	/// <summary>
	/// Re-arms the passive archer shot. A soldier left pushed back by IE_AttackPush slides back to
	/// its saved local position.
	/// </summary>
	public void fn_ResetParament_Passive()
	{
		Gong_PassiveShooted = false;
		if(isPushing) {
			StartCoroutine(IE_BackAttackPush());
		}
	}

	/// <summary>
	/// Without an Animator nothing happens, and CurAnimState also keeps its old value.
	/// </summary>
	public void fn_SetAnimState(AnimState animState)
	{
		if(Anim) {
			switch(animState) {
			case AnimState.Idel:
				Anim.SetInteger("State",0);
				break;
			case AnimState.Run:
				Anim.SetInteger("State",1);
				break;
			case AnimState.Attack:
				Anim.SetTrigger("AttackTrigger");
				break;
			case AnimState.RunAttack:
				Anim.SetInteger("State",2);
				break;
			case AnimState.Jump:
				Anim.SetTrigger("Jump");
				break;
			case AnimState.Shoot:
				Anim.SetInteger("State",3);
				break;
			}
			CurAnimState = animState;
		}
	}
	
	public void fn_SetPlayer(PlayerScript player1 , PlayerScript player2)
	{
		playerScript = player1;
		OppPlayerScript = player2; 
	}
	
	/// <summary>
	/// Lays out the HP or AP panel. Example: a player 2 HP panel goes from x 0.36 to -0.36, z is
	/// negated and the panel turns 180 degrees. An AP panel flips x once more, so a player 2 AP
	/// panel ends back at 0.36. Needs transform.parent.parent, whose name "Player2" or "Barrack2"
	/// marks the far side.
	/// </summary>
	public void fn_SetSoldierText(bool isShow , string AP_HP)
	{
		HpBottom.gameObject.SetActive(isShow);
		// An empty AP_HP string means "set visibility only". The previous line has already shown
		// or hidden the panel.
		if(isShow && !AP_HP.Equals(string.Empty)) {
			HpBottom.gameObject.SetActive(true);
			bool isHP_bottom = AP_HP.Equals("HP");	//HP面板或AP面板
			Vector3 pos = HpBottom.localPosition;
			Vector3 euler = HpBottom.localEulerAngles;
			pos.x = 0.36f;
			pos.z = -(0.225f + playerScript.fn_GetSoldierOffsetZ(OrgSoldierType)) - 0.1f;
			pos.y = 0;
			if(soldierType == SoldierType.FLAG) {
				pos.x *= -1;
			}
			if(transform.parent.parent.name.Equals("Player2") || transform.parent.parent.name.Equals("Barrack2")) {
				pos.x *= -1f;
				pos.z *= -1;
				euler.y = 180;
			}
			else {
				euler.y = 0;
			}
			if(!isHP_bottom) {
				pos.x = -pos.x;
			}
			HpBottom.localPosition = pos;
			HpBottom.localEulerAngles = euler;
			// Texture index 2 is for FLAG, 0 for the HP panel and 1 for the AP panel. The text
			// shows HitPoint or ActionConsume to match.
			HpBottom.GetComponent<MeshRenderer>().material.SetTexture("_MainTex",playerScript.MainScript.HpBottoms[soldierType == SoldierType.FLAG? 2 : isHP_bottom? 0 : 1]);
			HpBottom.GetChild(0).GetComponent<TextMesh>().text = (isHP_bottom? HitPoint: ActionConsume).ToString();
		}
    }
	
	/// <summary>
	/// Stores the wait time and refreshes every label under the link line. Each label shows the
	/// number. At 0 the line turns green, the number renderer is hidden, the ready icon and arrow
	/// appear, and the arrow turns 180 degrees for player 2. Otherwise the line is orange and a
	/// zooming copy of the number plays.
	/// </summary>
	public void fn_SetWT(int value , bool PlayFX = true)
	{
		int LastWT = Team_ReadyTime;
		Team_ReadyTime = value;
		Color GreenColor = new Color(0.40f, 1.00f, 0f, 1.00f);
		Color OrangeColor = new Color(1.00f, 0.80f, 0f, 1.00f);
		Transform LineR = transform.Find("LineRendererPF(Clone)");
		if(LineR) {
			for(int i=0;i < LineR.childCount; i++ ) {
				Transform linkWT = LineR.GetChild(i);
				if(linkWT == null) {
					return;
				}
				playerScript.oppScript.skl_CheckHeroWarning();
				linkWT.GetComponent<TextMesh>().text = value.ToString();
				if(value == 0) {
					// The line material lives on LineR itself, so only the first label iteration
					// sets its colour.
					if(i == 0) {
						LineR.GetComponent<Renderer>().material.SetColor("_MainColor",GreenColor);
					}
					linkWT.GetComponent<MeshRenderer>().enabled = false;
					linkWT.FindChild("GroupWT").GetComponent<SpriteRenderer>().sprite = MainScript.TeamIcons[0];
					Transform Arrow = linkWT.FindChild("GroupArrow");
					Arrow.gameObject.SetActive(true);
					if(!playerScript.fn_isPlayer1()) {
						Arrow.localEulerAngles = new Vector3(0,0,180);
					}
					// The flash only plays on the step from a positive wait time to 0. Repeated
					// calls with 0 do not replay it.
					if(LastWT > 0 && PlayFX) {
						// The label's screen point is converted through UI.inst and shifted by a
						// fixed offset before being passed to MainScript.
						Vector2 flashPos = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(linkWT.transform.position) ,true) - new Vector2(360,640);
						MainScript.fn_FlashWT(flashPos);
						if(i == 0) {	//可攻击文字
							MainScript.fn_ZoomAttackbleText(flashPos);
						}
					}
				}
				else {
					if(i == 0) {
						LineR.GetComponent<Renderer>().material.SetColor("_MainColor",OrangeColor);
					}
					linkWT.GetComponent<MeshRenderer>().enabled = true;
					linkWT.FindChild("GroupWT").GetComponent<SpriteRenderer>().sprite = MainScript.TeamIcons[1];
					linkWT.FindChild("GroupArrow").gameObject.SetActive(false);
					if(PlayFX) {
						StartCoroutine(IE_WTZoomText(linkWT));
					}
				}
			}
		}
	}

	public void fn_SetLineRendererLength()
	{
		Transform LineR = transform.Find("LineRendererPF(Clone)");
		if(LineR) {
			LineR.GetComponent<LineRenderScript>().fn_UpdateLinkLastPos();
		}
	}

	/// <summary>
	/// Grows and fades a clone of the label over about 0.5 s, because Delay gains twice deltaTime
	/// each frame. At Delay 0.5, 0.5^0.8 ≈ 0.574, so the scale is about 3.3 and the alpha about
	/// 0.574. At Delay 1 the scale is 5 and the clone is destroyed.
	/// </summary>
	private IEnumerator IE_WTZoomText(Transform wt)
	{
		Transform NumText = Instantiate(wt);
		NumText.position = wt.position;
		// Hides the clone's first child so only the number zooms.
		NumText.GetChild(0).gameObject.SetActive(false);
		Color color = NumText.GetComponent<TextMesh>().color;

		float Delay = 0;
		while(Delay < 1f) {
			Delay += Time.deltaTime * 2;
			if(Delay > 1f) {
				Delay = 1f;
			}
			NumText.localScale = Vector3.one * (1 + Mathf.Pow(Delay , 0.8f) * 4);
			color.a = Mathf.Pow(1 - Delay , 0.8f);
			NumText.GetComponent<TextMesh>().color = color;
			yield return null;
		}
		Destroy(NumText.gameObject);
	}
	
	/// <summary>
	/// Coroutine that keeps isMoving true until it ends. The target is the block position plus the
	/// player's Z offset for OrgSoldierType. After one frame, if the soldier still exists, it
	/// reparents to the new block and moves at MoveSpeed until it is within 0.0001 units.
	/// </summary>
	public IEnumerator fn_MoveTo(BlockScript DestBlock)
	{
		isMoving = true;
		fn_SetAnimState(AnimState.Run);
		Vector3 DestPos = DestBlock.transform.position + new Vector3(0 , 0 , playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));

		//Move the Soldier object !
		if(transform.parent.childCount == 1) {		//old block
			transform.parent.GetComponent<BlockScript>().soldierScript = null;
		}
        yield return null;

        // A destroyed component compares false in Unity. If the soldier died during the yield, the
        // block is never claimed.
        if (this)
        {
            DestBlock.soldierScript = this;
            transform.parent = DestBlock.transform;		//new block

				while (this && Vector3.Distance(transform.position, DestPos) > 0.0001f)
				{
					transform.position = Vector3.MoveTowards(transform.position, DestPos, MoveSpeed * Time.deltaTime);
                    yield return null;
                }
                fn_SetAnimState(AnimState.Idel);
        }
		isMoving = false;
	}
	
	/// <summary>
	/// Gives the ring a random Y rotation and a maximum of 1.6 to 2, then animates it for 0.3 s.
	/// The rate only reaches 0.8. With MaxRange 2, a growing ring ends at 0.5 + 1.5 × 0.8 = 1.7,
	/// and a Weaken ring shrinks from 2 down to 0.8.
	/// </summary>
	public IEnumerator IE_Shockwave(ShockColor ShockMode)
	{
		float delay = 0;
		ShockWaveFX.localEulerAngles = new Vector3(0 , Random.Range(0,360) , 0);
		ShockWaveFX.GetComponent<MeshRenderer>().enabled = true;
		float MaxRange = Random.Range(1.6f , 2f);
		float ShowTime = 0.3f;
		Material Mat = ShockWaveFX.GetComponent<MeshRenderer>().material;
		bool Extend_Shrink = true;
		if(ShockMode == ShockColor.Intensify) {
			Extend_Shrink = true;
			Mat.SetColor("_TintColor" , new Color(0.5f,0.5f,0.6f,0.3f));
		}
		else if(ShockMode == ShockColor.Change) {
			Extend_Shrink = true;
			Mat.SetColor("_TintColor" , new Color(0.7f,0.3f,0.8f,0.8f));
		}
		else if(ShockMode == ShockColor.Weaken) {
			Extend_Shrink = false;
			Mat.SetColor("_TintColor" , new Color(0.9f,0.4f,0.02f,0.3f));
		}
		else if(ShockMode == ShockColor.Healing) {
			Extend_Shrink = true;
			Mat.SetColor("_TintColor" , new Color(0.02f,0.9f,0.02f,0.3f));
		}

		while(this && delay < ShowTime) {
			delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0f, ShowTime);
            float rate = (((delay) / ShowTime) * 0.8f);
			float Scale = Mathf.Lerp(0.5f , MaxRange , Extend_Shrink? rate: 1f - rate);
			ShockWaveFX.localScale = Vector3.one * Scale;
			yield return null;
		}

        // Checked because the soldier may have been destroyed while the loop was running.
        if (ShockWaveFX)
        {
            ShockWaveFX.GetComponent<MeshRenderer>().enabled = false;
        }
	}

	#region Hidden Test Function !
	private void Update () 
	{
		if(Input.GetKeyDown (KeyCode.Q) && !fn_NotTraitor()){
		}
	}
	#endregion

	public void fn_Dao_SetLCR(int LCR)
	{
		Dao_LeftCenterRight = LCR;
	}

	public void fn_Ma_SetDestY(int DestY)
	{
		Ma_DestPointY = DestY;
	}

	public void fn_SetFightData(Dictionary<int , List<Dictionary<string , int>>> fightData)
	{
		FightData = fightData;
	}

	public void fn_ClearFightData()
	{
		FightData = null;
	}

	/// <summary>
	/// Must run before fn_CheckAttack, fn_StartGongShoot or fn_PaoAttack, because all of them key
	/// FightData from InitAttackPosY. Per type, it stores the DAO turn sign, stores the MA target
	/// row, or raises the QI shield.
	/// </summary>
	public void fn_SetAttackInit(int Dao_LCR , BlockScript destBlock)
	{
		isAttacking = true;
		int DestCoordY = destBlock.Coord_Y;
		InitAttackPosY = GetMovingCoordY() * InvertValue();
		if(soldierType == SoldierType.DAO) {
			Dao_LeftCenterRight = Dao_LCR;
		}
		else if(soldierType == SoldierType.MA) {
			fn_Ma_SetDestY(DestCoordY);
		}
		else if(soldierType == SoldierType.QI) {
			fn_QiShieldEffect(true);
		}
	}
	
	/// <summary>
	/// Animator speed is the jump gap divided by the Z distance to the target block on the
	/// opponent's board, where the column is mirrored as 5 − X. Example: gap 2 and distance 4 give
	/// 0.5.
	/// </summary>
	public void fn_SetMaJumpSpeed()
	{
		float AnimSpeed = (float)Ma_JumpGap / Mathf.Abs(playerScript.oppBlocks[5 - transform.parent.GetComponent<BlockScript>().Coord_X , Ma_DestPointY].transform.position.z - transform.position.z);
		Anim.SetFloat("JumpSpeedMulti",AnimSpeed);
	}

	private int InvertValue()
	{
		return playerScript.fn_isPlayer1()? 1: -1;	//player1 == 1
	}

	/// <summary>
	/// Only acts for MA. It starts the jump once, when the distance left, DestY − (CurPosY − 1), is
	/// at most the gap. Example: target 5 and gap 2 start the jump at CurPosY 4. When CurPosY
	/// reaches target + 1, the target block shakes and the target moves on by the gap if it stays
	/// at 7 or below. The throw sound plays either way.
	/// </summary>
	public void fn_CheckMaJumpStart()
	{
		int CurPosY = GetMovingCoordY() * InvertValue();
		if(soldierType == SoldierType.MA) {
			if(!Ma_isJump && Ma_DestPointY - (CurPosY - 1) <= Ma_JumpGap) {   //If the move path less than 3 !
				fn_SetMaJumpSpeed();
				StartCoroutine(fn_MaJumpAnim());
			}
			else if(CurPosY == Ma_DestPointY + 1) {
				if(Ma_DestPointY + Ma_JumpGap <= 7) {
					BlockScript ParentBlock = transform.parent.GetComponent<BlockScript>();
					StartCoroutine(WeapFXScript.IE_Shake_Ma(playerScript.oppBlocks[5 - (ParentBlock.Coord_X + HoleOffsetMoveX) , Ma_DestPointY].transform));
					Debug.Log ("马攻击位置Y：" + Ma_DestPointY);
					fn_Ma_SetDestY(Ma_DestPointY + Ma_JumpGap);
				}
				playerScript.MainScript.fn_PlaySound(playerScript.MainScript.Sound_Throw);
			}
		}
	}

	/// <summary>
	/// Replays the FightData entries for the current row, where PosY is the start row plus AddPosY
	/// plus any tunnel offset. Side entries are handled first and counted in LoopStart. The main
	/// entries are then read from index LoopStart onward, which assumes side entries come first in
	/// each list. An extend of 0 on the first main entry marks a front attack.
	/// </summary>
	public IEnumerator fn_CheckAttack(int AddPosY)
	{
		int PosY = InitAttackPosY + AddPosY + HoleOffsetMoveY;
		Debug.Log (">>> fn_CheckAttack:  "+soldierType+"  sID:"+sID+"  posY:"+PosY+"  AddY:"+AddPosY+"  intY:"+InitAttackPosY+"  ConKey:"+(FightData != null && FightData.ContainsKey(PosY))+"  FightDataCount:"+(FightData != null? FightData.Count : 0));
		if(FightData != null && FightData.ContainsKey(PosY)) {
			//播放可能的射击动作 And 播放小兵推挤 And 播放挖洞
			int LoopStart = 0;
			foreach(var data in FightData[PosY]) {
				int extend = data["extend"];
				// With PosY at 7 or more, an extend 1 entry is neither replayed nor counted, so it
				// stays in the main-entry count.
				if(extend == 1 && PosY < 7) {
					LoopStart++;
					SoldierScript oppSoldier = OppPlayerScript.SoldiersSets[data["oppSoldierID"]];
					if(oppSoldier) {
						Debug.Log ("被射击  弓sID："+oppSoldier.sID);
						// Asks the opposing archer to shoot this soldier. The opponent's
						// fn_GongShoot looks up sID in its own opponent's set, and that set is
						// this soldier's side.
						StartCoroutine(oppSoldier.fn_GongShoot(1f,sID,data["myHpDec"],data["baozhuDec"]));
					}
				}
				else if(extend == 3 || extend == 4) {		//绳索
					LoopStart++;
					int damage = data["myHpDec"];
					fn_UpdateHP(-damage , " " + Localization.Get("IDS_BATTLE_TextSnare"));
					fn_CheckDestroy(false,PowerAddTo.Both);
					if(soldierType == SoldierType.QI) {
						fn_QiShieldEffect(false);
					}
					int BattleLineIndex = transform.parent.GetComponent<BlockScript>().Coord_X;
					// The battle line is indexed from player 1's side, so player 2 mirrors the
					// column as 5 − X.
					if(!playerScript.fn_isPlayer1()) {
						BattleLineIndex = 5 - BattleLineIndex;
					}
					Transform BattleBlock = MainScript.BattleLine.GetChild(BattleLineIndex);
					if(BattleBlock.childCount > 0 && BattleBlock.GetChild(0).GetComponent<FX_Snare>()) {
						BattleBlock.GetChild(0).GetComponent<FX_Snare>().fn_DamageSnare();
					}
				}
				else if(extend == 5) {		//钻洞三格
					LoopStart++;
					int damage = data["myHpDec"];
					int posID = data["oppSoldierID"];
					BlockScript destBlock = OppPlayerScript.slfBlocks[posID];
					// The tunnel moves the row base to the destination row + 1. Every later PosY
					// includes it, and the X offset records the column shift.
					HoleOffsetMoveY = destBlock.Coord_Y + 1;
					int destPosY = HoleOffsetMoveY * InvertValue();
					HoleOffsetMoveX = 5 - destBlock.Coord_X - transform.parent.GetComponent<BlockScript>().Coord_X;
					string qiStr = string.Empty;
					if(soldierType == SoldierType.QI && Qi_FirstAttack) {
						fn_QiShieldEffect(false);
						qiStr = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextBroken") + "</color>";
					}
					fn_UpdateHP(-damage ,qiStr);
					Debug.Log ("钻洞： posID："+posID+"  destPosY:"+destPosY+"  InitAttackPosY:"+InitAttackPosY+"  AddPosY:"+AddPosY+"  HoleOffsetMoveX:"+HoleOffsetMoveX);
					float battleLineDistance = transform.position.z;
					transform.position = destBlock.transform.position - destBlock.transform.forward * (-0.2f + battleLineDistance);
					// Restarts the check from the new position with the same AddPosY, then ends
					// this run. Any entries after the tunnel entry in this list are not processed.
					StartCoroutine(fn_CheckAttack(AddPosY));
					yield break;
				}
			}
			int MainDataCount = FightData[PosY].Count - LoopStart;
			if(MainDataCount > 0) {
				isAttackStep = true;
				Dictionary<string , int> data1 = FightData[PosY][LoopStart];
				Dictionary<string , int> data2 = null;
				if(MainDataCount > 1) {
					data2 = FightData[PosY][LoopStart + 1];
				}
				int extend = data1["extend"];
				//正侧面
				bool JiJuHero_FrontAttack = extend == 0;
				Debug.Log ("--战斗-- "+soldierType+" sID:"+sID+"  LoopStart: "+LoopStart+"  MainDataCount: "+MainDataCount+"  正侧面攻击："+JiJuHero_FrontAttack+"  posY:"+PosY+"  HP:"+HitPoint);

				// DAO, MA, BAO and the other remaining types play the first main entry as a single
				// swing. QIANG does so only when it has one entry. JI and JU do so only on a front
				// attack, and then play the following entries as a second swing below.
				if(soldierType != SoldierType.QIANG && soldierType != SoldierType.JI && soldierType != SoldierType.JU ||
				   soldierType == SoldierType.QIANG && MainDataCount == 1 ||
				   soldierType == SoldierType.JI && JiJuHero_FrontAttack || 
				   soldierType == SoldierType.JU && JiJuHero_FrontAttack) {
					Debug.Log ("---- 单个攻击 sID：" + sID + "  oppID:" + data1["oppSoldierID"]);
					yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"],data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],true , JiJuHero_FrontAttack));
				}
				//枪队
				if(soldierType == SoldierType.QIANG) {
					if(MainDataCount == 2) {
						Debug.Log ("---- 枪攻击1：" + data1["oppSoldierID"] +"  "+ data1["oppHpDec"] + "  " + data1["myHpDec"] + "  宝珠：" + data1["baozhuDec"]);
						Debug.Log ("---- 枪攻击2：" + data2["oppSoldierID"] +"  "+ data2["oppHpDec"] + "  " + data2["myHpDec"]);
						// A QIANG with two main entries hits both targets in one swing. Only the
						// first target strikes back.
						yield return StartCoroutine(IE_AttackAnim(
							data1["oppSoldierID"],data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],true,false,
							data2["oppSoldierID"],data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],false)
						);
					}
				}
				//刀队
				else if(soldierType == SoldierType.DAO) {
					if(MainDataCount == 2) {
						yield return StartCoroutine(IE_AttackAnim(data2["oppSoldierID"],data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],true,false));
					}
				}
				//激队
				else if(soldierType == SoldierType.JI) {
					if(JiJuHero_FrontAttack) {		//正面攻击，需要从前侧滑
						if(MainDataCount == 2) {
							yield return StartCoroutine(IE_AttackAnim(data2["oppSoldierID"],data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],true,true));
						}
						else if(MainDataCount == 3) {
							Dictionary<string , int> data3 = FightData[PosY][LoopStart + 2];
							yield return StartCoroutine(IE_AttackAnim(
								data2["oppSoldierID"],data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],true,true
								,data3["oppSoldierID"],data3["oppHpDec"],data3["myHpDec"],data3["baozhuDec"],true)
							);
						}
					}
					else {		//侧面，直接从侧面攻击
						if(MainDataCount == 1) {
							yield return StartCoroutine(IE_AttackAnim(data1["oppSoldierID"],data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],true,false));
						}
						else if(MainDataCount == 2) {
							yield return StartCoroutine(IE_AttackAnim(
								data1["oppSoldierID"],data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],true,false
								,data2["oppSoldierID"],data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],true)
							);
						}
					}
				}
				else if(soldierType == SoldierType.JU) {
					if(JiJuHero_FrontAttack) {		//正面攻击，需要从前侧滑
						Debug.Log ("---- 正面攻击：" + soldierType + "sID:" + sID + "  MainDataCount:" + MainDataCount);
						if(MainDataCount == 2) {
							int oppID2 = data2["oppSoldierID"];
							Debug.Log (this);
							// JU only gets a counter swing from a target that is a JI, as decided
							// by JuSideIsJi.
							yield return StartCoroutine(IE_AttackAnim(oppID2,data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],JuSideIsJi(oppID2),true));
						}
						else if(MainDataCount == 3) {
							Dictionary<string , int> data3 = FightData[PosY][LoopStart + 2];
							int oppID2 = data2["oppSoldierID"];
							int oppID3 = data3["oppSoldierID"];
							yield return StartCoroutine(IE_AttackAnim(
								oppID2,data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],JuSideIsJi(oppID2),true,
								oppID3,data3["oppHpDec"],data3["myHpDec"],data3["baozhuDec"],JuSideIsJi(oppID3))
							);
						}
					}
					else {		//侧面，直接从侧面攻击
						Debug.Log ("---- sID:" + sID + "  侧面攻击" + soldierType + "  MainDataCount:" + MainDataCount);
						if(MainDataCount == 1) {
							int oppID1 = data1["oppSoldierID"];
							yield return StartCoroutine(IE_AttackAnim(oppID1,data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],JuSideIsJi(oppID1),false));
						}
						else if(MainDataCount == 2) {
							int oppID1 = data1["oppSoldierID"];
							int oppID2 = data2["oppSoldierID"];
							yield return StartCoroutine(IE_AttackAnim(
								oppID1,data1["oppHpDec"],data1["myHpDec"],data1["baozhuDec"],JuSideIsJi(oppID1),false,
								oppID2,data2["oppHpDec"],data2["myHpDec"],data2["baozhuDec"],JuSideIsJi(oppID2))
							);
						}
					}
				}
				// IE_WaitDestroy keeps a dead attacker alive until this is false, so this
				// coroutine is not cut off mid-step.
				isAttackStep = false;
			}
		}
	}

	private bool JuSideIsJi(int oppID)
	{
		// False when the ID is absent, when the soldier was destroyed, or when it is not a JI.
		return OppPlayerScript.SoldiersSets.ContainsKey(oppID) && OppPlayerScript.SoldiersSets[oppID] && OppPlayerScript.SoldiersSets[oppID].soldierType == SoldierType.JI;
	}

	/// <summary>
	/// One swing against up to two targets, where ID 0 in the first slot means the opposing hero.
	/// The order is: counter animations, own swing and HalfDelay wind-up for non-rush types, push
	/// back, hero kill check, spark, damage with labels, shield loss, second target, summed self
	/// damage, sound, remaining delay, then destruction checks. The second ID defaults to 0, so a
	/// hero key is never found in SoldiersSets and oppSoldier2 stays null.
	/// </summary>
	private IEnumerator IE_AttackAnim(int oppSoldierID1 , int oppDamage1 , int selfDamage1 , int BaoZhuValue1 , bool beatBack1 , bool JiSide_HeroFront = false ,
		int oppSoldierID2 = 0 , int oppDamage2 = 0 , int selfDamage2 = 0 , int BaoZhuValue2 = 0 , bool beatBack2 = false)
	{
		SoldierScript oppSoldier1 = OppPlayerScript.SoldiersSets.ContainsKey(oppSoldierID1)? OppPlayerScript.SoldiersSets[oppSoldierID1] : null;
		SoldierScript oppSoldier2 = OppPlayerScript.SoldiersSets.ContainsKey(oppSoldierID2)? OppPlayerScript.SoldiersSets[oppSoldierID2] : null;
		Vector3 oppPos = oppSoldier1? oppSoldier1.transform.position : Vector3.zero;
		string damageText1 = string.Empty;
		string damageText2 = string.Empty;
		string damageSelf = string.Empty;
		bool KillHero = false;
		// JU, QI and MA, checked by current or original type, skip the wind-up, the own swing and
		// the closing waits.
		bool notRush = fn_NotRushTeam();

		if(notRush && oppDamage1 > 0 && soldierType == SoldierType.QIANG) {
			WeapFXScript.Qiang_HPGrt2 = HitPoint >= 2;
		}

		if(oppSoldierID1 == 0) {		//攻击主将
			if(JiSide_HeroFront) {
				OppPlayerScript.fn_SetAnimState(PlayerScript.AnimState.Attack);
				// Counts front hits on the hero this turn. The count scales the spark, and 2 or 3+
				// switches the blade sound to Sound_Blade2 or Sound_Blade3.
				playerScript.AttackHeroOderID++;
				oppPos = OppPlayerScript.HeroTrans.position;
			}
			Debug.Log ("---- 攻击主将 Damage:" + oppDamage1 + "  AttackHeroOderID:" + playerScript.AttackHeroOderID + "  JiSide_HeroFront:" + JiSide_HeroFront);
			if(!notRush) {
				MainScript.fn_AttackSpark(transform.position + transform.forward * 0.3f , playerScript.AttackHeroOderID);
			}
		}
		else if(oppSoldier1 && beatBack1) {
			oppSoldier1.fn_SetAnimState(AnimState.Attack);
		}
		if(oppSoldier2 && beatBack2) {
			oppSoldier2.fn_SetAnimState(AnimState.Attack);
		}

		if(notRush) {
			if(beatBack1 || beatBack2 || oppSoldierID1 > 0 && JiSide_HeroFront || oppSoldierID1 == 0) {
				Debug.Log ("JiSide_HeroFront:" + JiSide_HeroFront + " x:" + (5 - transform.parent.GetComponent<BlockScript>().Coord_X));
				fn_SetAnimState(AnimState.Attack);
				if(soldierType == SoldierType.DAO) {
					int selfX = playerScript.GetSoldierParentBlockX(this);
					// DAO turns toward a target in another column, compared as own X against 5 −
					// target X. It also turns toward a hero it is outside the range of. The turn
					// is undone after damage with the negated sign.
					if(oppSoldierID1 != 0 && selfX != 5 - oppSoldier1.transform.parent.GetComponent<BlockScript>().Coord_X ||
					   oppSoldierID1 == 0 && JiSide_HeroFront && !OppPlayerScript.fn_isInHeroRange(5 - selfX)) {
						StartCoroutine(IE_RotateDao(Dao_LeftCenterRight));
					}
				}
				yield return new WaitForSeconds(HalfDelay);
			}
		}

		if(notRush && oppSoldierID1 == 0) {
			fn_AttackPush(HalfDelay);
		}
		if(oppSoldier1) {
			oppSoldier1.fn_AttackPush(HalfDelay);
		}
		if(oppSoldier2) {
			oppSoldier2.fn_AttackPush(HalfDelay);
		}
		if(oppSoldierID1 == 0) {
			KillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(oppDamage1);
		}

		if(soldierType != SoldierType.MA && soldierType != SoldierType.BAO) {
			// When there is a target position, the spark sits at the midpoint 0.1 ahead. Otherwise
			// it sits 0.6 in front of this soldier.
			int div = oppPos == Vector3.zero? 1 : 2;
			float forward = oppPos == Vector3.zero? 0.6f : 0.1f;
			MainScript.fn_AttackSpark((transform.position + oppPos) / div + transform.forward * forward , playerScript.AttackHeroOderID);
		}

		if(oppDamage1 > 0) {
			if(oppSoldierID1 == 0) {
				OppPlayerScript.fn_SoldierAttackHero(oppDamage1 , JiSide_HeroFront);
			}
			else {
				if(soldierType == SoldierType.JIAN && Jian_isInjured) {
					damageText1 = " <color=#FF7332FF>" + Localization.Get("IDS_BATTLE_TextJian") + "</color>";
				}
				else if(soldierType == SoldierType.JI && oppSoldier1.soldierType == SoldierType.JU && !JiSide_HeroFront) {
					damageText1 = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
				}
				Debug.Log (soldierType + " sID:" + sID + "  JiSide_HeroFront:" + JiSide_HeroFront + "  oppSoldier1:" + oppSoldier1 + "  HP:" + HitPoint);
				// The DUN label is written last, so it replaces a JIAN or JI label when both sides
				// have more than 2 HP.
				if(oppSoldier1.soldierType == SoldierType.DUN && oppSoldier1.HitPoint > 2 && HitPoint > 2) {
					damageText1 = " <color=#A587FFFF>" + Localization.Get("IDS_BATTLE_TextDun") + "</color>";
				}

				if(selfDamage1 > 0) {
					if(oppSoldier1.soldierType == SoldierType.JIAN && oppSoldier1.Jian_isInjured) {
						damageSelf = " <color=#FF7332FF>" + Localization.Get("IDS_BATTLE_TextJian") + "</color>";
					}
					else if(oppSoldier1.soldierType == SoldierType.JI &&
					        (soldierType == SoldierType.MA || soldierType == SoldierType.JU && !JiSide_HeroFront)) {
						damageSelf = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
					}
					else if((oppSoldier1.soldierType == SoldierType.QIANG || oppSoldier1.soldierType == SoldierType.JI) &&
					        soldierType == SoldierType.QI && Qi_FirstAttack) {
						fn_QiShieldEffect(false);
						damageSelf = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextBroken") + "</color>";
					}
					if(soldierType == SoldierType.DUN && HitPoint > 2 && oppSoldier1.HitPoint > 2) {
						damageSelf = " <color=#A587FFFF>" + Localization.Get("IDS_BATTLE_TextDun") + "</color>";
					}
				}
				else if(selfDamage1 == 0 && soldierType == SoldierType.QI) {
					fn_QiShieldEffect(false);
					fn_UpdateHP(0 , " <color=#FFDF5BFF>" + Localization.Get("IDS_BATTLE_TextQi") + "</color>");
				}
				oppSoldier1.fn_UpdateHP(-oppDamage1 , damageText1);
				oppSoldier1.fn_DamageSoldierShow();
			}
		}

		if(BaoZhuValue1 > 0) {
			Debug.LogWarning ("---- 宝珠抵挡:" + BaoZhuValue1);
			OppPlayerScript.fn_UpdateShieldHP(-BaoZhuValue1);
		}

		if(oppDamage2 > 0 && oppSoldier2) {
			if(soldierType == SoldierType.QIANG) {
				damageText2 = " <color=#C3D2FFFF>" + Localization.Get("IDS_BATTLE_TextQiang") + "</color>";
				MainScript.fn_AttackSpark(oppSoldier2.transform.position + oppSoldier2.transform.forward * 0.3f , 1);
			}
			else if(soldierType == SoldierType.JI && oppSoldier2.soldierType == SoldierType.JU) {
				damageText2 = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
			}
			oppSoldier2.fn_UpdateHP(-oppDamage2 , damageText2);
			oppSoldier2.fn_DamageSoldierShow();
		}

		// Both self hits land as one popup, so 1 + 2 shows as -3.
		if(selfDamage1 > 0 || selfDamage2 > 0) {
			if(selfDamage2 > 0 && oppSoldier2.soldierType == SoldierType.JI &&
			   (soldierType == SoldierType.MA || soldierType == SoldierType.JU)) {
				damageSelf = " <color=#7DA5FFFF>" + Localization.Get("IDS_BATTLE_TextJi") + "</color>";
			}
			fn_UpdateHP(-(selfDamage1 + selfDamage2) , damageSelf);
			fn_DamageSoldierShow();
		}

		if(soldierType != SoldierType.BAO) {
			AudioClip BladeSound = playerScript.MainScript.Sound_Blade;
			if(playerScript.AttackHeroOderID == 2) {
				BladeSound = playerScript.MainScript.Sound_Blade2;
			}
			else if(playerScript.AttackHeroOderID >= 3) {
				BladeSound = playerScript.MainScript.Sound_Blade3;
			}
			MainScript.fn_PlaySound(BladeSound);
		}

		// The closing wait only runs when a non-rush soldier dealt damage or the hero died.
		if(notRush && oppDamage1 > 0 || KillHero) {
			yield return new WaitForSeconds(playerScript.GetAttackDelay - HalfDelay);
			if(soldierType == SoldierType.DAO) {
				int selfX = transform.parent.GetComponent<BlockScript>().Coord_X;
				if(oppSoldierID1 != 0 && selfX != 5 - oppSoldier1.transform.parent.GetComponent<BlockScript>().Coord_X ||
				   oppSoldierID1 == 0 && JiSide_HeroFront && !OppPlayerScript.fn_isInHeroRange(5 - selfX)) {
					StartCoroutine(IE_RotateDao(-Dao_LeftCenterRight));
				}
			}
		}

		if(oppSoldierID1 > 0 && oppSoldier1) {
			// An exploding BAO only plays its blast when the attacker is not JU, or is in the
			// mirrored same column.
			oppSoldier1.fn_CheckDestroy(fn_CheckJuInBaoFront(oppSoldier1) , PowerAddTo.Both);
		}
		else if(KillHero) {
			OppPlayerScript.fn_OnSlowTime(false);
		}
		if(oppSoldier2) {
			oppSoldier2.fn_CheckDestroy(fn_CheckJuInBaoFront(oppSoldier2) , PowerAddTo.Both);
		}
		if(notRush) {
			yield return new WaitForSeconds(0.1f);
		}
		// The attacker checks its own death last. A BAO always passes the explode flag for itself.
		fn_CheckDestroy(soldierType == SoldierType.BAO , PowerAddTo.Both);
	}

	/// <summary>
	/// Started and stopped by name, so only one push runs at a time. Unity's string StopCoroutine
	/// only stops coroutines that were started by string.
	/// </summary>
	public void fn_AttackPush(float totalDelay)
	{
		StopCoroutine("IE_AttackPush");
		StartCoroutine("IE_AttackPush" , totalDelay);
	}

	/// <summary>
	/// The base position is taken only when attacking or not already pushed, so repeated hits on a
	/// defender do not stack. It moves up to 0.3 back in local Z over totalDelay / 1.5 s, which is
	/// about 0.15 s for HalfDelay, and stays there until IE_BackAttackPush runs.
	/// </summary>
	private IEnumerator IE_AttackPush(float totalDelay)
	{
		if(isAttacking || !isPushing) {
			orgLocalPos = transform.localPosition;
		}
		isPushing = true;
		float delay = 0;
		while(delay < totalDelay) {
			delay += Time.deltaTime * 1.5f;
			float Amount = -delay / totalDelay * 0.3f;
			transform.localPosition = orgLocalPos + new Vector3(0 , 0 , Amount);
			fn_SetLineRendererLength();
			yield return null;
		}
	}

	/// <summary>
	/// Slides Z back at 2 units per second, then snaps exactly to the saved position and clears
	/// isPushing.
	/// </summary>
	private IEnumerator IE_BackAttackPush()
	{
		while(Mathf.Abs(transform.localPosition.z - orgLocalPos.z) > 0.001f) {
			transform.localPosition = new Vector3(orgLocalPos.x , orgLocalPos.y , Mathf.MoveTowards(transform.localPosition.z , orgLocalPos.z , Time.deltaTime * 2));
			fn_SetLineRendererLength();
			yield return null;
		}
		transform.localPosition = orgLocalPos;
		isPushing = false;
	}

	public void fn_DamageSoldierShow()
	{
		if(isGrayOrRestore) {
			return;
		}
		StopCoroutine("IE_DamageSoldierShow");
		StartCoroutine("IE_DamageSoldierShow");
	}

	/// <summary>
	/// Reads the base colour one frame later and forces its alpha to 1. It reaches the red tint in
	/// about 1/30 s, holds for 0.03 s and fades back in about 1/15 s. Color.Lerp clamps, so the
	/// model ends at the base colour with alpha 1.
	/// </summary>
	private IEnumerator IE_DamageSoldierShow()
	{
		float curDamageColorValue = 0;
		Material mat = transform.GetChild(1).GetChild(1).GetComponent<Renderer>().material;
		yield return null;
		Color curColor = mat.GetColor("_MainColor");
		curColor.a = 1;
		Color lastColor = new Color(1f , 0.3f , 0.2f , 1f);
		while(curDamageColorValue < 1f) {
			curDamageColorValue += Time.deltaTime * 30;
			mat.SetColor("_MainColor" , Color.Lerp(curColor , lastColor , curDamageColorValue));
			yield return null;
		}
		yield return new WaitForSeconds(0.03f);
		while(curDamageColorValue > 0f) {
			curDamageColorValue -= Time.deltaTime * 15;
			mat.SetColor("_MainColor" , Color.Lerp(curColor , lastColor , curDamageColorValue));
			yield return null;
		}
	}

	/// <summary>
	/// Turns the model around Y by value × −40 degrees at 300 degrees per second. A value of 1
	/// takes about 0.13 s.
	/// </summary>
	private IEnumerator IE_RotateDao(int value)
	{
		Transform Dao = transform.GetChild(1);
		Quaternion destQuat = Quaternion.Euler(Dao.localEulerAngles + new Vector3(0 , value * -40 , 0));
		while(Dao.localRotation != destQuat) {
			Dao.localRotation = Quaternion.RotateTowards(Dao.localRotation , destQuat , Time.deltaTime * 300);
			yield return null;
		}
	}

	private bool fn_CheckJuInBaoFront(SoldierScript oppSoldier)
	{
		// True for any non-JU attacker, or for a JU facing its target's mirrored column, where own
		// X equals 5 − target X.
		return soldierType != SoldierType.JU ||
			transform.parent.GetComponent<BlockScript>().Coord_X == 5 - oppSoldier.transform.parent.GetComponent<BlockScript>().Coord_X;
	}

	public void fn_RunAnimState()
	{
		if(soldierType == SoldierType.QI || soldierType == SoldierType.JU) {
			fn_SetAnimState(AnimState.RunAttack);
		}
		else {
			fn_SetAnimState(AnimState.Run);
		}
	}

	/// <summary>
	/// Runs until the soldier is destroyed. The scale follows a triangle wave of the stored
	/// normalized time and peaks at 1.1 at half a cycle. The bob is zeroed while the battle camera
	/// is shown.
	/// </summary>
	private IEnumerator fn_MaJumpAnim()
	{
		Ma_isJump = true;
		fn_SetAnimState(AnimState.Jump);
		AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
		Transform MaModel = transform.GetChild(1);
		while(this != null) {
			float Rata = (1 - Mathf.Abs(stateInfo.normalizedTime % 1 * 2 - 1)) * 0.1f;
			if(MainScript.isShowBattleCamera) {
				Rata = 0;
			}
			MaModel.localScale = Vector3.one * (1 + Rata);
			MaModel.localPosition = new Vector3(0 , 0.01f + Rata * 0.5f , 0);
			yield return null;
		}
	}

	/// <summary>
	/// Only acts for QI. Turning the shield off also clears Qi_FirstAttack, so the broken label
	/// cannot show again.
	/// </summary>
	public void fn_QiShieldEffect(bool OnOff)
	{
		if(soldierType != SoldierType.QI) {
			return;
		}
		if(OnOff) {
			transform.GetChild(3).gameObject.SetActive(true);
		}
		else {
			Qi_FirstAttack = false;
			transform.GetChild(3).gameObject.SetActive(false);
		}
	}

	public void Relogin_JianDamageEffect()
	{
		StartCoroutine(fn_JianDamageEffect(false));
	}

	/// <summary>
	/// Marks the soldier injured and tints it after one frame. NotTrans forces alpha 1; otherwise
	/// the current alpha is kept, so a faded hidden soldier stays faded. NORMAL soldiers get the
	/// flag but no tint.
	/// </summary>
	public IEnumerator fn_JianDamageEffect(bool NotTrans = false)
	{
		yield return null;
		Jian_isInjured = true;
		if(this && fn_Not_Normal()) {
			Material mat = transform.GetChild(1).GetChild(1).GetComponent<Renderer>().material;
			float alpha = NotTrans? 1f : mat.GetColor("_MainColor").a;
			mat.SetColor("_MainColor" , new Color(1f , 0.55f , 0.55f , alpha));
		}
	}

	public void fn_SoldierTypeNormal()
	{
		soldierType = SoldierType.NORMAL;
		fn_AddBuffer(SkillIconID_ChenMo , 0);
	}

	/// <summary>
	/// Sets the same white colour on every renderer under the model. Alpha 0.3 is used for hidden
	/// soldiers and for dead soldiers that are not yet removed.
	/// </summary>
	public void fn_SetSoldierGrayColor(bool GrayOrRestore)
	{
		isGrayOrRestore = GrayOrRestore;
		Renderer[] renderers = transform.GetChild(1).GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++) {
			renderers[i].material.SetColor("_MainColor" , new Color(1 , 1 , 1 , GrayOrRestore? 0.3f : 1f));
		}
	}

	/// <summary>
	/// A size of 0 is treated as 1. Size 2 gives a lifetime of 0.25, speed 7, start size +0.05 and
	/// lengthScale 7.
	/// </summary>
	private void fn_AttackSpark1(Vector3 Pos , int size)
	{
		GameObject spark = Instantiate(MainScript.PS_Spark.gameObject , Pos + Vector3.up * 0.5f , Quaternion.identity) as GameObject;
		spark.transform.localEulerAngles = new Vector3(Random.Range(0,360) , 0 , Random.Range(0,360));
		if(size == 0) {
			size = 1;
		}
		ParticleSystem ps = spark.GetComponent<ParticleSystem>();
		ps.startLifetime = 0.15f + size * 0.05f;
		ps.startSpeed = 5 + size;
		ps.startSize += 0.05f * (size - 1);
		spark.GetComponent<ParticleSystemRenderer>().lengthScale = 6f + (size - 1) * 1f;
		Destroy(spark , 0.3f);
	}

	private void fn_ExplodeEffect(Vector3 Pos)
	{
		GameObject explode = Instantiate(Pao_Explode.gameObject , Pos + Vector3.up * 0.5f , Quaternion.identity) as GameObject;
		MainScript.fn_PlaySound(playerScript.MainScript.Sound_Bumb);
		Destroy(explode , 0.5f);
	}

	private void fn_ExplodeEffectCross(Vector3 Pos)
	{
		GameObject explode = Instantiate(Pao_ExplodeCross.gameObject , Pos , Quaternion.identity) as GameObject;
		Destroy(explode , 0.5f);
	}

	/// <summary>
	/// Clamps HP to 0..9, but the popup shows the requested change. HP 2 with −3 ends at 0 and
	/// shows −3. A JIAN with 1 to HitPointMax HP gets the injured tint. Any other living soldier
	/// that is not injured and not hidden returns to full colour. FLAG gets no popup.
	/// </summary>
	public void fn_UpdateHP(int UpdValue , string damageState = "")
	{
		// Unity's null check on a destroyed component, so late calls from coroutines do nothing.
		if(this == null) {
			return;
		}
		HitPoint += UpdValue;
		HitPoint = Mathf.Clamp(HitPoint , 0 , 9);
		HpBottom.GetChild(0).GetComponent<TextMesh>().text = HitPoint.ToString();
		if(soldierType == SoldierType.JIAN && HitPoint > 0 && HitPoint < HitPointMax + 1) {
			StartCoroutine(fn_JianDamageEffect(true));
		}
		else if(HitPoint > 0 && !Jian_isInjured && bf_HiddenRound == 0) {
			fn_SetSoldierGrayColor(false);
		}
		if(fn_NotFlag()) {
			bool isPlayer1 = playerScript.fn_isPlayer1();
			float offsetX = isPlayer1? -0.2f : 0.2f;
			Vector2 screenPos = Camera.main.WorldToScreenPoint(transform.position + Vector3.up + Vector3.right * offsetX + (isPlayer1? Vector3.forward * -0.5f : Vector3.zero));
			Text2DMove.NumberColor numColor = UpdValue > 0? Text2DMove.NumberColor.Green : Text2DMove.NumberColor.Red;
			TextNumScript.fn_NumTextShow(screenPos , default(Vector2) , numColor , UpdValue , isPlayer1? 2 : 3 , 1f , damageState);
		}
	}

	/// <summary>
	/// Unlike fn_UpdateHP, it neither clamps nor shows a popup.
	/// </summary>
	public void fn_SetHP(int hp)
	{
		HitPoint = hp;
		HpBottom.GetChild(0).GetComponent<TextMesh>().text = HitPoint.ToString();
	}

	/// <summary>
	/// At 0 HP, a soldier that is attacking or has Team_Index 0 is removed now. Any other soldier
	/// is only faded and stays on its block.
	/// </summary>
	public void fn_CheckDestroy(bool isBaoExplode = false , PowerAddTo powerAddto = PowerAddTo.Both)
	{
		Debug.Log ("检查士兵销毁A  sID：" + playerScript.name + " " + soldierType + " " + sID + "  HP:" + HitPoint + "  isDestroy:" + isDestroy + "  isBaoExplode:" + isBaoExplode);
		if(isDestroy) {
			return;
		}
		if(this && HitPoint <= 0) {
			if(soldierType == SoldierType.BAO && isBaoExplode) {
				Debug.Log ("爆兵消亡：" + sID);
				fn_ExplodeEffect(transform.position + transform.forward * 0.3f);
			}
			if(isAttacking || Team_Index == 0) {
				Debug.Log ("是否立即销毁   sID：" + playerScript.name + " " + soldierType + " " + sID + "  HP:" + HitPoint + "  isDestroy:" + isDestroy);
				isDestroy = true;
				fn_DestroySelf(powerAddto);
			}
			else {
				fn_SetSoldierGrayColor(true);
			}
		}
	}

	/// <summary>
	/// Gives power to the sides chosen by powerAddto: 2 to this player and 1 to the opponent. It
	/// then frees the block, leaves SoldiersSets, plays smoke, defers the destroy, and adds force
	/// and a kill to the opponent.
	/// </summary>
	public void fn_DestroySelf(PowerAddTo powerAddto)
	{
		if(this) {
			Debug.Log ("销毁士兵：" + soldierType + "  sID:" + sID + "  Name:" + playerScript.name);
			if(powerAddto != PowerAddTo.None) {
				Vector2 soldierCoord = playerScript.fn_GetObjectViewCoord(transform);
				Vector2 selfPowerCoord = playerScript.fn_GetRectViewCoord(playerScript.BT_Power);
				Vector2 oppPowerCoord = playerScript.fn_GetRectViewCoord(OppPlayerScript.BT_Power);
				if(powerAddto == PowerAddTo.Both || powerAddto == PowerAddTo.Self) {
					playerScript.fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerDead") , 2 , true , soldierCoord , selfPowerCoord);
				}
				if(powerAddto == PowerAddTo.Both || powerAddto == PowerAddTo.Opp) {
					OppPlayerScript.fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerKill") , 1 , true , soldierCoord , oppPowerCoord);
				}
			}
			transform.parent.GetComponent<BlockScript>().soldierScript = null;
			playerScript.SoldiersSets.Remove(sID);
			MainScript.fn_CartoonSmokeFX(transform);
			StartCoroutine(IE_WaitDestroy());
			OppPlayerScript.fn_UpdateForce(1);
			OppPlayerScript.fn_AddKillNum();
		}
	}

	private void fn_CartoonSmokeFX(float delay)
	{
		GameObject smoke = Instantiate(MainScript.PS_CarSmoke.gameObject , transform.position + Vector3.up * 0.2f , Quaternion.Euler(-90 , Random.Range(0,360) , 0)) as GameObject;
		Destroy(smoke , delay);
	}

	/// <summary>
	/// Destroying the object stops its coroutines, so destruction waits while this soldier's own
	/// attack step is still running.
	/// </summary>
	private IEnumerator IE_WaitDestroy()
	{
		while(isAttackStep) {
			yield return null;
		}
		Destroy(gameObject);
	}

	public bool fn_NotRushTeam()
	{
		// Checks both the current and the original type, so a silenced or captivated JU, QI or MA
		// still counts as a rush soldier.
		return soldierType != SoldierType.JU && OrgSoldierType != SoldierType.JU &&
			soldierType != SoldierType.QI && OrgSoldierType != SoldierType.QI &&
			soldierType != SoldierType.MA && OrgSoldierType != SoldierType.MA;
	}

	private int GetMovingCoordY()
	{
		// Mathf.RoundToInt rounds halves to even, so 3.6 becomes 4 and 2.5 becomes 2.
		return Mathf.RoundToInt(transform.position.z);
	}

	public void fn_StartGongShoot(float ShootRange)
	{
		// Uses only the first entry of the start row.
		if(FightData != null && FightData.ContainsKey(InitAttackPosY)) {
			Dictionary<string , int> data = FightData[InitAttackPosY][0];
			StartCoroutine(fn_GongShoot(ShootRange , data["oppSoldierID"] , data["oppHpDec"] , data["baozhuDec"]));
		}
	}

	/// <summary>
	/// A target ID of 0 aims at the hero: after 0.3 s the kill check runs. A soldier target fires
	/// after 0.133 s. The arrow bone is hidden for a further 0.133 s while the hit lands. Every
	/// soldier hit also drops a QI shield. Shield damage is only applied for hero shots.
	/// </summary>
	private IEnumerator fn_GongShoot(float ShootRange , int trgID , int trgDamage , int baoZhuDamage)
	{
		SoldierScript trgSoldier = trgID != 0 && OppPlayerScript.SoldiersSets.ContainsKey(trgID)? OppPlayerScript.SoldiersSets[trgID] : null;
		WeapFXScript.Gong_ShootRange = ShootRange;
		fn_SetAnimState(AnimState.Shoot);
		bool KillHero = false;
		if(trgID == 0) {
			yield return new WaitForSeconds(0.3f);
			KillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(trgDamage);
		}
		else {
			if(trgSoldier == null) {
				yield break;
			}
			yield return new WaitForSeconds(0.133f);
		}
		MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Bow);
		GameObject OrgArrow = null;
		if(Anim && Anim.transform) {
			// A fixed path into the bow model's hierarchy to reach the arrow that is shown in
			// hand.
			OrgArrow = Anim.transform.GetChild(0).GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0).GetChild(1).gameObject;
			OrgArrow.SetActive(false);
		}
		yield return new WaitForSeconds(0.133f);
		if(trgSoldier) {
			trgSoldier.fn_UpdateHP(-trgDamage , string.Empty);
			trgSoldier.fn_DamageSoldierShow();
			trgSoldier.fn_QiShieldEffect(false);
			trgSoldier.fn_CheckDestroy(false , PowerAddTo.Both);
		}
		else if(trgID == 0) {
			OppPlayerScript.fn_SoldierAttackHero(trgDamage , true);
			if(baoZhuDamage > 0) {
				Debug.Log ("---- 宝珠抵挡射击:" + baoZhuDamage);
				OppPlayerScript.fn_UpdateShieldHP(-baoZhuDamage);
			}
			if(KillHero) {
				OppPlayerScript.fn_OnSlowTime(false);
			}
		}
		if(OrgArrow) {
			OrgArrow.SetActive(true);
		}
		fn_SetAnimState(AnimState.Idel);
		isAttacking = false;
	}

	public GameObject get_PaoOrgStone()
	{
		return Anim.transform.GetChild(0).GetChild(0).gameObject;
	}

	/// <summary>
	/// Flight progress is elapsed × 5 / (distance + 0.5). A distance of 9.5 takes 2 s and rises up
	/// to 2.5 × the curve value. After the blast, every entry on the start row is applied. A hero
	/// entry waits 0.5 s before slow time is ended.
	/// </summary>
	public IEnumerator fn_PaoAttack(BlockScript DestBlock)
	{
		bool KillHero = false;
		fn_SetAnimState(AnimState.Shoot);
		MainScript.fn_PlaySound(playerScript.MainScript.Sound_Throw);
		yield return new WaitForSeconds(0.133f);

		GameObject OrgStone = get_PaoOrgStone();
		Transform CopyStone = WeapFXScript.LightFX;
		OrgStone.SetActive(false);
		CopyStone.gameObject.SetActive(true);
		Vector3 InitPos = OrgStone.transform.position;
		Vector3 DestPos = DestBlock.transform.position;
		float StartTime = Time.time;
		float InitDistance = Vector3.Distance(InitPos , DestPos) + 0.5f;
		Debug.Log ("InitDistance:" + InitDistance + "  InitPos:" + InitPos + "  DestPos:" + DestPos);
		float Speed = 5;
		float Progress = 0;
		while(Progress < 1f) {
			Progress = (Time.time - StartTime) * Speed / InitDistance;
			float h = Parabola.Evaluate(Progress) * (InitDistance / 4f);
			Vector3 PathPos = Vector3.Lerp(InitPos , DestPos , Progress);
			CopyStone.position = new Vector3(PathPos.x , PathPos.y + h , PathPos.z);
			if(!MainScript.isShowBattleCamera) {
				CopyStone.transform.localScale = Vector3.one * (1 + h / 4f);
			}
			yield return null;
		}
		fn_SetAnimState(AnimState.Idel);
		CopyStone.gameObject.SetActive(false);
		fn_ExplodeEffect(DestPos);
		fn_ExplodeEffectCross(DestPos);

		if(FightData != null && FightData.ContainsKey(InitAttackPosY)) {
			List<Dictionary<string , int>> dataList = FightData[InitAttackPosY];
			foreach(var data in dataList) {
				int key = data["oppSoldierID"];
				int oppDamage = data["oppHpDec"];
				int baoZhuDamage = data["baozhuDec"];
				if(key == 0) {
					KillHero = OppPlayerScript.fn_KillHeroSelf_SlowTime(oppDamage);
					OppPlayerScript.fn_SoldierAttackHero(oppDamage , false);
					if(baoZhuDamage > 0) {
						Debug.Log ("---- 宝珠抵挡炮击:" + baoZhuDamage);
						OppPlayerScript.fn_UpdateShieldHP(-baoZhuDamage);
					}
					yield return new WaitForSeconds(0.5f);
					if(KillHero) {
						OppPlayerScript.fn_OnSlowTime(false);
					}
				}
				else if(OppPlayerScript.SoldiersSets.ContainsKey(key)) {
					SoldierScript oppSoldier = OppPlayerScript.SoldiersSets[key];
					if(oppSoldier) {
						oppSoldier.fn_UpdateHP(-data["oppHpDec"] , string.Empty);
						oppSoldier.fn_DamageSoldierShow();
						oppSoldier.fn_CheckDestroy(false , PowerAddTo.Both);
					}
				}
			}
		}
		yield return new WaitForSeconds(0.1f);
		OrgStone.SetActive(true);
		isAttacking = false;
	}

	public void fn_AddBuffer(int BuffIndex , int InitNum)
	{
		// Refused at two icons, or when the single existing icon has the same texture.
		if(BufferCount == 1 && SoldierBuffers[0].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture || BufferCount >= 2) {
			return;
		}
		Transform buffer = Instantiate(MainScript.Ref_SoldierBufferIcon);
		buffer.gameObject.SetActive(true);
		// The number child is only shown when InitNum is above 0. A later fn_SetBufferNum updates
		// its text but does not show it.
		if(InitNum > 0) {
			TextMesh numText = buffer.GetChild(0).GetComponent<TextMesh>();
			numText.gameObject.SetActive(true);
			numText.text = InitNum.ToString();
		}
		buffer.parent = transform;
		// Stacks icons along Z by one icon depth per slot index.
		buffer.position = transform.position + new Vector3(-0.35f , 0 , 0.33f - buffer.localScale.z * BufferCount - playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));
		Material mat = buffer.GetComponent<MeshRenderer>().material;
		mat.mainTexture = MainScript.BufferIcon[BuffIndex].texture;
		SoldierBuffers[BufferCount] = buffer;
		BufferCount++;
	}

	public void fn_ResetBufferPos()
	{
		for(int i = 0; i < SoldierBuffers.Length; i++) {
			Transform buffer = SoldierBuffers[i];
			if(buffer) {
				buffer.position = transform.position + new Vector3(-0.35f , 0 , 0.33f - buffer.localScale.z * i - playerScript.fn_GetSoldierOffsetZ(OrgSoldierType));
				buffer.localEulerAngles = new Vector3(0 , playerScript.fn_isPlayer1()? -180 : 0 , 0);
			}
		}
	}

	/// <summary>
	/// Removes the first icon with a matching texture and moves slot 1 down into slot 0, shifting
	/// it forward by one icon depth. Nothing changes when no icon matches.
	/// </summary>
	public void fn_RemoveBuffer(int BuffIndex)
	{
		int removeIndex = -1;
		for(int i = 0; i < BufferCount; i++) {
			if(SoldierBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture) {
				Destroy(SoldierBuffers[i].gameObject);
				SoldierBuffers[i] = null;
				BufferCount--;
				removeIndex = i;
				break;
			}
		}
		if(removeIndex > -1) {
			for(int i = removeIndex; i < SoldierBuffers.Length; i++) {
				if(i + 1 < 2 && SoldierBuffers[i + 1]) {
					Transform next = SoldierBuffers[i + 1];
					next.position = next.position + new Vector3(0 , 0 , next.localScale.z);
					SoldierBuffers[i] = next;
				}
				else {
					SoldierBuffers[i] = null;
					break;
				}
			}
		}
	}

	public void fn_ClearAllBuffers()
	{
		for(int i = 0; i < SoldierBuffers.Length; i++) {
			if(SoldierBuffers[i]) {
				Destroy(SoldierBuffers[i].gameObject);
				SoldierBuffers[i] = null;
				BufferCount--;
			}
		}
	}

	public void fn_SetBufferNum(int BuffIndex , int Num)
	{
		for(int i = 0; i < SoldierBuffers.Length; i++) {
			if(SoldierBuffers[i] && SoldierBuffers[i].GetComponent<MeshRenderer>().material.mainTexture == MainScript.BufferIcon[BuffIndex].texture) {
				TextMesh numText = SoldierBuffers[i].GetChild(0).GetComponent<TextMesh>();
				numText.text = Num.ToString();
				break;
			}
		}
	}

	public void skl_SuperBow()
	{
		fn_AddBuffer(SkillIconID_QiangGong , 0);
	}

	public bool skl_PowerUp_TestEnabel()
	{
		// Requires a team index above 0, no power-up yet, and a type other than JU, MA or PAO.
		return Team_Index > 0 && !bf_PowerUp && soldierType != SoldierType.JU && soldierType != SoldierType.MA && soldierType != SoldierType.PAO;
	}

	public void skl_PowerUp(bool OnOff)
	{
		bf_PowerUp = OnOff;
	}

	public bool skl_PowerDn_TestEnabel()
	{
		return Team_Index > 0 && !bf_PowerDn;
	}

	public void skl_PowerDn(bool OnOff)
	{
		bf_PowerDn = OnOff;
	}

	public bool skl_Silent_TestEnabel()
	{
		return Team_Index > 0 && !bf_Silent && soldierType != SoldierType.PAO;
	}

	public void skl_Silent()
	{
		bf_Silent = true;
		fn_SoldierTypeNormal();
	}

	public bool skl_QBMa_TestEnabel()
	{
		return Team_Index > 0 && Ma_JumpGap == 2 && soldierType == SoldierType.MA;
	}

	public void skl_QianLiMa(int IconID)
	{
		Ma_JumpGap = 3;
		fn_AddBuffer(IconID , 0);
	}

	/// <summary>
	/// The popup shows hp − HitPoint, and then HP is set exactly. HP 3 with hp 1 shows −2. It also
	/// lowers HitPointMax and silences the soldier.
	/// </summary>
	public void skl_BaiLiMa(int IconID , int hp)
	{
		fn_UpdateHP(hp - HitPoint , string.Empty);
		fn_SetHP(hp);
		HitPointMax--;
		fn_SoldierTypeNormal();
		fn_AddBuffer(IconID , 0);
	}

	public bool skl_NotHidden()
	{
		// False only in the hidden round, when the counter is 1.
		return bf_HiddenRound != 1;
	}

	/// <summary>
	/// Only fades the soldier when roundNum is 1. With 2, the next round end brings the counter to
	/// 1 and plays the shockwave and fade, and the round end after that cancels the hide.
	/// </summary>
	public void skl_Hidden(int roundNum)
	{
		bf_HiddenRound = roundNum;
		fn_AddBuffer(SkillIconID_ZhiYin , 0);
		fn_SetSoldierGrayColor(roundNum == 1);
	}

	public void skl_CancelHidden()
	{
		bf_HiddenRound = 0;
		if(soldierType == SoldierType.JIAN && Jian_isInjured) {
			StartCoroutine(fn_JianDamageEffect(false));
		}
		else {
			fn_SetSoldierGrayColor(false);
		}
		if(BufferCount > 0) {
			fn_RemoveBuffer(SkillIconID_ZhiYin);
		}
	}

	public bool skl_WXCDNum_TestEnabel()
	{
		return bf_WXCD_Num == 0;
	}

	public int skl_GetSet_WXCD
	{
		get {
			return bf_WXCD_Num;
		}
		set {
			bf_WXCD_Num = value;
		}
	}

	public bool skl_WoodUp_TestEnabel()
	{
		return Team_Index > 0 && !bf_WoodUp;
	}

	public void skl_WoodUp(int IconID)
	{
		bf_WoodUp = true;
		fn_AddBuffer(IconID , 0);
	}

	public int fn_GetForWoodTeam_AddDamage(SoldierScript OppSoldier)
	{
		// One extra damage against JU or PAO while the wood buff is active.
		if(bf_WoodUp && (OppSoldier.soldierType == SoldierType.JU || OppSoldier.soldierType == SoldierType.PAO)) {
			return 1;
		}
		return 0;
	}

	public bool skl_YMJR_TestEnabel()
	{
		return Team_Index > 0 && !bf_UsedYMJR && soldierClass != SoldierClass.ADVANCED;
	}

	public void skl_UseYMJR(int num)
	{
		bf_UsedYMJR = true;
		bf_YMJR_RoundNum = num;
		fn_AddBuffer(SkillIconID_YMJR , bf_YMJR_RoundNum);
	}

	public bool skl_XinCheng_TestEnabel()
	{
		return Team_Index > 0 && !bf_Using_XC && !bf_Used_XC;
	}

	/// <summary>
	/// The count drops at each round start while the skill is in use and not marked used.
	/// </summary>
	public void skl_XinCheng(int IconID , int XCNum)
	{
		bf_Using_XC = true;
		bf_XC_RoundNum = XCNum;
		fn_AddBuffer(IconID , bf_XC_RoundNum);
	}

	public bool skl_GetUsing_XC()
	{
		return bf_Using_XC;
	}

	public void skl_CancelSoldier_XC()
	{
		bf_Using_XC = false;
		skl_Reset_XC();
	}

	public void skl_Reset_XC()
	{
		bf_Using_XC = false;
		fn_RemoveBuffer(SkillIconID_XinCheng);
	}

	public int skl_GetSetYiJieTeam
	{
		get {
			return bf_YiJie_RelationTeamNum;
		}
		set {
			bf_YiJie_RelationTeamNum = value;
		}
	}

	public bool skl_GetSetYiJieShare
	{
		get {
			return bf_YiJie_Share;
		}
		set {
			bf_YiJie_Share = value;
		}
	}

	public bool bf_Using_RenDe
	{
		get {
			return bf_RenDe_NoKill;
		}
		set {
			bf_RenDe_NoKill = value;
		}
	}

	public bool skl_NotSucceed_RenDe()
	{
		// True unless the RenDe flag is set and HP is 1 or less.
		return !bf_RenDe_NoKill || HitPoint > 1;
	}

	/// <summary>
	/// The first call adds the icon. Later calls only reset its number. The countdown removes the
	/// icon when the count reaches 0.
	/// </summary>
	public void skl_YYDL_Yi(int roundNum)
	{
		if(bf_YYDL_Yi == 0) {
			fn_AddBuffer(SkillIconID_Yi , roundNum);
		}
		else {
			fn_SetBufferNum(SkillIconID_Yi , roundNum);
		}
		bf_YYDL_Yi = roundNum;
	}

	public void fn_YYDLDown_Yi()
	{
		if(bf_YYDL_Yi <= 0) {
			return;
		}
		bf_YYDL_Yi--;
		fn_SetBufferNum(SkillIconID_Yi , bf_YYDL_Yi);
		if(bf_YYDL_Yi == 0) {
			fn_RemoveBuffer(SkillIconID_Yi);
		}
	}

	public void skl_YYDL_Lao(int roundNum)
	{
		if(bf_YYDL_Lao == 0) {
			fn_AddBuffer(SkillIconID_Lao , roundNum);
		}
		else {
			fn_SetBufferNum(SkillIconID_Lao , roundNum);
		}
		bf_YYDL_Lao = roundNum;
	}

	/// <summary>
	/// Same countdown as the Yi counter, and at 0 it also tells the player to drop the Lao entry
	/// for this sID.
	/// </summary>
	public void fn_YYDLDown_Lao()
	{
		if(bf_YYDL_Lao <= 0) {
			return;
		}
		bf_YYDL_Lao--;
		fn_SetBufferNum(SkillIconID_Lao , bf_YYDL_Lao);
		if(bf_YYDL_Lao == 0) {
			fn_RemoveBuffer(SkillIconID_Lao);
			playerScript.fn_RemoveDecHp_Lao(sID);
		}
	}

	public bool skl_XMLY_TestEnabel()
	{
		// Requires a team index above 0, no countdown running, and the skill not used yet.
		return Team_Index > 0 && XMLY_RoundNum == 0 && !bf_Used_XMLY;
	}

	public void fn_Set_XuMingLingYao(int roundNum)
	{
		XMLY_RoundNum = roundNum;
		fn_AddBuffer(SkillIconID_ZhiLiao , roundNum);
	}

	/// <summary>
	/// Restores the colour, sets HP, plays the healing ring, and swaps the counting icon for a
	/// plain one. Removing the icon first frees its slot for the re-add in skl_SetTrigger_XMLY.
	/// </summary>
	public void skl_Trigger_XMLY(int hp)
	{
		if(soldierType == SoldierType.JIAN) {
			StartCoroutine(fn_JianDamageEffect(true));
		}
		else {
			fn_SetSoldierGrayColor(false);
		}
		fn_SetHP(hp);
		StartCoroutine(IE_Shockwave(ShockColor.Healing));
		fn_RemoveBuffer(SkillIconID_ZhiLiao);
		skl_SetTrigger_XMLY();
	}

	public void skl_SetTrigger_XMLY()
	{
		bf_Used_XMLY = true;
		XMLY_RoundNum = 0;
		fn_AddBuffer(SkillIconID_ZhiLiao , 0);
	}

	/// <summary>
	/// Makes the soldier CAPTIVATE. fn_MeiHuoDown only lowers the shown count; restoring the type
	/// and removing the icon are left to fn_MeiHuoCancel.
	/// </summary>
	public void skl_MeiHuo(int IconID , int RoundNum)
	{
		bf_MeiHuoRound = RoundNum;
		soldierType = SoldierType.CAPTIVATE;
		fn_AddBuffer(IconID , RoundNum);
	}

	public void fn_MeiHuoDown()
	{
		if(bf_MeiHuoRound > 0) {
			bf_MeiHuoRound--;
			fn_SetBufferNum(SkillIconID_MeiHuo , bf_MeiHuoRound);
		}
	}

	public void fn_MeiHuoCancel(int IconID)
	{
		soldierType = OrgSoldierType;
		fn_RemoveBuffer(IconID);
	}

	public void skl_JianAi(int IconID , int RoundNum)
	{
		bf_JianRound = RoundNum;
		fn_AddBuffer(IconID , RoundNum);
	}

	public void fn_JianAiDown()
	{
		if(bf_JianRound > 0) {
			bf_JianRound--;
			fn_SetBufferNum(SkillIconID_JianAi , bf_JianRound);
			if(bf_JianRound == 0) {
				fn_RemoveBuffer(SkillIconID_JianAi);
			}
		}
	}

	public bool skl_JianAi_TestEnabel()
	{
		return bf_JianRound > 0;
	}

	/// <summary>
	/// Makes the soldier NORMAL for RoundNum round ends. fn_QuCaiDown then restores OrgSoldierType
	/// and removes the icon.
	/// </summary>
	public void fn_QuCai(int RoundNum)
	{
		bf_QuCai = RoundNum;
		fn_AddBuffer(SkillIconID_ChenMo , RoundNum);
		soldierType = SoldierType.NORMAL;
	}

	public void fn_QuCaiDown()
	{
		if(bf_QuCai > 0) {
			bf_QuCai--;
			fn_SetBufferNum(SkillIconID_ChenMo , bf_QuCai);
			if(bf_QuCai == 0) {
				fn_RemoveBuffer(SkillIconID_ChenMo);
				soldierType = OrgSoldierType;
			}
		}
	}

	public bool skl_CheckRecoverHP_CSJ()
	{
		// True while HitPoint is at most HitPointMax.
		return Team_Index > 0 && HitPoint < HitPointMax + 1;
	}

	public bool skl_CheckRecoverHP_QY()
	{
		return Team_Index > 0 && HitPoint < HitPointMax + 1;
	}

	public bool skl_JiHua_TestEnabel()
	{
		return Team_Index > 0 && !bf_JiHua;
	}

	public void skl_JiHua(int BufferNum)
	{
		bf_JiHua = true;
		fn_AddBuffer(BufferNum , 0);
	}

	/// <summary>
	/// Clears the PAO flag, counts down the XinCheng and XMLY icons, and removes the XMLY icon when
	/// its count reaches 0.
	/// </summary>
	public void fn_SoldierEvent_RoundStart()
	{
		if(soldierType == SoldierType.PAO && Team_Index > 0) {
			Pao_Init_Attacked = false;
		}
		if(bf_Using_XC && !bf_Used_XC) {
			bf_XC_RoundNum--;
			fn_SetBufferNum(SkillIconID_XinCheng , bf_XC_RoundNum);
		}
		if(XMLY_RoundNum > 0) {
			XMLY_RoundNum--;
			fn_SetBufferNum(SkillIconID_ZhiLiao , XMLY_RoundNum);
			if(XMLY_RoundNum == 0) {
				fn_RemoveBuffer(SkillIconID_ZhiLiao);
			}
		}
	}

	/// <summary>
	/// A FLAG loses 1 HP at each round end and is destroyed immediately at 0. The other countdowns
	/// are stepped in a fixed order: YMJR, MeiHuo, hide, Yi, Lao, JianAi, QuCai.
	/// </summary>
	public void fn_SoldierEvent_RoundEnd()
	{
		if(bf_UsedYMJR) {
			bf_YMJR_RoundNum--;
			fn_SetBufferNum(SkillIconID_YMJR , bf_YMJR_RoundNum);
			if(bf_YMJR_RoundNum == 0) {
				bf_UsedYMJR = false;
				fn_RemoveBuffer(SkillIconID_YMJR);
			}
		}
		if(soldierType == SoldierType.FLAG) {
			fn_UpdateHP(-1 , string.Empty);
			if(HitPoint == 0) {
				DestroyImmediate(gameObject);
			}
		}
		fn_MeiHuoDown();
		if(bf_HiddenRound > 0) {
			bf_HiddenRound--;
			if(bf_HiddenRound == 1) {
				MainScript.fn_PlaySound(playerScript.MainScript.Sound_SkillChange);
				StartCoroutine(IE_Shockwave(ShockColor.Intensify));
				fn_SetSoldierGrayColor(true);
			}
			else if(bf_HiddenRound == 0) {
				skl_CancelHidden();
			}
		}
		fn_YYDLDown_Yi();
		fn_YYDLDown_Lao();
		fn_JianAiDown();
		fn_QuCaiDown();
	}
}
