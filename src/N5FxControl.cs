/*
 * Effect control. PlayOnce takes a named effect from LsObjectPool, places and shows it, and gives
 * it an N5EffectAutoDestruct that puts it back after the duration; when N5Config.maxPlayOnceEffect
 * effects already run, the oldest is ended early. Units keep N5FxControl components on their
 * effect children and start or stop them by typeEffect (N5UnitBlock.PlayFx/StopFx).
 */
using System.Collections.Generic;
using UnityEngine;

public class N5FxControl : MonoBehaviour
{
    public enum Type
    {
        NONE,
        MOVE
    }

    public delegate void delegateFxControlEnd();

    public static List<N5EffectAutoDestruct> listAutoDestruct = new List<N5EffectAutoDestruct>();

    public Type typeEffect;

    public static void PlayOnce(string poolName, Vector3 position, float duration)
    {
        if (listAutoDestruct.Count >= N5Config.Static.maxPlayOnceEffect)
        {
            listAutoDestruct[0].DestructQucikly();
            listAutoDestruct.RemoveAt(0);
        }

        GameObject effect = LsObjectPool.Static.Take(poolName);
        effect.transform.position = position;
        effect.SetActive(true);

        N5EffectAutoDestruct autoDestruct = effect.AddComponent<N5EffectAutoDestruct>();
        autoDestruct.duration = duration;
        listAutoDestruct.Add(autoDestruct);
    }

    public void Play(delegateFxControlEnd inDelegate)
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Play(true);
        }
    }

    public void Stop()
    {
        foreach (ParticleSystem particle in GetComponentsInChildren<ParticleSystem>())
        {
            particle.Stop();
        }
    }
}
