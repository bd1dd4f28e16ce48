/*
 * Gives the scene one ad entry point through the static Static reference, which Awake sets and
 * OnDestroy clears. Rewarded and interstitial requests, with the caller's completion callback, go
 * to an ADCallback component on a GameObject named "ADCallback". That object is looked up by name
 * on every call. The banner methods here only set or clear the bannerLoaded flag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Object = System.Object;
using Debug = UnityEngine.Debug;

public class LsAdHelper : MonoBehaviour
{
	const string appId_UnityAds = "YOUR_UNITY_ADS_GAME_ID_ANDROID";
	const string appId_UnityAdsIOS = "YOUR_UNITY_ADS_GAME_ID_IOS";
	const string zoneId_UnityAds = null;
	const string appId_Vungle = "YOUR_VUNGLE_APP_ID_ANDROID";
	const string appId_VungleIOS = "YOUR_VUNGLE_APP_ID_IOS";

	const string constAdmobIdInterstitial = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	const string constAdmobIdBanner = "YOUR_ADMOB_BANNER_UNIT_ID";

	private List<Action> listPlayMethod = new List<Action>();
	bool isReadyBungle = false;

	public Action<bool> callbackPlayAds;

	private bool bannerLoaded = false;
	private int playCount = 0;
	private int playCountAdMob = 0;
	private Action<bool> callbackAdmobClosed;
	[HideInInspector] public bool adMobRequested;

	/// <summary>
	/// Holds the most recently awakened instance, and is null after it is destroyed.
	/// </summary>
	public static LsAdHelper Static;

	void Awake()
	{
		Static = this;
	}

	void OnDestroy()
	{
		Static = null;
	}

	void Start()
	{
	}

	public bool IsThereAds()
	{
		return true;
	}

	public void PlayAds(Action<bool> inCallback)
	{
		callbackPlayAds = inCallback;
		// GameObject.Find returns null when no active object has this name, so an active
		// ADCallback object must exist before any play call.
		UnityEngine.GameObject g = UnityEngine.GameObject.Find("ADCallback");
		ADCallback a = g.GetComponent<ADCallback>();
		a.PlayAds(inCallback);
	}

	Dictionary<string, object> dicOption = new Dictionary<string, object>();

	public void PlayAdsAdMob(Action<bool> inCallback)
	{
		// Because interval is fixed at 1, ShowAdmob is always called. The branch that reports
		// success to the callback at once is not taken.
		int interval = 1;

		callbackPlayAds = inCallback;

		if (interval != 0)
		{
			ShowAdmob(inCallback);
		}
		else if (inCallback != null)
			inCallback(true);

		playCountAdMob++;
	}

	void Play_Vungle()
	{
		dicOption.Clear();
		dicOption.Add("incentivized", true);
	}

	void Play_UnityAds()
	{
	}

	void EventAdmobClosed(object sender, EventArgs args)
	{
	}

	void EventAdmobLoaded(object sender, EventArgs args)
	{
		// Clears the pending-request flag once an ad has loaded.
		adMobRequested = false;
	}

	void LoadBanner()
	{
		bannerLoaded = true;
	}

	public void ShowBanner()
	{
	}

	public void HideBanner()
	{
	}

	public void DestroyBanner()
	{
		bannerLoaded = false;
	}

	public void RequestAdmob()
	{
	}

	public void ShowAdmob(Action<bool> inCallback)
	{
		callbackAdmobClosed = inCallback;

		UnityEngine.GameObject g = UnityEngine.GameObject.Find("ADCallback");
		ADCallback a = g.GetComponent<ADCallback>();
		a.playInterstitial(inCallback);
	}

	public void ShowInterstitial()
	{
		// Calls playInterstitial without an argument, so no completion callback is supplied.
		UnityEngine.GameObject g = UnityEngine.GameObject.Find("ADCallback");
		ADCallback a = g.GetComponent<ADCallback>();
		a.playInterstitial();
	}
}
