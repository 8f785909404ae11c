/*
 * Drives a TKTween from the events of a TKReceiver on unlockGearBox. Activation starts the tween
 * with a half-volume piston sound, and deactivation reverses or pauses it, depending on
 * reverseOnDeactivate.
 */
using UnityEngine;

[AddComponentMenu("TK/PistonScript")]
public class TKPistonScript : MonoBehaviour {
	public Transform unlockGearBox;
	public TKTween tween;
	public bool reverseOnDeactivate;
	public AudioClip clipPistonSound;
	public float ActivateDelay=0;
	
	
	private AudioSource _audio;
	
	private TKReceiver _button;
	
	void Start () {
		if (unlockGearBox == null){
			// Without a receiver no handlers are attached, so the piston never moves.
			TKUtil.LogError("No button assigned to Piston.  Piston Will not unlock!");
		}else{
			_button = unlockGearBox.GetComponent<TKReceiver>();
			_button.OnActivate += HandleOnActivate;
			_button.OnDeactivate += HandleOnDeactivate;
		}
		// The added source plays only one-shot clips, and PlayAudioClip skips null ones.
		_audio = gameObject.AddComponent<AudioSource>();
        _audio.volume = 1.0f;
        _audio.minDistance = 10;
        _audio.maxDistance = 500;
		
	}
	
	private void PlayAudioClip(AudioClip clip, float volumeMultiplier)
    {
        if (clip != null)
        {
            _audio.PlayOneShot(clip,volumeMultiplier);
        }
    }
	
	void HandleOnActivate(Transform sender)
	{
        TKUtil.Log("PressurePlateDown Event");
		tween.TweenStart();
		PlayAudioClip(clipPistonSound,0.5f);
		
	}
	
	void HandleOnDeactivate(Transform sender){
        TKUtil.Log("PressurePlateUp Event");
		if (reverseOnDeactivate)
		{
			tween.TweenReverse();
		}
		else
		{
			tween.TweenPause();
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
