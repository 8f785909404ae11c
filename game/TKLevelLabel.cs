using UnityEngine;

public class TKLevelLabel : MonoBehaviour {

	UILabel _thisLabel;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Awake is called when the script instance is being loaded
	void Awake() {
		// Runs in Awake so the label shows the scene name before the first frame.
		_thisLabel = GetComponent<UILabel>();
		_thisLabel.text = Application.loadedLevelName;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
