/*
 * When the local player's own character enters this trigger, the code pushes that player 1.5 units
 * toward the center of the room they stand in. First, a downward collider cast from 10 units above
 * must hit the Character layer. The Blackout map then checks its close-room door at the target
 * point, and the player is sent there.
 */
using UnityEngine;

//! 밀봉해제 페이즈에서 방 개방 시 플레이어를 이동시키는 도우미 클래스
public class SAMapObjectColDoor : MonoBehaviour
{
    GColliderCast   m_colliderCast;
    GColliderCast   colliderCast {
        get {
            // The cast component is added to this GameObject on first use.
            if (null == m_colliderCast) m_colliderCast = gameObject.AddComponent<GColliderCast>();
            return m_colliderCast;
        } // get
    } // colliderCast

    Transform       m_tmCache;

    void Awake() {
        m_tmCache = transform;
    } // Awake

    void OnTriggerEnter(Collider col) {
        if (null == SAPlayManager.Inst.map) return;

        if (col.gameObject.layer == LayerMask.NameToLayer("Character")) {
            var objPlayer = col.GetComponentInParent<SAObjectPlayer>();
            // Only the local player's object is moved; other characters entering the trigger are
            // ignored.
            if (null != objPlayer && SAPlayManager.Inst.myPlayer == objPlayer) {
                GColliderCast.S_Collider hit;
                if (colliderCast.colliderCast.Cast(m_tmCache.position + Vector3.up * 10, m_tmCache.rotation, Vector3.down, out hit, Mathf.Infinity, 1 << col.gameObject.layer)) {
                    var map = SAPlayManager.Inst.map as SAMapBlackout;
                    var pos = objPlayer.tmCache.position;
                    var roomObject = map.GetRoomObject(pos);
                    var center = roomObject.goRoom.transform.position;

                    var dir = center - pos;
                    dir.Normalize();
                    // Keeps only the larger horizontal axis. For example, (0.8, 0, -0.6) becomes
                    // (0.8, 0, 0), which normalizes to (1, 0, 0), a 1.5-unit push along x.
                    if (Mathf.Abs(dir.x) > Mathf.Abs(dir.z)) {
                        dir.z = 0;
                    } else {
                        dir.x = 0;
                    } // if

                    var targetPos = pos + dir.normalized * 1.5f;

                    map.CheckCloseRoomCloseDoor(targetPos);

                    objPlayer.SetTargetPos(GPhotonManager.Inst.timeStamp, targetPos, 0.1f);
                } // if
            } // if
        } // if
    } // OnTriggerEnter
} // SAMapObjectColDoor
