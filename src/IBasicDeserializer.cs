/// <summary>
/// Reads back a tree written by an IBasicSerializer.
/// </summary>
public interface IBasicDeserializer
{
	/// <summary>
	/// Reads the value stored under key. If the key is missing (or holds another kind of value)
	/// it returns false and leaves value unchanged: callers pass their defaults in.
	/// </summary>
	bool Deserialize(string key, ref int value);
	bool Deserialize(string key, ref float value);
	bool Deserialize(string key, ref bool value);

	/// <summary>
	/// Finds the sub-object stored under key and returns child.Deserialize on it;
	/// false if there is no such sub-object.
	/// </summary>
	bool Deserialize(string key, ISerializable child);
}
