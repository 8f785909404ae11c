/*
 * When its game event completes, it shows a help box through the assigned TKHelpText, with the
 * configured message, background size, text size and position; DismissHelpText hides it through
 * the same object.
 */
using UnityEngine;

public class TKHelpTextEventResponder : TKEventResponder {
	public TKHelpText HelpText;
	public string Message = "Test";
	public float TextSize = 32;
	public Vector2 BackgroundSize = new Vector2(400, 200);
	public Vector3 BoxPosition = new Vector3(-300, 320, 0);
	
	void Start () {
		InitGameEvent();
	}
	
	protected override void HandleGameEventOnComplete(TKGameEvent ge) {
		HelpText.ShowHelpText(Message, BackgroundSize, TextSize, BoxPosition);
	}
	
	protected override void HandleGameEventOnFail(TKGameEvent ge) {
	}
	
	public void DismissHelpText() {
		HelpText.DismissHelpText();
	}
	
	void Update () {
	
	}
}
