/*
 * When its game event completes, it spawns copies of whichever of the Marker and Arrow prefabs are
 * assigned at the configured positions. It keeps the spawned instances so that RemoveMarker can
 * destroy them.
 */
using UnityEngine;

public class TKMarkerEventResponder : TKEventResponder {
	public Transform Marker;
	public Transform Arrow;
	public Vector3 MarkerPosition = Vector3.zero;
	public Vector3 MarkerRotation = Vector3.zero;
	public Vector3 ArrowTarget = Vector3.zero;
	
	private Transform _marker;
	private Transform _arrow;
	
	// Use this for initialization
	void Start () {
		InitGameEvent();
	}
	
	protected override void HandleGameEventOnComplete(TKGameEvent ge) {
		if (Marker != null) {
			// MarkerRotation holds Euler angles in degrees; Arrow is always spawned unrotated at
			// ArrowTarget.
			_marker = (Transform)Instantiate(Marker, MarkerPosition, Quaternion.Euler(MarkerRotation));
		}
		if (Arrow != null) {
			_arrow = (Transform)Instantiate(Arrow, ArrowTarget, Quaternion.Euler(Vector3.zero));
		}

	}
	
	protected override void HandleGameEventOnFail(TKGameEvent ge) {
	}
	
	protected void RemoveMarker() {
		if (_marker != null) {
			Destroy(_marker.gameObject);
		}
		if (_arrow != null) {
			Destroy(_arrow.gameObject);
		}
	}
	
	void Update () {
	
	}
}
