/*
 * Runs a loading screen. It loads GlobalGameState's current scene asynchronously with activation
 * held back, shows a random tip and a spinning background, and lets the scene activate one second
 * after loading reaches its held point.
 */
using UnityEngine;

public class TKLoadLevel : MonoBehaviour {

	public UISlider ProgressBar;
	public UISprite BGSprite;
	public UILabel LblTips;
	
	private AsyncOperation _loader;
	private string[] _tips = new string[] {
		"Don't like the gamepad controls?  You can turn on touch based movement in the options menu!",
		"You can skip a cinematic by tapping on the screen",
		"This game is meant to be played with the volume on!",
		"Do not attempt telekinesis at home, unless under adult supervision.",
		"Remember, tapping an object will release it from your telekinetic grasp.",
		"Kyle cannot move an object he is standing on.",
		"Scores are determined by the level completion time and the amount of Energy used.",
		"We are an indie game studio, show your support by purchasing all levels!",
		"Are you enjoying Telekinesis Kyle?  You should give us a review!",
		"Kyle can only jump at about eye level.",
		"If you're stuck, use two fingers to look around and explore the level.",
		"With 2 boxes, you can go just about anywhere!",
		"Items with a purple outline cannot be moved with telekinesis",
		"Remember, there is only so much weight Kyle can lift.  If he lifts too much, he will drop everything!",
		"If Kyle is having trouble jumping, try moving him back a bit and try the jump again!"
	};
	
	// Use this for initialization
	void Start () {
		_loader = Application.LoadLevelAsync(GlobalGameState.Instance.CurrentScene);
		// With activation held back, Unity stops progress at 0.9 until allowSceneActivation
		// becomes true.
		_loader.allowSceneActivation = false;
		
		// The integer Random.Range excludes its upper bound, so any of the 15 tips can be picked.
		string tip = _tips[Random.Range(0, _tips.Length)];
		
		if(GlobalGameState.Instance.CurrentScene == "Cinematic 2") {
			// Before "Cinematic 2" the tip is always the one about skipping cinematics.
			tip = _tips[1];
		}
		
		LblTips.text = "Tip: " + tip;
	}
	
	void Awake() {
	}
	
	// Update is called once per frame
	void Update () {
		ProgressBar.sliderValue = _loader.progress;
		// The 0.9 check is what fires here, since isDone stays false while activation is held.
		if(_loader.isDone || _loader.progress >= 0.90f) {
			ProgressBar.sliderValue = 1.0f;
			Invoke("LoadLevel", 1f);
		}
		
		BGSprite.transform.Rotate(new Vector3(0, 0, 1), -30 * Time.deltaTime);
	}
	
	private void LoadLevel() {
		// Letting activation proceed switches to the loaded scene.
		_loader.allowSceneActivation = true;
	}
}
