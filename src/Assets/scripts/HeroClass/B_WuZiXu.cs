/*
 * Swaps a single soldier on the board with a soldier in one of the first three barrack slots.
 * Pick-down on a pickable single soldier marks it and highlights occupied, unlocked barrack slots.
 * Release on a highlighted or selected block other than the start sends both soldiers' sIDs.
 * fn_SkillOut labels the two soldiers AP and HP, moves each onto the other's block, then waits for
 * the player's team data check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class B_WuZiXu : HeroClass.Skill_Base {

    public override void fn_SkillMode_Reset() {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowSoldiers_Single();
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }

    void fn_BarrackShow_HasSoldier() {
        // Only the first three children of Barrack are checked; a slot counts when its block has
        // any child and is not LOCK.
        for (int i = 0; i < 3; i++) {
            BlockScript curBlock = Barrack.transform.GetChild(i).GetComponent<BlockScript>();
            if (curBlock.transform.childCount > 0 && curBlock.displayState != BlockScript.DisplayState.LOCK) {
                curBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            }
        }
    }

    public override void fn_SkillMode_PickDown() {
        if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true)) {
            isPick1DownSuccess = true;
            playerScript.fn_ClearBlocksShow(1);
            PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            fn_BarrackShow_HasSoldier();
        }
    }

    public override void fn_SkillMode_Drag() {
        if (Pick_2 != BackupPickTrans) {
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect()) {
                Debug.Log("拖拽中...");
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }else {
                fn_BarrackShow_HasSoldier();
            }
        }
        BackupPickTrans = Pick_2;
    }

    /// <summary>
    /// Keeps the skill button off until at least one of the three barrack slots holds a child.
    /// </summary>
    public override bool fn_isButtonabel_Special() {
        bool HasSoldier = false;
        for (int i = 0; i < 3; i++) {
            if (Barrack.GetChild(i).childCount > 0) {
                HasSoldier = true; break;
            }
        }
        return HasSoldier;
    }

    public override void fn_isSkillUseable() {
        // Releasing on the picked block itself is refused, since that would swap a soldier with
        // itself.
        if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Pick_1 != Pick_2) {
            SEND_SERVER();
        }else {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server() {
        Para1 = PickBlock1_Script.soldierScript.sID;
        Para2 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(
        int oID, int skillID, List<object> soldiersList, 
        List<object> hpList, List<object> idList, 
        Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList
    ) {
        SoldierScript soldier1 = playerScript.SoldiersSets[(int)idList[0]];
        SoldierScript soldier2 = playerScript.SoldiersSets[(int)idList[1]];
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        soldier1.fn_SetSoldierText(true, "AP");
        soldier2.fn_SetSoldierText(true, "HP");
        yield return StartCoroutine(fn_Move2Slodier(soldier1, soldier2));
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }

    /// <summary>
    /// The two moves run together, and only soldier1's move is awaited.
    /// </summary>
    IEnumerator fn_Move2Slodier(SoldierScript soldier1, SoldierScript soldier2) {
        StartCoroutine(soldier2.fn_MoveTo(soldier1.transform.parent.GetComponent<BlockScript>()));
        yield return StartCoroutine(soldier1.fn_MoveTo(soldier2.transform.parent.GetComponent<BlockScript>()));
    }
}
