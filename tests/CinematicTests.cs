/*
 * Checks the cinematic scenes and the cinematic and camera-move responders. Cinematic registers a
 * scene builder that creates a message box, a USSequencer with a 60 s score and a
 * TKSequenceController wired to both, and keeps the sequencer and audio in fields for assertions.
 * Saved reads defaults.json from SaveFolder to see whether a level slot was written as completed.
 * Tap presses and releases by touch or mouse, with one frame after each.
 */
using System.IO;
using System.Linq;
using Boomlagoon.JSON;
using UnityEngine;
using Xunit;

/// <summary>Cinematic scenes; cinematic and camera-move responders.</summary>
public class CinematicTests : World
{
	USSequencer _sequence;
	AudioSource _audio;

	/// <summary>A cinematic scene: message box, sequence with its music, TKSequenceController.</summary>
	void Cinematic(string name, float time = 40f, bool auto = true)
	{
		Host.RegisterScene(name, () =>
		{
			MenuParts.MessageBox(new GameObject("UI").AddComponent<UICamera>());
			new GameObject("Bridge Light").AddComponent<Light>();
			var go = new GameObject("Sequence");
			_sequence = go.AddComponent<USSequencer>();
			_audio = go.AddComponent<AudioSource>();
			_audio.clip = new AudioClip("score", 60f);
			_audio.playOnAwake = false;
			var c = go.AddComponent<TKSequenceController>();
			c.Sequence = _sequence;
			c._audio = _audio;
			c.CinematicTime = time;
			c.StartAutomatically = auto;
		});
	}

	bool Saved(int slot)
	{
		// Reads the file on disk rather than MenuParts.Game, so the assertion shows the completion
		// was actually written.
		var save = JSONObject.Parse(File.ReadAllText(Path.Combine(SaveFolder, "defaults.json")));
		return save["Game"].Obj.GetArray("Levels")[slot].Obj["Completed"].Boolean;
	}

	/// <summary>
	/// Down and up are split by a frame, so the press and the release land in different frames.
	/// </summary>
	static void Tap(bool touch)
	{
		if (touch) Host.TouchDown(0, Vector2.zero); else Host.MouseDown(0, Vector2.zero);
		Host.Frame();
		if (touch) Host.TouchUp(0); else Host.MouseUp(0, Vector2.zero);
		Host.Frame();
	}

	[Fact]
	public void IntroAsksOnEveryOtherTapAndAcceptingSkipsToTheAtrium()
	{
		MenuParts.Settings("Cinematic 1");
		MenuParts.Scenes("Atrium");
		Cinematic("Cinematic 1 low");
		TKLevel.LoadLevel(TKLevel.Level.Cinematic1);
		Host.RunUntil(() => Application.loadedLevelName == "Cinematic 1 low", 5f);
		Assert.Equal("Cinematic 1 low", MenuParts.Game["CurrentLevel"].Str);
		Assert.True(_sequence.IsPlaying && _audio.isPlaying);
		Assert.Equal(0.32f, GameObject.Find("Bridge Light").GetComponent<Light>().intensity, 3);
		var box = Object.FindObjectOfType<TKMessageBox>().transform;

		// The first tap, by touch, asks with the "We know you will enjoy" prompt. After Dismiss, a
		// mouse tap leaves the box parked at y 1000, and the next tap brings it back to y 0, so
		// only every other tap asks.
		Tap(true);
		Assert.StartsWith("We know you will enjoy", MenuParts.Text("LblMsg"));
		box.GetComponent<TKMessageBox>().Dismiss();
		Tap(false);
		Host.RunFor(2f);
		Assert.Equal(1000f, box.localPosition.y, 3);
		Tap(false);
		Host.RunFor(2f);
		Assert.Equal(0f, box.localPosition.y, 3);

		// Accepting marks slot 1 completed, sets the current level to Atrium and saves, all before
		// any frame runs. The Atrium scene loads within 2 s.
		box.GetComponent<TKMessageBox>().Accept();
		Assert.True(MenuParts.Game.GetArray("Levels")[1].Obj["Completed"].Boolean);
		Assert.Equal("Atrium", MenuParts.Game["CurrentLevel"].Str);
		Assert.True(Saved(1));
		Host.RunFor(2f);
		Assert.Equal("Atrium", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(TKLevel.Level.Comic1, 7, "Comic 1", true)]
	[InlineData(TKLevel.Level.Cinematic4, 18, "Level 14", false)]
	public void CinematicEndsByItselfMarksItsSlotAndGoesOn(TKLevel.Level level, int slot, string next, bool auto)
	{
		MenuParts.Settings("Atrium");
		GlobalGameState.Instance.IsFullVersion = true;
		string scene = TKLevel.GetLevelName(level);
		MenuParts.Scenes(next);
		Cinematic(scene, 3f, auto);
		TKLevel.LoadLevel(level);
		Host.RunUntil(() => Application.loadedLevelName == scene, 5f);
		// CinematicTime is 3 s, so the slot is still unsaved at 2.9 s and saved by 3.1 s. This
		// holds for both cases, including Cinematic4 with automatic start turned off.
		Host.RunFor(2.9f);
		Assert.False(Saved(slot));
		Host.RunFor(0.2f);
		Assert.True(Saved(slot));
		Host.RunUntil(() => Application.loadedLevelName == next, 5f);
		Assert.Equal(next, Application.loadedLevelName);
	}

	/// <summary>
	/// A time event with no dependencies, which completes once its time has passed.
	/// </summary>
	static TKTimeEvent Cue(float time)
	{
		var ev = new GameObject("cue").AddComponent<TKTimeEvent>();
		ev.Dependencies = new TKGameEvent[0];
		ev.ElapsedTime = time;
		return ev;
	}

	TKCinematicEventResponder Actor(WrapMode mode, params Vector3[] waypoints)
	{
		var anim = new GameObject("Guard").AddComponent<Animation>();
		anim.AddClip(new AnimationClip("act", 1f), "act");
		anim.AddClip(new AnimationClip("idle", 1f), "idle");
		var r = new GameObject("responder").AddComponent<TKCinematicEventResponder>();
		// The cue fires at 0.2 s, so "act" is playing by 0.3 s.
		r.GameEvent = Cue(0.2f);
		r.Actor = anim.transform;
		r.animationClip = anim["act"].clip;
		r.AnimationWrapMode = mode;
		r.AfterTweenAnimationClip = anim["idle"].clip;
		r.Waypoints = waypoints;
		r.MovementSpeed = 5f;
		return r;
	}

	[Fact]
	public void ActorPlaysItsClipWalksTheWaypointsFacingEachThenTheFollowUp()
	{
		var r = Actor(WrapMode.Loop, new Vector3(3, 0, 0), new Vector3(3, 0, 4));
		Transform actor = r.Actor;
		Host.RunFor(0.3f);
		Assert.True(actor.animation.IsPlaying("act"));
		// At speed 5 the 3-unit first leg takes about 0.6 s, facing +x (yaw 90). The leg along +z
		// faces yaw 0, and "idle" starts only after the last waypoint is reached.
		Host.RunUntil(() => (actor.position - r.Waypoints[0]).magnitude < 0.05f, 2f);
		Assert.Equal(90f, actor.eulerAngles.y, 1);
		Assert.False(actor.animation.IsPlaying("idle"));
		Host.RunUntil(() => actor.animation.IsPlaying("idle"), 2f);
		Assert.Equal(r.Waypoints[1], actor.position);
		Assert.Equal(0f, actor.eulerAngles.y, 1);
	}

	[Theory]
	[InlineData(0.8f, true)]
	[InlineData(1.25f, false)]
	public void WithoutWaypointsAOnceClipEndsAfterItsLengthAndHandsOverIfStillPlaying(float speed, bool followUp)
	{
		var r = Actor(WrapMode.Once);
		r.animationClipSpeed = speed;
		Host.RunFor(1.1f);
		Assert.False(r.Actor.animation.IsPlaying("idle"));
		Host.RunFor(0.2f);
		// The 1 s clip at speed 0.8 lasts 1.25 s, so it is still playing when the wait from the
		// 0.2 s cue ends near 1.2 s, and idle takes over. At 1.25 it ends after 0.8 s, so idle
		// never starts.
		Assert.Equal(followUp, r.Actor.animation.IsPlaying("idle"));
	}

	[Fact]
	public void CameraMoveEndsDragsVisitsTheTargetAndComesBack()
	{
		TeleKinesis crate = null;
		Transform cam = null;
		Host.Build(() =>
		{
			new GameObject("Kyle") { tag = "Player" };
			new GameObject("lblKU").AddComponent<UILabel>();
			new GameObject("TK Meter", typeof(UISlider), typeof(TKEnergyMeter));
			new GameObject("GameState").AddComponent<TKEnergyManager>();
			crate = Crate("crate", new Vector3(5, 1, 0)).AddComponent<TeleKinesis>();
			crate.clipLiftLoop = new AudioClip("lift", 1f);
			cam = Obj("Main Camera", new Vector3(0, 2, -10)).transform;
			cam.tag = "MainCamera";
			cam.gameObject.AddComponent<Camera>();
			cam.gameObject.AddComponent<TKCamera>().distance = 10f;
		});
		var ev = Cue(0.5f);
		var r = new GameObject("mover").AddComponent<TKCameraMoveResponder>();
		r.GameEvent = ev;
		r.TargetLocation = new Vector3(20, 5, -10);
		r.CameraSpeed = 20f;
		r.LocationStayLength = 1f;
		Host.Frame();
		// Starting a drag plays the crate's lift loop. Completion of the event is expected to stop
		// it.
		crate.OnDragBegin(crate.transform.position);
		Assert.Contains(crate.GetComponents<AudioSource>(), a => a.isPlaying);
		Vector3 start;
		// Start records the camera position from before each frame. When the loop ends, it holds
		// where the camera stood just before the event completed.
		do { start = cam.position; Host.Frame(); } while (!ev.IsCompleted());
		Assert.DoesNotContain(crate.GetComponents<AudioSource>(), a => a.isPlaying);

		Host.RunUntil(() => (cam.position - r.TargetLocation).magnitude < 0.25f, 3f);
		Vector3 there = cam.position;
		// The camera must hold the target for the 1 s LocationStayLength. By 1.1 s it has moved
		// more than 1 unit back toward the start.
		Host.RunFor(0.9f);
		Assert.Equal(there, cam.position);
		Host.RunFor(0.2f);
		Assert.True(cam.position.x < there.x - 1f);
		Host.RunUntil(() => (cam.position - start).magnitude < 0.05f, 3f);
		Assert.InRange((cam.position - start).magnitude, 0f, 0.05f);
		Host.RunFor(0.5f);
		// Having returned to within 0.05 of the start, the camera is expected to move on 0.3 to 2
		// units in the next half second.
		Assert.InRange((cam.position - start).magnitude, 0.3f, 2f);
		Assert.Empty(Host.Exceptions);
	}
}
