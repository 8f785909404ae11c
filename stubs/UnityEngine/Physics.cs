// Stand-in for the Unity engine's physics, kept plain: every collider is an axis-aligned box,
// bodies move by their velocity and rest on solid boxes, overlaps raise trigger and collision
// messages, raycasts hit the nearest box. Written for this project from its callers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126 }

	public class Collider : Component
	{
		bool _enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { var rb = t.GetComponent<Rigidbody>(); if (rb != null) return rb; } return null; }
		}
		/// <summary>
		/// A collider type that does not override this is a unit cube around its object; Unity uses
		/// each collider's real shape.
		/// </summary>
		internal virtual Bounds LocalBox() { return new Bounds(Vector3.zero, Vector3.one); }
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox();
				Vector3 min = local.min, max = local.max;
				Bounds b = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z)));
				}
				return b;
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 p)
		{
			Bounds b = bounds;
			return Vector3.Min(Vector3.Max(p, b.min), b.max);
		}
		internal bool Live { get { return _enabled && !destroyed && go.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox() { return new Bounds(center, size); }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		/// <summary>
		/// A box in place of Unity's capsule; this stub has no slope limit, step offset or skin
		/// width, so any ledge in the way stops a sideways move.
		/// </summary>
		internal override Bounds LocalBox() { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); }
		// The controller is an upright box that does not turn with its object.
		internal Bounds Box()
		{
			Vector3 s = transform.lossyScale;
			Bounds l = LocalBox();
			return new Bounds(transform.position + Vector3.Scale(l.center, s), Vector3.Scale(l.size, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z))));
		}

		public CollisionFlags Move(Vector3 motion)
		{
			List<Collider> solids = Physics.Solids(this).ToList();
			Physics.LiftOut(transform, Box(), solids);
			Vector3 start = transform.position;
			CollisionFlags flags = CollisionFlags.None;
			var hits = new List<ControllerColliderHit>();
			// As the engine does: up, then sideways, then down; a move that does not rise also steps
			// down onto the ground it rests on, so walking level keeps the controller grounded.
			foreach (int axis in motion.y > 0f ? new[] { 1, 0, 2 } : new[] { 0, 2, 1 })
			{
				float d = motion[axis];
				bool probe = axis == 1 && d == 0f;
				if (d == 0f && !probe) continue;
				float sign = probe ? -1f : Mathf.Sign(d);
				Bounds box = Box();
				Collider blocker = null;
				foreach (var c in solids)
				{
					Bounds o = c.bounds;
					if (Physics.Overlap(box, o, -1e-4f)) continue; // already inside: never stuck
					Bounds moved = box;
					moved.center += Axis(axis) * (probe ? -1e-3f : d);
					if (!Physics.Overlap(moved, o, -1e-4f)) continue;
					float allowed = sign > 0 ? o.min[axis] - box.max[axis] : o.max[axis] - box.min[axis];
					if (probe || Mathf.Abs(allowed) <= Mathf.Abs(d)) { d = probe ? 0f : allowed; blocker = c; }
				}
				Vector3 p = transform.position;
				p[axis] += d;
				transform.position = p;
				if (blocker != null)
				{
					if (axis == 1) flags |= sign < 0 ? CollisionFlags.Below : CollisionFlags.Above;
					else flags |= CollisionFlags.Sides;
					Vector3 normal = -Axis(axis) * sign;
					hits.Add(new ControllerColliderHit
					{
						controller = this, collider = blocker, normal = normal, moveDirection = motion.normalized, moveLength = motion.magnitude,
						point = blocker.ClosestPointOnBounds(transform.position)
					});
				}
			}
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			collisionFlags = flags;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			foreach (var h in hits) Scene.Message(gameObject, "OnControllerColliderHit", h);
			return flags;
		}
		static Vector3 Axis(int i) { return i == 0 ? Vector3.right : (i == 1 ? Vector3.up : Vector3.forward); }
	}

	public class ControllerColliderHit
	{
		public CharacterController controller { get; internal set; }
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
		public float moveLength { get; internal set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public float drag;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public Vector3 velocity;
		public RigidbodyConstraints constraints;
		bool _sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// Moves the body at once; Unity moves it during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				default: velocity += force; break;
			}
			_sleeping = false;
		}

		/// <summary>
		/// Bodies never rotate and never bounce: an axis that is blocked stops short and its
		/// velocity is set to zero, where Unity also turns and pushes bodies and applies friction
		/// and bounciness.
		/// </summary>
		internal void Step(float dt)
		{
			if (isKinematic || destroyed || !go.activeInHierarchy) return;
			if (useGravity) velocity += Physics.gravity * dt;
			if (drag > 0f) velocity *= Mathf.Max(0f, 1f - drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			Collider[] own = go.GetComponentsInChildren<Collider>().Where(c => c.Live && !c.isTrigger).ToArray();
			if (own.Length == 0) { transform.position += velocity * dt; return; }
			// what each of the body's boxes can bump into, found once for the whole step
			var solids = own.ToDictionary(mine => mine, mine => Physics.Solids(mine).Where(c => !c.transform.IsChildOf(transform)).ToList());
			foreach (var mine in own) Physics.LiftOut(transform, mine.bounds, solids[mine]);
			for (int axis = 0; axis < 3; axis++)
			{
				float d = velocity[axis] * dt;
				if (d == 0f) continue;
				float allowed = d;
				foreach (var mine in own)
				{
					Bounds box = mine.bounds;
					foreach (var c in solids[mine])
					{
						Bounds o = c.bounds;
						if (Physics.Overlap(box, o, -1e-4f)) continue;
						Bounds moved = box;
						Vector3 shift = Vector3.zero; shift[axis] = allowed;
						moved.center += shift;
						if (!Physics.Overlap(moved, o, -1e-4f)) continue;
						allowed = d > 0 ? Mathf.Max(0f, o.min[axis] - box.max[axis]) : Mathf.Min(0f, o.max[axis] - box.min[axis]);
					}
				}
				Vector3 p = transform.position;
				p[axis] += allowed;
				transform.position = p;
				if (allowed != d) { Vector3 v = velocity; v[axis] = 0f; velocity = v; }
			}
		}
	}

	/// <summary>
	/// Empty here: nothing is joined, unlike Unity's joints, which hold two bodies together.
	/// </summary>
	public class Joint : Component
	{
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly string[] _names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player", "Moveable", "Flammable" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		/// <summary>
		/// Layer names come from this fixed table, where Unity reads them from the project.
		/// </summary>
		public static int NameToLayer(string name) { return Array.IndexOf(_names, name); }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		static readonly HashSet<(int, int)> _ignored = new HashSet<(int, int)>();
		static Dictionary<(Collider, Collider), bool> _contacts = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset() { _ignored.Clear(); _contacts.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }

		internal static bool Overlap(Bounds a, Bounds b, float eps)
		{
			for (int i = 0; i < 3; i++)
			{
				if (a.min[i] > b.max[i] + eps || a.max[i] < b.min[i] - eps) return false;
			}
			return true;
		}

		// A box that a rising platform has moved into from below is lifted onto its top, as the
		// engine pushes bodies out of overlaps; deeper overlaps (more than half the box) are left.
		internal static void LiftOut(Transform body, Bounds box, IEnumerable<Collider> solids)
		{
			float lift = 0f;
			foreach (var c in solids)
			{
				Bounds o = c.bounds;
				if (!Overlap(box, o, -1e-4f)) continue;
				float depth = o.max.y - box.min.y;
				if (depth > 0f && depth <= box.extents.y) lift = Mathf.Max(lift, depth);
			}
			if (lift > 0f) body.position += Vector3.up * lift;
		}

		internal static IEnumerable<Collider> All()
		{
			return Scene.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live).ToList();
		}

		// Solid boxes another collider can bump into: not triggers, not on the same object.
		internal static IEnumerable<Collider> Solids(Collider self)
		{
			return All().Where(c => !c.isTrigger && c.go != self.go && !Ignored(self, c));
		}

		static bool Ignored(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return _ignored.Contains((Math.Min(x, y), Math.Max(x, y)));
		}

		// One physics step: bodies move and rest, then overlaps raise their messages.
		internal static void Step(float dt)
		{
			foreach (var rb in Scene.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList()) rb.Step(dt);
			var now = new Dictionary<(Collider, Collider), bool>();
			var all = All().ToList();
			for (int i = 0; i < all.Count; i++)
			{
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					if (a.go == b.go || Ignored(a, b)) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra != null && ra == rb) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					bool bodyA = ra != null || a is CharacterController, bodyB = rb != null || b is CharacterController;
					if (trigger ? !(bodyA || bodyB) : (ra == null && rb == null)) continue;
					if (!Overlap(a.bounds, b.bounds, trigger ? 0f : 0.01f)) continue;
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					now[key] = trigger;
				}
			}
			var before = _contacts;
			_contacts = now;
			foreach (var pair in now.Keys.ToList())
			{
				string stage = before.ContainsKey(pair) ? "Stay" : "Enter";
				Raise(pair.Item1, pair.Item2, now[pair], stage);
			}
			foreach (var pair in before.Keys)
			{
				if (now.ContainsKey(pair)) continue;
				if (!pair.Item1.Live || !pair.Item2.Live) continue;
				Raise(pair.Item1, pair.Item2, before[pair], "Exit");
			}
		}

		static void Raise(Collider a, Collider b, bool trigger, string stage)
		{
			if (trigger)
			{
				Scene.Message(a.go, "OnTrigger" + stage, b);
				Scene.Message(b.go, "OnTrigger" + stage, a);
				return;
			}
			Vector3 va = a.attachedRigidbody != null ? a.attachedRigidbody.velocity : Vector3.zero;
			Vector3 vb = b.attachedRigidbody != null ? b.attachedRigidbody.velocity : Vector3.zero;
			Vector3 point = b.ClosestPointOnBounds(a.bounds.center);
			Scene.Message(a.go, "OnCollision" + stage, Make(b, va - vb, point, a));
			Scene.Message(b.go, "OnCollision" + stage, Make(a, vb - va, point, b));
		}

		static Collision Make(Collider other, Vector3 rel, Vector3 point, Collider self)
		{
			// The contact normal points from the other box's centre to this one's, not along a
			// surface as in Unity.
			Vector3 n = (self.bounds.center - other.bounds.center).normalized;
			return new Collision { collider = other, relativeVelocity = rel, contacts = new[] { new ContactPoint { point = point, normal = n, thisCollider = self, otherCollider = other } } };
		}

		internal static bool RayBox(Collider c, Ray ray, float maxDistance, float radius, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.bounds;
			// A sphere cast grows the box by the radius on every side, so corners stay square,
			// unlike Unity's rounded sweep.
			b.extents += Vector3.one * radius;
			if (b.Contains(ray.origin) && !OnEntryFace(b, ray)) return false;
			float dist;
			if (!b.IntersectRay(ray, out dist) || dist > maxDistance) return false;
			Vector3 p = ray.GetPoint(dist);
			Vector3 n = Vector3.zero;
			float best = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float dl = Mathf.Abs(p[i] - b.min[i]), dh = Mathf.Abs(p[i] - b.max[i]);
				if (dl < best) { best = dl; n = Vector3.zero; n[i] = -1f; }
				if (dh < best) { best = dh; n = Vector3.zero; n[i] = 1f; }
			}
			hit = new RaycastHit { point = p - ray.direction * 0f - n * radius, normal = n, distance = dist, collider = c };
			return true;
		}

		// A ray that starts on the surface hits the box only when it points into it through every
		// face it starts on (so not from an edge or corner outward, nor grazing along a face); one
		// inside does not.
		static bool OnEntryFace(Bounds b, Ray ray)
		{
			bool enters = false;
			for (int i = 0; i < 3; i++)
			{
				bool low = Mathf.Abs(ray.origin[i] - b.min[i]) < 1e-5f, high = Mathf.Abs(ray.origin[i] - b.max[i]) < 1e-5f;
				if (!low && !high) continue;
				if ((low ? ray.direction[i] : -ray.direction[i]) < 1e-3f) return false;
				enters = true;
			}
			return enters;
		}

		static bool Cast(Ray ray, float radius, out RaycastHit hit, float distance, int mask)
		{
			hit = new RaycastHit();
			bool found = false;
			foreach (var c in All())
			{
				if (c.isTrigger || (mask & (1 << c.go.layer)) == 0) continue;
				RaycastHit h;
				if (RayBox(c, ray, distance, radius, out h) && (!found || h.distance < hit.distance)) { hit = h; found = true; }
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Cast(new Ray(origin, direction), 0f, out hit, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return Cast(new Ray(origin, direction), 0f, out hit, distance, layerMask); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float distance, int layerMask) { return Cast(ray, radius, out hit, distance, layerMask); }
	}
}
