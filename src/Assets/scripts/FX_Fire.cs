/*
 * Records the block this fire effect belongs to and moves the effect onto that block's position.
 */
using UnityEngine;


public class FX_Fire : MonoBehaviour
{
	BlockScript CurBlock;

	// Use this for initialization
	void Start ()
	{
	}

	public void fn_SetFireParament(BlockScript curBlock, PlayerScript player)
	{
		CurBlock = curBlock;
		transform.position = curBlock.transform.position;
    }
}
