/*
 * Hero movement, hero damage feedback, touch and mouse input, and board highlighting for one side
 * of the battle, as part of PlayerScript. Update is the entry point for input: a left press
 * records PickBlock_1, and while the player is active, press, drag and release are sent to
 * standard, call-help or skill handling depending on isSkillMode and isCallHelpPosMode. Damage
 * always passes through fn_GeneralHeroDamage, which starts the portrait flash and vibration, while
 * fn_SoldierAttackHero adds smoke and knockback on front attacks. The display methods share the
 * Blocks grid, where column indices run 0..5 and row 6 holds the two hero cells HeroPos1 and
 * HeroPos2.
 */
using UnityEngine;
using System.Collections;
using HeroClass;
using UnityEngine.UI;
using System.Collections.Generic;
public partial class PlayerScript : MonoBehaviour
{
    /// <summary>
    /// 移动HeroPos1和HeroPos2的值
    /// </summary>
    /// <param name="oID"></param>
    /// <param name="dir"></param>
    public IEnumerator fn_MoveHero(int oID, int dir, bool isSkill = false)
    {
        // Skill-driven moves skip the sound check here and also skip the hand animation further
        // down.
        if (!isSkill)
        {
            // The value is only used to decide whether the sound plays.
            int XinChengAdd = skl_GetAddAP_XC_Hero();     //行动点                 
            if (XinChengAdd > 0)
            {
                MainScript.fn_PlayGlobalSound(MainScript.Sound_SkillWeaken);
            }
        }
        MainScript.fn_PlaySound(MainScript.Sound_WoodShaky);     //播放音效
        // Quarter highlights are cleared before HeroPos changes, so fn_ClearQuarters still sees
        // the old hero cells.
        fn_ClearQuarters();

        // Both hero cells shift together, so the two-cell span keeps its width. The grid index
        // moves by the unflipped dir.
        HeroPos1 += dir;
        HeroPos2 += dir;

        if (Player.name == "Player2")
        {
            // Only the world-space direction is mirrored for Player2. For example, dir = 1 moves
            // the grid columns +1 but moves Player2's model toward −x.
            dir *= -1;
        }
        Debug.Log("移动主将：" + Player.name + "  方向：" + dir);

        // When the mover is not the player and this is not a skill move, a hand motion is shown
        // and the step waits for the zoom before the hero moves.
        if (!AVATAR.isPlayer() && !isSkill)
        {
            // The hand starts half a unit ahead of the hero on the side it moves toward.
            Vector3 HeroFirstPos = HeroTrans.position + new Vector3(dir > 0 ? 0.5f : -0.5f, 0, 0);
            StartCoroutine(MainScript.IE_HandMotion(HeroFirstPos, HeroFirstPos + new Vector3(dir, 0, 0)));
            yield return StartCoroutine(MainScript.Wait_HandZoomTime());
        }

        // Each call moves the model exactly one world unit along x.
        Vector3 DestPos = HeroTrans.position + new Vector3(dir, 0, 0);
        // Vector3.MoveTowards lands exactly on DestPos, so the equality test ends the loop. At 5
        // units per second, one step takes about 0.2 s of scaled time.
        while (HeroTrans.position != DestPos)
        {
            HeroTrans.position = Vector3.MoveTowards(HeroTrans.position, DestPos, Time.deltaTime * 5);
            // The call-help button and warning mark are moved every frame so they stay attached to
            // the sliding hero.
            fn_CallHelpBtn_Follow();
            fn_TanHao_Follow();
            yield return null;
        }
        // Warnings are checked again only after the hero has reached its new cell.
        skl_CheckHeroWarning();
    }

    private void fn_SetCallHelpButton_Init()
    {
        bool isActiveCall = fn_GetActiveCall();
        Debug.Log("fn_SetCallHelpButton_Init  isActiveCall:" + isActiveCall);
        if (isActiveCall)
        {
            // A value above 0 in the current hero's info entry for the 调动 ability picks the button
            // variant that lets the player choose a position.
            bool IsAddLoc = AVATAR.GetHeroInfoDict(AVATAR.CurHeroID_Base)[AVATAR.GetAbilityName_ByType((int)SoldierScript.AbilityType.调动)] > 0;
            // Exactly one of the two call buttons is shown, and the cancel button always starts
            // hidden.
            Button_CallForHel_Parent.SetActive(true);
            Button_CallForHel_Parent.transform.Find("Button_CallForHelp").gameObject.SetActive(!IsAddLoc);
            Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Pos").gameObject.SetActive(IsAddLoc);
            Button_CallForHel_Parent.transform.Find("Button_CallForHelp_Cancel").gameObject.SetActive(false);
        }
        else
        {
            Button_CallForHel_Parent.SetActive(false);
        }

    }

    private void fn_CallHelpBtn_Follow()
    {
        // Only player 1 has the on-screen button, and the null check protects against the case
        // where it is not set.
        if (fn_isPlayer1() && Button_CallForHel_Parent != null)
        {
            //求UI坐标系上某个点所对应的3D空间位置
            Vector2 BtPos = UI.inst.fn_GetRealPos(mainCamera.WorldToScreenPoint(HeroTrans.position), true);
            // A fixed UI offset is subtracted from the hero's UI position. For example, a hero at
            // (500, 600) places the button at (140, 55).
            Vector2 AdvanceCoorRight = new Vector2(360, 545);
            Vector2 FinalPos = BtPos - AdvanceCoorRight;
            Button_CallForHel_Parent.GetComponent<RectTransform>().anchoredPosition = FinalPos;
        }
    }
    /// <summary>
    /// 设置宿舍层级的站位显示状态
    /// </summary>
    /// <param name="State"></param>
    public void fn_SetHeroBlockColor(BlockScript.DisplayState State)
    {
        // Row 6 is the hero row, and the hero covers both columns HeroPos1 and HeroPos2.
        Blocks[HeroPos1, 6].fn_ChangeDisplayState(State);
        Blocks[HeroPos2, 6].fn_ChangeDisplayState(State);
    }

    //显示宿舍层于主将两侧的block       不越界时才显示
    public void fn_ShowQuartersSide()
    {
        // Columns are 0..5. The left neighbour is shown only when it exists, and the right one
        // only while HeroPos2 < 5, so the index never passes 5.
        if (HeroPos1 > 0)
        {
            Blocks[HeroPos1 - 1, 6].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
        if (HeroPos2 < 5)
        {
            Blocks[HeroPos2 + 1, 6].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }

    /// <summary>
    /// 弓箭/方士直接杀死英雄使用并显示减速
    /// </summary>
    /// <param name="HeroDamage"></param>
    /// <returns></returns>
    public bool fn_KillHeroSelf_SlowTime(int HeroDamage)
    {
        // Damage is not applied here. The method only predicts the kill and starts slow motion.
        bool isKillHero = false;
        // A hero already at 0 or fewer hit points never triggers slow motion again.
        if (HitPoint > 0)
        {
            isKillHero = fn_TestKillHero(HeroDamage);
            if (isKillHero)
            {
                fn_OnSlowTime(true);
                MainScript.shell_StartLineWave(HeroTrans);
            }
        }
        return isKillHero;
    }

    public void fn_OnSlowTime(bool OnOff)
    {
        // Time.timeScale is global, so 0.1 slows every scaled timer and coroutine that uses
        // Time.deltaTime, and false restores normal speed.
        Time.timeScale = OnOff ? 0.1f : 1;
    }

    /// <summary>
    /// 计算英雄受到的伤害是否会导致士气扣为0
    /// </summary>
    /// <param name="Damage"></param>
    /// <returns></returns>
    public bool fn_TestKillHero(int Damage)
    {
        // Killing damage includes the exact amount. For example, HitPoint 5 and Damage 5 gives
        // true.
        return HitPoint - Damage <= 0;
    }
    /// <summary>
    /// 敌方士兵攻击英雄
    /// </summary>
    /// <param name="Damage"></param>
    /// <param name="FrontAttack"></param>
    public void fn_SoldierAttackHero(int Damage, bool FrontAttack)
    {
        // Damage is always applied. Smoke and knockback are added only for front attacks.
        fn_GeneralHeroDamage(Damage, FrontAttack);
        if (FrontAttack)
        {
            fn_SmokeShow();
            StartCoroutine(IE_HeroBeatBack());
        }
    }
    /// <summary>
    /// 士兵攻击英雄时 石头溅起烟尘粒子
    /// </summary>
    private void fn_SmokeShow()
    {
        Transform SmokeTrans = HeroTrans.FindChild("PS_Dirt");
        // Random.Range with ints excludes the upper bound, so the dust turns by 0 to 179 degrees
        // around Y each time.
        SmokeTrans.Rotate(0, Random.Range(0, 180), 0);
        ParticleSystem SmokePS = SmokeTrans.GetComponent<ParticleSystem>();
        // Stop before Play restarts the particle burst even if the previous one is still playing.
        SmokePS.Stop();
        SmokePS.Play();
    }

    public IEnumerator IE_HeroBeatBack()
    {
        float StartZ = HeroTrans.position.z;
        // The push points away from z = 0, toward the hero's own side.
        float MultiAmount = StartZ > 0 ? 1.5f : -1.5f;
        float Delay = 0;
        float ShowTime = 0.08f;
        while (Delay < ShowTime)
        {
            Delay += Time.deltaTime;
            // Clamping to ShowTime makes the last frame land exactly on StartZ ± 0.12, which is
            // 1.5 × 0.08.
            if (Delay > ShowTime)
            {
                Delay = ShowTime;
            }
            // Only z changes, so a horizontal move running at the same time in fn_MoveHero keeps
            // its x.
            HeroTrans.position = new Vector3(HeroTrans.position.x, HeroTrans.position.y, StartZ + (MultiAmount * Delay));
            yield return null;
        }
    }
    /// <summary>
    /// 英雄被击后回到初始位置
    /// </summary>
    /// <returns></returns>
    public IEnumerator IE_ResetOppPos()
    {
        // IE_ResetOppPos undoes the IE_HeroBeatBack offset at 2 units per second.
        // Mathf.MoveTowards reaches HeroInitZ exactly, so the loop ends.
        while (HeroTrans.position.z != HeroInitZ)
        {
            HeroTrans.position = new Vector3(HeroTrans.position.x, HeroTrans.position.y, Mathf.MoveTowards(HeroTrans.position.z, HeroInitZ, Time.deltaTime * 2));
            yield return null;
        }
    }

    /// <summary>
    /// 圣墙机制  伤害过后显示
    /// </summary>
    /// <returns></returns>
    private IEnumerator IE_ShowPearlDef()
    {
        float delay = 0;
        float ShowTime = 0.2f;
        while (delay < ShowTime)
        {
            delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0f, ShowTime);
            // Rate is a triangle wave that goes 0 → 1 → 0 over 0.2 s. At 0.1 s Rate is 1, so the
            // wall sits 0.5 units lower, and at 0.2 s it is back at WallBasePos.
            float Rate = 1f - Mathf.Abs(delay / ShowTime * 2f - 1f);
            PS_LightWall.transform.position = WallBasePos + new Vector3(0, Rate * -0.5f, 0);
            yield return null;
        }
    }

    /// <summary>
    /// 只伤害英雄且不翻动棋子
    /// </summary>
    /// <param name="Damage"></param>
    /// <param name="isFrontAttack"></param>
    public void fn_GeneralHeroDamage(int Damage, bool isFrontAttack)
    {
        // HP is changed first, so everything after this line, including the log and the death
        // check at the end, reads the reduced HitPoint.
        fn_UpdatePlayerHP(-Damage);
        Debug.Log("--伤害主将--  血量：" + HitPoint + "  伤害：" + Damage + "  击杀：" + (HitPoint - Damage <= 0) + "  剩余HitPoint:" + HitPoint);//
        Vector2 fromPos = fn_GetObjectViewCoord(HeroTrans);
        Vector2 toPos = fn_GetRectViewCoord(BT_Power);
        // In skill power mode, damage taken adds power at twice the damage. For example, a damage
        // of 3 gives 6, which flies from the hero toward BT_Power.
        if (isSkillPowerMode)
        {
            fn_UpdatePower(Localization.Get("IDS_BATTLE_PowerDamage"), Damage * 2, true, fromPos, toPos);
        }
        // A zero-damage hit still runs the power and shake logic but skips the portrait flash.
        if (Damage != 0)
        {
            fn_DamageHeroShow();
        }
        // Shake runs on a front attack, or on any hit that leaves the hero at 0 or fewer HP.
        if (isFrontAttack || HitPoint <= 0)
        {
            StartCoroutine(fn_VibrateFX());
        }
    }

    /// <summary>
    /// 正面攻击或死亡时震动，摄像头抖动延迟一帧
    /// </summary>
    /// <returns></returns>
    private IEnumerator fn_VibrateFX()

    {
        // Device vibration depends on the global shake setting. Camera shake waits one frame and
        // does not depend on that setting.
        if (MainScript.isUseAttackShake)       //点击震动
        {
            Handheld.Vibrate();
        }
        yield return null;
        // The camera does not shake while WavePlane is active.
        if (MainScript.WavePlane.gameObject.activeSelf == false)     //摄像头抖动
        {
            Camera.main.GetComponent<ShakeCamera>().shakeCamera(oppScript.AttackHeroOderID);
        }
    }

    private void fn_DamageHeroShow()
    {
        // The coroutine is started and stopped by name, so a new hit cancels the running flash.
        // curHeroDamageColorValue is a field, so the new flash continues from the current tint
        // instead of starting from white.
        StopCoroutine("IE_DamageHeroShow");
        StartCoroutine("IE_DamageHeroShow");               //酋领闪白时红色闪一下
    }
    private IEnumerator IE_DamageHeroShow()
    {
        Color lastColor = new Color(1f, 0.3f, 0.2f, 1);
        float fromPosX = 0;
        float FinalPosY = Img_HeroPic.rectTransform.anchoredPosition.y;
        float fromRz = 0;
        // The rise runs at 20 per second, about 0.05 s, then there is a 0.05 s hold, then the fall
        // runs at 10 per second, about 0.1 s. Color.Lerp and Mathf.Lerp clamp t, so overshooting
        // past 1 or 0 does not overshoot the tint, the shift or the tilt.
        while (curHeroDamageColorValue < 1)
        {
            curHeroDamageColorValue += Time.deltaTime * 20;
            Img_HeroPic.color = Color.Lerp(Color.white, lastColor, curHeroDamageColorValue);
            // At the peak the portrait is shifted 5 units right and tilted −1 degree, and y stays
            // at its starting value.
            Img_HeroPic.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(fromPosX, 5f, curHeroDamageColorValue), FinalPosY); ;
            Img_HeroPic.rectTransform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(fromRz, -1f, curHeroDamageColorValue));
            yield return null;
        }
        yield return new WaitForSeconds(0.05f);
        while (curHeroDamageColorValue > 0)
        {
            curHeroDamageColorValue -= Time.deltaTime * 10;
            Img_HeroPic.color = Color.Lerp(Color.white, lastColor, curHeroDamageColorValue);
            Img_HeroPic.rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(fromPosX, 5f, curHeroDamageColorValue), FinalPosY); ;
            Img_HeroPic.rectTransform.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(fromRz, -1f, curHeroDamageColorValue));
            yield return null;
        }
    }

    /// <summary>
    /// 左键按下拖拽箭头大小
    /// </summary>
    void fn_DragArrow_Scale()
    {
        // The arrow runs from PickBlock_1's screen position to the cursor, so PickBlock_1 must be
        // set before this is called.
        fn_DragArrow(Camera.main.WorldToScreenPoint(PickBlock_1.position), Input.mousePosition);
    }

    // Update is called once per frame
    void Update()
    {
        // A right click runs AI simulation 6 whether or not it is this side's turn.
        if (Input.GetMouseButtonDown(1) && AVATAR != null)          // AI模拟
        {
            AVATAR.reqDebugAISimulation(6);
            Debug.Log("LevelRankID:" + AVATAR.LevelRankID);
        }

        // Player 1's press is recorded before the ActivePlayer branch, so PickBlock_1 is already
        // up to date when the press handling below reads it.
        if (fn_isPlayer1() && Input.GetMouseButtonDown(0) && Input.touchCount <= 1)     // 按下
        {
            PickBlock_1 = RayPick();
        }

        if (ActivePlayer)                         // 是玩家进行的操作
        {
            // Keypad 0–7 each call reqDebugAISimulation with the matching index.
            if (Input.GetKeyDown(KeyCode.Keypad0))
            {
                AVATAR.reqDebugAISimulation(0);
            }

            if (Input.GetKeyDown(KeyCode.Keypad1))
            {
                AVATAR.reqDebugAISimulation(1);
            }

            if (Input.GetKeyDown(KeyCode.Keypad2))
            {
                AVATAR.reqDebugAISimulation(2);
            }

            if (Input.GetKeyDown(KeyCode.Keypad3))
            {
                AVATAR.reqDebugAISimulation(3);
            }
            if (Input.GetKeyDown(KeyCode.Keypad4))
            {
                AVATAR.reqDebugAISimulation(4);
            }
            if (Input.GetKeyDown(KeyCode.Keypad5))
            {
                AVATAR.reqDebugAISimulation(5);
            }
            if (Input.GetKeyDown(KeyCode.Keypad6))
            {
                AVATAR.reqDebugAISimulation(6);
            }
            if (Input.GetKeyDown(KeyCode.Keypad7))
            {
                AVATAR.reqDebugAISimulation(7);
            }

            // The remaining keys call AVATAR debug requests. Most of them pass a fixed layout name
            // to reqDebugAlignment.
            if (Input.GetKeyDown(KeyCode.Space))         // 换兵
            {
                AVATAR.reqDebugResetBarrack();
            }

            if (Input.GetKeyDown(KeyCode.P))
            {
                AVATAR.reqDebugHeroPowerAdd();
            }
            if (Input.GetKeyDown(KeyCode.A))      //增加行动点
            {
                AVATAR.reqDebugResetActionPoint();
            }

            if (Input.GetKeyDown(KeyCode.BackQuote))
            {
                AVATAR.reqDebugAlignment("TempCreateArray0");
            }
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                AVATAR.reqDebugAlignment("TempCreateArray");
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                AVATAR.reqDebugAlignment("TempCreateArray2");
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                AVATAR.reqDebugAlignment("TempCreateArray3");
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                AVATAR.reqDebugAlignment("TempCreateArray4");
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                AVATAR.reqDebugAlignment("TempCreateArray5");
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                AVATAR.reqDebugAlignment("TempCreateArray6");
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                AVATAR.reqDebugAlignment("TempCreateArray7");
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                AVATAR.reqDebugAlignment("TempCreateArray5Err");
            }

            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_CrossBug");
            }

            if (Input.GetKeyDown(KeyCode.Q))
            {
                AVATAR.reqDebugAlignment("TempCreateArray3x3");
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                AVATAR.reqDebugAlignment("TempCreateArray3x3H");
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_An1");
            }
            if (Input.GetKeyDown(KeyCode.R))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_An2");
            }
            if (Input.GetKeyDown(KeyCode.T))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_An4");
            }
            if (Input.GetKeyDown(KeyCode.Y))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_An4B");
            }

            if (Input.GetKeyDown(KeyCode.Z))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_TeamZ");
            }
            if (Input.GetKeyDown(KeyCode.X))
            {
                AVATAR.reqDebugAlignment("TempCreateArray_TeamZ2");
            }
            if (Input.GetKeyDown(KeyCode.C))
            {
                AVATAR.reqDebugAlignment("TempCreateArrayCT");
            }
            // Presses that RayPick2D resolves to something are ignored here, so the drag never
            // starts on those.
            if (Input.GetMouseButtonDown(0) && Input.touchCount <= 1)                    // 按下拖拽
            {
                // Block_1 is null when the press hit no board transform. fn_IsBlockPickable then
                // receives null.
                BlockScript Block_1 = PickBlock_1 ? PickBlock_1.GetComponent<BlockScript>() : null;    //主要用于点击为空时

                if (RayPick2D() == null)
                {
                    if (!isSkillMode)
                    {
                        // In call-help position mode, a press only starts the drag. The choice is
                        // made on release.
                        if (!isCallHelpPosMode)
                        {
                            fn_StandardDown();
                        }
                        else
                        {
                            MouseDown = true;
                        }
                    }
                    else
                    {
                        // In skill mode, MouseDown is set only for a pickable block, but the skill
                        // still receives the pick and the press event.
                        if (fn_IsBlockPickable(Block_1, true))  // 可选中自己
                        {
                            MouseDown = true;
                        }
                        SkillScript.fn_SetPick1(PickBlock_1);
                        SkillScript.fn_SkillMode_PickDown();
                    }
                    // spaceType 4 is the tutorial case checked in this file. Its hand hint stops
                    // once a drag actually starts.
                    if (MouseDown && spaceType == 4)        // 教学
                    {
                        TutorialBattle.self.fn_StopHandTips();
                    }                    
                }
            }
            // Release is handled only when a press in this branch set MouseDown.
            if (Input.GetMouseButtonUp(0) && Input.touchCount <= 1 && MouseDown)
            {
                fn_DragArrowShow(false, Vector3.zero);
                MouseDown = false;
                fn_SetPickFrameShow(0, null);
                // Releasing with no second block clears every highlight and returns early,
                // skipping the rest of Update for this frame, including the double-click check.
                if (PickBlock_2 == null)     //该情况出现在扒皮技能时选中敌方最强站空地上，进入技能时PickBlock_2为空
                {
                    fn_ClearAllShow();           //拖拽到空地不做改变
                    fn_ResetBlockShow();         //拖地到空地不产生协同与追击效果
                    return;
                }
                else
                {
                    BlockScript Block_2 = PickBlock_2.GetComponent<BlockScript>();
                    if (!isSkillMode)
                    {
                        if (!isCallHelpPosMode)
                        {
                            // The standard release runs as a coroutine, so its effects may finish
                            // on later frames.
                            StartCoroutine(fn_StandardUp());
                        }
                        else
                        {
                            // A call-help target must be pickable. Its column is passed to
                            // Click_CallForHelp.
                            if (fn_IsBlockPickable(Block_2, true))
                            {
                                Click_CallForHelp(Block_2.Coord_X);     //选择了位置，确认指派
                            }
                        }
                    }
                    else
                    {
                        // Hero 魏冉 bypasses the RayPick2D check so that the skill's own ray hit
                        // does not block confirmation.
                        if (RayPick2D() == null || playerHero == PlayerHero.魏冉)       //魏冉技能射线会检测到替换英雄  SkillMode_PickUp技能会连放两次
                        {
                            if (spaceType == 4)
                            { //教学  技能剿匪顺序检测
                                // In the tutorial, release is accepted only on the tutorial's
                                // target area and column. Any other release returns with the skill
                                // still pending.
                                int needPickX = slfBlocks[TutorialBattle.self.pos2].Coord_X;
                                if (fn_IsBlockPickable(Block_2, true) == false || Block_2.AreaID != TutorialBattle.self.area2 || Block_2.Coord_X != needPickX) //教学
                                {
                                    return;                       //需优先点击孤立的兵，否则会卡住，必须拿起再来
                                }
                                TutorialBattle.self.fn_StartHandTips();
                            }
                            SkillScript.fn_isSkillUseable();
                        }
                    }
                }
            }

            // The drag target is re-picked every frame while the button is held.
            if (MouseDown)           // 按住滑动
            {
                Transform ToPickTrans_2 = RayPick();
                if (!isSkillMode)
                {
                    if (!isCallHelpPosMode)
                    {
                        // PickBlock_2 follows the cursor, even onto null, only while a first block
                        // exists. The arrow is drawn either way.
                        if (PickBlock_1)
                        {
                            PickBlock_2 = ToPickTrans_2;
                            fn_StandardDrag();
                        }
                        fn_DragArrow_Scale();
                    }
                    else
                    {
                        // In call-help mode, null picks are ignored so the last valid target stays
                        // selected, and the display is refreshed only when the target changes.
                        if (ToPickTrans_2 != null && PickBlock_2 != ToPickTrans_2)
                        {
                            PickBlock_2 = ToPickTrans_2;
                            fn_CallHelpPickShow(ToPickTrans_2);
                        }
                    }
                }
                else
                {
                    PickBlock_2 = ToPickTrans_2;
                    SkillScript.fn_SetPick2(PickBlock_2);
                    SkillScript.fn_SkillMode_Drag();
                    // The arrow is drawn only when pickOne_DragTow is 2.
                    if (pickOne_DragTow == 2)          //拖拽一方时不做
                    {
                        fn_DragArrow_Scale();
                    }
                }
            }
            else if (!isHidding && AttackArrow.activeSelf)                 //箭头渐隐
            {
                AttackArrow.SetActive(false);
            }
        }

        // The double-click check for soldier info runs for player 1 whether or not it is this
        // side's turn.
        if (fn_isPlayer1() && Input.GetMouseButtonDown(0) && Input.touchCount <= 1)
        {
            if (PickInSoldierInfoOut())          //解决与点击兵营冲突
            {
                InfoShow_Soldier.gameObject.SetActive(false);      //点击到外部时关闭
                if (PickBlock_1 && !isSkillMode)                   //技能模式下不查看
                {
                    // Example: a press at 1.0 s sets the count to 1. A press at 1.2 s makes it 2,
                    // which is within 0.3 s, so info opens and the count resets to 0. If the
                    // second press came at 1.5 s instead, the count would drop back to 1 and that
                    // press would become the new first click.
                    DoubleClickCount++;
                    if (InClickTimeRange())
                    {
                        if (DoubleClickCount == 2)
                        {
                            DoubleClickCount = 0;
                            BlockScript Block_1 = PickBlock_1.GetComponent<BlockScript>();
                            if (Block_1 && Block_1.soldierScript)
                            {
                                fn_OpenSoldierInfo(Block_1.soldierScript.soldierType);
                            }
                        }
                    }
                    else if (DoubleClickCount == 2)
                    {
                        DoubleClickCount = 1;
                    }
                }
            }
            // The timestamp is updated after the check, so InClickTimeRange always compares
            // against the previous press.
            ClickTolerance_Time = Time.time;
        }
    }

    private bool InClickTimeRange()
    {
        // Two presses less than 0.3 s apart count as a double click.
        return Time.time - ClickTolerance_Time < 0.3f;
    }
    /// <summary>
    /// 点击了怪物信息框或关闭按钮或教学框    // 否则返回true，是空地
    /// </summary>
    /// <returns></returns>
    bool PickInSoldierInfoOut()
    {
        // The result can be true only when RayPick2D returns null.
        Transform pickTrans = RayPick2D();
        return RayPick2D() == null && pickTrans != InfoShow_Soldier.transform && pickTrans != InfoShow_Soldier.FindChild("Button_Close") && //怪物框外和按钮
            pickTrans != TutorialBattle.self.TipFrame_Black.transform;   //教学箭头框外
    }

    public void fn_ClearAllShow()
    {
        // Passing 0 resets both boards.
        fn_ClearBlocksShow(0);
        fn_ClearBarrackBlockShow();
        fn_ClearQuarters();
        fn_ShowBattleLine(false);
        if (SkillDragText != null && SkillDragText.gameObject.activeSelf)
        {
            SkillDragText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 呼叫协助模式中的显示
    /// </summary>
    public void fn_CallHelpBackShow()
    {
        // Each column in the hero span is scanned from row 0 upward, and only its first empty cell
        // is lit. For example, with soldiers in rows 0 and 1, row 2 is lit.
        for (int i = HeroPos1; i <= HeroPos2; i++)                                     //呼叫协助时，显示可选的站位
        {
            for (int j = 0; j < LISTNUM_Y; j++)
            {
                if (Blocks[i, j].soldierScript == null)
                {
                    Blocks[i, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    break;
                }
            }
        }
    }

    public void fn_CallHelpPickShow(Transform blockTrans)
    {
        if (blockTrans == null)
        {
            return;
        }
        BlockScript pickScript = blockTrans.GetComponent<BlockScript>();
        // The candidate cells are redrawn first. The picked block is then marked over them, but
        // only if it is pickable.
        fn_CallHelpBackShow();
        if (fn_IsBlockPickable(pickScript, true))
        {
            pickScript.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
        }
    }

    /// <summary>
    /// 士兵换位模式中的显示
    /// </summary>
    public void fn_BarrackShow()
    {
        int EmptyCount = 0;
        // A slot is offered only when the board has at least one empty cell. A full board resets
        // every unlocked slot.
        for (byte i = 0; i < LISTNUM_X; i++)
        {
            for (byte j = 0; j < LISTNUM_Y; j++)
            {
                if (Blocks[i, j].soldierScript == null)
                {
                    EmptyCount++;
                }
            }
        }
        if (EmptyCount > 0)
        {
            for (int j = 0; j < SoldierSlotNum; j++)
            {
                BlockScript block = Barrack.GetChild(j).GetComponent<BlockScript>();
                // LOCK slots are skipped in both branches and keep their state.
                if (block.displayState == BlockScript.DisplayState.LOCK)            // 教学引导不显示禁用兵营
                {
                    continue;
                }
                // A slot is lit only if it holds a child and its soldier's ActionConsume fits in
                // the current ActionPoints. The childCount test runs first, so an empty slot's
                // soldierScript is never read.
                if (Barrack.GetChild(j).childCount > 0 && ActionPoints >= block.soldierScript.ActionConsume)   //兵营中可选中状态
                {
                    block.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                }
                else
                {
                    block.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
            }
        }
        else
        {
            fn_ClearBarrackBlockShow();
        }
    }

    /// <summary>
    /// 清除格子的显示   PlayerSelect  为0 时双方都清除，  为1只清除玩家    为2只清除敌方
    /// </summary>
    /// <param name="PlayerSelect"></param>
    public void fn_ClearBlocksShow(int PlayerSelect)
    {
        for (byte i = 0; i < LISTNUM_Y; i++)
        {
            for (byte j = 0; j < LISTNUM_X; j++)
            {
                // 0 clears both sides, 1 clears only this side, 2 clears only oppBlocks, and any
                // other value clears nothing.
                if (PlayerSelect == 0 || PlayerSelect == 1)
                {
                    Blocks[j, i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
                }
                if (PlayerSelect == 0 || PlayerSelect == 2)
                {
                    oppBlocks[j,i].fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);

                }
            }
        }
    }

    /// <summary>
    /// 清除换兵营按钮的显示
    /// </summary>
    public void fn_ClearBarrackBlockShow()
    {
        for (int j = 0; j < SoldierSlotNum; j++)
        {
            BlockScript block = Barrack.GetChild(j).GetComponent<BlockScript>();
            if (block.displayState != BlockScript.DisplayState.LOCK)
            {
                block.fn_ChangeDisplayState(BlockScript.DisplayState.NORMAL);
            }
        }
    }

    /// <summary>
    /// 显示pickScript周围士兵可攻击的
    /// </summary>
    /// <param name="CurBlock"></param>
    /// <param name="NearBlock"></param>
    void Sub_ShowNearBlock(BlockScript CurBlock, BlockScript NearBlock)
    {
        SoldierScript pickSoldierScript = CurBlock.soldierScript;
        SoldierScript NearSoldier = NearBlock.soldierScript;
        // A neighbour is lit only if it holds a soldier that has Team_Index 0, passes the
        // captivate and traitor checks, and is of a different soldierType from the picked one.
        // CurBlock must hold a soldier.
        if (NearSoldier &&
            NearBlock.soldierScript.Team_Index == 0 &&
                      NearSoldier.fn_NotFlag_Captivate() &&
                      NearSoldier.fn_NotTraitor() &&
                      pickSoldierScript.soldierType != NearBlock.soldierScript.soldierType)
        {
            NearBlock.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }
    /// <summary>
    /// 显示pickScript周围士兵可攻击的
    /// </summary>
    /// <param name="CurBlock"></param>
    public void fn_NearBlockShow(BlockScript CurBlock)
    {
        int Coord_X = CurBlock.Coord_X;
        int Coord_Y = CurBlock.Coord_Y;
        // The bounds 0..5 are fixed here rather than taken from LISTNUM_X or LISTNUM_Y.
        if (Coord_X - 1 >= 0)
        {
            Sub_ShowNearBlock(CurBlock, Blocks[Coord_X - 1, Coord_Y]);
        }
        if (Coord_X + 1 <= 5)
        {
            Sub_ShowNearBlock(CurBlock, Blocks[Coord_X + 1, Coord_Y]);
        }
        if (Coord_Y - 1 >= 0)
        {
            Sub_ShowNearBlock(CurBlock, Blocks[Coord_X, Coord_Y - 1]);
        }
        if (Coord_Y + 1 <= 5)
        {
            Sub_ShowNearBlock(CurBlock, Blocks[Coord_X, Coord_Y + 1]);
        }
    }

    public void fn_SelectedTeamShow(BlockScript PickScript)
    {
        int Team_Index = PickScript.soldierScript.Team_Index;
        // An even Team_Index means a row team, so the method scans along X at the picked Y. An odd
        // index means a column team, so it scans along Y. Team_Index 0 counts as even.
        if (Team_Index % 2 == 0)
        {
            for (int i = 0; i < LISTNUM_X; i++)
            {
                if (Blocks[i, PickScript.Coord_Y].soldierScript && Blocks[i, PickScript.Coord_Y].soldierScript.Team_Index == Team_Index)
                {
                    Blocks[i, PickScript.Coord_Y].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                }
            }
        }
        else
        {
            for (int i = 0; i < LISTNUM_Y; i++)
            {
                if (Blocks[PickScript.Coord_X, i].soldierScript && Blocks[PickScript.Coord_X, i].soldierScript.Team_Index == Team_Index)
                {
                    Blocks[PickScript.Coord_X, i].fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                }
            }
        }
    }
    private void Sub_TeamMoveBlockShow(BlockScript Block, int TeamNum)
    {
        SoldierScript Soldier = Block.soldierScript;
        // A block is a valid move target when it is empty, or when it holds a soldier with
        // Team_Index 0 that passes fn_NotFlag_Captivate.
        if (Soldier == null || 
            (Soldier && Soldier.Team_Index == 0 && Soldier.Team_Index != TeamNum && Soldier.fn_NotFlag_Captivate()))
        {
            Block.fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
        }
    }
    private bool Sub_isTeamSideNotMove(SoldierScript Soldier)
    {
        // True means the soldier blocks movement: it belongs to a team (index above 0), or it
        // fails the captivate check. An empty block never blocks.
        return Soldier && (Soldier.Team_Index > 0 || Soldier.fn_NotFlag_Captivate() == false);
    }
    private bool Test_Team_NotJiHua(SoldierScript CurSoldierScript, int TeamNum)
    {
        // Only members of the given team whose bf_JiHua is false can move or light cells.
        return CurSoldierScript && CurSoldierScript.Team_Index == TeamNum && CurSoldierScript.bf_JiHua == false;
    }
    // 需排除计划，炮，第二行或列，不属于玩家
    public void fn_TeamMoveRangeBlockShow(BlockScript CurBlock)
    {
        int Team_Index = CurBlock.soldierScript.Team_Index;  // 1 为 偶数行 2为 奇数列
        bool EvenRow = Team_Index % 2 == 0;
        SoldierScript Soldier;
        if (EvenRow)                  // 偶数行
        {
            // Both directions start open. A PAO member sitting at the board edge, or next to a
            // blocking cell above or below, closes that direction for the whole row.
            bool CanFrontMove = true;
            bool CanBackMove = true;
            for (int i = 0; i < LISTNUM_X; i++)         // 玩家横向一行
            {
                Soldier = Blocks[i, CurBlock.Coord_Y].soldierScript;
                if (Test_Team_NotJiHua(Soldier, Team_Index))
                {
                    //周围空虚且不能作为炮台移动目标
                    if (i > 0 )
                    {
                        // Each movable member lights its left and right neighbours, so the row's
                        // ends and any gaps inside it become targets.
                        Sub_TeamMoveBlockShow(Blocks[i - 1, CurBlock.Coord_Y], Team_Index);                      //任意两师行左边
                    }
                    if (i < LISTNUM_X - 1)
                    {
                        Sub_TeamMoveBlockShow(Blocks[i + 1, CurBlock.Coord_Y], Team_Index);
                    }

                    if (Soldier.soldierType == SoldierScript.SoldierType.PAO)            // 有炮兵不是首/尾
                    {
                        if (CurBlock.Coord_Y == 0)
                        {
                            CanFrontMove = false;
                        }
                        else if (Sub_isTeamSideNotMove(Blocks[i, CurBlock.Coord_Y - 1].soldierScript))
                        {
                            CanFrontMove = false;
                        }

                        if (CurBlock.Coord_Y == LISTNUM_Y - 1)
                        {
                            CanBackMove = false;
                        }
                        else if (Sub_isTeamSideNotMove(Blocks[i, CurBlock.Coord_Y + 1].soldierScript))
                        {
                            CanBackMove = false;
                        }
                    }
                }
            }
            //只有一个且是炮兵，不管是否靠边都可以
            if (CurBlock.soldierScript.soldierType == SoldierScript.SoldierType.PAO)
            {
                for (int i = 0; i < LISTNUM_X; i++)         // 玩家横向一行
                {
                    Soldier = Blocks[i, CurBlock.Coord_Y].soldierScript;
                    if (Test_Team_NotJiHua(Soldier, Team_Index))
                    {                   
                        if (CanFrontMove)
                        {
                            Blocks[i, CurBlock.Coord_Y - 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        }
                        if (CanBackMove)
                        {
                            Blocks[i, CurBlock.Coord_Y + 1].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                        }
                    }
                }
            }

        }
        else //奇数列
        {
            // In this branch the flags become true when any member has a blocking neighbour on
            // that side. The next loop lights that side only while the flag is still false.
            bool CanLeftMove = false;
            bool CanRightMove = false;
            for (int j = 0; j < LISTNUM_Y; j++)             // 玩家纵向一行
            {
                Soldier = Blocks[CurBlock.Coord_X, j].soldierScript;
                if (Test_Team_NotJiHua(Soldier, Team_Index))
                {               
                    if (CurBlock.Coord_X > 0 && Sub_isTeamSideNotMove(Blocks[CurBlock.Coord_X - 1, j].soldierScript))
                    {
                        CanLeftMove = true;
                    }
                    if (CurBlock.Coord_X < LISTNUM_X - 1 && Sub_isTeamSideNotMove(Blocks[CurBlock.Coord_X + 1, j].soldierScript))
                    {
                        CanRightMove = true;
                    }
                }
            }

            for (int j = 0; j < LISTNUM_Y; j++)             // 玩家纵向一行
            {
                Soldier = Blocks[CurBlock.Coord_X, j].soldierScript;
                if (Test_Team_NotJiHua(Soldier, Team_Index))
                {
                      
                    // Example: in a column team at X = 2, if no member has a blocking cell at X =
                    // 1, every member lights its X = 1 cell. If even one member is blocked there,
                    // none of them does.
                    if (!CanLeftMove && CurBlock.Coord_X > 0)
                    {
                        Blocks[CurBlock.Coord_X - 1, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    if (!CanRightMove && CurBlock.Coord_X + 1 < LISTNUM_X)
                    {
                        Blocks[CurBlock.Coord_X + 1, j].fn_ChangeDisplayState(BlockScript.DisplayState.HIGHLIGHT);
                    }
                    //如果自己是炮，周围都设置
                    if (Soldier.soldierType == SoldierScript.SoldierType.PAO)
                    {
                        if (j > 0)
                        {
                            Sub_TeamMoveBlockShow(Blocks[CurBlock.Coord_X, j - 1], Team_Index);
                        }
                        if (j < LISTNUM_Y - 1)
                        {
                            Sub_TeamMoveBlockShow(Blocks[CurBlock.Coord_X, j + 1], Team_Index);
                        }
                    }
                }
            }

        }
    }
}
