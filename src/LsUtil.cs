/*
 * Static Unity helpers: swapping every renderer's shader, projecting points onto a camera-facing
 * plane through a canvas, converting between world and scaled screen coordinates, formatting
 * counts and seconds, and playing one-shot sounds. Only the sound part keeps state. The saved
 * volume is read from PlayerPrefs once, on first use. PlaySound remembers the last clip and time
 * so it can drop repeats, and caches the AudioListener it found. The world-to-screen and
 * screen-to-world methods divide and multiply by the same ratio, so each undoes the other's
 * scaling.
 */
using UnityEngine;

public class LsUtil
{
	private static float mGlobalVolume = 1f;

	/// <summary>
	/// RealTime.time of the last PlaySound call that passed the repeat check, paired with
	/// mLastClip.
	/// </summary>
	private static float mLastTimestamp;

	private static AudioClip mLastClip;

	/// <summary>
	/// Cached listener found or created by PlaySound; its GameObject also holds the shared
	/// AudioSource.
	/// </summary>
	private static AudioListener mListener;
	
	/// <summary>
	/// Stays false until soundVolume first reads PlayerPrefs or is assigned a new value.
	/// </summary>
	private static bool mLoaded;
	
	public static void ApplyToonShader( GameObject inTarget )
	{
		Shader lToonShader = Shader.Find("Custom/VertexColorToonShader");
		
		SkinnedMeshRenderer[] lAllSkinnedMesh = inTarget.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach( SkinnedMeshRenderer lSkinnedMesh in lAllSkinnedMesh )
		{
			// Reading materials gives this renderer its own material instances, so the shader
			// change does not touch shared material assets.
			foreach( Material lMaterial in lSkinnedMesh.materials )
			{
				lMaterial.shader = lToonShader;
			};
			
			lSkinnedMesh.material.shader = lToonShader;
		}
		
		MeshRenderer[] lAllMesh = inTarget.GetComponentsInChildren<MeshRenderer>();
		
		foreach( MeshRenderer lMesh in lAllMesh )
		{
			foreach( Material lMaterial in lMesh.materials )
			{
				lMaterial.shader = lToonShader;
			};
			
			lMesh.material.shader = lToonShader;
		}
	}
	
	public static Vector3 CameraRayIntersectFromWorld( Camera inCamera, Transform rootCanvas, Vector3 worldPosition )
	{
		Vector3 lScreenPosition = inCamera.WorldToScreenPoint( worldPosition );
		
		// The plane faces the camera and passes through the canvas root; the ray comes from
		// Camera.main, and its hit distance gives the returned point.
		Plane lPlane = new Plane(-inCamera.transform.forward, rootCanvas.position);
		
		Ray mRay = Camera.main.ScreenPointToRay( lScreenPosition );
		float distance = 0.0f;
		lPlane.Raycast(mRay, out distance);
		
		return mRay.GetPoint(distance);
	}
	
	public static Vector3 CameraRayIntersectFromScreen( Camera inCamera, Transform rootCanvas, Vector3 screenPosition )
	{
		Plane lPlane = new Plane(-inCamera.transform.forward, rootCanvas.position);
		
		Ray mRay = Camera.main.ScreenPointToRay( screenPosition );
		float distance = 0.0f;
		lPlane.Raycast(mRay, out distance);
		
		return mRay.GetPoint(distance);
	}
	
	public static void SetLayerReculsively( GameObject inTarget , int inLayer )
	{
		inTarget.layer = inLayer;
		
		for( int i = 0 ; i < inTarget.transform.childCount ; i++ )
		{
			SetLayerReculsively( inTarget.transform.GetChild( i ).gameObject , inLayer );
		}
	}
	
	public static float GetAnimLength( Animator inAnimator , string inName , int inLayer = 0 )
	{
		AnimatorClipInfo[] lAnimInfos = inAnimator.GetCurrentAnimatorClipInfo( inLayer );
		float sResult = 0;
		
		foreach( AnimatorClipInfo lAnimInfo in lAnimInfos )
		{
			Debug.Log( lAnimInfo.clip.name );
			
			if( lAnimInfo.clip.name == inName )
			{
				// The clip length is divided by the animator's speed; the result is 0 when no
				// current clip on that layer has the given name.
				sResult = lAnimInfo.clip.length / inAnimator.speed; 
				break;
			}
		}
		
		return sResult;
	}
	
	public static T StringToEnum<T>( string inString )
	{
		// Enum.Parse here is case-sensitive and throws ArgumentException for a name not defined in
		// T.
		return (T)System.Enum.Parse( typeof(T), inString );
	}
	
	public static void ResetTransform( Transform inTransform )
	{
		inTransform.localPosition = Vector3.zero;
		inTransform.localRotation = Quaternion.identity;
		inTransform.localScale = Vector3.one;
	}

	public static void SetSortinOrder(GameObject inTarget, int sortOrder)
	{
		SpriteRenderer lRenderer = inTarget.GetComponent<SpriteRenderer>();

		if(lRenderer != null)
		{
			lRenderer.sortingOrder = sortOrder;
		}
	}
	
	public static string ConvertLONG_TEXT( long inNumber )
	{
		// n0 adds culture group separators, so 1234567 becomes "1,234,567" in an English culture.
		string lResult = string.Format( "{0:n0}" , inNumber );
		
		return lResult;
	}
		
	public static string ConvertSECOND_TimeFormat( int inSecond )
	{
		// Example: 125 gives 2 and 5, formatted "2:05"; 45 gives "45", with no minute part.
		int lMinute = inSecond / 60;
		int lSecond = inSecond % 60;
		
		string lResult = string.Empty;
		
		if( lMinute > 0 )
			lResult += lMinute + ":";
		
		lResult += lMinute <= 0 ? lSecond.ToString() : lSecond.ToString("D2");
		
		return lResult;
	}

	public static float GetScreenFromWorld_X(float inWorldX,Camera inCamera)
	{
		return GetScreenFromWorld(new Vector3(inWorldX,0,0),inCamera).x;
	}
	
	public static float GetScreenFromWorld_Y(float inWorldY,Camera inCamera)
	{
		return GetScreenFromWorld(new Vector3(0,inWorldY,0),inCamera).y;
	}
	
	public static Vector3 GetScreenFromWorld(Vector3 inWorld, Camera inCamera)
	{
		// Assigning to a Vector2 drops the depth, so the returned z is always 0.
		Vector2 lResult = inCamera.WorldToScreenPoint(inWorld);
		
		lResult.x /= N5Application.ScreenRatioInEditor().x;
		lResult.y /= N5Application.ScreenRatioInEditor().y;
		
		return lResult;
	}

	public static float GetWorldFromScreen_X(float inScreenX, Camera inCamera)
	{
		return GetWorldFromScreen(new Vector3(inScreenX,0,0),inCamera).x;
	}

	public static float GetWorldFromScreen_Y(float inScreenY, Camera inCamera)
	{
		return GetWorldFromScreen(new Vector3(0,inScreenY,0),inCamera).y;
	}

	public static Vector3 GetWorldFromScreen(Vector3 inScreen, Camera inCamera)
	{
		inScreen.x *= N5Application.ScreenRatioInEditor().x;
		inScreen.y *= N5Application.ScreenRatioInEditor().y;
		
		// inScreen.z is passed on unchanged as the distance from the camera.
		return inCamera.ScreenToWorldPoint(inScreen);
	}
	
	#region SOUND ..

	static public float soundVolume
	{
		get
		{
			if( mLoaded == false )
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			// Assigning the value already held does nothing; it does not even mark the volume as
			// loaded.
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	static public AudioSource PlaySound( AudioClip clip , float volume , float pitch )
	{
		float time = RealTime.time;

		// The same clip asked for again within 0.1 seconds is dropped, and the time is updated
		// even if nothing ends up playing.
		if (mLastClip == clip && mLastTimestamp + 0.1f > time)
		{
			return null;
		}
		
		mLastClip = clip;
		mLastTimestamp = time;
		
		// Example: volume 0.5 with a saved 0.02 gives 0.01, which fails the > 0.01 check, so
		// nothing plays.
		volume *= soundVolume;

		if( clip != null && volume > 0.01f ) 
		{
			// The scene is searched only when the cache is empty or inactive; if no active
			// listener exists, one is added to the main camera or to any camera found.
			if ( mListener == null || !NGUITools.GetActive(mListener) )
			{
				AudioListener[] lAudioListeners = Object.FindObjectsOfType(typeof(AudioListener)) as AudioListener[];

				if( lAudioListeners != null )
				{
					for( int i = 0; i < lAudioListeners.Length ; ++i )
					{
						if ( NGUITools.GetActive(lAudioListeners[i]) )
						{
							mListener = lAudioListeners[i];
							break;
						}
					}
				}

				if( mListener == null ) 
				{
					Camera lMainCamera = Camera.main;

					if ( lMainCamera == null )
						lMainCamera = Object.FindObjectOfType(typeof(Camera)) as Camera;

					if ( lMainCamera != null )
						mListener = lMainCamera.gameObject.AddComponent<AudioListener>();
				}
			}

			if ( mListener != null && mListener.enabled && NGUITools.GetActive(mListener.gameObject) )
			{
				AudioSource lSource = mListener.GetComponent<AudioSource>();

				if ( lSource == null )
					lSource = mListener.gameObject.AddComponent<AudioSource>();

				// One source is reused across calls, so priority and pitch are set again on every
				// call.
				lSource.priority = 50;
				lSource.pitch = pitch;
				lSource.PlayOneShot(clip, volume);

				return lSource;
			}
		}

		return null;
	}

	#endregion
}
