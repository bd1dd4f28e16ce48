/*
 * Runs scene transitions and Escape-key handling as a singleton reached through Static. A
 * full-screen image fades from opaque to clear on start and after each load. Load waits for any
 * running fade, loads the S2_Play scene asynchronously with activation held back, and reports
 * progress for about two seconds. It then fades out, fades in and lets the scene activate. The
 * onFading flag is shared by the fade and load coroutines so a load never overlaps a running fade.
 * Panels add close callbacks with RegisterClose, and Escape calls the most recently registered
 * one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;

public class N5SceneManager : LsState<N5SceneManager.Scene>
{
	public enum Scene
	{
		S0_LOBBY,
		S1_LOAD,
		S2_PLAY,
		END
	}

	public Image imageFade;
	public float timeFade = 0.5f;
    public int startWave = 1;

	public Scene sceneCurrent;
    public bool isRestart = true;
	public bool protectESC = false;
	
	public static N5SceneManager Static = null;

	private bool onFading = false;
	private Color colorFade;
	private List<Action> listCloseFunction = new List<Action>();

	void Awake()
	{
		Static = this;

        // N5Config.Static must already exist when this Awake runs.
        startWave = N5Config.Static.startWave;
	}

	IEnumerator Start()
	{
		// Sizing the fade image to the screen in pixels makes it cover the whole view before the
		// first fade.
		imageFade.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		colorFade = imageFade.color;

		yield return null;

		Fadein();
	}

	void OnDestroy()
	{
		Static = null;
	}
	
	void Update()
	{
        if (protectESC == true)
        {
            return;
        }

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (N5GameMaster.Static == null)
			{
				return;
			}

			if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.ON_GAME)
			{
				// Calling the top callback does not remove it; the callback must call
				// UnregisterClose itself, or the next Escape calls it again.
				if (listCloseFunction.Count > 0)
				{
					listCloseFunction[listCloseFunction.Count - 1]();
				}
				else
				     if (N5GameMaster.Static)
				{
					N5GameMaster.Static.pauseRoot.SetActive( true );
				}
            }
            else if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.IDLE)
            {
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                }
                else
                {
                    LsEventListener.Broadcast("EVENT_UI_EXIT");
                }
            }
            else if (N5GameMaster.Static.GetState() == N5GameMaster.GameState.READY)
            {
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                }
            }
        }
	}

	public void Load()
	{
		StartCoroutine(CoroutineLoadScene());
	}

	public void RegisterClose( Action inAction )
	{
		// Duplicates are ignored, so a handler sits in the list at most once and a single
		// UnregisterClose removes it.
		if (listCloseFunction.Contains(inAction) == false)
		{
			listCloseFunction.Add(inAction);
		}
	}
	public void UnregisterClose( Action inAction )
	{
		if (listCloseFunction.Contains(inAction) == true)
		{
			listCloseFunction.Remove(inAction);
		}
	}

	public void UnregisterCloseAll()
	{
		listCloseFunction.Clear();
	}

	public void Fadein()
	{
		StartCoroutine( CoroutineFadein() );
	}
	public void Fadeout()
	{
		StartCoroutine( CoroutineFadeout() );
	}

	IEnumerator CoroutineLoadScene()
	{
		Debug.LogWarning(1);

		while( onFading == true )
		{
			yield return null;
		}

		Debug.LogWarning(2);
		AsyncOperation async = SceneManager.LoadSceneAsync("S2_Play");
		// Holding activation keeps the current scene on screen until the fade-out below has
		// finished.
		async.allowSceneActivation = false;

		LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", async.progress);

		yield return true;

		Debug.LogWarning(3);
		// The bar fills over roughly two seconds of real time: after 1.0 s it reports about 0.5,
		// and 1.0 is sent once the loop ends.
		float loadingTime = UnityEngine.Random.Range(2.00f, 2.01f);
		float startTime = Time.realtimeSinceStartup;
		while( (Time.realtimeSinceStartup - startTime) <= loadingTime )
		{
			LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", (Time.realtimeSinceStartup - startTime) / loadingTime);
			yield return null;
		}

		Debug.LogWarning(4);
		LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", 1.0f);
		yield return null;

		Debug.LogWarning(5);
		Fadeout();
		while( onFading == true )
		{
			yield return null;
		}

		Debug.LogWarning(5);
		Fadein();
		async.allowSceneActivation = true;
	}
	IEnumerator CoroutineFadein()
	{
		onFading = true;

		imageFade.enabled = true;
		Color colorCurrent = colorFade;
		colorCurrent.a = 1.0f;
		imageFade.color = colorCurrent;

		// Real time is used so the fade still advances when Time.timeScale is 0. With timeFade
		// 0.5, a 1/60 s frame lowers alpha by about 0.033, so the fade takes about 30 frames.
		float prevTime = Time.realtimeSinceStartup;
		while (true)
		{
			float deltaTime = Time.realtimeSinceStartup - prevTime;
			colorCurrent.a -= deltaTime / timeFade;
			imageFade.color = colorCurrent;

			if (colorCurrent.a < 0.01f)
			{
				break;
			}

			prevTime = Time.realtimeSinceStartup;
			yield return null;
		}

		imageFade.enabled = false;

		yield return null;

        // onFading stays true until the data read finishes, so a pending Load also waits for it.
        yield return StartCoroutine(N5Data.Static.CoroutineReadData(false));

		onFading = false;
	}

	IEnumerator CoroutineFadeout()
	{
		onFading = true;

		imageFade.enabled = true;
		Color colorCurrent = colorFade;
		colorCurrent.a = 0.0f;
		imageFade.color = colorCurrent;

		float prevTime = Time.realtimeSinceStartup;

		while (true)
		{
			float deltaTime = Time.realtimeSinceStartup - prevTime;
			colorCurrent.a += deltaTime / timeFade;
			imageFade.color = colorCurrent;

			if (colorCurrent.a > 0.99f)
			{
				break;
			}

			prevTime = Time.realtimeSinceStartup;
			yield return null;
		}

		yield return new WaitForSeconds(0.1f);

		colorCurrent.a = 1.0f;

		onFading = false;
	}
}
