using UnityEngine;

/// <summary>
/// Attach this to any  GameObject for an instant death.
/// </summary>
public class TKDeathTrigger : MonoBehaviour {
	
	private TKGameState _gameState;
	private TKThirdPersonController _player;

	// Use this for initialization
	void Start () {
	}
	
	void Awake () 
	{
		_gameState = GameObject.Find("GameState").GetComponent<TKGameState>();
		// Both objects must exist by name in the scene, or Awake throws.
		_player = GameObject.Find("Kyle").GetComponent<TKThirdPersonController>();
	}
	
	void Update () {
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only "Player"-tagged colliders kill, and the death goes to the cached player.
		if(other.tag == "Player")
		{
			_player.OnDeath();
		}
	}
}
