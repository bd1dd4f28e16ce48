/*
 * Loads Data/knight and maps each knight id to its gc_value, parsed with invariant culture so
 * "1.5" reads the same under any device locale.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5CSVParserKnight : LsCSVLoader{

	Dictionary<int, float> dicKnightGC = new Dictionary<int, float> ();
	
	public void Load ()
	{
		Load("Data/knight", 0);
		
		foreach (string key in GetKeyColumnList())
		{
			int id = int.Parse (key);
			float gc = float.Parse (GetString (id, "gc_value"), System.Globalization.CultureInfo.InvariantCulture);
			dicKnightGC.Add (id, gc);
		}
	}

	public string GetString (int stringID, string columnName)
	{
		return GetData(stringID.ToString (), columnName);
	}

	public string GetString (string stringID, string columnName)
	{
		return GetData (stringID, columnName);
	}

	/// <summary>
	/// Returns the dictionary itself, so callers see and share the same instance.
	/// </summary>
	public Dictionary<int, float> GetKnightGC()
	{
		return dicKnightGC;
	}
}
