/*
 * Runs one item-box slot on the map: it spawns a breakable box from the play manager's pool, turns
 * it into a pickup item when the box's hp reaches zero, and hands that item to a player standing
 * within the item's size. Update runs only while in a room and picks its branch from which ID is
 * set: a box, an item, or neither, in which case it calls CheckCreate. Setting itemBoxID or itemID
 * to a nonzero value pulls a prefab from the pool and places it at position, and setting it to
 * zero releases it. Only the master client makes decisions, and it shares them through myPlayer's
 * Send calls. createItemBoxTimestamp schedules the next box, and m_nPosIndex records the respawn
 * position reserved on the map.
 */
using UnityEngine;
using System.Collections.Generic;
using BestHTTP.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SAMapObjectItemBox : MonoBehaviour {
	//------------------------------------------
	// private : component
	private Transform			m_tmCache;
	//------------------------------------------
	// get or set
	public SAMap map { get; set; }
	public int index { get; set; }
	
	public SAObjectItemBox objItemBox { get; set; }

	public SAObjectItem objItem { get; set; }
	public Vector3 position { get; set; }
	//------------------------------------------
	public Transform tmCache {
		get {
			if(null == m_tmCache) {
				m_tmCache = transform;
			}
			return m_tmCache;
		}
	}

	public int itemBoxID {
		get {
			// A missing box reads as 0, which Update and GetData treat as "no box".
			if(null != objItemBox) {
				SACSVInGameItemBox.S_Data	csv = objItemBox.csv;
				return csv.id.value;
			}
			return 0;
		}
		set {
			// Zero returns the box to the pool at once rather than marking its state. A nonzero
			// value only spawns a box when none exists, so assigning a different ID over an
			// existing box does nothing.
			if(0 == value) {
				_ReleaseObjItemBox(false);
			} else if(null == objItemBox) {
				SACSVInGameItemBox.S_Data	csv = GSingleton<SACSVManager>.Inst.inGameItemBox.GetData(value);
				// The box is parented under this slot's transform. If the pool returns null,
				// objItemBox stays null and itemBoxID keeps reading 0.
				if(null != (objItemBox = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItemBox>(csv.prefab.value, false, tmCache))) {
					objItemBox.index = index;
					objItemBox.createTimestamp = createItemBoxTimestamp;
					objItemBox.destroyTimestamp = 0;

					objItemBox.csv	= csv;
					objItemBox.hp	= objItemBox.maxHP;

					// The world position comes from the stored position, while rotation and scale
					// are reset relative to the parent.
					objItemBox.tmCache.position = position;
					objItemBox.tmCache.localRotation = Quaternion.identity;
					objItemBox.tmCache.localScale = Vector3.one;

					objItemBox.gameObject.SetActive(true);
					objItemBox.uiHP.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);
				}
			}
		}
	}
	public int itemID {
		get {
			if(null != objItem) {
				SACSVInGameItem.S_Data	csv = objItem.csv;
				return csv.id.value;
			}
			return 0;
		}
		set {
			// Zero also frees the respawn position reserved on the map and sets m_nPosIndex back
			// to -1, so CheckCreate may reserve a new one.
			if(0 == value) {
				if(null != objItem) {
					objItem.Destroy();
					SACSVInGameItem.S_Data	csv = objItem.csv;
					// Items with weaponChange go back through the typed Remove<SAObjectItem>, and
					// all others through the untyped Remove. Both reparent the object under the
					// play manager's tmCache.
					if(csv.weaponChange.value) {
						GSingletonMono<SAPlayManager>.Inst.pool.Remove<SAObjectItem>(objItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
					} else {
						GSingletonMono<SAPlayManager>.Inst.pool.Remove(objItem.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
					}
					objItem = null;
				}

				if(-1 != m_nPosIndex) {
					if(null != map) {
						map.RemoveUseRespawnPos(index, m_nPosIndex);
					}
					m_nPosIndex = -1;
				}
			} else if(null == objItem) {
				SACSVInGameItem.S_Data	csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(value);

				if(null != (objItem = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectItem>(csv.prefab.value, false, tmCache))) {
					objItem.index = index;
					objItem.csv = csv;

					// Setting beginPos and endPos to the same point starts the item at rest, and
					// alpha 0 with a target of 1 starts it invisible.
					objItem.beginPos = position;
					objItem.endPos = position;
					objItem.tmCache.position = position;
					objItem.tmCache.rotation = Quaternion.identity;
					objItem.tmCache.localScale = Vector3.one;

					objItem.alphaTarget = 1.0f;
					objItem.alpha = 0.0f;

					objItem.gameObject.SetActive(true);
				}
			}
		}
	}
	
	//------------------------------------------
	// private : var
	GList<SAObjectPlayer>		m_listPlayer				= new GList<SAObjectPlayer>();

	/// <summary>
	/// Due time for the next box, held in a GCryptValue. A value of 0 means nothing is scheduled
	/// yet.
	/// </summary>
	GCryptValue<int>			m_cvCreateItmeBoxTiemstamp;

	//------------------------------------------
	// private
	int							m_nPosIndex					= -1;

	public int posIndex {
		get {
			return m_nPosIndex;
		}
		set {
			m_nPosIndex = value;
		}
	}

	public int createItemBoxTimestamp {
		get {
			return m_cvCreateItmeBoxTiemstamp.value;
		}
		set {
			m_cvCreateItmeBoxTiemstamp.value = value;
		}
	}
	
	//------------------------------------------
	// delegate / event
	//==========================================
	void Update() {
		if(!GSingletonPun<GPhotonManager>.Inst.inRoom) {
			return;
		}

		if(0 != itemBoxID) {
			// When the box breaks, the master picks the item: SAPlayFuncManager's itemBoxItemID if
			// it is nonzero, otherwise a random entry for this box from the CSV table.
			if(0 >= objItemBox.hp) {
				if(GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
					if(0 != GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID) {
						GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCreateItem(index, GSingletonMono<SAPlayFuncManager>.Inst.itemBoxItemID);
					} else {
						GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCreateItem(index, GSingleton<SACSVManager>.Inst.inGameItemBox.GetRandomData(itemBoxID));
					}
				}
				// Every client runs this step. Passing true marks the box E_STATE.Destroy instead
				// of pooling it immediately.
				_ReleaseObjItemBox(true);
				// Pushes the next box 1000*60*60*24 = 86,400,000 ticks ahead, which keeps
				// CheckCreate from acting while the item slot is still being filled.
				createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + (1000 * 60) * 60 * 24;
			}
		} else if(0 != itemID) {
			if(GSingletonPun<GPhotonManager>.Inst.isMasterClient && null != objItem) {
				// Only the master checks pickups, and it skips items flagged isDrop.
				if(false == objItem.isDrop) {
					Vector3		posItem = objItem.tmCache.position;
					foreach(KeyValuePair<int, SAObjectPlayer> pairPlayer in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
						if(null == pairPlayer.Value) {
							continue;
						}
						// Inactive or dead players are skipped. searchDistance is stored on each
						// player so the sort below can use it.
						if(false == pairPlayer.Value.gameObject.activeSelf ||
							0 >= pairPlayer.Value.hp) {
							continue;
						}

						Vector3		posPlayer = pairPlayer.Value.tmCache.position;

						pairPlayer.Value.searchDistance = (posItem - posPlayer).magnitude;

						// A player counts as in range when their distance is at most objItem.size.
						if(objItem.size >= pairPlayer.Value.searchDistance) {
							m_listPlayer.Add(pairPlayer.Value);
						}
					}

					if(0 < m_listPlayer.Count) {
						int		nNextTimestamp		= 0;
						SACSVMap.S_Data	csvMapData	= GSingletonMono<SAPlayManager>.Inst.csvMap;
						// Converts the period from seconds to timestamp units, rounding up; for
						// example, 30.25 becomes 30250.
						nNextTimestamp = Mathf.CeilToInt(csvMapData.itemBoxPeriod.value * 1000);

						// After sorting with SAPlayManager.CompareDistance, the first entry
						// receives the item.
						m_listPlayer.Sort(SAPlayManager.CompareDistance);

						createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + nNextTimestamp;
						GSingletonMono<SAPlayManager>.Inst.myPlayer.SendGetItem(m_listPlayer[0].index, index, createItemBoxTimestamp, itemID);
						
						// Clearing itemID releases the item and its reserved position. The list is
						// cleared so the next pickup check starts empty.
						itemID = 0;

						m_listPlayer.Clear();
					}
				}
			}
		} else {
			CheckCreate();
		}
	}
	//==========================================
	// public
	public void Destroy() {
		// Releases the item first and then the box, returning both to the pool.
		itemID = 0;
		itemBoxID = 0;
	}
	//==========================================
	public void CheckCreate() {
		// roomUpdateTimestamp seeds the respawn position, so nothing happens until it is set.
		if(0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp) {
			return;
		}

		// An unscheduled slot is scheduled for "now", so the first box can appear on this same
		// call.
		if(0 == createItemBoxTimestamp) {
			createItemBoxTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		}

		if(createItemBoxTimestamp <= GSingletonPun<GPhotonManager>.Inst.timeStamp) {
			if(-1 == m_nPosIndex) {
				if(null != GSingletonMono<SAPlayManager>.Inst.myPlayer) {
					if(GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
						// The position is seeded with roomUpdateTimestamp + createItemBoxTimestamp
						// + index, and the out argument fills m_nPosIndex. No box is spawned here;
						// only the create message is sent.
						position = map.GetItemRespawnPos(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + createItemBoxTimestamp + index, index, out m_nPosIndex);
						GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCreateItemBox(index, m_nPosIndex, GSingletonMono<SAPlayManager>.Inst.csvMap.itemBoxID.value);
					}
				}
			}
		}
	}
	//==========================================
	public SAData.S_ItemBox GetData() {
		SAData.S_ItemBox	data		= new SAData.S_ItemBox();

		data.SetPos(position);
		data.index = index;
		data.itemBoxID = itemBoxID;
		data.itemID = itemID;
		// hp is reported as 0 when no box exists.
		data.hp = 0 != itemBoxID ? objItemBox.hp : 0;
		data.createItemBoxTimestamp = createItemBoxTimestamp;
		data.posIndex = m_nPosIndex;

		return data;
	}
	//==========================================
	// private
	void _ReleaseObjItemBox(bool updateState) {
		// With updateState true the box is left in its Destroy state; with false it is destroyed
		// and pooled immediately. In both cases the reference is dropped.
		if(null != objItemBox) {
			if(updateState) {
				objItemBox.state = SAObjectItemBox.E_STATE.Destroy;
			} else {
				objItemBox.Destroy();
				GSingletonMono<SAPlayManager>.Inst.pool.Remove(objItemBox.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
			}
			objItemBox = null;
		}
	}
}
