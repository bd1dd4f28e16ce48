/*
 * Drives the loading screen. It shows progress from events, waits for N5Data to finish loading the
 * game data, then waits until neither the deactive canvas nor the update canvas is showing before
 * calling N5SceneManager to load. Awake registers this component for four events named like the
 * handler methods below, and OnDestroy removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class N5Loading : MonoBehaviour
{
    public Image imageLoading;
    public Image imageLogoChn;
    public Image imageLogo;
    public Image imageLogoKor;
    public Image imageLogoJpn;
    public GameObject canvasUpdate;
    public GameObject canvasDeactive;
    public Text textUpdateTitle;
    public Text textUpdateDesc;
    public Image imageReadProgress;
    public Button privacy;
    public Button feedback;

    static AndroidJavaClass mAndroidJavaClass;
    static AndroidJavaObject mAndroidJavaObject;

    void Awake()
    {
        LsEventListener.AddListener("EVENT_LOADING_PROGRESS", this);
        LsEventListener.AddListener("EVENT_UPDATE_APP", this);
        LsEventListener.AddListener("EVENT_DEACTIVE_APP", this);
        LsEventListener.AddListener("EVENT_READ_TABLE", this);
    }

    void OnDestroy()
    {
        LsEventListener.RemoveListener(this);
    }

    IEnumerator Start()
    {
        // ADCallback is looked up by object name on each click, not when the listeners are added.
        privacy.GetComponent<Button>().onClick.AddListener(() => { GameObject.Find("ADCallback").GetComponent<ADCallback>().privacy(); });
        feedback.GetComponent<Button>().onClick.AddListener(() => { GameObject.Find("ADCallback").GetComponent<ADCallback>().feedback(); });
        imageLogo.gameObject.SetActive(false);
        imageLogoKor.gameObject.SetActive(false);
        imageReadProgress.fillAmount = 0f;

        imageLogoChn.gameObject.SetActive(true);

        // Waits for the whole data-loading coroutine to finish.
        yield return StartCoroutine(N5Data.Static.LoadGameData());
        Debug.LogWarning("StartCoroutine(N5Data.Static.LoadGameData()) - Done");

        // Events can turn these canvases on during loading, and the scene load starts only once
        // both are inactive; for the update canvas that happens through ON_CLICK_UPDATE_NO.
        while (canvasDeactive.activeSelf)
        {
            yield return null;
        }

        while (canvasUpdate.activeSelf)
        {
            yield return null;
        }

        Debug.LogWarning("StartCoroutine(N5Data.Static.LoadGameData()) - Load");
        N5SceneManager.Static.Load();
        yield return null;
    }

    /// <summary>
    /// EVENT_LOADING_PROGRESS fills imageLoading and EVENT_READ_TABLE fills imageReadProgress, both
    /// on the Image fill scale of 0 to 1.
    /// </summary>
    void EVENT_LOADING_PROGRESS(float inProgress)
    {
        imageLoading.fillAmount = inProgress;
    }

    void EVENT_UPDATE_APP()
    {
        canvasUpdate.SetActive(true);
    }

    void EVENT_DEACTIVE_APP()
    {
        canvasDeactive.SetActive(true);
    }

    void EVENT_READ_TABLE(float percent)
    {
        imageReadProgress.fillAmount = percent;
    }

    public void ON_CLICK_UPDATE_YES()
    {
    }

    public void ON_CLICK_UPDATE_NO()
    {
        // Hiding the canvas lets the wait loop in Start move on to the scene load.
        canvasUpdate.SetActive(false);
    }

    public void ON_CLICK_DEACTIVE_APP()
    {
    }
}
