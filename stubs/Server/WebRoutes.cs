// Stand-in for the game's web server: each NetBase route, answered from the request and the stored
// account. A refused request answers an Ack whose Err names the reason.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using NetBase;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		private class Reject : Exception
		{
			public Reject(string err) : base(err) { }
		}

		private readonly Dictionary<string, Func<string, AckBase>> m_routes = new Dictionary<string, Func<string, AckBase>>();
		private WPRank[] m_prevRanking = new WPRank[0];

		private void _Route<TReq>(Func<TReq, ServerAccount, AckBase> handler, bool needSession = true) where TReq : ReqBase
		{
			m_routes[typeof(TReq).DeclaringType.Name] = json =>
			{
				TReq req = JsonConvert.DeserializeObject<TReq>(json);
				ServerAccount account = FindAccount(req.Uid);
				if (needSession && (null == account || null == account.SessionKey || account.SessionKey != req.SessionKey))
					throw new Reject("invalid_session");
				if (null != account)
					_RefreshDaily(account);
				return handler(req, account);
			};
		}

		private string _WebRequest(string route, string json)
		{
			AckBase ack;
			lock (m_lock)
			{
				try
				{
					ack = m_routes[route](json);
				}
				catch (Reject reject)
				{
					ack = new AckBase { Err = reject.Message };
				}
			}
			ack.Date = Date(DateTime.UtcNow);
			return JsonConvert.SerializeObject(ack);
		}

		private void _RegisterRoutes()
		{
			_Route<ClientLogin.Req>(ClientLoginRoute, false);
			_Route<CreateAccount.Req>(CreateAccountRoute, false);
			_Route<ConfigInfo.Req>((req, a) => new ConfigInfo.Ack { Info = new Config() });
			_Route<AccountData.Req>(AccountDataRoute);
			_Route<FriendList.Req>(FriendListRoute);
			_Route<MailList.Req>(MailListRoute);
			_Route<NickUpdate.Req>(NickUpdateRoute);
			_Route<UserSearch.Req>((req, a) => new UserSearch.Ack { Summary = _Summary(m_accounts.Values.FirstOrDefault(x => x.Nick == req.Nick && !string.IsNullOrEmpty(x.Nick))) });
			_Route<UserSearchByFB.Req>((req, a) => new UserSearchByFB.Ack { Summary = _Summary(m_accounts.Values.FirstOrDefault(x => x.FacebookId == req.Fid && !string.IsNullOrEmpty(x.FacebookId))) });
			_Route<FaceBookAuth.Req>((req, a) => { a.FacebookId = req.Fid; return new AckBase(); });
			_Route<FriendRequest.Req>(FriendRequestRoute);
			_Route<FriendAllow.Req>(FriendAllowRoute);
			_Route<FriendReject.Req>((req, a) => { _Other(req.FriendUid).RequestsSent.Remove(a.Uid); a.RequestsReceived.Remove(req.FriendUid); return new AckBase(); });
			_Route<FriendCancel.Req>((req, a) => { _Other(req.FriendUid).RequestsReceived.Remove(a.Uid); a.RequestsSent.Remove(req.FriendUid); return new AckBase(); });
			_Route<FriendDelete.Req>(FriendDeleteRoute);
			_Route<FriendBlock.Req>(FriendBlockRoute);
			_Route<FriendBlockRelease.Req>((req, a) => { a.Blocks.Remove(req.FriendUid); return new AckBase(); });
			_Route<ShopBuyGoods.Req>(ShopBuyGoodsRoute);
			_Route<MailItemGain.Req>((req, a) => { Rewards r; List<string> d = _GainMails(a, new List<string> { req.MailIdx }, out r); return new MailItemGain.Ack { Rewards = r, DeleteIdx = d }; });
			_Route<MailItemGainAll.Req>((req, a) => { Rewards r; List<string> d = _GainMails(a, a.Mails.Where(m => E_ITEM.Box != (E_ITEM)m.Value.Item.Type).Select(m => m.Key).ToList(), out r); return new MailItemGainAll.Ack { Rewards = r, DeleteIdx = d }; });
			_Route<BoxAdd.Req>(BoxAddRoute);
			_Route<BoxUse.Req>(BoxUseRoute);
			_Route<BoxOpen.Req>(BoxOpenRoute);
			_Route<BoxOpenImmediately.Req>(BoxOpenImmediatelyRoute);
			_Route<DailyBoxOpen.Req>(DailyBoxOpenRoute);
			_Route<RewardSelect.Req>((req, a) => _Select(a, E_BOX_TYPE.Normal, req.Type, req.Id, req.Amount));
			_Route<DailyBoxRewardSelect.Req>((req, a) => _Select(a, E_BOX_TYPE.Daily, req.Type, req.Id, req.Amount));
			_Route<WPTopRanking.Req>(WPTopRankingRoute);
			_Route<UserSearchByUid.Req>((req, a) => new UserSearchByUid.Ack { Summary = _Summary(FindAccount(req.FriendUid)) });
			_Route<TutorialComplete.Req>((req, a) => { if (!a.TutorialSteps.Contains(req.TermID)) a.TutorialSteps.Add(req.TermID); return new AckBase(); });
			_Route<LevelUp.Req>(LevelUpRoute);
		}

		private ServerAccount _Other(string uid)
		{
			ServerAccount other = FindAccount(uid);
			if (null == other)
				throw new Reject("not_found");
			return other;
		}

		private static UserSummary _Summary(ServerAccount account)
		{
			if (null == account)
				throw new Reject("not_found");
			return new UserSummary { Uid = account.Uid, Nick = account.Nick, Exp = (int)account.Exp, WP = account.WinPoint, TmAcc = Date(account.LastAccess) };
		}

		#region Login and account
		private AckBase ClientLoginRoute(ClientLogin.Req req, ServerAccount none)
		{
			if (-1 == CompareVersion(req.Ver, ClientVer))
				throw new Reject("invalid_version");
			ServerAccount account = m_accounts.Values.FirstOrDefault(x => x.PlatformId == req.Id);
			if (null == account)
				return new ClientLogin.Ack { Uid = string.Empty, SessionKey = string.Empty };
			account.SessionKey = Guid.NewGuid().ToString("N");
			account.LastAccess = DateTime.UtcNow;
			return new ClientLogin.Ack { Uid = account.Uid, SessionKey = account.SessionKey };
		}

		private AckBase CreateAccountRoute(CreateAccount.Req req, ServerAccount none)
		{
			if (string.IsNullOrEmpty(req.Id))
				throw new Reject("invalid_id");
			if (m_accounts.Values.Any(x => x.PlatformId == req.Id))
				throw new Reject("account_exists");
			ServerAccount account = new ServerAccount
			{
				Uid = (m_nextUid++).ToString("D8"),
				PlatformId = req.Id,
				Nick = req.Nick ?? string.Empty,
				SessionKey = Guid.NewGuid().ToString("N"),
				Created = DateTime.UtcNow,
				LastAccess = DateTime.UtcNow,
				Gold = 1000,
				Cash = 100,
			};
			account.AddItem(E_ITEM.Char, m_data.Ids("SACSVCharacter", 1)[0], 0);
			account.AddItem(E_ITEM.Weapon, m_data.Ids("SACSVWeapon", 1001)[0], 0);
			m_accounts[account.Uid] = account;
			_RefreshDaily(account);
			return new CreateAccount.Ack { Uid = account.Uid, SessionKey = account.SessionKey };
		}

		private AckBase AccountDataRoute(AccountData.Req req, ServerAccount a)
		{
			a.LastAccess = DateTime.UtcNow;
			return new AccountData.Ack
			{
				IpAddr = SocketHost,
				Account = new Account
				{
					TmCreate = Date(a.Created),
					Nick = a.Nick,
					Exp = a.Exp,
					Gold = a.Gold,
					Cash = a.Cash,
					WP = a.WinPoint,
					BlackOutRewardLimit = a.BlackoutGold,
					FDel = a.FriendDeleteCount,
					AverageRank = a.AverageRank,
					WinCount = a.WinCount,
					AbortReward = a.PendingReward,
					Goods = a.Goods,
					IChar = a.InvenOf(a.Chars),
					ICostume = a.InvenOf(a.Costumes),
					IWeapon = a.InvenOf(a.Weapons),
					Boxs = a.Boxes.ToList(),
					DayBoxTm = Date(a.DailyBoxOpened),
					DayBoxCnt = a.DailyBoxPoint,
					TutorialStep = a.TutorialSteps,
				},
			};
		}

		private AckBase NickUpdateRoute(NickUpdate.Req req, ServerAccount a)
		{
			string nick = (req.Nick ?? string.Empty).Trim();
			if (0 == nick.Length)
				throw new Reject("invalid_nick");
			if (m_accounts.Values.Any(x => x != a && x.Nick == nick))
				throw new Reject("nick_exists");
			a.Nick = nick;
			return new NickUpdate.Ack { Nick = nick };
		}

		public static int CompareVersion(string a, string b)
		{
			string[] pa = (a ?? string.Empty).Split('.'), pb = (b ?? string.Empty).Split('.');
			for (int i = 0; i < Math.Max(pa.Length, pb.Length); ++i)
			{
				int va = 0, vb = 0;
				if (i < pa.Length) int.TryParse(pa[i], out va);
				if (i < pb.Length) int.TryParse(pb[i], out vb);
				if (va != vb) return va < vb ? -1 : 1;
			}
			return 0;
		}
		#endregion

		#region Friends
		private AckBase FriendListRoute(FriendList.Req req, ServerAccount a)
		{
			Func<KeyValuePair<string, DateTime>, FriendInfo> info = kvp => new FriendInfo { Uid = kvp.Key, Nick = FindAccount(kvp.Key)?.Nick, Tm = Date(kvp.Value) };
			return new FriendList.Ack
			{
				Friends = new List<string>(a.Friends),
				BlockList = new List<string>(a.Blocks),
				AckList = a.RequestsReceived.Select(info).ToList(),
				ReqList = a.RequestsSent.Select(info).ToList(),
			};
		}

		private AckBase FriendRequestRoute(FriendRequest.Req req, ServerAccount a)
		{
			ServerAccount other = _Other(req.FriendUid);
			if (other == a)
				throw new Reject("self");
			if (a.Friends.Contains(other.Uid))
				throw new Reject("already_friend");
			if (a.RequestsSent.ContainsKey(other.Uid) || a.RequestsReceived.ContainsKey(other.Uid))
				throw new Reject("already_requested");
			if (other.Blocks.Contains(a.Uid))
				throw new Reject("blocked");
			a.RequestsSent[other.Uid] = DateTime.UtcNow;
			other.RequestsReceived[a.Uid] = DateTime.UtcNow;
			_Push(other.Uid, "FriendRequestNotify", new WS.FriendRequestNotify.Ack { FriendUid = a.Uid });
			return new FriendRequest.Ack();
		}

		private AckBase FriendAllowRoute(FriendAllow.Req req, ServerAccount a)
		{
			ServerAccount other = _Other(req.FriendUid);
			if (!a.RequestsReceived.Remove(other.Uid))
				throw new Reject("no_request");
			other.RequestsSent.Remove(a.Uid);
			if (!a.Friends.Contains(other.Uid)) a.Friends.Add(other.Uid);
			if (!other.Friends.Contains(a.Uid)) other.Friends.Add(a.Uid);
			_Push(other.Uid, "FriendAllowNotify", new WS.FriendAllowNotify.Ack { FriendUid = a.Uid });
			return new AckBase();
		}

		private AckBase FriendDeleteRoute(FriendDelete.Req req, ServerAccount a)
		{
			ServerAccount other = _Other(req.FriendUid);
			if (!a.Friends.Remove(other.Uid))
				throw new Reject("not_friend");
			other.Friends.Remove(a.Uid);
			++a.FriendDeleteCount;
			_Push(other.Uid, "FriendDeleteNotify", new WS.FriendDeleteNotify.Ack { FriendUid = a.Uid });
			return new AckBase();
		}

		private AckBase FriendBlockRoute(FriendBlock.Req req, ServerAccount a)
		{
			ServerAccount other = _Other(req.FriendUid);
			if (!a.Blocks.Contains(other.Uid)) a.Blocks.Add(other.Uid);
			if (a.Friends.Remove(other.Uid) | other.Friends.Remove(a.Uid))
				_Push(other.Uid, "FriendDeleteNotify", new WS.FriendDeleteNotify.Ack { FriendUid = a.Uid });
			a.RequestsSent.Remove(other.Uid); a.RequestsReceived.Remove(other.Uid);
			other.RequestsSent.Remove(a.Uid); other.RequestsReceived.Remove(a.Uid);
			return new AckBase();
		}
		#endregion

		#region Mail
		private AckBase MailListRoute(MailList.Req req, ServerAccount a)
		{
			foreach (string idx in a.Mails.Where(m => ParseDate(m.Value.Tm) <= DateTime.UtcNow).Select(m => m.Key).ToList())
				a.Mails.Remove(idx);
			return new MailList.Ack { Mails = new Dictionary<string, Mail>(a.Mails) };
		}

		private List<string> _GainMails(ServerAccount a, List<string> indexes, out Rewards rewards)
		{
			rewards = new Rewards { Chars = new Dictionary<string, Item>(), Costumes = new Dictionary<string, Item>(), Weapons = new Dictionary<string, Item>() };
			List<string> deleted = new List<string>();
			foreach (string idx in indexes)
			{
				Mail mail;
				if (null == idx || !a.Mails.TryGetValue(idx, out mail) || ParseDate(mail.Tm) <= DateTime.UtcNow)
					throw new Reject("no_mail");
				a.Mails.Remove(idx);
				deleted.Add(idx);
				E_ITEM type = (E_ITEM)mail.Item.Type;
				if (E_ITEM.Box == type)
				{
					BoxRewards box = _MakeBoxRewards(a, E_BOX_TYPE.Normal, m_data.ArenaGrade(a.WinPoint), Math.Max(1, mail.Item.Id), 0);
					rewards.Gold += box.Gold;
					rewards.Cash += box.Cash;
					_AddMailItem(rewards, E_ITEM.Char, box.Chars);
					_AddMailItem(rewards, E_ITEM.Costume, box.Costumes);
					_AddMailItem(rewards, E_ITEM.Weapon, box.Weapons);
					continue;
				}
				a.AddItem(type, mail.Item.Id, mail.Item.Amount);
				if (E_ITEM.Gold == type) rewards.Gold += mail.Item.Amount;
				else if (E_ITEM.Cash == type) rewards.Cash += mail.Item.Amount;
				else _Items(rewards, type)[(_Items(rewards, type).Count + 1).ToString()] = mail.Item;
			}
			return deleted;
		}

		private static Dictionary<string, Item> _Items(Rewards rewards, E_ITEM type)
		{
			return E_ITEM.Char == type ? rewards.Chars : E_ITEM.Costume == type ? rewards.Costumes : rewards.Weapons;
		}

		private static void _AddMailItem(Rewards rewards, E_ITEM type, BoxRewardItem item)
		{
			if (null == item.Id)
				return;
			Dictionary<string, Item> items = _Items(rewards, type);
			items[(items.Count + 1).ToString()] = new Item { Type = (int)type, Id = item.Id[item.Recv], Amount = item.Cnt[item.Recv] };
		}

		/// <summary>
		/// Puts a mail holding an item (type: an E_ITEM) in the account, for the Mail table's duration
		/// in days (7 without it), and tells the player's socket. Returns the mail's index.
		/// </summary>
		public string SendMail(string uid, int type, int id, int amount, int mailId = 1)
		{
			lock (m_lock)
			{
				ServerAccount a = FindAccount(uid);
				float days = GameData.Num(m_data.Find("SACSVMail", "id", mailId), "duration", 7f);
				Mail mail = new Mail { Id = mailId, Item = new Item { Type = type, Id = id, Amount = amount }, Tm = Date(DateTime.UtcNow.AddDays(days)) };
				string idx = (a.NextMailIdx++).ToString();
				a.Mails[idx] = mail;
				_Push(uid, "MailNotify", new WS.MailNotify.Ack { MailIdx = idx, Mail = mail });
				return idx;
			}
		}
		#endregion

		#region Shop
		private List<Dictionary<string, string>> _PieceRows()
		{
			return m_data.Table("SACSVShop").Where(r => 1 == (int)GameData.Num(r, "tab")).ToList();
		}

		private AckBase ShopBuyGoodsRoute(ShopBuyGoods.Req req, ServerAccount a)
		{
			BoxRewards rewards = new BoxRewards { Type = (int)E_BOX_TYPE.Normal, Chars = new BoxRewardItem(), Costumes = new BoxRewardItem(), Weapons = new BoxRewardItem() };
			Dictionary<string, string> row = m_data.Find("SACSVShop", "id", req.Id);
			List<Dictionary<string, string>> pieceRows = _PieceRows();
			int slot = 0 < pieceRows.Count ? pieceRows.IndexOf(row) : req.Id - 1;
			if (null == row || 1 == (int)GameData.Num(row, "tab"))
			{
				List<int> goods;
				if (!a.Goods.TryGetValue(slot, out goods))
					throw new Reject("no_goods");
				if (1 == goods[2])
					throw new Reject("already_bought");
				if (1 == slot)
					throw new Reject("not_available");
				E_ITEM type = (E_ITEM)goods[0];
				string kind = E_ITEM.Char == type ? "CHAR" : "WEAPON";
				int amount = (int)m_data.Config("SHOP_PIECE_" + kind + "_AMOUNT", 10);
				int price = 0 == slot ? 0 : amount * (int)m_data.Config("SHOP_PIECE_" + kind + "_PRICE", 10);
				if (a.Gold < price)
					throw new Reject("not_enough_gold");
				a.Gold -= price;
				a.AddItem(type, goods[1], amount);
				goods[2] = 1;
				BoxRewardItem item = E_ITEM.Char == type ? rewards.Chars : E_ITEM.Costume == type ? rewards.Costumes : rewards.Weapons;
				item.Id = new[] { goods[1] };
				item.Cnt = new[] { amount };
			}
			else
			{
				int price = (int)GameData.Num(row, "price");
				bool cash = 2 == (int)GameData.Num(row, "price_type");
				if ((cash ? a.Cash : a.Gold) < price)
					throw new Reject(cash ? "not_enough_cash" : "not_enough_gold");
				if (cash) a.Cash -= price; else a.Gold -= price;
				E_ITEM type = (E_ITEM)(int)GameData.Num(row, "item_type");
				int value = (int)GameData.Num(row, "item_value");
				int amount = (int)GameData.Num(row, "amount", 1);
				if (E_ITEM.Box == type)
					rewards = _MakeBoxRewards(a, E_BOX_TYPE.Normal, m_data.ArenaGrade(a.WinPoint), Math.Max(1, value), 0);
				else
				{
					a.AddItem(type, value, amount);
					BoxRewardItem item = E_ITEM.Char == type ? rewards.Chars : E_ITEM.Costume == type ? rewards.Costumes : E_ITEM.Weapon == type ? rewards.Weapons : null;
					if (null != item) { item.Id = new[] { value }; item.Cnt = new[] { amount }; }
					else if (E_ITEM.Gold == type) rewards.Gold = amount; else rewards.Cash = amount;
				}
			}
			return new ShopBuyGoods.Ack { Gold = a.Gold, Cash = a.Cash, Rewards = rewards };
		}

		/// <summary>
		/// A new day (at the settings' reset hour, UTC+9) gives new shop pieces and clears the daily
		/// blackout gold. True when the day changed for an account that had one.
		/// </summary>
		private bool _RefreshDaily(ServerAccount a)
		{
			DateTime day = DateTime.UtcNow.AddHours(9 - m_data.Config("DAILY_BOX_RESET", 5)).Date;
			if (day == a.GoodsDay)
				return false;
			bool changed = default(DateTime) != a.GoodsDay;
			a.GoodsDay = day;
			a.BlackoutGold = 0;
			a.Goods = new Dictionary<int, List<int>>();
			List<int> chars = m_data.Ids("SACSVCharacter", 1), weapons = m_data.Ids("SACSVWeapon", 1001);
			int slots = Math.Max(3, _PieceRows().Count);
			for (int i = 0; i < slots; ++i)
			{
				bool isChar = 0 == m_random.Next(2);
				List<int> ids = isChar ? chars : weapons;
				a.Goods[i] = new List<int> { (int)(isChar ? E_ITEM.Char : E_ITEM.Weapon), ids[m_random.Next(ids.Count)], 0 };
			}
			return changed;
		}
		#endregion

		#region Boxes
		private BoxInven _Box(ServerAccount a, int slot)
		{
			if (0 > slot || a.Boxes.Length <= slot || 0 == a.Boxes[slot].Arena)
				throw new Reject("no_box");
			return a.Boxes[slot];
		}

		private AckBase BoxAddRoute(BoxAdd.Req req, ServerAccount a)
		{
			int slot = a.FreeBoxSlot();
			if (0 > slot)
				throw new Reject("box_full");
			a.Boxes[slot] = new BoxInven { Arena = m_data.ArenaGrade(a.WinPoint), Grade = 1, Tm = Date(DateTime.UtcNow) };
			return new BoxAdd.Ack { Slot = slot, box = a.Boxes[slot] };
		}

		private AckBase BoxUseRoute(BoxUse.Req req, ServerAccount a)
		{
			BoxInven box = _Box(a, req.Slot);
			if (1 == box.IsUse)
				throw new Reject("box_in_use");
			if (a.Boxes.Any(b => 0 != b.Arena && 1 == b.IsUse && ParseDate(b.Tm) > DateTime.UtcNow))
				throw new Reject("other_box_in_use");
			box.IsUse = 1;
			box.Tm = Date(DateTime.UtcNow.AddMinutes(m_data.BoxOpenMinutes(box.Grade)));
			return new AckBase();
		}

		private AckBase BoxOpenRoute(BoxOpen.Req req, ServerAccount a)
		{
			BoxInven box = _Box(a, req.Slot);
			if (1 != box.IsUse || ParseDate(box.Tm) > DateTime.UtcNow.AddSeconds(2))
				throw new Reject("box_not_ready");
			a.Boxes[req.Slot] = new BoxInven { Tm = Date(DateTime.UtcNow) };
			return new BoxOpen.Ack { Rewards = _MakeBoxRewards(a, E_BOX_TYPE.Normal, box.Arena, box.Grade, -1) };
		}

		/// <summary>
		/// Cash cost of opening now: the minutes left (the whole time when not started) divided by
		/// CRITERIA_MIN, times CASH_PER_MIN, rounded up.
		/// </summary>
		public int OpenCash(BoxInven box)
		{
			double seconds = 1 == box.IsUse ? Math.Max(0, (ParseDate(box.Tm) - DateTime.UtcNow).TotalSeconds) : m_data.BoxOpenMinutes(box.Grade) * 60;
			return (int)Math.Ceiling(seconds / 60 / m_data.Config("CRITERIA_MIN", 10) * m_data.Config("CASH_PER_MIN", 1));
		}

		private AckBase BoxOpenImmediatelyRoute(BoxOpenImmediately.Req req, ServerAccount a)
		{
			BoxInven box = _Box(a, req.Slot);
			int cost = OpenCash(box);
			if (a.Cash < cost)
				throw new Reject("not_enough_cash");
			a.Cash -= cost;
			int cash = a.Cash;	// the balance after the cost: the client credits the rewards as it reveals them
			a.Boxes[req.Slot] = new BoxInven { Tm = Date(DateTime.UtcNow) };
			BoxRewards rewards = _MakeBoxRewards(a, E_BOX_TYPE.Normal, box.Arena, box.Grade, -1);
			return new BoxOpenImmediately.Ack { Cash = cash, Rewards = rewards };
		}

		private AckBase DailyBoxOpenRoute(DailyBoxOpen.Req req, ServerAccount a)
		{
			DateTime reset = DateTime.UtcNow.AddHours(9 - m_data.Config("DAILY_BOX_RESET", 5)).Date.AddHours(m_data.Config("DAILY_BOX_RESET", 5) - 9);
			if (a.DailyBoxOpened >= reset)
				throw new Reject("daily_box_opened");
			if (a.DailyBoxPoint < (int)m_data.Config("DAILY_BOX_OPEN_GAUGE", 100))
				throw new Reject("daily_box_not_ready");
			a.DailyBoxOpened = DateTime.UtcNow;
			a.DailyBoxPoint = 0;
			int grade = (int)m_data.Config("DAILY_BOX_GRADE", 1);
			return new DailyBoxOpen.Ack { Rewards = _MakeBoxRewards(a, E_BOX_TYPE.Daily, m_data.ArenaGrade(a.WinPoint), grade, -1) };
		}

		/// <summary>
		/// Rolls a box's contents from the BoxReward table row of its arena and grade. Gold and cash
		/// are given at once; each kind of piece offers up to three ids, given at index recv or, with
		/// -1, left to the player's pick (RewardSelect), the reward being kept until then.
		/// </summary>
		private BoxRewards _MakeBoxRewards(ServerAccount a, E_BOX_TYPE type, int arena, int grade, int recv)
		{
			Dictionary<string, string> row = m_data.Find("SACSVBoxReward", "arena_grade", arena, "box_grade", grade) ?? m_data.Find("SACSVBoxReward", "box_grade", grade);
			BoxRewards rewards = new BoxRewards { Type = (int)type, Grade = grade };
			rewards.Gold = _Roll(row, "gold", 1f, 50 * grade, 100 * grade);
			rewards.Cash = _Roll(row, "cash", 0.3f, grade, 5 * grade);
			rewards.Chars = _RollPieces(row, "character", 1f, grade, m_data.Ids("SACSVCharacter", 1), recv);
			rewards.Costumes = _RollPieces(row, "costume", 0f, grade, m_data.Ids("SACSVCostume"), recv);
			rewards.Weapons = _RollPieces(row, "weapon", 1f, grade, m_data.Ids("SACSVWeapon", 1001), recv);
			a.Gold += rewards.Gold;
			a.Cash += rewards.Cash;
			foreach (KeyValuePair<E_ITEM, BoxRewardItem> kvp in _PieceItems(rewards))
				if (null != kvp.Value.Id && 0 <= kvp.Value.Recv)
					a.AddItem(kvp.Key, kvp.Value.Id[kvp.Value.Recv], kvp.Value.Cnt[kvp.Value.Recv]);
			if (0 > recv && _PieceItems(rewards).Any(kvp => null != kvp.Value.Id))
				a.PendingReward = rewards;
			return rewards;
		}

		private static IEnumerable<KeyValuePair<E_ITEM, BoxRewardItem>> _PieceItems(BoxRewards rewards)
		{
			yield return new KeyValuePair<E_ITEM, BoxRewardItem>(E_ITEM.Char, rewards.Chars);
			yield return new KeyValuePair<E_ITEM, BoxRewardItem>(E_ITEM.Costume, rewards.Costumes);
			yield return new KeyValuePair<E_ITEM, BoxRewardItem>(E_ITEM.Weapon, rewards.Weapons);
		}

		private bool _Hit(Dictionary<string, string> row, string column, float defaultRate)
		{
			float rate = null != row ? GameData.Num(row, column) : defaultRate;
			return m_random.NextDouble() < (1f < rate ? rate / 100f : rate);
		}

		private int _Roll(Dictionary<string, string> row, string name, float defaultRate, int min, int max)
		{
			if ("cash" == name && !_Hit(row, name + "_rate", defaultRate))
				return 0;
			min = (int)GameData.Num(row, name + "_min", min);
			max = (int)GameData.Num(row, name + "_max", max);
			return m_random.Next(min, Math.Max(min, max) + 1);
		}

		private BoxRewardItem _RollPieces(Dictionary<string, string> row, string name, float defaultRate, int grade, List<int> ids, int recv)
		{
			BoxRewardItem item = new BoxRewardItem { Recv = -1 };
			if (0 == ids.Count || !_Hit(row, name + "_rate", defaultRate))
				return item;
			List<int> pool = ids.OrderBy(x => m_random.Next()).Take(3).ToList();
			item.Id = pool.ToArray();
			item.Cnt = pool.Select(x => _Roll(row, name, 1f, grade, 3 * grade)).ToArray();
			item.Recv = Math.Min(recv, item.Id.Length - 1);
			return item;
		}

		/// <summary>
		/// The piece picked from the pending box: for a normal box one of the offered ids and its
		/// count, for the daily box any id of that kind with the offered count.
		/// </summary>
		private AckBase _Select(ServerAccount a, E_BOX_TYPE boxType, int type, int id, int amount)
		{
			BoxRewards pending = a.PendingReward;
			if (null == pending || (int)boxType != pending.Type)
				throw new Reject("no_reward");
			BoxRewardItem item = _PieceItems(pending).FirstOrDefault(kvp => (int)kvp.Key == type).Value;
			if (null == item || null == item.Id || -1 != item.Recv)
				throw new Reject("invalid_select");
			int index = Array.IndexOf(item.Id, id);
			if (E_BOX_TYPE.Daily == boxType)
			{
				string table = E_ITEM.Char == (E_ITEM)type ? "SACSVCharacter" : E_ITEM.Weapon == (E_ITEM)type ? "SACSVWeapon" : "SACSVCostume";
				if (amount != item.Cnt[0] || (0 > index && !m_data.Ids(table, item.Id).Contains(id)))
					throw new Reject("invalid_select");
				item.Recv = id;
			}
			else
			{
				if (0 > index || amount != item.Cnt[index])
					throw new Reject("invalid_select");
				item.Recv = index;
			}
			a.AddItem((E_ITEM)type, id, amount);
			if (!_PieceItems(pending).Any(kvp => null != kvp.Value.Id && -1 == kvp.Value.Recv))
				a.PendingReward = null;
			return new AckBase();
		}
		#endregion

		private AckBase WPTopRankingRoute(WPTopRanking.Req req, ServerAccount a)
		{
			WPRank[] list = m_accounts.Values.OrderByDescending(x => x.WinPoint).Take(100)
				.Select(x => new WPRank { Uid = x.Uid, Nick = x.Nick, Lv = m_data.UserLevel(x.Exp), Score = x.WinPoint }).ToArray();
			WPTopRanking.Ack ack = new WPTopRanking.Ack { List = list, PreList = m_prevRanking };
			m_prevRanking = list;
			return ack;
		}

		/// <summary>
		/// Spends the pieces the level table names for the item's current level and raises it; a
		/// piece_amount of 0 (or no row) is the top level.
		/// </summary>
		private AckBase LevelUpRoute(LevelUp.Req req, ServerAccount a)
		{
			E_ITEM type = (E_ITEM)req.Type;
			Inven inven = null;
			if (null == a.Pieces(type) || !a.Pieces(type).TryGetValue(req.Id, out inven))
				throw new Reject("no_item");
			string table = E_ITEM.Char == type ? "SACSVCharacterLevel" : E_ITEM.Weapon == type ? "SACSVWeaponLevel" : "SACSVCostumeLevel";
			int need = (int)GameData.Num(m_data.Find(table, "id", req.Id, "level", inven.Lv), "piece_amount");
			if (0 == need)
				throw new Reject("max_level");
			if (inven.Cnt < need)
				throw new Reject("not_enough_pieces");
			inven.Cnt -= need;
			++inven.Lv;
			return new LevelUp.Ack { Lv = inven.Lv, Cnt = inven.Cnt };
		}
	}
}
