/*
 * Builds switch devices from bare components and checks the events they raise: pressure plates by
 * mass, tag and Kyle's trigger, levers by tap, logic routers, the stepping logic piston, and
 * chains of circuits. DeviceWorld supplies the level with Kyle parked high above everything. Its
 * Count helper returns an array that the receiver's handlers keep updating after it returns, so
 * tests read it after each step.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Scenes for switches, devices and the scale: Kyle, GameState and the energy meter.</summary>
public abstract class DeviceWorld : World
{
	/// <summary>
	/// Set by Level; null in tests that do not call it.
	/// </summary>
	protected GameObject Kyle;

	/// <summary>Builds the objects as a scene load does, with Kyle (controller off), GameState and the meter.</summary>
	protected void Level(Action build)
	{
		Host.Build(() =>
		{
			// Kyle starts 50 units up, away from every device, and tests move him in when they
			// need him near.
			Kyle = PlayerBody(new Vector3(0, 50, 0));
			// The controller exists but is disabled, so its Update does not run while the lever
			// test reads its state.
			Kyle.AddComponent<TKThirdPersonController>().enabled = false;
			new GameObject("GameState").AddComponent<TKEnergyManager>();
			new GameObject("TK Meter").AddComponent<UISlider>().gameObject.AddComponent<TKEnergyMeter>();
			new GameObject("lblKU").AddComponent<UILabel>();
			build();
		});
	}

	/// <summary>Counts a receiver's activations [0] and deactivations [1].</summary>
	protected static int[] Count(TKReceiver r)
	{
		// n[0] counts activations and n[1] deactivations; the handlers write into this array for
		// the rest of the test.
		var n = new int[2];
		r.OnActivate += t => n[0]++;
		r.OnDeactivate += t => n[1]++;
		return n;
	}

	protected static TKScaleReceiver Signal(string name = "signal") { return new GameObject(name).AddComponent<TKScaleReceiver>(); }

	/// <summary>
	/// The default tolerance is 0.1 on either side of the expected value.
	/// </summary>
	protected static void Near(float expected, float actual) { Near(expected, 0.1f, actual); }
	protected static void Near(float expected, float within, float actual) { Assert.InRange(actual, expected - within, expected + within); }

	protected static TKLever Lever(string name, bool unmoveable = false)
	{
		GameObject go = Obj(name, Vector3.zero);
		Obj("lever", Vector3.zero, go.transform).AddComponent<MeshRenderer>();
		Obj("base", Vector3.zero, go.transform).AddComponent<MeshRenderer>();
		// The 2-unit trigger box forwards its trigger events to the lever on the parent.
		Box("trigger", Vector3.zero, new Vector3(2, 2, 2), true).AddComponent<TKSendTriggerToParent>().transform.parent = go.transform;
		var lever = go.AddComponent<TKLever>();
		lever.IsUnmoveable = unmoveable;
		return lever;
	}
}

/// <summary>Pressure plates, levers, logic routers, the logic piston and circuits.</summary>
public class SwitchTests : DeviceWorld
{
	static TKPushButton Plate(float delay = 0)
	{
		GameObject go = Box("plate", Vector3.zero, new Vector3(4, 0.2f, 2));
		go.AddComponent<MeshRenderer>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animation>();
		var p = go.AddComponent<TKPushButton>();
		// The tests expect a 1.9 crate not to press, while crates of 2 and 3 do.
		p.requiredMass = 2;
		p.timeInSeconds = delay;
		p.buttonOn = new Material();
		p.buttonOff = new Material();
		return p;
	}

	[Fact]
	public void HeavyCratesPressThePlateOnceAndTheLastToLeaveReleasesIt()
	{
		TKPushButton plate = Plate();
		int[] n = Count(plate);
		// The two crates press only once; removing the first keeps the plate down, and only the
		// second leaving releases it.
		GameObject a = Crate("a", new Vector3(-1, 1, 0), 2), b = Crate("b", new Vector3(1, 2, 0), 3);
		Host.RunFor(1f);
		Assert.Equal(new[] { 1, 0 }, n);
		Assert.Same(plate.buttonOn, plate.renderer.material);
		a.transform.position = new Vector3(20, 0, 0);
		Host.Frames(2);
		Assert.Equal(new[] { 1, 0 }, n);
		b.transform.position = new Vector3(30, 0, 0);
		Host.Frames(2);
		Assert.Equal(new[] { 1, 1 }, n);
		Assert.Same(plate.buttonOff, plate.renderer.material);
	}

	[Theory]
	[InlineData(1.9f, "Untagged")]
	[InlineData(5f, "NonJumpable")]
	public void LightOrNonJumpableCratesDoNotPress(float mass, string tag)
	{
		int[] n = Count(Plate());
		Crate("c", new Vector3(0, 1, 0), mass).tag = tag;
		Host.RunFor(1f);
		Assert.Equal(0, n[0]);
	}

	[Fact]
	public void KylePressesTheTriggerPlateWhichReleasesAfterItsDelayUnlessHeReturns()
	{
		GameObject kyle = PlayerBody(new Vector3(0, 10, 0));
		TKPushButton plate = Plate(1f);
		int[] n = Count(plate);
		// Kyle presses through a child trigger 1 unit tall above the plate, not through the
		// plate's own collider.
		Box("kyle trigger", new Vector3(0, 0.5f, 0), new Vector3(4, 1, 2), true).AddComponent<PressurePlateTrigger_Kyle>().transform.parent = plate.transform;
		Host.Frame();
		kyle.transform.position = new Vector3(0, 1, 0);
		Host.Frames(2);
		Assert.Equal(new[] { 1, 0 }, n);
		kyle.transform.position = new Vector3(0, 10, 0);
		// Kyle returning 0.5 s after leaving cancels the 1 s release. After his second leave, the
		// release comes only between 0.9 s and 1.1 s later.
		Host.RunFor(0.5f);
		kyle.transform.position = new Vector3(0, 1, 0);
		Host.RunFor(1f);
		Assert.Equal(new[] { 1, 0 }, n);
		kyle.transform.position = new Vector3(0, 10, 0);
		Host.RunFor(0.9f);
		Assert.Equal(0, n[1]);
		Host.RunFor(0.2f);
		Assert.Equal(new[] { 1, 1 }, n);
	}

	[Theory]
	[InlineData(false, false, 1)]
	[InlineData(true, false, 0)]
	[InlineData(true, true, 1)]
	public void TapTogglesTheLeverAndKylePullsUnlessItIsUnmoveableAndHeIsAway(bool unmoveable, bool near, int toggles)
	{
		TKLever lever = null;
		Level(() => lever = Lever("switch", unmoveable));
		int[] n = Count(lever);
		if (near) Kyle.transform.position = Vector3.zero;
		Host.Frames(2);
		// Two taps toggle on and then off, so activations and deactivations each equal the number
		// of toggles that took effect.
		lever.SendMessage("OnTap", Vector3.zero);
		lever.SendMessage("OnTap", Vector3.zero);
		Assert.Equal(new[] { toggles, toggles }, n);
		// Reads the controller's private state by reflection; if the field is renamed, GetField
		// returns null and the call throws.
		object state = typeof(TKThirdPersonController).GetField("_characterState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Kyle.GetComponent<TKThirdPersonController>());
		Assert.Equal(toggles == 1, state.ToString() == "LeverPull");
		// Reset raises one more deactivation even though the lever is already off.
		lever.ResetLever();
		Assert.Equal(toggles + 1, n[1]);
	}

	[Theory]
	[InlineData(TKLogicRouter.LogicOperator.AND, ".+.-.")]
	[InlineData(TKLogicRouter.LogicOperator.OR, "+...-")]
	public void RouterFiresOnlyWhenItsResultChanges(TKLogicRouter.LogicOperator op, string expected)
	{
		TKScaleReceiver a = Signal("a"), b = Signal("b");
		var router = new GameObject("router").AddComponent<TKLogicRouter>();
		router.receivers = new TKReceiver[] { a, b };
		router.logicOperator = op;
		string log = "", step = "";
		router.OnActivate += t => step = "+";
		router.OnDeactivate += t => step = "-";
		Host.Frame();
		// Step resets to a dot before each action, so the log holds one character per action: +
		// for an activation, - for a deactivation, . for none. AND changes only when b turns on
		// and when a turns off; OR changes only with the first on and the last off.
		foreach (Action act in new Action[] { a.ActivateLight, b.ActivateLight, a.ActivateLight, a.DeactivateLight, b.DeactivateLight })
		{
			step = ".";
			act();
			log += step;
		}
		Assert.Equal(expected, log);
	}

	[Theory]
	[InlineData(1.6f, 3)]
	[InlineData(3f, 4)]
	[InlineData(4f, 1)]
	public void LogicPistonStepsByTheRoundedAmountWrapsAndOnlyTheShaftActivatesTheTop(float amount, int step)
	{
		GameObject root = Obj("piston", Vector3.zero);
		Box("Base", Vector3.zero, Vector3.one).transform.parent = root.transform;
		GameObject top = Box("Receiver", new Vector3(0, 3, 0), Vector3.one, true);
		top.transform.parent = root.transform;
		int[] n = Count(top.AddComponent<TKLogicPistonReceiver>());
		GameObject shaft = Box("Shaft", Vector3.zero, new Vector3(0.4f, 1.2f, 0.4f));
		shaft.transform.parent = root.transform;
		shaft.AddComponent<Rigidbody>().isKinematic = true;
		Crate("crate", new Vector3(0, 3, 0)).rigidbody.isKinematic = true;
		TKScaleReceiver signal = Signal();
		var piston = root.AddComponent<TKLogicPiston>();
		piston.receivers = new TKReceiver[] { signal };
		piston.receiverStepAmmount = new[] { amount };
		piston.stepDamping = 10;
		Host.Frame();
		signal.ActivateLight();
		Host.RunFor(2f);
		Assert.Equal(step * 0.5f, shaft.transform.localPosition.y, 2);
		Assert.Equal(step == 4 ? 1 : 0, n[0]);
	}

	static TKCircuit Circuit(float x, bool on = false)
	{
		GameObject go = Box("circuit", new Vector3(x, 0, 0), Vector3.one, true);
		go.AddComponent<Rigidbody>().isKinematic = true;
		var c = go.AddComponent<TKCircuit>();
		c.isActivated = on;
		c.lineRenderers = new[] { Obj("line", Vector3.zero, go.transform).AddComponent<LineRenderer>() };
		// Lines start hidden, and a powered circuit is expected to show them.
		c.lineRenderers[0].gameObject.SetActive(false);
		return c;
	}

	[Fact]
	public void ActiveCircuitPowersTouchingPiecesInTurnAndTheManagerFiresWhenAllAreOn()
	{
		TKCircuit source = Circuit(0, true), b = Circuit(5), c = Circuit(10);
		var manager = new GameObject("manager").AddComponent<TKCircuitManager>();
		manager.Circuits = new[] { source, b, c };
		int[] n = Count(manager);
		Host.Frame();
		// At x 0.9 the two unit boxes overlap, so b takes power from the source; c at 1.8 then
		// overlaps b in turn.
		b.transform.position = new Vector3(0.9f, 0, 0);
		Host.Frames(2);
		Assert.True(b.isActivated && b.lineRenderers[0].gameObject.activeSelf);
		Assert.False(c.isActivated);
		Assert.Equal(0, n[0]);
		c.transform.position = new Vector3(1.8f, 0, 0);
		Host.Frames(2);
		Assert.True(c.isActivated);
		Assert.Equal(1, n[0]);

		// Moving the source away must cut power to b and c, while the source keeps the power it
		// started with.
		source.transform.position = new Vector3(-5, 0, 0);
		Host.Frames(3);
		Assert.False(b.isActivated || c.isActivated || c.lineRenderers[0].gameObject.activeSelf);
		Assert.True(source.isActivated);
	}
}
