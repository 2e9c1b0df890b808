// Stand-in for the Unity player loop: the control surface other stand-ins, the player and tests use (Post, Frame, Run, SceneMap, ...).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Frame stands for one pass of Unity's player loop over the registered behaviours, agents,
	/// invokes, coroutines and pending destroys, and Run repeats it, sleeping out the rest of each
	/// 1/60 s of real time. Reset destroys every root object, then empties the registries and
	/// resets the other stubs' state between runs. Unlike Unity, FixedUpdate and the physics step
	/// run once per frame whatever the frame's length, with no fixed timestep, and at the top of
	/// each frame Start is called for every live behaviour not yet started.
	/// </summary>
	public static class Engine
	{
		public static Func<string, string> SceneMap;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool Quit;

		internal static int s_assetDepth, s_hold;
		internal static int s_resets;	// Resets so far: a websocket opened before one reports no error after it (a new start)
		static readonly List<GameObject> s_objects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<AI.NavMeshAgent> s_agents = new List<AI.NavMeshAgent>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		internal sealed class Invocation { public MonoBehaviour owner; public string method; public double due; public float repeat; }
		internal static readonly List<Invocation> s_invokes = new List<Invocation>();
		static readonly List<(Object obj, double due)> s_destroy = new List<(Object, double)>();
		static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();
		internal static readonly Stopwatch s_clock = Stopwatch.StartNew();
		internal static double s_lastFrame = -1;
		internal static bool s_inFrame;
		static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		public static void Post(Action a) { s_posted.Enqueue(a); }

		public static void Run(float seconds)
		{
			double end = s_clock.Elapsed.TotalSeconds + seconds;
			do
			{
				double start = s_clock.Elapsed.TotalSeconds;
				Frame();
				if (Quit) break;
				double rest = 1.0 / 60 - (s_clock.Elapsed.TotalSeconds - start);
				if (rest > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(rest));
			} while (s_clock.Elapsed.TotalSeconds < end);
		}

		public static void Frame()
		{
			Time.Advance();
			s_inFrame = true;
			try
			{
				Action a;
				int n = s_posted.Count;
				while (n-- > 0 && s_posted.TryDequeue(out a))
					Safe(a);
				SceneManagement.SceneManager.ProcessPending();
				Input.BeginFrame();
				foreach (MonoBehaviour b in Snapshot())
					if (!b.m_started && Alive(b))
					{
						b.m_started = true;
						Messages.Call(b, "Start");
					}
				foreach (MonoBehaviour b in Snapshot())
					if (b.m_started && Alive(b)) Messages.Call(b, "FixedUpdate");
				Safe(Physics.Step);
				foreach (MonoBehaviour b in Snapshot())
					if (b.m_started && Alive(b)) Messages.Call(b, "Update");
				foreach (AI.NavMeshAgent agent in s_agents.ToArray())
					if (Alive(agent)) agent.Tick(Time.deltaTime);
				RunInvokes();
				StepCoroutines(false);
				foreach (MonoBehaviour b in Snapshot())
					if (b.m_started && Alive(b)) Messages.Call(b, "LateUpdate");
				StepCoroutines(true);
				DestroyDue();
			}
			finally { s_inFrame = false; }
		}

		static MonoBehaviour[] Snapshot() { return s_behaviours.ToArray(); }
		static bool Alive(Behaviour b) { return !b.m_destroyed && b.m_enabled && (b.m_awoken || !(b is MonoBehaviour)) && b.m_gameObject.activeInHierarchy; }
		internal static void Safe(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static Type FindType(string name, Type baseType)
		{
			lock (s_types)
			{
				Type t;
				string key = name + "|" + baseType.Name;
				if (s_types.TryGetValue(key, out t)) return t;
				if (s_types.Count == 0)
					try { Assembly.Load("Game"); } catch (Exception) { }
				var asms = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
					.OrderBy(a => a.GetName().Name.StartsWith("System") || a.GetName().Name.StartsWith("Microsoft") || a.GetName().Name == "mscorlib" ? 1 : 0);
				foreach (Assembly asm in asms)
				{
					Type[] types;
					try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
					t = types.FirstOrDefault(x => x.FullName == name && baseType.IsAssignableFrom(x))
						?? types.FirstOrDefault(x => x.Name == name && !x.IsNested && baseType.IsAssignableFrom(x));
					if (t != null) break;
				}
				s_types[key] = t;
				return t;
			}
		}

		public static void Reset()
		{
			for (int pass = 0; pass < 4 && s_objects.Count > 0; pass++)	// again for what OnDestroy handlers create
				foreach (GameObject go in s_objects.ToArray())
					if (go.transform.m_parent == null) DestroyNow(go);
			s_objects.Clear();
			s_behaviours.Clear();
			s_agents.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_destroy.Clear();
			while (s_posted.TryDequeue(out _)) { }
			s_resets++;
			Resources.ClearCache();
			SceneManagement.SceneManager.ResetState();
			Input.ResetState();
			AndroidDevice.ResetState();
			Time.timeScale = 1f;
			Quit = false;
		}

		// ---- registry ----
		internal static void Register(GameObject go) { s_objects.Add(go); }
		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) s_behaviours.Add(mb);
			else if (c is AI.NavMeshAgent a) s_agents.Add(a);
		}
		internal static IEnumerable<GameObject> LiveObjects() { return s_objects.ToArray().Where(g => !g.m_destroyed); }
		internal static IEnumerable<MonoBehaviour> LiveBehaviours() { return s_behaviours.ToArray().Where(b => !b.m_destroyed); }
		public static void SendToAll(string message, object arg)
		{
			foreach (MonoBehaviour b in LiveBehaviours())
				if (b.m_gameObject.activeInHierarchy) Messages.Call(b, message, arg, true);
		}

		// ---- lifecycle ----
		internal static void Wake(GameObject go)
		{
			if (s_hold > 0 || go.m_asset || go.m_destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_components.ToArray())
				WakeComponent(c);
			foreach (Transform t in go.transform.m_children.ToArray())
				Wake(t.gameObject);
		}
		internal static void WakeComponent(Component c)
		{
			if (!(c is Behaviour b) || c.m_destroyed || !b.m_gameObject.activeInHierarchy) return;
			if (!b.m_awoken)
			{
				b.m_awoken = true;
				if (b is MonoBehaviour) Messages.Call(b, "Awake");
			}
			if (b.m_enabled && !b.m_onEnabled && !b.m_destroyed && b.m_gameObject.activeInHierarchy) EnableBehaviour(b);
		}
		internal static void EnableBehaviour(Behaviour b)
		{
			b.m_onEnabled = true;
			if (b is MonoBehaviour) Messages.Call(b, "OnEnable");
		}
		internal static void DisableBehaviour(Behaviour b)
		{
			if (!b.m_onEnabled) return;
			b.m_onEnabled = false;
			if (b is MonoBehaviour) Messages.Call(b, "OnDisable");
		}
		internal static void Sleep(GameObject go)
		{
			foreach (Component c in go.m_components.ToArray())
				if (c is Behaviour b)
				{
					DisableBehaviour(b);
					if (b is MonoBehaviour mb) StopCoroutines(mb, x => true);
				}
			foreach (Transform t in go.transform.m_children.ToArray())
				if (t.gameObject.m_activeSelf) Sleep(t.gameObject);
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (!s_destroy.Any(d => ReferenceEquals(d.obj, obj)))
				s_destroy.Add((obj, Time.timeAsDouble + t));
		}
		static void DestroyDue()
		{
			foreach (var d in s_destroy.ToArray())
				if (d.due <= Time.timeAsDouble)
				{
					s_destroy.Remove(d);
					if (!d.obj.m_destroyed) DestroyNow(d.obj);
				}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_destroyed) return;
			if (obj is GameObject go)
			{
				if (!go.m_asset && go.activeInHierarchy) Sleep(go);
				foreach (Transform t in go.transform.m_children.ToArray())
					DestroyNow(t.gameObject);
				foreach (Component c in go.m_components.ToArray())
					if (c is Behaviour b && b.m_awoken && b is MonoBehaviour)
						Safe(() => Messages.Call(b, "OnDestroy"));
				foreach (Component c in go.m_components) Forget(c);
				go.m_destroyed = true;
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				s_objects.Remove(go);
			}
			else if (obj is Component c)
			{
				if (c is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
				if (c is Behaviour b)
				{
					DisableBehaviour(b);
					if (b.m_awoken && b is MonoBehaviour) Messages.Call(b, "OnDestroy");
				}
				Forget(c);
				c.m_gameObject?.m_components.Remove(c);
			}
			else obj.m_destroyed = true;
		}
		static void Forget(Component c)
		{
			c.m_destroyed = true;
			if (c is AI.NavMeshAgent a) s_agents.Remove(a);
			if (c is MonoBehaviour mb)
			{
				s_behaviours.Remove(mb);
				StopCoroutines(mb, x => true);
				s_invokes.RemoveAll(i => ReferenceEquals(i.owner, mb));
			}
		}

		// ---- coroutines and invokes ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { m_owner = owner, m_root = routine, m_method = method };
			c.m_stack.Push(routine);
			if (c.Step()) s_coroutines.Add(c);
			return c;
		}
		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
				if (ReferenceEquals(c.m_owner, owner) && which(c))
				{
					c.m_done = true;
					s_coroutines.Remove(c);
				}
		}
		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done || !s_coroutines.Contains(c)) continue;
				if (c.m_owner.m_destroyed) { s_coroutines.Remove(c); c.m_done = true; continue; }
				if (!c.Ready(endOfFrame)) continue;
				if (!c.Step()) s_coroutines.Remove(c);
			}
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
		{
			s_invokes.Add(new Invocation { owner = owner, method = method, due = Time.timeAsDouble + time, repeat = repeat });
		}
		static void RunInvokes()
		{
			foreach (var inv in s_invokes.ToArray())
			{
				if (inv.due > Time.timeAsDouble || !s_invokes.Contains(inv)) continue;
				s_invokes.Remove(inv);
				if (inv.owner.m_destroyed) continue;
				if (inv.repeat > 0f) { inv.due += inv.repeat; s_invokes.Add(inv); }
				if (!Messages.Call(inv.owner, inv.method))
					Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
			}
		}
	}
}
