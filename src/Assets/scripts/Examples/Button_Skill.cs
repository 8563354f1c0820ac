/*
 * Drives one hero skill button in either of two modes chosen by fn_SetInitParament, which must run
 * first because it supplies the player, the skill and the sprites. In click mode a click uses the
 * skill at once and may disable the button. In toggle mode, releasing the pointer over the button
 * flips Switch, which enters or leaves the player's skill mode. Pointer down only shows the
 * pressed look. In tutorial rooms past level 100, an action is accepted only when the current
 * tutorial step names it; otherwise a localized hint is shown and the previous sprite is restored.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine;

public class Button_Skill : MonoBehaviour ,IPointerDownHandler , IPointerUpHandler,IPointerClickHandler{

    Button SklButton;
    Image ButtonImage;
    bool Switch;
    PlayerScript Player;
    bool Click_or_Down;
    HeroClass.Skill_Base SkillScript;
    Sprite Sprite_Normal;
    Sprite Sprite_Trigger;
    Sprite Sprite_Disable;
    public Text SkillDragText;
    void Awake()
    {
        SklButton = GetComponent<Button>();
        ButtonImage = GetComponent<Image>();
    }

    void Start()
    {
    }

    public void fn_SetInitParament(PlayerScript player, HeroClass.Skill_Base skillScript,
        bool click_drag)
    {
        Debug.Log(player.name+ "  ------------------fn_SetInitParament---------------------");
        Player = player;
        Click_or_Down = click_drag;
        SkillScript = skillScript;

        // Click buttons use sprites 0 and 1, toggle buttons use 2 and 3, and sprite 4 marks a
        // disabled button in both modes.
        Sprite_Normal = Click_or_Down ? Player.MainScript.SkillButtonSprites[0] : Player.MainScript.SkillButtonSprites[2];
        Sprite_Trigger = Click_or_Down ? Player.MainScript.SkillButtonSprites[1] : Player.MainScript.SkillButtonSprites[3];
        Sprite_Disable = Player.MainScript.SkillButtonSprites[4];

        ButtonImage.sprite = Sprite_Normal;
    }

    void fn_ShrinkText(bool Small_Big)
    {
        // Shrinks the label in the first child to 22 while pressed and returns it to 24.
        SklButton.transform.GetChild(0).GetComponent<Text>().fontSize = Small_Big ? 22 : 24;
    }

    public void fn_ResetButton()
    {
        Switch = false;
        fn_HideSkillDragText();
    }

    void fn_HideSkillDragText()
    {
        if (SkillDragText && SkillDragText.gameObject.activeSelf)
        {
            SkillDragText.gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (SklButton.interactable)
        {
            if (fn_TestTutorial_mode())
            {
                if (!fn_TestTutorial_ctrl())
                {
                    return;
                }
            }


            ButtonImage.sprite = Sprite_Trigger;
            fn_ShrinkText(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (SklButton.interactable)
        {

            Sprite _lastSprite = ButtonImage.sprite;
            Debug.Log("弹起");
            ButtonImage.sprite = Sprite_Normal;
            // Click buttons, and releases away from the button, only restore the label; toggle
            // logic runs only for a release over this button.
            if (Click_or_Down || eventData.pointerCurrentRaycast.gameObject != SklButton.gameObject)
            {
                fn_ShrinkText(false);
            }
            else
            {
                // Turning on must match the step named skill and advances the tutorial; turning
                // off must match skillDown and does not advance it.
                if (!Switch)
                {
                    //第1次按下的时候调用
                    if (fn_TestTutorial_mode())
                    {
                        
                        if (fn_TestTutorial_ctrl())
                        {
                         
                            TutorialBattle.self.Click_NextTip();
                        }
                        else
                        {
                         
                            DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                            ButtonImage.sprite = _lastSprite;
                            return;
                        }
                    }

                }
                else
                {

                    if (fn_TestTutorial_mode() && !fn_TestTutorial_ctrl("skillDown"))
                    {
                        DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                        ButtonImage.sprite = _lastSprite;
                        return;
                    }

                }

                fn_Switch();
            }
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (SklButton.interactable)
        {
            if (Click_or_Down)
            {
                if (fn_TestTutorial_mode() && !fn_TestTutorial_ctrl())
                {
                    DnyamicInfoManager.self.fn_AddShowDnyInfo(Localization.Get("IDS_DNYINFO_LookStep"));
                    return;
                }


                SkillScript.fn_UseClickSkill();

                // Disables the button after use when the skill's own check no longer allows
                // another press.
                if (!SkillScript.fn_isButtonabel_Special())
                {
                    fn_ButtonDisabled();
                }
            }
        
        }
    }

    void fn_Switch()
    {
        Switch = !Switch;
        if (Switch)
        {
            MonoBehaviour.print("切换按下");
            fn_SwitchtEvent_Down();
            fn_ShrinkText(true);
        }
        else
        {
            MonoBehaviour.print("切换弹起");
            fn_SwitchtEvent_Up();
            fn_ShrinkText(false);
        }

    }

    bool fn_TestTutorial_mode()
    {
        // Tutorial levels up to 100 are not gated.
        if (Player.spaceType == (int)ROOM_SPACETYPE.TUTORIAL && TutorialLevel.self.fn_GetCurLevel() > 100)
        {
            return true;
        }
        return false;
    }

    bool fn_TestTutorial_ctrl(string skill = "skill")
    {
        // Passes when the step's Next column equals the requested name or the tutorial is
        // finished. Passing also stops the hand hint, so each accepted check has that side effect.
        if (TutorialBattle.self.CurTutRow["Next"].ToString() != skill  &&!TutorialBattle.self.isDoneTut)
        {
            return false;
        }
        else
        {
            TutorialBattle.self.fn_StopHandTips();
            return true;
        }

    }

    void fn_SwitchtEvent_Down()
    {
        ButtonImage.sprite = Sprite_Trigger;
        // Entering skill mode hides the call-help button and resets the skill's mode before the
        // drag hint is shown.
        Player.fn_SetSkillMode(true);
        Player.fn_ActiveCallHelpBtn(false);
        SkillScript.fn_SkillMode_Reset();
       
        Player.MainScript.fn_PlaySound(Player.MainScript.Sound_ButtonDown);
        MonoBehaviour.print(Player.HeroSkillData["id"] + " heroName:" + Player.HeroSkillData["heroName"]);
        string SkillDragInfo = Localization.Get(Player.HeroSkillData["skillDragText"].ToString());
        // The drag hint appears only when the hero's skillDragText key localizes to non-empty
        // text.
        if (SkillDragInfo != string.Empty)
        {
            TutorialBattle.self.shell_Anim_DnyTextShow(SkillDragText, SkillDragInfo);
        }

    }

    void fn_SwitchtEvent_Up()
    {
        MonoBehaviour.print("取消技能");
        ButtonImage.sprite = Sprite_Normal;
        Player.fn_SetSkillMode(false);
        Player.fn_ActiveCallHelpBtn(true);
        // Leaving skill mode cancels the skill, then clears and rechecks the blocks' display so
        // the grid returns to its normal look.
        SkillScript.fn_SkillCancel();
        Player.fn_ClearAllShow();
        Player.fn_CheckAllBlocksShow();
        Player.MainScript.fn_PlaySound(Player.MainScript.Sound_ButtonUp);
        fn_HideSkillDragText();
    }

    public void fn_ButtonDisabled()
    {
        SklButton.interactable = false;
        ButtonImage.sprite = Sprite_Disable;
        fn_HideSkillDragText();
    }

    public void fn_OffInteract()
    {
        SklButton.interactable = false;
    }

    public void fn_ActivateSkillButton(bool AP_OK)
    {
        // The button is enabled only when action points suffice and the skill's own check passes;
        // otherwise it is disabled with the disabled sprite.
        if (AP_OK && SkillScript.fn_isButtonabel_Special())
        {
            this.SklButton.interactable = true;
            ButtonImage.sprite = Sprite_Normal;
        }
        else
        {
            fn_ButtonDisabled();
        }
    }

    public void fn_UseActionPoint()
    {
        // Does nothing until fn_SetInitParament has supplied a skill.
        if (SkillScript)
        {
            SkillScript.fn_UseActionPoint();
        }
    }

    public void fn_CallAdditional()
    {
        SkillScript.fn_CallAdditional();
    }
}
