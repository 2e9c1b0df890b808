// Stand-in for Unity's instantiation: a deep copy of an object tree with its serialized field values, references inside the tree remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
	/// <summary>
	/// Instantiate's copy is built here by reflection: CopyTree makes a fresh GameObject and
	/// component for each source one and records source-to-copy pairs, then CopyFields copies each
	/// serialized field, swapping any reference found in the pairs for its copy and deep-copying
	/// plain objects, arrays and lists. Engine.s_hold keeps Awake and OnEnable back until the tree,
	/// its parent and its placement are set, and Wake then runs them. Unlike Unity, FillBlanks then
	/// gives null or destroyed GameObject and component fields of a non-asset copy a new child
	/// object or a matching behaviour found up the hierarchy.
	/// </summary>
	internal static class Cloner
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		public static Object Clone(Object original, Transform parent, bool worldStays, Action<Transform> place)
		{
			if (ReferenceEquals(original, null) || original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>(), 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject root;
			Engine.s_hold++;
			try
			{
				root = CopyTree(src, map);
				foreach (var pair in map.ToArray())
					if (pair.Key is Component)
					{
						CopyFields(pair.Key, pair.Value, map, 0);
						if (pair.Key is Behaviour b) ((Behaviour)pair.Value).m_enabled = b.m_enabled;
					}
				root.name = src.name + "(Clone)";
				if (parent != null) root.transform.SetParent(parent, worldStays);
				place?.Invoke(root.transform);
				if (!root.m_asset) FillBlanks(root);
			}
			finally { Engine.s_hold--; }
			if (!root.m_asset) Engine.Wake(root);
			return original is GameObject ? root : map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			var dst = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
			dst.m_activeSelf = src.m_activeSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var d = (Component)Activator.CreateInstance(c.GetType(), true);
				dst.Attach(d);
				if (!dst.m_asset) Engine.Register(d);
				map[c] = d;
			}
			foreach (Transform child in src.transform.m_children)
			{
				GameObject cc = CopyTree(child.gameObject, map);
				cc.transform.m_parent = dst.transform;
				dst.transform.m_children.Add(cc.transform);
			}
			return dst;
		}

		// public or [SerializeField] instance fields of a type Unity serializes, base classes included
		internal static FieldInfo[] Serialized(Type type)
		{
			lock (s_fields)
			{
				FieldInfo[] fs;
				if (s_fields.TryGetValue(type, out fs)) return fs;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Declared))
						if (!f.IsInitOnly && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
							list.Add(f);
				return s_fields[type] = list.ToArray();
			}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition) return false;
			if (t.IsValueType) return t.Namespace == "UnityEngine" || (t.Attributes & TypeAttributes.Serializable) != 0;
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericType && t.GetConstructor(Type.EmptyTypes) != null;
		}

		static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Serialized(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || depth > 10) return v;
			if (v is Array a)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (v is IList list && t.IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object e in list) copy.Add(CopyValue(e, map, depth + 1));
				return copy;
			}
			object c = Activator.CreateInstance(t, true);
			CopyFields(v, c, map, depth + 1);
			return c;
		}

		// ---- blanks: what a prefab would have held where the game's fields are null ----
		static readonly Dictionary<Type, Type> s_concrete = new Dictionary<Type, Type>
		{
			{ typeof(Collider), typeof(BoxCollider) }, { typeof(Renderer), typeof(MeshRenderer) },
		};

		internal static void FillBlanks(GameObject root) { Fill(root, 0); }

		static void Fill(GameObject go, int depth)
		{
			foreach (Component c in go.m_components.ToArray())
				if (!(c is Transform) && c.GetType().Assembly != typeof(Cloner).Assembly)
					FillObject(c, go, depth);
			foreach (Transform child in go.transform.m_children.ToArray())
				Fill(child.gameObject, depth);
		}

		static void FillObject(object target, GameObject owner, int depth)
		{
			foreach (FieldInfo f in Serialized(target.GetType()))
			{
				object v = f.GetValue(target);
				Type t = f.FieldType;
				if (Wanted(t))
				{
					// Unity leaves such a field null; here Blank supplies a value, and returns
					// null only in the cases it rules out.
					if (v == null || v is Object o && o.m_destroyed) f.SetValue(target, Blank(t, f.Name, target, owner, depth));
				}
				else if (t.IsArray)
				{
					Type e = t.GetElementType();
					if (v == null) f.SetValue(target, v = Array.CreateInstance(e, 0));
					var a = (Array)v;
					for (int i = 0; i < a.Length; i++)
					{
						object x = a.GetValue(i);
						if (Wanted(e) && (x == null || x is Object xo && xo.m_destroyed)) a.SetValue(Blank(e, f.Name + i, target, owner, depth), i);
						else if (x != null && Plain(e)) FillObject(x, owner, depth);
					}
				}
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					Type e = t.GetGenericArguments()[0];
					if (v == null) f.SetValue(target, v = Activator.CreateInstance(t));
					var l = (IList)v;
					for (int i = 0; i < l.Count; i++)
					{
						if (Wanted(e) && (l[i] == null || l[i] is Object xo && xo.m_destroyed)) l[i] = Blank(e, f.Name + i, target, owner, depth);
						else if (l[i] != null && Plain(e)) FillObject(l[i], owner, depth);
					}
				}
				else if (t == typeof(string)) { if (v == null) f.SetValue(target, ""); }
				else if (Plain(t))
				{
					if (v == null) f.SetValue(target, v = Activator.CreateInstance(t, true));
					if (!t.IsValueType) FillObject(v, owner, depth);
				}
			}
		}

		static bool Wanted(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }
		static bool Plain(Type t) { return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericType && !t.IsValueType; }

		static Object Blank(Type t, string field, object holder, GameObject owner, int depth)
		{
			if (s_concrete.ContainsKey(t)) t = s_concrete[t];
			if (t.IsAbstract || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t.ContainsGenericParameters) return null;
			// the scene's main and UI cameras are no part of a prefab: such a field stays null for the code to find them
			if (t == typeof(Camera) && (field == "mainCamera" || field == "uiCamera")) return null;
			// nor is what a screen follower follows: the code sets a GUIWorldToScreen's target itself
			if (t == typeof(Transform) && field == "target") return null;
			// a game behaviour already above (or beside) the owner is what such a field points to
			if (typeof(MonoBehaviour).IsAssignableFrom(t) && t.Assembly != typeof(Cloner).Assembly)
				for (Transform p = owner.transform; p != null; p = p.m_parent)
				{
					Component c = p.gameObject.GetComponents(t).FirstOrDefault(x => !ReferenceEquals(x, holder));
					if (c != null) return c;
				}
			// Past four levels of blanks, a type from outside this assembly gets no new object,
			// which ends chains of objects whose fields ask for one another.
			if (depth >= 4 && t.Assembly != typeof(Cloner).Assembly) return null;
			var go = new GameObject(field);
			go.layer = owner.layer;
			go.transform.m_parent = owner.transform;
			owner.transform.m_children.Add(go.transform);
			if (t == typeof(GameObject)) return go;
			if (t == typeof(Transform)) return go.transform;
			Component comp = go.AddComponent(t);
			if (t.Assembly != typeof(Cloner).Assembly) Fill(go, depth + 1);
			return comp;
		}
	}
}
