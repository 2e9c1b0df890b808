/*
 * Drives a networked character over Photon. The owner feeds input directions into a short queue
 * that is released after a ping-based delay, and each tick it serializes position, direction and
 * speed. Remote copies extrapolate toward a predicted move target and speed up to close gaps.
 * Update moves the object each frame, either along a timed arc set by SetTargetPos or toward
 * m_vMoveTarget through the overridable UpdateMoving. Custom RPCs pass through OnRPCData, which
 * calls methods by name and, until the local player is syncing, queues them for replay in
 * OnRPCRoomData.
 */
using System.Collections.Generic;
using UnityEngine;

// 포톤 캐릭터
[RequireComponent(typeof(PhotonView))]
public class GPhotonObject : Photon.MonoBehaviour
{
    private Transform m_tmCache = null;
    private Transform m_tmTarget = null;
    /// <summary>
    /// Unscaled time of the last _UpdateSyncTime call, zero until the first call.
    /// </summary>
    private float m_fSyncTime = 0f;
    /// <summary>
    /// Seconds between the two most recent sync updates. It stays zero after the first update,
    /// which makes ReadPhotonSerializeView snap instead of extrapolate.
    /// </summary>
    private float m_fSyncDiff = 0f;
    private PhotonPlayer m_player = null;
    private float m_fTargetMaxHeight = 0f;
    private float m_fTargetDuration = 0f;
    private float m_fTargetTime = 0f;
    private int m_nTargetPriority = 0;
    /// <summary>
    /// Timestamp from the last accepted SetTargetPos; serialized states stamped earlier are treated
    /// as stopped.
    /// </summary>
    private int m_nTargetMoveTimestamp = 0;

    private bool m_IsTargetPos = false;
    /// <summary>
    /// Remaining catch-up seconds set by ReadPhotonSerializeView; Update spends them by stretching
    /// its frame time.
    /// </summary>
    protected float m_fSyncDeltaTime = 0f;
    /// <summary>
    /// Countdown in seconds before the front of m_listMoveDir becomes m_vMoveDir; a value of about
    /// zero means idle.
    /// </summary>
    protected float m_fChangeDirTime = 0f;

    public int ping { get; set; }
    public bool enabledSync { get; set; }

    public Vector3 inputMoveDir { get; set; }
    public float inputMoveSpeed { get; set; }
    public float rotationSpeed { get; set; }
    public float loadingState { get; private set; }

    public bool autoRotate = true;

    public bool enabledRotation { get; set; }
    public bool InstantiateDone { get; set; }
    public bool movingObstacle { get; set; }

    public float teleportDistance = 3f;

    /// <summary>
    /// Assigning a different transform snaps it onto this object's own transform and clears pending
    /// movement. From then on, position and rotation are written to both transforms and read from
    /// the target.
    /// </summary>
    public Transform tmTarget
    {
        set
        {
            if (m_tmTarget != value)
            {
                m_tmTarget = value;
                m_tmTarget.position = m_tmCache.position;
                m_tmTarget.rotation = m_tmCache.rotation;
                m_tmTarget.localScale = m_tmCache.localScale;
                ResetPos();
            }
        }
    }

    public Vector3 position
    {
        get
        {
            if (null != m_tmTarget)
            {
                return m_tmTarget.position;
            }            
            return m_tmCache.position;
        }
        set
        {
            m_tmCache.position = value;
            if (null != m_tmTarget)
            {
                m_tmTarget.position = value;
            }
        }
    }

    public Vector3 forward
    {
        get
        {
            if (null != m_tmTarget)
            {
                return m_tmTarget.forward;
            }
            return m_tmCache.forward;
        }
    }

    public Vector3 right
    {
        get
        {
            if (null != m_tmTarget)
            {
                return m_tmTarget.right;
            }
            return m_tmCache.right;
        }
    }

    public Quaternion rotation
    {
        get
        {
            if (null != m_tmTarget)
            {
                return m_tmTarget.rotation;
            }
            return m_tmCache.rotation;
        }
        set
        {
            m_tmCache.rotation = value;
            if (null != m_tmTarget)
            {
                m_tmTarget.rotation = value;
            }
        }
    }

    public void Rotate(Vector3 rot)
    {
        m_tmCache.Rotate(rot);
        if (null != m_tmTarget)
        {
            m_tmTarget.Rotate(rot);
        }
    }

    protected bool m_IsEnableMoving = true;
    public bool enabledMoving 
    {
        get
        {
            return m_IsEnableMoving;
        }
        set
        {
            // Only a change to false resets movement, so the object stops where it stands.
            if (m_IsEnableMoving != value)
            {
                m_IsEnableMoving = value;
                if (false == m_IsEnableMoving)
                {
                    ResetPos();
                }
            }
        }
    }

    public PhotonPlayer player
    {
        get
        {
            // Looked up by owner id and cached; a null result is looked up again on the next
            // access.
            if (null == m_player)
            {
                m_player = GSingletonPun<GPhotonManager>.Inst.GetPlayerData(photonView.ownerId);
            }
            return m_player;
        }
    }

    public bool connected
    {
        get
        {
            if (connectting && enabledSync)
            {
                return true;
            }
            return false;
        }
    }

    public bool connectting
    {
        get
        {
            if (null != player && false == player.IsInactive)
            {
                return true;
            }
            return false;
        }
    }

    public float syncDiff 
    {
        get
        {
            return m_fSyncDiff;
        }
    }

    public bool isTargetPos
    {
        get
        {
            return m_IsTargetPos;
        }
    }

    public Vector3 targetBeginPos 
    {
        get
        {
            return m_vTargetBeginPos;
        }
    }

    public Vector3 targetEndPos 
    {
        get
        {
            return m_vTargetEndPos;
        }
    }

    public float targetTime
    {
        get
        {
            return m_fTargetTime;
        }
        set
        {
            m_fTargetTime = value;
        }
    }

    public float targetMaxHeight 
    {
        get
        {
            return m_fTargetMaxHeight;
        }
    }

    public float targetDuration 
    {
        get
        {
            return m_fTargetDuration;
        }
    }

    public int targetPriority
    {
        get
        {
            return m_nTargetPriority;
        }
    }

    public bool isMoving
    {
        get
        {
            // False while moving is disabled or an arc move runs; otherwise true when m_vMoveDir
            // has a squared length of at least 0.001.
            if (false == enabledMoving || true == m_IsTargetPos)
            {
                return false;
            }
            if (0.001f <= m_vMoveDir.sqrMagnitude)
            {
                return true;
            }
            return false;
        }
    }

    public bool isMine
    {
        get
        {
            return  (null != player && true == photonView.isMine);
        }
    }

    public Vector3 moveTarget
    {
        set
        {
            m_vMoveTarget = value;
        }
    }

    public struct S_SyncData
    {
        public string strRpcMethodName;
        public object[] data;
    }
    /// <summary>
    /// RPCs received before the local player started syncing, replayed in arrival order by
    /// OnRPCRoomData.
    /// </summary>
    private GQueue<S_SyncData> m_queueData = new GQueue<S_SyncData>();
    /// <summary>
    /// Cache of reflected RPC targets by name, including null for names that resolved to nothing
    /// usable, so each name is looked up once.
    /// </summary>
    private Dictionary<string, System.Reflection.MethodInfo> m_hashRPC = new Dictionary<string, System.Reflection.MethodInfo>();
    
    /// <summary>
    /// Owner-side queue of input directions. _UpdateLocalData appends or overwrites, so the queue
    /// never holds more than two entries, and Update pops the front when the change-dir timer runs
    /// out.
    /// </summary>
    private List<Vector3> m_listMoveDir = new List<Vector3>();
    private Vector3 m_vTargetBeginPos = Vector3.zero;
    protected Vector3 m_vTargetEndPos = Vector3.zero;

    protected Quaternion m_qRotate = Quaternion.identity;
    protected Vector3 m_vMoveDir = Vector3.zero;
    protected Vector3 m_vMoveTarget = Vector3.zero;
    /// <summary>
    /// Point half a second ahead at the current speed, used as the destination while the owner is
    /// not connected.
    /// </summary>
    protected Vector3 m_vDisconnectTarget = Vector3.zero;
    protected Vector3 m_vChangeDir = Vector3.zero;

    public virtual void Awake()
    {
        // Set the transform to LocalIdentity.
        m_tmCache = transform;
        // Parents the object under the manager's transform and resets the local values, so the
        // object starts at the manager's origin.
        m_tmCache.parent = GSingletonPun<GPhotonManager>.Inst.tmCache;

        m_tmCache.localPosition = Vector3.zero;
        m_tmCache.localRotation = Quaternion.identity;
        m_tmCache.localScale = Vector3.one;

        enabledSync = false;

        inputMoveSpeed = 0f;
        rotationSpeed = 0f;
        enabledRotation = true;

        InstantiateDone = false;
    }

    public virtual void Update()
    {
        // 방에 혼자인 경우는 항상 동기화 되있는 상태로 설정한다.
        if (isMine && 1 == GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length)
        {
            // With only this player in the room, the owner refreshes its direction queue and timer
            // here every frame instead of in OnPhotonSerializeView.
            _UpdateLocalData();
            _UpdateChangeDirTime();
        }

        enabledMoving = _IsEnabledMoving();

        // Scaled frame time; the catch-up step below may lengthen it.
        float fDeltaTime = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;
        Vector3 vBeginPrevPos = position;

        // 동기화 처리
        if (0f < m_fSyncDeltaTime)
        {
            // Adds a share of the pending catch-up in proportion to the frame. With 0.1 s pending,
            // a 0.1 s sync interval and a 0.016 s frame, the frame becomes 0.032 s and 0.084 s
            // stays pending.
            float fOffset = (m_fSyncDeltaTime / m_fSyncDiff) * fDeltaTime; // 가속 오프셋
            fDeltaTime += fOffset;
            m_fSyncDeltaTime -= fOffset;
        }

        // 특정 지점으로 이동중.
        if (true == m_IsTargetPos)
        {
            m_fTargetTime += fDeltaTime;
            // The arc is a straight line from begin to end plus a sine hop that peaks at
            // m_fTargetMaxHeight halfway. Ratio 0.5 adds the full height, and ratios 0 and 1 add
            // none.
            float fRatio = Mathf.Clamp01(m_fTargetTime / m_fTargetDuration);
            Vector3 vPos = Vector3.Lerp(m_vTargetBeginPos, m_vTargetEndPos, fRatio);
            vPos.y += Mathf.Sin(Mathf.PI * fRatio) * m_fTargetMaxHeight;
            position = vPos;

            if (m_fTargetDuration <= m_fTargetTime)
            {
                // Finishing clears the arc and leaves the object standing at the end point.
                m_IsTargetPos = false;
                m_fTargetMaxHeight = 0f;
                ResetPos();
            }
        }
        else if (true == m_IsEnableMoving)
        {
            // 처리시작.
            if (true == connected)
            {
                if (true == isMine)
                {
                    // Runs while the timer is positive, or while it is idle with directions
                    // queued. The timer counts down by smoothDeltaTime without TIME_SCALE and pops
                    // the front direction when it reaches zero.
                    if (0f < m_fChangeDirTime || (Mathf.Approximately(m_fChangeDirTime, 0f) && 0 < m_listMoveDir.Count))
                    {
                        m_fChangeDirTime -= GDateTime.smoothDeltaTime;
                        if (m_fChangeDirTime <= 0f)
                        {
                            m_fChangeDirTime = 0f;
                            if (0 < m_listMoveDir.Count)
                            {
                                m_vMoveDir = m_listMoveDir[0];
                                m_listMoveDir.RemoveAt(0);
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a live connection, the object heads for the last disconnect target and
                // drops queued directions.
                m_vMoveDir = (m_vDisconnectTarget - position).normalized;
                m_vMoveTarget = m_vDisconnectTarget;
                m_listMoveDir.Clear();
            }

            if (true == enabledSync)
            {
                if (0.001f <= m_vMoveDir.sqrMagnitude)
                {
                    // Distance covered in one sync interval. With speed 5 and 0.1 s between syncs,
                    // the new move target lies 0.5 ahead of the frame's start position.
                    float fMoveSpeed = inputMoveSpeed * m_fSyncDiff;
                    // A new target is projected only once GMath.GetDistanceXZ puts the current one
                    // within a squared length of 0.001.
                    if (0.001f > GMath.GetDistanceXZ(m_vMoveTarget, position).sqrMagnitude)
                    {
                        m_vMoveTarget = UpdateMoving(vBeginPrevPos, vBeginPrevPos + m_vMoveDir * fMoveSpeed, rotation, inputMoveSpeed, m_fSyncDiff, true);
                    }
                }
            }
            
            Vector3 vDir = GMath.GetDistanceXZ(m_vMoveTarget, position).normalized;
            if (0.001f <= vDir.sqrMagnitude)
            {
                bool bChangeDir = false;
                // Steps toward the move target with the possibly stretched frame time; the base
                // UpdateMoving never overshoots the target.
                position = UpdateMoving(vBeginPrevPos, m_vMoveTarget, rotation, inputMoveSpeed, fDeltaTime, true, out bChangeDir);
                if (true == enabledRotation && true == autoRotate)
                {
                    // Turns only while a move direction exists, so a stopped object keeps its
                    // facing.
                    if (0.001f <= m_vMoveDir.sqrMagnitude)
                    {
                        rotation = UpdateRotation(rotation, vDir, rotationSpeed);
                    }
                }
            }
        }
    }

    public virtual void Destroy()
    {
        m_queueData.Clear();
        m_hashRPC.Clear();
    }

    /// <summary>
    /// Stops all pending motion: clears the directions, the timer and the queue, and pins the move
    /// and disconnect targets to the current position.
    /// </summary>
    public void ResetPos()
    {
        inputMoveDir = Vector3.zero;
        m_vMoveDir = Vector3.zero;
        m_vChangeDir = Vector3.zero;
        m_fChangeDirTime = 0f;
        m_vMoveTarget = position;
        m_vDisconnectTarget = m_vMoveTarget;
        m_listMoveDir.Clear();
    }

    /// <summary>
    /// Cancels an arc move by collapsing it onto the current position; duration and height keep
    /// their old values.
    /// </summary>
    public void ResetTargetPos()
    {
        m_IsTargetPos = false;
        m_vTargetBeginPos = position;
        m_vTargetEndPos = m_vTargetBeginPos;
        m_fTargetTime = 0f;
        m_nTargetPriority = 0;
    }

    // 갱신시간 , 도착지점 , 도착까지 시간, 최고높이, 우선순위
    public bool SetTargetPos(int timestamp, Vector3 pos, float duration, float maxHeight, int priority)
    {
        // 넉백중.
        if (true == m_IsTargetPos)
        {
            // 우선순위 체크.
            if (priority < m_nTargetPriority)
            {
                // A running arc can only be replaced by an equal or higher priority; a lower one
                // is rejected with false.
                return false;
            }
        }
        // Recorded even for instant moves, so that ReadPhotonSerializeView ignores older
        // serialized movement.
        m_nTargetMoveTimestamp = timestamp;

        // 특정시간의 경우는 즉시 이동한다.
        if (true == Mathf.Approximately(duration, 0f))
        {
            // A duration of about zero teleports the object and ends any running arc.
            position = pos;
            m_IsTargetPos = false;
        }
        else
        {
            // Starts the arc from where the object is now.
            m_vTargetBeginPos = position;
            m_vTargetEndPos = pos;
            m_fTargetMaxHeight = maxHeight;
            m_fTargetDuration = duration;
            m_fTargetTime = 0f;
            m_nTargetPriority = priority;
            m_IsTargetPos = true;
        }
        ResetPos();
        return true;
    }

    public void SetTargetPos(int timestamp, Vector3 pos, Vector3 target, float duration, float maxHeight, int priority, float time)
    {
        // This overload never interrupts a running arc, whatever the priority.
        if (true == m_IsTargetPos)
        {
            return;
        }
        m_nTargetMoveTimestamp = timestamp;
        m_vTargetBeginPos = pos;
        m_vTargetEndPos = target;
        m_fTargetMaxHeight = maxHeight;
        m_fTargetDuration = duration;
        // The starting elapsed time lets a receiver join mid-arc: time 0.2 with duration 0.5
        // starts at ratio 0.4. The position is set by the next Update, not here.
        m_fTargetTime = time;
        m_nTargetPriority = priority;
        m_IsTargetPos = true;
        ResetPos();
    }
    
    void OnPhotonInstantiate()
    {
        GSingletonPun<GPhotonManager>.Inst.AddPhotonInstantiate(this);
    }

    public virtual void OnProcess(object[] data)
    {
    }

    public Vector3 UpdateMoving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision)
    {
        bool bOut = false;
        return UpdateMoving(now, target, rot, moveSpeed, deltaTime, checkCollision, out bOut);
    }

    public virtual Vector3 UpdateMoving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir)
    {
        // Moves straight toward the target by speed times deltaTime, capped at the remaining
        // distance. Distance 0.3, speed 5 and deltaTime 0.1 give min(0.5, 0.3), which lands on the
        // target. rot and checkCollision are unused here, and changeDir is always false.
        Vector3 vDirection = target - now;
        float fDistance = vDirection.magnitude;
        float fMoveDist = moveSpeed * deltaTime;
        fMoveDist = Mathf.Min(fMoveDist, fDistance);

        changeDir = false;

        return now + vDirection.normalized * fMoveDist;
    }

    // 갱신시간 체크
    protected void _UpdateSyncTime()
    {
        if (0f < m_fSyncTime)
        {
            // The first call only records the time, so m_fSyncDiff stays zero until a second
            // update.
            m_fSyncDiff = Time.unscaledTime - m_fSyncTime;
        }
        m_fSyncTime = Time.unscaledTime;
    }

    protected virtual bool _IsEnabledMoving()
    {
        return true;
    }

    private void _UpdateChangeDirTime()
    {
        if (true == Mathf.Approximately(m_fChangeDirTime, 0f) && 0 < m_listMoveDir.Count)
        {
            // The delay is half of the larger of the send interval in ms and the ping, in seconds,
            // plus one frame; sendRate 20 and ping 120 give 0.06 s.
            float fPing = Mathf.Max(1000 / PhotonNetwork.sendRate, ping) / 1000f * 0.5f;
            // 다음 쿼리까지 대기시간은 ping / 2 + 의도한 계산시간.
            m_fChangeDirTime = fPing + GDateTime.smoothDeltaTime;
            if (0.001f > m_listMoveDir[0].sqrMagnitude)
            {
                // A queued stop waits 6% longer, which adds 0.0036 s in that example.
                m_fChangeDirTime += fPing * 0.06f;
            }
        }
    }

    private void _UpdateLocalData()
    {
        ping = PhotonNetwork.networkingPeer.RoundTripTime;

        if (false == enabledSync)
        {
            return;
        }

        if (true == m_IsTargetPos)
        {
            return;
        }
        _UpdateSyncTime();

        // 별도 처리가 없는경우 방향을 바꿀시 현재 방향으로 다시 바꿔준다.
        // 네트워크 딜레이 때문에 정지한 경우 정지상태로 바꿔달라는 신호를 보내기 위해.
        if (m_vChangeDir != inputMoveDir)
        {
            m_vChangeDir = inputMoveDir;
            // With two entries queued, the newest input replaces the last one instead of growing
            // the queue.
            if (1 < m_listMoveDir.Count)
            {
                m_listMoveDir[m_listMoveDir.Count - 1] = m_vChangeDir;
            }
            else
            {
                m_listMoveDir.Add(m_vChangeDir);
            }
        }
        
        if (true == connected)
        {
            if (0 < m_listMoveDir.Count)
            {
                // Half a second ahead, at the current input speed, along the direction that will
                // apply next.
                m_vDisconnectTarget = position + m_listMoveDir[0] * inputMoveSpeed * 0.5f;
            }
            else
            {
                m_vDisconnectTarget = position + m_vMoveDir * inputMoveSpeed * 0.5f;
            }
        }        
    }

    public void SendRPCData(string methodName, PhotonTargets target, params object[] parameters)
    {
        // Every custom RPC travels through OnRPCData as a method name plus packed arguments.
        photonView.RPC("OnRPCData", target, methodName, parameters);
    }

    [PunRPC]
    protected void OnRPCData(string rpcMethodName, object[] data)
    {
        // Messages are handled only once the local player object is syncing; before that they go
        // to the replay queue.
        if (null != GSingletonPun<GPhotonManager>.Inst.objMyPlayer && true == GSingletonPun<GPhotonManager>.Inst.objMyPlayer.enabledSync)
        {
            if (false == string.IsNullOrEmpty(rpcMethodName))
			{
				System.Reflection.MethodInfo method = null;
                if (false == m_hashRPC.TryGetValue(rpcMethodName, out method))
				{
					// Resolves the name over public and non-public instance methods. Accessors,
					// operators, generic definitions and methods declared outside GPhotonObject
					// and its subclasses are refused, and the result is cached even when null.
					method = GetType().GetMethod(rpcMethodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    if (null != method && (method.IsSpecialName || method.IsGenericMethodDefinition || false == typeof(GPhotonObject).IsAssignableFrom(method.DeclaringType)))
                    {
                        method = null;
                    }
                    m_hashRPC.Add(rpcMethodName, method);
				}
                if (null != method)
				{
					method.Invoke(this, data);
				}
			}
			else
			{
                // An empty method name hands the data to OnProcess.
                OnProcess(data);
			}
        }
		else
		{
        	// The manager decides per method name whether an early RPC is kept; otherwise the RPC
        	// is dropped.
        	if (true == GSingletonPun<GPhotonManager>.Inst.EnqueueRPC(rpcMethodName))
			{
				S_SyncData syncData;
				syncData.strRpcMethodName = rpcMethodName;
				syncData.data = data;
				m_queueData.Enqueue(syncData);
			}        
		}
    }

    public void SendRPCRoomData(int senderID)
    {
        // In a room with other players, a disconnected local player does not answer.
        if (1 < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length && false == GSingletonPun<GPhotonManager>.Inst.objMyPlayer.connected)
        {
            return;
        }
        string strRoomData = string.Empty;
        byte[] data = null;
        // The snapshot is included only when roomUpdateTimestamp is nonzero and a provider
        // callback is set; otherwise the reply carries null data.
        if (0 != GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp && null != GPhotonManager.callbackRPCRoomDataReq)
        {
            strRoomData = GPhotonManager.callbackRPCRoomDataReq();
            data = GCompress.Encoding(System.Text.Encoding.ASCII.GetBytes(strRoomData));
        }
        PhotonPlayer playerData = GSingletonPun<GPhotonManager>.Inst.GetPlayerData(senderID);
        // The reply goes only to the player who asked.
        photonView.RPC("OnRPCRoomData", playerData, data);
    }

    [PunRPC]
    public void OnRPCRoomData(byte[] data)
    {
		// The snapshot is applied once; later replies are ignored.
		if (true == GSingletonPun<GPhotonManager>.Inst.recvRoomData)
		{
			return;
		}

        string strRoomData = string.Empty;
        if (null != data && 0 < data.Length)
        {
            strRoomData = System.Text.Encoding.ASCII.GetString(GCompress.Decoding(data));
        }
        if (false == string.IsNullOrEmpty(strRoomData) && null != GPhotonManager.callbackRPCRoomData)
        {
            GPhotonManager.callbackRPCRoomData(strRoomData);
        }

        // 동기화 작업 이후에 저장되있던 값을 처리해준다.
        for (int i = 0; i < GSingletonPun<GPhotonManager>.Inst.roomPlayerList.Length; ++i)
        {
            // Replays each room player's queued RPCs in arrival order now that the snapshot is
            // applied.
            GPhotonObject objPlayer = GSingletonPun<GPhotonManager>.Inst.GetPlayerObject(GSingletonPun<GPhotonManager>.Inst.roomPlayerList[i].ID);
            while (0 < objPlayer.m_queueData.Count)
            {
                S_SyncData syncData = objPlayer.m_queueData.Dequeue();
                objPlayer.OnRPCData(syncData.strRpcMethodName, syncData.data);
            }
        }
		GSingletonPun<GPhotonManager>.Inst.recvRoomData = true;
    }

	public void SendRPCInstantiate(string prefab, PunTeams.Team team, object[] data)
    {
        // Buffered through the server, so players who join later also receive the spawn request,
        // tagged with this view's owner id.
        photonView.RPC("OnRPCInstantiate", PhotonTargets.AllBufferedViaServer, photonView.ownerId, prefab, team, data);
    }

    [PunRPC]
    protected void OnRPCInstantiate(int senderID, string prefab, PunTeams.Team team, object[] data)
    {
		InstantiateDone = true;
        if (null != GPhotonManager.callbackRPCInstantiate)
        {
            GPhotonManager.callbackRPCInstantiate(senderID, prefab, team, data);
        }
	}

	public void SendRPCLoadingState(float progress)
	{
		// loadingState changes only when the RPC comes back, which PhotonTargets.All includes;
		// once it reaches 1, no more updates are sent.
		if (1f <= loadingState)
		{
			return;
		}
		// Intermediate progress is unbuffered, while the final value is buffered so late joiners
		// see loading as complete.
		photonView.RPC("OnRPCLoadingState", 1f > progress ? PhotonTargets.All : PhotonTargets.AllBuffered, progress);
	}

	[PunRPC]
	protected void OnRPCLoadingState(float progress)
	{
		loadingState = progress;
	}

    public virtual bool WritePhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
    {
        // 핑 전송
        stream.SendNext(ping);
        stream.SendNext(enabledSync);
        if (true == enabledSync)
        {
            // Receivers treat the object as stationary during arcs, while moving is disabled, or
            // while it is a moving obstacle.
            bool bEnabledMoving = true == enabledMoving && false == isTargetPos && false == movingObstacle;
            // Sends the direction that will apply next rather than the current one, so peers
            // anticipate the owner's delay.
            Vector3 vMoveDir = (0 < m_listMoveDir.Count) ? m_listMoveDir[0] : m_vMoveDir;
            // Field order here must match the reads in ReadPhotonSerializeView exactly.
            stream.SendNext(GSingletonPun<GPhotonManager>.Inst.timeStamp);
            stream.SendNext(bEnabledMoving);
            stream.SendNext(position);
            stream.SendNext(rotation);
            stream.SendNext(vMoveDir);
            stream.SendNext(inputMoveSpeed);
            stream.SendNext(m_vDisconnectTarget);
        }
		return enabledSync;
    }
	
    public virtual bool ReadPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
    {
        ping = (int)stream.ReceiveNext();
        enabledSync = (bool)stream.ReceiveNext();
        if (true == enabledSync)
        {
            int nTimestamp = (int)stream.ReceiveNext();
            bool bEnableMoving = (bool)stream.ReceiveNext();
            Vector3 vPosition = (Vector3)stream.ReceiveNext();
            Quaternion quatRot = (Quaternion)stream.ReceiveNext();
            Vector3 vDir = (Vector3)stream.ReceiveNext();
            float fMoveSpeed = (float)stream.ReceiveNext();
            Vector3 vDisconnectTarget = (Vector3)stream.ReceiveNext();

            // 넉백상태인지 체크.
            if (nTimestamp < m_nTargetMoveTimestamp)
            {
                // A state stamped before the last SetTargetPos predates that move and is not
                // applied as movement.
                bEnableMoving = false;
            }
            _UpdateSyncTime();

            if (true == bEnableMoving && false == m_IsTargetPos)
            {
                // The first packet after syncing starts has no known interval, so the copy snaps
                // to it.
                if (true == Mathf.Approximately(m_fSyncDiff, 0f))
                {
                    position = vPosition;
                    rotation = quatRot;
                }
                else
                {
                    // 가속 처리.
                    float fSpeedUp = m_fSyncDiff - (m_fSyncDiff / 0.05f * 0.01f);

                    // fSpeedUp is 80% of the sync interval, so 0.1 s gives 0.08 s. The projection
                    // starts at the received position and follows this copy's previous direction.
                    Vector3 vBeginPrevPosition = position;
                    float fMoveDist = fMoveSpeed * fSpeedUp;
                    Vector3 vSpeedUpTargetPos = UpdateMoving(vPosition, vPosition + m_vMoveDir * fMoveDist, quatRot, fMoveSpeed, fSpeedUp, true);
                    // Correction applies only while this copy already had a direction. A remote
                    // stop targets the projected point, a new direction extends it along that
                    // direction, and the same direction leaves the target unchanged.
                    if (0.001f <= m_vMoveDir.sqrMagnitude)
                    {
                        // 내 이동방향이 있을 경우에만 보정을 해준다.
                        if (0.001f > vDir.sqrMagnitude)
                        {
                            // 받은 정보가 정지상태일 경우에 별도의 처리가 필요 없다.
                            m_vMoveTarget = vSpeedUpTargetPos;
                        }
                        else if (0.001f <= (m_vMoveDir - vDir).sqrMagnitude)
                        {
                            // 받은 정보가 정지상태가 아닐경우 방향 비교를 한다.
                            m_vMoveTarget = UpdateMoving(vSpeedUpTargetPos, vSpeedUpTargetPos + vDir * fMoveDist, quatRot, fMoveSpeed, fSpeedUp, true);
                        }
                    }
                    else
                    {
                        if (0.001f <= vDir.sqrMagnitude)
                        {
                            // Starting from rest, the copy moves toward where the remote object
                            // will be after fSpeedUp.
                            m_vMoveTarget = UpdateMoving(vPosition, vPosition + vDir * fMoveDist, quatRot, fMoveSpeed, fSpeedUp, true);
                        }
                        else
                        {
                            // Both sides are stopped, so the copy goes to the received position
                            // and takes its rotation.
                            m_vMoveTarget = vPosition;
                            rotation = quatRot;
                        }
                    }
                    
                    // 보정 로직
                    Vector3 vDist = vSpeedUpTargetPos - vBeginPrevPosition;
                    float fDist = vDist.magnitude;
                    float fMaxDist = 0.5f;
                    // 받은 정보와의 거리차이 계산.
                    if (fMaxDist <= fDist)
                    {
                        // A gap beyond teleportDistance snaps to the received state; a
                        // non-positive teleportDistance disables snapping.
                        if (0f < teleportDistance && fDist > teleportDistance)
                        {
                            m_vMoveTarget = vPosition;
                            position = vPosition;
                            rotation = quatRot;
                        }
                        else
                        {
                            // Smaller gaps become catch-up time for Update; a gap of 1.5 at speed
                            // 5 gives (1.5 - 0.5) / 5 = 0.2 s.
                            m_fSyncDeltaTime = (fDist - fMaxDist) / fMoveSpeed;
                        }
                    }
                    else
                    {
                        // Gaps under 0.5 cancel any pending catch-up.
                        m_fSyncDeltaTime = 0f;
                    }
                }
            }

            // 데이터 설정.
            m_qRotate = quatRot;
            // Stored even when movement was suppressed, so the next packet compares against this
            // direction.
            m_vMoveDir = vDir;
            inputMoveDir = vDir;
            inputMoveSpeed = fMoveSpeed;
            m_vDisconnectTarget = vDisconnectTarget;
        }
		return enabledSync;
    }

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)    
    {
        if (true == stream.isWriting)
        {
            // The owner updates its direction queue and timer just before writing, so the sent
            // direction is current.
            _UpdateLocalData();
            _UpdateChangeDirTime();
            WritePhotonSerializeView(stream, pmi);
        }
        else
        {
            ReadPhotonSerializeView(stream, pmi);
        }
    }

    public static Quaternion UpdateRotation(Quaternion rot, Vector3 dir, float speed)
    {
        dir.y = 0f;
        if (0.001f > dir.sqrMagnitude)
        {
            return rot;
        }

        float deltaTime = GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE;
        Quaternion qDirRot = Quaternion.LookRotation(dir, Vector3.up);
        // The quaternion dot lies in -1..1, so the turn rate scales by pi minus the dot. Dot 1,
        // speed 10 and a 0.016 s frame give a ratio of about 0.17, and Lerp clamps the ratio at 1.
        float fRatio = deltaTime * ((Mathf.PI - Quaternion.Dot(rot, qDirRot)) * speed / 2);
        return Quaternion.Lerp(rot, qDirRot, fRatio);
    }
}
