using UnityEngine;

public partial class Hook
{
	// The cast starts this far past the base, which sits on the surface the hook was shot from.
	protected const float BaseClearance = 0.05f;
	// Colliders further than this in depth are on the other plane.
	protected const float HookDepthRange = 25.0f;

	/// <summary>
	/// Casts along the hook from its base to its head. A DestructibleObject on the way gets
	/// HitHook; the hook stops at the first one that returns true, or at the first solid collider,
	/// whose Surface (if any) is returned with the contact point.
	/// </summary>
	protected virtual bool CheckCollisions(out Surface surface, out Vector3 pos)
	{
		Vector2 origin = basePos + dir * BaseClearance;
		float length = size + headOffset + 0.5f * hookHeadSize - BaseClearance;
		int count = CastHook(origin, dir, length, colMask);
		for (int i = 0; i < count; ++i)
		{
			if (Stops(hits[i].collider))
			{
				surface = hits[i].collider.GetComponent<Surface>();
				pos = new Vector3(hits[i].point.x, hits[i].point.y, z);
				return true;
			}
		}
		surface = null;
		pos = head.transform.position;
		return false;
	}

	protected int CastHook(Vector2 origin, Vector2 castDir, float length, int mask)
	{
		if (length <= 0.0f)
			return 0;
		float depth = transform.position.z;
		return Physics2D.RaycastNonAlloc(origin, castDir, hits, length, mask, depth - HookDepthRange, depth + HookDepthRange);
	}

	// Whether the hook stops at this collider: a destructible object that takes the hit, or a
	// solid (not a trigger).
	protected bool Stops(Collider2D col)
	{
		DestructibleObject obj = col.GetComponent<DestructibleObject>();
		if (obj != null)
			return obj.HitHook(this);
		return !col.isTrigger;
	}
}
