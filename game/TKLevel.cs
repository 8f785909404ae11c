/*
 * Maps the Level enum onto scene names and routes every level change through the TKLoading scene,
 * storing the target name in GlobalGameState. Levels 12 through 36 become PayWall when the game is
 * not the full version.
 */
using UnityEngine;

[System.Serializable]
public class TKLevel{
	public enum Level{
		MainMenu = 0,
		Cinematic1 = 1,
		Atrium = 2,
		Level1 = 3,
		Level2 = 4,
		Level3 = 5,
		Level4 = 6,
		Comic1 = 7,
		Level5 = 8,
		Level6 = 9,
		Level7 = 10,
		Comic2 = 11,
		Level8 = 12,
		Level9 = 13,
		Level10 = 14,
		Level11 = 15,
		Level12 = 16,
		Level13 = 17,
		Cinematic4 = 18,
		Level14 = 19,
		Level15 = 20,
		Level16 = 21,
		Comic3 = 22,
		Level17 = 23,
		Level18 = 24, 
		Comic5 = 25,
		Level19 = 26,
		Level20 = 27,
		Level21 = 28,
		Level22 = 29,
		Comic4 = 30,
		Level23 = 31,
		Level24 = 32,
		Level25 = 33,
		Level26 = 34,
		Level27 = 35,
		Comic6 = 36,
		Overworld = 37,
		Credits = 38,
		PayWall=39,
	}
	
	//one item per level.  Must be in same order as the Level enum.
	private static string[] _levels={
		"menu_main",
		"Cinematic 1",
		"Atrium",
		"Level 1",
		"Level 2",
		"Level 3",
		"Level 4",
		"Cinematic 2",
		"Level 5",
		"Level 6",
		"Level 7",
		"Comic 2",
		"Level 8",
		"Level 9",
		"Level 10",
		"Level 11",
		"Level 12",
		"Level 13",
		"Cinematic 4",
		"Level 14",
		"Level 15",
		"Level 16",
    	"Comic 3",
		"Level 17",
		"Level 18",
		"Comic 5",
		"Level 19",
		"Level 20",
		"Level 21",
		"Level 22",
    	"Comic 4",
		"Level 23",
		"Level 24",
		"Level 25",
		"Level 26",
		"Level 27",
		"Comic 6",
		"Overworld",
		"Credits",
		"PayWall",};
		
	/// <summary>
	/// Index last passed to LoadLevel, from which LoadNextLevel steps.
	/// </summary>
	private static int _currentLevel=1;
	
	
	
	public static void LoadLevel(Level lvl){

	
		if ((int) lvl>11 && (int)lvl<37 && GlobalGameState.Instance.IsFullVersion==false){
			lvl=Level.PayWall;	
		}
			GlobalGameState.Instance.CurrentScene=_levels[(int)lvl];
		
		
				// In low-detail mode, the first cinematic uses a separate scene name.
				if (GlobalGameState.Instance.IsLowLevelOfDetail == true && 
		    _levels[(int)lvl] == "Cinematic 1") {
	
						GlobalGameState.Instance.CurrentScene = "Cinematic 1 low";
				}
			
		
		_currentLevel=(int)lvl;
		Application.LoadLevel("TKLoading");
	}
	
	public static string GetLevelName(Level lvl){
		return _levels[(int)lvl];
	}
	
	public static void LoadNextLevel(){
		
		_currentLevel++;
		if (_currentLevel >= _levels.Length){

			
			// Any index past 36 ends at 38: 40 becomes 37 and then 38, so stepping from Comic6
			// (36) or PayWall (39) lands on Credits.
			_currentLevel=37;
		}
		if (_currentLevel > 36){
			_currentLevel=38;	
			
		}
		
		//if this is one of the paywalled levels, and we're not the full version, load the paywall instead.
		if (_currentLevel > 11 && _currentLevel <=37 && GlobalGameState.Instance.IsFullVersion == false){
			_currentLevel = 39;
		}
		
		
		LoadLevel((Level)_currentLevel);
		
	}
	
	
	public static string GetNextLevelName(Level lvl){
		int i=(int)lvl+1;
		// Wraps past the last entry to 0, so the name after PayWall is the main menu scene.
		if (i >= _levels.Length){
			i=0;
		}
		return _levels[i];
	}
	
}
