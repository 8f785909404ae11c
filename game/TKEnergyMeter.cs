/*
 * Drives an energy bar. UpdateMeter sets a clamped target fraction and scales the optional
 * particles with it, while Update eases the slider toward that target each frame.
 */
using UnityEngine;

public class TKEnergyMeter : MonoBehaviour {

	public ParticleSystem energyParticles;
	public float Smoothing = 2f;
	
	private UISlider _slider;
	private float _targetValue;
	private float _meterValue;
	private float _maxStartSpeed;
	private float _maxEmissionRate;
	private UILabel _lblKU;
	
	private bool useParticles;
	
	// Use this for initialization
	void Start () {
		_slider = GetComponent<UISlider>();
		if(_slider == null) {
			TKUtil.LogError("Could Not Find UI Slider");
			return;
		}
		
		useParticles = (energyParticles == null) ? false : true;
		if(useParticles) {
			_maxStartSpeed = energyParticles.startSpeed;
			_maxEmissionRate = energyParticles.emissionRate;
		}
		
		// The meter starts full, so the first UpdateMeter call animates the bar down from 1.
		_meterValue = 1.0f;
		_targetValue = 1.0f;
	}
	
	void Awake() {
		_lblKU = GameObject.Find ("lblKU").GetComponent<UILabel>();
	}
	
	void Update() {
		if(_meterValue != _targetValue) {
			// Each frame closes a deltaTime*Smoothing fraction of the gap, so the bar slows as it
			// nears the target.
			_meterValue = Mathf.Lerp(_meterValue, _targetValue, Time.deltaTime * Smoothing);
			_slider.sliderValue = _meterValue;
		}
	}
	
	public void UpdateMeter(float percent) {
		percent = Mathf.Clamp(percent, 0, 1);
		_targetValue = percent;
		if(useParticles) {
			// Scaling is linear from the maximums read in Start, e.g. 0.5 halves both speed and
			// emission.
			energyParticles.startSpeed = _maxStartSpeed * percent;
			energyParticles.emissionRate = _maxEmissionRate * percent;
		}
	}
	
	public void UpdateKULabel(float totalKU) {
		// Rounds to a whole number, e.g. 12.6 shows as "13 ku".
		_lblKU.text = string.Format("{0} ku", Mathf.Round(totalKU));
	}
}
