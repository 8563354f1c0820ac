/*
 * Implements a click skill that applies skl_MeiHuo, tagged with IconID 19, to the opponent
 * soldiers named by the server. fn_SkillOut applies a value of 1 to each listed soldier still in
 * the opponent's SoldiersSets and keeps isActive false for one frame. fn_SkillOut_More with
 * skillID 2 cancels the effect on the listed soldiers and then starts the opponent's
 * Wait_FroutOrder_AverageHP. fn_SetRelogin reapplies the effect using the saved values.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_XiShi : Skill_Base
    {
        /// <summary>
        /// The same constant is used both to apply and to cancel the effect; H_XiaJi uses the same
        /// value.
        /// </summary>
        const int IconID = 19;
        #region ClientSprite
        bool isActive = true;

        public H_XiShi()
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
        /// 西施技能参数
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

            // Every element of idList is read as a soldier ID, and IDs not found are skipped
            // silently.
            foreach (int sID in idList)
            {
                if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                {
                    SoldierScript oppSoldier
                        = playerScript.oppScript.SoldiersSets[sID];

                    // The value here is always 1, while the relogin path uses the saved value.
                    oppSoldier.skl_MeiHuo(IconID, 1);
                }
            }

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
                foreach (int sID in idList)
                {
                    if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                    {
                        SoldierScript oppSoldier
                            = playerScript.oppScript.SoldiersSets[sID];

                        oppSoldier.fn_MeiHuoCancel(IconID);
                    }
                }

                // Started only after the loop, so it runs after every cancel; it is not awaited.
                StartCoroutine
                (playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
            }
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            foreach (Vector2 Item in buffList)
            {
                // x is used as the SoldiersSets key, even though it is stored in skillID, and y is
                // used as the effect value; both are rounded to int.
                int skillID = Mathf.RoundToInt(Item.x);
                int skillValue = Mathf.RoundToInt(Item.y);

                if (playerScript.oppScript.SoldiersSets.ContainsKey(skillID))
                {
                    SoldierScript oppSoldier
                        = playerScript.oppScript.SoldiersSets[skillID];

                    oppSoldier.skl_MeiHuo(IconID, skillValue);
                }
            }
        }
        #endregion
    }
}
