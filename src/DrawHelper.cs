using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug drawing, as a camera component. Once a frame (in LateUpdate, by the first enabled
/// DrawHelper) it calls DebugRender on every active DebugRenderObj, which draws through the static
/// Draw* methods: 3-D primitives in world space, 2-D ones in normalized screen coordinates (0..1,
/// y up). This build has no debug renderer (which would draw with debugMat), so the primitives are
/// not shown anywhere.
/// </summary>
public class DrawHelper : MonoBehaviour
{
	public Material debugMat;
	public float defaultArrowSize = 0.1f;

	private static readonly List<DrawHelper> helpers = new List<DrawHelper>();

	public static void DrawLine(Vector3 from, Vector3 to, Color color)
	{
	}

	public static void DrawArrow(Vector3 from, Vector3 to, Color color)
	{
	}

	public static void DrawArrow2D(Vector2 from, Vector2 to, Color color)
	{
	}

	public static void DrawCircle2D(Vector2 center, float radius, Color color)
	{
	}

	public static void DrawEllipse2D(Vector2 center, float radiusX, float radiusY, Color color)
	{
	}

	public static void DrawQuad2D(float left, float top, float right, float bottom, Color color)
	{
	}

	/// <summary>
	/// A bar from one point to the other, filled to fill (0..1) from the first point.
	/// </summary>
	public static void DrawVerticalFillingBar(Vector2 from, Vector2 to, float fill, Color color)
	{
	}

	public static void DrawText(string text, Vector2 pos)
	{
	}

	/// <summary>
	/// Appends a line to the on-screen debug console.
	/// </summary>
	public static void DrawTextLine(string text)
	{
	}

	private void OnEnable()
	{
		if (!helpers.Contains(this))
		{
			helpers.Add(this);
		}
	}

	private void OnDisable()
	{
		helpers.Remove(this);
	}

	private void LateUpdate()
	{
		// With several helpers (e.g. one per layer camera) the pass still runs once a frame.
		if (helpers.Count == 0 || helpers[0] != this)
		{
			return;
		}

		DebugRenderObj[] objs = FindObjectsOfType<DebugRenderObj>();
		for (int i = 0; i < objs.Length; ++i)
		{
			if (objs[i].enabled)
			{
				objs[i].DebugRender();
			}
		}
	}
}
