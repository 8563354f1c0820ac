/*
 * Runs a two-pick skill: a press picks a first team, a drag hovers a second team with a different
 * Team_Index, and release sends both team indexes. Before the press, Reset shows the teams that
 * contain a soldier passing skl_CheckRecoverHP_CSJ. After the press, fn_ShowMoreHPTeams shows
 * teams that contain soldiers with HitPoint above 1. isPick1DownSuccess gates Drag and release;
 * PickDown sets it, and sending or Reset clears it. fn_SkillOut sets each listed soldier's HP from
 * the server, then gives the team named in idList[0] a buffer icon and a healing effect and gives
 * every other listed soldier a weaken effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class G_ChunShenJun : Skill_Base
{
    /// <summary>
    /// Buffer icon id passed to fn_AddBuffer for soldiers of the team named in idList[0].
    /// </summary>
    const int IconID = 18;
    public G_ChunShenJun()
    {

    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowRecoverHPTeams();
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }

    /// <summary>
    /// Visits every block row by row. For a soldier passing the check, an even Team_Index walks
    /// every x on row i and an odd one walks every y in column j, and matching teammates are
    /// highlighted. The result depends on visit order: a failing soldier's block is set NORMAL when
    /// it is visited, which can undo a teammate's earlier highlight or be undone by a later one.
    /// </summary>
    void fn_ShowRecoverHPTeams()
    {
        for (int i = 0; i < LISTNUM_Y; i++)
        {
            for (int j = 0; j < LISTNUM_X; j++)
            {
                SoldierScript soldierScript = Blocks[j, i].soldierScript;
                if (soldierScript)
                {
                    if (soldierScript.skl_CheckRecoverHP_CSJ())
                    {
                        int targetTeamNum = soldierScript.Team_Index;
                        if (targetTeamNum % 2 == 0)
                        {
                            //Col
                            for (int m = 0; m < LISTNUM_X; m++)
                            {
                                SoldierScript ssPointed = Blocks[m, i].soldierScript;
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum)
                                {
                                    Blocks[m, i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                }
                            }
                        }
                        else
                        {
                            //Row
                            for (int m = 0; m < LISTNUM_Y; m++)
                            {
                                SoldierScript ssPointed = Blocks[j, m].soldierScript;
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum)
                                {
                                    Blocks[j, m].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                }
                            }
                        }
                    }
                    else
                    {
                        Blocks[j, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same row and column walk but starts only from soldiers with Team_Index above 0 and
    /// HitPoint above 1. Within that team line, teammates with HitPoint above 1 are highlighted and
    /// the others are set NORMAL. The board is not cleared first, so this draws over whatever is
    /// already shown.
    /// </summary>
    void fn_ShowMoreHPTeams()
    {
        for (int i = 0; i < LISTNUM_Y; i++)
        {
            for (int j = 0; j < LISTNUM_X; j++)
            {
                SoldierScript soldierScript = Blocks[j, i].soldierScript;
                if (soldierScript)
                {
                    if (soldierScript.Team_Index > 0 && soldierScript.HitPoint > 1)
                    {
                        int targetTeamNum = soldierScript.Team_Index;
                        if (targetTeamNum % 2 == 0)
                        {
                            //Col
                            for (int m = 0; m < LISTNUM_X; m++)
                            {
                                SoldierScript ssPointed = Blocks[m, i].soldierScript;
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum && ssPointed.HitPoint > 1)
                                {
                                    Blocks[m, i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                }
                                else if (ssPointed && ssPointed.Team_Index == targetTeamNum)
                                {
                                    Blocks[m, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                                }
                            }
                        }
                        else
                        {
                            //Row
                            for (int m = 0; m < LISTNUM_Y; m++)
                            {
                                SoldierScript ssPointed = Blocks[j, m].soldierScript;
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum && ssPointed.HitPoint > 1)
                                {
                                    Blocks[j, m].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                }
                                else if (ssPointed && ssPointed.Team_Index == targetTeamNum)
                                {
                                    Blocks[j, m].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                                }
                            }
                        }
                    }
                    else
                    {
                        Blocks[j, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                    }
                }
            }
        }
    }

    public override void fn_SkillMode_PickDown()
    {
        // The two-pick flow starts only when the first pick is a team and its block holds a
        // soldier.
        if (fn_Pick1isTeam() && PickBlock1_Script.soldierScript)
        {
            fn_ShowMoreHPTeams();
            playerScript.fn_SelectedTeamShow(PickBlock1_Script);
            isPick1DownSuccess = true;
        }
    }

    bool fn_CheckTwoPick()
    {
        // The team comparison runs last, after the first two checks pass, and it rejects picks of
        // the same team on both ends.
        return isPick1DownSuccess && fn_isPicking2HighOrSelect() && PickBlock1_Script.soldierScript.Team_Index != PickBlock2_Script.soldierScript.Team_Index;
    }

    public override void fn_SkillMode_Drag()
    {
        // Drag does nothing until the first pick succeeded; after that it redraws only when the
        // hovered transform changes, and the first team stays shown in both branches.
        if (isPick1DownSuccess && Pick_2 != BackupPickTrans)
        {
            if (fn_CheckTwoPick())
            {
                fn_ShowMoreHPTeams();
                playerScript.fn_SelectedTeamShow(PickBlock1_Script);
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
            }
            else
            {
                fn_ShowMoreHPTeams();
                playerScript.fn_SelectedTeamShow(PickBlock1_Script);
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if (fn_CheckTwoPick())
        {
            SEND_SERVER();
            // Cleared after sending, so a further drag or release needs a new press.
            isPick1DownSuccess = false;
        }
        else
        {
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        Para1 = PickBlock1_Script.soldierScript.Team_Index;
        Para2 = PickBlock2_Script.soldierScript.Team_Index;
    }


    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        // idList[0] is the team that gets the icon and healing effect. SoldiersSets is indexed
        // directly, so every id in hpList must belong to this player.
        int TeamID = (int)idList[0];
        foreach (Dictionary<string, object> hpInfo in hpList)
        {
            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];

            SoldierScript soldier = playerScript.SoldiersSets[sID];
            // The difference must be computed before fn_SetHP overwrites HitPoint; for example,
            // HitPoint 5 and server hp 3 pass -2 to fn_UpdateHP, and then HP is set to 3.
            soldier.fn_UpdateHP(hp - soldier.HitPoint, string.Empty);
            soldier.fn_SetHP(hp);

            if (soldier.Team_Index == TeamID)
            {
                soldier.fn_AddBuffer(IconID, 0);

                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Healing));
            }
            else StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));

        }
        yield return null;
    }



}
