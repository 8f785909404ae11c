using UnityEngine;

/// <summary>
/// On-screen left or right button that drives the player while held.
/// </summary>
public class TKMoveButton : MonoBehaviour {

	public MoveDirection buttonDirection;
	
	private TKThirdPersonController _player;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake() {
		_player = FindObjectOfType(typeof(TKThirdPersonController)) as TKThirdPersonController;
		
		// Hidden when the minimal HUD option is on.
		if(GlobalGameState.Instance.Settings != null &&
			GlobalGameState.Instance.Settings["Options"].Obj["MinimalHud"].Boolean) {
			this.gameObject.SetActive(false);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnPress(bool pressed) {
		if(pressed) {
			if(buttonDirection == MoveDirection.Left) {
				// A large horizontal offset stands in for a finger dragged far to one side.
				_player.onFingerMovementPress(new Vector3(-1000f, 0, 0));
			}
			else {
				_player.onFingerMovementPress(new Vector3(1000f, 0, 0));
			}
		}
		else {
			// Any release stops movement, whichever direction was held.
			_player.onFingerMovementRelease();
		}
	}
	
	public enum MoveDirection {
		Left,
		Right
	}
}
