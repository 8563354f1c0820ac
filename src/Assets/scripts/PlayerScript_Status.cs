/*
 * Keeps a player's battle status and drives its display. Hit points, action points and orb shield
 * points are changed through methods that update their text and start short coroutines for pop-up
 * numbers, scaling pulses and sounds. Equipment ids turn particle effects, the shield and the
 * warning check on and off. Queued behaviours from the network are replayed one at a time by a
 * single runner coroutine, guarded by isLoopBehavior. That runner waits on the operate-result and
 * supply dictionaries, which the fn_Add* methods fill. fn_StopAllCoroutines resets the guard so
 * the next queued behaviour starts the runner again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class PlayerScript : MonoBehaviour
{
    public void fn_UpdatePlayerHP(int value)
    {
        // Alive state is taken before the change so the defeat branch runs only on the update that
        // crosses from above zero to zero or below; later hits on a dead hero skip it.
        bool wasAlive = HitPoint > 0;
        HitPoint += value;
        Debug.Log("更新主将血量：" + HitPoint + "  isLive:" + wasAlive);
        if (HitPoint <= 0 && wasAlive)
        {
            fn_SetAnimState(AnimState.Lose);
            // Picks one of the two death sounds by whether the hero's enum value is below 65.
            MainScript.fn_PlayGlobalSound((int)playerHero < 65 ? MainScript.Sound_Dead_Man : MainScript.Sound_Dead_Women);
            bool oppIsPlayer1 = oppScript.name.Equals("Player1");
            // Because && binds tighter than ||, this reads as spaceType 4, or spaceType 5 with a
            // tutorial level above 100; spaceType 5 at level 100 or below falls to the next
            // branch.
            if (spaceType == 4 || spaceType == 5 && TutorialLevel.self.fn_GetCurLevel() > 100)
            {
                StartCoroutine(TutorialBattle.self.Wait_ShowResult_Tutorial(oppIsPlayer1));
            }
            else if (spaceType == 5)
            {
                IllusoryBattle.self.shell_ShowResult_Illusory(oppScript, 1f);
            }
            else
            {
                MainScript.fn_GameEnd(oppScript, 1f);
            }
        }
        Text_HitPoint.text = HitPoint.ToString();
        // A zero change still refreshes the text but shows no pop-up or pulse.
        if (value != 0)
        {
            fn_AddHP_DnyShow(value);
            StartCoroutine(IE_ZoomHPNum());
        }
        // HeartJump stays true after the five beats finish and is cleared only when HP rises above
        // 5, so the heartbeat plays once per stay at 5 or less, not on every hit.
        if (HitPoint <= 5)
        {
            if (!HeartJump)
            {
                HeartJump = true;
                StartCoroutine(IE_HeartJump());
            }
        }
        else
        {
            HeartJump = false;
        }
    }

    private IEnumerator IE_HeartJump()
    {
        // Plays the heartbeat clip five times back to back, waiting one clip length between plays.
        int count = 5;
        for (int i = 0; i < count; i++)
        {
            MainScript.fn_PlayGlobalSound(MainScript.Sound_HeartJump);
            yield return new WaitForSeconds(MainScript.Sound_HeartJump.length);
        }
    }

    private IEnumerator IE_ZoomHPNum()
    {
        float ShowTime = 0.15f;
        float Delay = ShowTime;
        while (Delay > 0f)
        {
            Delay -= Time.deltaTime;
            if (Delay < 0f)
                Delay = 0f;
            // Rata rises from 0 to 1 and back to 0 as Delay runs from 0.15 to 0; at Delay 0.075 it
            // is 1 - |1 - 1| = 1, so the text peaks at twice its size halfway through.
            float Rata = 1f - Mathf.Abs(1f - Delay / ShowTime * 2f);
            Text_HitPoint.transform.localScale = Vector3.one * (1f + Rata);
            yield return null;
        }
        // Resets the scale exactly, since the last frame may not land on Rata 0.
        Text_HitPoint.transform.localScale = Vector3.one;
    }

    public void fn_AddAP_DnyShow(int value)
    {
        // Values are queued so that several changes in one frame show as separate pop-ups 0.3 s
        // apart instead of overlapping.
        APArray.Add(value);
        // Only one loop coroutine runs; while it runs, new values just join the list it is
        // draining.
        if (!isAPShowLoop)
            StartCoroutine(fn_StartAP_LoopShow());
    }

    private IEnumerator fn_StartAP_LoopShow()
    {
        isAPShowLoop = true;
        while (APArray.Count > 0)
        {
            bool isPlayer1 = fn_isPlayer1();
            // The pop-up starts half the parent panel's height away, above the text for Player1
            // and below it for the other side, with its motion direction flipped the same way.
            float SizeY = Text_ActionPoint.transform.parent.GetComponent<RectTransform>().sizeDelta.y * 0.5f;
            TextNumScript.fn_NumTextShow(Text_ActionPoint.transform.position, new Vector2(0f, isPlayer1 ? SizeY : -SizeY), Text2DMove.NumberColor.Blue_AP, APArray[0], isPlayer1 ? 1 : -1, 1.5f, string.Empty);
            APArray.RemoveAt(0);
            yield return new WaitForSeconds(0.3f);
        }
        isAPShowLoop = false;
    }

    public void fn_SetHeroAp(int value)
    {
        // Sets the value outright with no pop-up or pulse, unlike fn_UpdateAction.
        ActionPoints = value;
        Text_ActionPoint.text = ActionPoints.ToString();
    }

    public void fn_UpdateAction(int value)
    {
        // The pop-up is queued before the value is applied; the queue holds the delta, not the new
        // total.
        fn_AddAP_DnyShow(value);
        ActionPoints += value;
        if (AVATAR.isPlayer())
            MainScript.fn_SetEndColor(ActionPoints == 0 ? 2 : 1);
        SkillButtonScript.fn_UseActionPoint();
        if (value != 0)
            StartCoroutine(IE_ZoomAPNum());
    }

    private IEnumerator IE_ZoomAPNum()
    {
        float ShowTime = 0.15f;
        float Delay = ShowTime;
        while (Delay > 0f)
        {
            Delay -= Time.deltaTime;
            if (Delay < 0f)
                Delay = 0f;
            float Rata = 1f - Mathf.Abs(1f - Delay / ShowTime * 2f);
            Text_ActionPoint.transform.localScale = Vector3.one * (1f + Rata);
            yield return null;
        }
        Text_ActionPoint.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Org_New chooses the slot: true is playerEquip and false is playerEquip2. The ids group into
    /// start effects in colours 0, 1 and 2, shields in colours 1, 0 and 2, a lowered power maximum
    /// (24), and the warning flag (31). Any other id has no effect here.
    /// </summary>
    public void fn_AddEquipEffect_Init(bool Org_New, PlayerEquip Equip)
    {
        int equipId = (int)Equip;
        switch (equipId)
        {
            case 4:
            case 5:
            case 6:
            case 7:
                fn_ShowStartFX(true, 0);
                break;
            case 8:
            case 9:
                fn_ShowShield(1, Org_New);
                break;
            case 10:
            case 11:
                fn_ShowShield(0, Org_New);
                break;
            case 12:
                fn_ShowShield(2, Org_New);
                break;
            case 13:
            case 14:
            case 15:
            case 16:
                fn_ShowStartFX(true, 1);
                break;
            case 21:
            case 22:
            case 23:
                fn_ShowStartFX(true, 2);
                break;
            case 24:
                // Lowers the maximum by BaoZhuHp_Max; fn_RemoveEquipEffect raises it by the same
                // amount for id 24, so adding and then removing leaves it unchanged.
                fn_UpdatePowerMax(-AVATAR.BaoZhuHp_Max);
                break;
            case 31:
                HasWarning = true;
                break;
        }
    }

    public void fn_RemoveEquipEffect(bool Org_New, PlayerEquip Equip)
    {
        // The slot is cleared before the switch so fn_CheckBaoZhuReplace sees only the equipment
        // still worn.
        if (Org_New)
            playerEquip = PlayerEquip.无;
        else
            playerEquip2 = PlayerEquip.无;

        int equipId = (int)Equip;
        switch (equipId)
        {
            case 4:
            case 5:
            case 6:
            case 7:
                fn_ShowStartFX(false, 0);
                break;
            case 8:
            case 9:
            case 10:
            case 11:
            case 12:
                // Removing one orb keeps the shield if the other slot still holds an orb and
                // refills it; otherwise the shield and light wall are hidden.
                fn_CheckBaoZhuReplace();
                break;
            case 13:
            case 14:
            case 15:
            case 16:
            case 21:
            case 22:
            case 23:
                // Colour is irrelevant when stopping, so 0 is passed for all start-effect groups.
                fn_ShowStartFX(false, 0);
                break;
            case 24:
                fn_UpdatePowerMax(AVATAR.BaoZhuHp_Max);
                break;
            case 31:
                HasWarning = false;
                break;
        }
    }

    /// <summary>
    /// Called at round start; only ids 8 and 9 refill the shield each round, and RoundNum is not
    /// used.
    /// </summary>
    private void fn_EquipSetting_RoundStart(PlayerEquip Equip, int RoundNum)
    {
        int equipId = (int)Equip;
        switch (equipId)
        {
            case 8:
            case 9:
                fn_CheckRecoverShield();
                break;
        }
    }

    public bool fn_isUseBauZhu(PlayerEquip equip)
    {
        return equip == PlayerEquip.星光宝珠 || equip == PlayerEquip.月光宝珠 || equip == PlayerEquip.灵气宝珠 || equip == PlayerEquip.仙气宝珠 || equip == PlayerEquip.幽光宝珠;
    }

    private void fn_ShowShield(int ColorId, bool Org_New)
    {
        Icon_Shield.SetActive(true);
        Icon_Shield.transform.GetChild(1).GetComponent<Image>().color = MainScript.BaoZhuColor[ColorId];
        // Caches the shield text here; fn_SetShieldHP and fn_UpdateShieldHP write to ShieldHPText,
        // so a shield must have been shown once before they are called.
        ShieldHPText = Icon_Shield.transform.GetChild(1).GetChild(0).GetComponent<Text>();
        fn_LightWallOnOff(true, ColorId);
        // Keeps the light wall's position at the time the shield was shown.
        WallBasePos = PS_LightWall.transform.position;
        fn_SetShieldHP(AVATAR.BaoZhuHp);
    }

    private void fn_LightWallOnOff(bool OnOff, int ColorID = 0)
    {
        // The object is activated even when turning the wall off, so the particle systems can be
        // stopped while it is still hidden.
        if (!PS_LightWall.activeSelf)
            PS_LightWall.SetActive(true);
        ParticleSystem wall = PS_LightWall.GetComponent<ParticleSystem>();
        ParticleSystem wallChild = PS_LightWall.transform.GetChild(0).GetComponent<ParticleSystem>();
        if (OnOff)
        {
            wall.startColor = MainScript.LightWallColor[ColorID];
            wallChild.startColor = MainScript.LightWallColor[ColorID];
            wall.Play();
            wallChild.Play();
        }
        else
        {
            wall.Stop();
            wallChild.Stop();
        }
    }

    private void fn_ShowStartFX(bool OnOff, int ColorID = 0)
    {
        PS_StartFX.gameObject.SetActive(OnOff);
        ParticleSystem fxChild = PS_StartFX.transform.GetChild(0).GetComponent<ParticleSystem>();
        if (OnOff)
        {
            PS_StartFX.startColor = MainScript.StartFXColor[ColorID];
            // The child effect uses the same colour scaled by 1.2 for a brighter inner layer.
            fxChild.startColor = MainScript.StartFXColor[ColorID] * 1.2f;
            PS_StartFX.Play();
            fxChild.Play();
        }
        else
        {
            PS_StartFX.Stop();
            fxChild.Stop();
        }
    }

    private void fn_CheckBaoZhuReplace()
    {
        if (fn_isUseBauZhu(playerEquip) || fn_isUseBauZhu(playerEquip2))
            fn_CheckRecoverShield();
        else
            fn_HideShield();
    }

    private void fn_HideShield()
    {
        // ShieldHP is zeroed only when the icon was showing; the wall is stopped in every case.
        if (Icon_Shield.activeSelf)
        {
            ShieldHP = 0;
            Icon_Shield.SetActive(false);
        }
        fn_LightWallOnOff(false, 0);
    }

    /// <summary>
    /// Refills the shield only for a living hero with primary slot id 10 or 11; the second slot is
    /// not checked.
    /// </summary>
    public void fn_AffterRecoverShield()
    {
        if (HitPoint > 0)
        {
            switch ((int)playerEquip)
            {
                case 10:
                case 11:
                    fn_CheckRecoverShield();
                    break;
            }
        }
    }

    public void fn_CheckRecoverShield()
    {
        // Skips the refill sound and ray animation when the shield is already at full BaoZhuHp.
        if (ShieldHP != AVATAR.BaoZhuHp)
            StartCoroutine(FX_RecoverShield());
    }

    private IEnumerator FX_RecoverShield()
    {
        // The value is restored at once and the animation that follows is only visual.
        fn_SetShieldHP(AVATAR.BaoZhuHp);
        MainScript.fn_PlaySound(MainScript.Sound_SkillIntensify);
        RectTransform Ray = Icon_Shield.transform.GetChild(0).GetComponent<RectTransform>();
        float delay = 0f;
        float ShowTime = 0.3f;
        Ray.gameObject.SetActive(true);
        while (delay < ShowTime)
        {
            delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0f, ShowTime);
            // The ray grows linearly from 60 to 160 over 0.3 s; at 0.15 s it is 110 square.
            float sc = Mathf.Lerp(60f, 160f, delay / ShowTime);
            Ray.sizeDelta = Vector2.one * sc;
            yield return null;
        }
        Ray.gameObject.SetActive(false);
    }

    public void fn_SetShieldHP(int value)
    {
        ShieldHP = value;
        ShieldHPText.text = ShieldHP.ToString();
    }

    public void fn_UpdateShieldHP(int value)
    {
        // The pulse plays for any change, but the red pop-up is shown only for damage.
        StartCoroutine(IE_ZoomShieldNum());
        if (value < 0)
        {
            bool isPlayer1 = fn_isPlayer1();
            float offsetY = Icon_Shield.GetComponent<RectTransform>().sizeDelta.y * 0.8f;
            TextNumScript.fn_NumTextShow(Icon_Shield.transform.position, new Vector2(0f, isPlayer1 ? offsetY : -offsetY), Text2DMove.NumberColor.Red_Normal, value, isPlayer1 ? 1 : -1, 1.5f, string.Empty);
        }
        ShieldHP += value;
        ShieldHPText.text = ShieldHP.ToString();
        // Only an orb of this kind in the primary slot loses its light wall when the shield
        // reaches zero or less; other orbs keep the wall while empty.
        if (playerEquip == PlayerEquip.幽光宝珠 && ShieldHP <= 0)
            fn_LightWallOnOff(false, 0);
    }

    private IEnumerator IE_ZoomShieldNum()
    {
        float ShowTime = 0.15f;
        float Delay = ShowTime;
        while (Delay > 0f)
        {
            Delay -= Time.deltaTime;
            if (Delay < 0f)
                Delay = 0f;
            float Rata = 1f - Mathf.Abs(1f - Delay / ShowTime * 2f);
            ShieldHPText.transform.localScale = Vector3.one * (1f + Rata);
            yield return null;
        }
        ShieldHPText.transform.localScale = Vector3.one;
    }

    public void skl_CheckHeroWarning()
    {
        // Runs only for Player1 and only while equipment id 31 has set HasWarning.
        if (!fn_isPlayer1())
            return;
        if (HasWarning)
        {
            // Scans the hero's columns plus one on each side, clamped to 0..5; with HeroPos1 0 and
            // HeroPos2 1 the range is 0..2.
            int minX = HeroPos1 - 1;
            if (minX < 0)
                minX = 0;
            int maxX = HeroPos2 + 1;
            if (maxX > 5)
                maxX = 5;
            bool oldDanger = isDanger;
            // isDanger is rebuilt from scratch each check, while oldDanger keeps the result of the
            // previous one to spot a new threat.
            isDanger = false;
            for (int y = 0; y < LISTNUM_Y; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    // The opponent's grid is indexed with 5 - x, mirroring the column so x matches
                    // this side's numbering.
                    SoldierScript soldier = oppBlocks[5 - x, y].soldierScript;
                    if (soldier == null)
                        continue;
                    Transform line = soldier.transform.Find("LineRendererPF(Clone)");
                    if (line != null && soldier.Team_Index > 0)
                    {
                        Debug.Log(soldier.soldierType + " sID:" + soldier.sID + "  Team_ReadyTime:" + soldier.Team_ReadyTime + "  posX:" + x + "  HeroPos1:" + HeroPos1 + "  HeroPos2:" + HeroPos2);
                    }
                    // A soldier counts only when it has a line renderer child, belongs to a team
                    // (Team_Index above 0) and is at most one round from being ready.
                    if (line != null && soldier.Team_Index > 0 && soldier.Team_ReadyTime <= 1)
                    {
                        // GONG soldiers are ignored unless the opponent's hero is 武灵王.
                        if (soldier.soldierType != SoldierScript.SoldierType.GONG || soldier.soldierType == SoldierScript.SoldierType.GONG && oppScript.playerHero == PlayerHero.武灵王)
                        {
                            // A soldier in one of the hero's own columns always counts; type 0 and
                            // PAO soldiers count from any column in the range.
                            if (x == HeroPos1 || x == HeroPos2 || (int)soldier.soldierType == 0 || soldier.soldierType == SoldierScript.SoldierType.PAO)
                            {
                                isDanger = true;
                                // The break leaves only the inner loop; the outer loop goes on,
                                // but nothing clears isDanger again.
                                break;
                            }
                        }
                    }
                }
            }
            Debug.Log(AVATAR.avatarName + "  isDanger:" + isDanger + "  OldDanger:" + oldDanger);
            if (isDanger)
            {
                // The icon and horn appear only when danger starts; continued danger leaves the
                // icon as it is.
                if (!oldDanger)
                    fn_FirstShowTanHao();
            }
            else
            {
                fn_ShowTanHao(false);
            }
        }
    }

    private void fn_FirstShowTanHao()
    {
        // Returns early if the icon is already visible, so the horn does not replay.
        if (Icon_TanHao.gameObject.activeSelf)
            return;
        Icon_TanHao.gameObject.SetActive(true);
        fn_TanHao_Follow();
        if (isDanger)
            MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillHorn);
        Icon_TanHao.GetComponent<Animator>().Play("TanHao");
    }

    private void fn_ShowTanHao(bool show)
    {
        Icon_TanHao.gameObject.SetActive(show);
    }

    private void fn_TanHao_Follow()
    {
        if (Icon_TanHao.gameObject.activeSelf && Icon_TanHao != null)
        {
            // Places the icon over a point two units in front of the hero, projected to screen
            // space, converted to UI coordinates, then moved by a fixed offset.
            Icon_TanHao.anchoredPosition = UI.inst.fn_GetRealPos(mainCamera.WorldToScreenPoint(HeroTrans.position + HeroTrans.forward * 2f), true) - new Vector2(280f, 740f);
        }
    }

    public void fn_BattleView_TanhaoShow(bool Show)
    {
        // Lets the battle view show or hide the icon only while a threat is flagged; with no
        // threat the call does nothing.
        if (isDanger)
            fn_ShowTanHao(Show);
    }

    /// <summary>
    /// destValue 1 grows the injury edge light from 0 to 80 high and destValue 0 shrinks it and
    /// then hides it. Rate is height / 80 and moves 5 per second, so a full change takes 0.2 s.
    /// </summary>
    public IEnumerator IE_EdgeLightShow(int destValue)
    {
        if (destValue == 1)
        {
            // Sprite 0 is used for the 芈月 hero and sprite 1 for any other.
            InjuredLight.GetComponent<Image>().sprite = MainScript.InjuredLights[playerHero == PlayerHero.芈月 ? 0 : 1];
            InjuredLight.gameObject.SetActive(true);
            InjuredLight.sizeDelta = new Vector2(720f, 0f);
        }
        int h = 80;
        float Rate = InjuredLight.sizeDelta.y / h;
        // If the light is hidden, a request for 0 skips the animation and just leaves it inactive.
        if (InjuredLight.gameObject.activeSelf)
        {
            while (Rate != destValue)
            {
                Rate = Mathf.MoveTowards(Rate, destValue, Time.deltaTime * 5f);
                InjuredLight.sizeDelta = new Vector2(720f, Mathf.Lerp(0f, h, Rate));
                yield return null;
            }
        }
        if (destValue == 0)
            InjuredLight.gameObject.SetActive(false);
    }

    public void fn_SetBattleSupplySoldiers(List<object> SoldiersList, bool Start_End)
    {
        // ExdSupplyNum is the count above three; a list of 5 gives 2, shown as " +2" in the supply
        // text, and 3 or fewer shows no suffix.
        ExdSupplyNum = SoldiersList.Count - 3;
        // Storing the list ends the wait in IE_WaitSupplySoldiers.
        WD_BattleSupplySoldiers = SoldiersList;
        isStartEndSupply = Start_End;
    }

    public void fn_AddOrderData_AverageHP(int oID, Dictionary<int, int> oppOrder, Dictionary<int, int> AverageHP)
    {
        // Stores AverageHP at index 0 and oppOrder at index 1, the reverse of the parameter order.
        // Dictionary.Add throws if oID is already present.
        WD_FroutOrder_AverageHP.Add(oID, new List<Dictionary<int, int>> { AverageHP, oppOrder });
    }

    private CoordXY GetXY(int id)
    {
        // The grid is six columns wide; id 14 gives x 2, y 2.
        return new CoordXY { x = id % 6, y = id / 6 };
    }

    public void shell_ShowSmallText(string equalStr, int SpareType = 0)
    {
        // Stopping by name works because every start below uses the string overload; the previous
        // banner is cut off before a new one begins. An unknown equalStr stops it and shows
        // nothing.
        StopCoroutine("Sub_ShowSmallText");
        if (equalStr == "Supply")
        {
            StartCoroutine("Sub_ShowSmallText", Localization.Get("IDS_BATTLE_SupplySoldiers") + (ExdSupplyNum > 0 ? " +" + ExdSupplyNum : string.Empty));
        }
        else if (equalStr == "Spare")
        {
            string soldierName = Localization.Get(JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSoldierList, SpareType, "name").ToString());
            // The soldier name is looked up by SpareType and put in place of "xxx" in the
            // localized template.
            StartCoroutine("Sub_ShowSmallText", Localization.Get("IDS_BATTLE_BarrackSpare").Replace("xxx", soldierName));
        }
        else if (equalStr == "CallHelp")
        {
            StartCoroutine("Sub_ShowSmallText", Localization.Get("IDS_BATTLE_CallForHelp"));
        }
    }

    public IEnumerator IE_WaitSupplySoldiers()
    {
        Debug.Log(AVATAR.avatarName + "  回合补兵");
        shell_ShowSmallText("Supply", 0);
        float delay = 0f;
        // Polls each frame until fn_SetBattleSupplySoldiers supplies the list. It shows error "BB"
        // once a second while waiting and quits without adding soldiers if a relogin starts.
        while (WD_BattleSupplySoldiers == null)
        {
            if (UI.inst.startRelogin)
                yield break;
            delay += Time.deltaTime;
            if (delay >= 1f)
            {
                MainScript.fn_ShowErrorText(true, "BB", 0);
                Debug.Log(AVATAR.avatarName + "  还没收到回合前补兵数据");
                delay = 0f;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        yield return StartCoroutine(IE_AddRandomSoldier(WD_BattleSupplySoldiers));
        // Cleared after use so the next round waits for fresh data instead of reusing this list.
        WD_BattleSupplySoldiers = null;
    }

    private IEnumerator Sub_ShowSmallText(string showStr)
    {
        UI.fn_SetExtText(Text_SupplySoldiers.FindChild("Text_SkillName/SkillName"), showStr, string.Empty, string.Empty, string.Empty, string.Empty);
        // Invert makes the y positions negative for Player1, so the banner moves on that side's
        // half of the screen.
        int Invert = fn_isPlayer1() ? -1 : 1;
        CanvasGroup cg = Text_SupplySoldiers.GetComponent<CanvasGroup>();
        cg.alpha = 0f;
        Text_SupplySoldiers.gameObject.SetActive(true);
        float delay = 0f;
        // Three phases follow: fade in over 0.25 s moving from 450 to 430, hold for 1.2 s drifting
        // to 420, then fade out over 0.25 s moving to 400.
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4f);
            cg.alpha = delay;
            Text_SupplySoldiers.anchoredPosition = new Vector2(0f, Mathf.Lerp(450f, 430f, delay) * Invert);
            yield return null;
        }
        delay = 0f;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime / 1.2f);
            Text_SupplySoldiers.anchoredPosition = new Vector2(0f, Mathf.Lerp(430f, 420f, delay) * Invert);
            yield return null;
        }
        delay = 0f;
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime * 4f);
            cg.alpha = 1f - delay;
            Text_SupplySoldiers.anchoredPosition = new Vector2(0f, Mathf.Lerp(420f, 400f, delay) * Invert);
            yield return null;
        }
        Text_SupplySoldiers.gameObject.SetActive(false);
    }

    public void fn_AddBehavior(string Name, object NewBehavior)
    {
        Debug.Log("AddBehavior:" + Name + "  isLoopBehavior:" + isLoopBehavior);
        // Each entry is a pair of name and data; the runner removes an entry only after it
        // finishes, so new entries always queue behind the one in progress.
        WD_BehaviorSequence.Add(new List<object> { Name, NewBehavior });
        if (!isLoopBehavior)
            StartCoroutine(fn_RunBehavior());
    }

    private IEnumerator fn_RunBehavior()
    {
        isLoopBehavior = true;
        // An operate result under key -1 blocks the queue until Wait_CheckNewTeamData removes it
        // after team ordering.
        while (WD_OperateResultList.ContainsKey(-1))
            yield return null;
        while (UI.inst.isReloginSetting)
            yield return null;
        // A dead hero stops the runner without clearing the queue.
        if (HitPoint <= 0)
        {
            isLoopBehavior = false;
            yield break;
        }

        int oID = 0;
        bool UseSequenceWait = true;
        // In the Windows editor the random pacing delay is skipped.
        if (Application.platform == RuntimePlatform.WindowsEditor)
            UseSequenceWait = false;
        Debug.Log("执行序列fn_RunBehavior - isReloginSetting  " + UI.inst.isReloginSetting + "  BehaviorCount:" + WD_BehaviorSequence.Count);
        while (WD_BehaviorSequence.Count > 0)
        {
            TalkScript.fn_StartCheckTalkWait(true);
            ComboNum = -1;
            List<object> CurBehavior = (List<object>)WD_BehaviorSequence[0];
            List<object> Data = (List<object>)CurBehavior[1];
            int AI_oID = (int)AVATAR.getDefinedProperty("AIStatus");
            string curBehav = CurBehavior[0].ToString();
            if (UseSequenceWait)
            {
                // Remote avatars, and the local player under AI control for anything but
                // StartAttack, wait a random 0.5 to 1.5 s, since Random.Range with ints excludes
                // 151.
                if (!AVATAR.isPlayer() || AVATAR.isPlayer() && AI_oID > 0 && curBehav != "StartAttack")
                {
                    float randomDelay = Random.Range(50, 151) / 100f;
                    yield return new WaitForSeconds(randomDelay);
                }
            }
            bool isMustWaitSyncAP = false;
            // oID comes from Data[0], except UseSkill with Data[1] other than 1, which keeps the
            // oID of the previous behaviour.
            if (curBehav != "CallForHelp")
            {
                if (curBehav != "UseSkill")
                {
                    oID = (int)Data[0];
                    // Due to precedence this is true for every behaviour other than StartAttack,
                    // and for StartAttack when the avatar is not the player or AI status is above
                    // 0.
                    if (curBehav != "StartAttack" || (curBehav == "StartAttack" && !AVATAR.isPlayer() || AI_oID > 0))
                    {
                        isMustWaitSyncAP = true;
                        // The action-point sync runs alongside the behaviour and is awaited
                        // through Wait_RemoveSyncHeroAp after it finishes.
                        StartCoroutine(Wait_SyncHeroAp(oID));
                    }
                }
                else if ((int)Data[1] == 1)
                {
                    oID = (int)Data[0];
                }
            }
            else
            {
                oID = (int)Data[0];
            }

            switch (curBehav)
            {
                case "SoldierMove":
                    Debug.Log(">>序列移动：  oID:" + (int)Data[0] + "  sID:" + (int)Data[1] + "  area:" + (int)Data[2] + "  pID:" + (int)Data[3]);
                    yield return StartCoroutine(onSoldierMove((int)Data[0], (int)Data[1], (int)Data[2], (int)Data[3]));
                    break;
                case "SoldiersWarp":
                    Debug.Log(">>序列交换：  oID:" + (int)Data[0] + "  sID1:" + (int)Data[1] + "  sID2:" + (int)Data[2]);
                    yield return StartCoroutine(onSoldiersWarp((int)Data[0], (int)Data[1], (int)Data[2]));
                    break;
                case "TeamMove":
                    Debug.Log(">>序列移队：  oID:" + (int)Data[0] + "  tID:" + (int)Data[1] + "  oPos:" + (int)Data[2]);
                    yield return StartCoroutine(onTeamMove((int)Data[0], (int)Data[1], (int)Data[2]));
                    break;
                case "StartAttack":
                    Debug.Log(">>序列出击：  oID:" + (int)Data[0] + "  tID:" + (int)Data[1] + "  pPos:" + (int)Data[2] + "  dPos:" + (int)Data[3]);
                    yield return StartCoroutine(onTeamAttack((int)Data[0], (int)Data[1], (int)Data[2], (int)Data[3], (Dictionary<int, Dictionary<int, List<Dictionary<string, int>>>>)Data[4]));
                    break;
                case "MoveHero":
                    Debug.Log(">>序列移将：  oID:" + (int)Data[0] + "  oPos:" + (int)Data[1]);
                    yield return StartCoroutine(fn_MoveHero((int)Data[0], (int)Data[1], false));
                    break;
                case "UseSkill":
                    Debug.Log(">>序列技能：  oID:" + (int)Data[0] + "  SkillID:" + (int)Data[1]);
                    yield return StartCoroutine(IE_UseSkill(Data));
                    break;
                case "CallForHelp":
                    Debug.Log(">>呼救：  oID:" + (int)Data[0] + "  List:" + ((List<object>)Data[1]).Count);
                    yield return StartCoroutine(IE_CallForHelp((int)Data[0], (List<object>)Data[1]));
                    break;
            }
            yield return StartCoroutine(MainScript.Wait_HandZoomTime());
            if (isMustWaitSyncAP)
                yield return StartCoroutine(Wait_RemoveSyncHeroAp(oID));
            // Guarded because the list may have been emptied while this entry was running.
            if (WD_BehaviorSequence.Count > 0)
                WD_BehaviorSequence.RemoveAt(0);
        }
        isLoopBehavior = false;
        Debug.Log("AIStatus:" + (int)AVATAR.getDefinedProperty("AIStatus") + "  oID:" + oID);
        // Under AI control the round ends only once AIStatus reaches the last oID handled, after
        // another random 0.5 to 1.5 s delay.
        if ((int)AVATAR.getDefinedProperty("AIStatus") > 0)
        {
            while ((int)AVATAR.getDefinedProperty("AIStatus") != oID)
                yield return null;
            backOID = oID;
            float randomDelay = Random.Range(50, 151) / 100f;
            yield return new WaitForSeconds(randomDelay);
            MainScript.fn_RoundEnd();
        }
    }

    public void fn_AddOperateResult(int oID, Dictionary<int, Dictionary<string, int>> NewData)
    {
        // Negative ids replace an earlier entry; any other id goes through Dictionary.Add and
        // throws if already present.
        if (oID < 0 && WD_OperateResultList.ContainsKey(oID))
            WD_OperateResultList.Remove(oID);
        WD_OperateResultList.Add(oID, NewData);
    }

    public void fn_StopAllCoroutines()
    {
        StopAllCoroutines();
        MainScript.fn_SwordShow(false, true);
        MainScript.fn_HideHand();
        // StopAllCoroutines also kills the behaviour runner, so the flag is reset to let the next
        // fn_AddBehavior start a new one.
        isLoopBehavior = false;
    }

    public void fn_AddTeamTimeResult(int oID, List<object> TeamWaitTime)
    {
        // Same replacement rule as fn_AddOperateResult: negative ids overwrite and others must be
        // new.
        if (oID < 0 && WD_TeamWaitTime.ContainsKey(oID))
            WD_TeamWaitTime.Remove(oID);
        WD_TeamWaitTime.Add(oID, TeamWaitTime);
    }

    public void Exe_CheckNewTeam(int oID)
    {
        Debug.Log(AVATAR.avatarName + "  执行排序：" + oID);
        StartCoroutine(Wait_CheckNewTeamData(oID));
    }

    public IEnumerator Wait_CheckNewTeamData(int oID)
    {
        float delay = 0f;
        // Waits for the operate result for oID, showing error "PB" once a second, and stops
        // without ordering if a relogin starts.
        while (!WD_OperateResultList.ContainsKey(oID))
        {
            if (UI.inst.startRelogin)
                yield break;
            delay += Time.deltaTime;
            if (delay >= 1f)
            {
                MainScript.fn_ShowErrorText(true, "PB", oID);
                Debug.Log("还没收到排兵数据 - oID: " + oID);
                delay = 0f;
            }
            yield return null;
        }
        MainScript.fn_ShowErrorText(false, string.Empty, 0);
        Debug.Log(AVATAR.avatarName + "  开始进入排序");
        yield return StartCoroutine(fn_TeamOrder_Entry(oID));
        // Removing the entry, including key -1, releases fn_RunBehavior's wait.
        WD_OperateResultList.Remove(oID);
        // The block check runs only for non-negative ids.
        if (oID > -1)
            ErrorCheck_BlocksResult(oID);
    }
}
