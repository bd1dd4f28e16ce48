/// <summary>
/// Empty Unity component, added through its menu entry; it holds no state or behavior.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/Interaction/Widget Container")]
public class UIWidgetContainer : UnityEngine.MonoBehaviour { }
