/*
 * Implements a skill that applies skl_JiHua, with the fixed SkillID 9, to every soldier of one
 * opponent team. Reset highlights opponent blocks whose soldier passes skl_JiHua_TestEnabel. Drag
 * resets and then shows the hovered block's team when that block qualifies, and release either
 * sends the request or resets. The team index in the reply is used to fetch that team's soldiers,
 * and each soldier gets the effect plus a Weaken shockwave. fn_SetRelogin reapplies the effect to
 * the listed soldier IDs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HeroClass
{
    public class H_MengYi : Skill_Base
    {
        #region ClientSprite
        /// <summary>
        /// The same fixed ID is passed to skl_JiHua both when the skill lands and when it is
        /// restored after relogin.
        /// </summary>
        const int SkillID = 9;

        public H_MengYi()
        { }

        /// <summary>
        /// 蒙毅技能模式，重置
        /// </summary>
        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();
            fn_ShowNotJiHuaTeams();

            BackupPickTrans = null;
        }

        void fn_ShowNotJiHuaTeams()
        {
            // Each block is judged on its own, so the scan order has no effect on the result.
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                for (int x = 0; x < LISTNUM_X; x++)
                {
                    SoldierScript CurSoldier = oppBlocks[x, y].soldierScript;
                    if (CurSoldier && CurSoldier.skl_JiHua_TestEnabel())
                    {
                        oppBlocks[x, y].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                }
            }
        }


        /// <summary>
        /// 蒙毅技能模式下拖拽显示相关
        /// </summary>
        public override void fn_SkillMode_Drag()
        {
            if (Pick_2 != BackupPickTrans)
            {
                if (fn_isPicking2HighOrSelect())
                {
                    // Resetting before showing the team clears the previous display, so only the
                    // newly hovered team is shown.
                    fn_SkillMode_Reset();
                    playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);
                }
                else
                {
                    fn_SkillMode_Reset();
                }
            }

            BackupPickTrans = Pick_2;
        }

        /// <summary>
        /// 蒙毅技能模式下结束拖拽对应的规则
        /// </summary>
        public override void fn_isSkillUseable()
        {
            if (fn_isPicking2HighOrSelect())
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
            // Para1 holds the hovered soldier's Team_Index rather than a block position; the
            // soldierScript is read without a null check.
            Para1 = PickBlock2_Script.soldierScript.Team_Index;
        }
        #endregion

        #region ServerSprite
        /// <summary>
        /// 蒙毅技能参数
        /// </summary>
        public override IEnumerator fn_SkillOut(int oID
                                                , int skillID
                                                , List<object> soldiersList
                                                , List<object> hpList
                                                , List<object> idList
                                                , Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);

            int TeamID = (int)idList[0];
            // The team index in idList[0] is looked up on the opponent's side.
            List<SoldierScript> SoldiersList = playerScript.oppScript.fn_GetTeamSoldiers(TeamID);

            foreach (SoldierScript CurSoldier in SoldiersList)
            {
                CurSoldier.skl_JiHua(SkillID);
                // Each shockwave is started as its own coroutine and is not awaited, so all
                // soldiers animate together while this method returns after one frame.
                StartCoroutine(CurSoldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
            }

            yield return null;
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            // Only IDs still present in the opponent's SoldiersSets are restored, and the rest are
            // skipped.
            foreach (int sID in idList)
            {
                if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                {
                    SoldierScript oppSoldier = playerScript.oppScript.SoldiersSets[sID];
                    oppSoldier.skl_JiHua(SkillID);
                }
            }
        }
        #endregion
    }
}//Class_End
