/*
 * Wraps the Google Play Games plugin behind Unity's Social API as a single scene instance
 * reachable through Static. Awake activates the platform once; Login starts authentication, and a
 * successful LoginCallBack caches the player's achievements, which the progress reporters then
 * check before sending. After a return from an external service screen, OnApplicationPause
 * re-checks authentication and records a sign-out in PlayerPrefs. Cloud save and load each run as
 * a chain of plugin callbacks that ends in the caller's delegate, with the pending data and
 * delegates kept in fields between steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.SocialPlatforms;

using GooglePlayGames.BasicApi.SavedGame;

public class LsGPGS : MonoBehaviour {

	private	const		string	constGamecenterLeaderboardId				= "grp._best_score";
	private	const		string	constGamecenterLeaderboardChallengeStar		= "grp._challenge_diamond";
	private	const		string	constGamecenterLeaderboardChallengeGold		= "grp._challenge_gold";
	private	const		string	constGamecenterLeaderboardChallengeSilver	= "grp._challenge_silver";
	private	const		string	constGamecenterLeaderboardChallengeBronze	= "grp._challenge_bronze";
	private	const		string	constGamecenterLeaderboardChallengeNewbie	= "grp._challenge_newbie";

	private	const		string	constGoogleLeaderBoardId					= "CggInsP2ykIQAhAB";
	private	const		string	constGoogleLeaderBoardChallengeStar			= "CggInsP2ykIQAhAZ";
	private	const		string	constGoogleLeaderBoardChallengeGold			= "CggInsP2ykIQAhAV";
	private	const		string	constGoogleLeaderBoardChallengeSilver		= "CggInsP2ykIQAhAW";
	private	const		string	constGoogleLeaderBoardChallengeBronze		= "CggInsP2ykIQAhAX";
	private	const		string	constGoogleLeaderBoardChallengeNewbie		= "CggInsP2ykIQAhAY";

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no instance is alive.
	/// </summary>
	public		static		LsGPGS	Static	= null;

	private		bool		initialized;
	public		bool		isLogined{ get; set; }
	/// <summary>
	/// True while an external service screen may be showing; OnApplicationPause uses it to decide
	/// whether to re-check authentication on resume.
	/// </summary>
	private		bool		onActiveGameServiceUI;
	private		System.Action<bool>	loginCallback;

	/// <summary>
	/// Cache of the player's achievements, rebuilt by AchievementCallback; it stays empty until a
	/// sign-in succeeds.
	/// </summary>
	List<IAchievement> listAchievement		= new List<IAchievement>();

	/// <summary>
	/// Repeated calls do nothing after the first. EnableSavedGames must be in the configuration for
	/// the cloud save methods below, and Activate makes Play Games the platform behind Social,
	/// which Logout's cast relies on.
	/// </summary>
	public void Initialize()
	{
		if (initialized)
			return;
		initialized = true;

		isLogined = false;

		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();

		PlayGamesPlatform.InitializeInstance( config );
		PlayGamesPlatform.Activate();
		PlayGamesPlatform.DebugLogEnabled		= true;
	}

	/// <summary>
	/// When the player is already authenticated, no sign-in starts, so inCallback is only stored
	/// and runs on a later LoginCallBack. The screen flag is raised only with network access.
	/// </summary>
	public void Login(System.Action<bool> inCallback)
	{
		if (Social.localUser.authenticated == false)
		{
			Social.localUser.Authenticate(LoginCallBack);

			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				onActiveGameServiceUI	= true;
			}

		}

		loginCallback			= inCallback;
	}

	/// <summary>
	/// Runs the stored caller callback before the sign-in side effects; on success it also requests
	/// the achievement list to fill the cache.
	/// </summary>
	public void LoginCallBack(bool success)
	{
		isLogined				= success;

		if (loginCallback != null)
			loginCallback(isLogined);

		if (success == true)
		{
			// 로그인 성공시 로그아웃 플래그를 꺼줌
			PlayerPrefs.SetInt("STATE_LOG_OUT", 0);

			Social.LoadAchievements(AchievementCallback);
		}

		onActiveGameServiceUI  = false;
	}

	/// <summary>
	/// Unity runs this pause message as a coroutine because it returns IEnumerator.
	/// </summary>
	IEnumerator OnApplicationPause(bool pause)
	{
		Debug.LogWarning("OnApplicationPause - " + pause);

		if(pause == false)
		{
			// Only a resume from a service screen triggers the check, and the flag is cleared
			// first so one resume checks once.
			if(onActiveGameServiceUI == true)
			{
				Debug.LogWarning("OnApplicationPause - " + 1);
				onActiveGameServiceUI	= false;

				// Waits five frames after resume before reading the authentication state.
				yield return null;
				yield return null;
				yield return null;
				yield return null;
				yield return null;

				// A player who signed out inside the service screen is marked logged out here, and
				// the PlayerPrefs flag that a successful sign-in resets to 0 is set to 1.
				if (Social.localUser.authenticated == false)
				{
					Debug.LogWarning("OnApplicationPause - " + 2);
					isLogined = false;

					PlayerPrefs.SetInt("STATE_LOG_OUT", 1);
				}
			}
		}

		yield return null;
	}

	public void Logout()
	{
		if (Social.localUser.authenticated == true)
		{
			// The cast holds because Initialize activated Play Games as the Social platform.
			PlayGamesPlatform platform    = (PlayGamesPlatform)Social.Active;
			platform.SignOut();
		}

		isLogined				= false;
	}

	public void ShowLeaderboard()
	{
		Debug.LogWarning("ShowLeaderboard");

		// Raised only when signed in, so closing the screen while signed out does not mark a
		// sign-out.
		onActiveGameServiceUI	= Social.localUser.authenticated;

		Social.ShowLeaderboardUI();
	}

	public void ShowAchievement()
	{
		Debug.LogWarning("ShowAchievement");

		onActiveGameServiceUI	= Social.localUser.authenticated;

		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Rebuilds the cache from scratch and skips entries the list already contains.
	/// </summary>
	public void AchievementCallback(IAchievement[] arrayAchievement)
	{
		listAchievement.Clear();

		foreach(var achievement in arrayAchievement)
		{
			if (listAchievement.Contains(achievement) == false)
				listAchievement.Add(achievement);
		}
	}

	public Texture2D GetProfileImage()
	{
		if (Social.localUser.authenticated == true)
		{
			return Social.localUser.image;
		}

		return null;
	}

	public string GetProfileName()
	{
		if (Social.localUser.authenticated == true)
		{
			return Social.localUser.userName;
		}

		return null;
	}

	/// <summary>
	/// Each ReportScore method sends silently nothing while isLogined is false; otherwise the
	/// result is only logged.
	/// </summary>
	public void ReportScore(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardId;

		Social.ReportScore(inScore, strkey,(bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// Same as ReportScore, but posts to the Star challenge board.
	/// </summary>
	public void ReportScoreChallengeStar(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardChallengeStar;

		Social.ReportScore(inScore, strkey, (bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// Same as ReportScore, but posts to the Gold challenge board.
	/// </summary>
	public void ReportScoreChallengeGold(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardChallengeGold;

		Social.ReportScore(inScore, strkey, (bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// Same as ReportScore, but posts to the Silver challenge board.
	/// </summary>
	public void ReportScoreChallengeSilver(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardChallengeSilver;

		Social.ReportScore(inScore, strkey, (bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// Same as ReportScore, but posts to the Bronze challenge board.
	/// </summary>
	public void ReportScoreChallengeBronze(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardChallengeBronze;

		Social.ReportScore(inScore, strkey, (bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// Same as ReportScore, but posts to the Newbie challenge board.
	/// </summary>
	public void ReportScoreChallengeNewbie(int inScore)
	{
		if (isLogined == false)
			return;

		string	strkey	= constGoogleLeaderBoardChallengeNewbie;

		Social.ReportScore(inScore, strkey, (bool success) => {
			if (success == true)
			{
				Debug.Log("ReportScore Success.. - " + inScore);
			}
			else
			{
				Debug.Log("ReportScore Fail..");
			}
		});
	}

	/// <summary>
	/// True only for an achievement that is in the cache and not yet completed. With an empty cache
	/// every id is rejected, so no progress is sent before the achievement list loads.
	/// </summary>
	private bool IsValidAchievement(string achievementId)
	{
		bool	result	= false;

		foreach(var achievement in listAchievement)
		{
			if(achievement.id == achievementId && achievement.completed == false)
			{
				return true;
			}
		}

		return result;
	}

	/// <summary>
	/// Each block turns the stage into a percentage of its own target and caps it at 100. For
	/// example, stage 25 gives 250 (capped to 100) against target 10, 50 against target 50, and
	/// 12.5 against target 200. Completed achievements are skipped.
	/// </summary>
	public void ReportAchievementStage(int inStage)
	{
		if (isLogined == false)
			return;

		if (IsValidAchievement("CggInsP2ykIQAhAC") == true)
		{
			// The float literals widen to double, so the division stays fractional.
			double progress			= ((double)inStage / 10.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAC", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAD") == true)
		{
			double progress			= ((double)inStage / 50.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAD", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAE") == true)
		{
			double progress			= ((double)inStage / 100.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAE", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAF") == true)
		{
			double progress			= ((double)inStage / 200.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAF", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAG") == true)
		{
			double progress			= ((double)inStage / 300.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAG", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAQ") == true)
		{
			double progress			= ((double)inStage / 400.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAQ", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAR") == true)
		{
			double progress			= ((double)inStage / 500.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAR", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAS") == true)
		{
			double progress			= ((double)inStage / 600.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAS", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAT") == true)
		{
			double progress			= ((double)inStage / 700.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAT", progress, (bool success) => {
			});
		}
	}

	/// <summary>
	/// Same scheme as ReportAchievementStage with targets 10, 30, 50 and 99. For example, level 33
	/// gives 33.33 against target 99 and 110, capped to 100, against target 30.
	/// </summary>
	public void ReportAchievementLevel(int inLevel)
	{
		if (isLogined == false)
			return;

		if (IsValidAchievement("CggInsP2ykIQAhAJ") == true)
		{
			double progress			= ((double)inLevel / 10.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAJ", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAK") == true)
		{
			double progress			= ((double)inLevel / 30.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAK", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAL") == true)
		{
			double progress			= ((double)inLevel / 50.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAL", progress, (bool success) => {
			});
		}
		if (IsValidAchievement("CggInsP2ykIQAhAM") == true)
		{
			double progress			= ((double)inLevel / 99.0f) * 100.0f;

			if (progress > 100)
				progress			= 100;

			Social.ReportProgress("CggInsP2ykIQAhAM", progress, (bool success) => {
			});
		}
	}

	// save

	byte[]						arrayLoadData;
	/// <summary>
	/// Hold the pending save data and the caller's delegates between the asynchronous steps. Each
	/// call overwrites them, so they always belong to the most recent request.
	/// </summary>
	byte[]						arraySaveData;
	System.Action<bool>			delegateCallbackOnSave;
	System.Action<byte[]>		delegateCallbackOnOpen;
	float						timeSaved;

	/// <summary>
	/// Load chain: open the file (the conflicting copy with the longest play time wins), then
	/// OnSavedGameOpenedToRead, LoadGameData and OnSavedGameDataRead. The callback receives the
	/// bytes, or null if any step fails.
	/// </summary>
	public void OpenGame(string filename, System.Action<byte[]> callback)
	{
		delegateCallbackOnOpen		= callback;

		var savedGameClient			= PlayGamesPlatform.Instance.SavedGame;
		
		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(filename,
		DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToRead);
	}

	/// <summary>
	/// Save chain: open the file with the same conflict rule, then OnSavedGameOpenedToSave and
	/// SaveGame, which commits the data. The callback receives true only if both the open and the
	/// commit succeed.
	/// </summary>
	public void SavedGame(string filename, byte[] arrayData, System.Action<bool> callback)
	{
		arraySaveData			= arrayData;
		delegateCallbackOnSave	= callback;

		PlayGamesPlatform.Instance.SavedGame.OpenWithAutomaticConflictResolution(filename,
        DataSource.ReadCacheOrNetwork, ConflictResolutionStrategy.UseLongestPlaytime, OnSavedGameOpenedToSave);
	}

	private void OnSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			// The played time written is the copy's played time plus the time played since the last
			// save, so the copy saved last holds the longest played time.
			SaveGame(game, arraySaveData, game.TotalTimePlayed + System.TimeSpan.FromSeconds(Time.realtimeSinceStartup - timeSaved));
			timeSaved = Time.realtimeSinceStartup;
		}
		else
		{
			delegateCallbackOnSave.Invoke(false);
		}
	}

	/// <summary>
	/// Commits the bytes together with metadata holding the given played time and a timestamped
	/// description; the result goes to OnSavedGameWritten.
	/// </summary>
	private void SaveGame (ISavedGameMetadata game, byte[] savedData, System.TimeSpan totalPlaytime) 
	{
		var savedGameClient		= PlayGamesPlatform.Instance.SavedGame;
		
		SavedGameMetadataUpdate updatedMetadata	= new SavedGameMetadataUpdate.Builder()
			.WithUpdatedPlayedTime(totalPlaytime)
			.WithUpdatedDescription("Saved game at " + System.DateTime.Now)
			.Build();
		
		savedGameClient.CommitUpdate(game, updatedMetadata, savedData, OnSavedGameWritten );
	}

	private void OnSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		delegateCallbackOnSave.Invoke(status == SavedGameRequestStatus.Success ? true : false);
	}

	private void OnSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			LoadGameData(game);
		}
		else
		{
			delegateCallbackOnOpen.Invoke(null);
		}
	}

	private void LoadGameData (ISavedGameMetadata game)
	{
		var savedGameClient			= PlayGamesPlatform.Instance.SavedGame;
		
		savedGameClient.ReadBinaryData(game, OnSavedGameDataRead);
	}

	private void OnSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
	{
		delegateCallbackOnOpen.Invoke(status == SavedGameRequestStatus.Success ? data : null);
	}

	/// <summary>
	/// Registers the instance before Initialize, so Static is usable as soon as this object wakes.
	/// </summary>
	void Awake()
	{
		LsGPGS.Static = this;

		Initialize();
	}

	void OnDestroy()
	{
		LsGPGS.Static = null;
	}
}
