/*
 * Re-enables every Animator under this object when fn_Run is called through the static self.
 */
using UnityEngine;

/// <summary>
/// 主城行人：回到主城时让行人的动画重新走动
/// </summary>
public class PeopleMain : MonoBehaviour
{
    public static PeopleMain self;

    void Awake()
    {
        self = this;
    }

    public void fn_Run()
    {
        // Passing true includes inactive children.
        foreach (Animator people in GetComponentsInChildren<Animator>(true))
            people.enabled = true;
    }
}
