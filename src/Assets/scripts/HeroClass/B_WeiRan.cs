/*
 * Lets the player press a single soldier (no team, passing fn_NotAll_FCTN) and flick it up, down,
 * left or right, with a four-arrow overlay over the soldier showing the chosen direction. A drag
 * of at least 50 screen units picks the dominant axis, and a direction pointing off the board's
 * edge counts as none. Release sends the soldier's block ID and the direction code. fn_SkillOut
 * moves every soldier the server lists to its new block and waits for the one with the longest
 * path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class B_WeiRan : HeroClass.Skill_Base {
    GameObject[] SubArrows = new GameObject[4];
    RectTransform AlignRow4Arrow;
    Vector3 PickPos = new Vector3(0f, 0f, 0f);
    float DragDistance;
    int DragDir, BackDragDir; //一直上下左右分別是1、2、3、4
    /// <summary>
    /// True for Player1; the other player's board is mirrored, so the edge checks swap 0 and 5.
    /// </summary>
    bool p1_p2 = true;

    public override void fn_Init() {
        fn_InitAlign();
    }

    /// <summary>
    /// Must run before any pick, since every later method uses AlignRow4Arrow.
    /// </summary>
    void fn_InitAlign() {
        p1_p2 = playerScript.name == "Player1";
        AlignRow4Arrow = playerScript.MainScript.AlignRow4Arrow.GetComponent<RectTransform>();
        for (int i = 0; i < AlignRow4Arrow.childCount; i++) {
            SubArrows[i] = AlignRow4Arrow.GetChild(i).gameObject;
        }
    }

    public override void fn_SkillMode_Reset() {
        playerScript.fn_ClearAllShow();
        fn_ShowSoldiers_Single();
    }

    void fn_ShowSoldiers_Single() {
        for (byte i = 0; i < LISTNUM_X; i++) {
            for (byte j = 0; j < LISTNUM_Y; j++) {
                SoldierScript curSoldierScript = Blocks[i, j].soldierScript;
                if (curSoldierScript && curSoldierScript.Team_Index == 0 && curSoldierScript.fn_NotAll_FCTN()) {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    void fn_TestArrowShow() {
        AlignRow4Arrow.gameObject.SetActive(true);
        for (int i = 0; i < AlignRow4Arrow.childCount; i++) {
            AlignRow4Arrow.GetChild(i).gameObject.SetActive(true);
        }

        // Hides the arrow pointing off the board. For Player1, Y 0 is the top edge and X 0 the
        // left; for the other player these are 5.
        if ((p1_p2 && PickBlock1_Script.Coord_Y == 0) || (!p1_p2 && PickBlock1_Script.Coord_Y == 5)) {
            AlignRow4Arrow.FindChild("ArrowUp").gameObject.SetActive(false);
        }else if ((p1_p2 && PickBlock1_Script.Coord_Y == 5) || (!p1_p2 && PickBlock1_Script.Coord_Y == 0)) {
            AlignRow4Arrow.FindChild("ArrowDown").gameObject.SetActive(false);
        }

        if ((p1_p2 && PickBlock1_Script.Coord_X == 0) || (!p1_p2 && PickBlock1_Script.Coord_X == 5)) {
            AlignRow4Arrow.FindChild("ArrowLeft").gameObject.SetActive(false);
        }else if ((p1_p2 && PickBlock1_Script.Coord_X == 5) || (!p1_p2 && PickBlock1_Script.Coord_X == 0)) {
            AlignRow4Arrow.FindChild("ArrowRight").gameObject.SetActive(false);
        }
    }

    public override void fn_SkillMode_PickDown() {
        if (fn_Pick1isSoldier()) {
            fn_ResetArrows();
            DragDistance = 0f;
            fn_TestArrowShow();
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            PickPos = Input.mousePosition;
            // Moves the arrow overlay onto the picked soldier's screen position.
            AlignRow4Arrow.anchoredPosition = UI.inst.fn_GetRealPos(Camera.main.WorldToScreenPoint(Pick_1.position)) - new Vector2(360f, 640f);
        }
    }

    /// <summary>
    /// Returns every arrow except the one for the current DragDir to white and its short height.
    /// Child i stands for direction i + 1, so the children must be ordered up, down, left, right.
    /// </summary>
    void fn_ResetArrows() {
        for (int i = 0; i < AlignRow4Arrow.childCount; i++) {
            if (i != DragDir - 1) {
                AlignRow4Arrow.GetChild(i).GetComponent<Image>().color = Color.white;
                StartCoroutine(ArrowStretch(AlignRow4Arrow.GetChild(i), false));
            }
        }
    }

    public override void fn_SkillMode_Drag() {
        // Distance is measured in screen units from where the press started.
        DragDistance = Vector3.Distance(Input.mousePosition, PickPos);
        if (DragDistance >= 50.0f && fn_Pick1isSoldier()) {
            Vector3 DragVector = Input.mousePosition - PickPos;
            float DragX = DragVector.x;
            float DragY = DragVector.y;
            // Example: a drag of (80, -30) is horizontal and rightward, giving 4, or 0 if the
            // soldier already stands on the right edge.
            if (Mathf.Abs(DragX) > Mathf.Abs(DragY)) { //判斷<-|->
                DragDir = DragX > 0 ? (p1_p2 && PickBlock1_Script.Coord_X == 5) || (!p1_p2 && PickBlock1_Script.Coord_X == 0) ? 0 : 4 : 
                    (p1_p2 && PickBlock1_Script.Coord_X == 0) || (!p1_p2 && PickBlock1_Script.Coord_X == 5) ? 0 : 3;
            }else {
                DragDir = DragY > 0 ? (p1_p2 && PickBlock1_Script.Coord_Y == 0) || (!p1_p2 && PickBlock1_Script.Coord_Y == 5) ? 0 : 1 :
                    (p1_p2 && PickBlock1_Script.Coord_Y == 5) || (!p1_p2 && PickBlock1_Script.Coord_Y == 0) ? 0 : 2;
            }
        }else {
            DragDir = 0;
        }
        // Arrows are restyled only when the direction changes, so the stretch coroutines are not
        // restarted every frame.
        if (DragDir != BackDragDir) {
            fn_ResetArrows();
            if (DragDir > 0) {
                StartCoroutine(ArrowStretch(AlignRow4Arrow.GetChild(DragDir - 1), true));
            }
        }
        BackDragDir = DragDir;
    }

    /// <summary>
    /// Grows the arrow to height 100 in green or shrinks it to 72 in white, at 300 units per
    /// second, with width fixed at 56. The loop stops when the target height is reached or the
    /// arrow's color changes, which lets a later call take over from a running one.
    /// </summary>
    IEnumerator ArrowStretch(Transform Arrow, bool OnOff = true) {
        Image ArrowImage = Arrow.GetComponent<Image>();
        ArrowImage.color = OnOff ? Color.green : Color.white;
        Color ArrowColor = ArrowImage.color;
        float value = OnOff ? 100 : 72;
        RectTransform ArrowRect = Arrow.GetComponent<RectTransform>();
        while (ArrowRect.sizeDelta.y != value && ArrowImage.color == ArrowColor) {
            ArrowRect.sizeDelta = new Vector2(56, Mathf.MoveTowards(ArrowRect.sizeDelta.y, value, Time.deltaTime * 300));
            yield return null;
        }
    }

    /// <summary>
    /// DragDir 0 means no valid direction, so release returns to the pick state; the overlay is
    /// hidden either way.
    /// </summary>
    public override void fn_isSkillUseable() {
        if (DragDir > 0) {
            SEND_SERVER();
        }else {
            fn_SkillMode_Reset();
        }
        AlignRow4Arrow.gameObject.SetActive(false);
    }

    public override void SetParament_Server() {
        Para1 = GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y);
        // Direction code 1 to 4, in the order noted at DragDir.
        Para2 = DragDir;
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        float MaxDistance = 0f;
        SoldierScript FarSoldier = null;
        Debug.Log("魏冉技能：" + soldiersList.Count);
        foreach (Dictionary<string, object> soldierInfo in soldiersList) {
            int sID = (int)soldierInfo["id"];
            int posID = (int)soldierInfo["posID"];
            SoldierScript soldier = playerScript.SoldiersSets[sID];
            // posID is used as the child index of PlayerTrans to find the destination block.
            BlockScript DestBlock = PlayerTrans.GetChild(posID).GetComponent<BlockScript>();
            float CurDistance = Vector3.Distance(soldier.transform.position, DestBlock.transform.position);
            // The soldier with the longest distance is the one waited on. FarSoldier stays null
            // when the list is empty or nobody moves, and the wait below then ends at once.
            if (CurDistance > MaxDistance) {
                MaxDistance = CurDistance;
                FarSoldier = soldier;
            }
            StartCoroutine(soldier.fn_MoveTo(DestBlock));
        }
        while (FarSoldier && FarSoldier.isMoving) //有一個兵移動未結束就等待
            yield return null;

        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
