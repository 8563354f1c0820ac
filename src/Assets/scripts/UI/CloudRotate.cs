/*
 * Swings every child about Z on one shared sine, child i by range*(i+1) degrees; with range 1 the
 * third child sways ±3 degrees.
 */
using UnityEngine;

public class CloudRotate : MonoBehaviour {

    public float speed = 0.2f;
    public float range = 1f;

	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        float f = Mathf.Sin(Time.time * speed);

        for(int i=0;i<transform.childCount;i++)
        {
            transform.GetChild(i).localEulerAngles = new Vector3(0f, 0f, f * range * (i+1));
        }
	}
}
