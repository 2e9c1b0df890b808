/*
 * Runs a box-opening reward sequence. Callers queue reward entries with AddBoxItem. Show(true)
 * swaps the music, hides the other UI, spawns a pooled 3D box scene and starts OnPlay. OnPlay
 * waits for entries and for OnClickNext presses, then reveals each entry as a pooled item widget,
 * sometimes through a selection popup, and finally lays all widgets out in a grid. m_IsNextItem is
 * the handshake between OnClickNext and the coroutine. Show(false) restores the music, UI and
 * pooled objects, and only reshows the follow-up panel once the queue is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SAUIOpenBox : GUIBase
{
    /// <summary>
    /// One queued reward: its item type, parallel arrays of candidate ids and amounts, and
    /// selectIndex, which picks the granted pair; -1 means a selection popup decides.
    /// </summary>
    public struct S_Data
    {
        public GCryptValue<NetBase.E_ITEM> type;
        public GCryptValue<int>[] id;
        public GCryptValue<int>[] amount;
        public GCryptValue<int> selectIndex;
    }

    public UIGrid uiGridGetItem;
    public UILabel uiLabelBoxAmount;
    public UITexture uiTextureBox;
    public GameObject goItem;
    public GameObject goItemAmount;

    public NetBase.E_BOX_TYPE type { get; set; }

    public int grade
    {
        set
        {
            // Reloads the CSV row, box texture and 3D box only when the grade changes or no box
            // object exists yet, so setting the same grade again with a box loaded does nothing.
            if (m_stCSV.grade.value != value || null == m_objBoxUI)
            {
                m_stCSV = GSingleton<SACSVManager>.Inst.boxInfo.GetData(value);
                uiTextureBox.mainTexture = Resources.Load<Texture>(string.Format("UI/Textures/Box/{0}", m_stCSV.icon.value));
                _LoadObjBoxUI();
            }
        }
    }

    public GUIBase uiNext
    {
        set
        {
            // The panel is hidden at once and its popup type stored, so Show(false) can reopen it
            // the same way after every reward has been shown.
            m_uiNext = value;
            if (null != m_uiNext)
            {
                m_ePopupTypeNext = m_uiNext.popupType;
                m_uiNext.Show(false);
            }
        }
    }

    /// <summary>
    /// Entries leave the queue only partway through their reveal in OnPlay, so this stays true
    /// while the last one is still on screen.
    /// </summary>
    public bool unfinished { get { return 0 < m_queueGetItem.Count; } }

    private GUIBase m_uiNext;
    private UITweener[] m_uiTween;
    private Coroutine m_coroutine;
    /// <summary>
    /// Raised by OnClickNext, or by OnPlay itself after a popup selection; OnPlay resets it each
    /// time it consumes a press.
    /// </summary>
    private bool m_IsNextItem;
    /// <summary>
    /// Total is the value until a next panel is assigned.
    /// </summary>
    private E_POPUP_TYPE m_ePopupTypeNext = E_POPUP_TYPE.Total;
    private List<SAUIOpenBoxItem> m_listItem = new List<SAUIOpenBoxItem>();
    private Queue<S_Data> m_queueGetItem = new Queue<S_Data>();
    /// <summary>
    /// Scratch list filled and emptied within a single AddBoxItem call.
    /// </summary>
    private List<int> m_listHasItem = new List<int>();
    private GameObject m_goBoxOpen;
    private SAObjectBoxUI m_objBoxUI;
    private Camera m_cameraBoxOpen;
    private SACSVBoxInfo.S_Data m_stCSV;
    /// <summary>
    /// Music playing before the panel opened, restored when it hides.
    /// </summary>
    private string m_strRecentBGM = string.Empty;

    public override void Awake()
    {
        base.Awake();
        // Collected once and replayed from the start for every reveal that does not go through a
        // selection popup.
        m_uiTween = GetComponentsInChildren<UITweener>();
    }

    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
        {
            return false;
        }

        if (IsShow)
        {
            m_strRecentBGM = GSingletonMono<GSoundManager>.Inst.bgm;
            GSingletonMono<GSoundManager>.Inst.PlayBGM("AUdio/bgm/bgm_box_reward");

            // visible is off while ShowList(false) runs and set back on afterwards, so this panel
            // is visible once the list hide is done.
            visible = false;

            GSingletonMono<GUIManager>.Inst.ShowList(false);

            visible = true;

            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = false;

            // The pooled box scene supplies the camera used for the screen blur; if the pool
            // returns null, _LoadObjBoxUI below loads nothing.
            if (null != (m_goBoxOpen = GSingletonMono<SAPlayManager>.Inst.pool.Add("Prefabs/BoxOpen/BoxOpen")))
            {
                m_cameraBoxOpen = m_goBoxOpen.GetComponentInChildren<Camera>();
            }
            _LoadObjBoxUI();

            // OnPlay waits until something is queued, so AddBoxItem may be called before or after
            // Show(true).
            m_coroutine = StartCoroutine(OnPlay());
        }
        else
        {
            GSingletonMono<GSoundManager>.Inst.PlayBGM(m_strRecentBGM);

            GSingletonMono<GUIManager>.Inst.ShowList(true);

            _ReleaseBoxUI();

            GSingletonMono<GUIManager>.Inst.Get<SAUISceneLobby>().cameraVisible = true;

            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().Show(false);
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().Show(false);

            if (null != m_goBoxOpen)
            {
                GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_goBoxOpen, GSingletonMono<SAPlayManager>.Inst.tmCache);
                m_goBoxOpen = null;
            }

            if (null != m_cameraBoxOpen)
            {
                GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show(false, m_cameraBoxOpen, this);
            }

            // Stopping the coroutine mid-sequence leaves the unrevealed entries in the queue.
            if (null != m_coroutine)
            {
                StopCoroutine(m_coroutine);
                m_coroutine = null;
            }

            // An empty queue means every reward was revealed: widgets go back, and the follow-up
            // panel opens once before the reference is dropped.
            if (0 == m_queueGetItem.Count)
            {
                _ReleaseItem();
                if (null != m_uiNext)
                {
                    m_uiNext.Show(true, m_ePopupTypeNext);
                    m_uiNext = null;
                }
            }
            else if (false == m_IsNextItem && 0 < m_listItem.Count)
            {
                // Hidden mid-sequence before the click that would place the newest widget: it is
                // merged or moved into the grid here, as OnPlay would have done.
                SAUIOpenBoxItem uiItem = m_listItem[m_listItem.Count - 1];
                if (false == _IsSameItem(uiItem))
                {
                    uiItem.tmCache.parent = uiGridGetItem.transform;
                    uiItem.tmCache.localPosition = Vector3.zero;
                    uiItem.tmCache.localRotation = Quaternion.identity;
                    uiItem.tmCache.localScale = Vector3.one;
                }
            }
        }
        return true;
    }

    public void OnClickNext()
    {
        // While OnPlay runs, a click only raises the flag. Once OnPlay has cleared m_coroutine, a
        // click plays the reward sound and closes the panel.
        if (null != m_coroutine)
        {
            m_IsNextItem = true;
        }
        else
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_GET_REWARD), false);
            Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        }
    }

    public bool AddBoxItem(NetBase.E_ITEM type, int id, int amount)
    {
        // Passes selectIndex 0. For a Daily box with a non-currency item, the overload below still
        // turns that into -1 (selection mode).
        return AddBoxItem(type, new int[] { id }, new int[] { amount }, 0);
    }

    public void Reset()
    {
        // Drops queued entries and returns the widgets; the coroutine and box scene are left
        // untouched.
        m_queueGetItem.Clear();
        _ReleaseItem();
    }

    /// <summary>
    /// Validates and queues one reward entry. A false return means nothing was queued. Validation
    /// depends on the item type and on this panel's box type, not only on the arguments.
    /// </summary>
    public bool AddBoxItem(NetBase.E_ITEM type, int[] id, int[] amount, int selectIndex)
    {
        switch (type)
        {
            case NetBase.E_ITEM.Gold: case NetBase.E_ITEM.Cash:
                // Currency rewards are rejected when the first amount is zero or negative; their
                // ids are not checked.
                if (0 >= amount.Length || 0 >= amount[0]) { return false; }
                break;
            default:
                switch (this.type)
                {
                    case NetBase.E_BOX_TYPE.Normal:
                        // Normal boxes reject an entry whose first id is 0.
                        if (null == id || 0 >= id.Length || 0 == id[0]) { return false; }
                        break;
                    case NetBase.E_BOX_TYPE.Daily:
                        // A Daily box with selectIndex 0 or less always becomes selection mode
                        // (-1). For Char and Weapon items, every character or weapon the user
                        // holds at least one piece of is gathered as an extra candidate. Costume
                        // gathers none.
                        if (0 >= selectIndex)
                        {
                            switch (type)
                            {
                                case NetBase.E_ITEM.Char:
                                    foreach (KeyValuePair<int, SACSVCharacter.S_Data> kvp in GSingleton<SACSVManager>.Inst.character.hashList)
                                    {
                                        if (0 < GSingletonMono<SAUserManager>.Inst.GetCharPieceAmount(kvp.Key))
                                        {
                                            m_listHasItem.Add(kvp.Key);
                                        }
                                    }
                                    break;
                                case NetBase.E_ITEM.Costume:
                                    break;
                                case NetBase.E_ITEM.Weapon:
                                    foreach (KeyValuePair<int, SACSVWeapon.S_Data> kvp in GSingleton<SACSVManager>.Inst.weapon.hashList)
                                    {
                                        if (0 < GSingletonMono<SAUserManager>.Inst.GetWeaponPieceAmount(kvp.Key))
                                        {
                                            m_listHasItem.Add(kvp.Key);
                                        }
                                    }
                                    break;
                                default: break;
                            }
                            selectIndex = -1;
                        }
                        break;
                    default: break;
                }
                break;
        }

        S_Data data = new S_Data();

        data.type.value = type;

        // Builds a merged candidate list: the caller's non-zero ids first, then the owned ids not
        // already among them. Example: id {5,0,7} with owned {7,9} removes 7 from the owned list,
        // giving amountCount 2, totalCount 3 and ids {5,7,9}.
        if (0 < m_listHasItem.Count)
        {
            int amountCount = 0;
            for (int i = 0; i < id.Length; ++i)
            {
                if (0 != id[i])
                {
                    m_listHasItem.Remove(id[i]);
                    amountCount++;
                }
            }
            int totalCount = amountCount + m_listHasItem.Count;
            data.id = new GCryptValue<int>[totalCount];
            data.amount = new GCryptValue<int>[totalCount];
            int da = 0;
            for (int i = 0; i < id.Length; ++i)
            {
                if (0 != id[i])
                {
                    data.id[da].value = id[i];
                    da++;
                }
            }
            for (int i = 0, iMax = m_listHasItem.Count; i < iMax; ++i)
            {
                data.id[da + i].value = m_listHasItem[i];
            }
            // Every merged candidate gets the first amount.
            for (int i = 0; i < data.amount.Length; ++i)
            {
                data.amount[i].value = amount[0];
            }
        }
        else
        {
            // Without extra candidates the arrays are copied as given, zero ids included, and
            // their lengths are not compared.
            data.id = new GCryptValue<int>[id.Length];
            for (int i = 0; i < id.Length; ++i)
            {
                data.id[i].value = id[i];
            }
            data.amount = new GCryptValue<int>[amount.Length];
            for (int i = 0; i < amount.Length; ++i)
            {
                data.amount[i].value = amount[i];
            }
        }
        data.selectIndex.value = selectIndex;
        m_queueGetItem.Enqueue(data);
        // Cleared so the next call starts with an empty scratch list.
        m_listHasItem.Clear();

        return true;
    }

    /// <summary>
    /// Drives the reveal sequence started by Show(true). m_coroutine stays set until the very end,
    /// which is what keeps OnClickNext in "advance" mode rather than "close" mode.
    /// </summary>
    IEnumerator OnPlay()
    {
        if (null != m_objBoxUI)
        {
            m_objBoxUI.gameObject.SetActive(true);
        }

        goItemAmount.SetActive(false);
        uiGridGetItem.gameObject.SetActive(false);
        float fLatency = 0.0f;

        // Idles until at least one entry is queued, then readies the box and waits for the first
        // click before opening it.
        while (0 == m_queueGetItem.Count)
        {
            yield return null;
        }

        if (null != m_objBoxUI)
        {
            m_objBoxUI.action = SAObjectBoxUI.E_ACTION.SpawnReady;
        }

        while (false == m_IsNextItem)
        {
            yield return null;
        }
        m_IsNextItem = false;

        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_OPEN), false);

        // Plays the open animation, then waits 0.533 s before blurring the box camera behind the
        // reveal.
        m_objBoxUI.action = SAObjectBoxUI.E_ACTION.Open;

        yield return new WaitForSeconds(0.533f);

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().duration = 0.25f;
        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenBlur>().Show(true, m_cameraBoxOpen, this, true, 0.5f);

        while (0 < m_queueGetItem.Count)
        {
            // Peeks rather than dequeues, so the count still includes this entry. With 3 queued,
            // the label shows "3", then "2" after the optional delay.
            S_Data stData = m_queueGetItem.Peek();
            bool IsDelay = false;

            // The 0.5 s pause happens only when the counter is just becoming visible: for the
            // first entry, or after a selection popup hid it.
            if (false == goItemAmount.activeSelf)
            {
                IsDelay = true;
            }

            goItemAmount.SetActive(true);
            uiLabelBoxAmount.text = m_queueGetItem.Count.ToString();

            if (IsDelay)
            {
                yield return StartCoroutine(GUIManager.OnDelay(0.5f));
            }
            uiLabelBoxAmount.text = (m_queueGetItem.Count - 1).ToString();

            // The widget is parented under goItem and added to m_listItem before its id is known;
            // its id and amount are set after the popup or animation.
            SAUIOpenBoxItem uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>(E_SHOW_TYPE.Default);
            int nSelectIndex = stData.selectIndex.value;
            bool IsSelected = false;

            uiItem.type = stData.type.value;
            uiItem.selected = false;
            uiItem.tmCache.parent = goItem.transform;
            uiItem.tmCache.localPosition = Vector3.zero;
            uiItem.tmCache.localRotation = Quaternion.identity;
            uiItem.tmCache.localScale = Vector3.one;
            uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
            m_listItem.Add(uiItem);

            // Selection mode: the widget and counter are hidden while the popup matching the box
            // type runs. Its grid is repositioned again after one frame. The chosen index is read
            // once the popup closes.
            if (-1 == nSelectIndex)
            {
                uiItem.visible = false;
                goItemAmount.SetActive(false);

                switch (type)
                {
                    case NetBase.E_BOX_TYPE.Normal:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().data = stData;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().Show(true, E_POPUP_TYPE.Fixed);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().uiGrid.Reposition();
                            yield return new WaitForEndOfFrame();
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().uiGrid.Reposition();
                            while (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().isShow)
                            {
                                yield return null;
                            }
                            nSelectIndex = GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelect>().selectIndex;
                            break;
                        }
                    case NetBase.E_BOX_TYPE.Daily:
                        {
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().data = stData;
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().Show(true, E_POPUP_TYPE.Fixed);
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().uiGrid.Reposition();
                            yield return new WaitForEndOfFrame();
                            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().uiGrid.Reposition();
                            while (GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().isShow)
                            {
                                yield return null;
                            }
                            nSelectIndex = GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBoxSelectDaily>().selectIndex;
                            break;
                        }
                    default: break;
                }

                // The popup choice counts as the click, so no extra press is needed; fLatency 0
                // replaces the timed wait with an end-of-frame wait.
                m_IsNextItem = true;
                uiItem.visible = true;
                fLatency = 0.0f;
                yield return null;
            }
            else
            {
                SpringPosition springPosition = null;
                if (null != (springPosition = uiItem.GetComponent<SpringPosition>()))
                {
                    // Direct reveal: the widget springs to its zero position, the panel tweens
                    // replay, and the fly sound plays. It then waits 0.75 s before accepting the
                    // next click.
                    springPosition.target = Vector3.zero;
                }

                goItemAmount.SetActive(true);

                for (int i = 0; i < m_uiTween.Length; ++i)
                {
                    m_uiTween[i].ResetToBeginning();
                    m_uiTween[i].PlayForward();
                }
                // For a Daily box, a stored non-negative index is taken as the item id itself (see
                // below), not as an array index.
                if (NetBase.E_BOX_TYPE.Daily == type)
                {
                    IsSelected = true;
                }

                string cardFlySfxPath = GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BOX_REWARD_FLY);
                GSingletonMono<GSoundManager>.Inst.Add(cardFlySfxPath, false);
                fLatency = 0.75f;
                yield return null;
            }

            if (Mathf.Approximately(fLatency, 0.0f))
            {
                yield return new WaitForEndOfFrame();
            }

            // Dequeued only now, so unfinished stays true until the entry's contents are applied.
            m_queueGetItem.Dequeue();
            // Daily direct reveal uses the index as the id with the first amount; otherwise it
            // picks the pair at that index from the candidate arrays.
            if (IsSelected)
            {
                uiItem.id = nSelectIndex;
                uiItem.amount = stData.amount[0].value;
            }
            else
            {
                uiItem.id = stData.id[nSelectIndex].value;
                uiItem.amount = stData.amount[nSelectIndex].value;
            }
            // Grants the reward to the user manager as soon as the widget shows it, before the
            // next click.
            GSingletonMono<SAUserManager>.Inst.UpdateGetItem(stData.type.value, uiItem.id, uiItem.amount);
            yield return new WaitForSeconds(fLatency);

            while (false == m_IsNextItem)
            {
                yield return null;
            }

            // A reward matching an earlier widget's type and id is folded into that widget;
            // otherwise this widget moves into the result grid.
            if (false == _IsSameItem(uiItem))
            {
                uiItem.tmCache.parent = uiGridGetItem.transform;
                uiItem.tmCache.localPosition = Vector3.zero;
                uiItem.tmCache.localRotation = Quaternion.identity;
                uiItem.tmCache.localScale = Vector3.one;
            }

            m_IsNextItem = false;
        }

        // After the last entry, flags item counts for refresh and updates the lobby's character,
        // weapon and costume notice badges.
        GSingletonMono<SAItemCountManager>.Inst.updateFlags = SAItemCountManager.E_FLAG.Total;

        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
        GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Costume);

        // Shows the grid and repositions it again after one frame, then plays every widget.
        goItemAmount.SetActive(false);
        uiGridGetItem.gameObject.SetActive(true);
        uiGridGetItem.Reposition();
        yield return new WaitForEndOfFrame();
        uiGridGetItem.Reposition();

        for (int i = 0, iMax = m_listItem.Count; i < iMax; ++i)
        {
            m_listItem[i].Play();
        }

        yield return new WaitForSeconds(1.0f);

        // Clearing the handle switches OnClickNext from advancing to closing.
        m_coroutine = null;
    }

    /// <summary>
    /// Checks every widget but the last, where the newest one sits. On a match of type and id, it
    /// adds the amount, hides the newest widget and removes the list's last entry.
    /// </summary>
    private bool _IsSameItem(SAUIOpenBoxItem uiItem)
    {
        for (int i = 0, iMax = m_listItem.Count - 1; i < iMax; ++i)
        {
            if (m_listItem[i].type == uiItem.type && m_listItem[i].id == uiItem.id)
            {
                m_listItem[i].amount += uiItem.amount;
                uiItem.Show(false);
                m_listItem.RemoveAt(m_listItem.Count - 1);
                return true;
            }
        }
        return false;
    }

    private bool _IsPlayTween()
    {
        // True while any collected panel tween is still enabled.
        for (int i = 0; i < m_uiTween.Length; ++i)
        {
            if (m_uiTween[i].enabled) { return true; }
        }
        return false;
    }

    private void _ReleaseBoxUI()
    {
        // Returns the 3D box to the pool under the play manager's cache transform.
        if (null != m_objBoxUI)
        {
            GSingletonMono<SAPlayManager>.Inst.pool.Remove(m_objBoxUI.gameObject, GSingletonMono<SAPlayManager>.Inst.tmCache);
            m_objBoxUI = null;
        }
    }

    private void _ReleaseItem()
    {
        // Hides every revealed widget and empties the list.
        if (0 < m_listItem.Count)
        {
            for (int i = 0, iMax = m_listItem.Count; i < iMax; ++i)
            {
                m_listItem[i].Show(false);
            }
            m_listItem.Clear();
        }
    }

    private void _LoadObjBoxUI()
    {
        // Needs the box scene from Show(true). Setting grade earlier only changes the texture, and
        // the box is loaded when the panel opens.
        if (null == m_goBoxOpen) { return; }

        _ReleaseBoxUI();

        // Replaces any previous box with the prefab from the current CSV row, attaches it under
        // the "[Pos]/box/1" node of the scene and enables its animator.
        m_objBoxUI = GSingletonMono<SAPlayManager>.Inst.pool.Add<SAObjectBoxUI>(m_stCSV.prefab.value, false);
        m_objBoxUI.parent = m_goBoxOpen.transform.Find("[Pos]/box/1");
        m_objBoxUI.state = SAObjectBoxUI.E_STATE.Total;
        m_objBoxUI.slot = -1;
        m_objBoxUI.animator.enabled = true;
    }
}
