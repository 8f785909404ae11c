using UnityEngine;


[AddComponentMenu("TK/Logic Piston Receiver")]
public class TKLogicPistonReceiver : TKReceiver {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Only the shaft will activate the button
	void OnTriggerEnter(Collider other) {
		
		TKUtil.Log("Trigger Entered: " + other.transform.name);
		
		// Other objects entering the trigger are logged but ignored.
		if (other.transform.name == "Shaft") {
			TKUtil.Log("Piston Activated!");
			OnActivated(transform);
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.transform.name == "Shaft") {
			OnDeactivated(transform);	
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
