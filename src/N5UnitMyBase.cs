/*
 * Drives a launched player unit through a coroutine state machine: READY waits, FIRE keeps it
 * moving at a steered speed, REDIRECT holds it at a point before refiring, and RETREAT, CAPTURE
 * and RUN_AWAY home its velocity toward a stored target. Public calls such as Fire, Redirect,
 * Retreat, Capture and RunAway store their targets in fields, then request a state with
 * SetNextState. Each state coroutine polls m_State and calls NextState once it changes. InitUnit
 * fills the texture, damage and skill dictionary read by HaveSkill and GetSkillValue_1/_2; until
 * it runs the dictionary is empty, so no skill applies. speedCurrent is shared: Fire and Capture
 * set it, IncreaseSpeed scales it, FIRE and RETREAT steer with it, and isPause skips the per-step
 * steering in the loops.
 */
using System.Collections;
using UnityEngine;

public class N5UnitMyBase : N5Unit<N5UnitMyBase.STATE>
{
	/// <summary>
	/// Unit state
	/// </summary>
	public enum STATE
	{
		/// <summary>
		/// READY is the state OnEnable and ground contact return the unit to; FIRE is entered from
		/// Fire and again when REDIRECT finishes.
		/// </summary>
		READY = 0,
		FIRE,
		RETREAT,
		CAPTURE,
		REDIRECT,
		RUN_AWAY,
		END,
	}

	/// <summary>
	/// Table values arrive as ints and are cast directly in RefreshSkillValue, so this order must
	/// match the table's skill numbers; 0 (NONE) means no skill.
	/// </summary>
	public enum SkillType
	{
		NONE = 0,
		CRITICAL,				// 크리티컬 (valueInt_1:확률 valueInt_2:크리티컬 데미지 배율 단,데미지 배율은 나누기 100 이다)
		BUFF_SPEED,				// 힘의 축적 (valueInt_1:대기시간(미사용) valueInt_2:Speed 배율 나누기 100)
		BUFF_CRITICAL,			// 테트리스 확장 (valueInt_1:크리티컬 확률 상승 valueInt_2:지속 시간)
		BUFF_FORTRESS,			// 텡귤식탁 (valueInt_1:잦은 방향 전환 지속시간 valueInt_2:지속 시간)
		CLONE,					// 고양이의 환상 (valueInt_1:분신 숫자 valueInt_2:사용 불가 - 0)
		JUMP_OVER,				// 버텀 고스트 (valueInt_1:확률 valueInt_2:지속 시간)
		STUN,					// 마비 (valueInt_1:확률 valueInt_2:마비 시간)
		TRANSFER,				// 트랜스퍼 (valueInt_1:미사용 valueInt_2:미사용)
		BUFF_CRITICAL_DAMAGE,	// 히스이하 드래곤 (valueInt_1:크리티컬 데미지 40 증가 valueInt_2:384초)
		END
	}
	/// <summary>
	/// Pairs a skill with its two level-dependent table values; what value1 and value2 mean depends
	/// on the type.
	/// </summary>
	public struct SkillData
	{
		public SkillType skillType;
		public int value1;
		public int value2;
	}

	/// <summary>
	/// 해당 유닛의  Table 구분 Index
	/// </summary>
	[HideInInspector] public int tableId = -1;

	/// <summary>
	/// Set from inPower in InitUnit or by SetBaseDamage, and read through GetBaseDamage.
	/// </summary>
	protected int baseDamage = 1;
	/// <summary>
	/// SetPause sets this together with the Rigidbody's kinematic flag; the state loops read it to
	/// skip their steering.
	/// </summary>
	[HideInInspector] public bool isPause = false;
	public float fireDelay = 0.5f;
	/// <summary>
	/// Base launch speed; it is also the reference for the low-speed floor in FIRE and RETREAT and
	/// the base of the 1.25× exits of CAPTURE, RUN_AWAY and REDIRECT.
	/// </summary>
	public float fireSpeed = 5f;
	/// <summary>
	/// Passed to FindJumpOverPosition; InitUnit sets it true and CoroutineJumpoverTimeCheck clears
	/// it after the JUMP_OVER duration.
	/// </summary>
	protected bool isForwardJumpOver = true;
	public Texture[] arrayKnightTexture;			// 기사 모양 나누기
	public SkinnedMeshRenderer skMeshBody;			// 기사마다 몸체 다르게 재지정용
	[HideInInspector]
	public float buffCriticalChance = 0;			// 크리티컬 버프 증가 수치 - 위험한 요정의 주문서 - 절대 리셋되면 안된다.
	public float buffCriticalDamage = 0;			// 크리티컬 데미지 버프 증가 수치 - Holy_Dragon - 절대 리셋되면 안된다.
	/// <summary>
	/// Target speed that FIRE eases toward and the base of RETREAT's 1.5× speed.
	/// </summary>
	protected float speedCurrent = 0;

	/// <summary>
	/// Holds at most two skills, one per table slot, keyed by type; RefreshSkillValue rebuilds it.
	/// </summary>
	protected System.Collections.Generic.Dictionary<SkillType, SkillData> dicSkill = new System.Collections.Generic.Dictionary<SkillType, SkillData>();

	/// <summary>
	/// Shared by Retreat and Capture; RETREAT_STATE and CAPTURE_STATE both steer toward it.
	/// </summary>
	protected Vector3 retreatTarget = Vector3.zero;
	protected Vector3 runAwayTarget = Vector3.zero;

	/// <summary>
	/// Stored by Redirect only while in FIRE; REDIRECT_STATE snaps to the position and turns toward
	/// the direction.
	/// </summary>
	protected Vector3 directionRedirect = Vector3.zero;
	protected Vector3 positionRedirect = Vector3.zero;

	protected Animator animControl;

	/// <summary>
	/// Caches the child Animator used by SetTriggerOnAnimator and SetAnimatorSpeed, and sizes the
	/// collider from the shared config.
	/// </summary>
	protected void Awake()
	{
		base.Awake();

		this.animControl = base.gameObject.GetComponentInChildren<Animator> ();

		// 유닛 크기조정
		this.gameObject.GetComponent<SphereCollider> ().radius = N5Config.Static.unitRadius;
		this.gameObject.GetComponent<Rigidbody> ().collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;    // 빠른물체 체크
	}

	protected void OnEnable()
	{
		// A pooled unit can be re-enabled, so coroutines left from its last use, such as a state
		// loop or CoroutineBlink, are stopped before the state machine restarts.
		StopAllCoroutines ();

		// Renderers are switched back on because CoroutineBlink may have left some of them off.
		SkinnedMeshRenderer[] arraySkinnedMeshRenderer = base.gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach (SkinnedMeshRenderer each in arraySkinnedMeshRenderer)
		{
			each.enabled = true;
		}

		// Restores the unit layer on the whole hierarchy; CAPTURE and RUN_AWAY move the root to
		// layer 20.
		LsUtil.SetLayerReculsively (this.gameObject, LayerMask.NameToLayer ("unit"));

		// READY is requested and entered at once, so the unit waits there until Fire or another
		// call picks a new state.
		SetNextState (STATE.READY);
		NextState ();
	}

	private void OnCollisionStay(Collision inCollider)
	{
		// Runs on every physics step while touching a layer-13 object, so the grounded event can
		// be broadcast repeatedly.
		if( inCollider.gameObject.layer == 13 )
		{
			LsEventListener.Broadcast ("EVENT_UNIT_GROUNDED", this);
			SetNextState (STATE.READY);
		}
	}

	public void Fire(float speedupRatio)
	{
		rigidBodyCache.isKinematic = false;
		// Keeps the current facing but realigns the up axis with world up before velocity is taken
		// from forward.
		transformCache.LookAt (transformCache.position + transformCache.forward, Vector3.up);

		// Example: fireSpeed 5 and speedupRatio 0.2 give 5 + 1 = 6; a ratio of 0 keeps 5.
		speedCurrent = fireSpeed + (fireSpeed * speedupRatio);
		rigidBodyCache.velocity = transformCache.forward * speedCurrent;
		SetNextState (STATE.FIRE);
	}

	public void Fire(Vector3 inDirection, float speedupRatio)
	{
		rigidBodyCache.isKinematic = false;
		transformCache.LookAt (transformCache.position + inDirection, Vector3.up);

		speedCurrent = fireSpeed + (fireSpeed * speedupRatio);
		// inDirection is not normalized here, so its length scales the launch speed.
		rigidBodyCache.velocity = inDirection * speedCurrent;
		SetNextState (STATE.FIRE);
	}

	public void Capture(Vector3 inTarget)
	{
		// Faces world back and resets speedCurrent to fireSpeed; the target goes into
		// retreatTarget, which CAPTURE steers toward.
		transformCache.LookAt (transformCache.position + (Vector3.back), Vector3.up);
		speedCurrent = fireSpeed;
		retreatTarget = inTarget;
		this.SetNextState (STATE.CAPTURE);
	}

	public void RunAway(Vector3 inTarget)
	{
		transformCache.LookAt (transformCache.position + (Vector3.back), Vector3.up);
		speedCurrent = fireSpeed;
		runAwayTarget = inTarget;
		this.SetNextState (STATE.RUN_AWAY);
	}

	public void Redirect(Vector3 inDirection, Vector3 inPosition)
	{
		// Ignored unless the unit is in FIRE, so a redirect cannot interrupt capture, retreat or
		// running away.
		if( this.m_State == STATE.FIRE )
		{
			directionRedirect = inDirection;
			positionRedirect = inPosition;
			this.SetNextState (STATE.REDIRECT);
		}
	}

	public void SetTriggerOnAnimator(string inTrigger)
	{
		this.animControl.SetTrigger (inTrigger);
	}

	public void SetAnimatorSpeed(float inSpeed)
	{
		this.animControl.speed = inSpeed;
	}

	public void IncreaseSpeed(float inRatio)
	{
		// Multiplies rather than adds: 6 with ratio 1.2 becomes 7.2, and FIRE then eases the
		// velocity toward the new value.
		speedCurrent *= inRatio;
	}

	public float GetSpeedCurrent()
	{
		return speedCurrent;
	}

	public void InitUnit(int inTableId, int inPower, int colodID)
	{
		// An index past the end is clamped to the last texture: with 3 textures, 5 becomes 2.
		if (arrayKnightTexture.Length <= colodID)
		{
			colodID = arrayKnightTexture.Length - 1;
		}
		skMeshBody.material.mainTexture = arrayKnightTexture [colodID];

		tableId = inTableId;
		baseDamage = inPower;

		// Skills are looked up by tableId, so tableId must be assigned before this call.
		RefreshSkillValue ();

		// Re-arms forward jump-over for this launch.
		isForwardJumpOver = true;
	}

	/// <summary>
	/// Reads two skill slots for tableId at the knight's current inventory level; a slot with type
	/// 0 is skipped, and if both slots name the same type only the first is kept.
	/// </summary>
	private void RefreshSkillValue()
	{
		dicSkill.Clear ();
		int knightLevel = N5Inven.Static.GetKnightLevel (tableId);

		int skillType = N5Data.Static.GetSkillType (tableId);
		int valieInt_1 = N5Data.Static.GetSkillValue1 (tableId, knightLevel);
		int valieInt_2 = N5Data.Static.GetSkillValue2 (tableId, knightLevel);
		if (skillType != 0)
		{
			SkillData data;
			data.skillType = (SkillType)skillType;
			data.value1 = valieInt_1;
			data.value2 = valieInt_2;

			if (!dicSkill.ContainsKey (data.skillType))
			{
				dicSkill.Add (data.skillType, data);
			}
		}

		skillType = N5Data.Static.GetSkillType_2 (tableId);
		valieInt_1 = N5Data.Static.GetSkillValue1_2 (tableId, knightLevel);
		valieInt_2 = N5Data.Static.GetSkillValue2_2 (tableId, knightLevel);
		if (skillType != 0)
		{
			SkillData data;
			data.skillType = (SkillType)skillType;
			data.value1 = valieInt_1;
			data.value2 = valieInt_2;

			if (!dicSkill.ContainsKey (data.skillType))
			{
				dicSkill.Add (data.skillType, data);
			}
		}
	}

	public bool IsSpecialKnight()
	{
		// True when at least one table slot held a nonzero skill.
		return dicSkill.Keys.Count > 0;
	}

	public bool HaveSkill(SkillType inSkill)
	{
		return dicSkill.ContainsKey (inSkill);
	}

	public int GetSkillValue_1(SkillType inSkill)
	{
		if (HaveSkill (inSkill))
		{
			return dicSkill [inSkill].value1;
		}
		// A missing skill yields int.MaxValue; TryJumpOver compares its roll against this value,
		// so without a JUMP_OVER entry its probability check never returns early.
		return int.MaxValue;
	}

	public int GetSkillValue_2(SkillType inSkill)
	{
		if (HaveSkill (inSkill))
		{
			return dicSkill [inSkill].value2;
		}
		return int.MaxValue;
	}

	public int GetBaseDamage()
	{
		return baseDamage;
	}

	public void SetBaseDamage(int inDamage)
	{
		baseDamage = inDamage;
	}

	public int GetTableId()
	{
		return tableId;
	}

	public void Retreat(Vector3 inTarget)
	{
		retreatTarget = inTarget;
		this.SetNextState (STATE.RETREAT);
	}

	public void SetPause(bool isPause)
	{
		this.isPause = isPause;
		rigidBodyCache.isKinematic = isPause;
	}

	public void TryJumpOver(N5UnitBlock targetBlock)
	{
		// The roll is 0–99 and the jump goes ahead when roll <= probability, so a value of 30
		// passes 31 of 100 rolls.
		int random = Random.Range (0, 100);
		int probability = GetSkillValue_1 (SkillType.JUMP_OVER);
		if (random > probability)
		{
			return;
		}

		N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;
		if (enemyForce)
		{
			Vector3 jumpPosition = enemyForce.FindJumpOverPosition (transformCache.position, targetBlock, isForwardJumpOver);
			// A result within 0.1 units of the origin is taken as no jump position.
			if (jumpPosition.sqrMagnitude > 0.01f)
			{
				StartCoroutine ("CoroutineJumpOver", jumpPosition);
			}
		}
	}

	private IEnumerator CoroutineJumpOver(Vector3 jumpPosition)
	{
		// Physics sleeps during the jump and is woken at the end, after the move has finished.
		rigidBodyCache.Sleep ();

		N5FxControl.PlayOnce ("CFXM_JumpOver", transformCache.position + Vector3.up * 2f, 0.5f);

		// Timing: 0.2 s after the first effect the unit tweens over 0.2 s, then 0.25 s later the
		// teleport effect appears and physics resumes.
		yield return new WaitForSeconds (0.2f);

		iTween.MoveTo (this.gameObject, jumpPosition, 0.2f);

		N5FxControl.PlayOnce ("CFXM_JumpOver", jumpPosition + Vector3.up * 2f, 0.5f);

		yield return new WaitForSeconds (0.25f);

		GameObject go = LsObjectPool.Static.Take ("TELEPORT");
		go.transform.position = jumpPosition + Vector3.up * 2.0f;
		go.SetActive (true);

		Vector3 position = go.transform.position;
		// Only the effect's z is capped at 32.5; the unit's own jump position is left as is.
		if (position.z > 32.5f)
		{
			position.z = 32.5f;
		}
		go.transform.position = position;

		rigidBodyCache.WakeUp ();
	}

	private IEnumerator CoroutineJumpoverTimeCheck()
	{
		float timeAccum = 0;
		// Duration in seconds of accumulated frame time; when it runs out, isForwardJumpOver stays
		// false until the next InitUnit. FIRE_STATE starts this coroutine and stops it when FIRE
		// ends.
		int activeTime = GetSkillValue_2 (SkillType.JUMP_OVER);
		while (timeAccum < activeTime)
		{
			timeAccum += Time.deltaTime;
			yield return null;
		}

		isForwardJumpOver = false;

		yield break;
	}

	/// <summary>
	/// Hides the renderers on every third frame and shows them on the others, looping until
	/// stopped; OnEnable switches them back on.
	/// </summary>
	private IEnumerator CoroutineBlink()
	{
		SkinnedMeshRenderer[] arrayRanderer = this.gameObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
		int aCount = 0;
		while (true)
		{
			aCount++;
			foreach (SkinnedMeshRenderer each in arrayRanderer)
			{
				if (aCount % 3 == 0)
				{
					if (each.enabled)
					{
						each.enabled = false;
					}
				}
				else
				{
					if (each.enabled == false)
					{
						each.enabled = true;
					}
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Idles until m_State changes, then hands over through NextState, the pattern each state
	/// coroutine here follows.
	/// </summary>
	protected IEnumerator READY_STATE()
	{
		while (m_State == STATE.READY)
		{
			yield return null;
		}

		NextState ();
	}

	protected IEnumerator CAPTURE_STATE()
	{
		SetTriggerOnAnimator ("run");

		// Moves the root to layer 20 for the animation; OnEnable restores the unit layer.
		this.gameObject.layer = 20;
		Vector3 startPosition = transformCache.position;
		Vector3 upPosition = transformCache.position;
		Vector3 startScale = transformCache.localScale;
		// The lift target is 10 up and 1 along z, reached in 0.5 s while scale grows to 1.75× and
		// a 360° spin runs over 1 s; the next 0.5 s return position and scale.
		upPosition.y += 10;
		upPosition.z += 1;

		this.rigidBodyCache.isKinematic = true;
		// Constraints are saved and cleared while kinematic, and restored only after both tweens
		// end, so physics resumes with the original constraints.
		RigidbodyConstraints oldConstraints = this.rigidBodyCache.constraints;
		this.rigidBodyCache.constraints = RigidbodyConstraints.None;
		TweenPosition.Begin (this.gameObject, 0.5f, upPosition).method = UITweener.Method.EaseOut;
		System.Collections.Hashtable table = null;
		table = LsUtiliTween.AddHash_scale (table, startScale * 1.75f);
		table = LsUtiliTween.AddHash_time (table, 0.5f);
		table = LsUtiliTween.AddHash_easetype (table, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo (this.gameObject, table);
		iTween.RotateAdd (this.gameObject, Vector3.up * 360f, 1f);
		yield return new WaitForSeconds (0.5f);
		TweenPosition.Begin (this.gameObject, 0.5f, startPosition).method = UITweener.Method.EaseIn;
		table = LsUtiliTween.AddHash_scale (null, startScale * 1f);
		table = LsUtiliTween.AddHash_time (table, 0.5f);
		table = LsUtiliTween.AddHash_easetype (table, iTween.EaseType.easeInCubic);
		iTween.ScaleTo (this.gameObject, table);
		yield return new WaitForSeconds (0.5f);

		this.rigidBodyCache.constraints = oldConstraints;
		this.rigidBodyCache.isKinematic = false;

		// Leaves at 1.25× fireSpeed (5 becomes 6.25), with position reset to where the lift began.
		this.rigidBodyCache.velocity = this.transformCache.forward * this.fireSpeed * 1.25f;
		this.transformCache.position = startPosition;

		while (this.m_State == STATE.CAPTURE)
		{
			if (!isPause)
			{
				Vector3 directionCurrent = this.rigidBodyCache.velocity.normalized;
				Quaternion q = Quaternion.LookRotation (directionCurrent, Vector3.up);
				this.rigidBodyCache.rotation = Quaternion.Slerp (this.rigidBodyCache.rotation, q, Time.fixedDeltaTime * 20f);

				Vector3 forwardVelocity = this.rigidBodyCache.velocity;
				Vector3 targetDistance = this.retreatTarget - this.transformCache.position;
				targetDistance = targetDistance.normalized;
				// y is zeroed after normalizing, so homing is horizontal only; a target straight
				// above or below leaves a near-zero vector and the turn is skipped.
				targetDistance.y = 0.0f;
				if (targetDistance.sqrMagnitude > float.Epsilon)
				{
					float prevMagnitude = forwardVelocity.magnitude;
					// Turns by at most fixedDeltaTime × 10 radians per step (0.2 rad at a 0.02 s
					// step) without changing length; the previous speed is then reapplied, so only
					// the direction changes.
					forwardVelocity = Vector3.RotateTowards (directionCurrent, targetDistance, Time.fixedDeltaTime * 10.0f, 0.0f);
					Vector3 backVelocity = forwardVelocity.normalized * prevMagnitude;
					this.rigidBodyCache.velocity = backVelocity;
				}
			}
			yield return new WaitForFixedUpdate ();
		}

		NextState ();
	}

	protected IEnumerator RUN_AWAY_STATE()
	{
		SetTriggerOnAnimator ("run");

		this.gameObject.layer = 20;
		Vector3 startPosition = transformCache.position;
		Vector3 upPosition = transformCache.position;
		Vector3 startScale = transformCache.localScale;
		upPosition.y += 10;
		upPosition.z += 1;

		this.rigidBodyCache.isKinematic = true;

		RigidbodyConstraints oldConstraints = this.rigidBodyCache.constraints;
		this.rigidBodyCache.constraints = RigidbodyConstraints.None;

		TweenPosition.Begin (this.gameObject, 0.5f, upPosition).method = UITweener.Method.EaseOut;
		System.Collections.Hashtable table = null;
		table = LsUtiliTween.AddHash_scale (table, startScale * 1.75f);
		table = LsUtiliTween.AddHash_time (table, 0.5f);
		table = LsUtiliTween.AddHash_easetype (table, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo (this.gameObject, table);
		iTween.RotateAdd (this.gameObject, Vector3.up * 360f, 1f);
		yield return new WaitForSeconds (0.5f);
		TweenPosition.Begin (this.gameObject, 0.5f, startPosition).method = UITweener.Method.EaseIn;
		table = LsUtiliTween.AddHash_scale (null, startScale * 1f);
		table = LsUtiliTween.AddHash_time (table, 0.5f);
		table = LsUtiliTween.AddHash_easetype (table, iTween.EaseType.easeInCubic);
		iTween.ScaleTo (this.gameObject, table);
		yield return new WaitForSeconds (0.5f);

		this.rigidBodyCache.constraints = oldConstraints;
		this.rigidBodyCache.isKinematic = false;

		// Same lift, spin and 1.25× exit as CAPTURE, but it steers toward runAwayTarget.
		this.rigidBodyCache.velocity = this.transformCache.forward * this.fireSpeed * 1.25f;
		this.transformCache.position = startPosition;

		float timeAccum = 0;
		while (this.m_State == STATE.RUN_AWAY)
		{
			if (!isPause)
			{
				Vector3 directionCurrent = this.rigidBodyCache.velocity.normalized;
				Quaternion q = Quaternion.LookRotation (directionCurrent, Vector3.up);
				this.rigidBodyCache.rotation = Quaternion.Slerp (this.rigidBodyCache.rotation, q, Time.fixedDeltaTime * 20f);
				Vector3 forwardVelocity = this.rigidBodyCache.velocity;
				Vector3 targetDistance = this.runAwayTarget - this.transformCache.position;
				targetDistance = targetDistance.normalized;
				targetDistance.y = 0.0f;
				if (targetDistance.sqrMagnitude > float.Epsilon)
				{
					float prevMagnitude = forwardVelocity.magnitude;
					forwardVelocity = Vector3.RotateTowards (directionCurrent, targetDistance, Time.fixedDeltaTime * 10.0f, 0.0f);
					Vector3 backVelocity = forwardVelocity.normalized * prevMagnitude;
					this.rigidBodyCache.velocity = backVelocity;
				}

				// After more than 5 s of unpaused time the unit is returned to the object pool.
				timeAccum += Time.deltaTime;
				if (timeAccum > 5f)
				{
					LsObjectPool.Static.Return (this.gameObject);
				}
			}
			yield return new WaitForFixedUpdate ();
		}

		NextState ();
	}

	protected IEnumerator RETREAT_STATE()
	{
		Vector3 velocityPrev = Vector3.zero;

		while (this.m_State == STATE.RETREAT)
		{
			if (!isPause)
			{
				// A zero velocity is replaced with the last nonzero one, so a unit stopped dead
				// keeps moving.
				if (this.rigidBodyCache.velocity != Vector3.zero)
				{
					velocityPrev = this.rigidBodyCache.velocity;

					Vector3 directionCurrent = this.rigidBodyCache.velocity.normalized;
					Quaternion q = Quaternion.LookRotation (directionCurrent, Vector3.up);
					this.rigidBodyCache.rotation = Quaternion.Slerp (this.rigidBodyCache.rotation, q, Time.fixedDeltaTime * 25f);

					Vector3 forwardVelocity = this.rigidBodyCache.velocity;
					Vector3 targetDistance = this.retreatTarget - this.transformCache.position;
					targetDistance = targetDistance.normalized;
					targetDistance.y = 0.0f;
					if (targetDistance.sqrMagnitude > float.Epsilon)
					{
						forwardVelocity = Vector3.RotateTowards (directionCurrent, targetDistance, Time.fixedDeltaTime * 10.0f, 0.0f);
						// Unlike CAPTURE, the speed here is forced to 1.5× speedCurrent, so 6
						// becomes 9.
						Vector3 backVelocity = forwardVelocity.normalized * speedCurrent * 1.5f;
						this.rigidBodyCache.velocity = backVelocity;
					}
				}
				else
				{
					this.rigidBodyCache.velocity = velocityPrev;
				}

				// Floor: below about 0.71 × fireSpeed (3.54 for 5), velocity moves toward forward
				// × fireSpeed by a fixedDeltaTime fraction of the gap each step.
				if (this.rigidBodyCache.velocity.sqrMagnitude < fireSpeed * fireSpeed * 0.5f)
				{
					this.rigidBodyCache.velocity = Vector3.Lerp (this.rigidBodyCache.velocity, this.transformCache.forward * fireSpeed, Time.fixedDeltaTime);
				}
			}
			yield return new WaitForFixedUpdate ();
		}

		NextState ();
	}


	protected IEnumerator FIRE_STATE()
	{
		SetTriggerOnAnimator ("run");

		// The jump-over timer runs only for units holding JUMP_OVER.
		if( HaveSkill( SkillType.JUMP_OVER ) )
		{
			StartCoroutine ("CoroutineJumpoverTimeCheck");
		}

		Vector3 velocityPrev = Vector3.zero;

		while( this.m_State == STATE.FIRE )
		{
			if (!isPause)
			{
				if (this.rigidBodyCache.velocity != Vector3.zero)
				{
					velocityPrev = this.rigidBodyCache.velocity;

					Quaternion q = Quaternion.LookRotation (this.rigidBodyCache.velocity.normalized, Vector3.up);
					this.rigidBodyCache.rotation = Quaternion.Slerp (this.rigidBodyCache.rotation, q, Time.fixedDeltaTime * 25f);

					Vector3 velocity = this.rigidBodyCache.velocity.normalized * speedCurrent;
					// Closes a fixedDeltaTime fraction of the gap to speedCurrent per step, about
					// 2% at 0.02 s, so IncreaseSpeed takes effect gradually.
					this.rigidBodyCache.velocity = Vector3.Lerp (this.rigidBodyCache.velocity, velocity, Time.fixedDeltaTime * 1f);
				}
				else
				{
					this.rigidBodyCache.velocity = velocityPrev;
				}
			}

			// Unlike RETREAT, this floor is applied even while paused.
			if (this.rigidBodyCache.velocity.sqrMagnitude < fireSpeed * fireSpeed * 0.5f)
			{
				this.rigidBodyCache.velocity = Vector3.Lerp (this.rigidBodyCache.velocity, this.transformCache.forward * fireSpeed, Time.fixedDeltaTime);
			}

			// 일정 거리 이상 벗어나면 사라짐
			if (this.transformCache.position.sqrMagnitude > 256f * 256f)
			{
				LsEventListener.Broadcast ("EVENT_UNIT_GROUNDED", this);
			}

			yield return new WaitForFixedUpdate ();
		}

		// Stopped by name to match the way it was started.
		StopCoroutine ("CoroutineJumpoverTimeCheck");

		NextState ();
	}

	protected IEnumerator REDIRECT_STATE()
	{
		// Snaps to the redirect point; velocity and spin are zeroed each step so the unit holds
		// still while it turns.
		this.transformCache.position = this.positionRedirect;

		float timeAccumulated = 0f;
		while (this.m_State == STATE.REDIRECT)
		{
			this.rigidBodyCache.velocity = Vector3.zero;
			this.rigidBodyCache.angularVelocity = Vector3.zero;

			if (!isPause)
			{
				Quaternion q = Quaternion.LookRotation (this.directionRedirect, Vector3.up);
				this.rigidBodyCache.rotation = Quaternion.Slerp (this.rigidBodyCache.rotation, q, Time.fixedDeltaTime * 20f);

				// After more than 0.25 s of unpaused time, FIRE is requested.
				if (timeAccumulated > 0.25f)
				{
					this.SetNextState (STATE.FIRE);
				}
				timeAccumulated += Time.fixedDeltaTime;
			}
			yield return new WaitForFixedUpdate ();
		}

		// On leaving, the unit is launched along directionRedirect at 1.25× fireSpeed, whatever
		// state comes next.
		this.rigidBodyCache.velocity = this.directionRedirect * fireSpeed * 1.25f;

		NextState ();
	}

}
