/*
 * At Start, gives this object's Text the Korean font for Korean and the first font otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UISetFont : MonoBehaviour
{
	void Start()
	{
		Text text = gameObject.GetComponent<Text>();

		if (text)
		{
			text.font = N5Data.Static.languageSelected == SystemLanguage.Korean ?
				N5Config.Static.arrayFont[1] : N5Config.Static.arrayFont[0];
		}
	}
}
