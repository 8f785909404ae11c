/*
 * Binds one options control to the stored settings. A slider edits the SFX volume, and a checkbox
 * edits vibration or the gamepad choice, with each change written straight into GlobalGameState's
 * settings. With no settings loaded, handlers are still attached, but the control keeps its editor
 * value and changes are not stored.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class TKOptionsButton : MonoBehaviour {

	public OptionType Option;
	
	private UISlider _volumeSlider;
	private UICheckbox _checkbox;
	private UILabel _lblSound;
	
	// Use this for initialization
	void Start () {
		_volumeSlider = GetComponent<UISlider>();
		if(_volumeSlider != null) {
			_volumeSlider.onValueChange = OnSliderValueChanged;
			if(GlobalGameState.Instance.Settings == null) {
				return;
			}
			// The early return above means a missing settings object also skips the checkbox setup
			// below.
			_volumeSlider.sliderValue = (float)GlobalGameState.Instance.Settings["Options"].Obj["SFX"].Number;
		}
		
		_checkbox = GetComponent<UICheckbox>();
		if(_checkbox != null) {
			_checkbox.onStateChange = OnCheckboxStateChanged;
			if(GlobalGameState.Instance.Settings == null) {
				return;
			}
			if(Option == OptionType.Vibration) {
				_checkbox.isChecked = GlobalGameState.Instance.Settings["Options"].Obj["Vibration"].Boolean;
			}
			else if(Option == OptionType.Gamepad) {
				// The gamepad box is the inverse of the stored MinimalHud flag.
				_checkbox.isChecked = !GlobalGameState.Instance.Settings["Options"].Obj["MinimalHud"].Boolean;
			}
		}
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake() {
		if(GetComponent<UISlider>() != null) {
			_lblSound = transform.Find("lblSound").GetComponent<UILabel>();
		}
	}
	
	void OnSliderValueChanged(float val) {
		if(_lblSound != null) {
			// Rounds to tens, e.g. 0.46 gives round(4.6)*10, shown as "Volume 50%".
			_lblSound.text = "Volume " + (Mathf.Round(val * 10) * 10) + "%";
		}
		
		if(GlobalGameState.Instance.Settings == null) {
			return;
		}
		
		if(Option == OptionType.Volume) {
			GlobalGameState.Instance.Settings["Options"].Obj["SFX"].Number = val;
			// Applied at once so the new volume is heard while the slider is dragged.
			AudioListener.volume = val;
		}
	}
	
	void OnCheckboxStateChanged(bool val) {
		if(GlobalGameState.Instance.Settings == null) {
			return;
		}
		
		if(Option == OptionType.Vibration) {
			TKUtil.Log("Updating Vibration To: " + val);
			GlobalGameState.Instance.Settings["Options"].Obj["Vibration"].Boolean = val;
		}
		else if(Option == OptionType.Gamepad) {
			TKUtil.Log("Updating Use Gamepad To: " + val);
			GlobalGameState.Instance.Settings["Options"].Obj["MinimalHud"].Boolean = !val;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public enum OptionType {
		Volume,
		Gamepad,
		Vibration
	}
}
