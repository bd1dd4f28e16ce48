/*
 * Loads Data/pet and reads cells by row id, given either as a number or directly as the key
 * string; the int form converts to string first.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5CSVParserPet : LsCSVLoader {

	Dictionary<int, float> dicKnightGC = new Dictionary<int, float> ();
	
	public void Load ()
	{
		Load("Data/pet", 0);
	}

	public string GetString (int stringID, string columnName)
	{
		return GetData(stringID.ToString (), columnName);
	}

	public string GetString (string stringID, string columnName)
	{
		return GetData (stringID, columnName);
	}
}
