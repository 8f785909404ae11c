/*
 * Acts on release. A back button saves settings through a coroutine and returns the menu camera to
 * the main view, while any other button moves the camera to the options view.
 */
using UnityEngine;

[AddComponentMenu("TK/Menu Item")]
public class TKOptionButton : MonoBehaviour {

	public bool isBackButton;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnEnable() {
		
	}
	
	void OnPress( bool isPressed ) {
		if(!isPressed) {
		
			TKMenuCamera cam = GameObject.Find("Main Camera").GetComponent<TKMenuCamera>();
			if(isBackButton) {
				StartCoroutine(GlobalGameState.Instance.SaveSettings());
				cam.ShowMainMenu();
			}
			else {
				cam.ShowOptions();
			}
		}
	}
	
	void OnClick() {
		
	}
	
	void OnDoubleClick() {
		
	}

	public enum Trigger {
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}
}
