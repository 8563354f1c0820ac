/*
 * Lets the player pick an opposing team, then makes that team attack the player's own board. Reset
 * highlights opponent soldiers with Team_Index above 0 that are not PAO, not hidden and within the
 * level limit. Drag shows the hovered team, and release sends its Team_Index. fn_SkillOut rewrites
 * the HP of each listed opponent soldier and sets it to normal type. It then runs the team's
 * attack, and the opponent's board reorders without being awaited before the player's board
 * reorders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class F_XianZhen:Skill_Base
    {
public override void fn_SkillMode_Reset(){
playerScript.fn_ClearAllShow();
fn_ShowOppTeams_ExPao();
BackupPickTrans=null;
}

void fn_ShowOppTeams_ExPao(){
for(byte CoordX=0;CoordX<LISTNUM_X;CoordX++){
for(byte CoordY=0;CoordY<LISTNUM_Y;CoordY++){
SoldierScript CurSoldier=oppBlocks[CoordX,CoordY].soldierScript;
if(CurSoldier && CurSoldier.Team_Index>0 && CurSoldier.soldierType!=SoldierScript.SoldierType.PAO
  && CurSoldier.skl_NotHidden()
  && playerScript.fn_TestLimitSoldierLV( CurSoldier)
)
{oppBlocks[CoordX,CoordY].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);}
}
}
}

public override void fn_SkillMode_Drag(){
if(Pick_2!=BackupPickTrans){
// Every change of hovered block re-runs reset. A valid block also shows its whole team.
if(fn_isPicking2HighOrSelect())
{fn_SkillMode_Reset();playerScript.oppScript.fn_SelectedTeamShow(PickBlock2_Script);}
else
{fn_SkillMode_Reset();}
}
BackupPickTrans=Pick_2;
}

public override void fn_isSkillUseable(){
if(fn_isPicking2HighOrSelect()){
 SEND_SERVER();
}
else{
fn_SkillMode_Reset();
}
}

public override void SetParament_Server(){Para1=PickBlock2_Script.soldierScript. Team_Index;}

public override  IEnumerator fn_SkillOut(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList,Dictionary<int,Dictionary<int,List<Dictionary<string, int>>>> FightList){
Debug.Log("hpList.count:"+hpList.Count+"  idList[0]:"+idList[0]+"  FightList.count:"+FightList.Count);
playerScript.MainScript.fn_PlayGlobalSound( playerScript.MainScript.Sound_SkillWeaken);
foreach(Dictionary<string, object> hpInfo in hpList){
int sID=(int)hpInfo["id"];
int hp=(int)hpInfo["hp"];
Debug.Log("sID:"+sID+"  hp:"+hp);
SoldierScript oppSoldier=playerScript.oppScript.SoldiersSets[sID];
// The HP delta is applied before fn_SetHP, because afterwards hp - HitPoint would be 0.
oppSoldier.fn_UpdateHP(hp-oppSoldier.HitPoint,string.Empty);
oppSoldier.fn_SetHP(hp);
oppSoldier.fn_SoldierTypeNormal();

}

int TeamID=(int)idList[0];
BlockScript TeamBlock=playerScript.oppScript.fn_GetTeamBlock(TeamID);

// The target is row 0 of the own board's mirrored column, 5 - Coord_X.
BlockScript DestBlock=Blocks[5-TeamBlock.Coord_X,0];
yield return StartCoroutine(playerScript.oppScript.Sub_TeamAttacking(TeamBlock,DestBlock,FightList));
playerScript.oppScript.fn_BattleView(false,null);
playerScript.MainScript.fn_StopLoopSound();
StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID ));
// The opponent's reorder is not awaited. The player's is awaited before the new-team check.
yield return StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID ));
yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
               
  }

 

}
