using UnityEngine;

/// <summary>
/// The player prefab shared by the menu, the levels and the cutscenes: LogicPlayer with its
/// CharacterController2D (box collider, feet at the origin), Animator states the player states play,
/// sprite, weapon and shield children, FX and death-sprite prefabs and blank sound clips, all on the
/// "Players" layer. Built once and reused until EngineHost.Reset destroys it; treat it as read-only.
/// </summary>
public static class PlayerPrefab
{
	public const string Layer = "Players";

	/// <summary>Collider size and offset (the transform sits at the player's feet).</summary>
	public static readonly Vector2 ColliderSize = new Vector2(4.0f, 8.0f);
	public static readonly Vector2 ColliderOffset = new Vector2(0.0f, 4.0f);

	/// <summary>The states LogicPlayer and PlayerState* play, with their clip lengths in seconds (Idle is the default state).</summary>
	public static readonly string[] AnimatorStates = { "Idle", "Aim", "AimWithBoots", "KnockDown", "DeathAnim" };
	public static readonly float[] AnimatorStateLengths = { 1.0f, 0.3f, 0.3f, 1.0f, 1.5f };

	static GameObject prefab;

	public static GameObject Build()
	{
		if (prefab == null)
		{
			prefab = Create();
		}
		return prefab;
	}

	static GameObject Create()
	{
		GameObject root = new GameObject("Player");
		SpriteRenderer sprite = root.AddComponent<SpriteRenderer>();
		sprite.sortingOrder = 10;
		BoxCollider2D box = root.AddComponent<BoxCollider2D>();
		box.size = ColliderSize;
		box.offset = ColliderOffset;
		root.AddComponent<CharacterController2D>();
		Animator animator = root.AddComponent<Animator>();
		for (int i = 0; i < AnimatorStates.Length; i++)
		{
			animator.SetStateLength(AnimatorStates[i], AnimatorStateLengths[i]);
		}

		LogicPlayer player = root.AddComponent<LogicPlayer>();
		SpriteRenderer weapon = BootScenes.Make<SpriteRenderer>("Weapon", root.transform);
		weapon.sortingOrder = sprite.sortingOrder + 1;
		weapon.transform.localPosition = new Vector3(0.0f, 4.0f, 0.0f);
		player.weapon = weapon.transform;
		SpriteRenderer shield = BootScenes.Make<SpriteRenderer>("Shield", root.transform);
		shield.transform.localPosition = new Vector3(0.0f, 4.0f, 0.0f);
		player.shield = shield.transform;

		player.hitFXPrefab = BuildParticleFX("HitFX");
		player.stepFXPrefab = BuildParticleFX("StepFX");
		player.landFXPrefab = BuildParticleFX("LandFX");
		player.deathPrefab = BuildDeathSprite();

		player.collectCoinSound = AudioClip.Create("CollectCoin", 0.3f);
		player.jumpSound = AudioClip.Create("Jump", 0.25f);
		player.landSound = AudioClip.Create("Land", 0.2f);
		player.bootsAboutToEnd = AudioClip.Create("BootsAboutToEnd", 0.5f);
		player.itemNotAvailableSound = AudioClip.Create("ItemNotAvailable", 0.3f);

		Utils.SetLayerRecursively(root, LayerMask.NameToLayer(Layer));
		return EngineHost.MakePrefab(root);
	}

	/// <summary>A one-shot effect: PooledParticleFX over one non-looping particle system.</summary>
	static GameObject BuildParticleFX(string name)
	{
		GameObject go = new GameObject(name);
		go.AddComponent<PooledParticleFX>();
		ParticleSystem ps = BootScenes.Make<ParticleSystem>("Particles", go.transform);
		ps.loop = false;
		ps.playOnAwake = false;
		ps.duration = 0.2f;
		ps.startLifetime = 0.3f;
		return EngineHost.MakePrefab(go);
	}

	static GameObject BuildDeathSprite()
	{
		GameObject go = new GameObject("DeathSprite");
		go.AddComponent<SpriteRenderer>();
		go.AddComponent<DeathSprite>();
		return EngineHost.MakePrefab(go);
	}
}
