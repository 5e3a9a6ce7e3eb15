using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステート管理
/// Each state is a State component on the owner's object; only the current one is enabled.
/// </summary>
public class StateManager<S, O> where O : MonoBehaviour
{
    private Dictionary<S, State<O>> m_States = new Dictionary<S, State<O>>();

    private State<O> m_CurrentState = null;

    private S m_CurrentStateNo;

    /// <summary>
    /// ステートの登録
    /// </summary>
    public void AddState(S no, Type type, O owner)
    {
        State<O> state = owner.gameObject.AddComponent(type) as State<O>;
        if (state == null)
        {
            Debug.LogError("StateManager: " + type + " is not a State");
            return;
        }
        state.Owner = owner;
        state.enabled = false;
        m_States[no] = state;
    }

    /// <summary>
    /// ステートの変更
    /// The new state is current and enabled before its OnEnter, so what it creates already sees it.
    /// </summary>
    public void Change(S no)
    {
        State<O> next;
        if (!m_States.TryGetValue(no, out next))
        {
            Debug.LogWarning("StateManager: state " + no + " is not registered");
            return;
        }

        State<O> prev = m_CurrentState;
        if (prev != null)
        {
            prev.OnExit();
            prev.enabled = false;
        }

        m_CurrentState = next;
        m_CurrentStateNo = no;
        next.enabled = true;
        next.OnEnter();
    }

    public State<O> CurrentState
    {
        get { return m_CurrentState; }
    }

    public S CurrentStateNo
    {
        get { return m_CurrentStateNo; }
    }
}
