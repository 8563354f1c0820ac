/*
 * Yin or yang snare marker that spins its inner child, shows its remaining rounds on a text mesh,
 * and removes itself through its owning I_ZouYan script. It ends either when rounds run out via
 * fn_SubductionRound or when hits use up HitPoint via fn_DamageSnare. A yang snare first shows an
 * effect for half a second before going.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using HeroClass;

public class FX_Snare : MonoBehaviour
{
	public enum SnareType
	{
        YIN,
        YANG
	}

	public SnareType snareType;
	public I_ZouYan SelfSkillScript;
	TextMesh LifeTransHp;
	[HideInInspector]
	Transform Sub;
	public int HitPoint = 3;
	[HideInInspector]
    public int LifeRound = 2;
	public Transform EffectFX_Ref;

	float RotateSpeed = 1;

    void Awake ()
	{
        if (transform.childCount > 0)
        {
            Sub = transform.GetChild(1).GetChild(0);
            if(Sub.name.Contains("Yin"))
            {
				// Yin snares spin the opposite way, at -1 degree per frame instead of 1.
				RotateSpeed *= -1;
            }
        }

		// Requires a NumberBottom child whose first child carries the TextMesh used as the rounds
		// label.
		LifeTransHp = transform.FindChild("NumberBottom").GetChild(0).GetComponent<TextMesh>();
	}
	
	// Use this for initialization
	void Start ()
    {

	}
	
	// Update is called once per frame
	void Update ()
	{
        if (Sub)
        {
			Sub.Rotate(Vector3.up, RotateSpeed);
		}
	}

	public void SetLifeNum(int LifeNum, int RoundNum)
	{
		HitPoint = LifeNum;
		LifeRound = RoundNum;
		// The label shows rounds, not hit points.
		LifeTransHp.text = RoundNum.ToString();
	}

	public void fn_SubductionRound(int Value)
	{
		LifeRound -= Value;
		LifeTransHp.text = LifeRound.ToString();
		if (LifeRound <= 0)
		{
			fn_Destroy();
		}
	}
	
	public void fn_DamageSnare()
	{
		// Each hit removes one point, so with the default of 3 the third hit triggers removal.
		HitPoint--;
        Debug.Log(snareType+"  HitPoint:" + HitPoint);
		if (HitPoint <= 0)
		{
            if(snareType == SnareType.YIN)
            {
				MainManager.self.fn_PlaySound(MainManager.self.Sound_SkillYin);
				fn_Destroy();
			}
			else
			{
				MainManager.self.fn_PlaySound(MainManager.self.Sound_Bumb);
				StartCoroutine(IE_SnareEffect());
			}
		}
		
    }
	IEnumerator IE_SnareEffect()
	{
		if (EffectFX_Ref)
		{
			GameObject FX_Obj = Instantiate(EffectFX_Ref.gameObject, transform.position, Quaternion.identity) as GameObject;
			// The spawned effect lives 0.5 seconds, then both it and the snare are removed.
			yield return new WaitForSeconds(0.5f);
			Destroy(FX_Obj);
            fn_Destroy();
        }
	}
	
	public void fn_Destroy()
	{
		Debug.Log("fn_Destroy:" + SelfSkillScript);
		SelfSkillScript.fn_RemoveSnare(transform);
	}

}
