/// <summary>
/// An object that writes itself into a keyed tree of values and reads itself back.
/// Global on purpose: it stands for the game's own interface, not System.Runtime.Serialization's.
/// </summary>
public interface ISerializable
{
	/// <summary>
	/// Writes this object as a sub-object named attribName (StartObject ... EndObject).
	/// </summary>
	void Serialize(IBasicSerializer serializer, string attribName);

	/// <summary>
	/// Reads this object's values from the deserializer positioned on its sub-object.
	/// Returns false if any value was missing or invalid.
	/// </summary>
	bool Deserialize(IBasicDeserializer deserializer);
}
