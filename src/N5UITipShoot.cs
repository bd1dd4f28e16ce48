/*
 * Loops a tutorial animation: a finger taps, a click effect and a "touch" label appear, and then
 * the whole object slides 250 units up while a "drag" label shows. Awake records the start and end
 * positions and the effect's world position. OnEnable switches off leftover tweeners and restarts
 * the loop coroutine by name, so only one loop runs. Update holds the effect at its recorded world
 * position while this object moves.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5UITipShoot : MonoBehaviour
{
	public Image imageTipfinger;
	public Image imageTouchText;
	public Image imageDragText;

	public GameObject objectFxClick;
	public ParticleSystem particleClick;

	Vector3 startPosition;
	Vector3 endPosition;
	Vector3 fxStartPosition;

	void Awake()
	{
		startPosition = transform.localPosition;
		endPosition = startPosition;
		// The end position is 250 units above the start in local space, so the drag runs upward.
		endPosition.y += 250;

		fxStartPosition = objectFxClick.transform.position;
	}

	void OnEnable()
	{
		TweenScale tweenScale = imageTipfinger.gameObject.GetComponent<TweenScale>();
		if (tweenScale) { tweenScale.enabled = false; }

		TweenPosition tweenPosition = gameObject.GetComponent<TweenPosition>();
		if (tweenPosition) { tweenPosition.enabled = false; }

		StopCoroutine("CoroutineControlTip");
		StartCoroutine("CoroutineControlTip");
	}

	void Update()
	{
		// This runs every frame, so the effect stays at its Awake world position even while this
		// object is tweened.
		objectFxClick.transform.position = fxStartPosition;
	}

	IEnumerator CoroutineControlTip()
	{
		// One cycle lasts 0.7 + 0.5 + 0.25 + 1.5 = 2.95 s. The 1 s slide runs from 1.2 s to 2.2 s,
		// and the position snaps back when the next cycle begins.
		while (true)
		{
			imageTouchText.gameObject.SetActive(false);
			imageDragText.gameObject.SetActive(false);

			this.transform.localPosition = startPosition;

			TweenScale tweenScale = TweenScale.Begin(imageTipfinger.gameObject, 0.65f, Vector3.one);
			tweenScale.from = Vector3.one * 1.35f;
			tweenScale.method = UITweener.Method.EaseOut;

			// The finger's 0.65 s scale tween finishes 0.05 s before this wait ends and the click
			// appears.
			yield return new WaitForSeconds(0.7f);

			objectFxClick.SetActive(true);
			particleClick.Clear(true);
			particleClick.Play(true);

			imageTouchText.gameObject.SetActive(true);
			TweenScale tweenScaleText = TweenScale.Begin(imageTouchText.gameObject, 0.2f, Vector3.one);
			tweenScaleText.from = Vector3.one * 0.25f;
			tweenScaleText.method = UITweener.Method.BounceIn;

			yield return new WaitForSeconds(0.5f);

			TweenPosition tweenPosition = TweenPosition.Begin(this.gameObject, 1f, endPosition);
			tweenPosition.from = startPosition;

			imageTouchText.gameObject.SetActive(false);

			yield return new WaitForSeconds(0.25f);

			imageDragText.gameObject.SetActive(true);

			yield return new WaitForSeconds(1.5f);

			objectFxClick.SetActive(false);
		}
	}
}
