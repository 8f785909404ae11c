/*
 * Acts as a TKReceiver that activates when a listed gear enters its trigger. The gear is snapped
 * to gearLockTarget, locked through its TeleKinesis component and spun in Update. It deactivates
 * when that gear leaves or drifts off the lock point.
 */
using UnityEngine;
using System.Collections.Generic;

public class TKGearBox : TKReceiver {
	public List<Transform> gearObjects;
	public Transform gearLockTarget;
	public AudioClip clipGearAttach;
	public AudioClip clipGearDetach;
	
	private bool isActivated;
	private Transform selectedGear;
	private AudioSource _audio;
	// Use this for initialization
	void Start () {
		_audio = gameObject.AddComponent<AudioSource>();
        _audio.volume = 1.0f;
        _audio.minDistance = 100;
        _audio.maxDistance = 500;
	}
	
	// Update is called once per frame
	void Update () {
		if(isActivated)
		{
			if(selectedGear != null)
			{
				// Turns 45 degrees per second about the gear's local Y axis.
				selectedGear.Rotate(new Vector3(0,45 * Time.deltaTime,0));
			}
		}
	}
	
	private void PlayAudioClip(AudioClip clip, float volumeMultiplier)
    {
        if (clip != null)
        {
            _audio.PlayOneShot(clip,volumeMultiplier);
        }
    }
	
	void OnTriggerEnter(Collider other)
	{
		// Only one gear at a time; gears entering while one is held are ignored.
		if(gearObjects.Contains(other.transform) && !isActivated)
		{
			isActivated = true;
			selectedGear = other.transform;	
			audio.Play();
			selectedGear.rigidbody.position = gearLockTarget.position;
			selectedGear.GetComponent<TeleKinesis>().positionLocked();
			PlayAudioClip(clipGearAttach,1.0f); 
			base.OnActivated(transform);
		}
	}
	
	void OnTriggerStay(Collider other)
	{
		// Detaches once TKUtil.VectorsEqual no longer matches the lock target within 0.001.
		// Clearing selectedGear here also stops OnTriggerExit from deactivating a second time.
		if (other.transform == selectedGear && isActivated && 
		    !TKUtil.VectorsEqual(selectedGear.rigidbody.position, gearLockTarget.position,0.001f)){
			selectedGear = null;
			isActivated = false;
			PlayAudioClip(clipGearDetach,1.0f); 
			base.OnDeactivated(transform);
		}				
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.transform == selectedGear)
		{
			PlayAudioClip(clipGearDetach,1.0f); 
			selectedGear = null;
			isActivated = false;
			base.OnDeactivated(transform);
		}
	}
}
