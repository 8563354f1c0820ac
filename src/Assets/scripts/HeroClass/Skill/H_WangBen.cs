/*
 * Implements a click skill that binds the opponent's hero for a number of rounds. The button is
 * enabled through isActive, which fn_SkillOut sets to false while it applies the bind and back to
 * true one frame later. fn_SkillOut_More lifts the bind when skillID is 2, and fn_SetRelogin
 * restores the bind state from saved data.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_WangBen : Skill_Base
    {
        #region ClientSprite
        /// <summary>
        /// Button availability flag, set to false while fn_SkillOut is running.
        /// </summary>
        bool isActive = true;

        public H_WangBen()
        { }

        public override bool fn_isButtonabel_Special()
        {
            return isActive;
        }

        public override void fn_UseClickSkill()
        {
            // Clicking sends the request at once, with no target to choose.
            SEND_SERVER();
        }
        #endregion

        #region ServerSprite
        /// <summary>
        /// 王贲技能，绑定敌方主角（必须）
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

            isActive = false;

            int BindRoundNum = (int)idList[0];
            // The round count from idList[0] is passed straight to the opponent's fn_SetBindHero.
            playerScript.oppScript.fn_SetBindHero(BindRoundNum);

            yield return null;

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
                playerScript.oppScript.fn_SetBindHero(0);
            }
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            int Round = (int)idList[0];
            // A positive round count restores the bind with that count; zero or a negative value
            // passes 0.
            if (Round > 0)
            {
                playerScript.oppScript.fn_SetBindHero(Round);
            }
            else
            {
                playerScript.oppScript.fn_SetBindHero(0);
            }
        }
        #endregion
    }
}
