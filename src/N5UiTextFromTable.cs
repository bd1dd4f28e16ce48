/*
 * At Start, replaces this Text with the table string for tableId, turning each literal "/n" into a
 * line break.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UITextFromTable : MonoBehaviour
{
	public int tableId;

	void Start()
	{
		Text text = GetComponent<Text>();
		if (text)
		{
			// A tableId of zero or less, a missing data object, or a null or empty string leaves
			// the existing text untouched.
			if(tableId > 0 && N5Data.Static)
			{
				string stringFromTable = N5Data.Static.GetString(tableId);
				if (!string.IsNullOrEmpty(stringFromTable))
				{
					text.text = stringFromTable.Replace("/n", "\n");
				}
			}
		}
	}
}
