/*
 * Popup with no behaviour of its own, tracked in the shared open-popup list like any N5UIPopup.
 */
using UnityEngine;
using UnityEngine.UI;

public class N5UIPopupTouch : N5UIPopup
{
}
