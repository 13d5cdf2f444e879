/*
 * Cycles the shield material's _ShieldTex through a texture list at speed frames per second. It
 * also copies the parent's sprite every frame so the shield matches it.
 */
using UnityEngine;

public class ShieldEffect: MonoBehaviour
{
	public Texture2D[] shieldTextures;
	public float speed = 15f;

	private float pos = 0f;
	private Material mat;
	private SpriteRenderer shieldRenderer;
	private SpriteRenderer parentRenderer;

	private int oldIndex = -1;

	void Start()
	{
		shieldRenderer = GetComponent<SpriteRenderer>();
		mat = shieldRenderer.material;

		parentRenderer = transform.parent.GetComponent<SpriteRenderer>();
	}

	void Update ()
	{
		if (shieldTextures.Length == 0)
		{
			return;
		}

		float dt = Time.deltaTime;
		pos += dt * speed;
		// E.g. with 4 textures, pos 17.3 gives index 1.
		int index = (int)pos % shieldTextures.Length;

		if (index != oldIndex)
		{
			mat.SetTexture("_ShieldTex", shieldTextures[index]);
			oldIndex = index;
		}
		

		shieldRenderer.sprite = parentRenderer.sprite;
	}
}
