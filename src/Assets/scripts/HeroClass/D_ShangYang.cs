/*
 * Runs a skill that pairs one of the player's teams with an opponent's team and then plays the HP
 * changes the server returns. Pressing on an own team selects it and shows the opponent teams;
 * dragging marks the opponent team under the pointer. Releasing sends both team indices when the
 * two picks sit under different parents. fn_SkillOut splits hpList into an own half and an
 * opponent half and updates one soldier from each half per 0.2-second step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class D_ShangYang : HeroClass.Skill_Base
{
	public D_ShangYang ()
	{

	}

	//==============

	public override void fn_SkillMode_Reset ()
	{
		playerScript.fn_ClearAllShow ();
		playerScript.fn_ShowTeams ();

		isPick1DownSuccess = false;
		BackupPickTrans = null;
	}

	public override void fn_SkillMode_PickDown ()
	{
		if (fn_Pick1isTeam ()) {
			// Clears block group 0, marks the pressed team and then shows the opponent teams as
			// targets.
			playerScript.fn_ClearBlocksShow (0);
			playerScript.fn_SelectedTeamShow (PickBlock1_Script);
			playerScript.fn_ShowTeams_Opp ();

			isPick1DownSuccess = true;
		}
	}

	public override void fn_SkillMode_Drag ()
	{
		if (Pick_2 != BackupPickTrans) {
			// The two picks must have different parent transforms; otherwise the opponent teams
			// are redrawn without a selection.
			if (isPick1DownSuccess && fn_isPicking2HighOrSelect () && Pick_1.parent != Pick_2.parent) {
				playerScript.oppScript.fn_SelectedTeamShow (PickBlock2_Script);
			} else {
				playerScript.fn_ShowTeams_Opp ();
			}
		}

		BackupPickTrans = Pick_2;
	}

	//-

	public int fn_GetMemberNum (BlockScript[,] BlockArray, BlockScript CurBlockScript, out int Min)
	{
		int TotalNum = 0;
		int Coord = -1;

		int Index = CurBlockScript.soldierScript.Team_Index;
		bool isOdd = Index % 2 == 0;
		if (isOdd) {
			for (int x = 0; x < LISTNUM_X; x++) {
				SoldierScript CurSoldier = BlockArray [x, CurBlockScript.Coord_Y].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == Index) {
					TotalNum++;
					if (Coord == -1) {
						Coord = x;
					}
				}
			}
		} else {
			for (int y = 0; y < LISTNUM_Y; y++) {
				SoldierScript CurSoldier = BlockArray [CurBlockScript.Coord_X, y].soldierScript;
				if (CurSoldier && CurSoldier.Team_Index == Index) {
					TotalNum++;
					if (Coord == -1) {
						Coord = y;
					}
				}
			}
		}

		Min = Coord;
		return TotalNum;
	}

	//-

	public override void fn_isSkillUseable ()
	{
		// Same test as the drag; the flag is cleared after sending so a new press is needed.
		if (isPick1DownSuccess && fn_isPicking2HighOrSelect () && Pick_1.parent != Pick_2.parent) {
			SEND_SERVER ();
			isPick1DownSuccess = false;
		} else {
			fn_SkillMode_Reset ();
		}
	}

	public override void SetParament_Server ()
	{
		Para1 = PickBlock1_Script.soldierScript.Team_Index;
		Para2 = PickBlock2_Script.soldierScript.Team_Index;
	}

	//==============

	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int,Dictionary<int,List<Dictionary<string,int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillWeaken);

		// The first half of hpList holds own soldiers, the second half the opponent's. With 6
		// entries, HalfLine is 3, and the pairs (0,3), (1,4) and (2,5) play over three 0.2-second
		// steps. An empty list ends the loop at once.
		int HalfLine = hpList.Count / 2;
		for (int i = 0; i < HalfLine; i++) {
			fn_ChangeHP (hpList, i);
			fn_ChangeHP (hpList, i + HalfLine);
			
			yield return new WaitForSeconds (0.2f);
		}
	}

	void fn_ChangeHP (List<object> hpList, int index)
	{
		Dictionary<string,object> hpInfo = (Dictionary<string,object>)hpList [index];

		int HalfLine = hpList.Count / 2;
		int sID = (int)hpInfo ["id"];
		int hp = (int)hpInfo ["hp"];
		
		// Side is chosen by position, using the same HalfLine as fn_SkillOut: indexes below half
		// use playerScript, the rest use oppScript.
		PlayerScript someScript = (index < HalfLine) ? playerScript : playerScript.oppScript;
		
		if (someScript.SoldiersSets.ContainsKey (sID)) {
			SoldierScript CurSoldier = someScript.SoldiersSets [sID];
			
			// The delta is read from HitPoint before fn_SetHP. For example, HitPoint 20 and hp 14
			// give -6.
			CurSoldier.fn_UpdateHP (hp - CurSoldier.HitPoint);
			CurSoldier.fn_SetHP (hp);
			
			StartCoroutine (CurSoldier.IE_Shockwave (SoldierScript.ShockColor.Weaken));
		}
	}
}
