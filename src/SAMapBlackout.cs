/*
 * Runs a six-room map laid out as a 3-by-2 grid in which the doors between rooms close one at a
 * time on a timer until rooms are sealed off. Awake builds the room data with shared doors. Init
 * binds the scene's room, background, hide and door objects to slots indexed x + y * 3 and replays
 * door closes that arrived early. Each Update fades every room except the target player's and
 * flags players for hiding. The master client also picks the next door and its close time, and any
 * client holding a selection closes that door when its timestamp passes, removes or respawns
 * weapon items and reports players caught in a sealed room. GetData, SetData and SetCloseDoorData
 * carry door states and the selection between clients, and callbacks report notices, closes and
 * reopenings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Init, SetCloseDoor and the room queries all read m_room, which only Awake fills.
/// </summary>
public class SAMapBlackout : SAMap {
    /// <summary>
    /// Door sides used as indexes into the four-slot door arrays; Total gives the array length and
    /// also marks a room whose random door side has not been picked yet.
    /// </summary>
    public enum E_DIR {
        Left,
        Right,
        Top,
        Bottom,
        Total
    }

    /// <summary>
    /// Scene objects for one room slot, filled by Init. goDoor holds the visible door objects by
    /// E_DIR, and a door between two rooms is the same GameObject in both rooms' arrays; an active
    /// door object means that door is closed.
    /// </summary>
    public class S_RoomObject {
        /// <summary>
        /// 배경 UI
        /// </summary>
        public GameObject goBG;

        /// <summary>
        /// 맵 배경
        /// </summary>
        public GameObject goRoom;

        /// <summary>
        /// 벽
        /// </summary>
        public GameObject[] goDoor = new GameObject[(int)E_DIR.Total];

        /// <summary>
        /// 알파값으로 숨겨지는 객체
        /// </summary>
        public SAObject objHide;
    }

    /// <summary>
    /// Open or closed state of one door; one S_Door instance is shared by the two rooms it
    /// connects, so closing it lowers the open count of both rooms.
    /// </summary>
    public class S_Door {
        private GCryptValue<bool> m_cvIsOpen = new GCryptValue<bool>();
        public bool isOpen {
            get { return m_cvIsOpen.value; }
            set { m_cvIsOpen.value = value; }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public S_Door() {
            // Every door starts open, which is why Init hides all door objects.
            isOpen = true;
        }
    }

    /// <summary>
    /// Logical state of one grid cell at column x (0 to 2) and row y (0 or 1); door slots facing
    /// the grid edge stay null.
    /// </summary>
    public class S_Room {
        private GCryptValue<int> m_cvX = new GCryptValue<int>();
        public int x {
            get { return m_cvX.value; }
            set { m_cvX.value = value; }
        }

        private GCryptValue<int> m_cvY = new GCryptValue<int>();
        public int y {
            get { return m_cvY.value; }
            set { m_cvY.value = value; }
        }

        private GCryptValue<E_DIR> m_cvDirRandom = new GCryptValue<E_DIR>();
        public E_DIR dirRandom {
            get { return m_cvDirRandom.value; }
            set { m_cvDirRandom.value = value; }
        }

        /// <summary>
        /// 문
        /// </summary>
        public S_Door[] door = null;

        /// <summary>
        /// 인덱스 값
        /// </summary>
        public int index {
            // Row-major index into the six-slot arrays, e.g. x = 2, y = 1 gives 5.
            get { return x + y * 3; }
        }

        /// <summary>
        /// 모든 문이 닫혀있는지 체크
        /// </summary>
        public bool allCloseDoor {
            // Null slots at the grid edge are skipped, so a room counts as closed once all of its
            // existing doors are closed.
            get {
                for (int i = 0; i < door.Length; ++i) {
                    if (null == door[i]) continue;
                    if (door[i].isOpen) return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 열려있는 문 개수
        /// </summary>
        public int openDoorCount {
            get {
                int count = 0;
                for (int i = 0; i < door.Length; ++i) {
                    if (null == door[i]) continue;
                    if (door[i].isOpen) count++;
                }
                return count;
            }
        }

        /// <summary>
        /// 랜덤으로 선택된 열려있는 문
        /// </summary>
        public S_Door randomOpenDoor {
            // Collects the sides of the open doors into the per-room scratch list, picks one with
            // UnityEngine.Random, records that side in dirRandom for the caller to read, and
            // returns the shared door. Reading it needs openDoorCount above zero, which
            // _GetSelCloseDoor ensures by only choosing rooms with the smallest positive count.
            get {
                listRandom.Clear();
                for (int i = 0; i < door.Length; ++i) {
                    if (null == door[i]) continue;
                    if (door[i].isOpen) listRandom.Add(i);
                }
                int random = UnityEngine.Random.Range(0, listRandom.Count);
                dirRandom = (E_DIR)listRandom[random];
                return door[listRandom[random]];
            }
        }

        /// <summary>
        /// 생성자
        /// </summary>
        public S_Room() {
            x = 0;
            y = 0;
            // Four slots, one per E_DIR side; Awake fills them or links them to a neighbour's
            // door.
            door = new S_Door[(int)E_DIR.Total];
            dirRandom = E_DIR.Total;
            listRandom = new List<int>();
        }

        /// <summary>
        /// 임시 저장 리스트
        /// </summary>
        private List<int> listRandom = null;
    }

    /// <summary>
    /// 선택된 닫히는 문
    /// </summary>
    private S_Door m_stSelectDoor = null;
    /// <summary>
    /// m_roomObject and m_room both have six slots indexed by x + y * 3; m_roomObject entries stay
    /// null until Init binds the scene objects.
    /// </summary>
    public S_RoomObject[] roomObject {
        get { return m_roomObject; }
    }
    public S_Room[] room {
        get { return m_room; }
    }
    public S_Door selectDoor {
        get { return m_stSelectDoor; }
    }

    /// <summary>
    /// 선택된 닫히는 방
    /// </summary>
    private S_Room m_stSelectRoom = null;
    public S_Room selectRoom {
        get { return m_stSelectRoom; }
    }

    /// <summary>
    /// 열려있는 랜덤 문 시드값
    /// </summary>
    private int randomSeed {
        // Seed the master client passes to UnityEngine.Random before choosing a door: the room
        // update timestamp plus the current timestamp divided by 25000 with integer division, so
        // the seed only changes once every 25000 timestamp units; a timestamp of 60000 adds 2.
        get {
            int roomUpdateTimestamp = GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp;
            int timeStamp = GSingletonPun<GPhotonManager>.Inst.timeStamp / 25000;
            return roomUpdateTimestamp + timeStamp;
        }
    }

    /// <summary>
    /// 닫히는 문 선택되는 시간
    /// </summary>
    public int closeRoomTimestamp {
        get { return m_cvCloseTimestamp.value; }
        set {
            m_cvCloseTimestamp.value = value;
            // The notice begins 10000 timestamp units before the close, e.g. a close at 80000
            // gives a notice at 70000.
            noticeTimestamp = value - 10000;
        }
    }
    private GCryptValue<int> m_cvCloseTimestamp = new GCryptValue<int>();

    /// <summary>
    /// 선택된 방이 닫히는지 체크
    /// </summary>
    public bool closeRoom {
        // True when the selected room has at most one open door, so closing the selected door
        // leaves it fully closed; it indexes m_room with selectRoomIndex, so a selection has to be
        // set.
        get { return 1 >= m_room[selectRoomIndex].openDoorCount; }
    }

    /// <summary>
    /// 공지용 시간
    /// </summary>
    public int noticeTimestamp {
        get { return m_cvNoticeTimestamp.value; }
        set { m_cvNoticeTimestamp.value = value; }
    }
    private GCryptValue<int> m_cvNoticeTimestamp = new GCryptValue<int>();

    /// <summary>
    /// 닫히는 방 선택된 인덱스 값
    /// </summary>
    public int selectRoomIndex {
        get { return m_cvSelectRoomIndex.value; }
        set { m_cvSelectRoomIndex.value = value; }
    }
    private GCryptValue<int> m_cvSelectRoomIndex = new GCryptValue<int>();

    /// <summary>
    /// 닫히는 문 선택된 인덱스 값
    /// </summary>
    public int selectDoorIndex {
        get { return m_cvSelectDoorIndex.value; }
        set { m_cvSelectDoorIndex.value = value; }
    }
    private GCryptValue<int> m_cvSelectDoorIndex = new GCryptValue<int>();

    /// <summary>
    /// 마지막에 닫히는 방 선택된 인덱스 값
    /// </summary>
    public int lastRoomIndex {
        get { return m_cvLastRoomIndex.value; }
        set { m_cvLastRoomIndex.value = value; }
    }
    private GCryptValue<int> m_cvLastRoomIndex = new GCryptValue<int>();

    /// <summary>
    /// 마지막에 닫히는 문 인덱스 값
    /// </summary>
    public int lastDoorIndex {
        get { return m_cvLastDoorIndex.value; }
        set { m_cvLastDoorIndex.value = value; }
    }
    private GCryptValue<int> m_cvLastDoorIndex = new GCryptValue<int>();

    /// <summary>
    /// 마지막에 닫히는 타임스템프 값
    /// </summary>
    public int lastCloseTimestamp {
        get { return m_cvLastCloseTimestamp.value; }
        set { m_cvLastCloseTimestamp.value = value; }
    }
    private GCryptValue<int> m_cvLastCloseTimestamp = new GCryptValue<int>();

    /// <summary>
    /// 마지막 문인 경우 true
    /// </summary>
    public bool allCloseRoom {
        get { return m_cvAllCloseRoom.value; }
        set { m_cvAllCloseRoom.value = value; }
    }
    private GCryptValue<bool> m_cvAllCloseRoom = new GCryptValue<bool>();

    /// <summary>
    /// 선택된 방의 파티클
    /// </summary>
    public SAMapObjectCloseRoomFX selectObjCloseRoomFX {
        // Indexes the effect list with selectRoomIndex, that is, the child at that position under
        // the effect root as collected in Awake.
        get { return m_listCloseRoomFx[selectRoomIndex]; }
    }

    /// <summary>
    /// 공지 중인 닫히는 방 인덱스 (없으면 -1)
    /// </summary>
    public int noticeRoomIndex {
        // Returns the selected room's index only while that room is down to its last open door and
        // the notice time has arrived, otherwise -1; SetCloseRoom compares against this to bring a
        // pending close forward.
        get {
            if (null != m_stSelectRoom && 1 >= m_stSelectRoom.openDoorCount) {
                int currentTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
                if (noticeTimestamp <= currentTimestamp) return m_stSelectRoom.index;
            }
            return -1;
        }
    }

    /// <summary>
    /// 모든 문이 닫힌 방 개수
    /// </summary>
    public int closeRoomCount {
        // Counts rooms with no open door; a count equal to m_room.Length means every room is
        // closed, which GetAllCloseLastRoomIndex and CheckCloseRoomCloseDoor test.
        get {
            int count = 0;
            for (int i = 0; i < m_room.Length; ++i) {
                if (m_room[i].allCloseDoor) count++;
            }
            return count;
        }
    }

    /// <summary>
    /// 레이어
    /// </summary>
    private int m_nLayerRoom = 0;

    /// <summary>
    /// 충돌체별 방 인덱스
    /// </summary>
    private Dictionary<Collider, int> m_hashColRoom = new Dictionary<Collider, int>();

    /// <summary>
    /// 방 객체가 없어 예약된 닫힌 문
    /// </summary>
    private Dictionary<int, List<int>> m_hashCloseDoorReserve = new Dictionary<int, List<int>>();

    /// <summary>
    /// 맵배열
    /// </summary>
    private S_RoomObject[] m_roomObject = new S_RoomObject[6];

    /// <summary>
    /// 방배열
    /// </summary>
    private S_Room[] m_room = new S_Room[6];

    /// <summary>
    /// 문을 닫을 수 있는 리스트
    /// </summary>
    private List<S_Room> m_listCloseDoor = new List<S_Room>();

    /// <summary>
    /// 닫히는 방에서 무기 랜덤 생성용 임시 리스트
    /// </summary>
    private GList<int> m_listRespawnWeaponItem = new GList<int>();

    /// <summary>
    /// 파티클
    /// </summary>
    private GameObject m_goCloseRoomFX = null;

    /// <summary>
    /// 파티클 컴포넌트 저장
    /// </summary>
    private List<SAMapObjectCloseRoomFX> m_listCloseRoomFx = new List<SAMapObjectCloseRoomFX>();

    /// <summary>
    /// 문닫힘 UI 처리시 호출되는 콜백 함수
    /// </summary>
    public Action<int, int, bool> callbackCloseDoor { get; set; }

    /// <summary>
    /// 문닫힘 UI 전 공지시 호출되는 콜백 함수
    /// </summary>
    public Action<int, int, bool, int> callbackCloseDoorNotice { get; set; }

    /// <summary>
    /// 문열림 조건이 되었을 경우 콜백 함수
    /// </summary>
    public Action<int, int> callbackOpenDoor { get; set; }

    /// <summary>
    /// 배치된 방의 위치
    /// </summary>
    private List<int> m_listRoomRandomPosTable = new List<int>();

    /// <summary>
    /// 생성자
    /// </summary>
    public SAMapBlackout() {
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Awake() {
        base.Awake();

        // Bit mask for the Room layer, used by every downward raycast in this class.
        m_nLayerRoom = 1 << LayerMask.NameToLayer("Room");
        // -1 in the selection indexes means no door is chosen.
        selectRoomIndex = -1;
        selectDoorIndex = -1;

        // Builds six rooms in row-major order: i = 4 gives x = 1, y = 1.
        for (int i = 0; i < 6; ++i) {
            // 방
            m_room[i] = new S_Room();
            m_room[i].x = i % 3;
            m_room[i].y = i / 3;
        }

        // Links doors in ascending index order, so the room on the left (index - 1) and the room
        // above (index - 3) already own their Right and Bottom doors when this room copies them as
        // its Left and Top. Only rooms with a right neighbour create a Right door and only the top
        // row creates Bottom doors, giving seven shared doors; room 4 gets Left from room 3, a new
        // Right, and Top from room 1.
        for (int i = 0; i < m_room.Length; ++i) {
            // left 문 연결
            if (0 <= (m_room[i].x - 1)) m_room[i].door[(int)E_DIR.Left] = m_room[(m_room[i].x - 1) + (m_room[i].y * 3)].door[(int)E_DIR.Right];

            // right 문 연결
            if (3 > (m_room[i].x + 1)) m_room[i].door[(int)E_DIR.Right] = new S_Door();

            // top 문 연결
            if (0 <= (m_room[i].y - 1)) m_room[i].door[(int)E_DIR.Top] = m_room[(m_room[i].x) + ((m_room[i].y - 1) * 3)].door[(int)E_DIR.Bottom];

            // bottom 문 연결
            if (2 > (m_room[i].y + 1)) m_room[i].door[(int)E_DIR.Bottom] = new S_Door();
        }

        // 파티클 객체 생성
        m_listCloseRoomFx.Clear();
        // Takes the close-room effect prefab from the pool under tmCache; each child's
        // SAMapObjectCloseRoomFX is disabled and stored in child order so selectObjCloseRoomFX can
        // index them by room.
        if (null != (m_goCloseRoomFX = GSingletonMono<SAPlayManager>.Inst.pool.Add(GSingletonMono<SAPlayManager>.Inst.csvMap.prefabCloseRoomFX.value, false, tmCache))) {
            Transform tmParticleRoot = m_goCloseRoomFX.transform;
            tmParticleRoot.localPosition = Vector3.zero;
            tmParticleRoot.localRotation = Quaternion.identity;
            tmParticleRoot.localScale = Vector3.one;
            for (int i = 0; i < tmParticleRoot.childCount; ++i) {
                Transform tmParticle = tmParticleRoot.GetChild(i);
                SAMapObjectCloseRoomFX objCloseRoomFX = tmParticle.GetComponent<SAMapObjectCloseRoomFX>();
                objCloseRoomFX.enabled = false;
                m_listCloseRoomFx.Add(objCloseRoomFX);
            }
            m_goCloseRoomFX.SetActive(true);
        }

        // No door has been closed yet, so RestoreRoom does nothing until a close is recorded.
        lastRoomIndex = -1;
        lastDoorIndex = -1;
        lastCloseTimestamp = 0;
    }

    /// <summary>
    /// 업데이트
    /// </summary>
    public override void Update() {
        base.Update();

        // 룸이 아닌 경우 체크 할 필요 없음
        if (!GSingletonPun<GPhotonManager>.Inst.inRoom) return;

        // 게임 종료 상황일때
        if (GSingletonMono<SAPlayManager>.Inst.gameOver && (GSingletonMono<SAPlayManager>.Inst.deathTimeCount >= (GSingletonMono<SAPlayManager>.Inst.playerJoinCount - 1))) return;

        // 타겟이 같은 방에 있지 않은 경우 방 배경 1으로 낮추기
        if (null != GSingletonMono<SAPlayManager>.Inst.objPlayerTarget) {
            // The hide object of the room under the target player fades toward alpha 0 while every
            // other bound room's hide object fades toward 1.
            SAMapBlackout.S_RoomObject stSelectRoomObject = GetRoomObject(GSingletonMono<SAPlayManager>.Inst.objPlayerTarget.tmCache.position);

            // Null slots are rooms whose scene objects are not bound. A background goes inactive
            // only once its hide object's alpha has actually reached about 1, not when the target
            // is set, so it stays visible during the fade.
            for (int i = 0; i < m_roomObject.Length; ++i) {
                if (null == m_roomObject[i]) continue;

                // 선택한 방
                if (m_roomObject[i] == stSelectRoomObject) m_roomObject[i].objHide.alphaTarget = 0.0f;
                // 다른 방
                else m_roomObject[i].objHide.alphaTarget = 1.0f;

                // 방 배경
                if (true == Mathf.Approximately(m_roomObject[i].objHide.alpha, 1.0f)) m_roomObject[i].goBG.SetActive(false);
                else m_roomObject[i].goBG.SetActive(true);
            }
        }

        // 객체별 알파 업데이트
        foreach (KeyValuePair<int, SAObjectPlayer> kvp in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
            if (null == kvp.Value) continue;

            // Each player's roomHide follows whether its room is currently covered; a player over
            // no room is left unchanged because GetRoomObject returns null.
            SAMapBlackout.S_RoomObject stRoomObject = GetRoomObject(kvp.Value.tmCache.position);
            SetRoomHideObject(stRoomObject, kvp.Value);
        }

        // 방장인 경우만 닫히는 문 선택
        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient && GSingletonMono<SAPlayFuncManager>.Inst.enableCloseRoomTime) {
            // Captures allCloseRoom before this pass can change it; while it is true the master
            // picks no further door.
            bool checkAllCloseRoom = allCloseRoom;
            // 선택된 문이 없다면
            if (null == m_stSelectDoor && !checkAllCloseRoom) {
                // 랜덤 시드값 설정
                UnityEngine.Random.InitState(randomSeed);

                // 닫히는 문 선택
                if (null == (m_stSelectDoor = _GetSelCloseDoor())) {
                    // No room has an open door: the selection is cleared, the close time is pushed
                    // to int.MaxValue and allCloseRoom is set.
                    closeRoomTimestamp = int.MaxValue;
                    selectRoomIndex = -1;
                    selectDoorIndex = -1;
                    allCloseRoom = true;
                }
                else {
                    // Range with ints excludes 35, so the close falls 25000 to 34000 units after
                    // now; a roll of 30 at timestamp 50000 gives a close at 80000 and a notice at
                    // 70000.
                    closeRoomTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + (UnityEngine.Random.Range(25, 35) * 1000);
                    selectRoomIndex = m_stSelectRoom.index;
                    // dirRandom was set by randomOpenDoor inside _GetSelCloseDoor, so it is the
                    // chosen door's side within the chosen room.
                    selectDoorIndex = (int)m_stSelectRoom.dirRandom;
                    allCloseRoom = false;
                }

                // 모든 방이 닫힌 상태가 아니었다면 서버에 전송
                if (!checkAllCloseRoom) GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCloseRoomTime(closeRoomTimestamp, selectRoomIndex, selectDoorIndex, allCloseRoom);
            }
        }

        // 선택 문 닫히는 처리
        if (null != m_stSelectDoor) {
            // Runs on any client holding a selection, whether it was chosen here or received
            // through SetCloseDoorData.
            int currentTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;

            // 공지
            if (noticeTimestamp <= currentTimestamp && null != callbackCloseDoorNotice) {
                // Fires every frame from the notice time until the close, passing whether this
                // close finishes the room and the remaining timestamp units.
                callbackCloseDoorNotice(selectRoomIndex, selectDoorIndex, (1 >= m_room[selectRoomIndex].openDoorCount) ? true : false, (closeRoomTimestamp - currentTimestamp));
            }

            // 닫힘 처리
            if (closeRoomTimestamp <= currentTimestamp) {
                // _CloseDoor runs before SetCloseDoor marks the door closed, so it still sees the
                // door open and judges the room's outcome from openDoorCount - 1.
                _CloseDoor(m_stSelectRoom);

                // 문 닫기
                GameObject goRoom = SetCloseDoor(selectRoomIndex, selectDoorIndex);

                if (null != callbackCloseDoor) callbackCloseDoor(selectRoomIndex, selectDoorIndex, m_stSelectRoom.allCloseDoor);

                // 이펙트 연출 (마지막 문이 닫혔을 경우)
                if (m_stSelectRoom.allCloseDoor) {
                    // When the room is sealed its effect is stopped and the local player is
                    // checked; the master also checks players whose connected flag is false, since
                    // each connected client checks its own myPlayer here.
                    selectObjCloseRoomFX.play = false;

                    if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer) _CheckCloseRoom(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, goRoom);
                    if (GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
                        // 컴퓨터 캐릭터 체크
                        foreach (KeyValuePair<int, SAObjectPlayer> kvp in GSingletonMono<SAPlayManager>.Inst.hashPlayer) {
                            if (null == kvp.Value) continue;

                            // 다른 클라이언트 플레이어는 제외
                            if (!kvp.Value.connected) _CheckCloseRoom(kvp.Value.index, goRoom);
                        }
                    }
                }

                // Remembers the closed door for RestoreRoom, GetAllCloseLastRoomIndex and GetData,
                // then clears the selection so the master chooses again on a later frame.
                lastRoomIndex = selectRoomIndex;
                lastDoorIndex = selectDoorIndex;
                lastCloseTimestamp = closeRoomTimestamp;

                m_stSelectDoor = null;
                m_stSelectRoom = null;
                selectRoomIndex = -1;
                selectDoorIndex = -1;
            }
        }
    }

    /// <summary>
    /// 객체 파괴
    /// </summary>
    private void OnDestroy() {
        // Returns the effect object to the pool and drops the cached effect components and
        // collider indexes.
        if (null != m_goCloseRoomFX) {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goCloseRoomFX, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_goCloseRoomFX = null;
        }

        m_listCloseRoomFx.Clear();

        m_hashColRoom.Clear();
    }

    /// <summary>
    /// 초기화
    /// </summary>
    public override void Init() {
        base.Init();

        // 방 객체
        for (int i = 0; i < SAScenePlay.g_inst.goRoom.Length; ++i) {
            // x + y * 3 equals i, so scene room i becomes slot i; goRoom and goBG must list rooms
            // in that order.
            int x = i % 3;
            int y = i / 3;

            m_roomObject[x + (y * 3)] = new S_RoomObject();
            m_roomObject[x + (y * 3)].goRoom = SAScenePlay.g_inst.goRoom[i];
            m_roomObject[x + (y * 3)].goBG = SAScenePlay.g_inst.goBG[i];
        }

        // hide 객체
        for (int i = 0; i < SAScenePlay.g_inst.objHide.Length; ++i) {
            // Hide objects start fully opaque with fade speed 3 and enableRoomHide off; Update
            // then sets their alpha targets every frame.
            SAObject obj = SAScenePlay.g_inst.objHide[i];
            int x = i % 3;
            int y = i / 3;

            obj.alpha = 1.0f;
            obj.alphaTarget = 1.0f;
            obj.alphaSpeed = 3.0f;
            obj.enableRoomHide = false;
            m_roomObject[x + (y * 3)].objHide = obj;
        }

        // 문 추가 (0_0_r, 0_0_b 응용)
        Transform tmDoors = GameObject.Find("[Door]").transform;
        // Door objects are named x_y_r or x_y_b: 0_1_r becomes Right of room 3 and Left of room 4,
        // and 1_0_b becomes Bottom of room 1 and Top of room 4; other suffixes are ignored.
        for (int i = 0; i < SAScenePlay.g_inst.goDoor.Length; ++i) {
            string[] strDoor = SAScenePlay.g_inst.goDoor[i].name.Split('_');
            int x = GValueParse.IntParse(strDoor[0]);
            int y = GValueParse.IntParse(strDoor[1]);

            switch (strDoor[2]) {
                case "r":
                    m_roomObject[x + (y * 3)].goDoor[(int)E_DIR.Right] = SAScenePlay.g_inst.goDoor[i];
                    if (3 > (x + 1)) m_roomObject[(x + 1) + (y * 3)].goDoor[(int)E_DIR.Left] = SAScenePlay.g_inst.goDoor[i];
                    break;

                case "b":
                    m_roomObject[x + (y * 3)].goDoor[(int)E_DIR.Bottom] = SAScenePlay.g_inst.goDoor[i];
                    if (2 > (y + 1)) m_roomObject[x + ((y + 1) * 3)].goDoor[(int)E_DIR.Top] = SAScenePlay.g_inst.goDoor[i];
                    break;
            }
        }

        // 열려있는 문 비활성화
        for (int i = 0; i < m_room.Length; ++i) {
            // Every door starts open, so all door objects are hidden; an active door object marks
            // a closed door.
            for (int j = 0; j < (int)E_DIR.Total; ++j) {
                GameObject goDoor = m_roomObject[i].goDoor[j];
                if (null != goDoor) goDoor.SetActive(false);
            }
        }

        // 방장은 방마다 무기 아이템 생성
        if (GSingletonPun<GPhotonManager>.Inst.isMasterClient && (0 == GSingletonMono<SAPlayManager>.Inst.weaponItem.allocIndex) && GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnWeaponItem) {
            // Runs only on the master and only while the weapon item allocation index is still 0,
            // requesting one item per room and passing the room update timestamp plus the room
            // index as the first argument to GetWeaponRespawnPos.
            for (int i = 0; i < m_room.Length; ++i) {
                int spawnPosIndex = -1;
                Vector3 vPos = GetWeaponRespawnPos(GSingletonPun<GPhotonManager>.Inst.roomUpdateTimestamp + i, i, out spawnPosIndex);
                GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponItemCreate(i, vPos, vPos, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, spawnPosIndex, 0, 0);
            }
        }

        // 닫혀있는 문
        if (0 < m_hashCloseDoorReserve.Count) {
            // Applies door closes that arrived before the room objects existed, then empties the
            // reserve.
            foreach (KeyValuePair<int, List<int>> kvp in m_hashCloseDoorReserve) {
                for (int i = 0, iCount = kvp.Value.Count; i < iCount; ++i) {
                    SetCloseDoor(kvp.Key, kvp.Value[i]);
                }
            }
            m_hashCloseDoorReserve.Clear();
        }
    }

    /// <summary>
    /// 인덱스 처리
    /// </summary>
    public void SetCloseDoorData(int closeRoomTimestamp, int roomIndex, int doorIndex) {
        // If a door is still selected, one Update pass runs first so a close whose time has passed
        // is applied before the new values replace the selection.
        if (selectRoomIndex != -1 && selectDoorIndex != -1) Update();

        // Setting closeRoomTimestamp also moves noticeTimestamp to 10000 earlier.
        this.closeRoomTimestamp = closeRoomTimestamp;
        selectRoomIndex = roomIndex;
        selectDoorIndex = doorIndex;

        // -1 in either index clears the selection, which is what the master sends when no door is
        // left.
        if (roomIndex != -1 && doorIndex != -1) {
            m_stSelectRoom = m_room[roomIndex];
            m_stSelectDoor = m_room[roomIndex].door[doorIndex];
        }
        else {
            m_stSelectDoor = null;
            m_stSelectRoom = null;
        }
    }

    /// <summary>
    /// 문 닫기
    /// </summary>
    public GameObject SetCloseDoor(int roomIndex, int doorIndex) {
        // 구역 인덱스가 다른 클라이언트이면 문객체가 없을 수 있음
        if (m_roomObject[roomIndex] == null) {
            // Before Init binds room objects the slot is null, so the door index is queued per
            // room in m_hashCloseDoorReserve for Init to replay; until then the door's data stays
            // open.
            List<int> destList;
            if (!m_hashCloseDoorReserve.TryGetValue(roomIndex, out destList)) {
                destList = new List<int>();
                m_hashCloseDoorReserve.Add(roomIndex, destList);
            }
            destList.Add(doorIndex);
            return null;
        }

        // Edge slots have no door object; then nothing changes and null is returned.
        GameObject goDoor = m_roomObject[roomIndex].goDoor[doorIndex];
        if (null == goDoor) return null;

        GameObject goRoom = m_roomObject[roomIndex].goRoom;
        // Showing the door object and clearing isOpen on the shared S_Door closes it for both
        // neighbouring rooms; the room object is returned so the caller can test which players
        // stand in it.
        goDoor.SetActive(true);

        m_room[roomIndex].door[doorIndex].isOpen = false;

        return goRoom;
    }

    /// <summary>
    /// 방 전체의 문 닫기 (나갈때 데이터 처리)
    /// </summary>
    public void SetCloseRoom(int roomIndex) {
        // Closes each open door of the room in turn, firing callbackCloseDoor with the room's
        // allCloseDoor state after that close and recording the door with the current timestamp as
        // the last closed. If this room was under notice, the close time is then moved to now so
        // the next Update completes the pending close.
        for (int i = 0; i < m_room[roomIndex].door.Length; ++i) {
            if (null == m_room[roomIndex].door[i]) continue;

            if (m_room[roomIndex].door[i].isOpen) {
                SetCloseDoor(roomIndex, i);

                if (null != callbackCloseDoor) callbackCloseDoor(roomIndex, i, m_room[roomIndex].allCloseDoor);

                // 마지막으로 닫힌 문과 타임 스템프 저장
                lastRoomIndex = roomIndex;
                lastDoorIndex = i;
                lastCloseTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
            }
        }

        // 공지 상태라면 closeRoomTimestamp 값을 최소로
        if (noticeRoomIndex == roomIndex) closeRoomTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp;
    }

    /// <summary>
    /// notice 경우를 대비해 셋팅
    /// </summary>
    public void SetCloseRoomNotice(int roomIndex) {
        // Selects the first open door in Left, Right, Top, Bottom order and sets the close 10000
        // units ahead, which puts noticeTimestamp at the current timestamp so the notice is due at
        // once; a room with no open door leaves the selection untouched.
        for (int i = 0; i < m_room[roomIndex].door.Length; ++i) {
            if (null == m_room[roomIndex].door[i]) continue;

            if (m_room[roomIndex].door[i].isOpen) {
                m_stSelectDoor = m_room[roomIndex].door[i];
                m_stSelectRoom = m_room[roomIndex];
                selectDoorIndex = i;
                closeRoomTimestamp = GSingletonPun<GPhotonManager>.Inst.timeStamp + 10000;
                selectRoomIndex = m_stSelectRoom.index;
                break;
            }
        }
    }

    /// <summary>
    /// 범위내 존재하지 않는 객체의 랜덤 위치 반환
    /// </summary>
    public void GetRoomRandomPos(int roomIndex, out Vector3 pos, out Quaternion rot) {
        // Candidate spawn positions of the room, skipping the one used by the room's item box; one
        // of the rest is picked with UnityEngine.Random.
        m_listRoomRandomPosTable.Clear();
        for (int i = 0; i < respawnNone.index[roomIndex].tmPos.Length; ++i) {
            if (i == GSingletonMono<SAPlayManager>.Inst.map.itemBox[roomIndex].posIndex) continue;

            m_listRoomRandomPosTable.Add(i);
        }

        int tableIndex = UnityEngine.Random.Range(0, m_listRoomRandomPosTable.Count);
        Transform tmPosition = respawnNone.index[roomIndex].tmPos[m_listRoomRandomPosTable[tableIndex]];
        pos = tmPosition.position;
        rot = tmPosition.rotation;
    }

    /// <summary>
    /// 캐릭터가 곧 닫히는 방에 있는지
    /// </summary>
    public bool IsInCloseRoom(Vector3 pos) {
        RaycastHit ray;
        // Casts down from one unit above pos against the Room layer and compares the hit
        // collider's GameObject with the selected room's goRoom; with no selection or no hit the
        // answer is false.
        if (null != m_stSelectRoom && Physics.Raycast(pos + Vector3.up, Vector3.down, out ray, Mathf.Infinity, m_nLayerRoom)) {
            int roomIndex = m_stSelectRoom.x + (m_stSelectRoom.y * 3);
            if (null != m_roomObject[roomIndex] && m_roomObject[roomIndex].goRoom == ray.collider.gameObject) return true;
        }
        return false;
    }

    /// <summary>
    /// 방 오브젝트 가져오기
    /// </summary>
    public SAMapBlackout.S_RoomObject GetRoomObject(Vector3 pos) {
        // The collider-to-index cache means each room collider's name is parsed once, e.g. a name
        // starting 1_1 gives index 4; null is returned when nothing on the Room layer lies below
        // pos.
        RaycastHit ray;
        if (Physics.Raycast(pos + Vector3.up, Vector3.down, out ray, Mathf.Infinity, m_nLayerRoom)) {
            int index = -1;
            if (!m_hashColRoom.TryGetValue(ray.collider, out index)) {
                string[] strRoomIndex = ray.collider.gameObject.name.Split('_');
                int x = GValueParse.IntParse(strRoomIndex[0]);
                int y = GValueParse.IntParse(strRoomIndex[1]);

                index = x + (y * 3);
                m_hashColRoom.Add(ray.collider, index);
            }
            return m_roomObject[index];
        }
        return null;
    }

    /// <summary>
    /// 방 인덱스 가져오기
    /// </summary>
    public int GetRoomIndex(Vector3 pos) {
        // Same lookup and shared cache as GetRoomObject, but returns the index, or -1 when no room
        // is hit.
        RaycastHit ray;
        if (Physics.Raycast(pos + Vector3.up, Vector3.down, out ray, Mathf.Infinity, m_nLayerRoom)) {
            int index = -1;
            if (!m_hashColRoom.TryGetValue(ray.collider, out index)) {
                string[] strRoomIndex = ray.collider.gameObject.name.Split('_');
                int x = GValueParse.IntParse(strRoomIndex[0]);
                int y = GValueParse.IntParse(strRoomIndex[1]);

                index = x + (y * 3);
                m_hashColRoom.Add(ray.collider, index);
            }
            return index;
        }
        return -1;
    }

    /// <summary>
    /// 모두 닫혀있는 경우 마지막에 닫힌 방 인덱스 가져오기
    /// </summary>
    public int GetAllCloseLastRoomIndex() {
        int lastCloseRoomIndex = -1;
        // Only answers when every room is closed; then it steps from the last recorded room across
        // the last closed door, so room 4 with Top gives x = 1, y = 0, index 1. Otherwise -1.
        if (m_room.Length == closeRoomCount) {
            int x = lastRoomIndex % 3;
            int y = lastRoomIndex / 3;

            switch ((E_DIR)lastDoorIndex) {
                case E_DIR.Left: --x; break;
                case E_DIR.Right: ++x; break;
                case E_DIR.Top: --y; break;
                case E_DIR.Bottom: ++y; break;
            }

            lastCloseRoomIndex = x + (y * 3);
        }

        return lastCloseRoomIndex;
    }

    /// <summary>
    /// 마지막에 닫힌 방 복구
    /// </summary>
    public void RestoreRoom() {
        // Reopens the last recorded door; because the S_Door is shared, both adjacent rooms regain
        // it. The recorded indices are kept, so another call reopens the same door.
        if (lastRoomIndex == -1 || lastDoorIndex == -1) return;

        m_room[lastRoomIndex].door[lastDoorIndex].isOpen = true;
        if (m_roomObject[lastRoomIndex] != null) m_roomObject[lastRoomIndex].goDoor[lastDoorIndex].SetActive(false);

        if (null != callbackOpenDoor) callbackOpenDoor(lastRoomIndex, lastDoorIndex);
    }

    /// <summary>
    /// 데이터 가져오기
    /// </summary>
    public SAData.S_Blackout GetData() {
        // Snapshot of the close timer, the selection, the last closed door and each room's four
        // door flags; edge slots with no door are written as open.
        SAData.S_Blackout data = new SAData.S_Blackout();
        data.closeTimestamp = closeRoomTimestamp;
        data.selectRoomIndex = selectRoomIndex;
        data.selectDoorIndex = selectDoorIndex;
        data.hashBlackoutRoom = new Dictionary<int, SAData.S_BlackoutRoom>();
        data.lastRoomIndex = lastRoomIndex;
        data.lastDoorIndex = lastDoorIndex;
        data.lastCloseTimestamp = lastCloseTimestamp;
        for (int i = 0; i < room.Length; ++i) {
            SAData.S_BlackoutRoom blackoutRoom = new SAData.S_BlackoutRoom();
            for (int j = 0; j < room[i].door.Length; ++j) {
                if (null == room[i].door[j]) blackoutRoom.isDoorOpen[j] = true;
                else blackoutRoom.isDoorOpen[j] = room[i].door[j].isOpen;
            }
            data.hashBlackoutRoom.Add(i, blackoutRoom);
        }
        return data;
    }

    /// <summary>
    /// 데이터 설정
    /// </summary>
    public void SetData(SAData.S_Blackout data) {
        // Door flags are applied before the selection, and only closed flags act, so doors already
        // closed here stay closed; SetCloseDoor queues them if room objects are not yet bound.
        lastRoomIndex = data.lastRoomIndex;
        lastDoorIndex = data.lastDoorIndex;
        lastCloseTimestamp = data.lastCloseTimestamp;

        foreach (KeyValuePair<int, SAData.S_BlackoutRoom> kvp in data.hashBlackoutRoom) {
            for (int i = 0; i < kvp.Value.isDoorOpen.Length; ++i) {
                if (kvp.Value.isDoorOpen[i]) continue;

                SetCloseDoor(kvp.Key, i);
            }
        }

        SetCloseDoorData(data.closeTimestamp, data.selectRoomIndex, data.selectDoorIndex);
    }

    /// <summary>
    /// 닫히는 문 랜덤 선택
    /// </summary>
    private S_Door _GetSelCloseDoor() {
        // Finds the smallest open-door count among rooms that still have an open door, e.g. counts
        // 2, 3, 2, 1, 3, 2 give 1.
        int minCount = int.MaxValue;

        m_listCloseDoor.Clear();

        for (int i = 0; i < 6; ++i) {
            if (0 == m_room[i].openDoorCount) continue;

            if (minCount > m_room[i].openDoorCount) minCount = m_room[i].openDoorCount;
        }

        // 닫을 수 있는 문 추리기
        for (int i = 0; i < 6; ++i) {
            // With every room closed minCount stays int.MaxValue, no room matches, and null is
            // returned.
            if (m_room[i].openDoorCount == minCount) m_listCloseDoor.Add(m_room[i]);
        }

        if (0 == m_listCloseDoor.Count) return null;

        // Picks one of the tied rooms, stores it in m_stSelectRoom, then takes a random open door
        // of it, which also sets that room's dirRandom.
        int random = UnityEngine.Random.Range(0, m_listCloseDoor.Count);
        m_stSelectRoom = m_listCloseDoor[random];

        return m_stSelectRoom.randomOpenDoor;
    }

    /// <summary>
    /// 닫히는 방안에 캐릭터가 있는지 체크하고 마지막 방이었다면 포지션 이동
    /// </summary>
    public void CheckCloseRoomCloseDoor(Vector3 pos) {
        // A position over no room gives -1, which is handled like a closed room. When every room
        // is closed, only the last recorded room triggers the send; otherwise any closed or
        // unknown room sends SendCloseRoomPlayer with lastCloseTimestamp.
        int roomIndex = GetRoomIndex(pos);

        // 닫히는 방 체크
        if ((0 > (roomIndex)) || (m_room.Length <= roomIndex) || m_room[roomIndex].allCloseDoor) {
            if (closeRoomCount == m_room.Length && lastRoomIndex != roomIndex) return;
            GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCloseRoomPlayer(GSingletonMono<SAPlayManager>.Inst.myPlayer.index, lastCloseTimestamp);
        }
    }

    /// <summary>
    /// 캐릭터가 닫힌 방안에 있는지 체크하고 마지막 방이었다면 포지션 이동
    /// </summary>
    private void _CheckCloseRoom(int playerID, GameObject goRoom) {
        // Sends SendCloseRoomPlayer with the current close time only for a living player standing
        // over goRoom.
        SAObjectPlayer objPlayer = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerID);

        // 캐릭터 x, z가 무한대 상태에서 체크하면 전체방이 닫혔다고 판단하기 때문에 방어코드
        RaycastHit ray;
        if (null != objPlayer && (0 < objPlayer.hp) && Physics.Raycast(objPlayer.tmCache.position + Vector3.up, Vector3.down, out ray, Mathf.Infinity, m_nLayerRoom)) {
            if (goRoom == ray.collider.gameObject) GSingletonMono<SAPlayManager>.Inst.myPlayer.SendCloseRoomPlayer(objPlayer.index, closeRoomTimestamp);
        }
    }

    /// <summary>
    /// 문닫힘 처리
    /// </summary>
    private void _CloseDoor(S_Room roomClose) {
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMinimapRoom>().showCharTime = 5.0f;

        m_listRespawnWeaponItem.Clear();
        int closeRoomCount = 0;

        // Rooms already closed, or the closing room when this door is its last (openDoorCount - 1
        // <= 0 because the door is still open here), lose their weapon item; other rooms without
        // an item are listed for respawn when respawning is enabled. closeRoomCount here is a
        // local tally that hides the property of the same name.
        for (int i = 0; i < m_room.Length; ++i) {
            SAObjectWeaponItem objWeaponItem = GSingletonMono<SAPlayManager>.Inst.weaponItem.Find(i);

            // 마지막 문을 닫는 경우 또는 이미 전체가 닫혀있는 경우 해당 방에 있는 무기 아이템 제거
            if ((roomClose == m_room[i] && 0 >= (roomClose.openDoorCount - 1)) || m_room[i].allCloseDoor) {
                ++closeRoomCount;

                GSingletonMono<SAPlayManager>.Inst.weaponItem.Remove(objWeaponItem);
            }
            // 아니라면 해당 방이랑 연결된 방 체크해서 무기 스폰 처리
            else if (null == objWeaponItem && GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnWeaponItem) {
                m_listRespawnWeaponItem.Add(i);
            }
        }

        // 방장은 임시로 만든 아이템 생성
        if (0 < m_listRespawnWeaponItem.Count) {
            // Only the master spawns, but the message below shows on every client that found
            // eligible rooms.
            if (GSingletonPun<GPhotonManager>.Inst.isMasterClient) {
                int random = 0, spawnPosIndex = -1, listRoomIndex = 0;

                // Spawns round(count × drop rate for that count) items, indexing the rate table by
                // the number of eligible rooms; with 4 rooms and a rate of 0.5 that is (int)(2 +
                // 0.5) = 2. Each pick is removed from the list, so no room gets two.
                for (int i = 0, iMax = ((int)(m_listRespawnWeaponItem.Count * SAConfig.BLACK_OUT_WEAPON_ITEM_DROP_RATE[m_listRespawnWeaponItem.Count] + 0.5f)); i < iMax; ++i) {
                    random = UnityEngine.Random.Range(0, m_listRespawnWeaponItem.Count);
                    spawnPosIndex = -1;
                    listRoomIndex = m_listRespawnWeaponItem[random];

                    Vector3 vPos = GetWeaponRespawnPos(GSingletonPun<GPhotonManager>.Inst.timeStamp, listRoomIndex, out spawnPosIndex);
                    GSingletonMono<SAPlayManager>.Inst.myPlayer.SendWeaponItemCreate(listRoomIndex, vPos, vPos, GSingletonMono<SAPlayManager>.Inst.csvMap.weaponItemID.value, spawnPosIndex, 0, 0);
                    m_listRespawnWeaponItem.RemoveAt(random);
                }
            }

            // 관련 메세지 출력
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().SetMessage(Localization.Get("TEXT_INGAME_SPECIAL_ITEM_MODE"), Color.red);
        }
    }

    /// <summary>
    /// 방 정보로 캐릭터 알파값 처리
    /// </summary>
    public static void SetRoomHideObject(SAObject obj) {
        // Looks up the room under obj through the current map cast to SAMapBlackout and forwards
        // to the two-argument overload.
        if (null == GSingletonMono<SAPlayManager>.Inst.map) return;

        SAMapBlackout.SetRoomHideObject((GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout).GetRoomObject(obj.tmCache.position), obj);
    }

    /// <summary>
    /// 방 정보로 캐릭터 알파값 처리
    /// </summary>
    public static void SetRoomHideObject(SAMapBlackout.S_RoomObject roomObject, SAObject obj) {
        // Objects over no room are left as they are, and a room's own hide object is never
        // flagged.
        if (null == roomObject) return;
        // roomHide is true when the room's hide object is fading toward alpha 1, which Update sets
        // for every room except the target player's.
        if (roomObject.objHide == obj) return;

        // 알파값이 1이면 감추기
        if (roomObject != null && Mathf.Approximately(roomObject.objHide.alphaTarget, 1.0f)) obj.roomHide = true;
        else obj.roomHide = false;
    }
}
