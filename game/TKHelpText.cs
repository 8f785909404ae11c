/*
 * Shows a help panel. ShowHelpText sizes the background and text and then springs the panel to a
 * given position, while DismissHelpText springs it off to a fixed point.
 */
using UnityEngine;

public class TKHelpText : MonoBehaviour {

	private Transform _background;
	private UILabel _text;
	private SpringPosition _spring;
	private bool _isDismissing;
	
	// Use this for initialization
	void Start () {
		_background = transform.Find("Background");
		_text = transform.Find ("Label").GetComponent<UILabel>();
		_spring = GetComponent<SpringPosition>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowHelpText(string message, Vector2 BackgroundSize, float TextSize, Vector3 targetPosition) {
		_background.localScale = new Vector3(BackgroundSize.x, BackgroundSize.y, 1);
		
		_text.text = message;
		_text.cachedTransform.localScale = new Vector3(TextSize, TextSize, 1);
		
		// Disabling, setting the target and then re-enabling restarts the spring toward the new
		// target.
		_spring.enabled = false;
		_spring.target = targetPosition;
		_spring.enabled = true;
		_spring.onFinished = SpringFinished;
	}
	
	public void DismissHelpText() {
		_isDismissing = true;
		_spring.enabled = false;
		// Parking position used when dismissing.
		_spring.target = new Vector3(-1250, 360, 0);
		_spring.enabled = true;
	}
	
	private void SpringFinished(SpringPosition sp) {
	}
}
