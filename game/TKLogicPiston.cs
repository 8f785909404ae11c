/*
 * Moves a piston shaft in steps between the top of the Base child and the bottom of the Receiver
 * child. Each linked receiver carries a step amount at the same index in receiverStepAmmount. When
 * a receiver raises its activate event, the target step advances by that amount, rounded, and
 * Update eases the shaft toward the new height.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("TK/Logic Piston")]
public class TKLogicPiston : TKReceiver {
	
	public int numberOfSteps = 4;
	public int stepDamping = 1;
	
	public TKReceiver[] receivers;
	public float[] receiverStepAmmount;
	private Hashtable _receiverSteps;
	
	public AudioClip StepSound;
	
	private bool _isActive;	
	private int _currentStep;

	private Vector3 _movePosition;
	private Vector3 _originalPosition;
	private Transform _shaftTransform;
	private float _stepDistance;
	
	private AudioSource _audio;

	// Use this for initialization
	void Start () {
		
		_isActive = false;
		_currentStep = 1;
	
	
		_shaftTransform = transform.Find("Shaft");
		_movePosition = _shaftTransform.localPosition;
		_originalPosition = _shaftTransform.localPosition;
		
		_receiverSteps = new Hashtable(receivers.Length); 
		
		Transform baseTransform = transform.Find("Base");
		Transform receiverTransform = transform.Find("Receiver");
		
		_audio = gameObject.AddComponent<AudioSource>();
		_audio.volume = 1f;
		_audio.minDistance = 10f;
		_audio.maxDistance = 500f;
		
		// Calculate layer Size
		float topY = receiverTransform.collider.bounds.min.y; 
		float bottomY = baseTransform.collider.bounds.max.y;
		
		float distance = topY - bottomY;
		
		// For example, a 2-unit gap with 4 steps gives 0.5 units per step, so step 4 puts the
		// shaft 2 units above its start.
		_stepDistance = distance / numberOfSteps;
		
		TKUtil.Log("Piston Distance: " + distance);
		
		for (int i = 0; i < receivers.Length; i++) {
			// Amounts are keyed by the receiver transform's instance ID, which matches the sender
			// transform that the handler looks up.
			_receiverSteps[receivers[i].transform.GetInstanceID()] = receiverStepAmmount[i];
			receivers[i].OnActivate += HandleOnActivate;
			receivers[i].OnDeactivate += HandleOnDeactivate;
		}
		
		
		// Default to bottom so move up
		float move = _currentStep * _stepDistance;
		// Starting at step 1 means the shaft first rises one step from where it was placed.
		_movePosition = new Vector3(_movePosition.x, _movePosition.y + move, _movePosition.z);
	}
	
	void PlayAudioClip (AudioClip clip, float volumeMultiplier) {
		if (clip != null) {
			_audio.PlayOneShot(clip, volumeMultiplier);	
		}
	}
	
	void HandleOnActivate (Transform sender)
	{
		PlayAudioClip(StepSound, 0.6f);
		
		_currentStep += Mathf.RoundToInt((float)_receiverSteps[sender.GetInstanceID()]); // I do not like doing this but it works
		
		// Only values above numberOfSteps wrap. With 4 steps, step 3 plus 2 gives 5 % 4 = 1, while
		// step 4 stays at the top.
		if (_currentStep > numberOfSteps) {
			_currentStep = _currentStep % numberOfSteps;
		}
		
		// The height is rebuilt from the original position, so moves do not accumulate.
		_movePosition = _originalPosition;
		
		float move = _currentStep * _stepDistance;
		
		TKUtil.Log("moving piston up by " + move + ", Current Step: " + _currentStep);
		
		_movePosition = new Vector3(_movePosition.x, _movePosition.y + move, _movePosition.z);
	}
	
	void HandleOnDeactivate (Transform sender)
	{
	}
	
	// Used for internal piston
	void OnTriggerEnter(Collider other) {
		if (other.transform.name == "Shaft") {
			TKUtil.Log("Piston Activated!");
			OnActivated(transform);
		}
	}
	
	void OnTriggerExit(Collider other) {
		if (other.transform.name == "Shaft") {
			OnDeactivated(transform);	
		}
	}
	
	// Update is called once per frame
	void Update () {
		_shaftTransform.localPosition = 
			Vector3.Lerp(_shaftTransform.localPosition, _movePosition, Time.deltaTime * stepDamping);
	}
	
}
