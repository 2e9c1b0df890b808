// Stand-in for the game's servers: one stored account, kept in memory.
using System;
using System.Collections.Generic;
using NetBase;

namespace GameServerStandIn
{
	public class ServerAccount
	{
		public string Uid;
		public string PlatformId;
		public string SessionKey;
		public string FacebookId;
		public string Nick = string.Empty;
		public DateTime Created;
		public DateTime LastAccess;
		public long Exp;
		public int Gold;
		public int Cash;
		public int WinPoint;
		public int WinCount;
		public float AverageRank;
		public int BlackoutCount;
		public int BlackoutGold;				// gold earned in blackout matches since the daily reset
		public int FriendDeleteCount;
		public readonly Dictionary<int, Inven> Chars = new Dictionary<int, Inven>();
		public readonly Dictionary<int, Inven> Costumes = new Dictionary<int, Inven>();
		public readonly Dictionary<int, Inven> Weapons = new Dictionary<int, Inven>();
		public readonly BoxInven[] Boxes = new BoxInven[4];
		public DateTime DailyBoxOpened = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public int DailyBoxPoint;
		public Dictionary<int, List<int>> Goods = new Dictionary<int, List<int>>();
		public DateTime GoodsDay;
		public readonly Dictionary<string, Mail> Mails = new Dictionary<string, Mail>();
		public int NextMailIdx = 1;
		public readonly List<string> Friends = new List<string>();
		public readonly List<string> Blocks = new List<string>();
		public readonly Dictionary<string, DateTime> RequestsSent = new Dictionary<string, DateTime>();
		public readonly Dictionary<string, DateTime> RequestsReceived = new Dictionary<string, DateTime>();
		public readonly List<int> TutorialSteps = new List<int>();
		public BoxRewards PendingReward;			// a box reward whose piece is still to be picked

		public ServerAccount()
		{
			for (int i = 0; i < Boxes.Length; ++i)
				Boxes[i] = new BoxInven { Tm = GameServer.Date(DateTime.UtcNow) };
		}

		public Dictionary<int, Inven> Pieces(E_ITEM type)
		{
			switch (type)
			{
				case E_ITEM.Char: return Chars;
				case E_ITEM.Costume: return Costumes;
				case E_ITEM.Weapon: return Weapons;
			}
			return null;
		}

		public void AddItem(E_ITEM type, int id, int amount)
		{
			switch (type)
			{
				case E_ITEM.Gold: Gold += amount; return;
				case E_ITEM.Cash: Cash += amount; return;
			}
			Dictionary<int, Inven> pieces = Pieces(type);
			if (null == pieces)
				return;
			Inven inven;
			if (!pieces.TryGetValue(id, out inven))
				pieces[id] = inven = new Inven { Lv = E_ITEM.Costume == type ? 0 : 1 };
			inven.Cnt += amount;
		}

		public int FreeBoxSlot()
		{
			for (int i = 0; i < Boxes.Length; ++i)
				if (0 == Boxes[i].Arena)
					return i;
			return -1;
		}

		public Dictionary<string, Inven> InvenOf(Dictionary<int, Inven> pieces)
		{
			Dictionary<string, Inven> result = new Dictionary<string, Inven>();
			foreach (KeyValuePair<int, Inven> kvp in pieces)
				result[kvp.Key.ToString()] = kvp.Value;
			return result;
		}
	}
}
