/*
 * Controls the battle backdrop and music. It swaps the land texture, turns on one randomly picked
 * scenery object per map, and plays, stops and lowers the battle track on this object's
 * AudioSource. Other scripts reach it through the static self, which is set in Start. audioSource
 * is only fetched in fn_SetBattleBGM, so that call must come before fn_SetVolume, play, stop, the
 * end sound or the S key are used.
 */
using UnityEngine;

public class BG_BGM : MonoBehaviour {

    public static BG_BGM self;
    public Texture[] BGs = new Texture[5];
    public GameObject[] PSs = new GameObject[5];
    public AudioClip[] BGMs = new AudioClip[3];
    public AudioClip WinBGM;
    public AudioClip LoseBGM;
    public MeshRenderer LandMesh;

    private AudioSource audioSource;
    /// <summary>
    /// Last volume read from the UI, reused as the loudness of the win or lose clip.
    /// </summary>
    private float GlobalVolume = 1f;
 

    public void fn_SetVolume()
    {
        audioSource.volume = GlobalVolume = UI.inst.fn_GetGlobalVolume();
    }

    void Start () 
    {
        self = this;
	}

    public void fn_SetBattleLandMap(int id)
    {
        if (id > BGs.Length - 1) { return; }

        LandMesh.material.mainTexture = BGs[id];
      
        System.Collections.Generic.List<GameObject> showObjs= new System.Collections.Generic.List<GameObject>();



        int index;
        // Each map id has its own list of candidate scenery objects; one is chosen at random and
        // activated, and none are deactivated here.
        if(id == 0)
        {
            showObjs = new System.Collections.Generic.List<GameObject>() { PSs[0], PSs[2], PSs[3],PSs[4] };
     
        }else if(id == 1)
        {
            showObjs = new System.Collections.Generic.List<GameObject>() { PSs[0], PSs[1], PSs[3] };
      
        }
        else if (id == 2)
        {
            showObjs = new System.Collections.Generic.List<GameObject>() { PSs[2], PSs[3],PSs[4] };
       
        }
        else if (id == 3)
        {
            showObjs = new System.Collections.Generic.List<GameObject>() { PSs[0], PSs[1], PSs[3] };
   
        }
        else if (id == 4)
        {
            showObjs = new System.Collections.Generic.List<GameObject>() { PSs[0], PSs[1], PSs[3],PSs[4] };
     
        }

        // Integer Random.Range excludes the upper bound: for id 1 the three candidates give an
        // index of 0, 1 or 2.
        index = Random.Range(0, showObjs.Count);
        showObjs[index].SetActive(true);
    }

    public void fn_SetBattleBGM(int id)
    {
        if (id > BGMs.Length - 1) { return; }

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = BGMs[id];
        fn_SetVolume();
    }

    public void fn_PlayBattleBGM()
    {
        Debug.Log("Play BGM:" + audioSource.clip);
       
        if (audioSource.clip && !audioSource.isPlaying)
        {
            audioSource.Play();
        }
    }

    public void fn_StopBattleBGM()
    {
        if (audioSource.clip)
        {
            audioSource.Stop();
        }
            
    }

    public void fn_SwitchEndSound(bool Win_Lose)
    {
        // Halves the looping track so that the one-shot result clip, played at player one's
        // camera, stands out.
        audioSource.volume *= 0.5f;
        AudioSource.PlayClipAtPoint(Win_Lose?WinBGM:LoseBGM, MainManager.self.Player1.mainCamera.transform.position, GlobalVolume);
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S))
        {
            audioSource.Stop();
        }
    }
}
