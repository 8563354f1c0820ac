/*
 * Pans a layered city backdrop sideways and manages its waypoint buttons. Drag deltas and device
 * acceleration both feed Damp, which Update decays each frame and passes to OnDragRun. OnDragRun
 * moves a 0–1 pan ratio, places the sky, city and gate layers with parallax, then snaps each
 * button onto its anchor. The anchor under the pointer, held in pickObj, gets a brightening
 * outline and a one-time jump, and coroutines fade buttons in or out.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class Drag_City : MonoBehaviour,IDragHandler,IDropHandler {
    public RectTransform CityUp;
    public RectTransform CityDown;
    public RectTransform CityGate;
    public RectTransform[] ButtonParentArray = new RectTransform[7];
    public RectTransform[] ButtonArray = new RectTransform[7];

    private static Gyroscope gyro;
    private RectTransform CityPlane;
	/// <summary>
	/// Start-up Y positions and X offsets of the three layers; OnDragRun keeps Y fixed and adds the
	/// pan to these X offsets.
	/// </summary>
	private float PosY1;
	private float PosY2;
	private float PosY3;
	private float SkyPosOffset;
	private float CityPosOffset;
	private float GatePosOffset;

	private Color LineColor = new Color(1f,0.95f,0.85f,0f);

	[HideInInspector]
	public float Damp;

	public UI_ShowMode UIShowScript;
    public MainSound SoundScript;

	public AnimationCurve ShowCurve = new AnimationCurve(new Keyframe[]{new Keyframe(0f,0f),new Keyframe(3f,1f)});
	public GameObject ArenaLock;

	public float MaxPos = 2f;
	public float MaxRot = 0.6f;
	public float SkyMotion = 1f;
	public float GateMotion = 0.5f;
	public bool ReduceGateWarp = true;
	public GameObject pickObj;
	public GameObject backObj;
	/// <summary>
	/// Pan ratio in 0..1, starting centred; 0.5 maps to zero offset and zero tilt.
	/// </summary>
	private float CurRata = 0.5f;

	private bool Button_OnOff = true;
	private float CurValue = 1f;

	// Use this for initialization
	void Start () {
		PosY1 = CityUp.anchoredPosition.y;
		PosY2 = CityDown.anchoredPosition.y;
		PosY3 = CityGate.anchoredPosition.y;
		SkyPosOffset = CityUp.anchoredPosition.x;
		CityPosOffset = CityDown.anchoredPosition.x;
		GatePosOffset = CityGate.anchoredPosition.x;

        gyro = Input.gyro;
        gyro.enabled = true;
		OnDragRun(0f);


		fn_ResetOutlineAlpha ();
	}

    public void OnDrag(PointerEventData eventData)
    {
		this.pickObj = eventData.pointerCurrentRaycast.gameObject;
		if (pickObj != null) {
			RectTransform goRT = this.pickObj.GetComponent<RectTransform>();
			if(!ButtonParentArray.Contains(goRT)){
				backObj = null;
			}
		} else {
			backObj = null;
		}

		if (eventData.delta.x != 0f) {
			// A 10-pixel drag sets Damp to 3, which OnDragRun turns into a 0.006 change of the pan
			// ratio.
			this.Damp = eventData.delta.x * 0.3f;
		}
    }

    public void OnDrop(PointerEventData eventData)
	{
		this.pickObj = null;
		backObj = null;
	}

	void fn_ResetOutlineAlpha(){
		for (int i=0;i<ButtonParentArray.Length;i++) {
			Transform trans = ButtonParentArray [i];
			if (trans.childCount > 0) {
				Image img = trans.GetChild (0).GetComponent<Image> ();
				img.color = LineColor;
			}
		}
	}


	void fn_SetOutlineAlpha(){

		for (int i=0;i<ButtonParentArray.Length;i++) {
			Transform trans = ButtonParentArray [i];
			if (trans.childCount > 0) {
				Image img = trans.GetChild (0).GetComponent<Image> ();
				// The outline reacts only when the picked object is the anchor itself; its alpha
				// rises 0.1 per frame and falls 0.05, clamped between LineColor.a and 1.
				if (pickObj != null && pickObj.transform == trans) {
					img.color = new Color (LineColor.r, LineColor.g, LineColor.b, Mathf.Clamp (img.color.a + 0.1f,LineColor.a,1f));

					// backObj remembers the last anchor that jumped, so holding on one anchor
					// plays Text_Jump only on entry.
					if (pickObj != backObj) {
						ButtonArray [i].GetComponent<Animator> ().Play ("Text_Jump");
					}
					this.backObj = pickObj;
				} else {
					img.color = new Color (LineColor.r, LineColor.g, LineColor.b, Mathf.Clamp (img.color.a - 0.05f,LineColor.a,1f));
				}

			}
		}
	}

	void OnDragRun(float DtX){
		this.CurRata += DtX * 0.002f;
		this.CurRata = Mathf.Clamp01(CurRata);

		// With MaxPos 2 and MaxRot 0.6, a ratio of 0.75 gives an offset of 1 and a tilt of 0.3.
		float TarPos = Mathf.Lerp (-MaxPos,MaxPos,CurRata);
		float TarRot = Mathf.Lerp (-MaxRot,MaxRot,CurRata);

		this.CityUp.anchoredPosition = new Vector2 (TarPos + SkyPosOffset,PosY1);
		this.CityUp.eulerAngles = new Vector3 (0f,0f,-TarRot * SkyMotion);

		this.CityDown.anchoredPosition = new Vector2 (TarPos + CityPosOffset,PosY2);
		this.CityDown.eulerAngles = new Vector3 (0f,0f,TarRot);

		this.CityGate.anchoredPosition = new Vector2 (TarPos *GateMotion + GatePosOffset,PosY3);

		for(int i=0;i<ButtonParentArray.Length;i++){
			// Each button is copied to its anchor's world position after the layers move;
			// ButtonArray must be at least as long as ButtonParentArray.
			ButtonArray[i].position = ButtonParentArray[i].position;	
		}

		if (ReduceGateWarp) {
			float CurRot = this.CityDown.eulerAngles.z;
			// eulerAngles.z comes back in 0..360, so angles above 180 are made negative before
			// halving; 359.4 becomes -0.6 and the gate tilts -0.3.
			float TarGateRot = CurRot >180?CurRot -360:CurRot;
			this.CityGate.eulerAngles = Vector3.forward * (TarGateRot *0.5f);
		}
	}

	public void fn_ShowAllButtons(Text ButtonText){
		this.Button_OnOff = !Button_OnOff;
		ButtonText.text = Button_OnOff?"隐藏路标":"显示路标";
		StopCoroutine ("IE_ShowButtons");
        StopCoroutine("IE_ShowOneButton");
        StartCoroutine ("IE_ShowButtons",Button_OnOff?1:0);
	}

	public IEnumerator IE_ShowButtons(float TargetValue){
		while (this.CurValue != TargetValue) {
			// Moves 5 units per second, so a full show or hide takes 0.2 seconds; MoveTowards
			// lands exactly on the target, which ends the loop.
			this.CurValue = Mathf.MoveTowards (CurValue,TargetValue,Time.deltaTime * 5f);
			for (int i=0; i<ButtonArray.Length; i++) {
				ButtonArray [i].GetComponent<CanvasGroup> ().alpha = CurValue;
			}

			for (int j = 0; j < ButtonParentArray.Length; j++) {
				if (ButtonParentArray [j].childCount > 0) {
					ButtonParentArray [j].GetChild (0).GetComponent<Image> ().color = new Color (LineColor.r, LineColor.g, LineColor.b, CurValue * LineColor.a);
				}
			}
			yield return null;
		}
	}

    public IEnumerator IE_ShowOneButton(int ButtonIndex)
    {
        CanvasGroup Bt_Canvas = ButtonArray[ButtonIndex].GetComponent<CanvasGroup>();
        Image LineImg = ButtonParentArray[ButtonIndex].GetChild(0).GetComponent<Image>();
        float Delay = 0f;
		// Runs for 3 seconds, sampling ShowCurve from 0 to 3; the anchor needs a child outline
		// image.
		while(Delay != 3f){
			Delay = Mathf.MoveTowards (Delay,3f,Time.deltaTime);
            Bt_Canvas.alpha = ShowCurve.Evaluate(Delay);
			LineImg.color = new Color (LineColor.r, LineColor.g, LineColor.b, ShowCurve.Evaluate(Delay) * LineColor.a);
            yield return null;
        }
    }


	public void fn_ResetButtonAll(){
		Damp = 0f;
        pickObj = null;
		fn_ResetOutlineAlpha ();
		for(int i=0;i<ButtonArray.Length;i++){
			ButtonArray [i].transform.localScale = Vector3.one;	
		}
		if (!Button_OnOff) {
			for (int i=0; i<ButtonArray.Length; i++) {
				ButtonArray [i].GetComponent<CanvasGroup> ().alpha = 0f;
			}
			for (int j = 0; j < ButtonParentArray.Length; j++) {
				if (ButtonParentArray [j].childCount > 0) {
					ButtonParentArray [j].GetChild (0).GetComponent<Image> ().color = new Color (LineColor.r, LineColor.g, LineColor.b, 0f);
				}
			}
		}
	}
	
    public void fn_ClickMainButton(int ButtonIndex)
    {
        CanvasGroup Bt_Canvas = ButtonArray[ButtonIndex].GetComponent<CanvasGroup>();
        // A nearly hidden button is revealed instead of activated; an alpha between 0.2 and 0.5,
        // as during a reveal, ignores the click.
        if (Bt_Canvas.alpha < 0.2f)
        {
            SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa, true);
            StartCoroutine("IE_ShowOneButton", ButtonIndex);
        }else if (Bt_Canvas.alpha > 0.5f)
        {
            // Indices 0–5 enter a scene, with index 5 using the gate sound; any higher index opens
            // the settings scene.
            if (ButtonIndex < 6)
            {
                if (ButtonIndex != 5)
                    SoundScript.fn_PlayEffectSound(SoundScript.Sound_Enter, true);
                else
                    SoundScript.fn_PlayEffectSound(SoundScript.Sound_Gate, true);
                UIShowScript.Click_QuickEnterScene(ButtonIndex);
            }
            else {
                SoundScript.fn_PlayEffectSound(SoundScript.Sound_DaDa, true);
                UIShowScript.fn_SwitchUIScene (UI_ShowMode.SwitchedScene.O_Setting, false);
            }
        }
    }



	// Update is called once per frame
	void Update () {
		if (this != null) {
			// Acceleration is added every frame, then Damp shrinks by 8% per frame, so a drag
			// impulse of 3 falls below 0.001 after about 96 frames.
			Damp += gyro.userAcceleration.x * 2f;
	        if (Mathf.Abs(Damp) > 0.001f)
	        {
	            Damp *= 0.92f;
		
				OnDragRun (Damp);
	        }

			if (Input.GetMouseButtonDown (0)) {
				// A press picks the currently selected UI object; release clears both picks, and
				// outlines update every frame either way.
				pickObj = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
			}

			if (Input.GetMouseButtonUp (0)) {
				pickObj = null;
				backObj = null;
			}

			fn_SetOutlineAlpha ();
		}
	}
}
