/*
 * Rotates the world cube so the selected chapter's marker faces along -Z, blending from the
 * current rotation over transitionDuration. It registers itself with ObjectTracker so others can
 * find it, and hides its own object in Start.
 */
using UnityEngine;

public class WorldMapController : MonoBehaviour {
	#region Inspector Assigned
	public Transform[] chapterMarkers = new Transform[GameConstants.NumChapters];
	public Transform cubeWorld;
	public float transitionDuration = 0.5f;
	public InterpolationType transitionInterpType;
	#endregion

	#region Private Members
	private int selectedChapter = -1;
	private TimedFloatInterpolator interpolator;
	private Quaternion iniRot = Quaternion.identity;
	private Quaternion endRot = Quaternion.identity;
	#endregion

	#region MonoBehaviour Methods
	private void Awake() {
		// Registered in Awake, so it can be looked up even while its object is inactive after
		// Start.
		ObjectTracker.RegisterObject<WorldMapController>(this);
	}

	private void OnDestroy() {
		ObjectTracker.UnregisterObject<WorldMapController>(this);
	}

	private void Start() {
		interpolator = new TimedFloatInterpolator(transitionInterpType);

		// Deactivating stops Update, so the rotation is applied only while something keeps the
		// object active.
		gameObject.SetActive(false);
	}

	private void Update() {
		float dt = Time.deltaTime;

		if(interpolator.Active) {
			float t = interpolator.Update(dt);
			Quaternion localRot = Quaternion.Slerp(iniRot, endRot, t);
			cubeWorld.localRotation = localRot;
		}
	}
	#endregion

	public void SelectChapter(int index) {
		DebugUtils.Assert(index >= 0 && index < chapterMarkers.Length, "Can't find a marker for this chapter!");
		if(index < 0 || index >= chapterMarkers.Length) {
			return;
		}

		// Selecting the current chapter again does not restart the transition.
		if(selectedChapter == index) {
			return;
		}

		selectedChapter = index;

		Vector3 localPos = chapterMarkers[index].localPosition.normalized;
		// The end rotation turns the marker's direction onto -Z; only the direction counts,
		// because the position is normalized.
		endRot = Quaternion.FromToRotation(localPos, new Vector3(0.0f, 0.0f, -1.0f));
		// Starting from the current rotation makes a change during a transition continue smoothly,
		// with no jump.
		iniRot = cubeWorld.localRotation;
		interpolator.Init(0.0f, 1.0f, transitionDuration);
	}
}
