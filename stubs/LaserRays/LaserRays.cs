// Replacement for the laser-ray library (RayEmitter, RayInfo, RayListener, RayRefractor), written
// for this project from its callers. An active emitter casts along its forward each frame and sends
// OnRayEnter(RayInfo) to an object when the beam starts hitting it.
using UnityEngine;

public class RayInfo
{
	public RayEmitter emitter;
	public RaycastHit hit;
}

public class RayListener : MonoBehaviour { }

/// <summary>Marks an object the beam passes through and the player controller looks through.</summary>
public class RayRefractor : MonoBehaviour { }

public class RayEmitter : MonoBehaviour
{
	public bool IsActive = true;
	public float MaxDistance = 100f;
	public LayerMask RayMask = -5;
	Collider _lastHit;

	void Update()
	{
		if (!IsActive) { _lastHit = null; return; }
		Collider hitNow = null;
		RaycastHit hit;
		Vector3 origin = transform.position;
		float left = MaxDistance;
		while (Physics.Raycast(origin, transform.forward, out hit, left, RayMask))
		{
			if (hit.collider.GetComponent<RayRefractor>() == null) { hitNow = hit.collider; break; }
			left -= hit.distance + 0.01f;
			origin = hit.point + transform.forward * 0.01f;
			Bounds b = hit.collider.bounds;
			while (b.Contains(origin) && left > 0f) { origin += transform.forward * 0.05f; left -= 0.05f; }
		}
		if (hitNow != null && hitNow != _lastHit)
		{
			hitNow.gameObject.SendMessage("OnRayEnter", new RayInfo { emitter = this, hit = hit }, SendMessageOptions.DontRequireReceiver);
		}
		_lastHit = hitNow;
	}
}
