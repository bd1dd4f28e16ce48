// Stand-in for the OrbitCamera camera controller: keeps the camera on an orbit around a centre point (elevation _y, distance _distance; the yaw is 0) looking at it.
using System;
using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
    public float _y = 30f;
    public float _distance = 200f;
    public Vector3 center = Vector3.zero;
    public bool pauseUpdate = false;

    // The zoom is the orbit distance: the game zooms in by setting it below the current
    // distance and back out by raising it again (N5GameMaster.LevelupAndSkills.cs CoroutineBossAlert).
    public float GetZoom()
    {
        return _distance;
    }

    public void SetZoom(float zoom)
    {
        _distance = zoom;
    }

    private void Update()
    {
        if (pauseUpdate)
        {
            return;
        }
        double pitch = _y * Math.PI / 180.0;
        Vector3 offset = new Vector3(0f, (float)Math.Sin(pitch) * _distance, -(float)Math.Cos(pitch) * _distance);
        transform.position = center + offset;
        transform.LookAt(center);
    }
}
