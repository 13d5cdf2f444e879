/*
 * Abstract MonoBehaviour base; each subclass must implement SwitchOn and SwitchOff.
 */
using UnityEngine;
using Rewired;

public abstract class BaseSwitchConnectedObj : MonoBehaviour
{
    public abstract void SwitchOn();
    public abstract void SwitchOff();
}
