/*
 * Deactivates its GameObject deactivateDelay seconds after each enable, and restarts the countdown
 * every time the object is enabled again.
 */
using UnityEngine;
using System.Collections;

public class LsDeactivateObject : MonoBehaviour
{
	/// <summary>
	/// Minial delay before deactivate object.
	/// </summary>
	
	public float deactivateDelay = 1f;
	
	/// <summary>
	/// Start deactivate coroutine when it enabled.
	/// </summary>
	
	void OnEnable()
	{
		// Stop possibly running coroutine.
		StopCoroutine( "CoroutineDeactivate" );
		
		// Start our CoroutineDeactive.
		StartCoroutine( "CoroutineDeactivate" );
	}

  /// <summary>
	/// Deactivate the specified sample object after setted delay time.
	/// </summary>
	
	private IEnumerator CoroutineDeactivate()
	{
		// WaitForSeconds uses scaled time, so a lower Time.timeScale lengthens the delay.
		yield return new WaitForSeconds( deactivateDelay );
		gameObject.SetActive( false );
	}

}
