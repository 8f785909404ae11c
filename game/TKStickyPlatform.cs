using UnityEngine;
using System.Collections;

/// <summary>
/// Carries the player and Moveable objects along by applying the platform's movement each physics
/// step.
/// </summary>
public class TKStickyPlatform : MonoBehaviour 
{
	public bool SendMessageToParent;
	
	private Hashtable _passengers;
	private Vector3 _previousPosition;
	private TKThirdPersonController _playerScript;
	
	void Start()
	{
		_previousPosition = transform.position;
		_passengers = new Hashtable();
	}
	
	void Awake()
	{
		// Needs an object named Kyle with TKThirdPersonController in the scene.
		_playerScript = GameObject.Find("Kyle").GetComponent<TKThirdPersonController>();	
	}
	
	//Moves Actors
	void FixedUpdate() 
	{
		// Shift since the last physics step; moving at 0.1 per step, passengers gain the same 0.1.
		Vector3 changeInPosition = transform.position - _previousPosition;
	    
		if(_passengers != null)
		{
			foreach(Transform Actor in _passengers.Values)
			{	
				// Passengers enter by Moveable layer but are moved only when tagged Moveable or
				// Player.
				if(Actor.tag == "Player" || Actor.tag == "Moveable")
				Actor.position = new Vector3(Actor.position.x + changeInPosition.x, Actor.position.y + changeInPosition.y, Actor.position.z + changeInPosition.z);
			}
		}
		else
		{
			_passengers = new Hashtable();	
		}
		
		_previousPosition = transform.position;
	}
	
	void OnTriggerEnter(Collider other) 
	{
		if(other.tag == "Player" || other.gameObject.layer == LayerMask.NameToLayer("Moveable"))
		{
			// Keyed by instance id, so an object touching both trigger and collider is held once.
			_passengers[other.gameObject.GetInstanceID()] = other.transform;
			
			if(other.tag == "Player") 
			{
				_playerScript.OnStickyPlatform();
				
				if(SendMessageToParent)
				{
					// Requires a parent transform when SendMessageToParent is set.
					transform.parent.SendMessage("PlayerEnterTrigger", null, SendMessageOptions.DontRequireReceiver);	
				}
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		// Removing an absent id does nothing, so exits for objects never added are harmless.
		_passengers.Remove(other.gameObject.GetInstanceID());
		
		if(other.tag == "Player") 
		{
			_playerScript.OffStickyPlatform();
			if(SendMessageToParent)
				transform.parent.SendMessage("PlayerExitTrigger", null, SendMessageOptions.DontRequireReceiver);	
		}
	}
	
	void OnCollisionEnter(Collision other) 
	{
		if(other.gameObject.tag == "Player" || other.gameObject.layer == LayerMask.NameToLayer("Moveable"))
		{
			_passengers[other.gameObject.GetInstanceID()] = other.transform;
			
			if(other.gameObject.tag == "Player") 
			{
				_playerScript.OnStickyPlatform();
			}
		}
	}
	
	void OnCollisionStay(Collision other)
	{
	}
	
	void OnCollisionExit(Collision other)
	{
		_passengers.Remove(other.gameObject.GetInstanceID());
		if(other.gameObject.tag == "Player") 
		{
			_playerScript.OffStickyPlatform();
		}
	}
	
	public void ReleaseObjectFromGrasp(Transform obj)
	{
		TKUtil.Log("Releasing " + obj.name + " From Sticky Trigger");
	}
}
