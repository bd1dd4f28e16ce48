/*
 * Plays a pooled floating-number effect. StartEffect restarts the alpha and position tweens
 * already on the object and scales it in from a quarter of its original scale to normal or 1.75x
 * size. It also starts a coroutine that returns the object to LsObjectPool once the alpha tween's
 * duration has passed in real time. The onCoroutine flag marks a pending return, so if the object
 * is disabled mid-wait (stopping the coroutine) and later re-enabled, OnEnable returns it to the
 * pool at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class N5UIDigitEffect : MonoBehaviour
{
    public class AddGoldData
    {
        public bool isBig;
        public int goldAmount;

        public AddGoldData( bool inIsBig, int inAmount )
        {
            isBig = inIsBig;
            goldAmount = inAmount;
        }
    }
    [HideInInspector] public Text       textDigit;

    TweenAlpha tweenAlpha;
    TweenPosition tweenPosition;
    /// <summary>
    /// Scale captured once in Awake. Every later effect scales from it, so repeated effects on a
    /// pooled object don't compound.
    /// </summary>
    Vector3 localScale;

    bool onCoroutine = false;

    void Awake()
    {
        textDigit = this.gameObject.GetComponent<Text>();
        tweenAlpha = this.gameObject.GetComponent<TweenAlpha>();
        tweenPosition = this.gameObject.GetComponent<TweenPosition>();
        localScale = transform.localScale;
    }

    void OnEnable()
    {
        if( onCoroutine )
        {
            LsObjectPool.Static.Return( gameObject );
        }
        onCoroutine = false;
    }

    void OnDestroy() {
        
    }

    public void StartEffect(bool isBig)
    {
        // Stopping by name cancels the previous pending return, so a restarted effect gets its
        // full duration.
        StopCoroutine("CoroutineTween");
        StartCoroutine( "CoroutineTween", tweenAlpha.duration );
        tweenAlpha.ResetToBeginning();
        tweenAlpha.PlayForward();
        tweenPosition.ResetToBeginning();
        tweenPosition.PlayForward();

        // With a base scale of 1, a big effect targets 1.75 and a normal one targets 1.
        Vector3 newScale = isBig == false ? localScale : localScale * 1.75f;

        // The scale-in takes a quarter of the fade time: a 1 s fade gives a 0.25 s pop from 0.25x.
        TweenScale tween = TweenScale.Begin( gameObject, tweenAlpha.duration * .25f, newScale );
        tween.from = localScale * .25f;
        tween.method = UITweener.Method.EaseIn;

        if( isBig )
        {
            transform.localScale = localScale * 1.75f;
        }
        else
        {
            transform.localScale = localScale;
        }
    }

    IEnumerator CoroutineTween( float delay )
    {
        onCoroutine = true;

        float timeStart = Time.realtimeSinceStartup;

        // Real time is used, so the return still happens while Time.timeScale is 0.
        while( Time.realtimeSinceStartup - timeStart < delay ) { yield return null; }

        LsObjectPool.Static.Return( this.gameObject );

        onCoroutine = false;
    }
}
