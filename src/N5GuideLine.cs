/*
 * Draws an aiming guide from a pool of dot objects plus one end marker, run by a two-state machine
 * built on LsState. Awake builds the pool once. Aiming records the arrow's position as the start
 * point and passes AIMMING to SetNextState, and UpdateAimDirection turns an angle into the
 * direction the dots follow. Each AIMMING frame sphere-casts against the wall, wall_far and enemy
 * layers, places the dots along the ray up to any hit, moves the end marker, then advances and
 * rescales the dots so they flow outward. DISABLE hides the pool and the marker, and OnEnable
 * jumps straight to DISABLE.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PelvovelLibrary;

public class N5GuideLine : LsState<N5GuideLine.GuideState> {
    public enum GuideState { DISABLE, AIMMING,END };

    public Transform transformArrow;
    public GameObject prefabDot;
    public GameObject prefabDotEnd;

    private GameObject endObject;

    /// <summary>
    /// Three parallel arrays indexed by dot: the object, its cached transform, and how far along
    /// the line that dot currently sits.
    /// </summary>
    private GameObject[] arrayGameObjectDot;
    private Transform[] arrayTransformDot;
    private float[] arrayDistanceDot;

    public int numberOfDot = 10;
    public float lineLength = 20f;
    public float lengthBetweenDot = 1f;
    public float dotSpeedPerSecond = 5f;
    public float maxScale = 1.0f;
    public float minScale = 0.5f;
    /// <summary>
    /// Starting spacing for the dots, set in Awake as lineLength / numberOfDot; with the defaults
    /// 20 / 10 = 2, the dots begin at 0, 2, ..., 18.
    /// </summary>
    private float dotDistanceBetweein;

    private int layerMask;
    private Vector3 startPosition;
    private Vector3 aimDirection;

    public float aimAngle = 0.0f;

	void Awake () {
        // numberOfDot is read here to size the pool, so changing it after Awake leaves the arrays
        // at their old length.
        arrayGameObjectDot = new GameObject[numberOfDot];
        arrayTransformDot = new Transform[numberOfDot];
        arrayDistanceDot = new float[numberOfDot];

        for (int i = 0; i < numberOfDot; ++i)
        {
            GameObject objectDot = GameObject.Instantiate(prefabDot) as GameObject;
            arrayGameObjectDot[i] = objectDot;
            arrayTransformDot[i] = objectDot.transform;
            arrayTransformDot[i].SetParent(this.transform);

            objectDot.SetActive(false);

            // Only a starting scale; AIMMING overwrites each dot's localScale every frame.
            objectDot.transform.localScale = new Vector3(N5Config.Static.unitRadius * 0.5f, 0.1f, N5Config.Static.unitRadius * 0.5f);
        }

        endObject = GameObject.Instantiate(prefabDotEnd) as GameObject;
        endObject.transform.SetParent(this.transform);

        dotDistanceBetweein = lineLength / numberOfDot;

        // One bit per layer, so the sphere cast stops only at walls, far walls and enemies.
        layerMask = 1 << LayerMask.NameToLayer("wall");
        layerMask |= 1 << LayerMask.NameToLayer("wall_far");
        layerMask |= 1 << LayerMask.NameToLayer("enemy");
        // The end marker is twice unitRadius across, the diameter of the sphere used in the cast.
        endObject.transform.localScale = Vector3.one * N5Config.Static.unitRadius * 2;
    }

    void OnEnable()
    {
        // Stops coroutines still running from before the object was disabled, then goes straight
        // to DISABLE.
        StopAllCoroutines();
        Goto(N5GuideLine.GuideState.DISABLE);
    }

    void Update()
    {
        
    }

    public void Aiming()
    {
        // The start point is sampled once, not every frame, so moving the arrow while aiming
        // leaves the line in place until Aiming is called again.
        startPosition = transformArrow.position;
        SetNextState(N5GuideLine.GuideState.AIMMING);
    }

    public void UpdateAimDirection(float inDegree)
    {
        float maxDegree = N5Config.Static.maxGuideAngle;
        
        if (inDegree > maxDegree)
        {
            inDegree = maxDegree;
        }
        else if (inDegree < -maxDegree)
        {
            inDegree = -maxDegree;
        }

        // The tangent gives the sideways offset per unit forward on z. For example, 30° gives
        // about 0.577, and (0.577, 0, 1) normalised is about (0.5, 0, 0.866), which stays in the
        // horizontal plane.
        float length = Mathf.Tan(Mathf.Deg2Rad * inDegree);
        aimDirection = new Vector3(length, 0, 1).normalized;
    }

    public Vector3 GetCurrentAimDirection()
    {
        return aimDirection;
    }

    #region coroutines
    IEnumerator DISABLE_STATE()
    {
        for (int i = 0; i < arrayTransformDot.Length; ++i )
        {
            arrayGameObjectDot[i].gameObject.SetActive(false);
        }

        endObject.SetActive(false);

        // Idles until m_State changes, then hands over through NextState.
        while(m_State == GuideState.DISABLE)
        {
            yield return null;
        }

        NextState();
    }

    IEnumerator AIMMING_STATE()
    {
        Transform transformDot;

        for (int i = 0; i < numberOfDot; ++i)
        {
            transformDot = arrayTransformDot[i];
            transformDot.gameObject.SetActive(true);
            // Restarts every dot at its evenly spaced distance from the start point.
            arrayDistanceDot[i] = i * dotDistanceBetweein;
        }

        endObject.SetActive(true);
        float unitRadius = N5Config.Static.unitRadius;

        while (m_State == GuideState.AIMMING)
        {
            RaycastHit raycastHit;
            
            // Casting a sphere of unitRadius stops the path where a body of that radius would
            // first touch a wall or enemy, within lineLength.
            if (Physics.SphereCast(startPosition, unitRadius, aimDirection, out raycastHit, lineLength, layerMask))
            {
                // The marker sits one radius out from the contact point along the surface normal,
                // roughly where the sphere's centre would be at contact.
                Vector3 endPosition = raycastHit.point + raycastHit.normal * unitRadius;
                Vector3 reflectDir = Vector3.Reflect(aimDirection, raycastHit.normal);

                float lengthPastHit = lineLength - raycastHit.distance;
                // This holds a distance: it reduces to the hit distance minus 1.5 radii. For
                // example, a hit at 8 with radius 0.5 gives 7.25, so dots at 7.25 or beyond are
                // hidden and stay short of the end marker.
                float numValidDot = lineLength - lengthPastHit - unitRadius * 1.5f;

                for (int i = 0; i < numberOfDot; ++i)
                {
                    GameObject dotObject = arrayTransformDot[i].gameObject;
                    if (arrayDistanceDot[i] < numValidDot)
                    {
                        // The activeSelf checks keep SetActive from being called every frame on
                        // dots that are already in the right state.
                        if (!dotObject.activeSelf)
                        {
                            dotObject.SetActive(true);
                        }

                        arrayTransformDot[i].position = startPosition + arrayDistanceDot[i] * aimDirection;
                    }
                    else
                    {
                        if (dotObject.activeSelf)
                        {
                            dotObject.SetActive(false);
                        }
                    }
                }

                endObject.transform.position = endPosition;
            }
            else
            {
                for (int i = 0; i < numberOfDot; ++i)
                {
                    Vector3 posDotUpdate = startPosition + arrayDistanceDot[i] * aimDirection;
                    arrayTransformDot[i].position = posDotUpdate;
                    if (!arrayGameObjectDot[i].activeSelf)
                    {
                        arrayGameObjectDot[i].SetActive(true);
                    }
                }

                // With no hit, the marker goes to the full line length along the aim.
                endObject.transform.position = startPosition + aimDirection * lineLength;
            }

            for (int i = 0; i < numberOfDot; ++i)
            {
                // Dots grow with distance. With the defaults, a dot at 10 of 20 gets lerp(0.5, 1,
                // 0.5) = 0.75.
                arrayTransformDot[i].localScale = Vector3.one * Mathf.Lerp(minScale, maxScale, arrayDistanceDot[i] / lineLength);
                // The advance is scaled by frame time, and a dot that passes lineLength restarts
                // at 0, which makes the flow loop.
                arrayDistanceDot[i] += dotSpeedPerSecond * Time.deltaTime;
                if (arrayDistanceDot[i] > lineLength)
                {
                    arrayDistanceDot[i] = 0;
                }
            }
            
            yield return null;
        }

        NextState();
    }
    #endregion
}
