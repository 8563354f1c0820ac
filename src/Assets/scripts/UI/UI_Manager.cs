/*
 * Global UI coordinator reached through the static self set in Awake. It stores the current UI
 * scene mode and buffers tutorial reopen parameters until fn_SetTutOpenState passes them to Tut.
 * It also runs the black fade used when leaving battle: fade out inside BattleLand's canvas, swap
 * scenes, then fade back in.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class UI_Manager : MonoBehaviour
{
	public static UI_Manager self;
	public CanvasGroup BlackFade;

	[HideInInspector]
	public bool ListOnOff;

	public int openStateFlagID;
	public int openStateLabBigID;
	public float openScrollPosY;

    
    public UI_ShowMode.SwitchedScene CurSceneMode = UI_ShowMode.SwitchedScene.NONE;

    public void fn_SetTutOpenState_Para(int flagID,int LabID,float posY){
		openStateFlagID = flagID;
		openStateLabBigID = LabID;
		openScrollPosY = posY;
	}

	public void fn_SetTutOpenState(){
		Tut.self.fn_LabReset (openStateFlagID,openStateLabBigID,openScrollPosY);
	}

	void Awake ()
	{
		self = this;
		Debug.Log (self);
	}

	void Start ()
	{
	}

    public bool fn_isInFightUI(UI_ShowMode.SwitchedScene Scene)
    {
        // Answers from the stored CurSceneMode; these five modes count as fight screens.
        if (CurSceneMode == UI_ShowMode.SwitchedScene.H_Encounter ||
            CurSceneMode == UI_ShowMode.SwitchedScene.I_Contend ||
            CurSceneMode == UI_ShowMode.SwitchedScene.I2_Contend_GJ ||
            CurSceneMode == UI_ShowMode.SwitchedScene.J_Match ||
            CurSceneMode == UI_ShowMode.SwitchedScene.F_Friends
            )
            return true;


        return false;
    }

    public void fn_SetCurrentScene(UI_ShowMode.SwitchedScene Scene)
    {
        CurSceneMode = Scene;
    }

    public IEnumerator IE_FadeOut(string SceneName)
    {
        GameObject[] gos = SceneManager.GetSceneByName(SceneName).GetRootGameObjects();

        foreach (GameObject root in gos)
        {
            // The overlay is parented to the target scene's root named Canvas so it renders inside
            // that scene's UI; without such a root it keeps its current parent.
            if (root.name == "Canvas")
            {
                BlackFade.transform.SetParent(root.transform);
                break;
            }
        }

        BlackFade.gameObject.SetActive(true);


        BlackFade.alpha = 0f;
        float delay = 0f;
        // Fades in over 1 second; IE_FadeIn runs twice as fast, 0.5 seconds, then disables the
        // overlay.
        while (delay < 1f)
        {
            delay = Mathf.Clamp01(delay + Time.deltaTime);
            BlackFade.alpha = delay;
            yield return null;
        }
    }
    public IEnumerator IE_FadeIn()
    {
        float delay = 1f;
        while (delay > 0f)
        {
            delay = Mathf.Clamp01(delay - Time.deltaTime * 2f);
            BlackFade.alpha = delay;
            yield return null;
        }

        BlackFade.gameObject.SetActive(false);
    }

    public void fn_EnterUIScene()
    {
        StartCoroutine(IE_EnterUIScene());
    }

    IEnumerator IE_EnterUIScene()
    {
        // The original parent is restored before BattleLand is unloaded; otherwise the overlay
        // would be destroyed along with that scene's canvas.
        Transform fadeParent = BlackFade.transform.parent;
        yield return StartCoroutine(IE_FadeOut("BattleLand"));
        BlackFade.transform.SetParent(fadeParent);
        SceneManager.UnloadScene("BattleLand");
        SceneManager.LoadScene("MainUI", LoadSceneMode.Additive);
        yield return StartCoroutine(IE_FadeIn());
    }
}
