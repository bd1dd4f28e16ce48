/*
 * Empty component whose Awake and Start methods do nothing.
 */
using UnityEngine;

public class LsUILangauageSprite : MonoBehaviour 
{
	void Awake()
	{
	}

	// Use this for initialization
	void Start () {
	
	}
}
