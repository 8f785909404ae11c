/*
 * Passes Kyle entering or leaving this object's trigger on to the TKPushButton on the parent, as
 * PressurePlateDown and PressurePlateUp calls.
 */
using UnityEngine;

public class PressurePlateTrigger_Kyle : MonoBehaviour {
	
	public Transform KyleTransform;
	
	private bool isPressed = false;
	
	// Use this for initialization
	void Awake () {
		// Falls back to the scene object named Kyle when no transform is assigned in the
		// Inspector.
		if( KyleTransform == null){
			KyleTransform = GameObject.Find("Kyle").transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnTriggerEnter(Collider other){
		
		if(other.transform == KyleTransform && !isPressed){
			
			TKUtil.Log ( "Enter: " + other.name );
			
			// The parent object must have a TKPushButton component.
			transform.parent.GetComponent<TKPushButton>().PressurePlateDown();
			
		}
	}
	
	void OnTriggerExit(Collider other){
		
		if(other.transform == KyleTransform){
			
			isPressed = false;
			TKUtil.Log ( "Exit: " + other.name );
			
			transform.parent.GetComponent<TKPushButton>().PressurePlateUp();
		
		}
	}
}
