/*
 * Freezes Time.timeScale while enabled; on disable it restores the saved scale, raised to 1 if it
 * was lower.
 */
using UnityEngine;

public class N5PauseForGuide : MonoBehaviour
{
    float oldTimeScale = 1.0f;

    void OnEnable()
    {
        oldTimeScale = Time.timeScale;
        Time.timeScale = 0.0f;
    }
    void OnDisable()
    {
        Time.timeScale = oldTimeScale >= 1.0f ? oldTimeScale : 1.0f;
    }
}
