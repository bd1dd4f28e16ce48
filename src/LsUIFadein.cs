/*
 * Fades a UI object in with iTween whenever it is enabled. FadeoutDeactive fades it out and then
 * deactivates it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LsUIFadein : MonoBehaviour
{
  public float fadeTime = 0.25f;

  public void FadeoutDeactive()
  {
    Hashtable hash;
    hash = LsUtiliTween.AddHash_alpha( null, 0.0f);
    hash = LsUtiliTween.AddHash_time( hash, fadeTime);
    // iTween calls OnComplete on this object when the fade ends, and OnComplete deactivates it.
    hash = LsUtiliTween.AddHash_oncomplete( hash, "OnComplete");

    iTween.FadeTo(gameObject, hash);
  }

  void OnEnable()
  {
    // Every child Graphic is set back to full opacity first. FadeFrom jumps to alpha 0 and returns
    // to the starting value, so after an earlier fade-out it would otherwise have nothing visible
    // to return to.
    foreach ( Graphic ugui in gameObject.GetComponentsInChildren<Graphic>() )
    {
      ugui.color = new Color(ugui.color.r, ugui.color.g, ugui.color.b, 1.0f);
    }
    
    Hashtable hash;
    hash = LsUtiliTween.AddHash_alpha( null, 0.0f);
    hash = LsUtiliTween.AddHash_time( hash, fadeTime);
    iTween.FadeFrom(gameObject, hash);
  }

  void OnComplete()
  {
    gameObject.SetActive( false );
  }
}
