/*
 * Each time the object is enabled, restarts a timer that returns it to LsObjectPool after delay
 * seconds.
 */
using System.Collections;
using UnityEngine;

public class N5DelayedReturn : MonoBehaviour
{
    public float delay = 1.5f;

	private void OnEnable()
	{
		StopCoroutine("CoroutineDelayedReturn");
		StartCoroutine("CoroutineDelayedReturn");
	}

	private IEnumerator CoroutineDelayedReturn()
	{
		yield return new WaitForSeconds(delay);

		LsObjectPool.Static.Return(gameObject);
	}
}
