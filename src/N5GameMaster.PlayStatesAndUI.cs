/*
 * Runs the between-wave, in-game and game-over phases of a coroutine-driven state machine over
 * GameState, plus the HUD and popup helpers those phases use. The wave-clear break waits for the
 * player unit to settle. It then shows the clear panel, records the best wave, reports it and pays
 * the gem reward. Next it swings the orbit camera to an idle view, waits for the state to leave
 * BREAK, swings back and restarts spawning. ON_GAME polls touch until something else changes the
 * state, and END plays the game-over effects before handing results off. Each state coroutine that
 * picks a successor ends with SetNextState followed by NextState.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
	/// <summary>
	/// Wave-clear phase. It runs once per cleared wave, updates save data and rewards, then parks
	/// until another part of the class moves m_State off BREAK, and finally returns the game to
	/// ON_GAME.
	/// </summary>
	private IEnumerator BREAK_STATE()
	{
        // Nothing changes while the player unit is not IDLE or still has added units on the field,
        // so the clear panel never opens mid-action.
        while (playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE || playerScript.IsThereAddUnitInField())
        {
            yield return null;
        }

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.STAGE_CLEAR);

        // These pollers were started by name in ON_GAME_STATE, so they must be stopped with the
        // same strings.
        this.StopCoroutine("CoroutineCheckSkillButton");
        this.StopCoroutine("CoroutineKnaightManageButton");

        N5Inven.Static.waveRecent = currentWave;
        N5Application.Static.SaveGameRecent();

        tipShoot.SetActive(false);

        // Unless the final wave was reached, the shown wave is one below currentWave. For example,
        // currentWave 6 shows 5 normally, but 6 once the final wave is reached.
        int displayWaveNumber;
        if (haveReachedFinalWave == false)
            displayWaveNumber = (currentWave - 1);
        else
            displayWaveNumber = currentWave;

        imageClearNewRecord.gameObject.SetActive(false);
        imageClearShareIconGoogle.gameObject.SetActive(false);
        imageClearShareIconApple.gameObject.SetActive(false);
        buttonClearNext.gameObject.SetActive(true);
        buttonClearOK.gameObject.SetActive(false);
        textClearMessage.gameObject.SetActive(true);
        textClearFailMessage.gameObject.SetActive(false);

        textClearStageNo.text = displayWaveNumber.ToString();
        // Shows the saved best while the shown wave does not beat it, or "1" when no best is saved
        // yet. Otherwise it shows the shown wave itself, which is about to become the new best
        // below.
        textClearBestScore.text = (displayWaveNumber <= N5Application.Static.saveData.maxWave) 
            ? ((N5Application.Static.saveData.maxWave != 0) ? N5Application.Static.saveData.maxWave.ToString() : "1") 
            : displayWaveNumber.ToString();

        clearRoot.SetActive(true);

        buttonClearWatchAd.interactable = true;

        // The first clears reveal tips in array order, one per clear. After every tip has been
        // shown once, a random one is shown. Random.Range with int bounds excludes the upper
        // bound, so the index stays inside the array.
        if (tipClearCount < arrayTipOnClear.Length)
            arrayTipOnClear[tipClearCount++].gameObject.SetActive(true);
        else
            arrayTipOnClear[UnityEngine.Random.Range(0, arrayTipOnClear.Length)].gameObject.SetActive(true);

        // A saved maxWave of 0 counts as no record yet, so any shown wave becomes a record. The
        // new best is saved at once, before the reward save further down.
        if (displayWaveNumber > N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
        {
            this.newRecord = true;

            LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
            imageClearNewRecord.gameObject.SetActive(true);
            N5Application.Static.saveData.maxWave = displayWaveNumber;
            N5Application.Static.Save();
        }

        // Uses >=, so this fires right after a new record (maxWave now equals the shown wave) and
        // also when the player ties the best. The value reported and logged is always the saved
        // best, not the shown wave.
        if (displayWaveNumber >= N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
        {
            int uploadScore = N5Application.Static.saveData.maxWave;

            if (LsGPGS.Static)
            {
                LsGPGS.Static.ReportScore(uploadScore);
                LsGPGS.Static.ReportAchievementStage(uploadScore);
            }

            string eventName = "wave_check";
            Dictionary<string, object> eventProperty = new Dictionary<string, object>();
            eventProperty.Add("wave", uploadScore);
            Analytics.CustomEvent(eventName, eventProperty);
        }

        GameSaveData saveData = N5Application.Static.saveData;
        saveData.clearWaveTimes++;

        // The review prompt wins when both qualify. The share prompt needs prevSharePopup below 1.
        // Once that is set to a clear count of 1 or more, the share prompt stops. For example,
        // with gotoReviewWaveTime 5 and prevReviewPopup 0, the review opens on the 5th clear
        // unless doneReview is set.
        if (saveData.doneReview == 0 && saveData.clearWaveTimes - saveData.prevReviewPopup >= N5Config.Static.gotoReviewWaveTime)
        {
            StartCoroutine("CoroutineReview");
            N5Application.Static.saveData.prevReviewPopup = N5Application.Static.saveData.clearWaveTimes;
        }
        else if (saveData.prevSharePopup < 1 && saveData.clearWaveTimes - saveData.prevSharePopup >= N5Config.Static.gotoShareWaveTime)
        {
            StartCoroutine("CoroutineShare");
            N5Application.Static.saveData.prevSharePopup = N5Application.Static.saveData.clearWaveTimes;
        }

        int rewardGem;
        // The reward is keyed by the shown wave, not currentWave. The label is set, the counting
        // effect is started by its exact method-name string, and then the gems are added and
        // saved.
        rewardGem = N5Data.Static.GetWaveReward(displayWaveNumber);

        textClearReward.text = rewardGem.ToString();
        StartCoroutine("CoruotineEffectAddGem", rewardGem);

        N5Inven.Static.haveGem = N5Inven.Static.haveGem + rewardGem;

        N5Application.Static.Save();
        imageClearShareIconGoogle.gameObject.SetActive(true);

        OrbitCamera orbit = Camera.main.GetComponent<OrbitCamera>();

        float targetY = N5Config.Static.startCameraIdleAngle;
        // Lowers the orbit pitch at startCameraAngleSpeed degrees per second until it drops below
        // the idle angle. The frame that crosses it is then snapped to the exact target after the
        // loop.
        while (true)
        {
            orbit._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
            orbit._distance = N5Config.Static.startCameraGameZoom -
                (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
                (1f - (N5Config.Static.startCameraIdleAngle - orbit._y) / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle));

            // The zoom follows the pitch linearly. It is gameZoom at gameAngle and idleZoom at
            // idleAngle. For example, with gameAngle 30, idleAngle 10, gameZoom 20, idleZoom 12
            // and _y 20, it gives 12 + 8 * (1 - 10/20) = 16.
            orbit._distance = N5Config.Static.startCameraIdleZoom +
                (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
                (1f - (N5Config.Static.startCameraGameAngle - orbit._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));

            if (orbit._y < targetY)
                break;
            yield return null;
        }
        orbit._y = targetY;
        orbit._distance = N5Config.Static.startCameraIdleZoom;

        // This coroutine never changes m_State itself, so the second half of the break only starts
        // once other code leaves BREAK.
        while (m_State == GameState.BREAK)
        {
            yield return null;
        }
        StartCoroutine("CoroutineChangeTile");

        targetY = N5Config.Static.startCameraGameAngle;

        // The mirror of the first swing: pitch rises back to the game angle with the same
        // interpolation, so the zoom returns to gameZoom.
        while (true)
        {
            orbit._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;

            orbit._distance = N5Config.Static.startCameraIdleZoom +
                (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) *
                (1f - (N5Config.Static.startCameraGameAngle - orbit._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));

            if (orbit._y >= targetY)
                break;
            yield return null;
        }
        orbit._y = targetY;
        orbit._distance = N5Config.Static.startCameraGameZoom;

        currentLine = 1;

        textLine.text = currentLine.ToString();
        textWaveLineCurrent.text = currentLine.ToString();
        textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();
        textWave.text = currentWave.ToString();
        foreach (Image eachImage in arrayTipOnClear)
        {
            eachImage.gameObject.SetActive(false);
        }

        // Assets are unloaded and a collection forced while nothing is moving, before spawning
        // resumes half a second later.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        yield return new WaitForSeconds(0.5f);
        
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

        // The enemy force and the player get their next states before the game itself is switched
        // to ON_GAME.
        enemyForce.SetNextState(N5EnemyForce.ForceState.SPAWN);
        playerScript.SetNextState(N5UnitPlayer.PlayerState.IDLE);
        SetNextState(GameState.ON_GAME);

        NextState();
    }

    /// <summary>
    /// A reduced break with no clear panel, reward, save or camera swing. It waits for the player
    /// to settle, stops the pollers, changes tiles, updates textStageQMode with currentStage and
    /// resumes ON_GAME.
    /// </summary>
    private IEnumerator BREAK_ONESHOT_STATE()
    {
        while (playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE || playerScript.IsThereAddUnitInField())
        {
            yield return null;
        }

        this.StopCoroutine("CoroutineCheckSkillButton");
        this.StopCoroutine("CoroutineKnaightManageButton");

        this.StartCoroutine("CoroutineChangeTile");
        textStageQMode.text = currentStage.ToString();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        yield return new WaitForSeconds(0.5f);
        enemyForce.SetNextState(N5EnemyForce.ForceState.SPAWN);
        playerScript.SetNextState(N5UnitPlayer.PlayerState.IDLE);
        SetNextState(GameState.ON_GAME);

        NextState();
    }

	/// <summary>
	/// Puts the player into aiming from the screen centre and ends after one frame, without
	/// choosing a next state.
	/// </summary>
	private IEnumerator TIP_STATE()
	{
		Vector3 startPos = new Vector3( Screen.width / 2f, Screen.height / 2f, 0);
		playerScript.StartAim(startPos);

		yield return null;
	}

	/// <summary>
	/// True only on the frame in which the single active touch ends. With zero or several touches
	/// it returns false.
	/// </summary>
	private bool CheckAnyTouch()
    {
        if(Input.touchCount == 1)
        {
            Touch eachTouch = Input.touches[0];
            if(eachTouch.phase == TouchPhase.Ended)
            {
                return true;
            }
        }

        return false;
    }

	/// <summary>
	/// Scripted aiming demo that drives playerScript.Drag as if a finger were on screen, with the
	/// tip graphic following the fake finger. It presses, drags up, sweeps left and right, turns
	/// toward the first monster found, then cancels the aim and marks the tip done.
	/// </summary>
	private IEnumerator CoroutineTipShoot()
	{
		Vector3 startPos = new Vector3( Screen.width*0.65f, Screen.height*0.35f, 0);
		Vector3 dragPos = startPos;

		playerScript.StartAim(startPos);

		tipObject.SetActive(true);
		RectTransform rectTransform = tipObject.GetComponent<RectTransform>();
		rectTransform.position = dragPos;

		imagetipFinger.gameObject.SetActive(true);
		imagetipTouch.gameObject.SetActive(true);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);

		// The finger graphic shrinks from 2.5x to its normal size over one second while the press
		// is held for about two seconds.
		TweenScale tween = TweenScale.Begin(imagetipFinger.gameObject, 1f, Vector3.one);
        tween.from = Vector3.one * 2.5f;
        tween.method = UITweener.Method.EaseOut;

		float timeAccum = 0;
		while (timeAccum <= 2f)
		{
			timeAccum += Time.deltaTime;
			yield return null;
		}

		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(true);

		float lengthAccum = 0;
		while (true)
		{
			// The drag moves up at 250 pixels per second and stops once it has covered a quarter
			// of the screen height. On a 1920-pixel-high screen that is 480 pixels, about 1.9
			// seconds.
			float delta = Time.deltaTime * 250f;
			lengthAccum += delta;
			dragPos += (Vector3.up * delta);

			playerScript.Drag(dragPos);
			rectTransform.position = dragPos;
			if (lengthAccum > (Screen.height * 0.25f))
				break;

			yield return null;
		}

		Vector3 forwardVector = (dragPos - startPos).normalized;

		float angleAccum = 0f;

		Vector3 directionVector;
		while (true)
		{
			angleAccum += Time.deltaTime * 50f;
			// Rotates the upward drag direction in the screen plane while keeping the dragged
			// length. The fake finger therefore moves on an arc around the press point, reaching
			// +20 degrees at 50 degrees per second.
			directionVector = Quaternion.Euler(0, 0, angleAccum) * forwardVector;
			Vector3 pos = startPos + directionVector.normalized * lengthAccum;
			
			playerScript.Drag(pos);

			rectTransform.position = pos;

			if (angleAccum > 20f)
				break;
			yield return null;
		}

		while (true)
		{
			// Sweeps back through the centre to past -20 degrees, a turn of about 40 degrees that
			// takes roughly 0.8 seconds.
			angleAccum -= Time.deltaTime * 50f;
			directionVector = Quaternion.Euler(0, 0, angleAccum) * forwardVector;
			Vector3 pos = startPos + directionVector.normalized * lengthAccum;
			
			playerScript.Drag(pos);

			rectTransform.position = pos;

			if (angleAccum < -20f)
				break;
			yield return null;
		}

		N5UnitBlock target = null;
		// Scans indices 0 to constTileNumberWidth - 1, with a second argument of 1, and keeps the
		// first monster returned.
		for (int index = 0; index < N5EnemyForce.constTileNumberWidth; ++index)
		{
			target = enemyForce.GetMonster(index, 1);
			if (target)
			{
				break;
			}
		}

		// With no monster found, the demo skips the final turn and goes straight to firing.
		if (target)
		{
			Vector3 tramsPosition = target.transform.position;

			Vector3 targetScreenPosition = Camera.main.WorldToScreenPoint(tramsPosition);

			tramsPosition = playerScript.transform.position;

			Vector3 playerScreenPosition = Camera.main.WorldToScreenPoint(tramsPosition);

			// The direction is measured in screen space from the player to the target, so it
			// matches the screen-space drag vector.
			Vector3 targetDirection = (targetScreenPosition - playerScreenPosition).normalized;

			while (true)
			{
				angleAccum -= Time.deltaTime * 45f;
				// Turns the aim toward the target at up to 35 degrees per second. The loop ends
				// when the two directions differ by less than Mathf.Epsilon.
				directionVector = Vector3.RotateTowards(directionVector, targetDirection, Mathf.Deg2Rad * Time.deltaTime * 35f, Mathf.Deg2Rad * Time.deltaTime * 35f);
				Vector3 pos = startPos + directionVector.normalized * lengthAccum;
				
				playerScript.Drag(pos);

				rectTransform.position = pos;

				if (Vector3.Magnitude(targetDirection - directionVector) < Mathf.Epsilon)
					break;
				yield return null;
			}


		}
		yield return new WaitForSeconds(0.5f);

		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(true);

		// CancelAim runs with the don't-retreat flag set, and the flag is cleared again right
		// after the tip is marked done.
		playerScript.SetDontRetreat(true);
		playerScript.CancelAim();
		N5Application.Static.DoneTip();

		tipObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);

		playerScript.SetDontRetreat(false);


	}

	/// <summary>
	/// Main play phase. It shows pause, starts the enemy force and the skill and knight button
	/// pollers, and reads touches each frame unless testFxMode is on. It exits only when other code
	/// changes m_State.
	/// </summary>
	private IEnumerator ON_GAME_STATE()
	{
		buttonPause.gameObject.SetActive(true);

		enemyForce.StartGame();
		this.gameStarted = true;

		this.StartCoroutine("CoroutineCheckSkillButton");
		this.StartCoroutine("CoroutineKnaightManageButton");

		EVENT_PLAYER_STATE(N5UnitPlayer.PlayerState.IDLE);

		while (m_State == GameState.ON_GAME)
		{
			if (!this.testFxMode)
				UpdateTouch();

			yield return null;
		}

		// The statements after NextState still run once it returns. If the approach warning is
		// visible at that moment, forceBreakAlert is set.
		NextState();

		if (imageWarningMobApproach.gameObject.activeSelf)
			this.forceBreakAlert = true;

		buttonPause.gameObject.SetActive(false);
	}

	private IEnumerator END_STATE()
	{
        // waveRecent is only updated in NORMAL mode, but the recent game is saved in every mode.
        if (gameMode == GameMode.NORMAL)
            N5Inven.Static.waveRecent = currentWave;
		N5Application.Static.SaveGameRecent();

		this.StopCoroutine("CoroutineAlert");
		StopCoroutine("CoroutineCheckSkillButton");
		StopCoroutine("CoroutineKnaightManageButton");

		// The orbit camera is switched off while iTween shakes the camera, and switched back on
		// only after those tweens are removed.
		this.orbitCamera.enabled = false;
		this.objectSmokeRoot.SetActive(true);

		this.tipShoot.SetActive(false);

		this.imageGameOver.gameObject.SetActive(true);

        LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		// The game-over image grows from a tenth of its current scale back to full size over 0.5
		// seconds with an elastic ease.
		Hashtable hash = LsUtiliTween.AddHash_scale(null, imageGameOver.transform.localScale * 0.1f);
		hash = LsUtiliTween.AddHash_time(hash, 0.5f);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);

		iTween.ScaleFrom(imageGameOver.gameObject, hash);

		LsEventListener.Broadcast("EVENT_UI_PRINCESS_ENDING");
		// The shake is given 100 seconds, but it is cut off 3.5 seconds later when the camera's
		// tweens are removed.
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 100.0f);

		yield return new WaitForSeconds(3.5f);

		LsEventListener.Broadcast("EVENT_UI_ENDING_EVENT_ENDED");

		LsUtiliTween.RemoveTweenRecursive(Camera.main.gameObject);

		this.orbitCamera.enabled = true;
        // CHALLENGE mode uses its own result handling; every other mode shares ProcessGameResult.
        // Both then hide the image and go to GOTO_IDLE.
        if (gameMode != GameMode.CHALLENGE)
		    ProcessGameResult();
        else
            ProcessGameResultChallenge();

	    this.imageGameOver.gameObject.SetActive(false);

        LsEventListener.Broadcast("EVENT_UI_PRINCESS_ANIMATION", "idle");
        SetNextState(GameState.GOTO_IDLE);
        NextState();
	}

	/// <summary>
	/// Reads and writes go through the secureCurrentStage wrapper's Get and Set, never a plain
	/// field. The same holds for wave and line below.
	/// </summary>
	int currentStage
	{
		get { return secureCurrentStage.Get(); }
		set { secureCurrentStage.Set(value); }
	}

	int currentWave
	{
		get { return secureCurrentWave.Get(); }
		set { secureCurrentWave.Set(value); }
	}

    public int GetCurrentWave()
    {
        return currentWave;
    }
	int currentLine
	{
		get { return secureCurrentLine.Get(); }
		set { secureCurrentLine.Set(value); }
	}

	/// <summary>
	/// Pops the text from targetScale times one (1.35 by default) back to originScale over 0.35
	/// seconds with a bounce, after an optional delay.
	/// </summary>
	public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, Text inText, float targetScale = 1.35f, float inDelay = 0f)
	{
		TweenScale target = TweenScale.Begin(inText.gameObject, 0.35f, originScale);
        target.delay = inDelay;
		target.from = targetScale * Vector3.one;
        target.method = UITweener.Method.BounceOut;
	}
	public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, GameObject inTarget, float targetScale = 1.35f, float inDelay = 0f)
	{
		TweenScale target = TweenScale.Begin(inTarget, 0.35f, originScale);
        target.delay = inDelay;
		target.from = targetScale * Vector3.one;
        target.method = UITweener.Method.BounceOut;
	}

	/// <summary>
	/// iTween variant. The scale is reset first, then it animates from a height of originScale.y
	/// times targetScale back to the original. Only the y axis is stretched: with y 1 it starts
	/// 1.35 high.
	/// </summary>
	void PlayEffectTextScale(Vector3 originScale, Text inText, float targetScale = 1.35f)
	{
		inText.transform.localScale = originScale;
		Hashtable hash = LsUtiliTween.AddHash_y(null, originScale.y * targetScale);
		hash = LsUtiliTween.AddHash_time(hash, 0.35f);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutBounce);
		iTween.ScaleFrom(inText.gameObject, hash);
	}

	void RegisterButtonEvent()
	{
        this.buttonApplinkPopup.onClick.AddListener(
            delegate
            {
            });
		
	}

	/// <summary>
	/// Resets the HUD for a new run. It disables and un-pulses the skill and knight buttons, clears
	/// ad counters, fills skill cost and power from the princess level, and sets HP to full.
	/// </summary>
	void InitUIControl()
    {
        buttonSkill1.interactable = false;
        buttonSkill2.interactable = false;
		buttonSkill3.interactable = false;
        buttonKnightManage.interactable = false;

		this.haveAdWatch = false;
		this.watchAdCount = 0;

		SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);

        SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel), textSkillPower1);
        SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel), textSkillPower2);
        SetDigitWithScaling(0, textSkillPower3);
        SetDigitWithScaling(0, textSkill3);

		textKnightNew.gameObject.SetActive(false);
		textPricessHP.text = this.princessHP.ToString();
		imagePricessHP.fillAmount = 1;
		textPricessHPMax.text = textPricessHP.text;

        // currentWave must be set here before GetWaveLength reads it for the line-end label.
        this.currentWave = N5SceneManager.Static.startWave;
        this.currentStage = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave);

        textWave.text = N5SceneManager.Static.startWave.ToString();
        textLine.text = "1";
        textWaveLineCurrent.text = "1";
        textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();
        textBest.text = N5Application.Static.saveData.maxWave.ToString();

        textAdWatchReward.text = "?";
        textClearAdRewardGem.text = N5Config.Static.storeGemNumberProductFree.ToString();

        TweenEnableButton(buttonSkill1.gameObject, false, 1.025f);
        TweenEnableButton(buttonSkill2.gameObject, false, 1.025f);
        TweenEnableButton(buttonSkill3.gameObject, false, 1.025f);
        TweenEnableButton(buttonKnightManage.gameObject, false, 1.025f);

        // Gold is only shown with a pop when the run starts past wave 1.
        if (N5SceneManager.Static.startWave > 1)
        {
            SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
            PlayEffectTextScale(originalLocalScaleGold, this.textGold, 1.35f);
        }

        this.imageMobMoveTimer.fillAmount = 0f;
    }

    /// <summary>
    /// Rebuilds the five quick-challenge buttons. It removes any earlier pulse tween, disables all
    /// five and resets them to scale 1, then enables the button or buttons whose level band
    /// contains princessLevel.
    /// </summary>
    public void RefreshUIQuickMode()
    {
        TweenScale tween = buttonQuickChallenge1.GetComponent<TweenScale>();
        if (tween)
            Destroy(tween);
        tween = buttonQuickChallenge2.GetComponent<TweenScale>();
        if (tween)
            Destroy(tween);
        tween = buttonQuickChallenge3.GetComponent<TweenScale>();
        if (tween)
            Destroy(tween);
        tween = buttonQuickChallenge4.GetComponent<TweenScale>();
        if (tween)
            Destroy(tween);
        tween = buttonQuickChallenge5.GetComponent<TweenScale>();
        if (tween)
            Destroy(tween);
        textQuickKnightMax1.text = ("X" + N5Config.Static.quickModeMaxKnight1.ToString());
		textQuickKnightMax2.text = ("X" + N5Config.Static.quickModeMaxKnight2.ToString());
		textQuickKnightMax3.text = ("X" + N5Config.Static.quickModeMaxKnight3.ToString());
		textQuickKnightMax4.text = ("X" + N5Config.Static.quickModeMaxKnight4.ToString());
		textQuickKnightMax5.text = ("X" + N5Config.Static.quickModeMaxKnight5.ToString());

		// Each label shows the band [levelN, levelN+1 - 1], and the last band is open-ended. For
		// example, with levels 1 and 10 the first label ends in "1 ~ 9".
		textQuickReqRevel1.text = ("等级:" + N5Config.Static.quickModeRequireLevel1.ToString() + " ~ " + (N5Config.Static.quickModeRequireLevel2 - 1).ToString());
		textQuickReqRevel2.text = ("等级:" + N5Config.Static.quickModeRequireLevel2.ToString() + " ~ " + (N5Config.Static.quickModeRequireLevel3 - 1).ToString());
		textQuickReqRevel3.text = ("等级:" + N5Config.Static.quickModeRequireLevel3.ToString() + " ~ " + (N5Config.Static.quickModeRequireLevel4 - 1).ToString());
		textQuickReqRevel4.text = ("等级:" + N5Config.Static.quickModeRequireLevel4.ToString() + " ~ " + (N5Config.Static.quickModeRequireLevel5 - 1).ToString());
		textQuickReqRevel5.text = ("等级:" + N5Config.Static.quickModeRequireLevel5.ToString() + " ~ ");

        buttonQuickChallenge1.interactable = false;
        buttonQuickChallenge2.interactable = false;
        buttonQuickChallenge3.interactable = false;
        buttonQuickChallenge4.interactable = false;
        buttonQuickChallenge5.interactable = false;

        buttonQuickChallenge1.transform.localScale = Vector3.one;
        buttonQuickChallenge2.transform.localScale = Vector3.one;
        buttonQuickChallenge3.transform.localScale = Vector3.one;
        buttonQuickChallenge4.transform.localScale = Vector3.one;
        buttonQuickChallenge5.transform.localScale = Vector3.one;

        textQuickReqRevel1.color = Color.white;
        textQuickReqRevel2.color = Color.white;
        textQuickReqRevel3.color = Color.white;
        textQuickReqRevel4.color = Color.white;
        textQuickReqRevel5.color = Color.white;
        textQuickKnightMax1.color = Color.white;
        textQuickKnightMax2.color = Color.white;
        textQuickKnightMax3.color = Color.white;
        textQuickKnightMax4.color = Color.white;
        textQuickKnightMax5.color = Color.white;

        // Bands are half-open, [levelN, levelN+1). With ascending thresholds, exactly one button
        // is enabled for a level at or above level1, and none below it. The enabled one pulses
        // between 1 and 1.1 scale every 0.25 seconds.
        if (N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel1 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel2)
        {
			textQuickReqRevel1.color = Color.white;
			textQuickKnightMax1.color = Color.white;

            buttonQuickChallenge1.interactable = true;
			tween = TweenScale.Begin(buttonQuickChallenge1.gameObject, 0.25f, Vector3.one * 1.1f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;
        }
        if (N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel2 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel3)
        {
			textQuickReqRevel2.color = Color.white;
			textQuickKnightMax2.color = Color.white;

            buttonQuickChallenge2.interactable = true;
            buttonQuickChallenge2.transform.localScale = Vector3.one * 1.15f;
			tween = TweenScale.Begin(buttonQuickChallenge2.gameObject, 0.25f, Vector3.one * 1.1f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;
        }
        if (N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel3 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel4)
        {
			textQuickReqRevel3.color = Color.white;
			textQuickKnightMax3.color = Color.white;

            buttonQuickChallenge3.interactable = true;
            buttonQuickChallenge3.transform.localScale = Vector3.one * 1.15f;
			tween = TweenScale.Begin(buttonQuickChallenge3.gameObject, 0.25f, Vector3.one * 1.1f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;
        }
        if (N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel4 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel5)
        {
			textQuickReqRevel4.color = Color.white;
			textQuickKnightMax4.color = Color.white;

            buttonQuickChallenge4.interactable = true;
            buttonQuickChallenge4.transform.localScale = Vector3.one * 1.15f;
			tween = TweenScale.Begin(buttonQuickChallenge4.gameObject, 0.25f, Vector3.one * 1.1f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;
        }
        if (N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel5)
        {
			textQuickReqRevel5.color = Color.white;
			textQuickKnightMax5.color = Color.white;

            buttonQuickChallenge5.interactable = true;
            buttonQuickChallenge5.transform.localScale = Vector3.one * 1.15f;
			tween = TweenScale.Begin(buttonQuickChallenge5.gameObject, 0.25f, Vector3.one * 1.1f);
            tween.from = Vector3.one;
            tween.style = UITweener.Style.PingPong;
        }
    }

	/// <summary>
	/// The arrow grows from half to full height over 0.25 seconds, and is activated after the tween
	/// is set up.
	/// </summary>
	void TweenScaleLevelupArrow(GameObject inTarget)
	{
		TweenScale tween = TweenScale.Begin(inTarget, 0.25f, Vector3.one);
		tween.from = new Vector3(1, 0.5f, 1);
		tween.method = UITweener.Method.Linear;

		inTarget.SetActive(true);
	}

	/// <summary>
	/// Both exit popups are hidden first, so at most one is ever shown. The cross-promotion variant
	/// is preferred whenever N5Data reports it valid.
	/// </summary>
	void EnableExitPopup(bool inEnable)
	{
		this.exitRoot.SetActive(false);
		this.exitRootWithCross.SetActive(false);

		if (inEnable)
		{
			if (N5Data.Static.IsValidCrossPopup())
			{
				N5Data.Static.PopupCross(this.rawImageCrossPopup, exitRootWithCross);
			}
			else
			{
				this.exitRoot.SetActive(true);
			}
		}
	}
	
	bool IsEnableExitPopup()
	{
		return (exitRoot.activeSelf || exitRootWithCross.activeSelf);
	}

	/// <summary>
	/// Takes a pooled yellow digit effect and parents it without keeping world position, so it uses
	/// the parent's local layout. It puts the insert string (default "+") in front of the formatted
	/// number, starts the effect and returns the object to the caller.
	/// </summary>
	GameObject AddDigitEffectNormal(Transform inParent, int addAmount, string insert = "+")
    {
		GameObject digitObject = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW_NORMAL");
		digitObject.SetActive(true);
		digitObject.transform.SetParent(inParent, false);

		N5UIDigitEffect uiDigitEf = digitObject.GetComponent<N5UIDigitEffect>();
		SetDigitWithScaling(addAmount, uiDigitEf.textDigit);

        uiDigitEf.textDigit.text = uiDigitEf.textDigit.text.Insert(0, insert);

		uiDigitEf.StartEffect(false);
		return digitObject;
		
	}
}
