/*
 * Pause popup. Opening it saves and zeroes Time.timeScale, syncs both toggle pairs with the sound
 * manager, registers ON_CLICK_CLOSE with the scene manager and shows a banner; closing reverses
 * each step. The toggle handlers forward to the sound manager. Exit plays an ad and, only when the
 * ad reports completion, broadcasts the go-to-idle event and closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIPopupPause : N5UIPopup
{
    public Toggle                   toggleBGM_On;
    public Toggle                   toggleBGM_Off;
    public Toggle                   toggleFxSound_On;
    public Toggle                   toggleFxSound_Off;

    float                           timeScaleOld = 1f;

    //////////////////////////////////
    protected override void OnEnable()
    {
        base.OnEnable();

        // Saved before zeroing so OnDisable can restore it.
        timeScaleOld = Time.timeScale;
        Time.timeScale = 0f;

        bool bgmResult = N5SoundManager.Static.IsEnableMusic();
        toggleBGM_On.isOn = bgmResult;
        // Each pair is set as opposites so exactly one toggle of the pair shows the current
        // setting.
        toggleBGM_Off.isOn = !bgmResult;

        bool fxSoundResult = N5SoundManager.Static.IsEnableEffect();
        toggleFxSound_On.isOn = fxSoundResult;
        toggleFxSound_Off.isOn = !fxSoundResult;

        N5SceneManager.Static.RegisterClose(ON_CLICK_CLOSE);

        LsAdHelper.Static.ShowBanner();        
    }

    protected override void OnDisable()
    {
        // Unregisters before base.OnDisable removes the popup from the open list.
        N5SceneManager.Static.UnregisterClose(ON_CLICK_CLOSE);

        base.OnDisable();

        // The restored scale never drops below 1: a saved 0.5 or 0 becomes 1, while a saved 2
        // stays 2.
        Time.timeScale = timeScaleOld >= 1f ? timeScaleOld : 1f;

        LsAdHelper.Static.HideBanner();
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

    public void ON_CLICK_CLOSE()
    {
        this.gameObject.SetActive(false);
    }

    public void ON_CLICK_CONTINUE()
    {
        this.gameObject.SetActive(false);
    }

    public void ON_CLICK_EXIT()
    {
        LsAdHelper.Static.PlayAdsAdMob( CallbackAdsFinished );
    }

    System.Collections.IEnumerator CoroutineAdsFinished()
    {
        yield return null;

        LsEventListener.Broadcast( "EVENT_GOTO_IDLE" );
        this.gameObject.SetActive( false );
    }

    public void CallbackAdsFinished( bool isComplete )
    {
        // An ad that does not complete leaves the popup open and changes nothing.
        if( isComplete == true )
        {
            StartCoroutine( "CoroutineAdsFinished" );
            return;            
        }
    }
}
