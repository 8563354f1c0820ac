/*
 * Three more hero skills on the same Skill_Base flow: Reset highlights, Drag redraws when the
 * hovered block changes, and isSkillUseable sends or resets. D_BoLe picks a MA team on either
 * board and tells the server which board. D_GouJian picks one soldier outside any team by sID, and
 * later server results count down or clear a round value kept on that soldier. D_KongZi marks an
 * opponent team with bf_Using_RenDe until the server ends it. In each, fn_SkillOut applies the
 * effect, fn_SkillOut_More ends or advances it, and fn_SetRelogin rebuilds it after a reconnect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using HeroClass;

/// <summary>
/// Own teams picked here get skl_QianLiMa; opponent soldiers get skl_BaiLiMa with an hp value from
/// the server.
/// </summary>
public class D_BoLe : Skill_Base
{
    const int SkillID_QLM = 10;
    const int SkillID_LRM = 11;

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowTeams_Ma();
        BackupPickTrans = null;
    }

    /// <summary>
    /// Scans both boards with the same indices, so oppBlocks must share the LISTNUM_X by LISTNUM_Y
    /// shape; a block lights when its soldier is in a team, is type MA and skl_QBMa_TestEnabel is
    /// true.
    /// </summary>
    void fn_ShowTeams_Ma()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && curSoldierScript.soldierType == SoldierScript.SoldierType.MA && curSoldierScript.skl_QBMa_TestEnabel())
                {
                    Blocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }

                SoldierScript oppCurSoldierScript = oppBlocks[x, y].soldierScript;
                if (oppCurSoldierScript && oppCurSoldierScript.Team_Index > 0 && oppCurSoldierScript.soldierType == SoldierScript.SoldierType.MA && oppCurSoldierScript.skl_QBMa_TestEnabel())
                {
                    oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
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
                fn_ShowTeams_Ma();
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
        // Para1 names the picked board: 1 when the block sits under the object named Player1, 2
        // for anything else; Para2 is the team index on that board.
        Para1 = Pick_2.parent.name == "Player1" ? 1 : 2;
        Para2 = PickBlock2_Script.soldierScript.Team_Index;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        // Only 1 selects the own side; any other value takes the opponent branch driven by hpList.
        bool Sefl_Opp = (int)idList[0] == 1;
        int TeamID = (int)idList[1];

        playerScript.MainScript.fn_PlayGlobalSound(Sefl_Opp ? playerScript.MainScript.Sound_SkillIntensify : playerScript.MainScript.Sound_SkillWeaken);

        if (Sefl_Opp)
        {
            List<SoldierScript> SoldiersList = playerScript.fn_GetTeamSoldiers(TeamID);

            foreach (SoldierScript soldier in SoldiersList)
            {
                soldier.skl_QianLiMa(SkillID_QLM);
                StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            }
        }
        else
        {
            // The opponent branch ignores team membership: soldiers come from hpList ids, and ids
            // missing from the opponent set are skipped.
            foreach (object info in hpList)
            {
                Dictionary<string, object> hpInfo = (Dictionary<string, object>)info;

                int sID = (int)hpInfo["id"];
                int hp = (int)hpInfo["hp"];

                if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                {
                    SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];

                    CurSoldier.skl_BaiLiMa(SkillID_LRM, hp);
                    StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
                }
            }
        }

        yield return null;
    }
}

/// <summary>
/// The picked soldier gets an icon with a round count stored in skl_GetSet_WXCD, which later server
/// results count down or clear.
/// </summary>
public class D_GouJian : Skill_Base
{
    const int IconID = 3;

    public override void fn_SkillUsed_RoundStart()
    {
        // Runs each round start, restoring the skill consume that fn_SkillOut sets to 0 when the
        // skill lands.
        playerScript.skl_ResetSkillConsume();
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_Show_NotWXCD();
        BackupPickTrans = null;
    }

    void fn_Show_NotWXCD()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = Blocks[x, y].soldierScript;
                // Team_Index must be exactly 0, so soldiers already in a team are never offered.
                if(curSoldierScript && curSoldierScript.Team_Index == 0 && playerScript.fn_TestLimitSoldierLV(curSoldierScript) && curSoldierScript.fn_NotAll_FCTN() && curSoldierScript.skl_WXCDNum_TestEnabel())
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
            Debug.Log(PickBlock2_Script.transform.name);
            if (fn_isPicking2HighOrSelect())
            {
                // The pick is shown with frame mode 2 and SELFSELECT on the block; the else branch
                // hides the frame with mode 0 before resetting.
                playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if(fn_isPicking2HighOrSelect())
        {
            SEND_SERVER();
        }
        else
        {
            playerScript.fn_SetPickFrameShow(0, null);
            fn_SkillMode_Reset();
        }
    }

    public override void SetParament_Server()
    {
        // Sends the soldier's sID rather than a team index, matching the single-soldier highlight.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

        int sID = (int)idList[0];
        // idList[0] is the soldier id and idList[1] the starting round count shown on the icon.
        int RoundNum = (int)idList[1];

        if (playerScript.SoldiersSets.ContainsKey(sID))
        {
            SoldierScript CurSoldier = playerScript.SoldiersSets[sID];

            CurSoldier.fn_AddBuffer(IconID, RoundNum);
            CurSoldier.skl_GetSet_WXCD = RoundNum;
            StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
            playerScript.fn_SetSkillConsume(0);
        }

        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        // skillID chooses the event: 2 means a round passed with new hit points, 3 means the
        // listed soldiers lose the effect at once.
        if (skillID == 2)
        {
            for (int i = 0; i < hpList.Count;i++ )
            {
                Dictionary<string, object> hpInfo = (Dictionary<string, object>)hpList[i];

                int sID = (int)hpInfo["id"];
                int hp = (int)hpInfo["hp"];

                if (playerScript.SoldiersSets.ContainsKey(sID))
                {
                    SoldierScript CurSoldier = playerScript.SoldiersSets[sID];

                    CurSoldier.fn_UpdateHP(hp - CurSoldier.HitPoint, string.Empty);
                    CurSoldier.fn_SetHP(hp);
                    // Counts down and updates the icon: from 2 it shows 1; from 1 it reaches 0 and
                    // the icon is removed.
                    CurSoldier.skl_GetSet_WXCD--;
                    CurSoldier.fn_SetBufferNum(IconID, CurSoldier.skl_GetSet_WXCD);
                    if(CurSoldier.skl_GetSet_WXCD == 0)
                    {
                        CurSoldier.fn_RemoveBuffer(IconID);
                    }
                    StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Intensify));
                }
            }
        }
        else if (skillID == 3)
        {
            // Here idList holds plain soldier ids; each must be a boxed int or the foreach cast
            // throws.
            foreach (int sID in idList)
            {
                if (playerScript.SoldiersSets.ContainsKey(sID))
                {
                    SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                    if (CurSoldier)
                    {
                        CurSoldier.skl_GetSet_WXCD = 0;
                        CurSoldier.fn_RemoveBuffer(IconID);
                    }
                }
            }
        }

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        foreach (Vector2 info in buffList)
        {
            // Each entry's x is the soldier id and y the remaining rounds, both rounded to the
            // nearest int.
            int sID = Mathf.RoundToInt(info.x);
            int RoundNum = Mathf.RoundToInt(info.y);
            if (playerScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.SoldiersSets[sID];
                CurSoldier.fn_AddBuffer(IconID, RoundNum);
                CurSoldier.skl_GetSet_WXCD = RoundNum;
            }
        }
    }
}

public class D_KongZi : Skill_Base
{
    const int IconID = 14;

    void fn_ShowOppTeams_RenDe()
    {
        for (byte x = 0; x < LISTNUM_X; x++)
        {
            for (byte y = 0; y < LISTNUM_Y; y++)
            {
                SoldierScript curSoldierScript = oppBlocks[x, y].soldierScript;
                // Excludes opponent soldiers already marked, hidden ones and those outside the
                // level limit, so an already marked team cannot be picked again.
                if (curSoldierScript && curSoldierScript.Team_Index > 0 && !curSoldierScript.bf_Using_RenDe && curSoldierScript.skl_NotHidden() && playerScript.fn_TestLimitSoldierLV(curSoldierScript))
                {
                    oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        fn_ShowOppTeams_RenDe();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (fn_isPicking2HighOrSelect())
            {
                fn_ShowOppTeams_RenDe();
                // The selection is drawn through oppScript because the picked block is on the
                // opponent's board.
                playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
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
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

        int TeamID = (int)idList[0];
        List<SoldierScript> SoldiersList = playerScript.oppScript.fn_GetTeamSoldiers(TeamID);

        foreach (SoldierScript soldier in SoldiersList)
        {
            soldier.bf_Using_RenDe = true;
            // The icon gets 0 as its number because this effect carries no round count on the
            // client.
            soldier.fn_AddBuffer(IconID, 0);
            StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }

        yield return null;
    }

    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        int TeamID = (int)idList[0];
        List<SoldierScript> SoldiersList = playerScript.oppScript.fn_GetTeamSoldiers(TeamID);

        foreach (SoldierScript soldier in SoldiersList)
        {
            soldier.bf_Using_RenDe = false;
            soldier.fn_RemoveBuffer(IconID);
            StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // After a reconnect idList lists opponent soldier ids; buffList is not read.
        foreach (int info in idList)
        {
            int sID = info;

            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
                CurSoldier.bf_Using_RenDe = true;
                CurSoldier.fn_AddBuffer(IconID, 0);
            }
        }
    }
}
