using UnityEngine;

public class TKReceiverEvent: TKGameEvent {
	
	public TKReceiver Receiver;
	
	// Use this for initialization
	void Start () {
		InitGameEvent();
		Receiver.OnActivate += HandleReceiverOnActivate;
	}
	
	/// <summary>
	/// An activation that arrives before dependencies are met is dropped, so the receiver must
	/// activate again afterwards.
	/// </summary>
	void HandleReceiverOnActivate(Transform sender) {
		TKUtil.Log("Received OnActive Event");
		if (DependenciesMet()) {
			OnCompleted(this);
		} else {
			TKUtil.Log("Dependencies not met!");
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
