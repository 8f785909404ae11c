/*
 * Builds the boss arena on the level of LevelEndTests and drives the fight frame by frame through
 * Host. Watch samples the green indicator and the death marker after each frame and records every
 * move, tagged with the smash clip playing at that moment. The crate test pushes a gravity-free
 * telekinesis crate against one part at a time with its hit helper. Arena must run before any test
 * touches the boss or laser fields, because it fills them. The shield test needs only a box and a
 * rock.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boss fight (TKBossScript, TKBossArm, the laser) and the shield (ShieldBrain).</summary>
public class BossTests : World
{
	/// <summary>
	/// Start point for the indicator and the marker. It differs from every x they are later moved
	/// to, so Watch reports their first move.
	/// </summary>
	static readonly Vector3 Hidden = new Vector3(0, -100, 0);
	TKBossScript boss;
	RayEmitter laser;

	/// <summary>The level of LevelEndTests with the boss: arms and head, markers and the laser.</summary>
	void Arena()
	{
		LevelEndTests.LoadSettings();
		LevelEndTests.Level(() =>
		{
			var go = Obj("boss", new Vector3(0, 3, 6.5f));
			var anim = go.AddComponent<Animation>();
			foreach (string clip in new[] { "Idle", "left smash", "right smash", "both hand smash", "dead" }) anim.AddClip(new AnimationClip(clip, 1f), clip);
			laser = Obj("laser", new Vector3(0, 5, 6.5f)).AddComponent<RayEmitter>();
			laser.IsActive = false;
			boss = go.AddComponent<TKBossScript>();
			boss.LaserEmittor = laser;
			boss.GreenIndicator = Obj("green", Hidden).transform;
			boss.DeathTrigger = Obj("marker", Hidden).transform;
			boss.LeftGIPosition = new Vector3(-5, 0, 0);
			boss.RightGIPosition = new Vector3(5, 0, 0);
			boss.LeftDTPosition = new Vector3(-6, 0, 0);
			boss.RightDTPosition = new Vector3(6, 0, 0);
			// Parts get indices 0, 1 and 2 at x -4, 4 and 0, cast in that order to BodyPartEnum.
			// The tests end the fight by hitting part 2.
			int part = 0;
			foreach (float x in new[] { -4f, 4f, 0f })
				Box("part" + part, new Vector3(x, 3, 6.5f), Vector3.one).AddComponent<TKBossArm>().BodyPart = (TKBossArm.BodyPartEnum)part++;
		});
		Host.Frame();
	}

	/// <summary>Each change of the green indicator and death marker, as "green x" / "marker x", with the smash playing then.</summary>
	List<string> Watch(float seconds)
	{
		var seen = new List<string>();
		// A move is recorded only when a position differs from the last one seen. The same
		// expression then updates that baseline.
		Vector3 green = boss.GreenIndicator.position, marker = boss.DeathTrigger.position;
		var anim = boss.GetComponent<Animation>();
		for (float end = Time.time + seconds; Time.time < end; )
		{
			Host.Frame();
			// Left is checked before right, so if both clips play at once the move is tagged left.
			string smash = anim.IsPlaying("left smash") ? " left" : anim.IsPlaying("right smash") ? " right" : "";
			if (boss.GreenIndicator.position != green) seen.Add("green " + (green = boss.GreenIndicator.position).x + smash);
			if (boss.DeathTrigger.position != marker) seen.Add("marker " + (marker = boss.DeathTrigger.position).x + smash);
		}
		return seen;
	}

	[Fact]
	public void BossAlternatesSmashesWithMarkers()
	{
		Arena();
		boss.BossIdle();
		// The first 3.4 s after BossIdle bring no move. The next 12 s show green going to 5 and
		// the marker to -6 during the left smash, both returning to 0, then the mirror round with
		// the right smash.
		Assert.Empty(Watch(3.4f));
		Assert.Equal(new[] { "green 5", "marker -6 left", "green 0", "marker 0", "green -5", "marker 6 right", "green 0", "marker 0" }, Watch(12f));
	}

	[Fact]
	public void CratesBreakTheArmsThenTheLaserSweepsAndTheHeadEndsTheFight()
	{
		Arena();
		GameObject kyle = GameObject.Find("Kyle"), crate = Crate("crate", new Vector3(0, 10, 0));
		kyle.transform.position = new Vector3(3, 0.01f, 0);
		crate.rigidbody.useGravity = false;
		crate.AddComponent<TeleKinesis>();
		var anim = boss.GetComponent<Animation>();
		// Each hit places the crate 0.9 in front of the part and waits two frames for contact. It
		// then lifts the crate to y 10 for two frames, so the next call is a new contact.
		System.Action<int> hit = part =>
		{
			crate.transform.position = GameObject.Find("part" + part).transform.position + new Vector3(0, 0, -0.9f);
			Host.Frames(2);
			crate.transform.position = new Vector3(0, 10, 0);
			Host.Frames(2);
		};
		boss.BossIdle();
		// Hitting part 2 first leaves the head guarded. IsHeadVulnerable turns true only once
		// parts 0 and 1 have both been hit.
		hit(2);
		hit(0);
		Assert.False(boss.IsHeadVulnerable);
		hit(1);
		Assert.True(boss.IsHeadVulnerable);
		Assert.True(anim.IsPlaying("Idle"));

		Host.RunUntil(() => laser.IsActive);
		float start = Time.time;
		Assert.InRange(start, 5.5f, 5.6f);
		Quaternion home = Quaternion.Euler(30, 180, 0), target = Quaternion.LookRotation(new Vector3(10, 0.2f, -1) - laser.transform.position);
		Assert.InRange(Quaternion.Angle(home, laser.transform.rotation), 0f, 0.01f);
		var popup = GameObject.Find("game over").GetComponent<SpringPosition>();
		Host.RunUntil(() => popup.enabled);
		Assert.InRange(Time.time - start, 1f, 3f);
		Host.RunUntil(() => !laser.IsActive);
		// The sweep must take the home-to-target angle divided by 10 seconds, within 0.1 s. That
		// is about 10 degrees a second, ending aimed at the target.
		Assert.InRange(Time.time - start - Quaternion.Angle(home, target) / 10f, -0.1f, 0.1f);
		Assert.InRange(Quaternion.Angle(target, laser.transform.rotation), 0f, 0.01f);

		hit(2);
		Assert.True(anim.IsPlaying("dead"));
		var cleared = GameObject.Find("cleared").GetComponent<SpringPosition>();
		start = Time.time;
		Host.RunUntil(() => cleared.enabled);
		Assert.InRange(Time.time - start, 4.9f, 5.1f);
		Assert.Empty(Host.Exceptions);
	}

	[Theory]
	[InlineData("KyleHitByArm", "game over")]
	[InlineData("EndGame", "cleared")]
	public void ArmHitKillsKyleAndEndGameWins(string message, string screen)
	{
		Arena();
		boss.SendMessage(message);
		Host.RunFor(2f);
		Assert.Equal(Vector3.zero, GameObject.Find(screen).transform.localPosition);
	}

	[Fact]
	public void ShieldShowsHitsInTurnAndCollapsesOnceItsEnergyIsGone()
	{
		var shield = Box("shield", Vector3.zero, new Vector3(2, 2, 2)).AddComponent<ShieldBrain>();
		Material m = shield.gameObject.AddComponent<MeshRenderer>().material;
		GameObject rock = Crate("rock", new Vector3(5, 0, 0));
		rock.rigidbody.useGravity = false;
		Host.Frame();
		var seen = new List<string>();
		for (int i = 0; i < 12; i++)
		{
			rock.transform.position = new Vector3(1.4f, 0, 0);
			Host.Frames(2);
			rock.transform.position = new Vector3(5, 0, 0);
			Host.Frames(2);
			seen.Add(m.GetFloat("_echoHitId") + "/" + m.GetFloat("_echoShieldDown"));
		}
		// _echoHitId cycles 0 to 3 with each hit. _echoShieldDown stays 0 for nine hits and then
		// follows the hit id, and the energy ends at -0.2.
		Assert.Equal("0/0 1/0 2/0 3/0 0/0 1/0 2/0 3/0 0/0 1/1 2/2 3/3", string.Join(" ", seen));
		Assert.Equal(-0.2f, shield.shieldEnergy, 4);
	}
}
