/*
 * Runs the player's knight launcher as a coroutine state machine. Input calls (StartAim, Drag,
 * LockAim, Attack) move it from IDLE through AIM and AIM_LOCK to ATTACK. In ATTACK, knights from
 * the inventory are taken from the object pool, buffed and fired one at a time along the guide
 * line's aim. Each NAME_STATE coroutine loops until m_State leaves its own state and then calls
 * NextState, so SetNextState is the hand-off between them. Four unit lists (all, fired, field
 * pickups, clones) are shared by the grounding event, the retreat and wait states, and Reset,
 * which count, pool and clear them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The generic argument ties the N5Unit base's Goto/SetNextState/NextState machinery to the
/// PlayerState values below.
/// </summary>
public class N5UnitPlayer : N5Unit<N5UnitPlayer.PlayerState>
{
  /// <summary>
  /// Every value except END has a matching NAME_STATE coroutine in the StateMachine region.
  /// </summary>
  public enum PlayerState
  {
    READY = 0,
    IDLE,
    AIM,
    AIM_LOCK,
    ATTACK,
    RETREAT,
    WAIT,
    BREAK,
    STAGE_END,
    END
  }
  private const float constDefaultDragOffsetScreen = 0.15f;  // 예부분에 끌며 클릭하더라도 15%범위 내에선 Hit으로 판단.
  public Transform arrowMark;
  public Transform retreatPoint;
  public N5GuideLine guideLine;
  public LineRenderer lineRenderer;
  public LineRenderer lineRendererOffset;
  public ParticleSystem particleLevelup;
  /// <summary>
  /// Cached in Awake so that OnEnable and EVENT_ENABLE_RT_SHADOW can switch shadow casting on every
  /// child mesh.
  /// </summary>
  MeshRenderer[] arrayMeshRenderer;

  /// <summary>
  /// Knights built for the current volley in ATTACK_STATE. ApplyBuffFortress removes the knights it
  /// absorbs, so this list can be shorter than the inventory list.
  /// </summary>
  public List<N5UnitMyBase> listUnitAll = new List<N5UnitMyBase>();
  /// <summary>
  /// Knights already launched. Its count plus listUnitClone's count is the total that
  /// EVENT_UNIT_GROUNDED waits for before declaring that every knight has arrived.
  /// </summary>
  public List<N5UnitMyBase> listUnitFired = new List<N5UnitMyBase>();
  /// <summary>
  /// Pickup knights spawned on the field. Each one is banked into the inventory when it grounds, or
  /// when the next ATTACK_STATE starts.
  /// </summary>
  public List<N5UnitMyBase> listUnitField = new List<N5UnitMyBase>();
  /// <summary>
  /// Clones made by CoroutineCloneKnight. They are counted for arrival and retreat together with
  /// the fired knights.
  /// </summary>
  public List<N5UnitMyBase> listUnitClone = new List<N5UnitMyBase>();
  public List<N5UnitCannon> listCannon = new List<N5UnitCannon>();
  List<Vector3> listVelocityTemp = new List<Vector3>();
  List<Vector3> listAngularVTemp = new List<Vector3>();

  IEnumerator CoroutineAuto()
  {
    yield return null;
  }

  void SetAutoPlay()
  {
  }
  /// <summary>
  /// When true, ATTACK and WAIT do not switch to RETREAT just because no monster remains. Set by
  /// SetDontRetreat and cleared by Reset.
  /// </summary>
  bool enemyReady = false;
  /// <summary>
  /// Set once every fired and cloned knight has grounded, and cleared when IDLE_STATE starts.
  /// </summary>
  bool unitArriveAll = false;
  bool dontRetreat = false;

	#region Unity Implement	
	void Awake()
  {
    base.Awake();

    cameraMain = Camera.main;
    // A single-bit mask for the named layer, shared by IsHitGround and GetWorldFromScreen.
    layerMaskGroundTouch = 1 << LayerMask.NameToLayer("ground_touch");

    // Each event name matches an EVENT_ method in this class. All of them are removed together in
    // OnDestroy.
    LsEventListener.AddListener("EVENT_UNIT_GROUNDED", this);
    LsEventListener.AddListener("EVENT_PRINCESS_SKILL", this);
    LsEventListener.AddListener("EVENT_MONSTER_APPROACH_WARNING", this);
    LsEventListener.AddListener("EVENT_SPAWN_KNIGHT_IN_FIELD", this);
    LsEventListener.AddListener("EVENT_UNIT_RETREAT", this);
    LsEventListener.AddListener("EVENT_NEXT_WAVE", this);
    LsEventListener.AddListener("EVENT_ENABLE_RT_SHADOW", this);
    LsEventListener.AddListener("EVENT_CLONE_KNIGHT", this);

    animControl = GetComponentInChildren<Animator>();
    arrayMeshRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();
  }

  void Start()
  {
    lineRenderer.gameObject.SetActive(false);
    lineRendererOffset.gameObject.SetActive(false);
  }


  void OnEnable()
  {
    // Stopping coroutines first keeps a state loop from before the disable from running beside the
    // new READY loop.
    StopAllCoroutines();
    Goto(PlayerState.READY);
    if (N5LightControl.Static)
    {
      foreach (var meshRenderer in arrayMeshRenderer)
        meshRenderer.shadowCastingMode = N5LightControl.Static.IsEnableRTShadow() ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
    }
  }

  void OnDestroy()
  {
    LsEventListener.RemoveListener(this);
  }
	#endregion	

	#region Control
  bool IdleInited = false;
  /// <summary>
  /// Returns false unless IDLE_STATE has finished its setup (IdleInited) and neither the thunder
  /// nor the spear-trap spell is active.
  /// </summary>
  public bool StartAim(Vector3 inClick)
  {
    if (!IdleInited)
      return false;
    if (onSkillThunder || onSkillSpearTrap)
      return false;

    bool bHit = false;
    // The probe starts 1280 * 0.15 = 192 screen units below the click and moves up by 19.2 after
    // each miss. That tests offsets -192, -172.8 … -19.2 for at most ten rays, and after ten
    // misses drag ends exactly at inClick.
    var drag = inClick - Vector3.up * 1280.0f * constDefaultDragOffsetScreen;
    for (int i = 0; i < 10; ++i) {
      bHit = GetWorldFromScreen(drag, out clickPositionWorld);
      if (bHit) break;
      // 영역 확장.
      drag += Vector3.up * 1280.0f * constDefaultDragOffsetScreen / 10.0f;
    }
    // clickPosition keeps the shifted probe point, not inClick, and AIM_STATE measures drag
    // distance from it.
    clickPosition = drag;

    if (bHit)
    {
      SetNextState(PlayerState.AIM);
      // Starting currentPosition at the click gives AIM_STATE a zero-length drag until Drag
      // reports a new position.
      currentPosition = clickPosition;  // 첫진입을 CLICK 위치로 설정.
      return true;
    }

    return false;
  }

  public void CancelAim()
  {
    // Also hides both aim lines and the guide line, which AIM_STATE and IDLE_STATE's exit turned
    // on.
    if (m_State != PlayerState.IDLE)
    {
      SetNextState(PlayerState.IDLE);
      lineRenderer.gameObject.SetActive(false);
      lineRendererOffset.gameObject.SetActive(false);
      guideLine.gameObject.SetActive(false);
    }
  }

  public void StartGame()
  {
    StopAllCoroutines();
    Goto(PlayerState.IDLE);
  }

  public void ClearCannon()
  {
    foreach (var cannon in listCannon)
      LsObjectPool.Static.Return(cannon.gameObject);

    listCannon.Clear();
  }

  public void PlaceCannon()
  {
    // Cannons from an earlier placement go back to the pool first, so placing twice does not
    // duplicate them.
    ClearCannon();

    List<N5Inven.Cannon> listCannonInven = N5Inven.Static.GetCannonList();
    foreach (var cannonInven in listCannonInven)
    {
      GameObject goCannon = LsObjectPool.Static.Take("Cannon01");
      N5UnitCannon unitCannon = goCannon.GetComponent<N5UnitCannon>();
      // The slot is set before the broadcast, because the broadcast passes it along with the
      // cannon's transform.
      unitCannon.cannonSlot = cannonInven.cannonSlot;

      LsEventListener.Broadcast("EVENT_PLACE_CANNON", unitCannon.transform, unitCannon.cannonSlot);
      goCannon.SetActive(true);
      listCannon.Add(unitCannon);
    }
  }

  public void HideCannonDamageDigit(bool isHide)
  {
    foreach (var cannon in listCannon)
      cannon.textBallCount.enabled = !isHide;
  }

  public void Reset()
  {
    // Every tracked unit is pushed through EVENT_UNIT_GROUNDED so it is counted, banked or pooled
    // exactly as on a normal landing, before the lists are cleared.
    List<N5UnitMyBase> listUnitReset = new List<N5UnitMyBase>();
    listUnitReset.AddRange(listUnitFired);
    listUnitReset.AddRange(listUnitField);
    listUnitReset.AddRange(listUnitClone);
    foreach (var unitMyBase in listUnitReset)
    {
      EVENT_UNIT_GROUNDED(unitMyBase);
    }
    lineRenderer.gameObject.SetActive(false);
    lineRendererOffset.gameObject.SetActive(false);
    guideLine.gameObject.SetActive(false);

    dontRetreat = false;

    // Zeroed after the grounding calls above, which raise it.
    arrivedCount = 0;

    listUnitAll.Clear();
    listUnitField.Clear();
    listUnitFired.Clear();
    listUnitClone.Clear();

    StopAllCoroutines();
    // Rebind returns the animator to its default pose and parameters, undoing triggers and speed
    // changes from the last attack.
    animControl.Rebind();
    SetAutoPlay();
  }

  public void SetDontRetreat(bool isSet)
  {
    dontRetreat = isSet;
  }

  public void LockAim(bool isLock)
  {
    // Toggles only between AIM and AIM_LOCK. Calls made in any other state are ignored.
    if (m_State == PlayerState.AIM && isLock)
      SetNextState(PlayerState.AIM_LOCK);
    if (m_State == PlayerState.AIM_LOCK && isLock == false)
      SetNextState(PlayerState.AIM);
  }

  /// <summary>
  /// Screen-space click and drag positions, and the ground point under the click. AIM_STATE turns
  /// the difference between them into the aim line and the fire angle.
  /// </summary>
  Vector3 clickPosition;
  Vector3 clickPositionWorld;
  Vector3 clickPositionWorldInput;
  Vector3 currentPosition;
  Camera cameraMain;

  /// <summary>
  /// Spell flags set by EVENT_PRINCESS_SKILL. Thunder blocks aiming and firing; spear trap pauses
  /// firing and the retreat/wait loops.
  /// </summary>
  bool onSkillThunder = false;
  bool onSkillSpearTrap = false;

  public void Drag(Vector3 inPosition)
  {
    currentPosition = inPosition;
  }

  public void Attack()
  {
    // Attacking is allowed only after aiming, so calls from IDLE or later states do nothing.
    if (m_State != PlayerState.AIM && m_State != PlayerState.AIM_LOCK)
      return;

    SetNextState(PlayerState.ATTACK);
    LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "run");
  }

  int layerMaskGroundTouch;
  RaycastHit hitInfo;

  /// <summary>
  /// Writes the shared hitInfo field, the same field that GetWorldFromScreen uses.
  /// </summary>
  public bool IsHitGround(Vector3 inScreenPos)
  {
    return Physics.Raycast(cameraMain.ScreenPointToRay(inScreenPos), out hitInfo, float.MaxValue, layerMaskGroundTouch);
  }

  /// <summary>
  /// Fire direction from AIM_STATE; firstArrivedPosition and arrivedCount are filled by
  /// EVENT_UNIT_GROUNDED and read by CoroutineMoveNext.
  /// </summary>
  Vector3 fireDirection = new Vector3();
  Vector3 firstArrivedPosition = new Vector3();
  int arrivedCount = 0;

  Animator animControl;

  /// <summary>
  /// Clear before Play restarts the effect from nothing, even if a previous level-up is still
  /// playing.
  /// </summary>
  public void LevelupEffect()
  {
    particleLevelup.gameObject.SetActive(true);
    particleLevelup.Clear();
    particleLevelup.Play(true);
  }

  public bool IsThereAddUnitInField()
  {
    return listUnitField.Count > 0;
  }

  /// <summary>
  /// Aiming can begin only from IDLE.
  /// </summary>
  public bool CanConrolAim()
  {
    return GetState() == PlayerState.IDLE;
  }

  #endregion

  #region Utility
  /// <summary>
  /// Builds a pooled knight from its table row. Power depends on the level the inventory holds for
  /// that id.
  /// </summary>
  N5UnitMyBase AddUnitFromTable(int tableId)
  {
    string prefabName = N5Data.Static.GetPrefabFromKnightTable(tableId);
    int colorIdx = N5Data.Static.GetColorIDFromKnightTable(tableId);
    int level = N5Inven.Static.GetKnightLevel(tableId);
    int basePower = N5Data.Static.GetPowerFromKnightTable(tableId, level);
    GameObject goUnitMyBase = LsObjectPool.Static.Take(prefabName);
    N5UnitMyBase unitMyBase = goUnitMyBase.GetComponent<N5UnitMyBase>();
    unitMyBase.InitUnit(tableId, basePower, colorIdx);

    return unitMyBase;
  }

  /// <summary>
  /// Each fortress holder takes the base damage of up to `count` non-"sp" knights, removes them
  /// from listUnitAll so they are not fired, and multiplies its own total by 1 + enhance.
  /// </summary>
  void ApplyBuffFortress()
  {
    List<N5UnitMyBase> listUnitBuff = new List<N5UnitMyBase>();
    List<N5UnitMyBase> listUnitBuffTarget = new List<N5UnitMyBase>();
    foreach (var unitMyBase in listUnitAll)
    {
      if (unitMyBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS))
        listUnitBuff.Add(unitMyBase);
    }
    foreach (var unitMyBase in listUnitBuff)
    {
      var count = unitMyBase.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_FORTRESS);
      var enhance = unitMyBase.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_FORTRESS) * 0.01f;
      int countProcess = 0;
      int baseDamageAccum = 0;
      // Rebuilt for each holder, so a later holder only sees knights that earlier holders did not
      // already absorb.
      listUnitBuffTarget.Clear();  // Tweak code for new buff addition - 낮은거부터 버프.
      baseDamageAccum += unitMyBase.GetBaseDamage(); // 요새는 전체대상에 자신도 포함.
      foreach (var unitBuff in listUnitAll)
      {
        if (N5Data.Static.IsTypeFromKnightTable("sp", unitBuff.tableId) == false)
          listUnitBuffTarget.Add(unitBuff);
      }
      // countProcess is checked after adding, so at least one target is absorbed when any exist,
      // even with a count of 0.
      foreach(var unitMyBase_Target in listUnitBuffTarget)
      {
        baseDamageAccum += unitMyBase_Target.GetBaseDamage();
        listUnitAll.Remove(unitMyBase_Target);
        ++countProcess;
        if (countProcess >= count)
          break;
      }
      // Example: accum 101 and enhance 0.1 give 111.1 + 0.5 = 111.6, which rounds to 112.
      var power = Mathf.RoundToInt((baseDamageAccum * (1 + enhance)) + 0.5f);
      unitMyBase.SetBaseDamage(power);
    }
  }

  float fireSpeedupSum = 0.0f;
  float moveSpeedupSum = 0.0f;
  float defaultOffsetRatio;

  /// <summary>
  /// Skill values are percents. Example: two knights with fire values 20 and 30 give fireSpeedupSum
  /// 0.5, so an animator speed of 1.0 becomes 1.5.
  /// </summary>
  void ApplyBuffSpeedup()
  {
    fireSpeedupSum = 0.0f;
    moveSpeedupSum = 0.0f;
    foreach (var unitMyBase in listUnitAll)
    {
      if (unitMyBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_SPEED))
      {
        int fireSpeedup = unitMyBase.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_SPEED);
        int moveSpeedup = unitMyBase.GetSkillValue_2(N5UnitMyBase.SkillType.BUFF_SPEED);

        // A value of int.MaxValue is left out of the sum.
        if (fireSpeedup != int.MaxValue)
          fireSpeedupSum += fireSpeedup * 0.01f;
        if (moveSpeedup != int.MaxValue)
          moveSpeedupSum += moveSpeedup * 0.01f;
      }
    }

    // The speed change is undone in ATTACK_STATE, which sets the animator speed back to 1.0 after
    // the volley.
    if (fireSpeedupSum > 0.0f)
      animControl.speed += (animControl.speed * fireSpeedupSum);
  }

  /// <summary>
  /// First every knight is reset to the config chance and 1.0 damage. Then the bonuses of all
  /// holders are summed, e.g. chance skills of 10 and 15 add 0.25.
  /// </summary>
  void ApplyBuffCritical()
  {
    float criticalDamage = 1.0f;
    float criticalChance = N5Config.Static.criticalDamageBasePercent;

    foreach (var unitMyBase in listUnitAll)
    {
      unitMyBase.buffCriticalChance = criticalChance;
      unitMyBase.buffCriticalDamage = 1.0f;
    }

    foreach (var unitMyBase in listUnitAll)
    {
      if (unitMyBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_CRITICAL))
      {
        criticalChance += unitMyBase.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_CRITICAL) * 0.01f;
      }
    }
    foreach (var unitMyBase in listUnitAll)
    {
      if (unitMyBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_CRITICAL_DAMAGE))
      {
        criticalDamage += unitMyBase.GetSkillValue_1(N5UnitMyBase.SkillType.BUFF_CRITICAL_DAMAGE) * 0.01f;
      }
    }

    foreach (var unitMyBase in listUnitAll)
    {
      // Special knights without the fortress skill keep the reset values and get no bonus.
      if (unitMyBase.IsSpecialKnight() == false || unitMyBase.HaveSkill(N5UnitMyBase.SkillType.BUFF_FORTRESS))
      {
        unitMyBase.buffCriticalChance = criticalChance;
        unitMyBase.buffCriticalDamage = criticalDamage;
      }
    }
  }

  /// <summary>
  /// Returns false and Vector3.zero when the ray misses the ground_touch layer.
  /// </summary>
  bool GetWorldFromScreen(Vector3 inScreenPos, out Vector3 inWorldPos)
  {
    bool bHitBackGround = Physics.Raycast(cameraMain.ScreenPointToRay(inScreenPos), out hitInfo, float.MaxValue, layerMaskGroundTouch);
    inWorldPos = Vector3.zero;

    if (bHitBackGround)
    {
      inWorldPos = hitInfo.point;
      return true;
    }
    else
    {
      return false;
    }
  }

  void CheckAndMoveToNextPosition()
  {
    // The coroutine is started by name, so it must also be stopped by name to restart it cleanly.
    StopCoroutine("CoroutineMoveNext");
    StartCoroutine("CoroutineMoveNext");
  }

  IEnumerator CoroutineMoveNext()
  {
    // Waits for the first landing, which EVENT_UNIT_GROUNDED records in firstArrivedPosition.
    while (arrivedCount < 1)
      yield return null;

    Vector3 targetTo = transformCache.position;
    targetTo.x = firstArrivedPosition.x;
    // Only x follows the first landing point, kept within -10 to 10. y and z stay where they are.
    targetTo.x = Mathf.Clamp(targetTo.x, -10.0f, 10.0f);

    while(true)
    {
      // Each frame covers deltaTime * 10 of the remaining gap and stops once it is under 0.001
      // units, then snaps to the target.
      transformCache.position = Vector3.Lerp(transformCache.position, targetTo, Time.deltaTime * 10.0f);
      if( (transformCache.position - targetTo).sqrMagnitude < 0.000001f)
        break;
      else
        yield return null;
    }
    transformCache.position = targetTo;
  }

  /// <summary>
  /// Also true while field pickups are still tracked, even if every volley knight is inactive.
  /// </summary>
  bool IsThereActiveUnit()
  {
    bool isThereActiveUnit = false;
    foreach (var unitMyBase in listUnitAll)
    {
      if (unitMyBase.gameObject.activeSelf)
      {
        isThereActiveUnit = true;
        break;
      }
    }

    return isThereActiveUnit || listUnitField.Count > 0;
  }
  #endregion

  #region Event
  /// <summary>
  /// Landed knights from a volley or clone are counted. Field pickups are banked into the
  /// inventory. Any other unit goes back to the pool. Example: 3 fired and 1 clone means the 4th
  /// landing sets unitArriveAll.
  /// </summary>
  void EVENT_UNIT_GROUNDED(N5UnitMyBase inArrived)
  {
    if (listUnitFired.Contains(inArrived) || listUnitClone.Contains(inArrived))
    {
      arrivedCount++;
      if (arrivedCount == 1)
        firstArrivedPosition = inArrived.transform.position;

      if (arrivedCount >= listUnitFired.Count + listUnitClone.Count)
      {
        LsEventListener.Broadcast("EVENT_UI_KNIGHT_ANIMATION", "idle");
        unitArriveAll = true;
      }
    }
    else if (listUnitField.Contains(inArrived))
    {
      // firstGet must be read before AddUnitInGame records the knight, or it would always be
      // false.
      LsObjectPool.Static.Return(inArrived.gameObject);
      listUnitField.Remove(inArrived);
      bool firstGet = !N5Inven.Static.HaveAlreadyKnight(inArrived.GetTableId());
      N5Inven.Static.AddUnitInGame(inArrived.GetTableId());
      LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", inArrived.GetTableId(), firstGet);
    }
    else
    {
      LsObjectPool.Static.Return(inArrived.gameObject);
    }

    // The Unity object check skips units whose objects are already destroyed.
    if (inArrived)
      inArrived.gameObject.SetActive(false);
    // After every knight has arrived, story mode closes the stage and other modes go back to IDLE,
    // and the whole volley is returned to the pool.
    if (unitArriveAll)
    {
      if (N5GameMaster.gameMode == GameMode.STORY)
        SetNextState(PlayerState.STAGE_END);
      else
        SetNextState(PlayerState.IDLE);

      foreach (var unitMyBase in listUnitAll)
      {
        LsObjectPool.Static.Return(unitMyBase.gameObject);
      }
    }
  }

  public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
  {
    int princeLevel = N5Inven.Static.princessLevel;
    var tableIdKnight = N5Data.Static.GetMaxKnightLevelTable(princeLevel);
    N5UnitMyBase unitMyBase = AddUnitFromTable(tableId);
    unitMyBase.gameObject.SetActive(true);
    // The pickup is placed on the arrow mark's height and sent toward the retreat point with
    // Capture.
    inPosition.y = arrowMark.transform.position.y;
    unitMyBase.transform.position = inPosition;
    listUnitField.Add(unitMyBase);
    unitMyBase.Capture(retreatPoint.position);
    N5FxControl.PlayOnce("CFX_GroundSmokeExplosionAlt", inPosition, 5.0f);
    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GET_KNIGHT);
  }

  void EVENT_PRINCESS_SKILL(bool enableSkill, N5Spell.Type inSpell)
  {
    if (enableSkill)
    {
      if (inSpell == N5Spell.Type.METHO)
      {
        onSkillThunder = true;
        // Thunder pulls the volley back at once if it is underway.
        if (m_State == PlayerState.ATTACK || m_State == PlayerState.WAIT)
          SetNextState(PlayerState.RETREAT);
      }

      if (inSpell == N5Spell.Type.SPEAR_TRAP)
      {
        onSkillSpearTrap = true;
        // Spear trap freezes fired knights and clones. Disabling any spell clears both flags and
        // unpauses them.
        foreach (var unitMyBase in listUnitFired)
          unitMyBase.SetPause(true);
        foreach (var unitMyBase in listUnitClone)
          unitMyBase.SetPause(true);
      }
    }
    else
    {
      onSkillThunder = false;
      onSkillSpearTrap = false;
      foreach (var unitMyBase in listUnitFired)
        unitMyBase.SetPause(false);
      foreach (var unitMyBase in listUnitClone)
        unitMyBase.SetPause(false);
    }
  }

  void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
  {
    if (inEnable)
      animControl.SetTrigger("alert");
  }

  void EVENT_UNIT_RETREAT()
  {
    if (m_State == PlayerState.WAIT || m_State == PlayerState.ATTACK)
      SetNextState(PlayerState.RETREAT);
  }

  void EVENT_NEXT_WAVE(int inWave, bool alreadyFinal)
  {
  }

  void EVENT_ENABLE_RT_SHADOW(bool inEnable)
  {
    if (N5LightControl.Static)
    {
      foreach (var meshRenderer in arrayMeshRenderer)
        meshRenderer.shadowCastingMode = inEnable ? UnityEngine.Rendering.ShadowCastingMode.On : UnityEngine.Rendering.ShadowCastingMode.Off;
    }
  }

  void EVENT_CLONE_KNIGHT(N5UnitMyBase inUnit)
  {
    StartCoroutine("CoroutineCloneKnight", inUnit);
  }

  /// <summary>
  /// The clone spawns at the original's position and grows to 1.75x scale in 0.25 s while spinning
  /// 360 * 1.8 to 2.2 degrees over 0.5 s. It then shrinks back in 0.25 s and fires with the shared
  /// move speed-up.
  /// </summary>
  IEnumerator CoroutineCloneKnight(N5UnitMyBase inUnit)
  {
    var posOriginal = inUnit.transform.position;
    N5FxControl.PlayOnce("CFXM_Clone", posOriginal + Vector3.up * 1.0f, 0.5f);

    // The clone's table id comes from the CLONE skill value of the knight being cloned.
    int tableId = inUnit.GetSkillValue_1(N5UnitMyBase.SkillType.CLONE);
    N5UnitMyBase unitClone = AddUnitFromTable(tableId);
    unitClone.gameObject.SetActive(true);
    listUnitClone.Add(unitClone);

    float scaleRatio = 1.75f;
    float animDuration = 0.25f;
    unitClone.transform.position = posOriginal;
    var startScale = unitClone.transform.localScale;
    var ht = LsUtiliTween.AddHash_scale(null, startScale * scaleRatio);
    ht = LsUtiliTween.AddHash_time(ht, animDuration);
    ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
    iTween.ScaleTo(unitClone.gameObject, ht);
    iTween.RotateAdd(unitClone.gameObject, Vector3.up * 360.0f * Random.Range(1.8f , 2.2f), animDuration * 2.0f);    

    yield return new WaitForSeconds(animDuration);

    ht = LsUtiliTween.AddHash_scale(null, startScale);
    ht = LsUtiliTween.AddHash_time(ht, animDuration);
    ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeInCubic);
    iTween.ScaleTo(unitClone.gameObject, ht);

    yield return new WaitForSeconds(animDuration);

    unitClone.Fire(moveSpeedupSum);
  }
#endregion

#region StateMachine

  /// <summary>
  /// Waits for StartGame's Goto(IDLE) or any other state change before handing over.
  /// </summary>
  IEnumerator READY_STATE()
  {
    while (m_State == PlayerState.READY)
      yield return null;

    NextState();
    yield break;
  }

  IEnumerator IDLE_STATE()
  {
    unitArriveAll = false;
    enemyReady = false;
    arrivedCount = 0;
    guideLine.gameObject.SetActive(false);
    
    // IdleInited is true only while IDLE runs, which is what lets StartAim succeed. listUnitField
    // is not cleared here, so pickups carry into the next attack.
    IdleInited = true;
    listUnitAll.Clear();
    listUnitFired.Clear();
    listUnitClone.Clear();

    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    StartCoroutine("CoroutineAuto");
    // Leaving IDLE is not done here. StartAim's SetNextState(AIM) ends this loop.
    while (m_State == PlayerState.IDLE)
    {
      // 마법 스킬을 사용할 경우 잠시 대기후 충분히 텀이 생긴후 공격 시작.
      while (onSkillThunder)
        yield return null;

      yield return null;
    }
    // Guide line shown when leaving IDLE; CancelAim or ATTACK_STATE hides it.
    guideLine.gameObject.SetActive(true);
    guideLine.Aiming();

    IdleInited = false;
    NextState();
    yield break;
  }

  IEnumerator AIM_STATE()
  {
    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    while (m_State == PlayerState.AIM)
    {
      // Nudges the drag point one unit so the distance is never zero.
      if (clickPosition == currentPosition)
      {
        currentPosition = clickPosition + Vector3.up*1.0f;
      }

      Vector3 pointInAimMove;
      bool bHit = GetWorldFromScreen(currentPosition, out pointInAimMove);

      // Drags longer than 192 * 1.1 = 211.2 shrink the ratio. Example: a 384-unit drag gives 192 /
      // 384 = 0.5.
      float pointDistance = (currentPosition - clickPosition).magnitude;
      float originMargin = 1.1f;
      float originHeight = 192.0f;
      if (pointDistance > originHeight * originMargin)
        defaultOffsetRatio = originHeight / pointDistance;
      else
        defaultOffsetRatio = 1.0f;

      if (bHit)
      {
        Vector3 pointClick = clickPositionWorld;
        // Both ground points are pulled 10 units toward the camera so the lines draw in front of
        // the ground.
        Vector3 pointFwdClick = clickPositionWorld + (Camera.main.transform.position - clickPositionWorld).normalized * 10.0f;
        Vector3 pointMove = pointInAimMove;
        Vector3 pointFwdMove = pointMove + (Camera.main.transform.position - pointMove).normalized * 10.0f;
        // Both lines meet at ratio times the way from the click to the drag point. With ratio 0.5
        // each line covers half. With ratio 1 the main line has zero length and the offset line
        // spans it all.
        lineRenderer.SetPosition(0, pointFwdClick + (pointFwdMove - pointFwdClick) * defaultOffsetRatio);
        lineRenderer.SetPosition(1, pointFwdMove);
        lineRendererOffset.SetPosition(0, pointFwdClick + (pointFwdMove - pointFwdClick) * defaultOffsetRatio);
        lineRendererOffset.SetPosition(1, pointFwdClick);
        if (!lineRenderer.gameObject.activeSelf)
        {
          lineRenderer.gameObject.SetActive(true);
          lineRendererOffset.gameObject.SetActive(true);
        }

        // The aim is the ground vector from the click to the drag point, so the aim turns as the
        // drag moves.
        fireDirection = pointInAimMove - clickPositionWorld;
        fireDirection = fireDirection.normalized;
        float fireAngle = Vector3.Angle(Vector3.forward, fireDirection);
        // The angle is measured from world forward and made negative when the direction points
        // left or straight. Example: direction (-1, 0, 1) gives -45.
        fireAngle = Vector3.Dot(fireDirection, Vector3.right) <= 0.0f ? -fireAngle : fireAngle;
        guideLine.UpdateAimDirection(fireAngle);
      }

      yield return null;
    }
    NextState();
    yield break;
  }

  /// <summary>
  /// Tints the aim line red while locked and restores white on leaving.
  /// </summary>
  IEnumerator AIM_LOCK_STATE()
  {
    lineRenderer.material.color = Color.red;
    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    while (m_State == PlayerState.AIM_LOCK)
      yield return null;
    lineRenderer.material.color = Color.white;
    NextState();
    yield break;
  }

  /// <summary>
  /// Plays the attack effects, banks pending pickups, builds and buffs the volley from the
  /// inventory, then fires knights one by one along the guide line's current aim.
  /// </summary>
  IEnumerator ATTACK_STATE()
  {
    bool stateExit = false;
    animControl.SetTrigger("attack");
    lineRenderer.gameObject.SetActive(false);
    lineRendererOffset.gameObject.SetActive(false);
    guideLine.gameObject.SetActive(false);
    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.ATTACK);
    if(N5GameMaster.gameMode == GameMode.STORY)
      LsEventListener.Broadcast("EVENT_PLAYER_FIRED");

    // listUnitField clear.
    if (listUnitField.Count > 0)
    {
      Debug.LogWarning("ATTACK_STATE - unit field count - " + listUnitField.Count);
      // Any pickups still on the field are banked into the inventory now, with the same firstGet
      // order as EVENT_UNIT_GROUNDED.
      foreach (var unitMyBase in listUnitField)
      {
        Debug.LogWarning(unitMyBase.gameObject.activeSelf);
        bool firstGet = !N5Inven.Static.HaveAlreadyKnight(unitMyBase.GetTableId());
        N5Inven.Static.AddUnitInGame(unitMyBase.GetTableId());
        LsObjectPool.Static.Return(unitMyBase.gameObject);
        LsEventListener.Broadcast("EVENT_SPAWN_KNIGHT_ARRIVE", unitMyBase.GetTableId(), firstGet);
      }
      listUnitField.Clear();
    }

    N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;
    // The list is sorted below: "sp" knights first, then by ascending skill type, then by power,
    // ascending outside CHALLENGE and descending in it.
    List<N5Inven.Unit> listInvenUnit = N5Inven.Static.GetUnitList();
    // key를 구하고 key에 맞게 정렬.
    listInvenUnit.Sort((N5Inven.Unit lUnit, N5Inven.Unit rUnit) =>
    {
      bool lIsSpecial = N5Data.Static.IsTypeFromKnightTable("sp", lUnit.tableID);
      bool rIsSpecial = N5Data.Static.IsTypeFromKnightTable("sp", rUnit.tableID);
      if (lIsSpecial != rIsSpecial)
      {
        if (lIsSpecial)
          return -1;
        else
          return 1;
      }
      int lK_type = N5Data.Static.GetSkillType(lUnit.tableID);
      int rK_type = N5Data.Static.GetSkillType(rUnit.tableID);
      if (lK_type < rK_type)
        return -1;
      if (lK_type > rK_type)
        return 1;

      int lPower = N5Data.Static.GetPowerFromKnightTable(lUnit.tableID);
      int rPower = N5Data.Static.GetPowerFromKnightTable(rUnit.tableID);
      if (lPower == rPower)
        return 0;
      if (N5GameMaster.gameMode != GameMode.CHALLENGE)
      {
        if (lPower < rPower)
          return -1;
        else
          return 1;
      }
      else
      {
        if (lPower > rPower)
          return -1;
        else
          return 1;
      }
    });

    // Only CHALLENGE caps the volley size. Excluded ids are skipped before the cap is checked.
    int quickMax = N5GameMaster.gameMode != GameMode.CHALLENGE ? int.MaxValue : N5GameMaster.Static.quickModeMaxKnight;
    foreach (var inventUnit in listInvenUnit)
    {
      if (N5Inven.Static.GetUnitIdListExclude().Contains(inventUnit.tableID))
        continue;
      else
      {
        if (listUnitAll.Count < quickMax)
          listUnitAll.Add(AddUnitFromTable(inventUnit.tableID));
      }
    }

    // Fortress runs first because it removes knights and changes base damage, which the later
    // passes then read.
    ApplyBuffFortress();
    ApplyBuffSpeedup();
    ApplyBuffCritical();

    float orgFiredDelay = N5Config.Static.fireDelayDefault;
    // Example: a default of 0.2 with fireSpeedupSum 0.5 gives 0.1, clamped to at least the config
    // minimum and at most the default.
    float fireDelay = Mathf.Clamp(orgFiredDelay * (1.0f - fireSpeedupSum), N5Config.Static.fireDelayMin, orgFiredDelay);

    for (int i = 0; i < listUnitAll.Count; ++i)
    {
      var unitMyBase = listUnitAll[i];
      // && binds tighter than ||, so with no monsters left the first six knights (i 0 to 5) still
      // fire. Thunder or a RETREAT state stops the volley at once.
      stateExit = onSkillThunder || m_State == PlayerState.RETREAT || enemyForce.IsThereAnyMonster() == false && i > 5;
      if (stateExit)
        break;
      while (onSkillSpearTrap)
        yield return null;

      // 발사 연출 머 이런거는 여기.
      var aimDirection = guideLine.GetCurrentAimDirection();
      unitMyBase.gameObject.SetActive(true);
      unitMyBase.Fire(aimDirection, moveSpeedupSum);
      unitMyBase.transform.position = arrowMark.transform.position;
      listUnitFired.Add(unitMyBase);      

      // No delay after the last knight. The 1% error absorbs float drift: delay 0.1 with steps of
      // 0.02 waits exactly five fixed updates.
      if (i < listUnitAll.Count-1)
      {
        float timeAccum = 0.0f;
        float error = fireDelay * 0.01f;
        while (true)
        {
          timeAccum += Time.fixedDeltaTime;
          if (timeAccum - error <= fireDelay)
            yield return new WaitForFixedUpdate();
          else
            break;
        }
      }
    }

    // The short pause runs only when the volley was not cut off.
    if (!stateExit)
      yield return new WaitForSeconds(0.2f);

    animControl.speed = 1.0f;
    animControl.SetTrigger("idle");

    // With retreat allowed, thunder or an empty field sends the knights back. Otherwise the volley
    // moves on to WAIT.
    if (dontRetreat == false)
    {
      if (onSkillThunder || enemyForce.IsThereAnyMonster() == false)
        SetNextState(PlayerState.RETREAT);
    }

    if (m_State == PlayerState.ATTACK)
      SetNextState(PlayerState.WAIT);
    NextState();
    yield return null;
  }

  /// <summary>
  /// Recalls active volley knights and clones to the retreat point, then waits until none is active
  /// or 30 s pass.
  /// </summary>
  IEnumerator RETREAT_STATE()
  {
    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    animControl.SetTrigger("Spell_Thunder");

    yield return new WaitForSeconds(0.25f);
    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.RECALL);
    for (int i = 0; i < listUnitAll.Count; ++i)
    {
      N5UnitMyBase unitMyBase = listUnitAll[i];      
      if (!unitMyBase.gameObject.activeSelf)
        continue;

      unitMyBase.Retreat(retreatPoint.position);
    }

    for (int i = 0; i < listUnitClone.Count; ++i)
    {
      N5UnitMyBase unitMyBase = listUnitClone[i];
      if (!unitMyBase.gameObject.activeSelf)
        continue;

      unitMyBase.Retreat(retreatPoint.position);
    }

    yield return new WaitForSeconds(1.0f);

    // Every volley knight is moved to layer 20 once the recall has run for a second.
    foreach (N5UnitMyBase unitMyBase in listUnitAll)
    {
      unitMyBase.gameObject.layer = 20;
    }
    // The player then slides toward the first knight's landing point.
    CheckAndMoveToNextPosition();

    float accumTime = 0.0f;
    while (m_State == PlayerState.RETREAT)
    {
      while (onSkillSpearTrap)
        yield return null;

      // Units deactivate as they ground, so this becomes false once every recalled knight has
      // landed.
      if (IsThereActiveUnit() == false)
      {
        if (N5GameMaster.gameMode == GameMode.STORY)
          SetNextState(PlayerState.STAGE_END);
        else
          SetNextState(PlayerState.IDLE);
      }

      if (accumTime > 30.0f)
      {
        // This local list hides the field of the same name inside this block. It gathers every
        // tracked unit for forced grounding.
        List<N5UnitMyBase> listUnitAll = new List<N5UnitMyBase>();
        listUnitAll.AddRange(listUnitFired);
        listUnitAll.AddRange(listUnitField);
        listUnitAll.AddRange(listUnitClone);
        foreach (var unitMyBase in listUnitAll)
        {
          EVENT_UNIT_GROUNDED(unitMyBase);
        }
        listUnitFired.Clear();
        listUnitField.Clear();
        listUnitClone.Clear();
        SetNextState(PlayerState.STAGE_END);
      }

      accumTime += Time.deltaTime;
      yield return null;
    }

    NextState();
    yield break;
  }

  /// <summary>
  /// Waits while the knights are out. After speedIncreaseTime the knights speed up once, and after
  /// recallTipDisplayTime the recall tip is shown once.
  /// </summary>
  IEnumerator WAIT_STATE()
  {
    bool speedUp = false;
    bool recallTip = false;
    float accumTime = 0.0f;

    CheckAndMoveToNextPosition();

    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    N5EnemyForce enemyForce = N5GameMaster.Static.enemyForce;

    while (m_State == PlayerState.WAIT)
    {
      if (speedUp == false && accumTime > N5Config.Static.speedIncreaseTime)
      {
        speedUp = true;
        LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", true);
        for (int i = 0; i < listUnitAll.Count; ++i)
          listUnitAll[i].IncreaseSpeed(N5Config.Static.speedIncreaseRatio);
      }
      if (recallTip == false && accumTime > N5Config.Static.recallTipDisplayTime)
      {
        recallTip = true;
        LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", true);
      }

      accumTime += Time.deltaTime;
      // Retreat and arrival are both checked each frame; SetNextState is called again when more
      // than one holds.
      if (dontRetreat == false && enemyForce.IsThereAnyMonster() == false)
        SetNextState(PlayerState.RETREAT);
      if (unitArriveAll)
      {
        if (N5GameMaster.gameMode == GameMode.STORY)
          SetNextState(PlayerState.STAGE_END);
        else
          SetNextState(PlayerState.IDLE);
      }

      //      성능과는 무관하게 2분이 지나면 일단 후퇴.
      if (accumTime > 120.0f)
      {
        // After 120 s every tracked unit is forced through grounding and the stage ends, whatever
        // the knights are doing.
        List<N5UnitMyBase> listUnitAll = new List<N5UnitMyBase>();
        listUnitAll.AddRange(listUnitFired);
        listUnitAll.AddRange(listUnitField);
        listUnitAll.AddRange(listUnitClone);
        foreach (var unitMyBase in listUnitAll)
        {
          EVENT_UNIT_GROUNDED(unitMyBase);
        }
        listUnitFired.Clear();
        listUnitField.Clear();
        listUnitClone.Clear();
        SetNextState(PlayerState.STAGE_END);
      }
      while (onSkillSpearTrap)
        yield return null;
      yield return null;
    }

    // Both notices are turned off on any exit, including ones that were never shown.
    LsEventListener.Broadcast("EVENT_DISPLAY_RECALL_TIP", false);
    LsEventListener.Broadcast("EVENT_UNIT_SPEEDUP", false);
    NextState();
    yield break;
  }

  /// <summary>
  /// Announces the end of the attack and goes straight back to IDLE.
  /// </summary>
  IEnumerator STAGE_END_STATE()
  {
    LsEventListener.Broadcast("EVENT_PLAYER_STATE", m_State);
    LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
    SetNextState(PlayerState.IDLE);
    NextState();
    yield return null;
  }

  /// <summary>
  /// Idles until some outside call changes the state.
  /// </summary>
  IEnumerator BREAK_STATE()
  {
    while (m_State == PlayerState.BREAK)
      yield return null;

    NextState();
    yield break;
  }

  #endregion 
}
