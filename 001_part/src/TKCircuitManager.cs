using UnityEngine;

public class TKCircuitManager : TKReceiver {

	public TKCircuit[] Circuits;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void AllNodesConnected()
	{
		OnActivated(transform);
	}
	
}
