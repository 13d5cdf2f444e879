/*
 * Drifts a cloud at a constant velocity and wraps it to the opposite edge when it leaves a
 * rectangle scaled from the level bounds by the cloud's depth.
 */
using UnityEngine;

public class CloudMovement : MonoBehaviour {
	private Vector2 minLimit = new Vector2(-1000.0f, -1000.0f);
	private Vector2 maxLimit = new Vector2(1000.0f, 1000.0f);
    public const float CamPosZ = -50.0f;
	public Vector2 vel = new Vector2(1.0f, 0.0f);
    public float limitFactor = 1.2f;
	
	void Update () {
		float deltaTime = Time.deltaTime;

		Vector3 pos = transform.position;
		pos.x += deltaTime * vel.x;
		pos.y += deltaTime * vel.y;

		if (pos.x < minLimit.x) {
			pos.x = maxLimit.x;
		} else if (pos.x > maxLimit.x) {
			pos.x = minLimit.x;
		}

		if (pos.y < minLimit.y) {
			pos.y = maxLimit.y;
		} else if (pos.y > maxLimit.y) {
			pos.y = minLimit.y;
		}
		transform.position = pos;
	}

    public void SetLevelManager(LevelManager levelMgr)
    {
        float currPosZ = transform.position.z;
        // Depth is measured from the camera plane at z -50: a cloud at z 50 gives (50+50)/50 = 2,
        // times limitFactor 1.2 gives limits 2.4 times the level bounds; until this runs the
        // limits stay at ±1000.
        float cloudScale = (currPosZ - CamPosZ)/Mathf.Abs(CamPosZ);
        float factor = cloudScale*limitFactor;

        minLimit = factor*levelMgr.boundsMin;
        maxLimit = factor*levelMgr.boundsMax;
    }
}
