// Stand-in for NGUI: UISlider, a progress bar the player moves; value changes run onChange.
public class UISlider : UIProgressBar
{
}
