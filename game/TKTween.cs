/*
 * Tweens this object's local position from where it stood at Start toward a destination given
 * either absolutely or as an offset, with linear or power ease-in/out curves. TweenStart sets up
 * start, destination and the difference vector; Update waits out Delay, then moves by the ease
 * factor and, once Duration has passed, snaps to the destination and applies TweenWrap. Pause,
 * resume and reverse shift _startTime so elapsed time carries over, and _didStart, _isPaused and
 * _isReversing send a later TweenStart to resume or reverse instead of restarting.
 */
using UnityEngine;
using System;

public class TKTween : MonoBehaviour
{
	public enum Easing
	{
		Linear,
		EaseIn,
		Easeout
	}

	public enum TweenWrapMode
	{
		PingPong,
		Clamp,
		PlayOnce,
		Loop
	}
	
	public enum VectorType
	{
		Destination,
		Offset
	}
	
	public enum EasingPower
	{
		Quad = 2,
		Cubic = 3,
		Quart = 4,
		Quint = 5,
	}
	
	public TweenWrapMode TweenWrap = TweenWrapMode.Clamp;
	public Easing EaseType;
	public Vector3 InputVector = Vector3.zero;
	public VectorType InputVectorType = VectorType.Offset;
	public EasingPower EaseStrength = EasingPower.Quad;
	public float Duration = 1f;
	public float Delay;
	public bool PlayAutomatically;

	Vector3 _startPosition;
	/// <summary>
	/// Captured once in Start; every fresh TweenStart and every reverse measures from it.
	/// </summary>
	Vector3 _originalStartPosition;
	Vector3 _originalDestinationPosition;
	Vector3 _destinationPosition;
	Vector3 _positionDifference;
	bool _isTweening;
	bool _isPaused;
	bool _isReversing;
	bool _didStart;
	float _startTime;
	float _pauseTime;
	float _delayTime;
	
	#region Unity Methods

	void Start()
	{
		_didStart = false;
		_startPosition = _originalStartPosition = transform.localPosition;
		_isPaused = false;
		_isTweening = false;
		if (PlayAutomatically) {
			TweenStart();
		}
	}

	void Update()
	{
       	if (_isTweening)
			{
			// During the delay _startTime keeps moving to now, so elapsed time counts from the end
			// of the delay; a reverse skips the delay.
			if(Time.time < _delayTime + Delay && !_isReversing) {
				_startTime = Time.time;
				return;
			}
			float elapsedTime = Time.time - _startTime;
			float currentFactor = GetEaseFactor(elapsedTime);

			// Checked before the lerp so the object lands exactly on the destination rather than
			// overshooting with a factor above 1.
			if(elapsedTime >= Duration) {
				transform.localPosition = _destinationPosition;
				_isReversing = false;
				switch(TweenWrap) {
					case TweenWrapMode.Clamp :
						_isTweening = false;
						break;
					case TweenWrapMode.Loop :
						TweenRestart();
						break;
					case TweenWrapMode.PingPong :
						TweenPingPong();
						break;
					case TweenWrapMode.PlayOnce :
						TweenStop();
						break;
					default :
						TweenStop();
						break;
				}
				return;
			}
			transform.localPosition = new Vector3(_startPosition.x + (_positionDifference.x * currentFactor), 
											_startPosition.y + (_positionDifference.y * currentFactor),
											_startPosition.z + (_positionDifference.z * currentFactor));
	   }
	}

	#endregion


	float GetEaseFactor(float time)
	{
		float factor = 0f;
	
		switch(EaseType) {
			case Easing.Linear :
				factor = TKUtil.NoEase(time, Duration);
				break;
			case Easing.EaseIn :
				factor = TKUtil.EaseIn(time, Duration, (int)EaseStrength);
				break;
			case Easing.Easeout :
				factor = TKUtil.EaseOut(time, Duration, (int)EaseStrength);
				break;
			default :
				factor = TKUtil.NoEase(time, Duration);
				break;
				
		}
	return factor;	
	
	}

	/// <summary>
	/// Swaps the ends: the current position, the old destination, becomes the start and the old
	/// start becomes the destination, so each leg retraces the previous one; resetting _delayTime
	/// makes Delay apply again before each leg.
	/// </summary>
	void TweenPingPong()
	{
		_isTweening = true;
		_destinationPosition = _startPosition;
		_startPosition = transform.localPosition;
		_startTime = Time.time;
		_delayTime = Time.time;
		_positionDifference = new Vector3(_destinationPosition.x - _startPosition.x, _destinationPosition.y - _startPosition.y, _destinationPosition.z - _startPosition.z);
	}


	public void TweenStart()
	{
		if(_isPaused && _didStart) {
			TweenResume();
			return;
		}
		if(_isReversing && _didStart) {
			TweenReverse();
			return;
		}
		if(InputVectorType == VectorType.Destination) {
			_destinationPosition = InputVector;
		} else {
			// An Offset is added to the current position, e.g. InputVector (0,2,0) from (1,0,0)
			// gives (1,2,0), yet the tween still begins from _originalStartPosition.
			_destinationPosition = new Vector3(InputVector.x + transform.localPosition.x,
			InputVector.y + transform.localPosition.y, InputVector.z + transform.localPosition.z);
		}
		_originalDestinationPosition = _destinationPosition;
		_isTweening = true;
		_startPosition = _originalStartPosition;
		_startTime = Time.time;
		_delayTime = Time.time;
		_positionDifference = new Vector3(_destinationPosition.x - _startPosition.x, _destinationPosition.y - _startPosition.y, _destinationPosition.z - _startPosition.z);
		_didStart = true;
	}

	public void TweenRestart()
	{
		_isTweening = true;
		_isReversing = false;
		transform.localPosition = _startPosition;
		_startTime = Time.time;
		_delayTime = Time.time;
	}
	
	public void TweenPause()
	{
		_isTweening = false;
		_isPaused = true;
		_pauseTime = Time.time;
		_isReversing = false;
	}
	
	public void TweenResume()
	{
		_isTweening = true;
		_isPaused = false;
		_isReversing = false;

		// Progress frozen at the pause; paused 0.4 s into the tween and resumed at time 10,
		// _startTime becomes 9.6.
		float elapsedTime = _pauseTime - _startTime;

		_startTime = Time.time - elapsedTime;

		TKUtil.Log ("Resuming @ time: " + Time.time + ", With Start Time: " + _startTime + ", And Elapsed time: " + elapsedTime);
	}
	
	public void TweenReverse()
	{
		float currentTime = Time.time;
		float elapsedTime = currentTime - _startTime;
		_isTweening = true;
		// Flips direction: heading to the original destination, the new leg runs back to the
		// original start, and the other way round.
		_startPosition = _destinationPosition.Equals(_originalDestinationPosition) ? _originalDestinationPosition : _originalStartPosition;
		_destinationPosition = _destinationPosition.Equals(_originalDestinationPosition) ? _originalStartPosition : _originalDestinationPosition;
		if(elapsedTime >= Duration) {
			_startTime = currentTime;
		} else {
			// Mirrors progress so the position carries on: with Duration 1 and 0.3 s elapsed,
			// _startTime becomes now minus 0.7, so the reverse leg starts 70% done.
			_startTime = Time.time - (Duration - elapsedTime); 
		}
		_isReversing = true;
		_positionDifference = new Vector3(_destinationPosition.x - _startPosition.x, _destinationPosition.y - _startPosition.y, _destinationPosition.z - _startPosition.z);

		TKUtil.Log ("Starting Reverse @ time: " + Time.time + ", With Start Time: " + _startTime + ", And Elapsed time: " + elapsedTime + ", Start Position: " + _startPosition + ", destination: " + _destinationPosition + ", and current position: " + transform.localPosition);
	}
	
	public void TweenStop()
	{
		_isTweening = false;
		_isReversing = false;
		transform.localPosition = _startPosition;
	}
}
