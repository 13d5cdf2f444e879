// Stand-in for the Unity engine: 3D physics for the car module (Physics.Raycast, Collider, BoxCollider, Rigidbody, Collision, ContactPoint, RaycastHit, ForceMode).
// Only box colliders exist (oriented by their transform, scaled by lossyScale). As in PhysX, a ray
// does not report a box its origin is inside. Rigidbodies are integrated each fixed
// step by PhysicsLoop.cs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1
	}

	public struct RaycastHit
	{
		internal Collider hitCollider;
		internal Vector3 hitPoint;
		internal Vector3 hitNormal;
		internal float hitDistance;

		public Collider collider { get { return hitCollider; } }
		public Vector3 point { get { return hitPoint; } }
		public Vector3 normal { get { return hitNormal; } }
		public float distance { get { return hitDistance; } }
	}

	public struct ContactPoint
	{
		internal Vector3 contactPoint;
		internal Vector3 contactNormal;

		public Vector3 point { get { return contactPoint; } }
		/// <summary>Points out of the other collider, towards the object receiving the message.</summary>
		public Vector3 normal { get { return contactNormal; } }
	}

	/// <summary>What OnCollisionEnter/Stay/Exit receive: the other side of the contact.</summary>
	public class Collision
	{
		internal Rigidbody otherBody;
		internal ContactPoint[] contactPoints = new ContactPoint[0];
		internal Vector3 relative;

		public Rigidbody rigidbody { get { return otherBody; } }
		public ContactPoint[] contacts { get { return contactPoints; } }
		/// <summary>Velocity of the other side minus this side's, before the contact was resolved.</summary>
		public Vector3 relativeVelocity { get { return relative; } }
	}

	public class Collider : Component
	{
		[NonSerialized]
		internal bool registered;
		[NonSerialized]
		internal int physicsId;

		bool colliderEnabled = true;

		public bool enabled
		{
			get { return colliderEnabled; }
			set
			{
				if (colliderEnabled == value)
				{
					return;
				}
				colliderEnabled = value;
				if (gameObject != null)
				{
					PlayerLoop.RefreshActivation(gameObject);
				}
			}
		}

		internal override bool IsEnabledFlag { get { return colliderEnabled; } }

		/// <summary>The Rigidbody on this object or its nearest ancestor, or null for static colliders.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null)
					{
						return rb;
					}
				}
				return null;
			}
		}

		internal bool IsLive
		{
			get { return !destroyed && colliderEnabled && gameObject != null && gameObject.activeInHierarchy; }
		}

		void OnEnable()
		{
			Physics.Register(this);
		}

		void OnDisable()
		{
			Physics.Unregister(this);
		}
	}

	public class BoxCollider : Collider
	{
		Vector3 boxCenter;
		Vector3 boxSize = Vector3.one;

		public Vector3 center
		{
			get { return boxCenter; }
			set { boxCenter = value; }
		}

		public Vector3 size
		{
			get { return boxSize; }
			set { boxSize = value; }
		}

		/// <summary>The point in box space (centre at 0, unscaled by the transform) of a world point.</summary>
		internal Vector3 ToBox(Vector3 world)
		{
			return transform.InverseTransformPoint(world) - boxCenter;
		}

		/// <summary>The eight world corners.</summary>
		internal Vector3[] WorldCorners()
		{
			Vector3[] corners = new Vector3[8];
			Vector3 h = 0.5f * boxSize;
			for (int i = 0; i < 8; i++)
			{
				Vector3 local = new Vector3((i & 1) == 0 ? -h.x : h.x, (i & 2) == 0 ? -h.y : h.y, (i & 4) == 0 ? -h.z : h.z);
				corners[i] = transform.TransformPoint(boxCenter + local);
			}
			return corners;
		}

		/// <summary>World normal of a box-space face normal (inverse-transpose of rotation times scale).</summary>
		internal Vector3 FaceNormal(int axis, float sign)
		{
			Vector3 s = transform.lossyScale;
			Vector3 n = new Vector3(0, 0, 0);
			if (axis == 0)
			{
				n.x = sign / (s.x == 0 ? 1 : s.x);
			}
			else if (axis == 1)
			{
				n.y = sign / (s.y == 0 ? 1 : s.y);
			}
			else
			{
				n.z = sign / (s.z == 0 ? 1 : s.z);
			}
			return transform.TransformDirection(n).normalized;
		}

		/// <summary>
		/// For a world point inside the box: the world depth to the nearest face and that face's
		/// outward normal. False when the point is outside.
		/// </summary>
		internal bool Penetration(Vector3 world, out float depth, out Vector3 normal)
		{
			depth = 0;
			normal = Vector3.zero;
			Vector3 p = ToBox(world);
			Vector3 h = 0.5f * boxSize;
			Vector3 s = transform.lossyScale;
			float[] pc = { p.x, p.y, p.z };
			float[] hc = { h.x, h.y, h.z };
			float[] sc = { Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z) };
			float best = float.PositiveInfinity;
			int bestAxis = -1;
			float bestSign = 1;
			for (int a = 0; a < 3; a++)
			{
				float gap = hc[a] - Math.Abs(pc[a]);
				if (gap <= 0)
				{
					return false;
				}
				float worldGap = gap * sc[a];
				if (worldGap < best)
				{
					best = worldGap;
					bestAxis = a;
					bestSign = pc[a] >= 0 ? 1 : -1;
				}
			}
			depth = best;
			normal = FaceNormal(bestAxis, bestSign);
			return true;
		}

		/// <summary>Entry distance of a world ray (unit direction) into the box, if it enters within maxDistance from outside.</summary>
		internal bool Ray(Vector3 origin, Vector3 direction, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 o = ToBox(origin);
			Vector3 d = transform.InverseTransformVector(direction);
			Vector3 h = 0.5f * boxSize;
			double[] oc = { o.x, o.y, o.z };
			double[] dc = { d.x, d.y, d.z };
			double[] hc = { h.x, h.y, h.z };
			double tEnter = double.NegativeInfinity;
			double tExit = double.PositiveInfinity;
			int axis = -1;
			double sign = 1;
			for (int a = 0; a < 3; a++)
			{
				if (Math.Abs(dc[a]) < 1e-12)
				{
					if (Math.Abs(oc[a]) > hc[a])
					{
						return false;
					}
					continue;
				}
				double t1 = (-hc[a] - oc[a]) / dc[a];
				double t2 = (hc[a] - oc[a]) / dc[a];
				double s = -1;
				if (t1 > t2)
				{
					double tmp = t1;
					t1 = t2;
					t2 = tmp;
					s = 1;
				}
				if (t1 > tEnter)
				{
					tEnter = t1;
					axis = a;
					sign = s;
				}
				tExit = Math.Min(tExit, t2);
			}
			// Origin inside (tEnter < 0) is not a hit, as in PhysX.
			if (axis < 0 || tEnter > tExit || tEnter < 0 || tEnter > maxDistance)
			{
				return false;
			}
			distance = (float)tEnter;
			normal = FaceNormal(axis, (float)sign);
			return true;
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static int nextId;

		public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);

		internal static void Register(Collider c)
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
			int i = colliders.Count;
			while (i > 0 && colliders[i - 1].physicsId > c.physicsId)
			{
				i--;
			}
			colliders.Insert(i, c);
		}

		internal static void Unregister(Collider c)
		{
			if (c.registered)
			{
				c.registered = false;
				colliders.Remove(c);
			}
		}

		internal static void Register(Rigidbody rb)
		{
			if (!bodies.Contains(rb))
			{
				bodies.Add(rb);
			}
		}

		internal static void Unregister(Rigidbody rb)
		{
			bodies.Remove(rb);
		}

		/// <summary>Nearest box the ray enters within maxDistance; boxes containing the origin are skipped.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0 || !(maxDistance >= 0))
			{
				return false;
			}
			bool found = false;
			foreach (Collider c in colliders)
			{
				BoxCollider box = c as BoxCollider;
				if (box == null || !c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0)
				{
					continue;
				}
				float dist;
				Vector3 normal;
				if (box.Ray(origin, d, found ? hitInfo.hitDistance : maxDistance, out dist, out normal))
				{
					if (!found || dist < hitInfo.hitDistance)
					{
						found = true;
						hitInfo.hitCollider = c;
						hitInfo.hitDistance = dist;
						hitInfo.hitNormal = normal;
						hitInfo.hitPoint = origin + dist * d;
					}
				}
			}
			return found;
		}
	}
}
