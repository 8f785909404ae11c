/*
 * Burns away a debris pile. CatchOnFire spawns the Fire prefab MoveUpDistance below the pile.
 * FixedUpdate then raises the fire and lowers the pile by equal amounts until DestroyTime has
 * passed. At that point the pile is destroyed, and the fire is destroyed one second later.
 */
using UnityEngine;

public class TKDebrisPile : MonoBehaviour {

	public GameObject Fire;
	
	public float DestroyTime = 1f;
	public float MoveUpDistance = 1f;
	
	private bool _isOnfire;
	private float _fireStartTime = 0f;
	
	private bool _hasBurnedUp;
	
	private GameObject _fireInstance;
	
	// Use this for initialization
	void Start () {
		
		_isOnfire = false;
		_hasBurnedUp = false;
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (_isOnfire && _fireInstance != null && !_hasBurnedUp) {	
			// The rate is MoveUpDistance / DestroyTime per second. With the defaults of 1 and 1,
			// the fire rises one unit over one second and ends where the pile began.
			if (Time.time <= _fireStartTime + DestroyTime) {
				// Move Up
				float moveBy = (MoveUpDistance / DestroyTime) * Time.deltaTime;
				_fireInstance.transform.position = new Vector3(_fireInstance.transform.position.x, _fireInstance.transform.position.y + moveBy, _fireInstance.transform.position.z);	
				// Move Down
				transform.position = new Vector3(transform.position.x, transform.position.y - moveBy, transform.position.z);
			} else {
				_hasBurnedUp = true;
				_isOnfire = false;
				Destroy(gameObject);
				Destroy(_fireInstance, 1f);
			}
		}
	}
	
	public void CatchOnFire() {
		// These guards make repeat calls during or after burning do nothing, so only one fire
		// instance is created.
		if (!_isOnfire && !_hasBurnedUp) {
			TKUtil.Log("Debris Pile Caught On Fire!!");
			_isOnfire = true;
			_fireStartTime = Time.time;
			
			_fireInstance = Instantiate(Fire, 
				                 new Vector3(transform.position.x, transform.position.y - MoveUpDistance, transform.position.z), 
				                 Quaternion.Euler(270, 0, 0)) as GameObject;
		}
	}
}
