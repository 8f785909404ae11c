// Replacement for the QuickRope 2 rope library, written for this project from its callers: a
// rope holding RopeAttachedObjects. Burning it lets every attached object fall and removes the rope.
using System.Collections.Generic;
using UnityEngine;

public enum RopeAttachmentJointType { Fixed, Hinge }

public class QuickRope2 : MonoBehaviour
{
	/// <summary>The game's RopeAttachedObject entries (go, jointRef), read by member name.</summary>
	public List<object> attachedObjects = new List<object>();

	/// <summary>Sends RopeDetached to each attached object, gives it gravity back and removes the rope.</summary>
	public void DestroyRopeWithFire(Transform burningLink)
	{
		foreach (dynamic attached in attachedObjects)
		{
			if (attached == null) continue;
			GameObject go = attached.go;
			Joint joint = attached.jointRef;
			if (go == null) continue;
			if (joint != null) Destroy(joint);
			go.SendMessage("RopeDetached", SendMessageOptions.DontRequireReceiver);
			Rigidbody body = go.rigidbody;
			if (body != null)
			{
				body.isKinematic = false;
				body.useGravity = true;
			}
		}
		attachedObjects.Clear();
		Destroy(gameObject);
	}
}
