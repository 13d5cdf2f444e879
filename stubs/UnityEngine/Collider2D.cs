// Stand-in for the Unity engine: 2D colliders (box, circle), Rigidbody2D and Collision2D.
// World shapes are axis-aligned: position, offset and lossyScale (and parents) come from the
// Transform; a rotated box uses the world AABB of its rotated corners (exact for multiples of 90°).
using System;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[NonSerialized]
		internal int physicsId;
		[NonSerialized]
		internal bool registered;

		bool trigger;
		Vector2 colliderOffset;

		public bool isTrigger
		{
			get { return trigger; }
			set { trigger = value; }
		}

		public Vector2 offset
		{
			get { return colliderOffset; }
			set { colliderOffset = value; }
		}

		/// <summary>World AABB; the centre's z is the transform's z.</summary>
		public Bounds bounds
		{
			get
			{
				Shape2D s = WorldShape();
				float ex = (float)(s.hx + s.r);
				float ey = (float)(s.hy + s.r);
				return new Bounds(new Vector3((float)s.cx, (float)s.cy, transform.position.z), new Vector3(2f * ex, 2f * ey, 0f));
			}
		}

		public bool OverlapPoint(Vector2 point)
		{
			return WorldShape().SignedDistance(point.x, point.y) <= 0.0;
		}

		internal virtual Shape2D WorldShape()
		{
			Vector3 c = transform.TransformPoint(colliderOffset);
			return new Shape2D(c.x, c.y, 0, 0, 0);
		}

		/// <summary>Enabled, on an active object, not destroyed.</summary>
		internal bool IsLive
		{
			get { return !destroyed && isActiveAndEnabled; }
		}

		void OnEnable()
		{
			Physics2D.Register(this);
		}

		void OnDisable()
		{
			Physics2D.Unregister(this);
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		Vector2 boxSize = new Vector2(1f, 1f);

		public Vector2 size
		{
			get { return boxSize; }
			set { boxSize = value; }
		}

		internal override Shape2D WorldShape()
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(offset);
			Vector3 ax = t.TransformVector(new Vector3(0.5f * boxSize.x, 0f, 0f));
			Vector3 ay = t.TransformVector(new Vector3(0f, 0.5f * boxSize.y, 0f));
			double hx = Math.Abs((double)ax.x) + Math.Abs((double)ay.x);
			double hy = Math.Abs((double)ax.y) + Math.Abs((double)ay.y);
			return new Shape2D(c.x, c.y, hx, hy, 0);
		}
	}

	public sealed class CircleCollider2D : Collider2D
	{
		float circleRadius = 0.5f;

		public float radius
		{
			get { return circleRadius; }
			set { circleRadius = value; }
		}

		/// <summary>The radius is scaled by the larger of |lossyScale.x| and |lossyScale.y|.</summary>
		internal override Shape2D WorldShape()
		{
			Transform t = transform;
			Vector3 c = t.TransformPoint(offset);
			Vector3 s = t.lossyScale;
			double scale = Math.Max(Math.Abs((double)s.x), Math.Abs((double)s.y));
			return new Shape2D(c.x, c.y, 0, 0, circleRadius * scale);
		}
	}

	/// <summary>
	/// Only kinematic use is supported (the game's platforms and magnets): MovePosition moves the
	/// transform at once, velocity and angularVelocity are stored. No dynamic 2D simulation.
	/// </summary>
	public sealed class Rigidbody2D : Component
	{
		bool kinematic;
		[NonSerialized]
		Vector2 linearVelocity;
		[NonSerialized]
		float spin;

		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; }
		}

		public Vector2 velocity
		{
			get { return linearVelocity; }
			set { linearVelocity = value; }
		}

		public float angularVelocity
		{
			get { return spin; }
			set { spin = value; }
		}

		/// <summary>Sets the transform's world x and y immediately (z is kept), so casts made later
		/// in the same step already see the new position.</summary>
		public void MovePosition(Vector2 position)
		{
			Transform t = transform;
			t.position = new Vector3(position.x, position.y, t.position.z);
		}
	}

	/// <summary>Argument of OnCollisionStay2D. The stand-in never sends 2D collision messages (see PhysicsLoop.cs).</summary>
	public class Collision2D
	{
		internal Collider2D other;

		public Collider2D collider { get { return other; } }
	}

	/// <summary>
	/// A world shape: a rectangle of half extents (hx, hy) around (cx, cy), grown by radius r
	/// (a box has r = 0, a circle hx = hy = 0). Sums of such shapes are Minkowski sums.
	/// </summary>
	internal struct Shape2D
	{
		public double cx;
		public double cy;
		public double hx;
		public double hy;
		public double r;

		public Shape2D(double cx, double cy, double hx, double hy, double r)
		{
			this.cx = cx;
			this.cy = cy;
			this.hx = hx;
			this.hy = hy;
			this.r = r;
		}

		/// <summary>Negative inside, zero on the outline, positive outside (Euclidean distance).</summary>
		public double SignedDistance(double px, double py)
		{
			double qx = Math.Abs(px - cx) - hx;
			double qy = Math.Abs(py - cy) - hy;
			double ox = Math.Max(qx, 0.0);
			double oy = Math.Max(qy, 0.0);
			return Math.Sqrt(ox * ox + oy * oy) + Math.Min(Math.Max(qx, qy), 0.0) - r;
		}

		/// <summary>The point of this shape nearest to p (p itself when inside).</summary>
		public void ClosestPoint(double px, double py, out double x, out double y)
		{
			double kx = Math.Max(cx - hx, Math.Min(cx + hx, px));
			double ky = Math.Max(cy - hy, Math.Min(cy + hy, py));
			double dx = px - kx;
			double dy = py - ky;
			double d = Math.Sqrt(dx * dx + dy * dy);
			if (d <= r)
			{
				x = px;
				y = py;
				return;
			}
			x = kx + dx / d * r;
			y = ky + dy / d * r;
		}
	}
}
