/*
 * Plays a timed slideshow. Each slide fades in over one second with the audio clip of the same
 * index, then after slideTime seconds it fades out and the next one starts.
 */
using UnityEngine;

public class TKHelpMenu : MonoBehaviour {
	public GameObject[] textures;
	public AudioClip[] clips;
	public float slideTime;
	
	private float lastTransitionTime;
	private int currSlide;
	private AudioSource _audio;
	// Use this for initialization
	void Start () {
		lastTransitionTime = Time.time;
		_audio = GetComponent<AudioSource>();
		TweenAlpha.Begin(textures[currSlide],1.0f,1.0f);
		_audio.clip = clips[currSlide];
		_audio.Play();
	}
	
	// Update is called once per frame
	void Update () {
		if(Time.time >= slideTime + lastTransitionTime)
		{
			lastTransitionTime = Time.time;
			TweenAlpha.Begin(textures[currSlide],1.0f,0.0f);
			currSlide++;
			if(currSlide >= textures.Length)
			{
       			// After the last slide, the scene named in GlobalGameState.CurrentScene is loaded.
       			Application.LoadLevel(GlobalGameState.Instance.CurrentScene);

			}
			else
			{
				TweenAlpha.Begin(textures[currSlide],1.0f,1.0f);
				_audio.clip = clips[currSlide];
				_audio.Play();
			}
		}
	}
}
