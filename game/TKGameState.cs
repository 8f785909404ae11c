using UnityEngine;
using Boomlagoon.JSON;

/// <summary>
/// On the object "GameState", beside TKEnergyManager. OnWin scores the run once per level, shows
/// the cleared screen, records the level in the settings and saves them; OnLoose shows the game
/// over popup. OnContinue and OnRetry are the TKButtonRouter handlers of those two screens.
/// </summary>
public class TKGameState : MonoBehaviour {

	// Score rule: MaxScore less TimePenalty per second and EnergyPenalty per KU used, never below
	// zero. One star, plus one for each of StarScores reached.
	public const float MaxScore = 10000f;
	public const float TimePenalty = 20f;
	public const float EnergyPenalty = 10f;
	public static readonly float[] StarScores = { 4000f, 6500f, 8500f };

	private TKEnergyManager _energyManager;
	private float _startTime;
	private bool _hasWon;

	void Awake () {
		_energyManager = GetComponent<TKEnergyManager>();
		_startTime = Time.time;
	}

	public static float CalculateScore(float time, float energy) {
		return Mathf.Max(0f, MaxScore - TimePenalty * time - EnergyPenalty * energy);
	}

	public static int CalculateStars(float score) {
		int stars = 1;
		for (int i = 0; i < StarScores.Length; i++) {
			if (score >= StarScores[i]) {
				stars++;
			}
		}
		return stars;
	}

	public void OnWin () {
		if (_hasWon) {
			return;
		}
		_hasWon = true;

		float time = Time.time - _startTime;
		float energy = _energyManager != null ? _energyManager.GetTotalEnergy() : 0f;
		float score = CalculateScore(time, energy);
		int stars = CalculateStars(score);
		TKUtil.Log(string.Format("Level won in {0} s with {1} KU: score {2}, {3} stars", time, energy, score, stars));

		TKAreaCleared cleared = FindObjectOfType(typeof(TKAreaCleared)) as TKAreaCleared;
		if (cleared != null) {
			cleared.ShowClearedScreen(time, energy, stars, score);
		}

		GlobalGameState state = GlobalGameState.Instance;
		int index = state.GetLevelIndex(Application.loadedLevelName);
		if (index < 0) {
			TKUtil.LogError("No settings entry for level " + Application.loadedLevelName);
			return;
		}

		JSONObject level = state.Settings["Game"].Obj.GetArray("Levels")[index].Obj;
		level["Completed"] = new JSONValue(true);
		if (level["Score"] == null || score > level["Score"].Number) {
			level["Score"] = new JSONValue(score);
			level["Stars"] = new JSONValue(stars);
			level["KU"] = new JSONValue(energy);
		}

		state.RecaculateTotals();
		state.StartCoroutine(state.SaveSettings());
	}

	public void OnLoose () {
		TKGameOverPopup popup = FindObjectOfType(typeof(TKGameOverPopup)) as TKGameOverPopup;
		if (popup != null) {
			popup.ShowGameOverPopup();
		}
	}

	public void OnContinue () {
		TKLevel.LoadNextLevel();
	}

	public void OnRetry () {
		foreach (TKLevel.Level lvl in System.Enum.GetValues(typeof(TKLevel.Level))) {
			if (TKLevel.GetLevelName(lvl) == Application.loadedLevelName) {
				TKLevel.LoadLevel(lvl);
				return;
			}
		}
	}
}
