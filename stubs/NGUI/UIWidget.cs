// Stand-in for NGUI: UIWidget, the base of labels, sprites and textures; holds colour (alpha is color.a) and size.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	/// <summary>
	/// The same value as color.a.
	/// </summary>
	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set { mWidth = value; }
	}

	public int height
	{
		get { return mHeight; }
		set { mHeight = value; }
	}
}
