/*
 * Runs a skill that targets one of the player's own teams. Reset highlights, for each soldier
 * passing skl_CheckRecoverHP_QY, the teammates on its row (even Team_Index) or column (odd) that
 * pass fn_TestLimitSoldierLV. The button is enabled only while playerScript.HitPoint is above 1.
 * Release sends the hovered team index, and fn_SkillOut sets server HP with a healing effect on
 * listed soldiers this player owns, skipping the rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class G_QuYuan : Skill_Base
{
    const int IconID = 18;
    public G_QuYuan()
    {

    }
    /// <summary>
    /// Unlike the G_ChunShenJun walk, this never sets blocks to NORMAL, so it only adds highlights
    /// on top of the board that Reset has just cleared.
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
                    if (soldierScript.skl_CheckRecoverHP_QY())
                    {
                        int targetTeamNum = soldierScript.Team_Index;
                        if (targetTeamNum % 2 == 0)
                        {
                            //Col
                            for (int m = 0; m < LISTNUM_X; m++)
                            {
                                SoldierScript ssPointed = Blocks[m, i].soldierScript;
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum && playerScript.fn_TestLimitSoldierLV(ssPointed))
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
                                if (ssPointed && ssPointed.Team_Index == targetTeamNum && playerScript.fn_TestLimitSoldierLV(ssPointed))
                                {
                                    Blocks[j, m].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clearing before showing matters because fn_ShowRecoverHPTeams only adds highlights; nulling
    /// BackupPickTrans makes the next Drag redraw.
    /// </summary>
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowRecoverHPTeams();
        BackupPickTrans = null;
    }
    public override bool fn_isButtonabel_Special()
    {
        // The player's own HitPoint must be above 1, so at 1 the button is off.
        return playerScript.HitPoint > 1;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                playerScript.fn_SelectedTeamShow(PickBlock2_Script);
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
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }


    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        foreach (Dictionary<string, object> hpInfo in hpList)
        {
            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];

                // The difference is taken before fn_SetHP; for example, HitPoint 2 and server hp 6
                // pass +4 to fn_UpdateHP, and then HP is set to 6.
                CurSoldier.fn_UpdateHP(hp - CurSoldier.HitPoint, string.Empty);
                CurSoldier.fn_SetHP(hp);

                StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Healing));
            }
        }
        yield return null;
    }
}
