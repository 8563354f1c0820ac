/*
 * Four hero skills built on HeroClass.Skill_Base, each overriding its virtual hooks: a click or a
 * drag picks a target, SEND_SERVER sends the request, and fn_SkillOut plays the result that comes
 * back. A_MiYue works as a toggle. Its isUsedSkill flag, buffer and edge light are set in
 * fn_SkillOut and restored on relogin. They are cleared either by a follow-up message or at round
 * end. A_PingYuanJun and A_XiangYan pick one block by dragging and put the pick into Para1 in
 * SetParament_Server. A_PingYuanJun and A_SongXiangGong add the soldiers in soldiersList and then
 * rerun team detection.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class A_MiYue : HeroClass.Skill_Base {
    /// <summary>
    /// Buffer id passed both to fn_AddBuffer and to fn_RemoveBuffer, so every add and remove for
    /// this skill must use this same value.
    /// </summary>
    const int SkillID = 24; //芈月技能ID
    /// <summary>
    /// Set from the moment the skill takes effect until it is cancelled or a relogin reports no
    /// locks; it disables the button and is the guard that lets fn_CancelSkill act.
    /// </summary>
    bool isUsedSkill;

    public override bool fn_isButtonabel_Special()
    {
        // The button stays enabled only while the skill is not in effect, so it cannot be cast
        // twice in one activation.
        return !isUsedSkill;
    }

    public override IEnumerator fn_SkillUsed_RoundEnd()
    {
        // The effect lasts until round end; the cancel does nothing if the skill was not used this
        // round.
        fn_CancelSkill();
        yield return null;
    }

    void fn_CancelSkill()
    {
        // This guard stops a second cancel, such as round end after a skillID 3 message, from
        // removing the buffer twice or replaying the light-off effect.
        if (isUsedSkill)
        {
            isUsedSkill = false;
            playerScript.fn_RemoveBuffer(SkillID);
            StartCoroutine(playerScript.IE_EdgeLightShow(0));
        }
    }

    public override void fn_UseClickSkill()
    {
        // No target is needed, so the click goes straight to the server, and the visible effect
        // waits for fn_SkillOut.
        SEND_SERVER();
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillWeaken);
        // These three steps are undone by fn_CancelSkill and repeated by fn_SetRelogin, so all
        // three places must stay in step.
        isUsedSkill = true;
        playerScript.fn_AddBuffer(SkillID,0);
        StartCoroutine(playerScript.IE_EdgeLightShow(1));
        yield return null;
    }

    /// <summary>
    /// Follow-up messages: skillID 2 locks enemy barrack slots, skillID 3 unlocks them and ends the
    /// skill, and any other id does nothing.
    /// </summary>
    public override IEnumerator fn_SkillOut_More(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
    {
        //锁定兵槽
        if (skillID == 2)
        {
            print("锁定敌方兵槽");
            foreach(object id in idList){
                // Ids in idList are 1-based, so id 1 maps to Barrack child 0.
                int i = (int)id - 1;
                playerScript.oppScript.fn_LockBarrack(i);
                Vector2 startPos = playerScript.fn_GetObjectViewCoord(playerScript.HeroTrans);
                Vector2 endPos = playerScript.fn_GetObjectViewCoord(playerScript.oppScript.Barrack.GetChild(i));
                // One point flies from this hero to each locked slot; the coroutines are not
                // awaited, so all flights run at once.
                StartCoroutine(playerScript.FX_PointFly(startPos, endPos, "Skill"));
            }
        }
        //解开兵槽
        else if (skillID == 3)
        {
            print("解锁敌方兵槽");
            
            // Only the first three Barrack children are checked, and only those in LOCK state are
            // reset, so other display states are kept.
            for (int i = 0; i < 3; i++)
            {
                BlockScript CurBlock = playerScript.oppScript.Barrack.GetChild(i).GetComponent<BlockScript>();
                if (CurBlock.displayState == BlockScript.DisplayState.LOCK)
                {
                    CurBlock.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
            }
            // Unlocking ends the effect, so the flag, buffer and edge light are cleared now
            // instead of at round end.
            fn_CancelSkill();
        }

        yield return null;
    }

    public override void fn_SetRelogin(List<object> buffList, List<object> idList)
    {
        // idList[0] is used as the number of locked slots, and slots 0 to LockNum-1 are locked;
        // for example, LockNum 2 locks children 0 and 1.
        int LockNum = (int)idList[0];
        if(LockNum > 0){
            isUsedSkill = true;
            playerScript.fn_AddBuffer(SkillID,0);
            StartCoroutine(playerScript.IE_EdgeLightShow(1));

            for(int i = 0;i<LockNum;i++){
                playerScript.oppScript.fn_LockBarrack(i);
            }
        }else{
            // With no locks, all three slots are forced to NORMAL whatever their state, unlike the
            // skillID 3 path, which only resets LOCK ones.
            isUsedSkill = false;
            StartCoroutine(playerScript.IE_EdgeLightShow(0));
            for(int i = 0;i < 3;i++){
                BlockScript Block = playerScript.oppScript.Barrack.GetChild(i).GetComponent<BlockScript>();
                Block.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
            }
        }
    }
}

public class A_PingYuanJun : HeroClass.Skill_Base{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        playerScript.fn_BackBlocksShow();
        // Clearing the cache makes the next drag frame treat any pick as new and redraw the frame.
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        // Display updates only when the picked transform changes, so the frame isn't rebuilt on
        // every drag frame.
        if(Pick_2 != BackupPickTrans){
            if(fn_isPicking2HighOrSelect()){
            // Frame 2 appears only if fn_TestTutorialPick accepts the block; if it refuses, the
            // display is left as it was.
            if(playerScript.fn_TestTutorialPick(PickBlock2_Script)) playerScript.fn_SetPickFrameShow(2, PickBlock2_Script);
            }else{
                playerScript.fn_SetPickFrameShow(0, null);
            }
        }
        BackupPickTrans = Pick_2;
    }

    public override void fn_isSkillUseable()
    {
        if(fn_isPicking2HighOrSelect()){
            // Releasing on a valid block sends the request; otherwise the frame is hidden and
            // nothing is sent.
            SEND_SERVER();
        }else{
            playerScript.fn_SetPickFrameShow(0, null);
        }
    }
    
    public override void SetParament_Server() {
        // The server receives the block's board id from its coordinates, not a soldier id.
        Para1 = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        Debug.Log("平原君技能" + soldiersList.Count);
        // The soldiers are placed before team detection runs, so teams formed by the new soldiers
        // are found.
        yield return StartCoroutine(playerScript.IE_AddRandomSoldier(soldiersList));
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        
        // When spaceType is 4 and the tutorial level is above 100, the next tip opens 0.2 s after
        // the skill finishes.
        if(playerScript.spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100){
			yield return new WaitForSeconds(0.2f);
            TutorialBattle.self.Click_NextTip();
		}
    }
}

public class A_SongXiangGong : HeroClass.Skill_Base{
    public override void fn_UseClickSkill()
    {
        SEND_SERVER();
    }

    /// <summary>
    /// Puts TeamNum in the first free slot unless it is already present, so TeamsCount ends as the
    /// number of distinct teams; 0 marks a free slot. Example: [5,0,…] with 5 stays the same, and
    /// with 7 becomes [5,7,…] and the count rises by 1. If all slots hold other numbers, the team
    /// is not counted.
    /// </summary>
    void fn_AddToTeamArray(int [] TeamsNumArray, ref int TeamsCount, int TeamNum)
    {
        for (int i = 0; i < TeamsNumArray.Length; i++)
        {
            if (TeamsNumArray[i] == 0)
            {
                TeamsNumArray[i] = TeamNum;
                TeamsCount += 1;
                break;
            }
            else if (TeamsNumArray[i] == TeamNum)
            {
                break;
            }
        }
    }
    
    int fn_AddPlayerTeamsArray(PlayerScript player)
    {
        // Twelve slots, so at most twelve distinct teams can be counted.
        int[] TeamsNumArray = new int[12];
        int TeamsCount = 0;
        for (byte col = 0; col < LISTNUM_X; col++)
        {
            for (byte row = 0; row < LISTNUM_Y; row++)
            {
                SoldierScript soldierScript = player.Blocks[col, row].soldierScript;
                // Only positive Team_Index values count as teams.
                if (soldierScript && soldierScript.Team_Index > 0)
                {
                    fn_AddToTeamArray(TeamsNumArray, ref TeamsCount, soldierScript.Team_Index);
                }
            }
        }
        return TeamsCount;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        // An empty list means nothing was added, so the sound and the team check are skipped.
        if (soldiersList.Count > 0)
        {
            playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
            yield return StartCoroutine(playerScript.IE_AddRandomSoldier(soldiersList));
            yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
        }
    }
}

public class A_XiangYan : HeroClass.Skill_Base{
    public override void fn_SkillMode_Reset()
    {
        playerScript.fn_ClearAllShow();
        // Reset re-highlights every candidate soldier so the player sees the valid targets again.
        fn_ShowSoldiers_Single();
        BackupPickTrans = null;
    }

    public override void fn_SkillMode_Drag()
    {
        if(Pick_2 != BackupPickTrans){
            // On a valid pick, the candidates are re-highlighted first, then the picked block
            // alone is set to SELFSELECT.
            if (fn_isPicking2HighOrSelect()){
                fn_ShowSoldiers_Single();
               PickBlock2_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
               Debug.Log("选取成功");
            }else{
                fn_SkillMode_Reset();
            }
        }
        BackupPickTrans = Pick_2;
    }

    void fn_ShowSoldiers_Single(){
        for(byte col = 0;col<LISTNUM_X;col++){
           for (byte row = 0; row < LISTNUM_Y; row++){
               SoldierScript soldierScript = Blocks[col, row].soldierScript;
               // Candidates are soldiers with Team_Index 0 that pass both fn_NotFlag and
               // fn_Not_Normal.
               if (soldierScript && soldierScript.Team_Index == 0 && soldierScript.fn_NotFlag() && soldierScript.fn_Not_Normal()){
                  Blocks[col, row].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
               }
           }
        }
    }

    public override void fn_isSkillUseable()
    {
        if(fn_isPicking2HighOrSelect()){
            SEND_SERVER();
        }else{
            fn_SkillMode_Reset();
        }
    }
    
    public override void SetParament_Server() {
        // Unlike A_PingYuanJun, this skill sends the soldier's sID, which fn_SkillOut later uses
        // as the SoldiersSets key.
        Para1 = PickBlock2_Script.soldierScript.sID;
    }

    public override IEnumerator fn_SkillOut(int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
    {
        playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
        int sID = (int)idList[0];
        SoldierScript soldier = playerScript.SoldiersSets[sID];
        // The shockwave is not awaited; the 0.5 s wait gives it time to show before the soldier is
        // destroyed.
        StartCoroutine(soldier.IE_Shockwave(SoldierScript.ShockColor.Weaken));
        yield return new WaitForSeconds(0.5f);
        playerScript.DestroyRemoveSoldierSets(sID);   //移除字典并销毁棋盘对象
        // Removing a soldier can change the board, so team detection runs again afterwards.
        yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
    }
}
