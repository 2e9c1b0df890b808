/*
 * Tracks the monsters in play, each taken from the play manager's pool with the prefab path in its
 * monster CSV row and keyed by an integer index. GetDataList saves index, CSV id, hp, AI random
 * seed count and transform into SAData.S_Monster records. AddDataList removes monsters missing
 * from such a snapshot, creates or updates the rest, then restores their hp and seed count.
 * Destroy pools every monster and resets the index counter.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//##################################################################################################################
//
// SAMonsterManager
//
//##################################################################################################################
public	class	SAMonsterManager
{
	#region Fields (private)
		/// <summary>
		/// Index counter held in a GCryptValue. Add without an index pre-increments it, so the
		/// first monster after Destroy gets index 1.
		/// </summary>
		GCryptValue<int>						m_cvAllocIndex;
		Dictionary<int,SAObjectMonster>			m_hashData					= new Dictionary<int, SAObjectMonster>();
	//========================================================================================
	#endregion
	#region Properties (get - public)
	//========================================================================================
	public	Dictionary<int, SAObjectMonster>	hashData					{get {return m_hashData;}}
	public	int									allocIndex					{get {return m_cvAllocIndex.value;} set {m_cvAllocIndex.value = value;}}
	//========================================================================================
	#endregion
	#region Methods (public)
	//========================================================================================
	// Destroy
	//------------------------------------------------------------------------------------------------------------------
	public	void												Destroy				()
	{
		if(0 < m_hashData.Count)
		{
			foreach(var pair in m_hashData)
			{
				if(null != pair.Value)
				{
					pair.Value.Destroy();
					GSingletonMono<SAPlayManager>.Inst.pool.Remove(pair.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
				}
			}
			// Cleared after the loop, since the dictionary must not change while it is enumerated.
			m_hashData.Clear();
		}

		allocIndex = 0;
	}
	//------------------------------------------------------------------------------------------------------------------
	// Save / Load
	//------------------------------------------------------------------------------------------------------------------
	public	Dictionary<int,SAData.S_Monster>					GetDataList			()
	{
		var hashOutputData = new Dictionary<int, SAData.S_Monster>();
		foreach(var pair in m_hashData)
		{
			if(null == pair.Value) continue;

			var	data = new SAData.S_Monster();

			data.index			= pair.Value.index;
			// Only the CSV id is saved; Add looks the row up again on load.
			data.id				= pair.Value.csv.id.value;
			data.hp				= pair.Value.hp;
			data.randomSeedCount = pair.Value.objectAI.randomSeedCount;
			data.SetPos(pair.Value.tmCache.position);
			data.SetRot(pair.Value.tmCache.rotation);

			hashOutputData.Add(pair.Key, data);
		}

		return hashOutputData;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void												AddDataList			(Dictionary<int, SAData.S_Monster> hashData)
	{
		if(null == hashData || 0 == hashData.Count)
		{
			Destroy();
			return;
		}

		// Collected first because Remove edits m_hashData, which must not change during this
		// foreach.
		var	listRemoveData = new List<SAObjectMonster>();
		foreach(var pair in m_hashData)
		{
			if(false == hashData.ContainsKey(pair.Key))
			{
				listRemoveData.Add(pair.Value);
			}
		}

		if(0 < listRemoveData.Count)
		{
			for(int i = 0, count = listRemoveData.Count;i < count;++i)
			{
				Remove(listRemoveData[i]);
			}
			listRemoveData.Clear();
		}

		foreach(var pair in hashData)
		{
			var data = pair.Value;
			var obj = Add(data.index, data.id, data.GetPos(), data.GetRot());
			if(null != obj)
			{
				// Add sets hp to maxHP only for a new monster; the saved hp is written afterwards,
				// so it wins in both cases.
				obj.hp			= data.hp;
				obj.objectAI.randomSeedCount = data.randomSeedCount;
			}
		}
	}
	//------------------------------------------------------------------------------------------------------------------
	// Add / Remove / Find
	//------------------------------------------------------------------------------------------------------------------
	public	SAObjectMonster										Add					(int id, Vector3 pos, Quaternion rot)
	{
		return Add(++allocIndex, id, pos, rot);
	}
	//------------------------------------------------------------------------------------------------------------------
	public	SAObjectMonster										Add					(int index, int id, Vector3 pos, Quaternion rot)
	{
		// For an index already present, the monster is only repositioned and shown again. The id
		// argument is then unused, and its CSV row and hp stay as they are.
		var	obj = Find(index);
		if(null == obj)
		{
			var csv = GSingleton<SACSVManager>.Inst.monster.GetData(id);
			if(null != (obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectMonster>(csv.prefab.value, false, GSingletonMono<SAPlayManager>.Inst.tmCache)))
			{
				obj.index = index;
				obj.csv = csv;
				// csv is assigned before this line, so maxHP is read once the object has its data
				// row.
				obj.hp = obj.maxHP;
				obj.enabled = true;
				m_hashData.Add(index, obj);
			}
		}

		if(null != obj)
		{
			obj.tmCache.position	= pos;
			obj.tmCache.rotation	= rot;

			obj.gameObject.SetActive(true);
			// Runs on every Add, including reuse of an existing monster.
			obj.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}

		return obj;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void												Remove				(int index)
	{
		// A missing index gives null from Find, so nothing happens.
		Remove(Find(index));
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void												Remove				(SAObjectMonster obj)
	{
		// Membership is not checked here: any non-null monster is destroyed and pooled, and
		// removing an absent index from the dictionary does nothing.
		if(null == obj) return;

		obj.Destroy();
		GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
		obj.enabled = false;
		m_hashData.Remove(obj.index);
	}
	//------------------------------------------------------------------------------------------------------------------
	public	SAObjectMonster										Find				(int index)
	{
		SAObjectMonster obj = null;
		if(m_hashData.TryGetValue(index, out obj))
		{
			// An entry holding null is dropped on lookup, and null is returned.
			if(null == obj) m_hashData.Remove(index);
			return obj;
		}

		return null;
	}
	//========================================================================================
	#endregion
}
