// Stand-in for UnityEngine.MonoBehaviour, coroutines (Coroutine, WaitForSeconds, ...) and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
		public void CancelInvoke(string methodName) { Engine.s_invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
		public bool IsInvoking(string methodName) { return Engine.s_invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal string m_method;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal object m_wait;
		internal int m_waitFrame;
		internal double m_due;
		internal bool m_done;

		// runs until the next yield that waits; false when finished
		internal bool Step()
		{
			while (m_stack.Count > 0)
			{
				IEnumerator top = m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); m_stack.Clear(); break; }
				if (!moved) { m_stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { m_stack.Push(nested); continue; }
				m_wait = y;
				m_waitFrame = Time.frameCount;
				if (y is WaitForSeconds w) m_due = Time.timeAsDouble + w.m_Seconds;
				else if (y is WaitForSecondsRealtime r) m_due = Time.realtimeSinceStartupAsDouble + r.waitTime;
				return true;
			}
			m_done = true;
			return false;
		}

		internal bool Ready(bool endOfFrame)
		{
			switch (m_wait)
			{
				case WaitForEndOfFrame _: return endOfFrame;
				// WaitForFixedUpdate resumes on any check that is not the end-of-frame one, with
				// no tie to a physics step, unlike Unity, which resumes it right after
				// FixedUpdate.
				case WaitForFixedUpdate _: return !endOfFrame;
				case WaitForSeconds _: return !endOfFrame && Time.timeAsDouble >= m_due;
				case WaitForSecondsRealtime _: return !endOfFrame && Time.realtimeSinceStartupAsDouble >= m_due;
				case Coroutine c: return !endOfFrame && c.m_done;
				case CustomYieldInstruction cy: return !endOfFrame && !cy.keepWaiting;
				case AsyncOperation op: return !endOfFrame && op.isDone;
				default: return !endOfFrame && Time.frameCount > m_waitFrame;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		public float waitTime;
		double m_until = -1;
		public override bool keepWaiting
		{
			get
			{
				if (m_until < 0) m_until = Time.realtimeSinceStartupAsDouble + waitTime;
				if (Time.realtimeSinceStartupAsDouble < m_until) return true;
				m_until = -1;
				return false;
			}
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public bool allowSceneActivation = true;
		public event Action<AsyncOperation> completed;
		internal void Finish() { isDone = true; completed?.Invoke(this); }
	}

	// finds and calls the engine's messages (Update, OnEnable, SendMessage targets...), private ones and inherited ones too
	internal static class Messages
	{
		static readonly Dictionary<(Type, string, int), MethodInfo> s_cache = new Dictionary<(Type, string, int), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		public static MethodInfo Find(Type type, string name, int args)
		{
			var key = (type, name, args);
			lock (s_cache)
			{
				MethodInfo found;
				if (s_cache.TryGetValue(key, out found)) return found;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(Flags))
						if (m.Name == name && m.GetParameters().Length == args && !m.IsGenericMethodDefinition) { found = m; break; }
					if (found != null) break;
				}
				s_cache[key] = found;
				return found;
			}
		}

		// calls `name` on the object: returns false when it has no such method
		public static bool Call(Component c, string name, object arg = null, bool useArg = false)
		{
			MethodInfo m = useArg ? (Find(c.GetType(), name, 1) ?? Find(c.GetType(), name, 0)) : Find(c.GetType(), name, 0);
			if (m == null) return false;
			try
			{
				object[] args = null;
				if (m.GetParameters().Length == 1)
					args = new[] { Convert(arg, m.GetParameters()[0].ParameterType) };
				object r = m.Invoke(c, args);
				if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogException(e); }
			return true;
		}

		static object Convert(object arg, Type t)
		{
			if (arg == null || t.IsInstanceOfType(arg)) return arg;
			if (t.IsEnum) return Enum.ToObject(t, arg);
			if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(t)) return System.Convert.ChangeType(arg, t);
			return arg;
		}

		public static bool Send(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed)
					any |= Call(c, name, arg, true);
			return any;
		}
	}
}
