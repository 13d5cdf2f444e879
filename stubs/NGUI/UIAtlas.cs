// Stand-in for NGUI: UIAtlas (a list of sprite descriptions, looked up by name) and UISpriteData.
using System.Collections.Generic;

public class UIAtlas
{
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	/// <summary>
	/// The sprite with that name, or null when the atlas has none.
	/// </summary>
	public UISpriteData GetSprite(string name)
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}
		for (int i = 0; i < spriteList.Count; ++i)
		{
			UISpriteData sprite = spriteList[i];
			if (sprite != null && sprite.name == name)
			{
				return sprite;
			}
		}
		return null;
	}
}

public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
	public int paddingLeft;
	public int paddingRight;
	public int paddingTop;
	public int paddingBottom;
}
