/*
 * Per-button tag: row column and which side it bets on.
 */
using UnityEngine;

public class P_ButtonIndex : MonoBehaviour
{
    public int ItemIndex;
    public bool Att_Def;
    public bool isWiner;
}
