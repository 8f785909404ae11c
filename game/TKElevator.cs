/*
 * Moves the object along one local axis through a list of waypoint coordinates. It runs while at
 * least one linked receiver is active, or from the start when startAutomatically is set. Receiver
 * activate and deactivate events adjust a shared count. Each frame Update steps toward the current
 * waypoint and shifts every tagged body inside its trigger by the same amount.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TKElevator : MonoBehaviour {
	
	public enum Axis{
		X,
		Y
	}
	
	public Axis WaypointAxis = Axis.Y;
	public Transform[]      ActivateButtons;
	/// <summary>
	/// Coordinates on the chosen local axis, visited in order; with PingPong set, the list restarts
	/// at index 0 after the last one.
	/// </summary>
	public float[]      Waypoints;
	public float        Speed = 0.5f;
	public bool         PingPong = true;
	public bool         startAutomatically = false;
	
	private AudioSource _audio;
	public float EndPointPause = 0f;
	private bool _elevatorPause = false;
	
	private TKReceiver[]    _buttons;
	private bool _elevatorActive;
	private int _numWaypoints;
	private int _currentWaypoint;
	private bool _movingUp;
	private int  _activeCount;
	
	void Start () {
		_elevatorPause = false;
		
		_buttons = new TKReceiver[ActivateButtons.Length];
		for (int i=0; i<_buttons.Length;i++){
			// Each entry in ActivateButtons must carry a TKReceiver, since the handlers are
			// attached without a null check.
			_buttons[i] = ActivateButtons[i].GetComponent<TKReceiver>();
			_buttons[i].OnActivate += HandleButtonOnPressurePlateDown;
			_buttons[i].OnDeactivate += HandleButtonOnPressurePlateUp;
		}
		_audio = GetComponent<AudioSource>();
		
		_numWaypoints = Waypoints.Length;
		_currentWaypoint = 0;
		// Fewer than two waypoints only logs an error, and setup carries on.
		if (_numWaypoints < 2){
			TKUtil.LogError("Elevator Requires at least 2 waypoints");
		}
		
		float pos = (WaypointAxis == Axis.X) ? 
			transform.localPosition.x : transform.localPosition.y;
		
		// The direction points toward waypoint 0: at local y 3 with waypoint 0 at 5, the elevator
		// starts moving up.
		if ( pos >= Waypoints[_currentWaypoint]){
			_movingUp = false;
		}else{
			_movingUp=true;
		}
		
		_passengers = new Hashtable(1);
		
		_activeCount = 0;
		if (startAutomatically){
			_elevatorActive = true;
			if (_audio != null){
				_audio.Play ();
			}
		}
		
	}
	
	void ReactivateElevator(){
		_elevatorPause = false;
	}
	

	void Update () {
		if (_elevatorActive && !_elevatorPause){
			float currentVal;
			if (WaypointAxis == Axis.X){
				currentVal = transform.localPosition.x;
			}else{
				currentVal = transform.localPosition.y;
			}
			//See if we've hit a waypoint
			if ((_movingUp &&  ( currentVal >= Waypoints[_currentWaypoint]))||
				(!_movingUp && ( currentVal <= Waypoints[_currentWaypoint]))){
				// Went beyond the waypoint.

				//Update the current waypoint
				_currentWaypoint++;
				// Without PingPong the elevator stops for good at the last waypoint: the target stays
				// there, and Update returns before moving every frame from then on.
				if (_currentWaypoint >=_numWaypoints){
					if (PingPong){
						_currentWaypoint = 0;
					}else{
						_currentWaypoint = _numWaypoints - 1;
						return;
					}
				}

				// The direction is set toward the new target from the current spot. After passing
				// 5 with the next target at 0, it turns down, and the overshoot is kept rather
				// than snapped back.
				if ( currentVal >= Waypoints[_currentWaypoint]){
					_movingUp = false;
				}else{
					_movingUp=true;
				}
				
				
				// The pause happens at every reached waypoint, not only the ends.
				// ReactivateElevator clears it after EndPointPause seconds.
				if (EndPointPause > 0){
					_elevatorPause = true;
					Invoke ("ReactivateElevator",EndPointPause);
					return;
				}
			}
			// At Speed 0.5 and 60 frames per second, this is about 0.0083 units per frame.
			float diff = Speed * Time.deltaTime;
			if (!_movingUp) diff *=-1;
			
			if (WaypointAxis == Axis.X){
				transform.localPosition = new Vector3(transform.localPosition.x + diff,transform.localPosition.y,transform.localPosition.z);	
			}else{
				transform.localPosition = new Vector3(transform.localPosition.x,transform.localPosition.y + diff,transform.localPosition.z);	
			}
			
			//AND TAKE THE PASSENGERS!!!
			foreach (Transform p in _passengers.Values){
				// Passengers move in world space by the amount the elevator moved along its local
				// axis.
				if (WaypointAxis == Axis.X){
					p.position = new Vector3(p.position.x + diff,p.position.y,p.position.z);	
				}else{
					p.position = new Vector3(p.position.x,p.position.y + diff,p.position.z);	
				}
				
				
			}
			
		}	
	}
	
	private void HandleButtonOnPressurePlateDown(Transform sender){
		TKUtil.Log("Starting Elevator");
		_activeCount++;
		if (_activeCount >= 1){
			if (_audio != null){
				_audio.Play ();
			}
			_elevatorActive = true;
		}

	}
	
	private void HandleButtonOnPressurePlateUp(Transform sender){
		_activeCount--;
		// Resetting to zero keeps extra deactivate events from leaving the count negative, so one
		// later activation restarts the elevator.
		if (_activeCount <=0){
			if (_audio != null){
				_audio.Stop ();
			}
			
			_elevatorActive = false;
			_activeCount=0;
		}
	}
	
	private Hashtable _passengers;
	
	void OnTriggerEnter(Collider other){
		if (other.tag == "Player" || other.tag == "Moveable"){
			// Keyed by instance ID, so a collider that enters twice is stored once.
			_passengers[other.GetInstanceID()] = other.transform;
		}		
	}
	
	void OnTriggerStay(Collider other){
		
	}
	
	
	void OnTriggerExit(Collider other){
		// Every leaving collider is removed, whatever its tag.
		_passengers.Remove(other.GetInstanceID());
		
	}
	
}
