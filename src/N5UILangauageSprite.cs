/*
 * Sets this object's Image sprite from the selected language by matching positions in two parallel
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5UILangauageSprite : MonoBehaviour
{
    //===================================================== DATA
    public List<SystemLanguage>         listLanguage;
    public List<Sprite>                 listSprite;

    //================================================
    void Start()
    {
        Image imageComponent = this.gameObject.GetComponent<Image>();

        if( imageComponent )
        {
            int indexImage = 0;

            // The index is the first matching position. With no match it equals
            // listLanguage.Count: for three languages it becomes 3, and a sprite is set only if
            // listSprite holds a fourth entry.
            foreach( SystemLanguage iter in listLanguage )
            {
                if( iter == N5Data.Static.languageSelected )
                    break;
                ++indexImage;
            }

            if( listSprite.Count > indexImage )
            {
                imageComponent.sprite = listSprite[ indexImage ];
            }
        }        
    }
}
