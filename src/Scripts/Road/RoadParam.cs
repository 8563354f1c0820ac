/*
 * Holds a public isOpen flag for a road object and has no behaviour.
 */
using UnityEngine;

public class RoadParam : MonoBehaviour {

    public bool isOpen;
	void Start () {
	    
	}
}
