using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// A state machine over the enum E. For each state added, the owner's On{State}Enter,
/// On{State}Update and On{State}Exit methods (any access, declared on the owner's type or a base)
/// are bound by name; a missing one is skipped.
/// The first state added is the start state: its Enter runs on the first Update, and Reset goes
/// back to it. Setting state takes effect on the next Update (Exit, then Enter, then Update);
/// stateImmediately runs Exit and Enter at once.
/// </summary>
public class GFSM<E> where E : struct
{
	private class S_State
	{
		public Action enter;
		public Action update;
		public Action exit;
	}

	private Dictionary<E, S_State> m_hashState = new Dictionary<E, S_State>();
	private E m_eFirst;
	private E m_eState;
	private E m_eNext;
	private bool m_IsAdd = false;
	private bool m_IsEnter = false;
	private bool m_IsChange = false;

	public E state
	{
		get { return m_IsChange ? m_eNext : m_eState; }
		set
		{
			if (!m_IsChange && m_IsEnter && EqualityComparer<E>.Default.Equals(m_eState, value))
				return;
			m_eNext = value;
			m_IsChange = true;
		}
	}

	public E stateImmediately
	{
		set
		{
			m_eNext = value;
			_Change();
		}
	}

	public void AddState(object owner, E eState)
	{
		S_State stState = new S_State();
		string strName = eState.ToString();
		stState.enter = _Find(owner, "On" + strName + "Enter");
		stState.update = _Find(owner, "On" + strName + "Update");
		stState.exit = _Find(owner, "On" + strName + "Exit");
		m_hashState[eState] = stState;

		if (!m_IsAdd)
		{
			m_IsAdd = true;
			m_eFirst = eState;
			Reset();
		}
	}

	public void Update()
	{
		if (m_IsChange)
			_Change();

		S_State stState;
		if (m_IsEnter && m_hashState.TryGetValue(m_eState, out stState) && null != stState.update)
			stState.update();
	}

	public void Reset()
	{
		m_eState = m_eFirst;
		m_eNext = m_eFirst;
		m_IsEnter = false;
		m_IsChange = true;
	}

	private void _Change()
	{
		S_State stState;
		if (m_IsEnter && m_hashState.TryGetValue(m_eState, out stState) && null != stState.exit)
			stState.exit();

		m_eState = m_eNext;
		m_IsChange = false;
		m_IsEnter = true;

		if (m_hashState.TryGetValue(m_eState, out stState) && null != stState.enter)
			stState.enter();
	}

	private static Action _Find(object owner, string strMethod)
	{
		const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (Type type = owner.GetType(); null != type; type = type.BaseType)
		{
			MethodInfo method = type.GetMethod(strMethod, flags, null, Type.EmptyTypes, null);
			if (null != method)
				return (Action)Delegate.CreateDelegate(typeof(Action), owner, method);
		}
		return null;
	}
}
