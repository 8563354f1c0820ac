/*
 * Places a new three-soldier team into three empty blocks of one column on the player's board.
 * Reset highlights the eligible empty runs. Drag fixes a three-row range around the hovered block,
 * and release sends that range's first block. fn_SkillOut creates the soldiers the server sends
 * and links the first one to an existing soldier. Skill 2 removes the listed soldiers. On relogin,
 * each listed soldier gets buffer (0,0) again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeroClass;

public class F_ZhouYouWang:Skill_Base
    {
	const int SkillID=0;
	/// <summary>
	/// Only a valid drag sets this, and release sends only while it is true.
	/// </summary>
	bool Moveabel=false;
	/// <summary>
	/// Stays -1 until a drag sets the first row of the range.
	/// </summary>
	int RangeMin2=-1;

	public  void fn_Show3EmptyBlocks(){
		// Columns outside hero range are skipped. setN counts consecutive empty blocks. Once any
		// run reaches three, setMinY is fixed at that run's start, and setMaxY follows the last
		// block of any later run of three or more.
		for(byte aX=0;aX<LISTNUM_X;aX++){
			int setN=0;
			int setMinY=-1;
			int setMaxY=-1;
			bool bl=false;
			if(!playerScript.fn_isInHeroRange(aX)){continue;}
			for(int aY=0;aY<LISTNUM_Y;aY++){
				if(Blocks[aX,aY].soldierScript ==null)	{
					// E.g. with row 1 occupied and rows 0, 2, 3 and 4 empty, setMinY ends at 2 and
					// setMaxY at 4, so rows 2-4 light up.
					if(setN==0&&!bl){setMinY=aY;}
					setN+=1;
					if(setN>=3){setMaxY=aY;bl=true;}	
				}
				else{
					setN=0;
				}
			}
			if(bl){
		   	for(int aY=setMinY;aY<=setMaxY;aY++){
               Blocks[aX,aY].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
           	}
			}
	   	}
	}	

public override void fn_SkillMode_Reset(){
playerScript.fn_ClearAllShow();
fn_Show3EmptyBlocks();
BackupPickTrans=null;
}

public override void fn_SkillMode_Drag(){
int aC=1;
if(Pick_2!=BackupPickTrans){
	if(playerScript.fn_IsBlockPickable(PickBlock2_Script,true) && Pick_2.tag=="Block"){
	int firstY=-1;int secondY=-1;
int setOffset=0;
		Moveabel=true;
		// firstY is the first pickable row in the column and secondY the last. secondY stays -1
		// when only one row is pickable.
		for(int a=0;a<LISTNUM_Y;a++){
				if(playerScript.fn_IsBlockPickable(Blocks[PickBlock2_Script.Coord_X,a],true)){
					if(firstY==-1){firstY=a;}
					else{secondY=a;}
				}
		}
		// By default the range is centred on the hover, so Y 3 gives rows 2-4. At the first
		// pickable row it starts at the hover, and at the last it ends there.
		RangeMin2=PickBlock2_Script.Coord_Y-1;
		Debug.Log("RangeMin:"+firstY+" RangeMin2:"+RangeMin2);
	if(PickBlock2_Script.Coord_Y==firstY){
	setOffset=-aC;
	RangeMin2=PickBlock2_Script.Coord_Y;
}
	else if(PickBlock2_Script.Coord_Y==secondY){
	setOffset=aC;
RangeMin2=PickBlock2_Script.Coord_Y-2;
}


// The last argument gives the hover's place in the three-block frame: 0 at the top, 1 in the
// centre and 2 at the bottom.
playerScript.fn_SetPickFrameShow_HV(PickBlock2_Script,false,3,aC+setOffset);
}
else{ Moveabel=false;
playerScript.fn_SetPickFrameShow(0,null);
}
}
BackupPickTrans=Pick_2;
}

public override void fn_isSkillUseable(){
if(Moveabel){
 SEND_SERVER();
}
else{
fn_SkillMode_Reset();
}
}

public override void SetParament_Server(){
// Sent as start row * 6 + column, e.g. row 2 and column 4 give 16.
Para1=RangeMin2*6+PickBlock2_Script.Coord_X;
}

   public override  IEnumerator fn_SkillOut(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList,Dictionary<int,Dictionary<int,List<Dictionary<string, int>>>> FightList){
	playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_Move);
       Debug.Log("soldiersList:"+soldiersList.Count+" TeamID:"+idList[0] );
	Transform FirstSoldier=null;
		int FirstPosID=0;

       foreach(Dictionary<string, object> soldierInfo in soldiersList){
       int posID=(int)soldierInfo["posID"];
       Debug.Log("posID:"+posID);
       // posID indexes the board's children directly, and the new soldier is linked to that block
       // and to team idList[0].
       Transform BlockTrans=PlayerTrans.GetChild(posID);

	Transform NewSoldier=playerScript.fn_CreateNewSoldier(soldierInfo,BlockTrans);

	SoldierScript NewScript=NewSoldier.GetComponent<SoldierScript>();
	BlockTrans.GetComponent<BlockScript>().soldierScript=NewScript;
	NewScript.Team_Index=(int)idList[0];
	NewScript.fn_SetSoldierText(true,"HP");

	if(NewScript.soldierType == SoldierScript.SoldierType.JIAN){StartCoroutine(NewScript.fn_JianDamageEffect(false));}

// The first soldier created is kept as the start of the link line.
if(FirstSoldier==null){FirstSoldier=NewSoldier;FirstPosID=posID;}
	NewScript.fn_SetWT(0,true);
	NewScript.fn_AddBuffer(0,0);
       StartCoroutine(NewScript.IE_Shockwave(SoldierScript.ShockColor.Intensify));
	}

	// The line ends at the soldier 12 positions further on, two rows later at six per row.
	playerScript.fn_CreateLinkLine(FirstSoldier,playerScript.slfBlocks[FirstPosID+12].soldierScript.transform,true);
	FirstSoldier.GetComponent<SoldierScript>().fn_SetWT(0,true);
	
               yield return new WaitForSeconds(0.5f);
yield return StartCoroutine(playerScript.Wait_CheckNewTeamData(oID));	
             

        
  }


public override IEnumerator fn_SkillOut_More(int oID,int skillID,List<object> soldiersList,List<object> hpList,List<object> idList) {

if(skillID==2){
// Only skill 2 does anything: each listed id found in own SoldiersSets is removed, then the
// reorder is awaited.
foreach(int IE in idList){
int sID=IE;
if(playerScript.SoldiersSets.ContainsKey(sID)){
playerScript.DestroyRemoveSoldierSets(sID);
 }
}
yield return StartCoroutine(playerScript.Wait_FroutOrder_AverageHP(oID ));

}

            
        }


public override void fn_SetRelogin(List<object> buffList,List<object> idList){
// Ids missing from own SoldiersSets are ignored.
foreach(int sID in idList){
if(playerScript.SoldiersSets.ContainsKey(sID)){
SoldierScript CurSoldier=playerScript.SoldiersSets[sID];
CurSoldier.fn_AddBuffer(0,0);
}
}
}


    }
