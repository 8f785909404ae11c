/*
 * Builds a multi-line summary of the device model, operating system, processor, memory and
 * graphics from Unity's SystemInfo once at startup, and shows it in the assigned label.
 */
using UnityEngine;

public class DeviceInfo : MonoBehaviour {
	public UILabel infoLabel;
	
	void Start () {
		displaySystemInfo();		
	}
	
	void Update () {
		
	}
	
	private void displaySystemInfo() {
		string info = "Device: " + SystemInfo.deviceModel + "\nOS: " + SystemInfo.operatingSystem + "\nCPU: " + SystemInfo.processorType + " x" + SystemInfo.processorCount + "\nMemory: " + SystemInfo.systemMemorySize + " MB\nGPU: " + SystemInfo.graphicsDeviceName + " (" + SystemInfo.graphicsMemorySize + " MB)";
		infoLabel.text = info;
	}
}
