using UnityEngine;

public class TKGameOverPopup : MonoBehaviour {

	private SpringPosition _sp;
	
	// Use this for initialization
	void Start () {
		_sp = GetComponent<SpringPosition>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowGameOverPopup() {
		// Springs the popup to its parent's origin.
		_sp.target = new Vector3(0, 0, 0);
		_sp.enabled = true;
	}
}
