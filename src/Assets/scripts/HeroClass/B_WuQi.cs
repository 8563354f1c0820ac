/*
 * Lets the player push one of the opponent's teams one step. Pick-down on a pickable opponent
 * block shows that team and its move range, and the drag frames a highlighted target. Release
 * sends the team index and a step of ±1 or ±6 worked out from the two blocks. fn_SkillOut moves
 * the team on the opponent's board by the offset the server returns, then waits for the opponent's
 * front order and average HP update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class B_WuQi : HeroClass.Skill_Base {

    public override void fn_SkillMode_Reset() {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams_Opp();
        playerScript.fn_ClearBarrackBlockShow();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_PickDown() {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true)) {
            playerScript.fn_ClearBlocksShow(2);
            playerScript.oppScript.fn_SelectedTeamShow(PickBlock1_Script);
            playerScript.oppScript.fn_TeamMoveRangeBlockShow(PickBlock1_Script);
        }
    }

    public override void fn_SkillMode_Drag() {
        if (Pick_2 != BackupPickTrans) {
            if (PickBlock1_Script && fn_isPicking2HighOrSelect()) {
                playerScript.oppScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }else {
                playerScript.oppScript.fn_SetPickFrameShow();
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable() {
        // Needs a soldier on the picked block and a target the opponent accepts as pickable;
        // otherwise the skill resets.
        if (PickBlock1_Script && PickBlock1_Script.soldierScript && playerScript.oppScript.fn_IsBlockPickable(PickBlock2_Script, true)) {
            SEND_SERVER();
        }else {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server() {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        // An even team index sets TeamHV, and Cond1 then chooses a step along X (±1) or along Y
        // (±6). Example: team 2 picked at (1,3) and released at (4,3) keeps Y, so Para2 is 1.
        bool TeamHV = (PickBlock1_Script.soldierScript.Team_Index % 2 == 0);
        bool Cond1 = TeamHV ? PickBlock1_Script.Coord_Y == PickBlock2_Script.Coord_Y : PickBlock1_Script.Coord_X != PickBlock2_Script.Coord_X;
        Para2 = Cond1 ? 
            (PickBlock2_Script.Coord_X > PickBlock1_Script.Coord_X ? 1 : -1) : 
            (PickBlock2_Script.Coord_Y > PickBlock1_Script.Coord_Y ? 6 : -6);
        Debug.Log("Para1:" + Para1 + "  Para2:" + Para2);
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        int teamID = (int)idList[0];
        int offset = (int)idList[1];
        BlockScript CurBlock = playerScript.oppScript.fn_GetTeamBlock(teamID);
        // The destination is the block whose ID is the team block's ID plus offset.
        CoordXY xy = GetXY(GetID(CurBlock.Coord_X, CurBlock.Coord_Y) + offset);
        BlockScript DestBlock = oppBlocks[xy.x, xy.y];
        yield return StartCoroutine(playerScript.oppScript.fn_TeamMove(CurBlock, DestBlock));
        yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
    }
}
