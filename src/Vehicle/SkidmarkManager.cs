using UnityEngine;
using System.Collections.Generic;

namespace Vehicle
{
/// <summary>
/// Skid trails are stored as a ring of nodes; each node owns one quad spanning from its previous
/// node to itself, so node k always maps to vertices 4k..4k+3 and triangle indices 6k..6k+5.
/// </summary>
[RequireComponent (typeof (MeshFilter))]
[RequireComponent (typeof (MeshRenderer))]
public class SkidmarkManager : MonoBehaviour
{
	public struct SkidmarkNode
	{
		public Vector3 pos;
		public Vector3 normal;
		public Vector4 tangent;
		public Vector3 posLeft;
		public Vector3 posRight;
		public float intensity;
		public int prevSkidmarkIndex;
		public Color color;
		public bool finalPos;
	}

	private SkidmarkNode[] skidmarks;
	private int numNodes;
	public int maxSkidmarkNodes = 1024;
	public float skidmarkWidth = 0.05f;
	public float height = 0.1f;
	public float minDistanceBetweenNodes = 0.25f;
	public float timeBetweenNodes = 0.025f;		// time between tests for skidmarks when side slipping (visually time between meshes)
	private float minDistanceBetweenNodesSq;

	private Mesh mesh;
	private ListArray<Vector3> meshVerts;
	private ListArray<Vector3> meshNormals;
	private ListArray<Vector4> meshTangents;
	private ListArray<Color> meshColors;
	private ListArray<Vector2> meshUVs;
	private ListArray<int> meshTriangles;

	private List<int> dirtyNodes = new List<int>(64);

	public static Color DefaultSkidmarkColor { get { return new Color(0.0f, 0.0f, 0.0f, 1.0f); } }

	void Awake()
	{
		minDistanceBetweenNodesSq = minDistanceBetweenNodes * minDistanceBetweenNodes;

		skidmarks = new SkidmarkNode[maxSkidmarkNodes];
		numNodes = 0;
		for (int i = 0; i < maxSkidmarkNodes; ++i) {
			skidmarks[i] = new SkidmarkNode();
		}

		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		if (filter != null && filter.mesh == null) {
			filter.mesh = new Mesh();
		}

		mesh = filter.mesh;
		meshVerts = new ListArray<Vector3>(maxSkidmarkNodes * 4);
		meshNormals = new ListArray<Vector3>(maxSkidmarkNodes * 4);
		meshTangents = new ListArray<Vector4>(maxSkidmarkNodes * 4);
		meshColors = new ListArray<Color>(maxSkidmarkNodes * 4);
		meshUVs = new ListArray<Vector2>(maxSkidmarkNodes * 4);
		meshTriangles = new ListArray<int>(maxSkidmarkNodes * 6);
		Reset();
	}

	void LateUpdate()
	{
		if (dirtyNodes.Count > 0) {
			UpdateDirtySkidmarkMesh();
			dirtyNodes.Clear();

		}
	}

	public void Reset()
	{
		numNodes = 0;
		for (int i = 0; i < maxSkidmarkNodes; ++i) {
			skidmarks[i] = new SkidmarkNode();
		}
		meshVerts.Clear();
		meshNormals.Clear();
		meshTangents.Clear();
		meshColors.Clear();
		meshUVs.Clear();
		meshTriangles.Clear();

		// initialize prebuilt arrays
		for (int i = 0; i < maxSkidmarkNodes; ++i) {
			// UVs never change per node, so the full strip of four corners per node is filled once
			// here.
			meshUVs.Add(new Vector2(0.0f, 0.0f));
			meshUVs.Add(new Vector2(1.0f, 0.0f));
			meshUVs.Add(new Vector2(0.0f, 1.0f));
			meshUVs.Add(new Vector2(1.0f, 1.0f));
		}

		mesh.vertices = meshVerts.array;
		mesh.normals = meshNormals.array;
		mesh.tangents = meshTangents.array;
		mesh.colors = meshColors.array;
		mesh.uv = meshUVs.array;
	}

	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int prevIndex)
	{
		return AddSkidMark(pos, normal, intensity, prevIndex, DefaultSkidmarkColor);
	}

	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int prevIndex, Color color)
	{
		intensity = Mathf.Clamp01(intensity);
		int nodeIndex;
		SkidmarkNode node;
		// A node that has not yet moved minDistanceBetweenNodes from its predecessor is not final,
		// so the next call with the same index moves it in place instead of adding a node.
		if (prevIndex >= 0 && skidmarks[prevIndex % maxSkidmarkNodes].finalPos == false) {
			nodeIndex = prevIndex;
			node = skidmarks[nodeIndex % maxSkidmarkNodes];
		}
		else {
			// numNodes only grows; indices returned to callers are unwrapped and are reduced
			// modulo maxSkidmarkNodes on every array access, so old nodes are overwritten once the
			// ring is full.
			nodeIndex = numNodes;
			node = skidmarks[nodeIndex % maxSkidmarkNodes];
			node.prevSkidmarkIndex = prevIndex;
			++numNodes;
		}
		// calculate node position from pos and normal
		node.pos = pos + normal * height;
		node.normal = normal;
		node.intensity = intensity;
		node.color = color;

		// calculate extra stuff if the previous node exists
		if (prevIndex >= 0) {
			int prevNodeIndex = node.prevSkidmarkIndex;
			SkidmarkNode prevNode = skidmarks[prevNodeIndex % maxSkidmarkNodes];

			// proceed only if current node position is a specific distance away from previous node
			float sqrDist = (prevNode.pos - node.pos).sqrMagnitude;
			// Squared distance against the squared threshold avoids a square root; with the
			// default 0.25 the node stays movable until it is 0.0625 squared units away.
			node.finalPos = sqrDist >= minDistanceBetweenNodesSq;

			Vector3 dir = node.pos - prevNode.pos;
			// The cross product of the travel direction and the surface normal gives the sideways
			// axis the strip is widened along.
			Vector3 tangent = Vector3.Cross(dir, normal).normalized;

			// calculate the two side control points
			node.posLeft = node.pos - 0.5f * skidmarkWidth * tangent;
			node.posRight = node.pos + 0.5f * skidmarkWidth * tangent;

			// calculate node's tangent
			node.tangent = new Vector4(tangent.x, tangent.y, tangent.z, 1.0f);

			// if prev node is the 'root' node (first one, with no prevNode), then need to set the correct tangent
			// to set the root node's sides correctly
			if (prevNode.prevSkidmarkIndex == -1) {
				prevNode.tangent = node.tangent;
				prevNode.posLeft = prevNode.pos - 0.5f * skidmarkWidth * tangent;
				prevNode.posRight = prevNode.pos + 0.5f * skidmarkWidth * tangent;
				// SkidmarkNode is a struct, so the modified copy must be written back or the
				// change is lost.
				skidmarks[prevNodeIndex % maxSkidmarkNodes] = prevNode; // extra safe, struct copy semantics
			}
		}
		else {
			node.finalPos = true;
		}

		skidmarks[nodeIndex % maxSkidmarkNodes] = node; // extra safe, struct copy semantics
		dirtyNodes.Add(nodeIndex);

		return nodeIndex;
	}

	void UpdateMeshWithMeshInfo()
	{
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh mesh = filter.mesh;
		// update dynamic information
		mesh.MarkDynamic();

		mesh.vertices = meshVerts.array;
		mesh.normals = meshNormals.array;
		mesh.tangents = meshTangents.array;
		mesh.colors = meshColors.array;
		mesh.uv = meshUVs.array;
		// triangles can use the whole array if there are more nodes than total supported skidmarks
		if (numNodes < maxSkidmarkNodes) {
			mesh.triangles = meshTriangles.ToArray();
		}
		else {
			mesh.triangles = meshTriangles.array;
		}

		mesh.RecalculateBounds();
	}

	void RebuildSkidmarksMesh()
	{
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh mesh = filter.mesh;

		int count = 0;
		meshVerts.Clear();
		meshNormals.Clear();
		meshTangents.Clear();
		meshColors.Clear();
		meshUVs.Clear();
		meshTriangles.Clear();

		int numSkidmarks = Mathf.Min(numNodes, maxSkidmarkNodes);
		for (int i = 0; i < numSkidmarks; ++i) {
			int prevIndex = i;
			// if the current node's prev index is valid and is still within the range of the node's array
			if (skidmarks[i].prevSkidmarkIndex >= 0 && skidmarks[i].prevSkidmarkIndex > numNodes - maxSkidmarkNodes) {
				// fix the prev index so that it continues to point to the correct node
				prevIndex = skidmarks[i].prevSkidmarkIndex % maxSkidmarkNodes;
			}

			SkidmarkNode prevNode = skidmarks[prevIndex];
			SkidmarkNode node = skidmarks[i];

			meshVerts.Add(prevNode.posLeft);		// 0
			meshVerts.Add(prevNode.posRight);		// 1
			meshVerts.Add(node.posLeft);				// 2
			meshVerts.Add(node.posRight);				// 3
			meshNormals.Add(prevNode.normal);
			meshNormals.Add(prevNode.normal);
			meshNormals.Add(node.normal);
			meshNormals.Add(node.normal);
			meshTangents.Add(prevNode.tangent);
			meshTangents.Add(prevNode.tangent);
			meshTangents.Add(node.tangent);
			meshTangents.Add(node.tangent);
			meshColors.Add(new Color(prevNode.color.r, prevNode.color.g, prevNode.color.b, prevNode.intensity));
			meshColors.Add(new Color(prevNode.color.r, prevNode.color.g, prevNode.color.b, prevNode.intensity));
			meshColors.Add(new Color(node.color.r, node.color.g, node.color.b, node.intensity));
			meshColors.Add(new Color(node.color.r, node.color.g, node.color.b, node.intensity));
			meshTriangles.Add(count * 4 + 0);
			meshTriangles.Add(count * 4 + 1);
			meshTriangles.Add(count * 4 + 2);
			meshTriangles.Add(count * 4 + 2);
			meshTriangles.Add(count * 4 + 1);
			meshTriangles.Add(count * 4 + 3);

			++count;
		}

		mesh.vertices = meshVerts.InternalArray;
		mesh.normals = meshNormals.InternalArray;
		mesh.tangents = meshTangents.InternalArray;
		mesh.colors = meshColors.InternalArray;
		// triangles can use the whole array if there are more nodes than total supported skidmarks
		if (numNodes < maxSkidmarkNodes) {
			mesh.triangles = meshTriangles.ToArray();
		}
		else {
			mesh.triangles = meshTriangles.InternalArray;
		}
	}

	void UpdateDirtySkidmarkMesh()
	{
		MeshFilter filter = GetComponent(typeof(MeshFilter)) as MeshFilter;
		Mesh mesh = filter.mesh;
		// update dynamic information
		mesh.MarkDynamic();

		for (int i = 0; i < dirtyNodes.Count; ++i) {
			// Dirty entries hold unwrapped indices; wrapping here places the quad over the slot it
			// replaces.
			int nodeIndex = dirtyNodes[i] % maxSkidmarkNodes;

			// calculate dirty part of the mesh
			int meshBaseIndex = 4 * nodeIndex;
			int newIndex = meshBaseIndex + 4;
			// increase array length if going to overflow
			if (meshVerts.Count < newIndex) {
				meshVerts.Resize(newIndex);
				meshUVs.Resize(newIndex);
				meshNormals.Resize(newIndex);
				meshTangents.Resize(newIndex);
				meshColors.Resize(newIndex);

				int triIndex = 6 * (nodeIndex + 1);
				meshTriangles.Resize(triIndex);
			}

			int prevIndex = nodeIndex;
			// if the current node's prev index is valid and is still within the range of the node's array
			if (skidmarks[nodeIndex].prevSkidmarkIndex >= 0 && skidmarks[nodeIndex].prevSkidmarkIndex > numNodes - maxSkidmarkNodes) {
				// fix the prev index so that it continues to point to the correct node
				prevIndex = skidmarks[nodeIndex].prevSkidmarkIndex % maxSkidmarkNodes;
			}

			SkidmarkNode prevNode = skidmarks[prevIndex];
			SkidmarkNode node = skidmarks[nodeIndex];

			meshVerts[meshBaseIndex + 0] = prevNode.posLeft;	// 0
			meshVerts[meshBaseIndex + 1] = prevNode.posRight;	// 1
			meshVerts[meshBaseIndex + 2] = node.posLeft;			// 2
			meshVerts[meshBaseIndex + 3] = node.posRight;			// 3
			meshNormals[meshBaseIndex + 0] = prevNode.normal;
			meshNormals[meshBaseIndex + 1] = prevNode.normal;
			meshNormals[meshBaseIndex + 2] = node.normal;
			meshNormals[meshBaseIndex + 3] = node.normal;
			meshTangents[meshBaseIndex + 0] = prevNode.tangent;
			meshTangents[meshBaseIndex + 1] = prevNode.tangent;
			meshTangents[meshBaseIndex + 2] = node.tangent;
			meshTangents[meshBaseIndex + 3] = node.tangent;
			meshColors[meshBaseIndex + 0] = new Color(prevNode.color.r, prevNode.color.g, prevNode.color.b, prevNode.intensity);
			meshColors[meshBaseIndex + 1] = new Color(prevNode.color.r, prevNode.color.g, prevNode.color.b, prevNode.intensity);
			meshColors[meshBaseIndex + 2] = new Color(node.color.r, node.color.g, node.color.b, node.intensity);
			meshColors[meshBaseIndex + 3] = new Color(node.color.r, node.color.g, node.color.b, node.intensity);

			int triBaseIndex = 6 * nodeIndex;
			meshTriangles[triBaseIndex + 0] = meshBaseIndex + 0;
			meshTriangles[triBaseIndex + 1] = meshBaseIndex + 1;
			meshTriangles[triBaseIndex + 2] = meshBaseIndex + 2;
			meshTriangles[triBaseIndex + 3] = meshBaseIndex + 2;
			meshTriangles[triBaseIndex + 4] = meshBaseIndex + 1;
			meshTriangles[triBaseIndex + 5] = meshBaseIndex + 3;
		}

		mesh.vertices = meshVerts.InternalArray;
		mesh.normals = meshNormals.InternalArray;
		mesh.tangents = meshTangents.InternalArray;
		mesh.colors = meshColors.InternalArray;
		// triangles can use the whole array if there are more nodes than total supported skidmarks
		if (numNodes < maxSkidmarkNodes) {
			mesh.triangles = meshTriangles.ToArray();
		}
		else {
			mesh.triangles = meshTriangles.InternalArray;
		}
		mesh.RecalculateBounds();
	}
}
} // namespace Vehicle
