/*
 * Keeps the tutorial's current level and its audio. A static self gives other code access, and one
 * global volume drives both the music and effect sources. Start registers the instance, applies
 * the volume and plays the title music. fn_EntryLevel blocks repeat entries with isEntering, which
 * only fn_Set_isEntering clears. For a positive level it stops the music and asks the server to
 * enter the tutorial. fn_GetNextLevel reads the next level from the tutorial table and moves
 * CurLevel to it.
 */
using KBEngine;
using System.Collections;
using UnityEngine;

public class TutorialLevel : MonoBehaviour
{
    public static TutorialLevel self;
    int CurLevel;
    public AudioClip TitleBGM;
    public AudioClip StoryBGM;
    public AudioClip Sound_Click;
    public AudioClip Sound_DaDa;
    public AudioClip Sound_Flag;
    public AudioClip Sound_Tips;
    AudioSource audioSourceBGM;
    public AudioSource audioSourceFX;
    float GlobalVolume = 1f;
    bool isEntering;

    // Use this for initialization
    void Start()
    {
        self = this;
        audioSourceBGM = GetComponent<AudioSource>();
        fn_SetVolume();
        fn_PlayBGM(TitleBGM);
    }

    /// <summary>
    /// 设置背景音乐和音效音量
    /// </summary>
    public void fn_SetVolume()
    {
        audioSourceFX.volume = audioSourceBGM.volume = GlobalVolume = UI.inst.fn_GetGlobalVolume();
    }

    public int fn_GetNextLevel()
    {
        // Reads the current level's nextLevel entry and stores it, so each call moves one level
        // further.
        int NextLv = int.Parse(JSonLoader.self.GetTableInfo(JSonLoader.self.TutorialLevelJson, CurLevel, "nextLevel").ToString());
        fn_SetCurLevel(NextLv);
        return NextLv;
    }

    public int fn_GetCurLevel()
    {
        return CurLevel;
    }

    public int fn_SetCurLevel(int value)
    {
        return CurLevel = value;
    }

    /// <summary>
    /// 标记是否正在进入教学关
    /// </summary>
    public void fn_Set_isEntering(bool enter)
    {
        isEntering = enter;
    }

    /// <summary>
    /// 进入教学关
    /// </summary>
    public void fn_EntryLevel(int level)
    {
        Debug.Log("进入关卡 CurLevel:" + level + "  isEntering:" + isEntering);

        // The flag stays set after entry, and only a later fn_Set_isEntering(false) allows
        // another.
        if (isEntering)
            return;
        fn_Set_isEntering(true);

        fn_SetCurLevel(level);

        // A level of 0 or less still records the level and sets the flag, but sends no request.
        if (level > 0)
        {
            fn_PlayBGM(null);
            UI.inst.player().reqEnterNovice(CurLevel);
        }
    }

    public void fn_PlayBGM(AudioClip bgm)
    {
        if (bgm != null)
        {
            // The same clip that is already playing is not restarted.
            if (audioSourceBGM.clip != bgm || !audioSourceBGM.isPlaying)
            {
                audioSourceBGM.clip = bgm;
                audioSourceBGM.Play();
            }
        }
        else
        {
            audioSourceBGM.Stop();
        }
    }

    public void fn_PlayFX(int soundID)
    {
        // Unknown IDs keep the previous clip and play it again.
        if (soundID == 0)
        {
            audioSourceFX.clip = Sound_Click;
        }
        else if (soundID == 1)
        {
            audioSourceFX.clip = Sound_DaDa;
        }
        else if (soundID == 2)
        {
            audioSourceFX.clip = Sound_Flag;
        }
        else if (soundID == 3)
        {
            audioSourceFX.clip = Sound_Tips;
        }
        audioSourceFX.Play();
    }


    /// <summary>
    /// 没有下一关：离开教学关回到教学地图（通过最后一关后，回到主界面时 UI_ShowMode 播放结束故事）
    /// </summary>
    public IEnumerator IE_EntryTutorial(bool OnStory = false, int picID = 0)
    {
        // Waits one frame first. OnStory and picID are only logged.
        yield return null;
        Debug.Log("回到教学地图  OnStory:" + OnStory + "  picID:" + picID);
        TutorialBattle.self.Shell_LeaveNovice();
        UI.inst.player().reqLeaveNovice();
    }
}
