/*
 * Holds the settings of a block of tiles: integer width and height, a default texture, a
 * foreground flag, a scale and pixels per unit, on an object that always has a BoxCollider2D.
 */
using UnityEngine;

//-----------------------------------------------------------------------------

[RequireComponent(typeof (BoxCollider2D))]
public class TilesBlock : MonoBehaviour {
    public const float SnapInc = 8.0f; // Default "snap" increment for the control+clicking tool in the editor

    //---------------------
    
    public static readonly string ForegroundLayer = "Default";
    public static readonly string BackgroundLayer = "BgDefault";
    public static readonly string SpritesFolder = "Assets/Textures/Tiles/Sprites/";

    //---------------------

    public int width = 0;
    public int height = 0;
    public Texture2D defaultTileTexture;
    public bool isForeground = true;
    public Vector3 tilesScale = new Vector3(1.0f, 1.0f, 1.0f);
    public int pixelsPerUnit = 16;

    //---------------------------------
    // MonoBehaviour
    // 
	
	void Start ()
    {
	    
	}

	/// <summary>
	/// Start and Update are empty, so the component does no per-frame work.
	/// </summary>
	void Update ()
    {
	    
	}
}
