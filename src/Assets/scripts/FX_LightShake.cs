using UnityEngine;

public class FX_LightShake : MonoBehaviour {
	float Speed = 60.0f;
	public float Range = 0.05f;
	// Use this for initialization
	void Start () {
		// Integer overload: Speed is a whole number from 40 to 69.
		Speed = Random.Range(40, 70);
	}
	
	// Update is called once per frame
	void Update () {
		// With Range 0.05, x and y swing 0.95 to 1.05.
		transform.localScale = new Vector3(1, 1, 1.2f) * (Mathf.Sin(Time.time * Speed) * Range + 1);
	}
}
