// Stand-in for the Unity engine: Camera (settings stored and read back, nothing drawn), CameraClearFlags and DepthTextureMode.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public sealed class Camera : Behaviour
	{
		// Enabled cameras on active objects, in the order they were enabled.
		[NonSerialized]
		static readonly List<Camera> live = new List<Camera>();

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

		/// <summary>
		/// The first enabled camera on an active object whose GameObject is named "Main Camera" (the stand-in has no
		/// tags, so the name of Unity's default MainCamera object stands for the tag); failing that, the first enabled
		/// camera, in the order the cameras were enabled; null when there is none.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in live)
				{
					if (c.gameObject.name == "Main Camera")
					{
						return c;
					}
				}
				return live.Count > 0 ? live[0] : null;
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

		void OnEnable()
		{
			live.Add(this);
		}

		void OnDisable()
		{
			live.Remove(this);
		}
	}
}
