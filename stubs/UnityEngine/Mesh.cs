// Stand-in for the Unity engine: Mesh, a holder of the vertex and index arrays the game builds (nothing is uploaded or drawn).
using System;

namespace UnityEngine
{
	public sealed class Mesh : Object
	{
		public Mesh()
		{
		}

		/// <summary>A copy of the source's arrays and bounds (what MeshFilter.mesh hands out for a shared mesh).</summary>
		internal Mesh(Mesh source)
		{
			name = source.name;
			vertices = Copy(source.vertices);
			uv = Copy(source.uv);
			normals = Copy(source.normals);
			tangents = Copy(source.tangents);
			colors = Copy(source.colors);
			triangles = Copy(source.triangles);
			bounds = source.bounds;
		}

		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Vector4[] tangents { get; set; } = new Vector4[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];

		/// <summary>Local bounding box of the vertices, as of the last RecalculateBounds.</summary>
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (vertices == null || vertices.Length == 0)
			{
				bounds = new Bounds(Vector3.zero, Vector3.zero);
				return;
			}
			Vector3 min = vertices[0];
			Vector3 max = vertices[0];
			foreach (Vector3 v in vertices)
			{
				min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
				max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
			}
			bounds = new Bounds(0.5f * (min + max), max - min);
		}

		/// <summary>Only a hint for uploads to the GPU in Unity; nothing to do here.</summary>
		public void MarkDynamic()
		{
		}

		static T[] Copy<T>(T[] source)
		{
			return source == null ? null : (T[])source.Clone();
		}
	}
}
