/*
 * Shows a floating score label that flies to a target position, reports the gained gold when it
 * arrives, and then returns itself to the object pool. FlyTo stores the score and flags, starts an
 * iTween move whose completion message calls OnCompleteFly, and starts a coroutine that bobs the
 * gold icon during the flight. OnEnable clears leftover tweens and restores the text alpha, which
 * a reused pooled instance needs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5UIScore : MonoBehaviour
{
	public Text textScore;
	public Text textCombo;
	public Image imageGold;

	private bool isBigPoint;
	private bool needGoldPlus;
	private int addScore;

	void OnEnable()
	{
		// A pooled instance may still carry tweens from its last use, so they are removed before
		// it is reused.
		LsUtiliTween.RemoveTweenRecursive(gameObject);
		Color color = textScore.color;
		color.a = 1f;
		textScore.color = color;
	}

	public void FlyTo(int inScore,
		Vector3 inStartPos,
		Vector3 inEndPos,
		bool isBig,
		bool inNeedGoldPlus,
		float inDuration = 0.85f)
	{
		// The completion callback takes no arguments, so the values it broadcasts are kept in
		// fields until the flight ends.
		this.isBigPoint = isBig;
		this.needGoldPlus = inNeedGoldPlus;
		this.addScore = inScore;
		this.textScore.text = this.addScore.ToString();
		
		Hashtable iTweenParam = LsUtiliTween.AddHash_position(null, inEndPos);
		iTweenParam = LsUtiliTween.AddHash_time(iTweenParam, inDuration);
		iTweenParam = LsUtiliTween.AddHash_easetype(iTweenParam, iTween.EaseType.easeInExpo);
		iTweenParam = LsUtiliTween.AddHash_oncomplete(iTweenParam, "OnCompleteFly");
		
		iTween.MoveTo(gameObject, iTweenParam);
		
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_REWARD);
		
		// The bobbing uses the same duration as the flight, so the icon is reset at about the time
		// the label arrives.
		StartCoroutine("CoroutineGoldJump", inDuration);
	}

	System.Collections.IEnumerator CoroutineGoldJump(float inDuration)
	{
		Vector3 pos = imageGold.transform.localPosition;

		Hashtable iTweenParam = LsUtiliTween.AddHash_amount(null, Vector3.up * 2.5f);
		// Each half of the ping-pong lasts half the flight; with the default 0.85 s that is 0.425
		// s up and 0.425 s back, one full bob.
		iTweenParam = LsUtiliTween.AddHash_time(iTweenParam, inDuration * 0.5f);
		iTweenParam = LsUtiliTween.AddHash_looptype(iTweenParam, iTween.LoopType.pingPong);
		iTweenParam = LsUtiliTween.AddHash_easetype(iTweenParam, iTween.EaseType.easeOutExpo);
		iTween.MoveBy(imageGold.gameObject, iTweenParam);

		yield return new WaitForSeconds(inDuration);
		// The ping-pong tween would loop forever, so it is removed and the saved local position is
		// put back.
		LsUtiliTween.RemoveTweenRecursive(imageGold.gameObject);
		imageGold.transform.localPosition = pos;
	}

	void OnCompleteFly()
	{
		LsEventListener.Broadcast("EVENT_ADD_GOLD", addScore, isBigPoint, needGoldPlus);
		LsObjectPool.Static.Return(gameObject);
	}
}
