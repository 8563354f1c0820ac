/*
 * Tracks this player's hero skill state and keeps the matching UI in step with it. Round counters
 * for seal and bind add or remove buff icons. The XC flag and the RenTu two-cell power panel have
 * their own setters. On setup, fn_SetSkillParament reads the hero's table row, applies map
 * modifiers from fn_GetIllPara_EX, and picks either power-bar mode or cooldown mode.
 * fn_AddSkillComponent swaps in one skill component per hero ID. Using a skill has two sides:
 * fn_reqUseSkill_Server stops local input and sends the request, and Exe_UseSkill runs IE_UseSkill
 * on a data list it is given. Power gains are queued in PowArray and shown one popup at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeroClass;
using KBEngine;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using GameObject = UnityEngine.GameObject;

public partial class PlayerScript : MonoBehaviour
{
	/// <summary>
	/// Removing an absent sID leaves DecHpDict_Lao unchanged.
	/// </summary>
	public void fn_RemoveDecHp_Lao(int sID)
	{
		if (DecHpDict_Lao.ContainsKey(sID))
		{
			DecHpDict_Lao.Remove(sID);
		}
	}

	/// <summary>
	/// A new dictionary is assigned instead of clearing the old one, so any other reference to the
	/// old instance keeps its entries.
	/// </summary>
	public void fn_ResetDecHp_Lao()
	{
		DecHpDict_Lao = new Dictionary<int, int>();
	}

	/// <summary>
	/// Works only when the picked soldier has XC in use. It then resets XC on every soldier in one
	/// grid line through the picked block and plays the weaken sound once.
	/// </summary>
	private void Check_BreakPromise_XC(BlockScript Pick1Script)
	{
		if (Pick1Script.soldierScript.skl_GetUsing_XC())
		{
			for (int i = 0; i < PlayerScript.LISTNUM_X; i++)
			{
				// An odd Team_Index walks Blocks[Coord_X, i] and an even one walks Blocks[i,
				// Coord_Y]. Both use i from 0 to LISTNUM_X - 1, so the grid's second dimension
				// must hold at least LISTNUM_X entries.
				SoldierScript soldierScript = ((Pick1Script.soldierScript.Team_Index % 2 != 0) ? Blocks[Pick1Script.Coord_X, i] : Blocks[i, Pick1Script.Coord_Y]).soldierScript;
				// Unity's bool conversion of a component is false for null or destroyed objects,
				// so empty blocks are skipped.
				if ((bool)soldierScript)
				{
					soldierScript.skl_Reset_XC();
				}
			}
			MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
		}
	}

	/// <summary>
	/// Plain access to the flag; unlike skl_Cancel_XC, setting false here leaves the round count
	/// and buff icon as they are.
	/// </summary>
	public bool skl_GetSetHeroXC
	{
		get
		{
			return skl_HeroIsUseXC;
		}
		set
		{
			skl_HeroIsUseXC = value;
		}
	}

	public int skl_GetSetXCRoundNum
	{
		get
		{
			return skl_XC_RoundNum;
		}
		set
		{
			skl_XC_RoundNum = value;
		}
	}

	/// <summary>
	/// Clears the flag, the round count and the XinCheng buff icon together.
	/// </summary>
	public void skl_Cancel_XC()
	{
		skl_HeroIsUseXC = false;
		skl_XC_RoundNum = 0;
		fn_RemoveBuffer(SkillIconID_XinCheng);
	}

	/// <summary>
	/// One extra AP while the hero's XC is active, otherwise none.
	/// </summary>
	private int skl_GetAddAP_XC_Hero()
	{
		return (!skl_HeroIsUseXC) ? 0 : 1;
	}

	/// <summary>
	/// Spreads damage over soldiers of YJ_TeamNum, scanning x outer and y inner. Each donor may
	/// give all but 1 HP. The return value is the damage none of them absorbed.
	/// </summary>
	public int skl_SoldierShareHP_YJ(SoldierScript AttackSoldier, int YJ_TeamNum, int Damage)
	{
		// The damage is capped at the attacker's own HitPoint. Example: HitPoint 5 and Damage 8
		// give damageLeft 5, so at most 5 can come back.
		int damageLeft = Mathf.Min(AttackSoldier.HitPoint, Damage);
		for (byte x = 0; x < PlayerScript.LISTNUM_X; x = (byte)(x + 1))
		{
			for (byte y = 0; y < PlayerScript.LISTNUM_Y; y = (byte)(y + 1))
			{
				SoldierScript soldierScript = Blocks[x, y].soldierScript;
				if ((bool)soldierScript && soldierScript.Team_Index == YJ_TeamNum)
				{
					// Keeping 1 HP means a donor is never brought to zero by sharing.
					int spareHP = soldierScript.HitPoint - 1;
					if (damageLeft > 0)
					{
						// A donor with exactly 1 HP is skipped without moving.
						if (soldierScript.HitPoint > 1)
						{
							// The move coroutine starts for each donor that gives HP, whether or
							// not that donor covers the rest.
							StartCoroutine(fn_SubSoldierMove(soldierScript.transform, AttackSoldier.transform.position, 20f));
							// Example: damageLeft 5 and donor HP 7 give spare 6 > 5, so the donor
							// loses 5 and 0 is returned. With donor HP 4 the spare is 3, so the
							// donor loses 3 and 2 damage is carried to the next donor.
							if (spareHP > damageLeft)
							{
								soldierScript.fn_UpdateHP(-damageLeft, string.Empty);
								return 0;
							}
							soldierScript.fn_UpdateHP(-spareHP, string.Empty);
							damageLeft -= spareHP;
						}
						continue;
					}
					// Reached when an earlier donor's spare exactly equalled damageLeft, which
					// brought it to 0.
					return 0;
				}
			}
		}
		// Whatever no donor could take. If the team has no soldier above 1 HP, this is the capped
		// damage unchanged.
		return damageLeft;
	}

	/// <summary>
	/// Picks a random library soldier one class above CurSoldier: BASE goes to MIDDLECLASS and
	/// MIDDLECLASS goes to ADVANCED. Any other class targets BASE. Returns null when nothing
	/// matches.
	/// </summary>
	public Transform fn_GetLevelUpSoldier(SoldierScript CurSoldier)
	{
		SoldierScript.SoldierClass soldierClass = SoldierScript.SoldierClass.BASE;
		if (CurSoldier.soldierClass == SoldierScript.SoldierClass.BASE)
		{
			soldierClass = SoldierScript.SoldierClass.MIDDLECLASS;
		}
		else if (CurSoldier.soldierClass == SoldierScript.SoldierClass.MIDDLECLASS)
		{
			soldierClass = SoldierScript.SoldierClass.ADVANCED;
		}
		// The library may hold at most two soldiers of the target class, because a third match
		// would index past this array.
		Transform[] candidates = new Transform[2];
		int count = 0;
		for (int i = 0; i < SoldierLibrary.Length; i++)
		{
			if ((bool)SoldierLibrary[i] && SoldierLibrary[i].GetComponent<SoldierScript>().soldierClass == soldierClass)
			{
				candidates[count] = SoldierLibrary[i].GetComponent<SoldierScript>().transform;
				count++;
			}
		}
		// Random.Range with ints excludes the upper bound, so a count of 2 yields index 0 or 1.
		return (count <= 0) ? null : candidates[UnityEngine.Random.Range(0, count)];
	}

	/// <summary>
	/// A positive SealNum shows the ZhenShe icon with that count. Zero or a negative value removes
	/// the icon.
	/// </summary>
	public void fn_SetSkillSealRound(int SealNum)
	{
		skl_SkillSealRound = SealNum;
		if (SealNum > 0)
		{
			fn_AddBuffer(SkillIconID_ZhenShe, SealNum);
		}
		else
		{
			fn_RemoveBuffer(SkillIconID_ZhenShe);
		}
	}

	/// <summary>
	/// Counts down by one per call and stops at 0. It updates the icon number but never removes the
	/// icon itself; only fn_SetSkillSealRound does that.
	/// </summary>
	public void fn_SealRoundDec()
	{
		if (skl_SkillSealRound > 0)
		{
			skl_SkillSealRound--;
			fn_SetBufferNum(SkillIconID_ZhenShe, skl_SkillSealRound);
		}
	}

	/// <summary>
	/// Fades the lock in over about a third of a second. The delay grows by 3 × deltaTime, the size
	/// shrinks from 200×100 to 144×68, and alpha follows the delay.
	/// </summary>
	public IEnumerator IE_ShowLock()
	{
		Rect_SealLock.gameObject.SetActive(true);
		float delay = 0f;
		while (delay < 1f)
		{
			delay += Time.deltaTime * 3f;
			// Clamping makes the last frame land exactly on the end size and full opacity.
			if (delay > 1f)
			{
				delay = 1f;
			}
			Rect_SealLock.sizeDelta = Vector2.Lerp(new Vector2(200f, 100f), new Vector2(144f, 68f), delay);
			Color color = Color.white;
			color.a = delay;
			Rect_SealLock.GetComponent<Image>().color = color;
			yield return null;
		}
	}

	/// <summary>
	/// Does nothing if the lock is already hidden. Otherwise it waits one frame, plays the show
	/// animation in reverse from 1 to 0, and then deactivates the lock.
	/// </summary>
	public IEnumerator IE_CancelLock()
	{
		if (Rect_SealLock.gameObject.activeSelf)
		{
			yield return null;
			float delay = 1f;
			Debug.Log(delay);
			while (delay > 0f)
			{
				delay -= Time.deltaTime * 3f;
				if (delay < 0f)
				{
					delay = 0f;
				}
				Rect_SealLock.sizeDelta = Vector2.Lerp(new Vector2(200f, 100f), new Vector2(144f, 68f), delay);
				Color color = Color.white;
				color.a = delay;
				Rect_SealLock.GetComponent<Image>().color = color;
				yield return null;
			}
			Rect_SealLock.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same pattern as the seal counter, using the ShuFu icon.
	/// </summary>
	public void fn_SetBindHero(int BindNum)
	{
		skl_BindHeroRound = BindNum;
		if (BindNum > 0)
		{
			fn_AddBuffer(SkillIconID_ShuFu, BindNum);
		}
		else
		{
			fn_RemoveBuffer(SkillIconID_ShuFu);
		}
	}

	/// <summary>
	/// Only a count of exactly zero means unbound; a negative count still reads as bound.
	/// </summary>
	public bool fn_HeroNotBind()
	{
		return skl_BindHeroRound == 0;
	}

	/// <summary>
	/// Enters RenTu mode with the given starting power, turns on the edge light with argument 1,
	/// shows the panel and draws both cells.
	/// </summary>
	public void skl_OnRentu(int power)
	{
		UsingRenTu = true;
		StartCoroutine(IE_EdgeLightShow(1));
		RenTu_Pow = power;
		Panel_RenTu.gameObject.SetActive(true);
		Sub_SetRenTu();
	}

	/// <summary>
	/// Splits RenTu_Pow over two cells of RenTu_CellPow each. Each bar's width is its cell power /
	/// 20 of the Fill width. Example: CellPow 20 and Pow 27 give cell1 20, a full bar, and cell2 7,
	/// a bar at 7/20 width.
	/// </summary>
	private void Sub_SetRenTu()
	{
		RectTransform block1 = Panel_RenTu.FindChild("Block1").GetComponent<RectTransform>();
		RectTransform block2 = Panel_RenTu.FindChild("Block2").GetComponent<RectTransform>();
		Text block1Text = Panel_RenTu.FindChild("Text1").GetComponent<Text>();
		Text block2Text = Panel_RenTu.FindChild("Text2").GetComponent<Text>();
		float fillWidth = block1.FindChild("Fill").GetComponent<RectTransform>().sizeDelta.x;
		int cell1Pow = Mathf.Clamp(RenTu_Pow, 0, RenTu_CellPow);
		// The second cell holds only the overflow beyond the first cell, clamped to the same
		// range.
		int cell2Pow = Mathf.Clamp(RenTu_Pow - RenTu_CellPow, 0, RenTu_CellPow);
		block1.sizeDelta = new Vector2(cell1Pow / 20f * fillWidth, block1.sizeDelta.y);
		block2.sizeDelta = new Vector2(cell2Pow / 20f * fillWidth, block2.sizeDelta.y);
		block1Text.text = cell1Pow.ToString();
		block2Text.text = cell2Pow.ToString();
	}

	/// <summary>
	/// Power is capped at 40 with no lower bound. Negative totals still draw as empty bars because
	/// of the clamps in Sub_SetRenTu.
	/// </summary>
	public void skl_RenTuPowerAdd(int value)
	{
		RenTu_Pow += value;
		int maxPow = 40;
		if (RenTu_Pow > maxPow)
		{
			RenTu_Pow = maxPow;
		}
		Sub_SetRenTu();
	}

	/// <summary>
	/// Resets power and LastPower, hides the panel and calls IE_EdgeLightShow with 0, where
	/// skl_OnRentu used 1.
	/// </summary>
	public void skl_CancelRenTu()
	{
		RenTu_Pow = 0;
		LastPower = 0;
		Panel_RenTu.gameObject.SetActive(false);
		UsingRenTu = false;
		StartCoroutine(IE_EdgeLightShow(0));
	}

	/// <summary>
	/// Requires RenTu to be active, the full cells (integer division) to reach the picked soldier's
	/// Team_ReadyTime, and the level limit to pass. Example: Pow 35 with CellPow 20 gives 1 cell,
	/// which fails a ReadyTime of 2. PickBlock_1 must hold a soldier while RenTu is on.
	/// </summary>
	private bool fn_TestRenTu()
	{
		SoldierScript pickedSoldier = PickBlock_1.GetComponent<BlockScript>().soldierScript;
		return UsingRenTu && RenTu_Pow / RenTu_CellPow >= pickedSoldier.Team_ReadyTime && fn_TestLimitSoldierLV(pickedSoldier);
	}

	private void Awake_SetSkillUI()
	{
		// These lookups depend on child order. BT_Power's children must be the bar at 0, current
		// power at 1, max at 2 and the popup text at 3.
		Text_SkillConsume = SkillButtonScript.transform.GetChild(1).GetChild(0).GetComponent<Text>();
		Rect_PowerBar = BT_Power.transform.GetChild(0).GetComponent<RectTransform>();
		Rect_AddPowerText = BT_Power.transform.GetChild(3).GetComponent<RectTransform>();
		Text_PowerCur = BT_Power.transform.GetChild(1).GetComponent<Text>();
		Text_PowerMax = BT_Power.transform.GetChild(2).GetComponent<Text>();
		Text_FreezeRound = BT_ConerR.transform.GetChild(0).GetComponent<Text>();
	}

	/// <summary>
	/// Stores the cooldown and writes it straight into the corner counter text.
	/// </summary>
	public void fn_SetSkillCoolDown(int value)
	{
		Debug.Log(AVATAR.avatarName + " ------------------------fn_SetSkillCoolDown:----------  " + value);
		SkillFreezeRound = value;
		Text_FreezeRound.text = SkillFreezeRound.ToString();
	}

	public void fn_SetSkillNum(int value)
	{
		Debug.Log(AVATAR.avatarName + "  SetSkillNum:" + value);
		// Only stored here; fn_UpdateFreezeNumShow reads it.
		SkillNum = value;
	}

	/// <summary>
	/// Lets the old skill component clear its objects and destroys it at once, before adding the
	/// component for hID. An unlisted hID adds nothing, and SkillScript then compares equal to null
	/// under Unity's overloaded equality.
	/// </summary>
	private void fn_AddSkillComponent(int hID)
	{
		Debug.Log("fn_AddSkillComponent  hID:" + hID + "  CurScript:" + SkillScript);
		if (SkillScript != null)
		{
			SkillScript.fn_ClearObjects();
			UnityEngine.Object.DestroyImmediate(SkillScript);
		}
		switch (hID)
		{
		case 35:
			SkillScript = base.gameObject.AddComponent<A_ZhaoShe>();
			break;
		case 15:
			SkillScript = base.gameObject.AddComponent<A_PingYuanJun>();
			break;
		case 70:
			SkillScript = base.gameObject.AddComponent<A_MiYue>();
			break;
		case 39:
			SkillScript = base.gameObject.AddComponent<A_XiangYan>();
			break;
		case 7:
			SkillScript = base.gameObject.AddComponent<A_SongXiangGong>();
			break;
		case 29:
			SkillScript = base.gameObject.AddComponent<B_WeiRan>();
			break;
		case 33:
			SkillScript = base.gameObject.AddComponent<B_SunBin>();
			break;
		case 34:
			SkillScript = base.gameObject.AddComponent<B_PangJuan>();
			break;
		case 4:
			SkillScript = base.gameObject.AddComponent<B_QiHuanGong>();
			break;
		case 23:
			SkillScript = base.gameObject.AddComponent<B_WuZiXu>();
			break;
		case 62:
			SkillScript = base.gameObject.AddComponent<B_GuiGuZi>();
			break;
		case 37:
			SkillScript = base.gameObject.AddComponent<B_SiMaCuo>();
			break;
		case 31:
			SkillScript = base.gameObject.AddComponent<B_SunWu>();
			break;
		case 32:
			SkillScript = base.gameObject.AddComponent<B_WuQi>();
			break;
		case 8:
			SkillScript = base.gameObject.AddComponent<C_QinMuGong>();
			break;
		case 13:
			SkillScript = base.gameObject.AddComponent<C_XinLingJun>();
			break;
		case 40:
			SkillScript = base.gameObject.AddComponent<C_YueYi>();
			break;
		case 43:
			SkillScript = base.gameObject.AddComponent<C_LianPo>();
			break;
		case 49:
			SkillScript = base.gameObject.AddComponent<C_MengTian>();
			break;
		case 55:
			SkillScript = base.gameObject.AddComponent<C_MoZi>();
			break;
		case 60:
			SkillScript = base.gameObject.AddComponent<C_ZhuangZi>();
			break;
		case 10:
			SkillScript = base.gameObject.AddComponent<D_WuLingWang>();
			break;
		case 12:
			SkillScript = base.gameObject.AddComponent<D_GouJian>();
			break;
		case 21:
			SkillScript = base.gameObject.AddComponent<D_ShangYang>();
			break;
		case 47:
			SkillScript = base.gameObject.AddComponent<D_MengAo>();
			break;
		case 48:
			SkillScript = base.gameObject.AddComponent<D_MengWu>();
			break;
		case 52:
			SkillScript = base.gameObject.AddComponent<D_BoLe>();
			break;
		case 53:
			SkillScript = base.gameObject.AddComponent<D_LuBan>();
			break;
		case 56:
			SkillScript = base.gameObject.AddComponent<D_KongZi>();
			break;
		case 57:
			SkillScript = base.gameObject.AddComponent<D_MengZi>();
			break;
		case 59:
			SkillScript = base.gameObject.AddComponent<D_LaoZi>();
			break;
		case 67:
			SkillScript = base.gameObject.AddComponent<D_MengJiangNv>();
			break;
		case 6:
			SkillScript = base.gameObject.AddComponent<E_ChuZhuangWang>();
			break;
		case 18:
			SkillScript = base.gameObject.AddComponent<E_ZhaoGao>();
			break;
		case 22:
			SkillScript = base.gameObject.AddComponent<E_GuanZhong>();
			break;
		case 25:
			SkillScript = base.gameObject.AddComponent<E_ZhangYi>();
			break;
		case 26:
			SkillScript = base.gameObject.AddComponent<E_SuQin>();
			break;
		case 27:
			SkillScript = base.gameObject.AddComponent<E_GongSunYan>();
			break;
		case 36:
			SkillScript = base.gameObject.AddComponent<E_ZhaoKuo>();
			break;
		case 61:
			SkillScript = base.gameObject.AddComponent<E_HanFei>();
			break;
		case 19:
			SkillScript = base.gameObject.AddComponent<E_LiSi>();
			break;
		case 66:
			SkillScript = base.gameObject.AddComponent<E_DongShi>();
			break;
		case 1:
			SkillScript = base.gameObject.AddComponent<F_QinShiHuang>();
			break;
		case 3:
			SkillScript = base.gameObject.AddComponent<F_ZhouYouWang>();
			break;
		case 9:
			SkillScript = base.gameObject.AddComponent<F_WeiYiGong>();
			break;
		case 38:
			SkillScript = base.gameObject.AddComponent<F_XianZhen>();
			break;
		case 41:
			SkillScript = base.gameObject.AddComponent<F_BaiQi>();
			break;
		case 2:
			SkillScript = base.gameObject.AddComponent<G_HuHai>();
			break;
		case 16:
			SkillScript = base.gameObject.AddComponent<G_ChunShenJun>();
			break;
		case 42:
			SkillScript = base.gameObject.AddComponent<G_LiMu>();
			break;
		case 54:
			SkillScript = base.gameObject.AddComponent<G_BianQue>();
			break;
		case 64:
			SkillScript = base.gameObject.AddComponent<G_QuYuan>();
			break;
		case 68:
			SkillScript = base.gameObject.AddComponent<G_LiJi>();
			break;
		case 5:
			SkillScript = base.gameObject.AddComponent<H_JinWenGong>();
			break;
		case 28:
			SkillScript = base.gameObject.AddComponent<H_ChenZhen>();
			break;
		case 46:
			SkillScript = base.gameObject.AddComponent<H_WangLi>();
			break;
		case 45:
			SkillScript = base.gameObject.AddComponent<H_WangBen>();
			break;
		case 44:
			SkillScript = base.gameObject.AddComponent<H_WangJian>();
			break;
		case 58:
			SkillScript = base.gameObject.AddComponent<H_XunZi>();
			break;
		case 50:
			SkillScript = base.gameObject.AddComponent<H_MengYi>();
			break;
		case 65:
			SkillScript = base.gameObject.AddComponent<H_XiShi>();
			break;
		case 69:
			SkillScript = base.gameObject.AddComponent<H_XiaJi>();
			break;
		case 14:
			SkillScript = base.gameObject.AddComponent<I_MengChangJun>();
			break;
		case 20:
			SkillScript = base.gameObject.AddComponent<I_LvBuWei>();
			break;
		case 30:
			SkillScript = base.gameObject.AddComponent<I_TianDan>();
			break;
		case 63:
			SkillScript = base.gameObject.AddComponent<I_ZouYan>();
			break;
		case 11:
			SkillScript = base.gameObject.AddComponent<J_FuChai>();
			break;
		case 17:
			SkillScript = base.gameObject.AddComponent<J_GuoKai>();
			break;
		case 24:
			SkillScript = base.gameObject.AddComponent<J_FanLi>();
			break;
		case 51:
			SkillScript = base.gameObject.AddComponent<J_JingKe>();
			break;
		}
		Debug.Log(AVATAR.avatarName + "  设置技能脚本： " + hID + "  检查当前有无脚本：" + SkillScript);
	}

	/// <summary>
	/// Flies a trail effect from StartPos to EndPos. Both are offsets from the screen centre, as
	/// produced by fn_GetObjectViewCoord and fn_GetRectViewCoord. ColorType picks the tint and the
	/// width/time scale, and "Force" also fixes the trail time at 3 seconds.
	/// </summary>
	public IEnumerator FX_PointFly(Vector2 StartPos, Vector2 EndPos, string ColorType = "Battle")
	{
		// Distance is measured in 1280-pixel units, so a 640-pixel flight accelerates twice as
		// fast. Zero distance makes speed infinite, so the trail ends after one frame.
		float _distance = Vector2.Distance(StartPos, EndPos) / 1280f;
		Transform NewTrail = UnityEngine.Object.Instantiate(Ref_Trail.gameObject).GetComponent<Transform>();
		NewTrail.gameObject.SetActive(true);
		float size = 1f;
		Color TrailColor = new Color(0.55f, 0.47f, 0.25f, 0.5f);
		if (ColorType == "Skill")
		{
			TrailColor = new Color(0.3f, 0.49f, 0.8f, 0.5f);
			size = 1.6f;
		}
		else if (ColorType == "ExtAP")
		{
			TrailColor = new Color(0.27f, 0.39f, 0.9f, 0.5f);
			size = 2f;
		}
		else if (ColorType == "Force")
		{
			TrailColor = new Color(0.35f, 0.55f, 0.85f, 0.7f);
			size = 1.6f;
		}
		TrailRenderer tr = NewTrail.GetComponent<TrailRenderer>();
		tr.startWidth *= size;
		tr.endWidth *= size;
		tr.time *= size;
		if (ColorType == "Force")
		{
			tr.time = 3f;
		}
		NewTrail.GetComponent<Renderer>().material.SetColor("_TintColor", TrailColor);
		NewTrail.GetComponent<SpriteRenderer>().color = TrailColor;
		float delay = 0f;
		float speed = 0f;
		// A coin flip decides which axis gets the larger exponent.
		bool rand_Dir = UnityEngine.Random.Range(0, 10) < 5;
		float rand_Small = UnityEngine.Random.Range(1f, 1.2f);
		float rand_Big = UnityEngine.Random.Range(1.2f, 3f);
		// One axis eases almost linearly with an exponent of 1 to 1.2. The other starts late with
		// 1.2 to 3, which bends the path into an arc.
		float Power = (!rand_Dir) ? rand_Small : rand_Big;
		float Power2 = (!rand_Dir) ? rand_Big : rand_Small;
		while (delay < 1f)
		{
			speed += Time.deltaTime * 0.1f / _distance;
			delay += (Time.deltaTime + speed) * 0.5f;
			// Mathf.Lerp clamps t, so overshooting past 1 lands exactly on EndPos. Adding half the
			// screen size and z 20 turns the centred offset back into screen pixels at depth 20.
			Vector3 Pos_3D = new Vector3(Mathf.Lerp(StartPos.x, EndPos.x, Mathf.Pow(delay, Power)), Mathf.Lerp(StartPos.y, EndPos.y, Mathf.Pow(delay, Power2))) + new Vector3(Screen.width, Screen.height, 20f) / 2f;
			NewTrail.position = Camera.main.ScreenToWorldPoint(Pos_3D);
			yield return null;
		}
		if (ColorType == "ExtAP")
		{
			// Only ExtAP flights add one AP on arrival, after the flight ends.
			fn_AddAP_DnyShow(1);
		}
		UnityEngine.Object.Destroy(NewTrail.gameObject);
	}

	public Vector2 fn_GetObjectViewCoord(Transform Trans)
	{
		// Returns the screen position of the point 0.5 units above the transform, as an offset
		// from the screen centre.
		return Camera.main.WorldToScreenPoint(Trans.position + Vector3.up * 0.5f) - new Vector3(Screen.width, Screen.height) / 2f;
	}

	public Vector2 fn_GetRectViewCoord(GameObject rect)
	{
		// Uses integer halves of the screen size, so an odd width such as 1281 subtracts 640.
		Vector2 result = rect.transform.position - new Vector3(Screen.width / 2, Screen.height / 2);
		return result;
	}

	/// <summary>
	/// Queues the text and starts the display loop only if it is not already running.
	/// </summary>
	private void fn_AddShowDnyInfo(string AddInfo)
	{
		PowArray.Add(AddInfo);
		if (!isLoopAddPower)
		{
			StartCoroutine(fn_StartLoopShow());
		}
	}

	/// <summary>
	/// Shows one queued entry every 0.3 s. The popup is started by name so StopCoroutine by the
	/// same name can cut the previous one short. The flag is cleared when the queue empties, so the
	/// next add restarts the loop.
	/// </summary>
	private IEnumerator fn_StartLoopShow()
	{
		isLoopAddPower = true;
		while (PowArray.Count > 0)
		{
			StopCoroutine("IE_ShowAddPowerText");
			StartCoroutine("IE_ShowAddPowerText", PowArray[0].ToString());
			PowArray.RemoveAt(0);
			yield return new WaitForSeconds(0.3f);
		}
		isLoopAddPower = false;
	}

	/// <summary>
	/// Slides the text from y 0 down to −15 over about 0.25 s; Lerp clamps t once StartDelay goes
	/// negative. It then holds for 1 s and hides.
	/// </summary>
	private IEnumerator IE_ShowAddPowerText(string AddValueText)
	{
		Rect_AddPowerText.GetComponent<Text>().text = AddValueText;
		float Px = Rect_AddPowerText.anchoredPosition.x;
		Rect_AddPowerText.gameObject.SetActive(true);
		float StartDelay = 1f;
		while (StartDelay > 0f)
		{
			StartDelay -= Time.deltaTime * 4f;
			Rect_AddPowerText.anchoredPosition = new Vector2(Px, Mathf.Lerp(-15f, 0f, StartDelay));
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		Rect_AddPowerText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Width is the percentage of max power on a 100-unit bar, at least 0.1. Example: 3 of 8 gives
	/// 37.5. A full bar turns orange, and a max of 0 shows a full white bar without dividing.
	/// </summary>
	private void fn_SetPowerFill()
	{
		if (SkillPower_Max != 0)
		{
			float barWidth = Mathf.Max(0.1f, (float)SkillPower / SkillPower_Max * 100f);
			Rect_PowerBar.sizeDelta = new Vector2(barWidth, 8f);
			Rect_PowerBar.GetChild(0).GetComponent<Image>().color = ((SkillPower != SkillPower_Max) ? Color.white : new Color(1f, 0.6f, 0.24f));
		}
		else
		{
			Rect_PowerBar.sizeDelta = new Vector2(100f, 8f);
			Rect_PowerBar.GetChild(0).GetComponent<Image>().color = Color.white;
		}
	}

	public bool fn_IsPowerSkill()
	{
		return isSkillPowerMode;
	}

	public void fn_SetSkillMode(bool Mode)
	{
		isSkillMode = Mode;
	}

	private void fn_SetCallHelpPosMode(bool Mode)
	{
		isCallHelpPosMode = Mode;
	}

	private void fn_SetFarMoveNum(int HeroID)
	{
		FarMoveNum = AVATAR.fn_GetFarMoveNum(HeroID);
		Debug.Log("主将：" + HeroID + "  FarMoveNum:" + FarMoveNum);
	}

	/// <summary>
	/// Only map parameter values 3 and 4 change anything. Other values and unlisted SpIDs leave
	/// both refs at what the caller passed in.
	/// </summary>
	private void fn_GetIllPara_EX(ref int Consume_Dec, ref int CoolDown_Dec)
	{
		switch (AVATAR.MapParamArray[6])
		{
		case 3:
			switch (AVATAR.SpID)
			{
			case 5:
				Consume_Dec = -1;
				break;
			case 6:
				Consume_Dec = -2;
				break;
			}
			break;
		case 4:
			switch (AVATAR.SpID)
			{
			case 2:
				CoolDown_Dec = -1;
				break;
			case 3:
				Consume_Dec = -1;
				break;
			case 5:
				CoolDown_Dec = -1;
				Consume_Dec = -1;
				break;
			case 6:
				CoolDown_Dec = -1;
				Consume_Dec = -2;
				break;
			case 7:
				CoolDown_Dec = -1;
				Consume_Dec = -2;
				break;
			}
			break;
		}
	}

	/// <summary>
	/// A missing row or hID 0 returns early and keeps every earlier setting. moraleLevel and
	/// callHelpLevel are only logged.
	/// </summary>
	public void fn_SetSkillParament(int hID)
	{
		HeroSkillData = JSonLoader.self.GetTableRow(JSonLoader.self.HeroSkillList, hID);
		if (hID == 0 || HeroSkillData == null)
		{
			Debug.LogWarning("没有获取到主将ID：" + hID);
			return;
		}
		SkillLimitSoldierLV = AVATAR.LimitSoldierLV;
		Debug.Log("主将ID：" + hID + "  Name:" + HeroSkillData["heroName"] + "AVATAR.LimitSoldierLV:" + AVATAR.LimitSoldierLV);
		Text_HeroName.text = Localization.Get(HeroSkillData["heroName"].ToString());
		string skillName = HeroSkillData["skillName"].ToString();
		SkillButtonScript.transform.GetChild(0).GetComponent<Text>().text = Localization.Get(skillName);
		SkillTextAnim.transform.FindChild("Text_SkillName/SkillName").GetComponent<Text>().text = Localization.Get(skillName);
		SkillTextAnim.transform.FindChild("HeroPic").GetComponent<Image>().sprite = Img_HeroPic.sprite;
		int Consume_Dec = 0;
		int CoolDown_Dec = 0;
		fn_GetIllPara_EX(ref Consume_Dec, ref CoolDown_Dec);
		// Example: actionCost 3 on map type 4 with SpID 6 gives 3 − 2 = 1. An actionCost of 1
		// would give −1, which is then clamped to 0.
		SkillConsume = (int)HeroSkillData["actionCost"] + Consume_Dec;
		if (SkillConsume < 0)
		{
			SkillConsume = 0;
		}
		// Kept so skl_ResetSkillConsume can restore the base cost after fn_SetSkillConsume
		// overrides it.
		SkillConsume_Org = SkillConsume;
		MaxSkillNum = (int)HeroSkillData["useNum"];
		// Click_Drag is true when the table's click_drag value is 0.
		Click_Drag = (int)HeroSkillData["click_drag"] == 0;
		int power = (int)HeroSkillData["power"];
		isSkillPowerMode = power > 0;
		pickOne_DragTow = (int)HeroSkillData["pickOne"];
		int moraleLevel = AVATAR.GetAbilityMaxLevel((List<object>)AVATAR.getDefinedProperty("heroAbilitiesCell"), 6);
		int callHelpLevel = AVATAR.GetAbilityMaxLevel((List<object>)AVATAR.getDefinedProperty("heroAbilitiesCell"), 4);
		Debug.Log(">-----------------------  avatarName:" + AVATAR.avatarName + "  MP:" + moraleLevel + "  CH:" + callHelpLevel);
		// With spaceType 4, neither force init nor far-move setup runs.
		if (spaceType != 4)
		{
			fn_SetInitForce();
			if (fn_isPlayer1() && UI.inst.isFighter(UI.inst.player().id))
			{
				fn_SetFarMoveNum(AVATAR.CurHeroID_Base);
			}
		}
		if (isSkillPowerMode)
		{
			BT_ConerR.SetActive(false);
			BT_Power.SetActive(true);
			// The max is assigned directly, and fn_UpdatePowerMax(0) only refreshes the "/max"
			// text.
			SkillPower_Max = power;
			fn_UpdatePowerMax(0);
		}
		else
		{
			fn_SetSkillCoolDown(0);
			// The modifier can drop a cooldown of 2 to 1. Below 2, the corner counter is not
			// switched on, but its current active state is kept.
			SkillFreezeRound_Max = (int)HeroSkillData["coolDown"] + CoolDown_Dec;
			if (SkillFreezeRound_Max > 1)
			{
				BT_ConerR.SetActive(true);
			}
			BT_Power.SetActive(false);
		}
		Debug.Log("Text_HeroName: " + Text_HeroName.GetComponent<Text>().text + " SkillConsume: " + SkillConsume + " MaxSkillNum: " + MaxSkillNum + " Click_Drag: " + Click_Drag + " isSkillPowerMode: " + isSkillPowerMode + " SkillPower_Max: " + SkillPower_Max + " SkillFreezeRound_Max: " + SkillFreezeRound_Max);
	}

	/// <summary>
	/// Adds Value and rewrites the text as "/" plus the max.
	/// </summary>
	private void fn_UpdatePowerMax(int Value)
	{
		SkillPower_Max += Value;
		Text_PowerMax.text = "/" + SkillPower_Max;
	}

	public void fn_UpdateFreezeNumShow(int CurFreezeNum)
	{
		if (SkillFreezeRound_Max > 1)
		{
			// Shows the full max while SkillNum is 0, otherwise the given current count.
			Text_FreezeRound.text = ((SkillNum != 0) ? CurFreezeNum : SkillFreezeRound_Max).ToString();
		}
	}

	public void skl_ResetSkillConsume()
	{
		SkillConsume = SkillConsume_Org;
		Text_SkillConsume.text = SkillConsume.ToString();
	}

	public void fn_SetSkillConsume(int ConsumeValue)
	{
		SkillConsume = ConsumeValue;
		Text_SkillConsume.text = SkillConsume.ToString();
	}

	/// <summary>
	/// Clears ActivePlayer, the highlights and the skill button's interactivity before sending the
	/// request under the operate ID. Nothing here turns them back on.
	/// </summary>
	public void fn_reqUseSkill_Server(int para1, int para2, int para3, Vector2 pos1, Vector2 pos2)
	{
		ActivePlayer = false;
		fn_ClearAllShow();
		SkillButtonScript.fn_OffInteract();
		AVATAR.reqSkill(AVATAR.GetOperateID, para1, para2, para3, pos1, pos2);
	}

	/// <summary>
	/// Runs IE_UseSkill on this component, so Unity stops it if this object is disabled or
	/// destroyed.
	/// </summary>
	public void Exe_UseSkill(List<object> Data)
	{
		StartCoroutine(IE_UseSkill(Data));
	}
}
