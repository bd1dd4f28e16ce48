/*
 * Holds the real time, in seconds since startup, when a pooled object was last used.
 */
using UnityEngine;

public class LsObjectLastAccessTime : MonoBehaviour {

    public float lastAccessTime = 0;

    void Awake()
    {
        lastAccessTime = Time.realtimeSinceStartup;
    }
}
