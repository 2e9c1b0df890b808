/*
 * Runs a friends window with four server-backed lists (friends, received, sent, blocked) and a
 * Facebook friend list, each with its own scroll view, grid, clip panel and list of pooled row
 * items. The tab property drives the display: a change shows one scroll view, rebuilds that tab's
 * rows from the matching uid list in SAFriendManager, and refreshes the tab's count label and the
 * Facebook login button. Every row's action callbacks point at OnUpdateItemCB, which drops the row
 * from the current tab and refreshes the received-friend badge. Facebook rows are rebuilt
 * separately from GFaceBookManager's friend list when the GUIFacebook component reports a result.
 * The layout is fitted to the screen ratio in Awake and again on each SAUIFitManager resize
 * callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using BestHTTP;

public class SAUIFriend : GUIBase
{
    /// <summary>
    /// One scroll view, grid and panel per tab; _GetSelTabGrid and the tab setter map each tab
    /// value to its own set.
    /// </summary>
    public UIScrollView uiScrollViewList;
    public UIScrollView uiScrollViewRequest;
    public UIScrollView uiScrollViewResponse;
    public UIScrollView uiScrollViewBlock;
    public UIScrollView uiScrollViewFaceBook;

    public UIGrid uiGridList;
    public UIGrid uiGridRequest;
    public UIGrid uiGridResponse;
    public UIGrid uiGridBlock;
    public UIGrid uiGridFaceBook;

    /// <summary>
    /// The tab setter retargets this to the visible tab's scroll view, so drags on the shared area
    /// scroll the visible list.
    /// </summary>
    public UIDragScrollView uiDragScrollView;

    /// <summary>
    /// Set true only while the Facebook tab is selected and false for every other tab.
    /// </summary>
    public UIToggle uiToggleBG;

    public UILabel uiLabelTabFriend;
    public UILabel uiLabelTabResponse;             //받은 우정
    public UILabel uiLabelTabRequest;              // 보낸 우정
    public UILabel uiLabelTabBlock;
    public UILabel uiLabelRecvFriendCount;
    public UIInput uiInputSearch;

    public GameObject goFaceBookLogin;
    /// <summary>
    /// Show fills this from the badge label's parent if it was not assigned in the inspector;
    /// UpdateRecvFriendCount uses it without that fallback.
    /// </summary>
    public GameObject goRecvFriendCount;

    public GUIFacebook uiFaceBook;

    public Transform uiTmAnchor;

    public UIPanel uiPanelList;
    public UIPanel uiPanelRequest;
    public UIPanel uiPanelResponse;
    public UIPanel uiPanelBlock;
    public UIPanel uiPanelFaceBook;

    public UISprite uiSpriteNormalBg;
    public UISprite uiSpriteFaceBookBg;
    public UIWidget uiWidgetFacebookTab;
    public UIWidget uiWidgetFacebookLabel;

    /// <summary>
    /// Starts as Total, which no tab uses. Show relies on this to force the first switch to Friend,
    /// because the setter ignores an unchanged value.
    /// </summary>
    SAUIFriendItem.E_TYPE   m_eTab = SAUIFriendItem.E_TYPE.Total;

    /// <summary>
    /// Rows currently parented under each grid. They are rebuilt from, and kept in step with, the
    /// uid lists in SAFriendManager.
    /// </summary>
    List<SAUIFriendItem>    m_listFriend    = new List<SAUIFriendItem>();
    List<SAUIFriendItem>    m_listRequest   = new List<SAUIFriendItem>();
    List<SAUIFriendItem>    m_listResponse  = new List<SAUIFriendItem>();
    List<SAUIFriendItem>    m_listBlock     = new List<SAUIFriendItem>();
    /// <summary>
    /// Facebook rows use their own item type and are filled only by OnFBGetFriendListCB. They never
    /// go through _UpdateList.
    /// </summary>
    List<SAUIFriendItemFaceBook>    m_listFaceBook  = new List<SAUIFriendItemFaceBook>();
    
    //=========================================================================
    //=========================================================================
    public SAUIFriendItem.E_TYPE tab
    {
        get { return m_eTab; }
        set
        {
            // Assigning the current tab again does nothing: no rebuild, no label or button
            // refresh.
            if (m_eTab != value)
            {
                m_eTab = value;
                switch (m_eTab)
                {
                    case SAUIFriendItem.E_TYPE.Friend :
                        uiDragScrollView.scrollView = uiScrollViewList;
                        uiScrollViewList.gameObject.SetActive(true);
                        uiScrollViewRequest.gameObject.SetActive(false);
                        uiScrollViewResponse.gameObject.SetActive(false);
                        uiScrollViewBlock.gameObject.SetActive(false);
                        uiScrollViewFaceBook.gameObject.SetActive(false);
                        uiToggleBG.value = false;
                        break;

                    case SAUIFriendItem.E_TYPE.Response :
                        uiDragScrollView.scrollView = uiScrollViewResponse;
                        uiScrollViewList.gameObject.SetActive(false);
                        uiScrollViewRequest.gameObject.SetActive(false);
                        uiScrollViewResponse.gameObject.SetActive(true);
                        uiScrollViewBlock.gameObject.SetActive(false);
                        uiScrollViewFaceBook.gameObject.SetActive(false);
                        uiToggleBG.value = false;
                        break;

                    case SAUIFriendItem.E_TYPE.Request :
                        uiDragScrollView.scrollView = uiScrollViewRequest;
                        uiScrollViewList.gameObject.SetActive(false);
                        uiScrollViewRequest.gameObject.SetActive(true);
                        uiScrollViewResponse.gameObject.SetActive(false);
                        uiScrollViewBlock.gameObject.SetActive(false);
                        uiScrollViewFaceBook.gameObject.SetActive(false);
                        uiToggleBG.value = false;
                        break;

                    case SAUIFriendItem.E_TYPE.Block :
                        uiDragScrollView.scrollView = uiScrollViewBlock;
                        uiScrollViewList.gameObject.SetActive(false);
                        uiScrollViewRequest.gameObject.SetActive(false);
                        uiScrollViewResponse.gameObject.SetActive(false);
                        uiScrollViewBlock.gameObject.SetActive(true);
                        uiScrollViewFaceBook.gameObject.SetActive(false);
                        uiToggleBG.value = false;
                        break;

                    case SAUIFriendItem.E_TYPE.FaceBook :
                        uiDragScrollView.scrollView = uiScrollViewFaceBook;
                        uiScrollViewList.gameObject.SetActive(false);
                        uiScrollViewRequest.gameObject.SetActive(false);
                        uiScrollViewResponse.gameObject.SetActive(false);
                        uiScrollViewBlock.gameObject.SetActive(false);
                        uiScrollViewFaceBook.gameObject.SetActive(true);
                        uiToggleBG.value = true;
                        break;

                }
                // Rebuilds the rows for the new tab. For FaceBook the item and data getters return
                // null, but _UpdateList skips that type, so the nulls are never dereferenced.
                _UpdateList(_GetSelTabItem(), _GetSelTabData(), _GetSelTabGrid(), m_eTab);
                // _UpdateTabSelect has no FaceBook case, so switching to Facebook leaves every
                // count label as it was.
                _UpdateTabSelect();

                // Run on every switch so the login button disappears when leaving the Facebook
                // tab.
                _UpdateButtonFaceBook();

            }
        }
    }
    //=========================================================================
    //=========================================================================
    public override void Awake()
    {
        base.Awake();
        // Fits once now, because the resize callback below only fires on later changes.
        _FitPosition();
        SAUIFitManager singleInstance = GSingletonMono<SAUIFitManager>.Inst;
        singleInstance.callbackResize += _FitPosition;

        // The Facebook component gets the shared wait UI and its five result callbacks before any
        // Facebook call can be made from this window.
        uiFaceBook.uiWait = GSingletonMono<GUIManager>.Inst.Get<SAUIWait>();
        uiFaceBook.OnConnectCB = OnFBConnectCB;
        uiFaceBook.OnLoginCB = OnFBLoginCB;
        uiFaceBook.OnLogoutCB = OnFBLogoutCB;
        uiFaceBook.OnAuthCB = OnFBAuthCB;
        uiFaceBook.OnGetFriendListCB = OnFBGetFriendListCB;

        // Starts the Facebook tab greyed out with its toggle disabled. OnClickFaceBook only shows
        // a toast, so the shown handlers never select that tab.
        uiWidgetFacebookLabel.grayscale = 1f;
        uiWidgetFacebookTab.grayscale = 1f;
        uiWidgetFacebookTab.GetComponent<UIToggle>().enabled = false;
    }

    //=========================================================================
    public override bool Show(bool IsShow, E_POPUP_TYPE ePopup, E_SHOW_TYPE eType = E_SHOW_TYPE.Hide)
    {
        // When the base class refuses the show or hide, nothing else is refreshed and false is
        // passed on.
        if (!base.Show(IsShow, ePopup, eType))
            return false;

        if (IsShow)
        {
            // Reloads Facebook friends on every show while connected; the result arrives later
            // through OnFBGetFriendListCB.
            if (GSingletonMono<GFaceBookManager>.Inst.connected)
            {
                uiFaceBook.LoadFriend();
            }

            if (m_eTab == SAUIFriendItem.E_TYPE.Total)
            {
                // On the first show m_eTab is still Total, so this assignment runs the setter's
                // full switch and rebuild.
                tab = SAUIFriendItem.E_TYPE.Friend;
            }
            else
            {
                // On later shows the tab is unchanged and the setter would skip it, so the current
                // tab is rebuilt directly from the current data.
                _UpdateList(_GetSelTabItem(), _GetSelTabData(), _GetSelTabGrid(), m_eTab);
            }

            // 받기 배지
            if (null == goRecvFriendCount)
            {
                // Assumes the count label sits directly inside the badge object.
                goRecvFriendCount = uiLabelRecvFriendCount.transform.parent.gameObject;
            }

            int recvFriendCount = GSingletonMono<SAFriendManager>.Inst.listResponse.Count;
            // The badge text is capped at 99. For example, 150 pending requests display as "99",
            // and 0 hides the badge.
            uiLabelRecvFriendCount.text = Mathf.Min(recvFriendCount, 99).ToString();
            goRecvFriendCount.SetActive((recvFriendCount > 0));
        }

        return true;
    }

    //=========================================================================
    public void AddItem(SAUIFriendItem.E_TYPE tab, string uid)
    {
        // Facebook rows are built only from the Facebook friend list, so single adds are ignored
        // for that tab.
        if (tab == SAUIFriendItem.E_TYPE.FaceBook)
            return;

        UIGrid uiGrid = _GetSelTabGrid(tab);
        // The grid and item-list lookups return null for Total, so an add to that tab stops here.
        if (null == uiGrid) return;

        List<SAUIFriendItem> listItem = _GetSelTabItem(tab);
        if (null == listItem) return;

        // Wires the row like _UpdateList does: parented to the tab's grid with a reset local
        // transform, then shown as a fixed element.
        SAUIFriendItem uiFriendItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>();
        uiFriendItem.type                   = tab;
        uiFriendItem.uid                    = uid;
        uiFriendItem.callbackRequest        = OnUpdateItemCB;
        uiFriendItem.callbackDelete         = OnUpdateItemCB;
        uiFriendItem.callbackAgree          = OnUpdateItemCB;
        uiFriendItem.callbackRefuse         = OnUpdateItemCB;
        uiFriendItem.callbackCancel         = OnUpdateItemCB;
        uiFriendItem.callbackBlockRelease   = OnUpdateItemCB;
        uiFriendItem.tmCache.parent             = uiGrid.transform;
        uiFriendItem.tmCache.localPosition      = Vector3.zero;
        uiFriendItem.tmCache.localRotation      = Quaternion.identity;
        uiFriendItem.tmCache.localScale         = Vector3.one;
        uiFriendItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

        // Only the UI row is added. The uid list in SAFriendManager is not changed here.
        listItem.Add(uiFriendItem);

        uiGrid.Reposition();
        // The count label is refreshed only if the tab is on screen. Labels of hidden tabs are
        // rewritten when the tab is next selected.
        if (m_eTab == tab)
            _UpdateTabSelect();

    }
    //=========================================================================
    public void RemoveItem(SAUIFriendItem.E_TYPE tab, string uid)
    {
        // Facebook rows are matched by uid, and the first match is removed from the list and
        // returns before the manager call below.
        if(tab == SAUIFriendItem.E_TYPE.FaceBook)
        {
            for (int i = 0, iMax = m_listFaceBook.Count; i < iMax; ++i)
            {
                if (m_listFaceBook[i].uid.Equals(uid))
                {
                    m_listFaceBook.RemoveAt(i);
                    return;
                }
            }
        }
        else
        {
            List<SAUIFriendItem> listItem = _GetSelTabItem(tab);
            for (int i = 0, iMax = listItem.Count; i < iMax; ++i)
            {
                if (listItem[i].uid.Equals(uid))
                {
                    // Hands the matched row to the overload, which removes both the uid data and
                    // the row and returns before the fallback below.
                    RemoveItem(tab, listItem[i]);
                    return;
                }
            }
        }

        // 해당 탭에 없는 uid라면
        List<string> listUID = _GetSelTabData(tab);
        // Reached when no row matched, for example when the tab's rows were never built. The uid
        // is still removed from the manager's list so the data stays consistent.
        GSingletonMono<SAFriendManager>.Inst.RemoveList(listUID, uid);
    }
    //=========================================================================
    public void RemoveItem(SAUIFriendItem.E_TYPE tab, SAUIFriendItem uiItem)
    {
        // A null row is ignored. A tab with no grid or item list (Total) also returns before
        // anything is removed.
        if (null == uiItem) return;

        List<SAUIFriendItem> listItem = _GetSelTabItem(tab);
        UIGrid uiGrid = _GetSelTabGrid(tab);
        List<string> listUID = _GetSelTabData(tab);
        if (null == listItem || null == uiGrid) return;

        // Data
        GSingletonMono<SAFriendManager>.Inst.RemoveList(listUID, uiItem.uid);

        // Item
        uiItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
        // The row is hidden before it leaves the list, then the grid closes the gap.
        listItem.Remove(uiItem);
        uiGrid.Reposition();

        // 받은 우정이면 배지갯수 조정 해줘야함        
        if (tab == SAUIFriendItem.E_TYPE.Response)
        {
            // The badge refresh goes through the GUIManager's SAUIFriend instance, not through
            // this reference.
            SAUIFriend uiFriend = GSingletonMono<GUIManager>.Inst.Get<SAUIFriend>();
            uiFriend.UpdateRecvFriendCount();
        }

        if (m_eTab == tab)
        {
            _UpdateTabSelect();

            // The remaining rows re-evaluate their buttons after the list has shrunk.
            for (int i = 0, iMax = listItem.Count; i < iMax; ++i)
            {
                listItem[i].UpdateButtonState();
            }
        }


    }

    //=========================================================================
    public void UpdateRecvFriendCount()
    {

        // Reads SAItemCountManager's counter rather than the list length Show uses, and does not
        // cap at 99.
        int recvFriendCount = GSingletonMono<SAItemCountManager>.Inst.friendResponseCount;
        uiLabelRecvFriendCount.text = recvFriendCount.ToString();
        goRecvFriendCount.SetActive((recvFriendCount > 0));

    }

    //=========================================================================
    public void UpdateList(SAUIFriendItem.E_TYPE tab)
    {
        // Lets callers rebuild any tab, visible or not, from its current uid list.
        _UpdateList(_GetSelTabItem(tab), _GetSelTabData(tab), _GetSelTabGrid(tab), tab);
    }

    //=========================================================================
    void _UpdateList(List<SAUIFriendItem> listItem, List<string> listUID, UIGrid uiGrid, SAUIFriendItem.E_TYPE type)
    {
        // A full rebuild: every existing row is hidden and dropped, then one row is made per uid.
        // For example, a tab with 5 rows and 3 uids ends with exactly 3 rows. Facebook is skipped
        // because its rows come from a different source.
        if (type != SAUIFriendItem.E_TYPE.FaceBook)
        {
            // 지운다
            if (0 < listItem.Count)
            {
                for (int i = 0, iMax = listItem.Count; i < iMax; ++i)
                {
                    listItem[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
                }
                // Cleared after hiding so no row stays in the list once it has been hidden.
                listItem.Clear();
            }

            // 만든다
            for (int i = 0, iMax = listUID.Count; i < iMax; ++i)
            {
                SAUIFriendItem uiFriendItem = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItem>();
                uiFriendItem.type = type;
                uiFriendItem.uid = listUID[i];
                uiFriendItem.callbackRequest = OnUpdateItemCB;
                uiFriendItem.callbackDelete = OnUpdateItemCB;
                uiFriendItem.callbackAgree = OnUpdateItemCB;
                uiFriendItem.callbackRefuse = OnUpdateItemCB;
                uiFriendItem.callbackCancel = OnUpdateItemCB;
                // Unlike AddItem, rows built here also get callbackBlock.
                uiFriendItem.callbackBlock = OnUpdateItemCB;
                uiFriendItem.callbackBlockRelease = OnUpdateItemCB;
                uiFriendItem.tmCache.parent = uiGrid.transform;
                uiFriendItem.tmCache.localPosition = Vector3.zero;
                uiFriendItem.tmCache.localRotation = Quaternion.identity;
                uiFriendItem.tmCache.localScale = Vector3.one;
                uiFriendItem.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

                listItem.Add(uiFriendItem);
            }

            // One reposition after all rows are added, instead of one per row.
            uiGrid.Reposition();
        }
    }
    //=========================================================================
    void _UpdateTabSelect()
    {
        // Only the selected tab's label is written. The list count and the configured maximum for
        // that tab are the two format arguments, so 12 friends with a maximum of 50 pass 12 and 50
        // to TEXT_FRIEND_NUMBER, and the result is appended to the tab title.
        string countMessage = string.Empty;
        switch (m_eTab)
        {
            case SAUIFriendItem.E_TYPE.Friend:
                countMessage = string.Format(Localization.Get("TEXT_FRIEND_NUMBER"), _GetSelTabData().Count, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_MAX));
                uiLabelTabFriend.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_LIST"), countMessage);
                break;
            case SAUIFriendItem.E_TYPE.Response:
                countMessage = string.Format(Localization.Get("TEXT_FRIEND_NUMBER"), _GetSelTabData().Count, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_RECV_MAX));
                uiLabelTabResponse.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_RECV"), countMessage);
                break;
            case SAUIFriendItem.E_TYPE.Request:
                countMessage = string.Format(Localization.Get("TEXT_FRIEND_NUMBER"), _GetSelTabData().Count, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_SEND_MAX));
                uiLabelTabRequest.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_SEND"), countMessage);
                break;
            case SAUIFriendItem.E_TYPE.Block:
                countMessage = string.Format(Localization.Get("TEXT_FRIEND_NUMBER"), _GetSelTabData().Count, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.FRIEND_BLOCK_MAX));
                uiLabelTabBlock.text = string.Format("{0}{1}", Localization.Get("TEXT_FRIEND_BLOCK"), countMessage);
                break;
        }
    }

    //=========================================================================
    UIGrid _GetSelTabGrid()
    {
        return _GetSelTabGrid(m_eTab);
    }

    //=========================================================================
    UIGrid _GetSelTabGrid(SAUIFriendItem.E_TYPE tab)
    {
        switch (tab)
        {
            case SAUIFriendItem.E_TYPE.Friend       : return uiGridList;
            case SAUIFriendItem.E_TYPE.Response     : return uiGridResponse;
            case SAUIFriendItem.E_TYPE.Request      : return uiGridRequest;
            case SAUIFriendItem.E_TYPE.Block        : return uiGridBlock;
            case SAUIFriendItem.E_TYPE.FaceBook     : return uiGridFaceBook;
        }
        // Total, or any value not listed, has no grid.
        return null;
    }

    //=========================================================================
    List<SAUIFriendItem> _GetSelTabItem()
    {
        return _GetSelTabItem(m_eTab);
    }

    //=========================================================================
    List<SAUIFriendItem> _GetSelTabItem(SAUIFriendItem.E_TYPE tab)
    {
        switch (tab)
        {
            case SAUIFriendItem.E_TYPE.Friend       : return m_listFriend;
            case SAUIFriendItem.E_TYPE.Response     : return m_listResponse;
            case SAUIFriendItem.E_TYPE.Request      : return m_listRequest;
            case SAUIFriendItem.E_TYPE.Block        : return m_listBlock;
        }
        // FaceBook and Total have no SAUIFriendItem list, so callers null-check or skip those
        // types.
        return null;
    }

    //=========================================================================
    List<string> _GetSelTabData()
    {
        return _GetSelTabData(m_eTab);
    }

    //=========================================================================
    List<string> _GetSelTabData(SAUIFriendItem.E_TYPE tab)
    {
        switch (tab) 
        {
            // Returns the manager's own list instance, so RemoveList calls made with it act on the
            // shared data.
            case SAUIFriendItem.E_TYPE.Friend       : return GSingletonMono<SAFriendManager>.Inst.listFriend;
            case SAUIFriendItem.E_TYPE.Response     : return GSingletonMono<SAFriendManager>.Inst.listResponse;
            case SAUIFriendItem.E_TYPE.Request      : return GSingletonMono<SAFriendManager>.Inst.listRequest;
            case SAUIFriendItem.E_TYPE.Block        : return GSingletonMono<SAFriendManager>.Inst.listBlock;
        }
        // FaceBook and Total map to no uid list.
        return null;
    }

    //=========================================================================
    void _UpdateButtonFaceBook()
    {
        // The login button shows only on the Facebook tab while not connected. Every other tab
        // hides it.
        if (m_eTab == SAUIFriendItem.E_TYPE.FaceBook)
        {
            //페이스북에 로그인되어 있으면 로그인 버튼을 끕니다
            if (GSingletonMono<GFaceBookManager>.Inst.connected)
            {
                goFaceBookLogin.SetActive(false);
            }
            else
            {
                goFaceBookLogin.SetActive(true);
            }
        }
        else
        {
            goFaceBookLogin.SetActive(false);
        }
    }

    //=========================================================================
    #region  윈도우 크기에 맞게 창의 높이 조정 하는 함수
    void _FitPosition()
    {

        // The top pivot keeps the background's top edge fixed while the height changes below.
        uiSpriteNormalBg.pivot = UIWidget.Pivot.Top;
        uiSpriteFaceBookBg.pivot = UIWidget.Pivot.Top;

        // Each ratio sets one anchor height, one background height and one clip region for all
        // five panels. 16:10 uses anchor y -303 with a 517-high background. 4:3 uses -170 with a
        // taller 680 background and a 650-high clip shifted by -90. Any other ratio uses -350 with
        // a 500-high background.
        switch (SAUIFitManager.ratio)
        {
            case SAUIFitManager.E_RATIO._16x10:
                {
                    uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -303, uiTmAnchor.localPosition.z);
                    uiSpriteNormalBg.height = 517;
                    uiSpriteFaceBookBg.height = 517;

                    // The clip region is centre x, centre y, width, height: a 1180 by 460 window
                    // centred 93 units below the panel origin.
                    uiPanelList.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelList.clipOffset = new Vector2(0, 0);

                    uiPanelRequest.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelRequest.clipOffset = new Vector2(0, 0);

                    uiPanelResponse.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelResponse.clipOffset = new Vector2(0, 0);

                    uiPanelBlock.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelBlock.clipOffset = new Vector2(0, 0);

                    uiPanelFaceBook.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelFaceBook.clipOffset = new Vector2(0, 0);

                    uiSpriteFaceBookBg.cachedTransform.localPosition = new Vector3(0,0,0);
                }
                break;
            case SAUIFitManager.E_RATIO._4x3:
                {
                    uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -170, uiTmAnchor.localPosition.z);
                    uiSpriteNormalBg.height = 680;
                    uiSpriteFaceBookBg.height = 680;

                    uiPanelList.baseClipRegion = new Vector4(0, -93, 1180, 650);
                    // The -90 offset moves the 650-high clip so it lines up with the taller 4:3
                    // background.
                    uiPanelList.clipOffset = new Vector2(0, -90);

                    uiPanelRequest.baseClipRegion = new Vector4(0, -93, 1180, 650);
                    uiPanelRequest.clipOffset = new Vector2(0, -90);

                    uiPanelResponse.baseClipRegion = new Vector4(0, -93, 1180, 650);
                    uiPanelResponse.clipOffset = new Vector2(0, -90);

                    uiPanelBlock.baseClipRegion = new Vector4(0, -93, 1180, 650);
                    uiPanelBlock.clipOffset = new Vector2(0, -90);

                    uiPanelFaceBook.baseClipRegion = new Vector4(0, -93, 1180, 650);
                    uiPanelFaceBook.clipOffset = new Vector2(0, -90);

                    uiSpriteFaceBookBg.cachedTransform.localPosition = new Vector3(0, 0, 0);
                }
                break;
            default:
                {
                    uiTmAnchor.localPosition = new Vector3(uiTmAnchor.localPosition.x, -350, uiTmAnchor.localPosition.z);
                    uiSpriteNormalBg.height = 500;
                    uiSpriteFaceBookBg.height = 500;

                    uiPanelList.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelList.clipOffset = new Vector2(0, 0);

                    uiPanelRequest.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelRequest.clipOffset = new Vector2(0, 0);

                    uiPanelResponse.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelResponse.clipOffset = new Vector2(0, 0);
                    
                    uiPanelBlock.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelBlock.clipOffset = new Vector2(0, 0);

                    uiPanelFaceBook.baseClipRegion = new Vector4(0, -93, 1180, 460);
                    uiPanelFaceBook.clipOffset = new Vector2(0, 0);

                    uiSpriteFaceBookBg.cachedTransform.localPosition = new Vector3(0, 0, 0);
                }
                break;
        }
    }
    #endregion

    //=========================================================================
    public void OnClickList()
    {
        // The click sound plays only when the tab actually changes, while the assignment below is
        // a no-op for the same tab. The other tab buttons work the same way.
        if(tab != SAUIFriendItem.E_TYPE.Friend)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        }
        tab = SAUIFriendItem.E_TYPE.Friend;
    }

    //=========================================================================
    public void OnClickRequest()
    {
        if (tab != SAUIFriendItem.E_TYPE.Request)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        }
        tab = SAUIFriendItem.E_TYPE.Request;
    }

    //=========================================================================
    public void OnClickResponse()
    {
        if (tab != SAUIFriendItem.E_TYPE.Response)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        }
        tab = SAUIFriendItem.E_TYPE.Response;
    }

    //=========================================================================
    public void OnClickBlock()
    {
        if (tab != SAUIFriendItem.E_TYPE.Block)
        {
            GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));
        }
        tab = SAUIFriendItem.E_TYPE.Block;
    }

    //=========================================================================
    public void OnClickFaceBook()
    {
        // Shows a fixed toast and does not change the tab.
        GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("준비 중입니다.");
    }

    //=========================================================================
    public void OnClickSearch()
    {
        // Searching one's own nickname is refused with a toast before the search popup opens. An
        // empty field skips this check.
        if (!string.IsNullOrEmpty(uiInputSearch.value) && string.Equals(uiInputSearch.value, GSingletonMono<SAUserManager>.Inst.nickName))
        {
            GSingletonMono<GUIManager>.Inst.Get<SAUIToastMessage>().Show("TEXT_FRIEND_CANT_SEARCH_SELF");
            return;
        }

        // The popup opens whether or not a nickname was typed.
        GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().Show(true, E_POPUP_TYPE.Popup);
        GSingletonMono<GSoundManager>.Inst.Add(GSingleton<SACSVManager>.Inst.systemSound.GetData(SACSVSystemSound.E_ID.BASIC_BUTTON));

        // 닉이 이미 입력되어있다면
        if (!string.IsNullOrEmpty(uiInputSearch.value))
        {
            // A nickname typed here is copied into the popup and searched right away, saving a
            // second entry.
            GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().uiInputNick.value = uiInputSearch.value;
            GSingletonMono<GUIManager>.Inst.Get<SAUIFriendSearch>().OnClickSearch();
        }
    }

    //=========================================================================
    public void OnUpdateItemCB(SAUIFriendItem uiFriendItem)
    {
        // Works on the currently selected tab, not the row's own type. If the row is not in that
        // tab's list, Remove returns false and only the badge is refreshed.
        List<SAUIFriendItem> listItem = _GetSelTabItem();
        if (null != listItem && listItem.Remove(uiFriendItem))
        {
            UIGrid uiGrid = _GetSelTabGrid();
            uiFriendItem.Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            if (null != uiGrid)
                uiGrid.Reposition();

            // Only when a row was actually removed is the count label rewritten.
            _UpdateTabSelect();
        }

        // Runs on every callback, since accepting or refusing a received request changes the badge
        // count.
        UpdateRecvFriendCount();
    }

    //=========================================================================
    void OnFBConnectCB(GFaceBookManager.func callback)
    {
        // Connecting is delegated to the manager's login, passing the component's callback through
        // unchanged.
        GSingletonMono<GFaceBookManager>.Inst.Login(callback);
    }
    //=========================================================================
    void OnFBLoginCB(bool error)
    {
        // The login and logout results update the login button whatever the error flag is.
        _UpdateButtonFaceBook();
    }

    //=========================================================================
    void OnFBLogoutCB(bool error)
    {
        _UpdateButtonFaceBook();
    }

    //=========================================================================
    void OnFBAuthCB(string fid)
    {
        // Sends the Facebook id to the game server, then reloads Facebook friends without waiting
        // for that reply.
        SAWeb.Request<NetBase.FaceBookAuth.Req>(SAWeb.OnWebResponseCB, new NetBase.FaceBookAuth.Req(fid));
        uiFaceBook.LoadFriend();
    }

    //=========================================================================
    void OnFBGetFriendListCB(bool error)
    {
        // On error the existing Facebook rows are kept as they were.
        if(error)
        {
            return;
        }
        // 지운다
        if (0 < m_listFaceBook.Count)
        {
            // Like _UpdateList, this is a full rebuild: all old Facebook rows are hidden and
            // cleared, then one row is made per entry in the manager's friend list.
            for (int i = 0, iMax = m_listFaceBook.Count; i < iMax; ++i)
            {
                m_listFaceBook[i].Show(false, E_POPUP_TYPE.Total, E_SHOW_TYPE.Hide);
            }
            m_listFaceBook.Clear();
        }

        // 만든다
        for (int i = 0, iMax = GSingletonMono<GFaceBookManager>.Inst.listFriend.Count; i < iMax; ++i)
        {
            SAUIFriendItemFaceBook uiFriendItemFaceBook = GSingletonMono<GUIManager>.Inst.GetPool<SAUIFriendItemFaceBook>();
            uiFriendItemFaceBook.user = GSingletonMono<GFaceBookManager>.Inst.listFriend[i];
            uiFriendItemFaceBook.tmCache.parent = uiGridFaceBook.transform;
            uiFriendItemFaceBook.tmCache.localPosition = Vector3.zero;
            uiFriendItemFaceBook.tmCache.localRotation = Quaternion.identity;
            uiFriendItemFaceBook.tmCache.localScale = Vector3.one;
            uiFriendItemFaceBook.Show(true, E_POPUP_TYPE.Fixed, E_SHOW_TYPE.Default);

            m_listFaceBook.Add(uiFriendItemFaceBook);
        }

        // The grid is repositioned even when the list is empty.
        uiGridFaceBook.Reposition();
    }
}
