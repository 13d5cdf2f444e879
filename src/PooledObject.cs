/// <summary>
/// Base of objects that live in a GameObjectPool. Pool is null for an object placed in the scene
/// that no pool adopted.
/// </summary>
public class PooledObject : ResetteableComp
{
	private GameObjectPool pool;

	public GameObjectPool Pool
	{
		get { return pool; }
	}

	/// <summary>
	/// Called once with the owning pool when the pool creates the object (or by an object that
	/// adopts a pool itself).
	/// </summary>
	public virtual void Init(GameObjectPool pool)
	{
		this.pool = pool;
	}

	/// <summary>
	/// Ends the object's use: it goes back to its pool (deactivated), or is destroyed if it has none.
	/// </summary>
	public virtual void Release()
	{
		if (pool != null)
		{
			pool.Push(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
