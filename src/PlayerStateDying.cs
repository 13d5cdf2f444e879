using UnityEngine;

/// <summary>
/// Plays the death or knockdown animation while world time is frozen. Afterwards, a knocked-down
/// player with lives left goes to Recovering; any other case pixel-fades out and respawns.
/// StartDeathSequence sets the timeout and the kind, then switches into this state. OnFadeFinished
/// moves to Dead, resets health, respawns the player and fades back in.
/// </summary>
public class PlayerStateDying : PlayerState
{
	public const float DefaultDeathTime = 1f;
	public const float FadeDuration = 0.5f;

	/// <summary>
	/// Seconds to wait before moving on if the animation has not finished; StartDeathSequence
	/// replaces it.
	/// </summary>
	private float maxTimeDying = DefaultDeathTime;

	private bool isKnockDown = false;
	private int numLivesToRemove = 1;

	private bool waitingForFade = false;
	private FadeEffect fadeEffect;
	
	public PlayerStateDying(BaseStateMachine stateMachine) : base(stateMachine)
	{
		fadeEffect = FadeEffect.Instance;
	}
	
	public override int TypeIdentifier { get { return (int)LogicPlayer.PlayerState.Dying; } }

	public int NumLivesToRemove
	{
		get { return numLivesToRemove; }
		set
		{
			DebugUtils.Assert(value > 0, "Knocking down the player but not removing lives?! This looks like a potential bug");
			// Values below 1 are raised to 1 after the assert.
			numLivesToRemove = Mathf.Max(1, value);
		}
	}
	
	public override void EnterState ()
	{
		base.EnterState ();
		player.Col.enabled = false;
		CharacterController2D ctrl = player.CharController;
		// The velocity is read before ResetState, and only its vertical part is written back.
		Vector2 velocity = ctrl.Velocity;
		ctrl.ResetState();
		ctrl.SetMovementInputs(new Vector2(0f, 0f), false);
		waitingForFade = false;
		velocity.x = 0f;
		ctrl.Velocity = velocity;
		if(player.AttachedHook != null)
		{
			player.AttachedHook.ReleaseHook(false);
		}

		if(isKnockDown)
		{
			player.Animator.Play("KnockDown");
		}
		else
		{
			player.Animator.Play("DeathAnim");
		}

		// The default time scale stays at 0 for the whole state; ExitState restores it to 1.
		TimeBendingManager.Instance.DefaultTimeScale = 0f;
	}

	public override void ExitState ()
	{
		base.ExitState ();
		TimeBendingManager.Instance.DefaultTimeScale = 1f;
	}

	public override void Update (float dt)
	{
		GameManager manager = ObjectTracker.GetObject<GameManager>();
		if(!manager.Paused)
		{
			// While the game is not paused, unscaled delta time replaces dt so the state runs
			// despite the frozen time scale; while paused, the passed dt is kept.
			dt = Time.unscaledDeltaTime;
		}
		base.Update (dt);
		if(waitingForFade)
		{
			return;
		}
		Animator animator = player.Animator;
		Health health = player.Health;
		AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
		AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
		// The clip check needs the current clip to be DeathAnim or KnockDown with normalizedTime
		// at least 1; the timeout check uses the inherited timer.
		if((clipInfo.Length > 0 && (clipInfo[0].clip.name == "DeathAnim" || clipInfo[0].clip.name == "KnockDown") && state.normalizedTime >= 1f) || timer >= maxTimeDying)
		{
			bool changeState = true;
			if(isKnockDown)
			{
				changeState = false;
				// Lives left are computed before ReduceHealth. With 3 lives and 1 removed, 2
				// remain, so the player goes to Recovering; at 0 ReduceHealth raises OutOfHealth,
				// and the GameManager refills the lives and respawns the player at once.
				int livesLeft = health.LivesLeft - numLivesToRemove;
				health.ReduceHealth(numLivesToRemove);
				Logger.Log(LogChannels.GameLogic, "Player " + player.PlayerIndex + " hit! Decreasing health. Lives left = " + health.LivesLeft);
				if(livesLeft > 0)
				{
					stateMachine.ChangeState((int)LogicPlayer.PlayerState.Recovering);
				}
			}

			if(changeState)
			{
				fadeEffect.StartPixelization(64, FadeDuration, OnFadeFinished);
				// waitingForFade stops this branch from running again each frame until
				// OnFadeFinished changes state.
				waitingForFade = true;
			}
		}
		// Advances the animator by hand with the same dt used above.
		animator.Update(dt);
	}

	public void StartDeathSequence(float maxDyingTime, bool isKnockdownSequence)
	{
		maxTimeDying = maxDyingTime;
		// The inherited timer is reset before ChangeState enters this state, so the timeout counts
		// from here.
		timer = 0f;
		isKnockDown = isKnockdownSequence;
		stateMachine.ChangeState((int)LogicPlayer.PlayerState.Dying);
	}

	public void OnFadeFinished(FadeEffect fadeEffect)
	{
		stateMachine.ChangeState((int)LogicPlayer.PlayerState.Dead);
		Health health = player.Health;
		health.Reset();
		player.RespawnPlayer();
		// Fades back in after the respawn, with no callback.
		fadeEffect.StartDepixelization(64, FadeDuration, null);
	}
}
