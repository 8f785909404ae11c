using UnityEngine;

public class TKCircuitManager : TKReceiver {

	public TKCircuit[] Circuits;
	
	// Use this for initialization
	void Start () {
		// Every circuit that switches on checks the whole set; the last one fires the manager.
		foreach (TKCircuit c in Circuits)
			c.OnActivate += sender => { if (System.Array.TrueForAll(Circuits, x => x.isActivated)) AllNodesConnected(); };
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	private void AllNodesConnected()
	{
		OnActivated(transform);
	}
	
}
