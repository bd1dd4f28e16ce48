/*
 * Turns any unit carrying both a Rigidbody and N5UnitMyBase that enters its trigger toward the
 * tile's forward direction, with a bounce and a rate-limited hit effect. Awake stores the starting
 * rotation that OnEnable restores on each pooled reuse; the wall-crash state throws the tile
 * spinning and returns it to the pool.
 */
using System.Collections;
using UnityEngine;

public class N5UnitRedirector : N5UnitBlock
{
	[HideInInspector]
	public bool spawnKnight = true;
	[HideInInspector]
	public int rewardKnightId = -1;
	private const float constCollideSkipTime = 0.1f;
	private Quaternion localRotation;
	/// <summary>
	/// Real time of the last hit effect, so effects play at most once per 0.1 seconds.
	/// </summary>
	private float prevCollideTime;

	private void Awake()
	{
		base.Awake();
		localRotation = base.transform.localRotation;
	}

	private void OnEnable()
	{
		base.OnEnable();
		base.transform.localRotation = localRotation;
		spawnKnight = true;
	}

	private void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnTriggerEnter(Collider other)
	{
		Rigidbody body = other.gameObject.GetComponent<Rigidbody>();
		N5UnitMyBase knight = body ? body.GetComponent<N5UnitMyBase>() : null;
		if (body && knight)
		{
			Vector3 position = body.position;
			// The redirect point keeps the unit's own height and takes the tile's x and z.
			knight.Redirect(transformCache.forward, new Vector3(transformCache.position.x, position.y, transformCache.position.z));
			TweenScale tweenScale = TweenScale.Begin(graphicRoot, 0.1f, scaleBackupGraphic);
			// The graphic bounces from 92.5% of its stored scale back to full size.
			tweenScale.from = scaleBackupGraphic * 0.925f;
			tweenScale.method = UITweener.Method.BounceOut;
			if (Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
			{
				N5FxControl.PlayOnce("CFXM_Hit_NormalMob", position, 0.5f);
				prevCollideTime = Time.realtimeSinceStartup;
			}
		}
	}

	private IEnumerator READY_STATE()
	{
		// Polls each frame until another state is set, then hands over through NextState.
		while (m_State == N5UnitBlock.BlockState.READY)
		{
			yield return null;
		}
		NextState();
	}

	private IEnumerator ALIVE_STATE()
	{
		while (m_State == N5UnitBlock.BlockState.ALIVE)
		{
			yield return null;
		}
		NextState();
	}

	private IEnumerator CRASH_WALL_STATE()
	{
		LsUtiliTween.RemoveTweenRecursive(base.gameObject);
		float spin = 100f;
		rigidBodyCache.isKinematic = false;
		rigidBodyCache.useGravity = true;
		// Launches up and forward at about 84.9 units per second (60 times the square root of 2),
		// spinning at 100 radians per second.
		rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;
		rigidBodyCache.angularVelocity = new Vector3(0f, spin, 0f);
		rigidBodyCache.maxAngularVelocity = spin;
		LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", this);
		yield return new WaitForSeconds(2.5f);
		LsObjectPool.Static.Return(base.gameObject);
	}
}
