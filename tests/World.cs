using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of every test: an empty engine world, its own save folder, billing reset. Helpers build the
/// objects a scene would hold.
/// </summary>
public abstract class World : IDisposable
{
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "tk-tests-" + Guid.NewGuid().ToString("N"));

	protected World()
	{
		Host.Reset();
		Host.Echo = false;
		TKUtil.IS_DEBUG = false;
		JCloudDocument.Folder = SaveFolder;
		Unibiller.ResetForTest();
	}

	public void Dispose()
	{
		Host.Reset();
		if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
	}

	protected static GameObject Obj(string name, Vector3 position, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	/// <summary>A box collider of the given size at position (a solid floor, wall or trigger volume).</summary>
	protected static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false)
	{
		GameObject go = Obj(name, position);
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = trigger;
		return go;
	}

	/// <summary>A crate: box collider and rigidbody of the given mass.</summary>
	protected static GameObject Crate(string name, Vector3 position, float mass = 1f)
	{
		GameObject go = Box(name, position, Vector3.one);
		go.AddComponent<Rigidbody>().mass = mass;
		return go;
	}

	/// <summary>The player's body as triggers see it: an object tagged Player with a CharacterController.</summary>
	protected static GameObject PlayerBody(Vector3 position)
	{
		GameObject go = Obj("Kyle", position);
		go.tag = "Player";
		go.AddComponent<CharacterController>();
		return go;
	}
}
