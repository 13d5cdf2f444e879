using UnityEngine;

/// <summary>
/// A MonoBehaviour with debug drawing: while a DrawHelper is present, DebugRender is called once
/// a frame on every active DebugRenderObj, and draws through DrawHelper's static methods.
/// </summary>
public class DebugRenderObj : MonoBehaviour
{
	public virtual void DebugRender()
	{
	}
}
