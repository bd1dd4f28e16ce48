/*
 * Shows a floating damage number. PlayTween sets the text, color and an enlarged scale, scales the
 * number up from 10% of its base scale, and moves it up 0.5 units over inTime. A coroutine then
 * hides the text, and onActive stays true until then, so callers can tell the digit is busy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class N5UIDamageDigit : MonoBehaviour {
	[HideInInspector] public bool onActive;

	private Vector3 scaleTextDamage;

	private Text textDamage;
	private Color colorNormal;

	void Awake() {
		scaleTextDamage = transform.localScale;

		textDamage = gameObject.GetComponent<Text>();
		textDamage.enabled = false;
		colorNormal = textDamage.color;
	}
	void OnEnable() {
		// Unity stops coroutines when the object is deactivated, so CoroutineDisable may never
		// run. Resetting here keeps onActive from staying true after reuse.
		textDamage.enabled = false;
		onActive = false;
	}
	public void PlayTween(int inDamage, Vector3 contactPoint, float inTime, bool isCritical = false) {
		if(!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		onActive = true;
		textDamage.enabled = true;
		textDamage.text = inDamage.ToString();

		transform.position = contactPoint;
		textDamage.color = (!isCritical) ? colorNormal : new Color(1.0f, 0.25f, 0.0f);
		// A critical hit shows at 2.5x the base scale in orange-red. A normal hit shows at 1.5x in
		// the original color.
		transform.localScale = scaleTextDamage * ((!isCritical) ? 1.5f : 2.5f);

		Hashtable ht = LsUtiliTween.AddHash_scale(null, scaleTextDamage* 0.1f );
		ht = LsUtiliTween.AddHash_time(ht, inTime );
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic );
		// ScaleFrom animates from 10% of the base scale up to the scale set above.
		iTween.ScaleFrom( gameObject, ht );

		ht = LsUtiliTween.AddHash_amount(null, Vector3.up*0.5f );
		ht = LsUtiliTween.AddHash_time(ht, inTime );
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic );
		iTween.MoveBy( gameObject, ht);

		// For example, with inTime 0.5 the text hides after 0.5 s, or after 0.75 s for a critical
		// hit.
		StartCoroutine("CoroutineDisable", inTime*((!isCritical) ? 1 : 1.5f));
	}
	IEnumerator CoroutineDisable(float inDelay) {
		yield return new WaitForSeconds(inDelay);
		textDamage.enabled = false;
		onActive = false;
	}
}
