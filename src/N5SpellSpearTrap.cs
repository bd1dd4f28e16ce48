/*
 * Runs a spear trap spell as a state machine. An event picks the tile column and moves the trap
 * over it, and ACTIVE_STATE replays the trap's position tweens, makes the enemies on that column
 * jump, waits 0.75 s, then deals damage based on the princess level. READY leads to ACTIVE, then
 * END, then DEACTIVE. Awake caches enemyForce and the tween start points, which both the event
 * handler and ACTIVE_STATE depend on.
 */
using UnityEngine;
using System.Collections;

public class N5SpellSpearTrap : N5Spell {
	public GameObject objectTrap;
	private int demageTileX;

	private N5EnemyForce enemyForce;
	private TweenPosition[] arrayTweenPosition;
	private Vector3[] arrayFirstPosition;
	
	void Awake() {
		LsEventListener.AddListener("EVENT_RECENT_SPEAR_POSITION_X", this);

		// The from value of each child tween is saved so ACTIVE_STATE can snap each spear back to
		// its start before the tween replays.
		arrayTweenPosition = objectTrap.GetComponentsInChildren<TweenPosition>();
		arrayFirstPosition = new Vector3[arrayTweenPosition.Length];
		for(int i=0; i<arrayTweenPosition.Length; i++) {
			arrayFirstPosition[i] = arrayTweenPosition[i].from;
		}

		enemyForce = GetComponent<N5EnemyForce>();
	}
	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}

	void EVENT_RECENT_SPEAR_POSITION_X(int inTileX) {
		Vector3 position = objectTrap.transform.position;
		// Converts a tile column to world x. For example, tile 3 gives leftTop.x + 3 *
		// constTileWidth + 2.
		position.x = enemyForce.leftTop.position.x + inTileX * N5EnemyForce.constTileWidth + 2;
		objectTrap.transform.position = position;
		// ACTIVE_STATE reads this column for both the jump and the damage call, so the most recent
		// event decides which column is hit.
		demageTileX = inTileX;
	}

	IEnumerator READY_STATE() {
		SetNextState(SpellState.ACTIVE);
		NextState();
		yield return null;
	}
	IEnumerator ACTIVE_STATE() {
		// Camera Animation
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
		orbitCamera.enabled = false;
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one*0.075f, 2f);

		// On Active
		onActive = true;
		objectTrap.SetActive(true);

		// Restart All Tween Manually
		for(int i=0; i<arrayTweenPosition.Length; i++) {
			arrayTweenPosition[i].ResetToBeginning();
			arrayTweenPosition[i].Play(true);
			// The tween is reset and replayed before the position is forced, so the spear starts
			// at its cached start point even if an earlier run left it elsewhere.
			arrayTweenPosition[i].transform.localPosition = arrayFirstPosition[i];
		}

		// Begin Paralyzed
		enemyForce.JumpBySpearTrap(demageTileX);

		// Sound FX
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_TRAP);

		// Wait Trap Start
		yield return new WaitForSeconds(0.75f);

		// Index of Trap Damage
		int damage = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
		// Damage is never below 1. A table value of 0 or less becomes 1.
		damage = (damage >= 1) ? damage : 1;
		enemyForce.DamageBySpearTrap(damage, demageTileX);

		// Wait Trap End
		yield return new WaitForSeconds(1.0f);
		objectTrap.SetActive(false);

		// Camera Animation
		orbitCamera.enabled = true;
		// Puts the "level" layer back into the camera mask, which CoroutineSpellStart clears for
		// METHO spells.
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("level");

		SetNextState(SpellState.END);
		NextState();
	}
	IEnumerator END_STATE() {
		Goto(SpellState.DEACTIVE);
		yield return null;
	}
}
