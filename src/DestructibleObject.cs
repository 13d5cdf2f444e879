/// <summary>
/// A pooled object that hooks can hit and destroy. On destruction it may drop a power-up.
/// </summary>
public abstract class DestructibleObject : PooledObject
{
	/// <summary>
	/// Power-up dropped when the object is destroyed; Invalid drops nothing.
	/// </summary>
	public PowerUpType powerUpType = PowerUpType.Invalid;

	/// <summary>
	/// Called when a hook (possibly null) hits the object. Returns true if the hook is stopped.
	/// </summary>
	public abstract bool HitHook(Hook hook);

	/// <summary>
	/// Destroys the object; by default it just goes back to its pool.
	/// </summary>
	public virtual void DestroyObj()
	{
		Release();
	}

	/// <summary>
	/// Spawns this object's power-up at its position through the level's PowerUpManager, if there is
	/// one and power-ups are enabled.
	/// </summary>
	protected void GeneratePowerUp()
	{
		if (powerUpType == PowerUpType.Invalid)
		{
			return;
		}

		PowerUpManager powerUpMgr = ObjectTracker.GetObject<PowerUpManager>();
		if (powerUpMgr != null && powerUpMgr.powerUpsEnabled)
		{
			powerUpMgr.CreateNewPowerUp(powerUpType, transform.position);
		}
	}
}
