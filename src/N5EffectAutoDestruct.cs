/*
 * Waits until duration seconds of scaled frame time pass, or until DestructQucikly is called. It
 * then returns the object to the pool if one exists, leaves N5FxControl.listAutoDestruct, and
 * destroys only this component.
 */
using UnityEngine;
using System.Collections;

public class N5EffectAutoDestruct : MonoBehaviour
{
	public float duration;
	private bool destructQuickly = false;
	
	void Start()
	{
		StartCoroutine ("CoroutineDestruct");
	}

	public void DestructQucikly ()
	{
		destructQuickly = true;
	}

	private IEnumerator CoroutineDestruct()
	{
		var timeAccum = 0.0f;

		while (true) 
		{
			if(destructQuickly)
			{
				break;
			}

			// The check is strict and runs before time is added, so a duration of 0 still waits
			// one frame.
			if(timeAccum > duration)
			{
				break;
			}

			timeAccum += Time.deltaTime;

			yield return null;
		}

		if (LsObjectPool.Static)
		{
			LsObjectPool.Static.Return (gameObject);
		}

		if(N5FxControl.listAutoDestruct.Contains(this))
		{
			N5FxControl.listAutoDestruct.Remove(this);
		}

		destructQuickly = false;
		Destroy (this);
	}
}
