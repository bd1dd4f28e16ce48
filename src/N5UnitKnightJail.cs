using System;
using System.Collections;
using UnityEngine;

public class N5UnitKnightJail : N5UnitBlock
{
	public int testNumber = 1000000;

	public string sep00 = "-----------------------------------------------------";

	public int defaultSpawnKnight = 10001;

	public string sep01 = "-----------------------------------------------------";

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
		if (Time.realtimeSinceStartup - this.prevCollideTime > 0.1f)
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
		if (this.spawnKnight)
		{
			int num = this.DetermineKnightIdByChance();
			LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_IN_FIELD", new object[]
			{
				this.transformCache.position,
				num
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
		LsUtiliTween.RemoveTweenRecursive(base.gameObject);
		float num = 100f;
		this.rigidBodyCache.isKinematic = false;
		this.rigidBodyCache.useGravity = true;
		this.rigidBodyCache.velocity = new Vector3(0f, 1f, 1f) * 60f;
		this.rigidBodyCache.angularVelocity = new Vector3(0f, num, 0f);
		this.rigidBodyCache.maxAngularVelocity = num;
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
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
		int num = (int)(this.spawnPercent_10001 * 100f);
		int num2 = (int)(this.spawnPercent_10002 * 100f) + num;
		int num3 = (int)(this.spawnPercent_10003 * 100f) + num2;
		int num4 = (int)(this.spawnPercent_10004 * 100f) + num3;
		int num5 = (int)(this.spawnPercent_10005 * 100f) + num4;
		int num6 = (int)(this.spawnPercent_20001 * 100f) + num5;
		int num7 = (int)(this.spawnPercent_20002 * 100f) + num6;
		int num8 = (int)(this.spawnPercent_20003 * 100f) + num7;
		int num9 = (int)(this.spawnPercent_20004 * 100f) + num8;
		int num10 = (int)(this.spawnPercent_20005 * 100f) + num9;
		int num11 = (int)(this.spawnPercent_20011 * 100f) + num10;
		int num12 = (int)(this.spawnPercent_20012 * 100f) + num11;
		int num13 = (int)(this.spawnPercent_20013 * 100f) + num12;
		int num14 = (int)(this.spawnPercent_20014 * 100f) + num13;
		int num15 = (int)(this.spawnPercent_20015 * 100f) + num14;
		int num16 = (int)(this.spawnPercent_20021 * 100f) + num15;
		int num17 = (int)(this.spawnPercent_20022 * 100f) + num16;
		int num18 = (int)(this.spawnPercent_20023 * 100f) + num17;
		int num19 = (int)(this.spawnPercent_20024 * 100f) + num18;
		int num20 = (int)(this.spawnPercent_20025 * 100f) + num19;
		int num21 = (int)(this.spawnPercent_20031 * 100f) + num20;
		int num22 = (int)(this.spawnPercent_20032 * 100f) + num21;
		int num23 = UnityEngine.Random.Range(0, int.MaxValue) % 10000;
		if (num23 < num)
		{
			return 10001;
		}
		if (num23 < num2)
		{
			return 10002;
		}
		if (num23 < num3)
		{
			return 10003;
		}
		if (num23 < num4)
		{
			return 10004;
		}
		if (num23 < num5)
		{
			return 10005;
		}
		if (num23 < num6)
		{
			return 20001;
		}
		if (num23 < num7)
		{
			return 20002;
		}
		if (num23 < num8)
		{
			return 20003;
		}
		if (num23 < num9)
		{
			return 20004;
		}
		if (num23 < num10)
		{
			return 20005;
		}
		if (num23 < num11)
		{
			return 20011;
		}
		if (num23 < num12)
		{
			return 20012;
		}
		if (num23 < num13)
		{
			return 20013;
		}
		if (num23 < num14)
		{
			return 20014;
		}
		if (num23 < num15)
		{
			return 20015;
		}
		if (num23 < num16)
		{
			return 20021;
		}
		if (num23 < num17)
		{
			return 20022;
		}
		if (num23 < num18)
		{
			return 20023;
		}
		if (num23 < num19)
		{
			return 20024;
		}
		if (num23 < num20)
		{
			return 20025;
		}
		if (num23 < num21)
		{
			return 20031;
		}
		if (num23 < num22)
		{
			return 20032;
		}
		return this.defaultSpawnKnight;
	}
}
