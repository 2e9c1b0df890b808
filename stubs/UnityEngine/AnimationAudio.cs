// Stand-in for UnityEngine animation, audio and particles: plain holders (Animator keeps its parameters and the state it was told to play).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}
	public class AnimatorOverrideController : RuntimeAnimatorController
	{
		public RuntimeAnimatorController runtimeAnimatorController;
		public AnimatorOverrideController() { }
		public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }
	}
	public class AnimationClip : Object
	{
		public float length = 1f;
		public float frameRate = 30f;
		public WrapMode wrapMode;
		public bool legacy;
	}
	public class Avatar : Object { }

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
		public int nameHash { get { return Animator.StringToHash(name); } }
	}
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		internal int m_hash, m_tag;
		internal float m_time, m_length, m_speed;
		internal bool m_loop;
		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		[Obsolete] public int nameHash { get { return m_hash; } }
		public int tagHash { get { return m_tag; } }
		public float normalizedTime { get { return m_length <= 0 ? 0 : m_time / m_length; } }
		public float length { get { return m_length; } }
		public float speed { get { return m_speed; } }
		public float speedMultiplier { get { return 1f; } }
		public bool loop { get { return m_loop; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == m_hash; }
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_tag; }
	}
	public struct AnimatorTransitionInfo
	{
		public int fullPathHash, nameHash, userNameHash;
		public float normalizedTime;
	}
	public struct AnimatorClipInfo { public AnimationClip clip; public float weight; }

	// no state machine: a state is what Play/CrossFade (or a trigger of the same name) entered; its tag is its name, its length one second;
	// a state a trigger entered plays once and then the animator is back in its idle state, tagged Ready
	public class Animator : Behaviour
	{
		readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
		readonly Dictionary<int, string> m_names = new Dictionary<int, string>();
		int m_state;
		double m_stateStart;
		bool m_triggered;
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public float speed = 1f;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public AnimatorUpdateMode updateMode;
		public bool isInitialized { get { return runtimeAnimatorController != null; } }
		public bool hasBoundPlayables { get { return false; } }
		public int layerCount { get { return 1; } }

		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		int Key(string n) { int k = StringToHash(n); m_names[k] = n; return k; }
		T Get<T>(int id) { object v; return m_params.TryGetValue(id, out v) && v is T t ? t : default(T); }

		public void SetBool(string name, bool value) { m_params[Key(name)] = value; }
		public void SetBool(int id, bool value) { m_params[id] = value; }
		public bool GetBool(string name) { return Get<bool>(Key(name)); }
		public bool GetBool(int id) { return Get<bool>(id); }
		public void SetFloat(string name, float value) { m_params[Key(name)] = value; }
		public void SetFloat(int id, float value) { m_params[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public float GetFloat(string name) { return Get<float>(Key(name)); }
		public float GetFloat(int id) { return Get<float>(id); }
		public void SetInteger(string name, int value) { m_params[Key(name)] = value; }
		public void SetInteger(int id, int value) { m_params[id] = value; }
		public int GetInteger(string name) { return Get<int>(Key(name)); }
		public int GetInteger(int id) { return Get<int>(id); }
		public void SetTrigger(string name) { m_params[Key(name)] = true; Play(name); m_triggered = true; }
		public void SetTrigger(int id) { m_params[id] = true; Play(id); m_triggered = true; }
		public void ResetTrigger(string name) { m_params[Key(name)] = false; }
		public void ResetTrigger(int id) { m_params[id] = false; }
		public AnimatorControllerParameter[] parameters
		{
			get
			{
				var list = new List<AnimatorControllerParameter>();
				foreach (var p in m_params)
					list.Add(new AnimatorControllerParameter
					{
						name = m_names.TryGetValue(p.Key, out string n) ? n : p.Key.ToString(),
						type = p.Value is bool ? AnimatorControllerParameterType.Bool : p.Value is int ? AnimatorControllerParameterType.Int : AnimatorControllerParameterType.Float
					});
				return list.ToArray();
			}
		}
		public int parameterCount { get { return m_params.Count; } }

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer) { Play(stateName, layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			m_state = stateNameHash;
			m_triggered = false;
			m_stateStart = Time.timeAsDouble - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}
		public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f) { Play(stateName, layer, fixedTime); }
		public void CrossFade(string stateName, float duration, int layer = -1, float normalizedTime = 0f) { Play(stateName, layer, normalizedTime); }
		public void CrossFadeInFixedTime(string stateName, float duration, int layer = -1, float fixedTime = 0f) { Play(stateName, layer, fixedTime); }
		public void Rebind() { m_params.Clear(); m_state = 0; }
		public void Update(float deltaTime) { m_stateStart -= deltaTime; }
		public bool IsInTransition(int layer) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (m_triggered && (Time.timeAsDouble - m_stateStart) * speed >= 1f) { m_state = StringToHash("Ready"); m_triggered = false; }
			return new AnimatorStateInfo { m_hash = m_state, m_tag = m_state, m_length = 1f, m_speed = speed, m_time = (float)(Time.timeAsDouble - m_stateStart) * speed };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return new AnimatorStateInfo(); }
		public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layer) { return new AnimatorTransitionInfo(); }
		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer) { return new AnimatorClipInfo[0]; }
		public float GetLayerWeight(int layer) { return 1f; }
		public void SetLayerWeight(int layer, float w) { }
		public int GetLayerIndex(string layerName) { return 0; }
		public bool HasState(int layer, int stateId) { return true; }
	}

	public class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	public class AnimationState : TrackedReference
	{
		public string name;
		public float time, speed = 1f, normalizedTime, length = 1f, weight;
		public bool enabled;
		public WrapMode wrapMode;
		public AnimationClip clip;
	}
	public class TrackedReference { }

	// legacy animation: plays named clips; isPlaying until the clip's length has passed
	public class Animation : Behaviour, IEnumerable
	{
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		string m_playing;
		double m_until;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		public AnimationState this[string name] { get { AnimationState s; if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { name = name }; return s; } }
		public bool isPlaying { get { return m_playing != null && (this[m_playing].wrapMode == WrapMode.Loop || Time.timeAsDouble < m_until); } }
		public bool Play() { return Play(clip != null ? clip.name : "default"); }
		public bool Play(string name) { m_playing = name; m_until = Time.timeAsDouble + this[name].length / Math.Max(0.0001f, this[name].speed); return true; }
		public bool Play(PlayMode mode) { return Play(); }
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public bool IsPlaying(string name) { return m_playing == name && isPlaying; }
		public void Stop() { m_playing = null; }
		public void Stop(string name) { if (m_playing == name) m_playing = null; }
		public void Sample() { }
		public void AddClip(AnimationClip c, string name) { this[name].clip = c; this[name].length = c != null ? c.length : 1f; }
		public AnimationClip GetClip(string name) { return this[name].clip; }
		public int GetClipCount() { return m_states.Count; }
		public IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
	}
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AudioClip : Object
	{
		public float length;
		public int samples, channels = 1, frequency = 44100;
		public bool LoadAudioData() { return true; }
	}
	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	// isPlaying lasts the clip's length (or until stopped, for a looping source)
	public class AudioSource : Behaviour
	{
		double m_start = -1;
		bool m_paused;
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, spatialBlend, panStereo, minDistance = 1f, maxDistance = 500f, dopplerLevel = 1f;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume, ignoreListenerPause, bypassEffects;
		public int priority = 128;
		public AudioRolloffMode rolloffMode;
		public float time { get { return m_start < 0 ? 0f : (float)(Time.unscaledTime - m_start); } set { m_start = Time.unscaledTime - value; } }
		public bool isPlaying { get { return m_start >= 0 && !m_paused && (loop || clip == null || Time.unscaledTime - m_start < clip.length); } }
		public void Play() { m_start = Time.unscaledTime; m_paused = false; }
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { m_start = Time.unscaledTime + delay; m_paused = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { m_start = -1; m_paused = false; }
		public void Pause() { m_paused = true; }
		public void UnPause() { m_paused = false; }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
	}
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public class ParticleSystem : Component
	{
		double m_start = -1;
		bool m_paused;
		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		internal float m_duration = 5f, m_delay, m_speed = 1f;
		internal bool m_loop = true, m_emission = true;
		public float duration { get { return m_duration; } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }
		public float playbackSpeed { get { return m_speed; } set { m_speed = value; } }
		public float time { get { return m_start < 0 ? 0 : (float)(Time.timeAsDouble - m_start); } set { m_start = Time.timeAsDouble - value; } }
		public int particleCount { get { return isPlaying ? 1 : 0; } }
		public bool isPlaying { get { return m_start >= 0 && !m_paused && (m_loop || Time.timeAsDouble - m_start < m_delay + m_duration); } }
		public bool isPaused { get { return m_paused; } }
		public bool isStopped { get { return !isPlaying && !m_paused; } }
		public bool isEmitting { get { return isPlaying; } }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_start = Time.timeAsDouble; m_paused = false; Children(withChildren, p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_start = -1; m_paused = false; Children(withChildren, p => p.Stop(false)); }
		public void Stop(bool withChildren, ParticleSystemStopBehavior b) { Stop(withChildren); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { m_paused = true; Children(withChildren, p => p.Pause(false)); }
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Simulate(float t, bool withChildren, bool restart = true) { }
		public void Emit(int count) { }
		void Children(bool with, Action<ParticleSystem> a)
		{
			if (!with) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) a(p);
		}

		public struct MinMaxCurve
		{
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float c) { constant = constantMin = constantMax = c; }
			public static implicit operator MinMaxCurve(float c) { return new MinMaxCurve(c); }
		}
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color c) { color = c; }
			public static implicit operator MinMaxGradient(Color c) { return new MinMaxGradient(c); }
		}
		public struct MainModule
		{
			readonly ParticleSystem m_ps;
			internal MainModule(ParticleSystem ps) { m_ps = ps; }
			public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = value; } }
			public bool loop { get { return m_ps.m_loop; } set { m_ps.m_loop = value; } }
			public MinMaxCurve startDelay { get { return m_ps.m_delay; } set { m_ps.m_delay = value.constant; } }
			public float simulationSpeed { get { return m_ps.m_speed; } set { m_ps.m_speed = value; } }
			public MinMaxCurve startLifetime { get; set; }
			public MinMaxCurve startSpeed { get; set; }
			public MinMaxCurve startSize { get; set; }
			public MinMaxCurve startRotation { get; set; }
			public MinMaxGradient startColor { get; set; }
			public bool playOnAwake { get; set; }
			public int maxParticles { get; set; }
		}
		public struct EmissionModule
		{
			readonly ParticleSystem m_ps;
			internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
			public bool enabled { get { return m_ps.m_emission; } set { m_ps.m_emission = value; } }
			public MinMaxCurve rateOverTime { get; set; }
		}
	}
	public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
	public class ParticleSystemRenderer : Renderer { }
}
