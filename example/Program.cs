// The example: plays the engine's part only. It registers the scenes as small builders, loads the
// boot scene (TKStartup), runs frames, presses the main menu's play item and prints what the game's
// own code did. Its save folder sits beside the program, so a second run reads the saved settings.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Host.Echo = false;
		JCloudDocument.Folder = Path.Combine(AppContext.BaseDirectory, "save");
		// Checked before the boot scene loads, so it reports what an earlier run left in the
		// folder and not anything this run writes.
		bool saved = File.Exists(Path.Combine(JCloudDocument.Folder, "defaults.json"));
		Console.WriteLine("save folder: " + JCloudDocument.Folder + (saved ? " (settings saved by an earlier run)" : " (empty)"));

		// Every scene of the build; those this run shows hold objects, the others are empty.
		foreach (TKLevel.Level level in Enum.GetValues(typeof(TKLevel.Level))) Host.RegisterScene(TKLevel.GetLevelName(level), () => Label());
		Host.RegisterScene("Cinematic 1 low", () => Label());
		Host.RegisterScene("boot", () => new GameObject("Startup").AddComponent<TKStartup>());
		// The run loop below reads LblTips and ProgressBar from whichever TKLoadLevel it finds, so
		// this builder must set both or that loop would throw; the bar starts at 0.
		Host.RegisterScene("TKLoading", () =>
		{
			var loader = new GameObject("Loader").AddComponent<TKLoadLevel>();
			loader.ProgressBar = new GameObject("ProgressBar").AddComponent<UISlider>();
			loader.ProgressBar.sliderValue = 0f;
			loader.BGSprite = new GameObject("BG").AddComponent<UISprite>();
			loader.LblTips = new GameObject("LblTips").AddComponent<UILabel>();
		});
		Host.RegisterScene("menu_main", () =>
		{
			Label();
			new GameObject("UI Camera").AddComponent<UICamera>();
			// GameObject.Find looks this object up by its name before the simulated click, and
			// Atrium is the level that click should open.
			new GameObject("Play").AddComponent<TKMenuItem>().level = TKLevel.Level.Atrium;
		});

		Host.LoadScene("boot");
		// These live outside run, so the scene name and the last printed tip and progress carry
		// over from the first call to the second, and only changes are printed.
		string scene = Application.loadedLevelName, tip = "", progress = "";
		Console.WriteLine("scene: " + scene);
		Func<string, bool> run = target =>
		{
			// Gives up after 500 frames even if the target never loads, so a stalled load returns
			// false to the caller instead of looping forever.
			for (int frame = 0; frame < 500 && Application.loadedLevelName != target; frame++)
			{
				Host.Frame();
				var loader = UnityEngine.Object.FindObjectOfType<TKLoadLevel>();
				if (loader != null && loader.LblTips.text != "")
				{
					if (loader.LblTips.text != tip) Console.WriteLine("  " + (tip = loader.LblTips.text));
					string now = loader.ProgressBar.sliderValue.ToString("0.00");
					// Rounded to two places before the comparison, so small steps such as 0.501
					// then 0.503 both read 0.50 and print once.
					if (now != progress) Console.WriteLine($"  t={Time.time:0.00}s progress bar {progress = now}");
				}
				if (Application.loadedLevelName != scene)
				{
					scene = Application.loadedLevelName;
					var label = UnityEngine.Object.FindObjectOfType<TKLevelLabel>();
					// Only scenes built with Label hold a TKLevelLabel; TKLoading has none, so its
					// line shows just the time.
					Console.WriteLine($"scene: {scene} (t={Time.time:0.00}s" + (label != null ? ", level label \"" + label.GetComponent<UILabel>().text + "\"" : "") + ")");
				}
			}
			return Application.loadedLevelName == target;
		};

		// The main menu must have loaded before the settings and the analytics state are read
		// below.
		if (!run("menu_main")) { Fail(); return; }
		var game = GlobalGameState.Instance;
		var levels = game.Settings["Game"].Obj.GetArray("Levels");
		// Which of the two texts prints rests only on whether the engine log holds that exact
		// line.
		Console.WriteLine("settings " + (Host.Logs.Contains("Error: Settings file loaded.") ? "read from the save" : "created from StreamingAssets/defaults.json and saved")
			+ $": {levels.Length} levels, CurrentLevel \"{game.Settings["Game"].Obj["CurrentLevel"].Str}\", full version {game.IsFullVersion}");
		Console.WriteLine("flurry session started: " + (FlurryAgent.Instance.SessionKey != null) + ", events: " + string.Join(", ", FlurryAgent.Instance.Events));

		Console.WriteLine("press: Play (TKMenuItem, level Atrium)");
		UICamera.Click(GameObject.Find("Play"));
		Console.WriteLine("the play item opens \"" + game.CurrentScene + "\" through TKLoading");
		// CurrentScene is read after the click, so it names the scene the play item asked for; run
		// then waits for it while TKLoading shows in between.
		if (!run(game.CurrentScene)) { Fail(); return; }
		Console.WriteLine("done: " + Application.loadedLevelName + " is loaded");
	}

	static void Label()
	{
		// TKLevelLabel shares its object with the UILabel whose text the scene line reads through
		// GetComponent.
		new GameObject("Level Label").AddComponent<UILabel>().gameObject.AddComponent<TKLevelLabel>();
	}

	static void Fail()
	{
		Console.WriteLine("stopped in " + Application.loadedLevelName + "; engine log:");
		foreach (string line in Host.Logs.Where(l => !l.StartsWith("Log"))) Console.WriteLine("  " + line);
		// A non-zero exit code lets a calling script tell that the example stopped early.
		Environment.ExitCode = 1;
	}
}
