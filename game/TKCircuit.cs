using UnityEngine;

public class TKCircuit : TKReceiver {

	public LineRenderer[]	lineRenderers;
	public bool				isActivated;
	
	private bool _wasActive;
	// A circuit that starts on is a power source: a piece pulled away from it must not switch it off.
	private bool _isSource;
	
	// Use this for initialization
	void Start ()
	{
		if(isActivated)
		{
			for(int i = 0; i < lineRenderers.Length; i++)
			{
				lineRenderers[i].gameObject.SetActive(true);
			}
		}
		
		_wasActive = isActivated;	
		_isSource = isActivated;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	// Trigger contacts with other pieces reach the circuit handlers.
	void OnTriggerEnter(Collider other) { OnCircuitEnter(other); }
	void OnTriggerStay(Collider other) { OnCircuitStay(other); }
	void OnTriggerExit(Collider other) { OnCircuitExit(other); }
	
	public void OnCircuitEnter(Collider other)
	{
		if(isActivated)
		{
			TKUtil.Log(this.transform.name+" Connected With: "+other.name);
			TKCircuit cir;
			
			if((cir = other.GetComponent<TKCircuit>()) != null)
			{
				TKUtil.Log(other.name+" Is a Circuit!");
				cir.ActivateCircuit();
			}
			
			_wasActive = isActivated;
		}
	}
	
	public void OnCircuitStay(Collider other){
		//state changed, tell the connected circuit to switch on or off
		if(isActivated != _wasActive)
		{
			TKCircuit cir;
			if((cir = other.GetComponent<TKCircuit>()) != null)
			{
				if(isActivated){
					cir.ActivateCircuit();
				}
				else{
					cir.DeactivateCircuit();
				}
			}
			
			_wasActive = isActivated;
		}
	}
	
	public void OnCircuitExit(Collider other){
		TKCircuit cir;
		//send to connected circuit a message to switch OFF
		if((cir = other.GetComponent<TKCircuit>()) != null)
		{	
			cir.DeactivateCircuit();
		}
	}

	
	public void ActivateCircuit(){
		//If already active, done here.
		if(isActivated)
			return;
	
		for(int i = 0; i < lineRenderers.Length; i++)
		{
			lineRenderers[i].gameObject.SetActive(true);
		}
		
		isActivated = true;
		OnActivated(transform);
	}
	
	public void DeactivateCircuit(){
		if(!isActivated || _isSource)
			return;
		
		for(int i = 0; i < lineRenderers.Length; i++)
		{
			lineRenderers[i].gameObject.SetActive(false);
		}
		
		_wasActive = true;
		isActivated = false;
		OnDeactivated(transform);
	}
}
