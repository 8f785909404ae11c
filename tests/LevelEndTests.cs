/*
 * These tests cover winning, scoring, saving and dying in a "Level 1" scene. LoadSettings writes a
 * 31-level save into GlobalGameState. Level registers and loads a scene with Kyle, the HUD labels,
 * the energy meter, the cleared screen and the game over popup, and runs extra inside that build
 * to add triggers. Helpers walk Kyle, report lifts to the energy manager, and read labels, visible
 * stars and the saved entry. WaitForWin ties the displayed score to the time since load and the KU
 * shown.
 */
using System.IO;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>Level end (EndTrigger, TKVictoryTrigger), scoring and saving, death.</summary>
public class LevelEndTests : World
{
	/// <summary>Settings of 31 levels (30 or fewer load defaults.json): the first `stars` have one star; each has `ku` KU, and 1000 score if stars > 0.</summary>
	internal static void LoadSettings(int stars = 0, int ku = 0)
	{
		// Every level gets Score 1000 whenever stars > 0, but only the first `stars` levels get a
		// star. For example, LoadSettings(15, 10) gives totals of 31000 score, 15 stars and 310
		// KU.
		string levels = string.Join(",", Enumerable.Range(1, 31).Select(i => "{\"Name\":\"Level " + i + "\",\"Type\":\"Level\",\"Completed\":false,\"Score\":"
			+ (stars > 0 ? 1000 : 0) + ",\"Stars\":" + (i <= stars ? 1 : 0) + ",\"KU\":" + ku + "}"));
		GlobalGameState.Instance.loadJSONSettings("{\"Game\":{\"Levels\":[" + levels + "],\"TotalScore\":0,\"TotalStars\":0,\"TotalKU\":0},"
			+ "\"Options\":{\"SFX\":true,\"MinimalHud\":false,\"Vibration\":true},\"isDefaults\":false,\"act2\":false}");
	}

	/// <summary>
	/// Refilled each time the scene is built, so Stars always reads the four star objects of the
	/// latest load.
	/// </summary>
	internal static GameObject[] stars;

	/// <summary>Scene "Level 1": Kyle on a floor, GameState with its energy meter, the cleared screen and the game over popup.</summary>
	internal static void Level(System.Action extra = null)
	{
		Host.RegisterScene("Level 1", () =>
		{
			new GameObject("lblKU").AddComponent<UILabel>();
			var meter = new GameObject("TK Meter");
			meter.AddComponent<UISlider>();
			meter.AddComponent<TKEnergyMeter>();
			var state = new GameObject("GameState");
			state.AddComponent<TKEnergyManager>();
			state.AddComponent<TKGameState>();
			GameObject kyle = PlayerBody(new Vector3(0, 0.01f, 0));
			kyle.GetComponent<CharacterController>().center = Vector3.up;
			kyle.AddComponent<AudioSource>();
			var c = kyle.AddComponent<TKThirdPersonController>();
			c.clipWalkCycle = c.clipLand = c.clipSigh = c.clipNoJump = c.clipJump = new[] { new AudioClip("step", 0.2f) };
			Box("floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 4));
			var cam = Obj("camera", new Vector3(0, 2, -10));
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			foreach (string n in new[] { "lblTime", "lblEnergy", "lblScore" }) new GameObject(n).AddComponent<UILabel>();
			// Four star objects at x = 1..4, in order.
			stars = Enumerable.Range(1, 4).Select(i => Obj("star" + i, new Vector3(i, 0, 0))).ToArray();
			var cleared = Obj("cleared", new Vector3(0, 500, 0));
			cleared.AddComponent<SpringPosition>().enabled = false;
			cleared.AddComponent<TKAreaCleared>().starParticles = new GameObject("sparkle").AddComponent<ParticleSystem>();
			var over = Obj("game over", new Vector3(0, -500, 0));
			over.AddComponent<SpringPosition>().enabled = false;
			over.AddComponent<TKGameOverPopup>();
			if (extra != null) extra();
		});
		Host.LoadScene("Level 1");
	}

	static JSONObject Entry()
	{
		var g = GlobalGameState.Instance;
		// Looks up "Level 1" through GetLevelIndex, so it reads whichever array slot the game
		// assigns to it.
		return g.Settings["Game"].Obj.GetArray("Levels")[g.GetLevelIndex("Level 1")].Obj;
	}

	static string Label(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }
	static int Stars() { return stars.Count(s => s.activeSelf); }
	static GameObject Kyle { get { return GameObject.Find("Kyle"); } }
	/// <summary>
	/// Presses a finger at world point (x, 0, 0); Walk(10) walks Kyle toward +x.
	/// </summary>
	static void Walk(float x) { Kyle.GetComponent<TKThirdPersonController>().onFingerMovementPress(new Vector3(x, 0, 0)); }
	static void Lift(float mass) { GameObject.Find("GameState").GetComponent<TKEnergyManager>().OnLift(mass); }

	/// <summary>Runs until the cleared screen starts to spring in; checks the score rule on what it shows and returns the score.</summary>
	static float WaitForWin()
	{
		// Waits up to 40 s for the cleared screen's spring to switch on; the assert fails the test
		// if it never does.
		var spring = GameObject.Find("cleared").GetComponent<SpringPosition>();
		Host.RunUntil(() => spring.enabled, 40f);
		Assert.True(spring.enabled);
		// KU is the first space-separated word of lblEnergy.
		float ku = float.Parse(Label("lblEnergy").Split(' ')[0]), score = float.Parse(Label("lblScore"));
		float t = Time.timeSinceLevelLoad;
		// The score must be within 6 of 10000 - 20 per second since load - 10 per KU. For example,
		// 5 s and 1 KU gives 9890 ± 6.
		Assert.InRange(score, 10000 - 20 * t - 10 * ku - 6, 10000 - 20 * t - 10 * ku + 6);
		return score;
	}

	[Theory]
	[InlineData("end")]
	[InlineData("locked end")]
	[InlineData("victory")]
	public void KyleReachingTheEndWinsTheLevelOnceAndSavesIt(string kind)
	{
		// There are three ways to finish. A victory trigger wins within 0.1 s of Kyle passing x =
		// 2. An EndTrigger wins 4.9..5.1 s after entry. A locked end waits until the plate is
		// activated and then takes the same 5 s.
		LoadSettings();
		TKCircuit plate = null;
		Level(() =>
		{
			var end = Box("end", new Vector3(3, 1, 0), new Vector3(1, 2, 2), true);
			if (kind == "victory") { end.AddComponent<TKVictoryTrigger>(); return; }
			plate = new GameObject("plate").AddComponent<TKCircuit>();
			plate.lineRenderers = new LineRenderer[0];
			var trigger = end.AddComponent<EndTrigger>();
			trigger.gameState = GameObject.Find("GameState").transform;
			// The locked end is unlocked through this plate.
			trigger.requireUnlock = kind == "locked end";
			trigger.unlockButton = plate.transform;
		});
		Host.Frame();
		Lift(1f);
		Walk(10);
		Host.RunUntil(() => Kyle.transform.position.x > 2f);
		float entered = Time.time;
		// The released Kyle waits 8 s in the locked end without winning. The entry time restarts
		// when the plate activates.
		if (kind == "locked end")
		{
			Kyle.GetComponent<TKThirdPersonController>().onFingerMovementRelease();
			Host.RunFor(8f);
			Assert.False(GameObject.Find("cleared").GetComponent<SpringPosition>().enabled);
			plate.OnActivated(plate.transform);
			entered = Time.time;
		}
		float score = WaitForWin();
		Assert.InRange(Time.time - entered, kind == "victory" ? 0f : 4.9f, kind == "victory" ? 0.1f : 5.1f);
		string time = Label("lblTime");
		Host.RunFor(5f);
		// The timer label must stay frozen after the win.
		Assert.Equal(time, Label("lblTime"));
		Assert.Equal(4, Stars());
		Assert.Equal(Vector3.zero, GameObject.Find("cleared").transform.localPosition);

		// The result is checked both in memory and in defaults.json in SaveFolder, so the win was
		// written to disk.
		foreach (JSONObject settings in new[] { GlobalGameState.Instance.Settings, JSONObject.Parse(File.ReadAllText(Path.Combine(SaveFolder, "defaults.json"))) })
		{
			JSONObject level = settings["Game"].Obj.GetArray("Levels")[0].Obj;
			Assert.True(level["Completed"].Boolean);
			Assert.Equal(score, level["Score"].Number, 0.5);
			Assert.Equal(4, level["Stars"].Number);
			Assert.Equal(4, settings["Game"].Obj["TotalStars"].Number);
		}
		// Four stars out of the 10 the achievement needs report 40 percent.
		Assert.Equal(40f, GameCenterSingleton.Instance.Achievements["com.belvilor.tk.10stars"]);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void StarsAppearOneByOneAndAWorseRunKeepsTheBestSaved()
	{
		LoadSettings();
		Level(() => Box("end", new Vector3(3, 1, 0), new Vector3(1, 2, 2), true).AddComponent<TKVictoryTrigger>());
		Host.Frame();
		Walk(10);
		float best = WaitForWin();
		// Select is lazy, so each RunFor runs only when ToArray enumerates the query in the next
		// line, at cumulative times of 0.4, 1.0, 2.6 and 5.0 s.
		var shown = new[] { 0.4f, 0.6f, 1.6f, 2.4f }.Select(t => { Host.RunFor(t); return Stars(); });
		Assert.Equal(new[] { 1, 2, 3, 4 }, shown.ToArray());

		// The second run reloads the scene, reports a 4.5 lift and waits 15 s before walking. It
		// earns three stars, but the saved entry keeps the first run's score and its 4 stars.
		Host.LoadScene("Level 1");
		Host.Frame();
		Lift(4.5f);
		Host.RunFor(15f);
		Walk(10);
		WaitForWin();
		Host.RunFor(5f);
		Assert.Equal(3, Stars());
		Assert.Equal(best, Entry()["Score"].Number, 0.5);
		Assert.Equal(4, Entry()["Stars"].Number);
	}

	[Theory]
	[InlineData("OnRetry", "Level 1")]
	[InlineData("OnContinue", "Level 2")]
	public void DeathTriggerKillsKyleAndTheGameOverPopupOffersTheButtons(string handler, string next)
	{
		LoadSettings();
		Host.RegisterScene("TKLoading", () => { });
		// Setting the current level to Level 1 first means Continue goes to "Level 2" and Retry to
		// "Level 1".
		TKLevel.LoadLevel(TKLevel.Level.Level1);
		Host.Frame();
		Level(() =>
		{
			Box("spikes", new Vector3(3, 1, 0), new Vector3(1, 2, 2), true).AddComponent<TKDeathTrigger>();
			GameObject.Find("camera").AddComponent<UICamera>();
			new GameObject("button").AddComponent<TKButtonRouter>().onPressFunctionName = handler;
		});
		Host.Frame();
		Walk(10);
		Host.RunFor(3f);
		float x = Kyle.transform.position.x;
		Host.RunFor(1f);
		// The spikes cover x 2.5..3.5. Kyle must stop between 2 and 2.2 and stay there, with the
		// popup at its rest position, its spring off, and the level still not completed.
		Assert.InRange(x, 2f, 2.2f);
		Assert.Equal(x, Kyle.transform.position.x);
		Assert.Equal(Vector3.zero, GameObject.Find("game over").transform.localPosition);
		Assert.False(GameObject.Find("game over").GetComponent<SpringPosition>().enabled);
		Assert.False(Entry()["Completed"].Boolean);

		// The click sets CurrentScene at once; the next frame loads the TKLoading scene.
		UICamera.Click(GameObject.Find("button"));
		Assert.Equal(next, GlobalGameState.Instance.CurrentScene);
		Host.Frame();
		Assert.Equal("TKLoading", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TotalsReportStarAndEnergyAchievementsAndTheLeaderboard()
	{
		LoadSettings(15, 10);
		GlobalGameState.Instance.RecaculateTotals();
		JSONObject game = GlobalGameState.Instance.Settings["Game"].Obj;
		// 31 levels × 1000 score = 31000, 15 stars, and 31 × 10 KU = 310.
		Assert.Equal(new double[] { 31000, 15, 310 }, new[] { "TotalScore", "TotalStars", "TotalKU" }.Select(k => game[k].Number));
		var gc = GameCenterSingleton.Instance;
		// Star achievements are 15/10 capped at 100, 15/20 = 75 and 15/40 = 37.5. Weight
		// achievements are 310/150 capped at 100, 310/500 = 62 and 310/4000 = 7.75.
		Assert.Equal(new float[] { 100, 75, 37.5f, 100, 62, 7.75f },
			new[] { "10stars", "20stars", "40stars", "150lbs", "500lbs", "2tons" }.Select(a => gc.Achievements["com.belvilor.tk." + a]));
		Assert.Equal(31000, gc.Scores["telekinesiskyle"]);
	}
}
