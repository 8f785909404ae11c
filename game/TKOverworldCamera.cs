/*
 * Drives the overworld camera from two-finger gestures. Pinches and drags set movePosition, and
 * LateUpdate eases the camera toward it. It can first play a cinematic through startWaypoints,
 * during which gestures are ignored, then hand control back by taking its current position as
 * movePosition. Gesture handlers are attached on enable and detached on disable and destroy.
 */
using UnityEngine;

[AddComponentMenu("TK/TK Overworld Camera")]
public class TKOverworldCamera : MonoBehaviour {

	// Set in Editor
	public Vector3[] startWaypoints;
	public bool enableStartCinematic;
	public float cinematicSpeed;
	
	public float cameraDamping = 1f;
	public float panDamping = 10f;
	
	public float zoomZMin = -25f;
	public float zoomZMax = -10f;
	
	public Vector2 clampBottomLeft = new Vector2(-8f, 1f);
	public Vector2 clampTopRight = new Vector2(5f, 6f);
	
	private Vector3 movePosition;
	private Vector3 velocity;
	
	private bool isCinematic;
	private int nextWaypoint;
	
	private void OnEnable() {
		FingerGestures.OnPinchBegin += OnPinchBegin;
		FingerGestures.OnPinchMove += OnPinchMove;
		FingerGestures.OnPinchEnd += OnPinchEnd;
		FingerGestures.OnTwoFingerDragBegin += OnTwoFingerDragBegin;
		FingerGestures.OnTwoFingerDragMove += OnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd += OnTwoFingerDragEnd;
	}
	
	private void UnsubscribeEvents() {
		FingerGestures.OnPinchBegin -= OnPinchBegin;
		FingerGestures.OnPinchMove -= OnPinchMove;
		FingerGestures.OnPinchEnd -= OnPinchEnd;
		FingerGestures.OnTwoFingerDragBegin -= OnTwoFingerDragBegin;
		FingerGestures.OnTwoFingerDragMove -= OnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd -= OnTwoFingerDragEnd;
	}
	
	private void OnDisable() {
		UnsubscribeEvents();
	}
	
	private void OnDestroy() {
		UnsubscribeEvents();
	}
	
	void Awake() {
		if(enableStartCinematic && startWaypoints.Length > 0) {
			isCinematic = true;
			nextWaypoint = 0;
			
			// The camera starts on the first waypoint, so LateUpdate treats it as reached at once
			// and heads for the second.
			transform.position = startWaypoints[nextWaypoint];
		}
		
		velocity = Vector3.zero;
		movePosition = transform.position;
	}
	
	
	public void OnPinchBegin(Vector2 finger1, Vector2 finger2) {
	}
	
	public void OnPinchEnd(Vector2 finger1, Vector2 finger2) {
	}
	
	public void OnPinchMove(Vector2 finger1, Vector2 finger2, float delta) {
		if(!isCinematic) {
			movePosition = transform.position;
			float d = delta / 10.0f;
			// The pinch delta is divided by 10 and subtracted from z, then kept within
			// zoomZMin..zoomZMax. For example, a delta of 50 moves z from -15 to -20.
			movePosition.z -= d;
			
			movePosition.z = Mathf.Clamp(movePosition.z, zoomZMin, zoomZMax);	
		}
	}
	
	public void OnTwoFingerDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
		if(!isCinematic) {
			movePosition = transform.position;
			// Restarts the target from where the camera actually is.
			velocity = Vector3.zero;
		}
	}
	
	public void OnTwoFingerDragMove(Vector2 fingerPos, Vector2 delta)
	{
		if(!isCinematic) {
			Vector3 last = movePosition;
			
			// The drag delta is scaled by 0.02, with its y sign flipped.
			movePosition += new Vector3(delta.x, -delta.y, 0) * 0.02f;
			
			Vector3 bottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, transform.position.z));
			Vector3 topRight = camera.ViewportToWorldPoint(new Vector3(1, 1, transform.position.z));
			
			// An axis reverts to its previous target when the visible corner already lies at or
			// past the clamp line and the new target moves further that way. Moving back inward is
			// still allowed.
			if(bottomLeft.x <= clampBottomLeft.x && movePosition.x <= transform.position.x) {
				movePosition.x = last.x;
			}
			if(bottomLeft.y <= clampBottomLeft.y && movePosition.y <= transform.position.y) {
				movePosition.y = last.y;
			}
			if(topRight.x >= clampTopRight.x && movePosition.x >= transform.position.x) {
				movePosition.x = last.x;
			}
			if(topRight.y >= clampTopRight.y && movePosition.y >= transform.position.y) {
				movePosition.y = last.y;
			}
		}
	}
	
	public void OnTwoFingerDragEnd(Vector2 fingerPos)
	{
		Vector3 bottomLeft = camera.ViewportToWorldPoint(new Vector3(0, 0, transform.position.z));
		Vector3 topRight = camera.ViewportToWorldPoint(new Vector3(1, 1, transform.position.z));
		
		TKUtil.Log("Bot Left: " + bottomLeft + ", Top Right: " + topRight);
	}
	
	public void onCharacterMove()
	{
		
	}
	
	public void ScrollCamera(Vector2 dir) {
		// Moves half of dir from the current position, then clamps the camera position itself, not
		// the visible area, to the clamp rectangle.
		movePosition = transform.position + new Vector3(dir.x, dir.y, 0) * 0.5f;
		movePosition.x = Mathf.Clamp(movePosition.x, clampBottomLeft.x, clampTopRight.x);
		movePosition.y = Mathf.Clamp(movePosition.y, clampBottomLeft.y, clampTopRight.y);
	}
	
	void LateUpdate() {
		if(isCinematic) {
			
			// The tolerance is 5% of the waypoint's length, e.g. a waypoint at (10,0,-20) counts
			// as reached within about 1.12 units. A waypoint at the origin needs an exact match.
			if(VectorsEqual(startWaypoints[nextWaypoint], transform.position, 0.05f)) {
				nextWaypoint++;
				if(nextWaypoint >= startWaypoints.Length) {
					movePosition = transform.position;
					isCinematic = false;
					return;
				}
			}
			
			// Each axis is damped separately with a smooth time of deltaTime*cinematicSpeed, so a
			// larger cinematicSpeed gives a slower approach.
			float newX = Mathf.SmoothDamp(transform.position.x, startWaypoints[nextWaypoint].x, ref velocity.x, Time.deltaTime * cinematicSpeed);
			float newY = Mathf.SmoothDamp(transform.position.y, startWaypoints[nextWaypoint].y, ref velocity.y, Time.deltaTime * cinematicSpeed);
			float newZ = Mathf.SmoothDamp(transform.position.z, startWaypoints[nextWaypoint].z, ref velocity.z, Time.deltaTime * cinematicSpeed);
			transform.position = new Vector3(newX, newY, newZ);
		}
		else {
			// Outside the cinematic, the camera closes a deltaTime*panDamping fraction of the gap
			// to movePosition each frame.
			transform.position = Vector3.Lerp(transform.position, movePosition, Time.deltaTime * panDamping);
		}
	}
	
	private bool VectorsEqual(Vector3 v1, Vector3 v2, float percentDifference) {
		if((v1 - v2).sqrMagnitude <= (v1 * percentDifference).sqrMagnitude) {
			return true;
		}
		return false;
	}
}
