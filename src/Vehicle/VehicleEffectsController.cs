/*
 * Drives a car's boost visuals as a three-state machine. Start spawns an exhaust effect under each
 * exhaust transform, creates one fire-trail particle system per wheel, subscribes to the car's
 * boost events and settles in Disabled. A boost start plays the particle systems and exhausts in
 * boostColor and enters Enabled, where fire trails follow each wheel's grounding and the car's
 * ground speed every frame. A boost end stops the effects and enters WaitingToDissipate, whose
 * timer deactivates them after timeToDissipateEffects seconds. PlayExhaustFlame reuses that
 * waiting state for a short flame outside a boost.
 */
using UnityEngine;

namespace Vehicle
{
public class VehicleEffectsController : MonoBehaviour
{
	public enum State {
		Disabled,
		Enabled,
		WaitingToDissipate
	}

	public const float DefaultTrailTime = 0.5f;

	public Color boostColor = new Color(0.7f, 0.9f, 1.0f, 1.0f);
	public float timeToDissipateEffects = 1.0f;
	public float minSpeedToShowFireSkidmarksKmh = 100.0f;		// minimum speed a wheel needs to be going to show fire skidmarks
	public Car car;
	public ParticleSystem[] particleSystems;
	public GameObject exhaustEffectPrefab;
	public Transform[] exhaustEffectTranforms;
	public GameObject fireTrailFX;

	private State state;
	private float timer;
	internal float minSpeedToShowFireSkidmarks;		// minimum speed a wheel needs to be going to show fire skidmarks
	private ExhaustFireFX[] exhaustEffects;
	private ParticleSystem[] fireTrailEffects;

	void Start()
	{
		// Converted once from the km/h setting; UpdateEnabled compares it with car.groundSpeed.
		minSpeedToShowFireSkidmarks = Utils.KmhToMs(minSpeedToShowFireSkidmarksKmh);

		// instantiate the exhaust effects
		if (exhaustEffectTranforms != null && exhaustEffectPrefab != null) {
			for (int i = 0; i < exhaustEffectTranforms.Length; ++i) {
				GameObject go = Instantiate(exhaustEffectPrefab);
				// offset and scale for each exhaust transform
				go.transform.parent = exhaustEffectTranforms[i];
				go.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				go.transform.localRotation = Quaternion.identity;
				go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			// Passing true also collects effects on inactive children.
			exhaustEffects = GetComponentsInChildren<ExhaustFireFX>(true);
		}
		else {
			exhaustEffects = new ExhaustFireFX[0];
		}

		// make sure there are particle systems
		if (particleSystems == null) {
			particleSystems = new ParticleSystem[0];
		}

		// figure out the car to bind to
		if (car == null) {
			// Without an assigned car, the Car on the parent transform is used.
			car = transform.parent.GetComponent<Car>();
		}
		if (car != null) {
			car.BoostTriggered += OnStartBoost;
			car.BoostFinished += OnStopBoost;
		}

		// create the fire trail effects attached to the end of the trail
		if (fireTrailFX != null && car != null) {
			fireTrailEffects = new ParticleSystem[car.wheels.Length];
			for (int i = 0; i < fireTrailEffects.Length; ++i) {
				float radius = (car.wheels[i].steerWheel) ? car.frontWheelRadius : car.rearWheelRadius;
				// Places each trail at the wheel graphic, lowered by the wheel's radius minus
				// 0.02. The array index matches car.wheels so that UpdateEnabled can pair each
				// trail with its wheel.
				Vector3 origPos = car.wheels[i].wheelGraphic.position - new Vector3(0.0f, (radius - 0.02f), 0.0f);
				GameObject go = Instantiate(fireTrailFX, origPos, car.wheels[i].wheelGraphic.rotation);
				go.transform.parent = transform;
				fireTrailEffects[i] = go.GetComponentInChildren<ParticleSystem>();
				fireTrailEffects[i].Stop();
			}
		}
		else {
			fireTrailEffects = new ParticleSystem[0];
		}

		// Calling StopEffects and then DisableEffects leaves every effect stopped and inactive in
		// the Disabled state, which Update ignores until a boost starts.
		StopEffects();
		DisableEffects();
	}

	void OnDestroy()
	{
		// Unsubscribing keeps the car's events from calling into this destroyed component.
		if (car != null) {
			car.BoostTriggered -= OnStartBoost;
			car.BoostFinished -= OnStopBoost;
		}
	}

	void Update()
	{
		float dt = Time.deltaTime;
		switch (state) {
		case State.WaitingToDissipate:
			UpdateWaitingToDissipate(dt);
			break;
		case State.Enabled:
			UpdateEnabled(dt);
			break;
		}
	}

	private void StartEffects()
	{
		for (int i = 0; i < particleSystems.Length; ++i) {
			particleSystems[i].gameObject.SetActive(true);
			particleSystems[i].Play();
		}
		for (int i = 0; i < exhaustEffects.Length; ++i) {
			exhaustEffects[i].gameObject.SetActive(true);
			exhaustEffects[i].Play(boostColor);
		}
		state = State.Enabled;
		timer = 0.0f;
	}

	private void StopEffects()
	{
		for (int i = 0; i < particleSystems.Length; ++i) {
			particleSystems[i].Stop();
		}
		for (int i = 0; i < exhaustEffects.Length; ++i) {
			exhaustEffects[i].Stop();
		}
		// Stopped systems stay active so their emitted particles can fade out; DisableEffects
		// deactivates them once the timer runs out.
		state = State.WaitingToDissipate;
		timer = 0.0f;
	}
	private void DisableEffects()
	{
		state = State.Disabled;
		for (int i = 0; i < particleSystems.Length; ++i) {
			particleSystems[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < exhaustEffects.Length; ++i) {
			exhaustEffects[i].gameObject.SetActive(false);
		}
	}

	public void PlayExhaustFlame(float time, Color color)
	{
		if (state == State.Enabled) {
			return;
		}
		state = State.WaitingToDissipate;
		// Starts the timer partway so the objects are disabled time + 0.1 seconds later. With
		// timeToDissipateEffects 1.0 and time 0.3, the timer starts at 0.6 and reaches 1.0 after
		// 0.4 seconds. The early return above leaves a running boost untouched.
		timer = timeToDissipateEffects - (time + 0.1f);

		// turn on exhaust effects and play
		for (int i = 0; i < exhaustEffects.Length; ++i) {
			exhaustEffects[i].gameObject.SetActive(true);
			exhaustEffects[i].TintColor = color;
			exhaustEffects[i].Play(time);
		}
	}

	private void UpdateWaitingToDissipate(float dt)
	{
		timer += dt;
		float normalizedTimer = Mathf.Clamp01(timer / timeToDissipateEffects);
		// Clamp01 makes this exact equality hold once timer reaches timeToDissipateEffects.
		if (normalizedTimer == 1.0f) {
			DisableEffects();
		}

		// disable fire trails
		for (int i = 0; i < fireTrailEffects.Length; ++i) {
			fireTrailEffects[i].Stop();
		}
	}

	private void UpdateEnabled(float dt)
	{
		bool showFireTrails = car.groundSpeed > minSpeedToShowFireSkidmarks;
		for (int i = 0; i < fireTrailEffects.Length; ++i) {
			bool showWheelTrail = showFireTrails && car.wheels[i].collider.IsGrounded;
			// Play and Stop are called only when the wanted state changes, so a playing trail is
			// not restarted every frame.
			if (fireTrailEffects[i].isPlaying == false && showWheelTrail == true) {
				fireTrailEffects[i].Play();
			}
			else if (fireTrailEffects[i].isPlaying == true && showWheelTrail == false) {
				fireTrailEffects[i].Stop();
			}
		}
	}

	public void OnStartBoost(Car car)
	{
		StartEffects();
	}

	public void OnStopBoost(Car car)
	{
		StopEffects();
	}
}
} // namespace Vehicle
