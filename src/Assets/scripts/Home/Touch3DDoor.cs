/*
 * Drives a tappable door. A pointer-down or button press plays a knock, and IE_DelayOpen blocks
 * further taps, waits 0.1 s and calls fn_OpenDoor. fn_OpenDoor checks money, requests a find
 * result for a mode number and pulses the Gate's scale. Call_PlayAnimation plays the OpenDoor clip
 * forward or backward while bloom follows its progress, and fn_ResetAnimation rewinds the clip,
 * restores bloom and re-enables taps. The private knock methods match the rhythm of recent taps to
 * modes 1 to 3, and fn_Knock0 opens mode -1 on the sixth tap.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;

public class Touch3DDoor : MonoBehaviour, IPointerDownHandler
{
	public MainSound SoundScript;
	public Finding FindScript;
	public Transform Gate;
	public AudioClip Sound_Knock;
	public AudioClip Sound_OpenDoor;
    
	private int Knock0Count;
	private float LastDownTime;
	/// <summary>
	/// Tap-time buffers for fn_Knock1, fn_Knock2 and fn_Knock3; each length equals that method's
	/// waitFrame.
	/// </summary>
	private float[] Knock1Taps = new float[5];
	private float[] Knock2Taps = new float[6];
	private float[] Knock3Taps = new float[5];
	private float[] Knock0Taps = new float[7];
	/// <summary>
	/// Counts start at -1 so the first tap lands in slot 0, and each knock method sets its count
	/// back to -1 after a check.
	/// </summary>
	private int Knock1Count = -1;
	private int Knock2Count = -1;
	private int Knock3Count = -1;
	private bool Reset = true;
	public Animation Temp_AnimDoor;
	public PostEffectsBase BloomPEB;

	ParticleSystem PS_Ray;

	void Start ()
	{
		PS_Ray = Gate.FindChild ("PS_HolyRay").GetComponent<ParticleSystem> ();

	}

	public void fn_ShowRandomModel (int modelID)
	{
		// modelID is one-based: 3 selects child index 2 under both Door_L and Door_R, each of
		// which must have that many children.
		modelID--;
		Debug.Log ("显示随机模型：" + modelID);

		Transform tempTrans = Temp_AnimDoor.transform.FindChild ("Door_L");
		foreach (Transform child in tempTrans) {
			child.gameObject.SetActive (false);
		}
		tempTrans.GetChild (modelID).gameObject.SetActive (true);
		Transform tempTrans2 = Temp_AnimDoor.transform.FindChild ("Door_R");
		foreach (Transform child2 in tempTrans2) {
			child2.gameObject.SetActive (false);
		}

		tempTrans2.GetChild (modelID).gameObject.SetActive (true);
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		SoundScript.fn_PlayEffectSound (Sound_Knock);
		// With CurFindNum at 0 the door opens only on the third tap; Knock0Count is cleared only
		// by fn_ResetAnimation, so later taps don't reopen it until then.
		if (Finding.self.CurFindNum == 0) {
			Knock0Count++;
			if (Knock0Count == 3) {
				StartCoroutine (IE_DelayOpen (0));
			}
		} else {
			StartCoroutine (IE_DelayOpen (0));
		}
	}

	void fn_Knock0 ()
	{
		Knock0Count++;
		if (Knock0Count == 6) {
			StartCoroutine (IE_DelayOpen (-1));
		}
	}

	void fn_Knock1 ()
	{
		//给定间隔的敲门方式
		int waitFrame = 5;
		Knock1Count++;
		// The count is reset after every check, so a check always runs with curToucnIndex at 4 and
		// slots 0 to 4 hold the taps in time order.
		int curToucnIndex = Knock1Count % waitFrame;
		Knock1Taps [curToucnIndex] = Time.time;

		if (Knock1Count >= waitFrame - 1) {
			bool error = true;
			// firstTapTime holds the newest interval (slot 4 minus slot 3); it must lie between
			// 0.2 and 0.5 s and divides each difference.
			float firstTapTime = Knock1Taps [curToucnIndex] - Knock1Taps [(curToucnIndex + waitFrame - 1) % waitFrame];
			float lastTime = 0;
			// Walks the intervals from newest to oldest, requiring each to differ from the
			// next-newer one by at most 20% of firstTapTime; taps at 0, 0.3, 0.6, 0.9 and 1.2 s
			// give four 0.3 s intervals and open mode 1.
			for (int i = waitFrame - 1; i > 0; i--) {
				int temp = (curToucnIndex + i) % waitFrame;
				float curTime1 = Knock1Taps [(temp + 1) % waitFrame];
				float curTime2 = Knock1Taps [temp];
				if (i < waitFrame - 1) {
					float curTimeNum = curTime1 - curTime2;
					float difNum = Mathf.Abs (lastTime - curTimeNum);
					if (difNum / firstTapTime > 0.2f || firstTapTime < 0.2f || firstTapTime > 0.5f) {
						error = false;
						break;
					}
				}

				lastTime = curTime1 - curTime2;
			}

			Knock1Count = -1;
			Knock1Taps = new float[waitFrame];
			if (error) {
				StartCoroutine (IE_DelayOpen (1));
			}
		}
	}

	void fn_Knock2 ()
	{
		//急促的敲门方式
		int waitFrame = 6;
		Knock2Count++;
		int curToucnIndex = Knock2Count % waitFrame;
		Knock2Taps [curToucnIndex] = Time.time;

		if (Knock2Count >= waitFrame - 1) {
			bool error = true;
			float firstTapTime = Knock2Taps [curToucnIndex] - Knock2Taps [(curToucnIndex + waitFrame - 1) % waitFrame];
			float lastTime = 0;
			for (int i = waitFrame - 1; i > 0; i--) {
				int temp = (curToucnIndex + i) % waitFrame;
				float curTime1 = Knock2Taps [(temp + 1) % waitFrame];
				float curTime2 = Knock2Taps [temp];
				if (i < waitFrame - 1) {
					float curTimeNum = curTime1 - curTime2;
					// Halving the third-newest interval and carrying the halved value on means the
					// accepted pattern is short, short, double, short, short: taps at 0, 0.2, 0.4,
					// 0.8, 1.0 and 1.2 s pass.
					if (i == 3) {
						curTimeNum /= 2;
					}
					float difNum = Mathf.Abs (lastTime - curTimeNum);
					if (difNum / firstTapTime > 0.2f || firstTapTime < 0.15f || firstTapTime > 0.5f) {
						error = false;
						break;
					}
				}
				lastTime = curTime1 - curTime2;
				if (i == 3) {
					lastTime = lastTime / 2;//后一半速度加倍
				}
			}

			Knock2Count = -1;
			Knock2Taps = new float[waitFrame];
			if (error) {
				StartCoroutine (IE_DelayOpen (2));
			}
		}
	}

	void fn_Knock3 ()
	{
		//由慢到快的敲门方式
		int waitFrame = 5;
		Knock3Count++;
		int curToucnIndex = Knock3Count % waitFrame;
		Knock3Taps [curToucnIndex] = Time.time;

		if (Knock3Count >= waitFrame - 1) {
			bool error = true;
			float firstTapTime = Knock3Taps [curToucnIndex] - Knock3Taps [(curToucnIndex + waitFrame - 1) % waitFrame];
			float lastTime = 0;
			for (int i = waitFrame - 1; i > 0; i--) {
				int temp = (curToucnIndex + i) % waitFrame;
				float curTime1 = Knock3Taps [(temp + 1) % waitFrame];
				float curTime2 = Knock3Taps [temp];
				if (i < waitFrame - 1) {
					float curTimeNum = curTime1 - curTime2;
					// Doubling the two middle intervals makes the accepted pattern long, short,
					// short, long: taps at 0, 0.4, 0.6, 0.8 and 1.2 s pass with 30% tolerance and
					// a firstTapTime of 0.4, inside 0.15 to 0.8 s.
					if (i == 2 || i == 3) {
						curTimeNum *= 2;
					}
					float difNum = Mathf.Abs (lastTime - curTimeNum);
					if (difNum / firstTapTime > 0.3f || firstTapTime < 0.15f || firstTapTime > 0.8f) {
						error = false;
						break;
					}
				}
				lastTime = curTime1 - curTime2;
				if (i == 2 || i == 3) {
					lastTime = lastTime * 2;//后一半速度减半
				}
			}

			Knock3Count = -1;
			Knock3Taps = new float[waitFrame];
			if (error) {
				StartCoroutine (IE_DelayOpen (3));
			}
		}
	}

	IEnumerator IE_DelayOpen (int OpenMode)
	{
		// Turning off raycasts on this object's RawImage stops further pointer-downs until
		// fn_SetRawImagePickable(true), as called in fn_ResetAnimation.
		fn_SetRawImagePickable (false);

		yield return new WaitForSeconds (0.1f);
		fn_OpenDoor (OpenMode);

	}

	public void Click_Button_KnockDoor ()
	{
		SoundScript.fn_PlayEffectSound (Sound_Knock);
		StartCoroutine (IE_DelayOpen (0));

	}


	void fn_OpenDoor (int OpenMode)
	{
		if (!Finding.self.fn_CheckMoneyEnough ()) {
			return;
		}

		FindScript.fn_reqFindResult (OpenMode);
		
		Debug.Log ("敲门模式：" + OpenMode);
		
		// StopCoroutine by name only stops coroutines started with the same string, so both calls
		// use the name form; this restarts the pulse instead of stacking two.
		StopCoroutine ("IE_ZoomTrans");
		StartCoroutine ("IE_ZoomTrans", Gate);
	}

	IEnumerator IE_ZoomTrans (Transform trans)
	{
		trans.localScale = Vector3.one;
		
		float delay = 0;
		while (delay < 0.3f) {
			delay += Time.deltaTime;
			// PingPong rises to 0.15 at 0.15 s and falls back by 0.3 s; divided by 15, the scale
			// peaks at 1.01.
			trans.localScale = Vector3.one * (1 + Mathf.PingPong (delay, 0.15f) / 15);
			yield return null;
		}
		
	}

	public IEnumerator Call_PlayAnimation (float playSpeed, bool Front_Back = true)
	{
		AnimationState Anim = Temp_AnimDoor ["OpenDoor"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized> ();
		
		if (Front_Back) {
			SoundScript.fn_PlayEffectSound (Sound_OpenDoor);
			// Playing backward starts from the clip's end at half the forward rate.
			Anim.speed = 0.02f * playSpeed;
		} else {
			Anim.speed = -0.01f * playSpeed;
			Anim.time = Anim.length;
		}
		
		Temp_AnimDoor.Play ();
		
		while (Temp_AnimDoor.isPlaying) {
			// Progress from 0 to 1 drives bloom: at 0.5 the threshold is 0.7, intensity 1.25 and
			// blur 2.25.
			float rata = Anim.time / Anim.length;
			Bloom.threshhold = Mathf.Lerp (0.9f, 0.5f, rata);
			Bloom.intensity = Mathf.Lerp (0, 2.5f, rata);
			Bloom.blurSize = Mathf.Lerp (1, 3.5f, rata);
			
			yield return null;
		}

	}

	public void fn_PlayRayFX ()
	{
		// Stop before Play restarts the ray effect from its beginning even while it is still
		// emitting.
		PS_Ray.Stop ();
		PS_Ray.Play ();
	}

	public void fn_SetRawImagePickable (bool pick)
	{
		GetComponent<UnityEngine.UI.RawImage> ().raycastTarget = pick;
	}

	public void fn_ResetAnimation ()
	{
		Knock0Count = 0;
		fn_SetRawImagePickable (true);
		//初始化动画
		AnimationState Anim = Temp_AnimDoor ["OpenDoor"];
		BloomOptimized Bloom = BloomPEB.GetComponent<BloomOptimized> ();
		
		// Speed 0, together with Play and time 0, holds the clip posed on its first frame.
		Anim.speed = 0;
		Temp_AnimDoor.Play ();
		Anim.time = 0;
		Bloom.threshhold = 0.9f;
		Bloom.intensity = 1;
		Bloom.blurSize = 1;
		
	}

}
