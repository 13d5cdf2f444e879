using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Writes an ISerializable tree in a keyed binary format, read back by BinaryDeserializer.
/// Layout: the magic "SPHB", a format version (int32) and the payload length (int32), then the
/// payload: a sequence of records, each a one-byte tag followed by its data:
/// StartObject (name string), EndObject (no data), Int (key string, int32), Float (key string,
/// float32), Bool (key string, one byte). Strings are length-prefixed UTF-8 (BinaryWriter format);
/// numbers are little-endian. The payload holds exactly one top-level object.
/// </summary>
public class BinarySerializer : IBasicSerializer
{
	public const string Magic = "SPHB";
	public const int Version = 1;
	public const int HeaderSize = 12;

	public const byte TagStartObject = 1;
	public const byte TagEndObject = 2;
	public const byte TagInt = 3;
	public const byte TagFloat = 4;
	public const byte TagBool = 5;

	private MemoryStream stream;
	private BinaryWriter writer;
	// Names of the objects started and not yet ended, to catch unbalanced Start/EndObject calls.
	private Stack<string> openObjects = new Stack<string>();
	private bool wroteTopObject;
	private bool failed;

	/// <summary>
	/// Serializes root (as the top-level object) into contents. Returns false, with contents null,
	/// if root wrote values outside an object or left its objects unbalanced.
	/// </summary>
	public bool SaveToMemory(ISerializable root, out byte[] contents)
	{
		contents = null;
		stream = new MemoryStream();
		writer = new BinaryWriter(stream, Encoding.UTF8);
		openObjects.Clear();
		wroteTopObject = false;
		failed = false;

		writer.Write(Encoding.ASCII.GetBytes(Magic));
		writer.Write(Version);
		// Payload length, filled in below.
		writer.Write(0);

		root.Serialize(this, "root");

		bool success = !failed && wroteTopObject && openObjects.Count == 0;
		if (success)
		{
			writer.Flush();
			int payloadLength = (int)stream.Length - HeaderSize;
			stream.Position = 8;
			writer.Write(payloadLength);
			writer.Flush();
			contents = stream.ToArray();
		}

		writer = null;
		stream = null;
		return success;
	}

	public void StartObject(string name)
	{
		// Only one top-level object is allowed.
		if (openObjects.Count == 0)
		{
			failed = failed || wroteTopObject;
			wroteTopObject = true;
		}
		writer.Write(TagStartObject);
		writer.Write(name);
		openObjects.Push(name);
	}

	public void EndObject(string name)
	{
		if (openObjects.Count == 0 || openObjects.Pop() != name)
		{
			failed = true;
			return;
		}
		writer.Write(TagEndObject);
	}

	public void Serialize(string key, int value)
	{
		WriteKey(TagInt, key);
		writer.Write(value);
	}

	public void Serialize(string key, float value)
	{
		WriteKey(TagFloat, key);
		writer.Write(value);
	}

	public void Serialize(string key, bool value)
	{
		WriteKey(TagBool, key);
		writer.Write(value);
	}

	public void Serialize(string key, ISerializable child)
	{
		child.Serialize(this, key);
	}

	private void WriteKey(byte tag, string key)
	{
		if (openObjects.Count == 0)
		{
			failed = true;
		}
		writer.Write(tag);
		writer.Write(key);
	}
}
