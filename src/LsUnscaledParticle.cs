/*
 * Advances the attached particle system by real time while game time is nearly stopped.
 */
using UnityEngine;

public class LsUnscaledParticle : MonoBehaviour {
	ParticleSystem particleSystemCache;

	void Awake() {
		particleSystemCache = gameObject.GetComponent<ParticleSystem>();
	}

	void Update() {
		if (particleSystemCache && Time.timeScale < 0.01f) {
			// Includes child systems and continues without restarting.
			particleSystemCache.Simulate(Time.unscaledDeltaTime, true, false);
		}
	}
}
