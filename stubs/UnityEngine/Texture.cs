// Stand-in for the Unity engine: Texture, Texture2D, RenderTexture (sizes and formats held, no pixels), Graphics.Blit (draws nothing) and Sprite.
namespace UnityEngine
{
	public enum RenderTextureFormat
	{
		Default = 7
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		/// <summary>Bits of the depth buffer (0, 16 or 24).</summary>
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}

		/// <summary>Nothing to give back: GetTemporary hands out a fresh texture each time.</summary>
		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public static class Graphics
	{
		/// <summary>Nothing is drawn, so there is nothing to copy.</summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1)
		{
		}
	}

	/// <summary>Placeholder art: scene builders create one with <c>new Sprite()</c> and set its name.</summary>
	public sealed class Sprite : Object
	{
	}
}
