/*
 * Runs the knight management panel, the start of normal, challenge and restart games, and the gold
 * and gem stores inside the N5GameMaster partial class. SellInKnightManager edits pending active
 * and reserve counts held in dicKnightHaveID and dicKnightHaveIDReserve, and
 * ApplyKnightManageOperation copies those counts back into the N5Inven lists when
 * ON_CLICK_KNIGHT_CONFIRM closes the panel. The challenge flow keeps a try count and a last play
 * time in EncryptedPlayerPrefs; once the free tries are used, each start costs gems until the next
 * reset boundary. Opening a store pauses the game through Time.timeScale and saves the previous
 * nonzero scale in timeScaleOldKnightManage; every close path restores it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    /// <summary>
    /// Sells one knight of the given table id while the manage panel is open. If the id still has
    /// an active copy, the active one is sold and the strongest reserve knight moves up into its
    /// place. Otherwise a reserve copy is sold. Gold is added at once and the game is saved at
    /// once.
    /// </summary>
    void SellInKnightManager(int inId)
    {
        // Read before the early return so the limit check at the end compares against the same
        // princess level that the panel shows.
        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

        // A negative id returns before the tutorial guide and the limit colours are updated.
        if (inId < 0)
        {
            Debug.LogError("ON_CLICK_KNIGHT_DELETE - Cannot Sell...");
            return;
        }

        if (dicKnightHaveID.ContainsKey(inId))
        {
            // Picks where the sale comes from: active copies first, and the reserve only when the
            // active count is zero or less. For example, counts of active 0 and reserve 2 sell
            // from the reserve.
            var dicResult = dicKnightHaveID[inId] <= 0 ? dicKnightHaveIDReserve : dicKnightHaveID;

            int remainNumber = dicResult[inId];
            // A count of zero in the chosen dictionary sells nothing, but the guide and colour
            // refresh below still run.
            if (remainNumber > 0)
            {
                dicResult[inId] = remainNumber - 1;

                bool needEnableAll = true;
                // Read after the decrement above but before any reserve knight is promoted. It
                // decides needEnableAll further down.
                int oldTotalInKnightManager = GetTotalInKnightManager();
                if (dicResult == dicKnightHaveID)
                {
                    // Orders ids so that ids without the "sp" type come before ids with it, and
                    // within each group by ascending power. For example, A(no sp, 10), B(no sp,
                    // 30) and C(sp, 5) sort to A, B, C. List.Sort is unstable, so ids of equal
                    // power may swap.
                    listKnightHaveID.Sort((int leftId, int rightId) =>
                    {
                        bool leftSpecial = N5Data.Static.IsTypeFromKnightTable("sp", leftId);
                        bool rightSpecial = N5Data.Static.IsTypeFromKnightTable("sp", rightId);

                        if (leftSpecial != rightSpecial)
                        {
                            if (rightSpecial)
                            {
                                return -1;
                            }
                            else
                            {
                                return 1;
                            }
                        }

                        if (N5Data.Static.GetPowerFromKnightTable(leftId) == N5Data.Static.GetPowerFromKnightTable(rightId))
                        {
                            return 0;
                        }

                        if (N5Data.Static.GetPowerFromKnightTable(leftId) < N5Data.Static.GetPowerFromKnightTable(rightId))
                        {
                            return -1;
                        }
                        else
                        {
                            return 1;
                        }
                    });


                    // Walks from the end of the sorted list, so the first id tried is the
                    // strongest "sp" id, then the strongest of the rest. In the example above, C
                    // is tried first, then B, then A. Exactly one reserve copy is promoted, and
                    // its power is added to the displayed total.
                    for (int i = listKnightHaveID.Count - 1; i >= 0; i--)
                    {
                        int curId = listKnightHaveID[i];

                        if (dicKnightHaveIDReserve[curId] > 0)
                        {
                            dicKnightHaveIDReserve[curId]--;
                            dicKnightHaveID[curId]++;

                            knightPowerOnManage += N5Data.Static.GetPowerFromKnightTable(curId);
                            break;
                        }
                    }

                    // Removes exactly one matching unit from the active inventory list and saves.
                    // The break right after Remove stops the loop before it would enumerate the
                    // changed list.
                    List<N5Inven.Unit> inUnitList = N5Inven.Static.GetUnitList();
                    foreach (N5Inven.Unit data in inUnitList)
                    {
                        if (data.tableID == inId)
                        {
                            inUnitList.Remove(data);
                            N5Application.Static.Save();
                            N5Application.Static.SaveGameRecent();
                            break;
                        }
                    }
                }
                else
                {
                    // For a reserve sale, one matching unit is removed from the reserve inventory
                    // list instead. No promotion happens and the power total stays the same.
                    List<N5Inven.Unit> inUnitListReserve = N5Inven.Static.GetUnitListReserve();
                    foreach (N5Inven.Unit data in inUnitListReserve)
                    {
                        if (data.tableID == inId)
                        {
                            inUnitListReserve.Remove(data);
                            N5Application.Static.Save();
                            N5Application.Static.SaveGameRecent();
                            break;
                        }
                    }
                }

                // Drops the id from listKnightHaveID once neither dictionary holds a copy.
                // ApplyKnightManageOperation walks this list, so the dropped id is not rebuilt
                // into the inventory.
                if (dicKnightHaveIDReserve[inId] < 1 && dicKnightHaveID[inId] < 1)
                {
                    listKnightHaveID.Remove(inId);
                }

                needEnableAll = oldTotalInKnightManager <= 1;
                // Refreshes the sold row first, then every row whose id appears in either
                // dictionary, because a promotion changes another id's counts.
                dicListItemKnight[inId].SetHave(dicKnightHaveID[inId], dicKnightHaveIDReserve[inId]);

                foreach (int keyCur in dicListItemKnight.Keys)
                {
                    if (dicKnightHaveID.ContainsKey(keyCur) || dicKnightHaveIDReserve.ContainsKey(keyCur))
                    {
                        dicListItemKnight[keyCur].SetHave(dicKnightHaveID[keyCur], dicKnightHaveIDReserve[keyCur]);
                    }
                }

                // The knight count falls on every sale. Power falls only for an active sale, since
                // a reserve knight was not part of the power total.
                knightNumberOnManage--;
                if (dicResult == dicKnightHaveID)
                {
                    knightPowerOnManage -= N5Data.Static.GetPowerFromKnightTable(inId);
                }
                textKnightPower.text = knightPowerOnManage.ToString();
                textKnightNumber.text = knightNumberOnManage.ToString();

                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0);
                PlayEffectTextScaleByNGUITween(Vector3.one, textKnightNumber, 1.35f, 0);
                if (dicListItemKnight[inId].textHave) { PlayEffectTextScaleByNGUITween(Vector3.one, dicListItemKnight[inId].textHave, 1.35f, 0); }

                // The sell price comes from the knight table and is added straight to the
                // inventory gold. Both gold labels and the "+" effect show the new amount.
                int number = N5Data.Static.GetSellPriceGoldFromKnightTable(inId);

                N5Inven.Static.haveGold += number;

                SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textHaveGoldInGame, 1.25f, 0);

                SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
                PlayEffectTextScaleByNGUITween(originalLocalScaleGold, textKnightManageGoldHave, 1.25f, 0);
                AddDigitEffectNormal(textKnightManageGoldHave.transform, number, "+");

                // When the captured total was 1 or less, rows are refreshed again with the extra
                // true flag. This pass only covers ids present in the active dictionary.
                if (needEnableAll)
                {
                    foreach (int keyCur in dicListItemKnight.Keys)
                    {
                        if (dicKnightHaveID.ContainsKey(keyCur))
                        {
                            dicListItemKnight[keyCur].SetHave(dicKnightHaveID[keyCur], dicKnightHaveIDReserve[keyCur], true);
                        }
                    }
                }
            }
        }

        // Tutorial
        if (rootGuideKnightManage.activeSelf)
        {
            rootGuideKnightManage.SetActive(false);
        }

        // Turns both number labels red while the total is above the princess level limit. The
        // delete button stays usable only while over the limit and only in the NORMAL display.
        int totalCur = GetTotalInKnightManager();
        Color numberColor = new Color(1, 248.0f / 255, 210.0f / 255);
        textKnightNumberTotal.color = totalCur <= maxKnight ? numberColor : Color.red;
        textKnightNumber.color = totalCur <= maxKnight ? numberColor : Color.red;
        buttonKnightManageDelete.interactable = totalCur > maxKnight && knightDisplay == KnightDisplay.NORMAL;
    }

    /// <summary>
    /// Commits the pending knight edits and closes the panel before opening the gold store.
    /// </summary>
    public void ON_CLICK_KNIGHT_MANAGE_GOLD()
    {
        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_STORE_GOLD();
    }

    /// <summary>
    /// Commits the pending knight edits and closes the panel before opening the gem store.
    /// </summary>
    public void ON_CLICK_KNIGHT_MANAGE_GEM()
    {
        ON_CLICK_KNIGHT_CONFIRM();
        ON_CLICK_STORE_GEM();
    }

    /// <summary>
    /// Rebuilds both inventory lists from the pending counts, in listKnightHaveID order. For
    /// example, active {7:2} and reserve {7:1} give two AddUnitDirect(7) calls and one
    /// AddUnitReserveDirect(7) call. Ids missing from listKnightHaveID are not added back even if a
    /// dictionary still counts them.
    /// </summary>
    void ApplyKnightManageOperation()
    {
        // 실제 데이터에 적용..
        N5Inven.Static.GetUnitList().Clear();
        foreach (int cur in listKnightHaveID)
        {
            if (dicKnightHaveID.ContainsKey(cur))
            {
                for (int i = 0; i < dicKnightHaveID[cur]; i++)
                {
                    N5Inven.Static.AddUnitDirect(cur);
                }
            }
        }
        N5Inven.Static.GetUnitListReserve().Clear();
        foreach (int cur in listKnightHaveID)
        {
            if (dicKnightHaveIDReserve.ContainsKey(cur))
            {
                for (int i = 0; i < dicKnightHaveIDReserve[cur]; i++)
                {
                    N5Inven.Static.AddUnitReserveDirect(cur);
                }
            }
        }
    }

    /// <summary>
    /// Fills the power and count labels for the current display mode. In knight mode it also resets
    /// knightNumberOnManage and knightPowerOnManage, which SellInKnightManager then adjusts one
    /// sale at a time.
    /// </summary>
    void RefreshKnightManagePowerSection()
    {
        imageKnightManageHeroIcon.gameObject.SetActive(knightDisplay != KnightDisplay.CANNON);
        imageKnightManageCannonIcon.gameObject.SetActive(knightDisplay == KnightDisplay.CANNON);

        if (knightDisplay == KnightDisplay.CANNON)
        {
            // Sums damage over every ball on every cannon. Each ball's level is used as an index
            // into arrayCannonBallDamageFromLevel, so a level outside that array would throw.
            int damageSum = 0;
            int haveNumber = 0;
            List<N5Inven.Cannon> cannonList = N5Inven.Static.GetCannonList();
            foreach (N5Inven.Cannon cur in cannonList)
            {
                List<N5Inven.CannonBall> cannonballList = cur.GetBallList();
                foreach (N5Inven.CannonBall ballCur in cannonballList)
                {
                    int damage = N5Config.Static.arrayCannonBallDamageFromLevel[ballCur.level];
                    damageSum += damage;
                }
                haveNumber += cannonballList.Count;
            }

            // The capacity is the cannon count times the per-cannon maximum, and the shown count
            // is clamped to it. For example, 2 cannons with a maximum of 3 give 6, and 7 balls
            // display as 6. Cannon mode never turns the labels red.
            int maxCannonBalls = cannonList.Count * N5Config.Static.cannonCannonballHaveMax;
            textKnightPower.text = damageSum.ToString();
            textKnightNumberTotal.text = maxCannonBalls.ToString();
            textKnightNumber.text = haveNumber <= maxCannonBalls ? haveNumber.ToString() : maxCannonBalls.ToString();
            Color numberColor = new Color(1, 248.0f / 255, 210.0f / 255);
            textKnightNumberTotal.color = numberColor;
            textKnightNumber.color = numberColor;
        }
        else
        {
            List<N5Inven.Unit> unitList = N5Inven.Static.GetUnitList();
            // Knight mode takes counts and power from the inventory, not from the pending
            // dictionaries, so it matches the saved state.
            int haveKnight = N5Inven.Static.GetHaveKnight();
            int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);

            knightNumberOnManage = haveKnight;
            knightPowerOnManage = N5Inven.Static.GetAttackPower();
            textKnightPower.text = knightPowerOnManage.ToString();
            textKnightNumberTotal.text = maxKnight.ToString();
            textKnightNumber.text = haveKnight.ToString();
            Color numberColor = new Color(1, 248.0f / 255, 210.0f / 255);
            textKnightNumberTotal.color = haveKnight <= maxKnight ? numberColor : Color.red;
            textKnightNumber.color = haveKnight <= maxKnight ? numberColor : Color.red;
        }
    }

    /// <summary>
    /// Closes the manage panel and commits the edits. The order matters: apply the counts to the
    /// inventory, stop the panel coroutines, destroy the row objects, refresh the UI, restore the
    /// time scale, then save.
    /// </summary>
    public void ON_CLICK_KNIGHT_CONFIRM()
    {
        knightObject.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_CONFIRM);

        ApplyKnightManageOperation();

        StopCoroutine("CoroutineDelayKnightsPanel");
        StopCoroutine("CoroutineSetRecentGCKnightSlot");

        // UIList 제거...
        foreach (var data in dicListItemKnight.Values)
        {
            Destroy(data.gameObject);
        }

        foreach (var data in listListItemCannonball)
        {
            Destroy(data.gameObject);
        }

        EVENT_REFRESH_UI();

        // A stored scale below 1, including 0, is restored as 1, so the game never stays paused
        // after the panel closes.
        Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

        // 저장
        N5Application.Static.Save();

        // 저장
        N5Application.Static.SaveGameRecent();


        // Hides the tip only once the active knight count is within the limit. The guide below is
        // hidden in every case.
        int haveKnightShowMax = N5Inven.Static.GetHaveKnightActive();
        int maxKnight = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
        if (haveKnightShowMax <= maxKnight)
        {
            if (tipKnightManage.activeSelf)
            {
                tipKnightManage.SetActive(false);    // 팁 끄기..
            }
        }

        if (rootGuideKnightManage.activeSelf)
        {
            rootGuideKnightManage.SetActive(false);    // 팁 끄기..
        }

        // Cannons are placed again after the inventory has been rebuilt.
        playerScript.PlaceCannon();

        // Unloads assets that the destroyed rows no longer use, then forces a garbage collection.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Closes the panel without calling ApplyKnightManageOperation, so active and reserve moves
    /// made in the panel are dropped. Sales already removed units, added gold and saved inside
    /// SellInKnightManager, so those stay.
    /// </summary>
    public void ON_CLICK_KNIGHT_CANCEL()
    {
        StopCoroutine("CoroutineDelayKnightsPanel");
        StopCoroutine("CoroutineSetRecentGCKnightSlot");

        knightObject.SetActive(false);
        // The handler removed here is the confirm method, the same one that
        // ON_CLICK_KNIGHT_CONFIRM unregisters.
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_CONFIRM);

        // UIList 제거...
        foreach (var data in listListItemCannonball)
        {
            Destroy(data.gameObject);
        }

        foreach (var data in dicListItemKnight.Values)
        {
            Destroy(data.gameObject);
        }

        Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    public void ON_CLICK_KNIGHT_PERMISSION_CLOSE()
    {
        knightSharePermission.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
    }

    // 일반 게임 시작
    public void ON_CLICK_CONTINUE()
    {
        // Shows the normal wave UI and hides the quick one before the start event is broadcast.
        gameMode = GameMode.NORMAL;

        rootWaveNormal.SetActive(true);
        rootWaveQuick.SetActive(false);

        N5SceneManager.Static.isRestart = false;
        // A configured start wave of 1 or less means resume from the player's most recent wave.
        // Any higher value overrides it.
        N5SceneManager.Static.startWave = N5Config.Static.startWave <= 1 ? N5Inven.Static.waveRecent : N5Config.Static.startWave;

        // A BONUS wave is skipped by starting one wave later. For example, if wave 10 is BONUS the
        // game starts at wave 11. Only one step is taken, so the wave after it is not checked.
        if (N5Data.Static.GetWaveType(N5SceneManager.Static.startWave) == N5CSVParserStage.Wave_Type.BONUS)
        {
            N5SceneManager.Static.startWave += 1;
        }

        LsEventListener.Broadcast("EVENT_START_GAME");
    }

    // 도전 모드 시작 - Tab 택 누름
    public void ON_CLICK_CONTINUE_CHALLENGE()
    {
        // Opens the challenge slot picker and registers its close handler.
        rootChallenge.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
    }
    public void ON_CLICK_CONTINUE_CHALLENGE_CLOSE()
    {
        // Closing the picker also stops the reset countdown, which may be running for the cost
        // prompt.
        rootChallenge.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
        StopCoroutine("CoroutineChallengeTimeCheck");
    }

    // 도전 모드 시작
    public void ON_CLICK_CONTINUE_QUICK(int slot)
    {
        // Slots 0 to 4 choose their own knight limit and start stage. Any other slot keeps the
        // values from the previous choice.
        if (slot == 0)
        {
            quickModeMaxKnight = N5Config.Static.quickModeMaxKnight1;
            quickModeStartStage = N5Config.Static.quickModeStartStage1;
        }
        if (slot == 1)
        {
            quickModeMaxKnight = N5Config.Static.quickModeMaxKnight2;
            quickModeStartStage = N5Config.Static.quickModeStartStage2;
        }
        if (slot == 2)
        {
            quickModeMaxKnight = N5Config.Static.quickModeMaxKnight3;
            quickModeStartStage = N5Config.Static.quickModeStartStage3;
        }
        if (slot == 3)
        {
            quickModeMaxKnight = N5Config.Static.quickModeMaxKnight4;
            quickModeStartStage = N5Config.Static.quickModeStartStage4;
        }
        if (slot == 4)
        {
            quickModeMaxKnight = N5Config.Static.quickModeMaxKnight5;
            quickModeStartStage = N5Config.Static.quickModeStartStage5;
        }

        // Clears the try count when the last challenge started before the most recent reset
        // boundary, or when no play time is stored.
        string recentPlayTime = EncryptedPlayerPrefs.GetString("_CHALLENGE_RECENT_PLAY_TIME", null);
        if (!string.IsNullOrEmpty(recentPlayTime))
        {
            // The stored time was written with the invariant culture in StartChallenge, so it is
            // parsed back with the same culture.
            System.DateTime recentDateTime = System.DateTime.Parse(recentPlayTime, System.Globalization.CultureInfo.InvariantCulture);

            // Boundaries are counted from local midnight every reset period. For example, with a
            // 6-hour period at 14:30, the time since midnight is 14.5 h, 14.5 h mod 6 h is 2.5 h,
            // and the boundary is 12:00. A last play at 11:00 falls before 12:00, so the count
            // resets.
            System.TimeSpan timeSpan = System.DateTime.Now - (new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day));
            long totalTime = timeSpan.Ticks;
            long resetIntervalHour = N5Config.Static.quickModeFreeChallengeResetPeriodSecond * System.TimeSpan.TicksPerSecond;

            long day00time = totalTime % resetIntervalHour;
            System.DateTime resetDataTime = System.DateTime.Now - System.TimeSpan.FromTicks(day00time);

            if (recentDateTime < resetDataTime)
            {
                // 리셋되어야한...
                EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
            }
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
        }


        int tryNumber = EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", 0);

        // After the free tries the price rises linearly and is capped. For example, 3 free tries,
        // tryNumber 4, ratio 5 and limit 20 give (1 + 4 − 3) × 5 = 10 gems.
        if (tryNumber >= N5Config.Static.quickModeFreeChallengeTry)
        {
            recentChallengeRequireGem = (1 + tryNumber - N5Config.Static.quickModeFreeChallengeTry) * N5Config.Static.quickModeFreeChallengeTryIncreasGemRatio;
            if (recentChallengeRequireGem > N5Config.Static.quickModeFreeChallengeTryIncreasGemLimit)
            {
                recentChallengeRequireGem = N5Config.Static.quickModeFreeChallengeTryIncreasGemLimit;
            }

            // Shows the cost prompt with a countdown to the next reset. Its close handler is
            // registered, and the method returns without starting the game. The game starts from
            // ON_CLICK_CHALLENGE_CONFIRM_YES.
            rootChallengeCost.SetActive(true);
            textChallengeCostGem.text = "X " + recentChallengeRequireGem;
            StopCoroutine("CoroutineChallengeTimeCheck");
            StartCoroutine("CoroutineChallengeTimeCheck", N5Config.Static.quickModeFreeChallengeResetPeriodSecond);
            N5SceneManager.Static.RegisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
            return;
        }
        else
        {
            // A free try starts the game at once and closes the picker.
            StartChallenge();
            rootChallenge.SetActive(false);
            N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
        }
    }

    /// <summary>
    /// Counts down to the next reset boundary using the same midnight-based arithmetic as
    /// ON_CLICK_CONTINUE_QUICK. When it reaches zero it clears the try count and closes the cost
    /// prompt.
    /// </summary>
    IEnumerator CoroutineChallengeTimeCheck(int resetPeriodSecond)
    {
        System.TimeSpan timeSpan = System.DateTime.Now - (new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day));
        long totalTime = timeSpan.Ticks;
        long resetIntervalHour = resetPeriodSecond * System.TimeSpan.TicksPerSecond;

        long day00time = totalTime % resetIntervalHour;

        timeSpan = System.TimeSpan.FromTicks(day00time);

        // The remaining time is the full period minus the time already passed since the last
        // boundary. For example, with a 6-hour period and 2.5 h passed, 3.5 h remain.
        System.TimeSpan resetRemainTimeSpan = System.TimeSpan.FromTicks(resetPeriodSecond * System.TimeSpan.TicksPerSecond) - timeSpan;
        float timeRemaindSecond = (float)resetRemainTimeSpan.TotalSeconds;

        while (timeRemaindSecond > 0)
        {
            // The cast to long drops fractional seconds before formatting. Only the Hours
            // component is shown, so a remainder of a day or more loses its days.
            System.TimeSpan remainTimeSpan = System.TimeSpan.FromTicks((long)timeRemaindSecond * System.TimeSpan.TicksPerSecond);
            textChallengeCostTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainTimeSpan.Hours, remainTimeSpan.Minutes, remainTimeSpan.Seconds);

            // Counts down with unscaled time, so the countdown keeps running while the stores hold
            // Time.timeScale at 0.
            timeRemaindSecond -= Time.unscaledDeltaTime;
            yield return null;
        }

        EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
        ON_CLICK_CHALLENGE_CONFIRM_CANCEL();
    }

    /// <summary>
    /// Starts challenge mode from the configured start wave with no BONUS skip. It then increments
    /// the try count and records the start time that the reset check reads.
    /// </summary>
    void StartChallenge()
    {
        gameMode = GameMode.CHALLENGE;

        rootWaveNormal.SetActive(false);
        rootWaveQuick.SetActive(true);

        N5SceneManager.Static.isRestart = false;
        N5SceneManager.Static.startWave = N5Config.Static.startWave;

        N5Data.Static.GetWaveType(N5SceneManager.Static.startWave);

        LsEventListener.Broadcast("EVENT_START_GAME");

        // 도전 게임 시작..
        int tryNumber = EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", 0);

        EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", tryNumber + 1);
        // Written with the invariant culture so that DateTime.Parse in ON_CLICK_CONTINUE_QUICK can
        // read it back on any device locale.
        EncryptedPlayerPrefs.SetString("_CHALLENGE_RECENT_PLAY_TIME", System.DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }

    public void ON_CLICK_CHALLENGE_CONFIRM_YES()
    {
        // Without enough gems the gem store opens and the cost prompt stays up.
        if (N5Inven.Static.haveGem < recentChallengeRequireGem)
        {
            ON_CLICK_STORE_GEM();
            return;
        }

        rootChallenge.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);

        rootChallengeCost.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
        StopCoroutine("CoroutineChallengeTimeCheck");

        // 금액소모...
        N5Inven.Static.haveGem -= recentChallengeRequireGem;
        EVENT_REFRESH_UI();
        N5Application.Static.Save();

        StartChallenge();
    }

    public void ON_CLICK_CHALLENGE_CONFIRM_CANCEL()
    {
        // Refreshes the quick mode UI, then closes the prompt and stops its countdown. The try
        // count is left as it is.
        RefreshUIQuickMode();

        rootChallengeCost.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
        StopCoroutine("CoroutineChallengeTimeCheck");
    }

    // 재시작
    public void ON_CLICK_RESTART()
    {
        canvasRestart.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_RESTART_CANCEL);
    }

    /// <summary>
    /// Flags the start as a restart and uses the configured start wave, not the most recent one.
    /// </summary>
    public void ON_CLICK_RESTART_OK()
    {
        N5SceneManager.Static.isRestart = true;
        N5SceneManager.Static.startWave = N5Config.Static.startWave;

        LsEventListener.Broadcast("EVENT_START_GAME");

        canvasRestart.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_RESTART_CANCEL);
    }

    public void ON_CLICK_RESTART_CANCEL()
    {
        canvasRestart.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_RESTART_CANCEL);
    }

    // 판매(Gold)
    public void ON_CLICK_STORE_GOLD()
    {
        // ON...
        storeGoldRoot.SetActive(true);
        // Only one store is open at a time. Opening gold closes gem and unregisters its close
        // handler.
        N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        // OFF...
        storeGemRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);

        // The ad button is first set from ad availability, then the coroutine below keeps it
        // current every frame.
        buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();
        imageStoreGoldWatchAd.color = !LsAdHelper.Static.IsThereAds() ? Color.gray : Color.white;

        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
        // Fills the free amount and the gold given and gems used for store slots 0 to 3.
        SetDigitWithScaling(N5Config.Static.storeGOLDNumberProductFree, textStoreGoldNumberFree);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(0), textStoreGoldChangeGold0);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(1), textStoreGoldChangeGold1);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(2), textStoreGoldChangeGold2);
        SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(3), textStoreGoldChangeGold3);
        
        textStoreGoldUseGem0.text = LsIApManager.Static.GetUseGemFromGoldStore(0).ToString();
        textStoreGoldUseGem1.text = LsIApManager.Static.GetUseGemFromGoldStore(1).ToString();
        textStoreGoldUseGem2.text = LsIApManager.Static.GetUseGemFromGoldStore(2).ToString();
        textStoreGoldUseGem3.text = LsIApManager.Static.GetUseGemFromGoldStore(3).ToString();

        // The scale is saved only when it is above zero. When one store opens from the other, the
        // scale is already 0 and the earlier saved value is kept.
        if (Time.timeScale > 0)
        {
            timeScaleOldKnightManage = Time.timeScale;
        }
        Time.timeScale = 0;

        // Stops any running copy before starting, so only one updater runs.
        StopCoroutine("CoroutineAdDisplayTimeCheckGold");
        StartCoroutine("CoroutineAdDisplayTimeCheckGold");
    }


    /// <summary>
    /// Updates the gold store ad button every frame until the store closes. A null remaining-time
    /// string means an ad can be watched now; a non-null string is shown as the wait time.
    /// </summary>
    IEnumerator CoroutineAdDisplayTimeCheckGold()
    {
        buttonStoreGoldWatchAd.interactable = false;
        imageStoreGoldWatchAd.color = !buttonStoreGoldWatchAd.interactable ? Color.gray : Color.white;
        // Loads the stored ad display time before the loop reads the remaining wait from it.
        N5Application.Static.saveData.LoadAdDisplayTime();
        
        buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();

        while (true)
        {
            string remainTimeInString = N5Application.Static.saveData.GetRemainAdDisplayTime();

            if (!LsAdHelper.Static.IsThereAds())
            {
                textStoreGoldAdRemainTime.text = "NO MORE AD";
                buttonStoreGoldWatchAd.interactable = false;
            }
            else if (remainTimeInString != null)
            {
                textStoreGoldAdRemainTime.text = remainTimeInString;
                buttonStoreGoldWatchAd.interactable = false;
            }
            else
            {
                textStoreGoldAdRemainTime.text = N5Data.Static.GetString(10081);
                buttonStoreGoldWatchAd.interactable = true;
            }

            imageStoreGoldWatchAd.color = !buttonStoreGoldWatchAd.interactable ? Color.gray : Color.white;
            yield return null;
        }
    }

    /// <summary>
    /// Restores the saved time scale, with at least 1. If needGobackStore is set, it reopens knight
    /// management once and clears the flag.
    /// </summary>
    public void ON_CLICK_STORE_GOLD_CLOSE()
    {
        storeGoldRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

        StopCoroutine("CoroutineAdDisplayTimeCheckGold");

        if (needGobackStore)
        {
            needGobackStore = false;
            ON_CLICK_KNIGHT_MANAGE();
        }
    }

    /// <summary>
    /// Buys gold slot 0 when the gems are at least its cost, including an equal amount. Otherwise
    /// it opens the gem store. The other buy slots follow the same rule with their own index.
    /// </summary>
    public void ON_CLICK_STORE_GOLD_BUY0()
    {
        if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(0))
        {
            EVENT_STORE_BUY_GOLD(0);
        }
        else
        {
            ON_CLICK_STORE_GEM();
            return;
        }
    }

    public void ON_CLICK_STORE_GOLD_BUY1()
    {
        if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(1))
        {
            EVENT_STORE_BUY_GOLD(1);
        }
        else
        {
            ON_CLICK_STORE_GEM();
            return;
        }
    }

    public void ON_CLICK_STORE_GOLD_BUY2()
    {
        if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(2))
        {
            EVENT_STORE_BUY_GOLD(2);
        }
        else
        {
            ON_CLICK_STORE_GEM();
            return;
        }
    }

    public void ON_CLICK_STORE_GOLD_BUY3()
    {
        if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(3))
        {
            EVENT_STORE_BUY_GOLD(3);
        }
        else
        {
            ON_CLICK_STORE_GEM();
            return;
        }
    }

    // 판매(Gem)
    public void ON_CLICK_STORE_GEM()
    {
        // 인터넷 체크..
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return;
        }

        // ON...
        storeGemRoot.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_CLOSE);

        // OFF...
        storeGoldRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);

        // Shows current gem and gold, the free ad gem amount, and the gem amount and price for
        // slots 0 to 3.
        SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
        SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
        textStoreGemNumberFree.text = N5Config.Static.storeGemNumberProductFree.ToString();
        textStoreGemNumber0.text = LsIApManager.Static.GetGiveGemFromGemStore(0).ToString();
        textStoreGemNumber1.text = LsIApManager.Static.GetGiveGemFromGemStore(1).ToString();
        textStoreGemNumber2.text = LsIApManager.Static.GetGiveGemFromGemStore(2).ToString();
        textStoreGemNumber3.text = LsIApManager.Static.GetGiveGemFromGemStore(3).ToString();
        textStoreGemPrice0.text = LsIApManager.Static.GetPriceFromGemStore(0).ToString();
        textStoreGemPrice1.text = LsIApManager.Static.GetPriceFromGemStore(1).ToString();
        textStoreGemPrice2.text = LsIApManager.Static.GetPriceFromGemStore(2).ToString();
        textStoreGemPrice3.text = LsIApManager.Static.GetPriceFromGemStore(3).ToString();

        // Uses the same save-only-when-nonzero rule as the gold store, so switching stores keeps
        // the original scale.
        if (Time.timeScale > 0)
        {
            timeScaleOldKnightManage = Time.timeScale;
        }

        Time.timeScale = 0;

        StopCoroutine("CoroutineAdDisplayTimeCheckGem");
        StartCoroutine("CoroutineAdDisplayTimeCheckGem");
    }

    /// <summary>
    /// Works the same way as the gold store updater, but for the gem store's ad button and label.
    /// </summary>
    IEnumerator CoroutineAdDisplayTimeCheckGem()
    {
        buttonStoreGemWatchAd.interactable = false;
        imageStoreGemWatchAd.color = !buttonStoreGemWatchAd.interactable ? Color.gray : Color.white;
        N5Application.Static.saveData.LoadAdDisplayTime();

        buttonStoreGemWatchAd.interactable = LsAdHelper.Static.IsThereAds();

        while (true)
        {
            string remainTimeInString = N5Application.Static.saveData.GetRemainAdDisplayTime();

            if (!LsAdHelper.Static.IsThereAds())
            {
                textStoreGemAdRemainTime.text = "NO MORE AD";
                buttonStoreGemWatchAd.interactable = false;
            }
            else if (remainTimeInString != null)
            {
                textStoreGemAdRemainTime.text = remainTimeInString;
                buttonStoreGemWatchAd.interactable = false;
            }
            else
            {
                textStoreGemAdRemainTime.text = N5Data.Static.GetString(10081);
                buttonStoreGemWatchAd.interactable = true;
            }

            imageStoreGemWatchAd.color = !buttonStoreGemWatchAd.interactable ? Color.gray : Color.white;
            yield return null;
        }
    }

    /// <summary>
    /// Restores the time scale with at least 1, stops the ad updater and, if flagged, reopens
    /// knight management.
    /// </summary>
    public void ON_CLICK_STORE_GEM_CLOSE()
    {
        storeGemRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);

        Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

        StopCoroutine("CoroutineAdDisplayTimeCheckGem");

        if (needGobackStore)
        {
            needGobackStore = false;
            ON_CLICK_KNIGHT_MANAGE();
        }
    }

   
    // 광고시청 완료
    public void CallbackAdsFinishedStoreGEM(bool isComplete)
    {
        // 리워드 성공...
        if (isComplete)
        {
            // Adds the free gem amount, saves, and refreshes the gem and gold labels in both
            // stores, since either may be the one on screen.
            N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
            N5Application.Static.Save();
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
            EVENT_REFRESH_UI();
            StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);

            // Records the ad time so that GetRemainAdDisplayTime can report a wait, and disables
            // the clear-screen ad button.
            N5Application.Static.saveData.SaveADDisplayTime();
            buttonClearWatchAd.interactable = false;


            // Send Analytics....
            const string eventName = "AD_Played";
            // Sends an AD_Played analytics event that names the gem store as the place where the
            // ad was shown.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add("how", (int)AddedPlaceType.STORE_GEM0);
            UnityEngine.Analytics.Analytics.CustomEvent(eventName, dic);
        }
    }
}
