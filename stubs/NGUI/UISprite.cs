// Stand-in for NGUI: UISprite, a widget showing a named sprite of an atlas (an empty atlas by default).
public class UISprite : UIWidget
{
	protected UIAtlas mAtlas;
	protected string mSpriteName;

	public UIAtlas atlas
	{
		get
		{
			if (mAtlas == null)
			{
				mAtlas = new UIAtlas();
			}
			return mAtlas;
		}
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
