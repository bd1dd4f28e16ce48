/*
 * Loads the game's CSV tables when the object wakes and answers typed lookups against them. Awake
 * sets the shared Static instance and creates parsers for stage, upgrade, level, language, knight,
 * boss and pet tables. Only the stage parser is loaded as a coroutine, and CoroutineReadData must
 * then run to turn its rows into stage records, wave lists and quick-mode copies before the wave
 * and stage getters can find anything. The remaining getters read single cells, parse them, and
 * fall back to -1 or another default when a value is missing. The popup methods combine flags from
 * the config object with 24-hour suppression timestamps stored in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5Data : MonoBehaviour
{
	/// <summary>
	/// The enum name, via ToString, selects the column in the language table and is appended to the
	/// event popup image URL.
	/// </summary>
	public SystemLanguage languageSelected = SystemLanguage.Chinese;

	private N5DataConfig dataConfig;
	private N5CSVParserStage dataStageTable;
	/// <summary>
	/// Holds the last non-null stage record found by GetStageDataFrom or GetWaveFromStage, which is
	/// returned when a later lookup misses. It stays null until the first hit.
	/// </summary>
	private N5CSVParserStage.Data dataStageTableRecent;
	private N5CSVParserLevel dataLevelTable;
	private N5CSVParserLanguage dataLanguage;
	private N5CSVParserKnight dataKnightTable;
	private N5CSVParserBoss dataBossTable;
	private N5CSVParserPet dataPetTable;
	private N5CSVParserUpgrade dataUpgradeTable;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy. Several methods below call through Static instead of
	/// this, so they depend on this object being the live instance.
	/// </summary>
	public static N5Data Static = null;

	void Awake()
	{
		Static = this;

		dataConfig = new N5DataConfig();

		dataStageTable = new N5CSVParserStage();
		// The stage parser's Load runs as a coroutine, so its rows may not be ready when Awake
		// returns. The other parsers' Load calls are made directly.
		StartCoroutine(dataStageTable.Load());

		dataUpgradeTable = new N5CSVParserUpgrade();
		dataUpgradeTable.Load();

		dataLevelTable = new N5CSVParserLevel();
		dataLevelTable.Load();

		dataLanguage = new N5CSVParserLanguage();
		dataLanguage.Load();

		dataKnightTable = new N5CSVParserKnight();
		dataKnightTable.Load();

		dataBossTable = new N5CSVParserBoss();
		dataBossTable.Load();

		dataPetTable = new N5CSVParserPet();
		dataPetTable.Load();
	}
    void OnDestroy()
    {
		// Clears the reference so Static does not keep pointing at a destroyed component.
		Static = null;
    }

	/// <summary>
	/// Passing immediately = true reads every row in a single frame and skips the periodic yields
	/// and progress events.
	/// </summary>
	public IEnumerator CoroutineReadData(bool immediately = false)
	{
		yield return StartCoroutine(CoroutineRead(dataStageTable, immediately));
	}

	/// <summary>
	/// Converts each raw stage row into a Data record. Each row is indexed three ways: by stage
	/// number in dicData, by wave in dicWave, and, for selected stages from 181 up, under
	/// renumbered quick-mode levels in dicDataQuick. The readDone flag makes any later call return
	/// at once.
	/// </summary>
	private IEnumerator CoroutineRead(N5CSVParserStage parser, bool immediately)
	{
		if (parser.readDone)
			yield break;

		Debug.LogWarning("Read Stage Data.");

		// Quick-mode levels are numbered from 1 in the order stages qualify, and listStageQuick
		// collects them for one quick wave.
		int levelQuick = 1;
		List<int> listStageQuick = new List<int>();

		int readCount = 0;

		// Page keys are row numbers stored as strings. A non-numeric cell in any int column throws
		// from int.Parse and ends the coroutine before readDone is set.
		foreach (string key in parser.GetPageAll().Keys)
		{
			int keyInt = int.Parse (key);
			N5CSVParserStage.Data data = new N5CSVParserStage.Data ();
			data.level = int.Parse(parser.GetString(keyInt, "Stage"));
			data.theme = int.Parse(parser.GetString(keyInt, "theme"));
			data.type = int.Parse(parser.GetString(keyInt, "stage_type"));

			data.startSpawnCount = int.Parse(parser.GetString(keyInt, "formation")); // fixed spawn
			data.prefab = parser.GetString(keyInt, "prefab");

			data.normal_min = int.Parse (parser.GetString (keyInt, "normal_mob_min"));
			data.normal_max = int.Parse (parser.GetString (keyInt, "normal_mob_max"));
			data.normalHp = int.Parse (parser.GetString (keyInt, "normal_hp"));
			
			data.prefabBoss = parser.GetString(keyInt, "prefab_boss");
			data.boss_level = int.Parse (parser.GetString (keyInt, "boss_level"));

			data.prefabBossMini = parser.GetString (keyInt, "prefab_boss_mini");
			data.bossmini_level = int.Parse (parser.GetString (keyInt, "boss_mini_level"));

			data.add_Knights_Prefab = parser.GetString (keyInt, "add_Knights_Prefab");
			data.addKnightSpawnPercent = int.Parse (parser.GetString (keyInt, "add_Knights_spwan"));
			data.addKnightSpecialSpawnPercent = int.Parse (parser.GetString (keyInt, "add_Knights_Type"));
			data.addKnightHp = int.Parse (parser.GetString (keyInt, "add_knight_hp"));

			data.jump_gold = int.Parse (parser.GetString (keyInt, "jump_gold"));
			data.waveNo = int.Parse (parser.GetString (keyInt, "wave"));
			// The invariant culture makes the decimal separator '.' whatever the device locale is.
			data.lineDuration = float.Parse (parser.GetString (keyInt, "Move_Duration"), System.Globalization.CultureInfo.InvariantCulture);
			data.boss_image = parser.GetString (keyInt, "Boss_Image");

			data.waveReward = int.Parse (parser.GetString (keyInt, "reward"));

			data.bombCount = int.Parse (parser.GetString (keyInt, "bomb_mob"));
			data.bombPrefab = parser.GetString (keyInt, "bomb_prefab");

			// When a stage number repeats, the first row is kept in dicData and later rows are
			// only logged.
			if (!parser.dicData.ContainsKey (data.level))
				parser.dicData.Add (data.level, data);
			else
				Debug.LogError ("N5CSVParserStage.Load - Redundant stage : " + data.level);

			// Stages are appended to their wave's list in row order. GetStartStageFromWave takes
			// the first entry and GetWaveLength the last, so rows need ascending stage numbers
			// within a wave.
			List<int> listStage = null;
			if(!parser.dicWave.ContainsKey(data.waveNo))
			{
				listStage = new List<int> ();
				parser.dicWave.Add (data.waveNo, listStage);
			}
			else
				listStage = parser.dicWave [data.waveNo];

			if (listStage.Contains (data.level))
				Debug.LogError ("Wave data already contains stage - " + data.waveNo + " - " + data.level);
			else
				listStage.Add (data.level);

			// The inner if is the body of this one, so both conditions must hold. For example, if
			// quickModeSkipStage is 5 and there are no bosses, stages 185 and 190 become quick
			// levels 1 and 2. The copy gets its own level, and the original record keeps its stage
			// number.
			if (data.level >= 181)
			if (data.level % N5Config.Static.quickModeSkipStage == 0 || data.boss_level > 0 || data.bossmini_level > 0)
			{
				N5CSVParserStage.Data dataQuick = new N5CSVParserStage.Data (data);

				dataQuick.level = levelQuick;

				parser.dicDataQuick.Add (dataQuick.level, dataQuick);

				listStageQuick.Add (dataQuick.level);
				levelQuick++;
			}

			// Unless immediately is set, the coroutine yields one frame per 1000 rows and
			// broadcasts progress. With 2500 rows it sends 0.4, then 0.8, then 1 at the end. The
			// cast to float keeps the division from truncating to 0.
			if(!immediately)
			if(++readCount % 1000 == 0)
			{
				yield return null;

				LsEventListener.Broadcast ("EVENT_READ_TABLE", (float)readCount / parser.GetPageAll ().Count);
			}
		}

		// The final 1 is broadcast even when no row reached a multiple of 1000.
		LsEventListener.Broadcast ("EVENT_READ_TABLE", 1f);
		yield return null;
		
		// All quick-mode stages form the single wave 1 of dicWaveQuick.
		parser.dicWaveQuick.Add (1, listStageQuick);

		// Set last, so the early exit above applies only after a full pass has completed.
		parser.readDone = true;
	}

	/// <summary>
	/// Only starts the download when the config flag is on. The popup appears only if the image
	/// download succeeds.
	/// </summary>
	public void PopupEvent(RawImage targetImage, GameObject objectPopup)
	{
		if(dataConfig.isActivePopup)
		{
			string targetURL = dataConfig.popupImageURL + N5Data.Static.languageSelected.ToString ();
			StartCoroutine (CoroutinePopupImage (targetImage, targetURL, objectPopup));
		}
	}

	public void PopupApplink(RawImage targetImage, GameObject objectPopup)
	{
		// The Texture operand uses Unity's object-to-bool conversion, which is false for a null or
		// destroyed texture.
		bool isValidPopup = dataConfig.isActiveAppLink && dataConfig.textureAppLink;

		// The stored value is a timestamp string. While it is present, the popup stays hidden
		// until more than 86400 seconds (24 hours) have passed. For example, a value stored 23
		// hours ago gives 82800 seconds and suppresses the popup.
		string noPopupTime = PlayerPrefs.GetString ("_APPLINK_NO_POPUP_24HOURS01", null);
		if(!string.IsNullOrEmpty(noPopupTime))
		{
			// DateTime.Parse throws if the stored string is not a valid date in the invariant
			// culture.
			var before = System.DateTime.Parse(noPopupTime, System.Globalization.CultureInfo.InvariantCulture);
			var diff = System.DateTime.Now - before;

			isValidPopup &= diff.TotalSeconds > 86400d;

			Debug.Log("_APPLINK_NO_POPUP_24HOURS01 - " + diff.TotalSeconds + "(86400) - " + before);
		}

		if (isValidPopup)
		{
			// The close handler is registered before the popup is shown.
			N5SceneManager.Static.RegisterClose (N5GameMaster.Static.ON_CLICK_APPLINK_CLOSE);

			targetImage.texture = dataConfig.textureAppLink;

			objectPopup.SetActive (true);
		}
	}

	/// <summary>
	/// Hides every entry first, then checks slots 3, 2 and 1 in that order. Each slot has its own
	/// config flag and its own 24-hour PlayerPrefs key, and maps to array indices 2, 1 and 0, so
	/// the array needs at least three elements. The root is activated when any slot is shown, and a
	/// close handler is registered for each shown slot.
	/// </summary>
	public void PopupNewArrive(GameObject objectNewArrivePopupRoot, GameObject[] arrayNewArrivePopup)
	{
		foreach (var newArrivePopup in arrayNewArrivePopup)
		{
			newArrivePopup.SetActive (false);
		}

		bool isValidPopup;
		string noPopupTime;

		// 3
		isValidPopup = dataConfig.isActiveNewArrive03;

		// Same 24-hour suppression rule as the app-link popup, tracked separately for slot 3.
		noPopupTime = PlayerPrefs.GetString ("_NEW_ARRIVE_NO_POPUP_24HOURS03", null);
		if(!string.IsNullOrEmpty(noPopupTime))
		{
			var before = System.DateTime.Parse(noPopupTime, System.Globalization.CultureInfo.InvariantCulture);
			var diff = System.DateTime.Now - before;

			isValidPopup &= diff.TotalSeconds > 86400d;

			Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS03 - " + diff.TotalSeconds + "(86400) - " + before);
		}

		if(isValidPopup)
		{
			N5SceneManager.Static.RegisterClose (N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE03);

			arrayNewArrivePopup [2].SetActive (true);
			if(!objectNewArrivePopupRoot.activeSelf)
				objectNewArrivePopupRoot.SetActive (true);
		}

		// 2
		isValidPopup = dataConfig.isActiveNewArrive02;

		// Suppression timestamp for slot 2.
		noPopupTime = PlayerPrefs.GetString ("_NEW_ARRIVE_NO_POPUP_24HOURS02", null);
		if(!string.IsNullOrEmpty(noPopupTime))
		{
			var before = System.DateTime.Parse(noPopupTime, System.Globalization.CultureInfo.InvariantCulture);
			var diff = System.DateTime.Now - before;

			isValidPopup &= diff.TotalSeconds > 86400d;

			Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS02 - " + diff.TotalSeconds + "(86400) - " + before);
		}

		if(isValidPopup)
		{
			N5SceneManager.Static.RegisterClose (N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE02);

			arrayNewArrivePopup [1].SetActive (true);
			if(!objectNewArrivePopupRoot.activeSelf)
				objectNewArrivePopupRoot.SetActive (true);
		}

		// 1
		isValidPopup = dataConfig.isActiveNewArrive01;

		// Suppression timestamp for slot 1.
		noPopupTime = PlayerPrefs.GetString ("_NEW_ARRIVE_NO_POPUP_24HOURS01", null);
		if(!string.IsNullOrEmpty(noPopupTime))
		{
			var before = System.DateTime.Parse(noPopupTime, System.Globalization.CultureInfo.InvariantCulture);
			var diff = System.DateTime.Now - before;

			isValidPopup &= diff.TotalSeconds > 86400d;

			Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS01 - " + diff.TotalSeconds + "(86400) - " + before);
		}

		if(isValidPopup)
		{
			N5SceneManager.Static.RegisterClose (N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE01);

			arrayNewArrivePopup [0].SetActive (true);
			if(!objectNewArrivePopupRoot.activeSelf)
				objectNewArrivePopupRoot.SetActive (true);
		}
	}

	private IEnumerator CoroutinePopupImage(RawImage targetImage, string imageURL, GameObject objectPopup)
	{
		// The URL is the config base plus the language enum name plus ".jpg". With English
		// selected, for example, it ends in "English.jpg".
		string imageURLExt = dataConfig.popupImageURL + N5Data.Static.languageSelected.ToString() + ".jpg";
		float timeStart = Time.realtimeSinceStartup;
		WWW www = new WWW (imageURLExt);

		if (Time.realtimeSinceStartup - timeStart > 5f)
			yield break;

		yield return www;

		// An empty error string means the download succeeded. Only then are the texture assigned,
		// the popup shown and the close handler registered, so a failed download shows nothing.
		if (string.IsNullOrEmpty (www.error))
		{
			targetImage.texture = www.texture;

			objectPopup.SetActive (true);

			N5SceneManager.Static.RegisterClose (N5GameMaster.Static.ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
		}
	}

	public void GotoEventPage()
	{
		// Chooses between the config's two event URLs depending on whether the named Android
		// package is installed.
		if (CheckPackageAppIsPresent ("com.facebook.katana"))
		{
			Application.OpenURL (dataConfig.eventFbTargetURL);
		}
		else
		{
			Application.OpenURL (dataConfig.eventTargetURL);
		}
	}

	public bool IsValidCrossPopup()
	{
		// All three must hold: the config flag is on, the cross texture is present, and the device
		// reports some network reachability.
		return dataConfig.isActiveCross && dataConfig.textureCross != null && Application.internetReachability != NetworkReachability.NotReachable;
	}
	public void PopupCross(RawImage targetImage, GameObject objectPopup)
	{
		// Performs no checks of its own. IsValidCrossPopup holds the conditions for showing it.
		targetImage.texture = dataConfig.textureCross;
		objectPopup.SetActive (true);
	}
	public void GotoCrossPage()
	{
		Application.OpenURL (dataConfig.crossTargetURL);
	}

	/// <summary>
	/// Uses Unity's Android Java bridge to get the current activity's package manager and list the
	/// installed packages. It then scans them one by one and returns true at the first packageName
	/// that compares equal to the argument.
	/// </summary>
	bool CheckPackageAppIsPresent(string package)
	{
		AndroidJavaObject activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");

		// Iterate through the app list so we can get more info than just the presence of it
		AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
		int packageCount = appList.Call<int>("size"); 

		for (int i = 0; i < packageCount; i++)
		{
			AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
			string packageNew = appInfo.Get<string>("packageName");

			if(packageNew.CompareTo(package) == 0)
			{
				return true;
			}
		}

		return false;
	}

	public N5CSVParserStage.Data GetStageDataFrom(int stageNo)
	{
		// A hit is cached in dataStageTableRecent. A miss returns the last cached record, or null
		// if no lookup has hit yet.
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData == null)
			stageData = dataStageTableRecent;
		else
			dataStageTableRecent = stageData;
			
		return stageData;
	}
	
	public int GetWaveFromStage(int stageNo)
	{ 
		// When stageNo is missing, this needs an earlier successful lookup, because waveNo is read
		// from the fallback record.
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData == null)
			stageData = dataStageTableRecent;
		else
			dataStageTableRecent = stageData;
			
		return stageData.waveNo;
	}

	public IEnumerator LoadGameData()
	{
		// Waits for the config to finish loading. The cross-image download is then only started,
		// so the "Done" log after it marks the start rather than completion.
		yield return StartCoroutine(dataConfig.Load());
		Debug.LogWarning("StartCoroutine(dataConfig.Load()) - Done");

		StartCoroutine(dataConfig.DownloadCrossImage());
		Debug.LogWarning("dataConfig.DownloadCrossImage() - Done");
	}

	public int GetFinalWaveNumber()
	{
		return dataStageTable.GetFinalWaveNumber ();
	}

	public int GetStartSpawnCount(int waveNo)
	{
		// Each wave getter below resolves the wave to its first stage through
		// GetStartStageFromWave, reads one field of that stage's record, and returns the preset
		// default when no record is found.
		int answer = 1;

		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.startSpawnCount;

		return answer;
	}

	public int GetWaveReward(int waveNo)
	{
		int answer = 1;

		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.waveReward;

		return answer;
	}

	public int GetWaveTheme(int waveNo)
	{
		int answer = 0;
		
		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.theme;

		return answer;
	}

	public N5CSVParserStage.Wave_Type GetWaveType(int waveNo)
	{
		// The stored integer is cast straight to Wave_Type. A missing record yields the enum value
		// 0.
		int answer = 0;

		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.type;

		return (N5CSVParserStage.Wave_Type)answer;
	}

	public int GetBombCountByWave(int waveNo)
	{
		int answer = 0;
		
		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.bombCount;

		return answer;
	}

	public string GetBombPrefabName(int waveNo)
	{
		string answer = null;

		int stageNo = GetStartStageFromWave (waveNo);
		N5CSVParserStage.Data stageData = dataStageTable.GetData (stageNo);
		if (stageData != null)
			answer = stageData.bombPrefab;

		return answer;
	}

	public int GetStartStageFromWave(int waveNo)
	{
		List<int> listStage = dataStageTable.GetWaveList (waveNo);
		// A missing or empty wave list is logged and returns stage 0.
		if (listStage == null || listStage.Count < 1) { Debug.LogError ("GetStartStageFromWave - no stage data - " + waveNo); return 0; }

		return listStage [0];
	}

	public int GetWaveLength(int waveNo)
	{
		List<int> listStage = dataStageTable.GetWaveList (waveNo);
		if (listStage == null || listStage.Count < 1) { Debug.LogError ("GetStartStageFromWave - no stage data - " + waveNo); return 0; }

		// Assumes the wave's stages form an ascending run. For example, stages 11 through 20 give
		// 20 - 11 + 1 = 10.
		return listStage [listStage.Count - 1] - listStage [0] + 1;
	}

	public bool IsThereStageInWave(int waveNo, int stageNo)
	{
		List<int> listStage = dataStageTable.GetWaveList (waveNo);		
		// Membership is a linear search of the wave's stage list.
		if (listStage == null || listStage.Count < 1) { Debug.LogError ("GetStartStageFromWave - no stage data - " + waveNo + " - " + stageNo); return false; }

		return listStage.Contains (stageNo);
	}

	public N5DataConfig GetConfig()
	{
		return dataConfig;
	}

	// Game Data
	public long GetExpFromLevelTable(int inLevel)
	{
		// Each level-table getter returns -1 when the cell is null. A non-numeric cell throws from
		// the parse.
		string resultString = dataLevelTable.GetString (inLevel, "exp");
		if (resultString != null)
			return long.Parse (resultString);

		return -1;
	}

	public int GetHpFromLevelTable(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "HP");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetPowerFromLevelTable_Skill1(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_1_Power");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetCostFromLevelTable_Skill1(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_1_Cost");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetPowerFromLevelTable_Skill2(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_2_Power");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetCostFromLevelTable_Skill2(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_2_Cost");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetPowerFromLevelTable_Skill3(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_3_Power");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetCostFromLevelTable_Skill3(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "skill_3_Cost");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

    public int GetAdRewardLevelTable(int inLevel) {
        string resultString = dataLevelTable.GetString (inLevel, "ad_reward");
        if (resultString != null)
            return int.Parse (resultString);
        
        return -1;
    }

	public int GetMaxKnightLevelTable(int inLevel)
	{
		string resultString = dataLevelTable.GetString (inLevel, "Knight_Max");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeMax(int inId)
	{
		// Upgrade rows are looked up by upgrade id, which comes from a knight's "Upgrade" column.
		string resultString = dataUpgradeTable.GetString (inId, "max_upgrade");
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradePower(int inId, int inLevel)
	{
		// Levels below 1 mean no upgrade and return 0 without reading the table.
		if(inLevel < 1)
			return 0;

		// The column name is zero-padded to two digits: level 3 reads "p_03", level 12 reads
		// "p_12".
		string resultString = dataUpgradeTable.GetString (inId, "p_" + string.Format("{0:D2}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeSkillValue_P1(int inId, int inLevel)
	{
		if(inLevel < 1)
			return 0;

		// Unlike the power and cost columns, these names are not padded: level 3 reads "s1_p1_l3".
		string resultString = dataUpgradeTable.GetString (inId, "s1_p1_l" + string.Format("{0}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeSkillValue_P2(int inId, int inLevel)
	{
		if(inLevel < 1)
			return 0;

		string resultString = dataUpgradeTable.GetString (inId, "s1_p2_l" + string.Format("{0}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeSkillValue_P1_2(int inId, int inLevel)
	{
		if(inLevel < 1)
			return 0;

		string resultString = dataUpgradeTable.GetString (inId, "s2_p1_l" + string.Format("{0}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeSkillValue_P2_2(int inId, int inLevel)
	{
		if(inLevel < 1)
			return 0;

		string resultString = dataUpgradeTable.GetString (inId, "s2_p2_l" + string.Format("{0}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public int GetUpgradeCost(int inId, int inLevel)
	{
		// There is no level guard here, so level 0 reads "cost_00".
		string resultString = dataUpgradeTable.GetString (inId, "cost_" + string.Format("{0:D2}", inLevel));
		if (resultString != null)
			return int.Parse (resultString);

		return -1;
	}

	public string GetString(int inID)
	{
		// The language table is keyed by string id, and its columns are named after SystemLanguage
		// values.
		return dataLanguage.GetString (inID, languageSelected.ToString());
	}

	public string GetString(int inID, params object[] args)
	{
		// The table text is used as the format string, so its {0}-style placeholders must match
		// the arguments given.
		return string.Format (GetString (inID), args);
	}

	public string GetStringWithSkillValue1(int knightId, int inLevel)
	{
		// The level-0 value is the base, because the upgrade percentage is 0 at level 0. With a
		// base of 50 and a level value of 60, this returns "50(+10)". A non-positive difference
		// shows only the base.
		int valueDefault = GetSkillValue1 (knightId, 0);
		int valueRevision = GetSkillValue1 (knightId, inLevel) - valueDefault;
		if (valueRevision > 0)
			return valueDefault + "(+" + valueRevision + ")";
		else
			return "" + valueDefault;
	}

	public string GetStringWithSkillValue2(int knightId, int inLevel)
	{
		int valueDefault = GetSkillValue2 (knightId, 0);
		int valueRevision = GetSkillValue2 (knightId, inLevel) - valueDefault;
		if (valueRevision > 0)
			return valueDefault + "(+" + valueRevision + ")";
		else
			return "" + valueDefault;
	}

	public string GetStringWithSkillValue1_2(int knightId, int inLevel)
	{
		int valueDefault = GetSkillValue1_2 (knightId, 0);
		int valueRevision = GetSkillValue1_2 (knightId, inLevel) - valueDefault;
		if (valueRevision > 0)
			return valueDefault + "(+" + valueRevision + ")";
		else
			return "" + valueDefault;
	}

	public string GetStringWithSkillValue2_2(int knightId, int inLevel)
	{
		int valueDefault = GetSkillValue2_2 (knightId, 0);
		int valueRevision = GetSkillValue2_2 (knightId, inLevel) - valueDefault;
		if (valueRevision > 0)
			return valueDefault + "(+" + valueRevision + ")";
		else
			return "" + valueDefault;
	}

	public List<string> GetKeyColumnListFromKnightTable()
	{
		return dataKnightTable.GetKeyColumnList();
	}

	public string GetPrefabFromKnightTable(int inID)
	{
		return dataKnightTable.GetString (inID, "Prefabs");
	}

	public int GetPowerFromKnightTable(int inID)
	{
		return int.Parse(dataKnightTable.GetString (inID, "Power"));
	}

	/// <summary>
	/// Applies the upgrade table's percentage to the base power. For example, power 200 with 15
	/// gives 200 + 30 = 230. A missing upgrade cell returns -1 and lowers the result by 1% of the
	/// base power.
	/// </summary>
	public int GetPowerFromKnightTable(int inID, int inLevel)
	{
		int upgradeID = Static.GetUpgradeFromKnightTable (inID);
		int power = GetPowerFromKnightTable (inID);
		return power + Mathf.RoundToInt ((float)Static.GetUpgradePower (upgradeID, inLevel) * power * 0.01f);
	}

	public int GetDeltaPowerFromKnightTable(int inID, int inLevel)
	{
		// The difference between the power at inLevel and the base power, since level 0 adds
		// nothing.
		return GetPowerFromKnightTable (inID, inLevel) - GetPowerFromKnightTable (inID, 0);
	}

	public int GetUpgradeFromKnightTable(int inID)
	{
		return int.Parse(dataKnightTable.GetString (inID, "Upgrade"));
	}

	public string GetIconFromKnightTable(int inID)
	{
		return dataKnightTable.GetString (inID, "icon");
	}

	public int GetColorIDFromKnightTable(int inID)
	{
		// Like the other guarded knight getters, this logs the id and returns -1 when the cell is
		// missing or not a number. int.Parse throws on null, and the catch handles that too.
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "Color"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetPriceTypeGoldFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "Price_Type"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetPriceGoldFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "Price_Gold"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetReqLevelFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "req_level"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetReqLevelFromKnightTable2(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "req_level2"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}
		
	public List<string> GetKnightListFromType(string inType)
	{
		// Compares each knight key's "Type" cell with inType using exact string equality.
		List<string> keyList = GetKeyColumnListFromKnightTable ();

		List<string> resultList = new List<string> ();
		foreach (string key in keyList)
		{
			string type = dataKnightTable.GetString (key, "Type");
			if (inType == type)
				resultList.Add (key);
		}

		return resultList;
	}

	public List<int> GetUnlockKnightList(int inLevelCurrent)
	{
		List<int> resultList = new List<int> ();

		foreach (string key in Static.GetKeyColumnListFromKnightTable ())
		{
			int keyNum = int.Parse (key);

			// A knight counts as unlocked here when it is type "sp", its required level equals the
			// current level exactly, and its display value is positive. IsNewUnlockedSpecial
			// applies the same test to one id.
			if (IsTypeFromKnightTable ("sp", keyNum) && inLevelCurrent == GetReqLevelFromKnightTable (keyNum) && GetDisplayLevelKnight (keyNum) > 0) 
			{
				resultList.Add (keyNum);
			}
		}

		return resultList;
	}

	public bool IsTypeFromKnightTable(string inType, int inID)
	{
		string type = dataKnightTable.GetString (inID, "Type");
		return inType == type;
	}

	int GetSkillValue(int inID, string textSkillColumn)
	{
		// Returns -1, after logging the id, when the named column is missing or not numeric.
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, textSkillColumn));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}
		
		return answer;
	}

	public int GetSkillType(int inID)
	{
		return Static.GetSkillValue (inID, "skill_type");
	}

	public int GetSkillValue1(int inID, int inLevel)
	{
		int upgradeID = Static.GetUpgradeFromKnightTable (inID);
		int skillValue = Static.GetSkillValue (inID, "skill_value1");
		// The 0.001 nudge pushes products that sit exactly on .5 upward, where Mathf.RoundToInt
		// would otherwise round to the even integer. The second-skill variants below add no nudge.
		return skillValue + Mathf.RoundToInt (0.001f + (float)Static.GetUpgradeSkillValue_P1 (upgradeID, inLevel) * skillValue * 0.01f);
	}

	public int GetSkillValue2(int inID, int inLevel)
	{
		int upgradeID = Static.GetUpgradeFromKnightTable (inID);
		int skillValue = Static.GetSkillValue (inID, "skill_value2");
		return skillValue + Mathf.RoundToInt (0.001f + (float)Static.GetUpgradeSkillValue_P2 (upgradeID, inLevel) * skillValue * 0.01f);
	}

	public int GetSkillType_2(int inID)
	{
		return Static.GetSkillValue (inID, "skill_type_2");
	}

	public int GetSkillValue1_2(int inID, int inLevel)
	{
		int upgradeID = Static.GetUpgradeFromKnightTable (inID);
		int skillValue = Static.GetSkillValue (inID, "skill_value1_2");
		// Same percentage formula without the nudge. For example, a base of 40 with 25 gives 40 +
		// 10 = 50.
		return skillValue + Mathf.RoundToInt ((float)Static.GetUpgradeSkillValue_P1_2 (upgradeID, inLevel) * skillValue * 0.01f);
	}

	public int GetSkillValue2_2(int inID, int inLevel)
	{
		int upgradeID = Static.GetUpgradeFromKnightTable (inID);
		int skillValue = Static.GetSkillValue (inID, "skill_value2_2");
		return skillValue + Mathf.RoundToInt ((float)Static.GetUpgradeSkillValue_P2_2 (upgradeID, inLevel) * skillValue * 0.01f);
	}

	public int GetNameFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "name"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetSkillDescFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "skill_text"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetSkillDescFromKnightTable2(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "skill_text2"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public int GetDisplayLevelKnight(int inID)
	{
		int answer = 0;
		try
		{
			// A missing or non-numeric cell falls back to 0 without logging.
			answer = int.Parse(dataKnightTable.GetString (inID, "display"));
		}
		catch(System.Exception e)
		{
		}

		return answer;
	}

	public bool IsNewArriveKnight(int inID)
	{
		bool answer = false;
		try
		{
			// Only a cell that parses to exactly 1 marks the knight as new. Anything else,
			// including a parse failure, gives false.
			answer = int.Parse(dataKnightTable.GetString (inID, "new")) == 1;
		}
		catch(System.Exception e)
		{
		}

		return answer;
	}

	public bool IsNewUnlockedSpecial(int inID, int inLevelCurrent)
	{
		return GetDisplayLevelKnight (inID) > 0 && IsTypeFromKnightTable ("sp", inID) && inLevelCurrent == GetReqLevelFromKnightTable (inID);
	}

	public int GetSellPriceGoldFromKnightTable(int inID)
	{
		// The sell price is 10% of the buy price, rounded and clamped to at least 1. A price of
		// 1234 gives 123, and a missing price (-1) becomes 1.
		return Mathf.Clamp (Mathf.RoundToInt (Static.GetPriceGoldFromKnightTable (inID) * 0.1f), 1, int.MaxValue);
	}

	public int GetSellPriceGemFromKnightTable(int inID)
	{
		return Mathf.Clamp (Mathf.RoundToInt (Static.GetPriceGemFromKnightTable (inID) * 0.1f), 1, int.MaxValue);
	}

	public int GetPriceGemFromKnightTable(int inID)
	{
		int answer = -1;
		try
		{
			answer = int.Parse(dataKnightTable.GetString (inID, "Price_Gem"));
		} 
		catch(System.Exception e)
		{
			Debug.LogError(inID);
		}

		return answer;
	}

	public Dictionary<int, float> GetKnightGC()
	{
		return dataKnightTable.GetKnightGC();
	}

	public int ThrowKnightGC()
	{
		// Returned when the roll is at or above the summed weights, for example when the weights
		// total less than 100.
		int answer = 10001;

		// Reduces a random non-negative int to a roll from 0 to 9999.
		int gachaTrial = UnityEngine.Random.Range (0, int.MaxValue) % 10000;

		Dictionary<int, float> dicGC = dataKnightTable.GetKnightGC ();

		int gcSum = 0;
		foreach (int gcKey in dicGC.Keys)
		{
			// Weights are percentages scaled by 100 and truncated, then accumulated. With weights
			// 70, 25 and 5, the running sums are 7000, 9500 and 10000, so a roll of 8123 picks the
			// second key in enumeration order.
			gcSum = (int)(dicGC [gcKey] * 100) + gcSum;

			if (gachaTrial < gcSum)
			{
				answer = gcKey;
				break;
			}
		}

		return answer;
	}

	public long CalculateGold(int toStage)
	{
		int answer = 0;

		// Walks down from toStage and stops at the first stage whose jump_gold is at least 1. For
		// example, if stage 50 has 0 and stage 49 has 300, the result is 300. It returns 0 if no
		// stage down to 1 qualifies.
		for (; answer < 1 && toStage >= 1; toStage--)
		{
			N5CSVParserStage.Data stageData = dataStageTable.GetData (toStage);
			answer = stageData.jump_gold;
		}

		return answer;
	}


	public N5CSVParserBoss.Data GetBossData(int inStage)
	{
		// Boss records are looked up by stage number, and IsThereBossStage treats a null result as
		// no boss.
		return dataBossTable.GetData (inStage);
	}

	public bool IsThereBossStage(int inStage)
	{
		return GetBossData (inStage) != null;
	}
}
