/*
 * Replays a set of NGUI tweeners after a delay, either when the object starts or each time it is
 * enabled, depending on trigger. Play turns each listed tweener on, copies in the shared style and
 * easing method, and restarts it from the beginning.
 */
using System.Collections;
using UnityEngine;

public class LsTweenTrigger : MonoBehaviour
{
  public enum Trigger
  {
    ON_ENABLE,
    ON_START,
    /// <summary>
    /// With END, nothing starts automatically.
    /// </summary>
    END,
  }

  public float               delay = 0.0f;
  public UITweener.Style     style;
  public UITweener.Method    method = UITweener.Method.EaseIn;
  public LsTweenTrigger.Trigger trigger;
  public UITweener[]         arrayTweener;

  IEnumerator Play()
  {
    if( arrayTweener == null ) yield break;

    yield return new WaitForSeconds(delay);

    foreach (UITweener tweener in arrayTweener)
    {
      tweener.enabled = true;

      tweener.style = style;
      tweener.method = method;

      tweener.ResetToBeginning();
      tweener.PlayForward();
    }
  }

	void Start()
	{
    if( trigger == Trigger.ON_START )
    {
      // Stopping first means a new request restarts the delay instead of running two plays side by
      // side.
      StopCoroutine( "Play" );
      StartCoroutine( "Play" );
    }
    
	}

  void OnEnable()
  {
    if( trigger == Trigger.ON_ENABLE )
    {
      StopCoroutine( "Play" );
      StartCoroutine( "Play" );
    }    
  }
}
