/*
 * Runs a skill that targets one of the player's own teams and later applies restores that the
 * server sends in batches. While the player aims, Reset shows the teams and then returns to NORMAL
 * every soldier that fails skl_XMLY_TestEnabel or the level-limit test. Drag redraws only when the
 * hovered transform changes, and release sends the hovered block's Team_Index. fn_SkillOut gives
 * each listed soldier a round count. fn_SkillOut_More queues batches of {sID, hp} pairs in
 * shell_RestoreList, and each fn_AttackAffter_Skill call applies and removes the oldest batch,
 * first in, first out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class G_BianQue : Skill_Base
{
    /// <summary>
    /// Goes up by one for each batch queued in fn_SkillOut_More and down by one on each
    /// fn_AttackAffter_Skill call.
    /// </summary>
    int isWaitedDT_Num = 0;
    /// <summary>
    /// Queue of batches, where each batch is a list of two-element lists [sID, hp]; for example,
    /// two calls yield [[[5,3]],[[7,4]]], and the first fn_AttackAffter_Skill applies hp 3 to
    /// soldier 5 and then drops index 0.
    /// </summary>
    List<List<List<int>>> shell_RestoreList = new List<List<List<int>>>();
    public G_BianQue()
    {

    }
    /// <summary>
    /// Runs after playerScript.fn_ShowTeams has marked the teams and unmarks ineligible soldiers,
    /// so only soldiers passing both tests stay shown; the byte loop indexes assume the board is
    /// under 256 blocks per side.
    /// </summary>
    void fn_CancelShow_MSHC()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldierScript = Blocks[i, j].soldierScript;
                if (soldierScript)
                {
                    if (!soldierScript.skl_XMLY_TestEnabel() || !playerScript.fn_TestLimitSoldierLV(soldierScript))
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The order matters: the board is cleared, then the teams are shown, then ineligible soldiers
    /// are unmarked, and swapping the last two steps would let fn_ShowTeams re-mark them. Nulling
    /// BackupPickTrans makes the next Drag redraw.
    /// </summary>
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams();
        fn_CancelShow_MSHC();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        // Redraws only when the hovered transform differs from the previous Drag, so holding still
        // over one block does not rebuild the display every call.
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

    /// <summary>
    /// On release a valid pick sends the request and any other pick restores the aiming display.
    /// </summary>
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
        // idList[0] carries the round count given to every soldier in hpList, and ids this player
        // does not own are skipped.
        int bufferRound = (int)idList[0];
        foreach (Dictionary<string, object> hpInfo in hpList)
        {
            int sID = (int)hpInfo["id"];
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.fn_Set_XuMingLingYao(bufferRound);
                StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }
        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        Debug.Log("skillID:" + skillID + "  soldiersList.Count" + soldiersList.Count + "  hpList.Count" + hpList.Count + "  idList.Count" + idList.Count);
        // A batch is queued only for skillID 2 with a non-empty hpList; it can still end up empty
        // when no id belongs to this player, and it then uses up one fn_AttackAffter_Skill call.
        if (skillID == 2 && hpList.Count > 0)
        {
            isWaitedDT_Num++;
            List<List<int>> RestoreList = new List<List<int>>();
            foreach (Dictionary<string, object> hpInfo in hpList)
            {
                int sID = (int)hpInfo["id"];
                int hp = (int)hpInfo["hp"];
                if (playerScript.SoldiersSets.ContainsKey(sID))
                {
                    Debug.Log("sID:" + sID + "  hp:" + hp);
                    RestoreList.Add(new List<int> { sID, hp });
                }
            }
            shell_RestoreList.Add(RestoreList);

        }
        yield return null;
    }

    public override IEnumerator fn_AttackAffter_Skill()
    {
        Debug.Log(playerScript.name + "已等到续命灵药： 兵数 " + shell_RestoreList.Count);
        isWaitedDT_Num--;
        if (shell_RestoreList.Count > 0)
        {

            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
            foreach (List<int> sIDInfo in shell_RestoreList[0])
            {
                // Indexes SoldiersSets without a check and relies on each id, checked when it was
                // queued, still being present.
                SoldierScript CurSoldier = playerScript.SoldiersSets[sIDInfo[0]];
                CurSoldier.skl_Trigger_XMLY(sIDInfo[1]);
            }
            shell_RestoreList.RemoveAt(0);
        }
        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Each buffList entry is a Vector2 with x as the soldier id and y as the remaining rounds,
        // rounded to int; idList names the soldiers to mark with skl_SetTrigger_XMLY.
        foreach (Vector2 buf in buffList)
        {
            int sID = Mathf.RoundToInt(buf.x);
            int remainingRound = Mathf.RoundToInt(buf.y);
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.fn_Set_XuMingLingYao(remainingRound);
            }
        }
        foreach (int sID in idList)
        {
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.skl_SetTrigger_XMLY();
            }
        }
    }
}
