/*
 * Handles store purchases, ad rewards, cloud backup and restore, server-side account settings and
 * the start-screen popups. Every popup that opens registers its close handler with N5SceneManager,
 * and each close or confirm path unregisters it again, so the back action always closes the popup
 * on top. Gem purchases are blocked until the config read reports readDone. The "no popup" toggles
 * store or delete a timestamp in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Text;
using Random = UnityEngine.Random;
using UnityEngine.Analytics;
using System.Collections.Generic;

using UnityEngine.SocialPlatforms;
using UnityEngine.Purchasing;


public partial class N5GameMaster : LsState<N5GameMaster.GameState>
{
    public enum GameState
    {
        /// <summary>
        /// PREFARE is fixed at 0 and the later states number upward in declared order.
        /// </summary>
        PREFARE = 0,
        IDLE,
        GOTO_READY,
        GOTO_IDLE,
        READY,
        ON_GAME,
        BREAK,
        BREAK_ONESHOT,
        TIP,
        END,
    }

    public enum KnightDisplay
    {
        SPECIAL,
        NORMAL,
        CANNON,
    }

    /// <summary>
    /// Grants the free gold only after a completed ad, saves, and refreshes the gem and gold
    /// counters on both store panels. It also records the ad display time, disables the
    /// clear-screen ad button and logs "how" 3.
    /// </summary>
    public void CallbackAdsFinishedStoreGOLD(bool isComplete)
    {
        if(isComplete)
        {
            N5Inven.Static.haveGold += N5Config.Static.storeGOLDNumberProductFree;
            N5Application.Static.Save();
            
            // SET DIGIT
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);

            EVENT_REFRESH_UI();
            StartCoroutine("CoroutineEffectAddGold", N5Config.Static.storeGOLDNumberProductFree);

            N5Application.Static.saveData.SaveADDisplayTime();

            buttonClearWatchAd.interactable = false;



            Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
            {
             { "how", 3}
            });
        }
    }

    /// <summary>
    /// Same flow for free gems, logged as "how" 4; no ad display time is recorded here.
    /// </summary>
    public void CallbackAdsFinishedClear(bool isComplete)
    {
        if(isComplete)
        {
            N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
            N5Application.Static.Save();

            // SET DIGIT
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
            SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
            SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);

            EVENT_REFRESH_UI();
            StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);

            buttonClearWatchAd.interactable = false;
            Analytics.CustomEvent("AD_Played", new Dictionary<string, object>
            {
             { "how", 4}
            });
        }
    }

    /// <summary>
    /// Closes the not-ready message that the buy handlers open.
    /// </summary>
    public void ON_CLICK_STORE_GEM_MESSAGE_CONFIRM()
    {
        objectStoreMessage.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
    }

    public void ON_CLICK_STORE_GEM_FREE()
    {
        LsAdHelper.Static.PlayAds(CallbackAdsFinishedStoreGEM);
    }

    public void ON_CLICK_STORE_GOLD_FREE()
    {
        LsAdHelper.Static.PlayAds(CallbackAdsFinishedStoreGOLD);
    }

    /// <summary>
    /// If no object named "ADCallback" exists in the scene, Find returns null and the GetComponent
    /// call throws.
    /// </summary>
    public void ON_CLICK_Moregame()
    {
        GameObject.Find("ADCallback").GetComponent<ADCallback>().moregame();
    }


    /// <summary>
    /// The four buy handlers differ only in product id, gem_01 to gem_04. Until the config read is
    /// done, they show a message and buy nothing.
    /// </summary>
    public void ON_CLICK_STORE_GEM_BUY0()
    {
        if(!N5Data.Static.GetConfig().readDone)
        {
            objectStoreMessage.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
            return;
        }

        LsIApManager.Static.BuyProductID("gem_01");
        objectStoreGemFrontLayer.SetActive(true);


        // Stopping before starting means a repeated tap restarts the 10 second window instead of
        // running two timers.
        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }
    public void ON_CLICK_STORE_GEM_BUY1()
    {
        if(!N5Data.Static.GetConfig().readDone)
        {
            objectStoreMessage.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
            return;
        }

        LsIApManager.Static.BuyProductID("gem_02");
        objectStoreGemFrontLayer.SetActive(true);


        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }
    public void ON_CLICK_STORE_GEM_BUY2()
    {
        if(!N5Data.Static.GetConfig().readDone)
        {
            objectStoreMessage.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
            return;
        }

        LsIApManager.Static.BuyProductID("gem_03");
        objectStoreGemFrontLayer.SetActive(true);


        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }
    public void ON_CLICK_STORE_GEM_BUY3()
    {
        if(!N5Data.Static.GetConfig().readDone)
        {
            objectStoreMessage.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
            return;
        }
        
        LsIApManager.Static.BuyProductID("gem_04");
        objectStoreGemFrontLayer.SetActive(true);


        StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
        StartCoroutine("CoroutineDeactiveStoreGemFrontLayer");
    }

    /// <summary>
    /// Real time is used, so the front layer still hides after 10 seconds when timeScale is 0.
    /// </summary>
    IEnumerator CoroutineDeactiveStoreGemFrontLayer()
    {
        float timeStart = Time.realtimeSinceStartup;
        while(Time.realtimeSinceStartup - timeStart < 10.0f)
        {
            yield return null;
        }
        objectStoreGemFrontLayer.SetActive(false);
    }

    public void ON_CLICK_EXIT_CONFIRM()
    {
        Debug.Log ("Application Quitted..");
		Application.Quit();
    }

    public void ON_CLICK_EXIT_CANCEL()
    {
        EnableExitPopup(false);
    }

    /// <summary>
    /// Blocks backup, restore and closing the settings for 5 seconds of scaled time.
    /// </summary>
    IEnumerator CoroutineDisableBackupButton()
    {
        buttonDatabakcup.interactable = false;
        buttonDataRestore.interactable = false;
        buttonSettingClose.interactable = false;
        yield return new WaitForSeconds(5.0f);
        buttonDatabakcup.interactable = true;
        buttonDataRestore.interactable = true;
        buttonSettingClose.interactable = true;
    }

    public void ON_CLICK_SETTING_AS()
    {
        rootSettingASMessage.SetActive(true);
    }

    /// <summary>
    /// Applies this user's server entry: gem_add is added first, then a positive gem_replace
    /// overwrites the total, so add 100 with replace 500 leaves 500 gems. Exp and level are set
    /// only when both are positive, and a positive wave sets waveRecent. The stored seq makes
    /// LoginCallback hide the button on later logins. The popup closes whether or not an entry was
    /// found.
    /// </summary>
    public void ON_CLICK_SETTING_AS_CONFIRM_YES()
    {
        N5DataConfig cfg = N5Data.Static.GetConfig();
        if(cfg.dictionaryCS.ContainsKey(Social.localUser.id))
        {
            N5DataConfig.CSItem csItem = cfg.dictionaryCS[Social.localUser.id];
            if(null != csItem)
            {
                if(csItem.gem_add > 0)
                {
                    N5Inven.Static.haveGem += csItem.gem_add;
                }

                if(csItem.gem_replace > 0)
                {
                    N5Inven.Static.haveGem = csItem.gem_replace;
                }

                if(csItem.princess_exp > 0 && csItem.princess_level > 0)
                {
                    N5Inven.Static.princessExp = csItem.princess_exp;
                }

                if(csItem.princess_exp > 0 && csItem.princess_level > 0)
                {
                    N5Inven.Static.princessLevel = csItem.princess_level;
                }

                if(csItem.wave > 0)
                {
                    N5Inven.Static.waveRecent = csItem.wave;
                }

                buttonSettingAS.gameObject.SetActive(false);
            
                EncryptedPlayerPrefs.SetInt("AS_SEQ_NUMBER", csItem.seq);

                N5Application.Static.Save();

                LsEventListener.Broadcast("EVENT_REFRESH_UI");
            }
        }

        rootSettingASMessage.SetActive(false);
    }

    
    IEnumerator CoroutineUploadASResult()
    {
        Encoding.UTF8.GetBytes("This is some test data");
        yield break;
    }
    public void ON_CLICK_SETTING_AS_CONFIRM_NO()
    {
        rootSettingASMessage.SetActive(false);
    }

    /// <summary>
    /// Copies the displayed user id to the clipboard.
    /// </summary>
    public void ON_CLICK_SETTING_NICK_COPY()
    {
        UniClipboard.SetText(textSettingNick.text);
    }

    /// <summary>
    /// Without a login, it starts sign-in and shows message 10120 instead of backing up, and the
    /// user must press again after signing in. The buttons are blocked for 5 seconds either way.
    /// </summary>
    public void ON_CLICK_SETTING_BACKUP()
    {
        if(LsGPGS.Static.isLogined)
        {
            N5Application.Static.BackupToCloud();
        }
        else
        {
            StartCoroutine(Signin());
            backupMessageRoot.SetActive(true);
            N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
            textBackupMessage.text = N5Data.Static.GetString(10120);
        }

        StartCoroutine("CoroutineDisableBackupButton");
    }

    /// <summary>
    /// Swaps the back action from the backup message to cancelling the restore warning.
    /// </summary>
    public void ON_CLICK_SETTING_RESTORE()
    {
        backupWarnRoot.SetActive(true);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
    }

    public void ON_CLICK_SETTING_BACKUP_CLOSE()
    {
        backupMessageRoot.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
    }

    /// <summary>
    /// Without a login, only sign-in starts and no restore follows on its own.
    /// </summary>
    public void ON_CLICK_SETTING_BACKUP_WARN_OK()
    {
        // DO DATA RESTORE...
        if(LsGPGS.Static.isLogined)
        {
            N5Application.Static.RestoreFromCloud();
        }
        else
        {
            StartCoroutine(Signin());
        }
        StartCoroutine("CoroutineDisableBackupButton");

        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
        backupWarnRoot.SetActive(false);
    }

    public void ON_CLICK_SETTING_BACKUP_WARN_CANCEL()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
        backupWarnRoot.SetActive(false);
    }

    public void ON_CLICK_GOTO_EVENT_PAGE()
    {
        N5Data.Static.GotoEventPage();
        ON_CLICK_GOTO_EVENT_PAGE_CLOSE();
    }

    public void ON_CLICK_GOTO_EVENT_PAGE_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
        eventPopupRoot.SetActive(false);
    }

    public void ON_CLICK_GOTO_CROSS_PAGE()
    {
        N5Data.Static.GotoCrossPage();
    }

    public void ON_CLICK_APP_LINK()
    {
        Application.OpenURL(N5Data.Static.GetConfig().appLink);
    }

    /// <summary>
    /// The parameter is ignored; the toggle is read directly. Checked stores the current time in
    /// invariant culture, and unchecked removes the key.
    /// </summary>
    public void ON_CLICK_APPLINK_NO_POPUP24_01(bool isActive)
    {
        if(toggleApplinkPopup.isOn)
        {
            PlayerPrefs.SetString("_APPLINK_NO_POPUP_24HOURS01", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.DeleteKey("_APPLINK_NO_POPUP_24HOURS01");
        }
    }

    /// <summary>
    /// After closing, all three arrival popups replay a 0.25 second ease-in-out scale from 0.25 to
    /// 1.
    /// </summary>
    public void ON_CLICK_APPLINK_CLOSE()
    {
        rootApplinkPopup.SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_APPLINK_CLOSE);

        TweenScale ts = TweenScale.Begin(arrayArrivePopup[0].gameObject, 0.25f, Vector3.one);
        ts.method = UITweener.Method.EaseInOut;
        ts.from = Vector3.one * 0.25f;

        TweenScale ts1 = TweenScale.Begin(arrayArrivePopup[1].gameObject, 0.25f, Vector3.one);
        ts1.method = UITweener.Method.EaseInOut;
        ts1.from = Vector3.one * 0.25f;

        TweenScale ts2 = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
        ts2.method = UITweener.Method.EaseInOut;
        ts2.from = Vector3.one * 0.25f;
    }


    /// <summary>
    /// Same timestamp rule as the app-link toggle, one key per arrival popup.
    /// </summary>
    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_01(bool isActive)
    {
        if(arrayToggleNewArriveNoPopup[0].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS01");
        }
    }

    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_02(bool isActive)
    {
        if(arrayToggleNewArriveNoPopup[1].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS02", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS02");
        }
    }

    public void ON_CLICK_NEW_ARRIVE_NO_POPUP24_03(bool isActive)
    {
        if(arrayToggleNewArriveNoPopup[2].isOn)
        {
            PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS03", DateTime.Now.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        else
        {
            PlayerPrefs.DeleteKey("_NEW_ARRIVE_NO_POPUP_24HOURS03");
        }
    }

    /// <summary>
    /// Closing one arrival popup replays the grow tween only on the popups after it, so closing the
    /// last one replays none.
    /// </summary>
    public void ON_CLICK_NEW_ARRIVE_CLOSE01()
    {
        arrayArrivePopup[0].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE01);

        TweenScale ts1 = TweenScale.Begin(arrayArrivePopup[1].gameObject, 0.25f, Vector3.one);
        ts1.method = UITweener.Method.EaseInOut;
        ts1.from = Vector3.one * 0.25f;

        TweenScale ts2 = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
        ts2.method = UITweener.Method.EaseInOut;
        ts2.from = Vector3.one * 0.25f;
    }

    public void ON_CLICK_NEW_ARRIVE_CLOSE02()
    {
        arrayArrivePopup[1].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE02);

        TweenScale ts2 = TweenScale.Begin(arrayArrivePopup[2].gameObject, 0.25f, Vector3.one);
        ts2.method = UITweener.Method.EaseInOut;
        ts2.from = Vector3.one * 0.25f;
    }


    public void ON_CLICK_NEW_ARRIVE_CLOSE03()
    {
        arrayArrivePopup[2].SetActive(false);
        N5SceneManager.Static.UnregisterClose(ON_CLICK_NEW_ARRIVE_CLOSE03);
    }
}
