/*
 * Spinning wheel: Click_StartRotate accelerates it and turns it every frame, and Click_StopRotate
 * decays the speed. Once it stops, the landing angle becomes one of ten 36-degree sectors, which
 * is mapped to a request id and sent after one second. Pressing S while stopped resets the buttons
 * and the angle.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class Fan : MonoBehaviour
{
    public RectTransform TransFans;
    public Button ButtonRun;
    public Button ButtonStop;
    public float CurSpeed;

    /// <summary>
    /// Degrees turned per frame at full speed.
    /// </summary>
    float MaxSpeed = 8;
    // Use this for initialization
    void Start()
    {
        fn_Init();
    }
    void fn_Init()
    {
        ButtonRun.interactable = true;
        ButtonStop.interactable = true;
        ButtonRun.gameObject.SetActive(true);
        ButtonStop.gameObject.SetActive(false);
        TransFans.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Adds 0.05 per frame, so reaching 8 from 0 takes 160 frames; only then does the stop button
    /// replace the run button.
    /// </summary>
    IEnumerator IE_AddSpeed()
    {
        while (CurSpeed < MaxSpeed)
        {
            CurSpeed = Mathf.Clamp(CurSpeed + 0.05f, 0, MaxSpeed);
            yield return null;
        }
        ButtonRun.gameObject.SetActive(false);
        ButtonStop.gameObject.SetActive(true);
    }
    IEnumerator IE_DecSpeed()
    {
        while (CurSpeed > 0)
        {
            // Decays by 1.5% per frame and snaps to 0 below 0.05, so the loop ends.
            CurSpeed = Mathf.Clamp(CurSpeed * 0.985f, 0, MaxSpeed);
            if (CurSpeed < 0.05f)
            {
                CurSpeed = 0;
            }
            yield return null;
        }
    }

    IEnumerator IE_Rotate()
    {
        while (CurSpeed > 0)
        {
            TransFans.Rotate(0, 0, -CurSpeed);
            yield return null;
        }
        // The stop button is locked so the result request is sent once per spin.
        ButtonStop.interactable = false;
        int rotatePosID = fn_TransGapID(TransFans.localEulerAngles.z);
        Debug.Log("Stop2:" + rotatePosID);
        yield return new WaitForSeconds(1);
        RandomMap.self.fn_reqIllusoryOpenMystery(fn_MappingSendID(rotatePosID));
    }
    //开始转动
    public void Click_StartRotate()
    {
        // Order matters: IE_AddSpeed runs up to its first yield immediately and lifts the speed
        // above 0. Otherwise IE_Rotate's loop would see 0 and end at once.
        StartCoroutine(IE_AddSpeed());
        StartCoroutine(IE_Rotate());
        ButtonRun.interactable = false;
    }
    //停止转动
    public void Click_StopRotate()
    {
        StartCoroutine(IE_DecSpeed());
        ButtonStop.interactable = false;
    }
    int fn_TransGapID(float rotZ)
    {
        // The shift by 18 centres each sector on a multiple of 36. Example: 350 degrees gives 368
        // % 360 = 8, so sector 0; 100 degrees gives 118 / 36 = 3.
        return (((int)rotZ + 18) % 360) / 36;
    }
    /// <summary>
    /// Sectors 1 and 7 both give 3, sectors 4 and 9 both give 8, and anything outside 0 to 9 gives
    /// 0.
    /// </summary>
    int fn_MappingSendID(int rotatePosID)
    {
        int ResultID = 0;
        switch (rotatePosID)
        {
            case 0: ResultID = 7; break;
            case 1: ResultID = 3; break;
            case 2: ResultID = 2; break;
            case 3: ResultID = 5; break;
            case 4: ResultID = 8; break;
            case 5: ResultID = 4; break;
            case 6: ResultID = 1; break;
            case 7: ResultID = 3; break;
            case 8: ResultID = 6; break;
            case 9: ResultID = 8; break;
            default: break;

        }
        return ResultID;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.S) && CurSpeed == 0)
        {
            fn_Init();
        }
    }
}
