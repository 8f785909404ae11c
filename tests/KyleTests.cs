/*
 * These tests drive Kyle's controller and the TKCamera through the simulated Host. Each test
 * builds a level with Level or Old, then feeds touches, button presses or direct controller calls,
 * and advances time with Frame, Frames or RunFor. The tests then assert on positions, camera
 * flags, audio one-shots and Host.Exceptions. Level fills the shared fields _ctl, _kyle and _cam,
 * which the Kyle property, Press and TwoFingers read, so Level or Old must run first. _type
 * chooses which controller class Level adds; Old sets it before calling Level.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Kyle walks, jumps and dies by touches and buttons; the camera follows, pans and zooms.</summary>
public class KyleTests : World
{
	/// <summary>
	/// Screen points used for touches. One finger at Right walks Kyle toward +x in these tests, and
	/// TwoFingers puts the second finger at Left, 600 px away.
	/// </summary>
	static readonly Vector2 Right = new Vector2(700, 400), Left = new Vector2(100, 400);
	TKThirdPersonController _kyle;
	/// <summary>
	/// Level reads this for AddComponent and for the reflection loop. xUnit makes a fresh instance
	/// for each test, so the value Old sets lasts for that test only.
	/// </summary>
	Type _type = typeof(TKThirdPersonController);
	/// <summary>
	/// Dynamic, so the same calls reach whichever controller class _type names. _kyle is the same
	/// component seen through an as-cast, so it is null for the older controller classes.
	/// </summary>
	dynamic _ctl;
	TKCamera _cam;
	/// <summary>
	/// Goes through _ctl rather than _kyle, so it works for every controller class.
	/// </summary>
	Transform Kyle { get { return ((Component)_ctl).transform; } }

	/// <summary>GameState, Kyle (feet at x, 0) with every clip, the main camera with TKCamera, a touch
	/// layer, and blocks given as x0, x1, top, bottom.</summary>
	void Level(params float[] blocks)
	{
		Host.Build(() =>
		{
			// Blocks are read four values at a time. For example, Level(-10, 10, 0, -1) makes one
			// box centered at (0, -0.5, 0) with size (20, 1, 2), so its top is at y = 0.
			for (int i = 0; i < blocks.Length; i += 4)
			{
				// The center is the midpoint of each pair and the height is top minus bottom; the
				// depth is always 2.
				Box("block", new Vector3((blocks[i] + blocks[i + 1]) / 2, (blocks[i + 2] + blocks[i + 3]) / 2, 0), new Vector3(blocks[i + 1] - blocks[i], blocks[i + 2] - blocks[i + 3], 2));
			}
			new GameObject("GameState").AddComponent<TKGameState>();
			// Distance 10, height 2 and xOffset 0 match this start point of (0, 2, -10), so the
			// camera begins where it would already sit behind Kyle at the origin.
			GameObject cam = Obj("Main Camera", new Vector3(0, 2, -10));
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			_cam = cam.AddComponent<TKCamera>();
			_cam.distance = 10;
			_cam.xOffset = 0;
			_cam.height = 2;
			// Both colliders are raised one unit with Kyle's transform at the origin. Old undoes
			// this for the backup controller.
			GameObject k = PlayerBody(Vector3.zero);
			((CharacterController)k.collider).center = Vector3.up;
			k.AddComponent<BoxCollider>().center = Vector3.up;
			k.AddComponent<AudioSource>();
			var anim = k.AddComponent<Animation>();
			Component ctl = k.AddComponent(_type);
			_ctl = ctl;
			_kyle = ctl as TKThirdPersonController;
			// Every public AnimationClip field gets a 0.5 s clip, added to Animation under the
			// field's name, so a check such as IsPlaying("deathAnimation") can find it. Every
			// AudioClip[] field gets one 1 s clip named after the field, which is how tests find
			// "clipJump" among the one-shots.
			foreach (var f in _type.GetFields())
			{
				if (f.FieldType == typeof(AnimationClip)) { var c = new AnimationClip(f.Name, 0.5f); anim.AddClip(c, f.Name); f.SetValue(ctl, c); }
				if (f.FieldType == typeof(AudioClip[])) f.SetValue(ctl, new[] { new AudioClip(f.Name, 1f) });
			}
			// The mask 1 << 9 selects layer 9, the layer the tests give to draggable crates.
			new GameObject("Touch").AddComponent<TKTouchLayer>().draggableLayer = 1 << 9;
		});
	}

	/// <summary>
	/// A touch at Right walks right (dir 1), and the Left button walks left (dir -1). After 0.18 s
	/// only the button has moved Kyle. After another second he is past 1.2 units and the camera
	/// past 0.5. Once released he settles and then stays put.
	/// </summary>
	[Theory]
	[InlineData(false, 1)]
	[InlineData(true, -1)]
	public void TouchOrMoveButtonWalksKyleAndTheCameraFollowsUntilReleased(bool button, int dir)
	{
		Level(-10, 10, 0, -1);
		GameObject b = new GameObject("Left");
		b.AddComponent<TKMoveButton>().buttonDirection = TKMoveButton.MoveDirection.Left;
		new GameObject("UI").AddComponent<UICamera>();
		Host.Frame();
		if (button) UICamera.Press(b, true); else Host.TouchDown(0, Right);
		Host.RunFor(0.18f);
		// With a touch, x is still exactly 0 at this point; with the button it has already
		// changed.
		Assert.Equal(button, Kyle.position.x != 0f);
		Host.RunFor(1f);
		Assert.True(Kyle.position.x * dir > 1.2f);
		Assert.True(_cam.transform.position.x * dir > 0.5f);
		if (button) UICamera.Press(b, false); else Host.TouchUp(0);
		// The first half second lets him stop. The next half second must leave x unchanged to two
		// decimals.
		Host.RunFor(0.5f);
		float x = Kyle.position.x;
		Host.RunFor(0.5f);
		Assert.Equal(x, Kyle.position.x, 2);
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// This expects finger 0 to be down at Right already; it adds finger 1 at Left. With pan, both
	/// fingers move 30 px right per frame. Otherwise finger 0 moves -50 and finger 1 moves +50, so
	/// after five frames they sit at 450 and 350, closing from 600 px apart to 100.
	/// </summary>
	void TwoFingers(bool pan)
	{
		Host.TouchDown(1, Left);
		Host.Frame();
		for (int i = 1; i <= 5; i++)
		{
			Host.TouchMove(0, Right + new Vector2((pan ? 30 : -50) * i, 0));
			Host.TouchMove(1, Left + new Vector2((pan ? 30 : 50) * i, 0));
			Host.Frame();
		}
		Host.RunFor(0.5f);
	}

	/// <summary>
	/// The camera event depends on a 2 s time event. A pan or pinch made before the dependency
	/// completes must not complete ev, but the same gesture made afterwards must.
	/// </summary>
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TwoFingerDragPansAndStopsWalkingPinchZoomsAndCameraEventWaitsForDependency(bool pan)
	{
		Level(-10, 10, 0, -1);
		var dependency = new GameObject("wait").AddComponent<TKTimeEvent>();
		dependency.Dependencies = new TKGameEvent[0];
		dependency.ElapsedTime = 2;
		var ev = new GameObject("camera event").AddComponent<TKMoveCameraEvent>();
		ev.Dependencies = new TKGameEvent[] { dependency };
		ev.CompleteOnPan = pan;
		ev.CompleteOnZoom = !pan;
		// Kyle walks for 0.6 s first, so the test can show that a drag stops him while a pinch
		// leaves him walking.
		Host.TouchDown(0, Right);
		Host.RunFor(0.6f);
		Vector3 cam = _cam.transform.position;
		TwoFingers(pan);
		Assert.Equal(pan, _kyle.GetSpeed() < 0.1f);
		Assert.Equal(pan, _cam.HasPanned);
		Assert.Equal(!pan, _cam.HasZoomed);
		// The closing pinch pulls the camera back from z = -10 to -25; a pan leaves z alone and
		// moves the camera over half a unit left.
		Assert.Equal(pan ? -10 : -25, _cam.transform.position.z, 1);
		Assert.Equal(pan, _cam.transform.position.x < cam.x - 0.5f);
		// Lifting finger 1 and then dragging finger 0 further right must not start walking again.
		Host.TouchUp(1);
		Host.Frame();
		Host.TouchMove(0, Right + new Vector2(200, 0));
		Host.RunFor(0.3f);
		Assert.True(_kyle.GetSpeed() < 0.1f);
		Host.TouchUp(0);
		Host.RunFor(1f);
		// By now more than the 2 s of ElapsedTime have passed, yet the earlier gestures still do
		// not count toward ev.
		Assert.True(dependency.IsCompleted());
		Assert.False(ev.IsCompleted());
		// A fresh touch followed by the same gesture now completes ev.
		Host.TouchDown(0, Right);
		TwoFingers(pan);
		Assert.True(ev.IsCompleted());
	}

	[Theory]
	[InlineData(3, 5, 1, 1)] // drop, then a ledge within reach across the gap
	[InlineData(3, 50, 1, 0)] // drop, ledge too far
	[InlineData(20, 3, 1, 1)] // low wall
	[InlineData(20, 3, 3.1f, 0)] // wall above jumpHeight
	public void AtAnEdgeOrWallKyleJumpsOnlyWhereHeCanLand(float floorEnd, float x0, float top, float endY)
	{
		// The floor runs from -10 to floorEnd with its top at 0, and a second block 20 wide starts
		// at x0 with its top at `top`. For example, (3, 5, 1, 1) leaves a 2-unit gap before a
		// block 1 unit up, and Kyle must end at y = 1.
		Level(-10, floorEnd, 0, -1, x0, x0 + 20, top, -1);
		Host.TouchDown(0, Right);
		Host.RunFor(4f);
		Assert.Equal(endY, Kyle.position.y, 1);
		// clipNoJump is expected only where there is a gap (floorEnd < x0) and Kyle stays down. A
		// wall that is too high plays neither clip.
		Assert.Equal(floorEnd < x0 && endY == 0, Kyle.audio.oneShots.Any(c => c.name == "clipNoJump"));
		Assert.Equal(endY > 0, Kyle.audio.oneShots.Any(c => c.name == "clipJump"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void StickyPlatformCarriesKyleAndACrate()
	{
		Level();
		// With no blocks, the platform is the only floor: its top is at y = 0, and the sticky
		// trigger box fills y 0..1 above it as a child.
		GameObject platform = Box("platform", new Vector3(0, -0.5f, 0), new Vector3(4, 1, 2));
		GameObject sticky = Box("sticky", new Vector3(0, 0.5f, 0), new Vector3(4, 1, 2), true);
		sticky.transform.parent = platform.transform;
		sticky.AddComponent<TKStickyPlatform>();
		GameObject crate = Crate("crate", new Vector3(1.2f, 0.5f, 0));
		crate.layer = 9;
		crate.tag = "Moveable";
		Host.Frames(2);
		for (int i = 0; i < 50; i++)
		{
			// Fifty steps of (0.02, 0.02) move the platform by (1, 1). That should take Kyle from
			// the origin to (1, 1, 0) and the crate from (1.2, 0.5) to (2.2, 1.5).
			platform.transform.position += new Vector3(0.02f, 0.02f, 0);
			Host.Frame();
		}
		// Twenty more frames with the platform at rest check that neither Kyle nor the crate
		// drifts afterwards.
		Host.Frames(20);
		Assert.True((Kyle.position - new Vector3(1, 1, 0)).magnitude < 1e-3f, Kyle.position.ToString("F4"));
		Assert.True((crate.transform.position - new Vector3(2.2f, 1.5f, 0)).magnitude < 1e-3f, crate.transform.position.ToString("F4"));
	}

	[Fact]
	public void StickyPlatformTakesKyleOnceThroughBothItsTriggerAndItsCollider()
	{
		Level();
		GameObject platform = Box("platform", new Vector3(0, -0.5f, 0), new Vector3(4, 1, 2));
		// This trigger is centered one unit above a platform centered at y = -0.5, so it covers y
		// 0..1, where Kyle stands. Together with the solid collider, that gives the platform two
		// contacts with him.
		var trigger = platform.AddComponent<BoxCollider>();
		trigger.isTrigger = true;
		trigger.center = Vector3.up;
		trigger.size = new Vector3(4, 1, 2);
		platform.AddComponent<Rigidbody>().isKinematic = true;
		platform.AddComponent<TKStickyPlatform>();
		Host.Frames(2);
		platform.transform.position += Vector3.right;
		Host.Frames(2);
		// A one-unit move of the platform must move Kyle by exactly 1, meaning he is carried once
		// and not once for each collider.
		Assert.Equal(1f, Kyle.position.x, 3);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DeathStopsKyleAndGameStateShowsGameOver()
	{
		Level(-10, 10, 0, -1);
		// The fire box covers x 1.5..2.5. Kyle must stop with x between 0.9 and 1.1 and then not
		// move for a second.
		Box("fire", new Vector3(2, 1, 0), new Vector3(1, 2, 2), true).AddComponent<TKDeathTrigger>();
		// The popup starts at y = 10 with its spring off; Kyle's death must bring it to the
		// origin.
		GameObject popup = Obj("popup", new Vector3(0, 10, 0));
		popup.AddComponent<SpringPosition>().enabled = false;
		popup.AddComponent<TKGameOverPopup>();
		Host.TouchDown(0, Right);
		Host.RunFor(2f);
		float x = Kyle.position.x;
		Host.RunFor(1f);
		Assert.InRange(x, 0.9f, 1.1f);
		Assert.Equal(x, Kyle.position.x);
		Assert.True(Kyle.animation.IsPlaying("deathAnimation"));
		Assert.Equal(Vector3.zero, popup.transform.position);
	}

	[Theory]
	[InlineData(30, 0)]
	[InlineData(-30, 0)]
	[InlineData(0, 30)]
	[InlineData(0, -30)]
	public void ArrowMarkerStaysOnScreen(float x, float y)
	{
		Level();
		GameObject arrow = Obj("arrow", new Vector3(x, y, 0));
		arrow.AddComponent<TKArrowMarker>();
		Host.Frames(2);
		// A marker placed 30 units off in any direction must end inside the viewport, allowing a
		// 0.01 margin. For horizontal offsets it faces yaw 180 when the target is to the right and
		// 0 when it is to the left.
		Vector3 p = Camera.main.WorldToViewportPoint(arrow.transform.position);
		Assert.InRange(p.x, -0.01f, 1.01f);
		Assert.InRange(p.y, -0.01f, 1.01f);
		if (x != 0) Assert.Equal(x > 0 ? 180 : 0, arrow.transform.eulerAngles.y, 1);
	}

	[Fact]
	public void DraggingACrateToTheScreenEdgeScrollsTheCameraInsteadOfWalking()
	{
		Level(-10, 10, 0, -1);
		// The crate is on layer 9, the touch layer's draggable mask. A touch that starts on it
		// drags the crate instead of walking Kyle.
		GameObject crate = Box("crate", new Vector3(2, 0.5f, 0), Vector3.one);
		crate.layer = 9;
		Vector2 at = Camera.main.WorldToScreenPoint(crate.transform.position);
		Host.TouchDown(0, at);
		// Each frame runs before the next move, for a drag of 20 px a frame and 600 px in all. The
		// camera must scroll while Kyle stays at x = 0.
		for (int i = 1; i <= 30; i++)
		{
			Host.Frame();
			Host.TouchMove(0, at + new Vector2(20 * i, 0));
		}
		Assert.True(_cam.transform.position.x > 0.5f);
		Assert.Equal(0f, Kyle.position.x);
	}

	// Older controller copies: Kyle walks by the button messages; the backup copy takes his
	// position at the capsule's middle.

	/// <summary>Level with the given controller on Kyle.</summary>
	void Old(Type t, params float[] blocks)
	{
		_type = t;
		Level(blocks);
		// Only the backup controller needs the changes below.
		if (t != typeof(TKThirdPersonController_backup)) return;
		// Kyle is lifted to y = 1 and both collider centers go back to zero. This keeps the body
		// at the same world height Level gave it with center (0, 1, 0) at the origin.
		Kyle.position = Vector3.up;
		((CharacterController)Kyle.collider).center = Vector3.zero;
		Kyle.GetComponent<BoxCollider>().center = Vector3.zero;
	}

	/// <summary>Holds the walk input toward dir, or releases it for 0.</summary>
	void Press(int dir)
	{
		// The current controller takes a finger press at x = dir * 1000 and a release for 0. Older
		// controllers get their right or left button handlers with a null argument, and 0 releases
		// both.
		if (_kyle != null && dir == 0) _kyle.onFingerMovementRelease();
		else if (_kyle != null) _kyle.onFingerMovementPress(new Vector3(dir * 1000, 0, 0));
		else if (dir == 0) { _ctl.onRightReleased(null); _ctl.onLeftReleased(null); }
		else if (dir > 0) _ctl.onRightPressed(null);
		else _ctl.onLeftPressed(null);
	}

	/// <summary>
	/// Kyle walks right for a second, both buttons are released, then left is pressed. A second
	/// later x must be over a unit short of where he turned.
	/// </summary>
	[Theory]
	[InlineData(typeof(TKThirdPersonController_backup))]
	[InlineData(typeof(TKThirdPersonController_012613))]
	public void OlderControllersTurnBackWhenTheOtherButtonIsPressedAtFullSpeed(Type t)
	{
		Old(t, -20, 20, 0, -1);
		Press(1);
		Host.RunFor(1f);
		float x = Kyle.position.x;
		Press(0);
		Press(-1);
		Host.RunFor(1f);
		Assert.True(Kyle.position.x < x - 1f, Kyle.position.ToString("F2"));
	}

	/// <summary>
	/// Counts calls of PlayerFallDamage on Kyle's object; one fall must produce exactly one call.
	/// </summary>
	class FallDamage : MonoBehaviour
	{
		public int count;
		void PlayerFallDamage() { count++; }
	}

	[Theory]
	[InlineData(typeof(TKThirdPersonController_backup))]
	[InlineData(typeof(TKThirdPersonController_012613))]
	public void OlderControllersDealFallDamageOnLandingFromAHeight(Type t)
	{
		Old(t, -10, 10, 0, -1);
		// Kyle is placed 8 units above the floor top, so he falls and lands once within the 2 s.
		Kyle.position += new Vector3(0, 8, 0);
		var damage = Kyle.gameObject.AddComponent<FallDamage>();
		Host.RunFor(2f);
		Assert.Equal(1, damage.count);
	}

	[Theory]
	[InlineData(-1, -0.4f, 3, 6)]
	[InlineData(0.4f, 1, -6, -3)]
	public void BackupLedgeJumpAtAngleZeroLandsByTheNearEdge(float f0, float f1, float x0, float x1)
	{
		Old(typeof(TKThirdPersonController_backup), f0, f1, 0, -1);
		int dir = x0 > 0 ? 1 : -1;
		// The floor is a 0.6-wide strip on one side of the origin. The ledge block spans x0..x1
		// with its top at y = -2, and dir follows the sign of x0.
		var ledge = new LedgeJumpEvent { CanJump = true, Direction = dir > 0 ? ledgeTrigger.TriggerDirection.Right : ledgeTrigger.TriggerDirection.Left };
		ledge.HitObject = Box("ledge", new Vector3((x0 + x1) / 2, -2.5f, 0), new Vector3(x1 - x0, 1, 2)).transform;
		Press(dir);
		_ctl.OnHitLedge(ledge);
		Press(0);
		Host.RunFor(2f);
		// The walk is pressed, the ledge hit is reported by hand, and then the input is released.
		// Kyle must end at y = -1 with |x| between 3 and 4, at the ledge's near edge.
		Assert.Equal(-1f, Kyle.position.y, 1);
		Assert.InRange(Kyle.position.x * dir, 3f, 4f);
	}

	[Theory]
	[InlineData(typeof(TKThirdPersonController_backup), false)]
	[InlineData(typeof(TKThirdPersonController_backup), true)]
	[InlineData(typeof(TKThirdPersonController_012613), false)]
	[InlineData(typeof(TKThirdPersonController_012613), true)]
	[InlineData(typeof(TKThirdPersonController), true)]
	public void HiddenKyleHoldsStillAndGoesOnWhenShown(Type t, bool hop)
	{
		// With hop, a 0.8-high block starts at x = 3, so Kyle soon jumps; without it the block
		// starts at 20. The loop waits up to 100 frames for a jump and stops early once one
		// starts.
		Old(t, -10, 20, 0, -1, hop ? 3 : 20, 25, 0.8f, -1);
		new GameObject("rootJoint").AddComponent<SkinnedMeshRenderer>();
		Press(1);
		for (int i = 0; i < 100 && !_ctl.IsJumping(); i++) Host.Frame();
		Host.Frames(3);
		// While hidden, Kyle must move less than 0.01 over a second.
		_ctl.HidePlayer();
		Host.RunFor(0.5f);
		Vector3 p = Kyle.position;
		Host.RunFor(1f);
		Assert.True((Kyle.position - p).magnitude < 0.01f, Kyle.position.ToString("F2"));
		// For hop, the input is released before he is shown again. After ShowPlayer he must not be
		// jumping: with hop he comes down below the frozen point, and without it he walks on by
		// more than half a unit.
		if (hop) Press(0);
		_ctl.ShowPlayer();
		Host.RunFor(0.5f);
		Assert.False(_ctl.IsJumping());
		Assert.True(hop ? Kyle.position.y < p.y : Kyle.position.x > p.x + 0.5f, Kyle.position.ToString("F2"));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// This builds only the camera and touch layer, with no Kyle, to check that panning still works
	/// and throws nothing.
	/// </summary>
	[Fact]
	public void TouchLayerWithoutKyleStillPansTheCamera()
	{
		Host.Build(() =>
		{
			GameObject cam = Obj("Main Camera", new Vector3(0, 2, -10));
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			_cam = cam.AddComponent<TKCamera>();
			new GameObject("Touch").AddComponent<TKTouchLayer>();
		});
		// TwoFingers expects finger 0 to be down already.
		Host.TouchDown(0, Right);
		Host.Frame();
		TwoFingers(true);
		Assert.True(_cam.HasPanned);
		Assert.Empty(Host.Exceptions);
	}
}
