// Stand-in for the Game Center service: records the achievement progress and scores it is given;
// the two views only log.
using System.Collections.Generic;
using UnityEngine;

public class GameCenterSingleton
{
	static GameCenterSingleton _instance;
	public static GameCenterSingleton Instance { get { return _instance ?? (_instance = new GameCenterSingleton()); } }

	/// <summary>Latest progress (percent) reported per achievement id.</summary>
	public readonly Dictionary<string, float> Achievements = new Dictionary<string, float>();
	/// <summary>Latest score reported per leaderboard id.</summary>
	public readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

	public void ReportAchievementProgress(string achievementId, float progress) { Achievements[achievementId] = progress; }
	public void ReportScore(long score, string leaderboardId) { Scores[leaderboardId] = score; }
	public void ShowAchievementUI() { Debug.Log("Game Center: achievements view"); }
	public void ShowLeaderboardUI() { Debug.Log("Game Center: leaderboard view"); }
}
