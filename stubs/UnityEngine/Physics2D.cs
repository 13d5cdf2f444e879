// Stand-in for the Unity engine: Physics2D queries (ray, circle and box casts) and RaycastHit2D.
// Casts are exact swept tests against the live colliders (Minkowski sum of the cast shape and the
// collider, then a slab test with rounded corners). Rules, as in Unity with "Queries Start In
// Colliders" and "Queries Hit Triggers" on:
// - a collider passes when it is enabled on an active object, its GameObject's layer is in the
//   mask and minDepth <= its transform's z <= maxDepth; triggers are hit too;
// - a cast that starts overlapping a collider reports it at distance 0, fraction 0, with the normal
//   opposite to the direction and the point nearest to the origin; a zero-length cast (or a zero
//   direction) is therefore an overlap test;
// - shapes that only touch (within TouchTolerance) are not overlapping: a cast moving into the
//   touched surface hits it at distance 0 with the surface normal, one sliding along or moving away
//   does not hit it;
// - hits are sorted by distance (ties keep creation order); only results[0..count-1] are written.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit2D
	{
		internal Collider2D hitCollider;
		internal Vector2 hitPoint;
		internal Vector2 hitNormal;
		internal float hitDistance;
		internal float hitFraction;

		public Collider2D collider { get { return hitCollider; } }
		public Vector2 point { get { return hitPoint; } }
		public Vector2 normal { get { return hitNormal; } }
		public float distance { get { return hitDistance; } }
		public float fraction { get { return hitFraction; } }
	}

	public static class Physics2D
	{
		/// <summary>Penetration up to this depth counts as touching, not overlapping.</summary>
		internal const double TouchTolerance = 1e-4;

		// Live (enabled, active) colliders in creation order, kept by Collider2D.OnEnable/OnDisable.
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		static int nextId;

		struct Candidate
		{
			public Collider2D collider;
			public double distance;
			public double px;
			public double py;
			public double nx;
			public double ny;
		}

		static readonly List<Candidate> candidates = new List<Candidate>();

		public static Vector2 gravity { get; } = new Vector2(0f, -9.81f);

		internal static void Register(Collider2D c)
		{
			if (c.registered)
			{
				return;
			}
			c.registered = true;
			if (c.physicsId == 0)
			{
				c.physicsId = ++nextId;
			}
			// Keep creation order so ties sort the same way every run.
			int i = colliders.Count;
			while (i > 0 && colliders[i - 1].physicsId > c.physicsId)
			{
				i--;
			}
			colliders.Insert(i, c);
		}

		internal static void Unregister(Collider2D c)
		{
			if (!c.registered)
			{
				return;
			}
			c.registered = false;
			colliders.Remove(c);
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			Collect(origin, 0, 0, 0, direction, distance, layerMask, minDepth, maxDepth);
			RaycastHit2D[] one = new RaycastHit2D[1];
			Write(one, distance);
			return one[0];
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth)
		{
			Collect(origin, 0, 0, 0, direction, distance, layerMask, minDepth, maxDepth);
			return Write(results, distance);
		}

		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth)
		{
			Collect(origin, 0, 0, Math.Max(radius, 0f), direction, distance, layerMask, minDepth, maxDepth);
			return Write(results, distance);
		}

		/// <summary>Box cast; the box is axis-aligned (angle is ignored: the game always passes 0).</summary>
		public static int BoxCastNonAlloc(Vector2 origin, Vector2 size, float angle, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth)
		{
			Collect(origin, 0.5 * Math.Abs(size.x), 0.5 * Math.Abs(size.y), 0, direction, distance, layerMask, minDepth, maxDepth);
			return Write(results, distance);
		}

		static bool Passes(Collider2D c, int layerMask, float minDepth, float maxDepth)
		{
			if (!c.IsLive)
			{
				return false;
			}
			if ((layerMask & (1 << c.gameObject.layer)) == 0)
			{
				return false;
			}
			float z = c.transform.position.z;
			return z >= minDepth && z <= maxDepth;
		}

		/// <summary>Fills candidates with every collider the moving shape (half extents mhx, mhy grown by mr) meets.</summary>
		static void Collect(Vector2 origin, double mhx, double mhy, double mr, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth)
		{
			candidates.Clear();
			double ox = origin.x;
			double oy = origin.y;
			double len = Math.Sqrt((double)direction.x * direction.x + (double)direction.y * direction.y);
			bool moving = len > 1e-9 && distance > 0f;
			double dx = len > 1e-9 ? direction.x / len : 0.0;
			double dy = len > 1e-9 ? direction.y / len : 0.0;
			if (double.IsNaN(ox) || double.IsNaN(oy) || double.IsNaN(dx) || double.IsNaN(dy) || double.IsNaN(distance))
			{
				return;
			}
			foreach (Collider2D c in colliders)
			{
				if (!Passes(c, layerMask, minDepth, maxDepth))
				{
					continue;
				}
				Shape2D s = c.WorldShape();
				Shape2D t = new Shape2D(s.cx, s.cy, s.hx + mhx, s.hy + mhy, s.r + mr);
				Candidate hit = new Candidate();
				hit.collider = c;
				if (t.SignedDistance(ox, oy) < -TouchTolerance)
				{
					hit.distance = 0;
					hit.nx = -dx;
					hit.ny = -dy;
					s.ClosestPoint(ox, oy, out hit.px, out hit.py);
				}
				else if (moving && Sweep(t, ox, oy, dx, dy, distance, out hit.distance, out hit.nx, out hit.ny))
				{
					s.ClosestPoint(ox + hit.distance * dx, oy + hit.distance * dy, out hit.px, out hit.py);
				}
				else
				{
					continue;
				}
				int i = candidates.Count;
				while (i > 0 && candidates[i - 1].distance > hit.distance)
				{
					i--;
				}
				candidates.Insert(i, hit);
			}
		}

		static int Write(RaycastHit2D[] results, float distance)
		{
			int n = Math.Min(candidates.Count, results.Length);
			bool finite = distance > 0f && !float.IsInfinity(distance);
			for (int i = 0; i < n; i++)
			{
				Candidate c = candidates[i];
				RaycastHit2D h = new RaycastHit2D();
				h.hitCollider = c.collider;
				h.hitDistance = (float)c.distance;
				h.hitFraction = finite ? (float)(c.distance / distance) : 0f;
				h.hitPoint = new Vector2((float)c.px, (float)c.py);
				h.hitNormal = new Vector2((float)c.nx, (float)c.ny);
				results[i] = h;
			}
			candidates.Clear();
			return n;
		}

		/// <summary>
		/// First contact of the point o moving along the unit vector d with the shape t (the
		/// Minkowski sum), for an origin outside t or touching it. The sweep runs against t shrunk by
		/// TouchTolerance, so a surface only touched is not entered when moving along it, and the
		/// distance is then taken back to t's own outline.
		/// </summary>
		static bool Sweep(Shape2D t, double ox, double oy, double dx, double dy, double maxDist, out double dist, out double nx, out double ny)
		{
			dist = 0;
			nx = 0;
			ny = 0;
			double eps = TouchTolerance;
			double hx = t.hx;
			double hy = t.hy;
			double r = t.r;
			bool roundShrunk = r >= eps;
			if (roundShrunk)
			{
				r -= eps;
			}
			else
			{
				double rest = eps - r;
				r = 0;
				hx = Math.Max(hx - rest, 0);
				hy = Math.Max(hy - rest, 0);
			}
			double lx = ox - t.cx;
			double ly = oy - t.cy;
			double tEnter = double.NegativeInfinity;
			double tExit = double.PositiveInfinity;
			int axis = -1;
			if (!Slab(lx, dx, hx + r, 0, ref tEnter, ref tExit, ref axis) || !Slab(ly, dy, hy + r, 1, ref tEnter, ref tExit, ref axis))
			{
				return false;
			}
			if (tEnter > tExit || tExit < 0 || axis < 0)
			{
				return false;
			}
			double tHit = Math.Max(tEnter, 0);
			double ex = lx + tHit * dx;
			double ey = ly + tHit * dy;
			if (r > 0 && Math.Abs(ex) > hx && Math.Abs(ey) > hy)
			{
				// Entry through a rounded corner: hit the corner's circle instead.
				double kx = ex > 0 ? hx : -hx;
				double ky = ey > 0 ? hy : -hy;
				double px = lx - kx;
				double py = ly - ky;
				double b = px * dx + py * dy;
				double disc = b * b - (px * px + py * py - r * r);
				if (disc < 0 || -b + Math.Sqrt(disc) < 0)
				{
					return false;
				}
				tHit = Math.Max(-b - Math.Sqrt(disc), 0);
				nx = (px + tHit * dx) / r;
				ny = (py + tHit * dy) / r;
				double cosIn = -(dx * nx + dy * ny);
				if (cosIn <= 1e-9)
				{
					return false;
				}
				if (roundShrunk)
				{
					// Same corner on the real outline, radius r + eps.
					double re = r + eps;
					double discReal = b * b - (px * px + py * py - re * re);
					dist = Math.Max(-b - Math.Sqrt(Math.Max(discReal, 0)), 0);
				}
				else
				{
					dist = Math.Max(tHit - eps / cosIn, 0);
				}
			}
			else
			{
				if (axis == 0)
				{
					nx = dx > 0 ? -1 : 1;
				}
				else
				{
					ny = dy > 0 ? -1 : 1;
				}
				double cosIn = Math.Abs(axis == 0 ? dx : dy);
				dist = Math.Max(tHit - eps / cosIn, 0);
			}
			return dist <= maxDist;
		}

		/// <summary>Narrows [tEnter, tExit] by the slab |l + t d| <= h; false when the ray never enters it.</summary>
		static bool Slab(double l, double d, double h, int axisIndex, ref double tEnter, ref double tExit, ref int axis)
		{
			if (Math.Abs(d) < 1e-12)
			{
				return Math.Abs(l) < h;
			}
			double t1 = (-h - l) / d;
			double t2 = (h - l) / d;
			if (t1 > t2)
			{
				double tmp = t1;
				t1 = t2;
				t2 = tmp;
			}
			if (t1 > tEnter)
			{
				tEnter = t1;
				axis = axisIndex;
			}
			if (t2 < tExit)
			{
				tExit = t2;
			}
			return true;
		}
	}
}
