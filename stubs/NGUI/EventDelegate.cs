// Stand-in for NGUI's EventDelegate: a callback or a target behaviour's method found by name (as a prefab's button wiring holds it), kept in lists that Add/Set/Remove/Execute.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	[Serializable]
	public class Parameter
	{
		/// <summary> The object passed, or whose field/property named by field is passed. </summary>
		public UnityEngine.Object obj;
		public string field;
		/// <summary> A plain value, converted to the method's parameter type. </summary>
		public string value;

		public object Get(Type expected)
		{
			if (obj != null)
			{
				if (string.IsNullOrEmpty(field)) return obj;
				const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
				FieldInfo fi = obj.GetType().GetField(field, f);
				if (fi != null) return fi.GetValue(obj);
				PropertyInfo pi = obj.GetType().GetProperty(field, f);
				return pi != null ? pi.GetValue(obj) : null;
			}
			return EventDelegate.Convert(value, expected);
		}
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;

	[NonSerialized] Callback m_callback;

	public EventDelegate() { }
	public EventDelegate(MonoBehaviour target, string methodName) { this.target = target; this.methodName = methodName; }

	public bool Execute()
	{
		if (m_callback != null)
		{
			m_callback();
			return true;
		}
		if (target == null || string.IsNullOrEmpty(methodName)) return false;
		MethodInfo m = Find(target.GetType(), methodName);
		if (m == null)
		{
			Debug.LogError("EventDelegate: " + target.GetType().Name + " has no method " + methodName);
			return false;
		}
		ParameterInfo[] ps = m.GetParameters();
		object[] args = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			args[i] = parameters != null && i < parameters.Length && parameters[i] != null ? parameters[i].Get(ps[i].ParameterType)
				: ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
		try
		{
			object r = m.Invoke(target, args);
			if (r is System.Collections.IEnumerator e) target.StartCoroutine(e);
		}
		catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
		return true;
	}

	static MethodInfo Find(Type t, string name)
	{
		const BindingFlags f = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		for (; t != null; t = t.BaseType)
			foreach (MethodInfo m in t.GetMethods(f))
				if (m.Name == name && !m.IsGenericMethodDefinition) return m;
		return null;
	}

	/// <summary> A console or view-file string as the given type (numbers, bools, enums by name, strings, a shown GameObject by name, a Vector2 as "(x,y)"). </summary>
	public static object Convert(string s, Type t)
	{
		if (t == typeof(string) || t == typeof(object)) return s;
		if (s == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
		if (t.IsEnum) return Enum.Parse(t, s, true);
		if (t == typeof(GameObject)) return GameObject.Find(s);
		if (t == typeof(Vector2)) { string[] xy = s.Trim('(', ')').Split(','); return new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture)); }
		return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate d = list[i];
			if (d == null) { ++i; continue; }
			d.Execute();
			if (i < list.Count && list[i] == d) ++i;
		}
	}

	public override bool Equals(object obj)
	{
		var o = obj as EventDelegate;
		if (o == null) return false;
		if (m_callback != null || o.m_callback != null) return m_callback == o.m_callback;
		return target == o.target && methodName == o.methodName;
	}
	public override int GetHashCode() { return m_callback != null ? m_callback.GetHashCode() : (methodName ?? "").GetHashCode(); }
}
