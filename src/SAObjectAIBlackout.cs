/*
 * AI for a map split into a 3 by 2 grid of rooms. Each frame it finds the bot's room, and whenever
 * that room changes it refills the inherited box list with boxes and items in it. It then runs the
 * base update, then item pursuit and room logic. Idle picks a weighted random goal: wander, a
 * respawn item point, or a neighbouring room behind an open door. _UpdateStateRoom sends the bot
 * back to its respawn room, or out of the room marked noticeRoomIndex.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAObjectAIBlackout : SAObjectAI
{
    /// <summary>
    /// Idle goals; repeated entries in m_listIdleType act as weights.
    /// </summary>
    public enum E_IDLE_TYPE
    {
        Random,
        ItemRespawn,
        Room,

        Total
    }

    /// <summary>
    /// Cast of the play manager's map, kept once found. It stays null and is retried each read
    /// while the map is not a SAMapBlackout.
    /// </summary>
    SAMapBlackout m_mapBlackout;
    public SAMapBlackout mapBlackout
    {
        get
        {
            if (null == m_mapBlackout && null != GSingletonMono<SAPlayManager>.Inst.map)
            {
                m_mapBlackout = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;
            }

            return m_mapBlackout;
        }
    }

    /// <summary>
    /// Seconds to stand still after entering Idle while respawning, drawn from 1 to 3.
    /// </summary>
    float m_fWaitTime;
    /// <summary>
    /// Buffer filled by _SearchNearRoom; callers index into it directly.
    /// </summary>
    List<int> m_listOpenRoom = new List<int>();
    int m_nRoomIndex = -1;
    GList<E_IDLE_TYPE> m_listIdleType = new GList<E_IDLE_TYPE>();

    /// <summary>
    /// Room tracking runs before base.Update, so box targeting that frame sees the current room's
    /// boxes. A missing or dead object only gets the base update.
    /// </summary>
    public override void Update()
    {
        if (null == objSrc || 0 >= objSrc.hp)
        {
            base.Update();
            return;
        }

        int curRoom = GetPosRoomIndex(objSrc.tmCache.position);
        if (-1 == m_nRoomIndex || m_nRoomIndex != curRoom)
        {
            m_nRoomIndex = curRoom;
            _SearchItemBox(curRoom);
        }

        base.Update();

        if (!isUsedSkill)
        {
            _UpdateStateItem(m_nRoomIndex);
            _UpdateStateRoom();
        }
    }

    /// <summary>
    /// -1 when the map is not a blackout map.
    /// </summary>
    int GetPosRoomIndex(Vector3 pos)
    {
        if (null == mapBlackout)
        {
            return -1;
        }

        return mapBlackout.GetRoomIndex(pos);
    }

    /// <summary>
    /// Tells whether the eDir door of room (x, y) is open. Coordinates outside the grid, the notice
    /// room and a missing door all count as closed.
    /// </summary>
    bool _IsOpenDoor(int x, int y, SAMapBlackout.E_DIR eDir)
    {
        if (null == mapBlackout)
        {
            return false;
        }

        // Rooms lie on a 3-wide, 2-high grid: columns 0 to 2, rows 0 and 1.
        if (0 > x || 3 <= x) { return false; }
        if (0 > y || 2 <= y) { return false; }

        // Row-major: (2, 1) gives 2 + 3 = 5.
        int roomIndex = x + (y * 3);

        //オープン前に戻した場合は、処理を抜ける
        if (roomIndex == mapBlackout.noticeRoomIndex)
        {
            return false;
        }

        SAMapBlackout.S_Door door = mapBlackout.room[roomIndex].door[(int)eDir];
        if (null == door)
        {
            return false;
        }

        return door.isOpen;
    }

    /// <summary>
    /// Lists neighbours reachable from the current room by checking each neighbour's facing door,
    /// e.g. the room to the left needs its Right door open. Room 4 (x 1, y 1) can yield 3, 5 and 1.
    /// </summary>
    List<int> _SearchNearRoom()
    {
        int curRoomIndex = GetPosRoomIndex(objSrc.tmCache.position);
        int curX = curRoomIndex % 3;
        int curY = curRoomIndex / 3;

        m_listOpenRoom.Clear();
        if (_IsOpenDoor(curX - 1, curY, SAMapBlackout.E_DIR.Right))
        {
            m_listOpenRoom.Add((curX - 1) + (curY * 3));
        }

        if (_IsOpenDoor(curX + 1, curY, SAMapBlackout.E_DIR.Left))
        {
            m_listOpenRoom.Add((curX + 1) + (curY * 3));
        }

        if (_IsOpenDoor(curX, curY - 1, SAMapBlackout.E_DIR.Bottom))
        {
            m_listOpenRoom.Add(curX + ((curY - 1) * 3));
        }

        if (_IsOpenDoor(curX, curY + 1, SAMapBlackout.E_DIR.Top))
        {
            m_listOpenRoom.Add(curX + ((curY + 1) * 3));
        }

        return m_listOpenRoom;
    }

    /// <summary>
    /// Keeps entries whose box (or, with no box, item) lies in roomIndex; entries with neither id
    /// are skipped.
    /// </summary>
    protected void _SearchItemBox(int roomIndex)
    {
        m_listItemBox.Clear();
        
        foreach (KeyValuePair<int, SAMapObjectItemBox> iter in mapBlackout.hashItemBox)
        {
            Vector3 pos = Vector3.zero;
            if (0 != iter.Value.itemBoxID)
            {
                pos = iter.Value.objItemBox.tmCache.position;
            }
            else if (0 != iter.Value.itemID)
            {
                pos = iter.Value.objItem.tmCache.position;
            }
            else
            {
                continue;
            }

            if (GetPosRoomIndex(pos) != roomIndex)
            {
                continue;
            }

            m_listItemBox.Add(iter.Value);
        }
    }

    protected override void OnIdleEnter()
    {
        base.OnIdleEnter();
        
        //リスポン直後はちょっと待つ
        if (-1 != respawnRoomIndex)
        {
            m_fWaitTime = Random.Range(1f, 3f);
        }
    }

    /// <summary>
    /// After any wait it fills m_listIdleType and picks one entry under a fresh seed. While
    /// respawning: Random 3 and ItemRespawn 1 of 4. Otherwise: Random 3, ItemRespawn 1 and Room 2
    /// of 6.
    /// </summary>
    protected override void OnIdleUpdate()
    {
        base.OnIdleUpdate();

        if (0f < m_fWaitTime)
        {
            m_fWaitTime -= GDateTime.deltaTime;
            return;
        }

        Vector3 pos = Vector3.zero;

        m_listIdleType.Clear();

        //リスポン中は、リスポンポイント周辺を動き回る
        if (-1 != respawnRoomIndex)
        {
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.ItemRespawn);
        }
        else
        {
            //周回中の場合は、
            //どこかの周辺にいろ
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.Random);
            m_listIdleType.Add(E_IDLE_TYPE.ItemRespawn);
            m_listIdleType.Add(E_IDLE_TYPE.Room);
            m_listIdleType.Add(E_IDLE_TYPE.Room);
        }

        Random.InitState(randomSeed);
        int randomIndex = Random.Range(0, m_listIdleType.Count);

        switch (m_listIdleType[randomIndex])
        {
            case E_IDLE_TYPE.Random:
                {
                    pos = _GetRandomPos(objSrc.tmCache.position, 1f, 5f);
                }
                break;

            case E_IDLE_TYPE.ItemRespawn:
                {
                    //アイテムBOXを探す
                    Random.InitState(randomSeed);
                    // Picks one of the current room's respawn item points and scatters the goal up
                    // to 2 units around it.
                    int index = Random.Range(0, mapBlackout.respawnItemBox.index[m_nRoomIndex].tmPos.Length);
                    pos = mapBlackout.respawnItemBox.index[m_nRoomIndex].tmPos[index].position;
                    pos = _GetRandomPos(pos, 0f, 2f);
                }
                break;

            case E_IDLE_TYPE.Room:
                {
                    List<int> roomIndex = _SearchNearRoom();
                    // With no open neighbour, pos stays at zero and SetDestination is given that.
                    if (0 < roomIndex.Count)
                    {
                        Quaternion tmpRot = Quaternion.identity;
                        Random.InitState(randomSeed);
                        int i = Random.Range(0, m_listOpenRoom.Count);
                        mapBlackout.GetRoomRandomPos(m_listOpenRoom[i], out pos, out tmpRot);

                        pos = _GetRandomPos(pos, 0f, 2f);
                    }
                }
                break;
        }

        if (SetDestination(pos))
        {
            state = E_STATE.Moving;
        }
    }

    /// <summary>
    /// While respawning outside the respawn room, it heads for a random point in that room and
    /// locks. Otherwise, standing in the notice room sends the bot to a random open neighbour, and
    /// with none it stays. Every state takes the same switch branch.
    /// </summary>
    void _UpdateStateRoom()
    {
        if (-1 != respawnRoomIndex)
        {
            if (respawnRoomIndex != m_nRoomIndex)
            {
                Vector3 destPos = Vector3.zero;
                Quaternion destRot = Quaternion.identity;
                mapBlackout.GetRoomRandomPos(respawnRoomIndex, out destPos, out destRot);
                if (SetDestination(destPos))
                {
                    m_IsLock = true;
                    state = E_STATE.Moving;
                }
            }
            return;
        }
		
        switch(state)
        {
		case E_STATE.Moving:
		case E_STATE.Idle:
		default:
			{
				if (-1 != respawnRoomIndex)
				{
					return;
				}

				if (mapBlackout.noticeRoomIndex == m_nRoomIndex)
				{
					List<int> roomIndex = _SearchNearRoom();
					if (0 < roomIndex.Count)
					{
						Random.InitState(randomSeed);
						int index = Random.Range(0, m_listOpenRoom.Count);

						Vector3 destPos = Vector3.zero;
						Quaternion destRot = Quaternion.identity;
						mapBlackout.GetRoomRandomPos(m_listOpenRoom[index], out destPos, out destRot);
						if (SetDestination(destPos))
						{
                            m_IsLock = true;
                            state = E_STATE.Moving;
                        }
					}
				}
			}
			break;
		}
    }
}
