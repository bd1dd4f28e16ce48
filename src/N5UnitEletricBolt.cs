/*
 * Play activates the object and enters ACTIVE, which restarts the attached particle system, waits
 * duration seconds (0.35 by default), then stops it and deactivates the object.
 */
using System.Collections;
using UnityEngine;

public class N5UnitEletricBolt : N5Unit<N5UnitEletricBolt.BoltState>
{
	public enum BoltState
	{
		IDLE,
		ACTIVE,
		END
	}

	public float duration = 0.35f;

	public void Play()
	{
		base.gameObject.SetActive(true);
		this.SetNextState(N5UnitEletricBolt.BoltState.ACTIVE);
		this.NextState();
	}

	protected IEnumerator ACTIVE_STATE()
	{
		ParticleSystem particleSystem = base.gameObject.GetComponent<ParticleSystem>();
		particleSystem.Clear(true);
		particleSystem.Play(true);
		yield return new WaitForSeconds(this.duration);
		particleSystem.Stop();
		base.gameObject.SetActive(false);
		yield break;
	}
}
