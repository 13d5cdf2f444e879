/// <summary>
/// Writes a tree of named objects holding keyed values.
/// </summary>
public interface IBasicSerializer
{
	void StartObject(string name);
	void EndObject(string name);

	void Serialize(string key, int value);
	void Serialize(string key, float value);
	void Serialize(string key, bool value);

	/// <summary>
	/// Writes a child object under key, by calling child.Serialize(this, key).
	/// </summary>
	void Serialize(string key, ISerializable child);
}
