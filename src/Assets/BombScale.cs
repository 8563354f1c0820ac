using UnityEngine;

public class BombScale : MonoBehaviour {
	
	// Use this for initialization
	void Start () 
    {
	
	}
	
	// Update is called once per frame
	void Update () 
    {
        // PingPong stays between 0 and 0.2, so the scale pulses between 1.0 and 1.04.
        transform.localScale = Vector3.one * (1 + Mathf.PingPong(Time.time, 0.2f) * 0.2f);
	}
}
