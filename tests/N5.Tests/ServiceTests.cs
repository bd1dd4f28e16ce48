/*
 * Drives a booted game through its store, ad, sign-in, backup, clipboard and share flows, then
 * checks the inventory, saved prefs, UI roots and log output each flow leaves behind. Each test
 * boots S1_Load and issues scripted clicks and waits through Run, or through Said, which also
 * returns what was logged. It then asserts on N5Inven, the game master's UI and the saved values.
 * PayFor hands a paid product straight to the purchase handler, and PlayUntilGameOver shoots until
 * the result screen shows. Every test ends by asserting that the host recorded no exceptions.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;
using Xunit;

/// <summary>Stores, ads, Google Play Games, cloud backup, clipboard and share (jobs 13-16, 18).</summary>
public class ServiceTests : GameTest
{
    /// <summary>
    /// Reads N5GameMaster.Static on every access instead of caching it, so it follows the current
    /// instance after each Boot.
    /// </summary>
    static N5GameMaster Gm { get { return N5GameMaster.Static; } }

    /// <summary>The paying store's part: a product the game initialized, now paid, handed to the game.</summary>
    static PurchaseProcessingResult PayFor(string productId, string transactionId)
    {
        // Takes LsIApManager's non-public static storeController field by reflection, so the paid
        // product comes from the same product set the game initialized.
        IStoreController store = (IStoreController)typeof(LsIApManager)
            .GetField("storeController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Product offered = store.products.WithID(productId);
        // Copies the offered product's definition and metadata into a product that carries the
        // given transaction id and a receipt string. Passing an earlier id again is how a repeated
        // purchase is simulated.
        Product paid = new Product(offered.definition, offered.metadata, true, transactionId, "{\"Store\":\"GooglePlay\"}");
        // Returns the handler's own result, so callers can assert Complete.
        return LsIApManager.Static.ProcessPurchase(new PurchaseEventArgs(paid));
    }

    /// <summary>Fires (at most 150 shots, taking each next wave) until the game is over.</summary>
    void PlayUntilGameOver()
    {
        // Stops after 150 shots or as soon as the result root is active; the assert below fails
        // the test if 150 shots did not end the game.
        for (int shot = 0; shot < 150 && !Gm.resultRoot.activeSelf; shot++)
        {
            // In BREAK the next wave has to be started by its button before shooting goes on.
            if (Gm.GetState() == N5GameMaster.GameState.BREAK)
                Run("click N5GameMaster.ON_CLICK_NEXT_WAVE", "wait 8");
            // % binds tighter than +, so the drag ends at x = 200 + (shot*37 mod 320), sweeping
            // 200..519: shot 0 gives 200, shot 1 gives 237, and shot 9 gives 200 + 333 mod 320 =
            // 213.
            Run("drag 360 500 " + (200 + shot * 37 % 320) + " 700", "wait 4");
        }
        Assert.True(Gm.resultRoot.activeSelf);
    }

    [Fact]
    public void AnUnpaidGemPackFailsAPaidOneAddsAndSavesGemsAndGoldIsSoldForGems()
    {
        Boot("S1_Load", 12f);
        Assert.True(Gm.buttonShopGem.interactable);
        Run("click N5GameMaster.ON_CLICK_STORE_GEM");
        // With no payment made, the buy click fails as declined, and the logged failure names
        // gem_01.
        string said = Said("click N5GameMaster.ON_CLICK_STORE_GEM_BUY0", "wait 1");
        Assert.Contains("OnPurchaseFailed: FAIL. Product: 'gem_01', PurchaseFailureReason: PaymentDeclined", said);
        // The front layer covers the store right after the failure and is gone two seconds later.
        Assert.True(Gm.objectStoreGemFrontLayer.activeSelf);
        Run("wait 2");
        Assert.False(Gm.objectStoreGemFrontLayer.activeSelf);
        Assert.Equal(0, N5Inven.Static.haveGem);

        // Paying gem_01 under transaction GPA.1 adds 20 gems, and the count is written to
        // _HAVE_GEM at once.
        Assert.Equal(PurchaseProcessingResult.Complete, PayFor("gem_01", "GPA.1"));
        Assert.Equal(20, N5Inven.Static.haveGem);
        Assert.Equal("20", Saved("_HAVE_GEM"));

        // Gold pack 0 trades 5 gems for 1000 gold (20 gems become 15), and both new values are
        // saved.
        Run("click N5GameMaster.ON_CLICK_STORE_GEM_CLOSE", "click N5GameMaster.ON_CLICK_STORE_GOLD",
            "click N5GameMaster.ON_CLICK_STORE_GOLD_BUY0");
        Assert.Equal(1000L, N5Inven.Static.haveGold);
        Assert.Equal(15, N5Inven.Static.haveGem);
        Assert.Equal("1000", Saved("_GOLD_RECENT"));
        Assert.Equal("15", Saved("_HAVE_GEM"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void APaidTransactionIsGrantedOnceAndGoldNeedsEnoughGems()
    {
        Boot("S1_Load", 12f);
        // Both calls use transaction GPA.7, so gem_04 is granted once: 800 gems, not 1600.
        PayFor("gem_04", "GPA.7");
        PayFor("gem_04", "GPA.7");
        Assert.Equal(800, N5Inven.Static.haveGem);

        // With only 99 gems, gold pack 3 is refused; nothing is spent and the gem store opens in
        // place of the gold store.
        N5Inven.Static.haveGem = 99;
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD", "click N5GameMaster.ON_CLICK_STORE_GOLD_BUY3");
        Assert.Equal(99, N5Inven.Static.haveGem);
        Assert.Equal(0L, N5Inven.Static.haveGold);
        Assert.True(Gm.storeGemRoot.activeSelf);
        Assert.False(Gm.storeGoldRoot.activeSelf);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void EachRewardedAdGrantsItsRewardOnce()
    {
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD");
        // Before any ad, the gold store's free button is enabled and offers 100 gold.
        Assert.True(Gm.buttonStoreGoldWatchAd.interactable);
        Assert.Equal("100", Gm.textStoreGoldNumberFree.text);
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD_FREE", "wait 1");
        Assert.Equal(100L, N5Inven.Static.haveGold);
        Assert.Equal("100", Saved("_GOLD_RECENT"));
        Assert.False(Gm.buttonStoreGoldWatchAd.interactable);
        // After the ad, the button is locked and the remaining time reads minutes:seconds between
        // 1:00 and 2:59.
        Assert.Matches("^[12]:[0-5][0-9]$", Gm.textStoreGoldAdRemainTime.text);
        // A second click during the cool-down grants nothing, so gold stays at 100.
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD_FREE", "wait 1");
        Assert.Equal(100L, N5Inven.Static.haveGold);

        // The gem store's ad shares the cool-down: it opens once two minutes have passed.
        PlayerPrefs.SetString("_LAST_AD_PLAY_TIME", DateTime.Now.AddMinutes(-2).ToString());
        // The gem store's ad adds 2 gems and leaves gold untouched.
        Run("click N5GameMaster.ON_CLICK_STORE_GOLD_CLOSE", "click N5GameMaster.ON_CLICK_STORE_GEM",
            "click N5GameMaster.ON_CLICK_STORE_GEM_FREE", "wait 1", "click N5GameMaster.ON_CLICK_STORE_GEM_CLOSE");
        Assert.Equal(2, N5Inven.Static.haveGem);
        Assert.Equal(100L, N5Inven.Static.haveGold);

        // Start with an ad: past a best wave of 20 the dialog offers wave 21, after the best whole
        // interval of 20 waves.
        N5Application.Static.saveData.maxWave = 21;
        Run("click N5GameMaster.ON_CLICK_START", "wait 1");
        // The play dialog is looked up by type after the start click opens it.
        N5UIDialogPlay dialog = (N5UIDialogPlay)UnityEngine.Object.FindObjectOfType(typeof(N5UIDialogPlay));
        Assert.True(dialog.buttonPlayWithAd.interactable);
        Assert.EndsWith(":21", dialog.textPlayWithAd.text);
        Run("click N5UIDialogPlay.ON_CLICK_START_WITH_AD", "wait 12");
        Assert.Equal(N5GameMaster.GameState.ON_GAME, Gm.GetState());
        Assert.Equal("21", Gm.textWave.text);

        // The in-game ad's reward is counted by tipSkillDisplay1. CountOf proves that exactly one
        // rewarded video was shown.
        int tips = N5Application.Static.saveData.tipSkillDisplay1;
        string said = Said("click N5GameMaster.ON_CLICK_AD", "wait 1");
        Assert.Equal(tips + 1, N5Application.Static.saveData.tipSkillDisplay1);
        Assert.Equal(1, CountOf(said, "ShowRewardVideo"));

        // The pause screen's interstitial repeats none of them.
        Run("click N5GameMaster.ON_CLICK_PAUSE", "wait 1");
        Assert.Equal(2, N5Inven.Static.haveGem);
        Assert.Equal(100L, N5Inven.Static.haveGold);
        Assert.Equal(tips + 1, N5Application.Static.saveData.tipSkillDisplay1);
        Assert.Empty(Host.Exceptions);
    }

    /// <summary>
    /// Counts non-overlapping occurrences from how much shorter the text becomes once they are
    /// removed. For example, "abab" with part "ab" gives (4 - 0) / 2 = 2.
    /// </summary>
    static int CountOf(string text, string part)
    {
        return (text.Length - text.Replace(part, "").Length) / part.Length;
    }

    [Fact]
    public void InterstitialsLetTheSecondStartThePauseExitAndTheGameOverGoOn()
    {
        // oncePlayed is static and persists in the process, so it is reset to make this test's
        // first start count as the first; the interstitial is expected only on the second start.
        N5UIDialogPlay.oncePlayed = false;
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_START", "wait 12");
        Assert.Equal(N5GameMaster.GameState.ON_GAME, Gm.GetState());

        Run("click N5GameMaster.ON_CLICK_PAUSE", "wait 1");
        Assert.True(Gm.pauseRoot.activeSelf);
        // Exiting from pause closes the pause root and returns the state to IDLE.
        Run("click N5UIPopupPause.ON_CLICK_EXIT", "wait 3");
        Assert.False(Gm.pauseRoot.activeSelf);
        Assert.Equal(N5GameMaster.GameState.IDLE, Gm.GetState());

        // The second start logs ShowInterstitialVideo, yet the game still reaches ON_GAME after
        // the wait.
        string said = Said("click N5GameMaster.ON_CLICK_START", "wait 1");
        Assert.Contains("ShowInterstitialVideo", said);
        Run("wait 12");
        Assert.Equal(N5GameMaster.GameState.ON_GAME, Gm.GetState());

        PlayUntilGameOver();
        Run("wait 1");
        // After game over the state is IDLE; exit then hides the result root and shows the start
        // root.
        Assert.Equal(N5GameMaster.GameState.IDLE, Gm.GetState());
        Run("click N5GameMaster.ON_CLICK_EXIT", "wait 1");
        Assert.False(Gm.resultRoot.activeSelf);
        Assert.True(Gm.startRoot.activeSelf);
        Assert.Equal(N5GameMaster.GameState.IDLE, Gm.GetState());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SignInEnablesTheServiceButtonsAndAFinishedWaveIsReported()
    {
        Boot("S1_Load", 12f);
        // No STATE_LOG_OUT was stored, so Boot ends signed in and the result screen's leaderboard
        // button is usable.
        Assert.True(LsGPGS.Static.isLogined);
        Assert.True(Gm.buttonLeaderboardResult.interactable);
        N5Inven.Static.waveRecent = 3;
        // Continue starts from waveRecent, here wave 3.
        Run("click N5GameMaster.ON_CLICK_CONTINUE", "wait 12");
        // Wave 3 ends as when its last row falls (how soon that happens is the random enemies' part):
        // the best wave, 2 waves done, goes to the leaderboard.
        Gm.SetNextState(N5GameMaster.GameState.BREAK);
        Assert.Contains("ReportScore Success.. - 2", Said("wait 3"));
        Assert.Equal(2, N5Application.Static.saveData.maxWave);
        IAchievement[] achievements = null;
        // The achievements array is read right after this call, so the callback must already have
        // run by then.
        Social.LoadAchievements(list => achievements = list);
        Assert.Contains(achievements, a => a.id == "CggInsP2ykIQAhAC" && !a.completed);

        // Logout clears sign-in on both LsGPGS and Social and stores STATE_LOG_OUT = 1. The
        // signed-out backup test shows that a stored 1 keeps the next Boot signed out.
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CLICK_SETTING_LOGOUT");
        Assert.False(LsGPGS.Static.isLogined);
        Assert.False(Social.localUser.authenticated);
        Assert.False(Gm.buttonLogout.interactable);
        Assert.Equal(1, PlayerPrefs.GetInt("STATE_LOG_OUT", 0));
        // Signed out, the achievements button signs in again.
        Run("click N5GameMaster.ON_CLICK_ACHIEVEMENT", "wait 3");
        Assert.True(LsGPGS.Static.isLogined);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void ARestoreGivesBackTheBackedUpInventoryWithTheWarnings()
    {
        Boot("S1_Load", 12f);
        N5Inven.Static.haveGold = 1234;
        N5Inven.Static.haveGem = 56;
        // All knights in the reserve: the backup's active list is empty.
        N5Inven.Static.GetUnitListReserve().AddRange(N5Inven.Static.GetUnitList());
        N5Inven.Static.GetUnitList().Clear();
        // After a backup the message root shows string 10106 from N5Data.
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CLICK_SETTING_BACKUP", "wait 1");
        Assert.True(Gm.backupMessageRoot.activeSelf);
        Assert.Equal(N5Data.Static.GetString(10106), Gm.textBackupMessage.text);

        // After the backup, gold pack 1 raises gold from 1234 to 11234, so the restore has a
        // change to undo.
        Run("click N5GameMaster.ON_CLICK_SETTING_BACKUP_CLOSE", "click N5GameMaster.ON_CLICK_STORE_GOLD",
            "click N5GameMaster.ON_CLICK_STORE_GOLD_BUY1", "click N5GameMaster.ON_CLICK_STORE_GOLD_CLOSE", "wait 6");
        Assert.Equal(11234L, N5Inven.Static.haveGold);

        // Restore first shows a warning and acts only after OK.
        Run("click N5GameMaster.ON_CLICK_SETTING_RESTORE");
        Assert.True(Gm.backupWarnRoot.activeSelf);
        Run("click N5GameMaster.ON_CLICK_SETTING_BACKUP_WARN_OK", "wait 1");
        Assert.False(Gm.backupWarnRoot.activeSelf);
        Assert.Equal(N5Data.Static.GetString(10107), Gm.textBackupMessage.text);
        Assert.Equal(1234L, N5Inven.Static.haveGold);
        Assert.Equal(56, N5Inven.Static.haveGem);
        // The reserve ends with exactly one unit, carrying the configured default knight id.
        Assert.Equal(N5Config.Static.defaultKnightId, Assert.Single(N5Inven.Static.GetUnitListReserve()).tableID);
        Assert.Equal("1234", Saved("_GOLD_RECENT"));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SignedOutTheBackupAsksForSignInAndARestoreOfNothingFails()
    {
        // Setting STATE_LOG_OUT before Boot keeps the game signed out.
        PlayerPrefs.SetInt("STATE_LOG_OUT", 1);
        Boot("S1_Load", 12f);
        Assert.False(LsGPGS.Static.isLogined);
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CLICK_SETTING_BACKUP");
        // Backing up while signed out shows string 10120 and starts a sign-in, which has finished
        // three seconds later.
        Assert.Equal(N5Data.Static.GetString(10120), Gm.textBackupMessage.text);
        Run("wait 3");
        Assert.True(LsGPGS.Static.isLogined);

        N5Inven.Static.haveGold = 77;
        // With nothing backed up, the restore reports string 10108 and leaves gold at 77.
        Run("click N5GameMaster.ON_CLICK_SETTING_BACKUP_CLOSE", "wait 5", "click N5GameMaster.ON_CLICK_SETTING_RESTORE",
            "click N5GameMaster.ON_CLICK_SETTING_BACKUP_WARN_OK", "wait 1");
        Assert.Equal(N5Data.Static.GetString(10108), Gm.textBackupMessage.text);
        Assert.Equal(77L, N5Inven.Static.haveGold);
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void CopyingTheIdAndSharingReachTheClipboardAndThePhone()
    {
        Boot("S1_Load", 12f);
        Run("click N5GameMaster.ON_CLICK_SETTING", "click N5GameMaster.ON_CLICK_SETTING_NICK_COPY");
        // The copy puts Social.localUser.id on the clipboard, and it matches the nick text.
        Assert.Equal(Social.localUser.id, UniClipboard.GetText());
        Assert.Equal(Social.localUser.id, Gm.textSettingNick.text);

        // The two share clicks start two activities: the link share carries EXTRA_TEXT and the
        // image share carries EXTRA_STREAM, whose png is written under dataPath/sdcard.
        string said = Said("click N5GameMaster.ON_CLICK_SHARE_GAME_START", "click N5GameMaster.ON_CLICK_SHARE", "wait 1");
        Assert.Contains("putExtra(\"EXTRA_TEXT\", \"https://www.facebook.com/PelvovelMBH\")", said);
        Assert.Equal(2, CountOf(said, "UnityPlayerActivity.startActivity("));
        Assert.Contains("putExtra(\"EXTRA_STREAM\"", said);
        Assert.True(File.Exists(Path.Combine(dataPath, "sdcard", "share_image.png")));
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void AClickArgumentThatDoesNotConvertIsRefusedAndTheGameGoesOn()
    {
        Boot("S1_Load", 12f);
        // ProcessPurchase expects a PurchaseEventArgs, so the string argument cannot convert; that
        // click is refused without an exception and the next click still works.
        Run("click LsIApManager.ProcessPurchase gem_02", "click N5GameMaster.ON_CLICK_STORE_GOLD");
        Assert.True(Gm.storeGoldRoot.activeSelf);
        Assert.Empty(Host.Exceptions);
    }
}
