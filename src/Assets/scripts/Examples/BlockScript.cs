/*
 * A grid cell that shows its state by setting _FrameColor and _MainColor on its own material
 * instance. fn_ChangeDisplayState picks both colours for a state and records the main alpha, and
 * Update then pulses that alpha for the states left flashing. Cells tagged Block_BattleLine or
 * Quarters start blank. The faint white frame of normal cells appears only when the ShowBattleGrid
 * preference is 1.
 */
using UnityEngine;

public class BlockScript : MonoBehaviour
{
    public int Coord_X;
    public int Coord_Y;
    public SoldierScript soldierScript;
    public FX_Hole Hole;
    public DisplayState displayState;
    public bool isShowNormalGrid;
    Color CurFrame;
    Color CurColor;
    Material BlockMat;
    /// <summary>
    /// Base main-colour alpha that the flashing in Update oscillates around.
    /// </summary>
    float CurAlpha = 1;
    bool FlashOnOff;
    public int AreaID = -1;

    public enum DisplayState
    {
        NONE,
        NORMAL,
        HIGHLIGHT,
        SELFSELECT,
        ATTACK,
        ENABLEGO,
        LOCK
    }

    void Awake()
    {
        BlockMat = GetComponent<Renderer>().material;
        isShowNormalGrid = PlayerPrefs.GetInt("ShowBattleGrid") == 1;
    }

    void Start()
    {
     
        // A LOCK state assigned before Start is kept; other visible cells begin as NORMAL.
        if (fn_isHideLineGrid())
        {
            fn_ChangeDisplayState(DisplayState.NONE);
        }
        else if (displayState != DisplayState.LOCK)
        {
            fn_ChangeDisplayState(DisplayState.NORMAL);
        }
    }

    public bool fn_isHideLineGrid()
    {
        bool Hide = false;
        switch (transform.tag)
        {
            case "Block_BattleLine": Hide = true; break;
            case "Quarters": Hide = true; break;

        }
        return Hide;
    }

    public void fn_ChangeDisplayState(DisplayState NewState)
    {
        displayState = NewState;
        // Flashing is on by default; NONE, NORMAL and LOCK turn it off, so HIGHLIGHT, SELFSELECT,
        // ATTACK and ENABLEGO pulse.
        FlashOnOff = true;
        switch (displayState)
        {
            case DisplayState.NONE:
                CurFrame = Color.clear;
                CurColor = Color.clear;
                FlashOnOff = false;
                break;
            case DisplayState.NORMAL:

                float _alpha = isShowNormalGrid && !fn_isHideLineGrid() ? 0.3f : 0;
                CurFrame = new Color(1, 1, 1, _alpha);
                CurColor = Color.clear;
                FlashOnOff = false;
                break;
            case DisplayState.HIGHLIGHT:
                CurFrame = new Color(1f, 0.85f, 0.1f, 0.2f);
                CurColor = new Color(0.85f, 0.7f, 0.1f, 0.8f);
           
                break;
            case DisplayState.SELFSELECT:
                CurFrame = new Color(0.7f, 0.3f, 0.1f, 0.8f);
                CurColor = new Color(0.9f, 0.5f, 0f, 0.8f);

                break;
            case DisplayState.ATTACK:
                CurFrame = new Color(1f, 0.3f, 0.2f, 1f);
                CurColor = new Color(0.9f, 0.08f, 0.18f, 0.75f);

                break;
            case DisplayState.ENABLEGO:

                CurFrame = new Color(0f, 0.8f, 0.25f, 0.75f);
                CurColor = new Color(0.0f, 0.8f, 0.2f, 0.8f);
                break;
            case DisplayState.LOCK:
                CurFrame = new Color(0.3f, 0.3f, 0.3f, 0.3f);
                CurColor = new Color(0.7f, 0.7f, 0.7f, 1.0f);
                FlashOnOff = false;
                break;
        }

        BlockMat.SetColor("_FrameColor", CurFrame);
        BlockMat.SetColor("_MainColor", CurColor);
        CurAlpha = CurColor.a;
    }

    void Update()
    {
        if (FlashOnOff && displayState != DisplayState.LOCK)
        {
            // Alpha swings by 0.4 for ATTACK and by 0.25 otherwise, with a period of about 1.26 s.
            // ATTACK's base 0.75 ranges from 0.35 to 1.15, and HIGHLIGHT's 0.8 ranges from 0.55 to
            // 1.05.
            float _curAlpha = CurAlpha - Mathf.Sin(Time.time * 5) * (displayState == DisplayState.ATTACK ? 0.4f : 0.25f);
            CurColor.a = _curAlpha;
            BlockMat.SetColor("_MainColor", CurColor);
        }
    }
}
