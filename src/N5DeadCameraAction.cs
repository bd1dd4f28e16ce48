/*
 * Plays a death cinematic when EVENT_ACTION_DEAD_CAMERA arrives. The camera flies near the dying
 * monster with iTween and keeps looking at a focus point. It then plays either a slow-motion hit
 * or a burst of spell effects, and finally restores the camera, layers and the colliding unit. The
 * sequence runs through LsState states FLYTO, then LOOK_AT, then RETURN, each driven by the
 * coroutine named after it. The camera's position, angles and culling mask are captured in Awake
 * and restored at the end. The event listener is registered in Awake and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class N5DeadCameraAction : LsState<N5DeadCameraAction.CameraState>
{
    public enum CameraState
    {
        FLYTO,
        LOOK_AT,
        RETURN,
        END,
    };
    
	/// <summary>
	/// Length of the iTween camera flight, in seconds.
	/// </summary>
	private const float constFlyTime = 1.0f;

	public Texture2D fadeTexture;

	// camera
	private Camera mainCamera;
	private OrbitCamera orbitCamera;

	private Vector3 originPosition;
	private Vector3 originEulerAngle;
	private float originFov;

	private GameObject targetObject;
	private Vector3 lookAtPosition;

	private Quaternion rotationBackup;
	private Transform transformCollide;
	private Transform transformMonster;
	private Vector3 collideLocalScale;

	private int layerBackupCamera;
	private int layerBackupCollide;
	private int layerBackupMonster;

	private N5UnitBlock.DamagedBy damagedBy;

	void Awake()
	{
		mainCamera = GetComponent<Camera>();
		orbitCamera = GetComponent<OrbitCamera>();

		// Captured once, so every sequence restores the mask the camera had at Awake.
		layerBackupCamera = mainCamera.cullingMask;

		LsEventListener.AddListener("EVENT_ACTION_DEAD_CAMERA", this);

		originPosition = transform.position;
		originEulerAngle = transform.eulerAngles;
		originFov = mainCamera.fieldOfView;
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	void EVENT_ACTION_DEAD_CAMERA(Transform inCollideTransfrom, Transform inMobTransfrom, N5UnitBlock.DamagedBy inBy)
	{
		damagedBy = inBy;
		targetObject = inMobTransfrom.gameObject;

		Vector3 approachPosition;

		if(damagedBy == N5UnitBlock.DamagedBy.NORMAL)
		{
			// Focus point is the midpoint of the two units, raised by 5.
			lookAtPosition = (inCollideTransfrom.position + inMobTransfrom.position) * 0.5f + Vector3.up * 5f;

			rotationBackup = inCollideTransfrom.rotation;
			transformCollide = inCollideTransfrom;

			collideLocalScale = transformCollide.localScale;
			// The colliding unit is enlarged 1.5 times for the shot; its original scale and
			// rotation are saved and restored at the end of LOOK_AT_STATE.
			transformCollide.localScale = transformCollide.localScale * 1.5f;

			var randomAngle = UnityEngine.Random.Range(60f, 120f);
			var randomResult = Quaternion.Euler(0f, randomAngle, 0f);

			var direction = (inMobTransfrom.position - inCollideTransfrom.position).normalized;
			// The unit-to-monster direction is turned 60 to 120 degrees around the vertical axis,
			// and the camera is placed 100 units back along it and 50 up, so each death is viewed
			// from a varied side angle.
			direction = randomResult * direction;

			approachPosition = inCollideTransfrom.position - direction * 100f + Vector3.up * 50f;

			layerBackupCollide = inCollideTransfrom.gameObject.layer;
			LsUtil.SetLayerReculsively(inCollideTransfrom.gameObject, LayerMask.NameToLayer("cam_action"));
		}
		else
		{
			lookAtPosition = inMobTransfrom.position + Vector3.up * 2.5f;
			// The offset is in the monster's local space: 75 to its right, 30 up and 50 behind.
			approachPosition = inMobTransfrom.position + inMobTransfrom.TransformDirection(75f, 30f, -50f);
		}

		transformMonster = inMobTransfrom;

		FlyCamera(approachPosition, "OnCompleteApproach");

		Goto(N5DeadCameraAction.CameraState.FLYTO);

		// The camera then renders only the cam_action, effect and level layers; the monster, and
		// for NORMAL also the colliding unit, are moved to cam_action so they stay visible while
		// other units are hidden.
		var layerAccum = 1 << LayerMask.NameToLayer("cam_action"); 
		layerAccum |= 1 << LayerMask.NameToLayer("effect");
		layerAccum |= 1 << LayerMask.NameToLayer("level");

		layerBackupMonster = inMobTransfrom.gameObject.layer;		
		mainCamera.cullingMask = layerAccum;

		LsUtil.SetLayerReculsively(inMobTransfrom.gameObject, LayerMask.NameToLayer("cam_action"));
	}

	void FlyCamera(Vector3 inTargetPosition, string completeFuntion)
	{
		// Builds the iTween argument table. The oncomplete name is a method that iTween calls on
		// this GameObject when the flight ends.
		Hashtable hashtable = LsUtiliTween.AddHash_position (null, inTargetPosition);
		hashtable = LsUtiliTween.AddHash_time(hashtable, constFlyTime);
		hashtable = LsUtiliTween.AddHash_easetype(hashtable, iTween.EaseType.easeOutExpo);
		hashtable = LsUtiliTween.AddHash_oncomplete(hashtable, completeFuntion);
		iTween.MoveTo(gameObject, hashtable);
	}

	void OnCompleteApproach()
	{
	}

	void OnCompleteReturn()
	{
		SetNextState(N5DeadCameraAction.CameraState.END);
	}
	
	/// <summary>
	/// Re-aims every frame until LOOK_AT_STATE stops it by name; it must be started by string for
	/// StopCoroutine("CoroutineLookat") to find it.
	/// </summary>
	IEnumerator CoroutineLookat()
	{
		while(true)
		{
			transform.LookAt(lookAtPosition);
			yield return null;
		}
	}

	IEnumerator FLYTO_STATE()
	{	
		// Orbit updates are paused so they do not fight the tween and the look-at loop.
		orbitCamera.pauseUpdate = true;
		StartCoroutine("CoroutineLookat");

		// LOOK_AT starts after 0.25 s, while the 1 s flight is still moving.
		yield return new WaitForSeconds(0.25f);

		SetNextState(N5DeadCameraAction.CameraState.LOOK_AT);
		NextState();

		yield return null;
	}

	IEnumerator LOOK_AT_STATE()
	{
		// WaitForSeconds uses scaled time, so at 0.05 the wait of 0.2 × 0.05 = 0.01 s lasts about
		// 0.2 real seconds of slow motion.
		var timeScale = 0.05f;
		N5UnitMyBase unitBase = null;

		if(damagedBy == N5UnitBlock.DamagedBy.NORMAL)
		{
			unitBase = transformCollide.GetComponent<N5UnitMyBase>();

			if(unitBase)
			{
				unitBase.SetTriggerOnAnimator("attack_boss");
			}

			yield return new WaitForSeconds(0.1f);

			N5FxControl.PlayOnce("CFXM_Hit_Boss", lookAtPosition, 0.5f);

			yield return new WaitForSeconds(0.1f);

			Time.timeScale = timeScale;
			yield return new WaitForSeconds(0.2f * timeScale);
		}
		else
		{
			yield return new WaitForSeconds(0.5f);

			var monsterBlock = transformMonster.GetComponent<N5UnitBlock>();

			if(monsterBlock)
			{
				// Spread radius defaults to 2 and uses the box collider's x size when one exists.
				// Ten effects are played at random points within that sphere, 0.025 to 0.1 s
				// apart.
				var sizeOfCollider = 2.0f;
				var boxCollider = monsterBlock.GetComponent<BoxCollider>();

				if(boxCollider)
				{
					sizeOfCollider = boxCollider.size.x;
				}

				// Only THUNDER and FIREBALL pick a name; for any other value fxName stays null.
				string fxName = null;

				if(damagedBy == N5UnitBlock.DamagedBy.THUNDER)
				{
					fxName = "CFXM_Spell_Thunderbolt";
				}
				else if(damagedBy == N5UnitBlock.DamagedBy.FIREBALL) 
				{
					fxName = "CFXM_Spell_Fire";
				}

				for(var aCount = 0; aCount < 10; aCount++)
				{
					var randSphere = UnityEngine.Random.insideUnitSphere;
					var randPosition = lookAtPosition + randSphere * sizeOfCollider;

					N5FxControl.PlayOnce(fxName, randPosition, 0.5f);

					yield return new WaitForSeconds(UnityEngine.Random.Range(0.025f, 0.1f));
				}
			}

			yield return new WaitForSeconds(0.5f);
		}

		N5FxControl.PlayOnce("Die_boss", lookAtPosition, 1f);

		yield return new WaitForSeconds(0.05f);

		if(unitBase)
		{
			// Freezing the animator holds the attacker's pose during the death effect; speed is
			// set back to 1 after the 0.75 s wait.
			unitBase.SetAnimatorSpeed(0f);
		}

		Time.timeScale = 1f;

		// Time scale is restored before the end event is sent, and the event goes only to the
		// monster's GameObject.
		LsEventListener.BroadcastToTarget("EVENT_END_OF_DEAD_CAMERA", targetObject);

		yield return new WaitForSeconds(0.75f);

		StopCoroutine("CoroutineLookat");

		if(unitBase)
		{
			unitBase.SetAnimatorSpeed(1f);
		}

		// Scale, rotation and layer of the colliding unit are undone only in the NORMAL case, the
		// only case that changed them.
		if(damagedBy == N5UnitBlock.DamagedBy.NORMAL)
		{
			transformCollide.rotation = rotationBackup;
			LsUtil.SetLayerReculsively(transformCollide.gameObject, layerBackupCollide);
			transformCollide.localScale = collideLocalScale;
		}

		mainCamera.cullingMask = layerBackupCamera;

		transform.position = originPosition;
		transform.eulerAngles = originEulerAngle;

		SetNextState(N5DeadCameraAction.CameraState.RETURN);
		NextState ();
	}

	IEnumerator RETURN_STATE()
	{
		// The orbit camera resumes 0.25 s after the camera has been put back at its original
		// position.
		yield return new WaitForSeconds(0.25f);

		orbitCamera.pauseUpdate = false;
		iTween.CameraFadeDestroy ();

		yield return null;
	}
}
