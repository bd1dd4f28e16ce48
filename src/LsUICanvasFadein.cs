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
      // Each frame adds the whole elapsed time divided by fadeSpeed, so the steps grow. At 30 fps
      // with fadeSpeed 0.5 they are 1/15, 2/15, 3/15 and so on, reaching 1 after about five
      // frames.
      inGroup.alpha += (Time.realtimeSinceStartup - timeStart) / fadeSpeed;

      if (inGroup.alpha >= 1) 
        break;

      yield return null;
    }

    inGroup.alpha = 1;
  }
}
