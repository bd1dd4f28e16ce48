/*
 * Fills an NGUI popup list with the languages the Localization system knows, selects the current
 * language, and writes the user's choice back to Localization.language. Awake caches the popup and
 * fills it, and Start then subscribes to its change event.
 */
using UnityEngine;

/// <summary>
/// Sample script showing how easy it is to implement a language selection drop-down list using NGUI's UIPopupList.
/// Just attach this script to the same object as UIPopupList's script. You can then set up events to handle
/// selections, such as changing the labels used by your UI.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	/// <summary>
	/// Convenience function that refreshes the drop-down list values.
	/// </summary>

	public void Refresh ()
	{
		// Does nothing until Awake has cached the list and Localization reports its languages. The
		// list is cleared first so that repeated calls don't duplicate entries.
		if (mList != null && Localization.knownLanguages != null)
		{
			mList.Clear();

			for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
				mList.items.Add(Localization.knownLanguages[i]);

			mList.value = Localization.language;
		}
	}

	private UIPopupList mList;

	void Awake ()
	{
		mList = GetComponent<UIPopupList>();
		Refresh();
	}

	void Start ()
	{
		EventDelegate.Add(mList.onChange, () => {
			// UIPopupList.current is the list raising the event, so the new choice is read from
			// it.
			Localization.language = UIPopupList.current.value;
		});
	}
}
