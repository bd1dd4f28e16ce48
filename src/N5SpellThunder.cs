/*
 * Plays a thunder spell. ACTIVE_STATE creates four sub effects near the ±10 x/z corners of a point
 * 5 units ahead of the camera and one main effect near that point, each jittered randomly by up to
 * 2.5 units. Each effect is created inactive, one per frame, and they are then revealed 0.15 s
 * apart, each with a sound. After delayDamage * 1.5 s the camera shakes and every enemy takes
 * damage once. The state then holds until duration has passed or the state changes elsewhere, and
 * the camera is restored before advancing.
 */
using UnityEngine;
using System.Collections;

public class N5SpellThunder : N5Spell {
	public float delayDamage = 1;

	public GameObject fireMeteor;
	public GameObject fireMeteorSub;
	N5EnemyForce enemyForece;

	void Awake() {
		enemyForece = GetComponent<N5EnemyForce>();
	}
	IEnumerator READY_STATE() {
		Goto(SpellState.ACTIVE);
		yield return null;
	}
	IEnumerator ACTIVE_STATE() {
		// On Active
		onActive = true;

		// Create Thounder
		Vector3 electricSpawnPosition = Camera.main.transform.position+ Vector3.forward*5.0f;
		// Each effect is created hidden, one per frame, and only shown in the reveal sequence
		// below.
		GameObject objectMeteor0 = (GameObject)Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(10, 0.0f, 10 ) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor0.SetActive(false);
		yield return null;

		GameObject objectMeteor = (GameObject)Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(-10, 0.0f, 10 ) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor.SetActive(false);
		yield return null;
	
		GameObject objectMeteor2 = (GameObject)Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(-10, 0.0f, -10 ) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor2.SetActive(false);
		yield return null;

		GameObject objectMeteor3 = (GameObject)Instantiate(fireMeteorSub, electricSpawnPosition + new Vector3(10, 0.0f, -10 ) + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor3.SetActive(false);
		yield return null;

		GameObject objectMeteor4 = (GameObject)Instantiate(fireMeteor, electricSpawnPosition + Random.insideUnitSphere * 2.5f, Quaternion.identity);
		objectMeteor4.SetActive(false);
		yield return null;

		objectMeteor0.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds (0.15f);

		objectMeteor.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds (0.15f);

		objectMeteor2.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds (0.15f);

		objectMeteor3.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		yield return new WaitForSeconds (0.15f);

		objectMeteor4.SetActive(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_METEO);
		// With the default delayDamage of 1, damage lands 1.5 s after the last reveal, which is
		// 2.1 s after the first reveal.
		yield return new WaitForSeconds (delayDamage*1.5f);

		// Camara Animation
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		orbitCamera.enabled = false;
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one*0.15f, 1.25f);

		// Damage all
		int damage = N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel);
		// Damage is never below 1, so a table value of 0 still deals 1.
		damage = (damage >= 1) ? damage : 1;
		enemyForece.DamageAll(damage, N5UnitBlock.DamagedBy.THUNDER);

		// Wait for end
		float timeAccum = 0;
		// The loop ends in one of two ways. If timeAccum passes duration, END is queued. If
		// m_State changes elsewhere, the loop stops without queuing END, and NextState uses
		// whatever next state was already set.
		while(m_State == SpellState.ACTIVE) {
			// Check Time Finish
			if(timeAccum > duration) {
				SetNextState(SpellState.END);
				break;
			}
			timeAccum += Time.deltaTime;
			yield return null;
		}

		// Camera Animation
		orbitCamera.enabled = true;
		// Runs after the camera is re-enabled, so the camera is restored on both exit paths of the
		// loop.
		NextState();
	}
	IEnumerator END_STATE() {
		Goto(SpellState.DEACTIVE);
		yield return null;
	}
}
