/*
 * While enabled, turns its object 45 degrees about the vertical axis every rotateDelay seconds,
 * animated over 0.2 s by iTween, in one direction picked at random on each enable.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class N5RedirectControl : MonoBehaviour
{
    public float rotateDelay = 2.5f;

    /// <summary>
    /// Stopping before starting keeps a single rotation loop running across repeated enables.
    /// </summary>
    void OnEnable() { StopCoroutine("CoroutineRotate"); StartCoroutine("CoroutineRotate"); }

    IEnumerator CoroutineRotate()
    {
        float rotateDirection = Random.Range(0, int.MaxValue) % 2 == 0 ? +1.0f : -1.0f;

        while (true)
        {
            yield return new WaitForSeconds( rotateDelay );
            iTween.RotateAdd(this.gameObject, Vector3.up * 45.0f * rotateDirection, 0.2f);
        }
    }
}
