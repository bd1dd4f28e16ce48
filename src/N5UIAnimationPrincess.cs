/*
 * Controls the princess cut-in shown for spells and for the ending. Start records the base scale
 * and hides every child renderer and the animator. The spell and ending events reactivate the
 * object and start a coroutine that places the model left of the screen, tweens it to the center
 * at 1.75x scale, fires an animation trigger, then tweens it off to the right at its original
 * scale. The spell path broadcasts the skill start, effect and end events and deactivates itself.
 * The ending path swaps the texture, shows the tears, and stays visible until
 * EVENT_UI_ENDING_EVENT_ENDED resets everything.
 */
using UnityEngine;
using System.Collections;

public class N5UIAnimationPrincess : MonoBehaviour {
	public Animator animControl;
	public Renderer[] arrayRenderer;

	public Texture textureNormal;
	public Texture textureEnding;

	public GameObject tearRoot;

	Vector3 initPosition;
	Vector3 initLocalScale;

	Material materialPrincess;

	void Awake() {
		LsEventListener.AddListener("EVENT_UI_PRINCESS_SPELL", this);
		LsEventListener.AddListener("EVENT_UI_PRINCESS_ANIMATION", this);
		LsEventListener.AddListener("EVENT_UI_PRINCESS_ENDING", this);
		LsEventListener.AddListener("EVENT_UI_ENDING_EVENT_ENDED", this);
	}
	void Start() {
		initPosition = transform.position;
		initLocalScale = transform.localScale;

		// Replaces whatever was assigned in the Inspector with every Renderer under this object,
		// so the show and hide loops cover all children.
		arrayRenderer = gameObject.GetComponentsInChildren<Renderer>();
		foreach(Renderer renderer in arrayRenderer) {
			renderer.enabled =  false;
		}
		animControl.enabled = false;

		SkinnedMeshRenderer skinny = gameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skinny) {
			// Uses material rather than sharedMaterial, so texture swaps change only this
			// renderer's instance.
			materialPrincess = skinny.material;
		}
	}
	void OnDestroy() {
		LsEventListener.RemoveListener(this);
	}
	void EVENT_UI_PRINCESS_ANIMATION(string inTrigger) {
		animControl.SetTrigger(inTrigger);
	}
	void EVENT_UI_PRINCESS_SPELL(N5Spell.Type inSpell) {
		gameObject.SetActive(true);
		// The object is activated first because Unity cannot start a coroutine on an inactive
		// GameObject.
		StartCoroutine("CoroutineSpellStart", inSpell);
	}
	void EVENT_UI_PRINCESS_ENDING() {
		gameObject.SetActive(true);
		StartCoroutine("CoroutineEnding");
	}
	void EVENT_UI_ENDING_EVENT_ENDED() {
		// Scale
		transform.localScale = initLocalScale;

		// Animation
		animControl.enabled = false;
		foreach(Renderer renderer in arrayRenderer) {
			renderer.enabled = false;
		}

		// Additional
		materialPrincess.mainTexture = textureNormal;
		tearRoot.SetActive(false);

		// Disable Mine
		gameObject.SetActive(false);
	}

	IEnumerator CoroutineSpellStart(N5Spell.Type inSpell) {
		yield return null;

		LsEventListener.Broadcast("EVENT_PRINCESS_SKILL", true, inSpell);

		// Disable Level Model
		if(inSpell == N5Spell.Type.METHO) {
			// The level layer is hidden only for METHO, but it is restored after every spell.
			// Setting the bit again has no effect when it was never cleared.
			Camera.main.cullingMask &= ~(1 << LayerMask.NameToLayer("level"));
		}

		// Enable Animation
		animControl.enabled = true;
		foreach(Renderer renderer in arrayRenderer) {
			renderer.enabled =  true;
		}

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_START);

		// Position
		Vector3 leftPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                           N5GameMaster.Static.canvasRoot, 
		                                                           new Vector3(-(float)Screen.width/2, Screen.height/3f, 0) );
		transform.position = leftPosition;

		Vector3 centerPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                             N5GameMaster.Static.canvasRoot, 
		                                                             new Vector3(Screen.width/2f, Screen.height/3f, 0) );

		Hashtable ht = LsUtiliTween.AddHash_position(null, centerPosition);
		ht = LsUtiliTween.AddHash_time(ht, 0.5f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, ht);

		ht = LsUtiliTween.AddHash_scale(null, (initLocalScale * 1.75f) );
		ht = LsUtiliTween.AddHash_time(ht, 0.5f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, ht);

		// Timeline: the entry tween takes 0.5 s, the trigger fires at 1.0 s, the exit starts at
		// 2.0 s, EVENT_SPELL_EFFECT fires at 2.2 s, and cleanup runs at 5.45 s.
		yield return new WaitForSeconds(1.0f);
		animControl.SetTrigger("Spell_Thunder");
		yield return new WaitForSeconds(1.0f);

		// Position
		Vector3 rightPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                            N5GameMaster.Static.canvasRoot,  
		                                                            new Vector3(Screen.width*1.5f, Screen.height/3f, 0) );
		ht = LsUtiliTween.AddHash_position(null, rightPosition);
		ht = LsUtiliTween.AddHash_time(ht, 0.5f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, ht);

		ht = LsUtiliTween.AddHash_scale(null, initLocalScale );
		ht = LsUtiliTween.AddHash_time(ht, 0.5f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, ht);

		yield return new WaitForSeconds(0.2f);
		// The spell effect starts 0.2 s into the exit tween, while the model is still leaving.
		LsEventListener.Broadcast("EVENT_SPELL_EFFECT", inSpell);

		yield return new WaitForSeconds(3.25f);

		// Disable Animation
		animControl.enabled = false;
		foreach(Renderer renderer in arrayRenderer) {
			renderer.enabled =  false;
		}

		// Enable Level Model
		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("level");

		LsEventListener.Broadcast("EVENT_SPELL_END", inSpell);
		// The skill-off broadcast is sent before the object deactivates itself, which also ends
		// this coroutine.
		LsEventListener.Broadcast("EVENT_PRINCESS_SKILL", false, inSpell);

		gameObject.SetActive(false);
	}
	IEnumerator CoroutineEnding() {
		// Enable Animation
		animControl.enabled = true;
		foreach(Renderer renderer in arrayRenderer) {
			renderer.enabled =  true;
		}

		// Position
		Vector3 leftPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                           N5GameMaster.Static.canvasRoot, 
		                                                           new Vector3(-(float)Screen.width/2, Screen.height/3f, 0) );
		transform.position = leftPosition;
		Vector3 centerPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                             N5GameMaster.Static.canvasRoot, 
		                                                             new Vector3(Screen.width/2f, Screen.height/3f, 0) );

		// Calculate Point for When Camera is Victory Sheeze
		centerPosition -= (Camera.main.transform.position - centerPosition).normalized * 3;
		
		Hashtable ht = LsUtiliTween.AddHash_position(null, centerPosition);
		ht = LsUtiliTween.AddHash_time(ht, 0.75f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, ht);

		ht = LsUtiliTween.AddHash_scale(null, (initLocalScale * 1.75f) );
		ht = LsUtiliTween.AddHash_time(ht, 0.9f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, ht);

		yield return new WaitForSeconds(0.5f);
		// Timeline: the gameover trigger fires at 0.5 s, the texture and tears change at 1.25 s,
		// and the exit tween starts at 2.75 s.
		animControl.SetTrigger("gameover");

		yield return new WaitForSeconds(0.75f);

		// Texture Change
		materialPrincess.mainTexture = textureEnding;
		tearRoot.SetActive(true);
		yield return new WaitForSeconds(1.5f);

		Vector3 rightPosition = LsUtil.CameraRayIntersectFromScreen(Camera.main, 
		                                                            N5GameMaster.Static.canvasRoot,  
		                                                            new Vector3(Screen.width*1.5f, Screen.height/3f, 0) );
		// Unlike the spell path, the ending leaves the model active after it exits. Only
		// EVENT_UI_ENDING_EVENT_ENDED hides it again.
		ht = LsUtiliTween.AddHash_position(null, rightPosition);
		ht = LsUtiliTween.AddHash_time(ht, 1.0f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.MoveTo(gameObject, ht);

		ht = LsUtiliTween.AddHash_scale(null, initLocalScale );
		ht = LsUtiliTween.AddHash_time(ht, 1.0f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutCubic);
		iTween.ScaleTo(gameObject, ht);
	}
}
