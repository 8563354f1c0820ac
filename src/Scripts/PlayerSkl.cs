/*
 * Part of PlayerScript that marks board cells for moves, skills and attacks, and keeps hero stats
 * in step with values received per operation id. The board methods walk the player's own grid
 * Blocks or the opponent's oppBlocks and call fn_ChangeDisplayState on matching cells; most of
 * them leave other cells as they were. Opponent columns are read mirrored as 5 - column. For
 * force, HP, action points and power, an fn_AddSyncHero* call stores values under an oID. The
 * matching Wait_SyncHero* coroutine polls each frame until that oID exists, then applies the
 * values to this player and to oppScript. The force and HP sections also drive the sliders, texts
 * and queued HP number pop-ups.
 */
using KBEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour
{
    //--------------------- BLOCK -------------------------------------------

    public void fn_AttackRangeBlockShow(BlockScript CurBlock)
    {
        // All three scans below compare against the team of the soldier on the chosen block, so
        // CurBlock must hold a soldier.
        int TeamIndex = CurBlock.soldierScript.Team_Index;

        // FrontLineY becomes the first row, counting from 0, in CurBlock's column that holds a
        // soldier of this team. It stays 0 if no such soldier is found.
        int FrontLineY = 0; //定先後端
        for (int i = 0; i < LISTNUM_Y; i++)
        {
            SoldierScript front = Blocks[CurBlock.Coord_X, i].soldierScript;
            if (front && front.Team_Index == TeamIndex)
            {
                FrontLineY = i;
                break;
            }
        }

        int Front = 0;
        // Even team indices count teammates along CurBlock's row; odd ones count along its column.
        // The count, minus FrontLineY, gives the normal bow reach used below.
        bool temp = TeamIndex % 2 == 0;
        for (int i = 0; i < LISTNUM_X; i++)
        {
            SoldierScript front = temp ? Blocks[i, CurBlock.Coord_Y].soldierScript : Blocks[CurBlock.Coord_X, i].soldierScript;
            if (front && front.Team_Index == TeamIndex)
            {
                Front += 1;
            }
        }


        // Only teammates on CurBlock's row attack. Each one at own column i targets opponent
        // column 5 - i, so column 0 faces column 5.
        for (int i = 0; i < LISTNUM_X; i++)
        {
            SoldierScript sold = Blocks[i, CurBlock.Coord_Y].soldierScript;
            if (sold && sold.Team_Index == TeamIndex) //同隊 且攻擊線上
            {
                switch (sold.soldierType)
                {
                    case SoldierScript.SoldierType.GONG:
                        // With the power bow the reach is 7, which adds a seventh step at row 6.
                        // Otherwise it is Front - FrontLineY. Example: 3 teammates counted and
                        // FrontLineY 1 give rows 0 and 1.
                        int GongRange = skl_FindUsedPowerBow(TeamIndex) ? 7 : (Front - FrontLineY);
                        for (byte iy = 0; iy < GongRange; iy++)
                        {
                            //攻塔的攻擊格
                            BlockScript bk = oppBlocks[5 - i, iy];
                            // Rows 0–5 are marked only if they hold a visible non-flag soldier.
                            // Empty cells get no attack mark.
                            if (iy < 6)
                            {
                                if (bk.soldierScript && bk.soldierScript.soldierType != SoldierScript.SoldierType.FLAG && bk.soldierScript.skl_NotHidden())
                                {
                                    oppBlocks[5 - i, iy].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                                }
                            }
                            else
                            {//第7格 培養 火箭隊的---攻擊英雄
                                // Row 6 is reached only with the power bow. When the mirrored
                                // column is in the opponent's hero range, both hero cells on row 6
                                // are marked.
                                if (skl_FindUsedPowerBow(TeamIndex) && oppScript.fn_isInHeroRange(bk.Coord_X))
                                {
                                    oppBlocks[oppScript.HeroPos1, 6].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                                    oppBlocks[oppScript.HeroPos2, 6].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                                }
                            }
                        }
                        break;
                    // The cannon marks every row of the mirrored opponent column, occupied or not.
                    case SoldierScript.SoldierType.PAO:
                        int minX = 5, maxX = 0;

                        for (byte iy = 0; iy < LISTNUM_Y; iy++)
                        {
                            minX = Mathf.Min(minX, 5 - i);
                            maxX = Mathf.Max(maxX, 5 - i);
                            oppBlocks[5 - i, iy].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                        }

                        break;
                    case SoldierScript.SoldierType.DAO:
                        // Sub_FrontHoleHasOut marks its own hole cells as a side effect. When it
                        // returns true, that marking replaces the normal front-cell attack.
                        if (!Sub_FrontHoleHasOut(CurBlock))
                        {
                            oppBlocks[5 - i, 0].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                            
                            //左邊的格子
                            if (5 - i - 1 >= 0)
                            {
                                BlockScript Block1 = oppBlocks[5 - i - 1, 0];
                                // A side cell that is already HIGHLIGHT keeps that state, so this
                                // spread does not overwrite a cell shown as selectable.
                                if(Block1.displayState != BlockScript.DisplayState.HIGHLIGHT)
                                    Block1.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                            }

                            //右邊的格子
                            if (5 - i + 1 < 6)
                            {
                                BlockScript Block2 = oppBlocks[5 - i + 1, 0];
                                if (Block2.displayState != BlockScript.DisplayState.HIGHLIGHT)
                                    Block2.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                            }
                        }
                        break;
                    case SoldierScript.SoldierType.JU:
                        oppBlocks[5 - i, 0].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                        break;
                    case SoldierScript.SoldierType.MA:
                        // The jump length comes from the soldier on CurBlock, not from the one on
                        // row i. An active front hole shortens it by one. Example: Ma_JumpGap 3
                        // with no hole marks rows 0, 1 and 2; with a hole, rows 0 and 1.
                        int HoleJumpVaule = 0; //特效格有人
                        if (Sub_FrontHoleHasOut(CurBlock))
                        {
                            HoleJumpVaule = -1;
                        }
                        for (byte n = 0; n < CurBlock.soldierScript.Ma_JumpGap + HoleJumpVaule; n++)
                        {
                            oppBlocks[5 - i, n].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                        }

                        break;
                    default:
                        // Every other type hits only the front cell of the mirrored column, and
                        // only when no front hole is active.
                        if (!Sub_FrontHoleHasOut(CurBlock))
                        {
                            oppBlocks[5 - i, 0].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Returns true if any of this player's active front holes has an attack target, and marks each
    /// such target ATTACK on the way. This only happens for odd team indices. It also overwrites
    /// the skl_FrontHole field with the component read on each matching line.
    /// </summary>
    bool Sub_FrontHoleHasOut(BlockScript CurBlock)
    {
        int TeamIndex = CurBlock.soldierScript.Team_Index;
        bool FrontHoleHasOut = false;
        for (int i = 0; i < LISTNUM_X; i++)
        {
            // Battle-line child i is paired with board column i for player 1 and with column 5 - i
            // otherwise.
            int idx = fn_isPlayer1() ? i : 5 - i;
            SoldierScript front = Blocks[idx, CurBlock.Coord_Y].soldierScript;
            Transform Line = BattleLine.GetChild(i);
            if (front && front.Team_Index == TeamIndex && TeamIndex % 2 == 1 && Line && Line.childCount > 0)
            {
                Transform FrontHoleTrans = Line.GetChild(0);
                skl_FrontHole = FrontHoleTrans.GetComponent<FX_Hole>();
                // A hole counts only while its skill still has rounds left, it belongs to this
                // player and it has finished initialising.
                if (FrontHoleTrans && skl_FrontHole && skl_FrontHole.SelfSkillScript.LifeRound > 0 && skl_FrontHole.GetSetSelfPlayer == this && !skl_FrontHole.isInit) //是否有排兵
                {
                    for (int n = 0; n < skl_FrontHole.AttackHoles.Length; n++)
                    {
                        if (skl_FrontHole.AttackHoles[n])
                        {
                            FrontHoleHasOut = true;
                            skl_FrontHole.AttackHoles[n].SelfBlock.fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
                        }
                    }
                }
            }
        }
        // The result is true if at least one non-null entry was found in AttackHoles on any
        // qualifying line.
        return FrontHoleHasOut;
    }

    /// <summary>
    /// Turning on highlights only battle-line slots with no child object, i.e. no hole or unit
    /// placed there. Turning off resets only the slots that fn_isHideLineGrid approves, so other
    /// slots keep their state.
    /// </summary>
    public void fn_ShowBattleLine(bool On_Off) //前線的格子
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            Transform BattleBlock = BattleLine.GetChild(i);
            BlockScript Block = BattleBlock.GetComponent<BlockScript>();
            if (On_Off)
            {
                if (BattleBlock.childCount == 0)
                {
                    Block.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
            else
            {
                if (Block.fn_isHideLineGrid())
                {
                    Block.fn_ChangeDisplayState(BlockScript.DisplayState.NONE);
                }
            }
        }
    }

    

    public void fn_LockBarrack(int id) //InHead Gong
    {
        // Reads the barrack slot by child index, so id must be a valid child index of Barrack.
        Barrack.GetChild(id).GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
    }

    public void fn_ClearQuarters() //清除政廳
    {
        // Row 6 is the extra row past the 0–5 field; the attack display also uses it for hero
        // cells. Every one of its six columns is reset to NORMAL.
        for (int i = 0; i < 6; i++)
        {
            Blocks[i, 6].transform.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
        }
    }

    /// <summary>
    /// Refreshes selectability of every own cell from the remaining action points. While points
    /// remain, empty cells and flag, captivated or traitor soldiers are skipped and keep their
    /// current state.
    /// </summary>
    public void fn_ShowAllSoldiers()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;

                if (ActionPoints > 0)
                {
                    if (soldier && soldier.fn_NotFlag_Captivate() && soldier.fn_NotTraitor())
                    {
                        if (ActionPoints >= 2)
                        {
                            // Single soldiers (team 0) and teams still getting ready get
                            // HIGHLIGHT. Other teams get ENABLEGO.
                            if (soldier.Team_Index == 0 || soldier.Team_ReadyTime > 0)
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                            }
                            else
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.ENABLEGO);
                            }
                        }
                        else if (ActionPoints == 1 && !soldier.skl_GetUsing_XC())
                        {
                            if (soldier.Team_Index == 0 || soldier.Team_ReadyTime > 0)
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                            }
                            else
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.ENABLEGO);
                            }
                        }                        
                        else
                        {
                            Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                        }
                    }
                }
                else
                {
                    // 行動數為0時,有可能有 弓兵,接著射擊
                    if (soldier && soldier.Team_Index > 0 && soldier.soldierType == SoldierScript.SoldierType.GONG && soldier.BufferCount == 0)
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    else
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Works on the square of half-width Range around CurBlock, clipped to 0–5 on both axes. Every
    /// occupied cell in it is locked, CurBlock's own cell included. An empty cell is offered only
    /// as the next free slot behind an occupied one.
    /// </summary>
    public void fn_ShowBlocks_FarMoveSquareNull(BlockScript CurBlock, int Range)
    {
        int centerX = CurBlock.Coord_X;
        int centerY = CurBlock.Coord_Y;

        int minX = Mathf.Max(CurBlock.Coord_X - Range, 0);
        int maxX = Mathf.Min(CurBlock.Coord_X + Range, 5);

        int minY = Mathf.Max(CurBlock.Coord_Y - Range, 0);
        int maxY = Mathf.Min(CurBlock.Coord_Y + Range, 5);
        Debug.Log("Range:" + Range + "  minX:" + minX + "  maxX:" + maxX + "  minY:" + minY + "  maxY:" + maxY);

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;
                if (soldier == null)
                {
                    BlockScript BeforeBlock = j > 0 ? Blocks[i, j - 1] : null;
                    // In another column an empty cell is offered at row 0, or when the cell right
                    // before it is occupied by someone other than CurBlock.
                    if (i != CurBlock.Coord_X)
                    {
                        if(j == 0 || j > 0 && BeforeBlock.soldierScript && BeforeBlock != CurBlock) //前面有人
                        {
                            Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        }
                    }
                    else
                    {
                        // In CurBlock's own column an empty cell is offered only if some soldier
                        // between CurBlock and it has a different type. Example: CurBlock at row
                        // 1, row 2 holds another type, row 3 is empty, so row 3 is highlighted. If
                        // row 2 holds the same type as CurBlock, nothing is shown and the column
                        // scan stops.
                        if (j > 0 && BeforeBlock.soldierScript && BeforeBlock != CurBlock)
                        {
                            bool isHasTraitor = true;
                            for (int n = CurBlock.Coord_Y + 1; n < j; n++)
                            {
                                SoldierScript Midsoldier = Blocks[i, n].soldierScript;
                                if (Midsoldier.soldierType != CurBlock.soldierScript.soldierType) //奸細的idx
                                {
                                    isHasTraitor = false;
                                    break;
                                }
                            }
                            if (!isHasTraitor)
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                            }
                            else
                            {
                                // This line is inside the empty-cell branch, so the cell has no
                                // soldier here and only the break takes effect.
                                if (Blocks[i, j].soldierScript) //有士兵
                                {
                                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
                                }
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
                }
            }
        }
    }

    /// <summary>
    /// Covers columns within FarMoveRange of CurBlock over rows 0–5. In each other column, only the
    /// first empty row is highlighted; a full column gets nothing.
    /// </summary>
    public void fn_ShowBlocks_FarMoveBack(BlockScript CurBlock, int FarMoveRange)
    {
        int centerX = CurBlock.Coord_X;
        int minX = Mathf.Max(centerX - FarMoveRange, 0);
        int maxX = Mathf.Min(centerX + FarMoveRange, 5);

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = 0; j <= 5; j++)
            {
                BlockScript BeforeBlock = j > 0 ? Blocks[i, j - 1] : null;

                if (i != centerX)
                {
                    if (Blocks[i, j].soldierScript == null)
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }

                // In CurBlock's own column, rows up to and including CurBlock and occupied rows
                // are passed over, so only empty rows behind it are tested.
                if (j <= CurBlock.Coord_Y || Blocks[i, j].soldierScript)
                {
                    continue;
                }

                // An empty row right after CurBlock stops the scan. Moving back needs at least one
                // soldier of a different type in between. Example: CurBlock at row 0, row 1
                // another type, row 2 empty, so row 2 is offered.
                if (j > 0 && BeforeBlock.soldierScript && BeforeBlock != CurBlock)
                {
                    bool isHasTraitor = true;

                    for (int n = CurBlock.Coord_Y + 1; n < j; n++)
                    {
                        SoldierScript Midsoldier = Blocks[i, n].soldierScript;
                        if (Midsoldier.soldierType != CurBlock.soldierScript.soldierType) //奸細的idx
                        {
                            isHasTraitor = false;
                            break;
                        }
                    }

                    if (!isHasTraitor)
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }

            }
        }
    }

    /// <summary>
    /// Picks swap targets near CurBlock. For range 2 the shape is the Manhattan diamond. Other
    /// values use the full clipped square, e.g. range 1 gives the 3×3 block.
    /// </summary>
    public void fn_ShowBlocks_FarMove(BlockScript CurBlock, int FarMoveRange)
    {
        int centerX = CurBlock.Coord_X;
        int centerY = CurBlock.Coord_Y;

        int minX = Mathf.Max(CurBlock.Coord_X - FarMoveRange, 0);
        int maxX = Mathf.Min(CurBlock.Coord_X + FarMoveRange, 5);

        int minY = Mathf.Max(CurBlock.Coord_Y - FarMoveRange, 0);
        int maxY = Mathf.Min(CurBlock.Coord_Y + FarMoveRange, 5);
        Debug.Log("FarMoveRange:" + FarMoveRange + "  minX:"+ minX + "  maxX:" + maxX + "  minY:" + minY + "  maxY:" + maxY);
        
        for (int j = minY; j <= maxY; j++)
        {
            for (int i = minX; i <= maxX; i++)
            {
                if(FarMoveRange > 1)
                {
                    int absX = Mathf.Abs(i - centerX);
                    int absY = Mathf.Abs(j - centerY);
                    int avg = absX + absY;

                    if (FarMoveRange == 2)
                    {
                        if (avg > FarMoveRange)
                            continue;
                    }else if (FarMoveRange == 3)
                    {
                        // Range 3 keeps cells with |dx|+|dy| ≤ 3 but drops the four tips exactly 3
                        // away along an axis. Example: offset (2,1) stays and (3,0) is skipped.
                        bool over = (absX - 1 + absY - 1) > FarMoveRange;
                        bool isAx = absX == FarMoveRange || absY == FarMoveRange;

                        if (avg > FarMoveRange || over || isAx)
                            continue;
                    }
                }
                
                SoldierScript soldier = Blocks[i, j].soldierScript;
                // Only single soldiers (team 0) that are not flag, captivated or traitor are
                // eligible. Those of CurBlock's own soldier type are locked, CurBlock itself
                // included, and the rest are highlighted.
                if (soldier && soldier.Team_Index == 0 && soldier.fn_NotFlag_Captivate() && soldier.fn_NotTraitor())
                {
                    if (soldier.soldierType != CurBlock.soldierScript.soldierType)
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    else
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.LOCK);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Combines swap targets with empty landing slots in the clipped square. Occupied eligible
    /// singles of another type are highlighted. For empty cells the same behind-an-occupied-cell
    /// rule is used as in fn_ShowBlocks_FarMoveSquareNull.
    /// </summary>
    public void fn_ShowBlocks_FarMoveSquare(BlockScript CurBlock, int Range)
    {
        int centerX = CurBlock.Coord_X;
        int centerY = CurBlock.Coord_Y;

        int minX = Mathf.Max(CurBlock.Coord_X - Range, 0);
        int maxX = Mathf.Min(CurBlock.Coord_X + Range, 5);

        int minY = Mathf.Max(CurBlock.Coord_Y - Range, 0);
        int maxY = Mathf.Min(CurBlock.Coord_Y + Range, 5);

        for (int i = minX; i <= maxX; i++)
        {
            for (int j = minY; j <= maxY; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;
                if (soldier)
                {
                    if (soldier.Team_Index == 0 
                        && soldier.fn_NotFlag_Captivate() 
                        && soldier.fn_NotTraitor() 
                        && soldier.soldierType != CurBlock.soldierScript.soldierType) //關羽技
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                }
                else
                {
                    if (i != CurBlock.Coord_X)
                    {
                        // In other columns the first empty cell that does not follow an occupied
                        // one stops that column's scan, so later rows in it are not looked at.
                        if (j == 0 || j > 0 && Blocks[i, j - 1].soldierScript && Blocks[i, j - 1] != CurBlock) //前面有人
                        {
                            Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        } else
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Same own-column rule as in the other move displays: an empty cell right
                        // after CurBlock, or one reached only past soldiers of CurBlock's type,
                        // ends the column with no highlight.
                        if (j > 0 && Blocks[i, j - 1].soldierScript && Blocks[i, j - 1] != CurBlock)
                        {
                            bool isHasTraitor = true;
                            for (int n = CurBlock.Coord_Y + 1; n < j; n++)
                            {
                                SoldierScript Midsoldier = Blocks[i, n].soldierScript;
                                if (Midsoldier.soldierType != CurBlock.soldierScript.soldierType) //奸細的idx
                                {
                                    isHasTraitor = false;
                                    break;
                                }
                            }
                            if (!isHasTraitor)
                            {
                                Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                            }
                            else
                            {
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
        }
    }


    // back任意交換技
    public void fn_BackBlocksShow(BlockScript CurBlock = null)
    {
        // Highlights the first empty row of every column. If CurBlock is given, its column is
        // skipped whole because the inner loop breaks before any row is checked.
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                if(CurBlock != null && i == CurBlock.Coord_X)
                {
                    break;
                }

                if (Blocks[i, j].soldierScript == null)//任意交換
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    break;
                }
            }
        }
    }

    // 只顯示 1隊-> 選位置
    public void fn_ShowSoldiers_Single()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;
                // Only single soldiers (team 0) count. Flags, captivated units and traitors are
                // left out.
                if (soldier && soldier.Team_Index == 0 && soldier.fn_NotFlag_Captivate() && soldier.fn_NotTraitor() ) //諸葛技能
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    // 只顯示 1隊低於固定LV並且大於一定battle -> 選位置
    public void fn_ShowSingleSoldiers_ByLV()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;
                // Single soldiers are filtered only by fn_TestLimitSoldierLV. The flag and traitor
                // checks used by fn_ShowSoldiers_Single are not applied here.
                if (soldier && soldier.Team_Index == 0 && fn_TestLimitSoldierLV(soldier)) //諸葛技能
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    // 只顯示 只顯示所有有隊伍
    public void fn_ShowTeams()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                // Marks every own soldier that belongs to a team, i.e. has a team index above 0.
                if(Blocks[i, j].soldierScript && Blocks[i, j].soldierScript.Team_Index > 0) //隸屬於誰
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    // 只顯示  對手的隊員
    public void fn_ShowTeams_Opp()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = oppBlocks[i, j].soldierScript;
                // Opponent team members are shown only when skl_NotHidden holds, so hidden units
                // cannot be picked.
                if (soldier && soldier.Team_Index > 0 && soldier.skl_NotHidden()) //隸屬於誰
                {
                    oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    // 只顯示  對手的當中  空格子
    public void fn_ShowOppEmptyBlocks()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                // Marks every empty cell over the whole opponent grid.
                if (oppBlocks[i, j].soldierScript == null)
                {
                    oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }


    // 只顯示  對手的單一隊伍最前排
    public void fn_ShowBlocks_OppFirstRow()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            // Row 0 of all opponent columns is marked, whether or not it holds a soldier.
            oppBlocks[i, 0].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }


    // 只顯示  1隊-> 反骨仔
    public void fn_ShowTeams_ByLV()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = Blocks[i, j].soldierScript;
                // Own team members (index above 0) that pass fn_TestLimitSoldierLV are marked.
                if (soldier && soldier.Team_Index > 0 && fn_TestLimitSoldierLV(soldier)) //達到某等級以下
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    // 只顯示  對手的隊員
    public void fn_ShowOppTeams_ByLV()
    {
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                SoldierScript soldier = oppBlocks[i, j].soldierScript;
                // Same level filter as fn_ShowTeams_ByLV, but applied to the opponent's team
                // members.
                if (soldier && soldier.Team_Index > 0 && fn_TestLimitSoldierLV(soldier)) //達到某等級以下
                {
                    oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only for an in-bounds cell holding a single soldier (team 0). Any coordinate
    /// outside the grid gives false without touching Blocks.
    /// </summary>
    bool isSingle(int x,int y)
    {
        if (x >= 0 && x < LISTNUM_X && y >= 0 && y < LISTNUM_Y)
        {
            if (Blocks[x, y].soldierScript && Blocks[x, y].soldierScript.Team_Index == 0)
                return true;
        }
        return false;
    }

    public void fn_ShowMaAttackBlock(BlockScript DestBlock,int MaGap)
    {
        for (byte j = 0; j < LISTNUM_Y; j++)
        {
            // Marks rows of the opponent column DestBlock.Coord_X whose remainder by MaGap equals
            // DestBlock.Coord_Y. Example: MaGap 2 and Coord_Y 1 mark rows 1, 3 and 5. A Coord_Y of
            // MaGap or more matches nothing, and MaGap 0 throws DivideByZeroException.
            if (j % MaGap == DestBlock.Coord_Y)
            {                
                oppBlocks[DestBlock.Coord_X, j].fn_ChangeDisplayState(BlockScript.DisplayState.ATTACK);
            }
        }
    }

    //---------------------- Block ENDR----------------


    //------ 機動&勢力 -------------
    //初始化勢力
    private void fn_SetInitForce()
    {
        // The force size depends on the highest level of ability type 6 in the hero's ability
        // list. Level 0 means the hero has no force ability, so the UI is hidden and nothing else
        // is set.
        int lv = AVATAR.GetAbilityMaxLevel((List<object>)AVATAR.getDefinedProperty("heroAbilitiesCell"), 6);
        Debug.Log("------------------  "+AVATAR.avatarName+"  fn_SetForce  level:" + lv);
        if (lv == 0) { fn_ActiveForceUI(false); return; }
        fn_ActiveForceUI(true);
        //勢力
        Force_Max = AVATAR.GetValue_ByType_ByLevel(6, lv);
        Debug.Log("fn_SetForceMax:" + Force_Max + "  level:" + lv);
        // The slider's maximum is set before the value so that later slider updates are clamped to
        // Force_Max.
        Sld_Force.maxValue = Force_Max;
        ForceValue = 0;
        Sld_Force.value = ForceValue;
        CurForceText.text = ForceValue.ToString();
        MaxForceText.text = Force_Max.ToString();
    }

    /// <summary>
    /// 是否有勢力技能
    /// </summary>
    public void fn_ActiveForceUI(bool OnOff)
    {
        // fn_UpdateForce checks isHasForceAbility, so hiding the UI also turns off force updates.
        isHasForceAbility = OnOff;
        Sld_Force.gameObject.SetActive(OnOff);
    }

    public void fn_SetHeroForce(int value)
    {
        // Sets the value directly without a check, and unlike fn_UpdateForce it does not refresh
        // CurForceText.
        ForceValue = value;
        Sld_Force.value = ForceValue;
    }

    public void fn_UpdateForce(int value)
    {
        if (isHasForceAbility)
        {
            Debug.Log(Player.name + " fn_UpdateForce");
            // The sum goes through the slider, so it is clamped to the slider's range, and the
            // clamped value is read back as ForceValue. Example: max 10, value 8, +5 gives 10.
            Sld_Force.value = ForceValue + value;
            ForceValue = (int)Sld_Force.value;
            CurForceText.text = ForceValue.ToString();
        }
    }
    
    //設置勢力的brick
    private void fn_SetForceFill()
    {
        // Negative force is shown as an empty bar; ForceValue itself is not changed.
        Sld_Force.value = Mathf.Max(0, ForceValue);
    }

    #region 勢力
    //設置勢力
    public void fn_AddSyncHeroFc(int oID, int[] TowHeroFc)
    {
        // Stores the pair for oID until Wait_SyncHeroFc consumes it. Index 0 is this player's
        // value and index 1 the opponent's.
        WD_SyncHeroFc.Add(oID, TowHeroFc);
    }

    public IEnumerator Wait_SyncHeroFc(int oID)
    {
        // delay counts the time since the last warning. It is reset after each one, so the error
        // text is shown again about once a second while the data is missing. There is no time
        // limit.
        float delay = 0;
        while (!WD_SyncHeroFc.ContainsKey(oID)) //還沒收到資料
        {
            delay += Time.deltaTime;
            if (delay >= 1)
            {
                MainScript.fn_ShowErrorText(true, "FC", oID);
                Debug.Log("还没收到同步势力数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }

        // The error text is cleared once the entry exists, even if no warning was ever shown.
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        int myFc = WD_SyncHeroFc[oID][0];
        int oppFc = WD_SyncHeroFc[oID][1];

        //设置自己的FC并且应用
        AVATAR.fn_SetAvatarFc(myFc);
        fn_SetHeroForce(myFc); //同步之
        
        //设置对面的FC并且不应用
        oppScript.AVATAR.fn_SetAvatarFc(oppFc);
        oppScript.fn_SetHeroForce(oppFc);

        // The entry is removed after use, so the same oID can be stored again later.
        WD_SyncHeroFc.Remove(oID);
    }

    //3回合答案揭曉
    public void fn_CheckShowRedRound(int curRoundNum)
    {
        // This fires on every call once the round reaches RedRound, not just the first time.
        if (curRoundNum >= MainScript.RedRound)
        {
            if (fn_isPlayer1())
            {
                TalkScript.fn_ShowTalk_Me(0);
            }
            else
            {
                TalkScript.fn_ShowTalk_Opp(0);
            }
            MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
            fn_DamageHeroShow();
        }
    }
    #endregion

    #region HP 同步
    public void fn_AddSyncHeroHp(int oID, int[] TowHeroHp)
    {
        UnityEngine.Debug.Log("fn_AddSyncHeroHp  oID：" + oID);
        // If the oID is already present, the later HP pair is dropped and the first one is kept.
        if (!WD_SyncHeroHp.ContainsKey(oID)) {
            WD_SyncHeroHp.Add(oID, TowHeroHp);
        }        
    }


    public IEnumerator Wait_SyncHeroHp(int oID)
    {
        float delay = 0;
        while (!WD_SyncHeroHp.ContainsKey(oID)) //還沒收到資料
        {
            delay += Time.deltaTime;
            if (delay >= 1)
            {
                MainScript.fn_ShowErrorText(true, "HP", oID);
                Debug.Log("还没收到同步血量数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        int myHp = WD_SyncHeroHp[oID][0];
        int oppHp = WD_SyncHeroHp[oID][1];
        Debug.Log("准备设置同步HP  myHp:" + myHp + "  oppHp:" + oppHp + "  HitPoint:"+HitPoint);

        //设置自己的HP并且应用
        AVATAR.fn_SetAvatarHp(myHp);
        // Only a changed value goes through fn_UpdatePlayerHP with the difference. Example:
        // HitPoint 20 and myHp 15 pass -5. fn_SetHeroHP then writes the exact value only if
        // HitPoint is still above 0 after that call.
        if (myHp != HitPoint)
        {
            fn_UpdatePlayerHP(myHp - HitPoint);
            if (HitPoint > 0)
            {
                
                fn_SetHeroHP(myHp);
            }
        }


        //设置对面的HP并且不应用
        oppScript.AVATAR.fn_SetAvatarHp(oppHp);
        // The opponent side gets the same difference update, applied through oppScript.
        if (oppHp != oppScript.HitPoint)
        {
            oppScript.fn_UpdatePlayerHP(oppHp - oppScript.HitPoint);
            if (oppScript.HitPoint > 0) {
                oppScript.fn_SetHeroHP(oppHp);
            }
        }
        WD_SyncHeroHp.Remove(oID);
    }
    #endregion

    #region AP机动同步

    public void fn_AddSyncHeroAp(int oID, int myAp)
    {
        // Uses indexer assignment, so a repeated oID overwrites the earlier value instead of
        // throwing.
        WD_SyncHeroAp[oID] = myAp;
    }

    public IEnumerator Wait_SyncHeroAp(int oID)
    {
        Debug.Log(AVATAR.avatarName + "  开始等待机动同步  - oID:" + oID);
        float delay = 0;
        while (!WD_SyncHeroAp.ContainsKey(oID)) //還沒收到資料
        {
            delay += Time.deltaTime;
            if (delay >= 1)
            {
                MainScript.fn_ShowErrorText(true, "AP", oID);
                Debug.Log(AVATAR.avatarName + "  还没收到同步机动数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        // The AP entry is not removed here. It stays until Wait_RemoveSyncHeroAp or fn_ClearWD_AP
        // removes it.
        int myAp = WD_SyncHeroAp[oID];
         
        Debug.Log(AVATAR.avatarName + "  AP:" + myAp + "  ActionPoints:" + ActionPoints);

        // Nothing happens if the value already matches. An oID of -1 sets the avatar and hero AP
        // but skips the fn_UpdateAction difference. Example: ActionPoints 2 and myAp 1 pass -1 for
        // any other oID.
        if (myAp != ActionPoints)
        {
            AVATAR.fn_SetAvatarAp(myAp);
            if (oID != -1)
                fn_UpdateAction(myAp - ActionPoints);
            fn_SetHeroAp(myAp);
        }
    }

    /// <summary>
    /// Waits with no warning and no time limit until the oID appears, then removes it. It can run
    /// alongside Wait_SyncHeroAp for the same oID.
    /// </summary>
    public IEnumerator Wait_RemoveSyncHeroAp(int oID)
    {
        while (!WD_SyncHeroAp.ContainsKey(oID)) //還沒收到資料
        {            
            yield return null;
        }
        Debug.Log(AVATAR.avatarName + "  移除AP oID:" + oID);
        WD_SyncHeroAp.Remove(oID);
    }

    public void fn_ClearWD_AP()
    {
        WD_SyncHeroAp.Clear();
    }

    #endregion

    #region 气力同步
    
    //設置氣力
    public void fn_AddSyncHeroPw(int oID, int[] TowHeroPw)
    {
        // Stores the power pair until Wait_SyncHeroPw consumes it. Index 0 is this player's value
        // and index 1 the opponent's.
        WD_SyncHeroPw.Add(oID, TowHeroPw);
    }

    public IEnumerator Wait_SyncHeroPw(int oID)
    {
        float delay = 0;
        while (!WD_SyncHeroPw.ContainsKey(oID)) //還沒收到資料
        {
            delay += Time.deltaTime;
            if (delay >= 1)
            {
                MainScript.fn_ShowErrorText(true, "PW", oID);
                Debug.Log("还没收到同步气力数据 - oID: " + oID);
                delay = 0;
            }
            yield return null;
        }

        MainScript.fn_ShowErrorText(false, string.Empty,0);
        int myPw = WD_SyncHeroPw[oID][0];
        int oppPw = WD_SyncHeroPw[oID][1];

        //设置自己的气力并且应用
        AVATAR.fn_SetAvatarPw(myPw);
        fn_SetHeroPower(myPw); //同步之

        //设置对面的气力并且不应用
        oppScript.AVATAR.fn_SetAvatarPw(oppPw);
        oppScript.fn_SetHeroPower(oppPw);

        WD_SyncHeroPw.Remove(oID);
    }

    //设置气力
    public void fn_SetHeroPower(int value)
    {
        // The value is written as given, without the SkillPower_Max clamp used in fn_UpdatePower.
        SkillPower = value;
        Text_PowerCur.text = SkillPower.ToString();
        fn_SetPowerFill();

        // Skill buttons are rechecked only for the side whose avatar reports isPlayer.
        if (AVATAR.isPlayer())
        {
            fn_CheckSkillButtonable();
        }
    }

    //更新气力
    //StartPos 起始位置
    //EndPos 结束位置
    public void fn_UpdatePower(string Methods,int value, bool useFly = false, Vector2 StartPos = new Vector2(), Vector2 EndPos = new Vector2())
    {
        // Nothing happens outside skill-power mode. Without useFly, SkillPower is not changed, but
        // the gain text is still shown and the RenTu effect may still run.
        if (isSkillPowerMode)
        {
            //飘动物件
            if (useFly)
            {
                SkillPower += value;
                // Power is capped at SkillPower_Max before the text and fill are refreshed, and
                // the fly effect starts after that.
                if (SkillPower > SkillPower_Max)
                {
                    SkillPower = SkillPower_Max;
                }
                Text_PowerCur.text = SkillPower.ToString();
                fn_SetPowerFill();
                StartCoroutine(FX_PointFly(StartPos, EndPos, "Battle"));
            }
            fn_AddShowDnyInfo(Methods + "+" + value);

            //钏技效果
            if (UsingRenTu && LastPower != RenTu_Pow)
            {
                Debug.Log("RenTu_Pow:" + RenTu_Pow + "  value:" + value+"  LastPower:"+ LastPower);
                skl_RenTuPowerAdd(value);
            }
        }
    }

    #endregion

    #region 显示叶子
    //增加HP
    public void fn_AddHP_DnyShow(int value)
    {
        // Values queue up in order. A draining coroutine is started only if none is running, so
        // several quick calls share one loop.
        HPArray.Add(value);
        if (!isHPShowLoop)
        {
            StartCoroutine(fn_StartHP_LoopShow());
        }
    }

    IEnumerator fn_StartHP_LoopShow()
    {
        isHPShowLoop = true;
        while (HPArray.Count > 0)
        {
            // Values added while the loop waits are picked up by the same loop. isHPShowLoop is
            // cleared only once the queue is empty.
            bool isPlayer1 = fn_isPlayer1();
            // The number starts half the parent's height above the HP text for player 1 and below
            // it otherwise, and its direction argument flips sign the same way.
            float SizeY = Text_HitPoint.transform.parent.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
            TextNumScript.fn_NumTextShow(Text_HitPoint.transform.position, new Vector2(0, isPlayer1 ? SizeY : -SizeY), Text2DMove.NumberColor.Red_Normal, HPArray[0], isPlayer1 ? 1 : -1,1.5f);
            HPArray.RemoveAt(0);
            // Numbers are spaced 0.3 seconds apart so each one is shown on its own.
            yield return new WaitForSeconds(0.3f);
        }
        isHPShowLoop = false;
    }
    #endregion

    #region 重要玩家讯息
    //設置體力
    public void fn_SetHeroHP(int value)
    {
        HitPoint = value;
        Text_HitPoint.text = HitPoint.ToString();
        // The HP text is turned on when first set, so it may be hidden until HP is known.
        if (!Text_HitPoint.enabled)
        {
            Text_HitPoint.enabled = true;
        }
        
    }

    //設置體力上限
    public void fn_SetHeroHpMax(int value)
    {
        // Only stores the cap. Neither the HP text nor HitPoint is changed.
        HitPoints_Max = value;
    }
    #endregion
}
