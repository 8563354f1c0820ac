/*
 * Spins this object about local Z by speed degrees per frame and copies its angles onto IconShadow
 * when one is set.
 */
using UnityEngine;

public class ConnectArrowRotate : MonoBehaviour {

    public float speed = -1;


    public RectTransform IconShadow;
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.Rotate(0f, 0f, speed);



        if (IconShadow)
        {
            IconShadow.localEulerAngles = transform.localEulerAngles;
        }

    }


}
