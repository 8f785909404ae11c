/*
 * Tests doors, tweens, pistons, elevators, the gear box, the claw and the breakable wall by
 * running frames through Host. Buttons come from Signal and are switched with ActivateLight and
 * DeactivateLight. The Tween helper makes a panel at the origin that tweens 4 units up, over 2 s
 * unless given another duration, so a linear tween moves 2 units a second. Positions are compared
 * with Near where frame timing makes them approximate.
 */
using UnityEngine;
using Xunit;

/// <summary>Doors, tweens and pistons, the elevator, the gear box, the claw and the breakable wall.</summary>
public class DeviceTests : DeviceWorld
{
	static TKTween Tween(TKTween.Easing ease = TKTween.Easing.Linear, TKTween.TweenWrapMode wrap = TKTween.TweenWrapMode.Clamp, float duration = 2f)
	{
		var t = Obj("panel", Vector3.zero).AddComponent<TKTween>();
		t.InputVector = new Vector3(0, 4, 0);
		t.EaseType = ease;
		t.TweenWrap = wrap;
		t.Duration = duration;
		return t;
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void DoorOpensAndClosesWithItsButtonByClipOrTweens(bool tweens)
	{
		TKScaleReceiver button = Signal();
		GameObject wall = Box("wall", Vector3.zero, Vector3.one);
		GameObject go = Obj("door", Vector3.zero);
		AudioSource audio = go.AddComponent<AudioSource>();
		audio.clip = new AudioClip("creak", 1f);
		Animation anim = go.AddComponent<Animation>();
		var door = go.AddComponent<TKDoorScript>();
		door.openAnimation = new AnimationClip("open", 1f);
		door.closeAnimation = new AnimationClip("close", 1f);
		anim.AddClip(door.openAnimation, "open");
		anim.AddClip(door.closeAnimation, "close");
		door.unlockButton = button.transform;
		door.doorCollider = wall.transform;
		door.useTweens = tweens;
		TKTween panel = Tween();
		door.tweens = new[] { panel };
		Host.Frame();
		button.ActivateLight();
		Host.RunFor(0.5f);
		Assert.Equal(!tweens, anim.IsPlaying("open"));
		// With tweens, the panel reaches y 1 after 0.5 s at 2 units a second. With the clip, the
		// panel does not move. Either way, the wall collider becomes a trigger so it can be
		// passed, and the creak plays.
		Assert.Equal(tweens ? 1f : 0f, panel.transform.localPosition.y, 2);
		Assert.True(wall.collider.isTrigger && audio.isPlaying);
		button.DeactivateLight();
		Host.RunFor(0.6f);
		Assert.Equal(!tweens, anim.IsPlaying("close"));
		// Closing retraces the 1 unit in 0.5 s, so after 0.6 s the panel is back at 0 and the wall
		// is solid again.
		Assert.Equal(0f, panel.transform.localPosition.y, 2);
		Assert.False(wall.collider.isTrigger);
		Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Error"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DoorWithoutButtonOpensAutomaticallyOrLogsTheError(bool auto)
	{
		TKTween panel = Tween();
		GameObject wall = Box("wall", Vector3.zero, Vector3.one);
		var door = Obj("door", Vector3.zero).AddComponent<TKDoorScript>();
		door.useTweens = true;
		door.tweens = new[] { panel };
		door.doorCollider = wall.transform;
		door.openAutomatically = auto;
		Host.RunFor(2.1f);
		// With openAutomatically the door opens without a button and the 2 s tween ends at 4.
		// Without it, the door stays shut and logs the missing-button error.
		Assert.Equal(auto ? 4f : 0f, panel.transform.localPosition.y, 2);
		Assert.Equal(auto, wall.collider.isTrigger);
		Assert.Equal(!auto, Host.Logs.Contains("Error: No button assigned to door.  Door Will not unlock!"));
	}

	[Theory]
	[InlineData(TKTween.Easing.Linear, 2f)]
	[InlineData(TKTween.Easing.EaseIn, 1f)]
	[InlineData(TKTween.Easing.Easeout, 3f)]
	public void TweenEasesToItsOffset(TKTween.Easing ease, float half)
	{
		TKTween t = Tween(ease);
		t.PlayAutomatically = true;
		Host.RunFor(1.02f);
		// After about 1 s, half of the 2 s tween has passed: linear is at 2, EaseIn lags at 1 and
		// Easeout leads at 3.
		Near(half, t.transform.localPosition.y);
		Host.RunFor(1.1f);
		Assert.Equal(4f, t.transform.localPosition.y);
	}

	[Theory]
	[InlineData(TKTween.TweenWrapMode.Clamp, 4f)]
	[InlineData(TKTween.TweenWrapMode.PlayOnce, 0f)]
	[InlineData(TKTween.TweenWrapMode.Loop, 1f)]
	[InlineData(TKTween.TweenWrapMode.PingPong, 3f)]
	public void TweenWrapModeDecidesWhatFollowsTheEnd(TKTween.TweenWrapMode wrap, float y)
	{
		TKTween t = Tween(wrap: wrap, duration: 1f);
		t.PlayAutomatically = true;
		Host.RunFor(1.27f);
		// Roughly a quarter second past the 1 s end, Clamp holds at 4 and PlayOnce is back at 0.
		// Loop has restarted to near 1, and PingPong is returning, near 3.
		Near(y, t.transform.localPosition.y);
	}

	[Theory]
	[InlineData(true, 1f, 2f)]
	[InlineData(false, 2f, 3f)]
	public void PistonStartsItsTweenAndReversesOrPausesItOnRelease(bool reverse, float released, float again)
	{
		TKScaleReceiver button = Signal();
		var piston = new GameObject("piston").AddComponent<TKPistonScript>();
		piston.unlockGearBox = button.transform;
		piston.tween = Tween();
		piston.reverseOnDeactivate = reverse;
		Host.Frame();
		button.ActivateLight();
		Host.RunFor(1f);
		Near(2f, piston.tween.transform.localPosition.y);
		button.DeactivateLight();
		Host.RunFor(0.5f);
		// After 1 s the tween is at 2. Releasing for 0.5 s runs it back to 1 when reversing, or
		// freezes it at 2 when pausing. Pressing again for 0.5 s moves up 1 more from either
		// point.
		Near(released, piston.tween.transform.localPosition.y);
		button.ActivateLight();
		Host.RunFor(0.5f);
		Near(again, piston.tween.transform.localPosition.y);
	}

	[Fact]
	public void ElevatorRunsWhileHeldCarriesItsPassengerAndPausesAtEachEnd()
	{
		TKScaleReceiver button = Signal();
		GameObject kyle = PlayerBody(new Vector3(0, 0.5f, 0));
		var lift = Box("lift", Vector3.zero, new Vector3(2, 2, 2), true).AddComponent<TKElevator>();
		lift.ActivateButtons = new[] { button.transform };
		lift.Waypoints = new[] { 0f, 2f };
		lift.Speed = 1f;
		lift.EndPointPause = 0.5f;
		Host.RunFor(1f);
		Assert.Equal(0f, lift.transform.position.y);
		button.ActivateLight();
		Host.RunFor(1.5f);
		// The 1.5 s press ends at y 1, one unit at speed 1 after 0.5 s spent at the end point.
		// Kyle, standing on the lift, rises with it from 0.5 to 1.5.
		Near(1f, lift.transform.position.y);
		Near(1.5f, kyle.transform.position.y);
		button.DeactivateLight();
		Host.RunFor(1f);
		Near(1f, lift.transform.position.y);
		button.ActivateLight();
		Host.RunFor(1.3f);
		Near(2f, lift.transform.position.y);
		Host.RunFor(1f);
		// Held again, the lift climbs the last unit to 2. After pausing there it heads back down,
		// reaching about 1.3 one second later.
		Near(1.3f, lift.transform.position.y);
	}

	[Fact]
	public void ElevatorWithoutPingPongStopsAtItsLastWaypoint()
	{
		var lift = new GameObject("lift").AddComponent<TKElevator>();
		lift.ActivateButtons = new Transform[0];
		lift.Waypoints = new[] { 0f, 1f };
		lift.PingPong = false;
		lift.startAutomatically = true;
		Host.RunFor(3f);
		// Without PingPong the lift stays at its last waypoint, 1, instead of returning.
		Near(1f, lift.transform.position.y);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ElevatorWithOneWaypointLogsTheError()
	{
		var lift = new GameObject("lift").AddComponent<TKElevator>();
		lift.ActivateButtons = new Transform[0];
		lift.Waypoints = new[] { 1f };
		Host.Frame();
		Assert.Contains("Error: Elevator Requires at least 2 waypoints", Host.Logs);
	}

	[Fact]
	public void ListedGearSnapsToTheLockActivatesAndSpinsUntilMovedOff()
	{
		GameObject gear = null;
		TKGearBox box = null;
		Level(() =>
		{
			gear = Crate("gear", new Vector3(5, 0, 0));
			gear.rigidbody.useGravity = false;
			gear.AddComponent<TeleKinesis>();
			box = Box("gear box", Vector3.zero, new Vector3(2, 2, 2), true).AddComponent<TKGearBox>();
			box.gearObjects = new System.Collections.Generic.List<Transform> { gear.transform };
			box.gearLockTarget = Obj("lock", new Vector3(0, 0.2f, 0)).transform;
		});
		int[] n = Count(box);
		Host.Frame();
		gear.transform.position = new Vector3(0.4f, 0, 0);
		Host.RunFor(1f);
		// Placing the gear 0.4 from the box snaps it onto the lock target at (0, 0.2, 0) and sets
		// it turning. Count's first counter reaches 1 and its second stays 0.
		Assert.Equal(new[] { 1, 0 }, n);
		Assert.Equal(new Vector3(0, 0.2f, 0), gear.transform.position);
		Near(45f, gear.transform.eulerAngles.y);
		gear.transform.position = new Vector3(0.1f, 0.2f, 0);
		Host.RunFor(0.5f);
		float y = gear.transform.eulerAngles.y;
		gear.transform.position = new Vector3(9, 0, 0);
		Host.RunFor(0.5f);
		Assert.Equal(new[] { 1, 1 }, n);
		// Nudging the gear a little keeps it turning. Moving it far away raises the second counter
		// to 1 and leaves its yaw fixed.
		Assert.Equal(y, gear.transform.eulerAngles.y);
	}

	[Fact]
	public void ClawShuttlesOnTheMoveLeverThenDropsAndReloadsANewCrate()
	{
		TKTheClaw claw = null;
		TKLever move = null, drop = null;
		Level(() =>
		{
			move = Lever("move");
			drop = Lever("drop");
			GameObject go = Obj("claw", new Vector3(0, 5, 0));
			go.transform.rotation = Quaternion.Euler(0, 195, 0);
			claw = go.AddComponent<TKTheClaw>();
			claw.MoveReceiver = move;
			claw.DropReceiver = drop;
			claw.leftClaw = Obj("left", Vector3.zero, go.transform).transform;
			claw.rightClaw = Obj("right", Vector3.zero, go.transform).transform;
			claw.leftClaw.rotation = Quaternion.Euler(30, 0, 0);
			claw.rightClaw.rotation = Quaternion.Euler(-30, 0, 0);
			claw.MoveSpeed = 2f;
			claw.ReloadPosition = new Vector3(0, 5, 0);
			claw.MoveRightPosition = new Vector3(4, 5, 0);
			claw.SteelCrate = Obj("steel", new Vector3(50, 0, 0));
			claw.CrateDropPosition = new Vector3(0, 3, 0);
		});
		int[] n = Count(move);
		Host.Frame();
		move.SendMessage("OnTap", Vector3.zero);
		Host.RunFor(2.5f);
		Near(3f, claw.transform.position.x);
		// After a move-lever tap the claw is near x 3 after 2.5 s, and the move lever's two
		// counters both read 1.
		Assert.Equal(new[] { 1, 1 }, n);
		drop.SendMessage("OnTap", Vector3.zero);
		Host.RunFor(0.75f);
		// Within 0.75 s of the drop tap the left claw has opened about 15 degrees while the claw
		// stays at x 3.
		Near(15f, 1f, Quaternion.Angle(claw.leftClaw.rotation, Quaternion.Euler(30, 0, 0)));
		Near(3f, claw.transform.position.x);
		Host.RunFor(4f);
		Assert.True(claw.leftClaw.rotation == Quaternion.Euler(30, 0, 0));
		Near(0f, claw.transform.position.x);
		// Four seconds on, the claws are closed and the claw is back at x 0. A clone of the steel
		// crate waits at CrateDropPosition.
		Assert.Equal(new Vector3(0, 3, 0), GameObject.Find("steel(Clone)").transform.position);
	}

	[Fact]
	public void BrokenWallPushesEveryPieceAwayAndRemovesItAfterThreeSeconds()
	{
		GameObject wall = Obj("wall", Vector3.zero);
		wall.AddComponent<AudioSource>();
		wall.AddComponent<TKBreakableWall>();
		GameObject[] pieces = { Box("a", Vector3.zero, Vector3.one), Box("b", Vector3.up, Vector3.one) };
		foreach (var p in pieces) p.transform.parent = wall.transform;
		Host.Frame();
		wall.SendMessage("BreakWall");
		Host.Frame();
		foreach (var p in pieces) Assert.True(p.rigidbody.velocity.z <= -5f);
		Host.RunFor(2.9f);
		Assert.Equal(2, wall.transform.childCount);
		Host.RunFor(0.2f);
		// After BreakWall both pieces move at z velocity -5 or faster. They stay children of the
		// wall until between 2.9 and 3.1 s, then none remain.
		Assert.Equal(0, wall.transform.childCount);
	}
}
