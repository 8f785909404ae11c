/*
 * These tests drive a telekinesis level through the simulated Host, one touch event per frame.
 * Level builds the scene, TKCrate adds a crate that can be lifted, and Drag and Tap move a finger
 * at the crate's screen point. The assertions read the meter slider, the crate's gravity flag and
 * position, the Spy's message log, Kyle's one-shot sounds and the KU label. Each test builds its
 * own level on the fresh world that World's constructor resets.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A finger on a crate lifts it through TKTouchLayer; energy is charged and refunded; meter and KU label follow.</summary>
public class TelekinesisTests : World
{
	/// <summary>
	/// Records LiftBegin and LiftEnd, in arrival order, when those messages reach Kyle's object, so
	/// tests can check that the lift notifications came.
	/// </summary>
	class Spy : MonoBehaviour
	{
		public readonly List<string> Got = new List<string>();
		void LiftBegin(Transform t) { Got.Add("LiftBegin"); }
		void LiftEnd(Transform t) { Got.Add("LiftEnd"); }
	}

	/// <summary>
	/// This is the only clip in the controller's clipSigh, so finding it among Kyle's one-shots
	/// shows the sigh was played.
	/// </summary>
	readonly AudioClip sigh = new AudioClip();
	GameObject kyle;
	UISlider meter;
	UILabel ku;
	Spy spy;

	// A level as its scene holds it: floor, meter with its KU label, GameState, Kyle, main camera, touch layer.
	void Level(Vector3 kylePos)
	{
		Host.Build(() =>
		{
			Box("floor", new Vector3(0, -0.5f, 0), new Vector3(40, 1, 2));
			ku = new GameObject("lblKU").AddComponent<UILabel>();
			meter = new GameObject("TK Meter").AddComponent<UISlider>();
			meter.gameObject.AddComponent<TKEnergyMeter>();
			new GameObject("GameState").AddComponent<TKEnergyManager>();
			kyle = PlayerBody(kylePos);
			kyle.AddComponent<AudioSource>();
			kyle.AddComponent<TKThirdPersonController>().clipSigh = new[] { sigh };
			spy = kyle.AddComponent<Spy>();
			GameObject cam = Obj("Main Camera", Vector3.zero);
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.AddComponent<TKCamera>().distance = 10f;
			// The mask shifts 1 by the Moveable layer index, so only that layer is set, which is
			// the layer TKCrate gives each crate.
			new GameObject("Touch").AddComponent<TKTouchLayer>().draggableLayer = 1 << LayerMask.NameToLayer("Moveable");
		});
	}

	static GameObject TKCrate(float x, float mass)
	{
		GameObject c = null;
		Host.Build(() => { c = Crate("crate", new Vector3(x, 0.5f, 0), mass); c.layer = LayerMask.NameToLayer("Moveable"); c.AddComponent<TeleKinesis>(); });
		// One frame runs after the crate is built, before any test touches it.
		Host.Frame();
		return c;
	}

	/// <summary>
	/// WorldToScreenPoint returns a Vector3, and the conversion to Vector2 drops its depth, leaving
	/// only the screen x and y.
	/// </summary>
	static Vector2 At(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }
	static Vector3 Up(GameObject c, float y) { return c.transform.position + Vector3.up * y; }

	// A finger down on a crate, moved in ten steps to a world point, held a while, released.
	static void Drag(GameObject c, Vector3 to, float hold, System.Action beforeUp = null)
	{
		Vector3 from = c.transform.position;
		Host.TouchDown(0, At(from));
		Host.Frame();
		// i / 10f runs from 0.1 to 1.0, so the last move lands exactly on the target.
		for (int i = 1; i <= 10; i++) { Host.TouchMove(0, At(Vector3.Lerp(from, to, i / 10f))); Host.Frame(); }
		Host.RunFor(hold);
		// This runs after the hold while the finger is still down, for example to lock the crate
		// before release.
		beforeUp?.Invoke();
		Host.TouchUp(0);
		Host.Frame();
	}

	static void Tap(GameObject c)
	{
		Host.TouchDown(0, At(c.transform.position));
		Host.Frame();
		Host.TouchUp(0);
		Host.Frame();
	}

	/// <summary>
	/// Four seconds let the easing slider settle before it is read.
	/// </summary>
	float Meter() { Host.RunFor(4f); return meter.sliderValue; }

	[Fact]
	public void FingerLiftsACrateThatFollowsItAndHoldsWhereReleased()
	{
		Level(new Vector3(-2, 1, 0));
		GameObject crate = TKCrate(1, 2f);
		var target = new Vector3(2.5f, 3f, 0);
		Drag(crate, target, 2f);
		Assert.True((crate.transform.position - target).magnitude < 0.02f, "at " + crate.transform.position);
		Assert.False(crate.rigidbody.useGravity);
		Assert.InRange(meter.sliderValue, 0.6001f, 0.7f); // easing from 1 toward 10 - 2 x 2 of 10
		Vector3 held = crate.transform.position;
		// Release refunds nothing: the crate stays where it was let go, and the meter stays at
		// 0.6.
		Assert.Equal(0.6f, Meter(), 3);
		Assert.Equal(held, crate.transform.position);
		Assert.Equal(new[] { "LiftBegin", "LiftEnd" }, spy.Got);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TapDropsAHeldCrateAndHoldsAFreeOne(bool held)
	{
		Level(new Vector3(-2, 1, 0));
		GameObject crate = TKCrate(1, 2f);
		Vector3 air = Up(crate, 2f);
		if (held)
		{
			Drag(crate, air, 0.5f);
			Tap(crate);
		}
		else crate.SendMessage("OnTap", crate.transform.position); // TeleKinesis's rule; a finger down would have lifted it already
		// When held, the tap drops the crate and refunds it back to 1. When free, OnTap holds the
		// crate in place and charges its cost, leaving 0.6.
		Assert.Equal(held ? 1f : 0.6f, Meter(), 3);
		Assert.Equal(held, crate.rigidbody.useGravity);
		// In both cases the crate ends up resting on the floor: the floor top is at 0, plus half
		// the crate's height.
		Assert.Equal(0.5f, crate.transform.position.y, 3);
		Assert.Equal("LiftEnd", spy.Got[spy.Got.Count - 1]);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void ACrateKyleStandsOnCannotBeLifted(bool kyleOnTop)
	{
		// At (1, 2, 0), Kyle stands above the crate at x 1, whose top is at y 1.
		Level(kyleOnTop ? new Vector3(1, 2, 0) : new Vector3(-2, 1, 0));
		GameObject crate = TKCrate(1, 2f);
		Host.TouchDown(0, At(crate.transform.position));
		Host.Frames(5);
		Assert.Equal(kyleOnTop, crate.rigidbody.useGravity);
		Assert.Equal(kyleOnTop ? 1f : 0.6f, Meter(), 3);
		Assert.Equal(!kyleOnTop, spy.Got.Contains("LiftBegin"));
	}

	[Fact]
	public void LiftingPastTheEnergyLeftDropsEveryCrateASecondLaterAndRefillsTheMeterThreeAfter()
	{
		Level(new Vector3(-2, 1, 0));
		GameObject light = TKCrate(0, 1f), heavy = TKCrate(3, 5f);
		float t0 = Time.time;
		Drag(light, Up(light, 2f), 0.5f); // 10 - 2 = 8 left
		Host.TouchDown(0, At(heavy.transform.position));
		Host.Frame(); // 8 - 10 = -2
		// This is the time the light crate was held alone. The heavy touch's own frame is
		// subtracted.
		float t1 = Time.time - t0 - Time.deltaTime;
		// Waiting 0.9 s and then 0.2 s more brackets the one-second delay before the drop.
		Host.RunFor(0.9f);
		Assert.False(light.rigidbody.useGravity || heavy.rigidbody.useGravity);
		Assert.DoesNotContain(sigh, kyle.audio.oneShots);
		Host.RunFor(0.2f);
		Assert.True(light.rigidbody.useGravity && heavy.rigidbody.useGravity);
		Assert.Contains(sigh, kyle.audio.oneShots);
		Host.TouchUp(0);
		// About 2.7 s after the drop the meter is still near empty. Three seconds later it is
		// full.
		Host.RunFor(2.7f);
		Assert.InRange(meter.sliderValue, 0f, 0.01f);
		Host.RunFor(3f);
		Assert.InRange(meter.sliderValue, 0.99f, 1f);
		// KU: energy in use times seconds, 2 while the light crate was held alone, then 12 for a second
		Assert.Equal(Mathf.Round(2f * t1 + 12f) + " ku", ku.text);
	}

	[Fact]
	public void PositionLockHoldsACrateAndRefundsCappedAndUnlockLetsItFall()
	{
		Level(new Vector3(-2, 1, 0));
		GameObject crate = TKCrate(1, 2f);
		var tk = crate.GetComponent<TeleKinesis>();
		Drag(crate, Up(crate, 2f), 0.5f, () => tk.positionLocked(true)); // as TKPipeEnd does when its ends snap
		Assert.Equal(new[] { "LiftBegin", "LiftEnd" }, spy.Got);
		Vector3 at = crate.transform.position;
		Assert.Equal(1f, Meter(), 3);
		Assert.Equal(at, crate.transform.position);
		tk.positionUnlocked();
		Host.RunFor(2f);
		Assert.Equal(0.5f, crate.transform.position.y, 3);
		tk.positionLocked(); // a free crate refunds what it never took: capped at MaxEnergy
		Drag(crate, Up(crate, 1f), 0.5f);
		// The earlier lock of a free crate left the meter at 1, not above it, so this lift charges
		// from 10 again and lands at 0.6.
		Assert.Equal(0.6f, Meter(), 3);
	}

	[Fact]
	public void ABodyWithTwoCollidersOnACrateCountsOnce()
	{
		Level(new Vector3(-2, 1, 0));
		var tk = TKCrate(1, 2f).GetComponent<TeleKinesis>();
		GameObject body = Crate("body", new Vector3(1, 1.6f, 0), 3f);
		body.AddComponent<BoxCollider>().size = new Vector3(0.5f, 1, 1);
		Host.RunFor(1f);
		// The body's mass is 3 on the crate's 2. A total of 5 shows the body's two colliders were
		// counted as one.
		Assert.Equal(5f, tk.CombinedMass);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void MoveEventCompletesOnAMoveOnceItsDependenciesAreMetAndForgetsOneBefore()
	{
		Level(new Vector3(-2, 1, 0));
		GameObject crate = TKCrate(1, 1f);
		var timer = new GameObject("timer").AddComponent<TKTimeEvent>();
		timer.ElapsedTime = 2f;
		timer.Dependencies = new TKGameEvent[0];
		var moved = new GameObject("moved").AddComponent<TKMoveEvent>();
		moved.TKObject = crate.GetComponent<TeleKinesis>();
		moved.Dependencies = new TKGameEvent[] { timer };
		// This move comes before the timer finishes at 2 s, so it is forgotten. Only the later tap
		// completes the move event.
		Drag(crate, Up(crate, 1f), 0.2f);
		Host.RunFor(2f);
		Assert.True(timer.IsCompleted());
		Assert.False(moved.IsCompleted());
		Tap(crate);
		Assert.True(moved.IsCompleted());
	}
}
