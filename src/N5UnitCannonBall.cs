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
		if (this.GetState() != N5UnitCannonBall.BallState.FLY)
		{
			return;
		}
		N5UnitBlock component = other.GetComponent<N5UnitBlock>();
		if (component && component.gameObject.activeSelf)
		{
			component.Damage(this.attackDamage, N5UnitBlock.DamagedBy.NORMAL);
			component.DisplayDamageDigit(this.attackDamage, 0.5f);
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
		Vector3 normalized = (this.targetBlock.transform.position - base.transform.position).normalized;
		normalized.y = 0f;
		normalized = Vector3.Cross(normalized, -Vector3.up);
		normalized = normalized.normalized;
		this.rigidCache.maxAngularVelocity = 15f;
		this.rigidCache.angularVelocity = normalized * 15f;
		float deltaTime = 0f;
		while (this.m_State == N5UnitCannonBall.BallState.FLY)
		{
			deltaTime += Time.deltaTime;
			if (deltaTime > 5f)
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
		Vector3 vector = target.position - base.transform.position;
		float y = vector.y;
		vector.y = 0f;
		float d = vector.magnitude;
		float f = angle * 0.017453292f;
		vector.y = d * Mathf.Tan(f);
		d += y / Mathf.Tan(f);
		float d2 = Mathf.Sqrt(d * Physics.gravity.magnitude / Mathf.Sin(2f * f));
		return d2 * vector.normalized;
	}
}
