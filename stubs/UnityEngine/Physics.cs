// Part of the engine stand-in (namespace UnityEngine): colliders with world bounds, rays against
// them, triggers, rigid bodies and the character controller, as little as the callers need.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
		internal bool Live { get { return enabled && !m_destroyed && !m_asset && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				Quaternion r = transform.rotation;
				// The box turned by the transform, then bounded on the world axes.
				Vector3 ex = r * new Vector3(s.x * 0.5f, 0, 0), ey = r * new Vector3(0, s.y * 0.5f, 0), ez = r * new Vector3(0, 0, s.z * 0.5f);
				Vector3 e = new Vector3(Mathf.Abs(ex.x) + Mathf.Abs(ey.x) + Mathf.Abs(ez.x), Mathf.Abs(ex.y) + Mathf.Abs(ey.y) + Mathf.Abs(ez.y), Mathf.Abs(ex.z) + Mathf.Abs(ey.z) + Mathf.Abs(ez.z));
				return new Bounds(transform.TransformPoint(center), e * 2f);
			}
		}
	}

	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public float radius = 0.5f;
		public float height = 2f;
		public Vector3 center = new Vector3(0f, 1f, 0f);
		[NonSerialized] public bool isGrounded;
		[NonSerialized] public Vector3 velocity;
		public override Bounds bounds
		{
			get { return new Bounds(transform.position + center, new Vector3(radius * 2f, height, radius * 2f)); }
		}

		// Moves one axis at a time and stops an axis at the first solid collider it would enter;
		// resting against a collider is not being inside it.
		public CollisionFlags Move(Vector3 motion)
		{
			CollisionFlags flags = CollisionFlags.None;
			Vector3 start = transform.position;
			if (!Live) { transform.position = start + motion; return flags; }
			List<Collider> all = Physics.All();
			for (int axis = 0; axis < 3; axis++)
			{
				Vector3 step = Vector3.zero;
				step[axis] = motion[axis];
				if (step[axis] == 0f) continue;
				Bounds from = bounds;
				Bounds to = new Bounds(from.center + step, from.size);
				float allowed = step[axis];
				foreach (Collider c in all)
				{
					if (c == this || c.isTrigger || c.transform.IsChildOf(transform)) continue;
					Bounds b = c.bounds;
					if (!Physics.Overlap(to, b) || Physics.Overlap(from, b)) continue;
					float gap = step[axis] > 0f ? b.min[axis] - from.max[axis] : b.max[axis] - from.min[axis];
					if (Mathf.Abs(gap) < Mathf.Abs(allowed)) allowed = gap;
					flags |= axis == 1 ? (step[axis] < 0f ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
				}
				Vector3 p = transform.position;
				p[axis] += allowed;
				transform.position = p;
			}
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			return flags;
		}
	}

	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		[NonSerialized] internal readonly HashSet<Collider> m_touching = new HashSet<Collider>();

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			float m = mode == ForceMode.Acceleration || mode == ForceMode.VelocityChange ? 1f : mass;
			float dt = mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? 1f : Time.fixedDeltaTime;
			velocity += force / m * dt;
		}
		public void AddTorque(Vector3 torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public const int DefaultRaycastLayers = ~4;
		static readonly HashSet<long> s_overlaps = new HashSet<long>();

		internal static List<Collider> All()
		{
			var list = new List<Collider>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) if (((Collider)o).Live) list.Add((Collider)o);
			return list;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		// Nearest collider on the ray within reach, on a layer of the mask, leaving out those the
		// ray starts inside; a ray that starts on a face and goes into the box hits it at once.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				float d = Enter(origin, dir, c.bounds);
				if (d >= 0f && d <= best)
				{
					best = d;
					found = true;
					hitInfo = new RaycastHit { collider = c, distance = d, point = origin + dir * d, normal = -dir };
				}
			}
			return found;
		}

		// How far along the ray it enters the box, or -1 if it misses it or starts inside it.
		static float Enter(Vector3 o, Vector3 d, Bounds b)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < b.min[i] || o[i] > b.max[i]) return -1f;
					continue;
				}
				float t1 = (b.min[i] - o[i]) / d[i], t2 = (b.max[i] - o[i]) / d[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far <= Skin || near < -Skin) return -1f;
			return Mathf.Max(near, 0f);
		}

		const float Skin = 0.001f;
		// Overlapping by more than a hair: touching faces do not count.
		internal static bool Overlap(Bounds a, Bounds b)
		{
			for (int i = 0; i < 3; i++) if (a.min[i] >= b.max[i] - Skin || a.max[i] <= b.min[i] + Skin) return false;
			return true;
		}

		// The share of the move at which a point going by move enters the box, or -1; a point on a
		// face going into the box enters at once, one leaving or sliding along it does not.
		static float Sweep(Vector3 p, Vector3 move, Bounds b)
		{
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(move[i]) < 1e-9f)
				{
					if (p[i] <= b.min[i] + Skin || p[i] >= b.max[i] - Skin) return -1f;
					continue;
				}
				float t1 = (b.min[i] - p[i]) / move[i], t2 = (b.max[i] - p[i]) / move[i];
				near = Mathf.Max(near, Mathf.Min(t1, t2));
				far = Mathf.Min(far, Mathf.Max(t1, t2));
			}
			if (near > far || far <= 1e-6f || near > 1f) return -1f;
			return Mathf.Max(near, 0f);
		}

		// Whether the move takes the box further into the one it overlaps, along the axis of least
		// overlap (the way out).
		static bool Deeper(Bounds a, Vector3 move, Bounds b)
		{
			int axis = 0;
			float least = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float depth = Mathf.Min(a.max[i] - b.min[i], b.max[i] - a.min[i]);
				if (depth < least) { least = depth; axis = i; }
			}
			return b.center[axis] < a.center[axis] ? move[axis] < 0f : move[axis] > 0f;
		}

		static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

		// One physics step: bodies move by velocity and gravity and stop on touching a solid
		// collider; triggers that begin to overlap a collider tell both sides.
		internal static void Step(float dt)
		{
			List<Collider> all = All();
			foreach (Object o in Object.FindObjectsOfType(typeof(Rigidbody)))
			{
				Rigidbody body = (Rigidbody)o;
				Collider own = body.GetComponent<Collider>();
				if (body.isKinematic || own == null || !own.Live) continue;
				if (body.useGravity) body.velocity += gravity * dt;
				Vector3 move = body.velocity * dt;
				Bounds from = own.bounds;
				float t = 1f;
				Collider hit = null;
				foreach (Collider c in all)
				{
					if (c == own || c.isTrigger || c.transform.IsChildOf(body.transform)) continue;
					Bounds b = c.bounds;
					// A body that starts inside a collider (a key dropped at a player's feet, half in
					// the floor) stops rather than sink deeper into it, and may leave it.
					if (Overlap(from, b))
					{
						if (Deeper(from, move, b)) { t = 0f; hit = c; }
						continue;
					}
					b.Expand(from.size);
					float d = Sweep(from.center, move, b);
					if (d >= 0f && d < t) { t = d; hit = c; }
				}
				body.transform.position += move * t;
				var touching = new HashSet<Collider>();
				Bounds now = own.bounds;
				now.Expand(0.02f);
				foreach (Collider c in all)
					if (c != own && !c.isTrigger && !c.transform.IsChildOf(body.transform) && now.Intersects(c.bounds)) touching.Add(c);
				if (hit != null) { touching.Add(hit); body.velocity = Vector3.zero; }
				foreach (Collider c in touching)
					if (!body.m_touching.Contains(c))
					{
						body.velocity = Vector3.zero;
						var contact = new ContactPoint { point = c.bounds.ClosestPoint(now.center) };
						own.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = c, contacts = new[] { contact } }, SendMessageOptions.DontRequireReceiver);
						c.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own, contacts = new[] { contact } }, SendMessageOptions.DontRequireReceiver);
					}
				body.m_touching.Clear();
				body.m_touching.UnionWith(touching);
			}
			var overlaps = new HashSet<long>();
			foreach (Collider trigger in all)
			{
				if (!trigger.isTrigger || !trigger.Live) continue;
				Bounds tb = trigger.bounds;
				foreach (Collider other in all)
				{
					if (other == trigger || other.isTrigger || !other.Live || !tb.Intersects(other.bounds)) continue;
					long key = Key(trigger, other);
					overlaps.Add(key);
					if (s_overlaps.Contains(key)) continue;
					trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
					other.gameObject.SendMessage("OnTriggerEnter", trigger, SendMessageOptions.DontRequireReceiver);
				}
			}
			s_overlaps.Clear();
			s_overlaps.UnionWith(overlaps);
		}
	}
}
