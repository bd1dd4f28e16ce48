/*
 * Acts as a static message bus that calls methods by name through reflection. Each listener
 * registers under an event name that is also the name of the method to call. Broadcast invokes
 * that method on every live listener, and BroadcastToTarget limits delivery to listeners on one
 * GameObject. BroadcastDelayed queues a message that fires only when the host calls Update and the
 * accumulated time passes the delay. Before each dispatch, CheckListenerObject rebuilds the shared
 * activeList and unregisters destroyed listeners, so both broadcast methods depend on that static
 * buffer.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Object = UnityEngine.Object;

using UnityEngine;

/// <summary>
/// Event listener.
/// </summary>
public sealed class LsEventListener
{
	// If other class get LsEventListener Instance, call this,
	private static readonly LsEventListener instance = new LsEventListener();
  /// <summary>
  /// Holds the pending delayed messages. listMessageDelete collects the ones due in a single
  /// Update, so they are removed after the counting loop ends.
  /// </summary>
  private static List<Message> listMessage = new List<Message>();
  private static List<Message> listMessageDelete = new List<Message>();

	/// <summary>
	/// Maps each event name to its listener entries. AddListener's ContainsValue check keeps out
	/// identical entries.
	/// </summary>
	private readonly Multimap<string, ListenerMethodStruct> m_ListenerDatabase = new Multimap<string, ListenerMethodStruct>();

	public static LsEventListener Instance
	{
		get
		{
			return instance;
		}
	}
	
// If private constructor exists, you can only get instance by instance property. 
	/// <summary>
	/// Initializes a new instance of the <see cref="LsEventListener"/> class.
	/// </summary>
	private LsEventListener() 
	{        
	}
	
	/// <summary>
	/// Adds a listener to receive message.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event message name</param>
	/// <param name="listener">Listener instance</param>
	public static void AddListener(string eventNameAndMethodName, MonoBehaviour listener)
	{
    // The event name also serves as the method name, and the listener's own GameObject is recorded
    // for targeted sends.
    AddListener(eventNameAndMethodName, eventNameAndMethodName, listener, listener.gameObject);
	}
	
	/// <summary>
	/// Adds the listener.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name and method name.</param>
	/// <param name="listenerMethodName">Listener method name.</param>
	/// <param name="listener">Listener.</param>
  private static void AddListener(string eventNameAndMethodName, string listenerMethodName, MonoBehaviour listener, GameObject listenerGameObject)
	{
    if (string.IsNullOrEmpty(eventNameAndMethodName) || listener == null || listenerMethodName == null)
			return;
		
		// Returns early when an entry with the same method, listener and GameObject is already
		// registered for this event.
		if (instance.m_ListenerDatabase.ContainsValue(eventNameAndMethodName, new ListenerMethodStruct(listenerMethodName, listener, listenerGameObject)))
			return;
		
		Type listenerType = listener.GetType();
		
		MethodInfo CallbackMethod = listenerType.GetMethod(listenerMethodName, 
			BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

    if (CallbackMethod == null)
    {
      // Falls back only to the direct base class. GetMethod does not return private methods
      // declared on a base type, so without this step they would not be found.
      CallbackMethod = listenerType.BaseType.GetMethod(listenerMethodName,
  BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
    }

    // Registration is skipped silently when no such method exists, so a misspelled name raises no
    // error.
    if (CallbackMethod == null)
			return;
		
		// Add 
    instance.m_ListenerDatabase.Add(eventNameAndMethodName, new ListenerMethodStruct(listenerMethodName, listener, listenerGameObject));
  }

	/// <summary>
	/// Removes the listener from listener database.
	/// </summary>
	/// <param name="listener">Listener Instance</param>
  public static void RemoveListener(MonoBehaviour listener)
  {
    // Removes at most one entry per event name for this listener, leaving the inner loop right
    // after the removal.
    foreach (var broadCastName in instance.m_ListenerDatabase.Keys)
    {
      foreach (var items in instance.m_ListenerDatabase[broadCastName])
      {
        if (listener == items.listener) // Equal comparizon is faster than string comparision
        {
          instance.m_ListenerDatabase.Remove(broadCastName, items);
          break;
        }
      }
    }
  }
  
  public static void BroadcastDelayed(string eventNameAndMethodName, float inDelay, GameObject inTarget, params object[] args)
  {
    // Message copies the arguments, so later changes to the caller's array don't change what is
    // delivered.
    listMessage.Add(new Message(eventNameAndMethodName, inDelay, inTarget, args));
  }

  public static void Update(float deltaTime)
  {
    listMessageDelete.Clear();

    for (int i = 0; i < listMessage.Count; i++)
    {
      Message m = listMessage[i];

      // The comparison is strictly greater than. For example, a 0.5 delay at 0.2 per call fires on
      // the third call (0.6), and a zero delay fires on the first call with a positive deltaTime.
      m.timeAccum += deltaTime;
      if (m.timeAccum > m.timeDelay)
      {
        listMessageDelete.Add(m);
      }
    }

    // Due messages are sent after the scan. A missing or destroyed target falls back to a global
    // Broadcast.
    foreach(Message m in listMessageDelete)
    {
      if (m.targetObject)
      {
        BroadcastToTarget(m.methodName, m.targetObject, m.arrayParam);
      }
      else
      {
        Broadcast(m.methodName, m.arrayParam);
      }
      listMessage.Remove(m);
    }
  }

	/// <summary>
	/// Broadcasted message.
	/// </summary>
	/// <param name="eventNameAndMethodName">Event name</param>
	/// <param name="args">Arguments</param>
  public static void Broadcast(string eventNameAndMethodName, params object[] args)
	{
    CheckListenerObject(eventNameAndMethodName);

    // Iterates a copy because a listener called here may broadcast again, and that rebuilds the
    // shared activeList.
    List<ListenerMethodStruct> checkedList = new List<ListenerMethodStruct>(activeList);
    for (int i = 0; i < checkedList.Count; i++)
    {
      ListenerMethodStruct data = checkedList[i];
      // Falls back to the direct base class, as AddListener and BroadcastToTarget do.
      MethodInfo mi = data.listener.GetType().GetMethod(data.listenerMethodName, 
        BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
      if (mi == null)
        mi = data.listener.GetType().BaseType.GetMethod(data.listenerMethodName,
          BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
      if (mi != null)
      {
        // Only reflection mismatches are caught and logged. An exception thrown inside the
        // listener arrives wrapped in a TargetInvocationException and reaches the caller.
        try
        {
          mi.Invoke(data.listener, args);
        }
        catch (TargetException)
        {
          Debug.LogWarning("Target Method: " + mi.Name + " is wrong.");
        }
        catch (ArgumentException)
        {
          Debug.LogWarning("Target Method: " + mi.Name + " has wrong parameter matches.");
        }
        catch (TargetParameterCountException)
        {
          Debug.LogWarning("Target Method: " + mi.Name + " has different number of parameters.");
        }
      }
    }
	}

  public static void BroadcastToTarget(string eventNameAndMethodName, GameObject targetGameObject, params object[] args)
  {
    CheckListenerObject(eventNameAndMethodName);

    // Iterates a copy, as Broadcast does, because a listener called here may broadcast again.
    List<ListenerMethodStruct> checkedList = new List<ListenerMethodStruct>(activeList);
    for (int i = 0; i < checkedList.Count; i++)
    {
      ListenerMethodStruct data = checkedList[i];

      // An entry with no recorded GameObject is delivered to any target. Any other entry is
      // delivered only when its object equals targetGameObject.
      if (data.listenerGameObject != null && targetGameObject != data.listenerGameObject)
        continue;

      Type listenerType = data.listener.GetType();

      MethodInfo CallbackMethod = listenerType.GetMethod(data.listenerMethodName,
        BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);

      if (CallbackMethod == null)
      {
        CallbackMethod = listenerType.BaseType.GetMethod(data.listenerMethodName,
BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
      }

      // If a method is not found, the whole dispatch ends and the remaining listeners are not
      // called.
      if (CallbackMethod == null)
        return;

      try
      {
        CallbackMethod.Invoke(data.listener, args);
      }
      catch (TargetException)
      {
        Debug.LogWarning("Target Method: " + CallbackMethod.Name + " is wrong.");
      }
      catch (ArgumentException)
      {
        Debug.LogWarning("Target Method: " + CallbackMethod.Name + " has wrong parameter matches.");
      }
      catch (TargetParameterCountException)
      {
        Debug.LogWarning("Target Method: " + CallbackMethod.Name + " has different number of parameters.");
      }
    }
  }

	/// <summary>
	/// Remove incorrect objects.
	/// </summary>
	/// <param name="eventName">Event name.</param>
  private static void CheckListenerObject(string eventName)
  {
    // Both lists are static buffers shared by every dispatch and are emptied here each time.
    activeList.Clear();
    deactiveList.Clear();

    foreach (ListenerMethodStruct item in instance.m_ListenerDatabase[eventName])
    {
      // Unity's bool conversion is false for destroyed components, which sends them to
      // deactiveList.
      if (item.listener)
				activeList.Add(item);
			else
				deactiveList.Add(item);
    }

    foreach (ListenerMethodStruct item in deactiveList)
    {
      // Unregisters the destroyed listener from every event name, not only this one.
      RemoveListener(item.listener);
    }
  }

  private static readonly List<ListenerMethodStruct> activeList = new List<ListenerMethodStruct>();
  private static readonly List<ListenerMethodStruct> deactiveList = new List<ListenerMethodStruct>();

	/// <summary>
	/// Listener method struct.
	/// </summary>
	private struct ListenerMethodStruct
	{
    public string listenerMethodName;
		public MonoBehaviour listener;
    public GameObject listenerGameObject;

    /// <summary>
    /// The targetGameObject argument is stored as listenerGameObject, the object that
    /// BroadcastToTarget matches against.
    /// </summary>
    public ListenerMethodStruct(string listenerMethodName, MonoBehaviour listener, GameObject targetGameObject)
		{
			this.listenerMethodName = listenerMethodName;
			this.listener = listener;
      this.listenerGameObject = targetGameObject;
		}
	}

  /// <summary>
  /// Represents a queued delayed broadcast, whose timeAccum grows in Update until it exceeds
  /// timeDelay.
  /// </summary>
  class Message
  {
    public GameObject targetObject;
    public string methodName;
    public object[] arrayParam;
    public float timeDelay;
    public float timeAccum;

    public Message(string inMethod, float inDelay, GameObject inTarget, object[] inParam)
    {
      timeAccum = 0.0f;

      targetObject = inTarget;
      timeDelay = inDelay;
      methodName = inMethod;

      // inParam must not be null. A params call with no arguments passes an empty array, which
      // gives an empty copy.
      arrayParam = new object[inParam.Length];
      for (int i = 0; i < arrayParam.Length; i++)
        arrayParam[i] = inParam[i];
    }
  }
}
