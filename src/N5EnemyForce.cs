/*
 * Runs the enemy side of play as a state machine over a 6 by 10 tile grid. SPAWN fills the back
 * row, MOVE advances every unit one row, ATTACK runs the move timer while the player shoots, and
 * BREAK moves on to the next wave; boss waves use a separate B_ loop of summons, attacks and boss
 * advances. Two grids are kept in step: arrayEnemy holds each unit only at its anchor tile, while
 * arrayTileBuffer marks every tile the unit covers, so every placement, move or removal must
 * update both. Events from other systems feed in damage, removals, spell pauses and the player's
 * shots. Reset must come before FirstSpawn, and the move states hold at their end until StartGame
 * has set onGame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The generic argument ForceState is the state set; each ForceState value has a matching _STATE coroutine below,
/// and states hand off by calling SetNextState and then NextState.
/// </summary>
public class N5EnemyForce : LsState< N5EnemyForce.ForceState > {
	/// <summary>
	/// Tile x runs 0 to 5 across, and tile z runs from 0, the back row where later spawns appear,
	/// to 9, the row next to the base; enemies advance by increasing z.
	/// </summary>
	public const int constTileNumberWidth = 6;		// 적의 배치가 월 배치와 연관돼서 바꾸기 불편할 듯.. width = 6, Depth = 10 ... 배치로 사용
	public const int constTileNumberDepth = 10;
	/// <summary>
	/// Each tile is 4 world units square, so tile centres sit 2 units in from the tile edges.
	/// </summary>
	public const float constTileWidth = 4.0f;
	public const float constTileDepth = 4.0f;
	
	/// <summary>
	/// Tile x grows along world +x from this point and tile z grows along world -z.
	/// </summary>
	public Transform leftTop;			// 타일 0,0 기준 좌표, 지형 node 에 배치
	
	/// <summary>
	/// First stage number of the current wave; SPAWN_STATE treats levelCurrent equal to this as the
	/// start of the wave.
	/// </summary>
	int startLevelForWave = 0;


	/// <summary>
	/// The move states wait at their end until StartGame sets this; Reset clears it.
	/// </summary>
	bool onGame = false;
	/// <summary>
	/// Set while a spell runs; the spawn, move and attack loops spin on it, and the move timer
	/// stops counting.
	/// </summary>
	bool pauseMove = false;
	/// <summary>
	/// True once the wave has no stage for levelCurrent; from then on SPAWN adds nothing and ATTACK
	/// stops raising levelCurrent.
	/// </summary>
	bool waveSpawnEnd = false;

	/// <summary>
	/// Seconds counted toward the move interval by CoroutineSpawnTimeCheck.
	/// </summary>
	float spawnTimeAccum = 0.0f;

	/// <summary>
	/// Holds the unit at every tile of its footprint, so a multi-tile unit appears several times;
	/// GetMonster, IsEmptyTile and the spear trap read this grid.
	/// </summary>
	object[,] arrayTileBuffer = new object[constTileNumberWidth,constTileNumberDepth];			// 점유된 타일을 감지
	/// <summary>
	/// Holds each unit once, at its anchor (tileX, tileZ), which is the footprint's front-left
	/// corner; full-grid sweeps read this grid so each unit is handled once.
	/// </summary>
	N5UnitBlock[,] arrayEnemy = new N5UnitBlock[constTileNumberWidth,constTileNumberDepth];		// 배치된 적을 관리

	NorionGuard.CSecureVar< int > secureLevelCurrent = new NorionGuard.CSecureVar<int>();
	/// <summary>
	/// Level and wave are read and written only through these NorionGuard.CSecureVar wrappers.
	/// </summary>
	int 			     levelCurrent	 {  get { return  secureLevelCurrent.Get(); }  	 set { secureLevelCurrent.Set(value); }  }
	
	NorionGuard.CSecureVar< int > secureWaveCurrent = new NorionGuard.CSecureVar<int>();
	int 					 wavelCurrent {  get { return secureWaveCurrent.Get();  }	 set { secureWaveCurrent.Set(value);  } }
	
	/// <summary>
	/// Pool key for bomb enemies in the current wave, set by PrefareBombStage.
	/// </summary>
	string bombPrefab;
	/// <summary>
	/// Scratch list of candidate columns, cleared and rebuilt before each random pick in SpawnNext.
	/// </summary>
	List<int > listRandomTemp = new List< int >();
	/// <summary>
	/// Holds level numbers, not indices; SpawnNext checks its inLevel against this list.
	/// </summary>
	List<int > listBombStage = new List< int >();					// 폭발 몬스터가 있는 스테이지를 관리

	/// <summary>
	/// Move interval outside STAGE mode; FirstSpawn sets it to the configured maximum, and each
	/// SPAWN multiplies it down toward the minimum.
	/// </summary>
	float currentMonMoveIntervalQuickMode = 0.0f;
	/// <summary>
	/// The boss of a boss wave; RemovedOnBossBattle clears it when the boss dies, and
	/// IsBossBattleEnd treats null as the end of the fight.
	/// </summary>
	N5UnitBlock unitBoss = null;
	/// <summary>
	/// Summon rounds left before the boss itself advances; B_SPAWN and B_BOSS_MOVE refill it from
	/// boss data.
	/// </summary>
	int currentSummonTurn = 0;

	
	/// <summary>
	/// Each event name matches the EVENT_ handler method of the same name below.
	/// </summary>
	void Awake(){
		LsEventListener.AddListener( "EVENT_REMOVE_ENEMY", this );
		LsEventListener.AddListener( "EVENT_END_OF_GAME", this );
		
		LsEventListener.AddListener( "EVENT_REMOVE_FROM_TILE_BUFFER", this );
		LsEventListener.AddListener( "EVENT_SPELL_START", this );
		LsEventListener.AddListener( "EVENT_SPELL_END", this );
		LsEventListener.AddListener( "EVENT_PLAYER_FIRED", this );

		LsEventListener.AddListener( "EVENT_ATTACK_STATE_END", this );
		LsEventListener.AddListener( "EVENT_DAMAGE_BY_BOMB", this );
		LsEventListener.AddListener( "EVENT_DAMAGE_ALL_REGION", this );				// 강화된 검기 스펠에 따른 적의 폭발 이벤트

	}
	

	void Start(){

	}
	

	void OnDestroy(){
		// Drops all of this object's event subscriptions.
		LsEventListener.RemoveListener(this);
	}
	

	/// <summary>
	/// Space skips one level and forces the MOVE state, whatever the current state is.
	/// </summary>
	void Update(){											// 적의 배치에 대한 치트 코드 
		if( Input.GetKeyUp(KeyCode.Space) ){
			++levelCurrent;

			SetNextState(ForceState.MOVE);
		}
	}

	/// <summary>
	/// The quick-mode interval restarts at its maximum, and SPAWN_STATE shrinks it first thing, so
	/// the first round already runs one ratio step below the maximum.
	/// </summary>
	public void FirstSpawn(){
		StopAllCoroutines();
		currentMonMoveIntervalQuickMode = N5Config.Static.quickModeMonsterMoveIntervalMax;
		Goto(ForceState.SPAWN);
	}
	
	/// <summary>
	/// Lets the move states finish; until this is called, their coroutines wait after moving.
	/// </summary>
	public void StartGame(){
		onGame = true;
	}

	/// <summary>
	/// Returns every anchored enemy to the pool and clears both grids, then rewinds the wave and
	/// level to the scene's start wave.
	/// </summary>
	public void Reset(){
		onGame = false;
		pauseMove = false;

		listRandomTemp.Clear();

		wavelCurrent = N5SceneManager.Static.startWave;
		levelCurrent = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave);
		startLevelForWave = levelCurrent;

		StopAllCoroutines();

		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX  )
			for( int tileZ = 0; tileZ < constTileNumberDepth; ++tileZ ){
				arrayTileBuffer[ tileX, tileZ ]	 = null;
				N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
				if( unit ){
					LsObjectPool.Static.Return(unit.gameObject);
				}
				arrayEnemy[ tileX, tileZ ]	 = null;
			}
	}

	/// <summary>
	/// Returns the live grid, not a copy; entries are anchors only, so callers see each unit once.
	/// </summary>
	public N5UnitBlock[,] GetEnemyForceArray(){
		return arrayEnemy;
	}


	/// <summary>
	/// Plays the effect on every anchored unit, redirectors included.
	/// </summary>
	public void PlayFxAll( N5FxControl.Type inType, N5FxControl.delegateFxControlEnd inDelegate = null ){
		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX  )
			for( int tileZ = 0; tileZ < constTileNumberDepth; ++tileZ ){
				N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
				if( unit ){
					unit.PlayFx( inType, inDelegate );
				}
			}
	}

	/// <summary>
	/// Redirectors are skipped here and in every area damage except bombs.
	/// </summary>
	public void DamageAll ( int inDamage,  N5UnitBlock.DamagedBy inBy = N5UnitBlock.DamagedBy.NORMAL ){			// 전체 적에게 피해 입히기 - 스펠 관련
		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX  )
			for( int tileZ = 0; tileZ < constTileNumberDepth; ++tileZ ){
				N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
				if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
					unit.Damage( inDamage, inBy );
					unit.DisplayDamageDigit( inDamage, 1.0f );
				}
			}
	}

	/// <summary>
	/// Hits every column of rows inTileZ-inLine through inTileZ+inLine, clipped to 0 to 9; for
	/// example inTileZ 4 and inLine 1 hits rows 3, 4 and 5. Units are matched by their anchor row,
	/// so a tall unit whose anchor lies outside the band is not hit.
	/// </summary>
	public void DamageAllRegion ( int inDamage, int inLine, int inTileZ,  N5UnitBlock.DamagedBy inBy = N5UnitBlock.DamagedBy.NORMAL ){			// 전체 적에게 피해 입히기 - 스펠 관련
		for( int i = inTileZ - inLine; i <= inTileZ + inLine; ++i ){
			if( i >= 0 && i < constTileNumberDepth ){
				for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
					N5UnitBlock unit = arrayEnemy[ tileX, i ];
					if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
						unit.Damage( inDamage, inBy );
						unit.DisplayDamageDigit( inDamage, 1.0f );
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs the hit as a coroutine so the damage sweeps the column one row at a time.
	/// </summary>
	public void DamageBySpearTrap ( int inDamage, int tileX ){			// 가시함정에 의한 공격
		StartCoroutine( CoroutineDamageBySpear( inDamage, tileX ) );
	}
	/// <summary>
	/// Walks column tileX from row 9 back to row 0 at 0.1 s per row, about a second in all. It
	/// reads the tile buffer, so a unit is found on every tile it covers in that column.
	/// </summary>
	System.Collections.IEnumerator CoroutineDamageBySpear ( int inDamage, int tileX ){
		for( int tileZ = constTileNumberDepth - 1; tileZ >= 0; --tileZ ){
			N5UnitBlock unit = arrayTileBuffer[ tileX, tileZ ] as N5UnitBlock;
			if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
				unit.Damage( inDamage, N5UnitBlock.DamagedBy.SPEAR_TRAP );
				unit.DisplayDamageDigit( inDamage, 1.0f );
			}
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void JumpBySpearTrap ( int tileX ){			// 우주선 분석 중 가시 함정 타일에 있는 모든 적 점프
		// Started by name with one argument, so StopCoroutine can stop it by the same name.
		StartCoroutine( "CoroutineJumpBySpear", tileX );
	}
	/// <summary>
	/// Uses the same row-by-row sweep as the spear damage, but makes each unit in the column jump
	/// instead.
	/// </summary>
	System.Collections.IEnumerator CoroutineJumpBySpear ( int tileX ){
		for( int tileZ = constTileNumberDepth - 1; tileZ >= 0; --tileZ ){
			N5UnitBlock unit = arrayTileBuffer[ tileX, tileZ ] as N5UnitBlock;
			if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
				unit.Jump( 7.0f );
			}
			yield return new WaitForSeconds( 0.1f );
		}
	}

	/// <summary>
	/// Reads the tile buffer, so any tile of a multi-tile unit returns that unit; coordinates off
	/// the grid give null.
	/// </summary>
	public N5UnitBlock GetMonster( int tileX, int tileZ ){
		if( tileX < 0 || tileX >= constTileNumberWidth )
			return null;
		if( tileZ < 0 || tileZ >= constTileNumberDepth )
			return null;

		return arrayTileBuffer[ tileX, tileZ ] as N5UnitBlock;
	}

	/// <summary>
	/// True if any non-redirector covers a tile in column tileX.
	/// </summary>
	public bool IsThereAnyMonsterOnSpearTrap( int tileX ){
		for( int tileZ = constTileNumberDepth - 1; tileZ >= 0; --tileZ ){
			N5UnitBlock unit = arrayTileBuffer[ tileX, tileZ ] as N5UnitBlock;
			if( unit && unit.typeMob != N5UnitBlock.Type.REDIRECTOR )
				return true;
		}
		
		return false;
	}

	/// <summary>
	/// Redirectors don't count, so a grid holding only redirectors reads as empty, which lets waves
	/// end and SPAWN go on.
	/// </summary>
	public bool IsThereAnyMonster(){
		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX )
			for( int tileZ = 0; tileZ < constTileNumberDepth; ++tileZ ){
				N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
				if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
					return true;
				}
			}

		return false;
	}

	/// <summary>
	/// Aiming is allowed only while an attack state is active.
	/// </summary>
	public bool CanControlAim(){
		return ( GetState() == ForceState.ATTACK || GetState() == ForceState.B_ATTACK );
	}

	/// <summary>
	/// Floors the offset from leftTop in tile widths; for example 9 units right of leftTop gives
	/// floor(2.25) = 2. Positions left of leftTop give negative values, and nothing is clamped.
	/// </summary>
	public int CalculateTileX( float xPosition ){
		return Mathf.FloorToInt( (xPosition - leftTop.position.x) / constTileWidth );
	}

	/// <summary>
	/// Measures along -z, so points nearer the base give a larger tile z.
	/// </summary>
	public int CalculateTileZ( float zPosition ){
		return Mathf.FloorToInt( ( leftTop.position.z - zPosition ) / constTileDepth );
	}

	/// <summary>
	/// Mirrors the jumper's column across the target (2 times the target column minus its own) and
	/// lands one row past the target: toward lower z when isForward, higher z otherwise.
	/// Vector3.zero means no jump: the landing is the jumper's or the target's tile, is occupied or
	/// off the grid, or is not past the jumper in the chosen direction. For example, a jumper at
	/// (1,5) over a target at (2,4), going forward, lands at (3,3) if that tile is empty.
	/// </summary>
	public Vector3 FindJumpOverPosition( Vector3 positionUnit, N5UnitBlock targetBlock, bool isForward = true ){		// 대상 유닛의 뒤에 착지해야 할 자리를 계산한다.
		int tileX = Mathf.FloorToInt ( (positionUnit.x - leftTop.position.x) / constTileWidth );
		int tileZ = Mathf.FloorToInt ( ( leftTop.position.z - positionUnit.z ) / constTileDepth );
		int targetX = targetBlock.tileX*2 - tileX;
		int targetZ = targetBlock.tileZ + ((isForward)? -1 : 1 );
		
		if( (targetX == tileX) && (targetZ == tileZ) ){
			return Vector3.zero;
		}
		
		if( (targetX == targetBlock.tileX) && (targetZ == targetBlock.tileZ) ){
			return Vector3.zero;
		}	
		
		if( IsEmptyTile( targetX, targetZ ) == false ){			// 뛰어넘기 도착지에 다른 놈이 있으면 뛰어넘지 못한다.
			return Vector3.zero;
		}
		
		if( isForward && (targetZ >= tileZ) ){
			return Vector3.zero;
		}
		
		if( (isForward == false) && (targetZ <= tileZ) ){
			return Vector3.zero;
		}
		
		// The landing is sized as one tile and keeps the jumper's height.
		return GetPositionFromTileCoord( targetX, targetZ, 1, 1, positionUnit.y );
	}

	/// <summary>
	/// Returns the centre of the footprint anchored at (tileX, tileZ). A 1 by 1 unit at (0,0) gives
	/// leftTop plus 2 in x and minus 2 in z; a 2 by 2 unit at the same anchor gives leftTop plus 4
	/// in x and plus 0 in z, midway between rows -1 and 0, because its footprint reaches back
	/// toward lower z.
	/// </summary>
	Vector3 GetPositionFromTileCoord( int tileX, int tileZ, int sizeOfTileX, int sizeOfTileY, float defaultY = 0.0f ){
		Vector3 positionLeftTop = leftTop.position;
		Vector3 resultPosition;

		resultPosition.x = positionLeftTop.x + ( tileX * constTileWidth ) + ( 2.0f * sizeOfTileX );						// 타일 시작점 계산 -> int 값이므로 오차 없고, 타일 사이즈 조절 가능
		resultPosition.z = positionLeftTop.z - ( tileZ * constTileDepth ) -2.0f + ( 2.0f * (sizeOfTileY - 1) );			//							-> ( sizeOfTile - 1 ) * 2.0f
		resultPosition.y = defaultY;

		return resultPosition;;
	}

	/// <summary>
	/// Skips targets off the grid and reads the anchor grid, so only a unit anchored on that exact
	/// tile is hit; redirectors are not exempt here.
	/// </summary>
	void DamageByBomb( int inDamage, int targetX, int targetZ ){
		if( targetX >= 0 && targetX < constTileNumberWidth && targetZ >= 0 && targetZ < constTileNumberDepth ){
			N5UnitBlock unit = arrayEnemy[ targetX, targetZ ];
			if( unit ){
				unit.Damage( inDamage );
				unit.DisplayDamageDigit( inDamage, 1.0f );
			}
		}
	}

	/// <summary>
	/// Tiles off the grid count as not empty, which also blocks jumps and spawns past the edges.
	/// </summary>
	bool IsEmptyTile ( int tileX, int tileZ ){
		return (tileX >= 0 && tileX < constTileNumberWidth) && (tileZ >= 0 && tileZ < constTileNumberDepth) && (arrayTileBuffer[tileX, tileZ] == null);
	}

	/// <summary>
	/// Marks tiles from the anchor rightward in x and back toward lower z, clipping any part off
	/// the grid; for example a 2 by 2 unit at (2,5) fills (2,5), (3,5), (2,4) and (3,4).
	/// </summary>
	void WriteTileBuffer ( N5UnitBlock inEnemy ){
		int sizeX = inEnemy.sizeOfTileX;
		int sizeY = inEnemy.sizeOfTileY;
		
		for( int tileX = 0; tileX < sizeX ; ++tileX )
			for( int tileY = 0; tileY < sizeY ; ++tileY ){
				int sourceTileX = inEnemy.tileX + tileX;
				int sourceTileZ = inEnemy.tileZ - tileY;
				if( sourceTileX >= 0 && sourceTileX < constTileNumberWidth && sourceTileZ >= 0 && sourceTileZ < constTileNumberDepth ){
					arrayTileBuffer[ sourceTileX, sourceTileZ ] = inEnemy;
				}
			}
	}

	/// <summary>
	/// Must run while the unit still has its old tileX and tileZ, or the old marks stay behind.
	/// </summary>
	void EraseTileBuffer( N5UnitBlock inEnemy ){
		int sizeX = inEnemy.sizeOfTileX;
		int sizeY = inEnemy.sizeOfTileY;
		
		for( int tileX = 0; tileX < sizeX ; ++tileX )
			for( int tileY = 0; tileY < sizeY ; ++tileY ){
				int sourceTileX = inEnemy.tileX + tileX;
				int sourceTileZ = inEnemy.tileZ - tileY;
				if( sourceTileX >= 0 && sourceTileX < constTileNumberWidth && sourceTileZ >= 0 && sourceTileZ < constTileNumberDepth ){
					arrayTileBuffer[ sourceTileX, sourceTileZ ] = null;
				}
			}	
	}

	/// <summary>
	/// Spawns one pooled piece at the centre of each covered tile, the same footprint
	/// WriteTileBuffer marks, and sends each along the unit's impactVector.
	/// </summary>
	void Crash( N5UnitBlock inEnemy ){
		int sizeX = inEnemy.sizeOfTileX;
		int sizeY = inEnemy.sizeOfTileY;
		
		for( int tileX = 0; tileX < sizeX ; ++tileX )
			for( int tileY = 0; tileY < sizeY ; ++tileY ){
				GameObject particle = LsObjectPool.Static.Take("crash_piece");
				Vector3 nodePosition = leftTop.position;
				particle.transform.position = nodePosition + new Vector3(2.0f, 0, -2.0f ) + new Vector3 ( (inEnemy.tileX+ tileX)* constTileWidth, 0, (-inEnemy.tileZ + tileY)*constTileDepth );
				N5Crash crash = particle.GetComponent<N5Crash>();
				particle.SetActive( true );
				crash.Crash( inEnemy.impactVector );
			}
	}

	/// <summary>
	/// Takes a pooled object by prefab name; when the pool hands back nothing, it logs an error
	/// with the current level and returns null.
	/// </summary>
	N5UnitBlock CreateMonster( string inType ){
		N5UnitBlock result = null;
		
		GameObject enemyObject = LsObjectPool.Static.Take(inType);

		if( enemyObject ){
			result = enemyObject.GetComponent<N5UnitBlock>();
		} else {
			Debug.LogError( "N5EnemyForce.CreateMonster - " + levelCurrent.ToString() );
		}

		return result;
	}

	N5UnitKnightJail CreateKnightJail( string inType ){
		N5UnitKnightJail result = null;

		GameObject enemyObject = LsObjectPool.Static.Take(inType);

		if( enemyObject ){
			result = enemyObject.GetComponent<N5UnitKnightJail>();
		} else {
			Debug.LogError( "N5EnemyForce.CreateKnightJail - " + levelCurrent.ToString() );
		}
		
		return result;
	}

	N5UnitRedirector CreateRedirector( string inType ){
		GameObject enemyObject = LsObjectPool.Static.Take(inType);
		return enemyObject.GetComponent<N5UnitRedirector>();
	}

	/// <summary>
	/// Writes the anchor, moves the unit to its footprint centre, marks its footprint and then sets
	/// health from levelCurrent; spawn code calls InitHealth again right after, which replaces that
	/// value.
	/// </summary>
	void PlaceBlock( N5UnitBlock inBlock, int tileX, int tileZ ){
		arrayEnemy[ tileX, tileZ ] = inBlock;
		inBlock.transform.position = GetPositionFromTileCoord( tileX, tileZ, inBlock.sizeOfTileX, inBlock.sizeOfTileY );
		inBlock.tileX = tileX;
		inBlock.tileZ = tileZ;
		
		WriteTileBuffer( inBlock );
		inBlock.InitHealth( levelCurrent );								// 체력 수치 설정	
	}

	/// <summary>
	/// Returns true only for a real move. It returns false for an empty source, a boss when
	/// exceptBoss is set, a stunned unit, or a destination where another unit stands; in that
	/// last case the unit bumps partway toward the target tile and back, over 1.5 times the
	/// duration.
	/// </summary>
	bool MoveMonster( int fromTileX, int fromTileZ, int toTileX, int toTileZ, float inDuration, bool exceptBoss = false ){			// 적의 이동
		N5UnitBlock unitMove = arrayEnemy[ fromTileX, fromTileZ ];
		if( unitMove == false ){
			return false;
		}
		if( exceptBoss && unitMove.typeMob == N5UnitBlock.Type.BOSS ){
			return false;
		}
		if( unitMove.GetState() == N5UnitBlock.BlockState.STUN ){
			return false;
		}
		
		Hashtable args;
		// Blocked by another unit covering any tile of the footprint at the destination, its
		// anchor tile included.
		bool blocked = false;
		for( int tileX = 0; tileX < unitMove.sizeOfTileX; ++tileX )
			for( int tileY = 0; tileY < unitMove.sizeOfTileY; ++tileY ){
				N5UnitBlock cover = GetMonster( toTileX + tileX, toTileZ - tileY );
				blocked |= cover && cover != unitMove;
			}
		if( blocked ){									// 타일 스왑이 되는 경우 적분 튕겨<_<
			args = LsUtiliTween.AddHash_path( null, new Vector3[] {
			                                 GetPositionFromTileCoord(toTileX, toTileZ, unitMove.sizeOfTileX, unitMove.sizeOfTileY ) + (Vector3.forward * 0.75f),			// x, z, y
			                                 GetPositionFromTileCoord(fromTileX, fromTileZ, unitMove.sizeOfTileX, unitMove.sizeOfTileY ) } );							// x, z, y
			args = LsUtiliTween.AddHash_time( args, inDuration*1.5f );
			args = LsUtiliTween.AddHash_easetype( args, iTween.EaseType.easeOutCubic );
			iTween.MoveTo( unitMove.gameObject, args );
			return false;
		}
		
		arrayEnemy[ toTileX, toTileZ ] = unitMove;
		
		// Order matters: the old footprint is erased with the old tile values, then the new ones
		// are set and written, so both grids end up matching.
		EraseTileBuffer( unitMove );
		unitMove.tileX = toTileX;
		unitMove.tileZ = toTileZ;
		WriteTileBuffer( unitMove );
		
		arrayEnemy[ fromTileX, fromTileZ ] = null;
		
		// The grids change at once and the tween only animates, so game logic sees the unit at its
		// new tile before it visibly arrives.
		args = LsUtiliTween.AddHash_position( null, GetPositionFromTileCoord(toTileX, toTileZ, unitMove.sizeOfTileX, unitMove.sizeOfTileY ) );
		args = LsUtiliTween.AddHash_time( args, inDuration );
		args = LsUtiliTween.AddHash_easetype( args, iTween.EaseType.easeOutCubic );
		iTween.MoveTo( unitMove.gameObject, args );

		unitMove.PlayFx( N5FxControl.Type.MOVE, null );
		LsEventListener.Broadcast( "EVENT_PLAY_SOUND_FX", SOUND_FX.MOB_MOVE );

		return true;
	}

	/// <summary>
	/// Fills the list with 0 to maxCount-1.
	/// </summary>
	void MakeRandomCandidate( ref List< int > listTileX, int maxCount ){
		listTileX.Clear();

		for( int i = 0; i < maxCount; ++i ){
			listTileX.Add( i );
		}
	}

	/// <summary>
	/// STAGE mode uses the fixed configured duration; other modes use the shrinking quick-mode
	/// interval.
	/// </summary>
	float GetMonsterMoveInterval(){
		if( N5GameMaster.gameMode == GameMode.STAGE )
			return N5Config.Static.monsterMoveDuration;

		return currentMonMoveIntervalQuickMode;
	}




	// Event Handler	
	void EVENT_REMOVE_ENEMY ( N5UnitBlock inEnemy, bool needNiceMessage ){		// 몬스터에게 죽음
		// The boss check comes first so a boss death starts the wipe of the remaining enemies.
		// Crash runs after the object is back in the pool and still reads its tile and
		// impactVector.
		RemovedOnBossBattle( inEnemy );
		
		EraseTileBuffer( inEnemy );
		arrayEnemy[ inEnemy.tileX, inEnemy.tileZ ] = null;
		LsObjectPool.Static.Return( inEnemy.gameObject );

		Crash( inEnemy );

		if( !IsThereAnyMonster() & needNiceMessage ){
			LsEventListener.Broadcast( "EVENT_UI_MSG_NICE", inEnemy.transform.position );
		}

		// Slows time only on the last kill of the wave's last stage outside CHALLENGE mode: no
		// enemies remain and the wave has no stage levelCurrent+1.
		if( (N5GameMaster.gameMode != GameMode.CHALLENGE) && (IsThereAnyMonster() == false) && (N5Data.Static.IsThereStageInWave( wavelCurrent, levelCurrent+1) == false))
        {
			N5Application.Static.SlowTime( 1.0f, 0.2f );
		}
	}

	void EVENT_DAMAGE_ALL_REGION( int inDamage, int inLine, int inTileZ ){
		DamageAllRegion( inDamage, inLine, inTileZ );
	}

	/// <summary>
	/// Unlinks a unit from both grids without pooling it or playing the crash.
	/// </summary>
	void EVENT_REMOVE_FROM_TILE_BUFFER( N5UnitBlock inEnemy ){
		EraseTileBuffer( inEnemy );
		arrayEnemy[ inEnemy.tileX, inEnemy.tileZ ] = null;
	}

	void EVENT_END_OF_GAME(){
		SetNextState(ForceState.END);
	}

	void EVENT_SPELL_START( N5Spell.Type inType ){
		pauseMove = true;		// 마법 시전 중일 때 몹이 이동하는 거 막기
		
		// Restarts the move timer count from zero.
		if( inType == N5Spell.Type.SPELL_HISSYS_ACTIVE ){
			spawnTimeAccum = 0.0f;				// 축복 스킬
		}
	}

	void EVENT_SPELL_END( N5Spell.Type inType ){
		pauseMove = false;
	}

	/// <summary>
	/// Stopping by name works because the timer is always started by name. The UI timer is then
	/// shown full, and while enemies remain, only EVENT_ATTACK_STATE_END or the debug key can end
	/// the attack state from within this class.
	/// </summary>
	void EVENT_PLAYER_FIRED(){
		StopCoroutine("CoroutineSpawnTimeCheck");
		LsEventListener.Broadcast( "EVENT_UI_SET_MOBMOVE_TIMER", GetMonsterMoveInterval(), GetMonsterMoveInterval() );
	}

	/// <summary>
	/// Also called directly when the move timer runs out. In a normal wave it goes to SPAWN; in a
	/// boss wave it goes to a summon move while summon turns remain, and to the boss move
	/// otherwise.
	/// </summary>
	void EVENT_ATTACK_STATE_END(){
		if( m_State == N5EnemyForce.ForceState.ATTACK ){
			SetNextState( N5EnemyForce.ForceState.SPAWN );
		}
		
		if( m_State == N5EnemyForce.ForceState.B_ATTACK ){
			if( currentSummonTurn > 0 ){
				SetNextState( N5EnemyForce.ForceState.B_SUMMON_MOVE );
			} else {
				SetNextState( N5EnemyForce.ForceState.B_BOSS_MOVE );
			}
		}
	}

	/// <summary>
	/// Hits the eight surrounding tiles after a quarter second.
	/// </summary>
	void EVENT_DAMAGE_BY_BOMB( N5UnitBlock inUnit, int inDamage ){
		StartCoroutine( CoroutineDamageByBomb( inUnit, inDamage ) );
	}

	System.Collections.IEnumerator CoroutineDemageTransfer( N5UnitBlock inUnit, int inDamage ){
		yield return new WaitForSeconds( 0.25f );
		
		inDamage = ( inDamage >= 1 )? inDamage : 1;
		
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ-1 );
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ );
		
		DamageByBomb( inDamage, inUnit.tileX, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX, inUnit.tileZ-1 );
		
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ-1 );
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ );

		
		N5FxControl.PlayOnce( "CFX_GroundSmokeExplosionAlt", inUnit.transform.position + (Vector3.up*5.0f), 0.5f );		// AOE 에 맞는 효과, 계수는 오드 결정
	}

	/// <summary>
	/// Damage is at least 1. The neighbours come from the unit's tile when the delay ends, and
	/// neighbours off the grid are skipped.
	/// </summary>
	System.Collections.IEnumerator CoroutineDamageByBomb( N5UnitBlock inUnit, int inDamage ){
		yield return new WaitForSeconds( 0.25f );
		
		inDamage = ( inDamage >= 1 )? inDamage : 1;
		
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ-1 );
		DamageByBomb( inDamage, inUnit.tileX+1, inUnit.tileZ );
		
		DamageByBomb( inDamage, inUnit.tileX, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX, inUnit.tileZ-1 );
		
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ+1 );
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ-1 );
		DamageByBomb( inDamage, inUnit.tileX-1, inUnit.tileZ );
		
		
		N5FxControl.PlayOnce( "CFX_GroundSmokeExplosionAlt", inUnit.transform.position + (Vector3.up*5.0f), 0.5f );
	}

	/// <summary>
	/// Scales a level for CHALLENGE mode: (level times quickModeSkipStage plus quickModeStartStage)
	/// times a random 1.0 to 1.5, truncated. For example level 10, skip 2 and start 5 give 25, so
	/// the result falls from 25 to 37.
	/// </summary>
	int AdjustLevelInChallengeMode( int inLevel ){
		return (int)(((float)inLevel * N5Config.Static.quickModeSkipStage + N5GameMaster.Static.quickModeStartStage) * Random.Range(1.0f, 1.5f));
	}



	/// <summary>
	/// Tile coordinate pair for summon candidates; ix is the column and iy the row.
	/// </summary>
	struct PointINT {
		public int ix, iy;
		
		public PointINT( int inX, int inY ){
			ix = inX;
			iy = inY;
		}
	}


	/// <summary>
	/// Fills row tileY for stage inLevel in this order: an optional centred boss, a caged knight, a
	/// bomb, then normal or mini-boss enemies in random free columns, waiting out spell pauses
	/// between steps. Each later step only uses columns still free after the earlier ones.
	/// </summary>
	System.Collections.IEnumerator SpawnNext(  int inLevel, int tileY ){
		N5CSVParserStage.Data stageData = N5Data.Static.GetStageDataFrom( inLevel );

		if( stageData.boss_level > 0 ){
			int placeX = 1;
		
			N5UnitBlock Boss = CreateMonster( stageData.prefabBoss );
			// For example width 3 gives 3 - 2 = 1, covering columns 1 to 3; width 2 gives 2,
			// covering columns 2 and 3.
			placeX = Mathf.FloorToInt(3) - Mathf.CeilToInt( Boss.sizeOfTileX / 2.0f );			// 보스 몬스터의 크기를 계산하고 중간 X를 잡아 배치한다.
			
			PlaceBlock( Boss, placeX, tileY );

			// Boss health and level come from boss_level, scaled in CHALLENGE mode.
			int bossLevel = ( N5GameMaster.gameMode == GameMode.CHALLENGE )? AdjustLevelInChallengeMode( stageData.boss_level ) : stageData.boss_level;
			Boss.InitHealth( bossLevel );
			Boss.SetHealthCurrent( bossLevel );
			Boss.SetLevel( bossLevel );

			N5FxControl.PlayOnce( "CFXM_Spwan_Boss", Boss.transform.position, 1.5f );
			LsEventListener.Broadcast( "EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + stageData.boss_image );
			
			Boss.gameObject.SetActive( true );
		}
		while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
			yield return null;
		}

		// Random.Range(0, int.MaxValue) % 100 gives a roll from 0 to 99, so a percent of 30 passes
		// about 30 times in 100; knights appear only in STAGE mode.
		if( ( UnityEngine.Random.Range( 0, int.MaxValue ) % 100 < stageData.addKnightSpawnPercent ) && ( N5GameMaster.gameMode == GameMode.STAGE ) ){				// 감옥 기사 배치
			listRandomTemp.Clear();
			for( int tileX = 0; tileX < constTileNumberWidth; ++tileX )
				if( IsEmptyTile( tileX, tileY ) )
					listRandomTemp.Add( tileX );
						
			if( listRandomTemp.Count > 0 ){
				int randomAt = LsMath.Random_RANGE( 0, listRandomTemp.Count - 1 );
				int random = listRandomTemp[randomAt];
				string knightPrefabType = stageData.add_Knights_Prefab;
				// A second roll on addKnightSpecialSpawnPercent switches to the _EPIC prefab
				// variant.
				if( ( UnityEngine.Random.Range( 0, int.MaxValue ) % 100 ) < stageData.addKnightSpecialSpawnPercent  ){
					knightPrefabType += "_EPIC";
				}

				N5UnitKnightJail KnightCopy = CreateKnightJail( knightPrefabType );
				
				if( KnightCopy ){
					PlaceBlock( KnightCopy, random, tileY );
					// The knight's health and level both come from addKnightHp.
					KnightCopy.InitHealth( stageData.addKnightHp );
					KnightCopy.SetHealthCurrent( stageData.addKnightHp );
					KnightCopy.SetLevel( stageData.addKnightHp );
					N5FxControl.PlayOnce( "CFXM_Spwan", KnightCopy.transform.position, 1.5f );
					KnightCopy.gameObject.SetActive( true );
				}
			}
		}

		// Only levels picked by PrefareBombStage get a bomb, one per such row.
		if( listBombStage.Contains( inLevel ) ){						// 50% 확률로 출력
			listRandomTemp.Clear();
			for( int tileX = 0; tileX < constTileNumberWidth; ++tileX )
				if( IsEmptyTile( tileX, tileY ) )
					listRandomTemp.Add( tileX );
						
						
			if( listRandomTemp.Count > 0 ){
				int randomAt = LsMath.Random_RANGE( 0, listRandomTemp.Count - 1 );
				int random = listRandomTemp[randomAt];
				
				N5UnitBlock Bomb = CreateMonster(bombPrefab);
				if( Bomb ){
					// Bomb health is inLevel times bombHpRatio, truncated; for example level 12
					// with ratio 1.5 gives 18.
					int hp = (int)(inLevel * N5Config.Static.bombHpRatio);
					PlaceBlock( Bomb, random, tileY );
					Bomb.InitHealth( hp );
					Bomb.SetHealthCurrent( hp );
					Bomb.SetLevel( inLevel );
					N5FxControl.PlayOnce( "CFXM_Spwan", Bomb.transform.position, 1.5f );
					Bomb.gameObject.SetActive( true );
				}
			}
		}

		listRandomTemp.Clear();
		// Free columns are listed before the pause below, and the spawn count is capped by how
		// many there are.
		int spawnCount = LsMath.Random_RANGE( stageData.normal_min, stageData.normal_max );
		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX )
			if( IsEmptyTile( tileX, tileY ) )
				listRandomTemp.Add( tileX );

		while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
			yield return null;
		}

		int miniBossCount = 0;
		int miniBossLevel = stageData.bossmini_level;

		// Each pick removes its column from the list, so no column is used twice.
		for( int aCount = 0; ( aCount < spawnCount ) && ( listRandomTemp.Count > 0 ); ++aCount ){
			int randomAt = LsMath.Random_RANGE( 0, listRandomTemp.Count - 1 );
			int random = listRandomTemp[randomAt];
			listRandomTemp.Remove( random );
						
			// Mini-boss cap: at most 3 when normal_max is 4 and at most 5 when it is 6; other
			// normal_max values have no cap.
			bool bThreeMoreBoss = ( miniBossCount == 3 ) && ( stageData.normal_max == 4 );
			bool bFiveMoreBoss = ( miniBossCount == 5 ) && ( stageData.normal_max == 6 );
			bool canBeBossMini = false;
			
			// A bossmini_level of -1 or lower turns mini-bosses off; otherwise each spawn has a
			// coin-flip chance.
			if( ( miniBossLevel > -1 ) && !bThreeMoreBoss && !bFiveMoreBoss && ( Random.Range( 0, int.MaxValue )%2 == 0 )){			// 25.02.21 감옥 직기사 - 몹의 수가 4마리 일 때 3, 6 마리 일 때 5번째 이전까지만 미니 보스가 나오게 수정
				++miniBossCount;
				canBeBossMini = true;
			}
			
			int normalLevel = ( N5GameMaster.gameMode == GameMode.CHALLENGE )? AdjustLevelInChallengeMode( inLevel ) : inLevel;
			int miniBossHp = ( N5GameMaster.gameMode == GameMode.CHALLENGE )? AdjustLevelInChallengeMode( stageData.bossmini_level ) : stageData.bossmini_level;
			int normalHp = ( N5GameMaster.gameMode == GameMode.CHALLENGE )? AdjustLevelInChallengeMode( stageData.normalHp ) : stageData.normalHp;

			// Mini-bosses use bossmini_level as health. Normal enemies use normalHp, or the level
			// when normalHp is 0 or less; that test reads the raw stage value, so in CHALLENGE
			// mode it chooses between the already adjusted values.
			int normalLife = ( canBeBossMini == false )? ( (stageData.normalHp <= 0)? normalLevel : normalHp ) : miniBossHp;				// 히든 스테이지 계산 방식에 적용되는 노멀 몹 체력 떄문에 기존 레벨값들이 엉망
			string prefabType = ( canBeBossMini == false )?  stageData.prefab : stageData.prefabBossMini;
			N5UnitBlock enemyCopy = CreateMonster( prefabType );
						
			PlaceBlock( enemyCopy, random, tileY );
			enemyCopy.InitHealth( normalLife );
			enemyCopy.SetHealthCurrent( normalLife );
			enemyCopy.SetLevel( normalLife );
						
			N5FxControl.PlayOnce( "CFXM_Spwan", enemyCopy.transform.position, 1.5f );
						
			enemyCopy.gameObject.SetActive( true );
			while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
				yield return null;
			}
		}
		yield return null;
	}

	/// <summary>
	/// Warns when a unit whose type orders at or before BOSS in N5UnitBlock.Type is anchored in row
	/// 8, one step from the base.
	/// </summary>
	bool CheckEnemyAlert(){
		bool result = false;

		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
			N5UnitBlock unitBottom = arrayEnemy[ tileX, constTileNumberDepth - 2 ];
			if( unitBottom && ( unitBottom.typeMob <= N5UnitBlock.Type.BOSS ) ){
				result = true;
				break;
			}
		}

		return result;
	}

	/// <summary>
	/// True when any unit other than a jail is anchored in row 9.
	/// </summary>
	bool CheckEndOfGame(){
		bool result = false;

		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
			N5UnitBlock unitBottom = arrayEnemy[ tileX, constTileNumberDepth - 1 ];
			if( unitBottom && ( unitBottom.typeMob != N5UnitBlock.Type.JAIL ) ){
				return true;
			}
		}

		return result;
	}


	/// <summary>
	/// Turns off the main camera's OrbitCamera for the crash: wait 0.2 s, switch the unit to
	/// CRASH_WALL, wait 0.8 s more, then turn the camera back on. The move states wait for this
	/// before going on.
	/// </summary>
	System.Collections.IEnumerator CoroutineDamage( N5UnitBlock unitBlock  ){								// 아르칸, 슈리, 제리까지만 우주선 공격 모션 적용
		OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();

		orbitCamera.enabled = false;

		yield return new WaitForSeconds( 0.2f );
		unitBlock.SetNextState( N5UnitBlock.BlockState.CRASH_WALL );
		yield return new WaitForSeconds( 0.8f );					// 컨트롤을 완전히 넘겨 받는다. 

		orbitCamera.enabled = true;
		yield return null;
	}

	/// <summary>
	/// Counts toward the move interval and sends the remaining and total time to the UI every
	/// frame. In STAGE mode the count is held at zero while the player's state is ATTACK or later
	/// or no attack state is active; other modes never hold it. Spells pause the counting. Once the
	/// count passes the interval, the UI gets -1 and EVENT_ATTACK_STATE_END forces the move.
	/// </summary>
	System.Collections.IEnumerator CoroutineSpawnTimeCheck (){
		spawnTimeAccum = 0.0f;
		float moveDuration = GetMonsterMoveInterval();

		while( true ){
			if ( ( N5GameMaster.Static.playerScript.GetState() >= N5UnitPlayer.PlayerState.ATTACK || 						
			      ( ( m_State != N5EnemyForce.ForceState.ATTACK ) && ( m_State != N5EnemyForce.ForceState.B_ATTACK ) ) ) && 
			    ( N5GameMaster.gameMode == GameMode.STAGE ) ) {
				spawnTimeAccum = 0.0f;
				LsEventListener.Broadcast( "EVENT_UI_SET_MOBMOVE_TIMER", moveDuration, moveDuration );
			} else {
				if( spawnTimeAccum > GetMonsterMoveInterval() ){
					break;
				}
				if( pauseMove == false ){
					spawnTimeAccum += Time.deltaTime;			// 타이머 값을 보낸다
				}
				LsEventListener.Broadcast( "EVENT_UI_SET_MOBMOVE_TIMER", Mathf.Clamp( moveDuration - spawnTimeAccum, 0, float.MaxValue ), moveDuration );
			}

			yield return null;
		}

		LsEventListener.Broadcast( "EVENT_UI_SET_MOBMOVE_TIMER", -1f, moveDuration );
		EVENT_ATTACK_STATE_END();
	}

	/// <summary>
	/// Picks which stages of the wave get a bomb: lists the wave's levels from startLevelForWave,
	/// then draws bombCount distinct ones at random, capped by the wave length. For example start
	/// 20, length 5 and count 2 give two different levels from 20 to 24.
	/// </summary>
	void PrefareBombStage(){
		List< int > listLevel = new List< int >();
		
		bombPrefab = N5Data.Static.GetBombPrefabName(wavelCurrent);
		
		int length = N5Data.Static.GetWaveLength( wavelCurrent );
		int bombCount = N5Data.Static.GetBombCountByWave( wavelCurrent );
		bombCount = ( bombCount <= length )? bombCount : length;
		
		listBombStage.Clear();
		
		for( int i = 0; i< length; ++i ){
			listLevel.Add( i + startLevelForWave );
		}
		
		for( int i = 0; i< bombCount; ++i ){
			int random = Random.Range( 0, listLevel.Count );
			
			listBombStage.Add( listLevel[ random ] );
			
			listLevel.RemoveAt( random );
		}
	}
	
	/// <summary>
	/// For example 2.0 with ratio 0.9 becomes 1.8; the value never drops below the configured
	/// minimum.
	/// </summary>
	System.Collections.IEnumerator SPAWN_STATE(){
		currentMonMoveIntervalQuickMode *= N5Config.Static.quickModeMonsterMoveIntervalDecreaseRatio * 1f;

		if (currentMonMoveIntervalQuickMode < N5Config.Static.quickModeMonsterMoveIntervalMin){
			currentMonMoveIntervalQuickMode = N5Config.Static.quickModeMonsterMoveIntervalMin;
        }

		Debug.Log("Interval : " + currentMonMoveIntervalQuickMode);


		// No stage for levelCurrent means the wave has spawned everything.
		waveSpawnEnd = !N5Data.Static.IsThereStageInWave( wavelCurrent, levelCurrent );

		if( waveSpawnEnd == false ){
			// The first round of a wave fills several rows at once.
			if( startLevelForWave == levelCurrent ){
				// 폭발 몬스터 나오는 스테이지 지정
				PrefareBombStage();
				
				int firstSpawnCount =UnityEngine.Mathf.Clamp( N5Data.Static.GetStartSpawnCount(wavelCurrent), 1, int.MaxValue );
				for( int i = 0; i < firstSpawnCount; ++i ){
					int tileY = i;
					// Rows nearer the base get lower levels: with levelCurrent 10 and three rows,
					// row 0 gets 12, row 1 gets 11 and row 2 gets 10, while the broadcasts
					// announce 10, 11 and 12.
					int realLevel = levelCurrent + ( firstSpawnCount - ( i + 1 ) );
					
					LsEventListener.Broadcast( "EVENT_NEXT_STAGE", levelCurrent + i );
					
					yield return StartCoroutine( SpawnNext( realLevel, tileY ) );
					yield return new WaitForSeconds( 0.25f );
				}

				// levelCurrent then equals the back row's level, 12 in that example, and later
				// rounds continue from there.
				levelCurrent += firstSpawnCount-1;
			} else {
				// Later rounds always spawn into row 0, using only its free columns.
				yield return StartCoroutine( SpawnNext( levelCurrent, 0 ) );									// 새로운 몬스터의 생성과 배치
			}
		}

		// The wave is over only once no enemies are left; a boss stage then starts the B_ states,
		// otherwise BREAK follows.
		if( ( waveSpawnEnd == true ) && ( IsThereAnyMonster() == false ) ){
			if( N5Data.Static.IsThereBossStage( wavelCurrent ) ){
				SetNextState( N5EnemyForce.ForceState.B_SPAWN );
			} else {
				SetNextState( N5EnemyForce.ForceState.BREAK );
			}
		} else {
			// Enemies left after the last spawn keep moving and attacking with no new spawns.
			yield return new WaitForSeconds( 0.5f );
			SetNextState( N5EnemyForce.ForceState.MOVE );
		}
		NextState();
	}

	/// <summary>
	/// Walks from row 9 back to row 0 so units nearest the base move first and free the tiles
	/// behind them; each move adds a 25 ms stagger. A unit in row 9 of the current column plays its
	/// crash before the sweep goes on.
	/// </summary>
	System.Collections.IEnumerator MOVE_STATE(){
		for( int tileZ = constTileNumberDepth-1; tileZ >= 0; --tileZ ){														// 적의 공격 위험성 확보
			for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
				if( MoveMonster( tileX, tileZ, tileX, tileZ+1, 0.5f ) ){
					yield return new WaitForSeconds( 0.025f );
				}
				
				N5UnitBlock bottomUnit = arrayEnemy[ tileX, constTileNumberDepth - 1 ];
				if( bottomUnit ){
					yield return StartCoroutine( "CoroutineDamage", bottomUnit );
				}

				// Leaves the row once another state has been set, such as END.
				if( m_State != ForceState.MOVE ){
					break;
				}
				while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
					yield return null;
				}
			}
		}
				
		// Stunned units are revived only after the sweep, so a stun costs exactly one move.
		if( m_State != ForceState.END ){
			SetNextState( ForceState.ATTACK );
			LsEventListener.Broadcast( "EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert() );
			
			for( int tileZ = constTileNumberDepth - 1; tileZ >= 0; --tileZ ){
				for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
					N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
					if( unit && (unit.GetState() == N5UnitBlock.BlockState.STUN) ){
						unit.SetNextState( N5UnitBlock.BlockState.ALIVE );
					}
				}
			}
		}
		
		// Holds here until StartGame.
		while( onGame == false ){
			yield return null;
		}

		NextState();
	}
	
	/// <summary>
	/// Runs the move timer and waits; with no enemies and an idle player it goes straight to
	/// spawning.
	/// </summary>
	System.Collections.IEnumerator ATTACK_STATE(){
		float timeAccum = 0.0f;

		N5Data.Static.GetStageDataFrom( ( !waveSpawnEnd )? levelCurrent : levelCurrent - 1 );
		
		StartCoroutine( "CoroutineSpawnTimeCheck" );
		while( m_State == ForceState.ATTACK ){
			if( IsThereAnyMonster() || ( N5GameMaster.Static.playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE ) ){
			} else {
				SetNextState( N5EnemyForce.ForceState.SPAWN );
				break;
			}
			while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
				yield return null;
			}
			
			timeAccum += Time.deltaTime;
			
			yield return null;
		}

		// levelCurrent only rises while the wave still has stages.
		if( !waveSpawnEnd )
			++levelCurrent;
		LsEventListener.Broadcast( "EVENT_NEXT_STAGE", levelCurrent );
		StopCoroutine( "CoroutineSpawnTimeCheck" );

		NextState();
	}

	/// <summary>
	/// Advances the wave unless it is the last one and tells listeners whether all waves are done;
	/// on the last wave, the level rewinds to that wave's start. The state is left only when
	/// something else changes it.
	/// </summary>
	System.Collections.IEnumerator BREAK_STATE(){
		int finalWave = N5Data.Static.GetFinalWaveNumber();
		bool end = ( wavelCurrent >= finalWave );
		wavelCurrent += ( wavelCurrent >= finalWave )? 0 : 1;
		levelCurrent = N5Data.Static.GetStartStageFromWave(wavelCurrent);				 
		startLevelForWave = levelCurrent;

		LsEventListener.Broadcast( "EVENT_NEXT_WAVE", wavelCurrent, end );

		while( m_State == ForceState.BREAK ){
			yield return null;
		}
		NextState();
	}

	/// <summary>
	/// Waits until something else sets a new state.
	/// </summary>
	System.Collections.IEnumerator END_STATE(){
		while( m_State == ForceState.END ){
			yield return null;
		}
		NextState();
	}

	/// <summary>
	/// Picks a random empty tile in the four rows in front of the boss, never row 9; for example a
	/// boss at row 3 gives rows 4 to 7. Nothing spawns when there is no boss or no free tile.
	/// </summary>
	System.Collections.IEnumerator CoroutineSummon( string inPrefabName ){			// 소환 코루틴
		if( unitBoss ){
			int summonY = unitBoss.tileZ + 1;
			int summonEnd = summonY + 4;
			
			if( summonEnd > summonY ){
				List< PointINT > listPlace = new List<PointINT>();
				
				for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
					for( int tileZ = summonY; tileZ < summonEnd; ++tileZ ){
						if( tileZ < (constTileNumberDepth-1) && ( arrayTileBuffer[ tileX, tileZ ] == null ) ){
							listPlace.Add( 
								new PointINT(tileX, tileZ)
							);
						}
					}
				}
				
				if( listPlace.Count > 0 ){
					N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData( wavelCurrent );
					
					N5UnitBlock summonMonster = CreateMonster( inPrefabName );
					PointINT place = listPlace[ Random.Range( 0, listPlace.Count ) ];
					
					PlaceBlock( summonMonster, place.ix, place.iy );
					
					N5FxControl.PlayOnce( "CFXM_Spwan", summonMonster.transform.position , 1.5f );
					
					// Health is set after the quarter-second delay and activation.
					yield return new WaitForSeconds( 0.25f );
					summonMonster.gameObject.SetActive( true );
					
					// Unity's int Random.Range excludes the maximum, so hp runs from summon_hp_min
					// to summon_hp_max - 1.
					int hp = Random.Range( dataBoss.summon_hp_min, dataBoss.summon_hp_max );
					
					summonMonster.InitHealth( hp );
					summonMonster.SetHealthCurrent( hp );
					summonMonster.SetLevel( hp );
				}
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Called first in EVENT_REMOVE_ENEMY; clearing unitBoss here is what ends the boss battle.
	/// </summary>
	void RemovedOnBossBattle( N5UnitBlock inEnemy  ){
		if( inEnemy == unitBoss ){
			unitBoss = null;
			StartCoroutine( "CoroutineBossDie" );
		}
	}
	
	/// <summary>
	/// After half a second, broadcasts the retreat and kills each remaining non-redirector in turn,
	/// 0.1 s apart.
	/// </summary>
	System.Collections.IEnumerator CoroutineBossDie(){
		yield return new WaitForSeconds( 0.5f );
		
		LsEventListener.Broadcast( "EVENT_UNIT_RETREAT" );
		
		for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
			for( int tileZ = 0; tileZ < constTileNumberDepth; ++tileZ ){
				N5UnitBlock unit = arrayEnemy[ tileX, tileZ ];
				if( unit  && unit.typeMob != N5UnitBlock.Type.REDIRECTOR ){
					unit.Damage( int.MaxValue, N5UnitBlock.DamagedBy.NORMAL );
					unit.DisplayDamageDigit( int.MaxValue, 1.0f );
					
					yield return new WaitForSeconds( 0.1f );
				}
			}
		}
	}
	
	/// <summary>
	/// The battle ends when the grid is empty or the boss is gone.
	/// </summary>
	bool IsBossBattleEnd(){
		return !IsThereAnyMonster() || ( unitBoss == null );
	}
	
	/// <summary>
	/// The boss always anchors at row 3, centred like stage bosses, with health and level from boss
	/// data; the summon counter is filled before the first summon round.
	/// </summary>
	System.Collections.IEnumerator B_SPAWN_STATE(){
		yield return new WaitForSeconds( 1.0f );
		
		N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData( wavelCurrent );
		currentSummonTurn = dataBoss.summon_turn;
		
		unitBoss = CreateMonster( dataBoss.boss_prefab );
		int placeX = Mathf.FloorToInt(3) - Mathf.CeilToInt( unitBoss.sizeOfTileX / 2.0f );			// 보스 몬스터의 크기를 계산하고 중간 X를 잡아 배치한다.
		
		PlaceBlock( unitBoss, placeX, 3 );
		
		unitBoss.InitHealth( dataBoss.hp );
		unitBoss.SetHealthCurrent( dataBoss.hp );
		unitBoss.SetLevel( dataBoss.hp );
		
		N5FxControl.PlayOnce( "CFXM_Spwan_Boss", unitBoss.transform.position, 1.5f );
		yield return new WaitForSeconds( 1.0f );
		
		LsEventListener.Broadcast( "EVENT_UI_MSG_BOSS_ALERT", "Sprites/boss/" + dataBoss.boss_image );
		unitBoss.gameObject.SetActive( true );
		
		yield return new WaitForSeconds( 1.0f );
		
		SetNextState( N5EnemyForce.ForceState.B_SUMMON );
		NextState();
	}
	
	/// <summary>
	/// Each round uses one summon turn. The summon count runs from summon_min to summon_max - 1,
	/// each summon uses a random prefab from the boss's list and waits for the one before. With
	/// summon_turn 2 the cycle goes: summon, attack, summon move, summon, attack, boss move,
	/// attack, then summon moves again with the counter refilled.
	/// </summary>
	System.Collections.IEnumerator B_SUMMON_STATE(){
		
		N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData( wavelCurrent );
		
		--currentSummonTurn;
		if( IsBossBattleEnd() ){
			SetNextState( N5EnemyForce.ForceState.B_END );
		} else {
			yield return new WaitForSeconds( 0.5f );

			int summonCount = Random.Range( dataBoss.summon_min, dataBoss.summon_max );
			for( int aCount = 0; aCount < summonCount; ++aCount ){
				if( IsBossBattleEnd() ){
					SetNextState( N5EnemyForce.ForceState.B_END );
					break;
				}

				string summonMobPrefab = dataBoss.arraySummon_prefab[ Random.Range( 0, dataBoss.arraySummon_prefab.Length ) ];
				
				yield return StartCoroutine( "CoroutineSummon", summonMobPrefab );
			}
			
			SetNextState( IsBossBattleEnd() ? N5EnemyForce.ForceState.B_END : N5EnemyForce.ForceState.B_ATTACK );
		}
		
		NextState();
	}

	/// <summary>
	/// Same sweep as MOVE_STATE, but the boss stays put; afterwards it returns to B_SUMMON.
	/// </summary>
	System.Collections.IEnumerator B_SUMMON_MOVE_STATE(){
		for( int tileZ = constTileNumberDepth-1; tileZ >= 0; --tileZ ){														// 적의 공격 위험성 확보
			for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
				if( MoveMonster( tileX, tileZ, tileX, tileZ+1, 0.5f, true ) ){
					yield return new WaitForSeconds( 0.025f );
				}
				
				N5UnitBlock bottomUnit = arrayEnemy[ tileX, constTileNumberDepth - 1 ];
				if( bottomUnit ){
					yield return StartCoroutine( "CoroutineDamage", bottomUnit );
				}
				
				if( m_State != ForceState.B_SUMMON_MOVE ){
					break;
				}
				while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
					yield return null;
				}
			}
		}
		
		if( m_State != ForceState.B_END && m_State != ForceState.END ){
			SetNextState( N5EnemyForce.ForceState.B_SUMMON );
			LsEventListener.Broadcast( "EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert() );
		}
		
		while( onGame == false ){
			yield return null;
		}
		
		NextState();
	}
	
	/// <summary>
	/// Refills the summon counter, then moves every unit including the boss and goes to B_ATTACK
	/// with no summon round.
	/// </summary>
	System.Collections.IEnumerator B_BOSS_MOVE_STATE(){

		N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData( wavelCurrent );
		currentSummonTurn = dataBoss.summon_turn;

		for( int tileZ = constTileNumberDepth-1; tileZ >= 0; --tileZ ){														// 적의 공격 위험성 확보
			for( int tileX = 0; tileX < constTileNumberWidth; ++tileX ){
				if( MoveMonster( tileX, tileZ, tileX, tileZ+1, 0.5f ) ){
					yield return new WaitForSeconds( 0.025f );
				}
				
				N5UnitBlock bottomUnit = arrayEnemy[ tileX, constTileNumberDepth - 1 ];
				if( bottomUnit ){
					yield return StartCoroutine( "CoroutineDamage", bottomUnit );
				}
				
				if( m_State != ForceState.B_BOSS_MOVE ){
					break;
				}
				while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
					yield return null;
				}
			}
		}
		
		if( m_State != ForceState.B_END && m_State != ForceState.END ){
			SetNextState( N5EnemyForce.ForceState.B_ATTACK );
			LsEventListener.Broadcast( "EVENT_MONSTER_APPROACH_WARNING", CheckEnemyAlert() );
		}
		
		while( onGame == false ){
			yield return null;
		}
		
		NextState();
	}
	
	/// <summary>
	/// Boss-wave form of ATTACK_STATE: once the battle has ended and the player is idle, or when
	/// the timer runs out, it picks the next move state from currentSummonTurn.
	/// </summary>
	System.Collections.IEnumerator B_ATTACK_STATE(){
		StartCoroutine( "CoroutineSpawnTimeCheck" );
		
		float timeAccumulated = 0.0f;
		
		while( m_State == ForceState.B_ATTACK ){
			if( !IsBossBattleEnd() || ( N5GameMaster.Static.playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE ) ){
			} else {
				if( currentSummonTurn > 0 ){
					SetNextState( N5EnemyForce.ForceState.B_SUMMON_MOVE );
				} else {
					SetNextState( N5EnemyForce.ForceState.B_BOSS_MOVE );
				}
			}
			while ( pauseMove ) {														// 스펠 발동 중, 일시 정지
				yield return null;
			}
			
			timeAccumulated += Time.deltaTime;
			
			yield return null;
		}
		
		StopCoroutine( "CoroutineSpawnTimeCheck" );
		
		NextState();
	}
	
	/// <summary>
	/// Gives the boss's gold reward and then its gem reward, with pauses between, then moves on to
	/// BREAK.
	/// </summary>
	System.Collections.IEnumerator B_END_STATE(){
		yield return new WaitForSeconds( 2.0f );
		
		N5CSVParserBoss.Data dataBoss = N5Data.Static.GetBossData( wavelCurrent );
		
		LsEventListener.Broadcast( "EVENT_ADD_GOLD", dataBoss.reward_gold, true, true );
		
		yield return new WaitForSeconds( 1.5f );
		
		LsEventListener.Broadcast( "EVENT_ADD_GEM", dataBoss.reward_gem );
		
		yield return new WaitForSeconds( 1.5f );
		SetNextState( N5EnemyForce.ForceState.BREAK );
		NextState();
		yield return null;
	}

	/// <summary>
	/// State ids used with LsState; each one has a _STATE coroutine of the same name in this class.
	/// </summary>
	public enum ForceState {
		SPAWN = 0,
		ATTACK = 1,
		MOVE = 2,
		END = 3,
		B_SPAWN = 4,
		B_SUMMON = 5,
		B_ATTACK = 6,
		B_SUMMON_MOVE = 7,
		B_BOSS_MOVE = 8,
		B_END = 9,
		BREAK = 10,
	}

	public enum Tile {
		EMPTY = 0,
		OCCUPIED = 1,
	}
}
