/*
 * Plays short attack effects for the soldier that parents this object, found in Start. Most
 * effects show LightFX, animate it by Time.deltaTime over ShowTime (0.2 s) in a coroutine, then
 * hide it. LightFX is the child named LightFX, or for a PAO soldier a clone of its stone. Ju and
 * Ma animate other transforms instead. fn_ResetGongPos restores the arrow's start pose, and
 * fn_ResetStonePos moves LightFX back onto the soldier's stone.
 */
using UnityEngine;
using System;
using System.Collections;

public class WeaponFX : MonoBehaviour
{
    public Transform LightFX;
    [HideInInspector]
    public bool Qiang_HPGrt2;
    [HideInInspector]
    public bool Ji_UseFX;
    SoldierScript soldierScript;

    float ShowTime = 0.2f;
    float ArrowSpeed = 0.05f;

    [HideInInspector]
    public float Gong_ShootRange= 3f;

    void Start()
    {
        if (transform.parent)
        {
            soldierScript = transform.parent.GetComponent<SoldierScript>();
        }
        LightFX = transform.FindChild("LightFX");
        if (soldierScript && soldierScript.soldierType == SoldierScript.SoldierType.PAO)
        {
            Transform PaoOrgStone = soldierScript.get_PaoOrgStone().transform;
            // The clone, placed beside the original under the same parent, is what moves, leaving
            // the soldier's own stone untouched.
            LightFX = Instantiate(PaoOrgStone, PaoOrgStone.position, Quaternion.identity) as Transform;
            LightFX.parent = PaoOrgStone.transform.parent;
        }

    }

    void Qiang_FX()
    {
        if (soldierScript.isAttacking)
        {
            StartCoroutine(IE_QiangFX());
        }
    }

    IEnumerator IE_QiangFX()
    {
        // Runs only when Qiang_HPGrt2 is set. At 60 fps the 0.2 s loop takes about 12 frames of
        // 0.05 units each, so the thrust covers about 0.6 units and varies with frame rate.
        if (LightFX && Qiang_HPGrt2)
        {
            LightFX.localPosition = new Vector3(-0.08f, 0.5f, 0.5f);
            LightFX.localEulerAngles = new Vector3(90, 0, 0);
            LightFX.gameObject.SetActive(true);
            float delay = 0;
            while (delay < ShowTime)
            {
                delay += Time.deltaTime;
                delay = Mathf.Clamp(delay, 0, ShowTime);

                LightFX.Translate(0, 0, -ArrowSpeed);

                yield return 0;
            }

            LightFX.gameObject.SetActive(false);
        }
    }

    void Gong_FX()
    {
        StartCoroutine(IE_Gong());
    }

    IEnumerator IE_Gong()
    {
        LightFX.gameObject.SetActive(true);
        float Distance = Gong_ShootRange;
        // Flight speed follows range: 3 or less gives 10 units per second, 4.5 gives 15, and 6 or
        // more gives 20. The step is fixed from the first frame's deltaTime, so range 3 at 60 fps
        // moves about 0.167 per frame for 18 frames.
        float speedMul = Mathf.Lerp(10,20,Mathf.InverseLerp(3,6,Gong_ShootRange));
        float ArrowSpeed = Time.deltaTime * speedMul;
        while (Distance > 0)
        {

            LightFX.Translate(-Vector3.forward * ArrowSpeed, Space.Self);
            Distance -= ArrowSpeed;
            yield return 0;
        }

        LightFX.gameObject.SetActive(false);

    }

    public void fn_ResetGongPos()
    {
        LightFX.localPosition = new Vector3(0, 0.2f, 0.5f);
        LightFX.localEulerAngles = new Vector3(90, 0, 0);
    }

    public void fn_ResetStonePos()
    {
        LightFX.position = soldierScript.get_PaoOrgStone().transform.position;

    }

    void Dao_FX()
    {
        if (soldierScript.isAttacking)
        {
            // Dao sweeps 100 degrees, from -15 to -115.
            float MinAg = -15;
            float MaxAg = -115;
            StartCoroutine(IE_BladeRotateFX(MinAg, MaxAg));
        }
    }

    void Jian_FX()
    {
        if (soldierScript.isAttacking)
        {
            // Jian sweeps 140 degrees, from 20 to -120.
            float MinAg = 20;
            float MaxAg = -120;
            StartCoroutine(IE_BladeRotateFX(MinAg, MaxAg));
        }
    }

    void ZhuJiang_FX()
    {
        // Unlike Dao and Jian, this plays even when the soldier is not attacking.
        float MinAg = 20;
        float MaxAg = -120;
        StartCoroutine(IE_BladeRotateFX(MinAg, MaxAg));
    }

    IEnumerator IE_BladeRotateFX(float MinAg, float MaxAg)
    {
        float delay = 0;
        LightFX.gameObject.SetActive(true);
        while (delay < ShowTime)
        {
            delay += Time.deltaTime;
            // Clamping makes the last frame land exactly on MaxAg.
            delay = Mathf.Clamp(delay, 0, ShowTime);
            float Angel = Mathf.Lerp(MinAg, MaxAg, delay / ShowTime);
            LightFX.localEulerAngles = new Vector3(0, 0, Angel);
            yield return 0;
        }
        LightFX.gameObject.SetActive(false);
    }

    void Ju_FX()
    {
        StartCoroutine(IE_JuStartFX());
    }
    IEnumerator IE_JuStartFX()
    {
        // Relies on a fixed child path under the soldier; a different hierarchy would find other
        // transforms or throw.
        Transform Start1 = soldierScript.transform.GetChild(1).GetChild(2).GetChild(0).GetChild(0);
        Transform Start2 = soldierScript.transform.GetChild(1).GetChild(2).GetChild(1).GetChild(0);
        Start1.gameObject.SetActive(true);
        Start2.gameObject.SetActive(true);
        // Integer arguments give a whole-degree start angle from 0 to 89.
        float RandomAngel1 = UnityEngine.Random.Range(0, 90);
        float RandomAngel2 = UnityEngine.Random.Range(0, 90);
        float delay = 0;
        float ShowTime2 = ShowTime + 0.1f;
        while (delay < ShowTime2)
        {
            delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0, ShowTime2);
            float Rate = delay / ShowTime2;
            Start1.localEulerAngles = new Vector3(Mathf.Lerp(RandomAngel1, RandomAngel1 + 20, Rate),-90,-90);
            Start2.localEulerAngles = new Vector3(Mathf.Lerp(RandomAngel2, RandomAngel2 + 20, Rate),-90,-90);
            // Folds Rate into a triangle that goes from 0 to 1 and back to 0, so size grows from
            // 0.3 to 0.4 at mid-effect and shrinks back.
            Rate = 1 - Mathf.Abs(Rate * 2 - 1);
            float Size = Mathf.Lerp(0.3f, 0.4f, Rate);
            Start1.localScale = Vector3.one * Size;
            Start2.localScale = Vector3.one * Size;

            yield return 0;
        }
        Start1.gameObject.SetActive(false);
        Start2.gameObject.SetActive(false);
    }

    public IEnumerator IE_Shake_Ma(Transform DestBlock = null)
    {
        float delay = 0;
        // DestBlock must be given despite its null default. The clone of the third child is
        // destroyed after ShowTime, and the loop also ends once Unity reports it gone; it scales
        // from 0.8 to 2.
        Transform LightFX = Instantiate(transform.GetChild(2), DestBlock.position, Quaternion.identity) as Transform;
   
        LightFX.gameObject.SetActive(true);
        Destroy(LightFX.gameObject, ShowTime);
        while (delay < ShowTime && LightFX)
        {
            delay += Time.deltaTime;
            delay = Mathf.Clamp(delay, 0, ShowTime);
            float sc = Mathf.Lerp(0.8f, 2, delay / ShowTime);
            LightFX.localScale = Vector3.one * sc;
            yield return 0;
        }
    }

}
