/*
 * Runs a modal dialog in three forms: alert, confirm and text input. Each Show method fills the
 * labels, toggles the buttons and input field, springs the box to the origin, disables the listed
 * UI cameras and stores the callback. Dismiss and Accept spring the box away, re-enable the
 * cameras and call the callback with false or true plus the input text.
 */
using UnityEngine;

public class TKMessageBox : MonoBehaviour {

	public UICamera[] GUIToDisable;
	
	private UILabel _lblMsg;
	private UILabel _lblButton1;
	private UILabel _lblButton2;
	private UIButton _button1;
	private UIButton _button2;
	private UIInput _input;
	private GameObject _inputGO;
	private SpringPosition _tween;
	private System.Action< bool, string > _callback;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void Awake() {
		// Parts are found by name across the whole scene, so these objects must exist when Awake
		// runs.
		_lblMsg = GameObject.Find ("LblMsg").GetComponent<UILabel>();
		_lblButton1 = GameObject.Find ("LblButton1").GetComponent<UILabel>();
		_lblButton2 = GameObject.Find ("LblButton2").GetComponent<UILabel>();
		_button1 = GameObject.Find ("Button1").GetComponent<UIButton>();
		_button2 = GameObject.Find ("Button2").GetComponent<UIButton>();
		_input = GameObject.Find ("Input").GetComponent<UIInput>();
		_inputGO = GameObject.Find("Input");
		
		_tween = GetComponent<SpringPosition>();
		if(_tween == null) {
			_tween = gameObject.AddComponent<SpringPosition>();
		}
		
		// Disabled so the box stays put until a Show method sets its target.
		_tween.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowAlert(string Message, string ButtonLabel, System.Action<bool, string> Callback) {
		// Disabling, retargeting and re-enabling restarts the spring toward the centre.
		_tween.enabled = false;
		_tween.target = Vector3.zero;
		
		_lblMsg.text = Message;
		// An alert uses only the second button.
		_lblButton2.text = ButtonLabel;
		
		_button1.gameObject.SetActive(false);
		_button2.gameObject.SetActive(true);
		
		_inputGO.SetActive(false);
		
		_tween.enabled = true;
		DisableGUIs();
		
		// Replaces any earlier callback. With a null callback, closing only hides the box.
		_callback = Callback;
	}
	
	public void ShowConfirm(string Message, string Button1Label, string Button2Label, System.Action<bool, string> Callback) {
		_tween.enabled = false;
		_tween.target = Vector3.zero;
		
		_lblMsg.text = Message;
		_lblButton1.text = Button1Label;
		_lblButton2.text = Button2Label;
		
		_button1.gameObject.SetActive(true);
		_button2.gameObject.SetActive(true);
		
		_inputGO.SetActive(false);
		
		_tween.enabled = true;
		DisableGUIs();
		
		_callback = Callback;
	}
	
	public void ShowInput(string DefaultText, string Button1Label, string Button2Label, System.Action<bool, string> Callback) {
		_tween.enabled = false;
		_tween.target = Vector3.zero;
		
		// The input form shows no message text.
		_lblMsg.text = "";
		_lblButton1.text = Button1Label;
		_lblButton2.text = Button2Label;
		
		_button1.gameObject.SetActive(true);
		_button2.gameObject.SetActive(true);
		
		_inputGO.SetActive(true);
		_input.text = DefaultText;
		
		_tween.enabled = true;
		DisableGUIs();
		
		_callback = Callback;
	}
	
	public void Dismiss() {
		TKUtil.Log("Dismissing MessageBox");
		_tween.enabled = false;
		_tween.target = new Vector3(0, 1000, 0);
		_tween.enabled = true;
		EnableGUIs();
		
		if(_callback != null) {
			// The input text is passed even for alerts and confirms, where the field is hidden.
			_callback( false, _input.text );
		}
	}
	
	public void Accept() {
		_tween.enabled = false;
		_tween.target = new Vector3(0, 1000, 0);
		_tween.enabled = true;
		EnableGUIs();
		
		if(_callback != null) {
			_callback( true, _input.text );
		}
	}
	
	private void DisableGUIs() {
		// Static GUIs
		for(int x = 0; x < GUIToDisable.Length; x++) {
			if(GUIToDisable[x] != null) {
				// Turning off these UICamera components stops the UI behind the box from taking
				// input. Null entries are skipped.
				GUIToDisable[x].enabled = false;
			}
		}
	}
	
	private void EnableGUIs() {
		// Static GUIs
		for(int x = 0; x < GUIToDisable.Length; x++) {
			if(GUIToDisable[x] != null) {
				GUIToDisable[x].enabled = true;
			}
		}
	}
}
