using UnityEngine;

/// <summary>
/// Base for responders. InitGameEvent subscribes the overridable handlers to GameEvent; a null
/// GameEvent leaves them unsubscribed.
/// </summary>
public class TKEventResponder : MonoBehaviour {
	
	public TKGameEvent GameEvent;
	
	protected void InitGameEvent () {
		if (GameEvent != null) {
			GameEvent.OnFail += HandleGameEventOnFail;
			GameEvent.OnComplete += HandleGameEventOnComplete;
		}
	}
	
	protected virtual void HandleGameEventOnComplete(TKGameEvent ge) {
	}
	
	protected virtual void HandleGameEventOnFail(TKGameEvent ge) {
	}
		
		
	// Use this for initialization
	void start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
}
