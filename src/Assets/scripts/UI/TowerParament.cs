/*
 * Draws one tower marker on a map and decides which detail panel it opens. Start caches the six
 * child UI pieces. fn_SetTowerShow then reads the ownership, capital and attack fields plus the
 * shared PlayerInfo to pick sprites, tints, flag, top icon and smoke, and stores a
 * TowerInfo.TowerState. Click_TowerIcon later reads that stored state to call the matching
 * TowerInfo overload. For a click to show current data, fn_SetTowerShow has to run again after any
 * field changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class TowerParament : MonoBehaviour {

    public PlayerInfo PlayerInfoScript;
    public GeneralResources ResScript;
    [Header("Tower Info")]
    public string TowerName = "南武城";
    public GeneralResources.CountryName TowerCountry = GeneralResources.CountryName.齐;
    public string BelongPlayerID = "东方霸主";
    public GeneralResources.CountryName AttackingCountry = GeneralResources.CountryName.韩;
    private int AttackNum = 32;
    private int DefendNum = 25;
    public string AttackPlayer = "西方白痴";
    public int TowerDefense = 0;
    public int TowerDensity = 0;
    public int AdditionDefense = 0;
    public int TowerIsolate = 0;
    [Header("Attack Info")]
    public bool isTowerAttackable;
    public bool isPlayerAttack;
    public bool isOtherAttack;
    private bool isContendTower;
    private int ContendNum = 0;
    /// <summary>
    /// Read only during another player's revolt in a capital of the player's own country. 0, 1 and
    /// 2 pick JoinRevoltFight, HelpRevolter and HelpKing; any other value leaves towerState as it
    /// was.
    /// </summary>
    public int JoinRevolt0_HelpRevolter1_HelpKing2;
    public bool isCapital;
    /// <summary>
    /// Indices 0 and 1 are the ordinary body and outline; 2 and 3 are the capital body and outline.
    /// </summary>
    public Sprite[] TowerSprites = new Sprite[4];
    /// <summary>
    /// Index 0 marks a contestable empty tower; index 1 is used for every other icon that is shown.
    /// </summary>
    public Sprite[] TopSprites = new Sprite[2];

    private Image Img_Smoke;
    private Image Img_TowerStroke;
    private Image Img_Tower;
    private Image Img_TopIcon;
    private GameObject Flag;
    private Text TowerText;

    public RectTransform[] ConnectTower;
    public bool[] IsConnect;
    public TowerInfo TowerInfoScript;
    /// <summary>
    /// Result of the last fn_SetTowerShow call, which Click_TowerIcon switches on. Branches that
    /// assign no state keep the previous value.
    /// </summary>
    private TowerInfo.TowerState towerState;

    void Awake()
    {
        // Rebuilt with one false entry per ConnectTower element, so ConnectTower must be assigned
        // before Awake runs or reading Length throws.
        IsConnect = new bool[ConnectTower.Length];
    }

    // Use this for initialization
    void Start () {
        // The child order is fixed: 0 smoke, 1 outline, 2 body, 3 top icon, 4 flag, and 5 a holder
        // whose first child is the name text. fn_SetTowerShow needs these cached, so it cannot run
        // before Start.
        Img_Smoke = transform.GetChild(0).GetComponent<Image>();
        Img_TowerStroke = transform.GetChild(1).GetComponent<Image>();
        Img_Tower = transform.GetChild(2).GetComponent<Image>();
        Img_TopIcon = transform.GetChild(3).GetComponent<Image>();
        Flag = transform.GetChild(4).gameObject;
        TowerText = transform.GetChild(5).GetChild(0).GetComponent<Text>();
        fn_SetTowerShow();
    }
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Works in two passes. The ownership pass sets sprites, tints and a base state. The attack
    /// pass runs whenever AttackingCountry differs from TowerCountry and may replace the icon,
    /// smoke and state. An attacking country equal to the tower's own country is read as a revolt,
    /// so the attack pass is skipped in that case.
    /// </summary>
    public void fn_SetTowerShow()
    {
        TowerText.text = TowerName;

        if (BelongPlayerID == string.Empty)  //无玩家占有
        {
            // An empty tower has a white body with a country-coloured outline, the reverse of an
            // owned tower. The icon and smoke are not touched here and are left to the attack
            // pass.
            Img_Tower.sprite = TowerSprites[0];
            Img_TowerStroke.sprite = TowerSprites[1];
            Img_Tower.color = Color.white;
            Img_TowerStroke.color = fn_GetCountryColor(TowerCountry);
            // Only an empty, non-capital tower of the player's own country is contestable; owned
            // towers clear this flag below.
            isContendTower = PlayerInfoScript.PlayerCountry == TowerCountry && !isCapital;
            Flag.SetActive(false);

            if (isContendTower)  //我方可争夺城池
            {
                towerState = TowerInfo.TowerState.ContendEmpty;
            }
            else                 //普通无人城池/非我方都城
            {
                towerState = TowerInfo.TowerState.EmptyOrSdandard;
            }
        }
        else                    //玩家占有
        {
            bool isPlayerSelf = (PlayerInfoScript.PlayerName == BelongPlayerID) ? true : false;
            isContendTower = false;
            Img_Tower.color = fn_GetCountryColor(TowerCountry);
            Img_TowerStroke.color = Color.white;
            // Icon and smoke are cleared first, so the capital and attack branches only have to
            // switch on what they show.
            fn_SetTopIcon(false, Color.white, null);
            fn_SetSmoke(false, Color.black);

            if (isCapital)  //都城
            {
                Img_Tower.sprite = TowerSprites[2];
                Img_TowerStroke.sprite = TowerSprites[3];

                // Example: TowerCountry 齐 with AttackingCountry 齐 is a revolt in that capital. The
                // owner gets WithstandRevolt, and the player named in AttackPlayer gets
                // ContinueRevolt with a red icon. Other players of that country get a state from
                // JoinRevolt0_HelpRevolter1_HelpKing2.
                if (AttackingCountry == TowerCountry)   //该国家发生叛乱
                {
                    if (TowerCountry == PlayerInfoScript.PlayerCountry) //我方叛乱
                    {
                        if (isPlayerSelf)               //自己都城叛乱
                        {
                            towerState = TowerInfo.TowerState.WithstandRevolt;
                            fn_SetTopIcon(true, Color.yellow, TopSprites[1]);
                        }
#region  其他玩家叛乱
                        else
                        {
                            bool isRevolter = (PlayerInfoScript.PlayerName == AttackPlayer) ? true : false;
                            fn_SetTopIcon(true, isRevolter ? Color.red : Color.yellow, TopSprites[1]);

                            if (isRevolter)           //自身发生叛乱
                            {
                                towerState = TowerInfo.TowerState.ContinueRevolt;
                            }
                            else                      //非叛乱者
                            {
                                if(JoinRevolt0_HelpRevolter1_HelpKing2 == 0)  //部队可加入叛乱方
                                {
                                    towerState = TowerInfo.TowerState.JoinRevoltFight;
                                }
                                else if(JoinRevolt0_HelpRevolter1_HelpKing2 == 1) //部队可帮助叛乱军
                                {
                                    towerState = TowerInfo.TowerState.HelpRevolter;
                                }
                                else if(JoinRevolt0_HelpRevolter1_HelpKing2 == 2) //部队可帮助国王
                                {
                                    towerState = TowerInfo.TowerState.HelpKing;
                                }
                            }
                        }
#endregion
                    }
                    else                                //非我方叛乱
                    {

                    }
                    fn_SetSmoke(true, Color.black);
                }
                else                                    //该国家无人叛乱
                {
                    // A capital can be revolted against only by a player of its country who has
                    // RevoltOk, only while no one attacks it, and never by its own owner, who gets
                    // EmptyOrSdandard instead.
                    if ((PlayerInfoScript.PlayerCountry == TowerCountry) && PlayerInfoScript.RevoltOk 
                        && AttackingCountry == GeneralResources.CountryName.无)  //可叛乱的都城
                    {
                        if (BelongPlayerID != PlayerInfoScript.PlayerName)  //非自身城池（不可叛乱自身城池）
                        {
                            towerState = TowerInfo.TowerState.Revoltable;
                        }
                        else
                        {
                            towerState = TowerInfo.TowerState.EmptyOrSdandard;
                        }
                    }
                    else                                //不可叛乱的都城
                    {
                        towerState = TowerInfo.TowerState.RevoltUnable;
                    }
                }
            }
            else
            {
                Img_Tower.sprite = TowerSprites[0];
                Img_TowerStroke.sprite = TowerSprites[1];
            }
            // The flag shows only on towers owned by the current player.
            Flag.SetActive(isPlayerSelf);
        }

        // Branch order sets priority: contestable, then attackable, then the player's own attack,
        // then another player's attack, then attacks decided by country. Example: the player's own
        // capital with AttackingCountry 无 and none of the three flags set matches no branch here.
        // It therefore keeps the Revoltable or RevoltUnable state from the first pass.
        if (AttackingCountry != TowerCountry)  //该城池发生攻防
        {
            if (isContendTower)      //可以争夺的城池
            {
                // ContendEmpty from the first pass is kept; only the icon changes.
                fn_SetTopIcon(true, Color.white, TopSprites[0]);
                fn_SetSmoke(false, Color.black);
            }
            else if (isTowerAttackable)            //受自身影响的城池可出兵
            {
                fn_SetTopIcon(true, Color.white, TopSprites[1]);
                fn_SetSmoke(false, Color.black);
                towerState = TowerInfo.TowerState.Attackable;
            }
            else if(isPlayerAttack)                //自己发动攻击的城池
            {
                fn_SetTopIcon(true, Color.red, TopSprites[1]);
                // Smoke for the player's own attack or another player's attack uses the player's
                // country colour. Smoke for the country attacks below uses the attacker's colour.
                fn_SetSmoke(true, fn_GetCountryColor(PlayerInfoScript.PlayerCountry));
                towerState = TowerInfo.TowerState.EnterFight;
            }
            else if (isOtherAttack)                //其他玩家发动攻击的城池
            {
                fn_SetTopIcon(true, Color.yellow, TopSprites[1]);
                fn_SetSmoke(true, fn_GetCountryColor(PlayerInfoScript.PlayerCountry));
                towerState = TowerInfo.TowerState.EnterFight;
            }
            else
            {
                if ((PlayerInfoScript.PlayerCountry == TowerCountry) && AttackingCountry != GeneralResources.CountryName.无)  //我方城池受攻击
                {
                    fn_SetTopIcon(true, Color.yellow, TopSprites[1]);
                    fn_SetSmoke(true, fn_GetCountryColor(AttackingCountry));
                    towerState = TowerInfo.TowerState.EnterFight;
                }
                else if (AttackingCountry != GeneralResources.CountryName.无) //他国城池受攻击
                {
                    fn_SetSmoke(true, fn_GetCountryColor(AttackingCountry));
                    if (AttackingCountry == PlayerInfoScript.PlayerCountry)    //攻击方为我方
                    {
                        fn_SetTopIcon(true, Color.yellow, TopSprites[1]);
                        towerState = TowerInfo.TowerState.EnterFight;
                    }
                    else
                    {
                        // The icon is hidden, so a fight between other countries shows only as
                        // smoke and opens the standard panel.
                        fn_SetTopIcon(false, Color.white, TopSprites[1]);
                        towerState = TowerInfo.TowerState.EmptyOrSdandard;
                    }
                }
                else if (PlayerInfoScript.PlayerCountry != TowerCountry)
                {
                    fn_SetTopIcon(false, Color.white, TopSprites[1]);
                    fn_SetSmoke(false, Color.black);
                    towerState = TowerInfo.TowerState.EmptyOrSdandard;
                }
            }
        }
    }

    /// <summary>
    /// Sprite and colour are assigned even when the icon is hidden, so passing a null sprite works
    /// when disabling it.
    /// </summary>
    private void fn_SetTopIcon(bool Enable, Color color, Sprite spr)
    {
        GameObject IconObj = Img_TopIcon.gameObject;
        IconObj.SetActive(Enable);
        Img_TopIcon.sprite = spr;
        Img_TopIcon.color = color;
    }

    private void fn_SetSmoke(bool Enable, Color color)
    {
        GameObject SmokeObj = Img_Smoke.gameObject;
        SmokeObj.SetActive(Enable);
        Img_Smoke.color = color;
    }

    /// <summary>
    /// Maps each country to a fixed tint; 无 and any value without a case give white. 楚 is orange
    /// (1, 0.6, 0) and 秦 is violet (0.5, 0, 1).
    /// </summary>
    private Color fn_GetCountryColor(GeneralResources.CountryName Country)
    {
        Color CountryColor = Color.white;

        switch (Country)
        {
            case GeneralResources.CountryName.无:
                CountryColor = Color.white;
                break;

            case GeneralResources.CountryName.齐:
                CountryColor = Color.red;
                break;

            case GeneralResources.CountryName.楚:
                CountryColor = new Color(255f / 255f, 153f / 255f, 0f / 255f, 255f / 255f);
                break;

            case GeneralResources.CountryName.燕:
                CountryColor = Color.yellow;
                break;

            case GeneralResources.CountryName.韩:
                CountryColor = Color.green;
                break;

            case GeneralResources.CountryName.赵:
                CountryColor = Color.cyan;
                break;

            case GeneralResources.CountryName.魏:
                CountryColor = Color.blue;
                break;

            case GeneralResources.CountryName.秦:
                CountryColor = new Color(0.5f, 0f / 255f, 255f / 255f, 255f / 255f);
                break;
        }
        return CountryColor;
    }

    /// <summary>
    /// Activates the panel before filling it, then passes the data chosen by the state stored in
    /// the last fn_SetTowerShow. The HelpRevolter and HelpKing calls differ only in their final
    /// bool.
    /// </summary>
    public void Click_TowerIcon()
    {
        TowerInfoScript.gameObject.SetActive(true);
        TowerInfoScript.fn_SetBaseInfo(TowerName, TowerCountry, TowerDefense, TowerDensity, AdditionDefense, TowerIsolate);

        switch (towerState)
        {
            case TowerInfo.TowerState.EmptyOrSdandard:  //无人城池或非玩家都城
                TowerInfoScript.fn_SetTowerInfo(AttackingCountry.ToString(), TowerCountry.ToString());
                break;
            case TowerInfo.TowerState.ContendEmpty:    //无人可夺取城池
                TowerInfoScript.fn_SetTowerInfo(ContendNum);
                break;
            case TowerInfo.TowerState.Attackable:       //可出兵城池
                TowerInfoScript.fn_SetTowerInfo(PlayerInfoScript.ComandNum, PlayerInfoScript.ComandNumMax);
                break;
            case TowerInfo.TowerState.EnterFight:      //当前开战城池
                TowerInfoScript.fn_SetTowerInfo(AttackingCountry.ToString(), AttackNum, TowerCountry.ToString(), DefendNum);
                break;
            case TowerInfo.TowerState.Revoltable:      //可叛乱都城
                TowerInfoScript.fn_Revoltable();
                break;
            case TowerInfo.TowerState.RevoltUnable:    //不可叛乱
                TowerInfoScript.fn_RevoltUnable();
                break;
            case TowerInfo.TowerState.ContinueRevolt:  //继续叛乱
                TowerInfoScript.fn_SetTowerInfo(PlayerInfoScript.PlayerName, AttackNum);
                break;
            case TowerInfo.TowerState.JoinRevoltFight: //进攻叛乱军
                TowerInfoScript.fn_SetTowerInfo(PlayerInfoScript.PlayerName, AttackNum, DefendNum);
                break;
            case TowerInfo.TowerState.HelpRevolter:    //出兵帮助叛乱者
                TowerInfoScript.fn_SetTowerInfo(PlayerInfoScript.PlayerName, AttackNum, DefendNum, true);
                break;
            case TowerInfo.TowerState.HelpKing:        //帮助国王
                TowerInfoScript.fn_SetTowerInfo(PlayerInfoScript.PlayerName, AttackNum, DefendNum, false);
                break;
            case TowerInfo.TowerState.WithstandRevolt: //坚守都城
                TowerInfoScript.fn_SetTowerInfo_King(PlayerInfoScript.PlayerName, AttackNum, DefendNum);
                break;
        }
    }
}
