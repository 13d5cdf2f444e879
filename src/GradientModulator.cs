/*
 * Fades the material's _TopColor and _BottomColor from the initial to the end colors. Nothing
 * changes for timeToStartChanging seconds, then both colors are lerped over transitionDuration
 * seconds, and after that the end colors are set exactly once.
 */
using UnityEngine;

public class GradientModulator : MonoBehaviour
{
    public Color iniTopColor = new Color(0.0f, 0.8f, 1.0f, 1.0f);
    public Color iniBottomColor = new Color(1.0f, 0.8f, 0.0f, 1.0f);

    public Color endTopColor = new Color(0.0f, 0.4f, 0.5f, 1.0f);
    public Color endBottomColor = new Color(0.5f, 0.4f, 0.0f, 1.0f);

    public float timeToStartChanging = 30.0f;
    public float transitionDuration = 60.0f;

    private float timer = 0.0f;
    private bool transitionFinished = false;

    private MeshRenderer meshRender;
    private Material mat;

    void Start()
    {
        meshRender = GetComponent<MeshRenderer>();
        // Reading renderer.material gives this renderer its own material instance, so the color
        // changes do not reach other objects that share the asset.
        mat = meshRender.material;

        mat.SetColor("_TopColor", iniTopColor);
        mat.SetColor("_BottomColor", iniBottomColor);
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        timer += deltaTime;

        float timeChange = timer - timeToStartChanging;
        if (timeChange > 0.0f && timeChange < transitionDuration)
        {
            // With the defaults, at timer 45 the factor is (45 - 30) / 60 = 0.25.
            float factor = timeChange / transitionDuration;
            Color newTop = Color.Lerp(iniTopColor, endTopColor, factor);
            Color newBottom = Color.Lerp(iniBottomColor, endBottomColor, factor);

            mat.SetColor("_TopColor", newTop);
            mat.SetColor("_BottomColor", newBottom);
        }
        else if (timeChange >= transitionDuration && !transitionFinished)
        {
            transitionFinished = true;
            mat.SetColor("_TopColor", endTopColor);
            mat.SetColor("_BottomColor", endBottomColor);
        }
    }
}
