/*
 * Builds argument tables for iTween one key at a time and strips iTween components from a
 * hierarchy. Each AddHash_ method adds its value under one fixed key and returns the same table.
 * Given null, it first creates the table. So calls can be nested: AddHash_time(AddHash_scale(null,
 * v), 1f) yields one table with scale and time.
 */
using System.Collections;
using UnityEngine;

public class LsUtiliTween
{
	//-----------------------------------------
	// Tween
	//-----------------------------------------
	public static Hashtable AddHash_scale(Hashtable inHashTable, object inValue)
	{
		// A null table starts a new chain; a non-null one is filled in place and returned.
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		// Hashtable.Add throws ArgumentException if the key is already present, so each key may be
		// added only once per table.
		inHashTable.Add( "scale" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_time(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "time" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_looptype(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "looptype" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_islocal(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "islocal" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_delay(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "delay" , inValue );
		
		return inHashTable;
	}
	
	/// <summary>
	/// The key text must match what iTween reads, so these literal keys must not be renamed.
	/// </summary>
	public static Hashtable AddHash_easetype(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "easetype" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_path(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "path" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_rotation(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "rotation" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_position(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "position" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_x(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "x" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_y(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "y" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_z(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "z" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_space(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "space" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_amount(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "amount" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_alpha(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "alpha" , inValue );
		
		return inHashTable;
	}
	
	public static Hashtable AddHash_color(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "color" , inValue );
		
		return inHashTable;
	}
	
	/// <summary>
	/// In iTween this is the name of the method called when the tween finishes.
	/// </summary>
	public static Hashtable AddHash_oncomplete(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "oncomplete" , inValue );
		
		return inHashTable;
	}
	
	/// <summary>
	/// The GameObject that receives the oncomplete call; without it, iTween sends the call to the
	/// tweened object.
	/// </summary>
	public static Hashtable AddHash_oncompletetarget(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "oncompletetarget" , inValue );
		
		return inHashTable;
	}
	
	/// <summary>
	/// Single argument passed to the oncomplete method.
	/// </summary>
	public static Hashtable AddHash_oncompleteparams(Hashtable inHashTable, object inValue)
	{
		if(inHashTable == null)
			inHashTable = new Hashtable();
		
		inHashTable.Add( "oncompleteparams" , inValue );
		
		return inHashTable;
	}
	
	/// <summary>
	/// Walks the whole hierarchy depth-first, inactive children included, since it follows
	/// transform children directly.
	/// </summary>
	public static void RemoveTweenRecursive(GameObject inTarget)
	{
		iTween[] lAllTween = inTarget.GetComponents<iTween>();
		foreach( iTween lTween in lAllTween )
		{
			// Destroy is deferred to the end of the frame, so the tweens still exist until then.
			GameObject.Destroy(lTween);
		}
		
		for( int i = 0 ; i < inTarget.transform.childCount ; i++ )
		{
			Transform lChildTransform = inTarget.transform.GetChild(i);
			
			// Skips a missing child transform before recursing.
			if( lChildTransform )
			{
				RemoveTweenRecursive(lChildTransform.gameObject);
			}
		}
	}
}
