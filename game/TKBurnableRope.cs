/*
 * Lets a rope segment be burned. Both CatchOnFire and a laser ray entering through OnRayEnter ask
 * parentRope, when one is assigned, to destroy the rope at this segment.
 */
using UnityEngine;

[RequireComponent (typeof (RayListener))]
public class TKBurnableRope : MonoBehaviour {
	
	public QuickRope2 parentRope;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void CatchOnFire() {
		TKUtil.Log( transform.name + " was hit by Fire");
		if (parentRope != null) {
			TKUtil.Log("Dropping All Objects!");
			parentRope.DestroyRopeWithFire(transform);
		}
	}
	
	void OnRayEnter(RayInfo rayInfo) {
		TKUtil.Log(transform.name + " was hit by laser");
		if (parentRope != null) {
			TKUtil.Log("Dropping All Objects!");
			parentRope.DestroyRopeWithFire(transform);
		}
	}
}
