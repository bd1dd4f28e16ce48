/*
 * Turns the rows loaded from Data/stage and Data/stage1k into per-stage Data records, groups stage
 * numbers by wave, and builds a renumbered quick-mode set from part of the later stages. Load must
 * run first to fill the base loader's pages, then Read parses them; readDone makes any later Read
 * return at once. Every lookup picks the normal or the quick dictionaries by
 * N5GameMaster.gameMode, so the same stage number can refer to different rows in each mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class N5CSVParserStage : LsCSVLoader {

	public class Data{
		public int level;
		public int theme;
		public int type;
		public int startSpawnCount;
		public string prefab;
		public int normal_min; 
		public int normal_max; 
		public int normalHp; 
		public string prefabBoss;
		public int boss_level;
		public string boss_image;
		public string prefabBossMini;
		public int bossmini_level;
		public int jump_gold;
		public string add_Knights_Prefab;
		public int addKnightSpawnPercent;
		public int addKnightSpecialSpawnPercent;
		// add_knight_hp 추가 기사 hp
		public int addKnightHp;
		public int waveNo;
		public float lineDuration;
		public int waveReward;  // 웨이브 클리어시 보상
		public int bombCount;  // 폭탄 갯수 100% max 
		public string bombPrefab;

		public Data ()
		{
		}

		/// <summary>
		/// Field-by-field copy; Read uses it so a quick-mode entry can take a new level while the
		/// normal entry keeps its own.
		/// </summary>
		public Data (Data inData)
		{
			level = inData.level;
			theme = inData.theme;
			type = inData.type;
			startSpawnCount = inData.startSpawnCount;
			prefab = inData.prefab;
			normal_min = inData.normal_min;
			normal_max = inData.normal_max;
			normalHp = inData.normalHp;
			prefabBoss = inData.prefabBoss;
			boss_level = inData.boss_level;
			boss_image = inData.boss_image;
			prefabBossMini = inData.prefabBossMini;
			bossmini_level = inData.bossmini_level;
			jump_gold = inData.jump_gold;
			add_Knights_Prefab = inData.add_Knights_Prefab;
			addKnightSpawnPercent = inData.addKnightSpawnPercent;
			addKnightSpecialSpawnPercent = inData.addKnightSpecialSpawnPercent;
			addKnightHp = inData.addKnightHp;
			waveNo = inData.waveNo;
			lineDuration = inData.lineDuration;
			waveReward = inData.waveReward;
			bombCount = inData.bombCount;
			bombPrefab = inData.bombPrefab;
		}
	}

	public bool readDone;

	public void Read ()
	{
		if (readDone)
			return;

		Debug.LogWarning ("Read Stage Data.");

		// Quick stages are numbered consecutively from 1 in the order rows are visited.
		int levelQuick = 1;
		List<int> waveListQuick = new List<int> ();
		foreach (string key in dicPageAll.Keys)
		{
			int id = int.Parse (key);
			try {
				Data data = new Data ();
				// All parsing happens before the first Add, so a row with a bad numeric cell is
				// skipped whole and appears in neither the normal nor the quick tables.
				data.level = int.Parse (GetString(id, "Stage"));
				data.theme = int.Parse (GetString(id, "theme"));
				data.type = int.Parse (GetString(id, "stage_type"));
				data.startSpawnCount = int.Parse (GetString (id, "formation"));
				data.prefab = GetString (id, "prefab");

				data.normal_min = int.Parse (GetString (id, "normal_mob_min"));
				data.normal_max = int.Parse (GetString (id, "normal_mob_max"));
				data.normalHp = int.Parse (GetString (id, "normal_hp"));

				data.prefabBoss = GetString (id, "prefab_boss");
				data.boss_level = int.Parse (GetString (id, "boss_level"));

				data.prefabBossMini = GetString (id, "prefab_boss_mini");
				data.bossmini_level = int.Parse (GetString (id, "boss_mini_level"));

				data.add_Knights_Prefab = GetString (id, "add_Knights_Prefab");
				data.addKnightSpawnPercent = int.Parse (GetString (id, "add_Knights_spwan"));
				data.addKnightSpecialSpawnPercent = int.Parse (GetString (id, "add_Knights_Type"));
				data.addKnightHp = int.Parse (GetString (id, "add_knight_hp"));
				data.jump_gold  = int.Parse (GetString (id, "jump_gold"));

				data.waveNo = int.Parse (GetString(id, "wave"));
				// Invariant culture keeps the decimal point readable whatever the device locale.
				data.lineDuration = float.Parse (GetString(id, "Move_Duration"), System.Globalization.CultureInfo.InvariantCulture);
				data.boss_image = GetString (id, "Boss_Image");
        
				data.waveReward = int.Parse (GetString (id, "reward"));

				data.bombCount = int.Parse (GetString (id, "bomb_mob"));
				data.bombPrefab = GetString (id, "bomb_prefab");

				// For a duplicate stage number the first row stays in dicData, but the later row
				// still runs through the wave and quick-mode steps below.
				if (false == dicData.ContainsKey (data.level))
					dicData.Add (data.level, data);
				else
					Debug.LogError ("N5CSVParserStage.Load - Redundant stage : " + data.level);

				List<int> waveList;
				if (false == dicWave.ContainsKey (data.waveNo))
				{
					waveList = new List<int> ();
					dicWave.Add (data.waveNo, waveList);
				}
				else
				{
					waveList = dicWave [data.waveNo];
				}

				if (waveList.Contains (data.level))
				{
					Debug.LogError ("Wave data already contains stage - " + data.waveNo + " - " + data.level);
				}
				else
				{
					waveList.Add (data.level);
				}

				// Quick mode draws only from stage 181 upward, keeping every quickModeSkipStage-th
				// stage plus any stage with a boss or mini boss. With a skip of 3 and no bosses,
				// 181 and 182 are dropped, 183 becomes quick 1 and 186 quick 2; a mini boss on 182
				// would make it quick 1 and push 183 to quick 2.
				if (data.level >= 181) {
					if (data.level % N5Config.Static.quickModeSkipStage == 0 ||  data.boss_level > 0 || data.bossmini_level > 0) {
						Data dataQuick = new Data (data);
						dataQuick.level = levelQuick;
						dicDataQuick.Add (dataQuick.level, dataQuick);
						waveListQuick.Add (dataQuick.level);
						levelQuick++;
					} 
				}
			} catch (Exception) {
				Debug.LogError ("N5CSVParserStage.Read - " + id);
			}
		}
		// Every quick stage goes into one wave keyed 1, so in quick mode GetFinalWaveNumber
		// returns 1.
		dicWaveQuick.Add (1, waveListQuick);

		readDone = true;
	}

	/// <summary>
	/// Reads both stage files synchronously, then yields once, so the coroutine finishes on the
	/// next frame.
	/// </summary>
	public IEnumerator Load ()
	{
		Load("Data/stage", 0);
		Load("Data/stage1k", 0, true);
		yield return null;
	}

	Dictionary<int, Data> GetDictionaryData ()
	{
		// Any mode other than NORMAL uses the quick tables.
		if (N5GameMaster.gameMode == GameMode.NORMAL) {
			return dicData;
		}
		return dicDataQuick;
	}

	Dictionary<int, List<int>> GetDictionaryWave () {
		if (N5GameMaster.gameMode == GameMode.NORMAL) {
			return dicWave;
		}
		return dicWaveQuick;
	}

	/// <summary>
	/// The key is a stage number in the current mode's table, not a CSV row id; null when it is
	/// missing.
	/// </summary>
	public Data GetData (int inKey)
	{
		if (GetDictionaryData ().ContainsKey (inKey))
			return GetDictionaryData () [inKey];
		return null;
	}

	// 로드된 stage 갯수를 리턴하는 것이 아닌 마지막 wave를 리턴하는것임
	public int GetFinalWaveNumber ()
	{
		// -1 is returned when no wave is loaded; only the largest key counts, so gaps in wave
		// numbering are ignored.
		int finalWave = -1;
		foreach (int no in GetDictionaryWave ().Keys) {
			if (no > finalWave)
				finalWave = no;
		}
		return finalWave;
	}
	
	public List<int> GetWaveList (int waveNo)
	{
		List<int> list = null;
		// A missing wave logs an error and returns null, so callers must handle null.
		if (!GetDictionaryWave ().ContainsKey (waveNo)) {
			Debug.LogError ("can not get wave list - " + waveNo);
		} else {
			list = GetDictionaryWave () [waveNo];
		}
		return list;
	}

	// key data
	public Dictionary<int, Data> dicData = new Dictionary<int, Data> ();
	public Dictionary<int, List<int>> dicWave = new Dictionary<int, List<int>> ();   // 웨이브 no 키로 해당 웨이브를 구성하는 stage list 리턴

	// quick Mode
	public Dictionary<int, Data> dicDataQuick = new Dictionary<int, Data>(); 
	public Dictionary<int, List<int>> dicWaveQuick = new Dictionary<int, List<int>>();   // 웨이브 no 키로 해당 웨이브를 구성하는 stage list 리턴

	/// <summary>
	/// inID is the CSV row key, not the stage number that GetData(int) takes.
	/// </summary>
	public string GetString (int inID, string columnName)
	{
		// 모든 데이터는 id를 가지고 column으로 검색하는 게 기본사항
		return GetData (inID.ToString (), columnName);
	}

	public enum Wave_Type
	{
		NORMAL,
		BONUS,
		BOSS,
		END
	}
}
