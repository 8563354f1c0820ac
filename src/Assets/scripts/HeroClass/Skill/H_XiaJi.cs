/*
 * Implements a drag-targeted skill that applies skl_MeiHuo to one opponent soldier. Reset clears
 * the display and shows the opponent's soldiers through fn_ShowSoldiers_Single. Drag frames and
 * marks the hovered block when it qualifies and otherwise resets, and release sends the soldier's
 * sID or resets. fn_SkillOut applies the effect with the amount taken from the reply.
 * fn_SkillOut_More and fn_SetRelogin cancel or restore the effect the same way as H_XiShi.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_XiaJi : Skill_Base
    {
        /// <summary>
        /// Same icon ID as H_XiShi, so both skills pass the same value to skl_MeiHuo and
        /// fn_MeiHuoCancel.
        /// </summary>
        const int IconID = 19;
        #region ClientSprite
        public H_XiaJi()
        { }

        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();
            playerScript.oppScript.fn_ShowSoldiers_Single();

            // Clearing the stored pick makes the next drag refresh the display even over the same
            // block.
            BackupPickTrans = null;
        }

        /// <summary>
        /// 夏姬技能模式下拖拽显示相关
        /// </summary>
        public override void fn_SkillMode_Drag()
        {
            if (Pick_2 != BackupPickTrans)
            {
                if (fn_isPicking2HighOrSelect())
                {
                    playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                    // The block itself is also switched to SELFSELECT, on top of the pick frame.
                    PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                }
                else
                {
                    // A non-qualifying hover hides the frame and then runs the full reset.
                    playerScript.fn_SetPickFrameShow(0, null);
                    fn_SkillMode_Reset();
                }
            }

            BackupPickTrans = Pick_2;
        }

        /// <summary>
        /// 夏姬技能模式下结束拖拽对应的规则
        /// </summary>
        public override void fn_isSkillUseable()
        {
            if (fn_isPicking2HighOrSelect())
            {
                SEND_SERVER();
            }
            else
            {
                // Hides the frame before resetting, the same order the drag path uses.
                playerScript.fn_SetPickFrameShow(0, null);
                fn_SkillMode_Reset();
            }
        }

        public override void SetParament_Server()
        {
            // Para1 is the hovered soldier's sID, which is the same key fn_SkillOut later looks up
            // in the opponent's SoldiersSets.
            Para1 = PickBlock2_Script.soldierScript.sID;
        }
        #endregion
        #region ServerSprite
        /// <summary>
        /// 夏姬技能参数
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

            // idList carries the soldier ID and then the effect amount; a soldier that is no
            // longer in SoldiersSets is ignored.
            int sID = (int)idList[0];
            int MeiHuoNum = (int)idList[1];
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                SoldierScript CurSoldier
                    = playerScript.oppScript.SoldiersSets[sID];

                CurSoldier.skl_MeiHuo(IconID, MeiHuoNum);
            }

            yield return null;
        }

        public override IEnumerator fn_SkillOut_More(int oID
                                                    , int skillID
                                                    , List<object> soldiersList
                                                    , List<object> hpList
                                                    , List<object> idList)
        {
            if (skillID == 2)
            {
                // Every element of idList is a soldier ID whose effect is cancelled, and unknown
                // IDs are skipped.
                foreach (int sID in idList)
                {
                    if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                    {
                        SoldierScript oppSoldier
                            = playerScript.oppScript.SoldiersSets[sID];

                        oppSoldier.fn_MeiHuoCancel(IconID);
                    }
                }

                // Starts only after all cancels are done and is not awaited.
                StartCoroutine
                (playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
            }
            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            foreach (Vector2 sigData in buffList)
            {
                // x is used as the soldier key and y as the effect value, both rounded to int.
                int skillID = Mathf.RoundToInt(sigData.x);
                int skillValue = Mathf.RoundToInt(sigData.y);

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
