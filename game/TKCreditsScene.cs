using UnityEngine;

public class TKCreditsScene : MonoBehaviour {

	public Transform CreditsPanel;
	public float MoveSpeed = 2.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Moves in world space every frame; with MoveSpeed 2 the panel rises 2 units per second
		// whatever its parent's scale.
		CreditsPanel.position = new Vector3(CreditsPanel.position.x, CreditsPanel.position.y + MoveSpeed * Time.deltaTime, CreditsPanel.position.z);
		
		if((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) || (Input.GetMouseButtonUp(0))) {
			// Skip Credits
			TKLevel.LoadLevel(TKLevel.Level.MainMenu);
		}
		
		// Tested in local space, unlike the move above, so the end point is set by the panel
		// layout.
		if(CreditsPanel.localPosition.y >= 9150) {
			// End of Credits
			TKLevel.LoadLevel(TKLevel.Level.MainMenu);
		}
	}
}
