using UnityEngine;

/// <summary>
/// Jump data the player controllers fill when they find a ledge or wall to jump to, and read when
/// they apply the jump.
/// </summary>
public class LedgeJumpEvent
{
	public int Angle;
	public bool CanJump;
	public float Distance;
	public Vector3 HitPoint;
	public Vector3 Origin;
	public Transform HitObject;
	public ledgeTrigger.TriggerDirection Direction;
	public bool IsWall;
}
