// Stand-in for LeanTween: move and rotateAround tweens with delay and repeat, run each frame by a hidden "~LeanTween" object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LTDescr
{
	internal GameObject m_target;
	internal float m_time, m_delay, m_elapsed;
	internal int m_repeat = 1;
	internal Action<LTDescr> m_begin;
	internal Action<LTDescr, float> m_apply;
	internal bool m_begun;
	internal Vector3 m_from;
	internal Quaternion m_fromRot;
	public int id;

	public LTDescr setDelay(float delay) { m_delay = delay; return this; }
	// -1 repeats forever; each repeat starts again from where the first run began
	public LTDescr setRepeat(int repeat) { m_repeat = repeat; return this; }

	// false when finished
	internal bool Step(float dt)
	{
		if (m_target == null) return false;
		if (m_delay > 0f) { m_delay -= dt; if (m_delay > 0f) return true; dt = -m_delay; m_delay = 0f; }
		if (!m_begun) { m_begun = true; m_begin(this); }
		m_elapsed += dt;
		while (m_elapsed >= m_time)
		{
			m_apply(this, 1f);
			if (m_repeat > 0 && --m_repeat == 0) return false;
			m_elapsed = m_time > 0f ? m_elapsed - m_time : 0f;
			if (m_time <= 0f) return m_repeat != 0;
		}
		m_apply(this, m_elapsed / m_time);
		return true;
	}
}

public class LeanTween : MonoBehaviour
{
	static readonly List<LTDescr> s_tweens = new List<LTDescr>();
	static LeanTween s_runner;
	static int s_id;

	static LTDescr Add(GameObject go, float time, Action<LTDescr> begin, Action<LTDescr, float> apply)
	{
		if (s_runner == null)
		{
			var runner = new GameObject("~LeanTween");
			DontDestroyOnLoad(runner);
			s_runner = runner.AddComponent<LeanTween>();
			s_tweens.Clear();
		}
		var d = new LTDescr { m_target = go, m_time = time, m_begin = begin, m_apply = apply, id = ++s_id };
		s_tweens.Add(d);
		return d;
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(gameObject, time, d => d.m_from = d.m_target.transform.position, (d, t) => d.m_target.transform.position = Vector3.LerpUnclamped(d.m_from, to, t));
	}

	public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
	{
		return Add(gameObject, time, d => d.m_fromRot = d.m_target.transform.localRotation,
			(d, t) => d.m_target.transform.localRotation = d.m_fromRot * Quaternion.AngleAxis(add * t, axis));
	}

	void Update()
	{
		foreach (LTDescr d in s_tweens.ToArray())
			if (!d.Step(Time.deltaTime)) s_tweens.Remove(d);
	}
}
