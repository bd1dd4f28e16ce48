/*
 * Start-game dialog. If the ad start stage is not past stageIntervalPlayWithAd, the game starts at
 * once and the dialog hides. Otherwise the dialog registers its close handler and checks every
 * second whether an ad can be offered. Starting immediately uses the configured start wave, but
 * shows an Admob ad first if Play already ran earlier in this run. Finishing a rewarded ad starts
 * at CalculateStartStage. Play broadcasts EVENT_START_GAME and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

public class N5UIDialogPlay : MonoBehaviour {
	public Text textPlay;

	public Text textPlayWithAd;
	public Button buttonPlayWithAd;

	public Button buttonPlayImmediately;

	public static bool oncePlayed;

	IEnumerator Start() {
		int startWave = CalculateStartStage();
		if(startWave <= N5Config.Static.stageIntervalPlayWithAd) {
			ON_CLICK_START_IMMEDIATELY();
			gameObject.SetActive(false);
		}
		else {
			N5SceneManager.Static.RegisterClose(ON_CLICK_CLOSE);

			// Checker Button
			StartCoroutine("CoroutineCheckAd");

			buttonPlayImmediately.interactable = true;
			yield return null;
		}
	}
	IEnumerator CoroutineCheckAd() {
		buttonPlayWithAd.interactable = false;
		textPlayWithAd.text = N5Data.Static.GetString(10033);
		yield return new WaitForSeconds(0.5f);

		// Holds the button state from the previous pass, so the bounce animation plays only when
		// the button turns from disabled to enabled.
		bool buttonInteracterble = false;
		while(true) {
			int startWaveTmp = CalculateStartStage();
			if(startWaveTmp > N5Config.Static.stageIntervalPlayWithAd) {
				buttonPlayWithAd.interactable = LsAdHelper.Static.IsThereAds();
				if(!buttonInteracterble && buttonPlayWithAd.interactable == true) {
					buttonPlayWithAd.transform.localScale = Vector3.one * 1.25f;
					TweenScale.Begin(buttonPlayWithAd.gameObject, 0.25f, Vector3.one).method = UITweener.Method.BounceIn;
					// For example, a start stage of 21 appends ":21" to the localized label.
					textPlayWithAd.text = string.Format(N5Data.Static.GetString(10011) + ":{0:#}", startWaveTmp);
				}
				if(buttonPlayWithAd.interactable == false) {
					textPlayWithAd.text = N5Data.Static.GetString(10034);
				}
			}
			
			buttonInteracterble = buttonPlayWithAd.interactable;
			yield return new WaitForSeconds(1);
		}
	}

	/// <summary>
	/// The game starts whether or not the ad was closed, because isClosed is not read.
	/// </summary>
	public void CallbackAdmobClosed(bool isClosed) {
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		Play();
	}
	public void ON_CLICK_START_IMMEDIATELY() {
		if(oncePlayed == true) {
			LsAdHelper.Static.ShowAdmob(CallbackAdmobClosed);
		}
		else {
			N5SceneManager.Static.startWave = N5Config.Static.startWave;
			Play();
		}
	}
	public void ON_CLICK_START_WITH_AD() {
		LsAdHelper.Static.PlayAds(CallbackAdsFinished);
	}
	public void ON_CLICK_CLOSE() {
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CLOSE);
		Destroy(gameObject);
	}
	public void CallbackAdsFinished(bool isComplete) {
		if(isComplete == true) {
			N5SceneManager.Static.startWave = CalculateStartStage();
			// If the ad is not completed, nothing happens and the dialog stays open.
			Play();
		}
	}

	void Play() {
		LsEventListener.Broadcast("EVENT_START_GAME");
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CLOSE);

		oncePlayed = true;
		Destroy(gameObject);
	}
	public static int CalculateStartStage() {
		// Integer division rounds maxWave down to a multiple of the interval, then adds 1. For
		// example, maxWave 27 with interval 10 gives 21, capped at stageMaxJump.
		int startStageFullview = N5Application.Static.saveData.maxWave / N5Config.Static.stageIntervalPlayWithAd * N5Config.Static.stageIntervalPlayWithAd + 1;
		if(startStageFullview > N5Config.Static.stageMaxJump) 
			return N5Config.Static.stageMaxJump;
		
		return startStageFullview;
	}
}
