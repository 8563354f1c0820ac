/*
 * Implements a skill that pushes the opponent's hero one way or the other. Reset highlights the
 * opponent hero's blocks, and pressing on that hero marks it selected and shows the blocks beside
 * it. Drag frames a qualifying block, and release sends the request only if the press was on the
 * opponent hero and the drop is a qualifying Quarters block. Para1 holds only a sign, chosen by
 * which side of the hero the drop lies on, and the direction in the reply drives the opponent's
 * fn_MoveHero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_WangJian : Skill_Base
    {
        #region ClientSprite
        public H_WangJian()
        { }

        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();
            playerScript.oppScript.fn_SetHeroBlockColor(BlockScript.DisplayState.HIGHLIGHT);
        }

        bool fn_TestPick1IsOppHero()
        {
            // Same shape as the own-hero test in other skills, but it checks the opponent's name
            // and the opponent's hero range.
            return Pick_1.CompareTag("Quarters")
                && Pick_1.parent.name.Equals(playerScript.oppScript.name)
                && playerScript.oppScript.fn_isInHeroRange((int)PickBlock1_Script.Coord_X);
        }

        /// <summary>
        /// 王翦技能模式下拖拽显示相关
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

        public override void fn_SkillMode_PickDown()
        {
            if (fn_TestPick1IsOppHero())
            {
                playerScript.oppScript.fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
                playerScript.oppScript.fn_ShowQuartersSide();
            }
        }

        public override void fn_isSkillUseable()
        {
            // All three checks must pass, otherwise the whole mode is reset.
            if (fn_TestPick1IsOppHero() && fn_isPicking2High() && Pick_2.CompareTag("Quarters"))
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
            // A drop to the right of the opponent hero gives -1, and anything else, including the
            // same x, gives 1; the distance itself is discarded.
            int positive = Pick_2.position.x > playerScript.oppScript.HeroTrans.position.x ? -1 : 1;
            Para1 = positive;
        }

        /// <summary>
        /// 王翦技能参数
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_WoodShaky);

            // The direction is idList[0], and the coroutine waits until the opponent hero has
            // finished moving.
            yield return StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, (int)idList[0], true));
        }
        
        #endregion       
    }
}
