/*
 * Flies a pooled object from inFrom to inTo with an iTween easeInExpo move. While it travels, the
 * optional image and text children bob up and back with a ping-pong MoveBy. When the move ends,
 * iTween calls OnCompleteFly through the oncomplete hash key; it returns the object to the pool,
 * then invokes the callback with the stored parameter. Each bob coroutine waits the whole flight,
 * removes its child's tweens and restores that child's saved local position.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5UIFlyto : MonoBehaviour
{
    public Image                        imageFly;
    public Text                         textFly;

    /// <summary>
    /// Height of the child bob. It is stored per call and read by both coroutines.
    /// </summary>
    float                               jumpAmount = 1f;

    Action<int>                       callbackComplete;
    /// <summary>
    /// Passed back to the callback unchanged; it is -1 when Fly is called without a parameter.
    /// </summary>
    int                                 callbackParam;

    public void Fly( Vector3 inTo, Vector3 inFrom, float inDuration, float inJumpAmount, Action<int> inCallback, int inParam = -1 )
    {
        callbackComplete = inCallback;
        transform.position = inFrom;
        callbackParam = inParam;        

        Hashtable hash = LsUtiliTween.AddHash_position( null, inTo );
         hash = LsUtiliTween.AddHash_time( hash, inDuration );
         hash = LsUtiliTween.AddHash_easetype( hash, iTween.EaseType.easeInExpo );
         hash = LsUtiliTween.AddHash_oncomplete( hash, "OnCompleteFly" );
        iTween.MoveTo( this.gameObject, hash );

        // Must be set before the StartCoroutine calls below, because each coroutine runs up to its
        // first yield immediately and reads jumpAmount there.
        jumpAmount = inJumpAmount;

        if( imageFly )
            StartCoroutine( "CoroutineJumpImage", inDuration );
        if( textFly )
            StartCoroutine( "CoroutineJumpText", inDuration );
    }

    IEnumerator CoroutineJumpImage( float inDuration )
    {
        Vector3 oldPosition = imageFly.transform.localPosition;

        Hashtable hash = LsUtiliTween.AddHash_amount( null, Vector3.up * jumpAmount );
        // Each leg of the ping-pong takes half the flight: for a 1 s flight the child rises for
        // 0.5 s and falls back for 0.5 s.
        hash = LsUtiliTween.AddHash_time( hash, inDuration * 0.5f );
        hash = LsUtiliTween.AddHash_looptype( hash, iTween.LoopType.pingPong );
        hash = LsUtiliTween.AddHash_easetype( hash, iTween.EaseType.easeOutExpo );
        iTween.MoveBy( imageFly.gameObject, hash );

        // WaitForSeconds uses scaled time, so under a zero timeScale the child is not reset.
        yield return new WaitForSeconds( inDuration );

        LsUtiliTween.RemoveTweenRecursive( imageFly.gameObject );
        // Restoring the saved position undoes any offset left by a tween cut off mid-leg.
        imageFly.transform.localPosition = oldPosition;
    }

    IEnumerator CoroutineJumpText( float inDuration )
    {
        Vector3 oldPosition = textFly.transform.localPosition;

        Hashtable hash = LsUtiliTween.AddHash_amount( null, Vector3.up * jumpAmount );
        hash = LsUtiliTween.AddHash_time( hash, inDuration * 0.5f );
        hash = LsUtiliTween.AddHash_looptype( hash, iTween.LoopType.pingPong );
        hash = LsUtiliTween.AddHash_easetype( hash, iTween.EaseType.easeOutExpo );
        iTween.MoveBy( textFly.gameObject, hash );

        yield return new WaitForSeconds( inDuration );

        LsUtiliTween.RemoveTweenRecursive( textFly.gameObject );
        textFly.transform.localPosition = oldPosition;
    }

    public void OnCompleteFly()
    {
        // The object goes back to the pool before the callback runs, so the callback sees it
        // already returned.
        LsObjectPool.Static.Return( this.gameObject );

        if( callbackComplete != null )
            callbackComplete( callbackParam );
    }
}
