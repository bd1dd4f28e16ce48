/*
 * Keeps the AudioSource on this object in step with the sound manager's effect setting. On enable
 * it copies IsEnableEffect, and on the EVENT_FX_SOUND_PAUSE broadcast it disables or re-enables
 * the source.
 */
using UnityEngine;

public class N5SoundControl : MonoBehaviour
{
    private bool isPaused = false;
    private AudioSource audioSource;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_FX_SOUND_PAUSE", this);
	}
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
    }

    void OnEnable()
    {
        if (N5SoundManager.Static)
        {
            bool isEnableFx = N5SoundManager.Static.IsEnableEffect();
            GetComponent<AudioSource>().enabled = isEnableFx;
        }
    }

    void EVENT_FX_SOUND_PAUSE(bool isPause)
    {
        audioSource = gameObject.gameObject.GetComponent<AudioSource>();
        if (audioSource)
        {
            // True disables the source; N5SoundManager.EnableEffect sends the negation of its
            // effect flag.
            audioSource.enabled = isPause == false;
        }
    }
}
