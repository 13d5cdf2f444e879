using UnityEngine;

#if DEBUG
#endif

public class Cable : ResetteableComp {
	
	#region members
	// Variables
	bool initialized = false;
  
  float ySize = 0.0f;
  public float xSize = 0.1f;
  
  MeshFilter meshFilter;
  Mesh mesh;
  Vector3[] verts;
  Vector2[] uvs;
  
  public float unitsToUVFactor = 10.0f;
  public float minXScale = 0.5f;
	// Variables
	#endregion
  
  #region unity
  void Start () {
    Init();
  }
  #endregion
  
  #region state
  // Setup
  public override void Reset() {
    Init();
    UpdateSize(0.0f);
  }
  
  public void UpdateSize(float size) {
    ySize = size;
    UpdateMesh();
  }
  
  public void UpdateCable(Vector3 iniPos, Vector3 endPos, float maxSize) {
    Vector3 fullVec = endPos - iniPos;
    ySize = fullVec.magnitude;
    
    Quaternion qRot = Quaternion.FromToRotation(transform.up, fullVec.normalized);
    transform.rotation = qRot*transform.rotation;
    
    UpdateMesh();
    
    const float xMinSize = 1.0f;
    const float sizeFactor = 0.5f;
    float xScale = xMinSize;
    if(ySize > sizeFactor*maxSize) {
      float factor = (ySize - sizeFactor*maxSize) / (sizeFactor*maxSize);
      xScale = Mathf.Lerp(xMinSize, minXScale, factor); 
    }
    transform.localScale = new Vector3(xScale, 1, 1);
  }
  
  private void Init() {
    if(initialized) {
      return;
    }
    
    meshFilter = GetComponent<MeshFilter>();
    if(meshFilter == null) {
      meshFilter = Utils.GetComponentInChildren<MeshFilter>(gameObject, true);
    }
    
    mesh = meshFilter.mesh;
    if(mesh == null) {
      mesh = new Mesh();
      meshFilter.mesh = mesh;
    }
    
    CreateMesh();
  }
	#endregion
  
  #region virtual interface
  private void CreateMesh() {
    verts = new Vector3[4];
    uvs = new Vector2[4];
    
    verts[0] = new Vector3(xSize, 0.0f);
    verts[1] = new Vector3(-xSize, 0.0f);
    uvs[0] = new Vector2(0.0f, 0.0f);
    uvs[1] = new Vector2(1.0f, 0.0f);
    
    UpdateMesh();
    
    int[] tris = {0, 1, 2, 0, 2, 3};
    mesh.triangles = tris;
    
    mesh.RecalculateBounds();
  }
  
  private void UpdateMesh() {
    verts[2] = new Vector3(-xSize, ySize);
    verts[3] = new Vector3(xSize, ySize);
    
    float yUV = ySize*unitsToUVFactor;
    uvs[2] = new Vector2(1.0f, yUV);
    uvs[3] = new Vector2(0.0f, yUV);
    
    mesh.vertices = verts;
    mesh.uv = uvs;
    
    mesh.RecalculateBounds();
  }
	#endregion
}
