using UnityEngine;

// Simple script that calls the OnVictory function on the player.
// Attach to the victory cube.
[AddComponentMenu("TK/Victory Trigger")]
public class TKVictoryTrigger : MonoBehaviour
{
	Transform _player;
	
	// to show the victory screen
	Transform _gameState;
	
	void Start()
	{
	
	}
		
	void Awake()
	{
		// Awake throws if no "Kyle" or "GameState" object exists in the scene.
		_player = GameObject.Find("Kyle").transform;
		
		_gameState = GameObject.Find("GameState").transform;
	}
	
	void OnTriggerEnter(Collider other)
	{
		// only applies to a certain character, now, just 'Player'
		if(other.tag == "Player") {
	
			// Kyle may change his animation or remove control
			if (_player != null) 
			{
				_player.SendMessage("OnVictory", SendMessageOptions.DontRequireReceiver);
			}
			
			if (_gameState != null)
			{
				_gameState.SendMessage("OnWin", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
