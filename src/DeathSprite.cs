using UnityEngine;

/// <summary>
/// The body a dead player leaves behind, taken from the player's pool of death sprites.
/// </summary>
public class DeathSprite : PooledObject
{
	/// <summary>
	/// Puts the sprite in the world at the player's position, with the player's scale (and so its
	/// facing).
	/// </summary>
	public void PlaceSprite(Vector3 position, Vector3 scale)
	{
		transform.parent = null;
		transform.position = position;
		transform.localScale = scale;
	}

	/// <summary>
	/// Removes the sprite, giving it back to its pool.
	/// </summary>
	public void DestroySprite()
	{
		Release();
	}
}
