/*
 * Checks the help slides, the help text shown by an event responder, and the credits scene. Each
 * test builds the needed objects directly and runs time through Host.
 */
using UnityEngine;
using Xunit;

/// <summary>Help slides and help text, credits.</summary>
public class HelpCreditsTests : World
{
	[Fact]
	public void HelpMenuFadesSlidesWithTheirClipsThenLoadsTheCurrentScene()
	{
		GlobalGameState.Instance.CurrentScene = "Level 3";
		Host.RegisterScene("Level 3", () => { });
		var slides = new[] { new GameObject("a").AddComponent<UISprite>(), new GameObject("b").AddComponent<UISprite>() };
		foreach (var s in slides) s.alpha = 0f;
		var clips = new[] { new AudioClip("one", 10f), new AudioClip("two", 10f) };
		var menu = new GameObject("Help");
		AudioSource audio = menu.AddComponent<AudioSource>();
		var help = menu.AddComponent<TKHelpMenu>();
		help.textures = new[] { slides[0].gameObject, slides[1].gameObject };
		help.clips = clips;
		help.slideTime = 2f;
		Host.RunFor(1.5f);
		// With slideTime 2, the first slide is fully shown with its clip at 1.5 s. By 3.5 s the
		// second slide and its clip have replaced it.
		Assert.Equal((1f, 0f, clips[0], true), (slides[0].alpha, slides[1].alpha, audio.clip, audio.isPlaying));
		Host.RunFor(2f);
		Assert.Equal((0f, 1f, clips[1], true), (slides[0].alpha, slides[1].alpha, audio.clip, audio.isPlaying));
		Assert.NotEqual("Level 3", Application.loadedLevelName);
		Host.RunFor(1.5f);
		// After the last slide, the scene in GlobalGameState.CurrentScene loads, between 3.5 and 5
		// s.
		Assert.Equal("Level 3", Application.loadedLevelName);
	}

	[Fact]
	public void HelpTextShowsWhenItsEventCompletesAndDismissParksIt()
	{
		var box = new GameObject("HelpText");
		GameObject background = Obj("Background", Vector3.zero, box.transform);
		UILabel label = Obj("Label", Vector3.zero, box.transform).AddComponent<UILabel>();
		box.AddComponent<SpringPosition>().enabled = false;
		var ev = new GameObject("event").AddComponent<TKTimeEvent>();
		ev.ElapsedTime = 0.5f;
		ev.Dependencies = new TKGameEvent[0];
		var responder = new GameObject("responder").AddComponent<TKHelpTextEventResponder>();
		responder.HelpText = box.AddComponent<TKHelpText>();
		responder.GameEvent = ev;
		responder.Message = "Lift the crate";
		Host.RunFor(0.4f);
		// The label stays empty until the 0.5 s event completes.
		Assert.Equal("", label.text);
		Host.RunFor(2f);
		Assert.Equal((new Vector3(400, 200, 1), new Vector3(32, 32, 1), "Lift the crate", new Vector3(-300, 320, 0)),
			(background.transform.localScale, label.transform.localScale, label.text, box.transform.localPosition));
		responder.DismissHelpText();
		Host.RunFor(2f);
		// After DismissHelpText the box is parked at (-1250, 360, 0) within 2 s.
		Assert.Equal(new Vector3(-1250, 360, 0), box.transform.localPosition);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData("click")]
	[InlineData("touch")]
	[InlineData("end")]
	public void CreditsRiseThenOpenTheMainMenuOnClickTouchOrEnd(string how)
	{
		// The "end" case starts the panel high enough that the credits finish by themselves within
		// the next 0.6 s.
		float start = how == "end" ? 9148f : 0f;
		Host.RegisterScene("TKLoading", () => { });
		GameObject panel = Obj("Panel", new Vector3(0, start, 0));
		new GameObject("Credits").AddComponent<TKCreditsScene>().CreditsPanel = panel.transform;
		Host.RunFor(0.5f);
		// The panel rises about 2 units a second: 1 unit in the first 0.5 s.
		Assert.Equal(start + 1f, panel.transform.position.y, 1);
		Assert.NotEqual("TKLoading", Application.loadedLevelName);
		if (how == "click") { Host.MouseDown(0, Vector2.zero); Host.Frame(); Host.MouseUp(0, Vector2.zero); }
		if (how == "touch") { Host.TouchDown(0, Vector2.zero); Host.Frame(); Host.TouchUp(0); }
		Host.RunFor(how == "end" ? 0.6f : 0.04f);
		// A click, a touch or the end loads TKLoading and sets the current scene to menu_main.
		Assert.Equal(("TKLoading", "menu_main"), (Application.loadedLevelName, GlobalGameState.Instance.CurrentScene));
	}
}
