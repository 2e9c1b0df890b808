/*
 * Keeps the local player's friend, block, sent-request and received-request lists, a per-uid
 * profile cache and a team roster. Update polls the friend list at the interval in
 * updateFriendListTime, and the reply rebuilds the lists through AddList. AddList makes sure each
 * uid has a cache entry. For any profile with no nickname yet, it asks the server and holds the
 * uid in the wait list, so FindData returns null until the answer arrives. GetTeamList always puts
 * the local uid first, and Destroy clears everything and stops polling.
 */
using System.Collections.Generic;
using UnityEngine;

// 친구 목록, 친구 정보, 팀 구성
public class SAFriendManager : GSingletonMono<SAFriendManager>
{
	/// <summary>
	/// Cached profile of one user. AddData fills its fields piecemeal, so a fresh entry has an
	/// empty nickname and zero exp until a reply arrives.
	/// </summary>
	public class S_Data
	{
		public string uid;
		public string nickName;
		public int exp;
		public int winPoint;
		public string date;

		public int level
		{
			// Derived from exp through the level table on each read, so it follows any later exp
			// update.
			get { return GSingleton<SACSVManager>.Inst.userLevel.GetLevel(exp); }
		}
	}

	private Dictionary<string, S_Data> m_hashData = new Dictionary<string, S_Data>();
	/// <summary>
	/// Maps a Facebook ID to a uid; it is written and read only through AddFaceBookList and
	/// FindFaceBookList.
	/// </summary>
	private Dictionary<string, string> m_hashFaceBook = new Dictionary<string, string>();
	private List<string> m_listTeam = new List<string>();
	private List<string> m_listWait = new List<string>();		// 정보를 서버에 물어 기다리는 사용자
	private float m_fUpdateFriendTime;

	public List<string> listFriend = new List<string>();
	public List<string> listRequest = new List<string>();
	public List<string> listResponse = new List<string>();
	public List<string> listBlock = new List<string>();

	public string teamOwnerID { get; set; }
	public int deleteCount { get; set; }
	public float updateFriendListTime { get; set; }
	public float updateResponseListTime { get; set; }

	public int teamCount
	{
		get { return GetTeamList().Count; }
	}

	void Update()
	{
		// Polling is off while the interval is zero or less, before login and while disconnected.
		// The elapsed time is kept, not reset, during these pauses.
		if (0f >= updateFriendListTime || string.IsNullOrEmpty(SAWeb.UID) || SAWeb.DISCONNECT)
		{
			return;
		}

		// 주기적으로 친구 목록 갱신
		m_fUpdateFriendTime += Time.unscaledDeltaTime;
		// Unscaled time keeps the interval independent of Time.timeScale; with an interval of 30,
		// a request goes out every 30 seconds of real time.
		if (m_fUpdateFriendTime >= updateFriendListTime)
		{
			m_fUpdateFriendTime = 0f;
			SAWeb.Request<NetBase.FriendList.Req>(OnWebResponseFriendListCB, new NetBase.FriendList.Req());
		}
	}

	private void OnWebResponseFriendListCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		NetBase.FriendList.Ack ack = null;
		if (SAWeb.E_RESPONSE.Success != SAWeb.Response<NetBase.FriendList.Ack>(req, resp, ref ack) || null == ack)
		{
			return;
		}

		// Friend and block lists are replaced wholesale, and any uid in them with no known
		// nickname triggers a profile request inside AddList.
		_SetList(listFriend, ack.Friends);
		_SetList(listBlock, ack.BlockList);
		listResponse.Clear();
		if (null != ack.AckList)
		{
			for (int i = 0; i < ack.AckList.Count; ++i)
			{
				AddList(listResponse, ack.AckList[i].Uid);
				// Request entries carry nickname and time, and exp -1 leaves any stored exp
				// untouched.
				AddData(ack.AckList[i].Uid, ack.AckList[i].Nick, -1, 0, ack.AckList[i].Tm);
			}
		}
		listRequest.Clear();
		if (null != ack.ReqList)
		{
			for (int i = 0; i < ack.ReqList.Count; ++i)
			{
				AddList(listRequest, ack.ReqList[i].Uid);
				AddData(ack.ReqList[i].Uid, ack.ReqList[i].Nick, -1, 0, ack.ReqList[i].Tm);
			}
		}
	}

	/// <summary>
	/// Clears list and refills it from src, dropping empty and duplicate uids; a null src leaves
	/// the list empty.
	/// </summary>
	private void _SetList(List<string> list, List<string> src)
	{
		list.Clear();
		if (null != src)
		{
			for (int i = 0; i < src.Count; ++i)
			{
				AddList(list, src[i]);
			}
		}
	}

	// 새로 받는 목록을 위해 비운다
	public void LoadNewly()
	{
		listFriend.Clear();
		listRequest.Clear();
		listResponse.Clear();
		listBlock.Clear();
	}

	/// <summary>
	/// Resets to the initial state. With updateFriendListTime at zero, Update stops polling until
	/// the interval is set again.
	/// </summary>
	public void Destroy()
	{
		LoadNewly();
		m_hashData.Clear();
		m_hashFaceBook.Clear();
		m_listWait.Clear();
		DestroyTeam();
		deleteCount = 0;
		updateFriendListTime = 0f;
		updateResponseListTime = 0f;
		m_fUpdateFriendTime = 0f;
	}

	//--------------------------------------------------------------------------------------------
	// 정보

	// exp 가 0 보다 작으면 기존 값을 유지한다
	public S_Data AddData(string uid, string nickName, int exp, int winPoint, string date)
	{
		// An empty uid yields null. Otherwise an entry is created on first sight, and each field
		// is overwritten only when supplied: non-empty strings, numbers of zero or more. AddList
		// passes nulls and -1 to create an entry without changing one.
		if (string.IsNullOrEmpty(uid))
		{
			return null;
		}

		S_Data data = null;
		if (false == m_hashData.TryGetValue(uid, out data))
		{
			data = new S_Data();
			data.uid = uid;
			data.nickName = string.Empty;
			m_hashData.Add(uid, data);
		}
		if (false == string.IsNullOrEmpty(nickName))
		{
			data.nickName = nickName;
		}
		if (0 <= exp)
		{
			data.exp = exp;
		}
		if (0 <= winPoint)
		{
			data.winPoint = winPoint;
		}
		if (false == string.IsNullOrEmpty(date))
		{
			data.date = date;
		}
		return data;
	}

	// 자신의 정보는 SAUserManager 에서 (랭킹의 내 줄), 서버에 물은 정보는 올 때까지 null
	public S_Data FindData(string uid)
	{
		// The local user's entry is refreshed from SAUserManager on every call, so it never waits
		// on the server.
		if (false == string.IsNullOrEmpty(uid) && uid == SAWeb.UID)
		{
			SAUserManager user = GSingletonMono<SAUserManager>.Inst;
			return AddData(uid, user.nickName, user.exp, user.winPoint, null);
		}
		S_Data data = null;
		// A uid still in the wait list returns null even though a placeholder entry exists.
		if (false == string.IsNullOrEmpty(uid) && false == m_listWait.Contains(uid))
		{
			m_hashData.TryGetValue(uid, out data);
		}
		return data;
	}

	public S_Data FindDataNickName(string nickName)
	{
		// Linear scan returning the first match in dictionary order; placeholders carry an empty
		// nickname.
		foreach (S_Data data in m_hashData.Values)
		{
			if (data.nickName == nickName)
			{
				return data;
			}
		}
		return null;
	}

	public void AddFaceBookList(string faceBookID, string uid)
	{
		// Overwrites any earlier uid stored for the same ID.
		m_hashFaceBook[faceBookID] = uid;
	}

	public string FindFaceBookList(string faceBookID)
	{
		string uid = null;
		if (false == string.IsNullOrEmpty(faceBookID))
		{
			m_hashFaceBook.TryGetValue(faceBookID, out uid);
		}
		return uid;
	}

	//--------------------------------------------------------------------------------------------
	// 목록

	public bool AddList(List<string> list, string uid)
	{
		// Returns false for an empty or already listed uid, so each list holds unique uids.
		if (string.IsNullOrEmpty(uid) || list.Contains(uid))
		{
			return false;
		}
		list.Add(uid);
		// 정보를 아직 받지 못한 사용자는 서버에 묻는다
		if (string.IsNullOrEmpty(AddData(uid, null, -1, -1, null).nickName) && false == m_listWait.Contains(uid))
		{
			// A uid is requested only once while pending; the wait list stops repeat requests when
			// the same uid shows up in other lists.
			m_listWait.Add(uid);
			SAWeb.Request<NetBase.UserSearchByUid.Req>(OnWebResponseUserSearchByUidCB, new NetBase.UserSearchByUid.Req(uid));
		}
		return true;
	}

	private void OnWebResponseUserSearchByUidCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
	{
		NetBase.UserSearchByUid.Ack ack = null;
		if (SAWeb.E_RESPONSE.Success != SAWeb.Response<NetBase.UserSearchByUid.Ack>(req, resp, ref ack) || null == ack)
		{
			return;
		}
		AddData(ack.Summary.Uid, ack.Summary.Nick, ack.Summary.Exp, ack.Summary.WP, null);
		// Removing the uid from the wait list is what lets FindData return this profile.
		m_listWait.Remove(ack.Summary.Uid);
	}

	public bool RemoveList(List<string> list, string uid)
	{
		// Only the given list changes; the cached profile stays.
		return list.Remove(uid);
	}

	public bool ContainsList(List<string> list, string uid)
	{
		return list.Contains(uid);
	}

	//--------------------------------------------------------------------------------------------
	// 팀 (자신이 항상 첫번째)

	public List<string> GetTeamList()
	{
		// Builds a new list on each call: the local uid first, then roster members other than it,
		// so the count is at least one.
		List<string> list = new List<string>();
		list.Add(SAWeb.UID);
		for (int i = 0; i < m_listTeam.Count; ++i)
		{
			if (m_listTeam[i] != SAWeb.UID)
			{
				list.Add(m_listTeam[i]);
			}
		}
		return list;
	}

	public bool IsTeam(string uid)
	{
		// The local user counts as a member even with an empty roster.
		return uid == SAWeb.UID || m_listTeam.Contains(uid);
	}

	public void AddTeam(string uid)
	{
		if (false == string.IsNullOrEmpty(uid) && false == m_listTeam.Contains(uid))
		{
			m_listTeam.Add(uid);
		}
	}

	public void RemoveTeam(string uid)
	{
		m_listTeam.Remove(uid);
	}

	public void DestroyTeam()
	{
		m_listTeam.Clear();
		// teamOwnerID is reset to an empty string, not null.
		teamOwnerID = string.Empty;
	}
}
