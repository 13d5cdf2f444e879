// Stand-in for NGUI: UIWidgetContainer, the common base of interactive widgets (buttons, toggles, bars).
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}
