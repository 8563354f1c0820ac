using UnityEngine;

public class LightRot : MonoBehaviour 
{
	float range=5f;
	float speed=1f;
	float offset=1f;
	// Use this for initialization
	void Start () 
	{
		range=Random.Range(3f,4f);
		speed=Random.Range(1.6f,2f);
		offset=Random.Range(1f,3f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Swings between -range and +range degrees with a period of 2π/speed, about 3.1–3.9 s. The
		// random values keep separate lights out of step.
		transform.localEulerAngles=new Vector3(0,0,Mathf.Sin((Time.time+offset)*speed)*range);
	}
}
