/*
 * Damages an opponent soldier by pairing it with an adjacent one. The reset highlights every
 * opponent soldier with Team_Index 0 that has a soldier directly left, right, above or below it.
 * Picking one of them highlights its occupied neighbours. Dropping on a different highlighted
 * block sends both soldier ids. The server returns the new HP, which fn_SkillOut applies before
 * checking whether the soldier is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HeroClass
{
    public class J_GuoKai : Skill_Base
    {
        //模式重设
        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();
            playerScript.fn_ClearBlocksShow(0);
            fn_ShowConjointSoldiers_Opp();

            isPick1DownSuccess = false;
            BackupPickTrans = null;
        }
        /// <summary>
        /// The grid is scanned row by row. An opponent soldier with Team_Index 0 is highlighted as
        /// soon as one orthogonal neighbour holds any soldier. The neighbour's team is not checked.
        /// </summary>
        void fn_ShowConjointSoldiers_Opp()
        {
            for (int j = 0; j < LISTNUM_Y; j++)
            {
                for (int i = 0; i < LISTNUM_X; i++)
                {
                    SoldierScript CurSoldierScript = oppBlocks[i, j].soldierScript;
                    SoldierScript FindConjointScript = null;
                    if ((CurSoldierScript) && (CurSoldierScript.Team_Index == 0))
                    {
                        if (i - 1 >= 0)
                        {
                            FindConjointScript = oppBlocks[i - 1, j].soldierScript;
                            if (FindConjointScript)
                            {
                                oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                // The continue stops further neighbour checks once the cell is
                                // highlighted.
                                continue;
                            }
                        }
                        // The upper bound is fixed at 5, which matches a grid six cells wide and
                        // six tall.
                        if (i + 1 <= 5)
                        {
                            FindConjointScript = oppBlocks[i + 1, j].soldierScript;
                            if (FindConjointScript)
                            {
                                oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                continue;
                            }
                        }
                        if (j - 1 >= 0)
                        {
                            FindConjointScript = oppBlocks[i, j - 1].soldierScript;
                            if (FindConjointScript)
                            {
                                oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                                continue;
                            }
                        }
                        if (j + 1 <= 5)
                        {
                            FindConjointScript = oppBlocks[i, j + 1].soldierScript;
                            if (FindConjointScript)
                            {
                                oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This highlights each occupied orthogonal neighbour of the first picked block, whatever
        /// its team.
        /// </summary>
        void fn_ShowNearSoldier()
        {
            SoldierScript FindConjointScript = null;
            int Skill2i = PickBlock1_Script.Coord_X;
            int Skill2j = PickBlock1_Script.Coord_Y;//Block地点限制
            if (Skill2i - 1 >= 0)
            {
                FindConjointScript = oppBlocks[Skill2i - 1, Skill2j].soldierScript;
                if (FindConjointScript)
                {
                    oppBlocks[Skill2i - 1, Skill2j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
            if (Skill2i + 1 <= 5)
            {
                FindConjointScript = oppBlocks[Skill2i + 1, Skill2j].soldierScript;
                if (FindConjointScript)
                {
                    oppBlocks[Skill2i + 1, Skill2j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }

            if (Skill2j - 1 >= 0)
            {
                FindConjointScript = oppBlocks[Skill2i, Skill2j - 1].soldierScript;
                if (FindConjointScript)
                {
                    oppBlocks[Skill2i, Skill2j - 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
            if (Skill2j + 1 <= 5)
            {
                FindConjointScript = oppBlocks[Skill2i, Skill2j + 1].soldierScript;
                if (FindConjointScript)
                {
                    oppBlocks[Skill2i, Skill2j + 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }
        public override void fn_SkillMode_PickDown()
        {
            if (playerScript.fn_IsBlockPickable( PickBlock1_Script, true ) )
            {
                isPick1DownSuccess = true;
                // Earlier highlights are cleared first, so only the picked block and its
                // neighbours remain marked.
                playerScript.fn_ClearBlocksShow(2);
                fn_ShowNearSoldier();
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
            }
        }
        public override void fn_SkillMode_Drag()
        {
            if (Skill_Base.Pick_2 != BackupPickTrans) {
                // A frame is shown only after a successful pick-down, over a highlighted or
                // selected block that is not the first pick.
                if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Skill_Base.Pick_1 != Skill_Base.Pick_2 ) {
                    playerScript.fn_SetPickFrameShow (2, PickBlock2_Script);
				}
                else
                {
                    playerScript.fn_SetPickFrameShow(0, null); 
                }
            }
            BackupPickTrans = Skill_Base.Pick_2;

        }

        public override void fn_isSkillUseable()
        {
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Skill_Base.Pick_1 != Skill_Base.Pick_2)
          {
                SEND_SERVER();
            }
            else fn_SkillMode_Reset();

        }
        public override void SetParament_Server()
        {
            // Para1 is the first picked soldier's id and Para2 is the second's.
            Para1 = PickBlock1_Script.soldierScript.sID;//服务器参数
            Para2 = PickBlock2_Script.soldierScript.sID;
        }
        public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary< int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
		{
            //播放音效动画
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
            // The first hpList entry is a dictionary with "id" and "hp" keys describing the
            // damaged soldier.
            Dictionary<string, object> soldierInfo = (Dictionary<string, object>)hpList[0];
            int sID = (int)soldierInfo["id"];
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript destSoldier = playerScript.oppScript.SoldiersSets[sID];
                int hp = (int)soldierInfo["hp"];
                // The shown change is the new HP minus the current HP, so going from 10 to 6
                // passes -4 before the HP is set.
                destSoldier.fn_UpdateHP(hp - destSoldier.HitPoint, string.Empty);
                destSoldier.fn_SetHP(hp);
                playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);//Skill_Weaken
                StartCoroutine(destSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
                // The short wait lets the shockwave start before any destruction check.
                yield return new WaitForSeconds(0.3f);
                destSoldier.fn_CheckDestroy(false,  SoldierScript.PowerAddTo.Self);
                // This coroutine is started but not awaited, so fn_SkillOut finishes without
                // waiting for it.
                StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID)); 

            }
            yield return null;
		}
    }
}
