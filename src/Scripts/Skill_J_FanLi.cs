/*
 * Moves one of the player's own soldiers onto the opponent's board as a traitor, or moves an
 * existing traitor there to a new block. The reset highlights eligible own soldiers and the
 * current traitor. A successful pick-down then highlights the opponent blocks it may go to.
 * Dropping on a highlighted block that differs from the picked one sends the side, the soldier id
 * and the packed target index to the server. fn_SkillOut applies the server's move and shifts the
 * soldier between the two SoldiersSets dictionaries. fn_SetRelogin restores the traitor's facing
 * and position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
namespace HeroClass
{
    public class J_FanLi : Skill_Base
    {
        /// <summary>
        /// This is the soldier now serving as a traitor on the opponent's board. fn_SkillOut and
        /// fn_SetRelogin set it, and fn_CallAdditional, or a relogin id of 0, clears it.
        /// </summary>
        public SoldierScript CurSkillSoldier;

        public override void fn_SkillMode_Reset()
        {
            playerScript.fn_ClearAllShow();

            fn_ShowSoldiers_NeiYing();
            isPick1DownSuccess = false;
            BackupPickTrans = null;
        }
        /// <summary>
        /// Each column is scanned from row 0, and traitor soldiers are highlighted as they are met.
        /// At the first empty cell the scan stops; that cell is highlighted only if it is row 0 or
        /// the soldier in front of it is not a traitor. For example, non-traitors at rows 0 and 1
        /// with row 2 empty highlight row 2. A traitor at row 1 with row 2 empty highlights only
        /// row 1.
        /// </summary>
        void fn_BackBlocksShow_Opp()
        {
            for (byte i = 0; i < LISTNUM_X; i++)
            {
                for (byte j = 0; j < LISTNUM_Y; j++)
                {
                    SoldierScript CurSoldierScript = oppBlocks[i, j].soldierScript;
                    if ((CurSoldierScript) && (CurSoldierScript.GetSet_TRAITOR))
                    {
                        oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    #region 后排  根据攻击位置的规则自行添加

                    if (CurSoldierScript == null)
                    {
                        SoldierScript FrontSoldierScript = j > 0 ? oppBlocks[i, j - 1].soldierScript : null;
                        if ((j == 0) || ((FrontSoldierScript) && (!FrontSoldierScript.GetSet_TRAITOR)))
                        {
                            oppBlocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        }
                        // Cells behind the first empty cell in a column are never offered.
                        break;

                    }

                    #endregion
                }
            }
        }
        public override void fn_SkillMode_PickDown()
        {
            if (playerScript.fn_IsBlockPickable(PickBlock1_Script, true ) )
            {
                isPick1DownSuccess = true;
                // Picking the current traitor and picking a new soldier differ only in the
                // argument passed to fn_ClearBlocksShow.
                if (CurSkillSoldier == PickBlock1_Script.soldierScript)
                {
                    playerScript.fn_ClearBlocksShow(1);
                }
                else
                {
                    playerScript.fn_ClearBlocksShow(2);
                }
                PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                fn_BackBlocksShow_Opp();
            }
        }
        void fn_ShowSoldiers_NeiYing()
        {
            //显示 奸细的
            for (byte i = 0; i < LISTNUM_X; i++)
            {
                for (byte j = 0; j < LISTNUM_Y; j++)
                {
                    SoldierScript CurSoldierScript = Blocks[i, j].soldierScript;
                    // A soldier is eligible if it has Team_Index 0, passes fn_NotFlag_Captivate
                    // and is not of type QI, JU, MA or PAO.
                    if ((CurSoldierScript) && ( CurSoldierScript.Team_Index  == 0 )   && (CurSoldierScript.fn_NotFlag_Captivate()) && (CurSoldierScript.soldierType != SoldierScript.SoldierType.QI)
                        && (CurSoldierScript.soldierType != SoldierScript.SoldierType.JU) && (CurSoldierScript.soldierType != SoldierScript.SoldierType.MA)  && (CurSoldierScript.soldierType != SoldierScript.SoldierType.PAO) )
                    {
                        Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);

                    } 
                }
            }
            // The current traitor's block is highlighted as well, so it can also be picked first.
            if (CurSkillSoldier)
            {
                CurSkillSoldier.transform.parent.GetComponent<BlockScript>().fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
            }
        }
        public override void fn_SkillMode_Drag()
        {
            if (Skill_Base.Pick_2 != BackupPickTrans)
            {
                // A frame is shown only after a successful pick-down, over a highlighted or
                // selected block that is not the block first picked.
                if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Skill_Base.Pick_1 != Skill_Base.Pick_2  )
                {
                    playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
                }
                else playerScript.fn_SetPickFrameShow(0, null);
            }
            BackupPickTrans = Skill_Base.Pick_2;
        }
        public override void fn_isSkillUseable()
        {
            if (isPick1DownSuccess && fn_isPicking2HighOrSelect() && Skill_Base.Pick_1 != Skill_Base.Pick_2 )
            {
                SEND_SERVER();
            }
            else fn_SkillMode_Reset();
        }
      
        public override void SetParament_Server()
        {
            // Para1 is 1 when the picked block sits under an object named "Player1", and 2
            // otherwise.
            Para1 = (Pick_1.parent.name == "Player1") ? 1 : 2;
            Para2 = PickBlock1_Script.soldierScript.sID;
            // The target is packed as row times 6 plus column, so X 2 and Y 3 give 20.
            Para3 = (PickBlock2_Script.Coord_Y) * 6 + PickBlock2_Script.Coord_X;
        }
        public override void fn_CallAdditional() {
            CurSkillSoldier = null;
        }

        public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary< int,   Dictionary< int, List<Dictionary<string, int>>>> FightList)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
            int New_Move = (int)idList[0];//转换状态 从库转到内应，内应到库 Move代表移动
            int sID = (int)idList[1];
            int posID = (int)idList[2];
            int DestroySID = (int)idList[3];

            Debug.Log("DestroySID:" + DestroySID + "  hasSoldier:" + playerScript.oppScript.SoldiersSets.ContainsKey(DestroySID) + "  New_Move:" + New_Move);

            // In branch 1 a soldier crosses to the opponent. A nonzero DestroySID first removes
            // that opponent soldier if it is present.
            if ( New_Move == 1) {
                if (DestroySID != 0 && playerScript.oppScript.SoldiersSets.ContainsKey(DestroySID)) {
                    playerScript.oppScript.DestroyRemoveSoldierSets(DestroySID);
                }
                if (playerScript.SoldiersSets.ContainsKey(sID))
                {
                    CurSkillSoldier = playerScript.SoldiersSets[sID];
                    CoordXY Coord_XY = GetXY(posID);
                    BlockScript SoldierBlockScript = oppBlocks[Coord_XY.x, Coord_XY.y];
                    // The soldier leaves the local set before it moves and joins the opponent set
                    // after it arrives, marked as a traitor, so it is never in both sets at once.
                    playerScript.SoldiersSets.Remove((sID));
                    yield return StartCoroutine(CurSkillSoldier.fn_MoveTo(SoldierBlockScript));
                    CurSkillSoldier.GetSet_TRAITOR = true;
                    playerScript.oppScript.SoldiersSets.Add(sID, CurSkillSoldier);
                    yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
                }
            }
            else if (New_Move == 2)
            {
                // In branch 2 an existing traitor already in the opponent set only moves to the
                // new block.
                CoordXY Coord_XY = GetXY(posID); //新Block转换会网格索引
                BlockScript SoldierBlockScript = oppBlocks[Coord_XY.x, Coord_XY.y];
                if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
                {
                    yield return StartCoroutine(playerScript.oppScript.SoldiersSets[sID].fn_MoveTo(SoldierBlockScript));
                }
            }
            // This runs after every branch, including a New_Move value that matches neither
            // branch.
            yield return StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID));
        }

        public override void fn_SetRelogin(List<object> buffList, List<object> idList)
        {
            int sID = (int)idList[0];
            Debug.Log(playerScript.AVATAR.avatarName+"  traitorID:"+sID +"  Cont:" + playerScript.SoldiersSets.ContainsKey(sID)+ "  " + playerScript.oppScript.SoldiersSets.ContainsKey(sID) );

            // An id of 0 means there is no traitor to restore.
            if (sID == 0)
            {
                CurSkillSoldier = null;
                return;
            }
            if (playerScript.oppScript.SoldiersSets.ContainsKey(sID))
            {
                CurSkillSoldier = playerScript.oppScript.SoldiersSets[sID];
                // NumberBottom's world position and rotation are saved before the body turns 180
                // degrees and are put back afterwards, so the label does not move or flip with it.
                Transform NumberBottom = CurSkillSoldier.transform.FindChild("NumberBottom");
                Vector3 curPos = NumberBottom.position;
                Vector3 curEulerAngles = NumberBottom.eulerAngles;
                CurSkillSoldier.GetSet_TRAITOR = true;
                CurSkillSoldier.transform.Rotate(0, 180, 0);
                // The soldier is placed at its block's position plus the Z offset for its original
                // soldier type.
                CurSkillSoldier.transform.position = CurSkillSoldier.transform.parent.position + new Vector3(0, 0, playerScript.fn_GetSoldierOffsetZ(CurSkillSoldier.OrgSoldierType));
                NumberBottom.position = curPos;
                NumberBottom.eulerAngles = curEulerAngles;
            }
        }
    }
}
