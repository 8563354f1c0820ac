/*
 * Plays all game audio through two sources: the AudioSource on this object for effects, and the
 * one on its first child for background music. Both sources take their volume from UI.
 * fn_SelectBGM maps a scene to a clip, and fn_Play_BGM plays it. For the Finding interlude,
 * fn_SetCurBGM stores the current clip, IE_PlayBGM_Part plays the interlude, and fn_PlayCurBGM
 * fades back to the stored clip. If nothing was stored, CurBGM is null and nothing resumes.
 * isPlayingPart reports whether the interlude is still sounding.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 播放和管理场景总管，游戏中的所有声音从这里播放
/// </summary>
public class MainSound : MonoBehaviour
{
	public static MainSound self;

	AudioSource Audio_Effect; 
	AudioSource Audio_BGM;
	[Header("Back Ground Music")]
	public AudioClip BG_City;
	public AudioClip BG_Court;
	public AudioClip BG_Home;
	public AudioClip BG_Shop;
	public AudioClip BG_Arena;
	public AudioClip BG_Map;

	public AudioClip BG_Tut;
	public AudioClip BG_Encounter;
	[Header("Back Ground Music Part")]
	public AudioClip BG_Finding;
	public AudioClip BG_FindSucceed;
	public AudioClip BG_FindFail;
	[Header("Effect Sound")]
	public AudioClip Sound_Click;
	public AudioClip Sound_Close;
	public AudioClip Sound_Gate;
	public AudioClip Sound_DaDa;
	public AudioClip Sound_DaDaFast;
	public AudioClip Sound_Dong;
	public AudioClip Sound_Enter;
	public AudioClip Sound_Down;
	public AudioClip Sound_Up;
	public AudioClip Sound_Cancel;
	public AudioClip Sound_ListOpen;
	public AudioClip Sound_ListClose;
	public AudioClip Sound_Tips;
	public AudioClip Sound_Tips_Talks;
	public AudioClip Sound_Coin;
	public AudioClip Sound_Gold;
	public AudioClip Sound_Drum;
    public AudioClip Sound_Drum3;
    public AudioClip Sound_CollisionDB;
    public AudioClip Sound_Awards;

    public AudioClip Sound_Bubble;
    public AudioClip Sound_OppVoice_1;
    public AudioClip Sound_OppVoice_3;

    public AudioClip Sound_Sharp;
    public AudioClip Sound_RenShen;

    public AudioClip Sound_Strength;
    public AudioClip Sound_Weaken;

	float GlobalVolume = 1f;

	AudioClip CurBGM;
	public bool isPlayingPart=false;

	void Start ()
	{
		self=this;
		Audio_Effect = GetComponent<AudioSource> ();
		// Requires a first child that carries an AudioSource.
		Audio_BGM = transform.GetChild(0).GetComponent<AudioSource>();
		fn_SetVolume ();
		// Starts whatever clip is already assigned on the music source.
		Audio_BGM.Play ();
	}

	public void fn_SetVolume()
	{
        float v; GlobalVolume=v=UI.inst.fn_GetGlobalVolume();
		Audio_BGM.volume = v;
		Audio_Effect.volume = v;
	}

	public void Click_PlayEffectSound (AudioClip CurSound)
	{
		fn_PlayEffectSound (CurSound,true);
	}

	public void fn_PlayEffectSound(AudioClip CurSound,bool AllowRepeat=true)
	{
		// Plays when repeats are allowed, when the effect source is idle, or when a different clip
		// is sounding. Only a repeat of the clip already playing, with AllowRepeat false, is
		// ignored. Stop then Play restarts from the beginning.
		if (AllowRepeat||!Audio_Effect.isPlaying||(!AllowRepeat&&Audio_Effect.isPlaying&&Audio_Effect.clip!=CurSound))
		{
			Audio_Effect.Stop ();
			Audio_Effect.clip = CurSound;
			Audio_Effect.Play ();
		}
	}

	public void fn_ClickSound()
	{
		// PlayOneShot layers over the current effect without changing its clip.
		Audio_Effect.PlayOneShot (Sound_Click);
	}

	public void fn_ClickDaDa()
	{
		Audio_Effect.PlayOneShot (Sound_DaDa);
	}

	public void fn_CloseSound()
	{
		// Replaces the clip and restarts the source, which cuts off any effect in progress.
		Audio_Effect.clip=Sound_Close;
		Audio_Effect.Play();
	}


	/// <summary>
	/// 播放场景背景音乐
	/// </summary>
	public AudioClip fn_SelectBGM(UI_ShowMode.SwitchedScene Scene)
	{

		AudioClip BGM=null;
		// Scenes not listed return null, and fn_Play_BGM ignores null, so the current music keeps
		// playing.
		switch (Scene)
		{
		case UI_ShowMode.SwitchedScene.A_MainCity:
			BGM = BG_City;
			break;
		case UI_ShowMode.SwitchedScene.C_Court:
			BGM = BG_Court;
			break;
		case UI_ShowMode.SwitchedScene.D_Home:
			BGM = BG_Home;
			break;
		case UI_ShowMode.SwitchedScene.G_Shop:
			BGM = BG_Shop;
			break;
		case UI_ShowMode.SwitchedScene.J_Match:
			BGM = BG_Arena;
			break;
		case UI_ShowMode.SwitchedScene.M_Map:
			BGM = BG_Map;
			break;
        case UI_ShowMode.SwitchedScene.M_Illusory:
            BGM = BG_Tut;
            break;
        case UI_ShowMode.SwitchedScene.T_Tutorial:
            BGM = BG_Tut;
            break;
        case UI_ShowMode.SwitchedScene.H_Encounter:
            BGM = BG_Encounter;
            break;
		}
		return BGM;
	}



	//淡出效果
	public IEnumerator IE_FadeBGM_Off (float FadeTime)
	{
		float FadeVolume = 1f;
		while (FadeVolume > 0f)
		{
			FadeVolume = Mathf.Clamp01 (FadeVolume - Time.deltaTime / FadeTime);
			// The volume is multiplied each frame by a shrinking factor, so it drops faster than
			// linearly. With FadeTime 0.05 at 60 fps, the factor goes 0.67, 0.33, 0, so the fade
			// ends in three frames.
			Audio_BGM.volume *= FadeVolume;
			yield return null;
		}
	}

	/// <summary>
	/// 播放背景音乐,一首循环播放的歌曲，与过场音乐在同一个播放器
	/// </summary>
	/// <param name="CurSound">Current sound.</param>
	/// <param name="isLoop">If set to <c>true</c> is loop.</param>
	public void fn_Play_BGM (AudioClip CurSound, bool isLoop = false)
	{
        // Resets the volume first, undoing any fade, even when the call then returns early.
        Audio_BGM.volume = UI.inst.fn_GetGlobalVolume();
		//如果播放的是本首音乐，而且正循环播放中，就直接返回
		if (CurSound==null||(isLoop&&CurSound==Audio_BGM.clip&&Audio_BGM.isPlaying))
			return;
		Audio_BGM.Stop ();
		Audio_BGM.clip = CurSound;
		Audio_BGM.loop = isLoop;
		Audio_BGM.Play();
	}

	public void fn_SetCurBGM ()
	{
		CurBGM = Audio_BGM.clip;
	}
		
	//播放副本过场音乐
	public IEnumerator IE_PlayBGM_Part()
	{
		// Set before the fade so other code sees it at once.
		isPlayingPart = true;
		//先淡出场景音乐
		yield return StartCoroutine (IE_FadeBGM_Off (0.05f));
		Audio_BGM.Stop ();
		// With loop off, isPlaying turns false when BG_Finding ends, which ends the wait below.
		// fn_Play_BGM also restores the faded volume.
		Audio_BGM.loop = false;
		//播放过场音乐
		fn_Play_BGM (BG_Finding , false);

		//过场音乐播放完毕，才退出
		while (Audio_BGM.isPlaying)
		{
			// If BG_Finding is null, fn_Play_BGM returns with the source stopped, so this loop
			// exits immediately.
			yield return null;
		}
		isPlayingPart = false;
	}

	//恢复场景音乐
	public void fn_PlayCurBGM()
	{
		Audio_BGM.loop = true;
		StartCoroutine (IE_PlayCurBGM () );
	}
	public void fn_StopCurBGM ()
	{
		Audio_BGM.Stop ();
	}

	//播放场景音乐，先淡出当前音乐
	public IEnumerator IE_PlayCurBGM()
	{
		yield return StartCoroutine (IE_FadeBGM_Off (0.3f));
		// Looping is requested, so if CurBGM is already playing it is not restarted; only its
		// volume is restored.
		fn_Play_BGM (CurBGM,true);
	}



}
