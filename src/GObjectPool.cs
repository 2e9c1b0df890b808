/*
 * Reuses instances per Resources prefab path. Add pops a free instance for that path, or loads the
 * prefab once and instantiates a new one, recording its path. Remove deactivates a recorded
 * instance and pushes it on its path's free stack, and destroys any object the pool did not
 * create. Clear destroys every recorded instance, free or in use, and forgets all prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

// 프리팹 경로별 오브젝트 풀
public class GObjectPool
{
	private Dictionary<string, Stack<GameObject>> m_hashFree = new Dictionary<string, Stack<GameObject>>();
	/// <summary>
	/// Maps every instance Add created, pooled or handed out, to its prefab path; Remove and Clear
	/// go by this map.
	/// </summary>
	private Dictionary<GameObject, string> m_hashPath = new Dictionary<GameObject, string>();
	private Dictionary<string, GameObject> m_hashPrefab = new Dictionary<string, GameObject>();

	public GameObject Add(string prefab, bool active = true, Transform parent = null)
	{
		if (string.IsNullOrEmpty(prefab))
		{
			return null;
		}

		GameObject go = null;
		Stack<GameObject> stack = null;
		if (m_hashFree.TryGetValue(prefab, out stack))
		{
			// Skips pooled entries destroyed meanwhile, which compare equal to null; an empty or
			// fully destroyed stack falls through to a new instance.
			while (0 < stack.Count && null == go)
			{
				go = stack.Pop();
			}
		}

		if (null == go)
		{
			GameObject goPrefab = null;
			if (false == m_hashPrefab.TryGetValue(prefab, out goPrefab) || null == goPrefab)
			{
				if (null == (goPrefab = Resources.Load<GameObject>(prefab)))
				{
					return null;
				}
				m_hashPrefab[prefab] = goPrefab;
			}
			go = Object.Instantiate(goPrefab) as GameObject;
			go.name = goPrefab.name;
			m_hashPath[go] = prefab;
		}

		go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public T Add<T>(string prefab, bool active = true, Transform parent = null) where T : Component
	{
		GameObject go = Add(prefab, active, parent);
		if (null == go)
		{
			return null;
		}

		T component = go.GetComponent<T>();
		if (null == component)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	// 풀로 되돌린다. 풀에서 나오지 않은 오브젝트는 파괴한다
	public void Remove(GameObject go, Transform parent)
	{
		if (null == go)
		{
			return;
		}

		string prefab = null;
		if (false == m_hashPath.TryGetValue(go, out prefab))
		{
			Object.Destroy(go);
			return;
		}

		go.SetActive(false);
		go.transform.SetParent(parent, false);

		Stack<GameObject> stack = null;
		if (false == m_hashFree.TryGetValue(prefab, out stack))
		{
			stack = new Stack<GameObject>();
			m_hashFree.Add(prefab, stack);
		}
		// Stops a second Remove of the same object from pushing it twice, so two later Adds cannot
		// get one object.
		if (false == stack.Contains(go))
		{
			stack.Push(go);
		}
	}

	public void Remove<T>(GameObject go, Transform parent) where T : Component
	{
		Remove(go, parent);
	}

	public void Clear()
	{
		foreach (KeyValuePair<GameObject, string> pair in m_hashPath)
		{
			if (null != pair.Key)
			{
				Object.Destroy(pair.Key);
			}
		}
		m_hashPath.Clear();
		m_hashFree.Clear();
		m_hashPrefab.Clear();
	}
}
