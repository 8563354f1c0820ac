/*
 * Lets the player pick one of their own teams and drag it along its own row or column. The drop
 * can be a stretch of cells holding no team, captive or traitor, or another team of the same
 * length on the same line, which is then exchanged with it. Pick-down records the team's span and
 * where in it the finger landed. Each drag step builds a candidate span around the hovered block,
 * checks it and paints it. Release sends the team index and the shift between the old and new span
 * starts, and the server's reply drives the movement and new WT values in fn_SkillOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class B_SunWu : HeroClass.Skill_Base {
    /// <summary>
    /// Number of cells the picked team covers, RangeMax - RangeMin + 1.
    /// </summary>
    int TeamLenght;
    /// <summary>
    /// Offset of the picked block from the team's first cell, so the drag keeps the same cell of
    /// the team under the finger.
    /// </summary>
    int PickIndex = -1;
    int TeamNum = -1;
    /// <summary>
    /// True when the team index is even; such a team lies along X on a fixed Y, otherwise along Y
    /// on a fixed X.
    /// </summary>
    bool TeamHV = true;
    /// <summary>
    /// Current span of the picked team along its line, written by fn_GetTeamRange.
    /// </summary>
    int RangeMin = -1;
    int RangeMax = -1;
    /// <summary>
    /// Candidate span the team would occupy at the hovered block, clamped into 0..5.
    /// </summary>
    int RangeMin2 = -1;
    int RangeMax2 = -1;
    /// <summary>
    /// Result of the last drag check; release only sends the skill while it is true.
    /// </summary>
    bool Moveabel;

    /// <summary>
    /// Clears the board, highlights pickable teams and forgets any earlier pick; setting
    /// BackupPickTrans to null makes the next drag repaint even over the same block.
    /// </summary>
    public override void fn_SkillMode_Reset() {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_QiBing();
        isPick1DownSuccess = false;
        Moveabel = false;
        BackupPickTrans = null;
    }

    /// <summary>
    /// Highlights every block whose soldier belongs to a team (Team_Index &gt; 0) and is not marked
    /// bf_JiHua; only these can be picked.
    /// </summary>
    void fn_ShowTeams_QiBing() {
        for (byte x = 0; x < LISTNUM_X; x++) {
            for (byte y = 0; y < LISTNUM_Y; y++) {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && !curSoldierScript.bf_JiHua) {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    /// <summary>
    /// Highlights empty blocks and blocks whose soldier is neither captivated nor a traitor, and
    /// sets every other block to NORMAL, so blocked cells stand out while dragging.
    /// </summary>
    public void fn_AllBlocksShow() {
        for (byte i = 0; i < LISTNUM_Y; i++) {
            for (byte j = 0; j < LISTNUM_X; j++) {
                SoldierScript curSoldierScript = Blocks[j, i].soldierScript;
                if (curSoldierScript == null || (curSoldierScript && curSoldierScript.fn_NotFlag_Captivate() && curSoldierScript.fn_NotTraitor()))  {
                    Blocks[j, i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }else {
                    Blocks[j, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
                
            }
        }
    }

    /// <summary>
    /// Must run after a successful pick-down, because it reads PickBlock1_Script's soldier.
    /// </summary>
    void fn_GetTeamLenghtAndIndex() {
        TeamNum = PickBlock1_Script.soldierScript.Team_Index;
        TeamHV = TeamNum % 2 == 0;
        // RangeMin starts at 5 and RangeMax at 0 before both are handed by ref to fn_GetTeamRange.
        RangeMin = 5;
        RangeMax = 0;
        if (TeamHV) {
            playerScript.fn_GetTeamRange(true, PickBlock1_Script.Coord_Y, TeamNum, ref RangeMin, ref RangeMax);
            // Example: a horizontal team spanning X 2..4 picked at X 3 gives PickIndex 1 and,
            // below, TeamLenght 3.
            PickIndex = PickBlock1_Script.Coord_X - RangeMin;
        }else {
            playerScript.fn_GetTeamRange(false, PickBlock1_Script.Coord_X, TeamNum, ref RangeMin, ref RangeMax);
            PickIndex = PickBlock1_Script.Coord_Y - RangeMin;
        }
        TeamLenght = (RangeMax - RangeMin) + 1;
    }

    /// <summary>
    /// Only a pickable block holding a team soldier starts the drag; otherwise isPick1DownSuccess
    /// stays false, so later drags only repaint and release resets.
    /// </summary>
    public override void fn_SkillMode_PickDown() {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true)) {
            if (PickBlock1_Script.soldierScript && PickBlock1_Script.soldierScript.Team_Index > 0) {
                isPick1DownSuccess = true;
                playerScript.fn_ClearBlocksShow(1);
                fn_InitShow();
            }
        }
    }

    /// <summary>
    /// Repaints the base state: blocked versus free blocks, refreshed span data and the picked
    /// team's highlight. Each drag step calls it before adding its own marks.
    /// </summary>
    void fn_InitShow() {
        fn_AllBlocksShow();
        fn_GetTeamLenghtAndIndex();
        playerScript.fn_SelectedTeamShow(PickBlock1_Script);
    }

    /// <summary>
    /// Index walks along the picked team's line: X on the hovered block's row when TeamHV,
    /// otherwise Y on its column.
    /// </summary>
    SoldierScript GetLoopSoldierScript(bool TeamHV, int Index) {
        return TeamHV ? Blocks[Index, PickBlock2_Script.Coord_Y].soldierScript : Blocks[PickBlock2_Script.Coord_X, Index].soldierScript;
    }

    public override void fn_SkillMode_Drag() {
        // Work only when the hovered transform changes, not on every drag frame.
        if (Pick_2 != BackupPickTrans) {
            if (isPick1DownSuccess && Pick_2 && Pick_2.tag == "Block") {
                bool CanMove = true;
                bool LegalIndex = true;
                SoldierScript curSoldierScript = null;
                int CapDis = 0;
                if (TeamHV) {
                    // The span is placed so the picked cell sits on the hovered block: it starts
                    // PickIndex cells before it and ends TeamLenght - 1 cells after that start.
                    RangeMin2 = PickBlock2_Script.Coord_X - PickIndex;
                    RangeMax2 = (TeamLenght - 1) - PickIndex + PickBlock2_Script.Coord_X;
                }else {
                    RangeMin2 = PickBlock2_Script.Coord_Y - PickIndex;
                    RangeMax2 = (TeamLenght - 1) - PickIndex + PickBlock2_Script.Coord_Y;
                }
                // Clamping shifts the whole span back inside 0..5 and keeps its length. Example:
                // length 3 with PickIndex 1 at X 0 gives -1..1, and CapDis 1 moves it to 0..2.
                // PickIndex 0 at X 5 gives 5..7, and CapDis -2 moves it to 3..5.
                if (RangeMin2 < 0) {
                    CapDis = 0 - RangeMin2;
                    RangeMin2 = 0;
                    RangeMax2 = RangeMax2 + CapDis;
                }else if (RangeMax2 > 5) {
                    CapDis = 5 - RangeMax2;
                    RangeMax2 = 5;
                    RangeMin2 = RangeMin2 + CapDis;
                }

                // A plain move needs every cell of the span to be empty or hold an uncaptivated,
                // non-traitor single soldier. Any team soldier, including one of the picked team,
                // makes CanMove false.
                for (int i = RangeMin2; i <= RangeMax2; i++) {
                    curSoldierScript = GetLoopSoldierScript(TeamHV, i);
                    if (curSoldierScript && (curSoldierScript.Team_Index > 0 || !curSoldierScript.fn_NotFlag_Captivate() || !curSoldierScript.fn_NotTraitor())) {
                        CanMove = false;
                        break;
                    }
                }

                // An exchange needs the hovered soldier's team to differ from the picked team and
                // to fill every cell of the span.
                if (PickBlock2_Script.soldierScript) {
                    int ExchangeTeamIndex = PickBlock2_Script.soldierScript.Team_Index;
                    for (int i = RangeMin2; i <= RangeMax2; i++) {
                        curSoldierScript = GetLoopSoldierScript(TeamHV, i);
                        if (!curSoldierScript || curSoldierScript.Team_Index != ExchangeTeamIndex || TeamNum == ExchangeTeamIndex) {
                            LegalIndex = false;
                            break;
                        }
                    }

                    if (LegalIndex) {
                        int curTeamLenght = 0;
                        // Counts that team's soldiers over the whole line, positions 0 to 5. Only
                        // a team whose full length on the line equals TeamLenght can be swapped,
                        // not one that merely covers the span.
                        for (int i = 0; i < 6; i++) {
                            curSoldierScript = GetLoopSoldierScript(TeamHV, i);
                            if (curSoldierScript && curSoldierScript.Team_Index == ExchangeTeamIndex) {
                                curTeamLenght++;
                            }
                        }

                        if (curTeamLenght != TeamLenght) {
                            LegalIndex = false;
                        }
                    }
                }else {
                    LegalIndex = false;
                }

                // Either a free span or a matching team to swap with makes the drop valid.
                Moveabel = CanMove || LegalIndex;
                if (Moveabel) {
                    fn_InitShow();
                    for (int i = RangeMin2; i <= RangeMax2; i++) {
                        if (TeamHV) {
                            Blocks[i, PickBlock2_Script.Coord_Y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                        }else {
                            Blocks[PickBlock2_Script.Coord_X, i].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                        }
                    }
                    // PickIndex - CapDis is the picked cell's offset within the clamped span; in
                    // the 0..2 example above it becomes 0.
                    playerScript.fn_SetPickFrameShow_HV(PickBlock2_Script, TeamHV, TeamLenght, (PickIndex - CapDis));
                }else {
                    fn_InitShow();
                    playerScript.fn_SetPickFrameShow();
                }
            }else {
                fn_InitShow();
                playerScript.fn_SetPickFrameShow();
            }
        }
        BackupPickTrans = Pick_2;
    }

    /// <summary>
    /// Called on release: a valid span dropped over a highlighted or selected block sends the
    /// skill, and anything else returns to the pick state.
    /// </summary>
    public override void fn_isSkillUseable() {
        if (Moveabel && fn_isPicking2HighOrSelect()) {
            SEND_SERVER();
        }else {
            fn_SkillMode_Reset();
        }
    }

    /// <summary>
    /// Para2 is the difference between the GetID values of the old span's first cell and the new
    /// span's first cell, taken from the last pick-down and drag.
    /// </summary>
    public override void SetParament_Server() {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        int PosID1 = TeamHV ? GetID(RangeMin, PickBlock1_Script.Coord_Y) : GetID(PickBlock1_Script.Coord_X, RangeMin);
        int PosID2 = TeamHV ? GetID(RangeMin2, PickBlock2_Script.Coord_Y) : GetID(PickBlock2_Script.Coord_X, RangeMin2);
        Para2 = PosID2 - PosID1;
        Debug.Log("Para1:" + Para1 + "  Para2:" + Para2);
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        // idList carries, in order, the moved team, its block ID offset, that team's WT and the WT
        // for the displaced soldiers.
        int teamID = (int)idList[0];
        int offset = (int)idList[1];
        int wt = (int)idList[2];
        int wt2 = (int)idList[3];
        Debug.Log("teamID:" + teamID + "  offset:" + offset + "  wt:" + wt + "  wt2:" + wt2);

        // soldiersList gives each displaced soldier with the block ID it goes to; these moves are
        // started but not awaited.
        List<SoldierScript> TeamList_B = new List<SoldierScript>();
        foreach (Dictionary<string, object> soldierInfo in soldiersList) {
            int sID = (int)soldierInfo["id"];
            int posID = (int)soldierInfo["posID"];
            Debug.Log("sID:" + sID + "  posID:" + posID);
            SoldierScript soldier = playerScript.SoldiersSets[sID];
            TeamList_B.Add(soldier);
            StartCoroutine(soldier.fn_MoveTo(playerScript.slfBlocks[posID]));
        }

        // Each soldier of the moved team goes to the block whose ID is its current block ID plus
        // offset.
        List<SoldierScript> TeamList_A = playerScript.fn_GetTeamSoldiers(teamID);
        // Only the team's first soldier is awaited before WT is applied.
        SoldierScript FarSoldier = TeamList_A[0];
        foreach (SoldierScript soldier in TeamList_A) {
            BlockScript curBlock = soldier.transform.parent.GetComponent<BlockScript>();
            CoordXY xy = GetXY(GetID(curBlock.Coord_X, curBlock.Coord_Y) + offset);
            BlockScript destBlock = Blocks[xy.x, xy.y];
            StartCoroutine(curBlock.soldierScript.fn_MoveTo(destBlock));
        }

        while (FarSoldier.isMoving) //有一個兵移動未結束就等待
            yield return null;

        // Displaced soldiers get wt2 only when the first of them belongs to a team, as in an
        // exchange.
        if (TeamList_B.Count > 0 && TeamList_B[0].Team_Index > 0) {
            foreach (SoldierScript soldier in TeamList_B) {
                soldier.fn_SetWT(wt2, true);
            }
        }

        foreach (SoldierScript soldier in TeamList_A) {
            soldier.fn_SetWT(wt, true);
        }

        // The skill ends only after the player's team data check finishes.
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));   
    }
}
