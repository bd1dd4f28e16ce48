/*
 * Plays a set of Spine skeleton animations when a GUI effect event carrying the selected enum
 * value arrives, then hides them once the longest clip, or a fixed playTime, has elapsed. The
 * component registers for four event names that match its private handler names. A reserve call
 * only sets a flag, which a later play-reserved call consumes.
 */
using System.Collections;
using UnityEngine;

public class N5SkeletonAnimator : MonoBehaviour
{
	public enum EVENT
	{
		GAIN_GOLD,
		LEVEL_UP,
		ADD_KNIGHT,
		ENABLE_BUTTON_BUY,
		ENABLE_BUTTON_UPGRADE,
		ENABLE_BUTTON_THUNDER,
		ENABLE_BUTTON_SPEAR_TRAP,
		ENABLE_BUTTON_HEAL,
		NEW_RECORD,
		NEW_RECORD_RESULT,
		KNIGHT_UPGRADE,
		END
	}

	public EVENT eventSelected = EVENT.END;

	/// <summary>
	/// Any value above zero replaces the computed clip duration; the default of -1 keeps the
	/// longest clip's length.
	/// </summary>
	public float playTime = -1f;

	public SkeletonAnimation[] arrayAnimation;

	/// <summary>
	/// Cleared after every play, so one reservation triggers at most one playback.
	/// </summary>
	private bool isReserved;

	private void Awake()
	{
		LsEventListener.AddListener("EVENT_FXGUI_PLAY", this);
		LsEventListener.AddListener("EVENT_FXGUI_STOP", this);
		LsEventListener.AddListener("EVENT_FXGUI_RESERVE", this);
		LsEventListener.AddListener("EVENT_FXGUI_PLAY_RESERVED", this);
	}

	private void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	private IEnumerator CoroutineStop(float inDuration)
	{
		yield return new WaitForSeconds(inDuration);
		for (int i = 0; i < arrayAnimation.Length; i++)
		{
			arrayAnimation[i].gameObject.SetActive(false);
		}
	}

	private void EVENT_FXGUI_PLAY(EVENT inEvent)
	{
		if (!base.gameObject.activeSelf || inEvent != eventSelected)
		{
			return;
		}
		float playDuration = 0f;
		for (int i = 0; i < arrayAnimation.Length; i++)
		{
			arrayAnimation[i].Reset();
			if (!arrayAnimation[i].gameObject.activeSelf)
			{
				arrayAnimation[i].gameObject.SetActive(true);
			}
			// The longest clip sets the hide delay: clips of 1.2s and 0.8s give 1.2s.
			float duration = arrayAnimation[i].skeletonDataAsset.GetSkeletonData(true).FindAnimation(arrayAnimation[i].AnimationName).duration;
			if (duration > playDuration)
			{
				playDuration = duration;
			}
		}
		if (playTime > 0f)
		{
			playDuration = playTime;
		}
		// Name-based stop cancels any pending hide, so replaying restarts the timer; this works
		// only because the coroutine is started by name.
		StopCoroutine("CoroutineStop");
		// Unity cannot start coroutines on an object inactive in the hierarchy.
		if (base.gameObject.activeInHierarchy)
		{
			StartCoroutine("CoroutineStop", playDuration);
		}
		isReserved = false;
	}

	private void EVENT_FXGUI_RESERVE(EVENT inEvent)
	{
		if (inEvent == eventSelected)
		{
			isReserved = true;
		}
	}

	private void EVENT_FXGUI_PLAY_RESERVED(EVENT inEvent)
	{
		if (isReserved && inEvent == eventSelected)
		{
			EVENT_FXGUI_PLAY(inEvent);
		}
	}

	private void EVENT_FXGUI_STOP(EVENT inEvent)
	{
		if (inEvent != eventSelected)
		{
			return;
		}
		for (int i = 0; i < arrayAnimation.Length; i++)
		{
			arrayAnimation[i].Reset();
			if (arrayAnimation[i].gameObject.activeSelf)
			{
				arrayAnimation[i].gameObject.SetActive(false);
			}
		}
	}
}
