/*
 * Boss enemy block. It plays a throttled hit effect only while its health is above zero. Its death
 * adds a boss-kill event, a time slowdown and a good-message event to the usual broadcasts. A wall
 * crash applies the configured boss damage. In CHALLENGE mode its death also broadcasts damage
 * across a region.
 */
using System.Collections;
using UnityEngine;

public class N5UnitEnemyBoss : N5UnitBlock
{
	private const float constCollideSkipTime = 0.1f;

	private float prevCollideTime;

	private void Awake()
	{
		base.Awake();
	}

	private void OnEnable()
	{
		base.OnEnable();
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
		// No hit effect once health reaches zero, even though collisions still arrive.
		if (this.health <= 0)
		{
			return;
		}
		// Uses a shorter 0.1 s gap than the normal mob, measured in real time so the time scale
		// does not change it.
		if (Time.realtimeSinceStartup - this.prevCollideTime > constCollideSkipTime)
		{
			N5FxControl.PlayOnce("CFXM_Hit_Boss", inCollider.contacts[0].point, 0.5f);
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
		LsEventListener.Broadcast("EVENT_KILL_ENEMY_BOSS", new object[]
		{
			this,
			0f
		});
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", new object[]
		{
			this,
			true
		});
		N5Application.Static.SlowTime(1f, 0.2f);
		LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", new object[]
		{
			base.transform.position
		});
		LsEventListener.Broadcast("EVENT_ADD_EXP", new object[]
		{
			base.GetLevel(),
			this.transformCache.position
		});
		if (N5GameMaster.gameMode == GameMode.CHALLENGE)
		{
			// Only CHALLENGE mode sends this, with the maximum int as the amount and the boss's
			// tileZ.
			LsEventListener.Broadcast("EVENT_DAMAGE_ALL_REGION", new object[]
			{
				int.MaxValue,
				2,
				this.tileZ
			});
		}
		foreach (N5FxControl n5FxControl in this.arrayFx)
		{
			n5FxControl.Stop();
		}
		// Waits while DEAD, then hands off through NextState.
		while (this.m_State == N5UnitBlock.BlockState.DEAD)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	private IEnumerator CRASH_WALL_STATE()
	{
		// Same offset as the other blocks: 3.5 back, 5 up and (sizeOfTileX - 1) / 2 to the left.
		Vector3 EFFECT_POS = this.transformCache.position - this.transformCache.forward * 3.5f + this.transformCache.up * 5f - this.transformCache.right * (this.sizeOfTileX - 1) * 0.5f;
		N5FxControl.PlayOnce("CFXM_Explosion", EFFECT_POS, 0.5f);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", new object[]
		{
			N5Config.Static.damageMobBoss
		});
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1f);
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", new object[]
		{
			this,
			false
		});
		yield return null;
		yield break;
	}
}
