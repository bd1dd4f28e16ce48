/*
 * Keeps one object alive for the whole run that sets the frame rate and resolution, loads the
 * chosen language and owns the single GameSaveData the rest of the game reads and writes. Awake
 * prepares the encryption keys and language, Start then loads saved progress and records into
 * saveData, and OnDestroy writes progress back. Cloud backup and restore go through LsGPGS and
 * always end by broadcasting EVENT_BACKUP_SAVE or EVENT_BACKUP_LOAD with a success flag, even when
 * no network call was made. It also runs timed slow motion and checks that unlock skills by guide
 * counts or princess level.
 */
using UnityEngine;
using System;
using System.Collections;

public class N5Application : MonoBehaviour {
	public const int APP_SCREEN_WIDTH = 720;
	public const int APP_SCREEN_HEIGHT = 1280;

	public static N5Application Static;
	bool clearedPlayerPref = false;
	public GameSaveData saveData { get; set; }

	bool onSlowTime = false;

	public static Vector2 ScreenRatioInEditor ()
	{
		// Scale of the real screen against the 720x1280 design size; on a 1080x1920 screen this
		// returns (1.5, 1.5).
		return new Vector2 (Screen.width / (float)APP_SCREEN_WIDTH, Screen.height / (float)APP_SCREEN_HEIGHT);
	}

	// Use this for initialization
	void Awake ()
	{
		Application.targetFrameRate = 60;

		// The keys are assigned in Awake so they are in place before Start calls Load and any
		// encrypted pref is read.
		EncryptedPlayerPrefs.keys = new string[] {
			"KEY_PLACEHOLDER_1",
			"KEY_PLACEHOLDER_2",
			"KEY_PLACEHOLDER_3",
			"KEY_PLACEHOLDER_4",
			"KEY_PLACEHOLDER_5",
			"KEY_PLACEHOLDER_6",
			"KEY_PLACEHOLDER_7"
		};

		Screen.SetResolution (APP_SCREEN_WIDTH, APP_SCREEN_HEIGHT, true);

		// Static is published before other objects' Start runs, so they can reach this instance
		// from there; OnDestroy sets it back to null.
		Static = this;
		var language = PlayerPrefs.GetInt ("LANGUAGE", -1);
		// -1 is the default for a missing key and means no language was stored yet, so Chinese is
		// chosen and written back; later launches take the else branch.
		if (language < 0) {
			N5Data.Static.languageSelected = SystemLanguage.Chinese;	// 기본 중국어
			PlayerPrefs.SetInt ("LANGUAGE", (int)N5Data.Static.languageSelected);
		} else {
			N5Data.Static.languageSelected = (SystemLanguage)language;
		}
		saveData = new GameSaveData ();

		DontDestroyOnLoad (this.gameObject);
	}

	void OnDestroy ()
	{
		// Progress is written on teardown unless clearedPlayerPref is true.
		if (clearedPlayerPref == false) {
			Save ();
		}
		Static = null;
	}
	
	// Use this for initialization
	IEnumerator Start ()
	{
		Debug.Log ("Current Unity version is UNITY_5_3_OR_NEWER");
		// Both calls fill the saveData created in Awake, so Awake must have run first.
		Load (null);
		LoadGaemeRecent ();
		yield return new WaitForSeconds (1);
	}

	void OnApplicationPause (bool pauseStatus)
	{
	}

	protected void FBInitCallback ()
	{
		Debug.Log ("FB.Init() completed.");
	}

	void Update ()
	{
	}

	public void Save ()
	{
		
		saveData.SaveToPlayerPrefs ();
	}

	public void BackupToCloud ()
	{
		// When offline or not logged in, failure is reported at once through
		// delegateGameSave(false), so EVENT_BACKUP_SAVE listeners still get an answer.
		if (LsGPGS.Static.isLogined && Application.internetReachability != NetworkReachability.NotReachable) {

			// Binary으로 바꾸는
			byte[] data = System.Text.Encoding.Default.GetBytes (saveData.DataToString ());

			if (LsGPGS.Static && LsGPGS.Static.isLogined) {
				// inAckEvent가 성공이냐 실패냐로 알려줌
				LsGPGS.Static.SavedGame ("N05_savedata", data, delegateGameSave);
			}
		} else {
			delegateGameSave (false);
		}
	}

	IEnumerator CoroutineBackupIOS ()
	{
		// FOR TEST
		yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 3.5f));
	}

	// CLOUD로 부터 DATA를 FETCH
	public void RestoreFromCloud ()
	{
		if (LsGPGS.Static.isLogined && Application.internetReachability != NetworkReachability.NotReachable) {
			if (LsGPGS.Static && LsGPGS.Static.isLogined) {
				LsGPGS.Static.OpenGame ("N05_savedata", delegateGameLoad);
			}
		} else {
			// A null array is the failure signal that delegateGameLoad turns into
			// EVENT_BACKUP_LOAD with false.
			delegateGameLoad (null);
		}
	}

	IEnumerator CoroutineRestoreIOS ()
	{
		// FOR TEST
		yield return new WaitForSeconds (UnityEngine.Random.Range (2f, 3.5f));
	}

	public void SaveGameRecent ()
	{
		saveData.SaveGameRecent ();
	}

	public void delegateGameSave (bool success)
	{
		Debug.LogWarning ("delegateGameSave - Success - " + success.ToString ());
		LsEventListener.Broadcast ("EVENT_BACKUP_SAVE", success);
	}

	public void Load (Action<GameSaveData> inCallback)
	{
		saveData.LoadFromPlayerPrefs ();
		if (inCallback != null) {
			inCallback (saveData);
		}
	}

	// 게임 최고기록을 플레이어프렙에서 가져오기
	public void LoadGaemeRecent ()
	{
		saveData.LoadGameRecent ();
	}

	public void delegateGameLoad (byte[] arrayData)
	{
		if (arrayData != null) {

			// 성공했으므로 byte[]를 string json 포맷형태로 변환
			string dataString = System.Text.Encoding.Default.GetString (arrayData);

			// The broadcast flag comes from StringToData, so a download that fails to parse still
			// reports false.
			bool isSuccess = saveData.StringToData (dataString);
			LsEventListener.Broadcast ("EVENT_BACKUP_LOAD", isSuccess);
		} else {
			// arrayData가 null이면 실패했다
			Debug.LogWarning ("delegateGameLoad - Fail");
			LsEventListener.Broadcast ("EVENT_BACKUP_LOAD", false);
		}
	}

	public IEnumerator WaitforSecondUnscaled (float inTime)
	{
		float timeAccum = 0;
		// Counts unscaled time, so the wait lasts inTime real seconds even while timeScale is 0 or
		// slowed.
		while (timeAccum < inTime) {
			timeAccum += Time.unscaledDeltaTime;
			yield return null;
		}
	}

	public bool IsDoneTip ()
	{
		return saveData.doneTip >= 1;
	}

	public void DoneTip ()
	{
		saveData.doneTip++;
		Save ();
	}

	public void SlowTime (float inDuration, float inTimeScale)
	{
		// onSlowTime blocks overlapping slowdowns; a call made during one is dropped, not queued.
		if (false == onSlowTime) {
			StartCoroutine (CoroutineSlowTime (inDuration, inTimeScale));
		}
	}

	public IEnumerator CoroutineSlowTime (float inDuration, float inTimeScale)
	{
		onSlowTime = true;
		float timeScaleOld = Time.timeScale;
		Time.timeScale = inTimeScale;

		// 실제시간이 늘어나는 건 막기 위하여 realtimeSinceStart를 사용한다
		float timeStart = Time.realtimeSinceStartup;
		// Waits on realtimeSinceStartup, so the duration is not stretched by the lowered
		// timeScale.
		while (Time.realtimeSinceStartup - timeStart < inDuration) {
			yield return null;
		}

		// A previous scale below 1 is not restored: for example, 0.5 before the call becomes 1
		// afterwards.
		Time.timeScale = timeScaleOld >= 1 ? timeScaleOld : 1;
		onSlowTime = false;
	}

	public bool CanUseMetho ()
	{
		// Metho opens once its guide was shown at least displayMethoUseGuideCount times, or from
		// princess level 4.
		return saveData.guideUseMethoDisplay >= N5Config.Static.displayMethoUseGuideCount || N5Inven.Static.princessLevel > 3;
	}

	public bool CanUseSpear ()
	{
		// Spear opens after its guide count is reached, or from princess level 2.
		return saveData.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount || N5Inven.Static.princessLevel > 1;
	}

	public bool CanManageKnight ()
	{
		return saveData.guideKnightManageRemoveDisplay >= N5Config.Static.displayKnightManageGuideCount;
	}

	public bool CanUseManageKnight ()
	{
		return saveData.guideUseKnightManageDisplay >= N5Config.Static.displayKnightManageUseGuideCount || N5Inven.Static.princessLevel > 1;
	}
}
