using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug drawing, as a camera component. Once a frame (in LateUpdate, by the first enabled
/// DrawHelper) it clears the previous frame's primitives and calls DebugRender on every active
/// DebugRenderObj; the static Draw* methods record primitives into Primitives. 3-D primitives are
/// in world space; 2-D ones in normalized screen coordinates (0..1, y up). Nothing is rendered in
/// this build: the list is what a renderer (using debugMat) would draw.
/// </summary>
public class DrawHelper : MonoBehaviour
{
	public enum PrimitiveType
	{
		Line,
		Arrow,
		Arrow2D,
		Circle2D,
		Ellipse2D,
		Quad2D,
		VerticalFillingBar,
		Text,
		TextLine
	}

	/// <summary>
	/// One recorded primitive. a and b are its two points (Circle2D/Ellipse2D: a is the centre and
	/// b the radii; Quad2D: a is (left, top) and b (right, bottom)); value is the arrow head size or
	/// the bar's fill (0..1).
	/// </summary>
	public struct Primitive
	{
		public PrimitiveType type;
		public Vector3 a;
		public Vector3 b;
		public float value;
		public Color color;
		public string text;
	}

	public const float DefaultArrowSize = 0.1f;

	public Material debugMat;
	public float defaultArrowSize = DefaultArrowSize;

	private static readonly List<DrawHelper> helpers = new List<DrawHelper>();
	private static readonly List<Primitive> primitives = new List<Primitive>();

	/// <summary>
	/// The primitives recorded since the start of this frame's debug pass.
	/// </summary>
	public static IList<Primitive> Primitives
	{
		get { return primitives.AsReadOnly(); }
	}

	public static void DrawLine(Vector3 from, Vector3 to, Color color)
	{
		Add(PrimitiveType.Line, from, to, 0.0f, color, null);
	}

	public static void DrawArrow(Vector3 from, Vector3 to, Color color)
	{
		Add(PrimitiveType.Arrow, from, to, ArrowSize, color, null);
	}

	public static void DrawArrow2D(Vector2 from, Vector2 to, Color color)
	{
		Add(PrimitiveType.Arrow2D, from, to, ArrowSize, color, null);
	}

	public static void DrawCircle2D(Vector2 center, float radius, Color color)
	{
		Add(PrimitiveType.Circle2D, center, new Vector2(radius, radius), 0.0f, color, null);
	}

	public static void DrawEllipse2D(Vector2 center, float radiusX, float radiusY, Color color)
	{
		Add(PrimitiveType.Ellipse2D, center, new Vector2(radiusX, radiusY), 0.0f, color, null);
	}

	public static void DrawQuad2D(float left, float top, float right, float bottom, Color color)
	{
		Add(PrimitiveType.Quad2D, new Vector2(left, top), new Vector2(right, bottom), 0.0f, color, null);
	}

	/// <summary>
	/// A bar from one point to the other, filled to fill (0..1) from the first point.
	/// </summary>
	public static void DrawVerticalFillingBar(Vector2 from, Vector2 to, float fill, Color color)
	{
		Add(PrimitiveType.VerticalFillingBar, from, to, Mathf.Clamp01(fill), color, null);
	}

	public static void DrawText(string text, Vector2 pos)
	{
		Add(PrimitiveType.Text, pos, pos, 0.0f, Color.white, text);
	}

	/// <summary>
	/// Appends a line to the on-screen debug console.
	/// </summary>
	public static void DrawTextLine(string text)
	{
		Add(PrimitiveType.TextLine, Vector3.zero, Vector3.zero, 0.0f, Color.white, text);
	}

	private static float ArrowSize
	{
		get { return helpers.Count > 0 ? helpers[0].defaultArrowSize : DefaultArrowSize; }
	}

	private static void Add(PrimitiveType type, Vector3 a, Vector3 b, float value, Color color, string text)
	{
		// Nothing draws without a helper, so nothing is kept either.
		if (helpers.Count == 0)
		{
			return;
		}

		Primitive p;
		p.type = type;
		p.a = a;
		p.b = b;
		p.value = value;
		p.color = color;
		p.text = text;
		primitives.Add(p);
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
		if (helpers.Count == 0)
		{
			primitives.Clear();
		}
	}

	private void LateUpdate()
	{
		// With several helpers (e.g. one per layer camera) the pass still runs once a frame.
		if (helpers.Count == 0 || helpers[0] != this)
		{
			return;
		}

		primitives.Clear();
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
