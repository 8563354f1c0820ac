/*
 * Implements a drag-targeted skill that places a flag soldier on an opponent block, or refreshes
 * one that is already there, with an HP count. In skill mode, reset highlights opponent blocks
 * that are empty or hold a flag and have no Hole. Drag tracks the second pick and shows a pick
 * frame only when that pick qualifies, and release either sends the request or hides the frame.
 * fn_SkillOut reads the reply from idList and either clones a new flag or adjusts an existing
 * flag's HP. fn_SkillOut_More removes listed flags, and fn_SetRelogin rebuilds flags from saved
 * data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace HeroClass {
    public class H_ChenZhen : Skill_Base {
        public H_ChenZhen()
        { }

        public override void fn_SkillMode_Reset()
        {
            // Clears earlier display state first, so only the blocks chosen below are left
            // highlighted.
            playerScript.fn_ClearAllShow();
            fn_ShowOppEmptyBlocks_Flag();
            // Forgetting the last pick makes the next drag treat Pick_2 as new, so the frame is
            // refreshed even over the same block.
            BackupPickTrans = null;
        }

        void fn_ShowOppEmptyBlocks_Flag()
        {
            for (byte x = 0; x < LISTNUM_X; x++)
            {
                for (byte y = 0; y < LISTNUM_Y; y++)
                {
                    SoldierScript script = oppBlocks[x, y].soldierScript;
                    // A block qualifies when it has no soldier or holds a flag; a soldier of any
                    // other type excludes it.
                    if (script == null || script.soldierType == SoldierScript.SoldierType.FLAG)
                    {
                        // Blocks that have a Hole are skipped even when they are empty.
                        if (oppBlocks[x, y].Hole == null)
                        {
                            oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        }
                    }
                }
            }
        }

        public override void fn_SkillMode_Drag()
        {
            // The frame is redrawn only when the hovered transform changes, so hovering over one
            // block does no repeated work.
            if (Pick_2 != BackupPickTrans)
            {
                if (fn_isPicking2HighOrSelect())
                {
                    playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                }
                else
                {
                    playerScript.fn_SetPickFrameShow(0, null);
                }
            }

            BackupPickTrans = Pick_2;
        }

        public override void fn_isSkillUseable()
        {
            // Release repeats the drag test; a failed test only hides the frame and leaves the
            // highlights in place.
            if (fn_isPicking2HighOrSelect())
            {
                SEND_SERVER();
            }
            else
            {
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }

        public override void SetParament_Server()
        {
            // Packs the picked block's X and Y into a single position ID through GetID and keeps
            // it in Para1.
            Para1 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
        }

        public override IEnumerator fn_SkillOut(int oID
                                               , int skillID
                                               , List<object> soldiersList
                                               , List<object> hpList
                                               , List<object> idList
                                               , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_PutDown);

            // idList is read as three ints: a mode flag, a position ID into the opponent's
            // slfBlocks, and a round count that becomes the flag's HP.
            int New_Reset = (int)idList[0];
            int posID = (int)idList[1];
            int RoundNum = (int)idList[2];

            BlockScript PickBlock = playerScript.oppScript.slfBlocks[posID];
            // A missing block ends the coroutine with no change.
            if (PickBlock == null)
            {
                yield break;
            }


            // Mode 1 clones a new flag under the block with HP set to RoundNum; any other value
            // updates an existing flag instead.
            if (New_Reset == 1)
            {
                Transform NewFlag = playerScript.fn_CloneNewSoldier(playerScript.MainScript.Flag,
                                                                    PickBlock.transform,
                                                                    0);

                SoldierScript FlagScript = NewFlag.GetComponent<SoldierScript>();
                FlagScript.fn_SetHP(RoundNum);
                FlagScript.fn_SetSoldierText(true, "HP");

                PickBlock.soldierScript = FlagScript;
            }
            else
            {
                SoldierScript PickSoldier = PickBlock.soldierScript;
                if (PickSoldier && PickSoldier.soldierType == SoldierScript.SoldierType.FLAG)
                {
                    // The change passed is RoundNum minus the current HitPoint; with HitPoint 2
                    // and RoundNum 5 the change is 3.
                    PickSoldier.fn_UpdateHP((RoundNum - PickSoldier.HitPoint), string.Empty);
                }
            }

            yield return null;
        }

        public override IEnumerator fn_SkillOut_More(int oID
                                                    , int skillID
                                                    , List<object> soldiersList
                                                    , List<object> hpList
                                                    , List<object> idList)
        {
            // Only skillID 2 does work here. Flags at the listed positions are destroyed, non-flag
            // soldiers are left alone, and then the opponent's Wait_FroutOrder_AverageHP starts
            // for oID.
            if (skillID == 2)
            {
                foreach (int posID in idList)
                {
                    SoldierScript CurSoldier = playerScript.oppScript.slfBlocks[posID].soldierScript;
                    if (CurSoldier && !CurSoldier.fn_NotFlag())
                    {
                        // DestroyImmediate removes the flag object at once rather than at the end
                        // of the frame.
                        GameObject.DestroyImmediate(CurSoldier.gameObject);
                    }
                }
                StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
            }
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            // Each entry is a Vector2 whose x is a position ID and whose y is a round count, both
            // rounded to int; each entry clones a flag the same way as mode 1 of fn_SkillOut.
            foreach (Vector2 sigData in buffList)
            {
                int posID = Mathf.RoundToInt(sigData.x);
                int RoundNum = Mathf.RoundToInt(sigData.y);

                BlockScript PickBlock = playerScript.oppScript.slfBlocks[posID];
                Transform NewFlag = playerScript.fn_CloneNewSoldier(playerScript.MainScript.Flag,
                                                                    PickBlock.transform,
                                                                    0);

                SoldierScript FlagScript = NewFlag.GetComponent<SoldierScript>();
                FlagScript.fn_SetHP(RoundNum);
                FlagScript.fn_SetSoldierText(true, "HP");
                PickBlock.soldierScript = FlagScript;
            }
        }

    }
}//Class_End
