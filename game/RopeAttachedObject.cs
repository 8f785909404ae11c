// this is who's getting attached
using UnityEngine;

/// <summary>
/// Serializable so each entry can be edited inline in the inspector.
/// </summary>
[System.Serializable]
public class RopeAttachedObject
{
	public GameObject go;
	public RopeAttachmentJointType jointType;
	public int jointIndex = 0;
	public Joint jointRef = null; // collider joint
	public Vector3 hingeAxis = Vector3.forward;
}
