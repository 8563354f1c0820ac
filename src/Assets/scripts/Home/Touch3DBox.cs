/*
 * Turns pointer gestures on a raw image into box-opening actions and runs the box's opening
 * visuals. Pointer-down resets the gesture state, drag tracks left and right swings and moves the
 * box with them, and pointer-up either counts knocks or opens at once. Opening goes through
 * IE_DelayOpen, which blocks further picks and then asks Finding for the result.
 * Call_PlayAnimation plays the open animation forward or backward and drives bloom and the light
 * plane. fn_ResetAnimation restores the first frame.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

public class Touch3DBox : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {

	public MainSound SoundScript;
	public Finding FindScript;
	public Transform Box;
	public AudioClip Sound_OpenBox;
	public AudioClip Sound_Knock;

	/// <summary>
	/// Fraction of screen width a swing must cover to count as reaching an edge.
	/// </summary>
	float ShakyRange = 0.05f;//零界值
	float HighestLeft;
	float HighestRight;
	bool LeftOk;
	bool RightOk;
	int ShakyCount;
	int KnockCount;
	float BoxLimitPosX;
	float HighestY;
	float DownTime;
	bool Box2Cancel;
	bool Box3Cancel;

	Vector3 OrgBoxPos;
	public Animation AnimBox;
	public PostEffectsBase BloomPEB;
	ParticleSystem PS_Ray;
	Material PlaneLightMat;

	void Awake(){
		OrgBoxPos = Box.GetChild(0).transform.localPosition;
		PS_Ray = Box.FindChild("Body/PS_HolyRay").GetComponent<ParticleSystem>();
		PlaneLightMat = Box.FindChild("Body/Quad_Light").GetComponent<Renderer>().material;
	}

	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// modelID is 1-based. All children are hidden first so that only one model shows.
	/// </summary>
	public void fn_ShowRandomModel(int modelID){
		modelID -= 1;
		Debug.Log("显示随机模型："+modelID);
		Transform RandomBox = Box.FindChild("Body/ZheYe2/ZheYe");
		foreach(Transform child in RandomBox){
			child.gameObject.SetActive(false);
		}
		RandomBox.GetChild(modelID).gameObject.SetActive(true);
	}
	
	void resetKnock(){
		KnockCount = 0;
	}
	
	//按下
	public void OnPointerDown(PointerEventData eventData){
		SoundScript.fn_PlayEffectSound(Sound_Knock, true);
		// Each press starts a fresh swing: both extremes start at the press x and neither edge is
		// marked.
		BoxLimitPosX = 0;
		Box2Cancel = false;
		Box3Cancel = false;
		HighestLeft = eventData.position.x;
		HighestRight = eventData.position.x;
		ShakyCount = 0;
		LeftOk = false;
		RightOk = false;
	}

	IEnumerator IE_DelayOpen(int OpenMode){
		// Picking is turned off before the delay, so later taps cannot start another open until
		// fn_ResetAnimation turns it back on.
		fn_SetRawImagePickable(false);
		yield return new WaitForSeconds(0.1f);
		fn_OpenBox(OpenMode);
	}

	void fn_KnockOpen2(){
		KnockCount ++;
		// Only the third knock opens, and it uses mode 2. KnockCount is cleared only by
		// fn_ResetAnimation.
		if(KnockCount == 3){
			StartCoroutine(IE_DelayOpen(2));
		}
	}

	public void OnDrag(PointerEventData eventData){
		// At 1080 pixels wide this is 54 pixels. It is also the divisor that maps drag distance to
		// the box's local x.
		int ShakyLimit = (int)(ShakyRange * Screen.width);

		float x = eventData.position.x;
		float y = eventData.position.y;
		if(y > HighestY) HighestY = y;
		//下滑
		if((HighestY - y)/Screen.height > 0.05f || Mathf.Abs( x - eventData.pressPosition.x)/Screen.width > 0.2f){
			Box2Cancel = true;
		}
		//摇晃
		if(Vector2.Distance(eventData.position, eventData.pressPosition)/Screen.height > 0.02f){
			Box3Cancel = true;
		}

		if(x < HighestLeft){
			HighestLeft = x;
			if(LeftOk)
				HighestRight = x;
		}
		if(x > HighestRight){
			HighestRight = x;
			if(RightOk)
				HighestLeft = x;
		}

		//在正常范围内摆动，箱子没到边缘
		if((eventData.delta.x < 0 && !LeftOk) || (eventData.delta.x > 0 && !RightOk)){
			BoxLimitPosX += eventData.delta.x;
			Box.GetChild(0).transform.localPosition = new Vector3(BoxLimitPosX/ShakyLimit, OrgBoxPos.y, OrgBoxPos.z);
		}
		
		//箱子左边缘
		if( (HighestLeft - HighestRight <= -ShakyLimit) ){
			if(eventData.delta.x < 0 && !LeftOk){
				LeftOk = true;
				RightOk = false;
				ShakyCount ++;
			}
		}
		//箱子右边缘
		if( (HighestRight - HighestLeft >= ShakyLimit) ){
			if(eventData.delta.x > 0){
				if(!RightOk){
					LeftOk = false;
					RightOk = true;
					ShakyCount ++;
				}
				// Moving the left extreme to x measures the next leftward swing from here.
				HighestLeft = x;
			}
		}
		// On the seventh edge the count is pushed past 7 so this runs once, and both edges are
		// cleared.
		if(ShakyCount == 7){
			ShakyCount ++;
			LeftOk = false;
			RightOk = false;
		}
	}

	public void OnPointerUp(PointerEventData eventData){
		// A release that lands off this object does nothing.
		if(eventData.pointerCurrentRaycast.gameObject != this.gameObject){
			return;
		}
		if(Finding.self.CurFindNum == 0){
			fn_KnockOpen2();
		}else{
			StartCoroutine(IE_DelayOpen(0));
		}
	}

	public void Click_Button_OpenBox(){
		SoundScript.fn_PlayEffectSound(Sound_Knock, true);
		StartCoroutine(IE_DelayOpen(0));
	}

	void fn_OpenBox(int OpenMode){
		if(!Finding.self.fn_CheckMoneyEnough()){
			return;
		}
		FindScript.fn_reqFindResult(OpenMode);
		Debug.Log("开箱模式："+OpenMode);
		// The coroutine is started by name so that this StopCoroutine call can end a pulse that is
		// still running.
		StopCoroutine("IE_ZoomTrans");
		StartCoroutine("IE_ZoomTrans", Box.GetChild(0));
	}

	IEnumerator IE_ZoomTrans(Transform trans){
		trans.localScale = Vector3.one;
		float delay = 0;
		while(delay < 0.3f){
			delay += Time.deltaTime;
			// PingPong over 0.15 seconds, divided by 15, makes the scale rise to 1.01 and fall
			// back within 0.3 seconds.
			trans.localScale = Vector3.one * (1 + Mathf.PingPong(delay, 0.15f)/15);
			yield return null;
		}
	}
	
	public IEnumerator Call_PlayAnimation(float playSpeed, bool Front_Back = true){
		AnimationState Anim = AnimBox["OpenBox"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized>();
		
		float posMulti = 1;//向前为式为整体动画,向后时为动画90%,乘以百分比就可以使向回动画顺畅

		if(Front_Back){
			SoundScript.fn_PlayEffectSound(Sound_OpenBox, true);
			Anim.speed = 0.15f * playSpeed;
		}else{
			Anim.speed = -0.1f * playSpeed;
			// Playing backward starts at 0.42/0.72, about 58% of the clip, and that same fraction
			// normalises rata, so the effects start at full and fade to 0.
			posMulti = 0.42f/0.72f;
			Anim.time = posMulti * Anim.length;//前后13 : 3 ---> 13/18=0.72
			
		}
		AnimBox.Play();
		PS_Ray.gameObject.SetActive(true);
		
		while(AnimBox.isPlaying){
			// Forward, rata rises from 0 to 1 over the clip and pushes bloom threshold down,
			// intensity and blur up, and the light's alpha up to 0.3.
			float rata = Anim.time / (Anim.length * posMulti);
			
			Bloom.threshhold = Mathf.Lerp(0.8f, 0.3f, rata);
			Bloom.intensity = Mathf.Lerp(0, 1, rata);
			Bloom.blurSize = Mathf.Lerp(1, 3, rata);
			PlaneLightMat.SetColor("_TintColor", new Color(1, 0.98f, 0.95f, rata*0.3f));
			yield return null;
		}
		Debug.Log("BoxAnim.time:" + Anim.time);
		PS_Ray.Stop();
	}

	public void fn_PlayRayFX(){
		PS_Ray.Stop();
		PS_Ray.Play();
	}

	public void fn_SetRawImagePickable(bool pick){
		GetComponent<UnityEngine.UI.RawImage>().raycastTarget = pick;
	}
	public void fn_ResetAnimation(){
		resetKnock();
		fn_SetRawImagePickable(true);
		AnimationState Anim = AnimBox["OpenBox"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized>();
		// Playing at speed 0 from time 0 holds the clip on its first frame.
		Anim.speed = 0;
		AnimBox.Play();
		Anim.time = 0;
		Bloom.threshhold = 0.9f;
		Bloom.intensity = 1;
		Bloom.blurSize = 1;
		Box.GetChild(0).transform.localPosition = OrgBoxPos;
	}
}
