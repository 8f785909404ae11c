using UnityEngine;
using System.Collections;

/// <summary>
/// The boot scene's start: analytics session, store, saved settings, then the main menu.
/// </summary>
public class TKStartup : MonoBehaviour {

	IEnumerator Start () {
		GlobalGameState.Instance.StartFlurrySession();
		GlobalGameState.Instance.InitializeStore();
		StartCoroutine(GlobalGameState.Instance.loadSettings());
		while(!GlobalGameState.Instance.SettingsLoaded){
			yield return null;
		}
		TKLevel.LoadLevel(TKLevel.Level.MainMenu);
	}
}
