/*
 * Electric pet that reacts to player state events: ATTACK starts SEARCH, and STAGE_END returns it
 * to IDLE. SEARCH picks the first block in the enemy grid, starting from the deepest row. SKILL
 * then repeatedly plays the bolt on that block, deals attackDamage and waits out attackSpeed, and
 * goes back to SEARCH once the target is deactivated.
 */
using System.Collections;
using UnityEngine;

public class N5UnitPetEletric : N5UnitPetBase
{
	public N5UnitEletricBolt eletricBolt;
	public Vector3 positionOffset = new Vector3(0, 5f, 0);

	protected void Awake()
	{
		base.Awake();

		// Paired with RemoveListener in OnDestroy.
		LsEventListener.AddListener ("EVENT_PLAYER_STATE", this);
	}

	protected void OnDestroy()
	{
		LsEventListener.RemoveListener (this);
	}

	private void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
	{
		if (inState == N5UnitPlayer.PlayerState.ATTACK)
		{
			SetNextState (STATE.SEARCH);
		}

		if (inState == N5UnitPlayer.PlayerState.STAGE_END)
		{
			SetNextState (STATE.IDLE);
		}
	}

	protected IEnumerator SKILL_STATE()
	{
		while (m_State == STATE.SKILL)
		{
			// Uses real time, so the interval ignores Time.timeScale; attackSpeed counts from here
			// and includes bolt time, so with 2 s and a 0.6 s bolt the wait after damage is 1.4 s.
			float startTime = Time.realtimeSinceStartup;

			if (targetBlock.gameObject.activeSelf)
			{
				eletricBolt.Play ();
			}

			while (eletricBolt.gameObject.activeSelf)
			{
				if (targetBlock.gameObject.activeSelf == false)
				{
					SetNextState (STATE.SEARCH);
					break;
				}

				this.eletricBolt.transform.position = targetTransform.position + positionOffset;
				// Points the bolt along the line from the pet through the bolt, away from the pet.
				this.eletricBolt.transform.LookAt (this.eletricBolt.transform.position + this.eletricBolt.transform.position - this.transform.position);
				this.transform.LookAt (this.eletricBolt.transform, Vector3.up);
				yield return null;
			}

			if (targetBlock.gameObject.activeSelf == false)
			{
				SetNextState (STATE.SEARCH);
				// break leaves the attack loop entirely, so NextState below runs with SEARCH
				// requested.
				break;
			}

			targetBlock.Damage (attackDamage, N5UnitBlock.DamagedBy.NORMAL);
			targetBlock.DisplayDamageDigit (attackDamage, 0.5f);

			while (((Time.realtimeSinceStartup - startTime) < attackSpeed))
			{
				yield return null;
			}
			yield return null;
		}
		NextState ();
	}

	protected System.Collections.IEnumerator SEARCH_STATE()
	{
		N5UnitBlock[,] arrayBlock = enemyForce.GetEnemyForceArray ();

		targetBlock = null;
		// Rows run from the deepest index down and columns from 0 upward; the first non-null block
		// found is kept.
		for( int y = N5EnemyForce.constTileNumberDepth - 1; y >= 0 ; y-- )
		{
			for( int x = 0; x < N5EnemyForce.constTileNumberWidth; x++ )
			{
				if (arrayBlock [x, y])
				{
					targetBlock = arrayBlock [x, y];
				}

				if (targetBlock)
				{
					break;
				}
			}
			if (targetBlock)
			{
				break;
			}
		}
		if (targetBlock)
		{
			targetTransform = targetBlock.transform;
		}

		// A random 0.1–0.5 s pause comes before SKILL or IDLE is chosen.
		yield return new WaitForSeconds (Random.Range (0.1f, 0.5f));

		if (targetBlock)
		{
			SetNextState (STATE.SKILL);
		}
		else
		{
			SetNextState (STATE.IDLE);
		}
		NextState ();

		yield return null;
	}

}
