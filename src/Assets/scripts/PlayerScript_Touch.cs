/*
 * Handles touch and mouse input on a grid of blocks and runs the chosen action. On press,
 * fn_StandardDown checks the picked block, action points and tutorial limits, picks an operaMode
 * and highlights legal targets. While dragging, fn_StandardDrag updates the pick frame and the
 * swipe slider that arms an attack. On release, fn_StandardUp sends the action through the
 * matching AVATAR request and runs the local handler with the same arguments, then
 * fn_ResetBlockShow redraws the board and returns operaMode to NONE. The three steps share
 * PickBlock_1, PickBlock_2, operaMode, TouchOK, Attackable and SliderAmount, so they must run in
 * press, drag, release order.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public partial class PlayerScript : MonoBehaviour
{
    #region fn_TeamMove()
    /// <summary>
    /// 群体移动
    /// </summary>
	public IEnumerator fn_TeamMove(BlockScript CurBlock, BlockScript DestBlock)
	{
		// Even team indices are handled as teams lying along a row (the loops below scan x at a
		// fixed Coord_Y). Odd indices are handled as teams lying along a column (scan y at a fixed
		// Coord_X).
		int TeamNum = CurBlock.soldierScript.Team_Index;
		bool Team_HV = TeamNum % 2 == 0;

		float LongDistance = 0;
		SoldierScript FarSoldier = null;

        // OperateHV is true when a row team stays in its row, or when a column team changes
        // column. The four branches below are: slide a row team one cell along its row; shift a
        // column team sideways by swapping with the destination column; shift a row team to
        // another row by swapping; slide a column team one cell along its column.
        bool OperateHV = true;
        if (Team_HV)
        {
            OperateHV = CurBlock.Coord_Y == DestBlock.Coord_Y;
        }
        else
        {
            OperateHV = !(CurBlock.Coord_X == DestBlock.Coord_X);
        }

        if (OperateHV)
		{
            if (Team_HV)
            {
                // DirValue is the one-cell step toward the destination: -1 to the left, +1
                // otherwise.
                int DirValue = DestBlock.Coord_X < CurBlock.Coord_X ? -1 : 1;
                int TeamCount = 0;
                int Coord_Y = CurBlock.Coord_Y;
                BlockScript SingleBlock = null;
                for (int x = 0; x < LISTNUM_X; x++)
                {
                    BlockScript LoopCurBlock = Blocks[x, Coord_Y];
                    if (LoopCurBlock.soldierScript && LoopCurBlock.soldierScript.Team_Index == TeamNum)
                    {
                        TeamCount++;
                        FarSoldier = LoopCurBlock.soldierScript;
                        LongDistance = 1;
                        // Each member steps one cell in DirValue. All move coroutines start at
                        // once, so soldiers moving into cells that are being vacated animate
                        // together.
                        BlockScript sideBlock = Blocks[x + DirValue, Coord_Y];
                        StartCoroutine(LoopCurBlock.soldierScript.fn_MoveTo(sideBlock));
                        // A single soldier (Team_Index 0) in a cell being entered gets pushed out.
                        // Because x ascends, the last such soldier found is the one kept.
                        if (sideBlock.soldierScript && sideBlock.soldierScript.Team_Index == 0)
                        {
                            SingleBlock = sideBlock;
                        }
                    }
                }
                if (SingleBlock && SingleBlock.soldierScript)
                {
                    // The pushed soldier jumps behind the team. Example: members at x=1,2,3 moving
                    // right (DirValue 1) push a single at x=4, so FinalDistX = 4 - 3*1 = 1, the
                    // cell the rearmost member left.
                    int FinalDistX = SingleBlock.Coord_X - (TeamCount * DirValue);
                    // FarSoldier and LongDistance are passed by ref, so this call may change which
                    // soldier the wait loop at the end watches.
                    fn_GetLongestDistance(SingleBlock.Coord_X, SingleBlock.Coord_Y, FinalDistX, Coord_Y, ref LongDistance, ref FarSoldier);
                    StartCoroutine(SingleBlock.soldierScript.fn_MoveTo(Blocks[FinalDistX, Coord_Y]));
                }
            }
            else
            {
                for (int y = 0; y < LISTNUM_Y; y++)
                {
                    // LoopDestBlock sits in the same row y as the member but in the destination
                    // column.
                    BlockScript LoopCurBlock = Blocks[CurBlock.Coord_X, y], LoopDestBlock = Blocks[DestBlock.Coord_X, y];
                    if (LoopCurBlock.soldierScript != null && LoopCurBlock.soldierScript.Team_Index == TeamNum)
                    {
                        // Both branches move the member the same way. Only the occupied case also
                        // sends the occupant back into the vacated cell, which makes it a swap.
                        if (LoopDestBlock.soldierScript == null)//destination block without soldier
                        {
                            FarSoldier = LoopCurBlock.soldierScript;
                            StartCoroutine(LoopCurBlock.soldierScript.fn_MoveTo(LoopDestBlock));
                        }
                        else
                        {
                            FarSoldier = LoopCurBlock.soldierScript;
                            StartCoroutine(LoopCurBlock.soldierScript.fn_MoveTo(LoopDestBlock));
                            StartCoroutine(LoopDestBlock.soldierScript.fn_MoveTo(LoopCurBlock));
                        }
                    }
                }
            }
		}
        else
        {
            if (Team_HV)
            {
                for (int x = 0; x < LISTNUM_X; x++)
                {
                    // LDestBlock keeps the member's column and takes the destination row, so each
                    // member swaps with whatever stands in that cell.
                    BlockScript LCurBlock = Blocks[x, CurBlock.Coord_Y], LDestBlock = Blocks[LCurBlock.Coord_X, DestBlock.Coord_Y];
                    if (LCurBlock.soldierScript && LCurBlock.soldierScript.Team_Index == TeamNum)
                    {
                        FarSoldier = LCurBlock.soldierScript;
                        StartCoroutine(LCurBlock.soldierScript.fn_MoveTo(LDestBlock));
                        if (LDestBlock.soldierScript)
                        {
                            StartCoroutine(LDestBlock.soldierScript.fn_MoveTo(LCurBlock));//移动目标士兵
                        }
                    }
                }
            }
            else//U-HV
            {
                // FBValue is the one-cell step along the column toward the destination: -1 when
                // the destination has a smaller Coord_Y, +1 otherwise.
                int FBValue = DestBlock.Coord_Y < CurBlock.Coord_Y ? -1 : 1;
                int TeamCount = 0;
                BlockScript SingleBlock = null;
                for (int y = 0; y < LISTNUM_Y; y++)
                {
                    BlockScript LoopCurBlock = Blocks[CurBlock.Coord_X, y];
                    if (LoopCurBlock.soldierScript && LoopCurBlock.soldierScript.Team_Index == TeamNum)
                    {
                        TeamCount++;
                        FarSoldier = LoopCurBlock.soldierScript;
                        LongDistance = 1;
                        BlockScript sideBlock = Blocks[CurBlock.Coord_X, y + FBValue];
                        StartCoroutine(LoopCurBlock.soldierScript.fn_MoveTo(sideBlock));
                        // As in the row case, the last single soldier in a cell being entered
                        // (scanning y upward) is the one displaced.
                        if (sideBlock.soldierScript && sideBlock.soldierScript.Team_Index == 0)
                        {
                            SingleBlock = sideBlock;
                        }
                    }
                }
                if (SingleBlock && SingleBlock.soldierScript)
                {
                    // Example: members at y=2,3 moving with FBValue 1 push a single at y=4, so
                    // FinalDistY = 4 - 2*1 = 2, behind the team.
                    int FinalDistY = SingleBlock.Coord_Y - (TeamCount * FBValue);
                    fn_GetLongestDistance(SingleBlock.Coord_X, SingleBlock.Coord_Y, CurBlock.Coord_X, FinalDistY, ref LongDistance, ref FarSoldier);
                    StartCoroutine(SingleBlock.soldierScript.fn_MoveTo(Blocks[CurBlock.Coord_X, FinalDistY]));
                }
            }
        }
        // Only FarSoldier is polled. The caller resumes once that soldier's isMoving is false,
        // even if other started moves are still running.
        while (FarSoldier.isMoving)//等待移动完毕
        {
            yield return null;
        }
    }
    #endregion

    #region 操作处理
    /// <summary>
    /// Casts up to 100 units from the camera through the mouse position. The mask drops the
    /// SoldierPlayer1, SoldierPlayer2 and Hole layers, so soldiers and holes do not block the block
    /// beneath them. If nothing is hit, the default RaycastHit's transform is null.
    /// </summary>
    Transform RayPick()
	{
        Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit rh;
        Physics.Raycast(r, out rh, 100f, ~((1 << LayerMask.NameToLayer("SoldierPlayer1")) | (1 << LayerMask.NameToLayer("SoldierPlayer2")) | (1 << LayerMask.NameToLayer("Hole"))));
        return rh.transform;
	}

    /// <summary>
    /// Raycasts UI graphics under the mouse through MainScript.GR. It returns the first result's
    /// transform, or null when the list is empty. fn_TestTutorialPick uses a null result to mean no
    /// UI covers the board.
    /// </summary>
    Transform RayPick2D()
    {
        PointerEventData eventData = new PointerEventData(EvtSys);
        eventData.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        MainScript.GR.Raycast(eventData, results);
        return results.Count > 0 ? results[0].gameObject.transform : null;
    }

    /// <summary>
    /// Reads the first touch's finger id, so at least one active touch is required when this is
    /// called.
    /// </summary>
    bool IsPointerOverGameObject2D()
    {
        bool isOverUI = false;
        if (EvtSys.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
        {
            isOverUI = true;
        }
        return isOverUI;
    }

    /// <summary>
    /// Same test as fn_IsBlockPickable but without SELFSELECT. fn_StandardUp uses it so that
    /// releasing on the block that was picked does not count as an action.
    /// </summary>
    public bool fn_IsBlockPickable_NotSel(BlockScript blockScript)
    {
        return blockScript && (blockScript.displayState == BlockScript.DisplayState.HIGHLIGHT ||
            blockScript.displayState == BlockScript.DisplayState.ENABLEGO ||
            blockScript.displayState == BlockScript.DisplayState.ATTACK);
    }
    public bool fn_IsBlockPickable(BlockScript blockScript, bool isShieldSelfselect = true)
	{
        return blockScript && (blockScript.displayState == BlockScript.DisplayState.HIGHLIGHT ||
            blockScript.displayState == BlockScript.DisplayState.ENABLEGO ||
            blockScript.displayState == BlockScript.DisplayState.ATTACK ||
            blockScript.displayState == BlockScript.DisplayState.SELFSELECT);
	}

    /// <summary>
    /// Starts a team drag. It zeroes the swipe accumulator, disarms the attack, and puts the attack
    /// arrow on PickBlock_1's screen position. The arrow is turned 180 degrees for the non-player-1
    /// side, matching the negative threshold in fn_TouchTestDrag.
    /// </summary>
    void fn_TouchDown()
    {
        InitTouchPosY = Input.mousePosition.y;
        Attackable = false;

        SliderAmount = 0;
        AttackArrow.GetComponent<RectTransform>().position = Camera.main.WorldToScreenPoint(PickBlock_1.position);
        AttackArrow.transform.eulerAngles = fn_isPlayer1() ? Vector3.zero : Vector3.forward * 180;
        AttackArrow.GetComponent<Image>().color = Color.white;
    }

    void fn_TouchTestDrag()
    {
        // The swipe only counts for a team pick that fn_StandardDown marked Attackable, and only
        // once the pointer's y differs from the baseline. Whenever this gate fails, the baseline
        // follows the pointer.
        if (PickBlock_1 && PickBlock_1.GetComponent<BlockScript>() && operaMode == OperaMode.TEAMOPERATE &&
            Attackable && InitTouchPosY != Input.mousePosition.y)
        {
            // Vertical motion is scaled to a 720-pixel-high screen and then decayed by 0.9 per
            // call, so only a sustained swipe builds up. Example: a steady Mouse Y of 10 on a
            // 720-high screen gives 9, 17.1, 24.39, 30.95, which passes 30 on the fourth call. The
            // value levels off at 90.
            SliderAmount += Input.GetAxis("Mouse Y") * (Screen.height / 720f);
            SliderAmount *= 0.9f;
            // Player 1 arms by swiping upward (positive). The other side arms by swiping downward
            // (below -30). Dropping back inside the band disarms again and hides the arrow.
            if ((fn_isPlayer1() && SliderAmount > 30) || (!fn_isPlayer1() && SliderAmount < -30))
            {
                TouchOK = true;
                AttackArrow.SetActive(true);
            }
            else
            {
                TouchOK = false;
                AttackArrow.SetActive(false);
            }
        }
        else
        {
            InitTouchPosY = Input.mousePosition.y;
        }
    }

    /// <summary>
    /// Animates the arrow after a swipe attack. Delay falls from 1 at 1.6 per second, so the
    /// animation runs about 0.625 s. Alpha is Delay*2, so it only drops below 1 in the second half.
    /// The arrow slides up to 200 units, upward for player 1 and downward otherwise. It stops early
    /// if something else deactivates the arrow. isHidding is true while it runs.
    /// </summary>
    IEnumerator fn_TouchUp_HideArrow()
    {
        Debug.Log("等待隐藏出击箭头");
        isHidding = true;
        AttackArrow.SetActive(true);
        float Delay = 1;
        Vector2 OrgPos = AttackArrow.GetComponent<RectTransform>().anchoredPosition;
        float Dir = (fn_isPlayer1() ? 1 : -1) * 200;
        while (Delay > 0 && AttackArrow.activeSelf)
        {
            AttackArrow.GetComponent<Image>().color = new Color(1, 1, 1, Delay * 2);
            AttackArrow.GetComponent<RectTransform>().anchoredPosition = OrgPos + new Vector2(0, (1 - Delay) * Dir);
            Delay -= Time.deltaTime * 1.6f;
            yield return null;
        }
        AttackArrow.SetActive(false);
        isHidding = false;
    }
    #endregion

    #region DragArrow
    public void fn_DragArrowShow(bool Show_Hide, Vector3 pickStartPos = new Vector3())
    {
        DragArrow.gameObject.SetActive(Show_Hide);
        if (Show_Hide)
        {
            // Converts a screen point to an offset from the screen centre, which is where
            // anchoredPosition is measured from here. When hiding, the default zero vector is
            // ignored.
            DragArrow.anchoredPosition = pickStartPos - new Vector3(Screen.width, Screen.height) / 2;
        }
    }
    public void fn_DragArrow(Vector3 pickStartPos, Vector3 pickCurPos)
    {        
        // Requires a GameObject named Canvas with a CanvasScaler. It is looked up on every call.
        float scaleFactor = GameObject.Find("Canvas").GetComponent<CanvasScaler>().scaleFactor;

        // A 30-pixel dead zone around the press point keeps small jitters from showing the arrow.
        // Moving back inside the zone hides it again.
        if (Vector2.Distance(pickCurPos, pickStartPos) > 30)
        {
            if (!DragArrow.gameObject.activeSelf)
                fn_DragArrowShow(true, pickStartPos);
        }
        else if (DragArrow.gameObject.activeSelf)
            fn_DragArrowShow(false);

        //随着拖动进度久的不同，改变拖拽箭头的外观
        if (DragArrow.gameObject.activeSelf)
        {
            // Turns the stored anchored position back into screen space, so it can be compared
            // with the pointer.
            Vector3 arrowStartPos = DragArrow.anchoredPosition + new Vector2(Screen.width, Screen.height) / 2;
            // Length is the pointer distance plus 10, but never less than 68. Width shrinks
            // linearly with length. Example: a distance of 490 gives a length of 500 and a width
            // of 0.75 * DragArrowOrgW. At a length of 2000 the width would reach zero.
            float DestDist = Mathf.Max(68, 10 + Vector2.Distance(arrowStartPos, pickCurPos));
            float DestW = (1 - DestDist / 2000) * DragArrowOrgW;
            DragArrow.sizeDelta = new Vector2(DestW * scaleFactor, DestDist);

            // Vector2.Angle is unsigned (0 to 180) from straight up. A pointer to the right is
            // mapped to 360 minus the angle, because positive z rotation turns counter-clockwise.
            // Example: pointer straight right gives 90, which becomes 270 and points the up-facing
            // arrow right.
            float RotAngle = Vector2.Angle(pickCurPos - arrowStartPos, new Vector2(0, 1));
            if (pickCurPos.x > arrowStartPos.x)
            {
                RotAngle = 360 - RotAngle;
            }
            DragArrow.eulerAngles = new Vector3(0, 0, RotAngle);
            // The parent is scaled by 1/scaleFactor to cancel the canvas scaling, so the length
            // stays in screen pixels like the pointer distance. The width was multiplied by
            // scaleFactor above to keep its canvas-unit size.
            DragArrow.parent.localScale = Vector3.one / scaleFactor;
        }
    }

    /// <summary>
    /// 超出拖拽范围后，改变箭头颜色，以区分
    /// </summary>
    void fn_ChangeDragArrowColor(bool Show_Hide)
    {
        // True gives opaque white. False gives a translucent pink tint.
        DragArrow.GetComponent<Image>().color = Show_Hide ? new Color(1f, 1f, 1f, 1f) : new Color(1, 0.8f, 0.8f, 0.5f);
    }
    #endregion
    //是否教学可点击
	public bool fn_TestTutorialPick(BlockScript Pick1BlockScript)
	{
        // Once the tutorial is done, or outside guided tutorial levels (spaceType 4 with level
        // above 100), every pick passes.
        if (TutorialBattle.self.isDoneTut)
        {
            return true;
        }
		if (spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100)
		{
			// Only pickable blocks with no UI graphic under the pointer are tested. Anything else
			// passes here and is judged by the caller's own checks.
			if (fn_IsBlockPickable(Pick1BlockScript) && RayPick2D() == null)
            {
                // A focus team exists only when the tutorial's area1 and the block's area are both
                // 1. It is the team of the soldier at slfBlocks[pos1]. A zero DstTeamID means the
                // step targets one block.
                SoldierScript TutorialFocus = Pick1BlockScript.AreaID == TutorialBattle.self.area1 && Pick1BlockScript.AreaID == 1 ? slfBlocks[TutorialBattle.self.pos1].soldierScript : null;
                int DstTeamID = TutorialFocus ? TutorialFocus.Team_Index : 0;
                bool isPickHero = TutorialBattle.self.isPickHero;
                // The pick is refused if it is outside area1, if it has the wrong team in a team
                // step, if it is not block pos1 in a single-block step, or if it is outside the
                // hero columns in a hero step.
                if (Pick1BlockScript.AreaID != TutorialBattle.self.area1 ||
                    (DstTeamID > 0 && Pick1BlockScript.soldierScript.Team_Index != DstTeamID) ||
                    (DstTeamID == 0 && !isPickHero && GetID(Pick1BlockScript.Coord_X, Pick1BlockScript.Coord_Y) != TutorialBattle.self.pos1) ||
                    (isPickHero && !fn_isInHeroRange(Pick1BlockScript.Coord_X)))
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep") + EvtSys.currentSelectedGameObject);
                    return false;
                }
			}
		}
        return true;
	}
    void fn_StandardDown()
    {
        // Clears any armed swipe from an earlier gesture before a new press is judged.
        TouchOK = false;
		if (PickBlock_1 == null)
		{
            return;
		}

		BlockScript Pick1BlockScript = PickBlock_1.GetComponent<BlockScript> ();
		if (!fn_TestTutorialPick (Pick1BlockScript))
		{
            return;
		}

        // The tag picks the interaction: "Block" for board soldiers, "BarrackBlock" for deploying
        // a reserve, "Quarters" for moving the hero.
        switch (Pick1BlockScript.tag)
        {
            case "Block":
                SoldierScript Pick1Soldier = Pick1BlockScript.soldierScript;
                // Only soldiers on this player's own side can be grabbed, and only when both the
                // fn_NotFlag_Captivate and fn_NotTraitor checks pass.
                if (Pick1Soldier && PickBlock_1.parent == Player &&
                    Pick1Soldier.fn_NotFlag_Captivate() && Pick1Soldier.fn_NotTraitor())
                {
                    // At zero AP, the only pick still allowed is a GONG team with BufferCount 0.
                    // With exactly 1 AP, a soldier for which skl_GetUsing_XC() returns true is
                    // refused too.
                    if (ActionPoints <= 0 && (Pick1Soldier.Team_Index == 0 ||
                        (Pick1Soldier.Team_Index > 0 && (Pick1Soldier.soldierType != SoldierScript.SoldierType.GONG || (Pick1Soldier.soldierType == SoldierScript.SoldierType.GONG && Pick1Soldier.BufferCount > 0))))
                        || (ActionPoints == 1 && Pick1Soldier.skl_GetUsing_XC()))
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                        return;
                    }

                    MouseDown = true;
                    if (Pick1BlockScript.soldierScript.Team_Index == 0)//拖单个
                    {
                        operaMode = OperaMode.MOVE_SWAP;
                        fn_ClearAllShow();
                        fn_ShowBlocks_FarMoveSquareNull(Pick1BlockScript, FarMoveNum);
                        fn_NearBlockShow(Pick1BlockScript);
                        // Back blocks are offered when the soldier is in row 5, or when the block
                        // at Coord_Y + 1 is empty. Row 5 is the only row where no cell behind is
                        // read.
                        if (Pick1BlockScript.Coord_Y == 5 || (Pick1BlockScript.Coord_Y < 5 && Blocks[Pick1BlockScript.Coord_X, Pick1BlockScript.Coord_Y + 1].soldierScript == null))
                        {
                            fn_BackBlocksShow(Pick1BlockScript);
                        }
                        Pick1BlockScript.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                    }
                    else//拖队伍
                    {
                        fn_TouchDown();
                        operaMode = OperaMode.TEAMOPERATE;
                        fn_ClearAllShow();
                        fn_SelectedTeamShow(Pick1BlockScript);

                        // The zero-AP GONG case from the check above reaches this branch with
                        // ActionPoints 0. It gets the move range, but the attack range below needs
                        // at least 1 AP.
                        if (ActionPoints >= 1 || (ActionPoints == 0 && Pick1Soldier.soldierType == SoldierScript.SoldierType.GONG && Pick1Soldier.BufferCount == 0))
                        {
                            fn_TeamMoveRangeBlockShow(Pick1BlockScript);
                            if (Pick1Soldier.Team_ReadyTime == 0 || fn_TestRenTu())
                            {
                                // GONG and PAO teams never arm the swipe attack. They can still
                                // target through the attack range blocks.
                                if (Pick1Soldier.soldierType != SoldierScript.SoldierType.GONG && Pick1Soldier.soldierType != SoldierScript.SoldierType.PAO)
                                {
                                    Attackable = true;
                                }
                                if (ActionPoints >= 1)
                                {
                                    fn_AttackRangeBlockShow(Pick1BlockScript);
                                }
                            }
                        }
                    }
                }
                break;
            case "BarrackBlock":
                // Only a highlighted barrack slot can be dragged. The soldier's ActionConsume sets
                // the AP cost, not a flat 1.
                if (Pick1BlockScript.displayState == BlockScript.DisplayState.HIGHLIGHT)
                {
                    if (ActionPoints < Pick1BlockScript.soldierScript.ActionConsume)
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                        break;
                    }

                    MouseDown = true;
                    operaMode = OperaMode.DRAGIN;
                    fn_ClearAllShow();
                    Pick1BlockScript.fn_ChangeDisplayState(BlockScript.DisplayState.SELFSELECT);
                    // Passing null asks fn_BackBlocksShow for drop targets that do not depend on a
                    // source block.
                    fn_BackBlocksShow(null);
                }
                break;
            case "Quarters":
                if (PickBlock_1.parent == Player && fn_isInHeroRange(Pick1BlockScript.Coord_X))
                {
                    if (ActionPoints <= 0)
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoAP"));
                        break;
                    }
                    // When the hero cannot move, the message is shown but MouseDown stays unset
                    // and no operaMode is chosen.
                    if (!fn_TestHeroMoveble())
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_BattleNoMove"));
                    }
                    else
                    {
                        MouseDown = true;
                        operaMode = OperaMode.MOVE_HERO;
                        fn_ClearAllShow();
                        fn_SetHeroBlockColor(BlockScript.DisplayState.SELFSELECT);
                        fn_ShowQuartersSide();
                    }
                }
                break;
        }
    }

    void fn_StandardDrag()
    {
        // The swipe is updated on every drag frame, even when the pointer is over no block.
        fn_TouchTestDrag();
        if (PickBlock_2)
        {
            BlockScript Pick1Block = PickBlock_1.GetComponent<BlockScript>();
            SoldierScript Pick1Soldier = Pick1Block.soldierScript;

            BlockScript Pick2Block = PickBlock_2.GetComponent<BlockScript>();
            if (Pick2Block)
            {
                if (operaMode == OperaMode.MOVE_HERO)
                {
                    // In hero mode only highlighted Quarters blocks get a frame. Any other block
                    // clears it.
                    if (PickBlock_2.CompareTag("Quarters") && Pick2Block.displayState == BlockScript.DisplayState.HIGHLIGHT)
                    {
                        fn_SetPickFrameShow(2, PickBlock_2.GetComponent<BlockScript>());
                    }
                    else
                    {
                        fn_SetPickFrameShow(0, null);
                    }
                }
                else if (PickBlock_2.tag != "BarrackBlock")
                {
                    // An even-indexed (row) PAO team over an attack block uses its own frame
                    // layout and skips the generic frame.
                    if (Pick1Block && Pick1Soldier && Pick1Soldier.soldierType == SoldierScript.SoldierType.PAO && Pick1Soldier.Team_Index > 0 && Pick1Soldier.Team_Index % 2 == 0 && Pick2Block.displayState == BlockScript.DisplayState.ATTACK)
                    {
                        fn_SetPickFrameShow_PaoH(Pick1Block, Pick2Block);
                        return;
                    }

                    if (Pick2Block.displayState == BlockScript.DisplayState.HIGHLIGHT || Pick2Block.displayState == BlockScript.DisplayState.ATTACK)
                    {
                        if (PickBlock_2.CompareTag("Quarters"))
                        {
                            fn_SetPickFrameShow(2, Pick2Block);
                        }
                        else if (PickBlock_2.CompareTag("Block"))
                        {
                            fn_SetPickFrameShow(2, Pick2Block);
                        }
                    }
                    else
                    {
                        fn_SetPickFrameShow(0, null);
                    }
                }
            }
        }
        else
        {
            fn_SetPickFrameShow(0, null);
        }
    }
    IEnumerator fn_StandardUp()
    {
        bool mustShowHandTips = false;
        // A normal action needs two different blocks, a target that is not a barrack slot, and a
        // mode set on press. A completed swipe (TouchOK) only needs some target, which can be the
        // picked block itself.
        bool StandardOpera = PickBlock_1 && PickBlock_2 && PickBlock_1 != PickBlock_2 && !(PickBlock_2.tag.Equals("BarrackBlock")) && !(operaMode == OperaMode.NONE);
        if (StandardOpera || (TouchOK && PickBlock_2))
		{
            BlockScript PickBlock1_Script = PickBlock_1.GetComponent<BlockScript>();
			BlockScript PickBlock2_Script = PickBlock_2.GetComponent<BlockScript>();

			bool tutOk = true;
            // During a guided tutorial step the target must be pickable, in area2, and in the
            // column of slfBlocks[pos2]. Otherwise the arrow is hidden and tutOk blocks the
            // action.
            if (spaceType == 4 && TutorialLevel.self.fn_GetCurLevel() > 100 && !TutorialBattle.self.isDoneTut)
			{
                int cul = slfBlocks[TutorialBattle.self.pos2].Coord_X;
				if (!fn_IsBlockPickable(PickBlock2_Script) || PickBlock2_Script.AreaID != TutorialBattle.self.area2 || PickBlock2_Script.Coord_X != cul)
				{
				    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                    AttackArrow.SetActive(false);
                    tutOk = false;
                }
                else
                {
                    TutorialBattle.self.fn_StopFrameZoomSize();
                    TutorialBattle.self.fn_ShowSimTips(false);
                }
            }

            SoldierScript PickSoldier = PickBlock1_Script.soldierScript;
            SoldierScript backSoldier = PickBlock1_Script.Coord_Y < 5 ? Blocks[PickBlock1_Script.Coord_X, (PickBlock1_Script.Coord_Y + 1)].soldierScript : null;

            bool isBlock2Pickable = fn_IsBlockPickable(PickBlock2_Script);

            // If the target is neither pickable nor swiped, the action is cancelled. Dragging a
            // team that still has Team_ReadyTime onto Player2's side also explains why the attack
            // was refused.
            if (!TouchOK && !isBlock2Pickable)
            {
                fn_ClearAllShow();
                if (PickBlock_2.parent.name.Equals("Player2") && operaMode == OperaMode.TEAMOPERATE && PickSoldier.Team_ReadyTime > 0)
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_NotAttack"));
                }
            }
            else if (fn_IsBlockPickable_NotSel(PickBlock2_Script) || TouchOK)
			{
                if (tutOk)
				{
                    // ActivePlayer is cleared so no new input starts while the action runs.
                    // fn_CheckActiveOn turns it back on afterwards.
                    ActivePlayer = false;
                    int oID = AVATAR.GetOperateID;
                    fn_ClearAllShow();

                    SkillButtonScript.fn_ButtonDisabled();

                    // ComboNum is reset before the action, so the tutorial result check below can
                    // tell whether the action set it.
                    ComboNum = -1;
                    Debug.Log("操作同步AP oID:" + oID);
					// The AP sync runs alongside the action. After the action,
					// Wait_RemoveSyncHeroAp is awaited with the same oID.
					StartCoroutine(Wait_SyncHeroAp (oID));
					switch (operaMode)
					{
					case OperaMode.DRAGIN:
                        MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);

                        // The deployed soldier takes the target block's orientation before it
                        // moves.
                        PickSoldier.transform.eulerAngles = PickBlock_2.eulerAngles;

                        int posID = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
                        AVATAR.reqSoldierMove(oID, PickSoldier.sID, 1, posID);
                        yield return StartCoroutine(onSoldierMove(oID, PickSoldier.sID, 1, posID));//直接手动调用
                        break;
					case OperaMode.MOVE_SWAP:
                        MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);

                        SoldierScript DropSoldier = PickBlock2_Script.soldierScript;
						// A target block with child objects counts as occupied, so the two
						// soldiers swap. An empty block gets a plain move.
						if (PickBlock_2.childCount > 0)
						{
                            AVATAR.reqSoldiersWarp(oID, PickSoldier.sID, DropSoldier.sID);
                            yield return StartCoroutine(onSoldiersWarp(oID, PickSoldier.sID, DropSoldier.sID));//直接手动调用
                        }
                        else
                        {
                            posID = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
                            AVATAR.reqSoldierMove(oID, PickSoldier.sID, 1, posID);
                            yield return StartCoroutine(onSoldierMove(oID, PickSoldier.sID, 1, posID));//直接手动调用
                        }
                        break;
					case OperaMode.MOVE_HERO:
						// The hero moves one step toward the side of the release point: +1 if it
						// is right of HeroTrans in world x, -1 otherwise.
						int MoveDir = PickBlock_2.position.x > HeroTrans.position.x ? 1 :-1;
						AVATAR.reqMoveHero(oID, MoveDir);
                        yield return StartCoroutine(fn_MoveHero(oID, MoveDir, false));
						break;
                    case OperaMode.TEAMOPERATE:
                        // Without a swipe, a release on this player's own side is a team move by
                        // the offset between the two blocks.
                        if (!TouchOK && PickBlock_2 && PickBlock_2.parent && PickBlock_2.parent == Player)
                        {
                            MainScript.fn_PlayGlobalSound(MainScript.Sound_Move);
                            int offsetValue = fn_GetMoveTeamOffsetValue(PickBlock1_Script, PickBlock2_Script);
                            AVATAR.reqTeamMove(oID, PickSoldier.Team_Index, offsetValue);
                            yield return StartCoroutine(onTeamMove(oID, PickSoldier.Team_Index, offsetValue));
                        }
                        else
                        {
                            int TeamID = PickBlock1_Script.soldierScript.Team_Index;
                            bool TeamHV = TeamID % 2 == 0;
                            // -1 means no attack target has been chosen yet.
                            int destID = -1;
                            if (isBlock2Pickable && PickBlock_2.parent == oppPlayer)
                            {
                                if (PickBlock1_Script.soldierScript.soldierType != SoldierScript.SoldierType.PAO)
                                {
                                    destID = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
                                }
                                else if (TeamHV)
                                {
                                    // A row PAO team ignores the target's column. It scans its row
                                    // from x=5 down to find the first member, then aims at the
                                    // mirrored column. Example: members at x=1 and x=2 are found
                                    // at x=2 first, so the target column is 5-2=3, in the hovered
                                    // row.
                                    for (int x = 5; x >= 0; x--)
                                    {
                                        SoldierScript CurSoldier = Blocks[x, PickBlock1_Script.Coord_Y].soldierScript;
                                        if (CurSoldier && CurSoldier.Team_Index == TeamID)
                                        {
                                            destID = GetID(5 - x, PickBlock2_Script.Coord_Y);
                                            break;
                                        }
                                    }
                                }
                                else
                                {
                                    destID = GetID(PickBlock2_Script.Coord_X, PickBlock2_Script.Coord_Y);
                                    Debug.Log("攻击 目标id：" + destID);
                                }
                            }

                            Debug.Log("TouchOK:" + TouchOK + "  destID:" + destID + "  PickBlock2_Script:" + PickBlock2_Script);
                            // A swipe with no target aims at the mirrored column 5 - Coord_X and
                            // plays the arrow hide animation. Any other attack hides the arrow at
                            // once.
                            if (TouchOK && destID == -1)
                            {
                                destID = 5 - PickBlock1_Script.Coord_X;
                                Debug.Log("TouchOK:" + TouchOK + "  destID:" + destID);
                                StartCoroutine(fn_TouchUp_HideArrow());
                            }
                            else
                            {
                                AttackArrow.SetActive(false);
                            }

                            int pickID = GetID(PickBlock1_Script.Coord_X, PickBlock1_Script.Coord_Y);
                            AVATAR.reqStartAttack(oID, pickID, destID);
                            // Blocks until isAttackDone becomes true, so the clean-up below waits
                            // for the attack to finish.
                            yield return StartCoroutine(IE_WaitTeamAttack());
                        }
                        break;
                    default:
                        // A mode with no action still goes through the AP sync and clean-up, and
                        // asks for hand tips.
                        mustShowHandTips = true;
                        break;
					}
                yield return StartCoroutine(Wait_RemoveSyncHeroAp (oID));
                fn_CheckActiveOn ();
                fn_ActiveCallHelpBtn (true);
                if (spaceType == 4)
                {
                    if (TutorialLevel.self.fn_GetCurLevel() <= 100)
                    {
                        Debug.Log("ComboNum:" + ComboNum + "  ActionPoints:" + ActionPoints);
                        // For tutorial levels up to 100, the result is shown when AP is used up:
                        // AP is 0 with no combo, or AP equals ComboNum after a combo. It is also
                        // shown when the opponent's HitPoint is 0 or less.
                        if (ComboNum == -1 && ActionPoints == 0 || 
                            (ComboNum != -1 && ActionPoints - ComboNum == 0 || oppScript.HitPoint <= 0))
                        {
                            TutorialBattle.self.fn_ShowNoviceResult();
                            mustShowHandTips = false;
                        }
                    }
                    else
                    {
                        // The short wait lets this frame's display updates finish before the next
                        // guided tip is shown.
                        yield return new WaitForSeconds(0.2f);
                        TutorialBattle.self.Click_NextTip();
                    }
                }
                }
                else
                {
                    fn_ClearAllShow();
                    if (spaceType == 4)
                    {
                        mustShowHandTips = true;
                    }
                }
            }
			else
			{
                fn_ClearAllShow();
                if (spaceType == 4)
                {
                    mustShowHandTips = true;
                }
            }
        }
        else//无操作返回
        {
            fn_ClearAllShow();
            if (spaceType == 4)
            {
                mustShowHandTips = true;
            }
        }

        //开始手指教学提示
        if (mustShowHandTips && !TutorialBattle.self.isDoneTut)
        {
            TutorialBattle.self.fn_StartHandTips();
        }
        
        fn_CheckTutRoundEndTips();
        Debug.Log("PickBlock_2:" + PickBlock_2 + "  TouchOK:" + TouchOK);
        fn_ResetBlockShow();
    }

    void fn_ResetBlockShow()
    {
        // Blocks are re-highlighted only in this player's own round. operaMode is always reset, so
        // a release without a new press is not treated as an action.
        if (AVATAR.isSelfRound)
        {
            fn_CheckAllBlocksShow();
        }
        fn_CheckSkillButtonable();
        operaMode = OperaMode.NONE;
    }

    void fn_CheckTutRoundEndTips()
    {
        if (spaceType == 4 && TutorialBattle.self.isDoneTut)
        {
            TutorialBattle.self.Shell_CheckRoundEndHandTip();
        }
    }

    public IEnumerator IE_WaitTeamAttack()
    {
        // The flag is cleared first so a leftover true cannot end the wait at once. It is cleared
        // again afterwards so the next wait starts clean.
        isAttackDone = false;
        while (!isAttackDone)
        {
            yield return null;
        }
        isAttackDone = false;
    }
    void fn_CheckActiveOn()
    {
        // Input comes back only while the opponent is alive and it is still this player's round.
        if (oppScript.HitPoint > 0 && AVATAR.isSelfRound)
        {
            ActivePlayer = true;
        }
    }

    public void fn_CheckAllBlocksShow()
    {
        Debug.Log(">>>>>>fn_CheckAllBlocksShow<<<<<<");
        fn_BarrackShow();
        fn_ShowAllSoldiers();

        // Hero blocks are highlighted only when fn_TestHeroMoveble passes. Otherwise they keep
        // whatever state the calls above gave them.
        if (fn_TestHeroMoveble())
		{
			fn_HeroMovableShow (true);
		}
    }

	public bool fn_isInHeroRange(int DestPos)
	{
		// The hero covers two columns, so a Quarters column counts when it matches either HeroPos1
		// or HeroPos2.
		return DestPos == HeroPos1 || DestPos == HeroPos2;
	}
	void fn_HeroMovableShow(bool OnOff)
	{
		fn_SetHeroBlockColor (OnOff ? BlockScript.DisplayState.HIGHLIGHT : BlockScript.DisplayState.LOCK);
	}
    public bool fn_TestHeroMoveble()
    {
        // The hero needs input enabled, AP, MoveNum left, and fn_HeroNotBind to pass. Example:
        // with 2 or more AP the skl_GetSetHeroXC flag does not matter. With exactly 1 AP and that
        // flag true, the hero cannot move.
        return ActivePlayer && ActionPoints > 0 && MoveNum > 0 && fn_HeroNotBind() && (ActionPoints >= 2 || (ActionPoints == 1 && !skl_GetSetHeroXC));
    }
}
