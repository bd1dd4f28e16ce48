/*
 * Every frame, in edit mode too, turns this object toward the target position plus offset, keeping
 * world up upward.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LookAtCamera : MonoBehaviour
{
    public Transform target;
    public Vector3 offset = new Vector3(0.0f, 1f, 0);

    void Update()
    {
        this.transform.LookAt(target.position + offset, Vector3.up);

        if (Input.GetKeyUp(KeyCode.Space))
        {
            Debug.LogError(1);
        }
    }
}
