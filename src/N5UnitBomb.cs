/*
 * An enemy block that, on death, broadcasts kill, removal, sound, experience and bomb-damage
 * events, and on reaching a wall plays an explosion, shakes the camera and deals damage. While
 * registered, it receives foothold texture events and applies them to its material. Each state
 * coroutine waits while m_State holds its state, then calls NextState.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class N5UnitBomb : N5UnitBlock
{
	void Awake()
	{
		base.Awake();

		// Registration here is undone by RemoveListener in OnDestroy.
		LsEventListener.AddListener("EVENT_APPLY_FOOTHOLD_MATERIAL", this);
	}

	void OnEnable()
	{
		base.OnEnable();

		LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_TEXTURE", materialFoothold);
	}

	new void Start()
	{
		base.Start();
	}

	new void OnDestroy()
	{
		base.OnDestroy();

		LsEventListener.RemoveListener(this);
	}

	const float constCollideSkipTime = 0.25f;
	float prevCollideTime = 0.0f;
	new void OnCollisionEnter(Collision inCollider)
	{
		base.OnCollisionEnter(inCollider);

		if (inCollider.contacts.Length < 1)
			return;

		// This limits hit effects to one per 0.25 s of real time: hits at 0.0 s and 0.1 s give one
		// effect, and another at 0.3 s plays again.
		if (Time.realtimeSinceStartup - prevCollideTime > constCollideSkipTime)
		{
			N5FxControl.PlayOnce("CFXM_Hit_NormalMob", inCollider.contacts[0].point, 0.5f);
			prevCollideTime = Time.realtimeSinceStartup;
		}
	}

	// Event callbacks ==================================================== begin
	void EVENT_APPLY_FOOTHOLD_MATERIAL(Texture textureFoothold)
	{
		// Inactive blocks or blocks without a material ignore the texture.
		if (gameObject.activeSelf == true && materialFoothold != null)
		{
			materialFoothold.SetTexture("_MainTex", textureFoothold);
		}
	}
	// Event callbacks -=================================================== end

	#region STATE_MACHINE
	IEnumerator READY_STATE()
	{
		while (m_State == BlockState.READY)
		{
			yield return null;
		}
		NextState();
	}

	IEnumerator ALIVE_STATE()
	{
		while (m_State == BlockState.ALIVE)
		{
			yield return null;
		}
		NextState();
	}

	IEnumerator DEAD_STATE()
	{
		LsEventListener.Broadcast("EVENT_KILL_ENEMY", this);
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		LsEventListener.Broadcast("EVENT_ADD_EXP", GetLevel(), transformCache.position);

		// The cast truncates, so level 7 with ratio 0.5 gives 3 damage.
		var damageExplosion = (int)(level * N5Config.Static.bombDamageRatio);
		LsEventListener.Broadcast("EVENT_DAMAGE_BY_BOMB", this, damageExplosion);

		foreach (var it in arrayFx)
		{
			it.Stop();
		}

		while (m_State == BlockState.DEAD)
		{
			yield return null;
		}
		NextState();
	}

	IEnumerator CRASH_WALL_STATE()
	{
		// The point sits 3.5 units behind and 5 above the block, shifted left by half of
		// (sizeOfTileX - 1), which is 1 unit when sizeOfTileX is 3.
		var positionExplosion = transformCache.position - transformCache.forward * 3.5f + transformCache.up * 5f - transformCache.right * (sizeOfTileX - 1) * 0.5f;
		N5FxControl.PlayOnce("CFXM_Explosion", positionExplosion, 0.5f);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_DEATH);
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.GetDamageMobNormal());
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 1.0f);
		LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", this, false);

		// The coroutine ends after one frame without calling NextState.
		yield return null;
	}
	#endregion
}
