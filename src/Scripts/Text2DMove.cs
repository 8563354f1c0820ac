/*
 * Spawns floating combat numbers or labels under this object. Each one is a new Text that a
 * coroutine drifts upward, and sideways when a direction is given, for time seconds before it is
 * destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 战斗飘字：在位置上生成数字（或文字），按方向飘移后消失
/// </summary>
public class Text2DMove : MonoBehaviour
{
    public enum NumberColor
    {
        White,
        Red_Normal,
        Blue_AP,
        Green,
        Red,
    }

    public enum NumberOffset
    {
        LEFT = -1,
        RIGHT = 1,
    }

    const float MoveSpeed = 60f;

    /// <summary>
    /// These are indexed by the NumberColor value, so the two lists must keep the same order and
    /// length.
    /// </summary>
    static readonly Color[] NumberColors = { Color.white, new Color(0.9f, 0.2f, 0.2f), new Color(0.3f, 0.6f, 1f), Color.green, Color.red };

    public void fn_NumTextShow(Vector3 pos, Vector2 offset, NumberColor color, int num, int dir = 0, float time = 1f, string text = "")
    {
        Text numText = new GameObject("TextNum", typeof(Text)).GetComponent<Text>();
        numText.transform.SetParent(transform, false);
        numText.transform.position = pos + (Vector3)offset;
        numText.color = NumberColors[(int)color];
        // A positive number gets a plus sign: 5 gives "+5", 0 gives "0" and -3 gives "-3". Any
        // non-empty text replaces the number.
        numText.text = string.IsNullOrEmpty(text) ? (num > 0 ? "+" + num : num.ToString()) : text;
        StartCoroutine(IE_MoveNum(numText, dir, time));
    }

    IEnumerator IE_MoveNum(Text numText, int dir, float time)
    {
        // Only the sign of dir counts: any dir above 0 gives 30 units per second to the right and
        // 60 upward, and dir 0 moves straight up.
        Vector3 move = new Vector3(dir == 0 ? 0f : (dir > 0 ? 0.5f : -0.5f), 1f, 0f) * MoveSpeed;
        float delay = 0f;
        while (delay < time)
        {
            delay += Time.deltaTime;
            numText.transform.position += move * Time.deltaTime;
            yield return null;
        }
        // With the default time of 1, the number rises about 60 units before it is removed.
        Destroy(numText.gameObject);
    }
}
