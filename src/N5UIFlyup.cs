/*
 * Raises a pooled object by inJumpAmount from inFrom over inDuration with an iTween easeOutQuart
 * MoveBy. When the move finishes, OnCompleteFly returns the object to the pool and runs the
 * optional callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5UIFlyup : MonoBehaviour
{
    public Image                        imageFly;
    public Text                         textFly;

    float                               jumpAmount = 1f;

    Action                              callbackComplete;

    Vector3                             localScale;

    void Awake()
    {
        localScale = transform.localScale;
    }

    void OnEnable()
    {
    }

    public void Fly( Vector3 inFrom, float inDuration, float inJumpAmount, Action inCallback )
    {
        callbackComplete = inCallback;
        transform.position = inFrom;

        Hashtable hash = LsUtiliTween.AddHash_amount( null, Vector3.up * inJumpAmount );
        hash = LsUtiliTween.AddHash_time( hash, inDuration );
        hash = LsUtiliTween.AddHash_easetype( hash, iTween.EaseType.easeOutQuart );        
        hash = LsUtiliTween.AddHash_oncomplete( hash, "OnCompleteFly" );
        // MoveBy is relative, so the rise starts from the position set just above.
        iTween.MoveBy( this.gameObject, hash );
    }

    public void OnCompleteFly()
    {
        LsObjectPool.Static.Return( this.gameObject );

        if( callbackComplete != null )
            callbackComplete();
    }
}
