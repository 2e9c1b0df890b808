// Stand-in for the phone's screen and touch: the player's console commands (screen, tap, type, key, click, wait, dialog, quit) over the live NGUI objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class GameConsole
{
	const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	/// <summary> Runs one command line; false on quit. </summary>
	public static bool Execute(string line)
	{
		line = (line ?? "").Trim();
		if (line.Length == 0) return true;
		string verb = line.Split(' ')[0].ToLowerInvariant();
		string rest = line.Substring(verb.Length).Trim();
		try
		{
			switch (verb)
			{
				case "quit": return false;
				case "screen": Console.Write(ScreenText()); break;
				case "tap": Tap(rest); break;
				case "type": TypeInto(rest); break;
				case "key":
					{
						string[] a = Split(rest).ToArray();
						KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), a[0], true);
						Input.SimulateKey(key, a.Length > 1 ? float.Parse(a[1], CultureInfo.InvariantCulture) : 0f);
						break;
					}
				case "click": Input.SimulateClick(); break;
				case "wait": Engine.Run(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "dialog": AndroidDevice.AnswerDialog(Unquote(rest)); break;
				default: Console.WriteLine("commands: screen | tap Type[#n].Method [args] | tap Type[#n].widgetField | type Type[#n].field text | key KeyCode [seconds] | click | wait seconds | dialog button | quit"); break;
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("[console] " + verb + ": " + (e.InnerException ?? e).Message);
		}
		return true;
	}

	// ---- screen ----

	/// <summary> The scene, each shown panel and the text of its labels and inputs, indented by hierarchy. </summary>
	public static string ScreenText()
	{
		var sb = new StringBuilder();
		sb.Append("scene ").Append(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name).Append('\n');
		var seen = new Dictionary<Type, int>();
		var counts = Behaviours().GroupBy(b => b.GetType()).ToDictionary(g => g.Key, g => g.Count());
		foreach (GameObject root in Roots())
			Print(root, 0, sb, seen, counts);
		if (UICamera.checkPressed != null) sb.Append("(touch held to ").Append(Path(UICamera.checkPressed.transform)).Append(")\n");
		if (AndroidDevice.DialogOpen)
			sb.Append("dialog \"").Append(AndroidDevice.DialogTitle).Append("\": ").Append(OneLine(AndroidDevice.DialogMessage)).Append(" [").Append(AndroidDevice.DialogButton).Append("]\n");
		return sb.ToString();
	}

	static void Print(GameObject go, int indent, StringBuilder sb, Dictionary<Type, int> seen, Dictionary<Type, int> counts)
	{
		var names = new List<string>();
		foreach (Component c in go.GetComponents<Component>())
		{
			if (!(c is MonoBehaviour mb)) continue;
			Type t = c.GetType();
			if (IsGuiBase(t) && mb.enabled)
			{
				int n = seen.TryGetValue(t, out int k) ? k + 1 : 1;
				seen[t] = n;
				if (Shown(mb)) names.Add(counts[t] > 1 ? t.Name + "#" + n : t.Name);
			}
		}
		bool panel = names.Count > 0 || go.GetComponent<UIPanel>() != null;
		if (panel)
		{
			Indent(sb, indent).Append('[').Append(names.Count > 0 ? string.Join(" ", names) : go.name).Append("]\n");
			indent++;
		}
		UIInput input = go.GetComponent<UIInput>();
		UILabel label = go.GetComponent<UILabel>();
		if (input != null && input.enabled)
			Indent(sb, indent).Append(go.name).Append(" [input]: \"").Append(OneLine(input.value)).Append("\"\n");
		else if (label != null && label.enabled && label.text.Length > 0 && Visible(label))
			Indent(sb, indent).Append(go.name).Append(": ").Append(OneLine(label.text)).Append('\n');
		UIToggle toggle = go.GetComponent<UIToggle>();
		if (toggle != null && toggle.enabled)
			Indent(sb, indent).Append(go.name).Append(" [toggle]: ").Append(toggle.value ? "on" : "off").Append('\n');
		foreach (Transform child in go.transform)
			if (child.gameObject.activeSelf)
				Print(child.gameObject, indent, sb, seen, counts);
	}

	static bool Visible(UIWidget w)
	{
		float a = w.alpha;
		for (Transform t = w.transform; t != null && a > 0f; t = t.parent)
		{
			UIPanel p = t.GetComponent<UIPanel>();
			if (p != null) a *= p.alpha;
		}
		return a > 0f;
	}

	static StringBuilder Indent(StringBuilder sb, int n) { return sb.Append(' ', n * 2); }
	static string OneLine(string s) { return (s ?? "").Replace("\r", "").Replace("\n", " / "); }
	static string Path(Transform t) { return t.parent == null ? t.name : Path(t.parent) + "/" + t.name; }

	static bool IsGuiBase(Type t)
	{
		for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			if (t.Name == "GUIBase") return true;
		return false;
	}

	static bool Shown(MonoBehaviour b)
	{
		PropertyInfo p = b.GetType().GetProperty("isShow", Members);
		return p == null || p.PropertyType != typeof(bool) || (bool)p.GetValue(b);
	}

	static IEnumerable<GameObject> Roots()
	{
		return Engine.LiveObjects().Where(g => g.transform.parent == null && g.activeInHierarchy);
	}

	/// <summary> The live active behaviours, in hierarchy order (the order `Type#n` counts in). </summary>
	static IEnumerable<MonoBehaviour> Behaviours()
	{
		foreach (GameObject root in Roots())
			foreach (GameObject go in root.Walk(false))
				foreach (Component c in go.GetComponents<Component>())
					if (c is MonoBehaviour mb && mb.enabled) yield return mb;
	}

	// ---- tap and type ----

	/// <summary> "Type.Member" or "Type#n.Member": the n-th (from 1) live active behaviour of that type and the member name. </summary>
	static MonoBehaviour Find(string spec, out string member)
	{
		int dot = spec.IndexOf('.');
		if (dot < 0) throw new ArgumentException("expected Type.Member, got " + spec);
		member = spec.Substring(dot + 1);
		string typeName = spec.Substring(0, dot);
		int n = 1;
		int hash = typeName.IndexOf('#');
		if (hash >= 0)
		{
			n = int.Parse(typeName.Substring(hash + 1), CultureInfo.InvariantCulture);
			typeName = typeName.Substring(0, hash);
		}
		List<MonoBehaviour> found = Behaviours().Where(b => b.GetType().Name == typeName || b.GetType().FullName == typeName).ToList();
		if (n < 1 || n > found.Count) throw new ArgumentException(found.Count == 0 ? "no live active " + typeName : typeName + " has " + found.Count + " live instances");
		return found[n - 1];
	}

	/// <summary> Calls the method on the live behaviour, as the button wired to it would. </summary>
	static void Tap(string rest)
	{
		List<string> args = Split(rest).ToList();
		if (args.Count == 0) throw new ArgumentException("tap Type.Method [args]");
		MonoBehaviour target = Find(args[0], out string name);
		args.RemoveAt(0);
		var methods = new List<MethodInfo>();
		for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			methods.AddRange(t.GetMethods(Members | BindingFlags.DeclaredOnly).Where(m => m.Name == name && !m.IsGenericMethodDefinition && methods.All(x => x.GetBaseDefinition() != m.GetBaseDefinition())));
		// a widget held in that field: a touch on it (a toggle flips, a button fires)
		if (methods.Count == 0 && args.Count == 0 && Held(target, name) is Component widget)
		{
			// Only OnClick is sent. NGUI's UICamera also sends OnPress(true) and OnPress(false)
			// around a real tap, so handlers that rely on OnPress do not run for a tap made this
			// way.
			widget.gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			return;
		}
		if (methods.Count == 0) throw new MissingMethodException(target.GetType().Name + " has no method " + name);
		MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Count)
			?? methods.FirstOrDefault(m => m.GetParameters().Count(p => !p.HasDefaultValue) <= args.Count && m.GetParameters().Length >= args.Count)
			?? methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string));
		if (method == null) throw new ArgumentException(name + " takes other arguments");
		ParameterInfo[] ps = method.GetParameters();
		if (ps.Length == 1 && args.Count > 1 && ps[0].ParameterType == typeof(string)) args = new List<string> { string.Join(" ", args) };
		object[] values = new object[ps.Length];
		for (int i = 0; i < ps.Length; i++)
			values[i] = i < args.Count ? EventDelegate.Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
		object result = method.Invoke(target, values);
		if (result is IEnumerator routine) target.StartCoroutine(routine);
		else if (method.ReturnType != typeof(void)) Console.WriteLine("=> " + result);
	}

	/// <summary> Types the text into the UIInput held in that field: its value changes and onChange runs. </summary>
	static void TypeInto(string rest)
	{
		int space = rest.IndexOf(' ');
		string spec = space < 0 ? rest : rest.Substring(0, space);
		string text = space < 0 ? "" : Unquote(rest.Substring(space + 1).Trim());
		MonoBehaviour owner = Find(spec, out string field);
		object held = Held(owner, field);
		UIInput input = held as UIInput ?? (held as Component)?.GetComponent<UIInput>() ?? (held as GameObject)?.GetComponent<UIInput>();
		if (input == null) throw new ArgumentException(owner.GetType().Name + "." + field + " holds no UIInput");
		input.Type(text);
	}

	static object Held(MonoBehaviour owner, string field)
	{
		for (Type t = owner.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(owner);
			PropertyInfo p = t.GetProperty(field, Members | BindingFlags.DeclaredOnly);
			if (p != null) return p.GetValue(owner);
		}
		return null;
	}

	static string Unquote(string s)
	{
		return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
	}

	// words split by spaces; "a quoted phrase" is one word
	static IEnumerable<string> Split(string s)
	{
		var word = new StringBuilder();
		bool quoted = false, any = false;
		foreach (char c in s)
		{
			if (c == '"') { quoted = !quoted; any = true; }
			else if (c == ' ' && !quoted)
			{
				if (any) yield return word.ToString();
				word.Clear();
				any = false;
			}
			else { word.Append(c); any = true; }
		}
		if (any) yield return word.ToString();
	}
}
