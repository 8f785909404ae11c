using UnityEngine;

public class TKMoveCameraEvent: TKGameEvent {
	private bool _didResetCameraEvent;
	private TKCamera _camera;
	public bool CompleteOnZoom;
	public bool CompleteOnPan;
	
	// Use this for initialization
	void Start () {
		InitGameEvent();
		_didResetCameraEvent = false;
		_camera = Camera.mainCamera.GetComponent<TKCamera>();
	}
	
	// Update is called once per frame
	void Update () {
		if (DependenciesMet()) {
			if (!_didResetCameraEvent) {
				// Start Listening to Camera Changes only after the initial Camera event has been met.
				_camera.HasPanned = false;
				_camera.HasZoomed = false;
				_didResetCameraEvent = true;
			}
			// Pan is checked before zoom, and _isCompleted keeps OnCompleted from firing again.
			if (!_isCompleted && CompleteOnPan && _camera.HasPanned) {
				OnCompleted(this);
			} else if (!_isCompleted && CompleteOnZoom && _camera.HasZoomed) {
				OnCompleted(this);
			}
		}
	}
}
