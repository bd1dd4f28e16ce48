/*
 * A Unity component that only holds a debug-mode switch set in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class Iap1Store : MonoBehaviour
{
    [Tooltip("If you are making a build for student device testing, we recommend turning OFF debug mode")]
    public bool debugMode = false;
}
