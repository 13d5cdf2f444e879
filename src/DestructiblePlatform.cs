/*
 * Makes a platform that shatters when a hook hits it or when DestroyObj is called. Breaking
 * disables the collider and sprite, launches each piece outward with random spin and generates a
 * power-up. Update then moves, fades and bounces the pieces off level geometry until
 * timeToDestroyPieces passes, and then calls Release. Start fetches a pool by platformName and
 * passes it to Init, which caches per-piece renderers and rest positions. Reset restores the
 * intact look for reuse.
 */
using UnityEngine;
using System;

public class DestructiblePlatform : DestructibleObject
{
	public enum PlatformState
	{
		Idle,
		Destroying,
		Destroyed,

		Count,
	}

	public string platformName;
	public Collider2D col;
	public Transform[] pieces;
	public float timeToDestroyPieces = 1.0f;
	public float maxPieceSpeed = 10.0f;
	public float maxPieceAngVel = 360.0f;
	public float piecesBounceCoef = 0.5f;

	private SpriteRenderer spriteRenderer;
	/// <summary>
	/// Until Reset sets Idle the platform counts as Destroyed. Update simulates only the Destroying
	/// state.
	/// </summary>
	private PlatformState state = PlatformState.Destroyed;
	private int layerMask = -1;
	private float timer = 0.0f;
	private SpriteRenderer[] pieceRenderers;
	private Vector3[] defaultPositions;
	private Vector3[] pieceVels;
	private float[] pieceAngVels;
	
	void Start ()
	{
		LevelManager level = ObjectTracker.GetObject<LevelManager>();
		GameObjectPool pool = level.GetPoolForDestructiblePlatform(platformName);

		Init(pool);
	}

	void Update ()
	{
		if(state == PlatformState.Destroying)
		{
			float deltaTime = Time.deltaTime;
			timer += deltaTime;
			// Alpha fades linearly; for example, timer 0.25 with timeToDestroyPieces 1 gives each
			// piece alpha 0.75.
			float whiteTransitionT = Mathf.Clamp01(timer / timeToDestroyPieces);
		
			for(int i=0 ; i<pieces.Length ; ++i)
			{
				// Piece velocities live in the platform's local space, so gravity is converted
				// into that space before it is added. The world positions before and after the
				// step form the segment that is raycast.
				Vector2 oldPositionPiece = pieces[i].position;
				pieces[i].localPosition += deltaTime * pieceVels[i];
				pieces[i].localEulerAngles = new Vector3(0.0f, 0.0f, pieces[i].localEulerAngles.z + deltaTime * pieceAngVels[i]);
				Vector3 g = transform.InverseTransformVector(new Vector3(Physics2D.gravity.x*deltaTime, Physics2D.gravity.y*deltaTime, 0.0f));
				pieceVels[i] += g;
				
				pieceRenderers[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f - whiteTransitionT);
				
				// Check for intersections with level geometry
				const float kMarginToHitLevelGeometry = 25.0f;		// Just needs to be big enough
				// For example, a platform at z 0 checks colliders between z -25 and 25.
				float minZ = transform.position.z - kMarginToHitLevelGeometry;
				float maxZ = minZ + 2.0f * kMarginToHitLevelGeometry;
				Vector2 newPositionPiece = pieces[i].position;
				
				Vector2 movement = newPositionPiece - oldPositionPiece;
				float distToMove = movement.magnitude;
				// A piece that did not move this frame (zero frame time) has nothing to hit.
				if(distToMove <= 0.0f)
				{
					continue;
				}
				// Normalizing gives Raycast a unit direction with distToMove as its length.
				movement *= (1.0f / distToMove);
				
				// layerMask leaves out players, triggers, FX and the other listed layers, so
				// pieces hit only the remaining geometry.
				RaycastHit2D hit = Physics2D.Raycast(oldPositionPiece, movement, distToMove, layerMask, minZ, maxZ);
				if(hit.collider != null)
				{
					// On a hit the piece goes to the contact point and the rest of the step is
					// mirrored about the normal. Velocity is reflected and scaled by
					// piecesBounceCoef, and the spin flips. For example, fraction 0.4 on a 1-unit
					// step leaves 0.6 units after the bounce.
					float distToHit = hit.fraction * distToMove;
					pieces[i].position = new Vector3(oldPositionPiece.x + distToHit*movement.x, oldPositionPiece.y + distToHit*movement.y, pieces[i].position.z);
					movement = Vector2.Reflect(movement, hit.normal);
					pieceVels[i] = piecesBounceCoef * Vector2.Reflect(pieceVels[i], hit.normal);
					distToHit = (1.0f - hit.fraction) * distToMove;
					pieces[i].position += new Vector3(distToHit*movement.x, distToHit*movement.y, 0.0f);
					pieceAngVels[i] = -pieceAngVels[i];
				}
			}
		
			// Release comes after the final piece step of the frame, once the fade has reached
			// zero alpha.
			if(timer >= timeToDestroyPieces)
			{
				Release();
			}
		}
	}
	
	public override void Init(GameObjectPool pool)
	{
		if(col == null)
		{
			col = GetComponent<Collider2D>();
		}
		if(spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
	
		string[] mask = {"Ignore Raycast", "Players", "Ladders", "Zones", "Triggers", "DontCollidePlayers", "Switches", "RespawningPlayers", "FX"};
		// Inverting the mask makes every layer except the named ones hittable.
		layerMask = ~LayerMask.GetMask(mask);
		
		// The per-piece arrays are sized from pieces, so DestroyObj and Reset index them in step
		// with it.
		defaultPositions = new Vector3[pieces.Length];
		pieceVels = new Vector3[pieces.Length];
		pieceAngVels = new float[pieces.Length];
		pieceRenderers = new SpriteRenderer[pieces.Length];
		
		for(int i=0 ; i<pieces.Length ; ++i)
		{
			pieceRenderers[i] = Utils.GetComponentInChildren<SpriteRenderer>(pieces[i].gameObject, true);
			defaultPositions[i] = pieces[i].localPosition;
			pieceVels[i] = new Vector3(0.0f, 0.0f, 0.0f);
			pieceAngVels[i] = 0.0f;
		}
		
		base.Init (pool);
	}
	
	public override bool HitHook (Hook hook)
	{
		DestroyObj();
		return true;										// Stopped the hook
	}
	
	public override void DestroyObj ()
	{
		state = PlatformState.Destroying;
		// The collider is switched off so the broken platform no longer collides while the pieces
		// fly.
		col.enabled = false;
		
		for(int i=0 ; i<pieceAngVels.Length ; ++i)
		{
			pieceAngVels[i] = UnityEngine.Random.Range(-maxPieceAngVel, maxPieceAngVel);
			
			// Generate a random vector with an angle arrount the position of the piece
			float angle = Mathf.Atan2(defaultPositions[i].y, defaultPositions[i].x);
			const float kMaxAngleVariation = 30.0f * Mathf.Deg2Rad;
			angle += UnityEngine.Random.Range(-kMaxAngleVariation, kMaxAngleVariation);
			Vector3 unitRandom = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0.0f);
			pieceVels[i] = maxPieceSpeed * unitRandom;
			
			pieces[i].gameObject.SetActive(true);
		}
		spriteRenderer.enabled = false;

		GeneratePowerUp();
	}
	
	/// <summary>
	/// Reset puts pieces back at their cached offsets, unrotated, hidden and opaque. It re-enables
	/// collider and sprite and sets Idle so Update stops simulating.
	/// </summary>
	public override void Reset ()
	{
		base.Reset();
		
		state = PlatformState.Idle;
		timer = 0.0f;
		col.enabled = true;
		spriteRenderer.enabled = true;
		
		for(int i=0 ; i<pieces.Length ; ++i)
		{
			pieces[i].localPosition = defaultPositions[i];
			pieces[i].localRotation = Quaternion.identity;
			pieces[i].gameObject.SetActive(false);
			pieceRenderers[i].color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		}
	}
}
