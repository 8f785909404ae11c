/*
 * Plays the Clips array in sequence when a game event completes. The completion handler restarts
 * at the first clip and schedules PlayNextClip after that clip's length. Each call to PlayNextClip
 * advances one clip and schedules the next, until the array is exhausted.
 */
using UnityEngine;

public class TKAudioEventResponder : TKEventResponder
{
	public AudioClip[] Clips;
	public AudioSource AudioSourceObject;
	private int _currentClip;
	

	void 	Start ()
	{
		InitGameEvent();
		_currentClip = 0;
	}
	
	protected override void HandleGameEventOnComplete (TKGameEvent ge)
	{
		if (this.Clips.Length <= 0) 
		{
			return;
		}
		
		this._currentClip = 0;
		//If Audio source already playing, stop it.
		if(this.AudioSourceObject.isPlaying)
		{
			this.AudioSourceObject.Stop();
		}
		
		this.AudioSourceObject.clip = this.Clips[this._currentClip];
		this.AudioSourceObject.Play();
		
		Invoke("PlayNextClip", this.Clips[this._currentClip].length);
	}
	
	protected override void HandleGameEventOnFail (TKGameEvent ge)
	{

	}
	

	private void PlayNextClip()
	{

		this._currentClip++;
		if(this._currentClip >= this.Clips.Length)
		{
			return;
		}
		
		// If the previous clip is still sounding, it is cut off. If any other clip is playing,
		// something else has taken the source, so the chain stops here.
		if(this.AudioSourceObject.isPlaying)
		{
			if(this.AudioSourceObject.clip == this.Clips[this._currentClip-1])
			{
				this.AudioSourceObject.Stop();
			}
			else
			{
				return;
			}
		}
		
		this.AudioSourceObject.clip = this.Clips[this._currentClip];
		this.AudioSourceObject.Play();

		Invoke("PlayNextClip", this.Clips[this._currentClip].length);

	}
	

	private void Update ()
	{
	}
}
