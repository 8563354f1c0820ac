/*
 * A two-pick skill: the player picks a highlighted own soldier, then a highlighted block on the
 * opponent's board. When the server replies, a crane carries that soldier to the target block and
 * a team attack runs from there. Reset highlights the eligible own soldiers. Pick-down accepts the
 * first pick and highlights part of the mirrored opponent column. Drag and release check the
 * second pick, and SetParament_Server encodes the soldier id and target position. The crane is
 * created once and kept hidden. It is shown only while flying and is destroyed by fn_ClearObjects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class F_WeiYiGong:Skill_Base
    {
	Transform He;
	Transform HeChild;
	Animation Anim;
	float FlySpeed=5;
	public override void fn_Init(){
           if(He==null){fn_InitHe();}
	}

	void fn_InitHe(){
	He=GameObject.Instantiate(playerScript.MainScript.Crane)as Transform;
	// The crane starts 10 units behind the player's board along its forward axis.
	He.position=PlayerTrans.forward*-10;
	He.eulerAngles=PlayerTrans.eulerAngles;
	HeChild=He.GetChild(0);
	Anim=HeChild.GetComponent<Animation>();
	Anim["Fly"].speed=0.5f;
	He.gameObject.SetActive(false);
	}

public override void fn_SkillMode_Reset(){
playerScript.fn_ClearAllShow();
fn_ShowSoldiersMyPos();
isPick1DownSuccess=false;
BackupPickTrans=null;
}

void fn_ShowSoldiersMyPos(){
for(byte CoordX=0;CoordX<LISTNUM_X;CoordX++){
for(byte CoordY=0;CoordY<LISTNUM_Y;CoordY++){
SoldierScript CurSoldier=Blocks[CoordX,CoordY].soldierScript;
if(CurSoldier){
// A soldier is highlighted only if all of these hold: its column is in hero range, its level
// passes, its Team_Index is 0, and it passes both fn_NotFlag_Captivate and fn_NotTraitor.
if(playerScript.fn_isInHeroRange(CoordX)
&&playerScript.fn_TestLimitSoldierLV( CurSoldier)
&&CurSoldier.Team_Index==0 
&&CurSoldier.fn_NotFlag_Captivate()
&&CurSoldier.fn_NotTraitor()
)
{Blocks[CoordX,CoordY].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);}
}}}
}

void fn_ShowLineSoldier_Opp(){
// HitPoint is clamped to 1..4 and sets how many rows light up. HP 1 gives a = 3, so rows 0-3. HP 4
// or more gives a = 0, so row 0 only.
int a=4-Mathf.Clamp(PickBlock1_Script.soldierScript.HitPoint,1,4);
for(int i=0;i<=a;i++){
// The opponent's column index is the mirror of the picked column, 5 - Coord_X.
oppBlocks[5-PickBlock1_Script.Coord_X,i].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
}

}

public override void fn_SkillMode_PickDown(){
if(playerScript.fn_IsBlockPickable(PickBlock1_Script,true)){
isPick1DownSuccess=true;
playerScript.fn_ClearBlocksShow(1);
PickBlock1_Script.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
fn_ShowLineSoldier_Opp();
}
}

public override void fn_SkillMode_Drag(){
// The frame is refreshed only when the hovered block changes. Hovering the first pick again clears
// the frame.
if(Pick_2!=BackupPickTrans){
if(isPick1DownSuccess && fn_isPicking2HighOrSelect()&& Pick_1!=Pick_2)
{playerScript.fn_SetPickFrameShow(2,PickBlock2_Script);}
else
{playerScript.fn_SetPickFrameShow(0,null);}
}
BackupPickTrans=Pick_2;
}



public override void fn_isSkillUseable(){

// Sending needs a successful first pick plus a second pick that is highlighted or selected and is
// a different block. Anything else resets the picks.
if(isPick1DownSuccess&&fn_isPicking2HighOrSelect()&& Pick_1!=Pick_2){
 SEND_SERVER();
}
else{
fn_SkillMode_Reset();
}
}



public override void SetParament_Server(){
Para1=PickBlock1_Script.soldierScript.sID;
// The target is encoded as row*6 + column, e.g. X 2 and Y 3 give 20.
Para2=PickBlock2_Script.Coord_Y*6+PickBlock2_Script.Coord_X;
}

IEnumerator fn_SoldierFly(BlockScript CurBlock,BlockScript DestBlock){
He.gameObject.SetActive(true);
Anim.Play();
// Height comes from the block's distance from z = 0: |z| 1 gives 3, and |z| 11 gives 0.
float Height=((11-Mathf.Abs(CurBlock.transform.position.z))/10)*3;
He.position=new Vector3(CurBlock.transform.position.x,Height,PlayerTrans.forward.z*-10);
Vector3 TakePos=CurBlock.transform.position+Vector3.up-Vector3.forward*0.2f;
while(Vector3.Distance(He.position ,TakePos)>0.001f){
He.position=Vector3.MoveTowards(He.position,TakePos,Time.deltaTime*FlySpeed);
fn_ChangeHeSize();
yield return null;
}
Transform CurSoldier=CurBlock.soldierScript.transform;
Transform SoldierOrgParent=CurSoldier.parent;
// The soldier is parented to the crane's child so it moves with it. A GONG soldier is switched to
// normal type.
CurSoldier.parent=He.GetChild(0);
SoldierScript soldierScript=CurSoldier.GetComponent<SoldierScript>();
if (soldierScript.soldierType == SoldierScript.SoldierType.GONG) {soldierScript.fn_SoldierTypeNormal();}
Vector3 DestPos=DestBlock.transform.position+Vector3.up+DestBlock.transform.forward*0.4f;
Vector3 InitPos=He.position;
float InitDistance=Vector3.Distance(He.position,DestPos);
float CurDistance=InitDistance;
// Distance counts down at FlySpeed per second. The height factor rises from 0 to 1 over the first
// 30% and holds at 1 through the middle. It then falls to 0 over the last 30%. It is multiplied by
// the distance travelled times 0.2 and added to y 1.
while(CurDistance>0.001f){
CurDistance-=Time.deltaTime*FlySpeed;
float PosYRata=CurDistance/InitDistance;
Vector3 pos=Vector3.Lerp(InitPos,DestPos,1-PosYRata);
if(PosYRata<0.7f)
{PosYRata=Mathf.Clamp(PosYRata,0,0.3f)/0.3f;}
else
{PosYRata=(1-PosYRata)/0.3f;}
pos.y=1+PosYRata*(InitDistance-CurDistance)*0.2f;
He.position=pos;
fn_ChangeHeSize();
yield return null;
}
// The soldier goes back to its original parent at unit scale. The crane flies out on its own
// coroutine, while this one only waits 0.6 s.
CurSoldier.parent=SoldierOrgParent;
CurSoldier.localScale =Vector3.one;
StartCoroutine(fn_FlyOut(DestBlock.transform));
yield return new WaitForSeconds(0.6f);
}

IEnumerator fn_FlyOut(Transform DestTrans){
// The exit point is at height 2, 10 units behind the opponent's board.
Vector3 OutPos=new Vector3(DestTrans.position.x,2,playerScript.oppScript.transform.forward.z*-10);
while(Vector3.Distance(He.position ,OutPos)>0.001f){
He.position=Vector3.MoveTowards(He.position,OutPos,Time.deltaTime*FlySpeed);
fn_ChangeHeSize();
yield return null;
}
Anim.Stop();
He.gameObject.SetActive(false);
}

void fn_ChangeHeSize(){
// Scale is 0.5 + y*0.5, so y 1 gives 1 and y 3 gives 2.
float a=0.5f+He.position.y*0.5f;
HeChild.localScale=Vector3.one*a;
}

public override  IEnumerator fn_SkillOut(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList,Dictionary<int,Dictionary<int,List<Dictionary<string, int>>>> FightList){
Debug.Log(" sID idList[0]:"+idList[0]+"  posID idList[1]:"+idList[1]+" NewTeam idList[2]:"+idList[2]+"  FightList.count:"+FightList.Count);
playerScript.MainScript.fn_PlayGlobalSound( playerScript.MainScript.Sound_SkillTweet);
int sID=(int)idList[0];
// The whole sequence is skipped if the id is not in the player's own SoldiersSets.
if(playerScript.SoldiersSets.ContainsKey(sID)){
int posID=(int)idList[1];
int newTeamID=(int)idList[2];
SoldierScript CurSoldier=playerScript.SoldiersSets[sID];
// The soldier takes the server's new team index before it flies.
CurSoldier.Team_Index=newTeamID;
BlockScript CurBlock=CurSoldier.transform.parent.GetComponent<BlockScript>();
 // posID is turned by GetXY into coordinates on the opponent's board.
 CoordXY xy=GetXY(posID);
 BlockScript DestBlock=oppBlocks[xy.x,xy.y];
yield return StartCoroutine(fn_SoldierFly(CurBlock,DestBlock));

yield return StartCoroutine(playerScript.Sub_TeamAttacking(CurBlock,DestBlock,FightList));
playerScript.fn_BattleView(false,null);
playerScript.MainScript.fn_StopLoopSound();
StartCoroutine(playerScript.oppScript.Wait_FroutOrder_AverageHP(oID ));
yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));
}

               
  }

    public override void fn_ClearObjects(){
     if(He!=null){GameObject.DestroyImmediate(He.gameObject);}
     }



}
