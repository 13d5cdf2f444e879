// Stand-in for the Unity engine: Renderer, SpriteRenderer, MeshRenderer and MeshFilter (what is set is held and read back, nothing is drawn), and ShadowCastingMode.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode
	{
		Off = 0,
		On = 1
	}
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		// Sorting layers are project data in Unity; here a name gets an id the first time it is used ("Default" is 0).
		[NonSerialized]
		static readonly List<string> sortingLayers = new List<string> { "Default" };

		// True once this renderer's material getter has made its own copy of the shared material.
		[NonSerialized]
		bool materialInstanced;

		Material currentMaterial;

		public bool enabled { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }

		public string sortingLayerName
		{
			get { return sortingLayerID >= 0 && sortingLayerID < sortingLayers.Count ? sortingLayers[sortingLayerID] : ""; }
			set
			{
				int id = sortingLayers.IndexOf(value);
				if (id < 0)
				{
					id = sortingLayers.Count;
					sortingLayers.Add(value);
				}
				sortingLayerID = id;
			}
		}

		/// <summary>
		/// This renderer's own material: the first read copies the shared material (as in Unity), so changes reach no
		/// other renderer; a material assigned here is taken as this renderer's own and read back as it is.
		/// </summary>
		public Material material
		{
			get
			{
				if (!materialInstanced && currentMaterial != null)
				{
					Material copy = new Material(currentMaterial);
					copy.name = currentMaterial.name + " (Instance)";
					currentMaterial = copy;
					materialInstanced = true;
				}
				return currentMaterial;
			}
			set
			{
				currentMaterial = value;
				materialInstanced = true;
			}
		}

		/// <summary>World box around the MeshFilter's mesh on this object (its bounds as of RecalculateBounds), else an empty box at the position.</summary>
		public Bounds bounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter == null || filter.sharedMesh == null)
				{
					return new Bounds(transform.position, Vector3.zero);
				}
				Bounds local = filter.sharedMesh.bounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; ++i)
				{
					Vector3 corner = new Vector3(
						(i & 1) == 0 ? local.min.x : local.max.x,
						(i & 2) == 0 ? local.min.y : local.max.y,
						(i & 4) == 0 ? local.min.z : local.max.z);
					Vector3 p = transform.TransformPoint(corner);
					min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
					max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
				}
				return new Bounds(0.5f * (min + max), max - min);
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshRenderer : Renderer
	{
	}

	public sealed class MeshFilter : Component
	{
		// True once the mesh getter has made this filter's own copy (or a new mesh).
		[NonSerialized]
		bool meshInstanced;

		Mesh currentMesh;

		public Mesh sharedMesh
		{
			get { return currentMesh; }
			set
			{
				currentMesh = value;
				meshInstanced = false;
			}
		}

		/// <summary>
		/// As in Unity: the first read gives this filter its own copy of the shared mesh, or a new empty mesh when it
		/// has none; a mesh assigned here is used as it is.
		/// </summary>
		public Mesh mesh
		{
			get
			{
				if (!meshInstanced)
				{
					currentMesh = currentMesh == null ? new Mesh() : new Mesh(currentMesh);
					meshInstanced = true;
				}
				return currentMesh;
			}
			set
			{
				currentMesh = value;
				meshInstanced = true;
			}
		}
	}
}
