/*
 * Shakes a camera by jittering its viewport rect. shakeCamera sets the amplitude and turns the
 * shake on. Update then moves the rect to a random offset about 30 times a second until delayTime
 * has passed, and finally restores the full-screen rect and resets the timers.
 */
using UnityEngine;

public class ShakeCamera : MonoBehaviour
{
    public  float shakeTime ;
    private float frameTime = 0.03f;
    private float fps       = 30f;
    private float shakeDelta = 0.01f;
    public float delayTime = 0.3f;

    Camera cam;
    public bool isshakeCamera;

    void Start()
    {
        shakeTime = delayTime;
        cam       = GetComponent<Camera>();
    }

    void Update()
    {
        if (isshakeCamera && cam && shakeTime > 0.0f)
        {

            shakeTime -= Time.deltaTime;
            if (shakeTime <= 0.0f)
            {
                cam.rect = new UnityEngine.Rect(0f, 0f, 1f, 1f);
                isshakeCamera = false;
                shakeTime = delayTime;
                frameTime = 0.03f;
            }
            else
            {
                frameTime += Time.deltaTime;
                if (frameTime > 1.0 / fps)
                {
                    frameTime = 0.0f;
                    cam.rect = new Rect((shakeDelta * (-1.0f + (2.0f * UnityEngine.Random.value))), (shakeDelta * (-1.0f + (2.0f * UnityEngine.Random.value))), 1f, 1f);
                }
            }
        }
        // Pressing Space also starts a default shake.
        if (Input.GetKeyDown(KeyCode.Space))
            shakeCamera();
    }

    public void shakeCamera(float shakeMul = 1)
    {
        if (shakeMul == 0)
            shakeMul = 1f;
        // shakeMul 1 gives 0.01 and 3 gives 0.02. A value of 0 is treated as 1.
        shakeDelta = 0.01f * (1 + (shakeMul - 1) / 2);
        isshakeCamera = true;
    }

}
