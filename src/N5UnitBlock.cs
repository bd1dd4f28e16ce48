/*
 * An enemy block on the board: it turns knight collisions into damage, checks shields first,
 * applies the knights' critical and skill effects, and shows each hit as a scale bounce, a
 * floating damage digit and an HP bar. Awake backs up the graphic root's scale, position and
 * rotation, and OnEnable restores them, so a reused block starts clean. OnCollisionEnter calls
 * Damage, which lowers health and queues DEAD at zero. Skills can queue STUN or start
 * CoroutineDamageTransfer, which walks tiles through the enemy force and damages each neighbour in
 * turn. The two state coroutines wait while m_State holds their state, then call NextState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class N5UnitBlock : N5Unit<N5UnitBlock.BlockState>
{
	public enum BlockState
	{
		READY,
		ALIVE,
		DEAD_CAMERA,
		DEAD,
		CRASH_WALL,
		STUN,
		END
	};

	public enum Type
	{
		NORMAL,
		LEADER,
		BOSS,
		JAIL,
		REDIRECTOR,
		GOLD,
		BOMB,
		END
	};

	public enum DamagedBy
	{
		NORMAL,
		THUNDER,
		SPEAR_TRAP,
		FIREBALL,
		END
	};

	public enum ShieldDirection
	{
		FRONT,
		RIGHT,
		BACK,
		LEFT
	};

	// Area for ::puclic:: variables =========================================
	public Type typeMob = Type.NORMAL;
	public bool applyToon = true;
	public Text textHP;
	public Text textDamage;
	public Image imageHP;
	public GameObject graphicRoot;
	public GameObject footHold;
	public GameObject footHoldShadow;
	/// <summary>
	/// With sizeOfTileY, this gives the block's footprint in tiles; Awake treats each tile as 4
	/// units wide when it sizes the shield bands.
	/// </summary>
	public int sizeOfTileX = 1;
	public int sizeOfTileY = 1;
	/// <summary>
	/// The share of the block's width that forms the edge band where a shielded side catches hits.
	/// </summary>
	public float shieldSideRatio = 0.1f;

	/// <summary>
	/// Only the directions in this list block hits; an empty list lets every hit deal damage.
	/// </summary>
	public List<ShieldDirection> listShield;
	private float checkShieldSizeX, checkShieldSizeZ;
	[HideInInspector] public int tileX;
	/// <summary>
	/// tileX and tileZ are the block's board tile, where CoroutineDamageTransfer starts its walk.
	/// </summary>
	[HideInInspector] public int tileZ;
	[HideInInspector] public Vector3 impactVector;

	/// <summary>
	/// The least real time between two block reactions; the clock is shared by all blocks, because
	/// prevBlockTime is static.
	/// </summary>
	const float constBlockSkipTime = 0.2f;
	/// <summary>
	/// The least time between hit bounces and hit sounds. It is also the bounce length, the delay
	/// per transfer step and the stun wobble period.
	/// </summary>
	const float constDemageSkipTime = 0.1f;

	protected int level;

	protected Vector3 scaleBackup;
	protected Vector3 scaleBackupGraphic;
	protected Quaternion rotationBackupGraphic;
	protected Vector3 positionGraphicRoot;
	protected Animator animatorControl;
	protected Vector3 eulerAngleBackup;
	protected N5FxControl[] arrayFx;
	protected Material materialFoothold;
	protected MeshRenderer[] arrayMeshRenerer;
	protected BoxCollider boxCollider;

	protected void Awake()
	{
		base.Awake();

		scaleBackup = transform.localScale;
		scaleBackupGraphic = graphicRoot.transform.localScale;
		positionGraphicRoot = graphicRoot.transform.localPosition;
		rotationBackupGraphic = graphicRoot.transform.localRotation;
		eulerAngleBackup = transformCache.eulerAngles;

		// Effects and the animator are gathered once here; PlayFx and Damage use these cached
		// results.
		arrayFx = GetComponentsInChildren<N5FxControl>();	
		animatorControl = GetComponentInChildren<Animator>();

		// The original text and two hidden clones under the same parent let up to three damage
		// numbers float at once; a further hit while all three are busy shows no number.
		if (textDamage != null)
		{
			textDamage.horizontalOverflow = HorizontalWrapMode.Overflow;
			arrayDamageDigit = new N5UIDamageDigit[3];
			arrayDamageDigit[0] = textDamage.gameObject.AddComponent<N5UIDamageDigit>();
			Text text = Instantiate<Text>(textDamage);
			text.transform.SetParent(textDamage.transform.parent, false);
			text.enabled = false;
			arrayDamageDigit[1] = text.gameObject.AddComponent<N5UIDamageDigit>();
			text = Instantiate<Text>(textDamage);
			text.transform.SetParent(textDamage.transform.parent, false);
			text.enabled = false;
			arrayDamageDigit[2] = text.gameObject.AddComponent<N5UIDamageDigit>();
		}
		
		var footMeshRenderer = footHold.GetComponent<Renderer>();
		if (footMeshRenderer != null)
		{
			materialFoothold = footMeshRenderer.material;
		}

		arrayMeshRenerer = gameObject.GetComponentsInChildren<MeshRenderer>();

		// shield size
		var size = (float)sizeOfTileX * 4;
		var radius = size * shieldSideRatio;
		checkShieldSizeX = size * 0.5f - radius;

		size = (float)sizeOfTileY * 4;
		radius = size * shieldSideRatio;
		checkShieldSizeZ = size * 0.5f - radius;
	}

	protected void OnEnable()
	{
		base.OnEnable();

		if (textHP != null)
		{
			textHP.enabled = true;
		}

		// The block is kinematic with no gravity, so knights bounce off it without pushing it.
		rigidBodyCache.isKinematic = true;
		rigidBodyCache.useGravity = false;
		LsUtiliTween.RemoveTweenRecursive(gameObject);
		// The block goes back onto the enemy layer, which Physics.IgnoreLayerCollision lets
		// retreating knights pass through.
		LsUtil.SetLayerReculsively(gameObject, LayerMask.NameToLayer("enemy"));
		transformCache.localScale = scaleBackup;
		graphicRoot.transform.localPosition = positionGraphicRoot;
		if (imageHP != null)
		{
			imageHP.fillAmount = 1.0f;
		}
		// Each enabling restarts the state machine at READY.
		Goto(BlockState.READY);

		// These event names match the private callback methods further down.
		LsEventListener.AddListener("EVENT_END_OF_DEAD_CAMERA", this);
		LsEventListener.AddListener("EVENT_ENABLE_RT_SHADOW", this);
		// The flat foothold shadow shows only when real-time shadows are off, and the meshes cast
		// shadows only when they are on.
		if (N5LightControl.Static != null)
		{
			footHoldShadow.SetActive(!N5LightControl.Static.IsEnableRTShadow());
			foreach (var it in arrayMeshRenerer)
			{
				it.shadowCastingMode = N5LightControl.Static.IsEnableRTShadow() 
					? UnityEngine.Rendering.ShadowCastingMode.On 
					: UnityEngine.Rendering.ShadowCastingMode.Off;
			}
		}
	}

	protected void OnDisable()
	{
		// Stops every tween, so a disabled block never resumes a bounce or jump when enabled
		// again.
		LsUtiliTween.RemoveTweenRecursive(gameObject);
		iTween.Stop(graphicRoot);
	}

	protected void Start()
	{
	}

	protected void OnDestroy()
	{
	}

	/// <summary>
	/// The contact point is moved into the block's local space. FRONT catches points past the
	/// negative-z edge, BACK the positive-z edge, LEFT and RIGHT the x edges, and the first listed
	/// side that matches returns true. Example: a one-tile block with FRONT blocks a contact at
	/// local z -1.8 (&lt; -1.6), but not one at -1.0.
	/// </summary>
	bool CheckHitShield(Vector3 inPoint)
	{
		var localPos = transform.InverseTransformPoint(inPoint);
		foreach (var it in listShield)
		{
			if (it == ShieldDirection.FRONT && localPos.z < -checkShieldSizeZ)
			{
				return true;
			}
			if (it == ShieldDirection.BACK && localPos.z > checkShieldSizeZ)
			{
				return true;
			}
			if (it == ShieldDirection.LEFT && localPos.x < -checkShieldSizeX)
			{
				return true;
			}
			if (it == ShieldDirection.RIGHT && localPos.x > checkShieldSizeX)
			{
				return true;
			}
		}

		return false;
	}

	protected GameObject recentCollideObject = null;
	protected DamagedBy damagedBy = DamagedBy.NORMAL;
	protected void OnCollisionEnter(Collision inCollider)
	{
		if (inCollider.contacts.Length < 1)
		{
			return;
		}

		recentCollideObject = inCollider.gameObject;
		var knightBase = recentCollideObject.GetComponent<N5UnitMyBase>();
		// A shielded hit deals no damage at all. Its reaction is throttled by the shared 0.2 s
		// clock, and the method returns either way.
		if (listShield.Count > 0 && CheckHitShield(inCollider.contacts[0].point))
		{
			if (Time.realtimeSinceStartup - prevBlockTime > constBlockSkipTime)
			{
				animatorCache.SetTrigger("block");
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.BLOCK);
				var objectPosition = recentCollideObject.transform.position + Vector3.up * 15f;
				DamageBlock(knightBase, "BLOCK", objectPosition);

				prevBlockTime = Time.realtimeSinceStartup;
			}

			return;
		}

		// Only colliders that carry N5UnitMyBase deal damage.
		if (knightBase != null)
		{
			bool critical = false;
			bool criticalRune = false;
			var damageTotal = knightBase.GetBaseDamage();
			impactVector = inCollider.relativeVelocity.normalized;

			// 구 기사 스킬처리
			if (knightBase.IsSpecialKnight() == true)
			{
				// 크리티컬
				if (knightBase.HaveSkill(N5UnitMyBase.SkillType.CRITICAL) == true)
				{
					var percent = knightBase.GetSkillValue_1(N5UnitMyBase.SkillType.CRITICAL);
					var damagePercent = knightBase.GetSkillValue_2(N5UnitMyBase.SkillType.CRITICAL);
					var objectPosition = knightBase.transform.position + Vector3.up * 15f;
					Debug.Log("Percent Critical - + " + percent);
					// A critical shows its own pooled effect with the number, so the normal damage
					// digit further down is skipped.
					critical = DamageCritical(percent, damagePercent, ref damageTotal, knightBase, "CRITICAL", objectPosition);
					if (critical == true)
					{
						LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
					}
				}

				// 분신 (박사체)
				if (knightBase.HaveSkill(N5UnitMyBase.SkillType.CLONE) == true
					&& knightBase.GetState() == N5UnitMyBase.STATE.FIRE)
				{
					LsEventListener.Broadcast("EVENT_CLONE_KNIGHT", knightBase);
				}

				// Jump_Over (battle nun)
				if (knightBase.HaveSkill(N5UnitMyBase.SkillType.JUMP_OVER) == true
					&& knightBase.GetState() == N5UnitMyBase.STATE.FIRE)
				{
					knightBase.TryJumpOver(this);
				}

				// stun
				if (typeMob != Type.BOSS && knightBase.HaveSkill(N5UnitMyBase.SkillType.STUN) == true
					&& knightBase.GetState() == N5UnitMyBase.STATE.FIRE)
				{
					var percent = knightBase.GetSkillValue_1(N5UnitMyBase.SkillType.STUN);
					if (Random.Range(0, int.MaxValue) % 100 < percent)
					{
						SetNextState(BlockState.STUN);
					}
				}

				// Damage_Transfer (thunder)
				if (knightBase.HaveSkill(N5UnitMyBase.SkillType.TRANSFER) == true
					&& knightBase.GetState() == N5UnitMyBase.STATE.FIRE)
				{
					var percent = knightBase.GetSkillValue_1(N5UnitMyBase.SkillType.TRANSFER);
					if (Random.Range(0, int.MaxValue) % 100 < percent)
					{
						// Stopping the coroutine by name first means each new transfer restarts
						// the chain from this block.
						StopCoroutine("CoroutineDamageTransfer");
						StartCoroutine("CoroutineDamageTransfer", knightBase);
					}
				}

				// fortress
				if (knightBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS) == true
					&& knightBase.GetState() == N5UnitMyBase.STATE.FIRE)
				{
					var percent = Mathf.RoundToInt(knightBase.buffCriticalChance * 100f);
					var damagePercent = Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax);
					var objectPosition = transform.position + Vector3.up * 15f + Random.insideUnitSphere * 1f;

					criticalRune = Random.Range(0, int.MaxValue) % 100 < percent;
					if (criticalRune == true)
					{
						// Example: damage 100, a rolled 150 percent and buffCriticalDamage 1.2
						// give 100 × 150 × 0.01 × 1.2 = 180.
						damageTotal = Mathf.RoundToInt((float)damageTotal * (float)damagePercent * 0.01f * knightBase.buffCriticalDamage);
						LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
					}
				}
			}
			else
			{
				var percent = Mathf.RoundToInt(knightBase.buffCriticalChance * 100f);
				var damagePercent = Random.Range(N5Config.Static.criticalDamagePercentMin, N5Config.Static.criticalDamagePercentMax);
				var objectPosition = transform.position + Vector3.up * 15f + Random.insideUnitSphere * 1f;

				criticalRune = Random.Range(0, int.MaxValue) % 100 < percent;
				if (criticalRune == true)
				{
					damageTotal = Mathf.RoundToInt((float)damageTotal * (float)damagePercent * 0.01f * knightBase.buffCriticalDamage);
					LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.CRITICAL);
				}
			}

			// Damage runs before the digit shows, so a killing hit still displays its number;
			// criticalRune changes how PlayTween draws it.
			Damage(damageTotal, DamagedBy.NORMAL);

			// Display normal damage
			if (critical == false)
			{
				if (inCollider.contacts.Length < 1)
				{
					return;
				}

				foreach (var it in arrayDamageDigit)
				{
					if (it.onActive == false)
					{
						// The digit rises above the block by textHP's world height, or starts at
						// the block itself when there is no textHP.
						it.PlayTween(damageTotal, transform.position + Vector3.up * (textHP != null ? textHP.transform.position.y : 0f), 0.15f, criticalRune);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Rolls the chance and scales damageTotal in place through ref. Example: 100 with
	/// criticalDamage 200 becomes 200. On a hit, a pooled effect showing the number is placed with
	/// its z capped at 32.5.
	/// </summary>
	bool DamageCritical(int percentCritical, int criticalDamage, ref int damageTotal, N5UnitMyBase unitBase, string prefabCritical, Vector3 inPosition)
	{
		var critical = false;
		if (Random.Range(0, int.MaxValue) % 100 < percentCritical)
		{
			var damage = (float)damageTotal * criticalDamage * 0.01f;
			damageTotal = Mathf.RoundToInt(damage);

			var effectCritical = LsObjectPool.Static.Take(prefabCritical);
			effectCritical.transform.position = inPosition;
			effectCritical.SetActive(true);
			var position = effectCritical.transform.position;
			if (position.z > 32.5f)
			{
				position.z = 32.5f;
			}
			effectCritical.transform.position = position;

			var damageText = effectCritical.GetComponentInChildren<Text>();
			if (damageText != null)
			{
				damageText.text = damageTotal.ToString();
			}

			critical = true;
		}

		return critical;
	}

	/// <summary>
	/// The random unit-sphere offset keeps repeated block effects from stacking on one spot.
	/// </summary>
	void DamageBlock(N5UnitMyBase unitBase, string prefabCritical, Vector3 inPosition)
	{
		var effectCritical = LsObjectPool.Static.Take(prefabCritical);
		effectCritical.transform.position = inPosition + Random.insideUnitSphere;
		effectCritical.SetActive(true);
		var position = effectCritical.transform.position;
		if (position.z > 32.5f)
		{
			position.z = 32.5f;
		}
		effectCritical.transform.position = position;
	}

	// Event callbacks ==================================================== begin
	private void EVENT_END_OF_DEAD_CAMERA()
	{
		SetNextState(BlockState.DEAD);
	}

	private void EVENT_ENABLE_RT_SHADOW(bool rtShadowEnabled)
	{
		// An inactive block skips this; OnEnable sets the shadow again when it is enabled.
		if (gameObject.activeSelf == true)
		{
			footHoldShadow.SetActive(!rtShadowEnabled);
		}
	}
	// Event callbacks ==================================================== end

	protected N5UIDamageDigit[] arrayDamageDigit;
	/// <summary>
	/// Health is clamped at 0 and DEAD is queued when it falls below 1. The bounce, animation
	/// trigger and HP display still update afterwards. Example: 30 of 120 health left sets the bar
	/// fill to 0.25.
	/// </summary>
	public void Damage(int inDamage, DamagedBy inBy = DamagedBy.NORMAL)
	{
		damagedBy = inBy;
		health -= inDamage;
		if (health < 1)
		{
			health = 0;
			if (textHP != null)
				textHP.enabled = false;
			SetNextState(BlockState.DEAD);
		}

		if (Time.realtimeSinceStartup - prevDemageTime > constDemageSkipTime)
		{
			var tween = TweenScale.Begin(graphicRoot, constDemageSkipTime, scaleBackupGraphic);
			tween.from = scaleBackupGraphic * 0.925f;
			tween.method = UITweener.Method.BounceOut;

			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.HIT);
			prevDemageTime = Time.realtimeSinceStartup;
		}

		animatorControl.SetTrigger("damage");
		if (textHP != null)
			textHP.text = health.ToString();
		imageHP.fillAmount = (float)health / healthBackup;
	}

	/// <summary>
	/// Uses the first idle one of the three digits; when none is idle, no number shows.
	/// </summary>
	public void DisplayDamageDigit(int inDamage, float inTime)
	{
		foreach (var it in arrayDamageDigit)
		{
			if (it.onActive == false)
			{
				it.PlayTween(inDamage, transform.position + Vector3.up * (textHP != null ? textHP.transform.position.y : 0f), inTime, false);
				break;
			}
		}
	}
	
	/// <summary>
	/// These clocks are static, so every block shares a single throttle for block reactions and for
	/// hit bounces.
	/// </summary>
	private static float prevBlockTime = 0;
	private static float prevDemageTime = 0;

	IEnumerator CoroutineDamageTransfer(N5UnitMyBase unitBase)
	{
		var propagateDirectionX = 0;
		var propagateDirectionZ = 0;
		var enemyForce = N5GameMaster.Static.enemyForce;
		// The walk follows one axis, the larger of |dx| and |dz|, and the z step is inverted.
		// Example: knight at (0,0,0) and block at (3,0,10) give X = 1 and Z = -1; since 3 < 10, X
		// becomes 0 and the walk steps tileZ by -1.
		var direction = this.transformCache.position - unitBase.transform.position;
		propagateDirectionX = direction.x <= 0 ? -1 : 1;
		propagateDirectionZ = direction.z <= 0 ? 1 : -1;
		if (Mathf.Abs(direction.x) > Mathf.Abs(direction.z))
		{
			propagateDirectionZ = 0;
		}
		else
		{
			propagateDirectionX = 0;
		}
		var decreasePercent = unitBase.GetSkillValue_2(N5UnitMyBase.SkillType.TRANSFER) * 0.01f;
		var currentDamage = unitBase.GetBaseDamage() ;
		var tileXCurrnt = tileX;
		var tileZCurrnt = tileZ;
		JumpStun(10f);
		yield return new WaitForSeconds(constDemageSkipTime);
		// This block only hops; each neighbour takes the decayed damage. Example: base 100 at 50
		// percent gives 50, 25, 13, 7, 4, 2, 1, 1… Ceiling rounding holds the damage at 1, so the
		// walk ends at an empty tile, at zero damage, or when the knight leaves FIRE.
		while (unitBase.GetState() == N5UnitMyBase.STATE.FIRE)
		{
			tileXCurrnt += propagateDirectionX;
			tileZCurrnt += propagateDirectionZ;
			var unit = enemyForce.GetMonster(tileXCurrnt, tileZCurrnt);
			if (unit != null)
			{
				currentDamage = Mathf.CeilToInt(currentDamage * decreasePercent) ;
				if (currentDamage > 0)
				{
					unit.Damage(currentDamage);
					unit.DisplayDamageDigit(currentDamage, 1.0f);
					unit.JumpStun(10f);
					yield return new WaitForSeconds(constDemageSkipTime);
				}
				else
				{
					yield return null;
					yield break;
				}
			}
			else
			{
				yield return null;
				yield break;
			}
		}
	}

	/// <summary>
	/// Sets health and both displays directly, without clamping and without any state change.
	/// </summary>
	public void SetHealthCurrent(int inHealth)
	{
		health = inHealth;
		textHP.text = inHealth.ToString();
		imageHP.fillAmount = (float)inHealth / healthBackup;
	}

	public void SetLevel(int inLevel)
	{
		level = inLevel;
	}

	public int GetLevel()
	{
		return level;
	}

	/// <summary>
	/// Plays only the first effect of the matching type.
	/// </summary>
	public void PlayFx(N5FxControl.Type inType, N5FxControl.delegateFxControlEnd inDelegate = null)
	{
		foreach (var it in arrayFx)
		{
			if (it.typeEffect == inType)
			{
				it.Play(inDelegate);
				break;
			}
		}
	}

	public void StopFx(N5FxControl.Type inType)
	{
		foreach (var it in arrayFx)
		{
			if (it.typeEffect == inType)
			{
				it.Stop();
				break;
			}
		}
	}

	/// <summary>
	/// Raises the graphic root by inHeight over 0.5 s while shaking it. iTween then calls
	/// OnCompleteJump on this object, which brings the root back to the Awake position rather than
	/// the starting one.
	/// </summary>
	public void Jump(float inHeight)
	{
		Hashtable hashMove = LsUtiliTween.AddHash_position(null, graphicRoot.transform.localPosition + Vector3.up * inHeight);
		hashMove = LsUtiliTween.AddHash_islocal(hashMove, true);
		hashMove = LsUtiliTween.AddHash_time(hashMove, 0.5f);
		hashMove = LsUtiliTween.AddHash_looptype(hashMove, iTween.LoopType.none);
		hashMove = LsUtiliTween.AddHash_easetype(hashMove, iTween.EaseType.easeOutQuad);
		hashMove = LsUtiliTween.AddHash_oncompleteparams(hashMove, inHeight);
		hashMove = LsUtiliTween.AddHash_oncompletetarget(hashMove, gameObject);
		hashMove = LsUtiliTween.AddHash_oncomplete(hashMove, "OnCompleteJump");
		iTween.MoveTo(graphicRoot, hashMove);

		iTween.ShakeRotation(graphicRoot, Vector3.one * 5f, 0.75f);
	}

	void OnCompleteJump(float inHeight)
	{
		Hashtable hashMove = LsUtiliTween.AddHash_position(null, positionGraphicRoot);
		hashMove = LsUtiliTween.AddHash_islocal(hashMove, true);
		hashMove = LsUtiliTween.AddHash_time(hashMove, 0.5f);
		hashMove = LsUtiliTween.AddHash_looptype(hashMove, iTween.LoopType.none);
		hashMove = LsUtiliTween.AddHash_easetype(hashMove, iTween.EaseType.easeInQuad);
		iTween.MoveTo(graphicRoot, hashMove);
	}

	/// <summary>
	/// The same rise and return as Jump, at 0.15 s each way and without the shake.
	/// </summary>
	public void JumpStun(float inHeight)
	{
		Hashtable hashMove = LsUtiliTween.AddHash_position(null, graphicRoot.transform.localPosition + Vector3.up * inHeight);
		hashMove = LsUtiliTween.AddHash_islocal(hashMove, true);
		hashMove = LsUtiliTween.AddHash_time(hashMove, 0.15f);
		hashMove = LsUtiliTween.AddHash_looptype(hashMove, iTween.LoopType.none);
		hashMove = LsUtiliTween.AddHash_easetype(hashMove, iTween.EaseType.easeOutQuad);
		hashMove = LsUtiliTween.AddHash_oncompleteparams(hashMove, inHeight);
		hashMove = LsUtiliTween.AddHash_oncompletetarget(hashMove, gameObject);
		hashMove = LsUtiliTween.AddHash_oncomplete(hashMove, "OnCompleteJumpStun");
		iTween.MoveTo(graphicRoot, hashMove);
	}

	void OnCompleteJumpStun(float inHeight)
	{
		Hashtable hashMove = LsUtiliTween.AddHash_position(null, positionGraphicRoot);
		hashMove = LsUtiliTween.AddHash_islocal(hashMove, true);
		hashMove = LsUtiliTween.AddHash_time(hashMove, 0.15f);
		hashMove = LsUtiliTween.AddHash_looptype(hashMove, iTween.LoopType.none);
		hashMove = LsUtiliTween.AddHash_easetype(hashMove, iTween.EaseType.easeInQuad);
		iTween.MoveTo(graphicRoot, hashMove);
	}
	#region STATE_MACHINE
	protected IEnumerator DEAD_CAMERA_STATE()
	{
		// Passes on the last collider's transform (null if none), this block and the damage cause,
		// then waits until the state changes.
		var transformRecent = recentCollideObject == null ? null : recentCollideObject.transform;
		LsEventListener.Broadcast("EVENT_ACTION_DEAD_CAMERA", transformRecent, transform, damagedBy);
		while (m_State == BlockState.DEAD_CAMERA)
		{
			yield return null;
		}
		NextState();
	}

	/// <summary>
	/// Shows the pooled stun marker, capped in z, and a lower P_Stun effect. After one second the
	/// root wobbles ±5 degrees around z until the state changes. The rotation then eases back for
	/// about 0.5 s, P_Stun returns to the pool, the rotation snaps to its backup and the wobble
	/// tween is destroyed.
	/// </summary>
	IEnumerator STUN_STATE()
	{
		JumpStun(10f);
		var objectStun = LsObjectPool.Static.Take("STUN");
		objectStun.transform.position = transformCache.position + Vector3.up * 15f;
		objectStun.SetActive(true);
		var position = objectStun.transform.position;
		if (position.z > 32.5f)	// 몬스터 수에 카운팅 되는 종류라, 제한을 걸어 두어서 겹침을 방지한다.
		{
			position.z = 32.5f;
		}
		objectStun.transform.position = position;

		objectStun = LsObjectPool.Static.Take("P_Stun");
		objectStun.transform.position = transformCache.position + Vector3.up * 5f;
		objectStun.SetActive(true);
		yield return new WaitForSeconds(1f);
		var tweenRotation = TweenRotation.Begin(graphicRoot, constDemageSkipTime, Quaternion.Euler(0f, 0f, 5f));
		tweenRotation.style = UITweener.Style.PingPong;
		tweenRotation.from = new Vector3(0f, 0f, -5f);
		
		while (m_State == BlockState.STUN)
		{
			yield return null;
		}
		float time = 0f;
		while (time <= 0.5f)
		{
			graphicRoot.transform.localRotation = Quaternion.Lerp(graphicRoot.transform.localRotation, rotationBackupGraphic, Time.deltaTime * 10f);
			time += Time.deltaTime;
			yield return null;
		}
		LsObjectPool.Static.Return(objectStun);
		graphicRoot.transform.localRotation = rotationBackupGraphic;
		Destroy(tweenRotation);
		NextState();
	}
	#endregion
}
