/*
 * Simulates a car on a Rigidbody. Start caches the body, builds wheel colliders and friction
 * curves, fixes the centre of mass and converts drift thresholds to radians and m/s. Update
 * handles per-frame work: input, boost, timed modifiers, wheel visuals and lights. FixedUpdate
 * caches local velocity and ground speed, advances engine and gearbox, then applies drag, chooses
 * friction curves, updates drift state and applies steering, throttle and brakes, boost, explosion
 * and landing forces, in that order. Collision callbacks push the car away from cars and walls and
 * can start a crash drift or a landing boost, sharing state such as drifting and boostBar.
 */
using UnityEngine;
using System;

namespace Vehicle
{
	// Base class for all types of vehicles that need to know which input controller to use
	//
	public abstract partial class Car : DebugRenderObj
	{
		// Inspector Values
		//
		public float						rollingAngleToUseRealCenterOfMassDegs = 45.0f;

		/// <summary>
		/// Index 0 becomes the left wheel and index 1 the right one in SetupWheelColliders, and the
		/// midpoint of the two sets frontWheelsAxisPos, so both entries must be assigned before
		/// Start.
		/// </summary>
		public Transform[]					frontWheels = new Transform[2]; //Up to Unity 3.5.6
		/// <summary>
		/// Index 0 becomes wheels[2] (rear left) and index 1 becomes wheels[3] (rear right); rear
		/// wheels are the only ones that receive handbrake torque.
		/// </summary>
		public Transform[]					rearWheels = new Transform[2];	//They are supposed to be symmetrical
		
		/// <summary>
		/// Optional; its localPosition becomes the normal centre of mass, and its world height is
		/// where wall pushes are applied.
		/// </summary>
		public Transform					centerOfMass;
		
		/// <summary>
		/// Copied to rb.mass in SetupCenterOfMass and UpdateAfterUpgrades, and also scales
		/// suspension springs, wheel mass, extra air gravity and every collision and drift force.
		/// </summary>
		public float						mass = 1000.0f;
		/// <summary>
		/// Share of mass split evenly over the four wheels: with 1000 and 0.2 each WheelSim gets
		/// 0.25 * 0.2 * 1000 = 50.
		/// </summary>
		public float						wheelsMassProportion = 0.2f;
		/// <summary>
		/// When no wheel is grounded UpdateDrag replaces the vertical drag with
		/// -extraGravityWhenInAir * mass, e.g. -25 * 1000 = -25000 N, unless
		/// overrideExtraGravityInAir selects newExtraGravityInAir.
		/// </summary>
		public float						extraGravityWhenInAir = 25.0f;
		/// <summary>
		/// Multiplies the linear drag factors on every axis while no wheel touches the ground.
		/// </summary>
		public float						dragMultiplierWhenInAir = 0.1f;
		/// <summary>
		/// Replaces the tensor the Rigidbody computed, once in SetupCenterOfMass.
		/// </summary>
		public Vector3						intertiaTensor = new Vector3(900.0f, 1000.0f, 275.0f);
		
		/// <summary>
		/// Becomes upperPos of every suspension; suspensionMaxPos becomes lowerPos and also sets
		/// spring stiffness in SetupWheel.
		/// </summary>
		public float						suspensionMinPos = -0.1f;
		public float						suspensionMaxPos = 0.1f;
		public float						suspensionDamper = 5000.0f;

		/// <summary>
		/// Front axle share of mass. With 1000 kg, 0.35, gravity 9.81 and suspensionMaxPos 0.1,
		/// each front spring is (350 / 2) * (0.5 * 9.81 / 0.05) = 175 * 98.1 ≈ 17168, and each rear
		/// one 325 * 98.1 ≈ 31883.
		/// </summary>
		public float						suspensionWeightDistributionFront = 0.35f; // 35% of the weight is in the front wheels

		public Gearbox						gearbox = new Gearbox();

		public bool							isABSEnabled = true;
		/// <summary>
		/// Multiplied by Brake (by Throttle in a reverse gear) and set on all four wheels each
		/// physics step.
		/// </summary>
		public float						brakeTorque = 6000.0f;
		/// <summary>
		/// Reached after timeForMaxHandBrakeTorque seconds of holding the handbrake; ApplyThrottle
		/// ramps linearly up to it.
		/// </summary>
		public float						handBrakeTorque = 5500.0f;
		public float						timeForMaxHandBrakeTorque = 1.0f;
		/// <summary>
		/// Below this ground speed the handbrake does not swap rear wheels to the handbrake curve,
		/// and below half of it the handbrake torque applies at full strength at once.
		/// </summary>
		public float						minGroundSpeedToDriftWithHandBrakeKmh = 100.0f;

		public TyreConfig					tyreConfig = new TyreConfig();
		/// <summary>
		/// GetMaxWheelsTurningAngle blends from maximumTurn at speedForMaximumTurnKmh down to
		/// minimumTurn at speedForMinimumTurnKmh, so the higher speed gives the smaller angle.
		/// </summary>
		public float						minimumTurn = 3.0f; // Used when at the speed for minimum turn
		public float						maximumTurn = 10.0f; // Used when at the speed for maximum turn.
		public float						visualWheelsTurn = 15.0f;				 // Angle used for updating graphic wheels
		public float						speedForMaximumTurnKmh = 30.0f;
		public float						speedForMinimumTurnKmh = 200.0f;
		public float						steeringChangeSpeed = 20.0f; // In degrees per second
		public float						maxAngularVelocityToStopRotating = Mathf.PI;

		/// <summary>
		/// Quadratic drag coefficients per local axis: x lateral, y vertical, z forward.
		/// SetGluedWheels builds gluedDrag from these and it replaces them while glued.
		/// </summary>
		public Vector3						dragMultiplier = new Vector3(0.2f, 0.5f, 0.01f);
		/// <summary>
		/// UpdateAngularDrag multiplies local angular velocity by these each step, so 1 keeps a
		/// component and lower values damp it; y is used only when not drifting and steering below
		/// 0.1.
		/// </summary>
		public Vector3						angularDragFactor = new Vector3(0.75f, 1.0f, 0.75f);
		/// <summary>
		/// Right after a car-to-car hit the x and z factors are multiplied by a value that starts
		/// here and returns to 1 over carToCarCollisionAngularDragTimer seconds.
		/// </summary>
		public float						carToCarCollisionAngularDragFactor = 0.2f;
		public float						carToCarCollisionAngularDragTimer = 0.5f;
		/// <summary>
		/// While drifting, lateral drag is scaled by a blend from driftingMinDragLageralFactor at
		/// the drift start angle to this value at angleForMaxDriftingEffectDegs, or this value
		/// outright with the handbrake held.
		/// </summary>
		public float						handbrakeDragLateralFactor = 0.1f;
		public float						driftingMinDragLageralFactor = 0.25f;
		public float						normalAngularDrag = 1.0f;
		/// <summary>
		/// Written to rb.angularDrag whenever drift steering is applied.
		/// </summary>
		public float						driftingAngularDrag = 0.05f;
		/// <summary>
		/// Pitch (x) and roll (z) gains of the upright correction UpdateAngularDrag adds when the
		/// car is tilted with fewer than three wheels down.
		/// </summary>
		public Vector3						dampRotationFactor = new Vector3(0.1f, 0.0f, 0.5f);

		/// <summary>
		/// Multiplier on the handbrake friction curve while drifting; after a drift it fades back
		/// to 1 over outOfDriftDuration.
		/// </summary>
		public float						tyreParamsDriftingFactor = 0.01f;
		/// <summary>
		/// These drift thresholds are converted once in SetupDrifting; a drift starts only at or
		/// above both the angle and the ground speed while moving forward.
		/// </summary>
		public float						minAngleToConsiderDriftingDegs = 30.0f;
		public float						minSpeedToConsiderDriftingKmh = 60.0f;
		/// <summary>
		/// Slip angle at which the lateral drag factor reaches handbrakeDragLateralFactor.
		/// </summary>
		public float						angleForMaxDriftingEffectDegs = 60.0f;
		/// <summary>
		/// Gain of the lateral force ApplySteering uses to pull the slip angle back toward the
		/// drift start angle; grows with the square of the excess angle.
		/// </summary>
		public float						driftingLateralForceFactor = 10000.0f;
		/// <summary>
		/// Forward drift force as a fraction of the lateral one, scaled by Throttle.
		/// </summary>
		public float						driftingForwardForceRatio = 0.75f;
		/// <summary>
		/// Yaw rate in rad/s set at full steering while drifting with a front wheel grounded.
		/// </summary>
		public float						steerAngularVelWhenDrifting = 1.5f;
		/// <summary>
		/// Longest crash drift, reached when both torque and impact strength reach 1 in
		/// CalculateTimeToDriftAfterCrash.
		/// </summary>
		public float						maxTimeDriftingAfterCrash = 0.5f;
		/// <summary>
		/// Largest crash yaw rate from GetCarToCarCollisionTorque, and the divisor that turns a yaw
		/// rate into the 0..1 torque share.
		/// </summary>
		public float						maxAngularVelForCrash = 2.0f * Mathf.PI;
		/// <summary>
		/// Length of the friction fade after a drift ends, loaded into outOfDriftTimer.
		/// </summary>
		public float						outOfDriftDuration = 0.25f;

		public GameObject					smokeFXPrefab;


		/// <summary>
		/// Time with all four wheels in the air before jump boost starts to be earned.
		/// </summary>
		public float						minTimeInAirToConsiderJump = 0.1f;
		/// <summary>
		/// Forward force added every physics step while boosting.
		/// </summary>
		public float						boostExtraForce = 10000.0f;
		/// <summary>
		/// The bar drains at 1 / boostDuration per second while boosting, so a full bar lasts
		/// exactly this long; 2 gives 0.5 per second.
		/// </summary>
		public float						boostDuration = 2.0f;
		/// <summary>
		/// Bar fill per second while drifting: 0.2 fills an empty bar in 5 seconds; the jumping
		/// rate 0.75 fills it in about 1.33 seconds.
		/// </summary>
		public float						boostEarntPerSecDrifting = 0.2f;
		public float						boostEarntPerSecJumping = 0.75f;

		public VehicleEffectsController		boostFX;
		public Transform					bodyMesh;
		public DriveWheelsType				tractionType;
		public Engine						engine;
		public GameObject					brakeLights;

		// Protected Inspector Values
		//
		internal float						frontWheelRadius = 0.4f;
		/// <summary>
		/// Both wheel radii are overwritten in SetupWheel from the wheel renderers' bounds.
		/// </summary>
		internal float						rearWheelRadius = 0.4f;


		// None Inspector Values
		//
		internal InputType					inputType;
		/// <summary>
		/// Cached in Start; every method that touches rb relies on Start having run.
		/// </summary>
		internal Rigidbody					rb;
		/// <summary>
		/// Order is front left, front right, rear left, rear right; the telemetry drawing indexes
		/// wheels by this order.
		/// </summary>
		internal Wheel[]					wheels = new Wheel[4];
		internal MeshRenderer[]				bodyMeshes;

		/// <summary>
		/// The forward curve is built once; the other three have their values rewritten every
		/// physics step by UpdateWheelsFriction and are handed to the wheels there.
		/// </summary>
		internal WheelSlipFrictionCurveDesc forwardWheelFrictionCurve;
		internal WheelSlipFrictionCurveDesc sidewaysWheelFrictionCurve;
		internal WheelSlipFrictionCurveDesc steerSidewaysWheelFrictionCurve;
		internal WheelSlipFrictionCurveDesc handbrakeWheelFrictionCurve;

		/// <summary>
		/// The turn-angle speeds in m/s, derived in SetupWheel from the km/h inspector values.
		/// </summary>
		internal float						speedForMaximumTurn;
		internal float						speedForMinimumTurn;

		/// <summary>
		/// realCenterOfMass is the one the Rigidbody computed; normalCenterOfMass is the tuned one
		/// used while the car is not rolled far.
		/// </summary>
		Vector3								realCenterOfMass = new Vector3(0.0f, 0.1f, 0.0f);
		Vector3								normalCenterOfMass = new Vector3(0.0f, 0.1f, 0.0f);
		/// <summary>
		/// Recomputed in SetupCenterOfMass from the child box colliders.
		/// </summary>
		internal Vector3					carSize = new Vector3(2.0f, 1.4f, 4.0f);

		/// <summary>
		/// Axle midpoints in car-local space; the front one sets how far forward a car-to-car hit
		/// may be and still be handled.
		/// </summary>
		Vector3								frontWheelsAxisPos;
		Vector3								rearWheelsAxisPos;

		// Public Properties
		//
		internal float						Throttle	{ get { return inputController != null ? inputController.Throttle : 0.0f; } }
		/// <summary>
		/// These input properties, like Throttle above, read neutral (0 or false) until SetupInputs
		/// gives the car a controller.
		/// </summary>
		internal float						Brake		{ get { return inputController != null ? inputController.Brake : 0.0f; } }
		internal float						Steer		{ get { return inputController != null ? inputController.Steering : 0.0f; } }
		internal bool						Handbrake	{ get { return inputController != null ? inputController.HandBrake : false; } }
		internal bool						TriggerBoost{ get { return inputController != null ? inputController.TriggerBoost : false; } }

		public InputType					InputType	{ get { return inputType; } }
		/// <summary>
		/// When true UpdateInputs calls UpdateNotPlayingInputs instead of UpdateInputs on the
		/// controller.
		/// </summary>
		public bool							AllowOnlyRevEngine
		{
			get { return allowOnlyRevEngine; }
			set { allowOnlyRevEngine = value; }
		}

		// Physics
		private Vector3						explosionForce = new Vector3(0.0f, 0.0f, 0.0f);
		/// <summary>
		/// Set together by AffectedByExplosion and consumed each physics step by
		/// ApplyExplosionForces while explosionTimer stays positive.
		/// </summary>
		private Vector3						explosionAngularVel = new Vector3(0.0f, 0.0f, 0.0f);
		private float						explosionTimer = 0.0f;
		private bool						applyExplosionForces = false;

		/// <summary>
		/// Lets outside code replace extraGravityWhenInAir while the car is airborne.
		/// </summary>
		internal bool						overrideExtraGravityInAir = false;
		internal float						newExtraGravityInAir = 0.0f;
		/// <summary>
		/// Set to carToCarCollisionAngularDragTimer on each car hit and reduced by fixedDeltaTime
		/// in every UpdateAngularDrag call; it may go negative, which UpdateAngularDrag treats as
		/// zero.
		/// </summary>
		float								carToCarCollisionTimer = 0.0f;

		/// <summary>
		/// Local-space velocity from the latest physics step; groundSpeed is the horizontal world
		/// speed in m/s.
		/// </summary>
		internal Vector3					relativeVelocity = Vector3.zero;
		internal Vector3					angularVelocity = Vector3.zero;
		internal float						groundSpeed;
		
		internal bool						drifting = false;
		/// <summary>
		/// Slip angle in radians from Atan2(x, z) of local velocity: positive when the car slides
		/// toward its right, 0 when nearly stopped.
		/// </summary>
		internal float						velAngle;
		internal float						minAngleToConsiderDrifting;
		internal float						minSpeedToConsiderDrifting;
		internal float						angleForMaxDriftingEffect;
		/// <summary>
		/// While positive, drifting stays on; with driftInitiatedByCrash set, ApplySteering forces
		/// yaw to crashAngularVel instead of steering.
		/// </summary>
		internal float						crashDriftTimer = 0.0f;
		internal bool						driftInitiatedByCrash = false;
		internal float						crashAngularVel;
		/// <summary>
		/// Loaded when a drift ends and counted down in UpdateDriftingSystem; while positive
		/// UpdateWheelsFriction fades friction back.
		/// </summary>
		internal float						outOfDriftTimer = 0.0f;
		/// <summary>
		/// Accumulates while the handbrake is held and resets to 0 when released; drives the
		/// handbrake torque ramp.
		/// </summary>
		internal float						handBrakeTimer = 0.0f;
		internal float						minGroundSpeedToDriftWithHandBrake;
		
		/// <summary>
		/// True only when all four wheels are off the ground, checked each frame in UpdateBoost.
		/// </summary>
		internal bool						jumping = false;
		internal float						timeJumping = 0.0f;
		
		/// <summary>
		/// Starts at 0, so the first second of physics gives no landing boost; after a boost the
		/// next one needs MinTimeBetweenLandingsToApplyBoost seconds.
		/// </summary>
		float								timeSinceLastLandingBoost = 0.0f;
		private Vector3						landingBoostForce = new Vector3(0.0f, 0.0f, 0.0f);

		/// <summary>
		/// Kept in [0, 1]; BoostBar clamps writes, the drain in UpdateBoost clamps at 0.
		/// </summary>
		private float						boostBar = 0.0f;
		internal bool						boosting = false;
		internal float						boostTimer = 0.0f;
		
		/// <summary>
		/// Found once in Start; stays null if no SkidmarkManager exists in the scene.
		/// </summary>
		internal SkidmarkManager			skidmarkManager;
		
		/// <summary>
		/// While slipperyWheels is true, drifting is forced on and friction and drift force are
		/// scaled by slipperyCoef; slipperyTimer counts down in UpdateModifiers.
		/// </summary>
		internal bool						slipperyWheels = false;
		internal float						slipperyTimer = 0.0f;
		internal float						slipperyCoef = 0.5f;
		
		/// <summary>
		/// While glued, UpdateDrag uses gluedDrag instead of dragMultiplier until gluedTimer runs
		/// out.
		/// </summary>
		internal bool						glued = false;
		internal float						gluedTimer = 0.0f;
		internal Vector3					gluedDrag = new Vector3(1.0f, 2.5f, 0.5f);
		
		internal float						steerWheelsValue = 0.0f;

		/// <summary>
		/// Last forces applied, kept only for the debug drawing.
		/// </summary>
		internal Vector3					dragForce;
		internal Vector3					driftLateralForce;

		/// <summary>
		/// Last collision points and forces, kept only for debug arrows.
		/// </summary>
		Vector3								lastColToEnvPos;
		Vector3								lastColToEnvForce;

		Vector3								lastColToCarPos;
		Vector3								lastColToCarForce;

		/// <summary>
		/// Indexes accelTimes and reachedVels; Count sizes both arrays and bounds the reset loop in
		/// ResetStats.
		/// </summary>
		enum AccelTimesToTrack
		{
			Accel0To100,
			Accel0To150,
			Accel0To200,
			Count
		}

		internal float[]					accelTimes = new float[(int)AccelTimesToTrack.Count];
		internal bool[]						reachedVels = new bool[(int)AccelTimesToTrack.Count];

		/// <summary>
		/// Debug switches read by DebugRender; InfiniteBoost lets a boost start without a full bar.
		/// </summary>
		internal bool						RenderVelocityAndForces = false;
		internal bool						RenderTelemetry = false;
		internal bool						InfiniteBoost = false;

		/// <summary>
		/// Created by SetupInputs through the subclass and unregistered in OnDestroy.
		/// </summary>
		internal BaseCarInputController		inputController;
		bool								allowOnlyRevEngine = false;



		// Boost Stuff
		//
		public float BoostBar
		{
			get { return boostBar; }
			// Clamps to [0, 1] and raises BoostBarFull only on the step from below 1 to exactly 1:
			// 0.95 + 0.1 clamps to 1 and fires; further additions stay at 1 and do not fire again.
			// The drain in UpdateBoost writes the field directly and raises nothing.
			set {
				float prevValue = boostBar;
				boostBar = Mathf.Clamp01(value);
				if(BoostBarFull != null && boostBar == 1.0f && prevValue < 1.0f)
				{
					BoostBarFull(this);
				}
			}
		}

		// Events
		//
		public CollisionEventDelegate CollisionEnter;

		// New Boost events
		//
		public BoostCarDelegate BoostBarFull;
		/// <summary>
		/// BoostTriggered is raised by StartBoosting and BoostFinished by StopBoosting, which
		/// ResetBoost calls even when no boost is running.
		/// </summary>
		public BoostCarDelegate BoostTriggered;
		public BoostCarDelegate BoostFinished;
		
		// Car constants
		//
		public const float	SidewaysRepelForceConstant = 0.01f;
		public const float	ForwardRepelForceConstant = 0.001f;
		/// <summary>
		/// A human-driven car is pushed half as hard and a car hit by a human twice as hard; two
		/// humans cancel out to 1.
		/// </summary>
		public const float	HumanPlayerRepelForceFactor = 2.0f;
		/// <summary>
		/// Landing boosts need this many seconds since the previous one.
		/// </summary>
		public const float	MinTimeBetweenLandingsToApplyBoost = 1.0f;
		/// <summary>
		/// Both the length of the landing boost and the scale of its magnitude in HandleLanding.
		/// </summary>
		public const float	TimeToApplyLandingBoost = 0.2f;
		/// <summary>
		/// Rate of the yaw blend for slippery drifts: with a 0.02 s frame, 0.02 * 15 = 0.3 of the
		/// gap closes per step.
		/// </summary>
		public const float	SlipperyAnglePropConst = 15.0f;
		
		// Public methods
		//
		private void Start()
		{
			// rb must be cached first, since the setup steps below read and write it.
			rb = GetComponent<Rigidbody>();
			
			SetupBodyMeshes();
			SetupFXSystems();
			// Also builds the friction curves the wheels receive, so it must run before anything
			// reads wheels.
			SetupWheelColliders();
			SetupEngine();
			SetupDrifting();
			SetupCenterOfMass();
			gearbox.SetupGearbox(this);
			SetupSkidmarks();
			SetupFakeCarShadow();
		}

		private void OnEnable()
		{

		}

		/// <summary>
		/// Runs once per rendered frame; input is sampled here and read by the next physics steps.
		/// </summary>
		private void Update()
		{
			// Center of mass
			UpdateCenterOfMass();

			//update inputs
			UpdateInputs();

			// Update wheels visuals
			UpdateWheelVisuals();

			// Boost Bar and effect update
			UpdateBoost();

			// Other modifiers
			UpdateModifiers();
			
			// Lights
			UpdateLights();
		}
		
		private void FixedUpdate()
		{
			// The velocity caches below must be filled before the drag, friction and drift updates
			// that read them.
			float dt = Time.fixedDeltaTime;

			Vector3 velocity = rb.velocity;

			relativeVelocity = transform.InverseTransformDirection(velocity);
			// Horizontal speed only: a velocity of (3, -10, 4) gives 5 m/s.
			groundSpeed = Mathf.Sqrt(velocity.x * velocity.x + velocity.z * velocity.z);
			
			angularVelocity = rb.angularVelocity;

			// Update engine
			engine.Update(dt);

			// Update gearbox
			gearbox.Update(dt);

			UpdateDrag (relativeVelocity);
			// Friction selection runs before UpdateDriftingSystem, so it uses the drifting flag
			// from the previous step, while steering below uses this step's.
			UpdateWheelsFriction (relativeVelocity);
			UpdateDriftingSystem (relativeVelocity);

			ApplySteering (relativeVelocity);
			ApplyThrottle (relativeVelocity, dt);
			ApplyBoostForces ();
			ApplyExplosionForces ();

			ApplyExternalForces(dt);
		}

		private void OnDestroy()
		{
			// Unregisters what SetupInputs registered, then drops the controller so the input
			// properties read neutral.
			if (inputController != null)
			{
				inputController.RegisterCallbacks (false);
			}

			inputController = null;
		}

		void OnCollisionEnter(Collision collision)
		{
			// Call events
			if(CollisionEnter != null)
			{
				CollisionEnter(collision);
			}
			
			// A hit is car-to-car when the other body has a Car, car-to-environment when it has no
			// Rigidbody; other rigidbody hits get only the event and the angular update.
			if(IsCarToCarCollision (collision))
			{
				HandleCarToCarCollision (collision);
			}
			else if(IsCarToEnvCollision(collision))
			{
				HandleCarToEnvCollision(collision);
			}

			// Runs the angular damping once more on the contact step, which also counts the
			// car-collision timer down an extra time.
			UpdateAngularDrag ();
		}

		void OnCollisionStay(Collision collision)
		{
			// Runs every step while contact lasts, so the push-away forces keep applying while
			// touching.
			if(IsCarToCarCollision (collision))
			{
				HandleCarToCarCollision (collision);
			}
			else if(IsCarToEnvCollision(collision))
			{
				HandleCarToEnvCollision(collision);
			}
		}

		public override void DebugRender()
		{		
			if (RenderVelocityAndForces)
			{
				DebugRenderVelocity();

				DebugRenderSteering();

				DebugRenderPhysicsForces();
			}

			if (RenderTelemetry)
			{
				engine.DebugRender();

				DebugRenderWheelsFriction(0.1f, 0.3f, 0.175f, 0.1f);

				gearbox.DebugRender(new Vector2(0.4f, 0.3f));

				DebugRenderInputs(new Vector2(0.4f, 0.95f));

				DebugRenderAccelTimes(new Vector2(0.7f, 0.3f));

				DebugRenderWheelsInfo(new Vector2(0.1f, 0.75f));
			}
		}
		
		private void DebugRenderVelocity()
		{
			Vector3 startPos = rb.worldCenterOfMass;
			DrawHelper.DrawArrow(startPos, startPos + rb.velocity, Color.green);

			// Drag and drift forces are divided by mass so the arrows show acceleration.
			Vector3 extraAccel = dragForce * (1.0f / mass);
			DrawHelper.DrawArrow(startPos, startPos + extraAccel, Color.red);
			Vector3 driftExtraAccel = driftLateralForce * (1.0f / mass);
			DrawHelper.DrawArrow(startPos, startPos + driftExtraAccel, Color.yellow);

			DrawHelper.DrawTextLine("Relative Speed = " + relativeVelocity);
			string angSpeedStr = string.Format("Angular Speed = ({0:0.000}, {1:0.000}, {2:0.000})", angularVelocity.x, angularVelocity.y, angularVelocity.z);
			DrawHelper.DrawTextLine(angSpeedStr);
		}

		private void DebugRenderSteering()
		{
			if(Steer != 0.0f)
			{
				DrawHelper.DrawLine(transform.position, transform.position + Steer * transform.forward, Color.blue);
			}
		}

		private void DebugRenderPhysicsForces()
		{
			// Render car to env collision force
			Vector3 forceAccel = (1.0f / mass) * lastColToEnvForce;
			DrawHelper.DrawArrow(lastColToEnvPos, lastColToEnvPos + forceAccel, new Color(0.0f, 0.2f, 0.5f, 1.0f));

			// Render car to car collision force
			Vector3 colCarForceAccel = (1.0f / mass) * lastColToCarForce;
			DrawHelper.DrawArrow(lastColToCarPos, lastColToCarPos + colCarForceAccel, new Color(0.5f, 0.2f, 0.5f, 1.0f));

			// Render wheels forces
			foreach(Wheel wheel in wheels)
			{
				wheel.collider.RenderWheelForces();
			}
		}

		internal void ResetStats()
		{
			// Clears the recorded acceleration times and the reached-speed flags for every tracked
			// speed.
			for(int i=0; i<(int)AccelTimesToTrack.Count; i++)
			{
				accelTimes[i] = 0.0f;
				reachedVels[i] = false;
			}
		}

		private void DebugRenderWheelsFriction(float left, float top, float right, float bottom)
		{
			// Coordinates are screen fractions; the wheel markers sit inset by 10% of the width
			// and height from each corner.
			float w = right-left;
			float h = bottom-top;
			DrawHelper.DrawQuad2D(left, top, right, bottom, new Color(0.5f, 0.1f, 0.2f));

			float border = 0.1f*w;
			float borderY = 0.1f*h;
			Vector2 frontLeft = new Vector2(left+border, top+borderY);
			Vector2 frontRight = new Vector2(right-border, top+borderY);
			Vector2 rearLeft = new Vector2(left+border, bottom-borderY);
			Vector2 rearRight = new Vector2(right-border, bottom-borderY);

			DrawWheelFrictionEllipse(wheels[0].collider, frontLeft);
			DrawWheelFrictionEllipse(wheels[1].collider, frontRight);
			DrawWheelFrictionEllipse(wheels[2].collider, rearLeft);
			DrawWheelFrictionEllipse(wheels[3].collider, rearRight);

			Vector2 extraAccelPos = new Vector2(0.5f*(left+right), 0.5f*(top+bottom));
			DebugRenderLocalForces(extraAccelPos);

		}

		private void DrawWheelFrictionEllipse(WheelSim collider, Vector2 pos)
		{
			if(collider.IsGrounded)
			{
				// The asymptote values scaled by 0.01 become the ellipse radii: sideways across,
				// forward up.
				float fwdFriction = collider.forwardFriction.asymptoteValue*0.01f;
				float sideFriction = collider.sidewaysFriction.asymptoteValue*0.01f;
				DrawHelper.DrawEllipse2D(pos, sideFriction, fwdFriction, Color.white);

				Vector2 force = pos + new Vector2(0.00001f*collider.sideForceMagnitude, 0.00001f*collider.fwdForceMagnitude);
				DrawHelper.DrawArrow2D(pos, force, new Color(1.0f, 0.3f, 0.0f));

				Vector2 localDirAtGround = pos + new Vector2(0.01f/3.0f*collider.GroundSideSpeed, 0.01f/3.0f*collider.GroundFwdSpeed);
				DrawHelper.DrawArrow2D(pos, localDirAtGround, Color.green);
			}
			else
			{
				// An airborne wheel is shown as a small black circle instead.
				DrawHelper.DrawCircle2D(pos, 0.01f, Color.black);
			}
		}

		private void DebugRenderWheelsInfo(Vector2 pos)
		{
			//Setup the spacing
			for (int i = 0 ; i < 4; i++)
			{
				// Column is i % 2 and row i / 2: wheels 0 and 1 draw 0.2 above pos, wheels 2 and 3
				// at pos; i = 3 gives an offset of (0.15, 0).
				Vector2 wheelPos = pos + new Vector2((i%2) * 0.15f, (0.2f - ((i/2)) * 0.2f) );
				WheelSim wheel = wheels[i].collider;
				wheel.DrawWheelInfo(wheelPos);
			}
		}

		private void DebugRenderLocalForces(Vector2 pos)
		{
			Vector3 localDragForce = transform.InverseTransformDirection(dragForce);
			localDragForce *= 0.0001f;
			DrawHelper.DrawArrow2D(pos, pos + new Vector2(localDragForce.x, localDragForce.z), Color.red);

			localDragForce = transform.InverseTransformDirection(driftLateralForce);
			// Drift force is scaled by 10 / (mass * driftingLateralForceFactor) so its arrow
			// length stays in a readable range whatever the tuning.
			localDragForce *= 10.0f / (mass * driftingLateralForceFactor);
			DrawHelper.DrawArrow2D(pos, pos + new Vector2(localDragForce.x, localDragForce.z), Color.yellow);
		}

		private void DebugRenderInputs(Vector2 topLeft)
		{
			Vector2 currPos = topLeft;
			Vector2 offset = new Vector2(0.0f, -0.025f);
			Vector2 barOffset = new Vector2(0.025f, -0.2f);

			DrawHelper.DrawText("throttle", currPos);
			DrawHelper.DrawVerticalFillingBar(currPos + offset, currPos + offset + barOffset, Throttle, Color.yellow);
			currPos.x+=0.045f;

			DrawHelper.DrawText("brake", currPos);
			DrawHelper.DrawVerticalFillingBar(currPos + offset, currPos + offset + barOffset, Brake, Color.yellow);
			currPos.x+=0.045f;
			
			DrawHelper.DrawText("handbrake", currPos);
			float handbrake = Handbrake ? 1.0f : 0.0f;
			DrawHelper.DrawVerticalFillingBar(currPos + offset, currPos + offset + barOffset, handbrake, Color.yellow);
			currPos.x+=0.045f;
			
			DrawHelper.DrawText("steering", currPos);
			// Steering in [-1, 1] maps to a bar in [0, 1], so centred steering shows half full.
			float steering = 0.5f + 0.5f*Steer;
			DrawHelper.DrawVerticalFillingBar(currPos + offset, currPos + offset + barOffset, steering, Color.yellow);
			currPos.x+=0.045f;
		}

		private void DebugRenderAccelTimes(Vector2 topLeft)
		{
			Vector2 pos = topLeft;
			
			string str = "Acceleration Times";
			DrawHelper.DrawText(str, pos);
			pos.y -= 0.025f;
			
			str = string.Format("0-100: {0:0.000}", accelTimes[(int)AccelTimesToTrack.Accel0To100]);
			DrawHelper.DrawText(str, pos);
			pos.y -= 0.025f;
			
			str = string.Format("0-150: {0:0.000}", accelTimes[(int)AccelTimesToTrack.Accel0To150]);
			DrawHelper.DrawText(str, pos);
			pos.y -= 0.025f;

			str = string.Format("0-200: {0:0.000}", accelTimes[(int)AccelTimesToTrack.Accel0To200]);
			DrawHelper.DrawText(str, pos);
			pos.y -= 0.025f;

		}


		/// <summary>
		/// Each subclass decides which controller type to build for an input type.
		/// </summary>
		protected abstract BaseCarInputController CreateInputController(InputType inputType);

		public void SetupInputs(InputType inputType)
		{
			// Must be called before the car reads input; RegisterCallbacks(true) here is paired
			// with RegisterCallbacks(false) in OnDestroy.
			this.inputType = inputType;
			
			inputController = CreateInputController(inputType);

			//Subscribing to inputController event
			inputController.RegisterCallbacks (true);
		}

		public void UpdateAfterUpgrades()
		{
			// Only the mass is pushed to the body; suspension springs and wheel masses keep the
			// values computed from mass at Start.
			rb.mass = mass;
		}

		// Setup Methods
		//
		private void SetupBodyMeshes()
		{
			if(bodyMesh == null)
			{
				// Falls back to a child named Body; if neither exists, bodyMeshes stays null.
				bodyMesh = transform.FindChild("Body");
			}

			if(bodyMesh != null)
			{
				bodyMeshes = bodyMesh.GetComponentsInChildren<MeshRenderer>(true);
			}
		}
		
		private void SetupFXSystems()
		{
		}

		private void SetupCenterOfMass()
		{
			// Centers Of Mass
			rb.mass = mass;
			// The body's computed centre is saved before the override so UpdateCenterOfMass can
			// switch back to it when the car rolls far.
			realCenterOfMass = rb.centerOfMass;
			normalCenterOfMass = realCenterOfMass;
			if(centerOfMass != null)
			{
				normalCenterOfMass = centerOfMass.localPosition;
			}
			rb.centerOfMass = normalCenterOfMass;

			Logger.LogVerbose(LogChannels.GameLogic, "Car " + name + ". Original Inertia tensor = " + rb.inertiaTensor + " replaced by " + intertiaTensor);
			rb.inertiaTensor = intertiaTensor;
			
			// Compute car size
			BoxCollider[] boxColliders = GetComponentsInChildren<BoxCollider>(true);
			// Width and length are the largest box sizes; height is the highest box top:
			// localPosition.y 0.5, center.y 0.2, size.y 1.0 gives 1.2.
			carSize = new Vector3 (0.0f, 0.0f, 0.0f);
			for(int i = 0; i < boxColliders.Length; ++i)
			{
				BoxCollider boxCollider = boxColliders[i];
				
				Vector3 pos = boxCollider.transform.localPosition;
				float ceiling = pos.y + boxCollider.center.y + 0.5f * boxCollider.size.y;
				carSize.y = Mathf.Max(carSize.y, ceiling);
				carSize.x = Mathf.Max(carSize.x, boxCollider.size.x);
				carSize.z = Mathf.Max(carSize.z, boxCollider.size.z);
			}
		}

		private void SetupDrifting()
		{
			// Degrees to radians and km/h to m/s, matching velAngle and groundSpeed units.
			minAngleToConsiderDrifting = (Mathf.PI/180.0f)*minAngleToConsiderDriftingDegs;
			minSpeedToConsiderDrifting = Utils.KmhToMs(minSpeedToConsiderDriftingKmh);
			angleForMaxDriftingEffect = (Mathf.PI/180.0f)*angleForMaxDriftingEffectDegs;
			minGroundSpeedToDriftWithHandBrake = Utils.KmhToMs(minGroundSpeedToDriftWithHandBrakeKmh);
		}
		
		private void SetupWheelColliders()
		{
			// setup wheel frict curves
			SetupWheelFrictionCurve ();

			// The bools are front and right flags: entries 0 and 1 steer, and entries 2 and 3
			// become the rear wheels.
			wheels[0] = SetupWheel(frontWheels[0], true, false);
			wheels[1] = SetupWheel(frontWheels[1], true, true);
			wheels[2] = SetupWheel(rearWheels[0], false, false);
			wheels[3] = SetupWheel(rearWheels[1], false, true);

			frontWheelsAxisPos = 0.5f * (frontWheels[0].position + frontWheels[1].position);
			rearWheelsAxisPos = 0.5f * (rearWheels[0].position + rearWheels[1].position);
			// Converted to car-local space so collision points can be compared along the car's
			// length.
			frontWheelsAxisPos = transform.InverseTransformPoint(frontWheelsAxisPos);
			rearWheelsAxisPos = transform.InverseTransformPoint(rearWheelsAxisPos);

			// Register wheels with the wheels renderer
			WheelsRenderer wheelsRendererInstance= ObjectTracker.GetObject<WheelsRenderer>();
			// Registration is skipped when no WheelsRenderer is tracked.
			if (wheelsRendererInstance != null)
			{
				for(int i = 0 ; i < wheels.Length ; i++)
				{
					wheelsRendererInstance.RegisterWheel(wheels[i]);
				}
			}
		}
		
		void SetupWheelFrictionCurve()
		{
			forwardWheelFrictionCurve = new WheelSlipFrictionCurveDesc();
			forwardWheelFrictionCurve.extremumSlip = tyreConfig.forwardExtremumSlip;
			// Forward grip is the tyre config scaled by tyreEfficiency; the fixed sideways numbers
			// below are replaced by UpdateWheelsFriction on the first physics step.
			forwardWheelFrictionCurve.extremumValue = tyreConfig.tyreEfficiency * tyreConfig.forwardFrictionExtremumValue;
			forwardWheelFrictionCurve.asymptoteSlip = tyreConfig.forwardAsymptoteSlip;
			forwardWheelFrictionCurve.asymptoteValue = tyreConfig.tyreEfficiency * tyreConfig.forwardFrictionAsymptoteValue;
			
			sidewaysWheelFrictionCurve = new WheelSlipFrictionCurveDesc();
			sidewaysWheelFrictionCurve.extremumSlip = tyreConfig.sidewaysExtremumSlip;
			sidewaysWheelFrictionCurve.extremumValue = 20.0f;
			sidewaysWheelFrictionCurve.asymptoteSlip = tyreConfig.sidewaysAsymptoteSlip;
			sidewaysWheelFrictionCurve.asymptoteValue = 10.0f;
			
			steerSidewaysWheelFrictionCurve = new WheelSlipFrictionCurveDesc();
			steerSidewaysWheelFrictionCurve.extremumSlip = tyreConfig.sidewaysExtremumSlip;
			steerSidewaysWheelFrictionCurve.extremumValue = 10.0f;
			steerSidewaysWheelFrictionCurve.asymptoteSlip = tyreConfig.sidewaysAsymptoteSlip;
			steerSidewaysWheelFrictionCurve.asymptoteValue = 5.0f;
			
			handbrakeWheelFrictionCurve = new WheelSlipFrictionCurveDesc();
			handbrakeWheelFrictionCurve.extremumSlip = tyreConfig.sidewaysExtremumSlip;
			handbrakeWheelFrictionCurve.extremumValue = 8.0f;
			handbrakeWheelFrictionCurve.asymptoteSlip = tyreConfig.sidewaysAsymptoteSlip;
			handbrakeWheelFrictionCurve.asymptoteValue = 4.0f;
		}

		private Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel, bool rightWheel)
		{
			// Recomputed on each of the four calls with the same result.
			speedForMaximumTurn = Utils.KmhToMs(speedForMaximumTurnKmh);
			speedForMinimumTurn = Utils.KmhToMs(speedForMinimumTurnKmh);

			// A new collider object takes the wheel's pose and parent, and the wheel graphic
			// becomes its child; front wheels get a steer column parented to the car between them.
			GameObject newWheel = new GameObject(wheelTransform.name + " Collider");
			newWheel.transform.position = wheelTransform.position;
			newWheel.transform.rotation = wheelTransform.rotation;
			newWheel.transform.parent = wheelTransform.parent;

			wheelTransform.parent = newWheel.transform;
			WheelSim wheelCollider = newWheel.AddComponent (typeof(WheelSim) ) as WheelSim;
			wheelCollider.suspensionSpring.upperPos = suspensionMinPos;
			wheelCollider.suspensionSpring.lowerPos = suspensionMaxPos;

			float frontWheelsMass = suspensionWeightDistributionFront * mass;
			float rearWheelsMass = (1.0f - suspensionWeightDistributionFront) * mass;
			float gravity = Physics.gravity.magnitude;
			// d = (ngP)/(2k); d = Half Distance; n = Num. Wheels; g = Gravity; P = % mass on Wheel (from [0,1]); k = spring constant
			float maxPos = suspensionMaxPos;
			if (maxPos <=0) {
				maxPos = 0.5f*(suspensionMaxPos - suspensionMinPos);
			}
			// Each wheel carries half its axle's mass; the rest stiffens the spring as maxPos
			// shrinks, so halving maxPos doubles the spring.
			float frontSpring = ( frontWheelsMass / 2 ) * ( 0.5f * gravity / ( 0.5f * maxPos ) );
			float rearSpring = ( rearWheelsMass / 2 ) * ( 0.5f * gravity / ( 0.5f * maxPos ) );
			// Update suspension spring
			SuspensionDesc suspension = wheelCollider.suspensionSpring;
			if (isFrontWheel) {
				suspension.spring = frontSpring;
			} else {
				suspension.spring = rearSpring;
			}
			suspension.damper = suspensionDamper;
			wheelCollider.suspensionSpring = suspension;

			wheelCollider.sidewaysFriction = sidewaysWheelFrictionCurve;
			wheelCollider.forwardFriction = forwardWheelFrictionCurve;

			Renderer wheelRenderer = wheelTransform.GetComponentInChildren<Renderer>();
			
			// Radius is half the world-space bounds height of the first renderer under the wheel,
			// so one must exist there.
			float wheelRadius = 0.5f * wheelRenderer.bounds.size.y;
			wheelCollider.radius = wheelRadius;
			wheelCollider.wheelMass = 0.25f * wheelsMassProportion * mass;
			Wheel wheel = new Wheel(); 
			wheel.car = this;
			wheel.collider = wheelCollider;
			wheel.wheelGraphic = wheelTransform;
			wheel.collider.WheelInfo = wheel;

			if(isFrontWheel)
			{
				wheel.steerWheel = true;
				// A front wheel drives only with front or all-wheel traction; with Count neither
				// axle drives.
				wheel.driveWheel = tractionType == DriveWheelsType.FwdWheelsDrive
					|| tractionType == DriveWheelsType.AllWheelsDrive;
				
				
				GameObject newSteerColumn = new GameObject(wheelTransform.name + " Steer Column");
				newSteerColumn.transform.position = wheelTransform.position;
				newSteerColumn.transform.rotation = wheelTransform.rotation;
				newSteerColumn.transform.parent = transform;
				
				newWheel.transform.parent = newSteerColumn.transform;

				frontWheelRadius = wheelRadius;
			}
			else
			{
				wheel.steerWheel = false;
				wheel.driveWheel = tractionType == DriveWheelsType.RearWheelsDrive
					|| tractionType == DriveWheelsType.AllWheelsDrive;

				rearWheelRadius = wheelRadius;
			}

			return wheel;
		}

		private void SetupEngine()
		{
			// The engine comes from the prefab; SetupEngine then links it to this car.
			DebugUtils.Assert (engine != null, "The engine is supposedly deserialized when from the prefab");
			engine.SetupEngine(this);
		}

		private void SetupSkidmarks()
		{
			skidmarkManager = UnityEngine.Object.FindObjectOfType(typeof(SkidmarkManager)) as SkidmarkManager;
		}

		private void SetupFakeCarShadow()
		{
			FakeCarShadow fakeCarShadow = GetComponentInChildren<FakeCarShadow>();

			if(fakeCarShadow != null)
			{
				fakeCarShadow.Car = this;
			}
		}
		
		
		public void ResetCar()
		{
			// Clears motion, modifiers, jump and drift state, any running boost and engine and
			// gearbox state; boostBar, explosion and crash timers are left as they are.
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			
			slipperyTimer = 0.0f;
			slipperyWheels = false;
			
			glued = false;
			gluedTimer = 0.0f;
			
			jumping = false;
			drifting = false;
			timeJumping = 0.0f;

			if(boosting)
			{
				StopBoosting();
			}
			
			engine.Reset();
			gearbox.Reset();
			
			// Reset wheels visuals
			foreach(Wheel wheel in wheels)
			{
				if(wheel != null)
				{
					wheel.ResetVisuals();
				}
			}
		}
		
		public void ResetBoost()
		{
			// Raises BoostFinished even when no boost is running, then empties the bar.
			StopBoosting();
			boostBar = 0.0f;
		}

		void UpdateCenterOfMass()
		{
			// Euler z in [0, 360) is mapped to (-180, 180]: 300 becomes -60, beyond
			// rollingAngleToUseRealCenterOfMassDegs, so the body's own centre of mass is used.
			Vector3 currCenterOfMass = normalCenterOfMass;
			
			float rollingAngle = transform.localEulerAngles.z;
			if(rollingAngle > 180.0f)
			{
				rollingAngle -= 360.0f;
			}
			
			if(Mathf.Abs(rollingAngle) > rollingAngleToUseRealCenterOfMassDegs)
			{
				currCenterOfMass = realCenterOfMass;
			}
			
			rb.centerOfMass = currCenterOfMass;
		}

		void UpdateInputs()
		{
			// With no controller nothing is polled.
			if (inputController == null)
			{
				return;
			}
			
			if(!allowOnlyRevEngine)
			{
				inputController.UpdateInputs ();
			} else {
				inputController.UpdateNotPlayingInputs ();
			}
		}
		
		private void UpdateWheelVisuals()
		{
			foreach(Wheel wheel in wheels)
			{
				wheel.UpdateVisuals();
			}
		}

		void UpdateBoost()
		{
			float dt = Time.deltaTime;
			if(boosting)
			{
				// Boosting drains the bar by 1 / boostDuration per second and stops once
				// boostTimer reaches boostDuration, even if bar remains.
				boostTimer += dt;
				
				float boostSpeed = 1.0f / boostDuration;
				boostBar -= boostSpeed * dt;
				boostBar = Mathf.Max(boostBar, 0.0f);

				if(boostTimer >= boostDuration)
				{
					StopBoosting();
				}
			}
			else if(TriggerBoost)
			{
				// A boost needs a full bar unless InfiniteBoost is set; the bar is not emptied
				// here but drains while boosting.
				if(boostBar >= 1.0f || InfiniteBoost)
				{
					StartBoosting();
				}
			}
			
			// Boost earnt when drifting
			if(drifting)
			{
				BoostBar += boostEarntPerSecDrifting * dt;
			}
			
			// Check if jumping
			jumping = true;
			// Stops at the first grounded wheel, so jumping stays true only if all four are
			// airborne.
			for(int i=0; jumping && i<wheels.Length; i++)
			{
				jumping = !wheels[i].collider.IsGrounded;
			}
			
			if(jumping)
			{
				timeJumping += dt;
				
				// Boost earnt when jumping
				if(timeJumping >= minTimeInAirToConsiderJump)
				{
					// Jump boost starts only after minTimeInAirToConsiderJump seconds in the air;
					// time in the air resets on landing.
					BoostBar += boostEarntPerSecJumping * dt;
				}
			}
			else
			{
				timeJumping = 0.0f;
			}
		}
		
		internal void StartBoosting()
		{
			boosting = true;
			boostTimer = 0.0f;

			// Call boosting events
			if(BoostTriggered != null)
			{
				BoostTriggered(this);
			}
		}
		
		private void StopBoosting()
		{
			boosting = false;
			boostTimer = 0.0f;
			
			// Call boosting events
			if(BoostFinished != null)
			{
				BoostFinished(this);
			}
		}

		void UpdateModifiers()
		{
			// Both modifiers count down with frame time and switch off at or below zero; setting
			// them again restarts the timer.
			if(slipperyWheels)
			{
				slipperyTimer -= Time.deltaTime;
				if(slipperyTimer <= 0.0f)
				{
					slipperyWheels = false;
				}
			}
			
			if(glued)
			{
				gluedTimer -= Time.deltaTime;
				if(gluedTimer <= 0.0f)
				{
					glued = false;
				}
			}
		}
		
		private void UpdateLights()
		{
			if(brakeLights != null)
			{
				// Brake lights turn on above 0.1 brake input or with the handbrake held.
				bool activateBrakeLights = Brake > 0.1f || Handbrake;
				brakeLights.SetActive(activateBrakeLights);
			}
		}

		private void UpdateDrag(Vector3 relativeVelocity)
		{
			// Each local component opposes its own velocity and grows with its square: 20 m/s
			// forward gives -400 before scaling.
			Vector3 drag = new Vector3 (-relativeVelocity.x*Mathf.Abs(relativeVelocity.x),
			                            -relativeVelocity.y*Mathf.Abs(relativeVelocity.y),
			                            -relativeVelocity.z*Mathf.Abs(relativeVelocity.z));
			
			Vector3 dragFactor = !glued ? dragMultiplier : gluedDrag;
			
			// check if the car is not in the air
			bool grounded = false;
			// The car counts as grounded if any wheel touches the ground.
			for(int i=0; i<wheels.Length && !grounded; i++)
			{
				grounded = wheels[i].collider.IsGrounded;
			}
			
			if(!grounded)
			{
				dragFactor *= dragMultiplierWhenInAir;
			}
			
			Vector3 newDrag = Vector3.Scale(dragFactor, drag);
			
			if(drifting)
			{
				float speedFactor;
				if(Handbrake)
				{
					speedFactor = 1.0f;
				}
				else
				{
					// speedFactor is 0 at the drift start angle and 1 at
					// angleForMaxDriftingEffect: with 30° and 60°, a 45° slip gives 0.5 and a
					// lateral factor 0.5 * 0.1 + 0.5 * 0.25 = 0.175.
					speedFactor = Mathf.Clamp01( (Mathf.Abs(velAngle)-minAngleToConsiderDrifting)/(angleForMaxDriftingEffect-minAngleToConsiderDrifting) ); 
				}
				
				newDrag.x *= speedFactor*handbrakeDragLateralFactor + (1.0f-speedFactor)*driftingMinDragLageralFactor;
			}
			
			Vector3 localDrag = transform.TransformDirection(newDrag);
			
			// Scaled by mass and the step time (deltaTime inside FixedUpdate is the fixed step):
			// -400 * 0.01 * 1000 * 0.02 = -80 N forward.
			dragForce = localDrag * rb.mass * Time.deltaTime;
			
			if(!grounded)
			{
				float gravityAdd = extraGravityWhenInAir;
				if(overrideExtraGravityInAir)
				{
					gravityAdd = newExtraGravityInAir;
				}
				// Replaces, not adds to, the vertical drag while airborne.
				dragForce.y = -gravityAdd*mass;
			}
			
			rb.AddForce(dragForce);
			
			UpdateAngularDrag ();
		}

		private void UpdateAngularDrag()
		{
			// Works on local angular velocity and writes the result back as the new velocity
			// instead of applying a torque.
			Vector3 angularDrag = transform.InverseTransformDirection (rb.angularVelocity);
			
			float carCollFactorInterp = Mathf.Max (carToCarCollisionTimer / carToCarCollisionAngularDragTimer, 0.0f);
			// Hit fade example: timer 0.25 of 0.5 gives 0.5 and Lerp(1, 0.2, 0.5) = 0.6, so roll
			// is scaled by 0.75 * 0.6 = 0.45.
			float carCollLinearFactor = Mathf.Lerp (1.0f, carToCarCollisionAngularDragFactor, carCollFactorInterp);
			
			angularDrag.x *= angularDragFactor.x * carCollLinearFactor;
			angularDrag.z *= angularDragFactor.z * carCollLinearFactor;
			
			
			if (!drifting && Mathf.Abs(Steer) < 0.1f) {
				angularDrag.y *= angularDragFactor.y;
			}
			
			int wheelsOnGround = 0;
			for(int i = 0 ; i < wheels.Length ; i++)
			{
				if(wheels[i].collider.IsGrounded)
					wheelsOnGround++;
			}

			// if the car is "close" to upside-down, angular drag tends to make it land on all wheels to facilitate recover
			Vector3 carUp = transform.up;
			float carUpDotUpYComp = carUp.y;
			// Applies only when up.y lies between -0.5 and 0.93969 and fewer than three wheels
			// touch, so a car lying fully inverted is left alone.
			if (carUpDotUpYComp < 0.93969f && carUpDotUpYComp > -0.5f && wheelsOnGround<3) {
				Vector3 carEulerAngles = MathUtils.NormalizeAnglesDegs (transform.eulerAngles); //This are angles inside (-180, 180] already
				// Minus the pitch and roll in radians times the gains is added: a 90° roll with
				// gain 0.5 adds about -0.785 rad/s to local z.
				Vector3 angularForce = new Vector3(-(Mathf.PI/180.0f)*carEulerAngles.x * dampRotationFactor.x, 0.0f, -(Mathf.PI/180.0f)*carEulerAngles.z * dampRotationFactor.z);

				angularDrag += angularForce;
				Logger.LogVerbose(LogChannels.GameLogic, "Applying angular force to go back upwards: " + angularForce);
			}
			
			Vector3 newAngularDrag = transform.TransformDirection (angularDrag);

			rb.angularVelocity = newAngularDrag;

			// Counted down on every call, including the extra one from OnCollisionEnter.
			carToCarCollisionTimer -= Time.fixedDeltaTime;
		}
		
		private void UpdateWheelsFriction(Vector3 relativeVelocity)
		{
			bool driftingCond = drifting;
			// For local players drifting alone does not loosen the rear wheels; the handbrake must
			// be held too.
			if (BaseCarInputController.IsLocalPlayer (this.InputType)) {
				driftingCond = driftingCond && Handbrake;
			}

			// Uses forward local speed; GetFrictionTFromSpeed squares it, so reversing lowers grip
			// the same way.
			float speedKmh = Utils.MsToKmh (relativeVelocity.z);
			float sidewaysT = GetFrictionTFromSpeed (speedKmh, tyreConfig.speedForMinSidewaysFriction);
			float handbrakeT = GetFrictionTFromSpeed (speedKmh, tyreConfig.speedForMinHandbrakeFriction);
			
			bool handBrake = Handbrake;
			// Below the handbrake drift speed, the handbrake leaves friction curves as normal.
			if( groundSpeed < minGroundSpeedToDriftWithHandBrake)
			{
				handBrake = false;
			}
			
			float slipperyFactor = slipperyWheels ? slipperyCoef : 1.0f;
			
			// Grip bonus fades with steering: with a limit of 0.5, steering 0.25 gives 0.5,
			// halfway between 1 and extraLateralFrictionNoSteering; the handbrake removes it
			// entirely.
			float steerFactor = Mathf.Clamp01(1.0f - Mathf.Abs(Steer) / tyreConfig.steeringForNoExtraLatFriction);
			
			if(handBrake)
			{
				steerFactor = 0.0f;
			}
			
			float extraLateralFriction = Mathf.Lerp(1.0f, tyreConfig.extraLateralFrictionNoSteering, steerFactor);
			
			float frictionFactor = slipperyFactor * extraLateralFriction;
			
			float driftingFriction = 1.0f;
			// While drifting only the handbrake curve is scaled; during the fade both are, from
			// the full drift factor back toward 1.
			if(drifting)
			{
				driftingFriction = tyreParamsDriftingFactor;
			}
			else if(outOfDriftTimer > 0.0f)
			{
				// If no longer drifting for some reason. Let's smoothly fade the params
				float currOutOfDriftProp = outOfDriftTimer/outOfDriftDuration;
				driftingFriction = Mathf.Lerp(1.0f, tyreParamsDriftingFactor, currOutOfDriftProp);
				frictionFactor *= driftingFriction;
			}

			// Steering wheels lose side grip with speed, from the max value at rest to the min
			// value at speedForMinSidewaysFriction.
			steerSidewaysWheelFrictionCurve.extremumValue = frictionFactor * Mathf.Lerp(tyreConfig.sidewaysFrictionExtremumMaxValue, tyreConfig.sidewaysFrictionExtremumMinValue, sidewaysT);
			steerSidewaysWheelFrictionCurve.asymptoteValue = frictionFactor* Mathf.Lerp(tyreConfig.sidewaysFrictionAsymptoteMaxValue, tyreConfig.sidewaysFrictionAsymptoteMinValue, sidewaysT);

			sidewaysWheelFrictionCurve.extremumValue = frictionFactor * tyreConfig.sidewaysFrictionExtremumMaxValue;
			sidewaysWheelFrictionCurve.asymptoteValue = frictionFactor * tyreConfig.sidewaysFrictionAsymptoteMaxValue;

			float handbrakeFrictionExtremumMin = driftingFriction * tyreConfig.handbrakeFrictionExtremumMinValue;
			float handbrakeFrictionExtremumMax = driftingFriction * tyreConfig.handbrakeFrictionExtremumMaxValue;
			float handbrakeFrictionAsymptoteMin = driftingFriction * tyreConfig.handbrakeFrictionAsymptoteMinValue;
			float handbrakeFrictionAsymptoteMax = driftingFriction * tyreConfig.handbrakeFrictionAsymptoteMaxValue;
			handbrakeWheelFrictionCurve.extremumValue = slipperyFactor * Mathf.Lerp(handbrakeFrictionExtremumMax, handbrakeFrictionExtremumMin, handbrakeT);
			handbrakeWheelFrictionCurve.asymptoteValue = slipperyFactor * Mathf.Lerp(handbrakeFrictionAsymptoteMax, handbrakeFrictionAsymptoteMin, handbrakeT);

			foreach(Wheel wheel in wheels)
			{
				// Check if the wheel keeps its normal grip (no handbrake curve)
				bool normalGripOnWheel = !driftingCond && (!handBrake || wheel.steerWheel);
				
				// Braking while moving forward always restores normal grip; otherwise a handbrake
				// at speed gives only the rear wheels the handbrake curve.
				normalGripOnWheel |= Brake != 0.0f && relativeVelocity.z > 0.0f;
				
				if(normalGripOnWheel)
				{
					if(wheel.steerWheel)
					{
						wheel.collider.SetFrictionCurves(forwardWheelFrictionCurve, steerSidewaysWheelFrictionCurve);
					}
					else
					{
						wheel.collider.SetFrictionCurves(forwardWheelFrictionCurve, sidewaysWheelFrictionCurve);
					}
				}
				else
				{
					wheel.collider.SetFrictionCurves(forwardWheelFrictionCurve, handbrakeWheelFrictionCurve);
				}
			}
		}

		private void UpdateDriftingSystem(Vector3 relativeVelocity)
		{
			float dt = Time.fixedDeltaTime;
			
			// Both timers count down to zero and never below it.
			crashDriftTimer = Mathf.Max(0.0f, crashDriftTimer-dt);
			outOfDriftTimer = Mathf.Max (0.0f, outOfDriftTimer - dt);
			
			velAngle = 0.0f;
			// Below about 0.1 m/s the slip angle is taken as 0 to avoid a noisy direction.
			if(relativeVelocity.sqrMagnitude > 0.01f)
			{
				velAngle = Mathf.Atan2(relativeVelocity.x, relativeVelocity.z);
			}
			
			// Clamp angle in [-180, 180] deg
			if(velAngle < -Mathf.PI) velAngle += 2.0f*Mathf.PI;
			if(velAngle > Mathf.PI) velAngle -= 2.0f*Mathf.PI;
			
			float absVelAngle = Mathf.Abs(velAngle);
			
			// With the defaults, 80 km/h at a 35° slip while moving forward starts a drift;
			// sliding backwards never does.
			bool startDrifting =  groundSpeed >= minSpeedToConsiderDrifting
				&& absVelAngle >= minAngleToConsiderDrifting
				&& relativeVelocity.z > 0.0f;

			bool wasDrifting = drifting;
			// Recomputed every step, so the drifting flag set by AffectedByExplosion lasts only
			// until the next physics step unless another condition holds.
			drifting = startDrifting || slipperyWheels || crashDriftTimer>0.0f;
			
			// To smoothly fade the extra friction, if you stopped drifting
			if(wasDrifting && !drifting)
			{
				// The end of a drift starts the friction fade used in UpdateWheelsFriction.
				outOfDriftTimer = outOfDriftDuration;
			}
			
			// Clean crash drift stuff if no drifting
			if(startDrifting || slipperyWheels || !drifting)
			{
				// The crash flag survives only while the drift comes from the crash timer alone.
				driftInitiatedByCrash = false;
			}
		}

		private void ApplyThrottle(Vector3 relativeVelocity, float dt)
		{
			// Calculate throttle torque
			float torqueOnWheels = engine.GetTorqueOnDriveWheels();

			// Apply throttle and brake to wheels
			foreach(Wheel wheel in wheels)
			{
				if(wheel.driveWheel)
				{
					wheel.collider.MotorTorque = torqueOnWheels;
				}
			}
			
			// In a reverse gear Throttle becomes the brake amount instead of Brake.
			float brakeOrReverseMag = gearbox.currentGear >= 0 ? Brake : Throttle;
			float brakeTorqueOnWheels = brakeOrReverseMag * brakeTorque;

			// This a hack because there seems to be a bug in unity, that makes the brakes not work when the car is rolling over
			engine.brakeTorqueApplied = brakeTorqueOnWheels;

			// Handbrake
			float handBrakeTorqueOnWheels = 0.0f;
			if(Handbrake)
			{
				handBrakeTimer += dt;
				// Linear ramp: held 0.25 s with a 1 s ramp gives 0.25 * 5500 = 1375; below half
				// the drift speed it is full at once.
				float handbrakeFactor = Mathf.Min(1.0f, handBrakeTimer/timeForMaxHandBrakeTorque);
				if( groundSpeed < 0.5f * minGroundSpeedToDriftWithHandBrake)
				{
					handbrakeFactor = 1.0f;
				}
				handBrakeTorqueOnWheels = handBrakeTorque * handbrakeFactor;
			}
			else
			{
				handBrakeTimer = 0.0f;
			}
			bool handBrakeWithWheels = Handbrake;
			// Near standstill (under 5 m/s) with no brake or throttle, full handbrake torque holds
			// the rear wheels.
			if(groundSpeed < 5.0f && Brake == 0.0f && Throttle == 0.0f)
			{
				handBrakeWithWheels = true;
				handBrakeTorqueOnWheels = handBrakeTorque;
			}

			// Apply to wheels
			foreach(Wheel wheel in wheels)
			{
				float handBrakeAppliedToWheel = 0.0f;
				// Brake torque goes to every wheel; handbrake torque only to non-steering wheels.
				if(!wheel.steerWheel && handBrakeWithWheels)
				{
					handBrakeAppliedToWheel = handBrakeTorqueOnWheels;
				}

				wheel.collider.BrakeTorque = brakeTorqueOnWheels;
				wheel.collider.HandBrakeTorque = handBrakeAppliedToWheel;
			}

		}

		private void ApplySteering(Vector3 relativeVelocity)
		{
			bool applyDriftSteer = false;

			if(drifting)
			{
				int numWheelsOnGroundSteering = 0;
				foreach(Wheel wheel in wheels)
				{
					if(wheel.steerWheel && wheel.collider.IsGrounded)
					{
						numWheelsOnGroundSteering++;
					}
				}

				// Drift steering needs at least one grounded steering wheel.
				applyDriftSteer = numWheelsOnGroundSteering>0;
			}

			if(applyDriftSteer)
			{
				Vector3 angularVel = rb.angularVelocity;
				// Yaw is set directly from steering, not added as torque.
				angularVel.y = steerAngularVelWhenDrifting * Steer;

				// Slippery wheels smoothly change the angular velocity
				if(slipperyWheels)
				{
					float blend = Mathf.Min(1.0f, Time.deltaTime * SlipperyAnglePropConst);
					angularVel.y = Mathf.Lerp(rb.angularVelocity.y, angularVel.y, blend);
				}
				// While the crash timer runs, steering yaw is not written; a crash-started drift
				// sets its own yaw below.
				if(crashDriftTimer == 0.0f)
				{
					rb.angularVelocity = angularVel;
				}
				
				// Excess slip beyond the drift start angle, opposed quadratically: 0.7 rad against
				// 0.5236 gives 0.1764 and about -6224 N with a 1000 kg car, factor 10000 and 0.02
				// s step.
				float reduceAnglesValue = velAngle > 0.0f ? velAngle - minAngleToConsiderDrifting : velAngle + minAngleToConsiderDrifting;
				float addedLateralForce = -reduceAnglesValue * Mathf.Abs(reduceAnglesValue) * driftingLateralForceFactor * mass * Time.fixedDeltaTime;
				
				// Forward push is a share of the lateral force times Throttle: 0.75 * 6224 ≈ 4668
				// N at full throttle.
				float addedForwardForce = driftingForwardForceRatio * Mathf.Abs(addedLateralForce);
				
				// Scale the extra force
				addedForwardForce *= Throttle;
				
				if(driftInitiatedByCrash)
				{
					addedForwardForce = 0.0f;
					rb.angularVelocity = new Vector3(0.0f, crashAngularVel, 0.0f);
				}
				
				Vector3 addedLocalForceToGetMoreDrifting = new Vector3(addedLateralForce, 0.0f, addedForwardForce);

				driftLateralForce = transform.TransformDirection (addedLocalForceToGetMoreDrifting);
				if(slipperyWheels)
				{
					driftLateralForce *= slipperyCoef;
				}
				rb.AddForce (driftLateralForce);
				
				rb.angularDrag = driftingAngularDrag;
			}
			else
			{
				driftLateralForce = Vector3.zero;
			}
		}

		void ApplyBoostForces()
		{
			if(!boosting)
			{
				return;
			}

			// Applied every physics step for as long as boosting is true.
			Vector3 extraForceForward = boostExtraForce * transform.forward;
			rb.AddForce(extraForceForward);
		}
		
		private void ApplyExplosionForces()
		{
			if(!applyExplosionForces)
			{
				return;
			}
			
			explosionTimer -= Time.fixedDeltaTime;
			// The step that takes the timer to zero or below still applies once: 0.05 s at 0.02 s
			// steps applies three times, each adding the angular velocity again.
			applyExplosionForces = explosionTimer > 0.0f;
			
			rb.AddForce(explosionForce);
			rb.angularVelocity = rb.angularVelocity + explosionAngularVel;
		}

		public float GetMaxWheelsTurningAngle()
		{
			// Example: 115 km/h between 30 and 200 km/h gives t = 85 / 170 = 0.5, so 6.5 with the
			// default 10 and 3.
			float t = (groundSpeed - speedForMaximumTurn) / (speedForMinimumTurn - speedForMaximumTurn);
			t = Mathf.Clamp01 (t);
			return Mathf.Lerp (maximumTurn, minimumTurn, t);
		}
		
		private void ApplyExternalForces(float dt)
		{
			if( timeSinceLastLandingBoost < TimeToApplyLandingBoost)
			{
				// The landing impulse decays linearly: with a 0.02 s step the factors fall from
				// 1.0 by 0.1 per step.
				float factor = 1.0f - timeSinceLastLandingBoost / TimeToApplyLandingBoost;

				Vector3 addedForce = factor * landingBoostForce;
				rb.AddForce(addedForce, ForceMode.Impulse);
			}

			// Always advanced, so a new landing boost can only restart by HandleLanding setting it
			// back to zero.
			timeSinceLastLandingBoost += dt;
		}
		
		public void SetSlipperyWheels(float slipperyCoef, float timer)
		{
			// A new call replaces coefficient and timer of any active effect.
			slipperyWheels = true;
			this.slipperyCoef = slipperyCoef;
			this.slipperyTimer = timer;
		}
		
		public void SetGluedWheels(float dragCoef, Vector3 minDrag, float timer)
		{
			glued = true;
			gluedTimer = timer;
			
			// Each axis takes the larger of the scaled normal drag and the minimum: coef 10 with
			// (0.2, 0.5, 0.01) and minimum (1, 2, 0.5) gives (2, 5, 0.5).
			gluedDrag.x = Mathf.Max(minDrag.x, dragCoef*dragMultiplier.x);
			gluedDrag.y = Mathf.Max(minDrag.y, dragCoef*dragMultiplier.y);
			gluedDrag.z = Mathf.Max(minDrag.z, dragCoef*dragMultiplier.z);
		}

		public float GetFrictionTFromSpeed(float speed, float speedForMinFriction)
		{
			// Quadratic ramp: half the limit speed gives 0.25; at or above the limit it is 1.
			float frictionT = 1.0f;
			if(speed < speedForMinFriction)
			{
				frictionT = speed*speed / (speedForMinFriction*speedForMinFriction);
				frictionT = Mathf.Clamp01(frictionT);
			}

			return frictionT;
		}

		
		// Static Methods
		//
		public static bool HaveTheSameSign(float a, float b)
		{
			// A zero on either side counts as the same sign.
			return a*b >= 0.0f;
		}
		
		public enum DriveWheelsType
		{
			FwdWheelsDrive,
			RearWheelsDrive,
			AllWheelsDrive,
			/// <summary>
			/// Count is not a traction type; selecting it leaves no wheel driving.
			/// </summary>
			Count
		}

		public void AffectedByExplosion(Vector3 force, Vector3 angularVel, float time)
		{
			// Forces are applied from the next physics step for time seconds.
			applyExplosionForces = true;
			explosionForce = force;
			explosionAngularVel = angularVel;
			explosionTimer = time;
			drifting = true;
		}

		// Collisions
		//
		bool IsCarToCarCollision(Collision collision)
		{
			return collision.rigidbody && collision.rigidbody.GetComponent<Car>() != null;
		}

		bool IsCarToEnvCollision(Collision collision)
		{
			// Only bodies without a Rigidbody count as environment.
			return collision.rigidbody == null;
		}

		void HandleCarToCarCollision(Collision collision)
		{
			Car otherCar = collision.rigidbody.GetComponent<Car>();
			if(collision.contacts.Length==0 || otherCar == null)
			{
				return;
			}

			// The averaged contact point and normal drive everything below; a normal with |y|
			// above √0.5 is within 45° of vertical and is skipped as a top or bottom hit.
			Vector3 colPoint;
			Vector3 colNormal;
			AverageColPointAndNormal(collision, out colPoint, out colNormal);

			// If col. is mainly a top/bottom collision, skip it
			if(Mathf.Abs(colNormal.y) > Mathf.Sqrt(0.5f))
			{
				return;
			}
			// make sure the collision is not too close to the front wheels
			Vector3 localColPoint = transform.InverseTransformPoint(colPoint);
			// Hits at or ahead of 70% of the front axle's local z are left to the physics: with an
			// axle at 1.4, from 0.98 forward.
			if (localColPoint.z >= 0.7f*frontWheelsAxisPos.z)
			{
				return;
			}

			colNormal.y = 0.0f;
			colNormal.Normalize();
			
			// Apply a force in the collision normal (but only horizontal)
			float pushPropInteractiveFactor = 1.0f;
			// Reads both controllers' Type, so both cars need an input controller.
			if(inputController.Type != InputType.AI)
			{
				pushPropInteractiveFactor /= HumanPlayerRepelForceFactor;
			}
			if(otherCar.inputController.Type != InputType.AI)
			{
				pushPropInteractiveFactor *= HumanPlayerRepelForceFactor;
			}

			float vel = collision.relativeVelocity.magnitude;
			float massFactor = otherCar.mass / mass;
			
			// Grows with relative speed and the other car's mass ratio: 0.01 * 1 * 1 * 10 m/s *
			// 1000 kg = 100 N.
			float addedForceMag = Car.SidewaysRepelForceConstant * massFactor * pushPropInteractiveFactor * vel * mass;
			Vector3 addedForce = addedForceMag * colNormal;
			
			// Just to avoid pulling back into the car
			float colSign = Vector3.Dot(colPoint - transform.position, transform.right);
			// If the force points to the same side as the contact, it is flipped so it pushes away
			// from the hit.
			float addForceSign = Vector3.Dot(addedForce, transform.right);
			if( colSign * addForceSign > 0.0f )
			{
				addedForce = -addedForce;
			}
			
			rb.AddForce(addedForce, ForceMode.Force);
			
			//Torque-based crash!
			Vector3 relColliPoint = transform.InverseTransformPoint(colPoint);
			Vector3 localImpulse = transform.InverseTransformDirection(addedForce); 
			
			// Yaw from the push at the local contact point, stored for a crash drift.
			crashAngularVel = GetCarToCarCollisionTorque(relColliPoint, localImpulse);
			
			// Check if we should start a big crash, only for AI
			if(InputType == InputType.AI)
			{
				// Only AI cars start a crash drift; the timer forces drifting on.
				crashDriftTimer = CalculateTimeToDriftAfterCrash(crashAngularVel, vel, massFactor);
				driftInitiatedByCrash = true;
			}

			lastColToCarPos = colPoint;
			lastColToCarForce = addedForce;

			// Starts the fade that eases roll and pitch damping after a hit.
			carToCarCollisionTimer = carToCarCollisionAngularDragTimer;
		}

		void HandleCarToEnvCollision(Collision collision)
		{
			if(collision.contacts.Length==0)
			{
				return;
			}

			Vector3 colPoint;
			Vector3 colNormal;
			AverageColPointAndNormal(collision, out colPoint, out colNormal);

			// A mostly vertical normal is treated as ground, so it may become a landing boost
			// instead of a push.
			if(Mathf.Abs(colNormal.y) > Mathf.Sqrt(0.5f))
			{
				HandleLanding(collision, colNormal, colPoint);
			}
			else
			{
				// Push equals relative speed times mass along the normal: 10 m/s with 1000 kg
				// gives 10000 N.
				float vel = 1.0f*collision.relativeVelocity.magnitude;

				Vector3 addedForce = vel * mass *  colNormal;

				// Just to avoid pulling back into the car
				float colSign = Vector3.Dot(colPoint - transform.position, transform.right);
				float addForceSign = Vector3.Dot(addedForce, transform.right);
				if( colSign * addForceSign > 0.0f )
				{
					addedForce = -addedForce;
				}

				// The wall push is applied at the centre-of-mass height so it does not roll the
				// car: the centerOfMass transform's, or the body's when none is assigned.
				colPoint.y = centerOfMass != null ? centerOfMass.position.y : rb.worldCenterOfMass.y;
				rb.AddForceAtPosition(addedForce, colPoint);

				lastColToEnvPos = colPoint;
				lastColToEnvForce = addedForce;
			}
		}

		void HandleLanding(Collision collision, Vector3 colNormal, Vector3 colPoint)
		{
			const float LandUpTolerance = 0.70710677f;
			const float SlowVelYTolerance = 5.0f;

			if( Mathf.Abs(colNormal.y) < LandUpTolerance)
			{
				return;
			}
			// A boost needs a fall faster than 5 m/s and at least
			// MinTimeBetweenLandingsToApplyBoost since the last one.
			if(rb.velocity.y > -SlowVelYTolerance)
			{
				return;
			}

			if(timeSinceLastLandingBoost < MinTimeBetweenLandingsToApplyBoost)
			{
				return;
			}


			landingBoostForce = new Vector3(0.0f, 0.0f, 0.0f);

			float velY = collision.relativeVelocity.y;
			float mag = mass * Mathf.Abs(velY);
			// Example: 1000 kg landing at 8 m/s gives 8000, times 0.2 is 1600 along the flattened
			// forward, then ApplyExternalForces applies it as a fading impulse.
			float landingBoostMag = TimeToApplyLandingBoost * mag;
			
			Vector3 forwardZero = transform.forward;
			forwardZero.y = 0.0f;
			forwardZero.Normalize();
			// Apply all boost force forward
			landingBoostForce = landingBoostMag * forwardZero;
			
			lastColToEnvPos = colPoint;
			lastColToEnvForce = landingBoostForce;

			// Restarts both the fading impulse and the wait before the next landing boost.
			timeSinceLastLandingBoost = 0.0f;
		}

		float GetCarToCarCollisionTorque(Vector3 localImpactPoint, Vector3 localForce)
		{
			// Yaw impulse is the Y of (local impact point × local force), scaled by 0.002 and
			// squared keeping its sign, so the spin follows the side of the hit. Example: a cross
			// Y of 500 gives 1.0, which the clamp keeps at 1, times maxAngularVelForCrash gives 2π
			// rad/s; -500 gives -2π rad/s.
			float yAngularVelocity = Vector3.Cross(localImpactPoint, localForce).y;
			yAngularVelocity *= 0.002f;
			yAngularVelocity *= Mathf.Abs(yAngularVelocity);
			yAngularVelocity = Mathf.Clamp(yAngularVelocity, -1.0f, 1.0f);
			
			yAngularVelocity *= maxAngularVelForCrash;
			
			return yAngularVelocity;
		}

		float CalculateTimeToDriftAfterCrash(float collisionTorque, float impactStrength, float massFactor)
		{
			// Calculate torque prop
			float torquePropCoef = Mathf.Min(Mathf.Abs(collisionTorque) / maxAngularVelForCrash, 1.0f);
			
			// Calculate strength prop.
			float strengthProp = massFactor * impactStrength * Car.SidewaysRepelForceConstant;
			// The smaller of torque share and impact strength is used; since the torque share is
			// at most 1, so is this.
			strengthProp = Mathf.Min(torquePropCoef, strengthProp);

			// Eases the share so 0 stays 0 and 1 stays 1: torque π of 2π gives 0.5, impact 30 m/s
			// gives 0.3, so 0.5 * 0.3 * 2.91 ≈ 0.437 and 0.218 s with 0.5 s max.
			strengthProp = 0.5f*strengthProp*(3.0f - strengthProp*strengthProp);
			
			return strengthProp * maxTimeDriftingAfterCrash;
		}
	}
}
