/*
 * A node on a scrolling map. It holds its type, its open state, the roads attached to it and its
 * neighbouring nodes, which fn_AddRoad and fn_AddIcon fill. A click is accepted only if one of its
 * roads is already open, and it is then routed to a RandomMap frame chosen by type. respOpenIcon
 * shows the node as opened, and for a Battle node it also spreads open roads outward through
 * fn_OpenRoad. Update wobbles unopened Box, AwardBox, Mystery and HotSpring icons, so Start must
 * have cached IconRect first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;


public class IconParam : MonoBehaviour
{
    public int id;
    public int num;

    public bool isOpen;
    public bool isPass;//是否无视开关条件
    public bool isFeeder;
    public RectTransform FeederrRect;
    public enum IconType
    {
        Empty = 0,
        Battle,
        Box,
        Mystery,
        HotSpring,
        Inn,
        Start,
        EndBattle,
        AwardBox,
    };
    public IconType iconType = IconType.Battle;
    private RectTransform IconRect;
    public float offset;

    public Vector2 posXY = new Vector2();
    public List<RectTransform> Roads = new List<RectTransform>();
    public List<IconParam> NearIcons = new List<IconParam>();

    public Sprite[] Icon2Sprite = new Sprite[2];

    void Start()
    {
        // Random.Range with ints excludes 8, so offset is 0 to 3.5 in steps of 0.5, which puts the
        // icons' animations out of step with one another.
        offset = Random.Range(0, 8) * 0.5f;
        IconRect = GetComponent<RectTransform>();
    }

    public void fn_SetIcon2Sprite(Sprite spr, Sprite sprOpen)
    {
        Icon2Sprite[0] = spr;
        Icon2Sprite[1] = sprOpen;
    }
    
    public void Click_IconType()
    {
        // An icon whose Roads list is empty can never pass this check.
        if (Check_OpenRoad() == false)
        {
            Debug.Log("此路不通 X:" + posXY.x + "  Y:" + posXY.y + "  " + DnyamicInfoManager.self);
            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_OPENFRAME_RoadNoPass"));
            return;
        }

        // The click is recorded before any further branch, so even an already-opened icon becomes
        // the current selection.
        RandomMap.self.fn_SetClickIconID(id, this);
        if (RandomMap.self.Tut_Ill)
        {
                RandomMap.self.fn_OpenTutBattleFrame(true);
                return;
        }
        // Once opened, every type except Inn only shows a message (Box, HotSpring) or does
        // nothing; Inn can be entered again.
        if (iconType != IconType.Inn && isOpen)
        {
            if(iconType == IconType.Box)
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_TakedItem"));
            else if(iconType == IconType.HotSpring)
                DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_UsedSpring"));
            return;
        }
        switch (iconType)
        {
            case IconType.Battle:
                Debug.Log("点击战场  " + num);
                RandomMap.self.fn_OpenBattleFrame();
                break;
            case IconType.Box:
                Debug.Log("点击宝箱  " + num);
                RandomMap.self.fn_OpenBoxFrame(true);
                break;
            case IconType.Mystery:
                Debug.Log("点击轮盘  " + num);
                RandomMap.self.fn_OpenMysteryFrame(true);
                break;
            case IconType.HotSpring:
                Debug.Log("点击温泉  " + num);
                RandomMap.self.fn_OpenHotSpringFrame(true);
                break;
            case IconType.Inn:
                Debug.Log("点击客栈  " + num);
                RandomMap.self.fn_OpenInnFrame(true);
                break;
            case IconType.EndBattle:
                Debug.Log("点击最终战场  " + num);
                RandomMap.self.fn_OpenBattleFrame();
                break;
            case IconType.AwardBox:
                Debug.Log("点击最终奖励  "+num);
                // AwardBox opens no frame and sends the request with this id straight away.
                UI.inst.player().reqIllusoryOpenBox(id, 0);
                break;
        }
    }

    /// <summary>
    /// For Battle the isOpen argument is ignored: the node is always shown open, its roads opened
    /// and its sword animation stopped, and the early return skips the final call. Every other
    /// type, including those without a case, ends at fn_SetIconOpen_Show(isOpen).
    /// </summary>
    public void respOpenIcon(bool isOpen)
    {
        switch (iconType)
        {
            case IconType.Battle:
                Debug.Log("打开战场  num:" + num);
                fn_SetIconOpen_Show(true);
                fn_OpenRoad();
                Transform Swords = transform.FindChild("Swords");
                Swords.GetComponent<SwordRot>().isActive = false;
                return;
            case IconType.Box:
                Debug.Log("打开宝箱  id：" + id);
                break;
            case IconType.Mystery:
                Debug.Log("打开轮盘  id：" + id);
                break;
            case IconType.HotSpring:
                Debug.Log("打开温泉  id：" + id);
                break;
            case IconType.EndBattle:
                Debug.Log("打开最终战场  num:" + num);
                break;
            case IconType.AwardBox:
                Debug.Log("打开最终奖励  id：" + id);
                break;
        }
        fn_SetIconOpen_Show(isOpen);
    }

    public void fn_AddIcon(RectTransform IconRect)
    {
        NearIcons.Add(IconRect.GetComponent<IconParam>());
    }

    public void fn_AddRoad(RectTransform RoadRect)
    {
        Roads.Add(RoadRect);
    }

    /// <summary>
    /// Marks every own road as open and white, then visits the neighbours. Each non-feeder Battle,
    /// EndBattle or AwardBox neighbour other than the caller is passed to fn_SetCurBattlePos, so
    /// when there are several, the last one in the list wins. Pass-through neighbours are then
    /// opened recursively. Example: Battle A opens, neighbour Inn B runs B.fn_OpenRoad(A), opens
    /// B's roads and continues to B's neighbours except A. ExIcon excludes only the direct caller.
    /// </summary>
    public void fn_OpenRoad(IconParam ExIcon = null)
    {
        foreach (RectTransform Rect in Roads)
        {
            Rect.GetComponent<Image>().color = Color.white;
            Rect.GetComponent<RoadParam>().isOpen = true;
        }

        foreach (IconParam Icon in NearIcons)
        {
            if (!Icon.isFeeder)
            {
                if (Icon.iconType == IconType.Battle || Icon.iconType == IconType.EndBattle || Icon.iconType == IconType.AwardBox)
                {
                    if (Icon != ExIcon)
                    {
                        RandomMap.self.fn_SetCurBattlePos(Icon.GetComponent<RectTransform>());
                    }
                }
            }

            // Battle and EndBattle nodes are crossed only when isPass is set, which
            // fn_SetIconOpen_Show does when a battle is opened; AwardBox is never crossed.
            if (Check_AllFilter(Icon) ||
                    ((Icon.iconType == IconType.Battle || Icon.iconType == IconType.EndBattle) && Icon.isPass))//特定战场
            {
                if (Icon != ExIcon)
                {
                    Icon.fn_OpenRoad(this);
                }
            }
        }
    }

    /// <summary>
    /// Types whose roads open as soon as an adjacent road opens. Battle, EndBattle and AwardBox are
    /// not in the list.
    /// </summary>
    bool Check_AllFilter(IconParam scr)
    {
        return (scr.iconType == IconType.Start ||
                    scr.iconType == IconType.Empty ||
                    scr.iconType == IconType.Inn ||
                    scr.iconType == IconType.Box ||
                    scr.iconType == IconType.Mystery ||
                    scr.iconType == IconType.HotSpring);
    }

    bool Check_OpenRoad()
    {
        bool result = false;
        foreach (RectTransform rect in Roads)
        {
            if (rect.GetComponent<RoadParam>().isOpen)
            {
                result = true;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Swords is only used by the battle cases. Battle and EndBattle tie isPass to open, so a
    /// closed battle blocks propagation. Mystery, HotSpring and Box set isPass to true either way,
    /// and AwardBox leaves it unchanged.
    /// </summary>
    public void fn_SetIconOpen_Show(bool open)
    {
        isOpen = open;
        Transform Swords = transform.FindChild("Swords");
        switch (iconType)
        {
            case IconType.Battle:
                Sub_SwitchIconShow(open);
                if (open)
                {
                    Swords.gameObject.SetActive(false);
                }
                isPass = open;
                break;
            case IconType.EndBattle:
                Sub_SwitchIconShow(open);
                if (open)
                {
                    Swords.gameObject.SetActive(false);
                }
                isPass = open;
                break;
            case IconType.Mystery:
                // Mystery swaps material and not sprite: gray when open.
                GetComponent<Image>().material = open ? GeneralResources.self.GrayMaterial : GeneralResources.self.NormalMaterial;
                isPass = true;
                break;
            case IconType.HotSpring:
                Sub_SwitchIconShow(open);
                isPass = true;
                break;
            case IconType.Box:
                Sub_SwitchIconShow(open);
                isPass = true;
                break;
            case IconType.AwardBox:
                Sub_SwitchIconShow(open);
                break;
        }
    }

    /// <summary>
    /// Needs fn_SetIcon2Sprite to have been called first; index 1 is the opened sprite. The rect is
    /// resized to the texture's pixel size.
    /// </summary>
    void Sub_SwitchIconShow(bool open)
    {
        GetComponent<Image>().sprite = open ? Icon2Sprite[1] : Icon2Sprite[0];
        Sprite spr = GetComponent<Image>().sprite;
        GetComponent<RectTransform>().sizeDelta = new Vector2(spr.texture.width, spr.texture.height);
        if (open)
        {
            // Opening resets the position to posXY, which removes any shake offset Update left
            // behind.
            GetComponent<RectTransform>().anchoredPosition = posXY;
        }
    }
    void Update()
    {
        //特效部分

        if (isOpen == false)
        {
            // Only unopened icons animate. loop = ((t+offset)*3)%4+0.25 lies in [0.25, 4.25), so
            // with loop ≤ 1.75 the shake runs 0.5 s of every 1.33 s and otherwise holds its last
            // pose.
            if (iconType == IconType.Box || iconType == IconType.AwardBox)
            {
                float loop = ((Time.time + offset) * 3) % 4 + 0.25f;
                if (loop <= 1.75f)
                {
                    // PingPong(loop, 0.5) gives p in [0, 0.5], so the x offset p*-20+5 runs from
                    // +5 to -5 and the angle p*16-4 from -4 to +4 degrees.
                    IconRect.anchoredPosition = new Vector2(posXY.x + (Mathf.PingPong(loop, 0.5f) * -20 + 5), posXY.y);
                    IconRect.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(loop, 0.5f) * 16 - 4);
                }
            }
            else if (iconType == IconType.Mystery)
            {
                // The same 1.33 s cycle, active for its first 0.67 s. mul reaches 0.1, so the
                // scale goes to about (0.95, 1.1).
                float loop = ((Time.time + offset) * 3) % 4;
                if (loop <= 2)
                {
                    float mul = Mathf.PingPong(loop, 0.5f) * 0.2f;
                    IconRect.localScale = new Vector3(1 - mul / 2, 1 + mul, 1);
                }
            }
            else if (iconType == IconType.HotSpring)
            {
                // A 2 s cycle, squashing for its first second; ym reaches 0.075, giving a scale of
                // about (0.925, 1.075).
                float loop = ((Time.time + offset) * 2) % 4;
                float ym = Mathf.PingPong(loop, 0.5f) * 0.15f;
                if (loop <= 2)
                {
                    IconRect.localScale = new Vector3(1 - ym, 1 + ym, 1);
                }
            }
        }
    }
}
