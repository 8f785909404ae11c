/*
 * Keeps an arrow marker inside the visible area: each frame it reads the viewport corners from the
 * TKCamera, clamps its local position near _targetPosition within them, flips its yaw to face left
 * or right, and sets its roll by the angle between itself and the target. _targetPosition is set
 * once in Awake to the marker's own starting local position.
 */
using UnityEngine;

public class TKArrowMarker : MonoBehaviour
{
	public float BounceTween;
	public float RotationTween;
	Quaternion _originalRotation;
	Vector3 _originalPosition;
	Vector3 _targetPosition;
	TKThirdPersonController _player;
	TKCamera _camera;
	Vector3 _movePosition;
	
	// used to determine which side the arrow is pointing
	Vector3 _topRightViewport;
	Vector3 _botLeftViewport;
	
	// Use this for initialization
	void Start ()
	{
	}
	
	void Awake()
	{
		_originalRotation = transform.localRotation;
		_originalPosition = transform.localPosition;
		_targetPosition = transform.localPosition;
		
		_player = GameObject.Find ("Kyle").GetComponent<TKThirdPersonController>();
		
		_camera = Camera.mainCamera.GetComponent<TKCamera>();
		
		UpdateArrowPosition();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(_camera != null) {
			UpdateArrowPosition();
		}
	}
	
	void UpdateArrowPosition()
	{
		_topRightViewport = _camera.TopRightViewport;
		_botLeftViewport = _camera.BotLeftViewport;
		
		Vector3 tempPosition = transform.localPosition;
		Vector3 tempRotation = transform.localRotation.eulerAngles;
		
		// Above the top margin the arrow sits 0.5 below the top edge, below the bottom it sits 1.0
		// above it, and otherwise it hovers 0.5 above the target.
		if(_targetPosition.y > _topRightViewport.y - 1.0f) {
			tempPosition.y = _topRightViewport.y - 0.5f;
		}
		else if (_targetPosition.y < _botLeftViewport.y) {
			tempPosition.y = _botLeftViewport.y + 1.0f;
		}
		else {
			tempPosition.y = _targetPosition.y + 0.5f;
		}
		
		
		float rightXAdjustement = 0;
		if(_camera.transform.localRotation.eulerAngles.y > 0 && tempPosition.z > 0) {
			// When the camera is yawed and the arrow lies at positive depth, the right limit is
			// pushed out by tan(25° + yaw) times that depth.
			rightXAdjustement = Mathf.Tan( (25 + _camera.transform.localRotation.eulerAngles.y) * Mathf.Deg2Rad ) * tempPosition.z;
		}
		
		if(_targetPosition.x > _topRightViewport.x + rightXAdjustement) {
			tempPosition.x = _topRightViewport.x + rightXAdjustement;
			tempRotation.y = 180f;
		}
		else if ( _targetPosition.x < _botLeftViewport.x ) {
			tempPosition.x =_botLeftViewport.x;
			tempRotation.y = 0;
		}
		else {
			tempPosition.x = _targetPosition.x;
		}

		
		tempRotation.z = Mathf.Atan2( Mathf.Abs(tempPosition.y - _targetPosition.y), Mathf.Abs(tempPosition.x - _targetPosition.x) ) * Mathf.Rad2Deg;
		
		transform.localPosition = tempPosition;
		transform.localRotation = Quaternion.Euler(tempRotation);
	}
}
