using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Reads the keyed binary format written by BinarySerializer. Each instance stands on one object
/// of the tree; a key that is missing, or holds another kind of value, leaves the caller's value
/// unchanged and returns false.
/// </summary>
public class BinaryDeserializer : IBasicDeserializer
{
	private Dictionary<string, object> values = new Dictionary<string, object>();
	private Dictionary<string, BinaryDeserializer> children = new Dictionary<string, BinaryDeserializer>();

	private BinaryDeserializer()
	{
	}

	/// <summary>
	/// Parses contents and lets root read its values from the top-level object. Bytes after the
	/// payload are ignored (contents may be a larger shared buffer). Returns false if the data is
	/// not in this format or is damaged, or if root reports a missing value.
	/// </summary>
	public static bool LoadFromMemory(ISerializable root, byte[] contents)
	{
		BinaryDeserializer top = Parse(contents);
		if (top == null)
		{
			return false;
		}

		return root.Deserialize(top);
	}

	private static BinaryDeserializer Parse(byte[] contents)
	{
		if (contents == null || contents.Length < BinarySerializer.HeaderSize)
		{
			return null;
		}

		try
		{
			using (BinaryReader reader = new BinaryReader(new MemoryStream(contents), Encoding.UTF8))
			{
				string magic = Encoding.ASCII.GetString(reader.ReadBytes(4));
				int version = reader.ReadInt32();
				int payloadLength = reader.ReadInt32();
				if (magic != BinarySerializer.Magic || version != BinarySerializer.Version
					|| payloadLength <= 0 || payloadLength > contents.Length - BinarySerializer.HeaderSize)
				{
					return null;
				}
				long end = BinarySerializer.HeaderSize + (long)payloadLength;

				if (reader.ReadByte() != BinarySerializer.TagStartObject)
				{
					return null;
				}
				reader.ReadString();
				BinaryDeserializer top = new BinaryDeserializer();
				if (!top.ReadObjectBody(reader, end) || reader.BaseStream.Position != end)
				{
					return null;
				}
				return top;
			}
		}
		catch (EndOfStreamException)
		{
			return null;
		}
		catch (IOException)
		{
			return null;
		}
		catch (System.FormatException)
		{
			return null;
		}
	}

	// Reads records up to this object's EndObject. A later duplicate key replaces the earlier one.
	private bool ReadObjectBody(BinaryReader reader, long end)
	{
		while (reader.BaseStream.Position < end)
		{
			byte tag = reader.ReadByte();
			if (tag == BinarySerializer.TagEndObject)
			{
				return true;
			}

			string key = reader.ReadString();
			switch (tag)
			{
				case BinarySerializer.TagStartObject:
					BinaryDeserializer child = new BinaryDeserializer();
					if (!child.ReadObjectBody(reader, end))
					{
						return false;
					}
					children[key] = child;
					break;
				case BinarySerializer.TagInt:
					values[key] = reader.ReadInt32();
					break;
				case BinarySerializer.TagFloat:
					values[key] = reader.ReadSingle();
					break;
				case BinarySerializer.TagBool:
					values[key] = reader.ReadBoolean();
					break;
				default:
					return false;
			}
		}

		// The payload ended before this object was closed.
		return false;
	}

	public bool Deserialize(string key, ref int value)
	{
		return Read(key, ref value);
	}

	public bool Deserialize(string key, ref float value)
	{
		return Read(key, ref value);
	}

	public bool Deserialize(string key, ref bool value)
	{
		return Read(key, ref value);
	}

	public bool Deserialize(string key, ISerializable child)
	{
		BinaryDeserializer sub;
		if (!children.TryGetValue(key, out sub))
		{
			return false;
		}
		return child.Deserialize(sub);
	}

	private bool Read<T>(string key, ref T value)
	{
		object stored;
		if (values.TryGetValue(key, out stored) && stored is T)
		{
			value = (T)stored;
			return true;
		}
		return false;
	}
}
