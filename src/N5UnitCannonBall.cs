/*
 * Pooled projectile. Each enable resets it to IDLE; Fire stores target, angle and damage and
 * switches to FLY, which launches it on a ballistic arc with spin. Touching any trigger collider
 * while in FLY damages the block if one was hit and moves to EXPLODE, which plays the blast and
 * goes on to DEATH. DEATH returns the object to the pool, and so does a flight longer than 5
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class N5UnitCannonBall : N5Unit<N5UnitCannonBall.BallState>
{
	public enum BallState
	{
		IDLE,
		FLY,
		EXPLODE,
		DEATH,
		END
	}

	public N5UnitBlock targetBlock;

	private float fireAngle;

	private int attackDamage;

	private Rigidbody rigidCache;

	protected void Awake()
	{
		base.Awake();
		this.rigidCache = base.gameObject.GetComponent<Rigidbody>();
	}

	private void Start()
	{
	}

	protected void OnEnable()
	{
		base.StopAllCoroutines();
		this.SetNextState(N5UnitCannonBall.BallState.IDLE);
		this.NextState();
	}

	private void OnTriggerEnter(Collider other)
	{
		// Only a flying ball reacts, so further contacts after the first hit do nothing.
		if (this.GetState() != N5UnitCannonBall.BallState.FLY)
		{
			return;
		}
		N5UnitBlock block = other.GetComponent<N5UnitBlock>();
		if (block && block.gameObject.activeSelf)
		{
			block.Damage(this.attackDamage, N5UnitBlock.DamagedBy.NORMAL);
			block.DisplayDamageDigit(this.attackDamage, 0.5f);
		}
		this.SetNextState(N5UnitCannonBall.BallState.EXPLODE);
	}

	public void Fire(N5UnitBlock inTargetBlock, float inFireAngle, int inDamage)
	{
		this.attackDamage = inDamage;
		this.targetBlock = inTargetBlock;
		this.fireAngle = inFireAngle;
		this.SetNextState(N5UnitCannonBall.BallState.FLY);
	}

	protected IEnumerator IDLE_STATE()
	{
		while (this.m_State == N5UnitCannonBall.BallState.IDLE)
		{
			yield return null;
		}
		this.NextState();
		yield break;
	}

	protected IEnumerator FLY_STATE()
	{
		this.rigidCache.velocity = this.BallisticVelocity(this.targetBlock.transform, this.fireAngle);
		Vector3 spinAxis = (this.targetBlock.transform.position - base.transform.position).normalized;
		spinAxis.y = 0f;
		spinAxis = Vector3.Cross(spinAxis, -Vector3.up);
		spinAxis = spinAxis.normalized;
		// Raised so the 15 rad/s spin is not clamped; the spin axis is horizontal and
		// perpendicular to the flight direction.
		this.rigidCache.maxAngularVelocity = 15f;
		this.rigidCache.angularVelocity = spinAxis * 15f;
		float flyTime = 0f;
		while (this.m_State == N5UnitCannonBall.BallState.FLY)
		{
			flyTime += Time.deltaTime;
			if (flyTime > 5f)
			{
				this.SetNextState(N5UnitCannonBall.BallState.DEATH);
			}
			yield return null;
		}
		this.NextState();
		yield break;
	}

	protected IEnumerator EXPLODE_STATE()
	{
		N5FxControl.PlayOnce("CFXM_Explosion_Cannon", this.transformCache.position, 0.5f);
		this.SetNextState(N5UnitCannonBall.BallState.DEATH);
		this.NextState();
		yield return null;
		yield break;
	}

	protected IEnumerator DEATH_STATE()
	{
		LsObjectPool.Static.Return(base.gameObject);
		yield return null;
		yield break;
	}

	private Vector3 BallisticVelocity(Transform target, float angle)
	{
		Vector3 toTarget = target.position - base.transform.position;
		float height = toTarget.y;
		toTarget.y = 0f;
		float distance = toTarget.magnitude;
		float radians = angle * Mathf.Deg2Rad;
		// Tilts the flat direction upward by the fire angle, since height = distance * tan(angle).
		toTarget.y = distance * Mathf.Tan(radians);
		distance += height / Mathf.Tan(radians);
		// Uses the flat-ground range formula v = sqrt(R * g / sin 2θ), with R corrected for target
		// height; e.g. R = 20, θ = 45° and g = 9.81 give v ≈ 14.0.
		float speed = Mathf.Sqrt(distance * Physics.gravity.magnitude / Mathf.Sin(2f * radians));
		return speed * toTarget.normalized;
	}
}
