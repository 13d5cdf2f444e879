// Stand-in for NGUI: UILabel, a widget holding the text it shows.
public class UILabel : UIWidget
{
	protected string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value; }
	}
}
