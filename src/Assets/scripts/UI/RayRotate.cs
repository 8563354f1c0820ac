using UnityEngine;
using UnityEngine.UI;
public class RayRotate : MonoBehaviour {
    RectTransform Ray;
    float OrgAngles;
    public float RaySpeed = 0.25f;
	// Use this for initialization
	void Start () {
        Ray = GetComponent<RectTransform>();
        OrgAngles = Ray.eulerAngles.z;
	}
	
	// Update is called once per frame
	void Update () {
        // Swings ±45° around the start angle; one cycle takes 2π/RaySpeed seconds, about 25 s at
        // 0.25.
        Ray.eulerAngles = new Vector3(0f, 0f, OrgAngles + Mathf.Sin(Time.time * RaySpeed) * 45);
	}
}
