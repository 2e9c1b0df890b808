// Stand-in for UnityEngine animation, audio and particles: plain holders (Animator keeps its parameters and the state it was told to play).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// These animation, audio and particle types only keep numbers and measure play time from the
	/// Time stub; nothing is sampled or heard, as it would be in Unity.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips = new AnimationClip[0];
	}
	public class AnimationClip : Object
	{
		public float length = 1f;
	}

	public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
	public class AnimatorControllerParameter
	{
		public string name;
		public AnimatorControllerParameterType type;
	}

	public struct AnimatorStateInfo
	{
		internal int m_hash, m_tag;
		internal float m_time, m_length, m_speed;
		public int fullPathHash { get { return m_hash; } }
		public int shortNameHash { get { return m_hash; } }
		[Obsolete] public int nameHash { get { return m_hash; } }
		public float normalizedTime { get { return m_length <= 0 ? 0 : m_time / m_length; } }
		public float length { get { return m_length; } }
		public float speed { get { return m_speed; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_hash || Animator.StringToHash(name.Substring(name.LastIndexOf('.') + 1)) == m_hash; }
		public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_tag; }
	}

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
		public float speed = 1f;

		public static int StringToHash(string name) { unchecked { int h = (int)2166136261; foreach (char c in name ?? "") h = (h ^ c) * 16777619; return h; } }
		int Key(string n) { int k = StringToHash(n); m_names[k] = n; return k; }

		public void SetBool(string name, bool value) { m_params[Key(name)] = value; }
		public void SetFloat(string name, float value) { m_params[Key(name)] = value; }
		public void SetInteger(string name, int value) { m_params[Key(name)] = value; }
		public void SetTrigger(string name) { m_params[Key(name)] = true; Play(name); m_triggered = true; }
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

		public void Play(string stateName) { Play(stateName, -1, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f)
		{
			m_state = stateNameHash;
			m_triggered = false;
			m_stateStart = Time.timeAsDouble - (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}
		/// <summary>
		/// The state's start is moved earlier by deltaTime, so the state time read later grows by
		/// deltaTime times speed; Unity's Update evaluates the controller for that step.
		/// </summary>
		public void Update(float deltaTime) { m_stateStart -= deltaTime; }
		/// <summary>
		/// Always false in this stub; a Unity animator reports true while it blends between states.
		/// </summary>
		public bool IsInTransition(int layer) { return false; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			// With no controller graph, a triggered state ends after one second of animator time
			// and falls back to a state hashed from Ready, where Unity would follow the
			// controller's transitions.
			if (m_triggered && (Time.timeAsDouble - m_stateStart) * speed >= 1f) { m_state = StringToHash("Ready"); m_triggered = false; }
			return new AnimatorStateInfo { m_hash = m_state, m_tag = m_state, m_length = 1f, m_speed = speed, m_time = (float)(Time.timeAsDouble - m_stateStart) * speed };
		}
	}

	public class AudioClip : Object
	{
		public float length;
	}

	// isPlaying lasts the clip's length (or until stopped, for a looping source)
	public class AudioSource : Behaviour
	{
		double m_start = -1;
		bool m_paused;
		public AudioClip clip;
		public float volume = 1f, spatialBlend, minDistance = 1f, maxDistance = 500f;
		public bool loop, mute, playOnAwake = true;
		public bool isPlaying { get { return m_start >= 0 && !m_paused && (loop || clip == null || Time.unscaledTime - m_start < clip.length); } }
		public void Play() { m_start = Time.unscaledTime; m_paused = false; }
		public void PlayDelayed(float delay) { m_start = Time.unscaledTime + delay; m_paused = false; }
		public void Stop() { m_start = -1; m_paused = false; }
	}

	public class ParticleSystem : Component
	{
		double m_start = -1;
		bool m_paused;
		internal float m_duration = 5f, m_delay;
		internal bool m_loop = true;
		public float duration { get { return m_duration; } }
		public bool isPlaying { get { return m_start >= 0 && !m_paused && (m_loop || Time.timeAsDouble - m_start < m_delay + m_duration); } }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Play(bool withChildren) { m_start = Time.timeAsDouble; m_paused = false; Children(withChildren, p => p.Play(false)); }
		void Children(bool with, Action<ParticleSystem> a)
		{
			if (!with) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) a(p);
		}
	}
}
