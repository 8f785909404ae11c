/*
 * Builds a two-pan scale with three reading lights, puts crates or Kyle on its pans, and checks
 * which light is lit, which material each light shows and where the arms rest. Build wires each
 * light's receiver to the lit array, so AssertReads can check a position against the events, the
 * materials and ArmY.
 */
using UnityEngine;
using Xunit;

/// <summary>The scale weighs what lies on its pans.</summary>
public class ScaleTests : DeviceWorld
{
	/// <summary>
	/// Reading position 0 is the bottom light, 1 the middle and 2 the top.
	/// </summary>
	static readonly string[] Lights = { "light bottom", "light middle", "light top" };
	/// <summary>
	/// Right-arm local heights for positions 0 to 2; on the default scale the left arm mirrors them
	/// as ArmY[2 - position].
	/// </summary>
	static readonly float[] ArmY = { -0.045f, 0.35f, 0.61f };
	TKScale scale;
	readonly bool[] lit = new bool[3];

	void Build(TKScale.ScaleTypeEnum type, float weightPerPosition = 1f)
	{
		GameObject go = Obj("scale", Vector3.zero);
		scale = go.AddComponent<TKScale>();
		scale.ScaleType = type;
		scale.WeightPerPosition = weightPerPosition;
		scale.GreenMaterial = new Material();
		scale.RedMaterial = new Material();
		foreach (var arm in new[] { "left arm", "right arm" })
		{
			GameObject pan = Box(arm, new Vector3(arm == "left arm" ? -2 : 2, 0, 0), new Vector3(2, 0.2f, 2));
			pan.transform.parent = go.transform;
			pan.AddComponent<TKScalePan>();
		}
		for (int i = 0; i < 3; i++)
		{
			GameObject light = Obj(Lights[i], Vector3.zero, go.transform);
			light.AddComponent<MeshRenderer>();
			var r = light.AddComponent<TKScaleReceiver>();
			// Copies i so each handler writes its own slot instead of the loop variable's final
			// value.
			int k = i;
			r.OnActivate += t => lit[k] = true;
			r.OnDeactivate += t => lit[k] = false;
		}
	}

	void AssertReads(int position)
	{
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal(i == position, lit[i]);
			Assert.Same(i == position ? scale.GreenMaterial : scale.RedMaterial, scale.transform.Find(Lights[i]).renderer.material);
		}
		Assert.Equal(ArmY[position], scale.transform.Find("right arm").localPosition.y, 3);
		if (scale.ScaleType == TKScale.ScaleTypeEnum.DefaultScale) Assert.Equal(ArmY[2 - position], scale.transform.Find("left arm").localPosition.y, 3);
	}

	static void Load(float x, float y, float mass)
	{
		// A mass of zero or less adds no crate, so a case can leave a pan or the top empty.
		if (mass > 0) Crate("crate", new Vector3(x, y, 0), mass).AddComponent<TeleKinesis>();
	}

	/// <summary>
	/// Traced cases: 1 against 1 balances at 1, a heavier left pan gives 2, and an extra crate on
	/// the right gives 0. On the Weight scale, 1.5 on the right reads 1 and 2 reads 0.
	/// </summary>
	[Theory]
	[InlineData(TKScale.ScaleTypeEnum.DefaultScale, 1f, 1f, 0f, 1)]
	[InlineData(TKScale.ScaleTypeEnum.DefaultScale, 2f, 1f, 0f, 2)]
	[InlineData(TKScale.ScaleTypeEnum.DefaultScale, 1f, 1f, 1f, 0)]
	[InlineData(TKScale.ScaleTypeEnum.Weight, 0f, 1f, 0.5f, 1)]
	[InlineData(TKScale.ScaleTypeEnum.Weight, 0f, 2f, 0f, 0)]
	public void ScaleWeighsTheCratesAndTheirPassengersOnItsPans(TKScale.ScaleTypeEnum type, float left, float right, float onTop, int position)
	{
		Level(() =>
		{
			Build(type);
			Load(-2, 1.5f, left);
			Load(2, 1.5f, right);
			Load(2, 2.6f, onTop);
		});
		Host.RunFor(3f);
		AssertReads(position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PlayerOnTheStickyTriggerWeighsTenAtTheNextHalfSecondReportUntilHeLeaves()
	{
		GameObject crate = null;
		Level(() =>
		{
			// The crate at z 1.2 overhangs the right pan's edge at z 1; alone, with 5 per
			// position, it reads 2.
			crate = Crate("crate", new Vector3(2, 1.5f, 1.2f), 2);
			crate.AddComponent<TeleKinesis>();
			Build(TKScale.ScaleTypeEnum.Weight, 5f);
			GameObject sticky = Box("sticky", new Vector3(2, 1, 0), new Vector3(2, 1, 2), true);
			sticky.transform.parent = scale.transform.Find("right arm");
			sticky.AddComponent<TKStickyPlatform>().SendMessageToParent = true;
		});
		Host.RunFor(0.6f);
		AssertReads(2);
		Kyle.transform.position = new Vector3(2, 1.5f, 0);
		// The reading changes only on half-second reports: 0.4 s after Kyle arrives it still shows
		// the top, and by 0.5 s it shows the bottom.
		Host.RunFor(0.4f);
		Assert.True(lit[2]);
		Host.RunFor(0.1f);
		Assert.True(lit[0]);
		Host.RunFor(1.5f);
		AssertReads(0);
		// With the crate gone, Kyle's weight alone still reads 0; only his leaving returns the
		// scale to 2.
		crate.transform.position = new Vector3(9, 0, 0);
		Host.RunFor(1f);
		AssertReads(0);
		Kyle.transform.position = new Vector3(2, 9, 0);
		Host.RunFor(2f);
		AssertReads(2);
	}
}
