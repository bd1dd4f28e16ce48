/*
 * When enabled, sets this object's Image to the sprite listed for the selected language.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5UISpriteLocalize : MonoBehaviour
{
	[System.Serializable]
	public class SpriteData
	{
		public SystemLanguage language;
		public Sprite spriteApply;
	}

	public List<SpriteData> listSprite;

	void OnEnable()
	{
		// Every entry is checked, so if several match the language the last one wins; with no
		// match the sprite is left unchanged.
		foreach (SpriteData data in listSprite)
		{
			if (data.language == N5Data.Static.languageSelected)
			{
				Image image = gameObject.GetComponent<Image>();
				if (image)
				{
					image.sprite = data.spriteApply;
				}
			}
		}
	}
}
