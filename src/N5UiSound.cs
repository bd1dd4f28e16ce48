/*
 * Plays the assigned clip with the inspector-set volume and pitch when PlaySound is called.
 */
using UnityEngine;

public class N5UiSound : MonoBehaviour
{
	public AudioClip audioClip;
	
	[Range(0f, 1f)]
	public float volume = 1f;

	[Range(0f, 2f)]
	public float pitch = 1f;

	public void PlaySound()
	{
		LsUtil.PlaySound(audioClip, volume, pitch);
	}
}
