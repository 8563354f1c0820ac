using UnityEngine;

/// <summary>
/// While isActive, swings two child swords in mirrored arcs on a repeating cycle.
/// </summary>
public class SwordRot : MonoBehaviour {

    const float speed=2f;
    RectTransform Sword1, Sword2;
    float offset = 0;
    public bool isActive = false;
    public void fn_SetOffset(float value) {
        // A quarter of the input shifts the phase, so several instances can swing out of step.
        offset = value * 0.25f;
    }
	void Start () {
        Sword1 = transform.FindChild("Sword1").GetComponent<RectTransform>();
        Sword2 = transform.FindChild("Sword2").GetComponent<RectTransform>();
	}
	
	void Update () {
        if (isActive) {
            // Cycles 0 to 3 every 1.5 s. For the first 2 units PingPong swings Sword1 between -46°
            // and -16°, and Sword2 between 46° and 16°. The last unit holds the pose.
            float value = (Time.time + offset) * 2f % 3f;
            if (value <= 2f) {
                Sword1.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(value, 0.5f) * 60 - 46);
                Sword2.localEulerAngles = new Vector3(0, 0, Mathf.PingPong(value, 0.5f) * -60 + 46);
            }
        }
	}
}
