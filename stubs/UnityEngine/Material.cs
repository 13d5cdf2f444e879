// Stand-in for the Unity engine: Material (shader and named properties held in dictionaries) and Shader (found by name, compiles nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		/// <summary>A copy of the source's shader, name and every property.</summary>
		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
			textureOffsets = new Dictionary<string, Vector2>(source.textureOffsets);
		}

		public Shader shader { get; set; }

		/// <summary>The "_Color" property.</summary>
		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		/// <summary>The "_MainTex" property.</summary>
		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		/// <summary>Nothing is drawn, so no shader reads a float property.</summary>
		public void SetFloat(string propertyName, float value)
		{
		}

		public void SetColor(string propertyName, Color color)
		{
			colors[propertyName] = color;
		}

		/// <summary>The colour last set, transparent black if none was.</summary>
		public Color GetColor(string propertyName)
		{
			Color value;
			return colors.TryGetValue(propertyName, out value) ? value : new Color(0, 0, 0, 0);
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			textures[propertyName] = texture;
		}

		public Texture GetTexture(string propertyName)
		{
			Texture value;
			return textures.TryGetValue(propertyName, out value) ? value : null;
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
