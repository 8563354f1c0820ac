/*
 * Runs a skill that targets a group of orthogonally adjacent soldiers that all have Team_Index 0
 * and the same soldierType. Reset highlights every such group of two or more. It finds them with
 * the recursive fill fn_CheckConnect_Recurse, which records the current group in Connect_2D and
 * marks finished groups in ConnectStatus so they are not rescanned. While dragging, hovering a
 * Team_Index 0 soldier marks its group as SELFSELECT, and hovering a team soldier shows its team.
 * Release sends the hovered soldier's sID, and fn_SkillOut applies the server's HP with a weaken
 * effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;

public class G_HuHai : Skill_Base
{
    /// <summary>
    /// Board coordinate; the default struct Equals compares x and y field by field, which the
    /// duplicate search relies on.
    /// </summary>
    public struct BlockIndex
    {
        public int x, y;
    }
    /// <summary>
    /// Connect_2D holds the current group's cells in visit order, and only its first connect_count
    /// entries are valid. ConnectStatus marks cells already assigned to a shown group. Both are
    /// sized for at most 6 by 6 blocks.
    /// </summary>
    BlockIndex[] Connect_2D = new BlockIndex[36];
    bool[,] ConnectStatus = new bool[6, 6];
    public G_HuHai()
    {

    }
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_ShowTeams();
        fn_ShowSoldiers_ContinuousSameType();
        BackupPickTrans = null;
    }

    void fn_ResetConnectStatus()
    {
        for (int i = 0; i < LISTNUM_Y; i++)
        {
            for (int j = 0; j < LISTNUM_X; j++)
            {
                ConnectStatus[j, i] = false;
            }
        }
    }

    void fn_ShowSoldiers_ContinuousSameType()
    {
        fn_ResetConnectStatus();
        for (int i = 0; i < LISTNUM_Y; i++)
        {
            for (int j = 0; j < LISTNUM_X; j++)
            {
                // Passing NONE starts a new group at this cell using the cell's own type. For
                // example, same-type cells (0,0), (1,0) and (1,1) return 3 from (0,0), and all
                // three get marked, so later starts on them return 0 at once. A lone soldier
                // returns 1 and is neither shown nor marked.
                int ConnectCount = fn_CheckConnect_Recurse(j, i, SoldierScript.SoldierType.NONE, 0);
                if (ConnectCount >= 2)
                {
                    for (int k = 0; k < ConnectCount; k++)
                    {
                        ConnectStatus[Connect_2D[k].x, Connect_2D[k].y] = true;
                        Blocks[Connect_2D[k].x, Connect_2D[k].y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the updated group size. The walk stops at an empty block, a team soldier, a cell in
    /// a finished group, a cell already in the current group (found by a linear search) or a
    /// soldier of another type. Neighbours are tried left, right, top, then bottom, and recursion
    /// depth is bounded by the group size.
    /// </summary>
    int fn_CheckConnect_Recurse(int x, int y, SoldierScript.SoldierType soldierType, int connect_count)
    {
        SoldierScript soldierScript = Blocks[x, y].soldierScript;
        if (soldierScript == null || soldierScript.Team_Index > 0 || ConnectStatus[x, y])
        {
            return connect_count;
        }
        BlockIndex curIndex;
        curIndex.x = x; curIndex.y = y;
        bool Is_Exist = false;
        for (int i = 0; i < connect_count; i++)
        {
            if (Connect_2D[i].Equals(curIndex))
            {
                Is_Exist = true;
                break;
            }
        }
        if (Is_Exist)
        {
            return connect_count;
        }
        bool Satisfy = false;
        // NONE resets the buffer by writing slot 0 and a count of 1 whatever count was passed in;
        // both callers pass 0.
        if (soldierType == SoldierScript.SoldierType.NONE)
        {
            Connect_2D[0] = curIndex;
            connect_count = 1;
            Satisfy = true;
        }
        else
        {
            if (soldierScript.soldierType == soldierType)
            {
                Connect_2D[connect_count] = curIndex;
                connect_count++;
                Satisfy = true;
            }
        }
        if (Satisfy)
        {
            if (x > 0) //Left
            {
                // Each neighbour is given this soldier's type, so every cell in a group shares it.
                connect_count = fn_CheckConnect_Recurse(x - 1, y, soldierScript.soldierType, connect_count);
            }
            if (x + 1 < LISTNUM_X) //Right
            {
                connect_count = fn_CheckConnect_Recurse(x + 1, y, soldierScript.soldierType, connect_count);
            }
            if (y > 0) //Top
            {
                connect_count = fn_CheckConnect_Recurse(x, y - 1, soldierScript.soldierType, connect_count);
            }
            if (y + 1 < LISTNUM_Y) //Bot
            {
                connect_count = fn_CheckConnect_Recurse(x, y + 1, soldierScript.soldierType, connect_count);
            }
        }
        return connect_count;
    }

    void fn_ShowPickedConnect()
    {
        fn_ResetConnectStatus();
        // ConnectStatus is cleared first because Reset has just marked every shown group, and
        // without the clear the picked cell would return 0 at once. A group of one is not marked.
        int ConnectCount = fn_CheckConnect_Recurse(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y, PickBlock2_Script.soldierScript.soldierType, 0);
        if (ConnectCount >= 2)
        {
            for (int k = 0; k < ConnectCount; k++)
            {
                ConnectStatus[Connect_2D[k].x, Connect_2D[k].y] = true;
                Blocks[Connect_2D[k].x, Connect_2D[k].y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }
        }
    }

    public override void fn_SkillMode_Drag()
    {
        if (Pick_2 != BackupPickTrans)
        {
            if (PickBlock2_Script)
            {
                fn_SkillMode_Reset();
                if (PickBlock2_Script.soldierScript)
                {
                    // A Team_Index 0 soldier shows its connected group, and any other soldier
                    // shows its team.
                    if (PickBlock2_Script.soldierScript.Team_Index == 0)
                        fn_ShowPickedConnect();
                    else
                        playerScript.fn_SelectedTeamShow(PickBlock2_Script);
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
        // Sends the soldier's own sID, not a team index.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }



    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        foreach (Dictionary<string, object> hpInfo in hpList)
        {
            int sID = (int)hpInfo["id"];
            int hp = (int)hpInfo["hp"];
            Debug.Log("sID:" + sID + "  hp:" + hp);
            // Indexed directly, so every id in hpList must belong to this player.
            SoldierScript soldier = playerScript.SoldiersSets[sID];
            soldier.fn_UpdateHP(hp - soldier.HitPoint, string.Empty);
            soldier.fn_SetHP(hp);
            StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        }
        yield return null;
    }




}
