/*
 * Static helpers for comparing floats and vectors within a tolerance, flattening vectors onto a
 * plane, building a look rotation and picking random integers.
 */
using System;

using UnityEngine;

public static class LsMath 
{	

	public static bool IsEqual(float inR, float inL, float error = 0.0001f) 
	{
		return Mathf.Abs (inR - inL) < error;
	}
	
	/// <summary>
	/// Compares the squared XY distance with error, so the default 0.0001 means the points are
	/// within 0.01 units of each other.
	/// </summary>
	public static bool IsEqualXY( Vector3 inR, Vector3 inL, float error = 0.0001f )
	{
		return DistanceSqrt_XY (inR - inL) < error;
	}
	
	public static float DistanceSqrt_XY( Vector3 inPoint )
	{	
		inPoint.z = 0.0f;
		return inPoint.sqrMagnitude;
	}	
	
	public static bool IsEqualXZ( Vector3 inR, Vector3 inL, float error = 0.0001f )
	{
		return DistanceSqrt_XZ (inR - inL) < error;
	}
	
	public static float DistanceSqrt_XZ( Vector3 inPoint )
	{	
		inPoint.y = 0.0f;
		return inPoint.sqrMagnitude;
	}	
	
	public static Vector3 RemoveFactorY(Vector3 inVector)
	{
		Vector3 vVector = inVector;
		vVector.y = 0;
		return vVector;
	}
	
	public static Quaternion QuaternionFromLootAt( Vector3 inLookAt )
	{
		return Quaternion.LookRotation (inLookAt, Vector3.up);
	}

	public static bool Random_BOOL()
	{
		return UnityEngine.Random.Range (0, int.MaxValue) % 2 == 0;
	}
	
	public static int Random_RANGE( int minValue, int maxValue )
	{
		if( minValue > maxValue ) { int iTemp = maxValue; maxValue =  minValue; minValue = iTemp; }
		// Both ends are included. For 3 and 5 the result is value % 3 + 3, which gives 3, 4 or 5.
		// Arguments given in reverse order are swapped first.
		return (UnityEngine.Random.Range (0, int.MaxValue) % ( maxValue + 1 - minValue )) + minValue;
	}
}
