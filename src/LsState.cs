/*
 * Base component for state machines over T, usually an enum, where each state runs as a coroutine.
 * Goto and InitState both record the previous state and start the coroutine named after the new
 * state plus _STATE. A subclass must therefore define an IEnumerator such as IDLE_STATE for the
 * state IDLE.
 */
using UnityEngine;

public class LsState<T> : MonoBehaviour
{
  protected T m_State;
  protected T m_PrevState;

  public T State
  {
    get { return m_State; }
    set { m_State = value; }
  }

  public T PrevState
  {
    get { return m_PrevState; }
  }

  public void InitState(T state)
  {
    SetNextState(state);
    NextState();
  }

  public void SetNextState(T state)
  {
    m_PrevState = m_State;
    m_State = state;
  }

  /// <summary>
  /// Does not stop the old state's coroutine, so call StopState first if it has to end.
  /// </summary>
  public void Goto(T state)
  {
    SetNextState(state);
    NextState();
  }

  public T GetState()
  {
    return m_State;
  }

  public void StopState()
  {
    string methodName = m_State.ToString() + "_STATE";
    StopCoroutine(methodName);
  }

  public void NextState()
  {
    string methodName = m_State.ToString() + "_STATE";
    StartCoroutine(methodName);
  }

}
