/*
 * Keeps the like objects in play, taken from the play manager's pool and keyed by an integer
 * index. GetDataList snapshots them into SAData.S_Like records. AddDataList brings the live set in
 * line with such a snapshot: it removes objects whose index is missing and creates or updates the
 * rest through Add. Destroy returns every object to the pool and resets the index counter.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

//##################################################################################################################
//
// SALikeManager
//
//##################################################################################################################
public	class	SALikeManager
{
	#region Fields (private)
		/// <summary>
		/// Counter behind allocIndex and nextAllocIndex, held in a GCryptValue; Destroy resets it
		/// to 0.
		/// </summary>
		GCryptValue<int>					m_cvAllocIndex;
		Dictionary<int,SAObjectLike>		m_hashData					= new Dictionary<int, SAObjectLike>();
		/// <summary>
		/// Reused by FindList on every call.
		/// </summary>
		GList<SAObjectLike>					m_listSearchItem			= new GList<SAObjectLike>();
	//========================================================================================
	#endregion
	#region Properties (get - public)
	//========================================================================================
	public	Dictionary<int, SAObjectLike>	hashData					{get {return m_hashData;}}
	public	int								allocIndex					{get {return m_cvAllocIndex.value;} set {m_cvAllocIndex.value = value;}}
	/// <summary>
	/// Each read increments the stored counter and returns the new value, so after Destroy the
	/// first read gives 1.
	/// </summary>
	public	int								nextAllocIndex				{get {return ++allocIndex;}}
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
			// The dictionary is cleared only after the loop, because it must not change while it
			// is being enumerated.
			foreach(var pair in m_hashData)
			{
				if(null != pair.Value)
				{
					pair.Value.Destroy();
					GSingletonMono<SAPlayManager>.Inst.pool.Remove(pair.Value.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
				}
			}
			m_hashData.Clear();
		}

		allocIndex = 0;
	}
	//------------------------------------------------------------------------------------------------------------------
	// Save / Load
	//------------------------------------------------------------------------------------------------------------------
	public	Dictionary<int,SAData.S_Like>						GetDataList			()
	{
		var hashOutputData = new Dictionary<int, SAData.S_Like>();
		foreach(var pair in m_hashData)
		{
			// Null entries are skipped; output keys match the live dictionary keys.
			if(null == pair.Value) continue;

			var	data = new SAData.S_Like();

			data.index			= pair.Value.index;
			data.point			= pair.Value.point;
			data.destroyTimestamp	= pair.Value.destroyTimestamp;

			data.SetPos(pair.Value.tmCache.position);
			data.SetRot(pair.Value.tmCache.rotation);

			hashOutputData.Add(pair.Key, data);
		}

		return hashOutputData;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	void												AddDataList			(Dictionary<int, SAData.S_Like> hashData)
	{
		// A null or empty snapshot clears everything, including the index counter.
		if(null == hashData || 0 == hashData.Count)
		{
			Destroy();
			return;
		}

		var	listRemoveData = new List<SAObjectLike>();
		// Stale objects are collected first and removed afterwards, because Remove edits
		// m_hashData, which must not change during this foreach.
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
			// The saved position is passed as both start and target, so a restored object has
			// equal beginPos and endPos.
			Add(pair.Value.index, pair.Value.GetPos(), pair.Value.GetPos(), pair.Value.GetRot(), pair.Value.point, pair.Value.destroyTimestamp);
		}
	}
	//------------------------------------------------------------------------------------------------------------------
	// Add / Remove / Find
	//------------------------------------------------------------------------------------------------------------------
	public	SAObjectLike										Add					(int index, Vector3 pos, Vector3 targetPos, Quaternion rot, int point, int destroyTimestamp)
	{
		// An existing index is reused rather than duplicated. Index and point are set only when a
		// new object is created, while the timestamp, positions and rotation are updated on every
		// call. Returns null if the pool yields nothing.
		var	obj = Find(index);
		if(null == obj)
		{
			if(null != (obj = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectLike>("Prefabs/Item/item_like", false, GSingletonMono<SAPlayManager>.Inst.tmCache)))
			{
				obj.index = index;
				obj.point = point;
				obj.enabled = true;
				m_hashData.Add(index, obj);
			}
		}

		if(null != obj)
		{
			obj.destroyTimestamp	= destroyTimestamp;

			obj.beginPos = pos;
			obj.endPos = targetPos;

			obj.tmCache.position	= pos;
			obj.tmCache.rotation	= rot;

			obj.gameObject.SetActive(true);
		}

		return obj;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	bool												Remove				(int index)
	{
		return Remove(Find(index));
	}
	//------------------------------------------------------------------------------------------------------------------
	public	bool												Remove				(SAObjectLike obj)
	{
		// Returns false for null or for an object whose index is not registered.
		if(null != obj && m_hashData.ContainsKey(obj.index))
		{
			obj.Destroy();
			GSingletonMono<SAPlayManager>.Inst.pool.Remove(obj.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			obj.enabled = false;
			m_hashData.Remove(obj.index);

			return true;
		}

		return false;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	SAObjectLike										Find				(int index)
	{
		SAObjectLike obj = null;
		if(m_hashData.TryGetValue(index, out obj))
		{
			// An entry holding null is dropped on lookup, and null is returned as for a missing
			// index.
			if(null == obj) m_hashData.Remove(index);
			return obj;
		}

		return null;
	}
	//------------------------------------------------------------------------------------------------------------------
	public	GList<SAObjectLike>									FindList		(Vector3 pos, float distance)
	{
		// The shared list is cleared on each call, so any earlier result is overwritten. The test
		// is inclusive: an object exactly distance away is kept, with its distance stored in
		// searchDistance.
		m_listSearchItem.Clear();

		foreach(var pair in m_hashData)
		{
			float curDistance = (pair.Value.tmCache.position - pos).magnitude;
			if(distance >= curDistance)
			{
				pair.Value.searchDistance = curDistance;
				m_listSearchItem.Add(pair.Value);
			}
		}

		return m_listSearchItem;
	}
	//========================================================================================
	#endregion
}
