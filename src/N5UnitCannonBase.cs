/*
 * Shared turret behaviour. IDLE eases the cannon back to world forward; LOOKAT eases it toward
 * targetBlock and switches to FIRE once aligned. WriteCannonDigit shows the summed damage of a
 * ball list in textBallCount. Enabling resets the cannon to IDLE and shows the slot's inventory
 * total, and Start replaces the inspector attackSpeed with the configured value.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5UnitCannonBase : N5Unit<N5UnitCannonBase.CannonState>
{
	public enum CannonState
	{
		IDLE,
		SEARCH,
		LOOKAT,
		FIRE,
		END
	}

	/// <summary>
	/// The Slerp factor per frame is deltaTime * 5, e.g. about 0.083 of the remaining turn at 60
	/// frames per second.
	/// </summary>
	protected const float constRotationLerpRatio = 5f;

	public Text textBallCount;

	public ParticleSystem particleFire;

	public int cannonSlot
	{
		get;
		set;
	}

	protected Transform targetTransform;

	protected N5UnitBlock targetBlock;

	public float attackSpeed = 2f;

	protected Animator animControl;

	protected N5EnemyForce enemyForce;

	protected List<N5Inven.CannonBall> listCannonBallCopy = new List<N5Inven.CannonBall>();

	protected void Awake()
	{
		base.Awake();
		this.animControl = base.gameObject.GetComponentInChildren<Animator>();
	}

	private void Start()
	{
		this.enemyForce = N5GameMaster.Static.enemyForce;
		this.attackSpeed = N5Config.Static.cannonAttackSpeed;
	}

	protected void OnEnable()
	{
		base.StopAllCoroutines();
		this.SetNextState(N5UnitCannonBase.CannonState.IDLE);
		this.NextState();
		N5Inven.Cannon cannonFromSlot = N5Inven.Static.GetCannonFromSlot(this.cannonSlot);
		if (cannonFromSlot != null)
		{
			this.WriteCannonDigit(cannonFromSlot.GetBallList());
		}
	}

	protected void WriteCannonDigit(List<N5Inven.CannonBall> listBall)
	{
		int totalDamage = 0;
		foreach (N5Inven.CannonBall cannonBall in listBall)
		{
			// Sums per-level damages, e.g. balls of levels 1 and 2 add table entries 1 and 2; an
			// empty list shows 0.
			totalDamage += N5Config.Static.arrayCannonBallDamageFromLevel[cannonBall.level];
		}
		this.textBallCount.text = totalDamage.ToString();
	}

	protected System.Collections.IEnumerator IDLE_STATE()
	{
		while (this.m_State == N5UnitCannonBase.CannonState.IDLE)
		{
			Quaternion to = Quaternion.LookRotation(Vector3.forward.normalized, Vector3.up);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, to, Time.deltaTime * constRotationLerpRatio);
			yield return null;
		}
		// Leaving IDLE refreshes the label from the inventory.
		N5Inven.Cannon cannonFromSlot = N5Inven.Static.GetCannonFromSlot(this.cannonSlot);
		if (cannonFromSlot != null)
		{
			this.WriteCannonDigit(cannonFromSlot.GetBallList());
		}
		this.NextState();
		yield break;
	}

	protected IEnumerator LOOKAT_STATE()
	{
		while (this.m_State == N5UnitCannonBase.CannonState.LOOKAT)
		{
			Vector3 toTarget = this.targetBlock.transform.position - base.transform.position;
			toTarget.y = 0f;
			Quaternion lookRotation = Quaternion.LookRotation(toTarget.normalized, Vector3.up);
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lookRotation, Time.deltaTime * constRotationLerpRatio);
			// Slerp only approaches its goal, so the turn ends through Unity's tolerant quaternion
			// equality.
			if (lookRotation == base.transform.rotation)
			{
				this.SetNextState(N5UnitCannonBase.CannonState.FIRE);
				break;
			}
			yield return null;
		}
		this.NextState();
		yield break;
	}
}
