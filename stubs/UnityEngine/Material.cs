// Stand-in for the Unity engine: Material (texture offsets held, other properties dropped: nothing is drawn) and Shader (found by name, compiles nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

		/// <summary>Nothing is drawn, so the shader is not kept.</summary>
		public Material(Shader shader)
		{
		}

		/// <summary>A copy of the source's name and texture offsets.</summary>
		public Material(Material source)
		{
			name = source.name;
			textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
		}

		/// <summary>Nothing is drawn, so no shader reads a float, colour or texture property.</summary>
		public void SetFloat(string propertyName, float value)
		{
		}

		/// <summary>As SetFloat.</summary>
		public void SetColor(string propertyName, Color color)
		{
		}

		/// <summary>As SetFloat.</summary>
		public void SetTexture(string propertyName, Texture texture)
		{
		}

		public void SetTextureOffset(string propertyName, Vector2 offset)
		{
			textureOffsets[propertyName] = offset;
		}

		/// <summary>The offset last set, zero if none was.</summary>
		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 value;
			return textureOffsets.TryGetValue(propertyName, out value) ? value : new Vector2(0, 0);
		}
	}

	public sealed class Shader : Object
	{
		[NonSerialized]
		static readonly Dictionary<string, Shader> byName = new Dictionary<string, Shader>();

		Shader(string name)
		{
			this.name = name;
		}

		/// <summary>The one Shader of that name (created on first request, so never null).</summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!byName.TryGetValue(name, out shader))
			{
				shader = new Shader(name);
				byName[name] = shader;
			}
			return shader;
		}
	}
}
