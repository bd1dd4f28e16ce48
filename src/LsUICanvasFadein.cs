/*
 * Fades a UI object in through a CanvasGroup, added if missing, each time it is enabled, using
 * real time that ignores the time scale.
 */
using System.Collections;
using UnityEngine;

public class LsUICanvasFadein : MonoBehaviour
{
  public float fadeSpeed = 0.5f;

  void OnEnable()
  {
    CanvasGroup cg = gameObject.GetComponent<CanvasGroup>();
    if( cg == null )
    {
      cg = gameObject.AddComponent<CanvasGroup>();
    }
    
    StopAllCoroutines();

    StartCoroutine("CoroutionFadein", cg);
  }

  IEnumerator CoroutionFadein( CanvasGroup inGroup )
  {
    inGroup.alpha = 0;

    float timeStart = Time.realtimeSinceStartup;

    while (true)
    {
      // The alpha is the elapsed time divided by fadeSpeed, so it reaches 1 after fadeSpeed
      // seconds at any frame rate.
      inGroup.alpha = (Time.realtimeSinceStartup - timeStart) / fadeSpeed;

      if (inGroup.alpha >= 1) 
        break;

      yield return null;
    }

    inGroup.alpha = 1;
  }
}
