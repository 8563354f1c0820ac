/*
 * Runs a skill that targets a team on either board. Reset highlights every block holding a soldier
 * with Team_Index above 0 on both Blocks and oppBlocks. Drag shows the selection through the
 * script that owns the hovered block. Release sends a side number and the team index. fn_SkillOut
 * applies skl_YYDL_Yi to an own team or skl_YYDL_Lao to an opposing team for the given rounds, and
 * fn_SkillOut_More routes HP results to whichever side holds each soldier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class G_LiMu : Skill_Base
{
    public G_LiMu()
    {

    }
    void fn_ShowTeams_DBNotYYDL()
    {
        // Loops over both boards in one pass with byte indexes, which assumes both share the
        // LISTNUM_X by LISTNUM_Y size.
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldierScript = Blocks[i, j].soldierScript;
                if (soldierScript && soldierScript.Team_Index > 0)
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
                SoldierScript soldierScriptP2 = oppBlocks[i, j].soldierScript;
                if (soldierScriptP2 && soldierScriptP2.Team_Index > 0)
                {
                    oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();

        fn_ShowTeams_DBNotYYDL();

        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                // The block's parent decides whose fn_SelectedTeamShow draws the selection.
                if (PickBlock2_Script.transform.parent == playerScript.transform)
                {
                    playerScript.fn_SelectedTeamShow(PickBlock2_Script);
                }
                else
                {
                    playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
                }
            }
            else
            {
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if (fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        // The side comes from the parent object's name: a block under "Player1" sends 1 and any
        // other parent sends 2.
        Para1 = (Pick_2.parent.name == "Player1") ? 1 : 2;
        Para2 = (PickBlock2_Script.soldierScript.Team_Index);
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        // idList layout: [0] is the side flag (1 means this player's team, any other value the
        // opponent's), [1] is the team index and [2] is the round count.
        bool SfeOpp = ((int)idList[0] == 1) ? true : false;
        int TeamID = (int)idList[1];
        int RoundNum = (int)idList[2];
        playerScript.MainScript.fn_PlayGlobalSound(SfeOpp ? playerScript.MainScript.Sound_SkillIntensify : playerScript.MainScript.Sound_SkillWeaken);
        if (SfeOpp)
        {
            List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);
            foreach (SoldierScript soldier in SoldiersList)
            {
                soldier.skl_YYDL_Yi(RoundNum);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }
        else
        {
            List<SoldierScript> SoldiersList = playerScript.oppScript.fn_GetTeamSoldiers(TeamID);
            foreach (SoldierScript soldier in SoldiersList)
            {
                soldier.skl_YYDL_Lao(RoundNum);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
            }
        }
        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // idList[0] is only logged here. Each entry's side is set by which SoldiersSets holds sID,
        // with the own set checked first, and ids in neither set are ignored.
        bool SfeOpp = ((int)idList[0] == 1) ? true : false;
        Debug.Log("LiMu  Sefl_Opp:" + SfeOpp + "  skillID:" + skillID + "  hpList:" + hpList.Count);
        foreach (Dictionary<string, object> hpInfo in hpList)
        {
            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                Debug.Log("P1:" + sID);
                SoldierScript soldier = playerScript.SoldiersSets[sID];
                soldier.fn_UpdateHP(hp - soldier.HitPoint, string.Empty);
                soldier.fn_SetHP(hp);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
            else if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                Debug.Log("P2:" + sID);
                // HP changes for opposing soldiers are handed to oppScript.fn_AddSave_Lao with the
                // absolute hp, not applied here.
                playerScript.oppScript.fn_AddSave_Lao(sID, hp);
            }
        }
        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each Vector2 holds the soldier id in x and the remaining rounds in y, rounded to int;
        // the set holding the id picks Yi or Lao.
        foreach (Vector2 buf in buffList)
        {
            int sID = Mathf.RoundToInt(buf.x);
            int remainingRound = Mathf.RoundToInt(buf.y);
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.skl_YYDL_Yi(remainingRound);
            }
            else if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
                CurSoldier.skl_YYDL_Lao(remainingRound);
            }
        }
    }
}
