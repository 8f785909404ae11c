/*
 * Registers scene builders with Host, boots the game to the main menu, and checks the save file,
 * level routing and the loading scene. Scenes is shared with the store tests. Register must run
 * before any load; Boot calls it and then loads the boot scene. Saved reads the file that booting
 * writes under JCloudDocument.Folder.
 */
using System.Collections.Generic;
using System.IO;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>Scenes as the tests build them: boot (TKStartup), TKLoading (TKLoadLevel), labelled empty scenes.</summary>
static class Scenes
{
	/// <summary>
	/// Set by the TKLoading builder each time that scene loads, so it refers to the newest loader.
	/// </summary>
	public static TKLoadLevel Loader;

	public static void Register(params string[] names)
	{
		Host.RegisterScene("boot", () => new GameObject("Startup").AddComponent<TKStartup>());
		Host.RegisterScene("TKLoading", () =>
		{
			Loader = new GameObject("Loader").AddComponent<TKLoadLevel>();
			Loader.ProgressBar = new GameObject("Bar").AddComponent<UISlider>();
			// Starts at 0 so the first sampled bar value in the load test is 0.
			Loader.ProgressBar.sliderValue = 0f;
			Loader.BGSprite = new GameObject("BG").AddComponent<UISprite>();
			Loader.LblTips = new GameObject("Tips").AddComponent<UILabel>();
		});
		// Each listed scene gets a TKLevelLabel on a UILabel, which the load test reads to confirm
		// which scene arrived.
		foreach (string name in names) Host.RegisterScene(name, () => new GameObject("Label").AddComponent<UILabel>().gameObject.AddComponent<TKLevelLabel>());
	}

	/// <summary>Runs frames until the named scene is loaded.</summary>
	public static void Reach(string scene) { Host.RunUntil(() => Application.loadedLevelName == scene, 10f); }

	/// <summary>Starts the game from the boot scene and runs it to the main menu.</summary>
	public static void Boot()
	{
		Register("menu_main");
		Host.LoadScene("boot");
		// The assertion that follows catches a boot that never reaches the menu within the wait.
		Reach("menu_main");
		Assert.Equal("menu_main", Application.loadedLevelName);
	}

	public static string SavePath { get { return Path.Combine(JCloudDocument.Folder, "defaults.json"); } }
	public static JSONObject Saved() { return JSONObject.Parse(File.ReadAllText(SavePath)); }
}

/// <summary>Start of the game and level loading.</summary>
public class StartupTests : World
{
	static GlobalGameState Game { get { return GlobalGameState.Instance; } }

	[Theory]
	[InlineData(37, "Level 3")]
	[InlineData(30, "Cinematic 1")]
	public void FirstRunSavesTheDefaultsAndTheNextRunReadsTheSaveUnlessItHasThirtyLevelsOrFewer(int kept, string current)
	{
		// Counted first because the event list can already hold sessions from earlier tests;
		// exactly one more is expected.
		int sessions = FlurryAgent.Instance.Events.FindAll(e => e == "Session Started").Count;
		Scenes.Boot();
		Assert.Equal(sessions + 1, FlurryAgent.Instance.Events.FindAll(e => e == "Session Started").Count);
		JSONObject saved = Scenes.Saved();
		JSONArray levels = saved["Game"].Obj.GetArray("Levels");
		Assert.Equal(37, levels.Length);
		Assert.Equal("Comic 6", levels[36].Obj["Name"].Str);
		Assert.Equal("Cinematic 1", saved["Game"].Obj["CurrentLevel"].Str);
		Assert.False(saved["isDefaults"].Boolean);
		Assert.False(saved["act2"].Boolean);
		Assert.True(saved["Options"].Obj["Vibration"].Boolean);
		Assert.False(Game.IsFullVersion);

		while (levels.Length > kept) levels.Remove(levels.Length - 1);
		saved["Game"].Obj["CurrentLevel"].Str = "Level 3";
		File.WriteAllText(Scenes.SavePath, saved.ToString());
		// Clears the running game so the second Boot starts over and reads the edited file.
		Host.Reset();
		Scenes.Boot();
		// A save with all 37 levels keeps its CurrentLevel of Level 3. One cut to 30 falls back to
		// Cinematic 1, and the file check below shows that fallback is written back.
		Assert.Equal(current, Game.Settings["Game"].Obj["CurrentLevel"].Str);
		Assert.Equal(current, Scenes.Saved()["Game"].Obj["CurrentLevel"].Str);
	}

	[Fact]
	public void LoadLevelGoesThroughTheLoadingSceneToTheLevel()
	{
		Scenes.Register("Level 1");
		TKLevel.LoadLevel(TKLevel.Level.Level1);
		Assert.Equal("Level 1", Game.CurrentScene);
		Host.Frames(2);
		Assert.Equal("TKLoading", Application.loadedLevelName);
		Assert.StartsWith("Tip: ", Scenes.Loader.LblTips.text);
		var bar = new List<float>();
		// Samples the bar once per frame until it is full; rounded to tenths, the values must
		// climb 0, 0.3, 0.6, 1 with no other steps.
		Host.RunUntil(() => { bar.Add(Scenes.Loader.ProgressBar.sliderValue); return bar[bar.Count - 1] == 1f; });
		Assert.Equal(new[] { 0f, 0.3f, 0.6f, 1f }, bar.ConvertAll(v => Mathf.Round(v * 10f) / 10f).ToArray());
		Assert.InRange(Scenes.Loader.BGSprite.transform.eulerAngles.z, 350f, 359f);
		float full = Time.time;
		Host.RunUntil(() => Application.loadedLevelName != "TKLoading");
		// The loading scene must stay for about one second after the bar fills.
		Assert.InRange(Time.time - full, 0.95f, 1.1f);
		Assert.Equal("Level 1", Application.loadedLevelName);
		Assert.Equal("Level 1", Object.FindObjectOfType<TKLevelLabel>().GetComponent<UILabel>().text);
	}

	[Theory]
	[InlineData(TKLevel.Level.Comic2, "Comic 2")]
	[InlineData(TKLevel.Level.Level8, "PayWall")]
	[InlineData(TKLevel.Level.Comic6, "PayWall")]
	[InlineData(TKLevel.Level.Overworld, "Overworld")]
	[InlineData(TKLevel.Level.Cinematic1, "Cinematic 1 low")]
	public void LoadLevelSendsPaidLevelsToThePayWallAndPicksTheLowDetailCinematic(TKLevel.Level level, string scene)
	{
		TKLevel.LoadLevel(level);
		Assert.Equal(scene, Game.CurrentScene);
	}

	[Theory]
	[InlineData(TKLevel.Level.Comic6, true, "Credits")]
	[InlineData(TKLevel.Level.Comic2, true, "Level 8")]
	[InlineData(TKLevel.Level.Comic2, false, "PayWall")]
	public void LoadNextLevelRunsOnToCreditsAfterTheLastComic(TKLevel.Level from, bool owned, string next)
	{
		Scenes.Boot();
		if (owned) Unibiller.OwnForTest("com.belvilor.tk.episode2");
		// Restoring reads ownership back, so IsFullVersion follows whether the test owns the item.
		Game.RestorePurchases();
		Assert.Equal(owned, Game.IsFullVersion);
		TKLevel.LoadLevel(from);
		TKLevel.LoadNextLevel();
		Assert.Equal(next, Game.CurrentScene);
	}
}
