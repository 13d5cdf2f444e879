using UnityEngine;

public partial class MagnetHook
{
	/// <summary>
	/// Casts along the rope from the player to the head. While Flying, a magnet met on the way
	/// hooks the head up; a solid or a destructible object that takes the hit stops the head, which
	/// comes back (Pulling). While hooked, destructible objects crossing the rope are hit too.
	/// </summary>
	protected override bool CheckCollisions(out Surface surface, out Vector3 pos)
	{
		surface = null;
		pos = new Vector3(headPos.x, headPos.y, z);
		Vector2 from = new Vector2(transform.position.x, transform.position.y);
		Vector2 rope = headPos - from;
		float length = rope.magnitude;
		if (length <= Mathf.Epsilon)
			return false;

		int count = CastHook(from, rope / length, length, colMask | headMask);
		for (int i = 0; i < count; ++i)
		{
			Collider2D col = hits[i].collider;
			if (((1 << col.gameObject.layer) & headMask) != 0)
			{
				// The hooked rope ends at its magnet.
				if (state != HookState.Flying)
					continue;
				pos = new Vector3(hits[i].point.x, hits[i].point.y, z);
				HookUp(col.transform);
				return true;
			}
			if (Stops(col))
			{
				surface = col.GetComponent<Surface>();
				pos = new Vector3(hits[i].point.x, hits[i].point.y, z);
				if (state == HookState.Flying)
					state = HookState.Pulling;
				return true;
			}
		}
		return false;
	}
}
