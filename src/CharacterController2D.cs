using System;
using UnityEngine;

/// <summary>
/// The player's platformer controller. Each fixed step it moves the transform by box casts of its
/// BoxCollider2D against the solid layers, from the inputs of the last SetMovementInputs. It walks,
/// jumps, falls (gravity flipped by the boots), climbs ladders, rides moving platforms and
/// conveyor belts, and swings on a magnet hook.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
public class CharacterController2D : MonoBehaviour
{
	public enum CharState
	{
		Normal,
		GrabbingLadder,		// Sliding to the ladder's middle, then OnLadder.
		OnLadder,
	}

	// Layers the character collides with (ZoneWall turns a wall off by moving it to DontCollidePlayers).
	private static readonly string[] SolidLayers = { "Default", "Platforms" };
	private const int MaxHits = 8;
	// Casts start this far behind the box, so a box a platform has just moved into is pushed out.
	private const float PushOutDist = 0.5f;
	// Colliders further than this in depth are on the other plane.
	private const float DepthRange = 25.0f;

	public float maxSpeed = 30.0f;
	public float groundAcceleration = 3000.0f;
	public float airAcceleration = 150.0f;
	public float jumpSpeed = 45.0f;
	public float defaultGravity = -100.0f;	// Used when the level has no LevelManager.
	public float maxFallSpeed = 80.0f;
	public float ladderClimbSpeed = 12.0f;
	public float ladderGrabSpeed = 20.0f;		// Horizontal speed to the ladder's middle.
	public float groundSnapDistance = 0.3f;	// A grounded character follows the ground down this much per step.
	public float skinWidth = 0.02f;

	public event Action<CharacterController2D> JumpStarted;
	public event Action<CharacterController2D, Vector2> CharLanded;

	private BoxCollider2D boxCol;
	private int solidMask;
	private readonly RaycastHit2D[] hits = new RaycastHit2D[MaxHits];
	private Vector2 moveInput;
	private bool jumpInput;
	private bool jumpRequested;
	private Vector2 velocity;
	private CharState state = CharState.Normal;
	private float gravityMultiplier = 1.0f;
	private bool grounded;
	private float timeInAir;
	private Surface currSurface;
	private MovingPlatformBase platform;
	private Ladder overLadder;
	private MagnetHook hook;
	private bool jumpedOffHook;
	private int contacts;

	public BoxCollider2D BoxCol
	{
		get
		{
			if (boxCol == null)
				boxCol = GetComponent<BoxCollider2D>();
			return boxCol;
		}
	}

	public Vector2 Velocity { get { return velocity; } set { velocity = value; } }
	public float AnimSpeed { get { return velocity.x; } }
	public CharState State { get { return state; } }
	public bool Grounded { get { return grounded; } }
	public bool InAir { get { return state == CharState.Normal && !grounded; } }
	public float TimeInAir { get { return timeInAir; } }
	public float GravityMultiplier { get { return gravityMultiplier; } }
	public Surface CurrSurface { get { return currSurface; } }
	public Ladder OverLadder { get { return overLadder; } set { overLadder = value; } }
	public bool IsOverLadder { get { return overLadder != null; } }

	// Jumps are possible from the ground, a ladder, or a hook the character hangs from (once).
	public bool CanJump
	{
		get { return grounded || state != CharState.Normal || (hook != null && !jumpedOffHook); }
	}

	private bool Hooked
	{
		get { return hook != null && (hook.State == MagnetHook.HookState.Hooked || hook.State == MagnetHook.HookState.Rewinding); }
	}

	// Strength of gravity, from the level if it has a LevelManager.
	private float GravityStrength
	{
		get
		{
			LevelManager level = ObjectTracker.GetObject<LevelManager>();
			return Mathf.Abs(level != null ? level.gravity : defaultGravity);
		}
	}

	// Box in world space, from the collider's offset and size and the transform's scale.
	private Vector2 BoxCenter
	{
		get
		{
			Vector3 scale = transform.lossyScale;
			Vector2 offset = BoxCol.offset;
			return new Vector2(transform.position.x + offset.x * scale.x, transform.position.y + offset.y * scale.y);
		}
	}

	private Vector2 BoxSize
	{
		get
		{
			Vector3 scale = transform.lossyScale;
			Vector2 size = BoxCol.size;
			return new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y));
		}
	}

	public void SetMovementInputs(Vector2 move, bool jump)
	{
		moveInput = move;
		// A jump starts on a new press, not while the button is held. A press while time is stopped
		// (pause, shop) is not kept for after the resume.
		if (jump && !jumpInput && Time.timeScale > 0.0f)
			jumpRequested = true;
		jumpInput = jump;
	}

	public void ResetState(bool resetVelocity = true)
	{
		if (resetVelocity)
			velocity = new Vector2(0.0f, 0.0f);
		state = CharState.Normal;
		hook = null;
		jumpRequested = false;
		SetGround(null);
		timeInAir = 0.0f;
	}

	// The boots: gravity points up and the character walks on the ceiling. The sprite (and so the
	// collider) is flipped upside down about the box's middle, which stays in place.
	public void InvertGravity(bool invert)
	{
		float multiplier = (invert ? -1.0f : 1.0f);
		if (multiplier == gravityMultiplier)
			return;
		Vector2 center = BoxCenter;
		gravityMultiplier = multiplier;
		Vector3 scale = transform.localScale;
		scale.y = Mathf.Abs(scale.y) * multiplier;
		transform.localScale = scale;
		Vector2 shift = center - BoxCenter;
		transform.position += new Vector3(shift.x, shift.y, 0.0f);
		SetGround(null);
	}

	public void GrabLadder()
	{
		if (overLadder == null || state != CharState.Normal)
			return;
		state = CharState.GrabbingLadder;
		velocity = new Vector2(0.0f, 0.0f);
		SetGround(null);
		timeInAir = 0.0f;
	}

	public void GrapplingHookFixed(IGrapplingHook grapplingHook)
	{
		hook = grapplingHook as MagnetHook;
		jumpedOffHook = false;
		state = CharState.Normal;
	}

	public void GrapplingHookReleased()
	{
		hook = null;
	}

	void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		if (dt <= 0.0f)
			return;
		if (solidMask == 0)
			solidMask = LayerMask.GetMask(SolidLayers);

		if (state != CharState.Normal)
			UpdateLadder(dt);
		else if (Hooked)
			UpdateHooked(dt);
		else
			UpdateNormal(dt);
		jumpRequested = false;
	}

	private void UpdateNormal(float dt)
	{
		bool wasGrounded = grounded;
		Vector2 carry = new Vector2(0.0f, 0.0f);
		float accFactor = 1.0f;
		float speedFactor = 1.0f;
		if (grounded)
		{
			if (currSurface != null)
			{
				accFactor = currSurface.accelerationFactor;
				speedFactor = currSurface.maxSpeedFactor;
			}
			if (platform != null)
				carry = platform.Velocity * PlatformTimeScale();
		}

		// Horizontal speed goes toward the input's share of the top speed.
		float acc = (grounded ? groundAcceleration : airAcceleration) * accFactor;
		velocity.x = StepTowards(velocity.x, moveInput.x * maxSpeed * speedFactor, acc * dt);

		// Jump and gravity (up is against gravity)
		float up = velocity.y * gravityMultiplier;
		if (jumpRequested && CanJump)
		{
			up = jumpSpeed;
			wasGrounded = false;
			if (hook != null)
				jumpedOffHook = true;
			if (JumpStarted != null)
				JumpStarted(this);
		}
		up = Mathf.Max(up - GravityStrength * dt, -maxFallSpeed);
		velocity.y = up * gravityMultiplier;

		Vector2 impact = velocity;
		Move((velocity + carry) * dt, wasGrounded && up <= 0.0f, carry.y * dt);
		Land(dt, impact);
	}

	// Swinging: the rope is a rod of the current length. Gravity and the input move the character,
	// the rod keeps it at its length, the casts stop it at walls, and the hook learns where it is.
	private void UpdateHooked(float dt)
	{
		Vector2 head = hook.HeadPos;
		Vector2 start = BoxCenter;
		float ropeLength = (start - head).magnitude;

		float accX = moveInput.x * airAcceleration;
		if (accX * velocity.x > 0.0f && Mathf.Abs(velocity.x) >= maxSpeed)
			accX = 0.0f;
		velocity.x += accX * dt;
		velocity.y -= GravityStrength * gravityMultiplier * dt;

		Vector2 target = start + velocity * dt;
		Vector2 fromHead = target - head;
		if (fromHead.magnitude > Mathf.Epsilon)
			target = head + fromHead * (ropeLength / fromHead.magnitude);

		Vector2 impact = velocity;
		Move(target - start, false, 0.0f);
		Vector2 end = BoxCenter;
		velocity = (end - start) / dt;
		// Rewound to the shortest rope the player is at the magnet: a touch, which ends the rewind.
		if (hook.State == MagnetHook.HookState.Rewinding && (end - head).magnitude <= hook.minSizeHooked + skinWidth)
			++contacts;
		hook.UpdateHookAfterCharacterCollider(end, contacts);
		Land(dt, impact);
	}

	// Climbs between the ladder's Bottom and Top, without collisions. Climbing out of the bottom, or
	// out of the top onto ground, a jump, a sideways push or leaving the ladder's trigger puts the
	// character back to Normal.
	private void UpdateLadder(float dt)
	{
		if (overLadder == null)
		{
			state = CharState.Normal;
			return;
		}
		if (jumpRequested)
		{
			state = CharState.Normal;
			jumpRequested = false;
			velocity = new Vector2(moveInput.x * maxSpeed, jumpSpeed * gravityMultiplier);
			if (JumpStarted != null)
				JumpStarted(this);
			UpdateNormal(dt);
			return;
		}

		if (Mathf.Abs(moveInput.x) > 0.5f && Mathf.Abs(moveInput.x) > Mathf.Abs(moveInput.y))
		{
			state = CharState.Normal;
			UpdateNormal(dt);
			return;
		}

		Vector3 pos = transform.position;
		if (state == CharState.GrabbingLadder)
		{
			float toMiddle = overLadder.Bottom.x - BoxCenter.x;
			float step = StepTowards(0.0f, toMiddle, ladderGrabSpeed * dt);
			pos.x += step;
			if (step == toMiddle)
				state = CharState.OnLadder;
		}

		float climb = moveInput.y * ladderClimbSpeed;
		float bottom = overLadder.Bottom.y;
		float top = overLadder.Top.y;
		float y = Mathf.Clamp(pos.y + climb * dt, bottom, top);
		velocity = new Vector2(0.0f, (y - pos.y) / dt);
		pos.y = y;
		transform.position = pos;

		// Off the ladder the climbing speed is dropped, so the character does not hop over the top.
		if ((y >= top && climb > 0.0f && GroundBelow()) || (y <= bottom && climb < 0.0f))
		{
			state = CharState.Normal;
			velocity = new Vector2(0.0f, 0.0f);
		}
	}

	// Moves the box by delta, horizontal then vertical, stopping at solids. When snapping, a
	// grounded character also follows the ground (or a platform) down.
	private void Move(Vector2 delta, bool snapToGround, float platformDrop)
	{
		contacts = 0;
		Vector2 center = BoxCenter;
		Vector2 size = BoxSize - new Vector2(2.0f * skinWidth, 2.0f * skinWidth);
		Collider2D hit;

		if (delta.x != 0.0f)
		{
			Vector2 dir = new Vector2(Mathf.Sign(delta.x), 0.0f);
			float dist = Mathf.Abs(delta.x);
			float free = Cast(center, size, dir, dist, out hit);
			if (hit != null)
			{
				dist = free;
				if (velocity.x * dir.x > 0.0f)
					velocity.x = 0.0f;
				Touch(hit);
			}
			center += dir * dist;
		}

		// Vertically: against gravity the box stops at ceilings; along gravity it finds the ground.
		Vector2 gDir = new Vector2(0.0f, -gravityMultiplier);
		float down = -delta.y * gravityMultiplier;
		if (down < 0.0f)
		{
			float dist = -down;
			float free = Cast(center, size, -gDir, dist, out hit);
			if (hit != null)
			{
				dist = free;
				if (velocity.y * gDir.y < 0.0f)
					velocity.y = 0.0f;
				Touch(hit);
			}
			center -= gDir * dist;
			down = 0.0f;
		}
		Collider2D ground = null;
		if (down > 0.0f || snapToGround)
		{
			float castDist = (snapToGround ? Mathf.Max(down, groundSnapDistance + Mathf.Abs(platformDrop)) : down);
			float free = Cast(center, size, gDir, castDist, out hit);
			if (hit != null)
			{
				down = free;
				ground = hit;
				if (velocity.y * gDir.y > 0.0f)
					velocity.y = 0.0f;
				Touch(hit);
			}
			center += gDir * down;
		}

		Vector2 moved = center - BoxCenter;
		transform.position += new Vector3(moved.x, moved.y, 0.0f);
		SetGround(ground);
	}

	// Free distance along dir before the box touches a solid (negative when it starts inside one),
	// or dist and no collider when nothing is in the way.
	private float Cast(Vector2 center, Vector2 size, Vector2 dir, float dist, out Collider2D blocker)
	{
		float z = transform.position.z;
		int count = Physics2D.BoxCastNonAlloc(center - dir * PushOutDist, size, 0.0f, dir, hits,
			dist + PushOutDist + skinWidth, solidMask, z - DepthRange, z + DepthRange);
		blocker = null;
		float first = 0.0f;
		Vector2 across = new Vector2(Mathf.Abs(dir.y), Mathf.Abs(dir.x));
		for (int i = 0; i < count; ++i)
		{
			Collider2D col = hits[i].collider;
			// Overlapping already where the cast starts: not in the way of this move.
			if (col == BoxCol || col.isTrigger || hits[i].distance <= 0.0f)
				continue;
			if (blocker == null)
			{
				blocker = col;
				first = hits[i].distance;
			}
			// Of two met at the same distance, the one across the box's middle wins (a belt beside the floor).
			else if (hits[i].distance <= first + skinWidth && Mathf.Abs(Vector2.Dot(col.bounds.center - (Vector3)center, across)) <= Vector2.Dot(col.bounds.extents, across))
				blocker = col;
		}
		return (blocker != null ? Mathf.Min(first - PushOutDist - skinWidth, dist) : dist);
	}

	private bool GroundBelow()
	{
		Collider2D ground;
		Vector2 size = BoxSize - new Vector2(2.0f * skinWidth, 2.0f * skinWidth);
		Cast(BoxCenter, size, new Vector2(0.0f, -gravityMultiplier), groundSnapDistance, out ground);
		return ground != null;
	}

	private void Touch(Collider2D col)
	{
		++contacts;
		TouchInteractiveObject touched = col.GetComponent<TouchInteractiveObject>();
		if (touched != null)
			touched.CharacterTouching(this);
	}

	private void SetGround(Collider2D col)
	{
		grounded = (col != null);
		currSurface = (col != null ? col.GetComponent<Surface>() : null);
		platform = (col != null ? col.GetComponent<MovingPlatformBase>() : null);
	}

	// Air time and the landing event (not on the first contact after a reset).
	private void Land(float dt, Vector2 impactVelocity)
	{
		if (!grounded)
		{
			timeInAir += dt;
			return;
		}
		if (timeInAir > 0.0f && CharLanded != null)
			CharLanded(this, impactVelocity);
		timeInAir = 0.0f;
	}

	// Moving platforms run slowed down with the balls.
	private static float PlatformTimeScale()
	{
		GameManager gameManager = ObjectTracker.GetObject<GameManager>();
		return (gameManager != null ? gameManager.BallTimeScale : 1.0f);
	}

	private static float StepTowards(float current, float target, float maxDelta)
	{
		if (Mathf.Abs(target - current) <= maxDelta)
			return target;
		return current + Mathf.Sign(target - current) * maxDelta;
	}
}
