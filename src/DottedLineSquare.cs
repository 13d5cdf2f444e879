/*
 * Builds a square outline mesh of four quads, one per edge, and scrolls the material's texture
 * horizontally each frame so the texture moves along the edges. ReCreateGeometry adds a MeshFilter
 * and MeshRenderer when missing and rebuilds the mesh from size, lineWidth, z and uvFactor; it can
 * be called again after those fields change. The material is copied when the mesh is built, and
 * the scrolling then changes that copy.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class DottedLineSquare : MonoBehaviour
{
    public Material mat = null;
    /// <summary>
    /// Outer size of the square, centred on the transform; each edge strip is centred on this
    /// boundary.
    /// </summary>
    public Vector2 size = new Vector2(25.0f, 25.0f);
    public float z = -1.0f;
    public float lineWidth = 0.25f;
    /// <summary>
    /// Texture repeats per world unit along each edge.
    /// </summary>
    public float uvFactor = 1.0f;
    /// <summary>
    /// Scroll speed in UV units per second.
    /// </summary>
    public float offsetTimeFactor = 1.0f;

    private Mesh mesh = null;
    private Vector3[] verts = null;
    private Vector2[] uvs = null;
    private int[] indices = null;

    // Use this for initialization
	private void Start()
    {
        ReCreateGeometry();
	}

    // Update is called once per frame
    private void Update()
    {
        float dt = Time.deltaTime;

        // The offset is read back from the material each frame, so it accumulates.
        Vector2 offset = mat.GetTextureOffset("_MainTex");
        offset.x += dt * offsetTimeFactor;
	
        // Remap to 0 to 1
	    if (offset.x > 1.0f)
        {
            // Subtracting or adding 1 keeps the offset near the range -1 to 1; 1.02 becomes 0.02.
            --offset.x;
	    }
        if (offset.x < -1.0f)
        {
            ++offset.x;
        }

        mat.SetTextureOffset("_MainTex", offset);
	}

    //-----------------------------------------------------------
    public void ReCreateGeometry()
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null)
        {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }

        MeshRenderer renderer = GetComponent<MeshRenderer>();
        if (renderer == null)
        {
            renderer = gameObject.AddComponent<MeshRenderer>();
        }

        CreateGeometry(meshFilter, renderer);
    }

    //-----------------------------------------------------------
    private void CreateGeometry(MeshFilter meshFilter, MeshRenderer meshRenderer)
    {
        // Four quads of 4 vertices and two triangles each.
        int numVerts = 4 * 4; // 4 quads
        int numIndices = 3 * 2 * 4; // 4 quads

        mesh = new Mesh();
        mesh.name = "Dotted Square";

        verts = new Vector3[numVerts];
        uvs = new Vector2[numVerts];
        Vector3[] normals = new Vector3[numVerts];
        indices = new int[numIndices];

        Vector2 halfSize = 0.5f * size;
        // Each strip is lineWidth thick and straddles the boundary; size 25 and width 0.25 give
        // outer half extent 12.625 and inner 12.375.
        Vector2 halfMaxSize = halfSize + new Vector2(0.5f * lineWidth, 0.5f * lineWidth);
        Vector2 halfMinSize = halfSize - new Vector2(0.5f * lineWidth, 0.5f * lineWidth);

        {
            // Up line
            verts[0] = new Vector3(-halfMaxSize.x, -halfMaxSize.y, z);
            verts[1] = new Vector3(halfMaxSize.x, -halfMaxSize.y, z);
            verts[2] = new Vector3(halfMaxSize.x, -halfMinSize.y, z);
            verts[3] = new Vector3(-halfMaxSize.x, -halfMinSize.y, z);

            // Down line
            verts[4] = new Vector3(halfMaxSize.x, halfMaxSize.y, z);
            verts[5] = new Vector3(-halfMaxSize.x, halfMaxSize.y, z);
            verts[6] = new Vector3(-halfMaxSize.x, halfMinSize.y, z);
            verts[7] = new Vector3(halfMaxSize.x, halfMinSize.y, z);

            ///////////////////////////////////////////////////////////
            // Left line
            verts[8] = new Vector3(-halfMaxSize.x, halfMaxSize.y, z);
            // The side strips also span the full outer height, so they overlap the other strips at
            // the corners.
            verts[9] = new Vector3(-halfMaxSize.x, -halfMaxSize.y, z);
            verts[10] = new Vector3(-halfMinSize.x, -halfMaxSize.y, z);
            verts[11] = new Vector3(-halfMinSize.x, halfMaxSize.y, z);

            // Right line
            verts[12] = new Vector3(halfMaxSize.x, -halfMaxSize.y, z);
            verts[13] = new Vector3(halfMaxSize.x, halfMaxSize.y, z);
            verts[14] = new Vector3(halfMinSize.x, halfMaxSize.y, z);
            verts[15] = new Vector3(halfMinSize.x, -halfMaxSize.y, z);
        }
        
        for (int i = 0; i < 4; ++i)
        {
            // The first two quads run along x and the last two along y; U runs to uvFactor times
            // that edge length and V from 0 to 1 across the width, so size 25 and uvFactor 1 give
            // U up to 25.
            float scaleFactor = uvFactor * (i < 2 ? size.x : size.y);

            // Correct UVs
            uvs[i * 4 + 0] = new Vector2(0.0f, 0.0f);
            uvs[i * 4 + 1] = new Vector2(scaleFactor, 0.0f);
            uvs[i * 4 + 2] = new Vector2(scaleFactor, 1.0f);
            uvs[i * 4 + 3] = new Vector2(0.0f, 1.0f);
        }

        for (int i = 0; i < numVerts; ++i)
        {
            // Every normal points along +z.
            normals[i] = new Vector3(0.0f, 0.0f, 1.0f);
        }

        for (int i = 0; i < 4; ++i)
        {
            // Each quad is split into triangles 0-1-2 and 0-2-3 of its own four vertices.
            indices[i * 6 + 0] = i * 4 + 0;
            indices[i * 6 + 1] = i * 4 + 1;
            indices[i * 6 + 2] = i * 4 + 2;

            indices[i * 6 + 3] = i * 4 + 0;
            indices[i * 6 + 4] = i * 4 + 2;
            indices[i * 6 + 5] = i * 4 + 3;
        }

        mesh.vertices = verts;
        mesh.uv = uvs;
        mesh.normals = normals;
        mesh.triangles = indices;

        Material originalMat = mat;
        // The copy is what Update scrolls, so the texture offset of the assigned material is left
        // unchanged.
        mat = new Material(originalMat);

        meshFilter.mesh = mesh;
        meshRenderer.material = mat;
        // Shadows are disabled for the outline.
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;
    }
}
