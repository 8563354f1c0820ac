/*
 * Implements a click skill that seals the opponent's skill bar for a number of rounds. fn_SkillOut
 * stores the seal round count on the opponent and waits for the lock display to finish. isActive
 * stays false until that display ends, so the button is off in the meantime. fn_SkillOut_More
 * clears the seal and plays the unlock when skillID is 2, and fn_SetRelogin restores both the seal
 * and the lock display.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_WangLi : Skill_Base
    {
        #region ClientSprite
        bool isActive = true;

        public H_WangLi()
        { }

        public override void fn_SkillMode_Reset()
        {
            // Reset only clears the barrack block display, because the skill has no target to
            // pick.
            playerScript.fn_ClearBarrackBlockShow();            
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
        /// 王离技能，锁定副将栏
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

            // The button stays disabled until IE_ShowLock completes, because that coroutine is
            // awaited before isActive is set back.
            isActive = false;

            int SealRound = (int)idList[0];
            // The seal count is stored before the lock animation starts.
            playerScript.oppScript.fn_SetSkillSealRound(SealRound);
            yield return StartCoroutine(playerScript.oppScript.IE_ShowLock());

            isActive = true;
        }

        public override IEnumerator fn_SkillOut_More(int oID
                                                    , int skillID
                                                    , List<object> soldiersList
                                                    , List<object> hpList
                                                    , List<object> idList)
        {
            if (skillID == 2)
            {
                playerScript.oppScript.fn_SetSkillSealRound(0);
                yield return StartCoroutine(playerScript.oppScript.IE_CancelLock());
            }
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            int sealRound = (int)idList[0];

            Debug.Log("王离重载：  " + "SealRound:" + sealRound + "  playerScript:" + playerScript);
            Debug.Log("  playerScript.oppScript:" + playerScript.oppScript);

            playerScript.oppScript.fn_SetSkillSealRound(sealRound);

            // A positive count shows the lock and zero or less cancels it; both coroutines are
            // started without being awaited.
            if (sealRound > 0)
            {
                StartCoroutine(playerScript.oppScript.IE_ShowLock());
            }
            else
            {
                StartCoroutine(playerScript.oppScript.IE_CancelLock());
            }
        }
        #endregion
    }
}
