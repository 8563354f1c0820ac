/*
 * Weakens an opponent team chosen by hovering. Reset highlights opponent teams that pass
 * fn_TestLimitSoldierLV and for which skl_JianAi_TestEnabel is false. The drag shows the hovered
 * team, and release over a highlighted block sends that team's index. fn_SkillOut sets the WT the
 * server returns on every soldier of that opponent team and plays a weaken shockwave on each.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class C_MengTian : HeroClass.Skill_Base{

    public override void fn_SkillMode_Reset() {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_HuanBing();
        BackupPickTrans = null;
    }

    void fn_ShowTeams_HuanBing() {
        for (byte x = 0; x < LISTNUM_X; x++) {
            for (byte y = 0; y < LISTNUM_Y; y++) {
                SoldierScript curSoldierScript = oppBlocks[x, y].soldierScript;
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && 
                    playerScript.fn_TestLimitSoldierLV(curSoldierScript) && !curSoldierScript.skl_JianAi_TestEnabel()) {
                    oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    /// <summary>
    /// There is no pick-down step; only the hovered block matters, and each change of it repaints
    /// from the reset state before showing the hovered team.
    /// </summary>
    public override void fn_SkillMode_Drag() {
        if (Pick_2 != BackupPickTrans) {
            if (fn_isPicking2HighOrSelect()) {
                fn_SkillMode_Reset();
                playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
            }else {
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable() {
        if (fn_isPicking2HighOrSelect()) {
            SEND_SERVER();
        }else {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server() {
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        int TeamID = (int)idList[0];
        int wt = (int)idList[1];
        // Soldiers are looked up on the opponent's board by the team ID in idList[0]; idList[1] is
        // their new WT.
        List<SoldierScript> SoldiersList = playerScript.oppScript.fn_GetTeamSoldiers(TeamID);
        foreach (SoldierScript soldier in SoldiersList) {
            soldier.fn_SetWT(wt, true);
            StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }
        yield return null;
    }
}
