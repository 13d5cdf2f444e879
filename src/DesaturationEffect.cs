/*
 * Runs each rendered image through a material built from the assigned shader, passing the current
 * desaturation as _Desaturation.
 */
using UnityEngine;

public class DesaturationEffect : MonoBehaviour
{
    public Shader shader;
    private Material mat;

    public float desaturation = 0.5f;

    void Start()
    {
        mat = new Material(shader);
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        mat.SetFloat("_Desaturation", desaturation);
        Graphics.Blit(src, dest, mat);
    }
}
