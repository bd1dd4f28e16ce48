/*
 * Keeps bodies from creeping along a wall: on each collision, a body whose z speed is below a
 * threshold gets one more unit of speed in its current z direction. The threshold is 3.25, or 3.25
 * times speedIncreaseRatio while EVENT_UNIT_SPEEDUP is on; with a ratio of 3 that is 9.75.
 */
using UnityEngine;

public class N5CollideWall : MonoBehaviour
{
	bool speedup = false;
	float checkValue;
	float checkValueSpeedup;

	void Awake ()
	{
		LsEventListener.AddListener("EVENT_UNIT_SPEEDUP", this);
		checkValue = 3.25f;
		checkValueSpeedup = 3.25f * N5Config.Static.speedIncreaseRatio;
	}

	void OnDestroy ()
	{
		LsEventListener.RemoveListener (this);
	}

	void EVENT_UNIT_SPEEDUP (bool inEnable)
	{
		speedup = inEnable;
	}

	void OnCollisionEnter(Collision inCollider)
	{
		var velocity = inCollider.rigidbody.velocity;
		
		if (Mathf.Abs(velocity.z) < (!speedup ? checkValue : checkValueSpeedup))
		{
			// A z speed of exactly 0 is left unchanged, since there is no direction to push.
			if (velocity.z > 0)
			{
				velocity.z += 1;
			}
			else if (velocity.z < 0)
			{
				velocity.z -= 1;
			}
			inCollider.rigidbody.velocity = velocity;
		}
	}
}
