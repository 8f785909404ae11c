/*
 * Tests the image effects, the line animator, the synapse path animator and the device info label
 * by running frames and inspecting materials, offsets and positions.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>Image effects, the line animator, the synapse path animator and the device info label.</summary>
public class EffectsTests : World
{
	[Theory]
	[InlineData(typeof(SepiaToneEffect), 0f, 0f)]
	[InlineData(typeof(TwirlEffect), 50f, 0.3f)]
	[InlineData(typeof(VortexEffect), 50f, 0.4f)]
	public void EffectBlitsItsMaterialWhenTheCameraRenders(Type effect, float angle, float radius)
	{
		Camera cam = new GameObject("Main Camera").AddComponent<Camera>();
		var fx = (ImageEffectBase)cam.gameObject.AddComponent(effect);
		Host.Frame();
		Host.Render(cam);
		Assert.Equal(new[] { fx.EffectMaterial }, Graphics.blits);
		// The angle set in degrees is stored in radians (50 degrees is about 0.873). The
		// centre/radius vector is checked only for effects that have a radius.
		Assert.Equal(angle * Mathf.Deg2Rad, fx.EffectMaterial.GetFloat("_Angle"), 4);
		if (radius > 0f) Assert.Equal(new Vector4(0.5f, 0.5f, radius, radius), fx.EffectMaterial.GetVector("_CenterRadius"));
	}

	[Fact]
	public void LineAnimatorScrollsBothTexturesAndWraps()
	{
		LineRenderer line = new GameObject("line").AddComponent<LineRenderer>();
		line.materials = new[] { new Material { mainTexture = new Texture2D(1, 1) }, new Material { mainTexture = new Texture2D(1, 1) } };
		line.gameObject.AddComponent<TKLineAnimator>().SecondTextureScrollSpeed = 0.6f;
		Host.RunFor(1f);
		Assert.Equal(new Vector2(-0.5f, -0.6f), new Vector2(line.materials[0].mainTextureOffset.x, line.materials[1].mainTextureOffset.x));
		Host.RunFor(1.5f);
		// The first texture scrolls at 0.5 per second and the second at the set 0.6, wrapping into
		// (-1, 0]. After 2.5 s, -1.25 wraps to about -0.25 and -1.5 to about -0.5.
		Assert.InRange(line.materials[0].mainTextureOffset.x, -0.27f, -0.22f);
		Assert.InRange(line.materials[1].mainTextureOffset.x, -0.52f, -0.47f);
	}

	[Fact]
	public void SynapRunsItsPathAfterStartDelayAndAgainEveryIterationDelay()
	{
		Vector3 away = new Vector3(9, 9, 9), end = new Vector3(4, 0, 0);
		GameObject go = Obj("synap", away);
		var synap = go.AddComponent<SynapAnimator>();
		synap.PathNodes = new[] { Vector3.zero, end };
		synap.Duration = 0.5f;
		synap.StartDelay = 1f;
		synap.IterationDelay = 2f;
		Host.RunFor(0.9f);
		Assert.Equal(away, go.transform.position);
		Host.RunFor(0.3f);
		Assert.InRange(go.transform.position.x, 0.1f, 3.9f);
		Host.RunFor(0.5f);
		Assert.Equal(end, go.transform.position);
		go.transform.position = away;
		Host.RunFor(1.2f);
		// The first run starts after the 1 s StartDelay and ends 0.5 s later at the end node. With
		// the object moved off the path, the next run starts between 2.9 and 3.1 s and begins near
		// the first node.
		Assert.Equal(away, go.transform.position);
		Host.RunFor(0.2f);
		Assert.InRange(go.transform.position.x, 0f, 1f);
	}

	[Fact]
	public void DeviceInfoShowsTheDeviceInItsLabel()
	{
		UILabel label = new GameObject("label").AddComponent<UILabel>();
		new GameObject("info").AddComponent<DeviceInfo>().infoLabel = label;
		Host.Frame();
		foreach (string part in new[] { SystemInfo.deviceModel, SystemInfo.operatingSystem, SystemInfo.graphicsDeviceName })
			Assert.Contains(part, label.text);
	}
}
