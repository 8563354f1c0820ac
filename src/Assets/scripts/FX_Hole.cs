/*
 * Data holder for a hole effect: its mode, owner player, skill script, block, linked defense hole
 * and selected attack hole.
 */
using UnityEngine;

public class FX_Hole : MonoBehaviour
{
	private PlayerScript SelfPlayer;
	[HideInInspector]
    public I_MengChangJun SelfSkillScript;
	
	public enum HoleMode
	{
		Portal,  //传送
		Attack,  //攻击
		Defense, //防守
	};
	
	public HoleMode holeMode;
	public FX_Hole DefenseHole;
	public FX_Hole SelectAttackHole;
	public BlockScript SelfBlock;
	/// <summary>
	/// Two fixed slots, which stay null until assigned.
	/// </summary>
	public FX_Hole[] AttackHoles = new FX_Hole[2];
	
	
	public bool isInit = true;
	
	
	
	public PlayerScript GetSetSelfPlayer
	{
		get { return SelfPlayer; }
		set { SelfPlayer = value; }
	}
	public I_MengChangJun GetSetSelfSkillScript
	{
		get { return SelfSkillScript; }
		set { SelfSkillScript = value; }
	}
}
