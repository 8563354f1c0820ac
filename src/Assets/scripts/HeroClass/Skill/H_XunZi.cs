/*
 * Implements a click skill that moves both heroes at once. The reply holds two directions,
 * idList[1] for Player1 and idList[0] for the other side, and this client picks its own by
 * comparing its name with "Player1". Both moves start together, and the coroutine waits on the one
 * with the larger absolute direction. isActive stays false until that move ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_XunZi : Skill_Base
    {
        #region ClientSprite
        bool isActive = true;

        public H_XunZi()
        { }
        
        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();
        }

        public override bool fn_isButtonabel_Special()
        {
            return isActive;
        }

        public override void fn_UseClickSkill()
        {
            SEND_SERVER();
        }

        #endregion

        #region ServerSprite
        /// <summary>
        /// 荀子技能参数
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            isActive = false;

            int MoveDir1 = (int)idList[1];
            int MoveDir2 = (int)idList[0];
            bool isPlayer1 = playerScript.name.Equals("Player1");

            // Player1 takes idList[1] as its own direction, and any other name takes idList[0].
            int SelfDir = isPlayer1 ? MoveDir1 : MoveDir2;
            int OppDir  = isPlayer1 ? MoveDir2 : MoveDir1;

            // The move with the larger magnitude is awaited while the other runs alongside; for
            // example, self 3 and opponent -1 waits on self. A tie waits on the opponent's move.
            if (Mathf.Abs(SelfDir) > Mathf.Abs(OppDir))
            {
                StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, OppDir, true));
                yield return StartCoroutine(playerScript.fn_MoveHero(oID, SelfDir, true));
            }
            else
            {
                StartCoroutine(playerScript.fn_MoveHero(oID, SelfDir, true));
                yield return StartCoroutine(playerScript.oppScript.fn_MoveHero(oID, OppDir, true));
            }

            isActive = true;
        }
        #endregion
    }
}
