/*
 * Loads Data/string and reads cells by numeric id and column name.
 */
using UnityEngine;

public class N5CSVParserLanguage : LsCSVLoader {
	public void Load ()
	{
		Load("Data/string", 0);
	}

	public string GetString (int stringID, string columnName)
	{
		return GetData(stringID.ToString (), columnName);
	}
}
