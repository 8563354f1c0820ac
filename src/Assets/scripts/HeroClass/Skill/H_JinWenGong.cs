/*
 * Implements a skill that moves the player's own hero sideways when the player drags from the hero
 * to a highlighted block. Reset highlights the hero's blocks when fn_HeroNotBind allows it.
 * Pressing on the hero marks it selected and lights nearby blocks in row 6, and drag shows a frame
 * over a qualifying block. Release sends the request only if the press was on the hero and the
 * drop is on a qualifying Quarters block. The direction in the reply is then passed to
 * fn_MoveHero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace HeroClass
{
    public class H_JinWenGong : Skill_Base
    {
        public H_JinWenGong() { }
        
        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();

            if (playerScript.fn_HeroNotBind())
            {
                playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
            }

        }

        bool fn_TestPick1IsHero()
        {
            // The press counts as being on the hero when the transform is tagged Quarters, its
            // parent has this player's name, and the block's X coordinate is inside the hero's
            // range.
            return Pick_1.CompareTag("Quarters") && Pick_1.parent.name.Equals(playerScript.name)
                && playerScript.fn_isInHeroRange((int)PickBlock1_Script.Coord_X);
        }

        void fn_Show3Side()
        {
            // Checks the first six columns of row 6 and lights those whose distance from the hero
            // is strictly between 1 and 4 units; blocks at 1 unit or less, or at 4 or more, stay
            // dark.
            for (int i = 0; i < 6; i++)
            {
                Transform CurSoldier = playerScript.Blocks[i, 6].transform;

                float Distance = Vector3.Distance(CurSoldier.position, playerScript.HeroTrans.position);
                if (Distance > 1.0f && Distance < 4.0f)
                {
                    CurSoldier.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
            }
        }

        public override void fn_SkillMode_PickDown()
        {
            // Both the hero test and the bind check must pass, otherwise the press changes
            // nothing.
            if (fn_TestPick1IsHero() && playerScript.fn_HeroNotBind())
            {
                playerScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
                fn_Show3Side();
            }

        }

        /// <summary>
        /// 金文公技能模式下拖拽显示相关
        /// </summary>
        public override void fn_SkillMode_Drag()
        {
            if (Pick_2 != BackupPickTrans)
            {
                if (fn_isPicking2High())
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

        /// <summary>
        /// 金文公技能模式下结束拖拽对应的规则
        /// </summary>
        public override void fn_isSkillUseable()
        {
            if (fn_TestPick1IsHero() && fn_isPicking2High() && Pick_2.CompareTag("Quarters"))
            {
                SEND_SERVER();
            }
            else
            {
                // A failed release resets the whole mode rather than only hiding the frame.
                fn_SkillMode_Reset();
            }
        }

        public override void SetParament_Server()
        {
            // Para1 is the horizontal offset from the hero to the drop block, truncated toward
            // zero by the cast: 2.7 gives 2 and -2.7 gives -2.
            Para1 = (int)(Pick_2.position.x - playerScript.HeroTrans.position.x);
        }

        public override IEnumerator fn_SkillOut(int oID
                                               , int skillID
                                               , List<object> soldiersList
                                               , List<object> hpList
                                               , List<object> idList
                                               , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            // idList[0] is the move direction, and the coroutine waits until the hero move
            // finishes.
            int MoveDir = (int)idList[0];

            yield return StartCoroutine(playerScript.fn_MoveHero(oID, MoveDir, true));
        }
    }
}//Class_End
