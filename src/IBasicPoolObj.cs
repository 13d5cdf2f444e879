/// <summary>
/// An object kept in a BasicPool that is told when it is taken out and put back.
/// </summary>
public interface IBasicPoolObj
{
	/// <summary>
	/// Called by BasicPool.Pop when the object is taken out for use.
	/// </summary>
	void Reset();

	/// <summary>
	/// Called by BasicPool.Push when the object is given back.
	/// </summary>
	void Released();
}
