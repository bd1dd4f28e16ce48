using UnityEngine;

public class N5CSVParserUpgrade : LsCSVLoader
{
	public void Load ()
	{
		Load("Data/upgrade", 0);
	}

	public string GetString (int inID, string columnName)
	{
		// 모든 데이터는 id를 가지고 column으로 검색하는 게 기본사항
		return GetData (inID.ToString (), columnName);
	}
}
