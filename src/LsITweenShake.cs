/*
 * Each time the object is enabled, starts an iTween rotation shake of 2.5 on every axis that lasts
 * 20 seconds.
 */
using System.Collections;
using UnityEngine;

public class LsITweenShake : MonoBehaviour {

    void OnEnable()
    {
        Hashtable argsTable = null;

        argsTable = LsUtiliTween.AddHash_amount( argsTable, new Vector3(2.5f, 2.5f, 2.5f));
        argsTable = LsUtiliTween.AddHash_time( argsTable, 20f);
        
        iTween.ShakeRotation(gameObject, argsTable);
    }
}
