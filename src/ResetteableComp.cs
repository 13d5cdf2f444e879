using UnityEngine;

/// <summary>
/// A component that can be put back to its initial state. GameObjectPool resets every
/// ResetteableComp of an object (itself and its children) each time it pops the object.
/// </summary>
public class ResetteableComp : MonoBehaviour
{
	public virtual void Reset()
	{
	}
}
