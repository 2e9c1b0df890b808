// Stand-in for UnityEngine.Resources and TextAsset: text files, view files (prefabs) and blank placeholders under Engine.ResourcesRoot.
//
// VIEW FILES. `Resources.Load<GameObject>("UI/Prefabs/SAUIOption")` reads `<ResourcesRoot>/UI/Prefabs/SAUIOption.json`.
// Without that file the prefab is a blank: a GameObject named after the last path segment holding the game's
// behaviour of that name, if there is one. A view file is one node (`{}` is a blank); every key is optional:
//   {
//     "name": "SAUIOption",                     object name (default: file name; "GameObject" for children)
//     "prefab": "UI/Prefabs/Base",              start from a copy of another view file's object
//     "active": false, "layer": 5, "tag": "Player",
//     "position": [0, 10, 0], "rotation": [0, 90, 0], "scale": [1, 1, 1],    local; rotation in Euler degrees
//     "components": {                           by type name (short or full), added unless already there
//       "SAUIOption": {                         field (public or not) or settable property = value:
//         "count": 3, "title": "Options", "on": true, "mode": "Team",        numbers, strings, bools, enums by name
//         "slots": { "length": 4 },             an array (or List) of that length, elements left null/default
//         "ids": [1, 2, 3], "color": [1, 0, 0, 1], "offset": [0, 1, 0],      arrays; structs from their fields in order
//         "label": "@Panel/Title",              a reference: "@" + path from this file's root ("@" = the root);
//         "button": "@Panel/Ok:UIButton",       ":Type" picks the component; otherwise the field's type decides
//         "icon": "UI/Textures/Char/c01",       a string for an asset-typed field is a Resources path
//         "data": { "a": 1, "b": "@Panel" }     an object sets the fields of a plain (serializable) value
//       },
//       "UIButton": { "onClick": [ { "target": "@:SAUIOption", "methodName": "OnClickClose" } ] }
//     },                                        (button wiring is a plain field value, read by the NGUI stand-in)
//     "children": [ { "name": "Panel", "children": [ { "name": "Title", "components": { "UILabel": {} } } ] } ]
//   }
// `Resources/Scenes/<Scene>.json`, when present, is the scene's root object (see SceneManager).
// On instantiation every null serialized field of the game's behaviours that holds a GameObject or Component
// gets a blank child named after the field holding that component (array elements too; arrays keep their length);
// a mainCamera or uiCamera field stays null (the scene's cameras, which the code finds itself), and so does a Transform
// field named target (what a GUIWorldToScreen follows, which the code sets).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;
		public TextAsset() : this("") { }
		public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		public string text
		{
			get
			{
				using (var r = new StreamReader(new MemoryStream(m_bytes), System.Text.Encoding.UTF8, true))
					return r.ReadToEnd();
			}
		}
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] s_textExt = { ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml", ".fnt" };
		static readonly Dictionary<string, Type> s_assetExt = new Dictionary<string, Type>
		{
			{ ".controller", typeof(RuntimeAnimatorController) }, { ".png", typeof(Texture2D) }, { ".jpg", typeof(Texture2D) },
			{ ".mat", typeof(Material) }, { ".wav", typeof(AudioClip) }, { ".ogg", typeof(AudioClip) }, { ".mp3", typeof(AudioClip) },
			{ ".ttf", typeof(Font) }, { ".otf", typeof(Font) }, { ".asset", typeof(ScriptableObject) }, { ".prefab", typeof(GameObject) },
		};
		// what an untyped Load gives when no file names the type: by the conventional folder
		static readonly Dictionary<string, Type> s_folders = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
		{
			{ "Controllers", typeof(RuntimeAnimatorController) }, { "Textures", typeof(Texture2D) }, { "Audio", typeof(AudioClip) },
			{ "Sound", typeof(AudioClip) }, { "Font", typeof(Font) }, { "Fonts", typeof(Font) }, { "Materials", typeof(Material) },
		};

		internal static void ClearCache() { s_cache.Clear(); }
		static string Full(string path) { return Path.Combine(Engine.ResourcesRoot, path.Replace('\\', '/')); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type type)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string key = path + "|" + type.FullName;
			Object found;
			if (s_cache.TryGetValue(key, out found) && found != null) return found;
			found = Make(path, type);
			if (found != null) s_cache[key] = found;
			return found;
		}

		// the folder's view files (as GameObjects) and text files, by name
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type type)
		{
			string dir = Full(path);
			if (!Directory.Exists(dir)) return new Object[0];
			var list = new List<Object>();
			foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
			{
				string name = Path.GetFileNameWithoutExtension(f);
				string ext = Path.GetExtension(f).ToLowerInvariant();
				Type t = ext == ".json" ? typeof(GameObject) : s_textExt.Contains(ext) ? typeof(TextAsset) : s_assetExt.TryGetValue(ext, out Type at) ? at : null;
				if (t == null || !(type.IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(type) && t == typeof(GameObject))) continue;
				Object o = Load(path.TrimEnd('/') + "/" + name, type == typeof(Object) ? t : type);
				if (o != null) list.Add(o);
			}
			return list.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }

		static Object Make(string path, Type type)
		{
			string full = Full(path);
			string name = path.Split('/').Last();
			if (type == typeof(Object))
			{
				if (File.Exists(full + ".json")) type = typeof(GameObject);
				else if (s_textExt.Any(e => File.Exists(full + e))) type = typeof(TextAsset);
				else
				{
					string ext = s_assetExt.Keys.FirstOrDefault(e => File.Exists(full + e));
					Type folderType = null;
					if (ext == null) s_folders.TryGetValue(path.Split('/')[0], out folderType);
					type = ext != null ? s_assetExt[ext] : folderType ?? typeof(GameObject);
				}
			}
			if (type == typeof(TextAsset))
			{
				string file = s_textExt.Select(e => full + e).Concat(new[] { full + ".json" }).FirstOrDefault(File.Exists);
				return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject prefab = Prefab(path);
				return type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
			}
			Object blank = Blank(type, name);
			if (blank != null && File.Exists(full + ".json"))
				ViewFile.SetFields(blank, JObject.Parse(File.ReadAllText(full + ".json")), null);
			return blank;
		}

		internal static Object Blank(Type type, string name)
		{
			if (type == typeof(Texture)) type = typeof(Texture2D);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
			var o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		// the prefab at path: from its view file, or the blank holding the behaviour of that name
		static GameObject Prefab(string path)
		{
			string key = path + "|" + typeof(GameObject).FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached != null) return (GameObject)cached;
			string name = path.Split('/').Last();
			string file = Full(path) + ".json";
			Engine.s_assetDepth++;
			GameObject go;
			try
			{
				if (File.Exists(file)) go = ViewFile.Build(JObject.Parse(File.ReadAllText(file)), name);
				else
				{
					go = new GameObject(name);
					Type t = Engine.FindType(name, typeof(MonoBehaviour));
					if (t != null && !t.IsAbstract && !t.ContainsGenericParameters) go.AddComponent(t);
				}
			}
			finally { Engine.s_assetDepth--; }
			s_cache[key] = go;
			return go;
		}
	}

	internal static class ViewFile
	{
		internal static GameObject Build(JObject j, string name)
		{
			var setters = new List<Action>();
			GameObject root = Node(j, name, setters, null);
			Type own = Engine.FindType(name, typeof(MonoBehaviour));
			if (own != null && !own.IsAbstract && !own.ContainsGenericParameters && root.GetComponent(own) == null) root.AddComponent(own);
			foreach (Action a in setters) a();
			return root;
		}

		static GameObject Node(JObject j, string name, List<Action> setters, GameObject root)
		{
			GameObject go;
			string prefab = (string)j["prefab"];
			if (prefab != null)
			{
				go = (GameObject)Cloner.Clone(Resources.Load<GameObject>(prefab), null, false, null);
				go.name = prefab.Split('/').Last();
			}
			else go = new GameObject(name);
			if (j["name"] != null) go.name = (string)j["name"];
			root = root ?? go;
			if (j["active"] != null) go.m_activeSelf = (bool)j["active"];
			if (j["layer"] != null) go.layer = (int)j["layer"];
			if (j["tag"] != null) go.tag = (string)j["tag"];
			Transform t = go.transform;
			if (j["position"] != null) t.localPosition = (Vector3)Value(j["position"], typeof(Vector3), root);
			if (j["rotation"] != null) t.localRotation = Quaternion.Euler((Vector3)Value(j["rotation"], typeof(Vector3), root));
			if (j["scale"] != null) t.localScale = (Vector3)Value(j["scale"], typeof(Vector3), root);
			if (j["children"] is JArray children)
				foreach (JObject c in children.OfType<JObject>())
				{
					GameObject child = Node(c, "GameObject", setters, root);
					child.transform.m_parent = t;
					t.m_children.Add(child.transform);
				}
			if (j["components"] is JObject comps)
				foreach (JProperty p in comps.Properties())
				{
					Type type = Engine.FindType(p.Name, typeof(Component));
					if (type == null) { Debug.LogWarning("view file: no component type " + p.Name); continue; }
					Component comp = go.GetComponent(type) ?? go.AddComponent(type);
					if (p.Value is JObject fields) setters.Add(() => SetFields(comp, fields, root));
				}
			return go;
		}

		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static void SetFields(object target, JObject values, GameObject root)
		{
			foreach (JProperty p in values.Properties())
			{
				bool set = false;
				for (Type t = target.GetType(); t != null && !set; t = t.BaseType)
				{
					FieldInfo f = t.GetField(p.Name, All);
					if (f != null && !f.IsLiteral) { Try(p.Name, () => f.SetValue(target, Value(p.Value, f.FieldType, root))); set = true; continue; }
					PropertyInfo pi = t.GetProperty(p.Name, All);
					if (pi != null && pi.CanWrite) { Try(p.Name, () => pi.SetValue(target, Value(p.Value, pi.PropertyType, root))); set = true; }
				}
				if (!set) Debug.LogWarning("view file: " + target.GetType().Name + " has no field " + p.Name);
			}
		}
		static void Try(string field, Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogWarning("view file: field " + field + ": " + (e.InnerException ?? e).Message); }
		}

		static object Value(JToken tok, Type t, GameObject root)
		{
			if (tok == null || tok.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (typeof(Object).IsAssignableFrom(t) && tok.Type == JTokenType.String)
			{
				string s = (string)tok;
				if (!s.StartsWith("@")) return Resources.Load(s, t);
				string[] parts = s.Substring(1).Split(new[] { ':' }, 2);
				GameObject go = parts[0].Length == 0 ? root : root.transform.Find(parts[0])?.gameObject;
				if (go == null) { Debug.LogWarning("view file: no object at " + s); return null; }
				if (parts.Length > 1) return go.GetComponent(parts[1]);
				if (t == typeof(GameObject) || t == typeof(Object)) return go;
				return go.GetComponent(t);
			}
			Type elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
			if (elem != null && (tok is JArray || tok is JObject && tok["length"] != null))
			{
				var items = tok is JArray arr ? arr.Select(x => Value(x, elem, root)).ToList()
					: Enumerable.Range(0, (int)tok["length"]).Select(i => elem.IsValueType ? Activator.CreateInstance(elem) : null).ToList();
				if (t.IsArray)
				{
					Array a = Array.CreateInstance(elem, items.Count);
					for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
					return a;
				}
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object o in items) list.Add(o);
				return list;
			}
			if (tok is JArray nums && t.IsValueType && !t.IsPrimitive && !t.IsEnum)
			{
				object v = Activator.CreateInstance(t);
				FieldInfo[] fs = t.GetFields(BindingFlags.Instance | BindingFlags.Public);
				for (int i = 0; i < fs.Length && i < nums.Count; i++) fs[i].SetValue(v, nums[i].ToObject(fs[i].FieldType));
				return v;
			}
			if (tok is JObject obj && !t.IsPrimitive && t != typeof(string))
			{
				object v = t.IsValueType ? Activator.CreateInstance(t) : Activator.CreateInstance(t, true);
				SetFields(v, obj, root);
				return v;
			}
			if (t.IsEnum) return tok.Type == JTokenType.String ? Enum.Parse(t, (string)tok, true) : Enum.ToObject(t, (long)tok);
			return tok.ToObject(t);
		}
	}
}
