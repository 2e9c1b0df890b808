/*
 * Drives two lobby popups and their list rows: a ranking window with Top100 and friend tabs, and a
 * mailbox whose entries can be claimed one at a time or all at once. Each window's Show override
 * calls the base, hooks the screen fade and SAUIManager, then fills or empties a UIGrid with rows
 * taken from GUIManager.GetPool; hiding the window hides its rows and clears its list. Ranking
 * rows come from two SARankManager requests answered by callbacks, while mail rows are built from
 * SAMailManager.hashList. Claims go through SAWeb; on Success or Local the rewards pass to
 * SAUIMail.ShowMailItem, and the claimed mail is removed from both the row list and SAMailManager
 * before the grid is laid out again.
 */
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// 랭킹 UI
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class SAUIRank : GUIBase
{
    // Enum
    public enum E_TAB
    {
        /// <summary>
        /// Top100 is the zero value, so it is the default of m_eTab; assigning Total stores it in
        /// the tab setter but changes no view, and _RepositionCrudely ignores it.
        /// </summary>
        Top100,
        Friend,
        Total,
    }

    // Variable
    public UIDragScrollView uiDragScrollView;
    /// <summary>
    /// Each tab owns a grid and a scroll view; uiDragScrollView is pointed at whichever scroll view
    /// is active, so drags on the shared area scroll the visible list.
    /// </summary>
    public UIGrid uiGridTop100;
    public UIGrid uiGridFriend;
    public UIToggle uiToggleTop100;
    public UIToggle uiToggleFriend;
    public UIScrollView uiScrollViewTop100;
    public UIScrollView uiScrollViewFriend;

    // Private
    E_TAB m_eTab;

    // Data
    List<SAUIRankItem>          m_listRank = new List<SAUIRankItem>();
    List<SAUIFriendRankItem>    m_listFriend = new List<SAUIFriendRankItem>();

    // property
    public E_TAB tab 
    {
        get { return m_eTab; }
        set
        {
            // Assigning the current tab does nothing, so repeated clicks neither reset the toggle
            // nor reposition the grid.
            if (m_eTab != value)
            {
                m_eTab = value;
                // Each case retargets the drag area, shows one scroll view and hides the other,
                // then repositions the now-active grid so rows added while it was hidden are laid
                // out.
                switch(m_eTab)
                {
                    case E_TAB.Top100:
                        uiDragScrollView.scrollView = uiScrollViewTop100;
                        uiToggleTop100.value = false;
                        uiScrollViewTop100.gameObject.SetActive(true);
                        uiScrollViewFriend.gameObject.SetActive(false);
                        uiGridTop100.Reposition();
                        break;
                    case E_TAB.Friend:
                        uiDragScrollView.scrollView = uiScrollViewFriend;
                        uiToggleFriend.value = false;
                        uiScrollViewTop100.gameObject.SetActive(false);
                        uiScrollViewFriend.gameObject.SetActive(true);
                        uiGridFriend.Reposition();
                        break;
                }
            }
        }
    }

    // Override : GUIBase
    public override void Awake()
    {
        base.Awake();

        uiScrollViewTop100.gameObject.SetActive(true);
        uiScrollViewFriend.gameObject.SetActive(false);
    }
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // A false from the base stops here, so fade, sound and data requests run only when the
        // base accepts the change.
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIRank>(this, IsShow, ePopup, true);

        // The popup sound plays on both opening and closing.
        GSingletonMono<GSoundManager>.Inst.Add
        (
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP)
        );

        // Opening makes both rank requests at once; each callback fills only its own grid, so
        // either may arrive first.
        if (IsShow)
        {
            GSingletonMono<SARankManager>.Inst.RequestRank(OnRankDataResponseCB);
            GSingletonMono<SARankManager>.Inst.RequestFriendRank(OnFriendDataResponseCB);
        }
        else
        {
            // Closing hides every row and then clears both lists; the next open rebuilds them from
            // fresh responses.
            for (int i = 0, imax = m_listFriend.Count; i < imax; ++i)
                m_listFriend[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

            for (int i = 0, imax = m_listRank.Count; i < imax; ++i)
                m_listRank[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

            m_listFriend.Clear();
            m_listRank.Clear();
        }

        return true;
    }

    /// <summary>
    /// Lays out one tab's grid even when that tab is hidden, restoring the earlier activeSelf
    /// afterward so the inactive tab stays hidden.
    /// </summary>
    void _RepositionCrudely(E_TAB tab)
    {
        // 그리드 RePosition 이 제대로 수행되려면 UI 가 활성화 되어 있어야 한다.
        bool Active = false;
        switch(tab)
        {
            case E_TAB.Top100:
                Active = uiScrollViewTop100.gameObject.activeSelf;
                uiScrollViewTop100.gameObject.SetActive(true);
                uiGridTop100.Reposition();
                uiScrollViewTop100.gameObject.SetActive(Active);
                break;
            case E_TAB.Friend:
                Active = uiScrollViewFriend.gameObject.activeSelf;
                uiScrollViewFriend.gameObject.SetActive(true);
                uiGridFriend.Reposition();
                uiScrollViewFriend.gameObject.SetActive(Active);
                break;
        }
    }
    /// <summary>
    /// A null list leaves the grid as it is. Each entry takes a row from the pool, copies rank,
    /// points, level, nickname and uid into it, and parents it to the Top100 grid.
    /// </summary>
    void OnRankDataResponseCB(List<SARankManager.S_Data> listRank)
    {
        if (null == listRank)
            return;

        for (int i = 0; i < listRank.Count; ++i)
        {
            var uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIRankItem>(E_SHOW_TYPE.Default);
            var stData = listRank[i];

            uiItem.rank = stData.rank;
            uiItem.currWinPoint = stData.currWinPoint;
            uiItem.prevWinPoint = stData.prevWinPoint;
            uiItem.level = stData.userLevel;
            uiItem.nickname = stData.nickName;
            uiItem.uid = stData.uid;
            uiItem.parent = uiGridTop100.transform;
            // The arrow shows only for a strict rise; equal points, e.g. 500 to 500, hide it.
            uiItem.isUpturn = stData.prevWinPoint < stData.currWinPoint;

            uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

            m_listRank.Add(uiItem);
        }

        // Runs once after all rows are in, so one layout pass covers the whole list.
        _RepositionCrudely(E_TAB.Top100);
    }
    /// <summary>
    /// Friend rows receive only uid, parent and rank from each entry; the other S_Data fields are
    /// not used here.
    /// </summary>
    void OnFriendDataResponseCB(List<SARankManager.S_Data> listRank)
    {
        if (null == listRank)
            return;

        for (int i = 0, imax = listRank.Count; i < imax; ++i)
        {
            var stData = listRank[i];
            var uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendRankItem>(E_SHOW_TYPE.Default);
            uiItem.uid = stData.uid;
            uiItem.parent = uiGridFriend.transform;
            uiItem.rank = stData.rank;

            uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

            m_listFriend.Add(uiItem);
        }

        _RepositionCrudely(E_TAB.Friend);
    }
    public void OnClickTop100()
    {
        // The click sound plays only when the tab actually changes; the assignment below runs
        // either way and is a no-op on the same tab.
        if (E_TAB.Top100 != tab)
        {
            GSingletonMono<GSoundManager>.Inst.Add
            (
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
            );
        }

        tab = E_TAB.Top100;
    }
    public void OnClickFriend()
    {
        if (E_TAB.Friend != tab)
        {
            GSingletonMono<GSoundManager>.Inst.Add
            (
                GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
            );
        }

        tab = E_TAB.Friend;
    }
    /// <summary>
    /// Plays the close sound first; Show(false) then hides all rows and clears both lists.
    /// </summary>
    public void OnClickClose()
    {
        GSingletonMono<GSoundManager>.Inst.Add
        (
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE)
        );

        Show(false, E_POPUP_TYPE.Total);
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// 랭킹 아이템 UI
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class SAUIRankItem : GUIBase
{
    // Variable
    public GameObject goMeMarker;
    public UILabel uiLabelRank;
    public UILabel uiLabelWinPoint;
    public UILabel uiLabelNickname;
    public UILabel uiLabelLevel;
    public UISprite uiSpriteArrow;
    public UISprite uiSpriteGrade;

    // property
    public bool isUpturn { set { uiSpriteArrow.gameObject.SetActive(value); } }
    /// <summary>
    /// The marker shows only when the given uid equals SAWeb.UID.
    /// </summary>
    public string uid { set { goMeMarker.SetActive(value == SAWeb.UID); } }
    public string nickname { set { uiLabelNickname.text = value; } }
    public int level { set { uiLabelLevel.text = string.Format("Lv.{0}", value); } }
    public int rank
    {
        set
        {
            // The GameObject name is the rank padded to three digits so names compare in rank
            // order as strings, e.g. 7 becomes "007" and sorts before "012"; ranks of 1000 or more
            // get four digits.
            name = value.ToString("000");
            uiLabelRank.text = value.ToString();
        }
    }
    public int currWinPoint
    {
        set
        {
            // Points above 99999 are capped, e.g. 123456 shows as 99999, and the capped value is
            // also the one used to pick the grade icon.
            int nPoint = Mathf.Min(value, 99999);
            uiLabelWinPoint.text = nPoint.ToString();

            // The grade level found for the points selects the arenaGrade row whose icon becomes
            // the sprite.
            int nGradeLevel = GSingleton<SACSVManager>.Inst.arenaGrade.GetGradeLevel(nPoint);
            var stCSV = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(nGradeLevel);
            uiSpriteGrade.spriteName = stCSV.icon.value;
        }
    }
    public int prevWinPoint
    {
        set
        {
            int nPoint = value;
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// 우편
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class SAUIMail : GUIBase
{
    // Variable
    public UIGrid uiGrid;
    /// <summary>
    /// Greyed when SAMailManager.count is zero, matching the early return in OnClickAllGet.
    /// </summary>
    public UISprite uiSpriteAllButton;

    // Data
    List<SAUIMailItem>          m_listItem = new List<SAUIMailItem>();

    // Override : GUIBase
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIMail>(this, IsShow, ePopup, true);

        if (IsShow)
        {
            // Rows left from an earlier open are hidden and cleared first, since hiding the window
            // does not clear them, so reopening never shows duplicates.
            if (0 < m_listItem.Count)
            {
                for (int i = 0, imax = m_listItem.Count; i < imax; ++i)
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

                m_listItem.Clear();
            }

            // Rows follow hashList's enumeration order, one per entry.
            foreach (var elem in GSingletonMono<SAMailManager>.Inst.hashList)
            {
                var uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIMailItem>(E_SHOW_TYPE.Default);

                // Named by position before being added, so the first row is "000", the second
                // "001" and so on.
                uiItem.name = m_listItem.Count.ToString("000");
                uiItem.data = elem.Value;

                // The transform is reset under the grid so a reused row does not keep an earlier
                // position, rotation or scale.
                uiItem.tmCache.parent           = uiGrid.transform;
                uiItem.tmCache.localPosition    = Vector3.zero;
                uiItem.tmCache.localRotation    = Quaternion.identity;
                uiItem.tmCache.localScale       = Vector3.one;

                uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);
                m_listItem.Add(uiItem);
            }

            UpdateList();
        }

        return true;
    }

    // Custom
    public void UpdateList()
    {
        // Callers run this after removing rows, since RemoveItem itself neither repositions the
        // grid nor refreshes the button.
        uiGrid.Reposition();
        _UpdateButton();
    }
    public void RemoveItem(SAUIMailItem uiItem)
    {
        // Null is ignored. The row is hidden and dropped from the list; SAMailManager is not
        // touched, so callers remove the mail there separately.
        if (null == uiItem)
            return;

        uiItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        m_listItem.Remove(uiItem);
    }
    public void RemoveItem(string index)
    {
        // Stops at the first match; the break also keeps the loop from reading past the end after
        // Remove shrinks the list that imax was taken from.
        for (int i = 0, imax = m_listItem.Count; i < imax; ++i)
        {
            if (m_listItem[i].data.index == index)
            {
                RemoveItem(m_listItem[i]);
                break;
            }
        }
    }
    // 버튼 활성화 갱신
    void _UpdateButton()
    {
        if (0 == GSingletonMono<SAMailManager>.Inst.count)
            uiSpriteAllButton.grayscale = 1.0f;
        else
            uiSpriteAllButton.grayscale = 0.0f;
    }

    // OnClick
    public void OnClickAllGet()
    {
        // Nothing is sent when the manager holds no mail.
        if (0 == GSingletonMono<SAMailManager>.Inst.count)
            return;

        // The wait screen stays up until the response callback hides it.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        SAWeb.Request<NetBase.MailItemGainAll.Req>(OnWebResponseMailItemGainAllCB, new NetBase.MailItemGainAll.Req());

        GSingletonMono<GSoundManager>.Inst.Add
        (
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON)
        );
    }
    public void OnClickClose()
    {
        Show(false, E_POPUP_TYPE.Popup);

        GSingletonMono<GSoundManager>.Inst.Add
        (
            GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.ETC_POPUP_CLOSE)
        );
    }

    // Web Response
    void OnWebResponseMailItemGainAllCB(HTTPRequest req, HTTPResponse resp)
    {
        // Hidden first so every response kind, failures included, clears the wait screen.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        NetBase.MailItemGainAll.Ack stAck = null;
        switch (SAWeb.Response<NetBase.MailItemGainAll.Ack>(req, resp, ref stAck))
        {
            case SAWeb.E_RESPONSE.Success:
                // Rewards are shown with grade 0, so claiming all always uses the SAUIMailGetItem
                // list rather than the box screen; each deleted index is then removed from the
                // rows and the manager, and one UpdateList follows.
                if (0 < stAck.DeleteIdx.Count)
                {
                    ShowMailItem(0, stAck.Rewards);

                    for (int i = 0, imax = stAck.DeleteIdx.Count; i < imax; ++i)
                    {
                        RemoveItem(stAck.DeleteIdx[i]);
                        GSingletonMono<SAMailManager>.Inst.Remove(stAck.DeleteIdx[i]);
                    }
                    UpdateList();
                }
                break;
            // For a Local response the acknowledgement is built here from the mail held by
            // SAMailManager, summing Gold and Cash and adding Char, Costume and Weapon items to
            // their own dictionaries.
            case SAWeb.E_RESPONSE.Local:
                {
                    stAck = new NetBase.MailItemGainAll.Ack();

                    stAck.DeleteIdx = new List<string>();

                    stAck.Rewards = new NetBase.Rewards();
                    stAck.Rewards.Gold          = 0;
                    stAck.Rewards.Cash          = 0;
                    stAck.Rewards.Chars         = new Dictionary<string, NetBase.Item>();
                    stAck.Rewards.Weapons       = new Dictionary<string, NetBase.Item>();
                    stAck.Rewards.Costumes      = new Dictionary<string, NetBase.Item>();
                    foreach (var elem in GSingletonMono<SAMailManager>.Inst.hashList)
                    {
                        // Box mail is skipped and, since it never enters DeleteIdx, stays in the
                        // mailbox.
                        if (NetBase.E_ITEM.Box == elem.Value.type)
                            continue;

                        NetBase.Item stItem = new NetBase.Item();
                        stItem.Type = (int)elem.Value.type;
                        stItem.Id = elem.Value.itemID;
                        stItem.Amount = elem.Value.amount;
                        switch (elem.Value.type)
                        {
                            case NetBase.E_ITEM.Gold:
                                stAck.Rewards.Gold += elem.Value.amount;
                                break;
                            case NetBase.E_ITEM.Cash:
                                stAck.Rewards.Cash += elem.Value.amount;
                                break;
                            case NetBase.E_ITEM.Char:
                                // Keys come from the count before the add, e.g. an empty
                                // dictionary gets "1", then "2", so they never collide.
                                stAck.Rewards.Chars.Add((stAck.Rewards.Chars.Count + 1).ToString(), stItem);
                                break;
                            case NetBase.E_ITEM.Costume:
                                stAck.Rewards.Costumes.Add((stAck.Rewards.Costumes.Count + 1).ToString(), stItem);
                                break;
                            case NetBase.E_ITEM.Weapon:
                                stAck.Rewards.Weapons.Add((stAck.Rewards.Weapons.Count + 1).ToString(), stItem);
                                break;
                        }

                        stAck.DeleteIdx.Add(elem.Key);
                    }

                    if (0 < stAck.DeleteIdx.Count)
                    {
                        ShowMailItem(0, stAck.Rewards);

                        for (int i = 0, imax = stAck.DeleteIdx.Count; i < imax; ++i)
                        {
                            RemoveItem(stAck.DeleteIdx[i]);
                            GSingletonMono<SAMailManager>.Inst.Remove(stAck.DeleteIdx[i]);
                        }
                        UpdateList();
                    }
                }
                break;

            // Server, Web and Json failures disconnect with the request URI; Redirects does
            // nothing.
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:    break;
        }
    }
    /// <summary>
    /// Picks the display by boxGrade: 1 or more opens SAUIOpenBox with that grade and sets the mail
    /// window as its next screen; 0 or less adds each reward to SAUIMailGetItem and then shows it.
    /// </summary>
    public static void ShowMailItem(int boxGrade, NetBase.Rewards rewards)
    {
        if (1 <= boxGrade)
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().uiNext = GSingletonMono<GUIManager>.Inst.Get<SAUIMail>();
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().grade = boxGrade;
            // In this branch the screen is shown before its items are added, the reverse of the
            // order in the other branch.
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().Show(true, E_POPUP_TYPE.Fixed);

            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
            GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);

            foreach (var elem in rewards.Chars)
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem
                (
                    NetBase.E_ITEM.Char,
                    elem.Value.Id,
                    elem.Value.Amount
                );

            foreach (var elem in rewards.Costumes)
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem
                (
                    NetBase.E_ITEM.Costume,
                    elem.Value.Id,
                    elem.Value.Amount
                );

            foreach (var elem in rewards.Weapons)
                GSingletonMono<GUIManager>.Inst.Get<SAUIOpenBox>().AddBoxItem
                (
                    NetBase.E_ITEM.Weapon,
                    elem.Value.Id,
                    elem.Value.Amount
                );
        }
        else
        {
            // Items are added before Show so Show(true) can play each one; gold or cash of 0 is
            // dropped by AddItem.
            GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Gold, 0, rewards.Gold);
            GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem(NetBase.E_ITEM.Cash, 0, rewards.Cash);

            foreach (var elem in rewards.Chars)
                GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem
                (
                    NetBase.E_ITEM.Char,
                    elem.Value.Id,
                    elem.Value.Amount
                );

            foreach (var elem in rewards.Costumes)
                GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem
                (
                    NetBase.E_ITEM.Costume,
                    elem.Value.Id,
                    elem.Value.Amount
                );

            foreach (var elem in rewards.Weapons)
                GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().AddItem
                (
                    NetBase.E_ITEM.Weapon,
                    elem.Value.Id,
                    elem.Value.Amount
                );

            GSingletonMono<GUIManager>.Inst.Get<SAUIMailGetItem>().Show(true, E_POPUP_TYPE.Popup);
        }
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// 우편 아이템 획득
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class SAUIMailGetItem : GUIBase
{
    // Variable
    public UIGrid uiGrid;

    // Data
    List<SAUIOpenBoxItem> m_listItem = new List<SAUIOpenBoxItem>();

    // Override : GUIBase
    public override bool Show(bool IsShow, E_POPUP_TYPE  ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        if (false == base.Show(IsShow, ePopup, eType))
            return false;

        GSingletonMono<GUIManager>.Inst.Get<SAUIScreenFade>().Show(IsShow, this);
        GSingletonMono<SAUIManager>.Inst.Show<SAUIMailGetItem>(this, IsShow, ePopup, true);

        // Opening plays every row added since the last close and lays out the grid, so rows must
        // be added before this call.
        if (IsShow)
        {
            if (0 < m_listItem.Count)
            {
                for (int i = 0, imax = m_listItem.Count; i < imax; ++i)
                    m_listItem[i].Play();
            }

            uiGrid.Reposition();
        }
        else
        {
            // Closing hides and clears the rows, then refreshes the lobby notice counts for
            // characters, weapons and costumes.
            if (0 < m_listItem.Count)
            {
                for (int i = 0, imax = m_listItem.Count; i < imax; ++i)
                    m_listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);

                m_listItem.Clear();
            }

            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Char);
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Weapon);
            GSingletonMono<GUIManager>.Inst.Get<SAUILobbyMenu>().UpdateNoticeCount(SAItemCountManager.E_FLAG.Costume);
        }

        return true;
    }

    // Custom
    public void AddItem(NetBase.E_ITEM type, int id, int amount)
    {
        // A zero amount adds no row and makes no SAUserManager call, e.g. 0 gold in a reward.
        if (0 == amount)
            return;

        var uiItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIOpenBoxItem>(E_SHOW_TYPE.Default);

        uiItem.type   = type;
        uiItem.id     = id;
        uiItem.amount = amount;
        uiItem.selected = false;

        uiItem.tmCache.parent           = uiGrid.transform;
        uiItem.tmCache.localPosition    = Vector3.zero;
        uiItem.tmCache.localRotation    = Quaternion.identity;
        uiItem.tmCache.localScale       = Vector3.one;

        uiItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

        m_listItem.Add(uiItem);

        // SAUserManager.UpdateGetItem is called as each row is added, not when the window closes.
        GSingletonMono<SAUserManager>.Inst.UpdateGetItem(type, id, amount);
    }

    // OnClick
    public void OnClickOK()
    {
        Show(false, E_POPUP_TYPE.Popup);
    }
}

////////////////////////////////////////////////////////////////////////////////////////////////////
//
// 우편 아이템
//
////////////////////////////////////////////////////////////////////////////////////////////////////
public class SAUIMailItem : GUIBase
{
    // Variable
    public UILabel uiLabelName;
    public UILabel uiLabelAmount;
    public UILabel uiLabelMessage;
    public UILabel uiLabelDestroyTime;
    public UISprite uiSpriteIcon;
    public UITexture uiTextureIcon;

    // Private
    SAMailManager.S_Data    m_stData;           // 데이터
    /// <summary>
    /// Width of uiTextureIcon read in Awake before any icon is set, passed to
    /// GMath.GetFixedSizeRate each time a texture icon is assigned.
    /// </summary>
    int                     m_nTextureMaxSize;  // 아이콘 최대 사이즈

    // property
    public SAMailManager.S_Data data
    {
        get { return m_stData; }
        set
        {
            // Null is stored without touching the labels, so the previous text and icon stay.
            m_stData = value;

            if (null != m_stData)
            {
                // The mail CSV row, looked up by id, supplies only the message body; item names
                // come from itemID or the grade fields.
                var stMail = GSingleton<SACSVManager>.Inst.mail.GetData(m_stData.id);

                // Gold and Cash use atlas sprites; Box, Char, Weapon and Costume load textures
                // from Resources, with costume icons taken from the Char folder.
                switch (m_stData.type)
                {
                    case NetBase.E_ITEM.Gold:
                        iconSprite = "ui_icon_coin_00";
                        uiLabelName.text = Localization.Get("TEXT_GOLD");
                        break;
                    case NetBase.E_ITEM.Cash:
                        iconSprite = "ui_icon_jam_00";
                        uiLabelName.text = Localization.Get("TEXT_CASH");
                        break;
                    case NetBase.E_ITEM.Box:
                        {
                            var stArenaGrade = GSingleton<SACSVManager>.Inst.arenaGrade.GetData(m_stData.arenaGrade);
                            var stBoxGrade = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_stData.boxGrade);

                            iconTexture = string.Format("UI/Textures/Box/{0}", stBoxGrade.icon.value);
                            // Arena grade name and box grade name are joined with no separator.
                            uiLabelName.text = string.Format("{0}{1}",
                                Localization.Get(stArenaGrade.name.value),
                                Localization.Get(stBoxGrade.name.value));
                        }
                        break;
                    case NetBase.E_ITEM.Char:
                        {
                            var stChar = GSingleton<SACSVManager>.Inst.character.GetData(m_stData.itemID);

                            iconTexture = string.Format("UI/Textures/Char/{0}", stChar.icon.value);
                            uiLabelName.text = string.Format("{0}", Localization.Get(stChar.name.value));
                        }
                        break;
                    case NetBase.E_ITEM.Weapon:
                        {
                            var stWeapon = GSingleton<SACSVManager>.Inst.weapon.GetData(m_stData.itemID);

                            iconTexture = string.Format("UI/Textures/Weapon/{0}", stWeapon.icon.value);
                            uiLabelName.text = string.Format("{0}", Localization.Get(stWeapon.name.value));
                        }
                        break;
                    case NetBase.E_ITEM.Costume:
                        {
                            var stCostume = GSingleton<SACSVManager>.Inst.costume.GetData(m_stData.itemID);

                            iconTexture = string.Format("UI/Textures/Char/{0}", stCostume.icon.value);
                            uiLabelName.text = string.Format("{0}", Localization.Get(stCostume.name.value));
                        }
                        break;
                }
                uiLabelAmount.text = string.Format("x {0}", m_stData.amount);
                uiLabelMessage.text = Localization.Get(stMail.body.value);
            }
        }
    }
    /// <summary>
    /// Sprite mode: the sprite is shown and sized to its pixels, and the texture widget is hidden.
    /// </summary>
    string iconSprite
    {
        set
        {
            uiSpriteIcon.gameObject.SetActive(true);
            uiSpriteIcon.spriteName = value;
            uiSpriteIcon.MakePixelPerfect();

            uiTextureIcon.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Texture mode: loads the texture by resource path, makes it pixel perfect, then overwrites
    /// width and height with the result of GMath.GetFixedSizeRate for the stored maximum size.
    /// </summary>
    string iconTexture
    {
        set
        {
            uiSpriteIcon.gameObject.SetActive(false);

            uiTextureIcon.gameObject.SetActive(true);
            uiTextureIcon.mainTexture = Resources.Load<Texture>(value);
            uiTextureIcon.MakePixelPerfect();

            Vector2 v = GMath.GetFixedSizeRate(116, 130, m_nTextureMaxSize);
            uiTextureIcon.width = (int)v.x;
            uiTextureIcon.height = (int)v.y;
        }
    }

    // Override : GUIBase
    public override void Awake()
    {
        base.Awake();
        // Read here so the width is captured before iconTexture resizes the widget.
        m_nTextureMaxSize = uiTextureIcon.width;
    }
    public override void OnEnable()
    {
        base.OnEnable();
        // The countdown runs at once and then every 0.1 seconds while the row is enabled;
        // OnDisable cancels it so a disabled row stops updating.
        InvokeRepeating("_OnInvokeDestroyTime", 0.0f, 0.1f);
    }
    public override void OnDisable()
    {
        base.OnDisable();
        CancelInvoke("_OnInvokeDestroyTime");
    }

    // Custom
    void _OnInvokeDestroyTime()
    {
        if (null == m_stData)
            return;

        // Seconds left are rounded up, e.g. 0.3 seconds shows as 1, so the row is removed only
        // once the time is fully past.
        int time = Mathf.CeilToInt((float)(m_stData.destroyTime - GDateTime.Now).TotalSeconds);
        if (time <= 0)
        {
            // An expired row removes itself from the mail window and the manager and then lays out
            // the grid again, the same three steps as a successful claim.
            GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
            GSingletonMono<SAMailManager>.Inst.Remove(m_stData.index);
            GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
        }
        else
            uiLabelDestroyTime.text = string.Format(Localization.Get("TEXT_MAIL_DELETE_TIME"), SAConfig.TimeToString(time));
    }
    public void OnClickGet()
    {
        // A row without data sends nothing.
        if (null == m_stData)
            return;

        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);
        SAWeb.Request<NetBase.MailItemGain.Req>(OnWebResponseMailItemGainCB, new NetBase.MailItemGain.Req(m_stData.index));
    }

    // Web Response
    void OnWebResponseMailItemGainCB(HTTPRequest req, HTTPResponse resp)
    {
        // Hidden first so every response kind clears the wait screen.
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Hide);

        NetBase.MailItemGain.Ack stAck = null;
        switch (SAWeb.Response<NetBase.MailItemGain.Ack>(req, resp, ref stAck))
        {
            case SAWeb.E_RESPONSE.Success:
                // Rewards are shown with this mail's boxGrade, so box mail of grade 1 or more
                // opens the box screen and other mail the item list.
                SAUIMail.ShowMailItem(m_stData.boxGrade, stAck.Rewards);
                GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
                GSingletonMono<SAMailManager>.Inst.Remove(m_stData.index);
                GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
                break;
            case SAWeb.E_RESPONSE.Local:
                {
                    // For Local, the reward is built from this mail's type and amount; Box mail
                    // gets fixed gold and cash plus three character items with ids and amounts 1
                    // to 3.
                    NetBase.Item stItem = null;

                    stAck = new NetBase.MailItemGain.Ack();

                    stAck.Rewards = new NetBase.Rewards();
                    stAck.Rewards.Gold = 0;
                    stAck.Rewards.Cash = 0;
                    stAck.Rewards.Chars = new Dictionary<string, NetBase.Item>();
                    stAck.Rewards.Weapons = new Dictionary<string, NetBase.Item>();
                    stAck.Rewards.Costumes = new Dictionary<string, NetBase.Item>();

                    switch (m_stData.type)
                    {
                        case NetBase.E_ITEM.Gold:
                            stAck.Rewards.Gold += m_stData.amount;
                            break;
                        case NetBase.E_ITEM.Cash:
                            stAck.Rewards.Cash += m_stData.amount;
                            break;
                        case NetBase.E_ITEM.Char:
                            stItem = new NetBase.Item();
                            stItem.Type = (int)m_stData.type;
                            stItem.Id = m_stData.itemID;
                            stItem.Amount = m_stData.amount;
                            stAck.Rewards.Chars.Add((stAck.Rewards.Chars.Count + 1).ToString(), stItem);
                            break;
                        case NetBase.E_ITEM.Costume:
                            stItem = new NetBase.Item();
                            stItem.Type = (int)m_stData.type;
                            stItem.Id = m_stData.itemID;
                            stItem.Amount = m_stData.amount;
                            stAck.Rewards.Costumes.Add((stAck.Rewards.Costumes.Count + 1).ToString(), stItem);
                            break;
                        case NetBase.E_ITEM.Weapon:
                            stItem = new NetBase.Item();
                            stItem.Type = (int)m_stData.type;
                            stItem.Id = m_stData.itemID;
                            stItem.Amount = m_stData.amount;
                            stAck.Rewards.Weapons.Add((stAck.Rewards.Weapons.Count + 1).ToString(), stItem);
                            break;
                        case NetBase.E_ITEM.Box:
                            stAck.Rewards.Gold += 12345;
                            stAck.Rewards.Cash += 67;
                            for (int i = 0; i < 3; ++i)
                            {
                                stItem = new NetBase.Item();
                                stItem.Type = 3;
                                stItem.Id = i + 1;
                                stItem.Amount = i + 1;
                                stAck.Rewards.Chars.Add((stAck.Rewards.Chars.Count + 1).ToString(), stItem);
                            }
                            break;
                    }

                    SAUIMail.ShowMailItem(m_stData.boxGrade, stAck.Rewards);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().RemoveItem(this);
                    GSingletonMono<SAMailManager>.Inst.Remove(m_stData.index);
                    GSingletonMono<GUIManager>.Inst.Get<SAUIMail>().UpdateList();
                }
                break;

            // Server, Web and Json failures disconnect with the request URI and leave the mail in
            // place; Redirects does nothing.
            case SAWeb.E_RESPONSE.Server:
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Json:
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:    break;
        }
    }
}
