// Replacement for the FingerGestures input library, written for this project from its callers:
// each frame it reads the engine's touches and raises the events the game subscribes to (finger
// down/up, tap, one-finger drag, two-finger drag, pinch). A hidden runner object does the work; it
// is made when the first handler is added.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class FingerGestures
{
	public delegate void FingerDownEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerUpEventHandler(int fingerIndex, Vector2 fingerPos, float timeHeldDown);
	public delegate void TapEventHandler(Vector2 fingerPos);
	public delegate void DragBeginEventHandler(Vector2 fingerPos, Vector2 startPos);
	public delegate void DragMoveEventHandler(Vector2 fingerPos, Vector2 delta);
	public delegate void DragEndEventHandler(Vector2 fingerPos);
	public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

	/// <summary>Longest press, in seconds, that still counts as a tap.</summary>
	public static float TapMaxDuration = 0.25f;
	/// <summary>Pixels a finger may move before a press becomes a drag.</summary>
	public static float MoveTolerance = 5f;

	static event FingerDownEventHandler _down;
	static event FingerUpEventHandler _up;
	static event TapEventHandler _tap;
	static event DragBeginEventHandler _dragBegin, _twoDragBegin;
	static event DragMoveEventHandler _dragMove, _twoDragMove;
	static event DragEndEventHandler _dragEnd, _twoDragEnd;
	static event PinchEventHandler _pinchBegin, _pinchEnd;
	static event PinchMoveEventHandler _pinchMove;

	public static event FingerDownEventHandler OnFingerDown { add { Run(); _down += value; } remove { _down -= value; } }
	public static event FingerUpEventHandler OnFingerUp { add { Run(); _up += value; } remove { _up -= value; } }
	public static event TapEventHandler OnTap { add { Run(); _tap += value; } remove { _tap -= value; } }
	public static event DragBeginEventHandler OnDragBegin { add { Run(); _dragBegin += value; } remove { _dragBegin -= value; } }
	public static event DragMoveEventHandler OnDragMove { add { Run(); _dragMove += value; } remove { _dragMove -= value; } }
	public static event DragEndEventHandler OnDragEnd { add { Run(); _dragEnd += value; } remove { _dragEnd -= value; } }
	public static event DragBeginEventHandler OnTwoFingerDragBegin { add { Run(); _twoDragBegin += value; } remove { _twoDragBegin -= value; } }
	public static event DragMoveEventHandler OnTwoFingerDragMove { add { Run(); _twoDragMove += value; } remove { _twoDragMove -= value; } }
	public static event DragEndEventHandler OnTwoFingerDragEnd { add { Run(); _twoDragEnd += value; } remove { _twoDragEnd -= value; } }
	public static event PinchEventHandler OnPinchBegin { add { Run(); _pinchBegin += value; } remove { _pinchBegin -= value; } }
	public static event PinchMoveEventHandler OnPinchMove { add { Run(); _pinchMove += value; } remove { _pinchMove -= value; } }
	public static event PinchEventHandler OnPinchEnd { add { Run(); _pinchEnd += value; } remove { _pinchEnd -= value; } }

	/// <summary>The fingers now on the screen.</summary>
	public static List<Touch> Touches
	{
		get { return Input.touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled).ToList(); }
	}

	// paired: the finger took part in a two-finger gesture, so it no longer drags or taps alone.
	class Finger { public Vector2 start, last; public float downAt; public bool dragging, paired; }

	class Runner : MonoBehaviour
	{
		readonly Dictionary<int, Finger> _fingers = new Dictionary<int, Finger>();
		bool _twoDrag, _pinch;
		Vector2 _twoStart, _twoLast;
		float _pinchStart, _pinchLast;

		void Update()
		{
			Touch[] touches = Input.touches;
			foreach (var t in touches.Where(t => t.phase == TouchPhase.Began))
			{
				_fingers[t.fingerId] = new Finger { start = t.position, last = t.position, downAt = Time.time };
				if (_down != null) _down(t.fingerId, t.position);
			}
			var live = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled && _fingers.ContainsKey(t.fingerId)).ToList();
			if (live.Count == 2) TwoFingers(live[0], live[1]);
			else EndTwoFingers(live.Count > 0 ? live[0].position : Vector2.zero);
			if (live.Count == 1 && touches.Length == 1) OneFinger(live[0]);
			foreach (var t in touches.Where(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled))
			{
				Finger f;
				if (!_fingers.TryGetValue(t.fingerId, out f)) continue;
				_fingers.Remove(t.fingerId);
				if (f.dragging && _dragEnd != null) _dragEnd(t.position);
				bool tap = !f.dragging && !f.paired && touches.Length == 1 && Time.time - f.downAt <= TapMaxDuration + 1e-4f;
				if (_up != null) _up(t.fingerId, t.position, Time.time - f.downAt);
				// a tap is recognised from the release, so it follows the finger-up event
				if (tap && _tap != null) _tap(t.position);
			}
			foreach (var t in live) if (_fingers.ContainsKey(t.fingerId)) _fingers[t.fingerId].last = t.position;
		}

		void OneFinger(Touch t)
		{
			Finger f = _fingers[t.fingerId];
			if (f.paired) return;
			if (!f.dragging)
			{
				if ((t.position - f.start).magnitude <= MoveTolerance) return;
				f.dragging = true;
				if (_dragBegin != null) _dragBegin(t.position, f.start);
			}
			if (t.position != f.last && _dragMove != null) _dragMove(t.position, t.position - f.last);
		}

		void TwoFingers(Touch a, Touch b)
		{
			foreach (var f in _fingers.Values.Where(f => f.dragging).ToList())
			{
				f.dragging = false;
				if (_dragEnd != null) _dragEnd(f.last);
			}
			Vector2 mid = (a.position + b.position) * 0.5f;
			float dist = (a.position - b.position).magnitude;
			Finger fa = _fingers[a.fingerId], fb = _fingers[b.fingerId];
			fa.paired = fb.paired = true;
			if (!_twoDrag && !_pinch) { _twoStart = _twoLast = (fa.start + fb.start) * 0.5f; _pinchStart = _pinchLast = (fa.start - fb.start).magnitude; }
			Vector2 da = a.position - fa.last, db = b.position - fb.last;
			if (!_pinch && Mathf.Abs(dist - _pinchStart) > MoveTolerance && Vector2.Dot(da, db) <= 0f)
			{
				_pinch = true;
				if (_pinchBegin != null) _pinchBegin(a.position, b.position);
			}
			else if (!_twoDrag && !_pinch && (mid - _twoStart).magnitude > MoveTolerance)
			{
				_twoDrag = true;
				if (_twoDragBegin != null) _twoDragBegin(mid, _twoStart);
			}
			if (_pinch && dist != _pinchLast && _pinchMove != null) _pinchMove(a.position, b.position, dist - _pinchLast);
			if (_twoDrag && mid != _twoLast && _twoDragMove != null) _twoDragMove(mid, mid - _twoLast);
			_pinchLast = dist;
			_twoLast = mid;
		}

		void EndTwoFingers(Vector2 pos)
		{
			if (_pinch) { _pinch = false; if (_pinchEnd != null) _pinchEnd(pos, pos); }
			if (_twoDrag) { _twoDrag = false; if (_twoDragEnd != null) _twoDragEnd(_twoLast); }
		}
	}

	static Runner _runner;

	static void Run()
	{
		if (_runner != null) return;
		var go = new GameObject("FingerGestures");
		Object.DontDestroyOnLoad(go);
		_runner = go.AddComponent<Runner>();
	}
}
