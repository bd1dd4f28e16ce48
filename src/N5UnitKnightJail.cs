/*
 * Jail block that frees a knight. On death it broadcasts removal and, while spawnKnight is set,
 * rolls a knight id from the inspector percentages and broadcasts a spawn at its position. Hitting
 * the wall instead launches it with physics, takes it out of the tile buffer and returns it to the
 * pool after 2.5 s. Each enable restores the local rotation stored in Awake and sets spawnKnight
 * again, so a reused pooled object starts with its original rotation and can spawn a knight.
 */
using System;
using System.Collections;
using UnityEngine;

public class N5UnitKnightJail : N5UnitBlock
{
	public int testNumber = 1000000;

	public string sep00 = "-----------------------------------------------------";

	/// <summary>
	/// Returned when the roll passes every threshold; with the default weights that covers rolls
	/// 9200 to 9999, 8% of outcomes.
	/// </summary>
	public int defaultSpawnKnight = 10001;

	public string sep01 = "-----------------------------------------------------";

	/// <summary>
	/// Weights in percent, which DetermineKnightIdByChance turns into hundredths; by default the
	/// first is 50% and each of the other 21 is 2%, 92% in all.
	/// </summary>
	public float spawnPercent_10001 = 50f;

	public float spawnPercent_10002 = 2f;

	public float spawnPercent_10003 = 2f;

	public float spawnPercent_10004 = 2f;

	public float spawnPercent_10005 = 2f;

	public string sep02 = "-----------------------------------------------------";

	public float spawnPercent_20001 = 2f;

	public float spawnPercent_20002 = 2f;

	public float spawnPercent_20003 = 2f;

	public float spawnPercent_20004 = 2f;

	public float spawnPercent_20005 = 2f;

	public string sep03 = "-----------------------------------------------------";

	public float spawnPercent_20011 = 2f;

	public float spawnPercent_20012 = 2f;

	public float spawnPercent_20013 = 2f;

	public float spawnPercent_20014 = 2f;

	public float spawnPercent_20015 = 2f;

	public string sep04 = "-----------------------------------------------------";

	public float spawnPercent_20021 = 2f;

	public float spawnPercent_20022 = 2f;

	public float spawnPercent_20023 = 2f;

	public float spawnPercent_20024 = 2f;

	public float spawnPercent_20025 = 2f;

	public string sep05 = "-----------------------------------------------------";

	public float spawnPercent_20031 = 2f;

	public float spawnPercent_20032 = 2f;

	[HideInInspector]
	public bool spawnKnight = true;

	private const float constCollideSkipTime = 0.1f;

	public bool testSpawnChance;

	private Quaternion localRotation;

	private float prevCollideTime;

	private void Awake()
	{
		base.Awake();
		// Captured once so that OnEnable can undo the spin applied in CRASH_WALL_STATE.
		this.localRotation = base.transform.localRotation;
	}

	private void OnEnable()
	{
		base.OnEnable();
		base.transform.localRotation = this.localRotation;
		this.spawnKnight = true;
	}

	private void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
	}

	private void OnCollisionEnter(Collision inCollider)
	{
		base.OnCollisionEnter(inCollider);
		if (inCollider.contacts.Length == 0)
		{
			return;
		}
		if (Time.realtimeSinceStartup - this.prevCollideTime > constCollideSkipTime)
		{
			N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
			this.prevCollideTime = Time.realtimeSinceStartup;
		}
	}

	private IEnumerator READY_STATE()
	{
		while (this.m_State == N5UnitBlock.BlockState.READY)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	private IEnumerator ALIVE_STATE()
	{
		while (this.m_State == N5UnitBlock.BlockState.ALIVE)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	private IEnumerator DEAD_STATE()
	{
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", new object[]
		{
			this,
			true
		});
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		// The flag is reset to true on every enable; a false value skips only the spawn, not the
		// rest of the death.
		if (this.spawnKnight)
		{
			int knightId = this.DetermineKnightIdByChance();
			LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", new object[]
			{
				this.transformCache.position,
				knightId
			});
		}
		foreach (N5FxControl n5FxControl in this.arrayFx)
		{
			n5FxControl.Stop();
		}
		while (this.m_State == N5UnitBlock.BlockState.DEAD)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	private IEnumerator CRASH_WALL_STATE()
	{
		// Tweens are removed first so that none keeps driving the transform once the rigidbody
		// turns dynamic.
		LsUtiliTween.RemoveTweenRecursive(base.gameObject);
		float spin = 100f;
		this.rigidBodyCache.isKinematic = false;
		this.rigidBodyCache.useGravity = true;
		// Launches at 60 units/s upward and 60 forward in world space while spinning at 100 rad/s
		// about y; the maximum is raised so this spin is not clamped.
		this.rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;
		this.rigidBodyCache.angularVelocity = new Vector3(0f, spin, 0f);
		this.rigidBodyCache.maxAngularVelocity = spin;
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		// The block leaves the tile buffer here rather than through EVENT_REMOVE_ENEMY, and keeps
		// flying until it is pooled.
		LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", new object[]
		{
			this
		});
		yield return new WaitForSeconds(2.5f);
		LsObjectPool.Static.Return(base.gameObject);
		yield break;
	}

	public int DetermineKnightIdByChance()
	{
		// Each percentage times 100 is truncated to an int and added to a running total, giving
		// cumulative thresholds out of 10000; e.g. the defaults give 5000 for 10001, 5200 for
		// 10002 and 5400 for 10003.
		int upTo10001 = (int)(this.spawnPercent_10001 * 100f);
		int upTo10002 = (int)(this.spawnPercent_10002 * 100f) + upTo10001;
		int upTo10003 = (int)(this.spawnPercent_10003 * 100f) + upTo10002;
		int upTo10004 = (int)(this.spawnPercent_10004 * 100f) + upTo10003;
		int upTo10005 = (int)(this.spawnPercent_10005 * 100f) + upTo10004;
		int upTo20001 = (int)(this.spawnPercent_20001 * 100f) + upTo10005;
		int upTo20002 = (int)(this.spawnPercent_20002 * 100f) + upTo20001;
		int upTo20003 = (int)(this.spawnPercent_20003 * 100f) + upTo20002;
		int upTo20004 = (int)(this.spawnPercent_20004 * 100f) + upTo20003;
		int upTo20005 = (int)(this.spawnPercent_20005 * 100f) + upTo20004;
		int upTo20011 = (int)(this.spawnPercent_20011 * 100f) + upTo20005;
		int upTo20012 = (int)(this.spawnPercent_20012 * 100f) + upTo20011;
		int upTo20013 = (int)(this.spawnPercent_20013 * 100f) + upTo20012;
		int upTo20014 = (int)(this.spawnPercent_20014 * 100f) + upTo20013;
		int upTo20015 = (int)(this.spawnPercent_20015 * 100f) + upTo20014;
		int upTo20021 = (int)(this.spawnPercent_20021 * 100f) + upTo20015;
		int upTo20022 = (int)(this.spawnPercent_20022 * 100f) + upTo20021;
		int upTo20023 = (int)(this.spawnPercent_20023 * 100f) + upTo20022;
		int upTo20024 = (int)(this.spawnPercent_20024 * 100f) + upTo20023;
		int upTo20025 = (int)(this.spawnPercent_20025 * 100f) + upTo20024;
		int upTo20031 = (int)(this.spawnPercent_20031 * 100f) + upTo20025;
		int upTo20032 = (int)(this.spawnPercent_20032 * 100f) + upTo20031;
		// The int overload of Range excludes its upper bound, and the remainder keeps the roll in
		// 0 to 9999 to match the thresholds.
		int roll = UnityEngine.Random.Range(0, int.MaxValue) % 10000;
		// The first threshold above the roll wins, e.g. roll 5100 is not below 5000 but is below
		// 5200, so 10002 is returned. A zero weight gives an empty band, and once the total
		// reaches 10000 the default is never reached.
		if (roll < upTo10001)
		{
			return 10001;
		}
		if (roll < upTo10002)
		{
			return 10002;
		}
		if (roll < upTo10003)
		{
			return 10003;
		}
		if (roll < upTo10004)
		{
			return 10004;
		}
		if (roll < upTo10005)
		{
			return 10005;
		}
		if (roll < upTo20001)
		{
			return 20001;
		}
		if (roll < upTo20002)
		{
			return 20002;
		}
		if (roll < upTo20003)
		{
			return 20003;
		}
		if (roll < upTo20004)
		{
			return 20004;
		}
		if (roll < upTo20005)
		{
			return 20005;
		}
		if (roll < upTo20011)
		{
			return 20011;
		}
		if (roll < upTo20012)
		{
			return 20012;
		}
		if (roll < upTo20013)
		{
			return 20013;
		}
		if (roll < upTo20014)
		{
			return 20014;
		}
		if (roll < upTo20015)
		{
			return 20015;
		}
		if (roll < upTo20021)
		{
			return 20021;
		}
		if (roll < upTo20022)
		{
			return 20022;
		}
		if (roll < upTo20023)
		{
			return 20023;
		}
		if (roll < upTo20024)
		{
			return 20024;
		}
		if (roll < upTo20025)
		{
			return 20025;
		}
		if (roll < upTo20031)
		{
			return 20031;
		}
		if (roll < upTo20032)
		{
			return 20032;
		}
		// Rolls at or above the final total fall back here, e.g. 9500 with the defaults yields
		// 10001 again, so 10001 comes out 58% of the time overall.
		return this.defaultSpawnKnight;
	}
}
