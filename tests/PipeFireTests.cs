/*
 * Drives pipes, gas, fire and water particles and flammable objects through simulated frames and
 * checks the results. xUnit builds a new instance for each test, so the constructor rebuilds the
 * level every time: the meter and label go outside Host.Build, then GameState, a floor with Kyle,
 * and three particle templates. Every pipe made by Pipe is handed those templates. Tests then
 * place pipes, crates, piles or ropes, spawn template copies with Spawn, and advance time with
 * Host.Frames or Host.RunFor. They assert on flow, fire state and destruction, and most end by
 * requiring an empty Host.Exceptions.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using End = TKPipeEnd.PipeTypeEnum;
using S = TKPipe.SubstanceType;

/// <summary>Pipes join and carry gas or water; gas burns; fire kills Kyle and burns crates, debris and ropes; water douses.</summary>
public class PipeFireTests : World
{
	/// <summary>
	/// An empty receiver; the tests call OnActivated and OnDeactivated on it directly to switch a
	/// pipe's flow feed on and off.
	/// </summary>
	class Valve : TKReceiver { }
	/// <summary>
	/// Records whether OnLoose reached GameState; the fire test reads lost to see that the fire
	/// killed Kyle.
	/// </summary>
	class Loss : MonoBehaviour { public bool lost; void OnLoose() { lost = true; } }

	/// <summary>
	/// Particle templates shared by every pipe in one test; because each test gets a fresh
	/// instance, a test that edits one (the gas collider centre) affects only itself.
	/// </summary>
	Transform gas, fire, water;
	GameObject kyle;

	// The level around each case: GameState with its energy meter, Kyle on a floor far left, and the
	// particle prefabs (trigger boxes with a kinematic body) kept under an inactive holder.
	public PipeFireTests()
	{
		Obj("lblKU", Vector3.zero).AddComponent<UILabel>();
		GameObject meter = Obj("TK Meter", Vector3.zero);
		meter.AddComponent<UISlider>();
		meter.AddComponent<TKEnergyMeter>();
		GameObject prefabs = Obj("prefabs", Vector3.zero);
		// The holder is inactive, so the templates under it stay idle, while copies from
		// Object.Instantiate have no parent and come out active.
		prefabs.SetActive(false);
		Host.Build(() =>
		{
			GameObject state = Obj("GameState", Vector3.zero);
			state.AddComponent<TKEnergyManager>();
			state.AddComponent<Loss>();
			Box("floor", new Vector3(-20, -1.5f, 0), new Vector3(10, 1, 10));
			kyle = PlayerBody(new Vector3(-20, 0, 0));
			kyle.layer = 8;
			kyle.AddComponent<TKThirdPersonController>();
			gas = Particles<TKGas>(prefabs, new Vector3(2, 2, 1));
			fire = Particles<TKFire>(prefabs, new Vector3(2, 2, 1));
			water = Particles<TKWater>(prefabs, new Vector3(1, 4, 1));
		});
	}

	static Transform Particles<T>(GameObject holder, Vector3 size) where T : TKElemental
	{
		// The trigger box is sized per element: gas and fire cover 2x2, water a tall 1x4 column.
		GameObject go = Box(typeof(T).Name, Vector3.zero, size, true);
		go.transform.parent = holder.transform;
		// A kinematic body gives the trigger overlap events with static colliders without physics
		// pushing it.
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<ParticleSystem>();
		go.AddComponent<T>();
		return go.transform;
	}

	static GameObject Spawn(Transform prefab, Vector3 at)
	{
		return ((Transform)Object.Instantiate(prefab, at, Quaternion.identity)).gameObject;
	}

	/// <summary>A 2x1x1 pipe with its ends one unit out on their own sides. Movable pipes are TK crates.</summary>
	TKPipe Pipe(string name, Vector3 at, S substance, bool flowing, bool movable, params End[] ends)
	{
		GameObject go = Box(name, at, new Vector3(2, 1, 1));
		go.AddComponent<Rigidbody>().isKinematic = !movable;
		if (movable) go.AddComponent<TeleKinesis>();
		var pipe = go.AddComponent<TKPipe>();
		pipe.Substance = substance;
		pipe.IsFlowing = flowing;
		pipe.IsStatic = !movable;
		pipe.GasParticles = gas;
		pipe.FireParticles = fire;
		pipe.WaterParticles = water;
		pipe.PipeEnds = ends.Select(type =>
		{
			// Any end type other than Left, Right or Up is placed below the pipe; for a pipe at
			// (4,0,0), a Left end sits at (3,0,0) and a Right end at (5,0,0).
			Vector3 side = type == End.Left ? Vector3.left : type == End.Right ? Vector3.right : type == End.Up ? Vector3.up : Vector3.down;
			// Ends are small triggers parented to the pipe, so they move with it when it is
			// carried or snapped.
			GameObject e = Box(name + type, at + side, Vector3.one * 0.4f, true);
			e.transform.parent = go.transform;
			var end = e.AddComponent<TKPipeEnd>();
			end.PipeType = type;
			return end;
		}).ToArray();
		return pipe;
	}

	static TeleKinesis FlammableCrate(Vector3 at)
	{
		// Assigned inside the build callback; the method returns whatever the callback stored
		// there.
		TeleKinesis tk = null;
		Host.Build(() =>
		{
			GameObject go = Crate("crate", at);
			go.layer = 9;
			go.rigidbody.useGravity = false;
			go.AddComponent<MeshRenderer>().material.SetFloat("_echoMix", 0f);
			tk = go.AddComponent<TeleKinesis>();
			tk.Flammable = true;
			// The burning loop needs a clip; the doused case later checks that no AudioSource is
			// still playing.
			tk.clipBurningLoop = new AudioClip();
		});
		return tk;
	}

	static bool Emits<T>(TKPipeEnd end) where T : TKElemental
	{
		// ParticleInstance is null while an end emits nothing, so a closed or dry end reads false.
		return end.ParticleInstance != null && end.ParticleInstance.GetComponent<T>() != null;
	}

	[Fact]
	public void MovablePipeSnapsOntoAFlowingEndTakesItsBurningGasAndPassesItOn()
	{
		var valve = new GameObject("valve").AddComponent<Valve>();
		TKPipe a = Pipe("A", Vector3.zero, S.Gas, true, false, End.Right);
		a.IsOnFire = true;
		a.FlowReceiver = valve;
		// B's left end starts at (1.1,0.1,0), 0.1 off A's right end at (1,0,0). Snapping B to
		// (2,0,0) puts its left end on A's end and its right end on C's left end at (3,0,0).
		TKPipe b = Pipe("B", new Vector3(2.1f, 0.1f, 0), S.Water, false, true, End.Left, End.Right);
		TKPipe c = Pipe("C", new Vector3(4, 0, 0), S.Water, false, false, End.Left, End.Right);
		// A full second lets B snap and lets the burning gas pass through B into C.
		Host.RunFor(1f);
		Assert.Equal(new Vector3(2, 0, 0), b.transform.position);
		Assert.False(b.rigidbody.useGravity);
		foreach (TKPipe p in new[] { b, c })
		{
			Assert.True(p.IsFlowing && p.IsOnFire && p.Substance == S.Gas);
		}
		// Joined ends are closed; only C's free right end stays open and emits.
		Assert.False(a.PipeEnds[0].IsOpen || b.PipeEnds[0].IsOpen || b.PipeEnds[1].IsOpen || c.PipeEnds[0].IsOpen);
		Assert.True(Emits<TKFire>(c.PipeEnds[1]));

		// Switching the feed off must stop flow in every downstream pipe within a few frames, and
		// switching it back on restarts it.
		valve.OnDeactivated(null);
		Host.Frames(3);
		Assert.False(b.IsFlowing || c.IsFlowing || c.PipeEnds[1].IsParticleActive);
		valve.OnActivated(null);
		Host.Frames(3);
		Assert.True(b.IsFlowing && c.IsFlowing && Emits<TKFire>(c.PipeEnds[1]));

		// Pulling B out breaks both joints: B and C lose the flow, all the ends reopen, B falls
		// again, and A's own end now emits the fire.
		b.transform.position = new Vector3(10, 0, 0);
		Host.Frames(3);
		Assert.False(b.IsFlowing || c.IsFlowing);
		Assert.True(a.PipeEnds[0].IsOpen && b.PipeEnds[0].IsOpen && c.PipeEnds[0].IsOpen && b.rigidbody.useGravity);
		Assert.True(Emits<TKFire>(a.PipeEnds[0]));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void EndOfTheWrongDirectionDoesNotJoin()
	{
		TKPipe a = Pipe("A", Vector3.zero, S.Gas, true, false, End.Right);
		// B's Down end lands at (1,0.1,0), right beside A's Right end, yet the two ends do not
		// face each other, so no join is expected.
		TKPipe b = Pipe("B", new Vector3(1, 1.1f, 0), S.Gas, false, true, End.Down);
		Host.Frames(3);
		Assert.False(b.IsFlowing);
		Assert.True(a.PipeEnds[0].IsOpen && b.PipeEnds[0].IsOpen && b.rigidbody.useGravity);
	}

	[Fact]
	public void GasMeetingABurningCrateSetsThePipeOnFireAndWaterPutsItOut()
	{
		// Relative to its own position, the 2-wide cloud then spans x -2.3 to -0.3, so a cloud
		// spawned at the left end (x -1) reaches the crate at -2.2.
		gas.GetComponent<BoxCollider>().center = new Vector3(-1.3f, 0, 0); // the cloud drifts out of the end
		TKPipe pipe = Pipe("P", Vector3.zero, S.Gas, true, false, End.Left);
		pipe.gameObject.layer = 10;
		// With gravity off, the crate stays level with the gas until it is lit.
		TeleKinesis crate = FlammableCrate(new Vector3(-2.2f, 0, 0));
		var valve = new GameObject("valve").AddComponent<Valve>();
		Pipe("W", new Vector3(0, 2.5f, 0), S.Water, false, false, End.Down).FlowReceiver = valve;
		Host.Frames(3);
		Assert.True(Emits<TKGas>(pipe.PipeEnds[0]));
		Assert.False(pipe.IsOnFire);

		// Lighting the crate must ignite the gas touching it, which sets the whole pipe on fire
		// within half a second.
		crate.HitFireOrLaser();
		Host.RunFor(0.5f);
		Assert.True(pipe.IsOnFire && Emits<TKFire>(pipe.PipeEnds[0]));

		// The crate is moved away first so it cannot relight the gas once water from W has put the
		// pipe out.
		crate.transform.position = new Vector3(20, 0, 0);
		valve.OnActivated(null);
		Host.Frames(3);
		Assert.False(pipe.IsOnFire);
		Assert.True(Emits<TKGas>(pipe.PipeEnds[0]));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FireReachingKyleKillsHim()
	{
		// The 2-wide fire spans x -19 to -17, so Kyle's position only enters it after the move to
		// -19.3.
		Spawn(fire, new Vector3(-18, 0, 0));
		Host.Frames(2);
		Assert.False(GameObject.Find("GameState").GetComponent<Loss>().lost);
		kyle.transform.position = new Vector3(-19.3f, 0, 0);
		Host.Frames(2);
		Assert.True(GameObject.Find("GameState").GetComponent<Loss>().lost);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FireSetsAFlammableCrateAlightAndItBurnsUp15sAfterUnlessWaterPutsItOut(bool doused)
	{
		TeleKinesis crate = FlammableCrate(new Vector3(1.2f, 0, 0));
		Spawn(fire, Vector3.zero);
		Host.Frames(2);
		Assert.True(crate.IsOnFire);
		if (doused)
		{
			// The 1-wide water column spans x 8.5 to 9.5, and the crate at 9.8 is expected to
			// overlap it.
			Spawn(water, new Vector3(9, 0, 0));
			crate.transform.position = new Vector3(9.8f, 0, 0);
			Host.RunFor(1f);
			crate.HitFireOrLaser(); // lit again while it stays in the water
			Host.RunFor(1f);
			Assert.False(crate.IsOnFire || crate.GetComponents<AudioSource>().Any(a => a.isPlaying));
			crate.transform.position = new Vector3(20, 0, 0);
			crate.HitFireOrLaser(); // out of the water: it burns up 15 s from now
		}
		// The 15 s burn counts from the latest lighting. In the doused case the clock restarts at
		// the relight outside the water, so the crate still burns at 14.9 s and is gone by 16.9 s.
		Host.RunFor(14.9f);
		Assert.True(crate != null && crate.IsOnFire);
		Host.RunFor(2f);
		// Unity's overloaded == makes a destroyed object compare equal to null.
		Assert.True(crate == null);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PipeWithoutTelekinesisJoinsAFeedThatFlowsLaterAndLeavesIt()
	{
		var valve = new GameObject("valve").AddComponent<Valve>();
		TKPipe a = Pipe("A", Vector3.zero, S.Water, false, false, End.Right);
		a.FlowReceiver = valve;
		TKPipe b = Pipe("B", new Vector3(2.1f, 0.1f, 0), S.Water, false, false, End.Left);
		b.IsStatic = false; // carried by a lift, not by telekinesis
		Host.Frames(3);
		valve.OnActivated(null);
		Host.Frames(3);
		Assert.True(b.IsFlowing);
		b.transform.position = new Vector3(10, 0, 0);
		Host.Frames(3);
		Assert.False(b.IsFlowing);
		Assert.True(a.PipeEnds[0].IsOpen && b.PipeEnds[0].IsOpen);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void FireBurnsADebrisPileAway()
	{
		GameObject pile = Box("pile", new Vector3(1.2f, 0, 0), Vector3.one);
		pile.layer = 10;
		// The pile gets a Fire object to show; it is expected to sink below y 0 within five frames
		// and be destroyed within another second.
		pile.AddComponent<TKDebrisPile>().Fire = new GameObject("flames");
		Spawn(fire, Vector3.zero);
		Host.Frames(5);
		Assert.True(pile.transform.position.y < 0);
		Host.RunFor(1f);
		Assert.True(pile == null);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void FireOrLaserOnABurnableRopeDropsTheCratesHungOnIt(bool laser)
	{
		var rope = new GameObject("rope").AddComponent<QuickRope2>();
		GameObject link = Box("link", new Vector3(0, 2, 0), Vector3.one);
		link.layer = 10;
		link.AddComponent<TKBurnableRope>().parentRope = rope;
		TeleKinesis crate = FlammableCrate(Vector3.zero);
		crate.IsOnRope = true;
		// The crate hangs on the rope only through attachedObjects and IsOnRope. Burning the link
		// must destroy the rope, clear IsOnRope and let the crate fall below y -0.1.
		rope.attachedObjects.Add(new RopeAttachedObject { go = crate.gameObject });
		if (laser)
		{
			// The laser sits at height 2 and faces +x, so its ray runs through the link at
			// (0,2,0).
			GameObject emitter = Obj("laser", new Vector3(-5, 2, 0));
			emitter.transform.rotation = Quaternion.LookRotation(Vector3.right);
			emitter.AddComponent<RayEmitter>();
		}
		else Spawn(fire, new Vector3(1.2f, 2, 0));
		Host.Frames(10);
		Assert.True(rope == null);
		Assert.False(crate.IsOnRope);
		Assert.True(crate.transform.position.y < -0.1f);
		Assert.Empty(Host.Exceptions);
	}
}
