/*
 * Normal enemy block. It plays a throttled hit effect on collisions, broadcasts its foothold
 * material on enable and takes foothold textures through EVENT_APPLY_FOOTHOLD_MATERIAL. On death
 * it broadcasts kill, removal, sound and experience events and stops its effects. On hitting the
 * wall it plays an explosion, broadcasts the configured normal-mob damage, shakes the camera and
 * is removed with a false flag instead of true.
 */
using System.Collections;
using UnityEngine;

public class N5UnitEnemy01 : N5UnitBlock
{
	private const float constCollideSkipTime = 0.25f;

	private float prevCollideTime;

	private void Awake()
	{
		base.Awake();
		LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_MATERIAL", this);
	}

	private void OnEnable()
	{
		base.OnEnable();
		LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", new object[]
		{
			this.materialFoothold
		});
	}

	private void Start()
	{
		base.Start();
	}

	private void OnDestroy()
	{
		base.OnDestroy();
		LsEventListener.RemoveListener(this);
	}

	private void OnCollisionEnter(Collision inCollider)
	{
		base.OnCollisionEnter(inCollider);
		if (inCollider.contacts.Length == 0)
		{
			return;
		}
		// Real time since startup ignores the time scale, so the 0.25 s gap holds even during
		// slowed time; at most one hit effect plays per gap.
		if (Time.realtimeSinceStartup - this.prevCollideTime > constCollideSkipTime)
		{
			N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
			this.prevCollideTime = Time.realtimeSinceStartup;
		}
	}

	private void EVENT_APPLY_FOOTHOLD_MATERIAL(Texture textureFoothold)
	{
		// Inactive blocks keep their current texture; a missing material is skipped as well.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (this.materialFoothold)
		{
			this.materialFoothold.SetTexture("_MainTex", textureFoothold);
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
		LsEventListener.Broadcast("EVENT_KILL_ENEMY", new object[]
		{
			this
		});
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", new object[]
		{
			this,
			true
		});
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		LsEventListener.Broadcast("EVENT_ADD_EXP", new object[]
		{
			base.GetLevel(),
			this.transformCache.position
		});
		foreach (N5FxControl n5FxControl in this.arrayFx)
		{
			n5FxControl.Stop();
		}
		// Stays here until the state changes elsewhere, then hands off through NextState.
		while (this.m_State == N5UnitBlock.BlockState.DEAD)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	private IEnumerator CRASH_WALL_STATE()
	{
		// The effect sits 3.5 units behind, 5 up and half of (sizeOfTileX - 1) to the left, e.g. 1
		// unit to the left for a 3-tile block.
		Vector3 effectPosition = this.transformCache.position - this.transformCache.forward * 3.5f + this.transformCache.up * 5f - this.transformCache.right * (this.sizeOfTileX - 1) * 0.5f;
		N5FxControl.PlayOnce("CFXM_Explosion", effectPosition, 0.5f);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", new object[]
		{
			SOUND_FX.MOB_DEATH
		});
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", new object[]
		{
			N5Config.Static.GetDamageMobNormal()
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
