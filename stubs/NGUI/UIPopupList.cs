// Stand-in for NGUI: UIPopupList; the game only tests for its presence, so it holds nothing.
public class UIPopupList : UIWidgetContainer
{
}
