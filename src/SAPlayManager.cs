/*
 * Runs one match on the client. It loads the map prefab, keeps player objects keyed by index, and
 * assigns teams. It also tallies scores and per-player counters, ranks survival deaths, applies
 * item pickups, finds skill targets and moves objects around summons. Team lists arrive through
 * OnRaiseEventCB. LoadMap should run before Init, which adds computer players, registers
 * GetRoomData and SetRoomData as the room-data RPC callbacks, and sets up the camera and minimap.
 * Update then polls each frame for respawn, game over and the result popup. Destroy tears
 * everything down and clears the shared state. Random picks are seeded from room timestamps and
 * indexes, so clients passing the same values get the same result.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

// 인게임 진행 관리 (맵, 플레이어, 팀, 점수, 시간)
public class SAPlayManager : GSingletonMono<SAPlayManager>
{
	public enum E_RESULT
	{
		Win,
		Lose,
		Draw,
	}

	public const float PLAYER_RESPAWN_TIME = 5f;
	/// <summary>
	/// Base index for computer players. Each one gets 1000 plus its position in the blue list
	/// followed by the red list. With three blue users, the first red user becomes 1003.
	/// </summary>
	public const int COMPUTER_PLAYER_INDEX = 1000;

	/// <summary>
	/// Player objects and the map prefab instance are taken from this pool under tmCache. Destroy
	/// returns the players to it.
	/// </summary>
	private GObjectPool m_pool = new GObjectPool();
	private Transform m_tmCache;
	private GameObject m_goMap;

	/// <summary>
	/// Keyed by the ownerID given to AddObjectPlayer. Lookups go through FindObjectPlayer, which
	/// treats a null value as missing.
	/// </summary>
	private Dictionary<int, SAObjectPlayer> m_hashPlayer = new Dictionary<int, SAObjectPlayer>();
	/// <summary>
	/// Player index to team. UpdateTeamIndex rebuilds it from scratch, and _AddComputerPlayer adds
	/// entries for computer indexes.
	/// </summary>
	private Dictionary<int, PunTeams.Team> m_hashTeam = new Dictionary<int, PunTeams.Team>();
	/// <summary>
	/// Score per team, keyed by the team cast to int. A missing key reads as 0 through GetScore.
	/// </summary>
	private Dictionary<int, int> m_hashScore = new Dictionary<int, int>();
	/// <summary>
	/// User IDs the server put on each team. teamCount is the sum of both lists. Unlisted room
	/// players are balanced into teams by UpdateTeamIndex.
	/// </summary>
	private List<string> m_listBlueTeam = new List<string>();
	private List<string> m_listRedTeam = new List<string>();
	private SAPlayRespawnPos m_respawnPos = new SAPlayRespawnPos();
	private GList<SAObject> m_listSearch = new GList<SAObject>();
	/// <summary>
	/// Reused by every Search call. _CollectObject clears and refills it, so its contents are only
	/// meaningful during one search.
	/// </summary>
	private List<SAObject> m_listCandidate = new List<SAObject>();
	/// <summary>
	/// Makes the result popup open at most once per match. Init and Destroy reset it.
	/// </summary>
	private bool m_IsShowResult;

	/// <summary>
	/// Per-player counters keyed by player index, changed through UpdateCountInfo. They are sent to
	/// late joiners as they are and replaced wholesale by SetRoomData.
	/// </summary>
	public Dictionary<int, int> hashKillCount = new Dictionary<int, int>();
	public Dictionary<int, int> hashDeathCount = new Dictionary<int, int>();
	public Dictionary<int, int> hashLikeInputCount = new Dictionary<int, int>();
	/// <summary>
	/// Survival death records. After each insert, _UpdateDeathRank keeps them sorted from latest
	/// death to earliest.
	/// </summary>
	public List<SAData.S_DeathTime> listDeathTime = new List<SAData.S_DeathTime>();

	/// <summary>
	/// Sub-managers whose data is included in the late-join room snapshot and released in Destroy.
	/// </summary>
	public SALikeManager like = new SALikeManager();
	public SAMonsterManager monster = new SAMonsterManager();
	public SASummonManager summon = new SASummonManager();
	public SAWeaponItemManager weaponItem = new SAWeaponItemManager();

	public GObjectPool pool { get { return m_pool; } }
	public SAMap map { get; private set; }
	public SACSVMap.S_Data csvMap { get; set; }
	public SAObjectPlayer myPlayer { get; private set; }
	public SAObjectPlayer objPlayerTarget { get; set; }
	public Dictionary<int, SAObjectPlayer> hashPlayer { get { return m_hashPlayer; } }

	public int roomJoinBeginTime { get; set; }
	public int matchSettingEnterTime { get; set; }
	public bool matchingComlete { get; set; }
	public bool gameOver { get; set; }
	/// <summary>
	/// Highest number of players seen in m_hashPlayer. Blackout game over and death ranks both
	/// depend on it.
	/// </summary>
	public int playerJoinCount { get; private set; }
	public int deathTimeCount { get { return listDeathTime.Count; } }
	public float playerRespawnTime { get { return PLAYER_RESPAWN_TIME; } }

	public Transform tmCache
	{
		get
		{
			// Caches the transform on first access. Awake also sets it directly.
			if (null == m_tmCache)
			{
				m_tmCache = transform;
			}
			return m_tmCache;
		}
	}

	// 서버 팀 정보의 인원
	public int teamCount
	{
		get { return m_listBlueTeam.Count + m_listRedTeam.Count; }
	}

	public SACameraShake cameraShake
	{
		get { return null != SACamera.Inst ? SACamera.Inst.cameraShake : null; }
	}

	public float grayscaleTarget
	{
		get { return null != SACamera.Inst ? SACamera.Inst.grayscaleTarget : 0f; }
		set
		{
			if (null != SACamera.Inst)
			{
				SACamera.Inst.grayscaleTarget = value;
			}
		}
	}

	// 방 시작부터 흐른 시간(초)
	public float progressTime
	{
		get
		{
			// A room timestamp of 0 means the room start time is not known yet, so the elapsed
			// time reads as 0.
			int roomUpdateTimestamp = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp;
			if (0 == roomUpdateTimestamp)
			{
				return 0f;
			}
			// Timestamps are in milliseconds. For example, 125000 minus 120000 gives 5 seconds.
			// Max keeps a clock that is still behind from going negative.
			return Mathf.Max(0f, (GSingletonPun<GPhotonManager>.Inst.timeStamp - roomUpdateTimestamp) / 1000f);
		}
	}

	// 경기 남은 시간(초), 시작 대기 시간은 포함하지 않는다
	public float leftTime
	{
		get
		{
			// Time spent inside the start delay does not count. With a 3 second delay, a 180
			// second limit and 10 seconds elapsed, play time is 7 and 173 remains. During the
			// delay, the full limit is reported.
			float fPlayTime = Mathf.Max(0f, progressTime - csvMap.startDelay.value);
			return Mathf.Max(0f, csvMap.limitTime.value - fPlayTime);
		}
	}

	public override void Awake()
	{
		base.Awake();
		m_tmCache = transform;
		GSingletonPun<GPhotonManager>.Inst.callbackRaiseEvent += OnRaiseEventCB;
	}

	void Update()
	{
		// Nothing is checked until the map, the local player and the room start time all exist.
		if (null == map || null == myPlayer || 0 == GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp)
		{
			return;
		}

		// 리스폰 대기
		if (0 >= myPlayer.hp && 0 != myPlayer.respawnTimestamp && false == gameOver)
		{
			SAUIPlayRespawn uiRespawn = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayRespawn>();
			if (false == uiRespawn.isShow)
			{
				uiRespawn.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			}
		}

		// gameOver is latched. Once set, it stays true until Init or Destroy clears it, and
		// UpdateScore stops counting.
		if (false == gameOver && _IsGameOver())
		{
			gameOver = true;
		}

		// 결과 (서바이벌은 죽으면 바로 결과)
		if (false == m_IsShowResult && (gameOver || (SACSVMap.E_TYPE.Blackout == csvMap.type.value && 0 >= myPlayer.hp && null != FindDeathTimestamp(myPlayer.index))))
		{
			m_IsShowResult = true;
			GSingletonMono<GUIManager>.Inst.Get<SAUIPlayResult>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
		}
	}

	/// <summary>
	/// Decides whether the match is over. In Blackout the result comes only from deaths, and the
	/// time limit is never checked. In the other map types, a team reaching the target score ends
	/// the match, and a target of 0 turns that check off. Otherwise a positive time limit ends the
	/// match when leftTime reaches 0.
	/// </summary>
	private bool _IsGameOver()
	{
		switch (csvMap.type.value)
		{
			case SACSVMap.E_TYPE.Blackout:
				// With several joined players, the match ends when at most one remains alive. For
				// example, with 4 joined and 3 dead, 4 minus 3 leaves 1.
				if (1 < playerJoinCount && 1 >= playerJoinCount - deathTimeCount)
				{
					return true;
				}
				// With one player or none, such as a solo run, the first death ends the match.
				if (1 >= playerJoinCount && 0 < deathTimeCount)
				{
					return true;
				}
				return false;
			default:
				if (0 < csvMap.target.value && (csvMap.target.value <= GetScore(PunTeams.Team.red) || csvMap.target.value <= GetScore(PunTeams.Team.blue)))
				{
					return true;
				}
				break;
		}
		return 0f < csvMap.limitTime.value && 0f >= leftTime;
	}

	//--------------------------------------------------------------------------------------------
	// 방, 맵

	public void LoadMap()
	{
		// Releases any earlier map first. The prefab comes from csvMap, so csvMap must be set. The
		// respawn order is seeded with roomJoinBeginTime, which OnRaiseEventCB takes from event 1.
		_ReleaseMap();
		if (null != (m_goMap = pool.Add(csvMap.prefab.value, true, tmCache)))
		{
			map = m_goMap.GetComponent<SAMap>();
			if (null != map)
			{
				// The SAMap component stays disabled after loading.
				map.enabled = false;
				map.MakePlayerRespawnShuffle(roomJoinBeginTime);
			}
		}
	}

	/// <summary>
	/// Calls SAMap.Destroy before destroying the map GameObject itself with Unity's Destroy.
	/// </summary>
	private void _ReleaseMap()
	{
		if (null != map)
		{
			map.Destroy();
			map = null;
		}
		if (null != m_goMap)
		{
			Destroy(m_goMap);
			m_goMap = null;
		}
	}

	// 인게임 씬 시작
	public void Init()
	{
		gameOver = false;
		m_IsShowResult = false;
		// Blue goes first. Computer indexes come from the combined blue-then-red list, so red
		// indexes come after all blue positions.
		_AddComputerPlayer(m_listBlueTeam, PunTeams.Team.blue);
		_AddComputerPlayer(m_listRedTeam, PunTeams.Team.red);
		// Max keeps the count from falling if the dictionary ever holds fewer players than before.
		playerJoinCount = Mathf.Max(playerJoinCount, m_hashPlayer.Count);

		// Lets the room-data RPC ask this manager for a snapshot (GetRoomData) and apply a
		// received one (SetRoomData). Destroy clears both.
		GPhotonManager.callbackRPCRoomDataReq = GetRoomData;
		GPhotonManager.callbackRPCRoomData = SetRoomData;

		SACamera camera = SACamera.Create(null);
		if (null != myPlayer)
		{
			objPlayerTarget = myPlayer;
			camera.target = myPlayer.tmCache;
			camera.SetPosition();
		}

		if (null != map)
		{
			map.Init();
		}

		// No minimap in Blackout. Otherwise, players already in the room are added first, and then
		// later connects are routed to the minimap.
		if (SACSVMap.E_TYPE.Blackout != csvMap.type.value)
		{
			SAUIPlayMinimap uiMinimap = GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimap>();
			uiMinimap.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
			PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
			for (int i = 0; i < players.Length; ++i)
			{
				uiMinimap.OnPlayerConnect(true, players[i]);
			}
			GSingletonPun<GPhotonManager>.Inst.callbackPlayerConnect = uiMinimap.OnPlayerConnect;
		}
	}

	/// <summary>
	/// Tears the match down. Each player's sync object is detached before the player is destroyed
	/// and returned to the pool, so it no longer points at that player. The sub-managers, map,
	/// scores, counters and room timing are then cleared, the callbacks set in Init are removed,
	/// and the camera object is destroyed.
	/// </summary>
	public void Destroy()
	{
		foreach (KeyValuePair<int, SAObjectPlayer> pair in m_hashPlayer)
		{
			if (null == pair.Value)
			{
				continue;
			}
			if (null != pair.Value.objSync)
			{
				pair.Value.objSync.objSrc = null;
			}
			pair.Value.Destroy();
			pool.Remove(pair.Value.gameObject, tmCache);
		}
		m_hashPlayer.Clear();

		like.Destroy();
		monster.Destroy();
		summon.Destroy();
		weaponItem.Destroy();
		_ReleaseMap();
		m_respawnPos.Destroy();

		myPlayer = null;
		objPlayerTarget = null;
		gameOver = false;
		m_IsShowResult = false;
		playerJoinCount = 0;
		m_hashScore.Clear();
		hashKillCount.Clear();
		hashDeathCount.Clear();
		hashLikeInputCount.Clear();
		listDeathTime.Clear();
		ResetRoomTime();

		GPhotonManager.callbackRPCRoomDataReq = null;
		GPhotonManager.callbackRPCRoomData = null;
		GSingletonPun<GPhotonManager>.Inst.callbackPlayerConnect = null;

		if (null != SACamera.Inst)
		{
			Destroy(SACamera.Inst.gameObject);
		}
	}

	public void LeaveRoom()
	{
		// When the Photon manager's LeaveRoom returns false, its leave callback is invoked here
		// directly, so the leave handling still runs.
		if (false == GSingletonPun<GPhotonManager>.Inst.LeaveRoom() && null != GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom)
		{
			GSingletonPun<GPhotonManager>.Inst.callbackLeaveRoom();
		}
	}

	/// <summary>
	/// Clears the room timing, the matching flag and all server team info, including the team map.
	/// </summary>
	public void ResetRoomTime()
	{
		roomJoinBeginTime = 0;
		matchSettingEnterTime = 0;
		matchingComlete = false;
		m_listBlueTeam.Clear();
		m_listRedTeam.Clear();
		m_hashTeam.Clear();
	}

	// 1: 방 입장 시간, 2: 설정 입장 시간, 3: 팀 정보
	private void OnRaiseEventCB(byte eventCode, object content, int senderID)
	{
		string data = null == content ? string.Empty : content.ToString();
		switch (eventCode)
		{
			case 1:
				if (0 == roomJoinBeginTime)
				{
					roomJoinBeginTime = GValueParse.IntParse(data);
				}
				break;
			case 2:
				if (0 == matchSettingEnterTime)
				{
					matchSettingEnterTime = GValueParse.IntParse(data);
				}
				break;
			case Photon.Common.E_EVENTID.ETYPE_RECV_PARTY_INFO:
				if (false == string.IsNullOrEmpty(data))
				{
					WS.TeamNotify.Ack ack = JsonConvert.DeserializeObject<WS.TeamNotify.Ack>(data);
					if (null != ack)
					{
						SetTeamIndex(ack.BlueTeam, ack.RedTeam);
					}
				}
				break;
		}
	}

	//--------------------------------------------------------------------------------------------
	// 팀

	public void SetTeamIndex(string[] blueTeam, string[] redTeam)
	{
		m_listBlueTeam.Clear();
		m_listRedTeam.Clear();
		if (null != blueTeam)
		{
			m_listBlueTeam.AddRange(blueTeam);
		}
		if (null != redTeam)
		{
			m_listRedTeam.AddRange(redTeam);
		}
		matchingComlete = true;
		UpdateTeamIndex();
	}

	// 방 인원으로 팀을 정한다. 서버 팀 정보가 없는 사용자는 적은 팀으로 (ID 순)
	public void UpdateTeamIndex()
	{
		m_hashTeam.Clear();
		PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		List<PhotonPlayer> listOther = new List<PhotonPlayer>();
		int nBlue = 0;
		int nRed = 0;
		for (int i = 0; i < players.Length; ++i)
		{
			string userID = players[i].UserId;
			if (false == string.IsNullOrEmpty(userID) && m_listBlueTeam.Contains(userID))
			{
				m_hashTeam[players[i].ID] = PunTeams.Team.blue;
				++nBlue;
			}
			else if (false == string.IsNullOrEmpty(userID) && m_listRedTeam.Contains(userID))
			{
				m_hashTeam[players[i].ID] = PunTeams.Team.red;
				++nRed;
			}
			else
			{
				listOther.Add(players[i]);
			}
		}

		listOther.Sort((a, b) => a.ID.CompareTo(b.ID));
		for (int i = 0; i < listOther.Count; ++i)
		{
			if (nBlue <= nRed)
			{
				m_hashTeam[listOther[i].ID] = PunTeams.Team.blue;
				++nBlue;
			}
			else
			{
				m_hashTeam[listOther[i].ID] = PunTeams.Team.red;
				++nRed;
			}
		}
	}

	public PunTeams.Team GetTeam(int index)
	{
		// Outside team mode, every player reports no team.
		if (SACSVMap.E_MODE.Team != csvMap.mode.value)
		{
			return PunTeams.Team.none;
		}

		PunTeams.Team team;
		// On a miss, the team map is rebuilt once. If the index is still missing, for example a
		// computer player after the rebuild, the team stored on the player object is used instead.
		if (false == m_hashTeam.TryGetValue(index, out team))
		{
			UpdateTeamIndex();
			if (false == m_hashTeam.TryGetValue(index, out team))
			{
				SAObjectPlayer objPlayer = FindObjectPlayer(index);
				return null != objPlayer ? objPlayer.team : PunTeams.Team.none;
			}
		}
		return team;
	}

	/// <summary>
	/// Indexes of players whose stored team matches, sorted in ascending order.
	/// </summary>
	public List<int> GetTeamList(PunTeams.Team team)
	{
		List<int> list = new List<int>();
		foreach (KeyValuePair<int, SAObjectPlayer> pair in m_hashPlayer)
		{
			if (null != pair.Value && team == pair.Value.team)
			{
				list.Add(pair.Key);
			}
		}
		list.Sort();
		return list;
	}

	/// <summary>
	/// Prefers the local player object's index, then the local Photon user ID, and finally 0.
	/// </summary>
	private static int _GetMyIndex()
	{
		if (null != Inst.myPlayer)
		{
			return Inst.myPlayer.index;
		}
		PhotonPlayer player = GSingletonPun<GPhotonManager>.Inst.localUser;
		return null != player ? player.ID : 0;
	}

	public static bool IsSameTeam(int index)
	{
		return IsSameTeam(_GetMyIndex(), index);
	}

	/// <summary>
	/// The same index always counts as the same team. A player with no team never matches anyone
	/// else, so outside team mode only self is a teammate.
	/// </summary>
	public static bool IsSameTeam(int index, int index2)
	{
		if (index == index2)
		{
			return true;
		}
		PunTeams.Team team = Inst.GetTeam(index);
		return PunTeams.Team.none != team && team == Inst.GetTeam(index2);
	}

	public static bool IsSameTeam(PunTeams.Team team)
	{
		// Uses the team stored on the local player object when there is one. Otherwise it looks up
		// the team by the local index.
		PunTeams.Team myTeam = null != Inst.myPlayer ? Inst.myPlayer.team : Inst.GetTeam(_GetMyIndex());
		return PunTeams.Team.none != team && team == myTeam;
	}

	//--------------------------------------------------------------------------------------------
	// 플레이어

	public SAObjectPlayer AddObjectPlayer(int ownerID, int charID, int charLevel, int weaponID, int weaponLevel, int costumeID, int costumeLevel, SAObjectSync objSync)
	{
		SAObjectPlayer objPlayer = FindObjectPlayer(ownerID);
		if (null != objPlayer)
		{
			// 재접속 : 동기화 객체만 다시 연결
			if (null != objSync && objPlayer.objSync != objSync)
			{
				objPlayer.objSync = objSync;
				objSync.objSrc = objPlayer;
				objSync.position = objPlayer.tmCache.position;
				objSync.rotation = objPlayer.tmCache.rotation;
				objSync.tmTarget = objPlayer.tmCache;
			}
			return objPlayer;
		}

		SACSVCostume.S_Data csvCostume = GSingleton<SACSVManager>.Inst.costume.GetData(costumeID);
		string strPrefab = 0 != csvCostume.id.value ? csvCostume.prefab.value : GSingleton<SACSVManager>.Inst.character.GetData(charID).prefab.value;
		if (null == (objPlayer = pool.Add<SAObjectPlayer>(strPrefab, true, tmCache)))
		{
			return null;
		}

		objPlayer.visible = true;
		objPlayer.objSync = objSync;
		// The team is resolved before the player is stored. While ownerID is still absent from
		// m_hashPlayer, GetTeam cannot fall back to the object's own team.
		objPlayer.team = GetTeam(ownerID);
		m_hashPlayer[ownerID] = objPlayer;

		if (null != objSync)
		{
			objSync.objSrc = objPlayer;
			// The sync object owned by this client marks the local player and becomes the camera
			// target.
			if (objSync.photonView.isMine)
			{
				myPlayer = objPlayer;
				objPlayerTarget = objPlayer;
			}
		}
		else
		{
			// A null sync object means a computer player. Its index is set here, and its AI is
			// enabled below.
			objPlayer.index = ownerID;
		}

		objPlayer.Init(charID, charLevel, costumeID, costumeLevel, weaponID, weaponLevel);
		objPlayer.uiName.Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

		// 시작 위치
		Vector3 pos = Vector3.zero;
		Quaternion rot = Quaternion.identity;
		// Without a map, the player starts at the origin facing forward.
		if (null != map)
		{
			m_respawnPos.Init();
			m_respawnPos.GetPos(ownerID, out pos, out rot);
		}
		objPlayer.tmCache.position = pos;
		objPlayer.tmCache.rotation = rot;
		// Gives the sync object the same start pose and calls ResetPos after setting it.
		if (null != objSync)
		{
			objSync.tmTarget = objPlayer.tmCache;
			objSync.position = pos;
			objSync.rotation = rot;
			objSync.ResetPos();
		}

		if (null == objSync)
		{
			objPlayer.objectAI.enabled = true;
		}
		playerJoinCount = Mathf.Max(playerJoinCount, m_hashPlayer.Count);
		return objPlayer;
	}

	// 서버 팀 정보에 있지만 방에 없는 사용자는 컴퓨터 캐릭터 (모든 클라이언트에서 같은 번호, 캐릭터)
	private void _AddComputerPlayer(List<string> listUser, PunTeams.Team team)
	{
		PhotonPlayer[] players = GSingletonPun<GPhotonManager>.Inst.roomPlayerList;
		List<string> listUserAll = new List<string>(m_listBlueTeam);
		listUserAll.AddRange(m_listRedTeam);
		for (int i = 0; i < listUser.Count; ++i)
		{
			if (System.Array.Exists(players, p => p.UserId == listUser[i]))
			{
				continue;
			}
			int index = COMPUTER_PLAYER_INDEX + listUserAll.IndexOf(listUser[i]);
			m_hashTeam[index] = team;
			List<int> listChar = new List<int>(GSingleton<SACSVManager>.Inst.character.hashList.Keys);
			List<int> listWeapon = new List<int>(GSingleton<SACSVManager>.Inst.weapon.hashList.Keys);
			listChar.Sort();
			listWeapon.Sort();
			Random.InitState(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + index);
			int charID = listChar[Random.Range(0, listChar.Count)];
			int weaponID = listWeapon[Random.Range(0, listWeapon.Count)];
			SAObjectPlayer objPlayer = AddObjectPlayer(index, charID, 1, weaponID, 1, 0, 0, null);
			if (null != objPlayer)
			{
				objPlayer.nickName = listUser[i];
				objPlayer.uiName.uiLabelName.text = listUser[i];
			}
		}
	}

	public SAObjectPlayer FindObjectPlayer(int index)
	{
		SAObjectPlayer objPlayer = null;
		if (m_hashPlayer.TryGetValue(index, out objPlayer) && null != objPlayer)
		{
			return objPlayer;
		}
		return null;
	}

	//--------------------------------------------------------------------------------------------
	// 점수, 기록

	public void UpdateScore(PunTeams.Team team, int score)
	{
		// After game over, scores are frozen. Otherwise the delta is added to the stored value and
		// the status UI is refreshed.
		if (gameOver)
		{
			return;
		}
		m_hashScore[(int)team] = GetScore(team) + score;
		GSingletonMono<GUIManager>.Inst.Get<SAUIPlayStatus>().UpdateScore();
	}

	public int GetScore(PunTeams.Team team)
	{
		int score = 0;
		m_hashScore.TryGetValue((int)team, out score);
		return score;
	}

	public void UpdateLikePoint(int index, int point)
	{
		SAObjectPlayer objPlayer = FindObjectPlayer(index);
		// Dead or unknown players gain no like points.
		if (null != objPlayer && 0 < objPlayer.hp)
		{
			objPlayer.likePoint += point;
		}
	}

	/// <summary>
	/// A missing key starts at 0, so the first call stores count itself.
	/// </summary>
	public void UpdateCountInfo(Dictionary<int, int> hash, int index, int count)
	{
		hash[index] = GetCountInfo(hash, index) + count;
	}

	public int GetCountInfo(Dictionary<int, int> hash, int index)
	{
		int count = 0;
		hash.TryGetValue(index, out count);
		return count;
	}

	// 서바이벌 사망 기록, 먼저 죽을수록 낮은 순위
	public void AddDeathTimestamp(int playerID, string nickName, int charID, int charLevel, int weaponID, int weaponLevel, int killCount, int deathTimestamp)
	{
		if (null != FindDeathTimestamp(playerID))
		{
			return;
		}

		SAData.S_DeathTime data = new SAData.S_DeathTime();
		data.playerID = playerID;
		data.szNick = System.Text.Encoding.UTF8.GetBytes(nickName ?? string.Empty);
		data.charID = charID;
		data.charLevel = charLevel;
		data.weaponID = weaponID;
		data.weaponLevel = weaponLevel;
		data.killCount = killCount;
		data.deathTimestamp = deathTimestamp;
		listDeathTime.Add(data);
		_UpdateDeathRank();
	}

	/// <summary>
	/// Sorts by latest death first, with ties broken by lower playerID. Ranks start after the
	/// players still alive. For example, with 5 joined and 2 dead, nAlive is 3, so the later death
	/// gets rank 4 and the earlier gets rank 5.
	/// </summary>
	private void _UpdateDeathRank()
	{
		listDeathTime.Sort((a, b) => (a.deathTimestamp != b.deathTimestamp) ? b.deathTimestamp.CompareTo(a.deathTimestamp) : a.playerID.CompareTo(b.playerID));
		int nAlive = Mathf.Max(0, playerJoinCount - listDeathTime.Count);
		for (int i = 0; i < listDeathTime.Count; ++i)
		{
			listDeathTime[i].rank = nAlive + i + 1;
		}
	}

	/// <summary>
	/// Linear scan over the death list. It returns the stored record itself, or null when the
	/// player has not died.
	/// </summary>
	public SAData.S_DeathTime FindDeathTimestamp(int playerID)
	{
		for (int i = 0; i < listDeathTime.Count; ++i)
		{
			if (playerID == listDeathTime[i].playerID)
			{
				return listDeathTime[i];
			}
		}
		return null;
	}

	public E_RESULT GetWinResuit()
	{
		// No local player counts as a loss.
		if (null == myPlayer)
		{
			return E_RESULT.Lose;
		}

		if (SACSVMap.E_TYPE.Blackout == csvMap.type.value)
		{
			SAData.S_DeathTime deathTime = FindDeathTimestamp(myPlayer.index);
			// In Blackout, a player with no death record, or with rank 1, wins.
			return (null == deathTime || 1 == deathTime.rank) ? E_RESULT.Win : E_RESULT.Lose;
		}

		PunTeams.Team myTeam = myPlayer.team;
		// Any team other than red is compared against red.
		PunTeams.Team otherTeam = PunTeams.Team.red == myTeam ? PunTeams.Team.blue : PunTeams.Team.red;
		int myScore = GetScore(myTeam);
		int otherScore = GetScore(otherTeam);
		if (myScore > otherScore)
		{
			return E_RESULT.Win;
		}
		if (myScore < otherScore)
		{
			return E_RESULT.Lose;
		}
		return E_RESULT.Draw;
	}

	public int GetAntennaIncHP(PunTeams.Team team) { return 0; }
	public int GetDefenceIncHP(PunTeams.Team team) { return 0; }
	public int GetDefenceIncAttack(PunTeams.Team team) { return 0; }
	public int GetCannonIncAttack(PunTeams.Team team) { return 0; }

	//--------------------------------------------------------------------------------------------
	// 아이템 획득 (모든 클라이언트에서 같은 결과)

	public void GetItem(int ownerID, int itemID, int createTimestamp, int timestamp)
	{
		SAObjectPlayer objPlayer = FindObjectPlayer(ownerID);
		SACSVInGameItem.S_Data csv = GSingleton<SACSVManager>.Inst.inGameItem.GetData(itemID);
		if (null == objPlayer || 0 == csv.id.value || 0 >= objPlayer.hp)
		{
			return;
		}

		if (0f < csv.hp.value)
		{
			// Values up to 1 are a fraction of max HP, and larger values are flat HP. With a max
			// HP of 200, 0.25 heals 50. With a max HP of 100, 0.333 heals ceil(33.3), which is 34.
			// A value of 30 heals 30.
			int heal = 1f >= csv.hp.value ? Mathf.CeilToInt(objPlayer.maxHP * csv.hp.value) : Mathf.CeilToInt(csv.hp.value);
			objPlayer.SetHeal(SAObject.E_OBJECT.Player, ownerID, 0, 0, 0, 0, heal, 0, false, timestamp);
		}
		if (0 != csv.mp.value)
		{
			// MP and SP changes can be negative, and each is clamped between 0 and its maximum.
			objPlayer.skillSlot.mp = Mathf.Clamp(objPlayer.skillSlot.mp + csv.mp.value, 0, objPlayer.skillSlot.maxMP);
		}
		if (0 != csv.sp.value)
		{
			objPlayer.skillSlot.sp = Mathf.Clamp(objPlayer.skillSlot.sp + csv.sp.value, 0, objPlayer.skillSlot.maxSP);
		}
		if (0f < csv.regenSpeed.value)
		{
			objPlayer.repairItemID = itemID;
		}
		if (0 != csv.buffID.value)
		{
			objPlayer.buff.Add(csv.buffID.value, itemID);
		}
		if (0 != csv.buffIDEnemy.value)
		{
			foreach (KeyValuePair<int, SAObjectPlayer> pair in m_hashPlayer)
			{
				// The enemy buff goes to every living player who is not on the owner's team.
				// Outside team mode, that is everyone except the owner.
				if (null != pair.Value && 0 < pair.Value.hp && false == IsSameTeam(ownerID, pair.Key))
				{
					pair.Value.buff.Add(csv.buffIDEnemy.value, itemID);
				}
			}
		}
		if (csv.weaponChange.value)
		{
			// The draw is seeded with timestamp plus ownerID, and the result is added with
			// timestamp + 1000.
			objPlayer.AddGetRandomItem(_GetRandomItemBuff(csv, timestamp + ownerID), itemID, timestamp + 1000);
		}

		if (false == string.IsNullOrEmpty(csv.sound.value))
		{
			GSingletonMono<GSoundManager>.Inst.Add(csv.sound.value, false, objPlayer.tmCache, false, 0f, true, 2f, 10f, 1f);
		}

		// The GetItem action is only logged for the local player.
		if (objPlayer == myPlayer)
		{
			SAActon.Log(SAActon.E_TYPE.GetItem, itemID, 1);
		}
	}

	// 0 이면 무기 뽑기, 그 외 버프 ID
	private static int _GetRandomItemBuff(SACSVInGameItem.S_Data csv, int seed)
	{
		int total = 0;
		for (int i = 0; i < csv.weaponChangeRandomRate.Length; ++i)
		{
			total += csv.weaponChangeRandomRate[i].value;
		}
		if (0 >= total)
		{
			return 0;
		}

		Random.InitState(seed);
		int rand = Random.Range(0, total);
		for (int i = 0; i < csv.weaponChangeRandomBuffID.Length; ++i)
		{
			rand -= csv.weaponChangeRandomRate[i].value;
			if (0 > rand)
			{
				return csv.weaponChangeRandomBuffID[i].value;
			}
		}
		return 0;
	}

	//--------------------------------------------------------------------------------------------
	// 검색

	public static int CompareDistance(SAObject a, SAObject b)
	{
		return a.searchDistance.CompareTo(b.searchDistance);
	}

	private static PunTeams.Team _GetTeam(SAObject obj)
	{
		// Summons are judged by the team of the one who summoned them.
		SAObjectSummon objSummon = obj as SAObjectSummon;
		return null != objSummon ? objSummon.senderTeam : obj.team;
	}

	/// <summary>
	/// Fills the list with players, summons and monsters, then with the map objects the current map
	/// type has: item boxes, antenna and defence objects, or practice dummies.
	/// </summary>
	private void _CollectObject(List<SAObject> list)
	{
		list.Clear();
		foreach (SAObjectPlayer obj in m_hashPlayer.Values) { list.Add(obj); }
		foreach (SAObjectSummon obj in summon.hashData.Values) { list.Add(obj); }
		foreach (SAObjectMonster obj in monster.hashData.Values) { list.Add(obj); }
		if (null == map)
		{
			return;
		}
		foreach (SAMapObjectItemBox obj in map.hashItemBox.Values)
		{
			if (null != obj && null != obj.objItemBox) { list.Add(obj.objItemBox); }
		}
		SAMapAntenna mapAntenna = map as SAMapAntenna;
		if (null != mapAntenna)
		{
			foreach (SAMapObjectAntenna obj in mapAntenna.hashAntenna.Values)
			{
				if (null != obj && null != obj.objAntenna) { list.Add(obj.objAntenna); }
			}
			foreach (SAMapObjectDefence obj in mapAntenna.hashDefence.Values)
			{
				if (null != obj && null != obj.objDefence) { list.Add(obj.objDefence); }
			}
		}
		SAMapPractice mapPractice = map as SAMapPractice;
		if (null != mapPractice && null != mapPractice.dummy)
		{
			for (int i = 0; i < mapPractice.dummy.Length; ++i)
			{
				if (null != mapPractice.dummy[i] && null != mapPractice.dummy[i].obj) { list.Add(mapPractice.dummy[i].obj); }
			}
		}
	}

	// pos 에서 forward 방향 angle 부채꼴(시작 폭 startWidth), 반경 distance 안의 대상
	public GList<SAObject> Search(Vector3 pos, Vector3 forward, Quaternion rot, float angle, float distance, float startWidth, int selfIndex, SAObject.E_OBJECT selfType, PunTeams.Team team, SACSVSkill.E_TARGET target, bool isAlive, bool isBlackout)
	{
		GList<SAObject> list = new GList<SAObject>();
		SAMapBlackout mapBlackout = isBlackout ? map as SAMapBlackout : null;
		// In Blackout, only targets in the same room as pos are kept. A room index of -1 turns the
		// room filter off.
		int nRoomIndex = null != mapBlackout ? mapBlackout.GetRoomIndex(pos) : -1;
		// The inverse look rotation turns world offsets into the search's local frame. When
		// forward is near zero, rot's forward is used instead.
		Quaternion qInverse = Quaternion.Inverse(Quaternion.LookRotation(0.001f < forward.sqrMagnitude ? forward : rot * Vector3.forward));

		_CollectObject(m_listCandidate);
		for (int i = 0; i < m_listCandidate.Count; ++i)
		{
			SAObject obj = m_listCandidate[i];
			// The searcher is skipped only when both its index and its type match. Objects of
			// other types with the same index still count.
			if (false == SAObject.IsValid(obj) || (obj.index == selfIndex && obj.type == selfType))
			{
				continue;
			}
			if (isAlive && 0 >= obj.hp)
			{
				continue;
			}
			if (false == _IsTarget(_GetTeam(obj), team, target))
			{
				continue;
			}
			if (null != mapBlackout && nRoomIndex != mapBlackout.GetRoomIndex(obj.tmCache.position))
			{
				continue;
			}

			Vector3 vDist = GMath.GetDistanceXZ(obj.tmCache.position, pos);
			float fRadius = obj.size * 0.5f;
			float fDistance = vDist.magnitude;
			if (fDistance - fRadius > distance)
			{
				continue;
			}
			// A target whose centre lies within its own radius of pos skips the angle test.
			if (360f > angle && fDistance > fRadius)
			{
				Vector3 vLocal = qInverse * vDist;
				bool bInWidth = 0f <= vLocal.z && Mathf.Abs(vLocal.x) <= startWidth * 0.5f + fRadius;
				if (false == bInWidth && Vector3.Angle(Vector3.forward, vLocal) > angle * 0.5f)
				{
					continue;
				}
			}
			obj.searchDistance = fDistance;
			list.Add(obj);
		}
		list.Sort(CompareDistance);
		return list;
	}

	/// <summary>
	/// A team of none never counts as the same team. So with no team, Enemy matches everyone, Both
	/// matches everyone, and any other target kind matches no one.
	/// </summary>
	private static bool _IsTarget(PunTeams.Team objTeam, PunTeams.Team team, SACSVSkill.E_TARGET target)
	{
		bool bSameTeam = PunTeams.Team.none != team && objTeam == team;
		switch (target)
		{
			case SACSVSkill.E_TARGET.Enemy:
				return false == bSameTeam;
			case SACSVSkill.E_TARGET.Both:
				return true;
		}
		return bSameTeam;
	}

	/// <summary>
	/// Runs Search from the source object's position, facing and rotation, and leaves the source
	/// itself out.
	/// </summary>
	public GList<SAObject> SearchIndexList(SAObject objSrc, float angle, float distance, float startWidth, PunTeams.Team team, SACSVSkill.E_TARGET target, bool IsAlive, bool IsBlackOutMap)
	{
		return Search(objSrc.tmCache.position, objSrc.tmCache.forward, objSrc.tmCache.rotation, angle, distance, startWidth, objSrc.index, objSrc.type, team, target, IsAlive, IsBlackOutMap);
	}

	/// <summary>
	/// Serialises the type and index of each object as a JSON array. A null list gives an empty
	/// array.
	/// </summary>
	public string GetObjectListToString(GList<SAObject> list)
	{
		List<SAObject.S_Index> listIndex = new List<SAObject.S_Index>();
		if (null != list)
		{
			for (int i = 0; i < list.Count; ++i)
			{
				listIndex.Add(new SAObject.S_Index(list[i].type, list[i].index));
			}
		}
		return JsonConvert.SerializeObject(listIndex);
	}

	// 소환물 주변 대상을 끌어오거나 밀어낸다 (내 플레이어와 AI 만 직접 처리, 나머지는 동기화)
	public void UpdateObjectMovement(Vector3 pos, int index, SAObject.E_OBJECT type, PunTeams.Team team, SACSVSkill.E_TARGET target, float size, float pullSpeedRate, string pullHitEffect, float pushMoveDistance, float pushMoveTime, float pushMaxHeight, string pushHitEffect, bool isBlackout)
	{
		GList<SAObject> list = Search(pos, Vector3.forward, Quaternion.identity, 360f, size * 0.5f, 0f, index, type, team, target, true, isBlackout);
		int timestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
		for (int i = 0; i < list.Count; ++i)
		{
			SAObject obj = list[i];
			SAObjectPlayer objPlayer = obj as SAObjectPlayer;
			if (null != objPlayer && null != objPlayer.objSync && false == objPlayer.isMine)
			{
				continue;
			}
			if (obj.ride || obj.buff.Has(SACSVBuff.E_TYPE.Invincibility))
			{
				continue;
			}

			Vector3 vDir = GMath.GetDistanceXZ(obj.tmCache.position, pos);
			if (0f < pushMoveDistance)
			{
				// The push follows vDir. A target sitting on pos is pushed along its own facing
				// instead.
				Vector3 vPush = 0.001f < vDir.sqrMagnitude ? vDir.normalized : obj.tmCache.forward;
				obj.SetTargetPos(timestamp, obj.tmCache.position, vPush, pushMoveDistance, pushMoveTime, pushMaxHeight, 1, false, pushHitEffect);
			}
			else if (0f < pullSpeedRate && 0.01f < vDir.sqrMagnitude)
			{
				obj.UpdateMovingObstacle(pullHitEffect);
				// Each frame the step is the smaller of the remaining distance and speed × rate ×
				// delta. For example, 5 × 0.5 × 0.02 gives a step of 0.05.
				float fMove = Mathf.Min(vDir.magnitude, obj.movementSpeed * pullSpeedRate * GDateTime.smoothDeltaTime);
				Vector3 vTarget = obj.GetColliderCastPos(obj.tmCache.position, -vDir.normalized, obj.tmCache.rotation, fMove, false);
				// Synced players are moved through their sync object and then ResetPos. Unsynced
				// objects are moved through their transform.
				if (null != objPlayer && null != objPlayer.objSync)
				{
					objPlayer.objSync.position = vTarget;
					objPlayer.objSync.ResetPos();
				}
				else
				{
					obj.tmCache.position = vTarget;
				}
			}
		}
	}

	//--------------------------------------------------------------------------------------------
	// 늦게 들어온 사용자 방 정보

	public string GetRoomData()
	{
		SAData.S_Room data = new SAData.S_Room();
		data.hashScore = new Dictionary<int, int>(m_hashScore);
		data.hashKillCount = hashKillCount;
		data.hashDeathCount = hashDeathCount;
		data.hashLikeInputCount = hashLikeInputCount;
		data.listDeathTime = listDeathTime;
		data.hashLike = like.GetDataList();
		data.hashMonster = monster.GetDataList();
		data.hashSummon = summon.GetDataList();
		data.hashWeaponItem = weaponItem.GetDataList();
		data.likeAllocIndex = like.allocIndex;
		data.weaponItemAllocIndex = weaponItem.allocIndex;

		data.listPlayer = new List<SAData.S_Player>();
		foreach (KeyValuePair<int, SAObjectPlayer> pair in m_hashPlayer)
		{
			SAObjectPlayer obj = pair.Value;
			if (null == obj)
			{
				continue;
			}
			SAData.S_Player player = new SAData.S_Player();
			player.index = pair.Key;
			player.hp = obj.hp;
			player.mp = obj.skillSlot.mp;
			player.sp = obj.skillSlot.sp;
			player.likePoint = obj.likePoint;
			player.repairItemID = obj.repairItemID;
			player.respawnTimestamp = obj.respawnTimestamp;
			player.weaponID = obj.csvWeapon.id.value;
			player.weaponLevel = obj.csvWeaponLevel.level.value;
			player.getWeaponChangeItemCount = obj.getWeaponChangeItemCount;
			player.enableWeaponChange = obj.enableWeaponChange;
			player.listBuff = obj.buff.GetDataList();
			player.listRandomItem = obj.GetDataListGetRandomItem();
			player.SetPos(obj.tmCache.position);
			player.SetRot(obj.tmCache.rotation);
			data.listPlayer.Add(player);
		}

		if (null != map)
		{
			data.listItemBox = new List<SAData.S_ItemBox>();
			foreach (SAMapObjectItemBox obj in map.hashItemBox.Values)
			{
				if (null != obj) { data.listItemBox.Add(obj.GetData()); }
			}

			SAMapAntenna mapAntenna = map as SAMapAntenna;
			if (null != mapAntenna)
			{
				data.listAntenna = new List<SAData.S_Antenna>();
				foreach (SAMapObjectAntenna obj in mapAntenna.hashAntenna.Values)
				{
					if (null != obj) { data.listAntenna.Add(obj.GetData()); }
				}
				data.listDefence = new List<SAData.S_Defence>();
				foreach (SAMapObjectDefence obj in mapAntenna.hashDefence.Values)
				{
					if (null != obj) { data.listDefence.Add(obj.GetData()); }
				}
				data.listHealItem = new List<SAData.S_HealItem>();
				// A null heal box slot is still written as null, so positions keep matching the
				// map's healBox array when read back.
				for (int i = 0; null != mapAntenna.healBox && i < mapAntenna.healBox.Length; ++i)
				{
					data.listHealItem.Add(null != mapAntenna.healBox[i] ? mapAntenna.healBox[i].GetData() : null);
				}
				data.listRocket = new List<SAData.S_Rocket>();
				_GetRocketData(mapAntenna.rocketRed, data.listRocket);
				_GetRocketData(mapAntenna.rocketBlue, data.listRocket);
				if (null != mapAntenna.likeBox)
				{
					data.likeBoxNextTimestamp = mapAntenna.likeBox.nextTimestamp;
				}
			}

			SAMapBlackout mapBlackout = map as SAMapBlackout;
			if (null != mapBlackout)
			{
				data.blackout = mapBlackout.GetData();
			}
		}

		JsonSerializerSettings settings = new JsonSerializerSettings();
		settings.StringEscapeHandling = StringEscapeHandling.EscapeNonAscii;
		return JsonConvert.SerializeObject(data, settings);
	}

	/// <summary>
	/// Keeps null slots so positions are preserved. GetRoomData appends red then blue, and
	/// _SetMapData splits them again at the length of rocketRed.
	/// </summary>
	private static void _GetRocketData(SAMapObjectRocket[] rockets, List<SAData.S_Rocket> list)
	{
		for (int i = 0; null != rockets && i < rockets.Length; ++i)
		{
			list.Add(null != rockets[i] ? rockets[i].GetData() : null);
		}
	}

	/// <summary>
	/// Applies a snapshot from GetRoomData. Scores, counters and death records are replaced, and
	/// the stored ranks are kept as they are. Player data only touches players that already exist
	/// here. Map data is applied only when a map is loaded.
	/// </summary>
	public void SetRoomData(string strData)
	{
		if (string.IsNullOrEmpty(strData))
		{
			return;
		}
		SAData.S_Room data = JsonConvert.DeserializeObject<SAData.S_Room>(strData);
		if (null == data)
		{
			return;
		}

		_CopyHash(data.hashScore, m_hashScore);
		_CopyHash(data.hashKillCount, hashKillCount);
		_CopyHash(data.hashDeathCount, hashDeathCount);
		_CopyHash(data.hashLikeInputCount, hashLikeInputCount);
		listDeathTime.Clear();
		if (null != data.listDeathTime)
		{
			listDeathTime.AddRange(data.listDeathTime);
		}

		if (null != data.listPlayer)
		{
			for (int i = 0; i < data.listPlayer.Count; ++i)
			{
				_SetPlayerData(data.listPlayer[i]);
			}
		}

		like.AddDataList(data.hashLike);
		// Max keeps the local allocation index from dropping below the sender's value.
		like.allocIndex = Mathf.Max(like.allocIndex, data.likeAllocIndex);
		monster.AddDataList(data.hashMonster);
		summon.AddDataList(data.hashSummon);
		weaponItem.AddDataList(data.hashWeaponItem);
		weaponItem.allocIndex = Mathf.Max(weaponItem.allocIndex, data.weaponItemAllocIndex);

		if (null != map)
		{
			_SetMapData(data);
		}
	}

	/// <summary>
	/// dst is always cleared first, so a null source leaves it empty.
	/// </summary>
	private static void _CopyHash(Dictionary<int, int> src, Dictionary<int, int> dst)
	{
		dst.Clear();
		if (null != src)
		{
			foreach (KeyValuePair<int, int> pair in src)
			{
				dst[pair.Key] = pair.Value;
			}
		}
	}

	private void _SetPlayerData(SAData.S_Player data)
	{
		SAObjectPlayer obj = FindObjectPlayer(data.index);
		if (null == obj)
		{
			return;
		}
		// The weapon is reloaded only when the snapshot names a different, non-zero weapon.
		if (data.weaponID != obj.csvWeapon.id.value && 0 != data.weaponID)
		{
			obj.LoadWeapon(data.weaponID, data.weaponLevel);
		}
		obj.hp = data.hp;
		obj.skillSlot.mp = data.mp;
		obj.skillSlot.sp = data.sp;
		obj.likePoint = data.likePoint;
		obj.repairItemID = data.repairItemID;
		obj.respawnTimestamp = data.respawnTimestamp;
		obj.getWeaponChangeItemCount = data.getWeaponChangeItemCount;
		obj.enableWeaponChange = data.enableWeaponChange;
		obj.buff.AddDataList(data.listBuff);
		if (null != data.listRandomItem)
		{
			obj.SetDataListGetRandomItem(data.listRandomItem);
		}
		// Position is restored only for remote synced players. The local player and computer
		// players, which have no sync object, keep their own positions.
		if (null != obj.objSync && false == obj.objSync.isMine)
		{
			obj.objSync.position = data.GetPos();
			obj.objSync.rotation = data.GetRot();
			obj.objSync.ResetPos();
		}
	}

	/// <summary>
	/// Finds each item box, antenna and defence by index or team and skips unknown ones. HP of 0 or
	/// less is not applied.
	/// </summary>
	private void _SetMapData(SAData.S_Room data)
	{
		if (null != data.listItemBox)
		{
			for (int i = 0; i < data.listItemBox.Count; ++i)
			{
				SAData.S_ItemBox stData = data.listItemBox[i];
				SAMapObjectItemBox obj = map.FindItemBox(stData.index);
				if (null == obj)
				{
					continue;
				}
				obj.posIndex = stData.posIndex;
				obj.position = stData.GetPos();
				obj.itemBoxID = stData.itemBoxID;
				obj.itemID = stData.itemID;
				if (null != obj.objItemBox && 0 < stData.hp)
				{
					obj.objItemBox.hp = stData.hp;
				}
				obj.createItemBoxTimestamp = stData.createItemBoxTimestamp;
			}
		}

		SAMapAntenna mapAntenna = map as SAMapAntenna;
		if (null != mapAntenna)
		{
			for (int i = 0; null != data.listAntenna && i < data.listAntenna.Count; ++i)
			{
				SAData.S_Antenna stData = data.listAntenna[i];
				SAMapObjectAntenna obj = mapAntenna.FindAntenna((byte)stData.team);
				if (null == obj)
				{
					continue;
				}
				// A non-zero repair timestamp restores only the repair end time. Otherwise the
				// antenna is rebuilt from its timestamps, HP and state.
				if (0 != stData.repairTimestamp)
				{
					obj.repairEndTimestamp = stData.repairTimestamp;
				}
				else
				{
					obj.Add(stData.createTimestamp, stData.destroyTimestamp, stData.updateTimestamp, 0, stData.hp, stData.state);
				}
			}
			for (int i = 0; null != data.listDefence && i < data.listDefence.Count; ++i)
			{
				SAData.S_Defence stData = data.listDefence[i];
				SAMapObjectDefence obj = mapAntenna.FindDefence(stData.index);
				if (null == obj)
				{
					continue;
				}
				obj.repairEndTimestamp = stData.repairEndTimestamp;
				obj.wakeTimestamp = stData.wakeTimestamp;
				if (null != obj.objDefence && 0 < stData.hp)
				{
					obj.objDefence.hp = stData.hp;
				}
			}
			// Heal boxes are matched by position, up to the shorter of the two lengths. A null
			// entry on either side is skipped.
			for (int i = 0; null != data.listHealItem && null != mapAntenna.healBox && i < data.listHealItem.Count && i < mapAntenna.healBox.Length; ++i)
			{
				if (null != data.listHealItem[i] && null != mapAntenna.healBox[i])
				{
					mapAntenna.healBox[i].itemID = data.listHealItem[i].itemID;
					mapAntenna.healBox[i].createItemTimestamp = data.listHealItem[i].createItemTimestamp;
				}
			}
			if (null != data.listRocket)
			{
				int nRed = null != mapAntenna.rocketRed ? mapAntenna.rocketRed.Length : 0;
				for (int i = 0; i < data.listRocket.Count; ++i)
				{
					// Rockets are split by position. With 3 red rockets and 5 entries, entries 0
					// to 2 go to red and entries 3 to 4 go to blue slots 0 to 1. Entries past both
					// arrays are dropped.
					SAMapObjectRocket obj = i < nRed ? mapAntenna.rocketRed[i] : (null != mapAntenna.rocketBlue && i - nRed < mapAntenna.rocketBlue.Length ? mapAntenna.rocketBlue[i - nRed] : null);
					if (null != obj && null != data.listRocket[i])
					{
						obj.SetData(data.listRocket[i]);
					}
				}
			}
			// A next like-box time of 0 leaves the local value unchanged.
			if (null != mapAntenna.likeBox && 0 != data.likeBoxNextTimestamp)
			{
				mapAntenna.likeBox.nextTimestamp = data.likeBoxNextTimestamp;
			}
		}

		SAMapBlackout mapBlackout = map as SAMapBlackout;
		if (null != mapBlackout && null != data.blackout)
		{
			mapBlackout.SetData(data.blackout);
		}
	}
}
