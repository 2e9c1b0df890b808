/*
 * Tracks in-game notification ids for one reward box and seven daily shop-currency slots, and
 * stores both records as JSON in PlayerPrefs. Load restores each record from its key and falls
 * back to empty records when deserialization throws. Each public method first passes old ids to
 * _RemoveBox. _RemoveBox cancels them through GVBNotificationManager, and the method then clears
 * the id and saves the record. Every public method except RemoveBox returns early when
 * SAConfig.WEB_SERVER_URL is null or empty. Load should run first, since before it the records
 * hold empty ids and nothing earlier can be removed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

// 인게임 노티 서비스
public class SANotificationManager : GSingletonMono<SANotificationManager>
{
    /// <summary>
    /// Number of daily slots in S_ShopPiece; Load's fallback rebuilds the array with this same
    /// length.
    /// </summary>
    private const int MAX_SHOP_PIECE_DAY = 7;

    /// <summary>
    /// One notification record: id is the handle handed to GVBNotificationManager.Remove, and an
    /// empty id means nothing is registered.
    /// </summary>
    private class S_Data
    {
        public string id = string.Empty;
        public DateTime dt = new DateTime();
    }

    private class S_ShopPiece
    {
        /// <summary>
        /// Fills every slot so callers can use day[i].id without a null check.
        /// </summary>
        public S_ShopPiece()
        {
            for (int i = 0; i < day.Length; i++)
            {
                day[i] = new S_Data();
            }
        }
        public S_Data[] day = new S_Data[MAX_SHOP_PIECE_DAY];
    }

    private S_Data m_stBox = new S_Data();
    private S_ShopPiece m_stShopPiece = new S_ShopPiece();
    // Load.
    public void Load()
    {
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            return;
        }

        // A missing key yields an empty string, which keeps the record from the field initializer.
        string strBox = PlayerPrefs.GetString("NOTIFICATION_BOX", string.Empty);
        if (!string.IsNullOrEmpty(strBox))
        {
            try
            {
                m_stBox = JsonConvert.DeserializeObject<S_Data>(strBox);
            }
            catch(Exception)
            {
                // On malformed JSON the current instance is reset in place instead of being
                // replaced.
                m_stBox.id = string.Empty;
                m_stBox.dt = new DateTime();
            }
        }
        string strShopPiece = PlayerPrefs.GetString("NOTIFICATION_SHOP_PIECE", string.Empty);
        if (!string.IsNullOrEmpty(strShopPiece))
        {
            try
            {
                m_stShopPiece = JsonConvert.DeserializeObject<S_ShopPiece>(strShopPiece);
            }
            catch(Exception)
            {
                // Replaces the array with seven fresh slots so later loops can use each entry.
                m_stShopPiece.day = new SANotificationManager.S_Data[MAX_SHOP_PIECE_DAY];
                for (int i = 0; i < m_stShopPiece.day.Length; i++)
                {
                    m_stShopPiece.day[i] = new SANotificationManager.S_Data();
                }
            }
        }
    }

    // 보상 상자 생산.
    public void OpenBoxComlete(int arenaGrade, int boxGrade, DateTime dt)
    { 
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            return;
        }

        // Box row looked up by boxGrade; its name key is localized into the title.
        SACSVBoxInfo.S_Data boxGradeInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);

        // 기존에 등록된 알림은 제거한다.
        _RemoveBox(m_stBox);

        // 내용을 만든다.
        string strTitle = string.Format(Localization.Get("TEXT_NOTIFICATION_OPEN_BOX"), Localization.Get(boxGradeInfo.name.value));
        // Whole seconds from GDateTime.Now until dt, truncated by the cast: a dt 90.7 s ahead
        // gives 90, and a past dt gives a negative value.
        long lngStartTime = (long)(dt.Subtract(GDateTime.Now)).TotalSeconds;

        m_stBox.id = string.Empty;

        // 데이터 저장한다.
        _SaveBox();
    }

    // 보상할 상자가 없는 상태.
    public void OpenBoxEmpty(int sec)
    {
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            return;
        }

        // 기존에 등록된 알림은 제거한다.
        _RemoveBox(m_stBox);

        m_stBox.id = string.Empty;

        // 데이터 저장한다.
        _SaveBox();
    }

    /// <summary>
    /// Unlike the other entry points, this one has no server URL check and does not save, so the
    /// cleared id lives only in memory until the next save.
    /// </summary>
    public void RemoveBox()
    {
        _RemoveBox(m_stBox);
    }

    // 상점 재화.
    public void ShopPiece()
    {
        if (string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
        {
            return;
        }

        // 기존에 등록된 알림은 제거한다.
        for (int i = 0; i < m_stShopPiece.day.Length; i++)
        {
            _RemoveBox(m_stShopPiece.day[i]);
        }

        // 23:59:59 of the current GDateTime day, so iSec becomes the seconds to the next midnight:
        // at 23:00:00 that is 3599 + 1 = 3600.
        DateTime dtTomorrow = new DateTime(GDateTime.Now.Year, GDateTime.Now.Month, GDateTime.Now.Day, 23, 59, 59);
        int iSec = (int)(dtTomorrow-GDateTime.Now).TotalSeconds + 1;
        for(int i = 0; i < m_stShopPiece.day.Length; i++)
        {
            m_stShopPiece.day[i].id = string.Empty;
            // Each slot is one day (86400 s) later than the one before it.
            iSec += 86400;
        }

        // 데이터 저장한다.
        _SaveShopPiece();
    }

    /// <summary>
    /// Acts only when an id is set: it cancels that id, clears it and stamps dt with the local
    /// DateTime.Now; a record with an empty id, dt included, is left untouched.
    /// </summary>
    private void _RemoveBox(S_Data data)
    {
        if (!string.IsNullOrEmpty(data.id))
        {
            GSingletonMono<GVBNotificationManager>.Inst.Remove(data.id);
            data.id = string.Empty;
            data.dt = DateTime.Now;
        }
    }

    /// <summary>
    /// PlayerPrefs.Save writes the value out at once so it survives a restart; Load reads the same
    /// key.
    /// </summary>
    private void _SaveBox()
    {
        string strBox = JsonConvert.SerializeObject(m_stBox);
        PlayerPrefs.SetString("NOTIFICATION_BOX", strBox);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Same pattern as _SaveBox, for the shop record under its own key.
    /// </summary>
    private void _SaveShopPiece()
    {
        string strShopPiece = JsonConvert.SerializeObject(m_stShopPiece);
        PlayerPrefs.SetString("NOTIFICATION_SHOP_PIECE", strShopPiece);
        PlayerPrefs.Save();
    }
}
