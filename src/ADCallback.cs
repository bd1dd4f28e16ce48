/*
 * Keeps one persistent object that forwards ad, exit, privacy and feedback requests to the current
 * Android activity. Each ad request stores one callback, which the host's later reply invokes with
 * true. The activity is fetched in Start, so calls need Start to have run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ADCallback : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; later copies destroy themselves.
	/// </summary>
	public static ADCallback instance;
	/// <summary>
	/// Shared by both ad kinds; each request replaces it.
	/// </summary>
	public Action<bool> callbackPlayAds;

	private AndroidJavaClass mAndroidJavaClass;

	private AndroidJavaObject mAndroidJavaObject;

	private void Awake()
	{
		if (instance)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
	}

	private void Start()
	{
		mAndroidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		mAndroidJavaObject = mAndroidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
	}

	public void PlayAds(Action<bool> inCallback)
	{
		callbackPlayAds = inCallback;
		// The string arguments name this object and its reward handler for the reply.
		mAndroidJavaObject.Call("ShowRewardVideo", "ADCallback", "HandleOtherRewardRewarded", "");
	}

	public void playInterstitial(Action<bool> inCallback)
	{
		callbackPlayAds = inCallback;
		mAndroidJavaObject.Call("ShowInterstitialVideo");
	}

	/// <summary>
	/// Stores no callback, so the reply repeats no earlier reward.
	/// </summary>
	public void playInterstitial()
	{
		playInterstitial(null);
	}

	public void HandleOtherInterstitialClosed()
	{
		if (callbackPlayAds != null)
			callbackPlayAds(true);
	}

	public void HandleOtherRewardClosed()
	{
	}

	public void HandleOtherRewardRewarded()
	{
		callbackPlayAds(true);
	}

	public void exitgame()
	{
		mAndroidJavaObject.Call("ExitGame");
	}

	public void ShowMSG(string smg)
	{
	}

	public void moregame()
	{
	}

	public void privacy()
	{
		mAndroidJavaObject.Call("privacy");
	}

	public void feedback()
	{
		mAndroidJavaObject.Call("feedback");
	}
}
