/*
 * Runs scene startup and the in-run reward and health flow. Start kicks off the data read without
 * waiting for it, sets the logo and store visibility, starts the game unless testFxMode is set,
 * and wires the storage-permission callbacks. Kill events send pooled gold labels from the enemy's
 * projected screen position to the gold counter, and EVENT_ADD_GOLD changes haveGold only when
 * needGoldPlus is set. Damage and healing both go through CoroutineAddHp, which commits princessHP
 * at once and then animates the bar. The two result methods compare the run with the stored best
 * and save.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
	/// <summary>
	/// Unity runs this as a coroutine, so every setup step below happens in the first frame and the
	/// final yield only ends it.
	/// </summary>
	private IEnumerator Start()
	{
		// Start does not wait for this read to finish, so the monthly-event check below sees
		// whatever config is present at that moment.
		StartCoroutine (N5Data.Static.CoroutineReadData (true));

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);

		orbitCamera = Camera.main.GetComponent<OrbitCamera> ();
		orbitCamera._y = N5Config.Static.startCameraIdleAngle;

		// Reflects the login state as Start begins; LoginCallback updates it once a sign-in
		// attempt completes.
		buttonLeaderboardResult.interactable = LsGPGS.Static.isLogined;

		// Every logo, title and app-link variant is hidden first; later in Start the Chinese logo,
		// the Chinese clear title and the app link are switched back on, so only those stay
		// visible.
		imageGameLogo.gameObject.SetActive (false);
		imageGameLogoKorean.gameObject.SetActive (false);
		imageGameLogoJapan.gameObject.SetActive (false);
		imageGameLogoTileChange.gameObject.SetActive (false);
		imageGameLogoKoreanTileChange.gameObject.SetActive (false);
		imageGameLogoJapanTileChange.gameObject.SetActive (false);
		imageClearTitleEng.gameObject.SetActive (false);
		imageClearTitleKor.gameObject.SetActive (false);
		imageAppLinkKorean.gameObject.SetActive (false);
		imageAppLink.gameObject.SetActive (false);

		var platform = Application.platform;

		// The iOS backup and restore images are shown and the Android ones hidden with no platform
		// check, and all four leaderboard and achievement buttons start hidden.
		imageBackupIOS.gameObject.SetActive (true);
		imageBackupAndroid.gameObject.SetActive (false);
		imageRestoreIOS.gameObject.SetActive (true);
		imageRestoreAndroid.gameObject.SetActive (false);
		buttonLeaderBoardIOS.gameObject.SetActive (false);
		buttonLeaderBoardAndroid.gameObject.SetActive (false);
		buttonAchievementIOS.gameObject.SetActive (false);
		buttonAchievementAndroid.gameObject.SetActive (false);

		RefreshUIQuickMode ();

		if (N5Data.Static.GetConfig ().isActiveMonthlyEvent) {
			objectMonthlySaleStartCenter.SetActive (true);
			objectMonthlySaleStoreTop.SetActive (true);

			for (int index = 0;index < arrayObjectMonthlySaleAdd.Length;++index) {
				arrayObjectMonthlySaleAdd[index].SetActive (true);
			}

			// The labels are filled only when exactly four exist, one per store gem product 0 to
			// 3; a MonthlyAdd of 50 reads "(+50)". With any other count the labels are shown but
			// keep their text.
			if (arrayObjectMonthlySaleAdd.Length == 4) {
				arrayObjectMonthlySaleAdd [0].GetComponent<Text> ().text = "(+" + N5Config.Static.storeGemNumberProduct0_MonthlyAdd.ToString () + ")";
				arrayObjectMonthlySaleAdd [1].GetComponent<Text> ().text = "(+" + N5Config.Static.storeGemNumberProduct1_MonthlyAdd.ToString () + ")";
				arrayObjectMonthlySaleAdd [2].GetComponent<Text> ().text = "(+" + N5Config.Static.storeGemNumberProduct2_MonthlyAdd.ToString () + ")";
				arrayObjectMonthlySaleAdd [3].GetComponent<Text> ().text = "(+" + N5Config.Static.storeGemNumberProduct3_MonthlyAdd.ToString () + ")";
			}
		}

		imageGameLogoChinese.gameObject.SetActive (true);
		imageClearTitleChn.gameObject.SetActive (true);
		imageGameLogoChineseTileChange.gameObject.SetActive (true);
		imageAppLink.gameObject.SetActive (true);

		// Initialize runs before the Signin coroutine below, which calls Login.
		LsGPGS.Static.Initialize ();

		if (testFxMode == false) {
			StartGame ();
		}

		// STATE_LOG_OUT defaults to 0; any stored value of 1 or more suppresses the automatic
		// sign-in.
		if (PlayerPrefs.GetInt ("STATE_LOG_OUT", 0) < 1) {
			StartCoroutine ("Signin");
		}

		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();

		// CheckStoragePermission uses this object, so it must not run before Start has created it
		// and assigned the callbacks.
		permissionCheck = new AndroidPermission ();
		permissionCheck.Init ();
		permissionCheck.OnCheckExplainAction = OnCheckExplain;
		permissionCheck.OnCheckNonExplainAction = OnCheckNonExplain;
		permissionCheck.OnCheckAlreadyAction = OnCheckAlready;
		permissionCheck.OnCheckFailedAction = OnCheckFailed;
		permissionCheck.OnResultAction = OnRequestResult;

		LsEventListener.Broadcast ("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
		LsEventListener.Broadcast ("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
		LsEventListener.Broadcast ("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

		yield return null;
	}

	/// <summary>
	/// Request code 0 matches the code that OnCheckExplain passes to ShowDialog.
	/// </summary>
	private void CheckStoragePermission()
	{
		//	external storage requires run-time permission
		permissionCheck.CheckPermission("android.permission.WRITE_EXTERNAL_STORAGE", 0);
	}

	/// <summary>
	/// Asks for the permission directly, with no explanation dialog.
	/// </summary>
	public void OnCheckNonExplain(CheckEventArgs args)
	{
		Debug.LogWarning ("OnCheckNonExplain" + args.permission);
		permissionCheck.RequestPermission (args.permission);
	}

	/// <summary>
	/// Shows an explanation dialog with the texts for ids 10113 and 10112 before the permission is
	/// requested.
	/// </summary>
	public void OnCheckExplain(CheckEventArgs args)
	{
		Debug.LogWarning ("CheckDenied Permission - ");

		Debug.LogWarning ("OnCheckExplain - " + args.permission);

		permissionCheck.ShowDialog (
			args.permission,
			0,
			N5Data.Static.GetString(10113),
			N5Data.Static.GetString(10112));

		Debug.LogWarning ("OnCheckExplain - " + args.permission);
	}

	public void OnCheckAlready(CheckEventArgs args)
	{
		Debug.LogWarning("OnCheckAlready - " + args.permission);

		permissionGranted = true;
	}

	public void OnCheckFailed(ErrorEventArgs args)
	{
		Debug.LogWarning("OnCheckFailed - " + args.permission);

		permissionDenied = true;
	}

	/// <summary>
	/// Denied entries are only logged. permissionGranted becomes true only if the granted list
	/// contains the write-storage permission, and a flag already true from OnCheckAlready is not
	/// cleared here. Otherwise the knight permission panel opens and its close handler is
	/// registered for the back action.
	/// </summary>
	public void OnRequestResult(ResultEventArgs args)
	{
		Debug.LogWarning("OnRequestResult - " + args.requestCode);
		Debug.LogWarning("Denied -----------");

		foreach (string deniedPermission in args.denined)
		{
			Debug.LogWarning(deniedPermission);
		}

		Debug.LogWarning("Granted -----------");

		foreach (string grantedPermission in args.granted)
		{
			if (grantedPermission == "android.permission.WRITE_EXTERNAL_STORAGE")
			{
				permissionGranted = true;
			}
			Debug.LogWarning(grantedPermission);
		}

        if (!permissionGranted)
        {
            permissionDenied = true;
            knightSharePermission.SetActive(true);

            N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
        }
    }

    private void Update()
	{
	}

    /// <summary>
    /// Clearing Static means later uses of N5GameMaster.Static see null once this object is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
	{
		LsEventListener.Broadcast ("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
        
		Static = null;
	}

	/// <summary>
	/// Only while in ON_GAME, on pausing, with the pause button visible, the pause UI closed and
	/// timeScale above 0. It only opens the pause UI and does not change timeScale here.
	/// </summary>
	void OnApplicationPause(bool pauseStatus) 
	{
		if (GetState () == GameState.ON_GAME && pauseStatus) {
			if (buttonPause.gameObject.activeSelf && pauseRoot.activeSelf == false && Time.timeScale > 0)
			{
				pauseRoot.SetActive (true);		//	just show pause UI
			}
		}
	}

	/// <summary>
	/// Waits 2.5 seconds of scaled time, then calls Login only if no user is signed in by then.
	/// </summary>
	IEnumerator Signin()
	{
		yield return new WaitForSeconds (2.5f);

		if (!LsGPGS.Static.isLogined) {
			Debug.Log("- request sign in...");

			LsGPGS.Static.Login (LoginCallback);
		}
	}

	/// <summary>
	/// Enables the leaderboard and logout buttons according to success. The setting button for the
	/// server entry appears only after a successful login, when the user id is longer than 3
	/// characters and config has an entry for that id whose seq is positive and differs from the
	/// stored AS_SEQ_NUMBER (default -1). For example, server seq 5 against a stored 4 shows it;
	/// once confirm stores 5, it stays hidden on the next login.
	/// </summary>
	public void LoginCallback(bool success)
	{
        Debug.Log(Social.localUser.id);
        Debug.Log(Social.localUser.userName);

        buttonLeaderboardResult.interactable = success;
		buttonLogout.interactable = success;

		//AS 설정
		bool asSettingAlreadyShow = false;

        {
            Debug.Log(-1);
            if (success && !string.IsNullOrEmpty (Social.localUser.id) && Social.localUser.id.Length > 3)
			{
				buttonSettingNick.gameObject.SetActive (true);
				textSettingNick.text = Social.localUser.id;

				N5DataConfig dataConfig = N5Data.Static.GetConfig();

				Debug.Log(0);

				if (dataConfig != null)
				{
					Debug.Log(1);

					if (dataConfig.dictionaryCS.ContainsKey(Social.localUser.id))
					{
                        int serverASSeq = dataConfig.dictionaryCS[Social.localUser.id].seq;

						int setSeq = EncryptedPlayerPrefs.GetInt("AS_SEQ_NUMBER", -1);
						Debug.Log(serverASSeq);
						Debug.Log(setSeq);

						if (serverASSeq > 0 && serverASSeq != setSeq)
						{
                            buttonSettingAS.gameObject.SetActive(true);
                            asSettingAlreadyShow = true;
						}
					}
				}
			}
		}

		// The Unity object test skips the call when the button reference is missing or destroyed.
		if (!asSettingAlreadyShow && buttonSettingAS)
		{
			buttonSettingAS.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Reloads the recent save first, then clears the per-run flags and counters and resets the
	/// inventory, the player and the enemy force.
	/// </summary>
	void Reset()
	{
		N5Application.Static.LoadGaemeRecent ();

		gameStarted = false;
		newRecord = false;

		canSkillMeteoPerWave = true;
		canSkillSpearPerWave = true;

		haveReachedFinalWave = false;

		stageGoldSum = 0;
		tipProgress = 0;
		playerShotCount = 0;
		adWatchRewardCurrent = 0;

		N5Inven.Static.Reset ();

		playerScript.Reset ();
		enemyForce.Reset ();

		// Adding 0 exp only redraws the exp gauge and the UI for the level that was just loaded.
		CallbackFlytoAddExp (0);

		// Must follow N5Inven.Reset, because it reads princessLevel from the reset inventory.
		princessHP = N5Data.Static.GetHpFromLevelTable (N5Inven.Static.princessLevel);

		listNewKnightId.Clear ();

		InitUIControl ();

		EVENT_REFRESH_UI ();
	}

	/// <summary>
	/// Result screen for the wave mode. It does nothing when N5Application.Static is null. The best
	/// shows maxWave, with any value below 1 displayed as "1", and the record badge and effect
	/// follow the newRecord field set during the run.
	/// </summary>
	void ProcessGameResult()
	{
		if (N5Application.Static == null) return;

		GameSaveData gameSaveData = N5Application.Static.saveData;
		int stageNum = currentWave;

		resultRoot.SetActive (true);

		imageResultNewRecord.gameObject.SetActive (false);

		imageResultShareIconGoogle.gameObject.SetActive (true);
		imageResultShareIconApple.gameObject.SetActive (false);

		textResultStageNo.text = currentWave.ToString ();
		textResultStageNoBest.text = (gameSaveData.maxWave < 1) ? "1" : gameSaveData.maxWave.ToString ();

		if (newRecord) {
			LsEventListener.Broadcast ("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
		}

		imageResultNewRecord.gameObject.SetActive (newRecord);

		N5Application.Static.Save ();
	}

	/// <summary>
	/// Sends one Analytics custom event whose only parameter, "stage", holds inValue.
	/// </summary>
	void SendUnitCustomEventChallenge(string subject, int inValue)
	{
		Analytics.CustomEvent (subject, new Dictionary<string, object>
			{
				{"stage", inValue}
			});
	}

	/// <summary>
	/// Result screen for the challenge modes, scored by currentLine. quickModeStartStage picks one
	/// of five stored bests: configured stages 1 to 4 map to challengeRecent1 to 4, and any other
	/// value falls through to challengeRecent5. The local newRecord hides the field of the same
	/// name, and a score equal to the best is not a record.
	/// </summary>
	void ProcessGameResultChallenge() 
	{
		if (N5Application.Static == null) return;

		GameSaveData gameSaveData = N5Application.Static.saveData;

		resultRoot.SetActive(true);

		imageResultNewRecord.gameObject.SetActive(false);

		imageResultShareIconGoogle.gameObject.SetActive(true);
		imageResultShareIconApple.gameObject.SetActive(false);

		int recentScore;
		bool newRecord;

		if (quickModeStartStage == N5Config.Static.quickModeStartStage1)
		{
			recentScore = N5Inven.Static.challengeRecent1;

			newRecord = (currentLine > recentScore) ? true : false;

			if (newRecord)
			{
				// Computed before the best is overwritten, because it compares tens digits of the
				// new score and the old best. Old 27 and new 34 give 3 > 2, so an event is sent;
				// old 31 and new 38 give 3 > 3, so none is sent.
				bool sendUnitScore = ((currentLine / 10) > (N5Inven.Static.challengeRecent1 / 10));
				if (LsGPGS.Static != null)
				{
					LsGPGS.Static.ReportScoreChallengeNewbie(currentLine);
				}

				N5Inven.Static.challengeRecent1 = currentLine;

				if (sendUnitScore)
				{
					// The best now holds the new score, rounded down to its tens: 34 is reported
					// as stage 30.
					SendUnitCustomEventChallenge("challenge_newbie", (N5Inven.Static.challengeRecent1 / 10) * 10);
				}
			}
		}
		else if (quickModeStartStage == N5Config.Static.quickModeStartStage2)
		{
			recentScore = N5Inven.Static.challengeRecent2;

			newRecord = (currentLine > recentScore) ? true : false;

			if (newRecord)
			{
				bool sendUnitScore = ((currentLine / 10) > (N5Inven.Static.challengeRecent2 / 10));
				if (LsGPGS.Static != null)
				{
					LsGPGS.Static.ReportScoreChallengeBronze(currentLine);
				}

				N5Inven.Static.challengeRecent2 = currentLine;

				if (sendUnitScore)
				{
					SendUnitCustomEventChallenge("challenge_bronze", (N5Inven.Static.challengeRecent2 / 10) * 10);
				}
			}
		}
		else if (quickModeStartStage == N5Config.Static.quickModeStartStage3)
		{
			recentScore = N5Inven.Static.challengeRecent3;

			newRecord = (currentLine > recentScore) ? true : false;

			if (newRecord)
			{
				bool sendUnitScore = ((currentLine / 10) > (N5Inven.Static.challengeRecent3 / 10));
				if (LsGPGS.Static != null)
				{
					LsGPGS.Static.ReportScoreChallengeSilver(currentLine);
				}

				N5Inven.Static.challengeRecent3 = currentLine;

				if (sendUnitScore)
				{
					SendUnitCustomEventChallenge("challenge_silver", (N5Inven.Static.challengeRecent3 / 10) * 10);
				}
			}
		}
		else if (quickModeStartStage == N5Config.Static.quickModeStartStage4)
		{
			recentScore = N5Inven.Static.challengeRecent4;

			newRecord = (currentLine > recentScore) ? true : false;

			if (newRecord)
			{
				bool sendUnitScore = ((currentLine / 10) > (N5Inven.Static.challengeRecent4 / 10));
				if (LsGPGS.Static != null)
				{
					LsGPGS.Static.ReportScoreChallengeGold(currentLine);
				}

				N5Inven.Static.challengeRecent4 = currentLine;

				if (sendUnitScore)
				{
					SendUnitCustomEventChallenge("challenge_gold", (N5Inven.Static.challengeRecent4 / 10) * 10);
				}
			}
		}
		else
		{
			// The fallback branch for any start stage that matches none of the four configured
			// values.
			recentScore = N5Inven.Static.challengeRecent5;

			newRecord = (currentLine > recentScore) ? true : false;

			if (newRecord)
			{
				bool sendUnitScore = ((currentLine / 10) > (N5Inven.Static.challengeRecent5 / 10));
				if (LsGPGS.Static != null)
				{
					LsGPGS.Static.ReportScoreChallengeStar(currentLine);
				}

				N5Inven.Static.challengeRecent5 = currentLine;

				if (sendUnitScore)
				{
					SendUnitCustomEventChallenge("challenge_diamond", (N5Inven.Static.challengeRecent5 / 10) * 10);
				}
			}
		}

		if (newRecord)
		{
			LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
		}

		textResultStageNo.text = currentLine.ToString();

		// Shows the new score on a record, otherwise the stored best; anything below 1 is
		// displayed as "1".
		int recent = (newRecord) ? currentLine : recentScore;
		textResultStageNoBest.text = (recent < 1) ? "1" : recent.ToString();

		imageResultNewRecord.gameObject.SetActive(newRecord);

		N5Application.Static.SaveGameRecent();
	}

	/// <summary>
	/// Turning reviewIcon off and back on runs its disable and enable callbacks again even if it
	/// was already active. The back action is routed to the "next time" handler.
	/// </summary>
	IEnumerator CoroutineReview()
	{
		yield return new WaitForSeconds (0.5f);

		reviewRoot.SetActive (true);
		reviewIcon.SetActive (false);
		reviewOK.SetActive (false);

		reviewIcon.SetActive (true);

		textReviewMessage.text = N5Data.Static.GetString (10026);

		N5SceneManager.Static.RegisterClose (ON_CLICK_REVIEW_NEXTTIME);
	}

	/// <summary>
	/// Opens the share popup after 0.5 seconds, and the back action maps to declining the invite.
	/// </summary>
	IEnumerator CoroutineShare()
	{
		yield return new WaitForSeconds (0.5f);

		shareRoot.SetActive (true);

		N5SceneManager.Static.RegisterClose (ON_CLICK_INVITE_NO);
	}

	/// <summary>
	/// A normal kill sends one small gold flight with needGoldPlus set.
	/// </summary>
	void EVENT_KILL_ENEMY(N5UnitBlock inMob)
	{
		FlyGold (inMob, false, true);

		stageMobKillCount++;
	}

	/// <summary>
	/// The kill count and the boss flag are updated at once, while the gold flights start only
	/// after inDelay.
	/// </summary>
	void EVENT_KILL_ENEMY_BOSS(N5UnitBlock inMob, float inDelay)
	{
		StartCoroutine (CoroutineKillBoss (inMob, inDelay));

		stageMobKillCount++;
		stageOccurBossKill = true;
	}

	public void EVENT_SPAWN_KNIGHT_IN_FIELD(Vector3 inPosition, int tableId)
	{
	}

	void EVENT_SPELL_START(N5Spell.Type inType)
	{
		if (tipShoot.activeSelf)
		{
			tipShoot.SetActive (false);
		}
	}

	/// <summary>
	/// Flags the skill buttons for a refresh.
	/// </summary>
	void EVENT_SPELL_END(N5Spell.Type inType)
	{
		needUpdateSkillButton = true;
	}

	/// <summary>
	/// The player has too many knights when the count owned is above the maximum that the level
	/// table gives for princessLevel. The first check shows the tip while its saved display counter
	/// is below the configured limit, counting and saving each showing.
	/// </summary>
	void EVENT_SPAWN_KNIGHT_ARRIVE(int inTableId, bool isNew)
	{
		int haveKnight = N5Inven.Static.GetHaveKnight();
		int knightInLevelTable = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
	
		bool haveTooManyKnight = (haveKnight > knightInLevelTable);

		GameSaveData gameSaveData = N5Application.Static.saveData;

		if (haveTooManyKnight)
		{
			if (gameSaveData.tipKnightManageDisplay < N5Config.Static.displayKnightManageTipCount && tipKnightManage.activeSelf == false)
			{
				tipKnightManage.SetActive (true);

				gameSaveData.tipKnightManageDisplay++;
				N5Application.Static.Save ();
			}

            // Once the counter is above the limit, this branch also shows the tip and keeps
            // counting; a counter exactly equal to the limit matches neither branch.
            if (gameSaveData.tipKnightManageDisplay > N5Config.Static.displayKnightManageTipCount && tipKnightManage.activeSelf == false)
            {
                tipKnightManage.SetActive(true);

                gameSaveData.tipKnightManageDisplay++;
                N5Application.Static.Save();
            }

            // The guide opens at once, and aiming is cancelled, when the player is idle or aiming;
            // otherwise enableGuideKnightManage defers it. The counter rises in both cases.
            if (gameSaveData.guideUseKnightManageDisplay < N5Config.Static.displayKnightManageUseGuideCount)
			{
				if (playerScript.GetState () == N5UnitPlayer.PlayerState.IDLE || playerScript.GetState () == N5UnitPlayer.PlayerState.AIM) {
					rootGuideKnightManageButton.SetActive (true);
					playerScript.CancelAim ();
				} else {
					enableGuideKnightManage = true;
				}
				gameSaveData.guideUseKnightManageDisplay++;
				N5Application.Static.Save ();
			}
		}else 
		{
			if (tipKnightManage.activeSelf)
			{
				tipKnightManage.SetActive (false);
			}
		}

		PlayEffectTextScale (originalLocalScaleAttack, textHave, 1.35f);
		PlayEffectTextScale (Vector3.one, textKnightManagePower, 1.35f);

		// Each new knight id shows the arrival tip once per run, since Reset clears
		// listNewKnightId.
		if (isNew == true && listNewKnightId.Contains(inTableId) == false) {
            if (textKnightNew.gameObject.activeSelf == false)
            {
                textKnightNew.gameObject.SetActive(true);
            }

            listNewKnightId.Add(inTableId);
			StartCoroutine ("CoroutineKnightArriveTip", inTableId);
		}

		EVENT_REFRESH_UI ();
	}

	/// <summary>
	/// The tween plays in, the icon is loaded from Resources under "Sprites/knight/" and shown at
	/// native size, and the panel holds for 3.5 seconds. Then the tween reverses and the panel is
	/// hidden 1 second later.
	/// </summary>
	IEnumerator CoroutineKnightArriveTip(int tableId)
	{
		knightArriveTip.SetActive (true);

		TweenPosition tweenPosition = knightArriveTip.GetComponent<TweenPosition> ();

		tweenPosition.ResetToBeginning ();
		tweenPosition.PlayForward ();

		Sprite spriteResource = Resources.Load<Sprite> ("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(tableId));
		knightArriveIcon.sprite = spriteResource;
		knightArriveIcon.SetNativeSize ();
		knightArrivePower.text = (N5Data.Static.GetPowerFromKnightTable (tableId)).ToString ();

		yield return new WaitForSeconds (3.5f);

		tweenPosition.PlayReverse ();

		yield return new WaitForSeconds (1f);

		knightArriveTip.SetActive (false);
	}

	/// <summary>
	/// After inDelay, nine big gold flights run 0.1 seconds apart, so the last one starts at
	/// inDelay + 0.8 seconds. Only that last flight has needGoldPlus set.
	/// </summary>
	IEnumerator CoroutineKillBoss(N5UnitBlock inMob, float inDelay)
	{
		yield return new WaitForSeconds (inDelay);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, false);

		yield return new WaitForSeconds (0.1f);

		FlyGold (inMob, true, true);
	}

	/// <summary>
	/// Takes a pooled SCORE_N object and parents it to scoreRoot with worldPositionStays false. It
	/// projects the mob's world position into the UI plane through gameRoot and flies the label to
	/// the gold counter in 0.85 seconds. Every call adds the kill points to stageGoldSum, including
	/// the boss flights whose needGoldPlus is false.
	/// </summary>
	void FlyGold(N5UnitBlock inMob, bool isBig, bool needGoldPlus)
	{
        GameObject gold = LsObjectPool.Static.Take("SCORE_N");
		gold.SetActive (true);
		gold.transform.SetParent (scoreRoot, false);

        N5UIScore gold_n = gold.GetComponent<N5UIScore> ();
		Vector3 startPosition = LsUtil.CameraRayIntersectFromWorld (Camera.main, gameRoot.transform, inMob.transform.position);
        gold.transform.position = startPosition;

		int goldNum = N5Inven.Static.GetKillPoint(inMob.GetLevel(), inMob.typeMob, currentStage, currentWave);

		stageGoldSum += goldNum;

		gold_n.FlyTo (goldNum, startPosition, transformGold.position, isBig, needGoldPlus, 0.85f);
	}

	/// <summary>
	/// Takes an explicit amount and leaves stageGoldSum unchanged.
	/// </summary>
	void FlyGold(int inGold, Vector3 fromPosition, bool isBig, bool needGoldPlus)
	{
		GameObject gold = LsObjectPool.Static.Take("SCORE_N");
		gold.SetActive (true);
		gold.transform.SetParent (scoreRoot, false);

		N5UIScore gold_n = gold.GetComponent<N5UIScore> ();
		Vector3 startPosition = LsUtil.CameraRayIntersectFromWorld (Camera.main, gameRoot.transform, fromPosition);
		gold.transform.position = startPosition;

		gold_n.FlyTo (inGold, startPosition, transformGold.position, isBig, needGoldPlus, 0.85f);
	}

	/// <summary>
	/// Unlike the gold and exp flights, inFrom is used as given, with no camera projection. The
	/// unit is added only when the flight arrives.
	/// </summary>
	void FlytoUnitAdd(Vector3 inFrom, int unitTableID)
	{
		GameObject flyObject = LsObjectPool.Static.Take ("ADD_UNIT");
		flyObject.SetActive (true);
		flyObject.transform.SetParent (scoreRoot, false);

		N5UIFlyto flyUnit = flyObject.GetComponent<N5UIFlyto> ();
		flyUnit.Fly (textHave.transform.position, inFrom, 1.0f, 2.0f, CallbackFlytoAddUnit, unitTableID);
	}

	void CallbackFlytoAddUnit(int inParam)
	{
		PlayEffectTextScale (originalLocalScaleAttack, textHave, 1.35f);

		N5Inven.Static.AddUnitInGame(inParam);

		EVENT_REFRESH_UI ();
	}

	/// <summary>
	/// Shows "+" and the amount on the pooled label. The exp itself is added in CallbackFlytoAddExp
	/// when the flight arrives.
	/// </summary>
	void FlytoAddExp(Vector3 inFrom, int inExp)
	{
		GameObject flyObject = LsObjectPool.Static.Take ("AD_DIGIT");
		flyObject.SetActive (true);
		flyObject.transform.SetParent (scoreRoot, false);

		N5UIFlyto flyExp = flyObject.GetComponent<N5UIFlyto> ();
		flyExp.textFly.text = "+" + inExp.ToString ();

		Vector3 startPosition = LsUtil.CameraRayIntersectFromWorld (Camera.main, gameRoot.transform, inFrom);

		flyExp.Fly (textExpCurrent.transform.position, startPosition, 1.0f, 2.0f, CallbackFlytoAddExp, inExp);
	}

	/// <summary>
	/// The gauge shows progress between the previous level's table exp and the current level's
	/// table exp. For example, with a level 2 entry of 100, a level 3 entry of 250, level 3 and 175
	/// exp after the add, the fill is (175-100)/(250-100) = 0.5. At level 1 the previous value is
	/// 0. No level change happens here.
	/// </summary>
	void CallbackFlytoAddExp(int inParam)
	{
		int level = N5Inven.Static.princessLevel;
		int exp = (int)N5Inven.Static.princessExp;

		long expCurrent = N5Data.Static.GetExpFromLevelTable (level);		//	해당 레벨의 경험치
		long expNext = N5Data.Static.GetExpFromLevelTable (level + 1);		//	다음 레벨의 경험치
		long expPrev = 0;
		if (level > 1) {
			expPrev = N5Data.Static.GetExpFromLevelTable (level - 1);		//	이전 레벨의 경험치
		}

		N5Inven.Static.princessExp += inParam;

		imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - expPrev) / (expCurrent - expPrev);

		PlayEffectTextScale (Vector3.one, textExpCurrent, 1.35f);

		EVENT_REFRESH_UI ();
	}

	void RefreshExpGauge()
	{
	}

	/// <summary>
	/// Marks an ad as watched and shows the reward that princessLevel gives.
	/// </summary>
	void CallbackFlytoAdWatch(int inParam)
	{
		haveAdWatch = true;

		adWatchRewardCurrent = N5Inven.Static.GetWatchAdReward(N5Inven.Static.princessLevel);

		SetDigitWithScaling(adWatchRewardCurrent, textAdWatchReward);

		PlayEffectTextScale (originalLocalScaleAdReward, textAdWatchReward, 1.35f);
	}

	/// <summary>
	/// Picks the largest unit whose integer quotient is above 0 and prints one decimal with the
	/// current culture. So 999 shows "999", 1500 shows "1.5K", 2345678 shows "2.3M" and
	/// 1000000000000 shows "1.0T". Negative values make every quotient 0 or below and print
	/// unscaled.
	/// </summary>
	public static void SetDigitWithScaling(long inDigit, Text textTarget)
	{
		long tempThousand = inDigit / 1000;
		long tempMillion = inDigit / 1000000;
		long tempBillion = inDigit / 1000000000;
		long tempTrillion = inDigit / 1000000000000;

		if (tempTrillion > 0)
		{
			float floatTrillion = ((float)inDigit / 1000000000000);

			textTarget.text = string.Format("{0:F1}T", (floatTrillion));
		}
		else if (tempBillion > 0)
		{
			float floatBillion = ((float)inDigit / 1000000000);

			textTarget.text = string.Format("{0:F1}B", (floatBillion));
		}
		else if (tempMillion > 0)
		{
			float floatMillion = ((float)inDigit / 1000000);

			textTarget.text = string.Format("{0:F1}M", (floatMillion));
		}
		else if (tempThousand > 0)
		{
			float floatThousand = ((float)inDigit / 1000);

			textTarget.text = string.Format("{0:F1}K", (floatThousand));
		}
		else 
		{
			textTarget.text = inDigit.ToString();
		}
	}

	/// <summary>
	/// Same scaling rules as the Text overload, returned through outText.
	/// </summary>
	public static void SetDigitWithScaling(long inDigit, out string outText)
	{
		long tempThousand = inDigit / 1000;
		long tempMillion = inDigit / 1000000;
		long tempBillion = inDigit / 1000000000;
		long tempTrillion = inDigit / 1000000000000;

		if (tempTrillion > 0)
		{
			float floatTrillion = ((float)inDigit / 1000000000000);
			outText = string.Format("{0:F1}T", (floatTrillion));
		}
		else if (tempBillion > 0)
		{
			float floatBillion = ((float)inDigit / 1000000000);
			outText = string.Format("{0:F1}B", (floatBillion));
		}
		else if (tempMillion > 0)
		{
			float floatMillion = ((float)inDigit / 1000000);
			outText = string.Format("{0:F1}M", (floatMillion));
		}
		else if (tempThousand > 0)
		{
			float floatThousand = ((float)inDigit / 1000);
			outText = string.Format("{0:F1}K", (floatThousand));
		}
		else 
		{
			outText = inDigit.ToString();
		}
	}

	/// <summary>
	/// haveGold changes, and a digit-effect record is queued, only when needGoldPlus is set. The
	/// counter redraw, pulse, effect and coin sound happen on every call.
	/// </summary>
	public void EVENT_ADD_GOLD(int addGold, bool isBig, bool needGoldPlus)
	{
		if (needGoldPlus)
		{
			N5Inven.Static.haveGold += addGold;
		}

		SetDigitWithScaling(N5Inven.Static.haveGold, textGold);

		PlayEffectTextScale (originalLocalScaleGold, textGold, 2.5f);

		needUpdateSkillButton = true;

		LsEventListener.Broadcast ("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.GAIN_GOLD);

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);

		if (needGoldPlus)
		{
			listAddGold.Add (new N5UIDigitEffect.AddGoldData (isBig, addGold));
		}
	}

	/// <summary>
	/// Saves at once, unlike EVENT_ADD_GOLD.
	/// </summary>
	public void EVENT_ADD_GEM(int addGem)
	{
        N5Inven.Static.haveGem += addGem;

		N5Application.Static.Save ();

		SetDigitWithScaling (N5Inven.Static.haveGem, textHaveGem);

		EVENT_REFRESH_UI ();

		StartCoroutine("CoruotineEffectAddGem", addGem);

		needUpdateSkillButton = true;

		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_GET);
	}

	/// <summary>
	/// CoroutineAddHp commits princessHP before its first yield, and StartCoroutine runs it that
	/// far at once, so the zero check below already sees the damaged value. The end event is
	/// broadcast only when the state is not already END.
	/// </summary>
	void EVENT_SET_DAMAGE(int inDamage)
	{
		StopCoroutine ("CoroutineAddHp");
		StartCoroutine ("CoroutineAddHp", -inDamage);

		if (m_State != GameState.END && princessHP == 0)
		{
			LsEventListener.Broadcast ("EVENT_END_OF_GAME");
		}

		GameObject digitObject = LsObjectPool.Static.Take ("DIGIT_EFFECT_RED");
		digitObject.SetActive(true);

		digitObject.transform.SetParent (textPricessHP.transform, false);
		digitObject.transform.localPosition = Vector3.zero;

		N5UIDigitEffect digitEffect = digitObject.GetComponent<N5UIDigitEffect> ();

		SetDigitWithScaling (inDamage, digitEffect.textDigit);

		// With the scaled text this shows, for example, 1500 damage as "-1.5K".
		digitEffect.textDigit.text = digitEffect.textDigit.text.Insert (0, "-");
		digitEffect.StartEffect (false);
	}

	/// <summary>
	/// The cost is the per-HP heal cost times the missing HP, so a cost of 3 with 40 HP missing
	/// deducts 120 gold before the full heal animates.
	/// </summary>
	void EVENT_RECOVER_HP()
	{
		int lackHp = N5Data.Static.GetHpFromLevelTable (N5Inven.Static.princessLevel) - princessHP;
		N5Inven.Static.haveGold -= (N5Inven.Static.GetSpellCostHeal () * lackHp);

		StopCoroutine ("CoroutineAddHp");
		StartCoroutine ("CoroutineAddHp", lackHp);
	}

	/// <summary>
	/// Clamps the target to the range 0 to the level's max HP and commits princessHP immediately.
	/// It then updates the heal skill labels for the missing HP and its cost, computing the product
	/// as a long. The display then moves toward the target by a fraction of 10 × deltaTime per
	/// frame and snaps once within 0.01. Since a restart begins from the committed princessHP, an
	/// interrupted animation jumps to that value.
	/// </summary>
	IEnumerator CoroutineAddHp(int addHp)
	{
		int targetHp = princessHP + addHp;

		if (targetHp > N5Data.Static.GetHpFromLevelTable (N5Inven.Static.princessLevel)) {
			targetHp = N5Data.Static.GetHpFromLevelTable (N5Inven.Static.princessLevel);
		}

		if (targetHp < 0) 
		{
			targetHp = 0;
		}

		float HpCurrent = princessHP;
		float targetHpFloat = targetHp;

		princessHP = targetHp;

		int needHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
		SetDigitWithScaling (needHp, textSkillPower3);
		SetDigitWithScaling ((long)N5Inven.Static.GetSpellCostHeal() * needHp, textSkill3);

		while (true) 
		{
            HpCurrent = Mathf.Lerp(HpCurrent, targetHpFloat, Time.deltaTime * 10.0f);

			if (Mathf.Abs(HpCurrent - targetHpFloat) < 0.01f)
				break;

            textPricessHP.text = ((int)HpCurrent).ToString();
			imagePricessHP.fillAmount = HpCurrent / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);

			yield return null;
		}

		// Snaps the label and the bar to the exact committed value after the lerp.
		HpCurrent = targetHp;
		textPricessHP.text = princessHP.ToString();
		imagePricessHP.fillAmount = (float)princessHP / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
	}
}
