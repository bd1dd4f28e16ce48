/*
 * Base for pet units that run an IDLE/SEARCH/SKILL coroutine state machine. It caches the child
 * Animator in Awake and the shared enemy force in Start, and it restarts in IDLE on every enable.
 * targetBlock and targetTransform are filled during SEARCH by a subclass.
 */
using UnityEngine;

public class N5UnitPetBase : N5Unit<N5UnitPetBase.STATE>
{
	public enum STATE
	{
		IDLE = 0,
		SEARCH,
		SKILL,
		END,
	}

	public Transform targetTransform;
	public N5UnitBlock targetBlock;

	public int attackDamage = 1;
	public float attackSpeed = 2f;

	protected Animator animControl;
	protected N5EnemyForce enemyForce;

	protected void Awake()
	{
		base.Awake();

		this.animControl = base.gameObject.GetComponentInChildren<Animator> ();
	}

	void Start()
	{
		enemyForce = N5GameMaster.Static.enemyForce;
	}

	protected void OnEnable()
	{
		StopAllCoroutines ();

		SetNextState (STATE.IDLE);
		NextState ();
	}

	/// <summary>
	/// Waits until another state is requested, then hands over through NextState.
	/// </summary>
	protected System.Collections.IEnumerator IDLE_STATE()
	{
		while (m_State == STATE.IDLE)
		{
			yield return null;
		}
		NextState ();
	}

}
