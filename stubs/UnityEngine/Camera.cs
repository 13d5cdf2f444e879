// Stand-in for the Unity engine: Camera (settings stored and read back, nothing drawn), CameraClearFlags and DepthTextureMode.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1
	}

	public sealed class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60.0f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000.0f;
		public float depth { get; set; }
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.0f);
		public int cullingMask { get; set; } = -1;
		public RenderTexture targetTexture { get; set; }
		public DepthTextureMode depthTextureMode { get; set; }

		/// <summary>Width over height of the target texture, or of the screen when the camera draws to it.</summary>
		public float aspect
		{
			get
			{
				if (targetTexture != null && targetTexture.height > 0)
				{
					return (float)targetTexture.width / targetTexture.height;
				}
				return Screen.height > 0 ? (float)Screen.width / Screen.height : 1.0f;
			}
		}

		/// <summary>Copies every camera setting, the world pose and the layer of the other camera, as Unity does.</summary>
		public void CopyFrom(Camera other)
		{
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			depth = other.depth;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			cullingMask = other.cullingMask;
			targetTexture = other.targetTexture;
			depthTextureMode = other.depthTextureMode;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
			gameObject.layer = other.gameObject.layer;
		}
	}
}
