/*
 * A two-state lever that the player flips with OnTap. Each flip plays a sound, makes the player
 * run PullLever, sets the target angle and raises the inherited activated or deactivated event.
 * Update then eases the lever toward that angle. Unmoveable levers use their own materials and
 * flip only while a Player-tagged collider is inside, as tracked by TriggerEnter and TriggerExit.
 */
using UnityEngine;

[AddComponentMenu("TK/Lever")]
public class TKLever : TKReceiver {
	
	public Vector3 LeverOnRotation = new Vector3(0, 0, 225);
	public Vector3 LeverOffRotation = new Vector3(0, 0, 180);
	public float animDamping = 2.0f;
	
	public bool IsUnmoveable;
	public bool StartOn;
	
	public Material LeverMaterial;
	public Material LeverUnmoveableMaterial;
	public Material BaseMaterial;
	public Material BaseUnmoveableMaterial;
	
	public AudioClip clipActivate;
	
	private Transform _lever;
	
	private bool _isKyleNearLever;
	private bool _isActivated;
	
	private Vector3 _leverRotation;

	private TKThirdPersonController _player;
	
	private AudioSource _audio;
	
	public bool IsKyleNearLever {
		get {
			return _isKyleNearLever;
		}
		
		set {
			_isKyleNearLever = value;	
		}
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	void Awake() {
		_isActivated = StartOn;
		_lever = transform.Find("lever");
		
		if (IsUnmoveable) {
			transform.Find("base").renderer.material = BaseUnmoveableMaterial;
			_lever.renderer.material = LeverUnmoveableMaterial;
			
		} else {
			transform.Find("base").renderer.material = BaseMaterial;
			_lever.renderer.material = LeverMaterial;
			
		}
		
		if (_isActivated) {
			_leverRotation = LeverOnRotation;
		} else {
			_leverRotation = LeverOffRotation;
		}
		
		// The lever is snapped rather than eased here, so it starts at its StartOn angle.
		_lever.localRotation = Quaternion.Euler(_leverRotation);
		
		_player = GameObject.Find("Kyle").GetComponent<TKThirdPersonController>();
		
		_audio = gameObject.AddComponent<AudioSource>();
		_audio.volume = 1f;
		_audio.minDistance = 100f;
		_audio.maxDistance = 500f;
	}
	
	void PlayAudioClip (AudioClip clip, float volumeMultiplier) {
		if (clip != null) {
			_audio.PlayOneShot(clip, volumeMultiplier);	
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		// Each frame the lever covers deltaTime * animDamping of the remaining turn. At 60 fps
		// with 2.0 that is about 3.3%, so it slows as it nears the target.
		_lever.localRotation = Quaternion.Lerp(_lever.localRotation, Quaternion.Euler(_leverRotation), Time.deltaTime * animDamping);
		
	}
	void OnTap() {
		if (!IsUnmoveable || _isKyleNearLever) {
			_isActivated = !_isActivated;
			
			PlayAudioClip(clipActivate, 1f);
			
			if (_isActivated) {
				_leverRotation = LeverOnRotation;			
				_player.PullLever();
				OnActivated(transform);
			} else {
				_player.PullLever();
				_leverRotation = LeverOffRotation;
				OnDeactivated(transform);
			} 
		}
	}

	public void TriggerEnter(Collider other) {
		if (other.tag == "Player") {
			_isKyleNearLever = true;
		}
	}	
	
	public void TriggerExit(Collider other) {
		if (other.tag == "Player") {
			_isKyleNearLever = false;
		}
	}
		
	/// <summary>
	/// Forces the off state and raises the deactivated event even if the lever is already off, with
	/// no sound and no PullLever.
	/// </summary>
	public void ResetLever() {
		_isActivated = false;			
		_leverRotation = LeverOffRotation;
		
		OnDeactivated(transform);
	}
}
