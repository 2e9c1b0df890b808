/*
 * Assigns each room player a spawn slot by grouping user IDs by team and sorting them, then turns
 * a player's slot into a spawn transform. Init reads the room player list and puts every user ID
 * into the red, blue or none list. On Blackout maps every user ID goes to the none list. Init then
 * sorts each list and records player ID to user ID. GetPos finds a player's position in the sorted
 * team list and asks the map for an initial position. Players not recorded by Init get a respawn
 * position from the map instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class SAPlayRespawnPos
{
    /// <summary>
    /// Per-team user ID lists; once sorted, a player's slot depends only on the set of user IDs,
    /// not on the room list order.
    /// </summary>
    class S_PlayerList
    {
        public List<string> listRed = new List<string>();
        public List<string> listBlue = new List<string>();
        public List<string> listNone = new List<string>();
    }
    private S_PlayerList m_stPlayerList = new S_PlayerList();
    /// <summary>
    /// Filled by Init. GetPos uses membership here to choose between a sorted slot and a plain
    /// respawn position.
    /// </summary>
    private Dictionary<int, string> m_hashPlayerUserID = new Dictionary<int, string>();

    public SAPlayRespawnPos() { }

    public void Init()
    {
        // Clears earlier results first, so calling Init again does not add user IDs twice.
        Destroy();

        for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; i++)
        {
            PunTeams.Team team = GSingletonMono<SAPlayManager>.Inst.GetTeam(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);
            SACSVMap.S_Data csvData = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // GetPos applies the same Blackout override, so it searches the same list Init filled.
            if (csvData.type.value == SACSVMap.E_TYPE.Blackout) { team = PunTeams.Team.none; }

            string userid = GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].UserId;
            List<string> playerList = _GetListData(team);
            playerList.Add(userid);
            m_hashPlayerUserID[GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID] = userid;
        }

        // 배치 정렬 하기
        m_stPlayerList.listNone.Sort();
        m_stPlayerList.listRed.Sort();
        m_stPlayerList.listBlue.Sort();
    }

    /// <summary>
    /// Returns null for any team other than none, red or blue.
    /// </summary>
    private List<string> _GetListData(PunTeams.Team team)
    {
        switch (team)
        {
            case PunTeams.Team.none: return m_stPlayerList.listNone;
            case PunTeams.Team.red: return m_stPlayerList.listRed;
            case PunTeams.Team.blue: return m_stPlayerList.listBlue;
        }
        return null;
    }

    /// <summary>
    /// Empties all three lists and the ID map; Init calls this before rebuilding.
    /// </summary>
    public void Destroy()
    {
        m_stPlayerList.listRed.Clear();
        m_stPlayerList.listBlue.Clear();
        m_stPlayerList.listNone.Clear();
        m_hashPlayerUserID.Clear();
    }

    // index is remote.ID
    public void GetPos(int index, out Vector3 pos, out Quaternion rot)
    {
        PunTeams.Team team = GSingletonMono<SAPlayManager>.Inst.GetTeam(index);
        string userid = string.Empty;
        SACSVMap.S_Data csvData = GSingletonMono<SAPlayManager>.Inst.csvMap;
        if (csvData.type.value == SACSVMap.E_TYPE.Blackout) { team = PunTeams.Team.none; }

        // Only players recorded by Init get a slot-based initial position.
        if (m_hashPlayerUserID.TryGetValue(index, out userid))
        {
            List<string> playerList = _GetListData(team);
            int count = 0;
            // Linear search for the slot. For sorted red ["a","c","d"] and user "c", count becomes
            // 1. If the user is not found, count stays 0.
            for (int i = 0, max = playerList.Count; i < max; i++)
            {
                if (playerList[i].Equals(userid)) { count = i; break; }
            }
            // With roomJoinBeginTime 1000 and slot 1, the map receives 1001.
            int startTime = GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + count;

            Transform tm = GSingletonMono<SAPlayManager>.Inst.map.GetInitPlayerPos(team, count, startTime);
            if (null != tm)
            {
                pos = tm.position; rot = tm.rotation;
            }
            else
            {
                // The map returned no transform, so the origin with no rotation is used.
                pos = Vector3.zero;
                rot = Quaternion.identity;
            }
        }
        else
        {
            // For unrecorded players, the offset added to roomJoinBeginTime is the player ID
            // itself, not a slot.
            GSingletonMono<SAPlayManager>.Inst.map.GetPlayerRespawnPos(team, out pos, out rot, GSingletonMono<SAPlayManager>.Inst.roomJoinBeginTime + index);
        }
    }
}
