using UnityEngine;

namespace Vehicle
{
	public abstract partial class Car : DebugRenderObj
	{
		// Average of the collision's contact points, and the average direction of its normals
		// (unit length, as the callers compare its y with sqrt(0.5)).
		void AverageColPointAndNormal(Collision collision, out Vector3 point, out Vector3 normal)
		{
			point = Vector3.zero;
			normal = Vector3.zero;

			ContactPoint[] contacts = collision.contacts;
			int count = contacts.Length;
			for (int i = 0; i < count; i++)
			{
				point += contacts[i].point;
				normal += contacts[i].normal;
			}

			if (count > 0)
			{
				point *= 1.0f / count;
				normal.Normalize();
			}
		}
	}
}
