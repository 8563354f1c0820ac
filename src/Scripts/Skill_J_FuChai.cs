/*
 * Takes one opponent soldier into the first empty barrack on the player's side. The skill button
 * is enabled only while one of the three barrack slots is empty. Dropping on a highlighted
 * opponent soldier sends its id and the 1-based barrack number. fn_SkillOut then moves the soldier
 * and swaps its owner, layer and dictionary entry to the local player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace HeroClass
{
    /// <summary>
    /// 负柴 友军士兵 扣掉方到己方兵营代替自己扣掉的士兵
    /// </summary>

    public class J_FuChai : Skill_Base
    {
        /// <summary>
        /// This returns the 1-based number of the first empty slot among the first three barrack
        /// children, or 0 when all three are filled. For example, with slot 1 full and slot 2 empty
        /// it returns 2.
        /// </summary>
        int fn_GetEmptyBarrack() {
            int BarrackID = 0;
            for (int i = 1; i <= 3; i++) {
                Transform CurBarrack = Barrack.GetChild(i - 1);
                if (CurBarrack.childCount == 0) {BarrackID = i;break;}
            } return BarrackID;
		}

		//模式重设
		public override void fn_SkillMode_Reset ()
        {
            playerScript.fn_ClearAllShow ();
            playerScript.oppScript.fn_ShowSoldiers_Single ();

            BackupPickTrans = null;
        }

        public override bool fn_isButtonabel_Special()//技能按钮被置灰类型，以及不允许发招模式
        {
            // The button is usable only when at least one barrack slot is free.
            bool isButtonabel = fn_GetEmptyBarrack( ) > 0;
            return isButtonabel;
        }
        //拖拽模式
        public override void fn_SkillMode_Drag()
        {
            if (Skill_Base.Pick_2 != BackupPickTrans) {
                if (fn_isPicking2HighOrSelect())	//拖动到某技能目标上
                {
                    playerScript.oppScript.fn_ShowSoldiers_Single();
                    PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                    playerScript.oppScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                }
                else //完成拖拽到无法使用范围
                {
                    // Dragging off a valid target resets the highlights and hides the opponent's
                    // pick frame.
                    fn_SkillMode_Reset();
                    playerScript.oppScript.fn_SetPickFrameShow(0, null);
                }
            }
            BackupPickTrans = Skill_Base.Pick_2;
        }
        public override void fn_isSkillUseable()
        {
            if (fn_isPicking2HighOrSelect())
			{
				SEND_SERVER();
			}
            else fn_SkillMode_Reset();

        }
        public override void SetParament_Server()
        {
            Para1 = PickBlock2_Script.soldierScript.sID;//服务器参数
            // The barrack number is sent 1-based, as fn_GetEmptyBarrack returns it.
            Para2 = fn_GetEmptyBarrack();
        }

        public override IEnumerator fn_SkillOut(int oID,  int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
		{
            //播放音效动画
            int sID = (int)idList[0];
            // This converts back to a 0-based child index, so 1 selects child 0; the soldier moves
            // only if the index is below 3.
            int bID = (int)idList[1] - 1;
            if ( playerScript.oppScript.SoldiersSets.ContainsKey (sID) && bID < 3 ) {
				playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
				BlockScript BarrackBlock = Barrack.GetChild(bID).GetComponent<BlockScript>();
				SoldierScript CurSoldier = playerScript.oppScript.SoldiersSets[sID];
				CurSoldier.fn_SetSoldierText (false, "HP");
				yield return StartCoroutine (CurSoldier.fn_MoveTo (BarrackBlock));
				CurSoldier.fn_SetSoldierText (true, "AP");
				CurSoldier.transform.localEulerAngles = Vector3.zero;
				// The owner and opponent are passed swapped, so the soldier's playerScript becomes
				// its former opponent. The layer name on the next line is built from that new
				// owner's name.
				CurSoldier.fn_SetPlayer (CurSoldier.OppPlayerScript,	CurSoldier.playerScript);
				CurSoldier.gameObject.layer = LayerMask.NameToLayer("Soldier" + CurSoldier.playerScript.name); 
				// The entry moves from the opponent's set to the local set under the same id.
				playerScript.oppScript.SoldiersSets.Remove (sID); 
             	playerScript.SoldiersSets.Add (sID, CurSoldier); 
             	yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
			}
		}
    }
}
