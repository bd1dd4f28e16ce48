/*
 * Handles the button, toggle and dropdown callbacks of N5GameMaster's UI: starting and leaving a
 * game, leaderboard and achievement screens, Android share intents, the settings panel, skill
 * buttons, reward panels and the knight management list. Gem costs and rewards mostly follow one
 * order: change N5Inven.Static, call N5Application.Static.Save, pulse the gem text, then call
 * EVENT_REFRESH_UI to redraw every counter. A panel that opens registers its close handler with
 * N5SceneManager.Static.RegisterClose, and its close paths unregister that same delegate, so the
 * two calls must stay paired. Several flows are coroutines started by name, so a StopCoroutine
 * with the same name cancels them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{    
    // UI
    public void ON_CLICK_START()
    {
        // Normal mode shows the normal wave root and hides the quick one. A new copy of
        // prefabCanvasPlay is made on every press, before the start panel is hidden.
        gameMode = GameMode.NORMAL;
        rootWaveNormal.SetActive(true);
        rootWaveQuick.SetActive(false);
        Instantiate(prefabCanvasPlay);
        startRoot.SetActive(false);
    }

    public void ON_CLICK_EXIT()
    {        
        pauseRoot.SetActive(false);
        
        // The return to the start screen happens only in CallbackAdsFinishedGameOver, and only
        // when the ad reports completion. Otherwise the pause panel stays hidden and nothing else
        // changes.
        LsAdHelper.Static.PlayAdsAdMob(CallbackAdsFinishedGameOver);
    }

    IEnumerator CoroutineAdsFinished()
    {
        // Yields one frame, so the idle broadcast and panel changes run in a later frame rather
        // than inside the ad callback that started this coroutine.
        yield return null;

        // The EVENT_GOTO_IDLE handler hides the smoke root and moves the state machine to
        // GOTO_IDLE. After it, the result panel is hidden, the start panel is shown and BGM_1 is
        // requested.
        LsEventListener.Broadcast("EVENT_GOTO_IDLE");
        
        resultRoot.SetActive(false);     
        
        objectSmokeRoot.SetActive(false);

        startRoot.SetActive(true);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
    }

    public void CallbackAdsFinishedGameOver(bool isComplete)
    {
        if (isComplete)
        {
            StartCoroutine("CoroutineAdsFinished");
        }
    }

    public void ON_CLICK_LEADERBOARD()
    {
        // Without a login this method only starts Signin and opens no screen itself;
        // ON_CLICK_ACHIEVEMENT below works the same way.
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.ShowLeaderboard();
        }
        else
        {
            StartCoroutine(Signin());
        }
    }

    public void ON_CLICK_ACHIEVEMENT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.ShowAchievement();
        }
        else
        {
            StartCoroutine(Signin());
        }
    }

    public void ON_CLICK_SHARE()
    {        
        // Stopping by name first means a second press cancels a share that is still waiting for
        // permission or capture and starts it again, so only one runs at a time.
        StopCoroutine("CoroutineShareScreenShot");
        StartCoroutine("CoroutineShareScreenShot");
    }

    IEnumerator CoroutineCapture(string savePath)
    {
        // ReadPixels reads the current render target, so waiting for the end of the frame makes
        // the capture contain the fully drawn frame.
        yield return new WaitForEndOfFrame();

        // RGB24 keeps no alpha channel. The texture is destroyed right after PNG encoding, and
        // WriteAllBytes replaces any file already at savePath.
        Texture2D exportedImage = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        exportedImage.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        exportedImage.Apply();

        var bytes = exportedImage.EncodeToPNG();
        Destroy(exportedImage);
        File.WriteAllBytes(savePath, bytes);
    }

    IEnumerator CoroutineShareScreenShot()
    {        
        string mbhFaceboolURL = "https://www.facebook.com/PelvovelMBH";
        string exterenalStoragePath = string.Empty;

        // Both flags are cleared before CheckStoragePermission so an answer from an earlier share
        // is not reused. The loop then waits frame by frame until permissionGranted is set, and
        // leaves the coroutine without sharing if permissionDenied is set first.
        permissionGranted = false;
        permissionDenied = false;
        CheckStoragePermission();
        while (!permissionGranted)
        {
            if (permissionDenied)
            {
                yield break;
            }
            yield return null;
        }

        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        // Environment.getExternalStorageDirectory gives the shared storage root. The using blocks
        // release the Java references once the path string has been read.
        using (AndroidJavaClass environ = new AndroidJavaClass("android.os.Environment"))
        {
            using (AndroidJavaObject externalStorageDirectory = environ.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
                exterenalStoragePath = externalStorageDirectory.Call<string>("toString");
        }

        // A path shorter than five characters, such as the empty string the variable starts with,
        // stops the share before any capture.
        if (exterenalStoragePath.Length < 5)
        {
            yield break;
        }

        string shareMsgHeader = N5Data.Static.GetString(10060);        
        // The file name is fixed, so each share overwrites the previous image.
        string imagePath = Path.Combine(exterenalStoragePath, "share_image.png");

        yield return null;

        // Yielding on the capture coroutine waits until the PNG has been written, so the exists
        // check below sees the new file.
        yield return StartCoroutine("CoroutineCapture", imagePath);

        yield return null;

        AndroidJavaClass sendIntentClass  = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject sendIntent      = new AndroidJavaObject("android.content.Intent");
        sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClass.GetStatic<string>("ACTION_SEND"));
        sendIntent.Call<AndroidJavaObject>("setType", "image/*");
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty);
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_TEXT"), mbhFaceboolURL);

        AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
        AndroidJavaObject fileObject = new AndroidJavaObject("java.io.File", imagePath);
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject javaString = new AndroidJavaObject("java.lang.String", "com.pelvovel.p007.fileprovider");
        // FileProvider.getUriForFile turns the file path into a content URI that the receiving app
        // may read. The authority string must match a provider that the app declares.
        AndroidJavaObject javaUriObject = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, javaString, fileObject);

        bool isFileExistCheck = fileObject.Call<bool>("exists");
        Debug.Log("File exist : " + isFileExistCheck.ToString());

        // When the file is missing the intent is still sent, carrying only the text extra and no
        // image stream.
        if (isFileExistCheck)
        {
            sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_STREAM"), javaUriObject);
        }

        AndroidJavaObject chooser = sendIntent.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Game");
        currentActivity.Call("startActivity", chooser);        

        yield return null;
    }
    
    public void ON_CLICK_SETTING()
    {
        // Each toggle pair is set from the current setting, one on and its partner off, so the
        // panel opens showing the live values.
        canvasSetting.SetActive(true);

        bool isEnableBGM = N5SoundManager.Static.IsEnableMusic();
        toggleBGM_On.isOn = isEnableBGM;
        toggleBGM_Off.isOn = !isEnableBGM;

        bool isEnableFxSound = N5SoundManager.Static.IsEnableEffect();
        toggleFxSound_On.isOn = isEnableFxSound;
        toggleFxSound_Off.isOn = !isEnableFxSound;

        bool isEnableHighQuality = N5LightControl.Static.IsEnableRTShadow();
        toggleQuality_High.isOn = isEnableHighQuality;
        toggleQuality_Low.isOn = !isEnableHighQuality;
        
        // The logout button can be used only while a login is active.
        buttonLogout.interactable = LsGPGS.Static.isLogined;
        Debug.LogWarning("buttonLogout.interactable - " + buttonLogout.interactable);

        // Dropdown indices are Korean 0, English 1, French 2, Japanese 3, Portuguese 4, German 5,
        // Italian 6, Spanish 7, simplified Chinese 8, Russian 9 and traditional Chinese 10. Any
        // other language shows index 1. ON_CLICK_SETTING_LANGUAGE maps the indices back in the
        // same way, so the two lists must change together.
        if (N5Data.Static.languageSelected == SystemLanguage.Korean)
        {
            dropDownLanguage.value = 0;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.English)
        {
            dropDownLanguage.value = 1;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.French)
        {
            dropDownLanguage.value = 2;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
        {
            dropDownLanguage.value = 3;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Portuguese)
        {
            dropDownLanguage.value = 4;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.German)
        {
            dropDownLanguage.value = 5;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Italian)
        {
            dropDownLanguage.value = 6;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Spanish)
        {
            dropDownLanguage.value = 7;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.ChineseSimplified)
        {
            dropDownLanguage.value = 8;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Russian)
        {
            dropDownLanguage.value = 9;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.ChineseTraditional)
        {
            dropDownLanguage.value = 10;
        }
        else
        {
            dropDownLanguage.value = 1;
        }

        // The handler registered here is removed again in ON_CLICK_SETTING_CLOSE.
        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
    }

    public void ON_CLICK_SETTING_LOGOUT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.Logout();
        }

        // The STATE_LOG_OUT flag is stored even when no login was active.
        PlayerPrefs.SetInt("STATE_LOG_OUT", 1);

        buttonLogout.interactable = false;
        // Both the settings logout button and the result screen's leaderboard button are switched
        // off here.
        buttonLeaderboardResult.interactable = false;
    }

    public void ON_CHECK_BGM_ON()
    {
        N5SoundManager.Static.EnableMusic(true);
    }

    public void ON_CHECK_BGM_OFF()
    {
        N5SoundManager.Static.EnableMusic(false);
    }

    public void ON_CHECK_FXSOUND_ON()
    {
        N5SoundManager.Static.EnableEffect(true);
    }

    public void ON_CHECK_FXSOUND_OFF()
    {
        N5SoundManager.Static.EnableEffect(false);
    }

    public void ON_CHECK_QUALITY_HIGH()
    {
        N5LightControl.Static.EnableRTShadow(true);
    }

    public void ON_CHECK_QUALITY_LOW()
    {
        N5LightControl.Static.EnableRTShadow(false);
    }

    public void ON_CLICK_SETTING_LANGUAGE()
    {
        // Each branch returns early when the chosen language is already selected, so picking the
        // current entry saves and reloads nothing. Otherwise the new language falls through to the
        // save and reload below. An index outside 0 to 10 is treated as English.
        if (dropDownLanguage.value == 0)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Korean)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Korean;
            }
        }
        else if (dropDownLanguage.value == 1)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.English)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.English;
            }
        }
        else if (dropDownLanguage.value == 2)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.French)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.French;
            }
        }
        else if (dropDownLanguage.value == 3)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Japanese;
            }
        }
        else if (dropDownLanguage.value == 4)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Portuguese)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Portuguese;
            }
        }
        else if (dropDownLanguage.value == 5)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.German)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.German;
            }
        }
        else if (dropDownLanguage.value == 6)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Italian)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Italian;
            }
        }
        else if (dropDownLanguage.value == 7)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Spanish)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Spanish;
            }
        }
        else if (dropDownLanguage.value == 8)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.ChineseSimplified)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.ChineseSimplified;
            }
        }
        else if (dropDownLanguage.value == 9)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Russian)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.Russian;
            }
        }
        else if (dropDownLanguage.value == 10)
        {
            if (N5Data.Static.languageSelected == SystemLanguage.ChineseTraditional)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.ChineseTraditional;
            }
        }
        else
        {
            if (N5Data.Static.languageSelected == SystemLanguage.English)
            {
                return;
            }
            else
            {
                N5Data.Static.languageSelected = SystemLanguage.English;
            }
        }

        // The dropdown is locked so that no second choice can start another save and reload while
        // the scene loads.
        dropDownLanguage.interactable = false;

        // The enum's integer value is stored. For example, picking index 3 while English is active
        // stores (int)SystemLanguage.Japanese under LANGUAGE, and then N5SceneManager.Static.Load
        // runs.
        PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
        N5SceneManager.Static.Load();
    }

    public void ON_CLICK_SETTING_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_CLOSE);
        canvasSetting.SetActive(false);
    }

    public void ON_CLICK_LANGUAGE_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_LANGUAGE_CLOSE);
        canvasLanguage.SetActive(false);
    }

    /// <summary>
    /// Only the exact strings ENGLISH and KOREAN do anything. Unlike the settings dropdown, this
    /// saves and reloads even when that language is already selected.
    /// </summary>
    public void ON_CLICK_LANGUAGE_SELECT(string inParam)
    {
        if (inParam == "ENGLISH")
        {
            N5Data.Static.languageSelected = SystemLanguage.English;

            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
            N5SceneManager.Static.Load();
        }

        if (inParam == "KOREAN")
        {
            N5Data.Static.languageSelected = SystemLanguage.Korean;

            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
            N5SceneManager.Static.Load();
        }
    }

    public void ON_CLICK_NEXT_WAVE()
    {
        clearRoot.SetActive(false);
        // The clear panel closes at once, but the move to ON_GAME is only queued with
        // SetNextState.
        SetNextState(GameState.ON_GAME);
    }

    public void ON_CLICK_CLEAR_GEM_FREE()
    {
        // The clear reward is decided in CallbackAdsFinishedClear, which receives the ad result.
        LsAdHelper.Static.PlayAds(CallbackAdsFinishedClear);
    }

    public void ON_CLICK_RECALL_IMMEDIATE()
    {
        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
    }
     // Skill
    public void ON_CLICK_Skill1()
    {
        // The cost is checked before the cast. With 5 gems and a cost of 3, the thunder spell runs
        // and 2 gems remain. With 2 gems the gem store opens instead and nothing is spent.
        if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemMetho)
        {
            SpellThunder();

            N5Inven.Static.haveGem -= N5Config.Static.spellCostGemMetho;
            PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);

            EVENT_REFRESH_UI();
            // needUpdateSkillButton asks for the skill buttons to be refreshed, because the gem
            // count they compare against has changed.
            needUpdateSkillButton = true;                         
        }
        else
        {
            ON_CLICK_STORE_GEM();
        }

        // The meteor guide is hidden after any press, whether the spell was cast or the store was
        // opened.
        if (rootGuideSkillMetho.activeSelf)
        {
            rootGuideSkillMetho.SetActive(false);
        }
    }

    public void ON_CLICK_Skill2()
    {      
        // Unlike ON_CLICK_Skill1, this method takes no gems, refreshes no UI and sets no
        // skill-button flag. Only the gem check stands before SpellSpearTrap.
        if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap)
        {
            SpellSpearTrap();
        }
        else
        {
            ON_CLICK_STORE_GEM();
        }

        if (rootGuideSkillSpear.activeSelf)
        {
            rootGuideSkillSpear.SetActive(false);
        }
    }

    public void ON_CLICK_Skill3()
    {
        // The heal spell has no gem check here.
        SpellHeal();
    }

    public void ON_CLICK_AD()
    {
        // The skill-button flag is set before the ad plays. The free thunder spell itself is cast
        // only in CallbackAdsFinished, after a completed ad.
        needUpdateSkillButton = true;
        LsAdHelper.Static.PlayAds(CallbackAdsFinished);
    }

    public void ON_CLICK_UPGRADE()
    {
        // Sends the same retreat broadcast as ON_CLICK_RECALL_IMMEDIATE.
        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
    }

    public void ON_CLICK_PAUSE()
    {
        pauseRoot.SetActive(true);

        // WAVE has the same value as NORMAL, so in normal mode the current wave is stored as
        // waveRecent before SaveGameRecent. In challenge mode only the save runs.
        if (gameMode == GameMode.WAVE)
        {
            N5Inven.Static.waveRecent = currentWave;
        }

        // The recent game is saved before the interstitial ad is requested.
        N5Application.Static.SaveGameRecent();

        LsAdHelper.Static.ShowInterstitial();
    }

    public void ON_CLICK_REVIEW_GOTO()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);
        // doneReview is set and saved before the store page opens. The gem reward below is then
        // added and saved a second time, with no check that a review was written.
        N5Application.Static.saveData.doneReview = 1;
        N5Application.Static.Save();

        string appPackageName = "com.pelvovel.p007";
        // The market scheme opens this app's page in the device's store app.
        Application.OpenURL("market://details?id=" + appPackageName);

        N5Inven.Static.haveGem += N5Config.Static.reviewRewardGem;
        N5Application.Static.Save();
        StartCoroutine("CoroutineEffectAddGold", N5Config.Static.reviewRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_REVIEW_NEXTTIME()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);
    }

    public void CallbackAdsFinished(bool isComplete)
    {
        if (isComplete)
        {                        
            SpellThunder();

            N5Application.Static.saveData.tipSkillDisplay1 += 1;
            N5Application.Static.Save();
        }
    }

    public void ON_CLICK_TOUCH_EMPTY_SPACE()
    {
        // Both level-up coroutines are stopped by name before LevelupMainUI runs, ending any
        // level-up animation still in progress.
        StopCoroutine("CoroutineLevelupUnlockKnight");
        levelupRoot.SetActive(false);
        rootLevelupUnlock.SetActive(false);

        // Restores the time scale saved when the level-up began, but never below 1. A saved 0
        // becomes 1, while a saved 2 stays 2.
        Time.timeScale = timeScaleOldLevelup >= 1f ? timeScaleOldLevelup : 1f;

        StopCoroutine("CoroutineLevelup");        
        LevelupMainUI();
    }

    IEnumerator CoroutineShareIOS(string defaultTxt, string subject, string url, string img)
    {
        // Waits about one second measured with realtimeSinceStartup, so a Time.timeScale of 0 does
        // not stall it.
        float startTime = Time.realtimeSinceStartup;

        while ((Time.realtimeSinceStartup - startTime) < 1.0f)
        {
            yield return null;
        }
    }

    public void ON_CLICK_INVITE_YES()
    {
        string mbhFaceboolURL = "https://www.facebook.com/PelvovelMBH";
        string shareMsgHeader = N5Data.Static.GetString(10060);
        string shareMsgTemplate = N5Data.Static.GetString(10061);

        // Builds a plain-text ACTION_SEND intent with the header string as subject and the page
        // address as text, then lets the player pick a target app through a chooser.
        AndroidJavaClass sendIntentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
        sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClass.GetStatic<string>("ACTION_SEND"));
        sendIntent.Call<AndroidJavaObject>("setType", "text/plain");
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_SUBJECT"), shareMsgHeader);
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_TEXT"), mbhFaceboolURL);        

        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = sendIntent.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Game");
        currentActivity.Call("startActivity", chooser);

        // The reward is granted as soon as the chooser is launched, whether or not the player
        // completes a share. The ON_CLICK_INVITE_NO close handler is removed because the panel
        // closes here.
        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
        shareRoot.SetActive(false);
        N5Inven.Static.haveGem += N5Config.Static.shareRewardGem;
        N5Application.Static.Save();
        StartCoroutine("CoroutineEffectAddGold", N5Config.Static.shareRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_INVITE_NO()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
           
        shareRoot.SetActive(false);        
    }

    public void ON_CLICK_SHARE_GAME_START()
    {
        // The same text share as ON_CLICK_INVITE_YES, with no reward and no panel change.
        string mbhFaceboolURL = "https://www.facebook.com/PelvovelMBH";
        string shareMsgHeader = N5Data.Static.GetString(10060);
        string shareMsgTemplate = N5Data.Static.GetString(10061);

        AndroidJavaClass sendIntentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject sendIntent = new AndroidJavaObject("android.content.Intent");
        sendIntent.Call<AndroidJavaObject>("setAction", sendIntentClass.GetStatic<string>("ACTION_SEND"));
        sendIntent.Call<AndroidJavaObject>("setType", "text/plain");
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_SUBJECT"), shareMsgHeader);
        sendIntent.Call<AndroidJavaObject>("putExtra", sendIntentClass.GetStatic<string>("EXTRA_TEXT"), mbhFaceboolURL);

        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject chooser = sendIntent.CallStatic<AndroidJavaObject>("createChooser", sendIntent, "Share Game");
        currentActivity.Call("startActivity", chooser);
    }

    /// <summary>
    /// 기사단 - Knight Roster Code
    /// </summary>
    public void ON_CLICK_KNIGHT_MANAGE()
    {
        // Returning when the panel is already open avoids registering the close handler twice and
        // starting a second list build.
        if (knightObject.activeSelf)
        {
            return;
        }

        knightObject.SetActive(true);
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_CONFIRM);
        textKnightNew.gameObject.SetActive(false);

        // The inventory is recalculated before GetUnitList, so the list handed to
        // CoroutineDelayKnightsPanel is taken after the recalculation.
        N5Inven.Static.RecalculateKnightInven();
        List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
                
        if (rootGuideKnightManageButton.activeSelf)
        {
            rootGuideKnightManageButton.SetActive(false);
        }                

        // Stopping by name before starting means only one list build runs.
        StopCoroutine("CoroutineDelayKnightsPanel");
        StartCoroutine("CoroutineDelayKnightsPanel", listUnit);

        GameSaveData gsd = N5Application.Static.saveData;
        // The manage guide shows on each open until guideKnightManageRemoveDisplay reaches
        // displayKnightManageGuideCount, and each showing adds one and saves. With a count of 3,
        // the first three opens show it.
        if (gsd.guideKnightManageRemoveDisplay < N5Config.Static.displayKnightManageGuideCount)
        {
            rootGuideKnightManage.SetActive(true);
            gsd.guideKnightManageRemoveDisplay += 1;
            N5Application.Static.Save();
        }

        if (rootGuideCannonManage.activeSelf)
        {
            rootGuideCannonManage.SetActive(false);
        }

        if (tipKnightUpgrade.activeSelf)
        {
            // While the upgrade tip is showing, the display kind becomes SPECIAL. This is assigned
            // after CoroutineDelayKnightsPanel has already been started.
            knightDisplay = KnightDisplay.SPECIAL;
        }
    }

    public void ON_CLICK_SHARE_KNIHGT_MANAGE()
    {
        Vector3 posScroll = scrollRectKnightManage.content.anchoredPosition;
        // The target scroll is 108 per step of knightStrongestOnManage minus 400, clamped at 0. A
        // value of 10 gives 108 × 9 − 400 = 572, while 3 gives −184, which clamps to 0.
        float contentPosY = 108f * (knightStrongestOnManage - 1) - 400f;

        posScroll.y = Mathf.Clamp(contentPosY, 0f, float.MaxValue);
        scrollRectKnightManage.content.anchoredPosition = posScroll;

        // The scroll is set before the share starts, and the share waits several frames before
        // capturing, so the screenshot shows the scrolled list.
        ON_CLICK_SHARE();
    }

    public void ON_VALUE_CHANGED_KNIGHT_MANAGE()
    {
        if (tipKnightManageRemove.activeSelf)
        {
            // Scroll movement faster than 0.1 hides the removal tip; slower drift leaves it
            // showing.
            float velocity = scrollRectKnightManage.velocity.magnitude;
            if (velocity > 0.1f)
            {
                tipKnightManageRemove.SetActive(false);
            }
        }
    }

    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT(bool isOn)
    {
        // The argument is replaced with this tab's own toggle state, so the call made when the
        // toggle turns off only logs. When it turns on, both panel coroutines stop, every
        // cannonball and knight list item is destroyed, and the list is built again for the new
        // display kind. The SPECIAL and CANNON handlers below follow the same steps.
        isOn = toggleKnightDisplayNormal.isOn;

        if (isOn)
        {
            knightDisplay = KnightDisplay.NORMAL;

            StopCoroutine("CoroutineDelayKnightsPanel");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (N5UIListItemCannonball item in listListItemCannonball)
            {
                Destroy(item.gameObject);
            }

            foreach (N5UIListItemKnight item in dicListItemKnight.Values)
            {
                Destroy(item.gameObject);
            }

            List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineDelayKnightsPanel", listUnit);
        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT - " + isOn);
    }

    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL(bool isOn)
    {
        isOn = toggleKnightDisplaySpecial.isOn;

        if (isOn)
        {
            knightDisplay = KnightDisplay.SPECIAL;

            StopCoroutine("CoroutineDelayKnightsPanel");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (N5UIListItemCannonball item in listListItemCannonball)
            {
                Destroy(item.gameObject);
            }

            foreach (N5UIListItemKnight item in dicListItemKnight.Values)
            {
                Destroy(item.gameObject);
            }

            List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineDelayKnightsPanel", listUnit);
        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL - " + isOn);
    }

    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON(bool isOn)
    {
        isOn = toggleKnightDisplayCannon.isOn;

        if (isOn)
        {
            // CANNON passes IsDisplayByType for no unit, because that method returns false for
            // every kind except SPECIAL and NORMAL.
            knightDisplay = KnightDisplay.CANNON;

            StopCoroutine("CoroutineDelayKnightsPanel");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (N5UIListItemCannonball item in listListItemCannonball)
            {
                Destroy(item.gameObject);
            }

            foreach (N5UIListItemKnight item in dicListItemKnight.Values)
            {
                Destroy(item.gameObject);
            }

            List<N5Inven.Unit> listUnit = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineDelayKnightsPanel", listUnit);
        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON - " + isOn);
    }

    bool IsDisplayByType(KnightDisplay inType, int unitId)
    {
        // SPECIAL keeps units that the knight table marks with type sp. NORMAL keeps every other
        // unit. Any other kind, CANNON included, keeps none.
        if (inType == KnightDisplay.SPECIAL)
        {
            if (N5Data.Static.IsTypeFromKnightTable("sp", unitId))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else if (inType == KnightDisplay.NORMAL)
        {
            if (!N5Data.Static.IsTypeFromKnightTable("sp", unitId))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    int GetKnightLevelZeroForTutorial()
    {
        // Returns the table ID of the first unit, in GetUnitList order, that has a skill type
        // above 0 and a knight level below 1. Returns -1 when no unit qualifies or the list is
        // empty.
        int idKnight = -1;
        List<N5Inven.Unit> listUnits = N5Inven.Static.GetUnitList();
        foreach (N5Inven.Unit unit in listUnits)
        {
            if (N5Data.Static.GetSkillType(unit.tableID) > 0)
            {
                if (N5Inven.Static.GetKnightLevel(unit.tableID) < 1)
                {
                    idKnight = unit.tableID;
                    break;
                }
            }
            else
            {
                continue;
            }
        }

        return idKnight;
    }

    void RefreshCannonDamage()
    {
        List<N5Inven.Cannon> listCannon = N5Inven.Static.GetCannonList();
        foreach (N5Inven.Cannon item in listCannon)
        {
            // The slot button's first child Text shows the damage. item.cannonSlot is used
            // directly as the index into arrayButtonCannonSlot.
            Text textDamage = arrayButtonCannonSlot[item.cannonSlot].GetComponentInChildren<Text>();
            if (textDamage)
            {
                int totalDamage = 0;
                List<N5Inven.CannonBall> listCannonball = item.GetBallList();
                foreach (N5Inven.CannonBall ball in listCannonball)
                {
                    // Damage is summed from the per-level table. With entries of 10 at level 0 and
                    // 30 at level 2, one ball of each level shows 40.
                    totalDamage += N5Config.Static.arrayCannonBallDamageFromLevel[ball.level];
                }

                textDamage.text = totalDamage.ToString();

                if (!textDamage.enabled)
                {
                    // A damage text that was disabled is switched on once it has a value.
                    textDamage.enabled = true;
                }
            }
        }
    }
}
