/*
 * Tracks which popups are enabled in a static list. Each popup registers itself in OnEnable and
 * unregisters in OnDisable, so IsThereAny reports whether any popup is open and ClearAll closes
 * them all. Subclasses that override OnEnable or OnDisable must call the base method to stay
 * tracked.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class N5UIPopup : MonoBehaviour
{
    static List<N5UIPopup>              listActivae = new List<N5UIPopup>();
    public static void Register( N5UIPopup inPopup)
    {
        // Duplicates are ignored, so a popup appears at most once.
        if( listActivae.Contains( inPopup ) == false )
            listActivae.Add( inPopup );
    }

    public static void Unregister( N5UIPopup inPopup)
    {
        if (listActivae.Contains(inPopup))
            listActivae.Remove(inPopup);
    }

    public static bool IsThereAny()
    {
        return listActivae.Count > 0;
    }

    public static void ClearAll()
    {
        // Iterates over a copy because Deactive triggers OnDisable, which removes the popup from
        // listActivae during the loop.
        foreach( N5UIPopup iter in new List<N5UIPopup>( listActivae ) )
        {
            iter.Deactive();
        }
        listActivae.Clear();
    }

    protected void Deactive()
    {
        this.gameObject.SetActive( false );
    }

    protected virtual void OnEnable()
    {
        Register(this);
    }

    protected virtual void OnDisable()
    {
        Unregister( this );
    }
}
