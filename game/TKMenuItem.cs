/*
 * Menu button that, on release, opens the achievements or leaderboards UI or loads its chosen
 * level.
 */
using UnityEngine;


[AddComponentMenu("TK/Menu Item")]
public class TKMenuItem : MonoBehaviour{
	
	public enum Trigger{
		OnClick,OnMouseOver,OnMouseOut,OnPress,OnRelease,OnDoubleClick,
	}
	
	public bool showAchievements;
	public bool showLeaderboards;
	public TKLevel.Level level;
	public bool showIntro=true;
	
	void Start () {
		
	}
	
	void OnEnable () {
		
	}
	
	void OnPress (bool isPressed){
		// Acts on release only; a press with isPressed true is ignored.
		if (isPressed == false){
			
			if (showAchievements){
				GameCenterSingleton.Instance.ShowAchievementUI();
			} else if (showLeaderboards){
				GameCenterSingleton.Instance.ShowLeaderboardUI();
			} else {
				//Check Game state and file to see if we should juse load a different cinematic
				if (GlobalGameState.Instance.Settings != null &&
				GlobalGameState.Instance.Settings["Game"].Obj["CurrentLevel"].Str == "Cinematic 1" && level != TKLevel.Level.Credits)
				{
					// Saved settings whose CurrentLevel is Cinematic 1 send every button except
					// Credits to the first cinematic.
					GlobalGameState.Instance.CurrentScene = "Cinematic 1";
					TKLevel.LoadLevel(TKLevel.Level.Cinematic1);
				}else{
					// TKLevel.LoadLevel then sets CurrentScene itself, so its paywall and
					// low-detail choices replace this value.
					GlobalGameState.Instance.CurrentScene = TKLevel.GetLevelName(level);
					TKLevel.LoadLevel(level);
				}
			}
			
		}
	}
	
	void OnClick () {

	}
	
	void OnDoubleClick () {

	}
	
}
