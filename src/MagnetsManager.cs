/*
 * Sorts every BaseMagnet in the scene into background and foreground arrays once, at Start. Radius
 * queries then search only the array on the same plane as the query point. Magnets created after
 * Start are never included. Awake registers the manager with ObjectTracker for lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public class MagnetsManager : MonoBehaviour {
	
	private BaseMagnet[] bgMagnets;
	private BaseMagnet[] fgMagnets;

	// Use this for initialization
	void Awake () {
		ObjectTracker.RegisterObject(this);
	}
	
	void OnDestroy() {
		ObjectTracker.UnregisterObject(this);
	}
	
	void Start() {
		Init();
	}

	private void Init() {
		BaseMagnet[] magnets = FindObjectsOfType<BaseMagnet>();
		
		List<BaseMagnet> bgMagnetsList = new List<BaseMagnet>();
		List<BaseMagnet> fgMagnetsList = new List<BaseMagnet>();
		for (int i = 0; i < magnets.Length; i++) {
			BaseMagnet magnet = magnets[i];
			if (BackgroundController.IsBackground(magnet.transform)) {
				bgMagnetsList.Add(magnet);
			}
			else {
				fgMagnetsList.Add(magnet);
			}
		}
		
		bgMagnets = bgMagnetsList.ToArray();
		fgMagnets = fgMagnetsList.ToArray();
	}
	
	public int FindMagnetsInCircle(Vector3 pos, 
									float radius, 
									ref List<BaseMagnet> outMagnets) {
		BaseMagnet[] magnetsToUse;
		if (BackgroundController.IsBackground(pos)) {
			magnetsToUse = bgMagnets;
		}
		else {
			magnetsToUse = fgMagnets;
		}
		
		// The caller's list is reused. It is cleared first, so results never build up across
		// calls.
		outMagnets.Clear();

		// Comparing squared distances avoids a square root. The strict < leaves out a magnet lying
		// exactly on the circle's edge.
		float radiusSqr = radius * radius;
		for (int i = 0; i < magnetsToUse.Length; i++) {
			BaseMagnet magnet = magnetsToUse[i];
			float distSqr = (pos - magnet.transform.position).sqrMagnitude;
			if (distSqr < radiusSqr) {
				outMagnets.Add(magnet);
			}
		}

		return outMagnets.Count;
	}
}
