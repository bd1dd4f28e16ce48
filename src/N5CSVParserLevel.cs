/*
 * Loads Data/level and reads cells by numeric row id and column.
 */
using UnityEngine;

public class N5CSVParserLevel: LsCSVLoader
{
	public void Load ()
	{
		Load("Data/level", 0);
	}

	public string GetString (int inID, string columnName)
	{
		return GetData(inID.ToString (), columnName);
	}
}
