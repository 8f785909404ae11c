/*
 * Builds the level map from the Game.Levels settings array. A level's node and lead-in path are
 * shown when it is completed, is one of the first two, or follows a completed level. Its stars are
 * then trimmed to its score.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class TKOverworld : MonoBehaviour {

	private JSONObject _game;
	private GameObject _root;
	
	// Use this for initialization
	void Start () {
	}
	
	// Awake is called when the script instance is being loaded.
	void Awake() {
		_game = GlobalGameState.Instance.Settings["Game"].Obj;
		
		_root = GameObject.Find("UI Root (3D)");
		if(_root.transform == null) {
			TKUtil.Log("Couldn't Find Root!");
			return;
		}
		
		int i = 0;
		JSONArray levels = _game.GetArray("Levels");
		for(i = 0; i < levels.Length; i++) {
			// Short-circuiting means levels[i-1] is read only when i is 2 or more. For example,
			// level 3 appears if level 3 or level 2 is completed.
			if(levels[i].Obj["Completed"].Boolean || i <= 1 || levels[i-1].Obj["Completed"].Boolean) {
				TKUtil.Log("Setting Node " + levels[i].Obj["Name"].Str);
				Transform node = _root.transform.Find("Panel/" + levels[i].Obj["Name"].Str);
				if(node == null) {
					TKUtil.Log("Couldn't Find " + levels[i].Obj["Name"].Str);
					continue;	
				}
				else {
					if(i > 0) {
						Transform path = _root.transform.Find("Panel/" + levels[i].Obj["Name"].Str + " Path");
						if(path != null) {
							path.gameObject.SetActive(true);
						}
					}
					node.gameObject.SetActive(true);
					node.Find("main circle").gameObject.SetActive(true);
					
					// Levels of type "Cine" keep their star objects untouched, and nodes without
					// Star1 skip star handling.
					if(levels[i].Obj["Type"].Str != "Cine") {
						if(node.Find("Star1") == null)
							continue;
						
						// Each star above the stored count is hidden, e.g. a count of 2 hides
						// Star3 and Star4.
						if(levels[i].Obj["Stars"].Number < 1) {
							node.Find("Star1").gameObject.SetActive(false);
						}
						if(levels[i].Obj["Stars"].Number < 2) {
							node.Find("Star2").gameObject.SetActive(false);
						}
						if(levels[i].Obj["Stars"].Number < 3) {
							node.Find("Star3").gameObject.SetActive(false);
						}
						if(levels[i].Obj["Stars"].Number < 4) {
							node.Find("Star4").gameObject.SetActive(false);
						}
					}
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
