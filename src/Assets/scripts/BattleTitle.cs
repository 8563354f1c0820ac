/*
 * Plays the battle-start title sequence. fn_PlayTitel_Front shows the object, runs the intro
 * animation with timed drum and blade sounds, and starts a hero voice line that pulses the
 * speaker's picture. It then spins the arrow in PlaySiNan so it lands on the turn-order result and
 * plays the middle animation. fn_PlayTitel_Last plays the exit animation and hides the object.
 * fn_BlackIn and fn_BlackOut fade a black overlay to half opacity and back. Start caches the
 * transforms that these coroutines use, so the coroutines must not run before Start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class BattleTitle : MonoBehaviour {

    //---战斗开始的标题动画
    public static BattleTitle self;
    public Sprite[] Img_Offensive = new Sprite[2];
    RectTransform SiNan;//司南
    RectTransform Arrow;//司南指针

    RectTransform Titel_me;
    RectTransform Titel_opp;

    GameObject Talk_me;
    GameObject Talk_opp;

    public AnimationCurve AnimCurve;
    public AnimationCurve TalkCurve;

    /// <summary>
    /// Total arrow turns for one spin. The fraction is above 0.5 when offensive and below 0.5
    /// otherwise, so the arrow rests in opposite halves of the dial.
    /// </summary>
    float RandomOffset = 0;

    public Image Titel_BlackHide;

    void Awake()
    {
    }
    /// <summary>
    /// Awake is empty, so self stays null until this is called.
    /// </summary>
    public void Init()
    {
        self = this;
    }

    // Use this for initialization
	void Start () {
        SiNan = transform.FindChild("SiNan").GetComponent<RectTransform>();
        Arrow = SiNan.FindChild("SiNan_Arrow").GetComponent <RectTransform>();
        Titel_me = transform.FindChild("TitelInfoShow_me").GetComponent<RectTransform>();
        Titel_opp = transform.FindChild("TitelInfoShow_opp").GetComponent<RectTransform>();
	}

    public IEnumerator PlaySiNan(bool offensive)
    {
        // Sprite 0 is for the offensive side and sprite 1 for the other.
        Sprite Img_Offens = offensive ? Img_Offensive[0] : Img_Offensive[1];
        transform.FindChild("Img_Offensive").GetComponent<Image>().sprite = Img_Offens;

        yield return new WaitForSeconds(.5f);
        // The int overload returns 3, 4 or 5. For example, 4 with offensive and 0.2 added gives
        // 4.7 turns.
        float LoopNum = UnityEngine.Random.Range(3, 6);
        RandomOffset = offensive ? LoopNum + .5f : LoopNum;
        RandomOffset += Random.Range(.01f, .49f);
        float ShowTime = 5;
        float Delay = 0;
        int SoundCount = 0;
        while (Delay < ShowTime)
        {
            Delay += Time.deltaTime;
            if (Delay > ShowTime)
            {
                Delay = ShowTime;
            }
            // A tick plays each time the curve value crosses another 0.04 step, so ticks slow down
            // as the curve flattens.
            int CurCount = (int)(AnimCurve.Evaluate(Delay / ShowTime) / .04f);
            if(CurCount != SoundCount)
            {
                MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_FastDaDa);
                SoundCount = CurCount;
            }
            // The angle is proportional to the curve value. If AnimCurve ends at 1, the final
            // angle is -360 × RandomOffset.
            float RotValue = -360 * RandomOffset * AnimCurve.Evaluate(Delay / ShowTime);
            Arrow.localEulerAngles = new Vector3(0, 0, RotValue);
            yield return null;
        }

        yield return new WaitForSeconds(.5f);

        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_EndRound);
        SiNan.gameObject.SetActive(false);
    }

    IEnumerator fn_PlayVoice(bool me_opp)
    {
        yield return new WaitForSeconds(.2f);
        // true selects the player's own title block, false the opponent's.
        RectTransform HeroPic = (me_opp ? Titel_me : Titel_opp).FindChild("HeroGroup/HeroPic").GetComponent<RectTransform>();
        GameObject TalkObj = HeroPic.FindChild("Talk").gameObject;
        TalkObj.SetActive(true);
        float delay = 0;
        int heroID = (int)(me_opp ? UI.inst.playerA() : UI.inst.playerB()).getDefinedProperty("heroID");
        // The voice file name is heroID followed by the hero's className, loaded from
        // Resources/Voices.
        string fileName = heroID + JSonLoader.self.GetTableInfo(JSonLoader.self.HeroSkillList, heroID, "className").ToString();

        AudioClip voice = Resources.Load<AudioClip>("Voices/" + fileName);
        MainManager.self.fn_PlaySound(voice);
        float PicHeight = HeroPic.sizeDelta.y;
        // The loop runs while the clip plays and then until the picture returns to its starting
        // height. delay wraps from 1 back to 0, so TalkCurve repeats every half second.
        while( MainManager.self.audioSource.isPlaying|| HeroPic.sizeDelta.y != PicHeight)
        {
            if(delay == 1)
            {
                delay = 0;
            }
            delay += Time.deltaTime *2;
            if (delay > 1)
                delay = 1;
            HeroPic.sizeDelta = new Vector2(PicHeight, PicHeight * TalkCurve.Evaluate(delay));
            yield return null;
        }
        TalkObj.SetActive(false);
    }

    public IEnumerator fn_PlayTitel_Front(bool offensive)
    {
        gameObject.SetActive(true);
        Animation Anim = GetComponent<Animation>();
        Anim.Play("TitleAnim_In1");
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_DrumLong);
        yield return new WaitForSeconds(.25f);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Blade);
        yield return new WaitForSeconds(.75f);
        MainManager.self.fn_PlayGlobalSound(MainManager.self.Sound_Drum);
        while(Anim && Anim.isPlaying)
        {
            yield return null;
        }
        // Random.Range(0, 100) gives 0–99, so about 21% of the time the player's own hero speaks.
        // The voice runs alongside the spin and is not awaited.
        StartCoroutine(fn_PlayVoice(UnityEngine.Random.Range(0, 100) <= 20));
        yield return StartCoroutine(PlaySiNan(offensive));
        Anim.Play("TitleAnim_Mid1");

        while (Anim && Anim.isPlaying)
        {
            yield return null;
        }
    }

    public IEnumerator fn_PlayTitel_Last()
    {
        Animation Anim = GetComponent<Animation>();
        Anim.Play("TitleAnim_Out1");
        while (Anim && Anim.isPlaying)
        {
            yield return null;
        }
        gameObject.SetActive(false);
    }

    public IEnumerator fn_BlackIn()
    {
        Titel_BlackHide.gameObject.SetActive(true);
        float delay = 0;
        while (delay<1)
        {
            delay += Time.deltaTime * 2;
            if (delay > 1)
                delay = 1;
            // Alpha is delay / 2, so the overlay reaches 0.5 after half a second.
            Titel_BlackHide.color = new Color(0, 0, 0, (delay / 2));
            yield return null;
        }
    }

    public void fn_ShowBlackHide()
    {
        Titel_BlackHide.gameObject.SetActive(true);
    }

    public IEnumerator fn_BlackOut()
    {
        Titel_BlackHide.gameObject.SetActive(true);
        float delay = 1;
        // Checks the image each frame in case it is destroyed mid-fade.
        while (Titel_BlackHide && delay>0)
        {
            delay -= Time.deltaTime * 2;
            if (delay < 0)
                delay = 0;
            Titel_BlackHide.color = new Color(0, 0, 0, (delay / 2));
            yield return null;
        }
        if(Titel_BlackHide)
        Titel_BlackHide.gameObject.SetActive(false);
    }





    /// <summary>
    /// Pressing P replays the front title as the offensive side.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
        {
            StartCoroutine(fn_PlayTitel_Front(true));
        }
    }


}
