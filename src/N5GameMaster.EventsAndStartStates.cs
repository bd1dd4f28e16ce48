/*
 * Holds N5GameMaster's event handlers, the touch input loop and the coroutines that carry the game
 * from launch to play. PREFARE_STATE spawns the player and holds a black screen while startup
 * popups are open, then moves to GOTO_IDLE. GOTO_IDLE_STATE tweens the UI and camera to the idle
 * pose and hands over to IDLE_STATE, which waits until the state changes. EVENT_START_GAME then
 * leads to GOTO_READY_STATE, which tweens back, waits for any tile change and moves to
 * READY_STATE, where ON_GAME begins. UpdateTouch turns one-finger touches into aiming, aim
 * locking, firing and recall while ON_GAME lasts.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
	void EVENT_UI_SET_MOBMOVE_TIMER(float inTime, float inDuration)
	{
		// Updates only during ON_GAME. A negative inTime means the timer has run out: the bar
		// empties, the mark sits at 280, the end of its track, and the red mark plays a pulse
		// shrinking from 1.35 to 1 over 0.35 seconds.
		if (m_State == N5GameMaster.GameState.ON_GAME)
		{
			Vector3 timerMarkPosition = imageTimerMark.transform.localPosition;
			
			if (inTime < 0f)
			{
				imageMobMoveTimer.fillAmount = 0f;
				timerMarkPosition.x = 280f;
				imageTimerMark.transform.localPosition = timerMarkPosition;
				imageTimerMarkRed.gameObject.SetActive(true);
				TweenScale tScale = TweenScale.Begin(imageTimerMarkRed.gameObject, 0.35f, Vector3.one);
				tScale.from = Vector3.one * 1.35f;
				tScale.method = UITweener.Method.EaseIn;
				
				// 고블린 강도 대비 카멜롯 강도 경고 표시
				if(objectTimerHurryUp.activeSelf)
				{
					objectTimerHurryUp.SetActive(false);
				}
				
				// 타임라인 모드에서 0 떠있으면 이상해 보여서...(더 신경써서 적용하려면 타임라인 지속시간의 시간에 따른 변화를 고려할 필요가 있음)
				textTimeLineRemain.text = "0.0";
			}
			else
			{
				// non-filled remain time
				float elapsedRatio = 1f - (inTime / inDuration);
				// elapsedRatio counts up as time runs out. With inTime 3 of inDuration 12 it is
				// 0.75, so the bar fills to 0.75, the mark moves to x 210 and the text reads 3.0.
				imageMobMoveTimer.fillAmount = elapsedRatio;
				textTimeLineRemain.text = string.Format("{0:F1}", inTime);
				timerMarkPosition.x = elapsedRatio * 280f;
				imageTimerMark.transform.localPosition = timerMarkPosition;
				
				if(imageTimerMarkRed.gameObject.activeSelf)
				{
					imageTimerMarkRed.gameObject.SetActive(false);
				}
				
				// 고블린 강도 대비 카멜롯 강도 경고 표시
				if(inTime < 2f) // EVENT_MONSTER_APPROACH_ALERT가 발생한 이후 출력된다고 가정
				{
					// The tweens restart only on the frame the warning turns on, so later calls
					// under 2 seconds leave the running animation alone.
					if(!objectTimerHurryUp.activeSelf)
					{
						objectTimerHurryUp.SetActive(true);
						foreach( UITweener uiT in objectTimerHurryUp.GetComponents<UITweener>() )
						{
							uiT.ResetToBeginning();
							uiT.PlayForward();
						}
					}
				}
				else
				{
					if(objectTimerHurryUp.activeSelf)
					{
						objectTimerHurryUp.SetActive(false);
					}
				}
			}
		}
	}

	void EVENT_REFRESH_UI()
	{
		// Reads every count from N5Inven.Static and writes it to all the shop, in-game and popup
		// labels, so callers only need to change the inventory and call this once.
		int haveKnight = N5Inven.Static.GetHaveKnight();
		int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

		SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem); // 상점 영석 갯수
		SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGold); // 상점 골드 갯수
		SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame); // 인게임 영석 갯수(좌측 하단 상점 버튼 말고)
		SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame); // 인게임 골드 갯수(좌측 하단 상점 버튼 말고)
		SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave); // 추가 구매 팝업 골드 갯수
		SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave); // 추가 구매 팝업 영석 갯수
		
		textHave.text = haveKnight.ToString(); // 캐논수/전체
		textHaveMax.text = maxKnight.ToString(); // 캐논수/전체
		Color numberColor = new Color(1f, 0.973f, 0.824f);
		// The knight count and maximum turn red once owned knights exceed the limit for the
		// princess level. 12 owned against a limit of 10 is red; 10 against 10 keeps the normal
		// color.
		textHave.color = haveKnight <= maxKnight ? numberColor : Color.red; // 캐논수/전체
		textHaveSlash.color = haveKnight <= maxKnight ? numberColor : Color.red; // 캐논수/전체
		textHaveMax.color = haveKnight <= maxKnight ? numberColor : Color.red; // 캐논수/전체
		
		SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
		
		
		long nextExp = N5Data.Static.GetExpFromLevelTable(N5Inven.Static.princessLevel);
		// A negative princessLevel is shown as MAX.
		textPrincessLevel.text = N5Inven.Static.princessLevel >= 0 ? N5Inven.Static.princessLevel.ToString() : "MAX"; // 레벨
		textPrincessLevelStart.text = textPrincessLevel.text;
		textExpCurrent.text = N5Inven.Static.princessExp.ToString(); // 현재 경험치
		textExpTarget.text = nextExp.ToString(); // 레벨당 경험치
		
		textKnightManagePower.text = "<color=#ffffff>PWR </color><color=#FFF8D2>"+N5Inven.Static.GetAttackPower().ToString() + "</color>"; // 공격력
		
		
		SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
	}
	
	void EVENT_END_OF_GAME()
	{
		SetNextState(N5GameMaster.GameState.END);
	}
	
	void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
	{
		if(inEnable)
		{
			// A new warning clears forceBreakAlert, restarts CoroutineAlert with 1.75f and hides
			// the shoot tip. Turning the warning off only sets forceBreakAlert, and only while the
			// warning image is still showing. CoroutineSpearGuideDisplay starts in both cases.
			forceBreakAlert = false;
			StopCoroutine("CoroutineAlert");
			StartCoroutine("CoroutineAlert", 1.75f);
			tipShoot.SetActive(false);
		}
		else
		{
			if(imageWarningMobApproach.gameObject.activeSelf)
				forceBreakAlert = true;
		}
		
		StartCoroutine("CoroutineSpearGuideDisplay");
	}

	IEnumerator CoroutineSpearGuideDisplay()
	{
		// The 0.2-second wait uses real time, so it passes even when Time.timeScale is 0.
		float timeStart = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - timeStart < 0.2f)
		{
			yield return null;
		}

		GameSaveData gameSaveData = N5Application.Static.saveData;
		if(currentWave == 2 && currentLine == 3 && gameSaveData.guideUseSpearDisplay < N5Config.Static.displaySpearUseGuideCount)	
		{
			rootGuideSkillSpear.SetActive(true);
			gameSaveData.guideUseSpearDisplay++;
			
			N5Inven.Static.haveGem += N5Config.Static.spellCostGemSpearTrap;
			
			N5Application.Static.Save();
			EVENT_REFRESH_UI();
			playerScript.CancelAim();
		}
	}

	void EVENT_UI_MSG_BOSS_ALERT(string imagePath)
	{
		StartCoroutine("CoroutineBossAlert", imagePath);
	}

	
	void EVENT_NEXT_WAVE(int inWave, bool alreadyFinal)
	{
		// Per-wave skill flags are reset on every new wave. Normal mode goes to BREAK and
		// challenge mode goes to BREAK_ONESHOT.
		currentWave = inWave;
		canSkillMeteoPerWave = true;
		canSkillSpearPerWave = true;
		haveReachedFinalWave = alreadyFinal;
		if( gameMode == GameMode.NORMAL )
			SetNextState(N5GameMaster.GameState.BREAK);
		else
			SetNextState(N5GameMaster.GameState.BREAK_ONESHOT);
	}
	
	void EVENT_NEXT_STAGE(int inStage)
	{
		// Per-stage totals restart here, so EVENT_ALL_CLEAR pays a share of the current stage's
		// gold only.
		stageGoldSum = 0;
		stageMobKillCount = 0;
		stageOccurBossKill = false;
		
		currentStage = inStage;
		currentLine = currentStage - N5Data.Static.GetStartStageFromWave(currentWave) + 1;
		int waveLength = N5Data.Static.GetWaveLength(currentWave);
		currentLine = currentLine <= waveLength ? currentLine : waveLength;
		textLine.text = currentLine.ToString(); // msg line 
		textWaveLineCurrent.text = currentLine.ToString(); // content line
		textWaveLineEnd.text = waveLength.ToString(); // content line
		textStageQMode.text = currentStage.ToString(); // QMode stage
		
		needUpdateSkillButton = true;
	}
	
	void EVENT_START_GAME()
	{
		objectSmokeRoot.SetActive(false);
		SetNextState(N5GameMaster.GameState.GOTO_READY);
	}

	void EVENT_GOTO_IDLE()
	{
		objectSmokeRoot.SetActive(false);
		SetNextState(N5GameMaster.GameState.GOTO_IDLE);
	}
	
	void EVENT_ALL_CLEAR()
	{
		// The reward is stageGoldSum times allClearRewardForGoldSum, rounded. For example, 250
		// gold at 0.4 adds 100.
		EVENT_ADD_GOLD(Mathf.RoundToInt((float)stageGoldSum * N5Config.Static.allClearRewardForGoldSum), true, true);
	}
	
	void EVENT_UI_MSG_GOOD(Vector3 inPosition)
	{
		// While another message is showing, the new one is dropped. The image is placed at the
		// point LsUtil.CameraRayIntersectFromWorld computes from the main camera, gameRoot and the
		// world position.
		if(onMessage)
			return;
		
		imageMsgGood.transform.position = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inPosition);
		StartCoroutine(CoroutineMsg(imageMsgGood, 0.75f));
	}
	
	void EVENT_UI_MSG_NICE(Vector3 inPosition)
	{
		if(onMessage)
			return;
		
		imageMsgNice.transform.position = LsUtil.CameraRayIntersectFromWorld(Camera.main, gameRoot.transform, inPosition);
		StartCoroutine(CoroutineMsg(imageMsgNice, 0.5f));
	}

	void EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState inState)
	{
		// Ignored outside ON_GAME. In challenge mode the recall button is shown after a shot
		// (ATTACK) and hidden again on IDLE and on RETREAT.
		if(m_State != N5GameMaster.GameState.ON_GAME)
			return;
		
		if(inState == N5UnitPlayer.PlayerState.IDLE)
		{
			// The shoot tip appears only on wave 1, only while monsters are present and only until
			// playerShotCount reaches displayTouchDragTipStage. It also needs no message, spell or
			// approach warning to be showing.
			if(gameStarted && enemyForce.IsThereAnyMonster() && 
				!onMessage && currentWave == 1 && playerShotCount < N5Config.Static.displayTouchDragTipStage && 
				!tipShoot.activeSelf && !spellManager.OnSpell() && !imageWarningMobApproach.gameObject.activeSelf )
			{
				tipShoot.SetActive(true);
			}
			
			
			// The knight manage guide button is shown on the first IDLE after
			// enableGuideKnightManage is set, and the flag is then cleared.
			if(enableGuideKnightManage)
			{
				rootGuideKnightManageButton.SetActive(true);
				enableGuideKnightManage = false;
			}

			if (gameMode ==  GameMode.CHALLENGE)
				buttonQuickChallengeRecall.gameObject.SetActive(false);
		}
		
		if(inState == N5UnitPlayer.PlayerState.AIM)
		{
			if(imageWarningMobApproach.gameObject.activeSelf)
				forceBreakAlert = true;
			
			if(tipShoot.activeSelf)
				tipShoot.SetActive(false);
		}
		
		if(inState == N5UnitPlayer.PlayerState.ATTACK)
		{
			// Each shot counts toward the shoot tip's limit.
			playerShotCount++;

			if (gameMode ==  GameMode.CHALLENGE)
				buttonQuickChallengeRecall.gameObject.SetActive(true);
		}
		
		// 귀환 완료하여 대기
		if(inState == N5UnitPlayer.PlayerState.RETREAT && gameMode ==  GameMode.CHALLENGE)
			buttonQuickChallengeRecall.gameObject.SetActive(false);
	}
	
	
	void EVENT_ADD_EXP(int inAddExp, Vector3 inFromPosition)
	{
		// currBase is the exp threshold of the current level and nextBase that of the next level.
		// A negative nextBase marks the end of the table.
		int princessLevel = N5Inven.Static.princessLevel;
		
		long currBase = N5Data.Static.GetExpFromLevelTable(princessLevel);
		long nextBase = N5Data.Static.GetExpFromLevelTable(princessLevel + 1);
		long prevBase = (princessLevel > 1) ? N5Data.Static.GetExpFromLevelTable(princessLevel - 1) : 0L;
		
		// 한계 경험치치에 도달 했을 시
		if(N5Inven.Static.princessExp + inAddExp >= currBase)
		{
			if(nextBase < 0L) // 다음 경험치 테이블이 끝났다면 더 이상 오르지 않음
			{
				// At the end of the table, exp is clamped to the threshold and the gauge stays
				// full, so further exp is not added.
				N5Inven.Static.princessExp = currBase;
				
				imageGaugeExp.fillAmount = 1f;
				EVENT_REFRESH_UI();
			}
			else
			{
				// 경험치 레벨업(잉여 경험치 반영은 초기설계를 유지)
				N5Inven.Static.princessLevel++;
				// The added exp is kept whole rather than reduced by the threshold. Example: at
				// level 3 with thresholds 100 and 250, exp 90 plus 20 gives level 4, exp 110 and a
				// gauge of (110 − 100) / (250 − 100) ≈ 0.07.
				N5Inven.Static.princessExp += inAddExp;
				// 공주 성장 레벨 증가
    				var paramMap = new Dictionary<string, object>();
    				paramMap.Add("levelup", N5Inven.Static.princessLevel);
    				Analytics.CustomEvent("user_level_up", paramMap);
				
				// The double negation turns the reference into a bool, so the achievement report
				// runs only when LsGPGS.Static is present.
				if(!!LsGPGS.Static)
				{
					LsGPGS.Static.ReportAchievementLevel(N5Inven.Static.princessLevel);
				}
				
				imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - currBase) / (float)(nextBase - currBase);
				
				StartCoroutine("CoroutineLevelup");
			}
		}
		else
			FlytoAddExp(inFromPosition, inAddExp);
	}
	
	void EVENT_APPLY_FOOTHOLD_TEXTURE(Material materialFoothold)
	{
		if(!!materialFoothold)
		{
			// The texture is picked by currentTileSet, which CoroutineChangeTile updates after a
			// theme change.
			materialFoothold.SetTexture("_MainTex", arrayLevelFoothold[currentTileSet]);
		}
	}
	
	void EVENT_DISPLAY_RECALL_TIP(bool inEnable)
	{
		if(inEnable)
		{
			if(!tipRecall.activeSelf)
				tipRecall.SetActive(true);
		}
		else
		{
			if(tipRecall.activeSelf)
				tipRecall.SetActive(false);
		}
	}
	
	void EVENT_STORE_INITIALIZED()
	{
		buttonShopGem.interactable = true;
	}
	
	void EVENT_STORE_BUY_GEM(int slotIndex)
	{
		// The gem amount for the purchased slot is animated, added and saved. Skills 1 and 2 are
		// disabled, and needUpdateSkillButton asks for them to be refreshed. The store front layer
		// is removed two seconds later by CoroutineDelayedStoreGemActivate.
		int giveGem = LsIApManager.Static.GetGiveGemFromGemStoreTotal(slotIndex);
		StartCoroutine("CoruotineEffectAddGem", giveGem);
		N5Inven.Static.haveGem += giveGem;
		
		N5Application.Static.Save();

		buttonSkill1.interactable = false;
		buttonSkill2.interactable = false;
		needUpdateSkillButton = true;
		
		StartCoroutine("CoroutineDelayedStoreGemActivate");
		
		// Stopping CoroutineDeactiveStoreGemFrontLayer leaves the delayed coroutine as the one
		// that hides the front layer. The failure path below does the same.
		StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
	}

	void EVENT_STORE_BUY_GEM_FAIL()
	{
		StartCoroutine("CoroutineDelayedStoreGemActivate");
		
		StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
	}
	

	void EVENT_UPGRADE_KNIGHT(int knightId)
	{
		// 마지막에 호출되기 때문에
		StopCoroutine("CoroutineUpgradeDone");
		// Stopping first means only the latest upgrade's knight ID continues through
		// CoroutineUpgradeDone.
		StartCoroutine("CoroutineUpgradeDone", knightId);
	}
	
	void EVENT_UPGRADE_KNIGHT_CLOSE(int knightID)
	{
		// The panel is closed and opened again to rebuild its list. The new knight's ID is then
		// stored and passed to CoroutineSetRecentGCKnightSlot.
		ON_CLICK_KNIGHT_CONFIRM();
		ON_CLICK_KNIGHT_MANAGE();
		kinghtGetRecentID = knightID;
		
		StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
	}

	void EVENT_OPEN_STORE_GEM()
	{
		ON_CLICK_STORE_GEM();
	}
	
	void EVENT_OPEN_STORE_GOLD()
	{
		ON_CLICK_STORE_GOLD();
	}

	IEnumerator CoroutineDelayedStoreGemActivate()
	{
		float timeStart = Time.realtimeSinceStartup;
		// Two seconds of real time, so a timeScale of 0 does not hold the front layer open.
		while(Time.realtimeSinceStartup - timeStart < 2f)
		{
			yield return null;
		}
		
		objectStoreGemFrontLayer.SetActive(false);
	}

	void EVENT_STORE_BUY_GOLD(int slotIndex)
	{
		// Gold for the slot is added and its gem price subtracted, both taken from LsIApManager,
		// then saved. Skill 3 is disabled and flagged for refresh.
		N5Inven.Static.haveGold += LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex);
		N5Inven.Static.haveGem -= LsIApManager.Static.GetUseGemFromGoldStore(slotIndex);
		N5Application.Static.Save();

		StartCoroutine("CoroutineEffectAddGold", LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex));

		buttonSkill3.interactable = false;
		needUpdateSkillButton = true;
	}
	
	void EVENT_UI_EXIT()
	{
		// Exiting goes through the ADCallback component on the scene object found by that name.
		GameObject.Find ("ADCallback").GetComponent <ADCallback>().exitgame();
	}

	void EVENT_BACKUP_SAVE(bool isSuccess)
	{
		// Both backup results share one message panel, whose close handler is registered here.
		// Success and failure pick different strings.
		backupMessageRoot.SetActive(true);
		
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		
		if(isSuccess)
		{
			textBackupMessage.text = N5Data.Static.GetString(10106);
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
	}
	
	void EVENT_BACKUP_LOAD(bool isSuccess)
	{
		backupMessageRoot.SetActive(true);
		
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		
		if(isSuccess)
		{
			textBackupMessage.text = N5Data.Static.GetString(10107);
			// ON_GAME 으로 가지 않아도 캐논 재배치가 되어야 하기 때문에 놔둠
			playerScript.PlaceCannon();
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
	}
	
	void EVENT_PLACE_CANNON(Transform transformCannon, int inSlot)
	{
		// Copies the position and rotation of the slot's anchor transform onto the cannon.
		transformCannon.position = arrayTransformCannon[inSlot].position;
		transformCannon.rotation = arrayTransformCannon[inSlot].rotation;
	}

	void EVENT_UI_KNIGHT_MANAGE_POWER(int inSlot)
	{
		// Both power views are refreshed before the slot's damage text and the power text play a
		// 1.35 scale pulse.
		RefreshKnightManagePowerSection();
		
		RefreshCannonDamage();
		
		// 버튼 레벨업
		UnityEngine.UI.Text textDamage = arrayButtonCannonSlot[inSlot].GetComponentInChildren<UnityEngine.UI.Text>();
		if(!!textDamage)
		{
			PlayEffectTextScaleByNGUITween(Vector3.one, textDamage, 1.35f, 0f);
		}
		PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0f);
	}
	
	public void StartGame()
	{
		// StopAllCoroutines ends every coroutine on this component, including any running state
		// coroutine, before PREFARE is queued and NextState runs.
		StopAllCoroutines();
		SetNextState(N5GameMaster.GameState.PREFARE);
		NextState();
	}
	
	void UpdateTouch()
	{
		bool dragUp = false;
		
		// Guide acive Set
		if(Input.anyKey){
			// Any key or touch hides the cannon purchase and upgrade guides, even when a popup or
			// a spell then blocks the rest of the input.
			if(rootGuideCannonPurchase.activeSelf)
				rootGuideCannonPurchase.SetActive(false);
			if(rootGuideCannonUpgrade.activeSelf)
				rootGuideCannonUpgrade.SetActive(false);
		}
		
		//
		// GUI action
		//
		
		if(N5UIPopup.IsThereAny())
		{
			// Input is ignored while a popup is open, while a spell is being cast and outside
			// ON_GAME.
			return;
		}
		
		if(spellManager.OnSpell()) // 주문 시전 중이로 사용자 조작을 무시
		{
			return;
		}
		
		if(m_State != N5GameMaster.GameState.ON_GAME)
		{
			return;
		}

		// Only a single touch is read. With two or more fingers no touch phase is handled,
		// although the checks below still run on the stored positions.
		if(Input.touchCount == 1)
		{
			Touch t = Input.touches[0];
			
			if(t.phase == TouchPhase.Began)
			{
				onPressed = true;
				onClicked = true;
				movePosition = clickPosition = t.position;
			}
			if(t.phase == TouchPhase.Moved)
			{
				onPressed = true;
				movePosition = t.position;
				// positionDelata changes only in the Moved phase, so a finger resting in place
				// keeps the last move's delta.
				positionDelata = movePosition - movePositionPrev;
			}
			if(t.phase == TouchPhase.Ended)
			{
				onPressed = false;
				dragUp = true;
				releasePosition = t.position;
			}
		}
		
		// On release, movePosition still holds the last moved point, so dragDelta is the start
		// point minus that point. A positive y means the finger travelled down the screen.
		Vector3 dragDelta = clickPosition - movePosition;
		
		// 대기 캐논 우측으로 재배치 드래그
		if((playerScript.GetState() == N5UnitPlayer.PlayerState.WAIT || playerScript.GetState() == N5UnitPlayer.PlayerState.ATTACK) &&
				dragUp && Mathf.Abs(dragDelta.y) > Mathf.Abs(dragDelta.x) && dragDelta.y > 85.333336f)
		{
			// A recall needs a mostly vertical drag of more than 85.333336 pixels downward,
			// released this frame while the player waits or attacks, with a start point that hits
			// the ground.
			if(playerScript.IsHitGround(clickPosition))
				LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
		}
		
		// 공격 캐논 좌우 조작
		if(enemyForce.CanControlAim() && playerScript.CanConrolAim() && onPressed && !aimStarted && !bossAlertRoot.activeSelf && playerScript.IsHitGround(movePosition))
		{
			// Aiming starts once per press; aimStarted blocks a second start until release.
			if(playerScript.StartAim(movePosition))
				aimStarted = true;
			else
				aimStarted = false;
		}
		
		if(onPressed && aimStarted)
		{
			// A move under sqrMagnitude 2 per frame counts as still. After more than 1 second of
			// stillness the aim locks; otherwise it follows the finger and is cancelled when the
			// finger leaves the ground.
			if(positionDelata.sqrMagnitude < 2f)
				lockAccum += Time.deltaTime;
			else
				lockAccum = 0f;
			if(lockAccum > 1f)
			{
				playerScript.LockAim(true);
			}
			else
			{
				playerScript.LockAim(false);
				
				if(playerScript.IsHitGround(movePosition))
				{
					playerScript.Drag(movePosition);
				}
				else
				{
					playerScript.CancelAim();
				}
			}
		}
		
		// 공격 캐논 우리보내기 드래그
		if( dragUp )
		{
			// Releasing over the ground fires; releasing elsewhere only ends the aim.
			if(playerScript.IsHitGround(releasePosition))
				playerScript.Attack();
			
			aimStarted = false;
		}
		
		// Stored so the next frame's delta is measured from here.
		movePositionPrev = movePosition;
	}
	
	IEnumerator CoroutineChangeTile()
	{
		int tileSetNext = N5Data.Static.GetWaveTheme(currentWave);
		
		// The transition runs only when the wave's theme differs from the tile set in use.
		if(tileSetNext != currentTileSet)
		{
			
			// Bonus TimeN5_Data.GetWaveType
			if(N5CSVParserStage.Wave_Type.BONUS == N5Data.Static.GetWaveType(currentWave) )
			{
				// 보너스 전이 묘사(Camera Action)
				tileChangeBonus.SetActive(true);
				// Bonus waves play the bonus camera object for 0.75 seconds before the swap and 1
				// second after it. Both waits use scaled time.
				yield return new WaitForSeconds(0.75f);
				
				// Deactive old set
				foreach(GameObject go in arrayLevelGrahpic)
				{
					if(go.activeSelf)
						go.SetActive(false);
				}
				
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", arrayLevelFoothold[tileSetNext]);
				// isStatic is cleared while the new set is moved to the origin and shown, then set
				// again.
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
				
				yield return new WaitForSeconds(1f);
				
				tileChangeBonus.SetActive(false);
			}
			
			// General tile transtion
			else
			{
				// For a normal change, the fade image reaches full alpha over 1 second and the
				// sets are swapped after 2 seconds. The image then fades back over 1 second and is
				// hidden. GOTO_READY_STATE waits only for this image, not for the bonus path.
				imageTileChange.gameObject.SetActive(true);
				TweenAlpha.Begin(imageTileChange.gameObject, 1f, 1f);
				
				yield return new WaitForSeconds(2f);
				
				// Deactive old set
				foreach(GameObject go in arrayLevelGrahpic)
				{
					if(go.activeSelf)
						go.SetActive(false);
				}
				
				LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", arrayLevelFoothold[tileSetNext]);
				arrayLevelGrahpic[tileSetNext].isStatic = false;
				arrayLevelGrahpic[tileSetNext].transform.localPosition = Vector3.zero;
				arrayLevelGrahpic[tileSetNext].SetActive(true);
				arrayLevelGrahpic[tileSetNext].isStatic = true;
				
				TweenAlpha.Begin(imageTileChange.gameObject, 1f, 0f);
				
				yield return new WaitForSeconds(1f);
				
				imageTileChange.gameObject.SetActive(false);
			}
			
			// currentTileSet changes only after the transition, so EVENT_APPLY_FOOTHOLD_TEXTURE
			// uses the old index until then.
			currentTileSet = tileSetNext;
		}
		
		yield return null;
	}
	
	IEnumerator PREFARE_STATE()
	{
		GameObject playerObject = LsObjectPool.Static.Take("PLAYER");
		playerScript = playerObject.GetComponent<N5UnitPlayer>();
		playerScript.transform.position = transformSpawnPlayer.position;
		playerObject.SetActive(true);

		playerScript.PlaceCannon(); // Spawn Player Cannon
		playerScript.HideCannonDamageDigit(true);
		
		Camera mainCamera = Camera.main;
		// The main camera stays off while the startup popups are up, leaving a black screen behind
		// them.
		mainCamera.enabled = false;
		
		topRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f);
		bottomRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f);
		
		StartCoroutine("CoroutineAddGoldEffect");
		
		N5Data.Static.PopupEvent(rawImagePopup, eventPopupRoot);
		N5Data.Static.PopupNewArrive(rootArrivePopup, arrayArrivePopup);
		N5Data.Static.PopupApplink(imageApplinkPopup, rootApplinkPopup);
		
		// 팝업이 있을 경우 대기(검은화면)
		while(eventPopupRoot.activeSelf || rootArrivePopup.activeSelf || rootApplinkPopup.activeSelf)
		{
			// The loop ends once every arrival popup and the applink popup are closed, even if
			// eventPopupRoot is still active, and it hides the arrival root itself.
			bool checkAllClosed = true;
			foreach(GameObject go in arrayArrivePopup)
			{
				if(go.activeSelf)
					checkAllClosed = false;
			}
			
			if(checkAllClosed && !rootApplinkPopup.activeSelf)
			{
				rootArrivePopup.SetActive(false);
				break;
			}
			yield return null;
		}
		mainCamera.enabled = true;
		
		// 씬 파괴
		Destroy(rootArrivePopup);
		
		// The banner ad is shown only when the app link option is off.
		if(!N5Data.Static.GetConfig().isActiveAppLink)
		{
			LsAdHelper.Static.ShowBanner();
		}
		
		SetNextState(N5GameMaster.GameState.GOTO_IDLE);
		NextState();
		
		yield return null;
	}
	IEnumerator IDLE_STATE()
	{
		// The start panel is shown only when the result panel is not.
		if(!resultRoot.activeSelf)
			startRoot.SetActive(true);
		playerScript.transform.position = transformSpawnPlayer.position;
		
		// ad call back
		if(N5Data.Static.GetConfig().isActiveAppLink)
		{
			buttonAppLink.gameObject.SetActive(true);
		}
			
		// The loop stays here while the state is IDLE and keeps the continue button on. A state
		// change made elsewhere ends it, and NextState then moves on.
		while(m_State == N5GameMaster.GameState.IDLE)
		{
			if(!buttonContinue.gameObject.activeSelf)
				buttonContinue.gameObject.SetActive(true);
		
			yield return null;
		}
		
		// ad call back
		buttonAppLink.gameObject.SetActive(false);
		buttonAppLink.transform.localPosition = new Vector3(0f, -690f, 0f);
		
		NextState();
	}
	IEnumerator GOTO_IDLE_STATE()
	{
		N5Application.Static.Save(); // 팝업을 보면서 저장을 시도해야 할지(멈칫거림 / 팝업을 별도의 뷰에 둘 지, HUD 갱신 관련 -> 팝업이 보여지는 동시에 저장 시도)
		
		buttonPause.gameObject.SetActive(false);
		
		buttonQuickChallengeRecall.gameObject.SetActive(false); // 자동 수비 종료
		
		Reset(); // 공주와 캐논이 잘못된 경우가 되면 안되니, UI 이동 전에 리셋
		tipShoot.SetActive(false);
		
		RefreshUIQuickMode();
		TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f) );
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f) );
		// The gold background graphics fade from 1 to 0 over the same transition time as the UI
		// roots.
		UnityEngine.UI.Graphic [] arrayUIGraph = imageGoldBG.GetComponentsInChildren<UnityEngine.UI.Graphic>();
		foreach(UnityEngine.UI.Graphic ui in arrayUIGraph)
		{
			TweenAlpha tAlpha = TweenAlpha.Begin( ui.gameObject, N5Config.Static.startUITransitionTime, 0f);
			tAlpha.from = 1f;
		}
		
		// The camera angle steps down by startCameraAngleSpeed per second until it passes
		// startCameraIdleAngle. Angle and distance are then snapped to the idle values.
		OrbitCamera cameraScript = Camera.main.GetComponent<OrbitCamera>();
		float targetY = N5Config.Static.startCameraIdleAngle;
		while(true)
		{
			cameraScript._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			cameraScript._distance = N5Config.Static.startCameraGameZoom - (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraIdleAngle - cameraScript._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle));
			// Distance is linear in the angle between the two poses. With idle 30 at zoom 10 and
			// game 60 at zoom 20, an angle of 45 gives 10 + 10 × (1 − 15/30) = 15.
			cameraScript._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - cameraScript._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
			
			if(cameraScript._y < targetY)
				break;
			
			yield return null;
		}
		cameraScript._y = targetY;
		cameraScript._distance = N5Config.Static.startCameraIdleZoom;
		
		gameRoot.SetActive(false);

		// 버전 표시 보일 때
		textVersion.gameObject.SetActive(true);
		
		if(!N5Data.Static.GetConfig().isActiveAppLink)
		{
			LsAdHelper.Static.ShowBanner();
		}
	
		// Unused assets are unloaded and a full garbage collection runs once the idle screen is in
		// place.
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		
		// 캐논 대기중인 손잡이 보이기(배치를 POWER 스킬에 의해서만 적용)
		playerScript.HideCannonDamageDigit(true);
		
		Goto(N5GameMaster.GameState.IDLE);
	}
	
	IEnumerator GOTO_READY_STATE()
	{
		LsAdHelper.Static.HideBanner();
		
		gameRoot.SetActive(true);
		
		// 버전 표시
		textVersion.gameObject.SetActive(false);
		
		// 타임 표시 On/Off
		rootTimeLineText.SetActive(gameMode == GameMode.NORMAL);
		// The remaining-time text is the counterpart of the timeline root: shown in challenge
		// mode, hidden in normal mode, and emptied in both.
		textTimeLineRemain.gameObject.SetActive(!rootTimeLineText.activeSelf);
		textTimeLineRemain.text = string.Empty;
		
		TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionTop, 0f) );
		TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionBottom, 0f) );
		UnityEngine.UI.Graphic [] arrayUIGraph = imageGoldBG.GetComponentsInChildren<UnityEngine.UI.Graphic>();
		foreach(UnityEngine.UI.Graphic ui in arrayUIGraph)
		{
			TweenAlpha tAlpha = TweenAlpha.Begin( ui.gameObject, N5Config.Static.startUITransitionTime, 1f);
			tAlpha.from = 0f;
		}
		
		startRoot.SetActive(false);
		Reset();
		
		// Monsters spawn here only once the tutorial tip is done; otherwise READY_STATE spawns
		// them after the tip.
		if(N5Application.Static.IsDoneTip())
			enemyForce.FirstSpawn();
		
		listAddGold.Clear();
		
		// 테마체인지
		StartCoroutine("CoroutineChangeTile");
		
		// 카메라 재배치
		OrbitCamera cameraScript = Camera.main.GetComponent<OrbitCamera>();
		// The camera climbs back to the game angle with the same distance formula as
		// GOTO_IDLE_STATE, then snaps to the game pose.
		float targetY = N5Config.Static.startCameraGameAngle;
		while(true)
		{
			cameraScript._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
			cameraScript._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - cameraScript._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
			
			if(cameraScript._y >= targetY)
				break;
			
			yield return null;
		}
		cameraScript._y = targetY;
		cameraScript._distance = N5Config.Static.startCameraGameZoom;
		
		// The game does not move to READY until the tile fade image has been turned off.
		while(imageTileChange.gameObject.activeSelf)
		{
			yield return null;
		}

		// playTime is incremented here without a Save call.
		N5Application.Static.saveData.playTime++;

		playerScript.HideCannonDamageDigit(false);
		Goto(N5GameMaster.GameState.READY);
	}
	
	IEnumerator READY_STATE()
	{
		yield return new WaitForSeconds(0.5f);
		
		// ON_GAME is queued before the player starts, and NextState at the end of this coroutine
		// moves on.
		SetNextState(N5GameMaster.GameState.ON_GAME);
		// 플레이어를 게임 진행에 참여 시킴
		playerScript.StartGame();
		
		if(!N5Application.Static.IsDoneTip())
		{
			// On the first play the shoot tip runs to completion, then the enemy force is reset
			// and spawns after half a second.
			yield return StartCoroutine("CoroutineTipShoot");
			enemyForce.Reset();
			yield return new WaitForSeconds(0.5f);
			enemyForce.FirstSpawn();
		}
		
		imageGameStart.gameObject.SetActive(true);
		// The start image scales up from a tenth of its size with an elastic ease over 0.5
		// seconds, stays for 1 second and then fades out.
		Hashtable hash = LsUtiliTween.AddHash_scale(null, imageGameStart.transform.localScale * 0.1f );
		hash = LsUtiliTween.AddHash_time(hash, 0.5f);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(imageGameStart.gameObject, hash);
			
		yield return new WaitForSeconds(1f);
		
		LsAdHelper.Static.HideBanner();
		
		imageGameStart.GetComponent<LsUIFadein>().FadeoutDeactive();
		NextState();
	}
}
