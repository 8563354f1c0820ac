/*
 * Moves the opponent's equipment into this player's second slot (playerEquip2), then returns it
 * when the server says so. fn_SkillOut strips the opponent's equipment effects, flies a copy of
 * its icon to this player's slot and applies its effects. fn_SkillOut_More with skillID 2 flies
 * the copy back and gives the item to the opponent again. isEquip2InSelfBody tracks whether the
 * item is held, and CopyOppEquip is the floating icon shared by both animations and by relogin.
 * BaoZhuHp values arrive from the server and are applied only where fn_isUseBauZhu holds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeroClass;

public class I_LvBuWei : Skill_Base
{
	/// <summary>
	/// True while the item is held; it blocks reuse and gates the return.
	/// </summary>
	private bool isEquip2InSelfBody;
	/// <summary>
	/// Floating copy of the item's icon, owned by this script and destroyed on return or relogin.
	/// </summary>
	private RectTransform CopyOppEquip;
	
	public override bool fn_isButtonabel_Special ()
	{//特殊技能的特殊条件（卷轴等） （需要排除具体生效时机）
		// Usable only when nothing is held and the opponent has an item (not 无).
		return !isEquip2InSelfBody && playerScript.oppScript.playerEquip != PlayerScript.PlayerEquip.无;
	}
	
	public override void fn_UseClickSkill ()
	{
		SEND_SERVER ();
	}
	
	/// <summary>
	/// Copies the opponent's equip frame, blanks the opponent's picture and moves the copy to 50
	/// units above this player's slot. Delay falls from 1 at 1.5 per second, about 0.67 s, with an
	/// x offset of AnimCurve.Evaluate(Delay) * -100 along the way.
	/// </summary>
	IEnumerator fn_AddEquip ()
	{
		Image OppEquipPic = playerScript.oppScript.Img_EquipPic;
		
		RectTransform OppEquipRect = OppEquipPic.transform.parent.GetComponent<RectTransform> ();
		RectTransform SelfEquipRect = playerScript.Img_EquipPic.transform.parent.GetComponent<RectTransform> ();
		
		CopyOppEquip = Instantiate (OppEquipRect) as RectTransform;
		
		OppEquipPic.sprite = playerScript.EmptySlotSprite;
		CopyOppEquip.SetParent (playerScript.Img_HeroPic.transform.parent.parent);
		
		Vector3 OppEquipPos = OppEquipRect.position;
		Vector3 SelfEquipPos = SelfEquipRect.position + new Vector3 (0, 50, 0);
		
		float Delay = 1;
		while (Delay > 0) {
			Delay -= Time.deltaTime * 1.5F;
			if (Delay < 0) {
				Delay = 0;
			}
			
			
			float Rate = playerScript.MainScript.AnimCurve.Evaluate (Delay) * -100;
			CopyOppEquip.position = Vector3.Lerp (OppEquipPos, SelfEquipPos, 1 - Delay) + new Vector3 (Rate, 0, 0);
			yield return null;
		}
	}

	/// <summary>
	/// Reverse flight: the Lerp weight Delay runs 1 to 0, so the copy moves from where it rests to
	/// the opponent's picture. The picture is then restored from EquipIcon at enum value minus one.
	/// </summary>
	IEnumerator fn_RemoveAddEquip ()
	{
		if(CopyOppEquip){
			playerScript.MainScript.fn_PlayGlobalSound (playerScript.MainScript.Sound_SkillWeaken);
			
			Image OppEquipPic = playerScript.oppScript.Img_EquipPic;
			
			RectTransform OppEquipRect = OppEquipPic.GetComponent<RectTransform> ();

			
			Vector3 OppEquipPos = OppEquipRect.position;
			Vector3 SelfEquipPos = CopyOppEquip.position;
			
			
			float Delay = 1;
			while (Delay > 0) {
				Delay -= Time.deltaTime * 1.5F;
				if (Delay < 0) {
					Delay = 0;
				}
				
				
				float Rate = playerScript.MainScript.AnimCurve.Evaluate (Delay) * -100;
				CopyOppEquip.position = Vector3.Lerp (OppEquipPos, SelfEquipPos, Delay) + new Vector3 (Rate, 0, 0);
				yield return null;
			}
			
			OppEquipPic.sprite = playerScript.MainScript.EquipIcon[(int)playerScript.playerEquip2 - 1];
			Destroy (CopyOppEquip.gameObject);
		}
	}
	
	public override IEnumerator fn_SkillOut (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList, Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>> FightList)
	{
		playerScript.MainScript.fn_PlayGlobalSound(playerScript.MainScript.Sound_SkillIntensify);

		PlayerScript.PlayerEquip OppEquip = playerScript.oppScript.playerEquip;
		if(OppEquip != PlayerScript.PlayerEquip.无){
			// idList[0] is the opponent's BaoZhuHp and idList[1] this player's.
			int oppBaoZhuHp = (int)idList[0];
			int BaoZhuHp = (int)idList[1];
			
			
			
			// Captured before playerEquip2 changes, so it reflects only the first equipment.
			bool FirstIsPearls = false;
			if(playerScript.fn_isUseBauZhu(playerScript.playerEquip)){
				FirstIsPearls = true;
			}
			
			playerScript.oppScript.fn_RemoveEquipEffect(true, OppEquip);
			
			yield return StartCoroutine (fn_AddEquip ());
			
			playerScript.playerEquip2 = OppEquip;
			
			// Reduces to !FirstIsPearls || !usesBaoZhu(equip2): effects are applied unless both
			// items use BaoZhu; own BaoZhuHp is set only when the second item is the first BaoZhu
			// one.
			if(!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(playerScript.playerEquip2))){
				
				Debug.Log (FirstIsPearls);
				
				if(!FirstIsPearls && playerScript.fn_isUseBauZhu(playerScript.playerEquip2)){
					playerScript.AVATAR.BaoZhuHp = BaoZhuHp;
				}
				playerScript.fn_AddEquipEffect_Init(false, playerScript.playerEquip2);
			}
			
			isEquip2InSelfBody = true;
			
			// Opponent's own second equipment is set up again with the server's BaoZhuHp.
			if(playerScript.oppScript.fn_isUseBauZhu(playerScript.oppScript.playerEquip2)){
				playerScript.oppScript.AVATAR.BaoZhuHp = oppBaoZhuHp;
				playerScript.oppScript.fn_AddEquipEffect_Init(false, playerScript.oppScript.playerEquip2);
			}
		
		
		}
	}
	
	public override IEnumerator fn_SkillOut_More (int oID, int skillID, List<object> soldiersList, List<object> hpList, List<object> idList)
	{
		if (skillID == 2 && isEquip2InSelfBody) {
			int oppBaoZhuHp = (int)idList [0];
			
			bool FirstIsPearls = playerScript.fn_isUseBauZhu(playerScript.playerEquip);
			
			yield return StartCoroutine (fn_RemoveAddEquip ());
			
			// The held item becomes the opponent's primary equipment again.
			playerScript.oppScript.playerEquip = playerScript.playerEquip2;
			
			if(playerScript.oppScript.fn_isUseBauZhu(playerScript.oppScript.playerEquip)){
				playerScript.oppScript.AVATAR.BaoZhuHp = oppBaoZhuHp;
			}
			playerScript.oppScript.fn_AddEquipEffect_Init (true, playerScript.playerEquip2);
			
			// Same condition as when adding, so effects are removed only if they were applied.
			if(!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(playerScript.playerEquip2))){
				playerScript.fn_RemoveEquipEffect(false, playerScript.playerEquip2);
			}
			
			isEquip2InSelfBody = false;
			
			// Own HP sync runs alongside; only the opponent's is awaited.
			StartCoroutine(playerScript.Wait_SyncHeroHp(oID));
			yield return StartCoroutine (playerScript.oppScript.Wait_SyncHeroHp(oID));
		}
	}
	
	public override void fn_SetRelogin (List<object> buffList, List<object> idList)
	{
		// idList[0] is the held equipment id; 0 or less means nothing is held.
		int equip2ID = (int)idList [0];//number 换装或者是无装备
		
		
		Debug.Log("重载吕不韦技能： equip2ID:" + equip2ID + "  CopyOppEquip:" + CopyOppEquip);
		// Old copy destroyed first so a rebuild never leaves two icons.
		if(CopyOppEquip){
			Destroy(CopyOppEquip.gameObject);
		}
		isEquip2InSelfBody = false;

		if (equip2ID > 0) {
			PlayerScript.PlayerEquip OppEquip = (PlayerScript.PlayerEquip)equip2ID;
			
			bool FirstIsPearls = false;
			if(playerScript.fn_isUseBauZhu(playerScript.playerEquip)){
				FirstIsPearls = true;
			}
			
			playerScript.oppScript.fn_RemoveEquipEffect(true, OppEquip);
			
			RectTransform Img_EquipPicRect = playerScript.Img_EquipPic.GetComponent<RectTransform>();
			// Built directly at its resting spot without animation, using this player's picture as
			// the template.
			CopyOppEquip = Instantiate (Img_EquipPicRect) as RectTransform;
			CopyOppEquip.GetComponent<Image>().sprite = playerScript.MainScript.EquipIcon[equip2ID - 1];
			CopyOppEquip.position = Img_EquipPicRect.position + new Vector3 (0, 50, 0);
			
			CopyOppEquip.SetParent (playerScript.Img_HeroPic.transform.parent);
			
			playerScript.playerEquip2 = OppEquip;
			
			if(!FirstIsPearls || (FirstIsPearls && !playerScript.fn_isUseBauZhu(playerScript.playerEquip2))){
				if(!FirstIsPearls && playerScript.fn_isUseBauZhu(playerScript.playerEquip2)){
					// With no server HP here, BaoZhuHp is filled from the other player's maximum.
					playerScript.AVATAR.BaoZhuHp = playerScript.oppScript.AVATAR.BaoZhuHp_Max;
				}
				playerScript.fn_AddEquipEffect_Init(false, playerScript.playerEquip2);
			}
			
			isEquip2InSelfBody = true;
			
			if(playerScript.oppScript.fn_isUseBauZhu(playerScript.oppScript.playerEquip2)){
				playerScript.oppScript.AVATAR.BaoZhuHp = playerScript.AVATAR.BaoZhuHp_Max;
				playerScript.oppScript.fn_AddEquipEffect_Init (false, playerScript.oppScript.playerEquip2);//已经更换装备 但是传送过来的是以前的装备Number
			}
		
		}
	}
}
