// Stand-in for the Unity engine: the physics step run after each round of FixedUpdate (3D rigidbodies, then 2D trigger messages).
// 3D: every live Rigidbody gets its accumulated forces, torques and impulses, gravity, angularDrag
// (w *= 1 - angularDrag*dt, as PhysX) and Unity's default maxAngularVelocity clamp (7 rad/s),
// then moves its transform. Its box colliders are then pushed out of static box colliders (those
// without a Rigidbody) with an inelastic impulse and friction 0.6 at each penetrating corner, and
// OnCollisionEnter/Stay/Exit go to the body's object and to the static collider's object.
// Boxes of two bodies that touch are only reported, to each body with the other's rigidbody; they
// are not pushed apart.
// 2D: OnTriggerEnter2D/Stay2D/Exit2D are sent for every overlapping (or touching) pair of live
// Collider2D where at least one side isTrigger, to each side's GameObject with the other collider.
// Unity would also require a Rigidbody2D on one side, but the game's player and balls move by their
// transforms without one, so no rigidbody is required here (pairs on the same GameObject or the
// same Rigidbody2D are skipped; z and layers are ignored, as the game filters planes itself).
// A pair whose collider is disabled or deactivated gets Exit at the next step, sent only to the
// side that is still live; a destroyed collider ends its pairs silently (as in Unity 5). 2D collision messages (OnCollisionStay2D) are never sent:
// Unity sends them only when a dynamic Rigidbody2D is involved, and the 2D game has none.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static partial class LoopHooks
	{
		static partial void StepPhysics(float dt)
		{
			PhysicsLoop.Step3D(dt);
			PhysicsLoop.StepTriggers2D();
		}
	}

	internal static class PhysicsLoop
	{
		const float Friction = 0.6f;
		const int SolverIterations = 4;

		sealed class TriggerPair
		{
			public Collider2D a;
			public Collider2D b;
			public int stamp;
		}

		sealed class ContactPair
		{
			public Rigidbody body;
			public BoxCollider other;
			public Rigidbody otherBody;
			public Vector3 otherVelocity;
			public List<ContactPoint> points = new List<ContactPoint>();
			public Vector3 bodyVelocity;
			public int stamp;
			public bool isNew;
		}

		struct Contact
		{
			public Vector3 point;
			public Vector3 normal;
			public float depth;
		}

		static readonly Dictionary<long, TriggerPair> triggerPairs = new Dictionary<long, TriggerPair>();
		static readonly Dictionary<(BoxCollider, BoxCollider), ContactPair> contactPairs = new Dictionary<(BoxCollider, BoxCollider), ContactPair>();
		static int stamp;

		// Unity's default Rigidbody.maxAngularVelocity, in radians per second.
		const float MaxAngularVelocity = 7f;

		// ---- 2D triggers ----

		internal static void StepTriggers2D()
		{
			stamp++;
			List<Collider2D> live = new List<Collider2D>();
			foreach (Collider2D c in Physics2D.colliders)
			{
				if (c.IsLive)
				{
					live.Add(c);
				}
			}
			int n = live.Count;
			Shape2D[] shapes = new Shape2D[n];
			Rigidbody2D[] bodies = new Rigidbody2D[n];
			for (int i = 0; i < n; i++)
			{
				shapes[i] = live[i].WorldShape();
				bodies[i] = AttachedBody(live[i]);
			}
			List<TriggerPair> entered = new List<TriggerPair>();
			List<TriggerPair> stayed = new List<TriggerPair>();
			for (int i = 0; i < n; i++)
			{
				if (!live[i].isTrigger)
				{
					continue;
				}
				for (int j = 0; j < n; j++)
				{
					if (j == i || (live[j].isTrigger && j < i))
					{
						continue;
					}
					Collider2D a = live[i];
					Collider2D b = live[j];
					if (ReferenceEquals(a.gameObject, b.gameObject) || (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])))
					{
						continue;
					}
					if (!Overlap(shapes[i], shapes[j]))
					{
						continue;
					}
					if (a.physicsId > b.physicsId)
					{
						Collider2D t = a;
						a = b;
						b = t;
					}
					long key = ((long)a.physicsId << 32) | (uint)b.physicsId;
					TriggerPair pair;
					if (triggerPairs.TryGetValue(key, out pair))
					{
						stayed.Add(pair);
					}
					else
					{
						pair = new TriggerPair { a = a, b = b };
						triggerPairs.Add(key, pair);
						entered.Add(pair);
					}
					pair.stamp = stamp;
				}
			}
			List<TriggerPair> exited = new List<TriggerPair>();
			List<long> gone = new List<long>();
			foreach (KeyValuePair<long, TriggerPair> kv in triggerPairs)
			{
				if (kv.Value.stamp != stamp)
				{
					exited.Add(kv.Value);
					gone.Add(kv.Key);
				}
			}
			foreach (long key in gone)
			{
				triggerPairs.Remove(key);
			}
			foreach (TriggerPair p in exited)
			{
				Send2D(p, "OnTriggerExit2D");
			}
			foreach (TriggerPair p in entered)
			{
				Send2D(p, "OnTriggerEnter2D");
			}
			foreach (TriggerPair p in stayed)
			{
				Send2D(p, "OnTriggerStay2D");
			}
		}

		static Rigidbody2D AttachedBody(Collider2D c)
		{
			for (Transform t = c.transform; t != null; t = t.parent)
			{
				Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
				if (rb != null)
				{
					return rb;
				}
			}
			return null;
		}

		/// <summary>True when the shapes overlap or touch (within the touch tolerance).</summary>
		internal static bool Overlap(Shape2D a, Shape2D b)
		{
			Shape2D sum = new Shape2D(b.cx, b.cy, a.hx + b.hx, a.hy + b.hy, a.r + b.r);
			return sum.SignedDistance(a.cx, a.cy) <= Physics2D.TouchTolerance;
		}

		/// <summary>To each live side; never with a destroyed collider as the argument (Unity 5 sent no Exit on destruction).</summary>
		static void Send2D(TriggerPair p, string message)
		{
			if (p.a.IsLive && !p.b.destroyed)
			{
				p.a.gameObject.SendMessageToAll(message, p.b);
			}
			if (p.b.IsLive && !p.a.destroyed)
			{
				p.b.gameObject.SendMessageToAll(message, p.a);
			}
		}

		// ---- 3D rigidbodies ----

		internal static void Step3D(float dt)
		{
			if (Physics.bodies.Count == 0 && contactPairs.Count == 0)
			{
				return;
			}
			stamp++;
			List<ContactPair> current = new List<ContactPair>();
			foreach (Rigidbody rb in Physics.bodies.ToArray())
			{
				if (rb.destroyed || !rb.gameObject.activeInHierarchy)
				{
					continue;
				}
				Integrate(rb, dt);
				Collide(rb, current);
			}
			List<ContactPair> exited = new List<ContactPair>();
			List<(BoxCollider, BoxCollider)> gone = new List<(BoxCollider, BoxCollider)>();
			foreach (KeyValuePair<(BoxCollider, BoxCollider), ContactPair> kv in contactPairs)
			{
				if (kv.Value.stamp != stamp)
				{
					exited.Add(kv.Value);
					gone.Add(kv.Key);
				}
			}
			foreach ((BoxCollider, BoxCollider) key in gone)
			{
				contactPairs.Remove(key);
			}
			foreach (ContactPair p in exited)
			{
				p.points.Clear();
				Send3D(p, "OnCollisionExit");
			}
			foreach (ContactPair p in current)
			{
				Send3D(p, p.isNew ? "OnCollisionEnter" : "OnCollisionStay");
				p.isNew = false;
			}
		}

		static void ClearAccumulators(Rigidbody rb)
		{
			rb.forceSum = Vector3.zero;
			rb.impulseSum = Vector3.zero;
			rb.torqueSum = Vector3.zero;
			rb.angularImpulseSum = Vector3.zero;
		}

		static void Integrate(Rigidbody rb, float dt)
		{
			Transform t = rb.transform;
			Vector3 com = rb.centerOfMass;
			Vector3 worldCom = t.position + t.rotation * com;
			float invMass = 1f / rb.mass;

			Vector3 v = rb.linearVelocity;
			v += invMass * rb.forceSum * dt + invMass * rb.impulseSum;
			v += Physics.gravity * dt;
			Vector3 w = rb.spin;
			w += rb.InverseInertiaTimes(rb.torqueSum * dt + rb.angularImpulseSum);
			ClearAccumulators(rb);

			w *= Math.Max(0f, 1f - rb.angularDrag * dt);
			float spin = w.magnitude;
			if (spin > MaxAngularVelocity)
			{
				w *= MaxAngularVelocity / spin;
			}
			rb.linearVelocity = v;
			rb.spin = w;

			worldCom += v * dt;
			Quaternion rot = t.rotation;
			float angle = w.magnitude * dt;
			if (angle > 0)
			{
				Vector3 axis = w.normalized;
				float s = (float)Math.Sin(angle * 0.5);
				Quaternion turn = new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(angle * 0.5));
				rot = Normalize(turn * rot);
				t.rotation = rot;
			}
			t.position = worldCom - rot * com;
		}

		static Quaternion Normalize(Quaternion q)
		{
			float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return n > 0 ? new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n) : Quaternion.identity;
		}

		/// <summary>Pushes the body's boxes out of static boxes and removes the approaching velocity at each contact.</summary>
		static void Collide(Rigidbody rb, List<ContactPair> current)
		{
			BoxCollider[] boxes = rb.Boxes();
			if (boxes.Length == 0)
			{
				return;
			}
			Vector3 velocityBefore = rb.linearVelocity;
			List<Contact> contacts = new List<Contact>();
			foreach (BoxCollider mine in boxes)
			{
				foreach (Collider c in Physics.colliders.ToArray())
				{
					BoxCollider other = c as BoxCollider;
					if (other == null || !other.IsLive || other.attachedRigidbody == rb)
					{
						continue;
					}
					List<Contact> found = Touch(mine, other);
					if (found.Count == 0)
					{
						continue;
					}
					Rigidbody otherBody = other.attachedRigidbody;
					if (otherBody == null)
					{
						// Push out along the deepest contact of this pair.
						Contact deepest = found[0];
						foreach (Contact k in found)
						{
							if (k.depth > deepest.depth)
							{
								deepest = k;
							}
						}
						rb.transform.position += deepest.normal * deepest.depth;
						contacts.AddRange(found);
					}
					ContactPair pair;
					if (!contactPairs.TryGetValue((mine, other), out pair))
					{
						pair = new ContactPair { body = rb, other = other, otherBody = otherBody, isNew = true };
						contactPairs.Add((mine, other), pair);
					}
					pair.stamp = stamp;
					pair.bodyVelocity = velocityBefore;
					pair.otherVelocity = otherBody != null ? otherBody.linearVelocity : Vector3.zero;
					pair.points.Clear();
					foreach (Contact k in found)
					{
						pair.points.Add(new ContactPoint { contactPoint = k.point, contactNormal = k.normal });
					}
					current.Add(pair);
				}
			}
			float invMass = 1f / rb.mass;
			for (int iteration = 0; iteration < SolverIterations; iteration++)
			{
				foreach (Contact k in contacts)
				{
					Vector3 r = k.point - rb.worldCenterOfMass;
					Vector3 vp = rb.GetPointVelocity(k.point);
					float vn = Vector3.Dot(vp, k.normal);
					if (vn >= 0)
					{
						continue;
					}
					float jn = -vn / Effective(rb, r, k.normal, invMass);
					ApplyImpulse(rb, jn * k.normal, r, invMass);
					vp = rb.GetPointVelocity(k.point);
					Vector3 vt = vp - Vector3.Dot(vp, k.normal) * k.normal;
					float speed = vt.magnitude;
					if (speed > 1e-6f)
					{
						Vector3 dir = vt / speed;
						float jt = Math.Min(speed / Effective(rb, r, dir, invMass), Friction * jn);
						ApplyImpulse(rb, -jt * dir, r, invMass);
					}
				}
			}
		}

		static float Effective(Rigidbody rb, Vector3 r, Vector3 n, float invMass)
		{
			return invMass + Vector3.Dot(n, Vector3.Cross(rb.InverseInertiaTimes(Vector3.Cross(r, n)), r));
		}

		static void ApplyImpulse(Rigidbody rb, Vector3 impulse, Vector3 r, float invMass)
		{
			rb.linearVelocity += invMass * impulse;
			rb.spin += rb.InverseInertiaTimes(Vector3.Cross(r, impulse));
		}

		/// <summary>Corners of either box inside the other; normals point out of the other box.</summary>
		static List<Contact> Touch(BoxCollider mine, BoxCollider other)
		{
			List<Contact> found = new List<Contact>();
			Vector3[] myCorners = mine.WorldCorners();
			Vector3[] otherCorners = other.WorldCorners();
			if ((Centre(myCorners) - Centre(otherCorners)).magnitude > Radius(myCorners) + Radius(otherCorners))
			{
				return found;
			}
			foreach (Vector3 p in myCorners)
			{
				float depth;
				Vector3 normal;
				if (other.Penetration(p, out depth, out normal))
				{
					found.Add(new Contact { point = p, normal = normal, depth = depth });
				}
			}
			foreach (Vector3 p in otherCorners)
			{
				float depth;
				Vector3 normal;
				if (mine.Penetration(p, out depth, out normal))
				{
					found.Add(new Contact { point = p, normal = -normal, depth = depth });
				}
			}
			return found;
		}

		static Vector3 Centre(Vector3[] corners)
		{
			Vector3 sum = Vector3.zero;
			foreach (Vector3 p in corners)
			{
				sum += p;
			}
			return sum / corners.Length;
		}

		static float Radius(Vector3[] corners)
		{
			Vector3 c = Centre(corners);
			float r = 0;
			foreach (Vector3 p in corners)
			{
				r = Math.Max(r, (p - c).magnitude);
			}
			return r;
		}

		static void Send3D(ContactPair p, string message)
		{
			ContactPoint[] forBody = p.points.ToArray();
			ContactPoint[] forOther = new ContactPoint[forBody.Length];
			for (int i = 0; i < forBody.Length; i++)
			{
				forOther[i] = new ContactPoint { contactPoint = forBody[i].point, contactNormal = -forBody[i].normal };
			}
			if (!p.body.destroyed && p.body.gameObject.activeInHierarchy)
			{
				Collision c = new Collision { otherBody = p.otherBody, contactPoints = forBody, relative = p.otherVelocity - p.bodyVelocity };
				p.body.gameObject.SendMessageToAll(message, c);
			}
			// Another body gets the contact through its own pair.
			if (p.other.IsLive && p.otherBody == null)
			{
				Collision c = new Collision { otherBody = p.body, contactPoints = forOther, relative = p.bodyVelocity };
				p.other.gameObject.SendMessageToAll(message, c);
			}
		}
	}
}
