// Stand-in for Unity's 2D physics, plain: circle and box colliders (no rotation), overlap tests,
// trigger messages after each fixed step and ray casts. No collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum RigidbodySleepMode2D { NeverSleep, StartAwake, StartAsleep }

	/// <summary>
	/// isKinematic and sleepMode are only stored: nothing here moves a body or lets it sleep, while
	/// Unity simulates a non-kinematic body under gravity.
	/// </summary>
	public sealed class Rigidbody2D : Component
	{
		public bool isKinematic;
		public RigidbodySleepMode2D sleepMode = RigidbodySleepMode2D.StartAwake;
	}

	public abstract class Collider2D : Behaviour
	{
		static int count;
		internal readonly int seq = ++count;
		public bool isTrigger;
		public Vector2 offset;
		internal Vector2 Center => transform.TransformPoint(offset);
		internal abstract Vector2 Extents { get; }
		public Bounds bounds => new Bounds(Center, (Vector3)Extents * 2);
		/// <summary>
		/// Tests the two shapes for overlap at the moment of the call, whereas Unity answers from
		/// the contacts found in the last physics step.
		/// </summary>
		public bool IsTouching(Collider2D other) => other != null && Physics2D.Overlap(this, other);

		// The rigidbody on this object or the nearest ancestor, which the collider moves with.
		internal Rigidbody2D Body
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
				{
					var body = t.gameObject.GetComponent<Rigidbody2D>();
					if (body != null) return body;
				}
				return null;
			}
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal float Radius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
		internal override Vector2 Extents => new Vector2(Radius, Radius);
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Extents { get { var s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2; } }
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance;
	}

	public static class Physics2D
	{
		internal static List<(Collider2D, Collider2D)> contacts = new List<(Collider2D, Collider2D)>();
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		// The project's layer collision matrix, which the host sets up.
		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			ignoredLayers.Add((layer1, layer2));
			ignoredLayers.Add((layer2, layer1));
		}

		internal static bool Overlap(Collider2D a, Collider2D b) => Overlap(a is CircleCollider2D, a.Center, a.Extents, b is CircleCollider2D, b.Center, b.Extents);

		// A circle's extents are its radius on both axes.
		static bool Overlap(bool circleA, Vector2 ca, Vector2 ea, bool circleB, Vector2 cb, Vector2 eb)
		{
			if (circleA && circleB) return Vector2.Distance(ca, cb) < ea.x + eb.x;
			if (!circleA && !circleB) return Math.Abs(ca.x - cb.x) < ea.x + eb.x && Math.Abs(ca.y - cb.y) < ea.y + eb.y;
			if (circleB) { (ca, cb) = (cb, ca); (ea, eb) = (eb, ea); }
			var closest = new Vector2(Math.Clamp(ca.x, cb.x - eb.x, cb.x + eb.x), Math.Clamp(ca.y, cb.y - eb.y, cb.y + eb.y));
			return Vector2.Distance(ca, closest) < ea.x;
		}

		static List<Collider2D> Colliders() => Host.Objects.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

		// After a fixed step: enter, stay and exit messages for each overlapping pair of which one is
		// a trigger and one moves with a rigidbody (not both with the same one).
		internal static void Step()
		{
			var cols = Colliders();
			var bodies = cols.Select(c => c.Body).ToArray();
			var centers = cols.Select(c => c.Center).ToArray();
			var extents = cols.Select(c => c.Extents).ToArray();
			var now = new List<(Collider2D, Collider2D)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider2D a = cols[i], b = cols[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					Rigidbody2D ra = bodies[i], rb = bodies[j];
					if (ReferenceEquals(ra, null) && ReferenceEquals(rb, null) || !ReferenceEquals(ra, null) && ReferenceEquals(ra, rb)) continue;
					if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
					if (Overlap(a is CircleCollider2D, centers[i], extents[i], b is CircleCollider2D, centers[j], extents[j]))
						now.Add(a.seq < b.seq ? (a, b) : (b, a));
				}
			var before = contacts;
			contacts = now;
			foreach (var pair in now)
				Notify(pair, before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
			// A pair with a destroyed collider gets no exit message here, while Unity, with its
			// default callbacksOnDisable setting, sends OnTriggerExit2D when a collider is
			// destroyed.
			foreach (var pair in before.Except(now))
				if (pair.Item1 && pair.Item2) Notify(pair, "OnTriggerExit2D");
		}

		static void Notify((Collider2D, Collider2D) pair, string message)
		{
			Send(pair.Item1, pair.Item2, message);
			Send(pair.Item2, pair.Item1, message);
		}
		static void Send(Collider2D self, Collider2D other, string message)
		{
			if (!self || !other) return;
			var targets = self.gameObject.GetComponents<MonoBehaviour>().ToList();
			var body = self.Body;
			if (body != null && body.gameObject != self.gameObject) targets.AddRange(body.gameObject.GetComponents<MonoBehaviour>());
			foreach (var t in targets)
				if (t.enabled && t.gameObject.activeInHierarchy) Engine.Send(t, message, other);
		}

		/// <summary>
		/// No layer mask is taken, so colliders on every layer are hit, including Ignore Raycast,
		/// which Unity's RaycastAll skips by default.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (var c in Colliders())
			{
				float t; Vector2 normal;
				if (c is CircleCollider2D circle ? HitCircle(origin, dir, circle.Center, circle.Radius, out t, out normal)
					: HitBox(origin, dir, c.Center, c.Extents, out t, out normal))
					if (t <= distance) hits.Add(new RaycastHit2D { collider = c, point = origin + dir * t, normal = normal, distance = t });
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static bool HitCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t, out Vector2 normal)
		{
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d), k = Vector2.Dot(m, m) - r * r;
			normal = -1 * d; t = 0;
			if (k <= 0) return true;
			float disc = b * b - k;
			if (b > 0 || disc < 0) return false;
			t = -b - MathF.Sqrt(disc);
			normal = (o + d * t - c).normalized;
			return true;
		}

		static bool HitBox(Vector2 o, Vector2 d, Vector2 c, Vector2 e, out float t, out Vector2 normal)
		{
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			normal = -1 * d; t = 0;
			Vector2 enterNormal = normal;
			for (int axis = 0; axis < 2; axis++)
			{
				float oa = axis == 0 ? o.x : o.y, da = axis == 0 ? d.x : d.y, lo = (axis == 0 ? c.x - e.x : c.y - e.y), hi = (axis == 0 ? c.x + e.x : c.y + e.y);
				if (Math.Abs(da) < 1e-8f) { if (oa < lo || oa > hi) return false; continue; }
				float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
				float sign = -1;
				if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1; }
				if (t1 > tmin) { tmin = t1; enterNormal = axis == 0 ? new Vector2(sign, 0) : new Vector2(0, sign); }
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0) return false;
			if (tmin <= 0) return true;
			t = tmin; normal = enterNormal;
			return true;
		}
	}
}
