/*
 * Checks game events and their dependencies, and the audio and marker responders. Event builds one
 * event of any type with the given dependencies, so events can be chained. Time passes through
 * Host, and completion is read with IsCompleted or counted through OnComplete.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Game events, their dependencies, and the audio and marker responders.</summary>
public class GameEventTests : World
{
	static T Event<T>(string name, params TKGameEvent[] dependencies) where T : TKGameEvent
	{
		var ev = new GameObject(name).AddComponent<T>();
		ev.Dependencies = dependencies;
		return ev;
	}

	[Fact]
	public void TimeEventCountsItsDelayFromWhenItsDependencyCompletes()
	{
		var first = Event<TKTimeEvent>("first");
		first.ElapsedTime = 1f;
		var second = Event<TKTimeEvent>("second", first);
		second.ElapsedTime = 2f;
		Host.RunFor(1.1f);
		Assert.True(first.IsCompleted());
		Assert.False(second.IsCompleted());
		// The second event's 2 s count starts when first completes at about 1 s. So it is still
		// open at 2.9 s and complete by 3.2 s.
		Host.RunFor(1.8f);
		Assert.False(second.IsCompleted());
		Host.RunFor(0.3f);
		Assert.True(second.IsCompleted());
	}

	[Theory]
	[InlineData(true, true)]
	[InlineData(false, false)]
	public void FailedDependencyCountsOnlyWhenAllowed(bool continueIfFailed, bool completes)
	{
		var failing = Event<TKTimeEvent>("failing");
		failing.ElapsedTime = 100f;
		var ev = Event<TKTimeEvent>("waiting", failing);
		ev.ElapsedTime = 0.5f;
		ev.ContinueEvenIfDepenencyFailed = continueIfFailed;
		Host.Frame();
		// The dependency is failed one frame after start, long before its 100 s would pass. With
		// ContinueEvenIfDepenencyFailed set, the waiting event still completes within 1 s; without
		// it, it never does.
		failing.OnFailed(failing);
		Host.RunFor(1f);
		Assert.Equal(completes, ev.IsCompleted());
	}

	[Theory]
	[InlineData(true, 1)]
	[InlineData(false, 2)]
	public void TriggerEventHearsOnlyItsTagAndCompletesOnceWhenAsked(bool onlyOnce, int expected)
	{
		var ev = Event<TKTriggerEvent>("trigger");
		ev.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		ev.CompleteOnlyOnce = onlyOnce;
		int completions = 0;
		ev.OnComplete += e => completions++;
		GameObject crate = Crate("crate", new Vector3(0, 5, 0));
		crate.rigidbody.useGravity = false;
		GameObject player = PlayerBody(new Vector3(10, 0, 0));
		Host.Frame();

		crate.transform.position = Vector3.zero;
		Host.Frames(3);
		// A crate entering the trigger does not complete it; only the player body counts.
		Assert.Equal(0, completions);

		for (int i = 0; i < 2; i++)
		{
			player.transform.position = Vector3.zero;
			Host.Frames(3);
			player.transform.position = new Vector3(10, 0, 0);
			Host.Frames(3);
		}
		// The player enters and leaves twice. CompleteOnlyOnce limits the completions to one;
		// otherwise each entry completes again.
		Assert.Equal(expected, completions);
	}

	[Fact]
	public void TriggerEventCompletesWhenDependenciesAreMetWhileThePlayerStaysInside()
	{
		var timer = Event<TKTimeEvent>("timer");
		timer.ElapsedTime = 1f;
		var ev = Event<TKTriggerEvent>("trigger", timer);
		ev.gameObject.AddComponent<BoxCollider>().isTrigger = true;
		PlayerBody(Vector3.zero);
		Host.RunFor(0.5f);
		Assert.False(ev.IsCompleted());
		Host.RunFor(0.7f);
		// The player stands inside from the start. The event completes once the 1 s timer is done,
		// without needing a new entry.
		Assert.True(ev.IsCompleted());
	}

	/// <summary>A pressure plate under a crate held in the air by the test until it is dropped.</summary>
	TKPushButton Plate()
	{
		GameObject plate = Box("plate", Vector3.zero, new Vector3(2, 0.2f, 2));
		plate.AddComponent<MeshRenderer>();
		plate.AddComponent<AudioSource>();
		plate.AddComponent<Animation>();
		return plate.AddComponent<TKPushButton>();
	}

	[Fact]
	public void ReceiverEventDropsAnActivationThatComesBeforeItsDependencies()
	{
		var timer = Event<TKTimeEvent>("timer");
		timer.ElapsedTime = 1f;
		TKPushButton plate = Plate();
		var ev = Event<TKReceiverEvent>("receiver", timer);
		ev.Receiver = plate;
		GameObject crate = Crate("crate", new Vector3(0, 1, 0));
		Host.RunFor(0.6f);
		// The crate settles on the plate by 0.6 s and presses it while the timer is still running.
		// That press is dropped, so the event stays open after the timer finishes.
		Assert.Equal(0.6f, crate.transform.position.y, 1);
		Host.RunFor(1f);
		Assert.True(timer.IsCompleted());
		Assert.False(ev.IsCompleted());

		crate.transform.position = new Vector3(0, 3, 0);
		Host.RunFor(1f);
		// Lifting the crate to y 3 lets it fall onto the plate again. That press comes after the
		// dependency and completes the event.
		Assert.True(ev.IsCompleted());
	}

	[Fact]
	public void AudioResponderPlaysItsClipsInSequence()
	{
		var ev = Event<TKTimeEvent>("timer");
		ev.ElapsedTime = 0.5f;
		var go = new GameObject("voice");
		var source = go.AddComponent<AudioSource>();
		var responder = go.AddComponent<TKAudioEventResponder>();
		responder.GameEvent = ev;
		responder.AudioSourceObject = source;
		responder.Clips = new[] { new AudioClip("one", 1f), new AudioClip("two", 2f) };
		Host.RunFor(0.6f);
		Assert.Equal("one", source.clip.name);
		Assert.True(source.isPlaying);
		Host.RunFor(1f);
		Assert.Equal("two", source.clip.name);
		Assert.True(source.isPlaying);
		Host.RunFor(2.1f);
		// Playback starts at 0.5 s with the 1 s clip, switches to the 2 s clip at about 1.5 s, and
		// stops after that clip ends, before 3.7 s.
		Assert.False(source.isPlaying);
	}

	[Fact]
	public void MarkerResponderPlacesCopiesOfTheMarkerAndArrow()
	{
		var ev = Event<TKTimeEvent>("timer");
		ev.ElapsedTime = 0.2f;
		var responder = new GameObject("markers").AddComponent<TKMarkerEventResponder>();
		responder.GameEvent = ev;
		responder.Marker = new GameObject("marker").transform;
		responder.Arrow = new GameObject("arrow").transform;
		responder.MarkerPosition = new Vector3(1, 2, 0);
		responder.MarkerRotation = new Vector3(0, 90, 0);
		responder.ArrowTarget = new Vector3(4, 5, 0);
		Host.RunFor(0.5f);
		GameObject marker = GameObject.Find("marker(Clone)");
		GameObject arrow = GameObject.Find("arrow(Clone)");
		Assert.Equal(new Vector3(1, 2, 0), marker.transform.position);
		Assert.Equal(90f, marker.transform.eulerAngles.y, 3);
		// The responder places clones of the marker and the arrow, not the originals, so they are
		// found by their "(Clone)" names.
		Assert.Equal(new Vector3(4, 5, 0), arrow.transform.position);
	}
}
