/*
 * A MonoBehaviour whose only member, Start, has an empty body, so attaching it changes nothing at
 * run time.
 */
using UnityEngine;

public class N5RampartShake : MonoBehaviour
{
	void Start()
	{
	}
}
