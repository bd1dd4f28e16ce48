/*
 * Plays a short debris burst from a pooled object. Crash puts each rigidbody back at the local
 * pose recorded in Awake and throws it with random sideways, upward and spin speeds plus the
 * impact vector times 5. Update returns the object to LsObjectPool once more than one second has
 * passed.
 */
using UnityEngine;

public class N5Crash : MonoBehaviour
{
	public Rigidbody[] arrayRigidBody;

	float elapsedTime;
	Quaternion[] arrayOriginLocalRotate;
	Vector3[] arrayOriginLocalPosition;

	void Awake ()
	{
		arrayOriginLocalPosition = new Vector3[arrayRigidBody.Length];
		arrayOriginLocalRotate = new Quaternion[arrayRigidBody.Length];
		
		for (int i = 0; i < arrayRigidBody.Length; i++)
		{
			arrayOriginLocalPosition[i] = arrayRigidBody[i].transform.localPosition;
			arrayOriginLocalRotate[i] = arrayRigidBody[i].transform.localRotation;
		}
	}

	void OnEnable ()
	{
	}

	void Update ()
	{
		elapsedTime += Time.deltaTime;
		if (elapsedTime > 1)
			LsObjectPool.Static.Return (gameObject);
	}

	public void Crash (Vector3 inImpactVector)
	{
		float range = 5;
		float range_rotate = 640;
		// Resetting the timer here restarts the one-second return countdown each time the pooled
		// object is reused.
		elapsedTime = 0;
		for (int i = 0; i < arrayRigidBody.Length; i++)
		{
			arrayRigidBody[i].transform.localPosition = arrayOriginLocalPosition[i];
			arrayRigidBody[i].transform.localRotation = arrayOriginLocalRotate[i];
			// Example: an impact of (1,0,0) adds 5 to a random x in -5..5, giving x from 0 to 10,
			// while upward speed stays 10 to 35.
			arrayRigidBody[i].velocity = new Vector3(Random.Range(-range, range), Random.Range(10f, 35f), Random.Range(-range, range)) + inImpactVector * range * 1;
			arrayRigidBody[i].angularVelocity = new Vector3(Random.Range(-range_rotate, range_rotate), Random.Range(-range_rotate, range_rotate), Random.Range(-range_rotate, range_rotate));
		}
	}
}
