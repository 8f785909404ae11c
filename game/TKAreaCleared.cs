/*
 * Drives the level-cleared pop-up: Awake finds the four star objects and three labels by name in
 * the scene, hides the stars and clones the particle prefab; ShowClearedScreen then fills the
 * labels, enables a SpringPosition to slide the panel in, and starts a coroutine that reveals the
 * earned stars one by one with a particle burst.
 */
using UnityEngine;
using System.Collections;

public class TKAreaCleared : MonoBehaviour
{
	public ParticleSystem starParticles;

	GameObject[] _stars = new GameObject[4];

	UILabel _lblTime;
	UILabel _lblEnergyUsed;
	UILabel _lblScore;

	float _score; 
	float _numStars;

	ParticleSystem _particles;
	

	// Use this for initialization
	void Start ()
	{
	
	}

	void Awake()
	{
		_stars[0] = GameObject.Find("star1");
		_stars[1] = GameObject.Find("star2");
		_stars[2] = GameObject.Find("star3");
		_stars[3] = GameObject.Find("star4");

		_lblTime = GameObject.Find ("lblTime").GetComponent<UILabel>();
		_lblEnergyUsed = GameObject.Find ("lblEnergy").GetComponent<UILabel>();
		_lblScore = GameObject.Find ("lblScore").GetComponent<UILabel>();

		for(int i = 0; i < _stars.Length; i++) {
			if(_stars[i] != null) {
				_stars[i].SetActive(false);
			}
		}

		if (starParticles != null) _particles = Instantiate(starParticles) as ParticleSystem;
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void ShowClearedScreen(float time, float energy, int numStars, float score)
	{
		// format text and display small pop-up
		_lblTime.text = formatTime (time);
		_lblEnergyUsed.text = string.Format ("{0} Ku", Mathf.Round(energy));
		_lblScore.text = string.Format ("{0}", Mathf.Round (score));
		GetComponent<SpringPosition>().enabled = true;

		_numStars = numStars;
		StartCoroutine(displayStars());
	}

	string formatTime(float time)
	{
		// Splits seconds into hours, minutes and rounded seconds with no zero padding; for example
		// 3725.4 becomes 1:2:5.
		float hours = Mathf.Floor(time / (60 * 60));
		time -= hours * 3600;
		float minutes = Mathf.Floor(time / 60);
		time -= minutes * 60;
		float seconds = Mathf.Round(time);
		return string.Format("{0}:{1}:{2}", hours, minutes, seconds); 
	}

	IEnumerator displayStars()
	{
		float timeToWait = 0;
		// Each wait is 0.8 s longer than the last, so with four stars they appear at 0, 0.8, 2.4
		// and 4.8 s.
		for(int i = 0; i < _numStars; i++) {
			yield return new WaitForSeconds(timeToWait);

			if(_particles.isPlaying) _particles.Stop();
			_particles.transform.position = new Vector3(_stars[i].transform.position.x, _stars[i].transform.position.y, -1);
			_particles.Play();
			_stars[i].SetActive(true);

			timeToWait += 0.8f;
		}



	}
}
