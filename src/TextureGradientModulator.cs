using UnityEngine;

public class TextureGradientModulator : MonoBehaviour
{
    public Texture2D iniTexture;
    public Texture2D endTexture;

    public float timeToStartChanging = 30.0f;
    public float transitionDuration = 60.0f;

    private float timer = 0.0f;

    private MeshRenderer meshRender;
    private Material mat;

    void Start()
    {
        meshRender = GetComponent<MeshRenderer>();
        mat = meshRender.material;

        mat.SetTexture("_IniTexture", iniTexture);
        mat.SetTexture("_EndTexture", endTexture);
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;
        timer += deltaTime;

        float timeChange = timer - timeToStartChanging;
        // Clamping keeps the progress at 0 before the start and at 1 after the end. With the
        // defaults, at 45 s it is 0.25.
        float fadeProgress = Mathf.Clamp01(timeChange / transitionDuration);

        mat.SetFloat("_Progress", fadeProgress);
    }
}
