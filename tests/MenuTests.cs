/*
 * MenuParts builds the pieces the menu tests share: a save listing all 40 TKLevel entries, a
 * message box with the child objects its labels and buttons live on, parked at y = 1000, and
 * registered scenes including a TKLoading scene with a TKLoadLevel. MenuTests drives menu items,
 * the menu camera, option controls and the message box through UICamera presses and clicks. It
 * checks the loaded scene name, logs, AudioListener volume, the saved options and the camera pose.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Scene parts the menu and cinematic tests share: saved settings, the message box, the loading scene.</summary>
static class MenuParts
{
	/// <summary>Settings with every level of TKLevel's list, in its order.</summary>
	public static void Settings(string current, string options = "'SFX':0.5,'MinimalHud':false,'Vibration':true")
	{
		// Names come from TKLevel.GetLevelName for enum values 0..39, so the save follows the
		// enum's order.
		var levels = Enumerable.Range(0, 40).Select(i => "{'Name':'" + TKLevel.GetLevelName((TKLevel.Level)i) + "','Type':'Level','Completed':false,'Score':0,'Stars':0,'KU':0}");
		// The JSON is written with single quotes, and Replace turns every one of them into a
		// double quote before parsing.
		GlobalGameState.Instance.loadJSONSettings(("{'Game':{'CurrentLevel':'" + current + "','Levels':[" + string.Join(",", levels)
			+ "]},'Options':{" + options + "},'isDefaults':false,'act2':false}").Replace('\'', '"'));
	}

	public static Boomlagoon.JSON.JSONObject Game { get { return GlobalGameState.Instance.Settings["Game"].Obj; } }

	/// <summary>A message box parked out of sight, as a scene holds it.</summary>
	public static TKMessageBox MessageBox(params UICamera[] gui)
	{
		// Parked at local y = 1000; showing it brings it to the origin, and closing it returns it
		// here.
		var box = new GameObject("MessageBox");
		box.transform.localPosition = new Vector3(0, 1000, 0);
		foreach (var n in new[] { "LblMsg", "LblButton1", "LblButton2" }) Child(box, n).AddComponent<UILabel>();
		Child(box, "Button1").AddComponent<UIButton>();
		Child(box, "Button2").AddComponent<UIButton>();
		Child(box, "Input").AddComponent<UIInput>();
		var mb = box.AddComponent<TKMessageBox>();
		// These UICameras are switched off while the box is shown and back on when it closes, as
		// the tests check.
		mb.GUIToDisable = gui;
		return mb;
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	public static string Text(string name) { return GameObject.Find(name).GetComponent<UILabel>().text; }

	/// <summary>The loading scene (TKLoadLevel) and empty scenes under the given names.</summary>
	public static void Scenes(params string[] names)
	{
		Host.RegisterScene("TKLoading", () =>
		{
			var l = new GameObject("Loader").AddComponent<TKLoadLevel>();
			l.ProgressBar = l.gameObject.AddComponent<UISlider>();
			l.BGSprite = l.gameObject.AddComponent<UISprite>();
			l.LblTips = l.gameObject.AddComponent<UILabel>();
		});
		// Null names are skipped, so callers can pass an expected scene that might be absent.
		foreach (var n in names) if (n != null) Host.RegisterScene(n, () => { });
	}
}

/// <summary>Main menu, options, message box.</summary>
public class MenuTests : World
{
	static GameObject Ui() { return new GameObject("UI Root").AddComponent<UICamera>().gameObject; }

	/// <summary>
	/// A press alone must not load anything; the release loads TKLoading on the next frame, and the
	/// target scene within 2 s. The target depends on the current level: from "Cinematic 1",
	/// Overworld resolves to "Cinematic 1 low".
	/// </summary>
	[Theory]
	[InlineData("Cinematic 1", TKLevel.Level.Overworld, "Cinematic 1 low")]
	[InlineData("Atrium", TKLevel.Level.Overworld, "Overworld")]
	[InlineData("Cinematic 1", TKLevel.Level.Credits, "Credits")]
	public void ReleasingAMenuItemOpensItsLevelThroughLoading(string current, TKLevel.Level level, string expected)
	{
		MenuParts.Settings(current);
		MenuParts.Scenes(expected);
		Ui();
		var item = new GameObject("Play").AddComponent<TKMenuItem>();
		item.level = level;
		UICamera.Press(item.gameObject, true);
		Host.Frames(5);
		// An empty name means the host has loaded no scene yet.
		Assert.Equal("", Application.loadedLevelName);

		UICamera.Press(item.gameObject, false);
		Host.Frame();
		Assert.Equal("TKLoading", Application.loadedLevelName);
		Host.RunFor(2f);
		Assert.Equal(expected, Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(true, "achievements")]
	[InlineData(false, "leaderboard")]
	public void GameCenterItemsOpenTheirView(bool achievements, string view)
	{
		MenuParts.Settings("Atrium");
		Ui();
		var item = new GameObject("GC").AddComponent<TKMenuItem>();
		item.showAchievements = achievements;
		item.showLeaderboards = !achievements;
		UICamera.Click(item.gameObject);
		Host.Frames(3);
		// The item only logs the Game Center view and loads no scene.
		Assert.Contains("Log: Game Center: " + view + " view", Host.Logs);
		Assert.Equal("", Application.loadedLevelName);
	}

	[Fact]
	public void MenuCameraFliesInShakesAndMovesBetweenTheViews()
	{
		MenuParts.Settings("Atrium", "'SFX':0.3,'MinimalHud':false,'Vibration':true");
		Vector3[] path = { new Vector3(0, 0, -20), new Vector3(0, 6, -10), new Vector3(2, 3, -5) };
		TKMenuCamera cam = null;
		GameObject heavy = null, options = null, back = null;
		Host.Build(() =>
		{
			Ui();
			// An object tagged DisableLowLOD must be inactive once the menu camera starts, and SFX
			// 0.3 must become the listener volume.
			heavy = new GameObject("Fountain") { tag = "DisableLowLOD" };
			cam = new GameObject("Main Camera").AddComponent<TKMenuCamera>();
			cam.Waypoints = path;
			cam.duration = 2f;
			cam.LookAtTarget = new GameObject("Logo").transform;
			cam.OptionsPosition = new Vector3(8, 3, -5);
			cam.OptionsRotation = new Vector3(0, 90, 0);
			cam.ShakeIntensity = 0.1f;
			options = new GameObject("Options", typeof(TKOptionButton));
			back = new GameObject("Back");
			back.AddComponent<TKOptionButton>().isBackButton = true;
		});
		Transform t = cam.transform;
		Assert.False(heavy.activeSelf);
		Assert.Equal(0.3f, AudioListener.volume, 3);

		Host.RunFor(1f);
		Assert.InRange(t.position.y, 3.5f, 7f);
		// Halfway through the 2 s flight, height is between 3.5 and 7 and the camera looks at the
		// logo at the origin.
		Assert.True(Vector3.Angle(t.forward, -t.position) < 1f);
		Host.RunFor(1.2f);
		float off = (t.position - path[2]).magnitude;
		// Near the last waypoint but not exactly on it, because the 0.1 shake keeps moving the
		// camera.
		Assert.InRange(off, 1e-4f, 0.1f);
		Quaternion main = t.rotation;

		UICamera.Click(options);
		Host.RunFor(2.5f);
		Assert.InRange((t.position - cam.OptionsPosition).magnitude, 0f, 0.1f);
		// The options view adds a 90° yaw on top of the main rotation.
		Assert.True(Quaternion.Angle(t.rotation, Quaternion.Euler(0, 90, 0) * main) < 1f);

		// The save file is deleted so the test can see that Back writes it again.
		string saved = Path.Combine(SaveFolder, "defaults.json");
		File.Delete(saved);
		UICamera.Click(back);
		Host.RunFor(2.5f);
		Assert.True(File.Exists(saved));
		Assert.InRange((t.position - path[2]).magnitude, 0f, 0.1f);
		Assert.True(Quaternion.Angle(t.rotation, main) < 1f);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MenuCameraAlertsWhenTheSettingsAreNotLoaded()
	{
		UICamera ui = null;
		Host.Build(() =>
		{
			ui = Ui().GetComponent<UICamera>();
			MenuParts.MessageBox(ui);
			new GameObject("Main Camera").AddComponent<TKMenuCamera>().Waypoints = new[] { Vector3.zero };
		});
		// With no settings loaded, the menu camera shows this alert and disables the UI camera
		// given to the box.
		Assert.Equal("We were unable to load\nthe default settings", MenuParts.Text("LblMsg"));
		Assert.Equal("OK", MenuParts.Text("LblButton2"));
		Assert.False(ui.enabled);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void VolumeSliderShowsAndWritesTheSavedSfx(bool loaded)
	{
		if (loaded) MenuParts.Settings("Atrium", "'SFX':0.4,'MinimalHud':false,'Vibration':true");
		var go = new GameObject("Volume");
		var slider = go.AddComponent<UISlider>();
		var label = new GameObject("lblSound").AddComponent<UILabel>();
		label.transform.parent = go.transform;
		go.AddComponent<TKOptionsButton>().Option = TKOptionsButton.OptionType.Volume;
		Host.Frame();
		// Shows the saved SFX, or 1 when nothing is loaded.
		Assert.Equal(loaded ? 0.4f : 1f, slider.sliderValue, 3);
		slider.sliderValue = 0.46f;
		// For 0.46 the label must read 50%.
		Assert.Equal("Volume 50%", label.text);
		// The listener and the saved SFX take the new value only when settings are loaded;
		// otherwise the volume stays 1.
		Assert.Equal(loaded ? 0.46f : 1f, AudioListener.volume, 3);
		if (loaded) Assert.Equal(0.46, GlobalGameState.Instance.Settings["Options"].Obj["SFX"].Number, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(TKOptionsButton.OptionType.Gamepad, "MinimalHud", true)]
	[InlineData(TKOptionsButton.OptionType.Vibration, "Vibration", false)]
	public void CheckboxShowsAndWritesItsOption(TKOptionsButton.OptionType option, string key, bool saved)
	{
		MenuParts.Settings("Atrium", "'SFX':0.5,'MinimalHud':true,'Vibration':false");
		Ui();
		var go = new GameObject("Box");
		var box = go.AddComponent<UICheckbox>();
		go.AddComponent<TKOptionsButton>().Option = option;
		Host.Frame();
		// The Gamepad box shows the inverse of MinimalHud, while Vibration shows its value
		// directly, so both start unchecked here. A click checks the box and writes !saved.
		Assert.False(box.isChecked);
		UICamera.Click(go);
		Assert.True(box.isChecked);
		Assert.Equal(!saved, GlobalGameState.Instance.Settings["Options"].Obj[key].Boolean);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	[InlineData(2, true)]
	public void MessageBoxShowsBlocksTheMenuAndCallsBack(int kind, bool accept)
	{
		var ui = Ui();
		var item = new GameObject("Play").AddComponent<TKMenuItem>();
		var box = MenuParts.MessageBox(ui.GetComponent<UICamera>());
		string answer = null;
		System.Action<bool, string> back = (ok, text) => answer = ok + " " + text;
		if (kind == 0) box.ShowAlert("Saved", "OK", back);
		else if (kind == 1) box.ShowConfirm("Skip?", "No", "Yes", back);
		else box.ShowInput("Kyle", "Cancel", "Done", back);
		Host.RunFor(2f);
		Assert.Equal(Vector3.zero, box.transform.localPosition);
		Assert.Equal(new[] { "Saved", "Skip?", "" }[kind], MenuParts.Text("LblMsg"));
		Assert.Equal(new[] { "OK", "Yes", "Done" }[kind], MenuParts.Text("LblButton2"));
		// GameObject.Find skips inactive objects, so the alert hides Button1 and only the input
		// kind shows Input.
		Assert.Equal(kind > 0, GameObject.Find("MessageBox/Button1") != null);
		Assert.Equal(kind == 2, GameObject.Find("MessageBox/Input") != null);
		// While the box is up, a press on the menu item returns false.
		Assert.False(UICamera.Press(item.gameObject, false));

		if (kind == 2)
		{
			var input = GameObject.Find("Input").GetComponent<UIInput>();
			Assert.Equal("Kyle", input.text);
			input.text = "Kyle 2";
		}
		if (accept) box.Accept(); else box.Dismiss();
		// The callback gets the accept flag and, for the input kind, the edited text.
		Assert.Equal(accept + (kind == 2 ? " Kyle 2" : " "), answer);
		Assert.True(ui.GetComponent<UICamera>().enabled);
		Host.RunFor(2f);
		// Two seconds after closing, the box is back at y = 1000.
		Assert.Equal(1000f, box.transform.localPosition.y, 3);
	}
}
