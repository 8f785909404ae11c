/*
 * Routes FingerGestures touch events to draggable objects, the camera and the player. A finger
 * down on an object in draggableLayer makes it the dragged object, which then gets OnDragBegin,
 * OnDragMove, OnTap and OnDragEnd messages with world positions. A finger down elsewhere waits 0.2
 * s and then starts player movement, unless a second finger or a two-finger drag has appeared.
 * Two-finger drags and pinches go to the camera. draggedObject and isTwoFinger are the state that
 * all handlers share.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("TK/Touch Layer")]
public class TKTouchLayer : MonoBehaviour {
	
	/// <summary>
	/// Objects in this mask are picked on finger down and tap; anything else counts as a move or
	/// camera gesture.
	/// </summary>
	public LayerMask draggableLayer;

	public LayerMask UILayer;

	/// <summary>
	/// Set by finger down or tap and cleared by finger up or drag end. While it is non-null, drags
	/// go to the object instead of the player.
	/// </summary>
	Transform draggedObject;

	/// <summary>
	/// Pinch deltas with an absolute value below this are dropped, so small finger jitter does not
	/// zoom the camera.
	/// </summary>
	public float minPinchThreshold = 8f;

	/// <summary>
	/// Stays true unless the stored settings exist with MinimalHud false; every player call below
	/// checks it.
	/// </summary>
	private bool useTouchToMove = true;

	void OnEnable()
	{
		FingerGestures.OnFingerDown += HandleFingerGesturesOnFingerDown;
		FingerGestures.OnFingerUp += HandleFingerGesturesOnFingerUp;

		FingerGestures.OnTap += FingerGestures_OnTap;
		FingerGestures.OnDragBegin += FingerGestures_OnDragBegin;
		FingerGestures.OnDragMove += FingerGestures_OnDragMove;
		FingerGestures.OnDragEnd += FingerGestures_OnDragEnd;
		FingerGestures.OnTwoFingerDragBegin += HandleFingerGesturesOnTwoFingerDragBegin;
		FingerGestures.OnTwoFingerDragMove += HandleFingerGesturesOnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd += HandleFingerGesturesOnTwoFingerDragEnd;

		FingerGestures.OnPinchBegin += HandlePinchBegin;
		FingerGestures.OnPinchEnd += HandlePinchEnd;
		FingerGestures.OnPinchMove += HandlePinchMove;

		// Drag-scroll edges at 10% and 90% of the resolution; for example a width of 1920 gives
		// 192 and 1728.
		Resolution res = Screen.currentResolution; 

		scrollRightWidth = res.width * 0.9f;
		scrollRightHeight = res.height * 0.9f;
		
		scrollLeftWidth = res.width * 0.1f;
		scrollLeftHeight = res.height * 0.1f;
	}
	
	void OnDisable()
	{
		FingerGestures.OnTap -= FingerGestures_OnTap;
		FingerGestures.OnDragBegin -= FingerGestures_OnDragBegin;
		FingerGestures.OnDragMove -= FingerGestures_OnDragMove;
		FingerGestures.OnDragEnd -= FingerGestures_OnDragEnd;

		FingerGestures.OnFingerDown -= HandleFingerGesturesOnFingerDown;
		FingerGestures.OnFingerUp -= HandleFingerGesturesOnFingerUp;

		FingerGestures.OnTwoFingerDragBegin -= HandleFingerGesturesOnTwoFingerDragBegin;
		FingerGestures.OnTwoFingerDragMove -= HandleFingerGesturesOnTwoFingerDragMove;
		FingerGestures.OnTwoFingerDragEnd -= HandleFingerGesturesOnTwoFingerDragEnd;

		FingerGestures.OnPinchBegin -= HandlePinchBegin;
		FingerGestures.OnPinchEnd -= HandlePinchEnd;
		FingerGestures.OnPinchMove -= HandlePinchMove;


	}
	
	// Use this for initialization
	void Start () {

		useTouchToMove = true;

		if(GlobalGameState.Instance.Settings != null && GlobalGameState.Instance.Settings["Options"].Obj["MinimalHud"].Boolean == false) {
			useTouchToMove = false;
		}


	}
	
	TKCamera _cam;
	TKThirdPersonController _player;

	/// <summary>
	/// Looks up the player object by name, so _player can be null and every player call is guarded;
	/// the camera lookup has no such check.
	/// </summary>
	void Awake ()
	{
		GameObject kyle = GameObject.Find("Kyle");
		_player = kyle != null ? kyle.GetComponent<TKThirdPersonController>() : null;
		_cam = Camera.mainCamera.GetComponent<TKCamera>();

		if(_player != null)
			TKUtil.Log("Player: " + _player.tag);
	}

	/// <summary>
	/// The 0.2 s delay lets a second finger arrive first, so a two-finger gesture is not taken as a
	/// move request.
	/// </summary>
	IEnumerator DelayForSeconds(float time, int fingerIndex, Vector2 fingerPos) {
		yield return new WaitForSeconds(time);
		handleFingerDown(fingerIndex, fingerPos);
	}

	void HandlePinchBegin (Vector2 pos1, Vector2 pos2)
	{
	}

	void HandlePinchEnd (Vector2 pos1, Vector2 pos2)
	{
	}

	void HandlePinchMove (Vector2 pos1, Vector2 pos2, float delta)
	{
		if(Mathf.Abs(delta) >= minPinchThreshold) {
			_cam.OnPinchMove(pos1, pos2, delta);
		}
	}

	bool isTwoFinger;


	bool isDragging;

	void HandleFingerGesturesOnTwoFingerDragBegin (Vector2 fingerPos, Vector2 startPos)
	{
		// Set before stopping the player, so a delayed handleFingerDown still pending is rejected.
		isTwoFinger = true;

		if(_player != null && useTouchToMove) {
			_player.onFingerMovementRelease();
		}

		_cam.onCharacterStop ();
		_cam.OnTwoFingerDragBegin();
	}

	void HandleFingerGesturesOnTwoFingerDragMove (Vector2 fingerPos, Vector2 delta)
	{
		_cam.OnTwoFingerDragMove(delta);
	}

	void HandleFingerGesturesOnTwoFingerDragEnd (Vector2 fingerPos)
	{
		isTwoFinger = false;
		
		_cam.OnTwoFingerDragEnd(fingerPos);
	}

	void HandleFingerGesturesOnFingerDown (int fingerIndex, Vector2 fingerPos)
	{

		// Picks under the finger at press time; a hit starts an object drag right away with no
		// delay.
		draggedObject = TKUtil.PickGameObject(fingerPos, draggableLayer);
		
		if (draggedObject != null)
		{
			TKUtil.Log (" -- Picked Object: " + draggedObject);
			draggedObject.SendMessage ("OnDragBegin", TKUtil.GetWorldPos (fingerPos), SendMessageOptions.DontRequireReceiver);
		}
		else
		{	
			StartCoroutine(DelayForSeconds(0.2f, fingerIndex, fingerPos));
		}
	}

	void handleFingerDown(int fingerIndex, Vector2 fingerPos) {

		// Checked after the delay: any touch count other than one, or a two-finger drag in
		// progress, cancels the move.
		if (FingerGestures.Touches.Count != 1)
			return;

		if(isTwoFinger == true) {
			return;
		}

		// Still null, so no object was picked during the delay; the touch becomes a movement
		// request.
		if (draggedObject == null)
		{
			if (_player != null && useTouchToMove)
			{
				_player.onFingerMovementPress (TKUtil.GetWorldPos (fingerPos));
			}

			_cam.onCharacterMove ();
		}
	}

	void HandleFingerGesturesOnFingerUp (int fingerIndex, Vector2 fingerPos, float timeHeldDown)
	{
		// Ends an object drag, or stops a finger-driven player move; the camera is told the
		// character stopped in both cases.
		if (draggedObject != null)
		{	
			draggedObject.SendMessage ("OnDragEnd", TKUtil.GetWorldPos (fingerPos), SendMessageOptions.DontRequireReceiver);
			draggedObject = null;
		} else if(_player  != null && useTouchToMove) {
			_player.onFingerMovementRelease();
		}

		_cam.onCharacterStop ();
	}

	void FingerGestures_OnTap (Vector2 fingerPos)
	{
		// Keeps the object picked on finger down, and only picks anew when nothing is held.
		if (draggedObject == null) {
			draggedObject = TKUtil.PickGameObject(fingerPos, draggableLayer);
		}

		if(draggedObject != null) {
			draggedObject.SendMessage ("OnTap", TKUtil.GetWorldPos (fingerPos), SendMessageOptions.DontRequireReceiver);
		}

		_cam.OnTap();
	}
	
	void FingerGestures_OnDragBegin (Vector2 fingerPos, Vector2 startPos)
	{
	}
		
		
	void FingerGestures_OnDragMove (Vector2 fingerPos, Vector2 delta)
	{
		// With one finger on a held object, that object follows the finger. If it sits on the
		// Moveable layer, a finger within an edge band scrolls the camera, and in a corner two
		// scroll calls fire in the same event.
		if (draggedObject != null && FingerGestures.Touches.Count == 1) {	
			draggedObject.SendMessage ("OnDragMove", TKUtil.GetWorldPos (fingerPos), SendMessageOptions.DontRequireReceiver);

			if(draggedObject.gameObject.layer == LayerMask.NameToLayer("Moveable")) {

				if(fingerPos.x >= scrollRightWidth) {

					_cam.ScrollCamera(new Vector2(1.0f, 0.0f));
				}
				
				if(fingerPos.x <= scrollLeftWidth) {
					_cam.ScrollCamera(new Vector2(-1.0f, 0.0f));
				}
				
				if(fingerPos.y >= scrollRightHeight)
				{
					_cam.ScrollCamera(new Vector2(0.0f, 1.0f));
				}
				
				if(fingerPos.y <= scrollLeftHeight)
				{
					_cam.ScrollCamera(new Vector2(0.0f, -1.0f));
				}
			}
		} else if (_player  != null && useTouchToMove) {
			
			// With no object held, dragging keeps updating the player's move target to the
			// finger's world position.
			_player.onFingerMovementPress(TKUtil.GetWorldPos(fingerPos));
		}
	}

	/// <summary>
	/// Pixel thresholds set in OnEnable: the Right values are the 90% edges and the Left values the
	/// 10% edges, compared against the finger position in FingerGestures_OnDragMove.
	/// </summary>
	float scrollRightHeight;
	float scrollLeftHeight;
	float scrollRightWidth;
	float scrollLeftWidth;

	/// <summary>
	/// Ends an object drag, or otherwise stops player movement and camera follow.
	/// </summary>
	void FingerGestures_OnDragEnd (Vector2 fingerPos)
	{
		if (draggedObject != null)
		{	
			draggedObject.SendMessage ("OnDragEnd", TKUtil.GetWorldPos (fingerPos), SendMessageOptions.DontRequireReceiver);
			draggedObject = null;
		}
		else {

			if(_player != null && useTouchToMove)
				_player.onFingerMovementRelease();

			_cam.onCharacterStop ();
		}
	}
}
