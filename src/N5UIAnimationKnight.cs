/*
 * Passes each EVENT_UI_KNIGHT_ANIMATION string to the Animator as a trigger, from Awake until the
 * object is destroyed.
 */
using UnityEngine;

public class N5UIAnimationKnight : MonoBehaviour {
	public Animator animControl;

	void Awake() {
		LsEventListener.AddListener("EVENT_UI_KNIGHT_ANIMATION", this);
	}
	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}
	void EVENT_UI_KNIGHT_ANIMATION(string inTrigger) {
		animControl.SetTrigger(inTrigger);
	}

}
