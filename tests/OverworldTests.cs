using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The overworld map's nodes, paths and stars, and its camera.</summary>
public class OverworldTests : World
{
	[Fact]
	public void MapShowsUnlockedNodesWithPathsAndEarnedStars()
	{
		// Level i: completed, stars, type; 31 levels so the save is kept. No node is built for L6.
		var levels = new[] { (true, 3, "Level"), (false, 0, "Level"), (false, 0, "Level"), (true, 1, "Level"),
			(false, 0, "Cine"), (false, 0, "Level"), (true, 2, "Level") }.Concat(Enumerable.Repeat((false, 0, "Level"), 24))
			.Select((l, i) => $"{{\"Name\":\"L{i}\",\"Type\":\"{l.Item3}\",\"Completed\":{(l.Item1 ? "true" : "false")},\"Score\":0,\"Stars\":{l.Item2},\"KU\":0}}");
		GlobalGameState.Instance.loadJSONSettings("{\"Game\":{\"CurrentLevel\":0,\"Levels\":[" + string.Join(",", levels)
			+ "]},\"Options\":{\"SFX\":true,\"MinimalHud\":true,\"Vibration\":true},\"isDefaults\":false,\"act2\":false}");
		int[] built = { 0, 1, 2, 3, 4, 5, 7 };
		Host.Build(() =>
		{
			Transform panel = Obj("Panel", Vector3.zero, Obj("UI Root (3D)", Vector3.zero).transform).transform;
			foreach (int i in built)
			{
				GameObject node = Obj("L" + i, Vector3.zero, panel.transform);
				foreach (string c in new[] { "main circle", "Star1", "Star2", "Star3", "Star4" }) Obj(c, Vector3.zero, node.transform);
				node.transform.Find("main circle").gameObject.SetActive(false);
				node.SetActive(false);
				Obj("L" + i + " Path", Vector3.zero, panel).SetActive(false);
			}
			new GameObject("Overworld").AddComponent<TKOverworld>();
		});
		Transform p = GameObject.Find("UI Root (3D)/Panel").transform;
		string Bit(string path) { return p.Find(path).gameObject.activeSelf ? "1" : "0"; }
		var seen = built.Select(i => Bit("L" + i) + Bit("L" + i + " Path") + Bit("L" + i + "/main circle") + " "
			+ string.Concat(Enumerable.Range(1, 4).Select(s => Bit("L" + i + "/Star" + s))));
		Assert.Equal(new[] { "101 1110", "111 0000", "000 1111", "111 1000", "111 1111", "000 1111", "111 0000" }, seen);
		Assert.Empty(Host.Exceptions);
	}

	static TKOverworldCamera Cam(Vector3 position, params Vector3[] flyIn)
	{
		TKOverworldCamera cam = null;
		Host.Build(() =>
		{
			GameObject go = Obj("Camera", position);
			go.AddComponent<Camera>();
			cam = go.AddComponent<TKOverworldCamera>();
			cam.startWaypoints = flyIn;
			cam.enableStartCinematic = flyIn.Length > 0;
			cam.cinematicSpeed = 10f;
		});
		return cam;
	}

	// Two fingers down at a and b, moved by da and db each frame for six frames, then lifted.
	static void TwoFingers(Vector2 a, Vector2 b, Vector2 da, Vector2 db)
	{
		Host.TouchDown(0, a);
		Host.TouchDown(1, b);
		Host.Frame();
		for (int i = 1; i <= 6; i++)
		{
			Host.TouchMove(0, a + da * i);
			Host.TouchMove(1, b + db * i);
			Host.Frame();
		}
		Host.TouchUp(0);
		Host.TouchUp(1);
		Host.Frame();
	}

	[Fact]
	public void FlyInIgnoresAPinchEndsAndStaysAtTheLastWaypoint()
	{
		Vector3 first = new Vector3(-20, 15, -40), last = new Vector3(0, 3, -15);
		TKOverworldCamera cam = Cam(Vector3.zero, first, new Vector3(-10, 8, -30), last);
		Assert.Equal(first, cam.transform.position);
		TwoFingers(new Vector2(412, 384), new Vector2(612, 384), new Vector2(-50, 0), new Vector2(50, 0));
		Host.RunFor(5f);
		Assert.InRange((cam.transform.position - last).magnitude, 0f, 0.8f);
	}

	[Fact]
	public void PinchZoomsUntilTheLimit()
	{
		TKOverworldCamera cam = Cam(new Vector3(0, 3, -15));
		TwoFingers(new Vector2(412, 384), new Vector2(612, 384), new Vector2(-50, 0), new Vector2(50, 0));
		Host.RunFor(2f);
		Assert.Equal(new Vector3(0, 3, -25), cam.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	// A two-finger drag pans 0.02 units a pixel (screen y flipped); an axis holds once the view's
	// edges (as the camera reads them) have passed the clamp rectangle's and the drag heads further out.
	[Theory]
	[InlineData(3f, 6f)]
	[InlineData(17f, 17f)]
	public void TwoFingerDragPansUntilAnEdge(float x, float endX)
	{
		// A drag of (150, 50) px: y pans a unit down; x pans 3 units, unless the view has passed the right edge.
		TKOverworldCamera cam = Cam(new Vector3(x, 3, -15));
		Vector2 step = new Vector2(25, 50 / 6f);
		TwoFingers(new Vector2(412, 384), new Vector2(612, 384), step, step);
		Host.RunFor(2f);
		Assert.Equal(new Vector3(endX, 2, -15), cam.transform.position);
	}

	[Theory]
	[InlineData(1f, 0f, 4.8f, 3f, 5f, 3f)]
	[InlineData(0f, -1f, 0f, 1.2f, 0f, 1f)]
	[InlineData(-1f, 0f, 0f, 3f, -0.5f, 3f)]
	public void ScrollMovesHalfAUnitClampedToTheBounds(float dx, float dy, float x, float y, float endX, float endY)
	{
		TKOverworldCamera cam = Cam(new Vector3(x, y, -15));
		cam.ScrollCamera(new Vector2(dx, dy));
		Host.RunFor(2f);
		Assert.Equal(new Vector3(endX, endY, -15), cam.transform.position);
	}
}
