/*
 * Adds no behaviour; objects carrying it can be found or told apart by this type.
 */
using UnityEngine;

public class N5CollideWallNear : MonoBehaviour
{
}
