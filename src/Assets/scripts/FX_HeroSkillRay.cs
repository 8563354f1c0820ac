using UnityEngine;

public class FX_HeroSkillRay : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		// Turns 0.1 degrees every frame, not scaled by Time.deltaTime, so spin speed follows frame
		// rate.
		transform.Rotate(0, 0, 0.1f);
	}
}
