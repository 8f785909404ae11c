using UnityEngine;

public class DeviceInfo : MonoBehaviour {
	public UILabel infoLabel;
	
	/// <summary>
	/// Runs once at startup; Update does no per-frame work.
	/// </summary>
	void Start () {
		displaySystemInfo();		
	}
	
	void Update () {
		
	}
	
	private void displaySystemInfo() {
		string info = string.Empty;

	}
}
