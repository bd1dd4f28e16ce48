/*
 * Owns every music and effect AudioSource. Awake adds one source per assigned clip, looping only
 * the music, then restores the music and effect switches from PlayerPrefs, which default to on.
 * Other code plays or stops sounds by broadcasting events that carry a SOUND_FX or SOUND_BGM
 * value, used directly as the array index. Turning music off pauses the music sources rather than
 * stopping them, and the effect switch is passed to N5SoundControl listeners by broadcast.
 */
using UnityEngine;

public class N5SoundManager : MonoBehaviour
{
    public AudioClip[] arrayBGM;
    public AudioClip[] arrayFx;

    private AudioSource[] arrayComponentBGM;
    private AudioSource[] arrayComponentFx;
    private bool enableEffect = true;
    private bool enableMusic = true;

    public static N5SoundManager Static = null;
    
    public bool IsEnableMusic()
    {
        return enableMusic;
    }
    public bool IsEnableEffect()
    {
        return enableEffect;
    }

    public void EnableMusic(bool inEnable)
    {
        enableMusic = inEnable;
        PlayerPrefs.SetInt("ENABLE_MUSIC", enableMusic == false ? 0 : 1);

        foreach (AudioSource audioSource in arrayComponentBGM)
        {
            // Pause and UnPause keep each track's position, so re-enabling music resumes where it
            // left off.
            if (enableMusic == true)
                audioSource.UnPause();
            else
                audioSource.Pause();
        }
    }
    public void EnableEffect(bool inEnable)
    {
        enableEffect = inEnable;
        PlayerPrefs.SetInt("ENABLE_EFFECT_SOUND", enableEffect == false ? 0 : 1);

        LsEventListener.Broadcast("EVENT_FX_SOUND_PAUSE", !inEnable);
    }

    void Awake()
    {
        Static = this;

		LsEventListener.AddListener("EVENT_PLAY_SOUND_FX", this);
		LsEventListener.AddListener("EVENT_PLAY_SOUND_BGM", this);
		LsEventListener.AddListener("EVENT_STOP_SOUND_BGM", this);

        arrayComponentBGM = new AudioSource[arrayBGM.Length];
        arrayComponentFx = new AudioSource[arrayFx.Length];

        for (int i = 0; i < arrayComponentBGM.Length; ++i)
        {
            arrayComponentBGM[i] = gameObject.AddComponent<AudioSource>();
            arrayComponentBGM[i].clip = arrayBGM[i];
            arrayComponentBGM[i].loop = true;
            arrayComponentBGM[i].playOnAwake = false;
        }
        for (int i = 0; i < arrayComponentFx.Length; ++i)
        {
            arrayComponentFx[i] = gameObject.AddComponent<AudioSource>();
            arrayComponentFx[i].clip = arrayFx[i];
            arrayComponentFx[i].loop = false;
            arrayComponentFx[i].playOnAwake = false;
        }

        // These reads must follow the source creation above, because EnableMusic iterates the
        // music sources.
        enableMusic = PlayerPrefs.GetInt("ENABLE_MUSIC", 1) == 1;
        enableEffect = PlayerPrefs.GetInt("ENABLE_EFFECT_SOUND", 1) == 1;

        EnableMusic(enableMusic);
        EnableEffect(enableEffect);
    }

    void OnDestroy()
    {
		LsEventListener.RemoveListener(this);
        Static = null;
    }

    void EVENT_PLAY_SOUND_FX(SOUND_FX inFx)
    {
        if (enableEffect == false)
        {
            return;
        }

        // The bound is the enum's END, not the array length, so arrayFx needs at least as many
        // clips as SOUND_FX has values below END.
        if ((int)inFx >= 0 && (int)inFx < (int)SOUND_FX.END)
        {
            // Stopping first restarts a clip that is still playing from its beginning.
            arrayComponentFx[(int)inFx].Stop();
            arrayComponentFx[(int)inFx].Play();
        }
    }
    void EVENT_PLAY_SOUND_BGM(SOUND_BGM inBGM)
    {
        if ((int)inBGM >= 0 && (int)inBGM < (int)SOUND_BGM.END)
        {
            arrayComponentBGM[(int)inBGM].Play();
            if (enableMusic == false)
            {
                // Starting and then pausing leaves the track ready, so a later EnableMusic(true)
                // resumes it.
                arrayComponentBGM[(int)inBGM].Pause();
            }
        }
    }
    void EVENT_STOP_SOUND_BGM(SOUND_BGM inBGM)
    {
        if ((int)inBGM >= 0 && (int)inBGM < (int)SOUND_BGM.END)
        {
            arrayComponentBGM[(int)inBGM].Stop();
        }
    }
}
