/*
 * Runs the lobby scene. Start registers a Photon connect callback, links the input handler back to
 * the scene, clones the background plane materials and shows the lobby UI. Outside a room, it also
 * replays any pending abort reward in the open-box popup, or reopens an unfinished one. While in a
 * room, Update chooses between the team-search popup and the match-setting-enter popup by
 * comparing the match enter time with the server timestamp. Start and Update both call _UpdateBox,
 * which keeps one pooled box object per slot in m_objBox in step with the user's box data.
 * OnDestroy frees the cloned materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using common;
  
public class SASceneLobby : MonoBehaviour
{
    /// <summary>
    /// Renderers whose materials are cloned in Start so each plane owns its own copy.
    /// </summary>
    public Renderer[]                   rendererPlane   = null;     // 배경판 랜더러
    /// <summary>
    /// Index in this array is the box slot number used by _UpdateBox, _ReleaseBox and GetBoxSlot.
    /// </summary>
    public Transform[]                  tmBoxPos        = null;     // 박스 위치
    public SASceneLobbyInput            input           = null;     // 입력

    /// <summary>
    /// Cloned materials owned by this scene, one per entry in rendererPlane; OnDestroy destroys
    /// them.
    /// </summary>
    private Material[]                  m_materialPlane = null;     // 배경판 재질
    private GFPS                        m_fps           = null;     // FPS
    /// <summary>
    /// Spawned box object per slot, parallel to tmBoxPos; null where the slot has no box or
    /// spawning failed.
    /// </summary>
    private SAObjectBoxUI[]             m_objBox        = null;     // 박스 오브젝트 

    void Awake()
    {
        // Sized in Awake so the array exists before Start's first _UpdateBox call indexes it by
        // slot.
        m_objBox = new SAObjectBoxUI[tmBoxPos.Length];
    }

	void Start()
	{
        // UI
        GSingletonMono<GUIManager>.Inst.Get<SAUIPlayLimitMaxPing>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Default);

        // 포톤매니저 콜백
        GSingletonPun<GPhotonManager>.Inst.callbackConnect = this.OnPhotonConnectCB;
        // Back-reference so the input handler can reach this scene, for example to call
        // GetBoxSlot.
        input.sceneLobby = this;

        // 배경판 재질
        if (0 < rendererPlane.Length)
        {
            m_materialPlane = new Material[rendererPlane.Length];
            for (int i = 0; i < rendererPlane.Length; ++i)
            {
                // Copying the shared material lets the queue change below affect only this plane,
                // not every renderer using the asset.
                m_materialPlane[i] = new Material(rendererPlane[i].sharedMaterial);
                // 3001 is one step past Unity's Transparent queue (3000), so these planes draw
                // after ordinary transparent objects.
                m_materialPlane[i].renderQueue = 3001;
                rendererPlane[i].sharedMaterial = m_materialPlane[i];
            }
        }

        // UI
        GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        // 방 입장 전
        if (false == GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            // 이전 보상 정보가 있다면
            if (null != GSingletonMono<SAUserManager>.Inst.abortReward)
            {
                // Reset first so items from an earlier popup don't mix with this reward; type must
                // be set before the Daily checks below read it.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Reset();
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type = (NetBase.E_BOX_TYPE)GSingletonMono<SAUserManager>.Inst.abortReward.Type;
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = GSingletonMono<SAUserManager>.Inst.abortReward.Grade;

                // 골드 & 캐시
                GSingletonMono<SAUserManager>.Inst.gold -= GSingletonMono<SAUserManager>.Inst.abortReward.Gold;
                GSingletonMono<SAUserManager>.Inst.cash -= GSingletonMono<SAUserManager>.Inst.abortReward.Cash;

                // 보상 정보
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, GSingletonMono<SAUserManager>.Inst.abortReward.Gold);
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, GSingletonMono<SAUserManager>.Inst.abortReward.Cash);

                // 캐릭터
                if (null != GSingletonMono<SAUserManager>.Inst.abortReward.Chars && null != GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id)
                {
                    // 획득한 아이템 조각 빼기
                    if (-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv)
                    {
                        // Recv of -1 skips the deduction. For Daily boxes Recv is used directly as
                        // the piece id with count Cnt[0]; otherwise Recv is an index into Id and
                        // Cnt, e.g. Recv = 2 deducts Cnt[2] pieces of Id[2].
                        if (NetBase.E_BOX_TYPE.Daily == GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type)
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[0]);
                        }
                        else
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv], -GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv]);
                        }
                    }

                    // 보상 정보
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Char, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Id, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Cnt, GSingletonMono<SAUserManager>.Inst.abortReward.Chars.Recv);
                }

                // 코스튬
                if (null != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes && null != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id)
                {
                    // 획득한 아이템 조각 빼기
                    if (-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv)
                    {
                        // Same Daily/index rule as the character branch, applied to the costume
                        // arrays.
                        if (NetBase.E_BOX_TYPE.Daily == GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type)
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt[0]);
                        }
                        else
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv], -GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv]);
                        }
                    }

                    // 보상 정보
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Costume, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Id, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Cnt, GSingletonMono<SAUserManager>.Inst.abortReward.Costumes.Recv);
                }

                // 무기
                if (null != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons && null != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id)
                {
                    // 획득한 아이템 조각 빼기
                    if (-1 != GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv)
                    {
                        // Same Daily/index rule again, applied to the weapon arrays.
                        if (NetBase.E_BOX_TYPE.Daily == GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().type)
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv, -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[0]);
                        }
                        else
                        {
                            GSingletonMono<SAUserManager>.Inst.UpdateCharPiece(GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id[GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv], -GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt[GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv]);
                        }
                    }

                    // 보상 정보
                    GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Weapon, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Id, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Cnt, GSingletonMono<SAUserManager>.Inst.abortReward.Weapons.Recv);
                }

                // Shown only after every item is added, so the popup opens with the full list.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                // Cleared so the same abort reward is not replayed the next time the lobby starts.
                GSingletonMono<SAUserManager>.Inst.abortReward = null;
            }
            else if (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().unfinished)
            {
                // With no abort reward, an open-box popup flagged unfinished is reopened.
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            }
        }

        // First sync of box objects with the user's box data, before any Update frame.
        _UpdateBox();
    }

    void OnDestroy()
    {
        // 배경판 재질
        if (null != m_materialPlane)
        {
            for (int i = 0; i < m_materialPlane.Length; ++i)
            {
                if (null != m_materialPlane[i])
                {
                    // These materials were created with new Material, so they are destroyed
                    // explicitly; nulling each entry keeps a repeated pass from touching a
                    // destroyed object.
                    UnityEngine.Object.DestroyImmediate(m_materialPlane[i]);
                    m_materialPlane[i] = null;
                }
            }
        }

        // F P S
        if (null != m_fps)
        {
            UnityEngine.Object.Destroy(m_fps.gameObject);
            m_fps = null;
        }
    }

    void Update()
    {
        if (GSingletonPun<GPhotonManager>.Inst.inRoom)
        {
            // userCount is fixed at 1, so this block runs whenever the map allows more than one
            // user; a map with maxUser 1 skips it.
            int userCount = 1;
            SACSVMap.S_Data csvMap = GSingletonMono<SAPlayManager>.Inst.csvMap;
            if (userCount < csvMap.maxUser.value)
            {
                // A value of 0 means no enter time is set, which leads to the team-search popup
                // instead.
                int settingEnterTime = GSingletonMono<SAPlayManager>.Inst.matchSettingEnterTime;
                // 설정 입장 시간이 없다면
                if (0 == settingEnterTime)
                {
                    // 팀 구성 팝업이 뜨지 않았다면
                    if (false == GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().isShow)
                    {
                        // 팝업
                        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().type = SAUITeamMakePopup.E_TYPE.Search;
                        GSingletonMono<GUIManager>.Inst.Get<SAUITeamMakePopup>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                    }
                }
                else if ((uint)settingEnterTime > (uint)GSingletonPun<GPhotonManager>.Inst.serverTimestamp)
                {
                    //팀 재구성 중이면 보상이 없으니 나가지 못함
                    if (SAUISceneLobby.E_MENU.SettingRoom != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
                    {
                        // The isShow check makes the close-all sequence run once, not on every
                        // frame while the popup is open.
                        if (false == GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow)
                        {
                            // Each listed lobby popup is closed so the match-setting-enter popup
                            // is the one left on screen.
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIUserInfo>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOptionLanguage>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOption>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIRank>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIChatChangeChannel>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyArenaGrade>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyShop>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

                            // Tutorial state is reset and the menu returned to Lobby before the
                            // enter popup is shown.
                            GSingletonMono<SATutorialManager>.Inst.Reset();
                            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu = SAUISceneLobby.E_MENU.Lobby;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                        }
                    }
                }
                else
                {
                    // Once the enter time has passed, the popup is only shown; other popups are
                    // left open and the menu is not changed.
                    if (SAUISceneLobby.E_MENU.SettingRoom != GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().menu)
                    {
                        if (false == GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().isShow)
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIPopupMatchSettingEnter>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                        }
                    }
                }
            }
        }

        // Runs every frame, so added or removed boxes appear or disappear within one frame.
        _UpdateBox();
    }

    /// <summary>
    /// 박스 슬롯
    /// </summary>
    public int GetBoxSlot(Transform tm)
    {
        // Matches by reference; any transform that is not one of the box positions returns -1.
        for (int i = 0; i < tmBoxPos.Length; ++i)
        {
            if (tmBoxPos[i] == tm)
                return i;
        }
        return -1;
    }

    private void _UpdateBox()
    {
        for (int i = 0; i < tmBoxPos.Length; ++i)
        {
            // A null result means the slot is empty, and its object is released.
            SAUserManager.S_Box boxData = GSingletonMono<SAUserManager>.Inst.GetBoxData(i);
            if (null != boxData)
            {
                // The grade picks the CSV row whose prefab is spawned.
                SACSVBoxInfo.S_Data csvBox = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxData.boxGrade);
                // Spawning happens only for an empty slot; an object already there is kept as is.
                if (null == m_objBox[i])
                {
                    // If the pool returns null, the slot stays null and the next _UpdateBox call
                    // tries again.
                    if (null != (m_objBox[i] = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(csvBox.prefab.value)))
                    {
                        m_objBox[i].slot = i;
                        m_objBox[i].parent = tmBoxPos[i];
                        // Animator is turned off, so the box stays in a still pose when placed.
                        m_objBox[i].animator.enabled = false;
                    }
                }
            }
            else
            {
                _ReleaseBox(i);
            }
        }
    }

	private void _ReleaseBox(int slot)
    {
        if (null != m_objBox[slot])
        {
            // Hands the object back to the pool along with SAPlayManager's tmCache.
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBox[slot].gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            // Nulled so a later _UpdateBox call can spawn a fresh object for this slot.
            m_objBox[slot] = null;
        }
    }

    private void OnWebResponseAddBoxCB(BestHTTP.HTTPRequest req, BestHTTP.HTTPResponse resp)
    {
        NetBase.BoxAdd.Ack ack = null;
        // Response fills ack by ref and returns the outcome category that the switch acts on.
        switch (SAWeb.Response<NetBase.BoxAdd.Ack>(req, resp, ref ack))
        {
            // Uses the slot, arena and grade from the server reply, then refreshes that slot in
            // the team-select UI.
            case SAWeb.E_RESPONSE.Success:
                // 박스 추가
                GSingletonMono<SAUserManager>.Inst.AddBox(ack.Slot, ack.box.Arena, ack.box.Grade);
                GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(ack.Slot);
                break;
            case SAWeb.E_RESPONSE.Local:
                // Local outcome fills the first empty slot of 0 to 3 with arena 1 and grade min(i
                // + 1, 3): slot 0 gets 1, slot 1 gets 2, slots 2 and 3 get 3. Only one box is
                // added, and nothing happens if all four slots are full.
                for (int i = 0; i < 4; ++i)
                {
                    if (null == GSingletonMono<SAUserManager>.Inst.GetBoxData(i))
                    {
                        // 박스 추가
                        GSingletonMono<SAUserManager>.Inst.AddBox(i, 1, Mathf.Min(i + 1, 3));
                        GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(i);
                        break;
                    }
                }
                break;
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                // Server, transport and JSON failures all disconnect, passing the request URI.
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:
                // Redirects are ignored with no state change.
                break;
        }
    }

    private void OnPhotonConnectCB(bool error, DisconnectCause cause)
    {
        if (error)
        {
            switch (cause)
            {
                case DisconnectCause.MaxCcuReached:
                    // While any of these four reward or box popups is showing, the max-CCU popup
                    // is held back.
                    if (true == GSingletonMono<GUIManager>.Inst.Get<SAUILevelUpFX>().isShow || true == GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().isShow || true == GSingletonMono<GUIManager>.Inst.Get<SAUIBoxInfo>().isShow || true == GSingletonMono<GUIManager>.Inst.Get<SAUISimpleBoxInfoList>().isShow)
                    {
                        return;
                    }
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().type = SAUIPhtonMaxCCU.E_TYPE.InGame;
                    GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
                    break;

                case DisconnectCause.AuthenticationTicketExpired:
                    // An expired ticket and any unlisted cause both disconnect with the cause name
                    // in the message.
                    SAWeb.Disconnect("Photon connection error=" + cause.ToString());
                    break;

                case DisconnectCause.DisconnectByClientTimeout:
                    // Client timeouts are ignored here: no popup and no disconnect.
                    break;

                default:
                    SAWeb.Disconnect("Photon connection error=" + cause.ToString());
                    break;
            }
        }
        else
        {
            // A successful connect hides any max-CCU popup left open from an earlier failure.
            GSingletonMono<GUIManager>.Inst.Get<SAUIPhtonMaxCCU>().Show(false, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
        }
    }
}
