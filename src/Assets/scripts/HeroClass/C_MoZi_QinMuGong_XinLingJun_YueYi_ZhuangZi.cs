/*
 * Five hero skills built on Skill_Base hooks share one targeting flow. Reset highlights the
 * eligible blocks, Drag redraws only when the hovered block changes, and isSkillUseable either
 * sends the request or resets. SetParament_Server fills Para1 from the picked block. fn_SkillOut,
 * fn_SkillOut_More and fn_SetRelogin read idList, hpList, soldiersList or buffList from the server
 * result and update soldiers or the player. Direct soldier lookups check ContainsKey on
 * SoldiersSets first, so unknown ids are skipped, and skills that last several rounds keep state
 * in a field or on playerScript that fn_SkillUsed_RoundStart clears or counts down.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using HeroClass;

/// <summary>
/// Click skill with no targeting: the button opens only while the player has more than one hit
/// point, and the server result applies skl_JianAi to the listed soldiers on either side.
/// </summary>
public class C_MoZi : Skill_Base
{
    const int SkillID = 13;

    public override bool fn_isButtonabel_Special()
    {
        // Strictly greater than 1: at HitPoint 1 the button is disabled, at 2 it is enabled.
        return playerScript.HitPoint > 1 ? true : false;
    }

    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

        // idList[0] is one value shared by every affected soldier and is passed unchanged into
        // skl_JianAi.
        int wt = (int)idList[0];
        // Each entry must be a dictionary holding an int "id"; an entry of another type throws in
        // the foreach cast.
        foreach (Dictionary<string, object> soldierInfo in soldiersList)
        {
            int sID = (int)soldierInfo["id"];

            // The player's own set is checked first, so an id present in both sets is applied only
            // to the own soldier; an id in neither is ignored.
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.skl_JianAi(SkillID, wt);
            }
            else if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
                CurSoldier.skl_JianAi(SkillID, wt);
            }
        }

        yield return null;
    }

    /// <summary>
    /// Rebuilds the effect after a reconnect: buffList holds Vector2 entries whose x is a soldier
    /// id, and idList[0] again gives the shared value.
    /// </summary>
    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        int wt = (int)idList[0];
        foreach (Vector2 info in buffList)
        {
            // The cast truncates the float, so 12.0 gives 12.
            int sID = (int)info.x;
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.skl_JianAi(SkillID, wt);
            }
            else if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
                CurSoldier.skl_JianAi(SkillID, wt);
            }
        }
    }
}

/// <summary>
/// Targets one of the player's own teams; the server returns new hit points for its soldiers plus
/// one shared wt value.
/// </summary>
public class C_QinMuGong : Skill_Base
{
    void fn_ShowTeams_NotAttacked()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                // A block is highlighted when its soldier is in a team (Team_Index above 0), has
                // Team_ReadyTime of at least 2, passes the level limit and does not have
                // Pao_Init_Attacked set; only highlighted blocks count as picks afterwards.
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && curSoldierScript.Team_ReadyTime > 1 && playerScript.fn_TestLimitSoldierLV(curSoldierScript) && !curSoldierScript.Pao_Init_Attacked)
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    public override void fn_SkillMode_Reset()
    {
        // Clearing comes first because the highlight pass only turns blocks on; otherwise
        // highlights from an earlier state would stay.
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_NotAttacked();
        // Forgetting the last hovered block makes the next Drag call redraw even if the pointer
        // has not moved.
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        // Redraws only when the block under the pointer changes, so repeated Drag calls over the
        // same block do nothing.
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_SkillMode_Reset();
                // Reset runs before the team display so the selected team is drawn over a fresh
                // highlight pass.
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
        // The request carries the team index of the picked soldier, not the soldier id.
        Para1 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        int wt = (int)idList[0];
        foreach (object info in hpList)
        {
            Dictionary<string, object> hpInfo = (Dictionary<string, object>)info;

            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];

            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];

                // The delta uses the old HitPoint before fn_SetHP overwrites it: with HitPoint 5
                // and server hp 8, fn_UpdateHP gets +3 and HitPoint then becomes 8; swapping the
                // two calls would pass 0.
                CurSoldier.fn_UpdateHP(hp - CurSoldier.HitPoint, string.Empty);
                CurSoldier.fn_SetHP(hp);
                CurSoldier.fn_SetWT(wt, true);

                StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }

        yield return null;
    }
}

/// <summary>
/// Timed click skill: using it adds buffer 20 and sets UsedSkill; at the next round start the
/// buffer is removed, one AP is taken off in the display and the flag is cleared.
/// </summary>
public class C_XinLingJun : Skill_Base
{
    const int SkillID = 20;
    /// <summary>
    /// True from the server result until the next round start; without it the round start would
    /// take buffers and AP every round.
    /// </summary>
    bool UsedSkill;

    public override void fn_SkillUsed_RoundStart()
    {
        if (UsedSkill)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
            playerScript.fn_RemoveBuffer(SkillID);
            playerScript.fn_RemoveBuffer(SkillID);
            playerScript.fn_AddAP_DnyShow(-1);
            UsedSkill = false;
        }
    }

    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        UsedSkill = true;
        Debug.Log("执行技能增减Buff");
        playerScript.fn_AddBuffer(SkillID, 1);

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // A value above 0 means the skill was active at reconnect; zero or below clears the flag
        // so the next round start does nothing.
        int usedSkill = (int)idList[0];
        if (usedSkill > 0)
        {
            UsedSkill = true;
            playerScript.fn_AddBuffer(SkillID, 1);
        }
        else
        {
            UsedSkill = false;
        }
    }
}

/// <summary>
/// Same flow and server handling as C_QinMuGong; only the set of pickable teams differs.
/// </summary>
public class C_YueYi : Skill_Base
{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_JiXing();
        BackupPickTrans = null;
    }

    void fn_ShowTeams_JiXing()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                // Unlike C_QinMuGong, Team_ReadyTime only needs to be above 0, and soldiers for
                // which skl_JianAi_TestEnabel is true are excluded instead of those with
                // Pao_Init_Attacked.
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && curSoldierScript.Team_ReadyTime > 0 && playerScript.fn_TestLimitSoldierLV(curSoldierScript) && !curSoldierScript.skl_JianAi_TestEnabel())
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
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

        int wt = (int)idList[0];
        foreach (object info in hpList)
        {
            Dictionary<string, object> hpInfo = (Dictionary<string, object>)info;

            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];

            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];

                // As above, the delta must be taken before fn_SetHP changes HitPoint.
                CurSoldier.fn_UpdateHP(hp - CurSoldier.HitPoint, string.Empty);
                CurSoldier.fn_SetHP(hp);
                CurSoldier.fn_SetWT(wt, true);

                StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }

        yield return null;
    }
}

/// <summary>
/// Targets either the player's hero block or one team: Para1 0 stands for the hero and any other
/// value is a team index, and the server echoes that choice in idList[0]. Hero state lives on
/// playerScript (skl_GetSetHeroXC, skl_GetSetXCRoundNum) while team soldiers get skl_XinCheng.
/// </summary>
public class C_ZhuangZi : Skill_Base
{
    const int IconID = 23;
    const int IconID_Soldier = 25;

    /// <summary>
    /// Set in PickDown when the press lands on the hero block; it switches Drag to hero mode and
    /// makes SetParament_Server send 0.
    /// </summary>
    bool isPick1Hero = false;

    /// <summary>
    /// Undoes highlights that fn_ShowTeams set on blocks that cannot take the skill: soldiers
    /// within the level limit whose skl_XinCheng_TestEnabel is false go back to NORMAL, and so does
    /// the hero block while the hero already holds the effect.
    /// </summary>
    void fn_CancelXinChengShow()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                if (curSoldierScript && !curSoldierScript.skl_XinCheng_TestEnabel() && playerScript.fn_TestLimitSoldierLV(curSoldierScript))
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
            }
        }

        if (playerScript.skl_GetSetHeroXC)
        {
            playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.NORMAL);
        }
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearBarrackBlockShow();
        // Order matters: fn_ShowTeams highlights, then fn_CancelXinChengShow removes ineligible
        // blocks; reversed, every team would stay highlighted.
        playerScript.fn_ShowTeams();
        if (!playerScript.skl_GetSetHeroXC)
        {
            playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
        }
        fn_CancelXinChengShow();
        isPick1Hero = false;
        isPick1DownSuccess = false;
        BackupPickTrans = null;
    }

    /// <summary>
    /// A block counts as the hero block when it is tagged Quarters, sits under this player's object
    /// and its Coord_X is in the hero range; opponent blocks fail the parent-name check.
    /// </summary>
    bool fn_TestPickIsHero(Transform Pick)
    {
        if (Pick.CompareTag("Quarters")
            && Pick.parent.name.Equals(playerScript.name)
            && playerScript.fn_isInHeroRange(Pick.GetComponent<BlockScript>().Coord_X))
        {
            return true;
        }
        return false;
    }

    public override void fn_SkillMode_PickDown()
    {
        // Only a press on a highlighted block starts the pick; a press elsewhere leaves
        // isPick1DownSuccess unchanged.
        if (Pick_1 && PickBlock1_Script.displayState == BlockScript.DisplayState.HIGHLIGHT)
        {
            isPick1DownSuccess = true;

            // The hero can be chosen only while it does not already hold the effect, matching the
            // Reset highlight rule.
            if (fn_TestPickIsHero(Pick_1)
                && !playerScript.skl_GetSetHeroXC)
            {
                isPick1Hero = true;
                playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (!isPick1Hero)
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
            else
            {
                // In hero mode nothing is reset; only the hero block colour toggles, SELFSELECT
                // while the pointer is on it and HIGHLIGHT once it leaves.
                if (fn_TestPickIsHero(Pick_2))
                {
                    playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
                }
                else
                {
                    playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
        BackupPickTrans = Pick_2;
    }

    void fn_CancelHeroXC()
    {
        playerScript.skl_GetSetHeroXC = false;
        playerScript.fn_RemoveBuffer(IconID);
    }

    public override void fn_SkillUsed_RoundStart()
    {
        // Counts the hero's remaining rounds down once per round start and updates the icon
        // number, e.g. 3 becomes 2; skl_GetSetHeroXC itself is cleared only through
        // fn_CancelHeroXC.
        if (playerScript.skl_GetSetHeroXC)
        {
            playerScript.skl_GetSetXCRoundNum--;
            playerScript.fn_SetBufferNum(IconID, playerScript.skl_GetSetXCRoundNum);
        }
    }

    public override void fn_isSkillUseable()
    {
        if(fn_isPicking2HighOrSelect())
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
        if(isPick1Hero)
        {
            Para1 = 0;
        }
        else
        {
            Para1 = PickBlock2_Script.soldierScript.Team_Index;
        }
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

        // idList[0] is 0 for the hero or a team id; idList[1] is the round count in both cases.
        int Hero_Soldier = (int)idList[0];
        int RoundNum = (int)idList[1];
        
        if (Hero_Soldier == 0)
        {
            playerScript.skl_GetSetHeroXC = true;
            playerScript.skl_GetSetXCRoundNum = RoundNum;
            playerScript.fn_AddBuffer(IconID, playerScript.skl_GetSetXCRoundNum);
        }
        else
        {
            int TeamID = Hero_Soldier;

            List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);

            foreach (SoldierScript soldier in SoldiersList)
            {
                soldier.skl_XinCheng(IconID_Soldier, RoundNum);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }

        yield return null;
    }

    /// <summary>
    /// Ends the effect: idList[0] chooses the hero (0) or a team, and idList[1] above 0 selects the
    /// intensify sound and shockwave, otherwise the weaken ones.
    /// </summary>
    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        int Hero_Team = (int)idList[0];
        int AddAp = (int)idList[1];
        if (AddAp > 0)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);
        }
        else
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        }

        if (Hero_Team == 0)
        {
            fn_CancelHeroXC();
        }
        else
        {
            int TeamID = Hero_Team;

            List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);

            foreach (SoldierScript soldier in SoldiersList)
            {
                soldier.skl_CancelSoldier_XC();
                if(AddAp > 0)
                {
                    StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
                }
                else
                {
                    StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
                }
            }
        }

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // Records whether any entry named the hero, so a hero flag left from before the reconnect
        // is cleared when none did.
        bool isGetSetHeroXC = false;

        foreach (Vector2 info in buffList)
        {
            int thisID = Mathf.RoundToInt(info.x); //对象ID
            int thisExparam = Mathf.RoundToInt(info.y); //执行参数 回合数

            if (thisID == 0)
            {
                isGetSetHeroXC = true;
                playerScript.skl_GetSetHeroXC = true;
                playerScript.skl_GetSetXCRoundNum = thisExparam;
                playerScript.fn_AddBuffer(IconID, playerScript.skl_GetSetXCRoundNum);
            }
            else
            {
                if (playerScript.SoldiersSets.ContainsKey(thisID))
                {
                    SoldierScript soldierScript = playerScript.SoldiersSets[thisID];
                    // Soldier entries whose id is not in the player's set are skipped.
                    soldierScript.skl_XinCheng(IconID_Soldier, thisExparam);
                }
            }
        }

        if(!isGetSetHeroXC)
        {
            playerScript.skl_GetSetHeroXC = false;
        }
    }
}
