/*
 * When its game event completes, it ends every telekinesis drag and hands the main camera to a
 * cinematic. It then moves the camera at CameraSpeed to TargetLocation, holds it there for
 * LocationStayLength seconds, moves it back to its start and returns control. Update runs the
 * states as a sequence of checks, so a state change can carry into the next state in the same
 * frame.
 */
using UnityEngine;

public class TKCameraMoveResponder: TKEventResponder {
	public Vector3 TargetLocation;
	public float CameraSpeed;
	public float LocationStayLength;
	
	private enum CameraState {
		NotActive = 1,
		MovingToDestination = 2,
		WaitingAtDestination = 3,
		MovingBack = 4
	}
	
	private Transform _cam;
	private TKCamera _TKCam;
	private Vector3 _movePostion;
	private Vector3 _originalPosition;
	private CameraState _cameraState;
	private float _cameraArrivedAtLocationTime;
	
	// Use this for initialization
	void Start () {
		InitGameEvent();
		_cam = Camera.mainCamera.transform;
		_TKCam = _cam.GetComponent<TKCamera>();
	}
	
	protected override void HandleGameEventOnComplete(TKGameEvent ge) {
		TeleKinesis[] tks = (TeleKinesis[]) FindObjectsOfType(typeof(TeleKinesis));
		foreach(TeleKinesis tk in tks) {
			tk.OnDragEnd(Vector3.zero);
		}
		// The start position is captured when the event fires, so the return trip ends where the
		// camera was at that moment.
		_originalPosition = _cam.position;
		_TKCam.ExternalCinematicStart();
		_movePostion = TargetLocation;
		_cameraState = CameraState.MovingToDestination;
	}
	
	// Update is called once per frame
	void Update () {
		if (_cameraState == CameraState.MovingToDestination) {
			_cam.position = Vector3.MoveTowards(_cam.position, _movePostion, CameraSpeed * Time.deltaTime);
			if (TKUtil.VectorsEqual(_cam.position, _movePostion, 0.01f)) {
				// Start stay timer
				_cameraState = CameraState.WaitingAtDestination;
				_cameraArrivedAtLocationTime = Time.time;
			}
		}
		if (_cameraState == CameraState.WaitingAtDestination) {
			// Example: arriving at time 10 with LocationStayLength 3 starts the move back after
			// time 13.
			if (Time.time > _cameraArrivedAtLocationTime + LocationStayLength) {
				_movePostion = _originalPosition;
				_cameraState = CameraState.MovingBack;
			}
		}
		if (_cameraState == CameraState.MovingBack) {
			_cam.position = Vector3.MoveTowards(_cam.position, _movePostion, CameraSpeed * Time.deltaTime);
			if (TKUtil.VectorsEqual(_cam.position, _movePostion, 0.01f)) {
				_cameraState = CameraState.NotActive;
				_TKCam.ExternalCinematicEnd();
			}
		}
	}
}
