/*
 * Synchronises one networked player object over Photon and relays that player's gameplay events to
 * every client. Before the match it carries the chosen character, costume, weapon, levels and
 * readiness in encrypted fields, filled by buffered RPCs and cleared when the component is
 * disabled. During play it smooths the object's fall toward a floor height, works out wall-sliding
 * XZ movement for the owning SAObjectPlayer (objSrc), and adds the pressed-skill state to the
 * Photon stream. Most events come as a Send method paired with a private OnRPC handler that runs
 * on every receiver. Handlers apply the event to objSrc or to map objects reached through the
 * SAPlayManager singleton, and most return early while objSrc or the map is not yet set.
 */
using UnityEngine;
using System.Collections.Generic;

// 게임 오브젝트 동기화
public class SAObjectSync : GPhotonObject
{
    //! 게임 전 설정 데이터 동기화
    public GCryptValue<int> settingRoomCharID;
    public GCryptValue<int> settingRoomCharLevel;
    public GCryptValue<int> settingRoomCostumeID;
    public GCryptValue<int> settingRoomCostumeLevel;
    public GCryptValue<int> settingRoomWeaponID;
    public GCryptValue<int> settingRoomWeaponLevel;
    public GCryptValue<bool> settingRoomReadyComplete;
    public GCryptValue<bool> settingRoomDataUpdate;
    public GCryptValue<bool> dataLoadingComplete;
    /// <summary>
    /// Set only by OnRPCInGameReward, which is sent buffered so late joiners get the last value.
    /// </summary>
    public GCryptValue<bool> inGameReward;

    /// <summary>
    /// Downward speed fed into GMath.GetJumpPos each frame while the height is above
    /// m_fTargetHeight. It is reset to 0 once the two heights match, so the next fall starts from
    /// rest.
    /// </summary>
    private float m_fDropPower = 0.0f;
    /// <summary>
    /// Floor height that m_fHeight falls toward. Update clamps m_fHeight so it never ends below
    /// this value.
    /// </summary>
    private float m_fTargetHeight = 0.0f;
    /// <summary>
    /// Current smoothed Y that Update writes back into position while height smoothing is active.
    /// </summary>
    private float m_fHeight = 0.0f;

    //! 이동관련
    static private GList<Vector3> m_listDirSearch = new GList<Vector3>();

    // 오브젝트 소스
    public SAObjectPlayer objSrc
    {
        get;
        set;
    }

    // 스킬사용시 상태값을 RPC로 전달했는가
    public bool isSendRPC
    {
        get;
        set;
    }

    // 같은 팀인지 여부
    public bool isSameTeam
    {
        get
        {
            return SAPlayManager.IsSameTeam(photonView.ownerId);
        }
    }

    // 시작
    public override void Awake()
    {
        base.Awake();
        // Moves the object onto the layer stored at index 11 of SAObject.layerMask as soon as it
        // is created.
        GLayer.SetLayer(gameObject, SAObject.layerMask[11]);
    }

    // 비활성화시
    void OnDisable()
    {
        // Clears all pre-game values so a re-enabled object does not keep the previous player's
        // selections or flags until a new setting RPC arrives.
        this.settingRoomCharID.value = 0;
        this.settingRoomCharLevel.value = 0;
        this.settingRoomCostumeID.value = 0;
        this.settingRoomCostumeLevel.value = 0;
        this.settingRoomWeaponID.value = 0;
        this.settingRoomWeaponLevel.value = 0;
        this.settingRoomReadyComplete.value = false;
        this.settingRoomDataUpdate.value = false;
        this.dataLoadingComplete.value = false;
        this.inGameReward.value = false;
    }

    // 업데이트 
    public override void Update()
    {
        // While the player rides something, skip the whole update, including base.Update, so
        // neither sync nor height smoothing moves it.
        if (null != objSrc && true == this.objSrc.ride)
        {
            return;
        }

        base.Update();

        if (false == this.enabledSync)
        {
            return;
        }

        // Height smoothing only runs when the player has a wall mask and targetMaxHeight is about
        // zero. Otherwise position.y is left to the base class.
        if (null != this.objSrc && 0 != this.objSrc.layerMaskWall && true == Mathf.Approximately(this.targetMaxHeight, 0.0f))
        {
            Vector3 nowPos = this.position;
            if (false == Mathf.Approximately(m_fHeight, m_fTargetHeight))
            {
                // Frame time is scaled by the Photon time scale so the fall speed follows the
                // networked clock.
                float deltaTime = (GDateTime.smoothDeltaTime * GPhotonManager.TIME_SCALE);
                nowPos.y = m_fHeight;
                // Starts from the stored height rather than the current position.y and lets
                // GetJumpPos advance it with 9.87 as gravity, updating m_fDropPower by reference.
                nowPos = GMath.GetJumpPos(nowPos, Vector3.up, deltaTime, 9.87f, ref m_fDropPower, 1.0f);
                // Reaching or passing the floor snaps exactly onto m_fTargetHeight, which stops
                // the approximate-equality test from flickering around it.
                if (this.m_fTargetHeight >= nowPos.y)
                {
                    this.m_fHeight = this.m_fTargetHeight;
                }
                else
                {
                    this.m_fHeight = nowPos.y;
                }
            }
            else
            {
                this.m_fDropPower = 0.0f;
            }
            // Both branches write the smoothed height back, so position.y always equals m_fHeight
            // after this block.
            nowPos.y = this.m_fHeight;
            this.position = nowPos;
        }
    }

    // [구현] 업데이트 가능 여부
    protected override bool _IsEnabledMoving()
    {
        // Reports movement as enabled only when a player is attached and that player allows
        // movement.
        if (null != objSrc && null != objSrc && true == objSrc.enableMoving)
        {
            return true;
        }
        return false;
    }

    // 무빙동기화
    public bool SetMoving(Vector3 dir)
    {
        if (null == objSrc)
        {
            return false;
        }

        // A player with hp of exactly 0, or one whose movement is currently disabled, cannot take
        // new input. The false return tells the caller that the direction was not stored.
        if (0 == objSrc.hp || false == this.enabledMoving)
        {
            return false;
        }

        this.inputMoveDir = dir;
        return true;
    }

    // [구현] 무빙 업데이트  
    public override Vector3 UpdateMoving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir)
    {
        if (null == objSrc)
        {
            changeDir = false;
            return now;
        }

        // Adapts the static Moving routine to this player: it collides against the player's
        // character-wall mask, treats this object's layer as its own, and casts with the player's
        // collider shape.
        return Moving(now, target, rot, moveSpeed, deltaTime, checkCollision, out changeDir, objSrc.layerMaskCharWall, gameObject.layer, objSrc.colliderCast);
    }

    // 실제 이동
    static public Vector3 Moving(Vector3 now, Vector3 target, Quaternion rot, float moveSpeed, float deltaTime, bool checkCollision, out bool changeDir, int layerMaskCollision, int layer, GColliderCast colliderCast)
    {
        Vector3 nowPos = now;
        // Only the horizontal offset counts, so a target above or below gives the same step as one
        // level with the object.
        Vector3 distance = GMath.GetDistanceXZ(target, nowPos);
        float magnitude = distance.magnitude;
        changeDir = false;

        // When the two positions already match horizontally, now comes back unchanged and
        // changeDir stays false.
        if (0 < magnitude)
        {
            float speed = moveSpeed * deltaTime;
            Vector3 distanceDir = distance.normalized;
            Vector3 searchDir = distanceDir;

            // Clamped so the step never passes the target. For example, a speed of 5 with a
            // deltaTime of 0.02 gives 0.1, but a remaining distance of 0.05 makes the step 0.05.
            speed = Mathf.Min(speed, magnitude);
            if (true == checkCollision && 0 != layerMaskCollision)
            {
                GColliderCast.S_Collider rayHit;
                // Each pass casts along the current direction with unlimited range and stops at
                // the first hit. A hit within reach moves the object up to it and turns the rest
                // of the step into a slide.
                while (true == colliderCast.colliderCast.Cast(nowPos, rot, searchDir, out rayHit, float.PositiveInfinity, layerMaskCollision))
                {
                    // Four recorded slides already tried means the object is boxed in, so it stays
                    // put for this frame.
                    if (4 <= m_listDirSearch.Count)
                    {
                        speed = 0.0f;
                        break;
                    }

                    // A hit at about zero distance means the shapes already touch. Only a collider
                    // on another layer blocks movement; a same-layer contact breaks out of the
                    // loop with speed unchanged.
                    if (true == Mathf.Approximately(rayHit.distance, 0.0f))
                    {
                        if (layer != rayHit.collider.gameObject.layer)
                        {
                            speed = 0.0f;
                        }
                        break;
                    }

                    // Keeps a 0.1 gap in front of the obstacle, never negative. For example, a hit
                    // at 0.3 gives dist 0.2.
                    float dist = Mathf.Max(0.0f, rayHit.distance - 0.1f);
                    // The obstacle lies beyond this frame's remaining travel, so the rest of the
                    // step goes straight along searchDir.
                    if (speed < dist)
                    {
                        break;
                    }

                    Vector3 slidingVector = GMath.GetSlidingVector(searchDir, rayHit.normal, true);

                    // A sliding direction already tried means the slides are looping between
                    // surfaces, so movement stops instead of oscillating.
                    if (true == m_listDirSearch.Contains(slidingVector))
                    {
                        speed = 0.0f;
                        break;
                    }
                    // Advances up to the gap and keeps the remainder for the slide. With speed 0.5
                    // and dist 0.2, the object moves 0.2 now and 0.3 along slidingVector on the
                    // next pass.
                    nowPos = nowPos + (searchDir * dist);
                    speed -= dist;
                    searchDir = slidingVector;
                    changeDir = true;
                    m_listDirSearch.Add(searchDir);
                }
                // Must be emptied every call because the list is static and shared by all movers.
                m_listDirSearch.Clear();

                // A final direction at or beyond 90 degrees from the wanted one would carry the
                // object away from the target, so the remaining step is cancelled.
                float dot = Vector3.Dot(distanceDir, searchDir);
                if (0 >= dot)
                {
                    speed = 0.0f;
                }

                // With no step left, the direction goes back to the original one. Any partial
                // advances made in the loop are kept in nowPos.
                if (true == Mathf.Approximately(speed, 0.0f))
                {
                    searchDir = distanceDir;
                }
            }
            nowPos = nowPos + (searchDir * speed);
        }

        return nowPos;
    }

    // (OVERRIDE) 변수 싱크를 보낼때 호출되는 함수
    public override bool WritePhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
    {
        if (true == base.WritePhotonSerializeView(stream, pmi))
        {
            stream.SendNext(null == objSrc ? 0 : this.objSrc.skill.pressSkillID);
            stream.SendNext(null == objSrc ? 0 : this.objSrc.skill.pressSkillLevel);
            stream.SendNext(null == objSrc ? 0 : this.objSrc.skill.skillLimitTimestamp);
            return true;
        }
        return false;
    }

    // (OVERRIDE) 변수 싱크를 받을때 호출되는 함수
    public override bool ReadPhotonSerializeView(PhotonStream stream, PhotonMessageInfo pmi)
    {
        // Reads the three skill fields in the same order WritePhotonSerializeView writes them, and
        // only when the base read succeeded and a player is attached.
        if (true == base.ReadPhotonSerializeView(stream, pmi) && null != objSrc)
        {
            this.objSrc.skill.pressSkillID = (int)stream.ReceiveNext();
            this.objSrc.skill.pressSkillLevel = (int)stream.ReceiveNext();
            this.objSrc.skill.skillLimitTimestamp = (int)stream.ReceiveNext();

            // 홀드형 스킬에 한해 정면을 바라보도록 한다
            if (0 != this.objSrc.skill.pressSkillID)
            {
                SACSVSkill.S_Data skillData = GSingleton<SACSVManager>.Inst.skill.GetData(this.objSrc.skill.pressSkillID);
                // Only a skill that has a beam prefab and uses rotation input snaps the remote
                // object to m_qRotate, so the beam points the way it was aimed.
                if (false == string.IsNullOrEmpty(skillData.beamPrefab.value) && skillData.uiInput.value == SACSVSkill.E_UI_INPUT.UIRot)
                {
                    this.rotation = this.m_qRotate;
                }
            }

            return true;
        }
        return false;
    }

    // *서버* 스킬 사용준비 보냄
    public bool SendSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return false;
        }

        // Set before sending so the flag is already true if the local copy of the RPC runs
        // straight away.
        this.isSendRPC = true;
        SendRPCData("OnRPCSkillReady", PhotonTargets.All, new object[] { skillID, skillLevel, target, rot, enableMoving, seq });
        return true;
    }

    // *RPC* 스킬 사용준비
    private void OnRPCSkillReady(int skillID, int skillLevel, Vector3 target, Quaternion rot, bool enableMoving, int seq)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.skill.OnSkillReady(skillID, skillLevel, target, rot, enableMoving, seq);
    }

    // *서버* 스킬 사용 보냄
    public bool SendSkillUse(int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq, int costumeBuffID, SACSVSkill.E_TARGET costumeBuffTarget)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return false;
        }

        this.isSendRPC = true;
        // 동기화 오차(ex. 스킬 날아가는중 오차)가 예민한 관계로 THC시간을 강제 넘김
        SendRPCData("OnRPCSkillUse", PhotonTargets.All, new object[] 
            { 
                GSingletonPun<GPhotonManager>.Inst.timeStamp, photonView.ownerId, skillID, skillLevel, pos, rot, dir, target, damage, heal, 
                jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq,costumeBuffID, costumeBuffTarget
            });
        return true;
    }

    // *RPC* 스킬 사용
    private void OnRPCSkillUse(int timestamp, int senderIndex, int skillID, int skillLevel, Vector3 pos, Quaternion rot, Vector3 dir, Vector3 target, int damage, int heal, string jsonSearchIndex, string jsonSearchIndexExt, string jsonSearchIndexCostume, bool enableMoving, bool isDamage, int seq,int costumeBuffID,SACSVSkill.E_TARGET costumeBuffTarget)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.skill.OnSkillUse(timestamp, senderIndex, skillID, skillLevel, pos, rot, dir, target, damage, heal, jsonSearchIndex, jsonSearchIndexExt, jsonSearchIndexCostume, enableMoving, isDamage, seq, costumeBuffID, costumeBuffTarget);
    }

    // *서버* 누르기 스킬 결과값 보냄
    public bool SendPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return false;
        }

        SendRPCData("OnRPCPressSkillApply", PhotonTargets.All, new object[] { senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt });
        return true;
    }

    // *RPC* 누르기 스킬 결과값
    private void OnRPCPressSkillApply(int senderIndex, int skillID, int skillLevel, int damage, string jsonSearchIndex, string jsonSearchIndexExt)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.skill.OnPressSkillApply(senderIndex, skillID, skillLevel, damage, jsonSearchIndex, jsonSearchIndexExt);
    }

    // *서버* 스킬서치 밀어내기
    public bool SendPushSearch(SAObject.E_OBJECT type, int index, int id, int skillID, int buffID, int damage, Vector3 localPos)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return false;
        }

        if (true == this.connectting)
        {
            if (true == this.isMine)
            {
                SendRPCData("OnRPCPushSearch", PhotonTargets.All, new object[] { type, index, id, skillID, buffID, damage, localPos });
            }
            return true;
        }
        return false;
    }

    // *RPC* 스킬서치 밀어내기
    private void OnRPCPushSearch(SAObject.E_OBJECT type, int index, int id, int skillID, int buffID, int damage, Vector3 localPos)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.skill.OnPushSearch(type, index, id, skillID, buffID, damage, localPos);
    }

    // *서버* 스킬 타겟 위치 수정
    public bool SendTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
    {
        if (false == this.connectting)
        {
            return false;
        }

        if (true == this.isMine)
        {
            SendRPCData("OnRPCTargetPos", PhotonTargets.All, new object[] { type, index, targetPos, skillID, priority, charCollision, isPush });
        }
        return true;
    }

    // *RPC* 스킬 타겟 위치 수정
    private void OnRPCTargetPos(SAObject.E_OBJECT type, int index, Vector3 targetPos, int skillID, int priority, bool charCollision, bool isPush)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.skill.OnTargetPos(type, index, targetPos, skillID, priority, charCollision, isPush);
    }

    // *서버* 데미지 보냄
    public bool SendDamage(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult)
    {
        if (true == this.connectting)
        {
            if (true == this.isMine)
            {
                SendRPCData("OnRPCDamage", PhotonTargets.AllViaServer, new object[] { sendType, sendIndex, id, skillID, buffID, costumeBuffID, damage, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, Invincibility, shieldResult });
            }
            return true;
        }
        return false;
    }

    // *RPC* 데미지
    private void OnRPCDamage(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int damage, int seq, int timestamp, bool Invincibility, int shieldResult)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.SetDamage(sendType, sendIndex, id, skillID, buffID, costumeBuffID, damage, seq, false, timestamp, Invincibility, shieldResult);
    }

    // *서버* 회복 보냄
    public bool SendHeal(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int heal, int seq)
    {
        if (null == objSrc)
        {
            return false;
        }

        if (true == this.connectting)
        {
            if (true == this.isMine)
            {
                SendRPCData("OnRPCHeal", PhotonTargets.AllViaServer, new object[] { sendType, sendIndex, id, skillID, buffID, costumeBuffID, heal, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp });
            }
            return true;
        }
        return false;
    }

    // *RPC* 회복
    private void OnRPCHeal(SAObject.E_OBJECT sendType, int sendIndex, int id, int skillID, int buffID, int costumeBuffID, int heal, int seq, int timestamp)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.SetHeal(sendType, sendIndex, id, skillID, buffID, costumeBuffID, heal, seq, false, timestamp);
    }

    // *서버* 버프 보냄
    public bool SendBuff(int buffID, int itemID)
    {
        if (null == objSrc)
        {
            return false;
        }

        if (true == this.connectting)
        {
            if (true == this.isMine)
            {
                SendRPCData("OnRPCBuff", PhotonTargets.AllViaServer, new object[] { buffID, itemID });
            }
            return true;
        }
        else
        {
            OnRPCBuff(buffID, itemID);
        }
        return false;
    }

    // *RPC* 버프
    private void OnRPCBuff(int buffID, int itemID)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        objSrc.buff.Add(buffID, itemID);
    }

    // *서버* 이모티콘 보냄
    public void SendEmoticon(int id)
    {
        if (null == objSrc)
        {
            return;
        }
        SendRPCData("OnRPCEmoticon", PhotonTargets.AllViaServer, new object[] { id });
    }

    // *RPC* 이모티콘
    private void OnRPCEmoticon(int id)
    {
        if (null == objSrc)
        {// 캐릭터의 값이 셋팅되지 않음 (ex. 초기 동기화되지 않은 오브젝트의 값)
            return;
        }

        SACSVEmoticon.S_Data emoticonData = GSingleton<SACSVManager>.Inst.emoticon.GetData(id);
        if (true == string.IsNullOrEmpty(emoticonData.text.value))
        {
            this.objSrc.uiEmoticon.Show(true, null, emoticonData.icon.value);
            this.objSrc.SetEmotion(emoticonData.aniTrigger.value, false, false);
        }
        else
        {
            if (true == SAPlayManager.IsSameTeam(this.photonView.ownerId))
            {
                this.objSrc.uiEmoticon.Show(true, emoticonData.text.value, null);
            }
        }
    }

    // *서버* 아이템박스 생성 패킷 보냄
    public void SendCreateItemBox(int itemBoxIndex, int posIndex, int id)
    {
        SendRPCData("OnRPCCreateItemBox", PhotonTargets.AllViaServer, new object[] { itemBoxIndex, posIndex, id });
    }

    // *RPC* 아이템 박스 생성
    public void OnRPCCreateItemBox(int itemBoxIndex, int posIndex, int id)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectItemBox itemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(itemBoxIndex);
        if (null != itemBox)
        {
            itemBox.posIndex = posIndex;
            itemBox.position = GSingletonMono<SAPlayManager>.Inst.map.GetItemRespawnPos(itemBoxIndex, posIndex);
            itemBox.itemBoxID = id;
        }
    }

    // *서버* 아이템 생성 패킷 보냄
    public void SendCreateItem(int itemIndex, int id)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCCreateItem", PhotonTargets.AllViaServer, new object[] { itemIndex, id });
    }

    // *RPC* 아이템 박스 안에 아이템 출력
    public void OnRPCCreateItem(int itemBoxIndex, int itemID)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectItemBox itemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(itemBoxIndex);
        if (null != itemBox)
        {
            itemBox.itemID = itemID;
        }
    }

    // *서버* 아이템 잡기 보냄
    public void SendGetItem(int ownerId, int itemIndex, int createItemBoxTime, int itemID, int timestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCGetItem", PhotonTargets.AllViaServer, new object[] { ownerId, itemIndex, createItemBoxTime, itemID, timestamp });
    }

    // *RPC* 아이템 박스 잡기
    private void OnRPCGetItem(int ownerId, int itemBoxIndex, int createItemBoxTime, int itemID, int timestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectItemBox itemBox = GSingletonMono<SAPlayManager>.Inst.map.FindItemBox(itemBoxIndex);
        if (null != itemBox)
        {
            // The item is granted before the box is emptied, using the box creation time and the
            // pickup timestamp supplied by the sender.
            GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, createItemBoxTime, timestamp);

            // With box respawn turned off, the box gets int.MaxValue as its creation timestamp
            // instead of the sender's value.
            if (true == GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnItemBox)
            {
                itemBox.createItemBoxTimestamp = createItemBoxTime;
            }
            else
            {
                itemBox.createItemBoxTimestamp = int.MaxValue;
            }
            itemBox.itemID = 0;

            // 먹은 아이템
            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            // Pickup messages are shown on every map type except Blackout.
            if (csvMap.type.value != SACSVMap.E_TYPE.Blackout)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItem(ownerId, itemID);
            }
        }
    }

    // *서버* HP회복 아이템 잡기 보냄
    public void SendGetHealItem(int onwerID, int itemIndex, int itemID, int createItemTime)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCGetHealItem", PhotonTargets.AllViaServer, new object[] { onwerID, itemIndex, itemID, createItemTime });
    }

    // *RPC* HP회복 아이템 박스 잡기
    private void OnRPCGetHealItem(int ownerId, int itemIndex, int itemID, int createItemTime)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        // Heal boxes only exist on SAMapAntenna maps. Indexes outside the healBox array are
        // dropped before any lookup.
        SAMapAntenna mapAntenna = GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna;
        if (0 > itemIndex || mapAntenna.healBox.Length <= itemIndex)
        {
            return;
        }

        SAMapObjectHealBox healBox = mapAntenna.healBox[itemIndex];
        if (null != healBox)
        {
            // Heal items are granted with both time arguments set to 0, unlike item-box pickups.
            GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, 0, 0);
            healBox.itemID = 0;

            // Same respawn choice as item boxes: keep the sender's creation time, or store
            // int.MaxValue when heal-box respawn is off.
            if (true == GSingletonMono<SAPlayFuncManager>.Inst.enableRespawnHealBox)
            {
                healBox.createItemTimestamp = createItemTime;
            }
            else
            {
                healBox.createItemTimestamp = int.MaxValue;
            }

            // 먹은 아이템
            GSingletonMono<GUIManager>.Inst.Get<SAUIPlayMessage>().GetItem(ownerId, itemID);
        }
    }

    // *서버* 무기교체 아이템 생성 보냄
    public void SendWeaponItemCreate(int index, Vector3 pos, Vector3 target, int itemID, int posIndex, int playerID, int deathTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCWeaponItemCreate", PhotonTargets.AllViaServer, new object[] { index, pos, target, itemID, posIndex, playerID, deathTimestamp });
    }

    // *RPC* 무기교체 아이템 생성
    private void OnRPCWeaponItemCreate(int index, Vector3 pos, Vector3 target, int itemID, int posIndex, int playerID, int deathTimestamp)
    {
        // A death timestamp of 0 means the item is not a death drop, so no death is recorded.
        if (deathTimestamp != 0)
        {
            SAObjectPlayer playerInfo = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerID);
            if (null != playerInfo)
            {
                GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp(playerInfo.index, playerInfo.nickName, playerInfo.csvChar.id.value, playerInfo.csvCharLevel.level.value, playerInfo.csvWeapon.id.value, playerInfo.csvWeaponLevel.level.value, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, playerInfo.index), deathTimestamp);
            }
        }

        // Keeps the local allocator at least as high as any index received, so items from
        // different senders are tracked under the indexes they were sent with.
        GSingletonMono<SAPlayManager>.Inst.weaponItem.allocIndex = Mathf.Max(GSingletonMono<SAPlayManager>.Inst.weaponItem.allocIndex, index);
        GSingletonMono<SAPlayManager>.Inst.weaponItem.Add(index, pos, target, itemID, posIndex);
    }

    // *서버* 무기교체 아이템 잡기 보냄
    public void SendGetWeaponItem(int ownerId, int index, int itemID, int posIndex, int timestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCGetWeaponItem", PhotonTargets.AllViaServer, new object[] { ownerId, index, itemID, posIndex, timestamp });
    }

    // *RPC* 무기교체 아이템 잡기 보냄
    private void OnRPCGetWeaponItem(int ownerId, int index, int itemID, int posIndex, int timestamp)
    {
        if (null != GSingletonMono<SAPlayManager>.Inst.map)
        {
            GSingletonMono<SAPlayManager>.Inst.map.RemoveUseRespawnPos(index, posIndex);
        }

        GSingletonMono<SAPlayManager>.Inst.weaponItem.Remove(index);
        // The pickup timestamp is passed for both time arguments of GetItem.
        GSingletonMono<SAPlayManager>.Inst.GetItem(ownerId, itemID, timestamp, timestamp);
    }

    // *서버* 무기 교체 요청
    public void SendWeaponChange(int weaponID, int weaponLevel, int endTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCWeaponChange", PhotonTargets.AllViaServer, new object[] { weaponID, weaponLevel, endTimestamp });
    }

    // *RPC* 무기 교체
    private void OnRPCWeaponChange(int weaponID, int weaponLevel, int endTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        // Cleared before the change is applied, so the player cannot start another weapon change
        // while this one is in progress.
        objSrc.enableWeaponChange = false;
        objSrc.SetWeaponChange(weaponID, weaponLevel, endTimestamp);

        // Only the client whose own player changed weapon logs the selection.
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
        {
            SAActon.Log(SAActon.E_TYPE.WeaponSelect, 0, weaponID);
        }
    }

    // *서버* 방어구 파괴 보냄
    public void SendDefenceDestroy(int index, int repairEndTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCDefenceDestroy", PhotonTargets.AllViaServer, new object[] { index, repairEndTimestamp });
    }

    // *RPC* 방어구 파괴되도록 수정
    private void OnRPCDefenceDestroy(int index, int repairEndTimestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
        if (null != defence)
        {
            // 방어구를 파괴 상태로 됨
            defence.repairEndTimestamp = repairEndTimestamp;
            defence.objDefence.SetState(SAObjectDefence.E_STATE.Destroy, true);

            // 방어구의 주인이 아님 (주인은 방어구 파괴 로그를 따로 보냄)
            if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && defence.team != GSingletonMono<SAPlayManager>.Inst.myPlayer.team)
            {
                SAActon.Log(SAActon.E_TYPE.DestroyDefence, 0, 1);
            }
        }
    }

    // *서버* 방어구가 자고 있는 상태로 되도록 변경 보냄
    public void SendDefenceWake(int index, int wakeTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCDefenceWake", PhotonTargets.AllViaServer, new object[] { index, wakeTimestamp });
    }

    // *RPC* 방어구를 자고 있는 상태로 수정
    private void OnRPCDefenceWake(int index, int wakeTimestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
        if (null != defence)
        {
            // sendRPC is cleared in each defence state handler, so the defence can request its
            // next state change once this one has been applied.
            defence.sendRPC = false;
            defence.wakeTimestamp = wakeTimestamp;
            defence.objDefence.SetState(SAObjectDefence.E_STATE.Wake, true);
        }
    }

    // *서버* 방어구 공격상태 보냄
    public void SendDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCDefenceAttack", PhotonTargets.AllViaServer, new object[] { index, damage, jsonSearchIndex, attackDelayTimestamp, GSingletonPun<GPhotonManager>.Inst.timeStamp });
    }

    // *RPC* 방어구 공격상태로 수정
    private void OnRPCDefenceAttack(int index, int damage, string jsonSearchIndex, int attackDelayTimestamp, int timestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        // Attack data is stored before the state changes, so the Attack state already has its
        // damage, targets and send timestamp, while wakeTimestamp holds the attack delay.
        SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
        if (null != defence)
        {
            defence.sendRPC = false;
            defence.wakeTimestamp = attackDelayTimestamp;
            defence.objDefence.SetAttack(damage, jsonSearchIndex, timestamp);
            defence.objDefence.SetState(SAObjectDefence.E_STATE.Attack, true);
        }
    }

    // *서버* 방어구가 숨은 상태로 되도록 변경 보냄
    public void SendDefenceHide(int index)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCDefenceHide", PhotonTargets.AllViaServer, new object[] { index });
    }

    // *RPC* 방어구를 숨은 상태로 수정
    private void OnRPCDefenceHide(int index)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
        if (null != defence)
        {
            defence.sendRPC = false;
            // Hiding clears the wake time to 0.
            defence.wakeTimestamp = 0;
            defence.objDefence.SetState(SAObjectDefence.E_STATE.Hide, true);
        }
    }

    // *서버* 방어구(깨우기)에 배터리 입력을 통한 수리 요청 보냄
    public void SendBatteryInputDefence(int senderIndex, int index, float decTime, int timestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCBatteryInputDefence", PhotonTargets.AllViaServer, new object[] { senderIndex, index, decTime, timestamp });
    }

    // *RPC* 방어구(깨우기)에 배터리 입력을 통한 수리 요청
    private void OnRPCBatteryInputDefence(int senderIndex, int index, float decTime, int timestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectDefence defence = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindDefence(index);
        if (null != defence)
        {
            // A repair end time of 0 means nothing is being repaired. The handler leaves early, so
            // the sender keeps its repair item and nothing is logged.
            if (0 == defence.repairEndTimestamp)
            {
                return;
            }

            // The repair end time is replaced with the sender's timestamp rather than reduced
            // locally, so every client ends up with the same value.
            defence.repairEndTimestamp = timestamp;
            SAUIObjectRepairTime.Create(defence.tmCache, decTime, SAConfig.UI_REPAIR_TIME_POS);
        }

        // The sender's repair item is used up even when the defence index matches no defence.
        SAObjectPlayer userInfo = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
        if (null != userInfo)
        {
            userInfo.repairItemID = 0;
        }

        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
            SAActon.Log(SAActon.E_TYPE.RepairDefence, 0, 1);
        }
    }

    // *서버* 안테나 생성 보냄
    public void SendCreateAntenna(PunTeams.Team team, int createTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCCreateAntenna", PhotonTargets.AllViaServer, new object[] { team, createTimestamp });
    }

    // *RPC* 안테나 생성
    private void OnRPCCreateAntenna(PunTeams.Team team, int createTimestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        // Antennas are looked up by the team value converted to byte.
        SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna((byte)team);
        if (null != antenna)
        {
            // Starting HP is the map's base antenna HP plus the team's bonus from GetAntennaIncHP,
            // and the antenna begins in the Respawn state.
            antenna.Add(createTimestamp, 0, 0, 0, GSingletonMono<SAPlayManager>.Inst.csvMap.atennaHP.value + GSingletonMono<SAPlayManager>.Inst.GetAntennaIncHP(team), SAObjectAntenna.E_STATE.Respawn);
        }
    }

    // *서버* 안테나 파괴 보냄
    public void SendDestroyAntenna(PunTeams.Team team, int destroyTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCDestroyAntenna", PhotonTargets.AllViaServer, new object[] { team, destroyTimestamp });
    }

    // *RPC* 안테나 파괴
    private void OnRPCDestroyAntenna(PunTeams.Team team, int destroyTimestamp)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna((byte)team);
        if (null != antenna)
        {
            // Regen time is multiplied by 1000 and rounded up before being added. With
            // destroyTimestamp 50000 and a regen time of 12.5, repairEndTimestamp becomes 62500.
            antenna.repairEndTimestamp = destroyTimestamp + Mathf.CeilToInt(GSingletonMono<SAPlayManager>.Inst.csvMap.antennaRegenTime.value * 1000.0f);
            if (null != antenna.objAntenna)
            {
                antenna.objAntenna.destroyTimestamp = destroyTimestamp;
                antenna.objAntenna.state = SAObjectAntenna.E_STATE.Destroy;
            }
        }

        // Only players on the other team log the antenna kill.
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && GSingletonMono<SAPlayManager>.Inst.myPlayer.team != team)
        {
            SAActon.Log(SAActon.E_TYPE.DestroyAtenna, 0, 1);
        }
    }

    // *서버* 안테나에 지니고 있는 배터리 입력을 통한 수리 요청 보냄
    public void SendBatteryInputAntenna(int senderIndex, int index, float decTime, int timestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCBatteryInputAntenna", PhotonTargets.AllViaServer, new object[] { senderIndex, index, decTime, timestamp });
    }

    // *RPC* 안테나에 지니고 있는 배터리 입력을 통한 수리 요청
    private void OnRPCBatteryInputAntenna(int senderIndex, int index, float decTime, int timestamp)
    {
        // Unlike the defence version, this handler does not check the map for null before casting
        // it.
        SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(index);
        if (null != antenna)
        {
            if (0 == antenna.repairEndTimestamp)
            {
                return;
            }

            // Turns the global antenna-repair-time flag on before moving the repair end time to
            // the sender's timestamp.
            GSingletonMono<SAPlayFuncManager>.Inst.enableAntennaRepairTime = true;
            antenna.repairEndTimestamp = timestamp;
            SAUIObjectRepairTime.Create(antenna.tmCache, decTime, SAConfig.UI_REPAIR_TIME_POS);
        }

        SAObjectPlayer userInfo = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
        if (null != userInfo)
        {
            userInfo.repairItemID = 0;
        }

        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
            SAActon.Log(SAActon.E_TYPE.RepairAtenna, 0, 1);
        }
    }

    // *서버* 추임새 대상 생성 보냄
    public void SendLikeCreate(int senderIndex, Vector3 pos, Vector3 target, int point, int destroyTimestamp, int nextTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCLikeCreate", PhotonTargets.AllViaServer, new object[] { senderIndex, pos, target, point, destroyTimestamp, nextTimestamp });
    }

    // *RPC* 추임새 대상 생성
    public void OnRPCLikeCreate(int senderIndex, Vector3 pos, Vector3 target, int point, int destroyTimestamp, int nextTimestamp)
    {
        if (null == objSrc)
        {
            return;
        }

        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        // nextTimestamp 0 means the like box keeps its current schedule.
        if (0 != nextTimestamp)
        {
            (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).likeBox.nextTimestamp = nextTimestamp;
        }
        // senderIndex is used as the marker's index, and the allocator is raised to at least that
        // value.
        GSingletonMono<SAPlayManager>.Inst.like.allocIndex = Mathf.Max(GSingletonMono<SAPlayManager>.Inst.like.allocIndex, senderIndex);
        GSingletonMono<SAPlayManager>.Inst.like.Add(senderIndex, pos, target, Quaternion.identity, point, destroyTimestamp);
    }
    
    // *서버* 추임새 입력 보냄
    public void SendLikeInput(int senderIndex, int antennaIndex)
    {
        if (null == objSrc)
        {
            return;
        }

        // Sends the sender's current likePoint total, so the whole amount is deposited at once.
        SendRPCData("OnRPCLikeInput", PhotonTargets.AllViaServer, new object[] { senderIndex, antennaIndex, objSrc.likePoint });
    }

    // *RPC* 추임새 입력
    private void OnRPCLikeInput(int senderIndex, int antennaIndex, int likePoint)
    {
        SAObjectPlayer userInfo = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
        if (null != userInfo)
        {
            // 추임새 입력 출력 연출
            if (null != GSingletonMono<SAPlayManager>.Inst.map)
            {
                SAMapObjectAntenna antenna = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindAntenna(antennaIndex);
                if (null != antenna && null != antenna.objAntenna)
                {
                    // The deposit effect shows the local likePoint before the deduction below.
                    SAUIObjectLike.Create(antenna.objAntenna.tmCache, userInfo.team, userInfo.likePoint, Vector3.zero);
                }
            }

            // 포인트 감소
            userInfo.likePoint -= likePoint;
            if (0 > userInfo.likePoint)
            {
                userInfo.likePoint = 0;
            }

            // 음성 : 추임새 입력
            if (this.objSrc == GSingletonMono<SAPlayManager>.Inst.myPlayer)
            {
                SACSVCharacterVoice.S_Data characterVoiceData = GSingleton<SACSVManager>.Inst.characterVoice.GetData(this.objSrc.csvChar.id.value);
                if (0 != characterVoiceData.id.value)
                {
                    GSingletonMono<GSoundManager>.Inst.Add(characterVoiceData.likeUp.value, false, this.objSrc.tmCache, false, 0.0f, false, 1.0f, 100.0f, 1.0f);
                }
            }

            // 사운드 : 추임새 입력 완료
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_COMPLETE), false, userInfo.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
        }

        // Score and deposit counters are updated even when the sender's player object is not found
        // locally.
        PunTeams.Team team = GSingletonMono<SAPlayManager>.Inst.GetTeam(senderIndex);
        GSingletonMono<SAPlayManager>.Inst.UpdateScore(team, likePoint);
        GSingletonMono<SAPlayManager>.Inst.UpdateCountInfo(GSingletonMono<SAPlayManager>.Inst.hashLikeInputCount, senderIndex, likePoint);

        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
            SAActon.Log(SAActon.E_TYPE.InputLikePoint, 0, likePoint);
        }
    }

    // *서버* 추임새 표식 획득 보냄
    public void SendGetLike(int senderIndex, int likeIndex, int point)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCGetLike", PhotonTargets.AllViaServer, new object[] { senderIndex, likeIndex, point });
    }

    // *RPC* 추임새 표식 획득
    private void OnRPCGetLike(int senderIndex, int likeIndex, int likePoint)
    {
        // Points go to the sender only when this call removes the marker, so a repeated claim for
        // the same marker awards nothing. A dead sender (hp 0) gets nothing either.
        if (true == GSingletonMono<SAPlayManager>.Inst.like.Remove(likeIndex))
        {
            SAObjectPlayer senderObject = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(senderIndex);
            if (null != senderObject && 0 < senderObject.hp)
            {
                senderObject.likePoint += likePoint;
                SAUIObjectLike.Create(senderObject.tmCache, senderObject.team, likePoint, SAConfig.UI_LIKE_GET_POS);

                GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.LIKE_GET), false, senderObject.tmCache, false, 0.0f, true, 2.0f, 10.0f, 1.0f);
            }
        }

        // The local log needs the local player alive and equal to the sender, whether or not the
        // marker was removed.
        if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && 0 < GSingletonMono<SAPlayManager>.Inst.myPlayer.hp && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
        {
            SAActon.Log(SAActon.E_TYPE.GetLikePoint, 0, likePoint);
        }
    }

    // *서버* 로켓 이용중 갱신 보냄
    public void SendRocketRideTime(PunTeams.Team team, int senderIndex, int rocketIndex)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCRocketRideTime", PhotonTargets.AllViaServer, new object[] { team, senderIndex, rocketIndex });
    }

    // *RPC* 로켓 이용중 갱신
    private void OnRPCRocketRideTime(PunTeams.Team team, int senderIndex, int rocketIndex)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectRocket rocket = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindRocket(team, rocketIndex);
        if (null != rocket)
        {
            rocket.playerIndex = senderIndex;
        }
    }

    // *서버* 로켓 타기 보냄
    public void SendRocketRide(PunTeams.Team team, int senderIndex, int respawnTimestamp, int targetIndex, int rocketIndex)
    {
        if (null == objSrc)
        {
            return;
        }

        SendRPCData("OnRPCRocketRide", PhotonTargets.AllViaServer, new object[] { team, senderIndex, respawnTimestamp, targetIndex, rocketIndex });
    }

    // *RPC* 로켓 타기
    private void OnRPCRocketRide(PunTeams.Team team, int senderIndex, int respawnTimestamp, int targetIndex, int rocketIndex)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        SAMapObjectRocket rocket = (GSingletonMono<SAPlayManager>.Inst.map as SAMapAntenna).FindRocket(team, rocketIndex);
        if (null != rocket)
        {
            // The rider, respawn time and target are applied before the local-player check, so
            // every client updates the rocket.
            rocket.SetRide(senderIndex, respawnTimestamp, targetIndex);

            // 내가 로켓을 탄 경우 스킬 입력 취소
            if (null != GSingletonMono<SAPlayManager>.Inst.myPlayer && senderIndex == GSingletonMono<SAPlayManager>.Inst.myPlayer.index)
            {
                // A local player who boards a rocket has any pending skill input cancelled.
                GSingletonMono<GUIManager>.Inst.Get<SAUIPlayInput>().CancelSkill();
                SAActon.Log(SAActon.E_TYPE.UseCannon, rocketIndex, 1);
            }
        }
    }

    // 데미지 보냄
    public void SendDamageObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, bool Invincibility, int shieldResult)
    {
        SendRPCData("OnRPCDamageObject", PhotonTargets.AllViaServer, new object[] { sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, damage, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp, Invincibility, shieldResult });
    }

    // *RPC* 데미지
    private void OnRPCDamageObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int damage, int seq, int timestamp, bool Invincibility, int shieldResult)
    {
        SAObject.S_Index index;
        index.type = recvType;
        index.index = recvIndex;
        // The receiver is resolved from type and index on each client. An unknown target is
        // ignored.
        SAObject receiver = SAObject.GetIndexTarget(index);
        if (null != receiver)
        {
            receiver.SetDamage(sendType, sendID, charID, skillID, buffID, costumeBuffID, damage, seq, false, timestamp, Invincibility, shieldResult);
        }
    }

    // 회복 보냄
    public void SendHealObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq)
    {
        SendRPCData("OnRPCHealObject", PhotonTargets.AllViaServer, new object[] { sendType, sendID, recvType, recvIndex, charID, skillID, buffID, costumeBuffID, heal, seq, GSingletonPun<GPhotonManager>.Inst.timeStamp });
    }

    // *RPC* 회복
    private void OnRPCHealObject(SAObject.E_OBJECT sendType, int sendID, SAObject.E_OBJECT recvType, int recvIndex, int charID, int skillID, int buffID, int costumeBuffID, int heal, int seq, int timestamp)
    {
        SAObject.S_Index index;
        index.type = recvType;
        index.index = recvIndex;
        SAObject receiver = SAObject.GetIndexTarget(index);
        if (null != receiver)
        {
            receiver.SetHeal(sendType, sendID, charID, skillID, buffID, costumeBuffID, heal, seq, false, timestamp);
        }
    }

    // *서버* 긴급 방에 입장한 사용자 사망 보냄
    public void SendCloseRoomPlayer(int playerID, int deathTimestamp)
    {
        SendRPCData("OnRPCCloseRoomPlayer", PhotonTargets.AllViaServer, new object[] { playerID, deathTimestamp });
    }

    // *RPC* 긴급 방에 입장한 사용자 사망
    private void OnRPCCloseRoomPlayer(int playerID, int deathTimestamp)
    {
        SAObjectPlayer player = GSingletonMono<SAPlayManager>.Inst.FindObjectPlayer(playerID);
        if (null != player)
        {
            // hp is forced to 0 before the death is recorded with the player's kill count.
            player.hp = 0;
            GSingletonMono<SAPlayManager>.Inst.AddDeathTimestamp(playerID, player.nickName, player.csvChar.id.value, player.csvCharLevel.level.value, player.csvWeapon.id.value, player.csvWeaponLevel.level.value, GSingletonMono<SAPlayManager>.Inst.GetCountInfo(GSingletonMono<SAPlayManager>.Inst.hashKillCount, player.index), deathTimestamp);
        }
    }

    // *서버* 긴급 방 입장 시간 정보 보냄
    public void SendCloseRoomTime(int closeTimestamp, int roomIndex, int doorIndex, bool isAllClose)
    {
        SendRPCData("OnRPCCloseRoomTime", PhotonTargets.AllViaServer, new object[] { closeTimestamp, roomIndex, doorIndex, isAllClose });
    }

    // *RPC* 긴급 방 입장 시간 정보 갱신
    private void OnRPCCloseRoomTime(int closeTimestamp, int roomIndex, int doorIndex, bool isAllClose)
    {
        if (null == GSingletonMono<SAPlayManager>.Inst.map)
        {
            return;
        }

        // Close rooms belong to Blackout maps, so the map is cast to SAMapBlackout.
        SAMapBlackout map = GSingletonMono<SAPlayManager>.Inst.map as SAMapBlackout;

        // Per-door close data is applied only for a single closure. allCloseRoom is always
        // overwritten, so a false value reopens the all-rooms state.
        if (false == isAllClose)
        {
            map.SetCloseDoorData(closeTimestamp, roomIndex, doorIndex);
        }

        map.allCloseRoom = isAllClose;
    }

    // *서버* 게임 전 설정 데이터 보냄
    public void SendSettingRoomData(int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel, bool readyComplete)
    {
        // Uses photonView.RPC directly. Only the ready-complete state is buffered, so later
        // joiners receive the final ready data and not intermediate selections.
        photonView.RPC("OnRPCSettingRoomData", readyComplete ? PhotonTargets.AllBuffered : PhotonTargets.All, charID, charLevel, costumeID, costumeLevel, weaponID, weaponLevel, readyComplete);
    }

    [PunRPC]
    private void OnRPCSettingRoomData(int charID, int charLevel, int costumeID, int costumeLevel, int weaponID, int weaponLevel, bool readyComplete)
    {
        this.settingRoomCharID.value = charID;
        this.settingRoomCharLevel.value = charLevel;
        this.settingRoomCostumeID.value = costumeID;
        this.settingRoomCostumeLevel.value = costumeLevel;
        this.settingRoomWeaponID.value = weaponID;
        this.settingRoomWeaponLevel.value = weaponLevel;
        this.settingRoomReadyComplete.value = readyComplete;
        // Marks that real data has arrived, as opposed to the zeros set by OnDisable.
        this.settingRoomDataUpdate.value = true;

        // Registers the player object only once the play manager already holds players, keyed by
        // this view's ownerId and this sync object.
        if (0 < GSingletonMono<SAPlayManager>.Inst.hashPlayer.Count)
        {
            GSingletonMono<SAPlayManager>.Inst.AddObjectPlayer(photonView.ownerId, this.settingRoomCharID.value, this.settingRoomCharLevel.value, this.settingRoomWeaponID.value, this.settingRoomWeaponLevel.value, this.settingRoomCostumeID.value, this.settingRoomCostumeLevel.value, this);
        }
    }

    // *서버* 인게임 리워드 다이아몬드 지급상태 보냄
    public void SendInGameReward(bool isReward)
    {
        // Buffered so clients joining later also learn the reward state.
        photonView.RPC("OnRPCInGameReward", PhotonTargets.AllBuffered, isReward);
    }

    [PunRPC]
    private void OnRPCInGameReward(bool isReward)
    {
        this.inGameReward.value = isReward;
    }

    // *서버* 게임 데이터 로딩 완료 보냄
    public void SendDataLoadingComplete()
    {
        // Buffered, so later joiners also see this object as loaded.
        photonView.RPC("OnRPCDataLoadingComplete", PhotonTargets.AllBuffered);
    }

    [PunRPC]
    private void OnRPCDataLoadingComplete()
    {
        this.dataLoadingComplete.value = true;
    }
}
