/*
 * Breaks a wall apart by giving every child piece a rigidbody and a random impulse, then
 * destroying each piece after three seconds.
 */
using UnityEngine;

public class TKBreakableWall : MonoBehaviour {

	private AudioSource _audio;

	// Use this for initialization
	void Start () {
		_audio = GetComponent<AudioSource>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void BreakWall() {
		_audio.Play();
		
		for (int i = 0; i < transform.childCount; i++) {
			GameObject piece = transform.GetChild(i).gameObject;
			piece.AddComponent<Rigidbody>();
			
			// The Z impulse ranges from -15 to -5, so every piece is thrown toward negative Z.
			piece.rigidbody.AddForce(new Vector3(Random.Range(-5f, 5f), Random.Range(-5f, 5f), Random.Range(-15f, -5f)), ForceMode.Impulse);
			
			Destroy(piece, 3f);
		}
	}
}
