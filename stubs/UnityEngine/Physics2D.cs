// Stand-in for UnityEngine (Unity 4/5 2D physics), as little as the run needs: bodies move by velocity, box bounds, trigger messages, ray and circle queries, layers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		[SerializeField] bool m_IsKinematic;
		// Made kinematic, a body stops; then it moves by the velocity it is given (the bots run so, a paused player stands).
		public bool isKinematic
		{
			get { return m_IsKinematic; }
			set { if (value) { velocity = Vector2.zero; angularVelocity = 0; } m_IsKinematic = value; }
		}
		[SerializeField] float m_Rotation;

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public float rotation { get { return m_Rotation; } set { MoveRotation(value); } }
		public void MovePosition(Vector2 p) { position = p; }
		public void MoveRotation(float angle) { m_Rotation = angle; transform.eulerAngles = new Vector3(0, 0, angle); }
		public void AddTorque(float torque) { angularVelocity += torque; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		// The body it belongs to: on its object or a parent, as Unity attaches colliders.
		internal Rigidbody2D body
		{
			get { for (var t = transform; t != null; t = t.parent) { var r = t.gameObject.GetComponent<Rigidbody2D>(); if (r != null) return r; } return null; }
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1), offset;
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				var abs = new Vector3(Math.Abs(s.x), Math.Abs(s.y), 1);
				return new Bounds(transform.position + Vector3.Scale(offset, s), Vector3.Scale(size, abs));
			}
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 point { get; internal set; }
		public float distance { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D
	{
		static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		static List<Collider2D> Colliders()
		{
			return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider2D>()).Where(c => c.enabled).ToList();
		}

		// After FixedUpdate: bodies move by velocity (a kinematic one too); then trigger enter / stay / exit for each pair where
		// one is a trigger and one has a body (not both kinematic), sent to the behaviours of both objects.
		internal static void Step()
		{
			float dt = Time.deltaTime;
			foreach (var rb in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody2D>()).ToList())
			{
				rb.position += rb.velocity * dt;
				if (rb.angularVelocity != 0) rb.rotation += rb.angularVelocity * dt;
			}
			var all = Colliders();
			var now = new HashSet<Tuple<Collider2D, Collider2D>>();
			var bodies = all.Select(c => c.body).ToList();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					if (bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]) continue;
					if (bodies[i] != null && bodies[j] != null && bodies[i].isKinematic && bodies[j].isKinematic) continue;   // as Unity: kinematic pairs never touch
					if (!all[i].isTrigger && !all[j].isTrigger) continue;
					if (all[i].bounds.Intersects(all[j].bounds)) now.Add(Tuple.Create(all[i], all[j]));
				}
			foreach (var p in now) Send(p, touching.Contains(p) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) Send(p, "OnTriggerExit2D");
			touching = now;
		}

		static void Send(Tuple<Collider2D, Collider2D> p, string message)
		{
			Tell(p.Item1, p.Item2, message);
			Tell(p.Item2, p.Item1, message);
		}

		static void Tell(Collider2D to, Collider2D other, string message)
		{
			if (to.destroyed || !to.gameObject.activeInHierarchy) return;
			foreach (var b in to.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (b.awoken && !b.destroyed) b.Message(message, other);
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			var d = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders())
			{
				var b = c.bounds;
				float tmin = 0, tmax = distance;
				if (!Slab(origin.x, d.x, b.min.x, b.max.x, ref tmin, ref tmax) || !Slab(origin.y, d.y, b.min.y, b.max.y, ref tmin, ref tmax)) continue;
				hits.Add(new RaycastHit2D { collider = c, distance = tmin, point = origin + d * tmin });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static bool Slab(float o, float d, float min, float max, ref float tmin, ref float tmax)
		{
			if (Math.Abs(d) < 1e-6f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			tmin = Math.Max(tmin, Math.Min(t1, t2));
			tmax = Math.Min(tmax, Math.Max(t1, t2));
			return tmin <= tmax;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			return Colliders().Where(c =>
			{
				var b = c.bounds;
				var closest = new Vector2(Mathf.Clamp(point.x, b.min.x, b.max.x), Mathf.Clamp(point.y, b.min.y, b.max.y));
				return Vector2.Distance(closest, point) <= radius;
			}).ToArray();
		}

		internal static void Reset() { touching.Clear(); }
	}

	public static class LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Coin", "Obstacle", "ammunition" };
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}
}
