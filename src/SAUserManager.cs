/*
 * Keeps the signed-in player's profile in one scene singleton: currency, experience, win stats,
 * owned characters, costumes and weapons with their levels and piece counts, four timed reward box
 * slots, a daily box and a shop piece list. Most values are held in GCryptValue wrappers and read
 * back through their value property. Setters and mutators push changes outward, so level and
 * loadout go to Photon player properties, and box changes refresh the team select UI and schedule
 * or cancel notifications. Selections persist in PlayerPrefs through Init and Save, and Init must
 * run after level and piece data are set, or the selections fall back to defaults. Destroy returns
 * the profile to defaults and tears down the other managers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class SAUserManager : GSingletonMono<SAUserManager>
{
	/// <summary>
	/// One reward box slot. An arenaGrade of 0 marks the slot as empty, and dtOpenTime is the
	/// moment the opening timer finishes.
	/// </summary>
	public class S_Box
	{
		GCryptValue<int> m_cvArenaGrade = new GCryptValue<int>();
		GCryptValue<int> m_cvBoxGrade = new GCryptValue<int>();
		GCryptValue<bool> m_cvIsOpen = new GCryptValue<bool>();
		GCryptValue<System.DateTime> m_cvOpenTime = new GCryptValue<System.DateTime>();

		// Public member methods.
		public int arenaGrade { get { return m_cvArenaGrade.value; } set { m_cvArenaGrade.value = value; } }
		public int boxGrade { get { return m_cvBoxGrade.value; } set { m_cvBoxGrade.value = value; } }
		public bool isOpen { get { return m_cvIsOpen.value; } set { m_cvIsOpen.value = value; } }
		public System.DateTime dtOpenTime { get { return m_cvOpenTime.value; } set { m_cvOpenTime.value = value; } }

		/// <summary>
		/// Fraction of the opening timer already elapsed, from 0 to 1, and 0 while the box is not
		/// opening. For example, a 60 minute box with 15 minutes left gives 1 - 900/3600 = 0.75.
		/// </summary>
		public float progressTimeRate
		{
			get
			{
				if (isOpen)
				{
					SACSVBoxInfo.S_Data boxData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);
					SACSVUserLevel.S_Data levelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(GSingletonMono<SAUserManager>.Inst.level);
					// Remaining seconds divided by the box's full open time in seconds. It is
					// clamped so that a finished timer gives 1.
					return 1f - Mathf.Clamp01((float)(dtOpenTime - GDateTime.Now).TotalSeconds / (boxData.openTime.value * 60f));
				}
				return 0f;
			}
		}

		/// <summary>
		/// Seconds left before the box can be opened, never negative. While opening, it is the
		/// ceiling of the real time remaining. Otherwise it is the full open time reduced by the
		/// player level's boxOpenDesc minutes: a 180 minute box with a reduction of 30 gives 10800
		/// - 1800 = 9000.
		/// </summary>
		public int leftTime
		{
			get
			{
				SACSVBoxInfo.S_Data boxData = GSingleton<SACSVManager>.Inst.boxInfo.GetData(boxGrade);
				int time = boxData.openTime.value * 60;
				if (isOpen)
					time = Mathf.CeilToInt((float)(dtOpenTime - GDateTime.Now).TotalSeconds);
				else
				{
					SACSVUserLevel.S_Data levelData = GSingleton<SACSVManager>.Inst.userLevel.GetData(GSingletonMono<SAUserManager>.Inst.level);
					time -= (int)levelData.boxOpenDesc.value * 60;
				}

				return Mathf.Max(0, time);
			}
		}
	}

	/// <summary>
	/// Daily box state: a progress gauge capped at the configured DAILY_BOX_OPEN_GAUGE, plus the
	/// time the reward was last claimed.
	/// </summary>
	public class S_DailyBox
	{
		GCryptValue<int> m_cvProgress = new GCryptValue<int>();

		/// <summary>
		/// Values above the configured gauge size are cut down to it. Nothing raises negative
		/// values.
		/// </summary>
		public int progress { get { return m_cvProgress.value; } set { m_cvProgress.value = Mathf.Min(value, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE)); } }

		public System.DateTime tmOpenBox; // 보상 가져간 시간 (값이 넷타임이 아닌 로컬시간)
		/// <summary>
		/// True while the reward has already been claimed in the current period, and OpenDailyBox
		/// refuses in that case. Assigning any value, true or false, only stamps tmOpenBox with the
		/// current time.
		/// </summary>
		public bool isReward	// 오픈 가능한지 유무 (현재 시스템 시간이 오픈 가능 시간보다 낮은지)
		{
			get
			{
				System.DateTime tmNow = GDateTime.Now.ToUniversalTime(); // utc 시간 필요.

				// Shifts the configured hour by 9 and wraps it into 0..23. For example, a setting
				// of 5 gives 20, and a setting of 12 gives 3.
				int dailyRefreshHour = (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_RESET) - 9; // utc 시간계산으로 변경
				if (0 > dailyRefreshHour)
					dailyRefreshHour += 24;
				System.DateTime tmNextRefresh = new System.DateTime(tmNow.Year, tmNow.Month, tmNow.Day, dailyRefreshHour, 0, 0);
				System.DateTime tmLastBox = tmOpenBox.ToUniversalTime();
				// A refresh at or before the last claim has already passed for that claim, so the
				// next one is a day later. For example, with hour 20 and a claim today at 21:00
				// UTC, the next refresh is tomorrow at 20:00.
				if (tmNextRefresh <= tmLastBox)
					tmNextRefresh = tmNextRefresh.AddDays(1d);

				System.DateTime tmNextRefreshHourCalc = new System.DateTime(tmNextRefresh.Year, tmNextRefresh.Month, tmNextRefresh.Day, tmNextRefresh.Hour, 0, 0);
				// A claim more than a day before the next refresh belongs to an older period. This
				// covers a default tmOpenBox that was never set, so the box counts as unclaimed.
				if (((tmNextRefreshHourCalc - tmLastBox).TotalSeconds) > 86400)
					return false;
				if (tmNextRefreshHourCalc <= tmNow) // 현재 시점이 다음 리프레쉬 시점 이전이면 오픈 가능하지 않음. 리프레쉬 시점이거나 넘었으면 오픈 가능.
					return false;
				return true;
			}
			set
			{
				tmOpenBox = GDateTime.Now;
			}
		}
	}

	/// <summary>
	/// One shop slot entry, built from server data by SetShopPiece.
	/// </summary>
	public class S_ShopPiece
	{
		GCryptValue<NetBase.E_ITEM> m_cvType = new GCryptValue<NetBase.E_ITEM>();
		GCryptValue<int> m_cvID = new GCryptValue<int>();
		GCryptValue<bool> m_cvBuyComplete = new GCryptValue<bool>();

		// Public member methods.
		public NetBase.E_ITEM type { get { return m_cvType.value; } set { m_cvType.value = value; } }
		public int id { get { return m_cvID.value; } set { m_cvID.value = value; } }
		public bool buyComplete { get { return m_cvBuyComplete.value; } set { m_cvBuyComplete.value = value; } }
	}

	public System.DateTime dtCreateAccount;

	GCryptValue<int> m_cvLevel = new GCryptValue<int>();
	GCryptValue<int> m_cvExp = new GCryptValue<int>();
	GCryptValue<string> m_cvNickName = new GCryptValue<string>();
	GCryptValue<int> m_cvGold = new GCryptValue<int>();
	GCryptValue<int> m_cvCash = new GCryptValue<int>();
	GCryptValue<int> m_cvWinPoint = new GCryptValue<int>();
	GCryptValue<int> m_cvWinCount = new GCryptValue<int>();
	GCryptValue<float> m_cvAvgRank = new GCryptValue<float>();

	/// <summary>
	/// The level, piece and new item collections for characters, costumes and weapons are keyed by
	/// item id. Each new item list holds ids gained for the first time that have not yet been
	/// reported by the matching Is...NewItem call.
	/// </summary>
	Dictionary<int, GCryptValue<int>> m_hashCharLevel = new Dictionary<int, GCryptValue<int>>();
	Dictionary<int, GCryptValue<int>> m_hashCharPieceAmount = new Dictionary<int, GCryptValue<int>>();
	List<int> m_listCharNewItem = new List<int>();

	Dictionary<int, GCryptValue<int>> m_hashCostumeLevel = new Dictionary<int, GCryptValue<int>>();
	Dictionary<int, GCryptValue<int>> m_hashCostumePieceAmount = new Dictionary<int, GCryptValue<int>>();
	List<int> m_listCostumeNewItem = new List<int>();

	Dictionary<int, GCryptValue<int>> m_hashWeaponLevel = new Dictionary<int, GCryptValue<int>>();
	Dictionary<int, GCryptValue<int>> m_hashWeaponPieceAmount = new Dictionary<int, GCryptValue<int>>();
	List<int> m_listWeaponNewItem = new List<int>();

	GCryptValue<int> m_cvDailyGoldReward = new GCryptValue<int>();
	NetBase.BoxRewards m_stAbortReward;

	/// <summary>
	/// Four reward box slots, created lazily on first AddBox. An unallocated slot and one with
	/// arenaGrade 0 both count as empty.
	/// </summary>
	SAUserManager.S_Box[] m_boxSlot = new SAUserManager.S_Box[4];

	SAUserManager.S_DailyBox m_dailyBox = new SAUserManager.S_DailyBox();

	GCryptValue<int> m_cvCharID = new GCryptValue<int>();
	GCryptValue<int> m_cvWeaponID = new GCryptValue<int>();
	/// <summary>
	/// Costume chosen for each character. It is saved to PlayerPrefs as JSON under "CostumeList".
	/// </summary>
	Dictionary<int, int> m_hashSelectCostume = new Dictionary<int, int>(); // [캐릭터 넘버, 코스튬]
	bool m_IsAutoTarget = true;

	Dictionary<int, SAUserManager.S_ShopPiece> m_hashShopPiece = new Dictionary<int, SAUserManager.S_ShopPiece>();
	
	// Public member methods.
	public int level { get { return m_cvLevel.value; } private set { m_cvLevel.value = value; } }
	/// <summary>
	/// Only a real change does anything. It recomputes level from the level table starting at the
	/// current level, then publishes it as the "UL" player property.
	/// </summary>
	public int exp { get { return m_cvExp.value; } set { 
		if (m_cvExp.value != value) {
			m_cvExp.value = value; 
			level = GSingleton<SACSVManager>.Inst.userLevel.GetLevel(level, value);
			GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("UL", level, false);
		}
	}}
	public string nickName { get { return m_cvNickName.value; } set {
		// The new name is also copied to the Photon nickname, but only when it differs from the
		// stored one.
		if (!m_cvNickName.value.Equals(value)) {
			m_cvNickName.value = value;
			GSingletonPun<GPhotonManager>.Inst.nickName = value;
		}
	}}
	public int gold { get { return m_cvGold.value; } set { m_cvGold.value = value; } }
	public int cash { get { return m_cvCash.value; } set { m_cvCash.value = value; } }
	/// <summary>
	/// Negative values are stored as 0. Assigning the value already held is skipped.
	/// </summary>
	public int winPoint { get { return m_cvWinPoint.value; } set { 
		if (m_cvWinPoint.value != value) {
			m_cvWinPoint.value = Mathf.Max(0, value);
		}
	}}
	public int winCount { get { return m_cvWinCount.value; } set { m_cvWinCount.value = value; } }
	public float avgRank { get { return m_cvAvgRank.value; } set { m_cvAvgRank.value = value; } }

	public int charID { get { return m_cvCharID.value; } set { m_cvCharID.value = value; } }
	public int weaponID { get { return m_cvWeaponID.value; } set { m_cvWeaponID.value = value; } }
	/// <summary>
	/// Values above the configured BLACKOUT_GOLD_REWARD_LIMIT are cut down to it.
	/// </summary>
	public int dailyGoldReward { get { return m_cvDailyGoldReward.value; } set { m_cvDailyGoldReward.value = Mathf.Min (value, (int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.BLACKOUT_GOLD_REWARD_LIMIT)); } }
	// 1판이라도 진행하면 값이 할당된다.
	// 결과 받기 전/후로 한번씩 할당되며 게임 상자 스킵/AFK해제/앱종료 후 값이 Clear된다.
	public NetBase.BoxRewards abortReward { get { return (null != m_stAbortReward && 0 != m_stAbortReward.Grade) ? m_stAbortReward : null; } set { m_stAbortReward = value; } }

	public SAUserManager.S_DailyBox dailyBox { get { return m_dailyBox; } }

	public bool autoTarget
	{
		get { return m_IsAutoTarget; }
		// Persists to PlayerPrefs "Auto_Target" immediately, but only when the value actually
		// changes.
		set
		{
			if (m_IsAutoTarget != value)
			{
				m_IsAutoTarget = value;
				PlayerPrefs.SetInt("Auto_Target", m_IsAutoTarget ? 1 : 0);
				PlayerPrefs.Save();
			}
		}
	}

	public override void Awake()
	{
		base.Awake();

		// A speed hack report from GDateTime ends the web session through OnSpeedHackCB.
		GSingletonMono<GDateTime>.Inst.callbackSpeedHack = OnSpeedHackCB;
	}

    private void OnEnable()
    {
        // The resume hook is installed only when a web server URL is configured, and OnDisable
        // removes it.
        if(!string.IsNullOrEmpty(SAConfig.WEB_SERVER_URL))
            GDateTime.callbackResume = OnResumeRequestTimeCB;

    }

    private void OnDisable()
    {
        GDateTime.callbackResume = null;
    }

    private void Update()
	{
	}

	/// <summary>
	/// Resets the profile to its defaults and then shuts down the dependent managers. Assigning exp
	/// goes through its setter, so the level is recomputed and republished.
	/// </summary>
	public void Destroy()
	{
		{ // 기본
			exp = 1;
			nickName = string.Empty;
			cash = 0;
			gold = 0;
			winPoint = 0;
			charID = 0;
			weaponID = 0;
		}
		{ // 캐릭터
			m_hashCharLevel.Clear();
			m_hashCharPieceAmount.Clear();
			m_listCharNewItem.Clear();
		}
		{ // 코스튬
			m_hashCostumeLevel.Clear();
			m_hashCostumePieceAmount.Clear();
			m_listCostumeNewItem.Clear();
		}
		{ // 무기
			m_hashWeaponLevel.Clear();
			m_hashWeaponPieceAmount.Clear();
			m_listWeaponNewItem.Clear();
		}
        { // 팀구성
            m_hashSelectCostume.Clear();
        }
		{ // 상점
			m_hashShopPiece.Clear();
		}

		SAUIAnnouncement.Flush();
		GSingletonMono<SAMailManager>.Inst.Destroy();
		GSingletonMono<SAFriendManager>.Inst.Destroy();
		GSingletonMono<SATutorialManager>.Inst.Destroy();
        GSingletonMono<SAPlayFuncManager>.Inst.Reset();
		GSingletonMono<SAUIManager>.Inst.Destroy();
		GSingletonMono<SAWebSocketManager>.Inst.Destroy();
		GSingletonMono<SARankManager>.Inst.Destroy();
		SAWeb.Reset();
	}
	
	/// <summary>
	/// Restores the character, weapon, auto target and costume choices from PlayerPrefs, with
	/// defaults of 1, 1001 and on. Any selection the player no longer owns falls back to the
	/// default, and then the loadout is published. Ownership comes from the level and piece tables,
	/// so those must be filled before this runs.
	/// </summary>
	public void Init()
	{
		charID				= PlayerPrefs.GetInt("CharID", 1);
		weaponID			= PlayerPrefs.GetInt("Weapon", 1001);
		// Assigns the field directly, so the autoTarget setter does not write the value straight
		// back.
		m_IsAutoTarget		= (PlayerPrefs.GetInt("Auto_Target", 1) == 1) ? true : false;

		// If the costume JSON is malformed, the exception is swallowed and the current map is
		// kept.
		try
		{
            string str = PlayerPrefs.GetString("CostumeList", string.Empty);
            if(!string.IsNullOrEmpty(str))
            {
                Dictionary<int, int> hash = JsonConvert.DeserializeObject<Dictionary<int, int>>(str);
                if(null != hash)
                    m_hashSelectCostume = hash;
            }
		}
		catch(System.Exception)
		{
		}

		if (0 >= GetCharLevel(charID)) // 캐릭터 선택 변경
			charID = 1;

		if (0 >= GetWeaponLevel(weaponID)) // 무기 선택 변경
			weaponID = 1001;

        { // 제거될 코스튬 선택 변경
            // Keys are collected first and removed afterwards, because removing from a Dictionary
            // while enumerating it throws.
            List<int> listRemove = new List<int>();
            foreach (KeyValuePair<int, int> kvp in m_hashSelectCostume)
            {
                if(0 >= GetCostumeLevel(kvp.Value))
                    listRemove.Add(kvp.Key);
            }

            if (0 < listRemove.Count)
            {
                for(int i = 0, cnt = listRemove.Count; i<cnt; ++i)
                    m_hashSelectCostume.Remove(listRemove[i]);
                listRemove.Clear();
            }
        }

		SetPlayerProperties();
    }

    /// <summary>
    /// Writes the three selection keys. Auto target is saved separately by its own setter.
    /// </summary>
    public void Save()
	{
		PlayerPrefs.SetInt("CharID", charID);
		PlayerPrefs.SetInt("Weapon", weaponID);
        PlayerPrefs.SetString("CostumeList", Newtonsoft.Json.JsonConvert.SerializeObject(m_hashSelectCostume));

        PlayerPrefs.Save();
	}

	/// <summary>
	/// Publishes the selected character, weapon and costume with their levels. A character with no
	/// chosen costume publishes costume 0, and its level is then 0.
	/// </summary>
	public void SetPlayerProperties()
	{
		// 캐릭터 정보
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CRI", charID, false);
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CRL", GetCharLevel(charID), false);
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("WPI", weaponID, false);
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("WPL", GetWeaponLevel(weaponID), false);
		
		int costumeID = GetSelectCostume(charID);
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CTI", costumeID, false);
		GSingletonPun<GPhotonManager>.Inst.SetPlayerProperties("CTL", GetCostumeLevel(costumeID), false);
	}

	/// <summary>
	/// Gold and cash are added directly, and pieces go to the matching Update...Piece method. Any
	/// other item type is ignored.
	/// </summary>
	public void UpdateGetItem(NetBase.E_ITEM eItem, int id, int amount)
	{
		switch (eItem)
		{
			case NetBase.E_ITEM.Gold: gold += amount; break;
			case NetBase.E_ITEM.Cash: cash += amount; break;
			case NetBase.E_ITEM.Char: UpdateCharPiece(id, amount); break;
			case NetBase.E_ITEM.Costume: UpdateCostumePiece(id, amount); break;
			case NetBase.E_ITEM.Weapon: UpdateWeaponPiece(id, amount); break;
		}
	}

	/// <summary>
	/// Overwrites a slot with server state and returns it, or returns null for an index outside
	/// 0..3. A box still counting down gets a completion notification for dtOpenTime. The team
	/// select UI refreshes only when update is true.
	/// </summary>
	public SAUserManager.S_Box AddBox(int slot, int arenaGrade, int boxGrade, bool isUse, System.DateTime dtOpenTime, bool update = false)
	{
		if (0 > slot || m_boxSlot.Length <= slot)
			return null;

		if (null == m_boxSlot[slot])
			m_boxSlot[slot] = new SAUserManager.S_Box();
		
		m_boxSlot[slot].arenaGrade = arenaGrade;
		m_boxSlot[slot].boxGrade = boxGrade;
		m_boxSlot[slot].isOpen = isUse;
		m_boxSlot[slot].dtOpenTime = dtOpenTime;
		if (m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime)
			GSingletonMono<SANotificationManager>.Inst.OpenBoxComlete(m_boxSlot[slot].arenaGrade, m_boxSlot[slot].boxGrade, m_boxSlot[slot].dtOpenTime);
		if (true == update)
			GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

		return m_boxSlot[slot];
	}

	/// <summary>
	/// Places a new closed box in a slot and always refreshes the UI. dtOpenTime keeps whatever the
	/// slot held before. The 60 is passed to OpenBoxEmpty unchanged when no box is currently
	/// counting down.
	/// </summary>
	public void AddBox(int slot, int arenaGrade, int boxGrade)
	{
		if (0 > slot || m_boxSlot.Length <= slot)
			return;
		
		if (null == m_boxSlot[slot])
			m_boxSlot[slot] = new SAUserManager.S_Box();
		m_boxSlot[slot].arenaGrade = arenaGrade;
		m_boxSlot[slot].boxGrade = boxGrade;
		m_boxSlot[slot].isOpen = false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

		if(false == IsOpenBoxStart())
			GSingletonMono<SANotificationManager>.Inst.OpenBoxEmpty(60);
	}

	/// <summary>
	/// Starts the timer on an occupied slot, finishing openTime minutes from now. Empty or
	/// out-of-range slots are ignored.
	/// </summary>
	public void OpenBoxStart(int slot)
	{
		if (0 > slot || m_boxSlot.Length <= slot)
			return;

		if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade)
			return;
		
		SACSVBoxInfo.S_Data boxInfo = GSingleton<SACSVManager>.Inst.boxInfo.GetData(m_boxSlot[slot].boxGrade);

		m_boxSlot[slot].isOpen = true;
		m_boxSlot[slot].dtOpenTime = GDateTime.Now.AddMinutes(boxInfo.openTime.value);

		GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);
		// isOpen was just set, so only leftTime matters here. A box with an open time of 0 gets no
		// notification.
		if(m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime )
			GSingletonMono<SANotificationManager>.Inst.OpenBoxComlete(m_boxSlot[slot].arenaGrade, m_boxSlot[slot].boxGrade, m_boxSlot[slot].dtOpenTime);
	}

	/// <summary>
	/// Empties a claimed slot but keeps its object for reuse. Notifications then follow the other
	/// slots: an idle box that could be started is announced, and if nothing is counting down the
	/// box notification is removed.
	/// </summary>
	public void OpenBox(int slot)
	{
		if (0 > slot || m_boxSlot.Length <= slot)
			return;

		if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade)
			return;

		m_boxSlot[slot].arenaGrade = 0;
		m_boxSlot[slot].boxGrade = 0;
		m_boxSlot[slot].isOpen = false;

		GSingletonMono<GUIManager>.Inst.Get<SAUIModeSelectTeam>().UpdateBoxSlot(slot);

		if(IsOpenableBox())
			GSingletonMono<SANotificationManager>.Inst.OpenBoxEmpty(60);
		else if(false == IsOpenBoxStart())
			GSingletonMono<SANotificationManager>.Inst.RemoveBox();
	}

	/// <summary>
	/// True when at least one slot holds a closed box and no slot is open. An open box with its
	/// timer already finished still blocks. For example, {closed, empty, open at 0s, empty} returns
	/// false.
	/// </summary>
	public bool IsOpenableBox()
	{
		int inUseCount = 0;
		for(int i = 0; i < m_boxSlot.Length; i++)
		{
			if(null == m_boxSlot[i] || 0 == m_boxSlot[i].arenaGrade)
				continue;

			if(true == m_boxSlot[i].isOpen)
				return false;
			inUseCount++;
		}
		if(1 <= inUseCount)
			return true;
		
		return false;
	}

	/// <summary>
	/// Unlike IsOpenableBox, this ignores open boxes whose timer has reached 0.
	/// </summary>
	public bool IsOpenBoxStart() // 누군가 상자 오픈을 시작했으면 참
	{
		for (int i = 0; i < m_boxSlot.Length; i++)
		{
			if(null != m_boxSlot[i] && m_boxSlot[i].isOpen && 0 < m_boxSlot[i].leftTime)
				return true;
		}

		return false;
	}

	/// <summary>
	/// True only when all four slots hold a box.
	/// </summary>
	public bool IsFullBoxSlot()
	{
		for (int i = 0; i < m_boxSlot.Length; i++)
		{
			if(null == GetBoxData(i))
				return false;
		}
		return true;
	}

	/// <summary>
	/// Returns null for an out-of-range, unallocated or empty slot, so a non-null result is always
	/// an occupied box.
	/// </summary>
	public SAUserManager.S_Box GetBoxData(int slot)
	{
		if (0 > slot || m_boxSlot.Length <= slot)
			return null;

		if (null == m_boxSlot[slot] || 0 == m_boxSlot[slot].arenaGrade)
			return null;

		return m_boxSlot[slot];
	}

	/// <summary>
	/// Unlike GetBoxData, the slot index is not range-checked, so callers must pass 0 to 3. Empty
	/// gives Total, counting down gives Ads, idle while another box counts down gives Cash, and
	/// otherwise Open, which includes a finished timer.
	/// </summary>
	public SACSVBoxInfo.E_BOX_STATE GetBoxState(int slot)
	{
		if(null == m_boxSlot[slot])
			return SACSVBoxInfo.E_BOX_STATE.Total;
		if(0 == m_boxSlot[slot].arenaGrade)
			return SACSVBoxInfo.E_BOX_STATE.Total;
		if(m_boxSlot[slot].isOpen && 0 < m_boxSlot[slot].leftTime)
			return SACSVBoxInfo.E_BOX_STATE.Ads;
		if(IsOpenBoxStart())
			return SACSVBoxInfo.E_BOX_STATE.Cash;
		
		return SACSVBoxInfo.E_BOX_STATE.Open;
	}

	/// <summary>
	/// Goes through the progress setter, so the configured gauge cap applies.
	/// </summary>
	public void SetDailyBox(int value)
	{
		m_dailyBox.progress = value;
	}

	public void UpdateDailyBox(int amount)
	{
		m_dailyBox.progress += amount;
		GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().SetDailyBoxData();
	}

	/// <summary>
	/// Succeeds only if this period's reward is unclaimed and the gauge is full. Then it stamps the
	/// claim time, empties the gauge and refreshes the star box UI.
	/// </summary>
	public bool OpenDailyBox()
	{
		if (m_dailyBox.isReward) // 오픈 불가능
			return false;

		// 일일상자 바가 가득찼는지 검사 추가
		if ((int)GSingleton<SACSVManager>.Inst.config.GetData(SACSVConfig.E_TYPE.DAILY_BOX_OPEN_GAUGE) > m_dailyBox.progress)
			return false;

		m_dailyBox.isReward = true;
		m_dailyBox.progress = 0;
		GSingletonMono<GUIManager>.Inst.Get<SAUIStarBox>().SetDailyBoxData();

		return true;
	}

	/// <summary>
	/// Server sync: overwrites the count and does not mark the item as new.
	/// </summary>
	public void SetCharPiece(int id, int value)
	{
		GCryptValue<int> amount;
		if (!m_hashCharPieceAmount.TryGetValue(id, out amount))
			m_hashCharPieceAmount.Add(id, new GCryptValue<int>(value));
		else amount.value = value;
	}

	/// <summary>
	/// Adds to the count, and negative amounts subtract. An id or amount of 0 is ignored. The first
	/// piece of an unseen id also flags it as new.
	/// </summary>
	public void UpdateCharPiece(int id, int amount)
	{
		if (id == 0 || amount == 0) return; 
		GCryptValue<int> totalAmount;
		if (!m_hashCharPieceAmount.TryGetValue(id, out totalAmount))
		{
			if (!m_listCharNewItem.Contains(id))
				m_listCharNewItem.Add(id);
			m_hashCharPieceAmount.Add(id, new GCryptValue<int>(amount));
		}
		else totalAmount.value += amount;
	}

	public void SetCharLevelUp(int id, int level)
	{
		GCryptValue<int> lv;
		if (!m_hashCharLevel.TryGetValue(id, out lv))
			m_hashCharLevel.Add(id, new GCryptValue<int>(level));
		else lv.value = level;

		// When the upgraded character is the selected one, the stored id is zeroed and set again
		// through the property, so charID keeps the same value.
		if (charID == id)
		{
			m_cvCharID.value = 0;
			charID = id;
		}
	}

	/// <summary>
	/// A stored level wins. Without one, any nonzero piece count counts as level 1, so 5 pieces and
	/// no level entry give 1.
	/// </summary>
	public int GetCharLevel(int id)
	{
		GCryptValue<int> lv;
		if (m_hashCharLevel.TryGetValue(id, out lv))
			return lv.value;
		// 레벨이 없어도 조각이 있다면 레벨이 있는 것과 동일
		return GetCharPieceAmount(id) == 0 ? 0 : 1;
	}

    public int GetCharLevel(int id, int minLevel)
    {
        int level = GetCharLevel(id);
        
        return Mathf.Max(level, minLevel);
    }

	public int GetCharPieceAmount(int id)
	{
		GCryptValue<int> amount;
		if (m_hashCharPieceAmount.TryGetValue(id, out amount))
			return amount.value;
		return 0;
	}

	/// <summary>
	/// Reports the flag once: a true result removes the id, so the next call returns false.
	/// </summary>
	public bool IsCharNewItem(int id)
	{
		return _IsNewItem(m_listCharNewItem, id);
	}

	/// <summary>
	/// Returns 0 when the character has no chosen costume.
	/// </summary>
	public int GetSelectCostume(int charID)
	{
		int id = 0;
		if (m_hashSelectCostume.TryGetValue(charID, out id))
			return id;
		return 0;
	}

	public void SetSelectCostume(int charID, int costumeID)
	{
		m_hashSelectCostume[charID] = costumeID;
	}

	public void SetCostumePiece(int id, int value)
	{
		GCryptValue<int> amount;
		if (!m_hashCostumePieceAmount.TryGetValue(id, out amount))
			m_hashCostumePieceAmount.Add(id, new GCryptValue<int>(value));
		else amount.value = value;
	}

	public void UpdateCostumePiece(int id, int amount)
	{
		if (id == 0 || amount == 0) return;
		GCryptValue<int> totalAmount;
		if (!m_hashCostumePieceAmount.TryGetValue(id, out totalAmount))
		{
			if (!m_listCostumeNewItem.Contains(id))
				m_listCostumeNewItem.Add(id);
			m_hashCostumePieceAmount.Add(id, new GCryptValue<int>(amount));
		}
		else totalAmount.value += amount;
	}

	public void SetCostumeLevelUp(int id, int level)
	{
		GCryptValue<int> lv;
		if (!m_hashCostumeLevel.TryGetValue(id, out lv))
			m_hashCostumeLevel.Add(id, new GCryptValue<int>(level));
		else lv.value = level;
	}

	/// <summary>
	/// Unlike characters and weapons, costume pieces alone do not give level 1.
	/// </summary>
	public int GetCostumeLevel(int id)
	{
		GCryptValue<int> lv;
		if (m_hashCostumeLevel.TryGetValue(id, out lv))
			return lv.value;
		return 0;
	}

    public int GetCostumeLevel(int id, int minLevel)
    {
        int level = GetCostumeLevel(id);

        return Mathf.Max(level, minLevel);
    }

    public int GetCostumePieceAmount(int id)
	{
		GCryptValue<int> amount;
		if (m_hashCostumePieceAmount.TryGetValue(id, out amount))
			return amount.value;
		return 0;
	}

	public bool IsCostumeNewItem(int id)
	{
		return _IsNewItem(m_listCostumeNewItem, id);
	}

	public void SetWeaponPiece(int id, int value)
	{
		GCryptValue<int> amount;
		if (!m_hashWeaponPieceAmount.TryGetValue(id, out amount))
			m_hashWeaponPieceAmount.Add(id, new GCryptValue<int>(value));
		else amount.value = value;
	}

	public void UpdateWeaponPiece(int id, int amount)
	{
		if (id == 0 || amount == 0) return;
		GCryptValue<int> totalAmount;
		if (!m_hashWeaponPieceAmount.TryGetValue(id, out totalAmount))
		{
			if (!m_listWeaponNewItem.Contains(id))
				m_listWeaponNewItem.Add(id);
			m_hashWeaponPieceAmount.Add(id, new GCryptValue<int>(amount));
		}
		else totalAmount.value += amount;
	}

	public void SetWeaponLevelUp(int id, int level)
	{
		GCryptValue<int> lv;
		if (!m_hashWeaponLevel.TryGetValue(id, out lv))
			m_hashWeaponLevel.Add(id, new GCryptValue<int>(level));
		else lv.value = level;

		// Same re-assignment of the selected id as in SetCharLevelUp, so weaponID keeps the same
		// value.
		if (weaponID == id)
		{
			m_cvWeaponID.value = 0;
			weaponID = id;
		}
	}

	public int GetWeaponLevel(int id)
	{
		GCryptValue<int> lv;
		if (m_hashWeaponLevel.TryGetValue(id, out lv))
			return lv.value;
		// 레벨이 없어도 조각이 있다면 레벨이 있는 것과 동일
		return GetWeaponPieceAmount(id) == 0 ? 0 : 1;
	}

    public int GetWeaponLevel(int id, int minLevel)
    {
        int level = GetWeaponLevel(id);

        return Mathf.Max(level, minLevel);
    }

    public int GetWeaponPieceAmount(int id)
	{
		GCryptValue<int> amount;
		if (m_hashWeaponPieceAmount.TryGetValue(id, out amount))
			return amount.value;
		return 0;
	}

	public bool IsWeaponNewItem(int id)
	{
		return _IsNewItem(m_listWeaponNewItem, id);
	}
	
	public int shopPIeceCount { get { return m_hashShopPiece.Count; } }

	/// <summary>
	/// Rebuilds the shop from server data keyed by slot. Each list is read as [item type, id,
	/// bought flag], where a flag of 1 means bought, so it needs at least three elements or
	/// indexing throws. Null input leaves the shop empty.
	/// </summary>
	public void SetShopPiece(Dictionary<int, List<int>> hashPiece)
	{
		m_hashShopPiece.Clear();
		if (null != hashPiece)
		{
			foreach (KeyValuePair<int, List<int>> kvp in hashPiece)
			{
				SAUserManager.S_ShopPiece newPiece = new SAUserManager.S_ShopPiece();
				newPiece.type = (NetBase.E_ITEM)kvp.Value[0];
				newPiece.id = kvp.Value[1];
				newPiece.buyComplete = kvp.Value[2] == 1 ? true : false;
				m_hashShopPiece.Add(kvp.Key, newPiece);
			}
		}
	}

	public SAUserManager.S_ShopPiece GetShopPiece(int slot)
	{
		SAUserManager.S_ShopPiece piece = null;
		if (m_hashShopPiece.TryGetValue(slot, out piece))
			return piece;

		return null;
	}

	public void SetShopPieceBuyComplete(int slot)
	{
		SAUserManager.S_ShopPiece piece = GetShopPiece(slot);
		if (null != piece)
			piece.buyComplete = true;
	}

	// Private member methods.
	bool _IsNewItem(List<int> listItem, int id)
	{
		if (listItem.Contains(id))
		{
			listItem.Remove(id);
			return true;
		}
		return false;
	}

    /// <summary>
    /// On app resume, sends a heartbeat if the web socket is still connected, then refreshes the
    /// Photon server timestamp.
    /// </summary>
    private void OnResumeRequestTimeCB()
    {
        if (GSingletonMono<SAWebSocketManager>.Inst.connected)
        {
            GSingletonMono<SAWebSocketManager>.Inst.SendHeartBeat();
        }

        PhotonNetwork.FetchServerTimestamp();
    }

    private void OnSpeedHackCB()
	{
        // Reports that arrive while this component is disabled are ignored.
        if (enabled == false)
            return;

		SAWeb.Disconnect("Hack");
	}
}
