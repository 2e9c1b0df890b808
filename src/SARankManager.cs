/*
 * Caches a global top-ranking list and a friend ranking, each delivered through a stored callback.
 * RequestRank fetches from the web at most once per 300-second window and otherwise hands back the
 * cached list. Its response handler builds entries, attaches each user's previous score from
 * PreList, and computes ranks. RequestFriendRank starts a 0.1-second repeating poll that copies
 * data from the friend manager, appends the local user, ranks by win points, and calls back. Both
 * paths show the wait popup when starting and hide it when the result is handled. Destroy clears
 * caches and deadlines.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using BestHTTP;
using NetBase;

public class SARankManager : GSingletonMono<SARankManager>
{
    /// <summary>
    /// One ranking row; every value sits in a GCryptValue and is exposed through a property.
    /// </summary>
    public class S_Data
    {
        private GCryptValue<string> m_cvUid = new GCryptValue<string>();
        private GCryptValue<string> m_cvNickname = new GCryptValue<string>();
        private GCryptValue<int> m_cvRank = new GCryptValue<int>();
        private GCryptValue<int> m_cvUserLevel = new GCryptValue<int>();
        private GCryptValue<int> m_cvPrevWinPoint = new GCryptValue<int>();
        private GCryptValue<int> m_cvCurrWinPoint = new GCryptValue<int>();

        public string uid { get { return m_cvUid.value; } set { m_cvUid.value = value; } }
        public string nickName { get { return m_cvNickname.value; } set { m_cvNickname.value = value; } }
        public int rank { get { return m_cvRank.value; } set { m_cvRank.value = value; } }
        public int userLevel { get { return m_cvUserLevel.value; } set { m_cvUserLevel.value = value; } }
        public int currWinPoint { get { return m_cvCurrWinPoint.value; } set { m_cvCurrWinPoint.value = value; } }
        public int prevWinPoint { get { return m_cvPrevWinPoint.value; } set { m_cvPrevWinPoint.value = value; } }
    }

    private Action<List<S_Data>> m_callbackRank = null;
    private Action<List<S_Data>> m_callbackFriend = null;
    /// <summary>
    /// Previous-period entries keyed by uid, rebuilt on each successful response; they supply
    /// prevWinPoint for tie-breaking.
    /// </summary>
    private Dictionary<string, NetBase.WPRank> m_hashPreRank = new Dictionary<string, NetBase.WPRank>();
    private List<S_Data> m_listRank = new List<S_Data>();
    private List<S_Data> m_listFriend = new List<S_Data>();
    private S_Data m_stDataMe = new S_Data();
    /// <summary>
    /// Deadlines after which RequestRank fetches again; the friend deadline limits how long the
    /// poll waits for missing data.
    /// </summary>
    private DateTime m_dtUpdateRank = default(DateTime);
    private DateTime m_dtUpdateFriend = default(DateTime);

    public List<S_Data> listRank { get { return m_listRank; } }
    public List<S_Data> listFriend { get { return m_listFriend; } }
    public Dictionary<string, NetBase.WPRank> hashPreRank { get { return m_hashPreRank; } }
    /// <summary>
    /// Adds 0.5 before truncating toward zero, so 12.6 s reads 13 and -0.2 s reads 0. A deadline
    /// passed by less than half a second therefore does not yet trigger a fetch.
    /// </summary>
    private int rankLeftTime { get { return (int)((float)(m_dtUpdateRank - GDateTime.Now).TotalSeconds + 0.5f); } }
    private int friendLeftTime { get { return (int)((float)(m_dtUpdateFriend - GDateTime.Now).TotalSeconds + 0.5f); } }

    public void Destroy()
    {
        // Stops a running friend poll so it cannot add entries after the lists are cleared.
        CancelInvoke("OnInvokeFriendResponseCB");
        m_hashPreRank.Clear();
        m_listRank.Clear();
        m_listFriend.Clear();
        m_dtUpdateRank = default(System.DateTime);
        m_dtUpdateFriend = default(System.DateTime);
    }
    public void RequestRank(Action<List<S_Data>> callback)
    {
        // The callback is stored even when fetching; OnWebResponseGetRankListCB invokes it later.
        m_callbackRank = callback;
        if (0 > rankLeftTime)
        {
            // The deadline is set before sending. Calls in the next 300 seconds return m_listRank
            // as it stands, whatever the response was.
            m_dtUpdateRank = GDateTime.Now.AddSeconds(300d);
            GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);
            SAWeb.Request<NetBase.WPTopRanking.Req>(OnWebResponseGetRankListCB, new NetBase.WPTopRanking.Req());
        }
        else if (null != m_callbackRank)
        {
            m_callbackRank(m_listRank);
        }
    }
    public void RequestFriendRank(Action<List<S_Data>> callback)
    {
        m_callbackFriend = callback;

        // Each call gives the poll a fresh 300-second window to wait for missing friend data.
        m_dtUpdateFriend = GDateTime.Now.AddSeconds(300d);
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(true, GUIBase.E_POPUP_TYPE.Fixed, GUIBase.E_SHOW_TYPE.Hide);

        // server response delayed
        if (false == IsInvoking("OnInvokeFriendResponseCB"))
        {
            // If a poll is already running, only the callback is replaced; the list is cleared
            // only when a new poll starts.
            m_listFriend.Clear();
            InvokeRepeating("OnInvokeFriendResponseCB", 0, 0.1f);
        }
    }
    /// <summary>
    /// Shared ranking that needs each rank preset to 1; each entry gains one place per entry with
    /// strictly more points. Points 50, 30, 30, 10 give ranks 1, 2, 2, 4.
    /// </summary>
    private void _SetFriendRank(List<S_Data> listItem)
    {
        for (int i = 0, max = listItem.Count; i < max; i++)
            for (int k = 0, kmax = listItem.Count; k < kmax; k++)
            {
                if (listItem[i].currWinPoint < listItem[k].currWinPoint) { listItem[i].rank++; }
            }
    }
    /// <summary>
    /// Like _SetFriendRank, but among equal current points an entry also drops one place per tied
    /// entry with a lower prevWinPoint. With A and B both at 30, A previously 20 and B previously
    /// 10, B ranks above A. Equal previous points still share a rank.
    /// </summary>
    private void _SetRank(List<S_Data> listItem)
    {
        for (int i = 0, max = listItem.Count; i < max; i++)
            for (int k = 0, kmax = listItem.Count; k < kmax; k++)
            {
                if (listItem[i].currWinPoint < listItem[k].currWinPoint) { listItem[i].rank += 1; }
                else if (listItem[i].currWinPoint == listItem[k].currWinPoint && listItem[i].prevWinPoint > listItem[k].prevWinPoint) { listItem[i].rank += 1; }
            }
    }
    private int _GetPrevWinPoint(string uid)
    {
        NetBase.WPRank stData = null;
        // Returns 0 when the uid has no previous-period entry.
        if (m_hashPreRank.TryGetValue(uid, out stData)) { return stData.Score; }
        return 0;
    }

    /// <summary>
    /// Returns early, keeping the poll running, while any friend's data is missing until the
    /// friend update time passes; entries already added are kept and skipped by _Has on later ticks.
    /// </summary>
    void OnInvokeFriendResponseCB()
    {
        for (int i = 0, max = GSingletonMono<SAFriendManager>.Inst.listFriend.Count; i < max; i++)
        {
            SAFriendManager.S_Data friendData = null;
            // A null result means this friend's data has not arrived yet.
            if ((friendData = GSingletonMono<SAFriendManager>.Inst.FindData(GSingletonMono<SAFriendManager>.Inst.listFriend[i])) != null)
            {
                S_Data stData = new S_Data();
                stData.currWinPoint = friendData.winPoint;
                stData.nickName = friendData.nickName;
                stData.uid = friendData.uid;
                stData.userLevel = friendData.level;
                // Preset to 1 because _SetFriendRank only ever increments.
                stData.rank = 1;
                if (_Has(m_listFriend, friendData.uid) == false)
                    m_listFriend.Add(stData);
            }
            else if (0 <= friendLeftTime)
            {
                return;
            }
        }

        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

        // 자신의 정보 추가
        m_stDataMe.currWinPoint = GSingletonMono<SAUserManager>.Inst.winPoint;
        m_stDataMe.nickName = GSingletonMono<SAUserManager>.Inst.nickName;
        m_stDataMe.uid = SAWeb.UID;
        m_stDataMe.userLevel = GSingletonMono<SAUserManager>.Inst.level;
        m_stDataMe.rank = 1;
        // The local user's entry is ranked together with the friends, so its rank is its place
        // among them.
        m_listFriend.Add(m_stDataMe);

        _SetFriendRank(m_listFriend);
        if (null != m_callbackFriend)
        {
            m_callbackFriend(m_listFriend);
        }

        // Cancelled after a complete list, or once the friend update time passes without some
        // friend's data.
        CancelInvoke("OnInvokeFriendResponseCB");
    }

    /// <summary>
    /// Handles the top-ranking response; the wait popup is hidden first on every outcome.
    /// </summary>
    public void OnWebResponseGetRankListCB(HTTPRequest req, HTTPResponse resp)
    {
        GSingletonMono<GUIManager>.Inst.Get<SAUIWait>().Show(false, GUIBase.E_POPUP_TYPE.Total, GUIBase.E_SHOW_TYPE.Hide);

        NetBase.WPTopRanking.Ack ack = null;
        switch (SAWeb.Response<NetBase.WPTopRanking.Ack>(req, resp, ref ack))
        {
            case SAWeb.E_RESPONSE.Success:
                {
                    // If either list is missing, nothing is rebuilt and the callback is not
                    // called.
                    if (ack.List == null || ack.PreList == null)
                    {
                        return;
                    }
                    // PreList is loaded before List, so _GetPrevWinPoint reads this response's
                    // previous scores.
                    m_hashPreRank.Clear();
                    for (int i = 0, max = ack.PreList.Length; i < max; i++)
                    {
                        NetBase.WPRank wpRank = ack.PreList[i];
                        m_hashPreRank[wpRank.Uid] = wpRank;
                    }

                    m_listRank.Clear();
                    for (int i = 0, max = ack.List.Length; i < max; i++)
                    {
                        S_Data rankData = new S_Data();
                        NetBase.WPRank wpRank = ack.List[i];
                        rankData.currWinPoint = wpRank.Score;
                        // Entries with zero points are skipped, so they are neither ranked nor
                        // shown.
                        if (rankData.currWinPoint.Equals(0)) { continue; }
                        rankData.rank = 1;
                        rankData.userLevel = wpRank.Lv;
                        rankData.uid = wpRank.Uid;
                        // A fallback nickname is used when the server sends none.
                        rankData.nickName = string.IsNullOrEmpty(wpRank.Nick) ? "Dummy" : wpRank.Nick;
                        // 이전 승점 셋팅
                        rankData.prevWinPoint = _GetPrevWinPoint(rankData.uid);
                        m_listRank.Add(rankData);
                    }
                    _SetRank(m_listRank);
                    if (null != m_callbackRank)
                    {
                        m_callbackRank(m_listRank);
                    }
                }
                break;
            case SAWeb.E_RESPONSE.Web:
            case SAWeb.E_RESPONSE.Local:
            case SAWeb.E_RESPONSE.Json:
            case SAWeb.E_RESPONSE.Server:
                // On these failures the request URI is passed to SAWeb.Disconnect and the callback
                // is not called.
                SAWeb.Disconnect(req.Uri.ToString());
                break;
            case SAWeb.E_RESPONSE.Redirects:
                // Redirects are ignored here.
                break;
        }
    }

    /// <summary>
    /// Linear scan comparing uid strings.
    /// </summary>
    private bool _Has(List<S_Data> listData, string uid)
    {
        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].uid == uid) { return true; }
        }
        return false;
    }
}
