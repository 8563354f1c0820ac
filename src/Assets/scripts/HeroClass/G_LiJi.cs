/*
 * Runs a click skill with no aiming. The button sends the request, and fn_SkillOut moves each
 * listed soldier to the child of PlayerTrans at posID, waits for the soldier with the longest move
 * to stop, then waits on Wait_CheckNewTeamData. isActive is false for that whole span, which
 * disables the button.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using HeroClass;


public class G_LiJi : Skill_Base
{
    bool isActive = true;
    public G_LiJi()
    {

    }
    public override bool fn_isButtonabel_Special()
    {
        return isActive;
    }
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }


    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        isActive = false;
        // Only the soldier with the longest straight-line move is polled, and the other moves are
        // not awaited one by one; if every distance is 0, FarSoldier stays null and the wait loop
        // is skipped.
        float MaxDistance = 0f;
        SoldierScript FarSoldier = null;
        foreach (Dictionary<string, object> soldierInfo in soldiersList)
        {
            int sID = (int)soldierInfo["id"];
            int posID = (int)soldierInfo["posID"];
            SoldierScript soldier = playerScript.SoldiersSets[sID];
            BlockScript DestBlock = PlayerTrans.GetChild(posID).GetComponent<BlockScript>();
            float CurDistance = Vector3.Distance(soldier.transform.position, DestBlock.transform.position);
            if (CurDistance > MaxDistance)
            {
                MaxDistance = CurDistance;
                FarSoldier = soldier;
            }

            StartCoroutine(soldier.fn_MoveTo(DestBlock));
        }
        while (FarSoldier && FarSoldier.isMoving)
        {
            yield return null;
        }
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        isActive = true;
    }

}
