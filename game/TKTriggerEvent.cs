/*
 * Completes a game event when a collider whose tag equals ListenForTag enters or stays in this
 * trigger and DependenciesMet holds. The stay check repeats until completion, so dependencies met
 * after entry still count.
 */
using UnityEngine;

public class TKTriggerEvent : TKGameEvent {

	public string ListenForTag = "Player";

	// Use this for initialization
	void Start () {
		InitGameEvent();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter (Collider other) {

		if(other.tag != ListenForTag) {
			return;
		}

		if(DependenciesMet()) {

			OnCompleted(this);

		}
	}

	void OnTriggerExit (Collider other) {
	}

	void OnTriggerStay (Collider other) {

		// Returns early once completed, so a collider that stays inside does not complete the
		// event again on every physics step.
		if(other.tag != ListenForTag || _isCompleted) {
			return;
		}

		if(DependenciesMet()) {
			
			OnCompleted(this);
			
		} 
	}
}
