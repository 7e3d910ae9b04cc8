/*
 * Player tuning fields for PlayerController; the class extends GameManager, so the player carries
 * GameManager's members too.
 */
using UnityEngine;

public class ValueVariables : GameManager
{
	public float _PlayerWalkSpeed;
	public float _PlayerWalkTurnSpeed;

	public float _JumpStrength;

	public float _Multiply;
	
	public float _Bounds;

	public bool _InAir;
}
