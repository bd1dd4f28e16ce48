/*
 * Reads the boss table from Data/boss into Data records keyed by stage number, so bosses are found
 * by stage and not by row id. Each row is parsed field by field inside a try; a row with a
 * non-numeric cell is logged and skipped. A second row for a stage already loaded is logged and
 * dropped, so the first row wins.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class N5CSVParserBoss : LsCSVLoader {

	/// <summary>
	/// One parsed boss row; arraySummon_prefab always has three slots, filled from summon_prefab_01
	/// to summon_prefab_03.
	/// </summary>
	public class Data{
		public int stage;
		public int hp; 
		public int reward_gold;
		public int reward_gem;
		public int summon_turn;
		public int summon_min;
		public int summon_max;
		public int summon_hp_min;
		public int summon_hp_max;
		public string[] arraySummon_prefab;
		public string boss_prefab;
		public string boss_image;
	}
	Dictionary<int, Data> dicData = new Dictionary<int, Data> ();

	public void Load ()
	{

		Load("Data/boss", 0);
		
		foreach (string key in dicPageAll.Keys)
		{
			// The row key itself is parsed outside the try, so a non-numeric key throws out of
			// Load.
			int id = int.Parse (key);
			try {
				Data data = new Data ();
				data.stage				= int.Parse (GetString(id, "stage"));
				data.hp					= int.Parse (GetString (id, "hp"));
				data.reward_gold		= int.Parse (GetString (id, "reward_gold"));
				data.reward_gem			= int.Parse (GetString (id, "reward_gem"));
				data.summon_turn		= int.Parse (GetString (id, "summon_turn"));
				data.summon_min			= int.Parse (GetString (id, "summon_min"));
				data.summon_max			= int.Parse (GetString (id, "summon_max"));
				data.summon_hp_min		= int.Parse (GetString (id, "summon_hp_min"));
				data.summon_hp_max		= int.Parse (GetString (id, "summon_hp_max"));
				data.arraySummon_prefab = new string[3];
				data.arraySummon_prefab[0] = GetString (id, "summon_prefab_01");
				data.arraySummon_prefab[1] = GetString (id, "summon_prefab_02");
				data.arraySummon_prefab[2] = GetString (id, "summon_prefab_03");
				data.boss_prefab	= GetString (id, "boss_prefab");
				data.boss_image		= GetString (id, "boss_image");
				if (false == dicData.ContainsKey (data.stage))
					dicData.Add (data.stage, data);
				else
					Debug.LogError ("N5CSVParserBoss.Load - Redundant stage : " + data.stage);
			} catch (Exception) {
				Debug.LogError ("N5CSVParserBoss.Read - " + id);
			}
		}
	}

	/// <summary>
	/// Takes a stage number, not a row id, and returns null for unknown stages.
	/// </summary>
	public Data GetData (int inId)
	{
		if (dicData.ContainsKey (inId))
			return dicData [inId];
		return null;
	}

	/// <summary>
	/// inID is the CSV row key, passed to the base loader's string-keyed lookup.
	/// </summary>
	public string GetString (int inID, string columnName)
	{
		return GetData (inID.ToString (), columnName);
	}
}
