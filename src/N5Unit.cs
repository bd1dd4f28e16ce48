/*
 * Base unit built on the generic state class: it caches its components, restores health each time
 * it is enabled, and reads and writes its position in screen coordinates through the main camera.
 */
using UnityEngine;

public class N5Unit<T> : LsState<T>
{
	protected int health;

	protected Transform transformCache;
	protected Rigidbody rigidBodyCache;
	protected Animator animatorCache;
	
	protected int healthBackup;

	protected void Awake()
	{
		transformCache = transform;
		rigidBodyCache = gameObject.GetComponent<Rigidbody>();
		animatorCache = gameObject.GetComponentInChildren<Animator>();
		// The health value at Awake becomes the restore value; it is used by OnEnable, which runs
		// right after Awake.
		healthBackup = health;
	}

	protected void OnEnable()
	{
		StopAllCoroutines();

		// Each re-enable restores health, so a reused unit starts again from the value last set by
		// InitHealth.
		health = healthBackup;
	}

	public void SetPosition(Vector2 inPosition)
	{
		Vector3 worldPosition = LsUtil.GetWorldFromScreen(inPosition, Camera.main);
		// The current depth is kept, so only x and y follow the screen point.
		worldPosition.z = transformCache.position.z;

		transformCache.position = worldPosition;
	}

	public void SetPosition(float screenX, float screenY)
	{
		SetPosition(new Vector2(screenX, screenY));
	}

	public Vector2 GetPosition()
	{
		return LsUtil.GetScreenFromWorld(transformCache.position, Camera.main);
	}

	public float GetPositionX()
	{
		return GetPosition().x;
	}

	public float GetPositionY()
	{
		return GetPosition().y;
	}

	public void InitHealth(int inValue)
	{
		health = inValue;
		// The restore value is set too, so later re-enables reset health to this value.
		healthBackup = inValue;
	}

	public int GetHealth()
	{
		return health;
	}
}
