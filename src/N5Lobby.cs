/*
 * Drives the lobby screen. On start it enables the leaderboard and achievement buttons from the
 * current login state, shows the best wave from the loaded save, waits one second, requests
 * sign-in and shows a banner ad. Button handlers open the settings, language and promotion panels.
 * Each panel registers its close handler with N5SceneManager so the Escape key closes the topmost
 * one, and each close handler unregisters itself. Picking a language saves it to PlayerPrefs and
 * asks the scene manager to load, while a config-download event shows the promotion panel with the
 * downloaded banner texture.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class N5Lobby : LsState<N5Lobby.LobbyState>
{
    public enum LobbyState
    {
        READY,
        END
    }
    public GameObject prefabCanvasPlay;
    public GameObject canvasSetting;
    public Text textSettingMusic;
    public GameObject bestRecord;
    public Text textMaxStage;
    public GameObject canvasPromotion;
    public RawImage rawIamgePromotion;
    public GameObject canvasLanguage;

    public Button buttonLeaderboard;
    public Button buttonAchievement;

    public Text textVersion;

    void Awake()
    {
        // The handler below has the same name as this event string, and OnDestroy removes the
        // registration.
        LsEventListener.AddListener("EVENT_DOWNLOAD_CONFIG_DONE", this);
    }

    IEnumerator Start()
    {
        bool isLogined = LsGPGS.Static.isLogined;
        buttonLeaderboard.interactable = isLogined;
        buttonAchievement.interactable = isLogined;

        if (N5Application.Static)
        {
            N5Application.Static.Load(null);

            // A maxWave of 1 or less hides the record panel instead of showing "Max Wave : 1".
            if (N5Application.Static.saveData.maxWave > 1)
            {
                textMaxStage.text = "Max Wave : " + N5Application.Static.saveData.maxWave.ToString();
            }
            else
            {
                bestRecord.SetActive(false);
            }
        }

        yield return new WaitForSeconds(1.0f);

        Signin();

        LsAdHelper.Static.ShowBanner();
    }
    
    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
        }
    }

    void OnDestroy()
    {
		// The ad helper may already be gone during teardown, so the banner is destroyed only while
		// it still exists.
		if (LsAdHelper.Static)
		{
			LsAdHelper.Static.DestroyBanner();
		}
        LsEventListener.RemoveListener(this);
    }

    void EVENT_DOWNLOAD_CONFIG_DONE(N5DataConfig dataConfig, Texture textureBanner)
    {
        rawIamgePromotion.texture = textureBanner;
        canvasPromotion.SetActive(true);

        // Registering lets Escape close the promotion through N5SceneManager's close list until
        // ON_CLICK_PROMOTION_CLOSE unregisters it.
        N5SceneManager.Static.RegisterClose(ON_CLICK_PROMOTION_CLOSE);
    }

    public void LoginCallback(bool success)
    {
        // A failed login leaves the buttons as Start set them.
        if (success)
        {
            buttonLeaderboard.interactable = true;
            buttonAchievement.interactable = true;
        }
    }

    public void ON_CLICK_PLAY()
    {
        // Each click instantiates a new copy of the play canvas prefab.
        Instantiate(prefabCanvasPlay);
    }
    public void ON_CLICK_GOOGLE()
    {
    }
    public void ON_CLICK_LEADERBOARD()
    {
        if (LsGPGS.Static.isLogined)
        {
            Social.ShowLeaderboardUI();
        }
    }
    public void ON_CLICK_ACHIEVEMENT()
    {
        if (LsGPGS.Static.isLogined)
        {
            Social.ShowAchievementsUI();
        }
    }
    public void ON_CLICK_SHARE_LINK()
    {
        // Builds an Android ACTION_SEND intent with a plain-text subject and body, wraps it in a
        // chooser and starts it from Unity's current activity; these AndroidJavaClass calls only
        // work on an Android device.
        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");

        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), string.Empty);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "ArkaNights!\nhttps://play.google.com/store/apps/details?id=com.example.arkanights&hl=ko");

        AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);
    }
    public void ON_CLICK_SHARE_IMAGE()
    {
        StartCoroutine("ShareScreenshot");
    }
    public void ON_CLICK_SETTING()
    {
        canvasSetting.SetActive(true);

        bool isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        textSettingMusic.text = isEnableMusic == false ? "Music Off" : "Music On";

        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
    }
    public void ON_CLICK_SETTING_LOGOUT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.Logout();
        }
    }
    public void ON_CLICK_SETTING_MUSIC()
    {
        bool isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        // The label comes from the state read back after toggling, so it shows what EnableMusic
        // actually stored.
        N5SoundManager.Static.EnableMusic(!isEnableMusic);

        isEnableMusic = N5SoundManager.Static.IsEnableMusic();
        textSettingMusic.text = isEnableMusic == false ? "Music Off" : "Music On";
    }
    public void ON_CLICK_SETTING_LANGUAGE()
    {
        N5SceneManager.Static.RegisterClose(ON_CLICK_LANGUAGE_CLOSE);
        canvasLanguage.SetActive(true);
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
    public void ON_CLICK_LANGUAGE_SELECT(string inParam)
    {
        // Only these two exact strings are accepted; any other parameter leaves the language and
        // the scene unchanged.
        if (inParam == "ENGLISH" || inParam == "KOREAN")
        {
            N5Data.Static.languageSelected = inParam == "ENGLISH" ? SystemLanguage.English : SystemLanguage.Korean;

            // The enum is saved as its integer value under LANGUAGE before the scene manager's
            // Load fades out and loads the S2_Play scene.
            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);
            N5SceneManager.Static.Load();
        }
    }
    public void ON_CLICK_PROMOTION_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_PROMOTION_CLOSE);
        canvasPromotion.SetActive(false);
    }
    public void ON_CLICK_PROMOTION_GOTO()
    {
        Debug.Log("ON_CLICK_PROMOTION_GOTO");
    }

    void Signin()
    {
        // Login is requested only when the player is not already logged in; LoginCallback then
        // enables the buttons on success.
        if (LsGPGS.Static.isLogined == false)
        {
            Debug.Log("- request sign in...");
            LsGPGS.Static.Login(LoginCallback);
        }
    }
    IEnumerator ShareScreenshot()
    {
        if (StuckPixel.SPAndroidShare.CheckPermissions() == true)
        {
            // Waiting for the end of the frame lets rendering finish before the screen bytes are
            // shared.
            yield return new WaitForEndOfFrame();
            StuckPixel.SPAndroidShare.ShareScreenBytes("Check this!", "Look at my score!");
        }
        else
        {
            // Without permission this only asks for it, so the user must tap share again after
            // granting it.
            StuckPixel.SPAndroidShare.AskPermission();
        }

        yield return null;
    }
}
