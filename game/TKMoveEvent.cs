using UnityEngine;

public class TKMoveEvent : TKGameEvent {
	public TeleKinesis TKObject;

	// Use this for initialization
	void Start () {
		InitGameEvent();
	}
	
	// Update is called once per frame
	void Update () {
		// When dependencies are not met the move is forgotten, so it must happen again later to
		// count.
		if (TKObject.HasMoved() && _isCompleted==false){
			if (DependenciesMet()){
				OnCompleted(this);
			}else{
				TKObject.ResetHasMoved();
			}
		}
	}
}
