/*
 * Moves the attached camera in LateUpdate, using one of four modes in priority order. An external
 * cinematic freezes the camera. The start cinematic steers it through startWaypoints. A touch
 * override (pinch, two-finger pan or ScrollCamera) eases it toward movePosition. Otherwise it
 * follows the target found by name in Awake. Input handlers only write movePosition and flags, and
 * LateUpdate turns them into movement each frame. ManualCameraOffset carries the camera-to-target
 * offset between modes, so following resumes from wherever the user panned.
 */
using UnityEngine;

[AddComponentMenu("TK/TK Camera")]
public class TKCamera : MonoBehaviour
{
	public bool Follow = true;
	
	private Transform target;
	public float distance = 1.0f;
	public float height = 5.0f;
	public float cameraDamping = 1.0f;
	public float panDamping = 10.0f;
	public float xOffset = 10.0f;
	public float zoomZMin = -25;
	public float zoomZMax = -10;
	public Vector2 clampBottomLeft = new Vector2(-8,1);
	public Vector2 clampTopRight = new Vector2(5,6);
	
	public Vector3[] startWaypoints;
	public bool enableStartCinematic = false;
	public float cinematicSpeed;
	
	private bool isCameraOverride = false;
	private Vector3 movePosition;
	private Vector3 velocity;
	private Vector3 ManualCameraOffset;

	public Bounds CameraBounds;
	public Vector3 TopRightViewport
	{
		get{ return topRight; }
	}
	
	public Vector3 BotLeftViewport
	{
		get{ return botLeft; }
	}
	private Vector3 botLeft;
	private Vector3 topRight;
	
	private bool _isKyleMoving = false;
	private bool isCinematic = false;
	private bool _isExternalCinematicPlaying = false;
	
	private int nextWaypoint;
	
	private bool _hasZoomed       = false;
	public bool HasZoomed
	{
		get{ return _hasZoomed; }
		set{ _hasZoomed = value; }
	}
	
	private bool _hasPanned       = false;
	public bool HasPanned
	{
		get{ return _hasPanned; }
		set{ _hasPanned = value; }
	}
	
	void OnEnable()
	{
	}
	
	void UnsubscribeEvents()
	{
	}
	
	void OnDisable()
	{
		UnsubscribeEvents();
	}
	
	
	void OnDestroy()
	{
		UnsubscribeEvents();
	}
	
	
	void Awake()
	{
		_hasPanned = false;
		_hasZoomed = false;
		// The corners are projected at depth -z, the distance from the camera to the z=0 plane, so
		// they mark the visible rectangle there; e.g. a camera at z=-10 projects at depth 10.
		topRight = camera.ViewportToWorldPoint(new Vector3(1,1, -transform.position.z));
		botLeft = camera.ViewportToWorldPoint(new Vector3(0,0, -transform.position.z));
		
		// Width and height are |topRight| + |botLeft| on each axis, e.g. corner x values of 5 and
		// -8 give a width of 13. The depth is a fixed 50.
		CameraBounds = new Bounds((topRight+botLeft)/2,
								 new Vector3(Mathf.Abs(topRight.x) + Mathf.Abs(botLeft.x),
											 Mathf.Abs(topRight.y) + Mathf.Abs(botLeft.y),
											 50));

		
		GameObject player = GameObject.Find("Kyle");
		if(player != null)
		{
			target = player.transform;
		}
		
		if(!target)
		{
			TKUtil.LogError("Camera Couldn't Locate The Player Object");
		}
		
		velocity = Vector3.zero;
		
		// The camera jumps to the first waypoint and LateUpdate steers through the rest; the z of
		// that first waypoint is then replaced by -distance below.
		if(enableStartCinematic && startWaypoints.Length > 0)
		{
			isCinematic = true;
			nextWaypoint = 0;
			transform.position = startWaypoints[nextWaypoint];
		}
		
		transform.position = new Vector3(transform.position.x, transform.position.y, -distance);
		// Follow mode begins with the camera xOffset to the side of the target and height above
		// it.
		ManualCameraOffset = new Vector3(xOffset, height, 0);
	}
	
	public void OnPinchBegin(Vector2 finger1, Vector2 finger2)
	{
	}
	
	public void OnPinchEnd(Vector2 finger1, Vector2 finger2)
	{
	}
	
	public void OnTap()
	{
		// A tap skips the start cinematic, so LateUpdate falls through to the override or follow
		// mode.
		if(isCinematic)
		{
			isCinematic = false;
		}
	}
	
	public void OnPinchMove(Vector2 finger1, Vector2 finger2, float delta)
	{
		if(!isCinematic)
		{
			isCameraOverride = true;
			movePosition = transform.position;
			// The pinch delta is scaled by 1/10 and clamped to zoomZMin..zoomZMax; e.g. delta 30
			// from z=-15 gives -12, while delta 80 gives -7, which clamps to -10.
			float d = delta/10;
			movePosition.z += d;
			movePosition.z = Mathf.Clamp(movePosition.z, this.zoomZMin, this.zoomZMax);
		}
		// This flag is set even during a cinematic, when the zoom itself is ignored.
		_hasZoomed = true;
	}
	
	//Start a camera pan if player indicates he wants it
	public void OnTwoFingerDragBegin()
	{
		if(!isCinematic)
		{
			isCameraOverride = true;
			movePosition = transform.position;
			velocity = Vector3.zero;
		}
	}
	
	public void OnTwoFingerDragMove(Vector2 delta){
		_hasPanned = true;
		if(!isCinematic){
			Vector3 tempPos = movePosition;
			// The drag moves the camera opposite the finger at 0.01 world units per unit of delta,
			// so a delta of (50,0) shifts the target 0.5 to the left.
			movePosition += new Vector3(-delta.x, -delta.y, 0)*0.01f;
			
			// The corners are measured from the current transform, not from movePosition, so the
			// checks below test whether the visible area already touches a clamp.
			this.botLeft = camera.ViewportToWorldPoint(new Vector3(0,0, -transform.position.z));
			this.topRight = camera.ViewportToWorldPoint(new Vector3(1,1, -transform.position.z));
			this.CameraBounds.SetMinMax(new Vector3(botLeft.x, botLeft.y, transform.position.z), new Vector3(topRight.x, topRight.y, -transform.position.z));
			
			// Once a visible edge reaches its clamp, only movement further past that edge is
			// undone, by restoring the previous coordinate; dragging back inward still works.
			if(this.botLeft.x <= this.clampBottomLeft.x){
				if(this.movePosition.x <= this.transform.position.x){
					this.movePosition.x = tempPos.x;
				}
			}
			
			if(this.botLeft.y <= this.clampBottomLeft.y){
				if(this.movePosition.y <= this.transform.position.y){
					this.movePosition.y = tempPos.y;
				}
			}
			
			if(this.topRight.x >= this.clampTopRight.x){
				if(this.movePosition.x >= this.transform.position.x){
					this.movePosition.x = tempPos.x;
				}
			}
			
			if(this.topRight.y >= this.clampTopRight.y){
				if(this.movePosition.y >= this.transform.position.y){
					this.movePosition.y = tempPos.y;
				}
			}
		}
	}
	
	public void OnTwoFingerDragEnd(Vector2 fingerPos){
		this.botLeft = camera.ViewportToWorldPoint(new Vector3(0,0, -transform.position.z));
		this.topRight = camera.ViewportToWorldPoint(new Vector3(1,1, -transform.position.z));
		this.CameraBounds.SetMinMax(new Vector3(botLeft.x, botLeft.y, transform.position.z), new Vector3(topRight.x, topRight.y, -transform.position.z));
		
		TKUtil.Log("Bot Left: "+botLeft+", Top Right: "+topRight);
	}
	
	
	public void onCharacterMove()
	{
		// TKButtonRouter sends this on each press. The check 0.3 s later ends the override only if
		// onCharacterStop has not arrived in between.
		_isKyleMoving = true;
		
		Invoke("onKyleMoveCallback", 0.3f);
	}
	
	public void onCharacterStop()
	{
		_isKyleMoving = false;
	}
	
	public void onKyleMoveCallback()
	{
		if(_isKyleMoving)
		{
			isCameraOverride = false;
		}
	}
	
	public void ScrollCamera(Vector2 dir)
	{
		isCameraOverride = true;
		// The target moves by half of dir and is clamped to the clamp rectangle; e.g. dir (1,0) at
		// x=4.8 gives 5.3, which clamps to 5.
		movePosition = transform.position+(new Vector3(dir.x, dir.y, 0)*0.5f);
		movePosition.x = Mathf.Clamp(movePosition.x, clampBottomLeft.x, clampTopRight.x);
		movePosition.y = Mathf.Clamp(movePosition.y, clampBottomLeft.y, clampTopRight.y);
	}
	
	void LateUpdate()
	{
		//If camera is playing scripted cinematic, then do nothing.
		if(_isExternalCinematicPlaying)
		{
			return;
		}
		
		if(isCinematic){
			//Set the movement
			if(VectorsEqual(startWaypoints[nextWaypoint], transform.position, 0.05f))
			{
				nextWaypoint++;
				if(nextWaypoint >= startWaypoints.Length)
				{
					isCinematic = false;
					return;
				}	
			} 
			// The smoothing time is deltaTime*cinematicSpeed, so a larger cinematicSpeed gives a
			// slower approach. The velocity components persist between frames.
			float x = Mathf.SmoothDamp(transform.position.x, startWaypoints[nextWaypoint].x, ref velocity.x, Time.deltaTime*cinematicSpeed);
			float y = Mathf.SmoothDamp(transform.position.y, startWaypoints[nextWaypoint].y, ref velocity.y, Time.deltaTime*cinematicSpeed);
			float z = Mathf.SmoothDamp(transform.position.z, startWaypoints[nextWaypoint].z, ref velocity.z, Time.deltaTime*cinematicSpeed);
			transform.position = new Vector3(x, y, z);
		}
		else if(isCameraOverride){
			// Each frame the camera closes deltaTime*panDamping of the gap, e.g. 0.016*10 = 16%.
			transform.position = Vector3.Lerp(transform.position, 
											  new Vector3(movePosition.x,
														  movePosition.y,
														  movePosition.z),
											  Time.deltaTime*panDamping);
			// Storing the offset lets follow mode keep the framing the user panned to.
			if(target != null)
				ManualCameraOffset = transform.position-target.position;
		}
		else
		{
			if(target != null && Follow){
	
				botLeft = camera.ViewportToWorldPoint(new Vector3(0,0, -transform.position.z));
				topRight = camera.ViewportToWorldPoint(new Vector3(1,1, -transform.position.z));

				CameraBounds.SetMinMax(new Vector3(botLeft.x, botLeft.y, transform.position.z), new Vector3(topRight.x, topRight.y, -transform.position.z));

				// Either the x & y is always fixed or follow player.
				// when player holds down button to specify dir to walk, it will follow to keep the player in view
				float x, y;
				// The target is pushed one unit toward the side the camera must move, so a target
				// close to the bounds edge already counts as outside.
				Vector3 TargetXForward = target.position;
				if(target.position.x > transform.position.x)
				{
					TargetXForward.x +=1;
				}
				
				if(target.position.x < transform.position.x)
				{
					TargetXForward.x -=1;
				}
			
				if(CameraBounds.Contains(TargetXForward))
				{					
					// Inside the bounds, the camera chases the target while keeping the stored
					// offset. Vertical movement runs at cameraDamping/1.2, slightly slower than
					// horizontal.
					x = Mathf.MoveTowards(transform.position.x-ManualCameraOffset.x, target.position.x, Time.deltaTime * cameraDamping);
					y = Mathf.MoveTowards(transform.position.y-ManualCameraOffset.y, target.position.y, Time.deltaTime * (cameraDamping/1.2f));
					
					
					transform.position = new Vector3(x+ManualCameraOffset.x, 
												 	 y+ManualCameraOffset.y, 
												 	 transform.position.z);
				}
				else
				{
					// Outside the bounds, the offset is dropped: the camera heads for the target's
					// x and for height above it, and the resulting offset is stored.
					x = Mathf.MoveTowards(transform.position.x, target.position.x, Time.deltaTime * cameraDamping);
					y = Mathf.MoveTowards(transform.position.y, target.position.y+height, Time.deltaTime * (cameraDamping/1.2f));
					
					transform.position = new Vector3(x, 
												 	 y, 
												 	 transform.position.z);
					
					this.ManualCameraOffset = transform.position - target.position;
					
				}
			}
		}
	}
	
	bool VectorsEqual(Vector3 v1, Vector3 v2, float percentDifference)
	{
		// The tolerance is relative to v1's length: for v1=(10,0,0) and 0.05, distances up to 0.5
		// count as equal. A v1 at the origin needs an exact match.
		if ((v1-v2).sqrMagnitude <= (v1*percentDifference).sqrMagnitude)
		{
			return true;
		}
		return false;
	}
	
	public void ExternalCinematicStart()
	{
		// While this flag is set, LateUpdate leaves the transform untouched.
		_isExternalCinematicPlaying = true;
	}
	
	public void ExternalCinematicEnd()
	{
		_isExternalCinematicPlaying = false;
	}
}
