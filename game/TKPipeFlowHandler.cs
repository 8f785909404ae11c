using UnityEngine;

/// <summary>
/// Subscribes to the receiver but takes no action on either event.
/// </summary>
public class TKPipeFlowHandler : MonoBehaviour {
	public TKReceiver receiver;
	// Use this for initialization
	void Start () {
		receiver.OnActivate += HandleOnActivate;
		receiver.OnDeactivate += HandleOnDeactivate;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void HandleOnActivate (Transform obj)
	{
	}
	
	void HandleOnDeactivate (Transform obj)
	{
	}
}
