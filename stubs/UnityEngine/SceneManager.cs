// Stand-in for UnityEngine.SceneManagement: a scene is the root behaviour the player's scene map names for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string m_name;
		internal int m_index;
		public string name { get { return m_name; } }
		/// <summary>
		/// Scenes compare by name in this stub; Unity compares the scene's handle, so two loads of
		/// one scene are not equal there.
		/// </summary>
		public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name; }
		public static bool operator !=(Scene a, Scene b) { return a.m_name != b.m_name; }
		public override bool Equals(object o) { return o is Scene s && s == this; }
		public override int GetHashCode() { return (m_name ?? "").GetHashCode(); }
	}

	public static class SceneManager
	{
		static Scene s_active;
		static readonly List<(string name, AsyncOperation op)> s_pending = new List<(string, AsyncOperation)>();
		static int s_count;
		public static event Action<Scene, LoadSceneMode> sceneLoaded;
		public static event Action<Scene> sceneUnloaded;
		public static event Action<Scene, Scene> activeSceneChanged;

		public static Scene GetActiveScene() { return s_active; }

		// loads at the start of the next frame, as the engine does
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		/// <summary>
		/// The mode is dropped, so an additive load also destroys every root object not kept by
		/// DontDestroyOnLoad, just as a single load does, and sceneLoaded always reports Single;
		/// Unity keeps the scenes already loaded on an additive load.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) { s_pending.Add((sceneName, new AsyncOperation())); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			s_pending.Add((sceneName, op));
			return op;
		}

		internal static void ResetState() { s_pending.Clear(); s_active = default(Scene); }

		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				var p = s_pending[0];
				s_pending.RemoveAt(0);
				if (!p.op.allowSceneActivation) { s_pending.Insert(0, p); return; }
				Load(p.name);
				p.op.Finish();
			}
		}

		static void Load(string name)
		{
			string behaviour = Engine.SceneMap?.Invoke(name);
			if (behaviour == null) { Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			Scene old = s_active;
			foreach (GameObject go in Engine.LiveObjects().Where(g => g.transform.m_parent == null && !g.m_dontDestroy).ToList())
				Engine.DestroyNow(go);
			if (old.m_name != null) sceneUnloaded?.Invoke(old);
			s_active = new Scene { m_name = name, m_index = ++s_count };
			Time.LevelLoaded();
			Type type = Engine.FindType(behaviour, typeof(MonoBehaviour));
			if (type == null) Console.WriteLine("scene " + name + ": behaviour " + behaviour + " is not in the build");
			string view = Path.Combine(Engine.ResourcesRoot, "Scenes", name + ".json");
			GameObject root;
			Engine.s_hold++;
			try
			{
				if (File.Exists(view))
				{
					Engine.s_assetDepth++;
					GameObject prefab;
					try { prefab = ViewFile.Build(JObject.Parse(File.ReadAllText(view)), behaviour); }
					finally { Engine.s_assetDepth--; }
					root = (GameObject)Cloner.Clone(prefab, null, false, null);
					root.name = prefab.name;
				}
				else root = new GameObject(behaviour);
				if (type != null && root.GetComponent(type) == null) root.AddComponent(type);
				Cloner.FillBlanks(root);
			}
			finally { Engine.s_hold--; }
			Engine.Wake(root);
			sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
			activeSceneChanged?.Invoke(old, s_active);
		}
	}
}
