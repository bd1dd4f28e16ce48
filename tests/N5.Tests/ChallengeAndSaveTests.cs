using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChallengeAndSaveTests : GameTest
{
    private N5GameMaster GM { get { return N5GameMaster.Static; } }
    private GameSaveData Save { get { return N5Application.Static.saveData; } }

    // Runs frames until the game master is in that state (at most the given seconds).
    private void RunUntil(N5GameMaster.GameState state, float seconds)
    {
        for (float t = 0f; t < seconds && GM.GetState() != state; t += 5f)
            Run("wait 5");
        Assert.Equal(state, GM.GetState());
    }

    // A saved game of that princess level, booted again to the title.
    private void BootAtLevel(int level)
    {
        Boot("S1_Load", 12f);
        N5Inven.Static.princessLevel = level;
        N5Application.Static.Save();
        Run("quit");
        Boot("S1_Load", 12f);
    }

    private static int TryNumber()
    {
        return EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", -1);
    }

    [Fact]
    public void EscapePausesThePlayClosesTheTopPopupFirstAndExitGoesToIdle()
    {
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 15");
        Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());

        Run("key Escape");
        Assert.True(GM.pauseRoot.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Run("key Escape");
        Assert.False(GM.pauseRoot.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // A store opened during play is the top popup: Escape closes it, the next one pauses.
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD", "key Escape");
        Assert.False(GM.storeGoldRoot.activeSelf);
        Assert.False(GM.pauseRoot.activeSelf);
        Run("key Escape");
        Assert.True(GM.pauseRoot.activeSelf);
        Run("click N5UIPopupPause.ON_CLICK_CONTINUE", "wait 1");
        Assert.False(GM.pauseRoot.activeSelf);
        Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());

        // The pause button saves the wave; exit plays the interstitial, then goes to the title.
        N5Inven.Static.waveRecent = 9;
        Run("click N5GameMaster.ON_CLICK_PAUSE");
        Assert.Equal("1", Saved("_WAVE_RECENT"));
        Run("click N5UIPopupPause.ON_CLICK_EXIT", "wait 5");
        Assert.False(GM.pauseRoot.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());
        Assert.True(GM.startRoot.activeSelf);

        // At the title Escape closes the challenge panel before anything else.
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "key Escape");
        Assert.False(GM.rootChallenge.activeSelf);
        Assert.False(Host.Quitting);
        // With nothing open, Escape at the title exits the game through the phone.
        Run("key Escape", "wait 0.1");
        Assert.True(Host.Quitting);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChallengeTierUsesTheFreeTryThenAsksGemsAndKeepsItsRecord()
    {
        BootAtLevel(20);
        N5Config.Static.quickModeFreeChallengeResetPeriodSecond = 86400;
        Assert.True(GM.buttonQuickChallenge1.interactable);
        Assert.False(GM.buttonQuickChallenge2.interactable);

        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 0", "wait 12");
        Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
        Assert.False(GM.rootChallenge.activeSelf);
        Assert.True(GM.rootWaveQuick.activeSelf);
        Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());
        Assert.Equal(1, TryNumber());
        // The quick table: Data/stage's stages from 181 on that are a multiple of 3 (183 to 219)
        // or hold a boss (200) are its one wave of 14 stages.
        Assert.Equal(14, N5Data.Static.GetWaveLength(1));

        // Nobody shoots: a row comes in each turn, one stage further, until the princess falls.
        RunUntil(N5GameMaster.GameState.IDLE, 900f);
        Assert.Empty(Host.Exceptions);
        int record = N5Inven.Static.challengeRecent1;
        Assert.InRange(record, 4, 14);
        Assert.True(GM.resultRoot.activeSelf);
        Assert.Equal(record.ToString(), GM.textResultStageNo.text);
        Assert.Equal(record.ToString(), Saved("_CHALLENGE_1"));

        // The free try is spent: the next one costs 2 gems and counts down to the reset.
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 0", "wait 1");
        Assert.True(GM.rootChallengeCost.activeSelf);
        Assert.Equal("X 2", GM.textChallengeCostGem.text);
        TimeSpan before = TimeSpan.Parse(GM.textChallengeCostTime.text);
        Run("wait 3");
        Assert.InRange((before - TimeSpan.Parse(GM.textChallengeCostTime.text)).TotalSeconds, 2, 4);

        // Without the gems the gem store opens (the thunder guide that came with the boss of stage
        // 200 gave 5); with them the challenge starts and takes them.
        Assert.Equal(5, N5Inven.Static.haveGem);
        N5Inven.Static.haveGem = 1;
        Run("click N5GameMaster.ON_CLICK_CHALLENGE_CONFIRM_YES");
        Assert.True(GM.storeGemRoot.activeSelf);
        Run("click N5GameMaster.ON_CLICK_STORE_GEM_CLOSE");
        N5Inven.Static.haveGem = 5;
        Run("click N5GameMaster.ON_CLICK_CHALLENGE_CONFIRM_YES", "wait 12");
        Assert.Equal(3, N5Inven.Static.haveGem);
        Assert.Equal("3", Saved("_HAVE_GEM"));
        Assert.Equal(2, TryNumber());
        Assert.False(GM.rootChallengeCost.activeSelf);
        Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());

        // The record survives a restart.
        Run("quit");
        Boot("S1_Load", 12f);
        Assert.Equal(record, N5Inven.Static.challengeRecent1);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ShootTipRunsOnTheFirstGameOnlyAndTheGuidesAreCountedOnce()
    {
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 4");
        Assert.True(GM.tipObject.activeSelf);
        Run("wait 4");
        Assert.False(GM.tipObject.activeSelf);
        Assert.Equal(1, Save.doneTip);
        // Wave 1, the player idle before any shot: N5UITipShoot plays its finger and texts.
        for (int i = 0; i < 10 && !GM.tipShoot.activeSelf; i++)
            Run("wait 1");
        Assert.True(GM.tipShoot.activeSelf);
        N5UITipShoot tip = GM.tipShoot.GetComponent<N5UITipShoot>();
        Run("wait 2.2");
        Assert.True(tip.imageDragText.gameObject.activeSelf);
        Assert.True(GM.tipShoot.transform.localPosition.y > 0f);

        // Knights out longer than the recall tip's time: N5UITipRecall shows the swipe down, and
        // goes once they are home.
        N5Config.Static.recallTipDisplayTime = 0.5f;
        Run("drag 360 500 300 700");
        Assert.False(GM.tipShoot.activeSelf);
        float recallLowest = 1f;
        for (int i = 0; i < 20 && GM.playerScript.GetState() != N5UnitPlayer.PlayerState.IDLE; i++)
        {
            Run("wait 0.25");
            if (GM.tipRecall.activeSelf)
                recallLowest = Math.Min(recallLowest, GM.tipRecall.transform.localPosition.y);
        }
        Assert.True(recallLowest < 0f);
        Assert.False(GM.tipRecall.activeSelf);

        // The knight panel's guide shows on its first opening only (its button opens at level 1
        // once its own guide has been seen).
        Save.guideUseKnightManageDisplay = 1;
        PressWhenReady("buttonKnightManage");
        Run("wait 2");
        Assert.True(GM.rootGuideKnightManage.activeSelf);
        Assert.Equal(1, Save.guideKnightManageRemoveDisplay);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        PressWhenReady("buttonKnightManage");
        Run("wait 2");
        Assert.False(GM.rootGuideKnightManage.activeSelf);
        Assert.Equal(1, Save.guideKnightManageRemoveDisplay);
        Run("click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        Run("click N5GameMaster.ON_CLICK_PAUSE", "click N5UIPopupPause.ON_CLICK_EXIT", "wait 5");

        // Wave 2: the spear guide at line 3 (with the spear's gems), the thunder guide after the
        // boss alert (with the thunder's gems).
        N5Inven.Static.waveRecent = 2;
        Run("click N5GameMaster.ON_CLICK_CONTINUE");
        for (int i = 0; i < 20 && !GM.rootGuideSkillSpear.activeSelf; i++)
            Run("wait 2");
        Assert.True(GM.rootGuideSkillSpear.activeSelf);
        Assert.Equal("3", GM.textLine.text);
        Assert.Equal(1, Save.guideUseSpearDisplay);
        Assert.Equal(N5Config.Static.spellCostGemSpearTrap, N5Inven.Static.haveGem);
        Run("click N5GameMaster.ON_CLICK_Skill2");
        Assert.False(GM.rootGuideSkillSpear.activeSelf);
        for (int i = 0; i < 60 && !GM.rootGuideSkillMetho.activeSelf; i++)
            Run("wait 5");
        Assert.True(GM.rootGuideSkillMetho.activeSelf);
        Assert.Equal(1, Save.guideUseMethoDisplay);
        Assert.Equal(N5Config.Static.spellCostGemMetho, N5Inven.Static.haveGem);
        Run("click N5GameMaster.ON_CLICK_Skill1");
        Assert.False(GM.rootGuideSkillMetho.activeSelf);
        RunUntil(N5GameMaster.GameState.IDLE, 300f);

        // The next run of the start: no shoot tip, no spear guide again.
        Run("quit");
        Boot("S1_Load", 12f);
        Assert.Equal(1, Save.doneTip);
        Assert.Equal(1, Save.guideUseSpearDisplay);
        Assert.Equal(1, Save.guideUseMethoDisplay);
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 4");
        Assert.False(GM.tipObject.activeSelf);
        Run("wait 30");
        Assert.False(GM.rootGuideSkillSpear.activeSelf);
        Assert.Equal(1, Save.guideUseSpearDisplay);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void GoldGemsLevelExpKnightsCannonsAndWaveSurviveARestart()
    {
        Boot("S1_Load", 12f);
        N5Inven.Static.haveGold = 1000;
        N5Inven.Static.haveGem = 20;
        N5Inven.Static.princessLevel = 20;
        N5Inven.Static.waveRecent = 2;
        Run("click N5GameMaster.ON_CLICK_CONTINUE");
        PressWhenReady("buttonKnightManage");
        Run("wait 3", "click N5GameMaster.ON_CLICK_KNIGHT_BUY 10002", "press toggleKnightDisplayCannon", "wait 2",
            "click N5GameMaster.ON_CLICK_CANNON_SELECT 2", "click N5GameMaster.ON_CLICK_CANNON_BUY_CONFIRM", "wait 2",
            "click N5GameMaster.ON_CLICK_KNIGHT_CONFIRM");
        for (int i = 0; i < 8 && (N5Inven.Static.princessExp == 0 || N5Inven.Static.haveGold <= 700); i++)
            Run("drag 360 500 300 700", "wait 12");
        Run("click N5GameMaster.ON_CLICK_PAUSE", "click N5UIPopupPause.ON_CLICK_EXIT", "wait 5");
        Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());

        long gold = N5Inven.Static.haveGold, exp = N5Inven.Static.princessExp;
        int gems = N5Inven.Static.haveGem;
        // 1000 less the knight (200) and the cannon (100), plus what the kills paid.
        Assert.True(gold > 700);
        Assert.True(exp > 0);
        List<int> units = N5Inven.Static.GetUnitList().Select(u => u.tableID).ToList();
        Assert.Contains(10002, units);
        List<int> cannons = N5Inven.Static.GetCannonList().Select(c => c.cannonSlot).ToList();
        Assert.Contains(2, cannons);
        Run("quit");

        Boot("S1_Load", 12f);
        Assert.Equal(gold, N5Inven.Static.haveGold);
        Assert.Equal(gems, N5Inven.Static.haveGem);
        Assert.Equal(20, N5Inven.Static.princessLevel);
        Assert.Equal(exp, N5Inven.Static.princessExp);
        Assert.Equal(2, N5Inven.Static.waveRecent);
        Assert.Equal(units, N5Inven.Static.GetUnitList().Select(u => u.tableID).ToList());
        Assert.Equal(cannons, N5Inven.Static.GetCannonList().Select(c => c.cannonSlot).ToList());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ChallengeTriesResetWithTimeAndTheirGemPriceGrowsToTheLimit()
    {
        BootAtLevel(75);
        // Five tries spent yesterday: the new period gives a free try again.
        EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 5);
        EncryptedPlayerPrefs.SetString("_CHALLENGE_RECENT_PLAY_TIME", DateTime.Now.AddDays(-1).ToString());
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 4", "wait 1");
        Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
        Assert.Equal(N5Config.Static.quickModeMaxKnight5, GM.quickModeMaxKnight);
        Assert.Equal(1, TryNumber());
        Run("wait 12", "click N5GameMaster.ON_CLICK_PAUSE", "click N5UIPopupPause.ON_CLICK_EXIT", "wait 5");
        Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());

        // Within the period each paid try costs 2 gems more, up to 10.
        N5Config.Static.quickModeFreeChallengeResetPeriodSecond = 86400;
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE");
        EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 9);
        Run("click N5GameMaster.ON_CLICK_CONTINUE_QUICK 4");
        Assert.Equal("X 10", GM.textChallengeCostGem.text);
        Run("click N5GameMaster.ON_CLICK_CHALLENGE_CONFIRM_CANCEL");
        Assert.False(GM.rootChallengeCost.activeSelf);

        // With the 60 s period the countdown ends within a minute: the tries reset and the cost
        // popup closes; the next try is free. (The last try's time is a minute ahead, so the
        // wall clock's turn of the minute cannot reset the tries before the click.)
        N5Config.Static.quickModeFreeChallengeResetPeriodSecond = 60;
        EncryptedPlayerPrefs.SetString("_CHALLENGE_RECENT_PLAY_TIME", DateTime.Now.AddMinutes(1).ToString());
        Run("click N5GameMaster.ON_CLICK_CONTINUE_QUICK 4");
        Assert.True(GM.rootChallengeCost.activeSelf);
        Run("wait 61");
        Assert.Equal(0, TryNumber());
        Assert.False(GM.rootChallengeCost.activeSelf);
        // The try's time is saved under a phone's date format with AM/PM words and read after the
        // format changes back: the next tier click reads it.
        CultureInfo korean = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        korean.DateTimeFormat.AMDesignator = "오전";
        korean.DateTimeFormat.PMDesignator = "오후";
        korean.DateTimeFormat.LongTimePattern = "tt h:mm:ss";
        CultureInfo.CurrentCulture = korean;
        Run("click N5GameMaster.ON_CLICK_CONTINUE_QUICK 4", "wait 1");
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Assert.Equal(1, TryNumber());
        Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
        Run("wait 12", "click N5GameMaster.ON_CLICK_PAUSE", "click N5UIPopupPause.ON_CLICK_EXIT", "wait 5",
            "click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 4");
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SaveOfAnOlderVersionIsReadFromPlainPrefsAndAShortCounterString()
    {
        PlayerPrefs.SetString("_GOLD_RECENT", "555");
        PlayerPrefs.SetString("_PRINCESS_LEVEL", "4");
        GameSaveData.SetString(GameSaveData.saveFileName, "7@#3@#1@#0@#1");
        PlayerPrefs.Save();
        Boot("S1_Load", 12f);
        Assert.Equal(555L, N5Inven.Static.haveGold);
        Assert.Equal(4, N5Inven.Static.princessLevel);
        Assert.Equal(N5Inven.Static.gemDefault, N5Inven.Static.haveGem);
        Assert.Equal(7, Save.maxWave);
        Assert.Equal(1, Save.doneTip);
        Assert.Equal(0, Save.guideUseSpearDisplay);
        Assert.Equal(new List<int> { N5Config.Static.defaultKnightId }, N5Inven.Static.GetUnitList().Select(u => u.tableID).ToList());
        Assert.Equal("7", GM.textBest.text);

        // The first save writes the whole counter string under the encrypted key.
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 4");
        Assert.False(GM.tipObject.activeSelf);
        Assert.Equal(20, Saved(GameSaveData.saveFileName).Split(new[] { "@#" }, StringSplitOptions.None).Length);
        Assert.Equal("555", Saved("_GOLD_RECENT"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ATierThatTheLevelLocksDoesNotStart()
    {
        BootAtLevel(20);
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 1", "wait 1");
        Assert.Equal(GameMode.NORMAL, N5GameMaster.gameMode);
        Assert.Equal(-1, TryNumber());
        Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());
    }

    [Fact]
    public void StartAfterAChallengePlaysTheNormalWavesWithTheirDisplay()
    {
        BootAtLevel(20);
        Run("click N5GameMaster.ON_CLICK_CONTINUE_CHALLENGE", "click N5GameMaster.ON_CLICK_CONTINUE_QUICK 0", "wait 12",
            "click N5GameMaster.ON_CLICK_PAUSE", "click N5UIPopupPause.ON_CLICK_EXIT", "wait 5");
        Assert.Equal(N5GameMaster.GameState.IDLE, GM.GetState());
        Assert.True(GM.rootWaveQuick.activeSelf);

        Run("click N5GameMaster.ON_CLICK_START", "wait 12");
        Assert.Equal(N5GameMaster.GameState.ON_GAME, GM.GetState());
        Assert.Equal(GameMode.NORMAL, N5GameMaster.gameMode);
        Assert.True(GM.rootWaveNormal.activeSelf);
        Assert.False(GM.rootWaveQuick.activeSelf);
        Assert.Equal("1", GM.textWave.text);
        Assert.Empty(Host.Exceptions);
    }
}
