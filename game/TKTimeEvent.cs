/*
 * Completes a game event ElapsedTime seconds after its dependencies are met. The timer starts in
 * Start if DependenciesMet already holds; otherwise Update polls each frame until it does. Once
 * the time has passed, OnCompleted fires while _isCompleted is false.
 */
using UnityEngine;

public class TKTimeEvent : TKGameEvent {

	public float ElapsedTime = 1f; // seconds

	private float _startTime;
	private bool _timerStarted;

	// Use this for initialization
	void Start () {

		InitGameEvent();

		_timerStarted = false;

		CompleteOnlyOnce = true;

		if(DependenciesMet()) {

			_startTime = Time.time;
			_timerStarted = true;

		}
	
	}
	
	// Update is called once per frame
	void Update () {
		if(!_isCompleted) {

			if(_timerStarted && (Time.time >= _startTime + ElapsedTime)) {
				
				OnCompleted(this);
			
			} 
		}

		if(!_timerStarted) {
			if(DependenciesMet()) {

				_startTime = Time.time;
				_timerStarted = true;

			}
		}
	}
}
