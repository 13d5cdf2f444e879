// Stand-in for the Unity engine: the 3D Rigidbody (forces, torques, velocities, angular drag and gravity, integrated each fixed step by PhysicsLoop.cs).
// The centre of mass and inertia tensor follow the attached box colliders (uniform density) until
// set; the inertia tensor's axes are the body's own (inertiaTensorRotation is identity).
using System;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		float bodyMass = 1f;
		float rotationalDrag = 0.05f;

		[NonSerialized]
		internal Vector3 linearVelocity;
		[NonSerialized]
		internal Vector3 spin;
		[NonSerialized]
		internal Vector3 forceSum;
		[NonSerialized]
		internal Vector3 impulseSum;
		[NonSerialized]
		internal Vector3 torqueSum;
		[NonSerialized]
		internal Vector3 angularImpulseSum;
		[NonSerialized]
		bool centerOfMassSet;
		[NonSerialized]
		Vector3 explicitCenterOfMass;
		[NonSerialized]
		bool inertiaSet;
		[NonSerialized]
		Vector3 explicitInertia;

		public float mass
		{
			get { return bodyMass; }
			set { bodyMass = Math.Max(value, 1e-7f); }
		}

		public float angularDrag
		{
			get { return rotationalDrag; }
			set { rotationalDrag = value; }
		}

		public Vector3 velocity
		{
			get { return linearVelocity; }
			set { linearVelocity = value; }
		}

		/// <summary>World angular velocity in radians per second.</summary>
		public Vector3 angularVelocity
		{
			get { return spin; }
			set { spin = value; }
		}

		/// <summary>Relative to the transform's position, in its rotated (unscaled) frame.</summary>
		public Vector3 centerOfMass
		{
			get
			{
				if (centerOfMassSet)
				{
					return explicitCenterOfMass;
				}
				Vector3 com;
				Vector3 inertia;
				MassProperties(out com, out inertia);
				return com;
			}
			set
			{
				centerOfMassSet = true;
				explicitCenterOfMass = value;
			}
		}

		public Vector3 worldCenterOfMass
		{
			get { return transform.position + transform.rotation * centerOfMass; }
		}

		/// <summary>Diagonal inertia about the centre of mass, in the body's axes.</summary>
		public Vector3 inertiaTensor
		{
			get
			{
				if (inertiaSet)
				{
					return explicitInertia;
				}
				Vector3 com;
				Vector3 inertia;
				MassProperties(out com, out inertia);
				return inertia;
			}
			set
			{
				inertiaSet = true;
				explicitInertia = value;
			}
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
			case ForceMode.Force:
				forceSum += force;
				break;
			case ForceMode.Impulse:
				impulseSum += force;
				break;
			}
		}

		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
			case ForceMode.Force:
				torqueSum += torque;
				break;
			case ForceMode.Impulse:
				angularImpulseSum += torque;
				break;
			}
		}

		/// <summary>The force, plus the torque it makes about the centre of mass.</summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return linearVelocity + Vector3.Cross(spin, worldPoint - worldCenterOfMass);
		}

		/// <summary>Inverse world inertia applied to a vector.</summary>
		internal Vector3 InverseInertiaTimes(Vector3 v)
		{
			Quaternion rot = transform.rotation;
			Vector3 local = Quaternion.Inverse(rot) * v;
			Vector3 inertia = inertiaTensor;
			local = new Vector3(Inv(inertia.x) * local.x, Inv(inertia.y) * local.y, Inv(inertia.z) * local.z);
			return rot * local;
		}

		static float Inv(float f)
		{
			return f > 0 ? 1f / f : 0f;
		}

		/// <summary>Box colliders attached to this body (this object or children without their own body).</summary>
		internal BoxCollider[] Boxes()
		{
			BoxCollider[] all = GetComponentsInChildren<BoxCollider>();
			return Array.FindAll(all, b => b.IsLive && b.attachedRigidbody == this);
		}

		void MassProperties(out Vector3 com, out Vector3 inertia)
		{
			com = Vector3.zero;
			inertia = Vector3.one;
			BoxCollider[] boxes = Boxes();
			if (boxes.Length == 0)
			{
				return;
			}
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 pos = transform.position;
			Vector3[] centers = new Vector3[boxes.Length];
			Vector3[] sizes = new Vector3[boxes.Length];
			float[] volumes = new float[boxes.Length];
			float total = 0;
			for (int i = 0; i < boxes.Length; i++)
			{
				Vector3 s = Vector3.Scale(boxes[i].size, boxes[i].transform.lossyScale);
				sizes[i] = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
				volumes[i] = Math.Max(sizes[i].x * sizes[i].y * sizes[i].z, 1e-9f);
				centers[i] = inv * (boxes[i].transform.TransformPoint(boxes[i].center) - pos);
				total += volumes[i];
				com += volumes[i] * centers[i];
			}
			com = com / total;
			inertia = Vector3.zero;
			for (int i = 0; i < boxes.Length; i++)
			{
				float m = bodyMass * volumes[i] / total;
				Vector3 s = sizes[i];
				Vector3 r = centers[i] - com;
				inertia += new Vector3(
					m / 12f * (s.y * s.y + s.z * s.z) + m * (r.y * r.y + r.z * r.z),
					m / 12f * (s.x * s.x + s.z * s.z) + m * (r.x * r.x + r.z * r.z),
					m / 12f * (s.x * s.x + s.y * s.y) + m * (r.x * r.x + r.y * r.y));
			}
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
}
