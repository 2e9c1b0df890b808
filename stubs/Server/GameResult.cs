// Stand-in for the game's servers: the reward of a finished match (reported by the room's WebRPC
// "GameUpdate"), stored on the account and sent back as the InGameResult push.
using System;
using Newtonsoft.Json.Linq;
using NetBase;

namespace GameServerStandIn
{
	public partial class GameServer
	{
		// Victory in a team result: the game's SAPlayManager.E_RESULT (Win, Lose, Draw).
		public const int RESULT_WIN = 0;
		public const int RESULT_LOSE = 1;
		public const int WIN_POINT = 30;

		private WS.InGameResult.Ack _GameResult(ServerAccount a, JObject data)
		{
			WS.InGameResult.Ack result = new WS.InGameResult.Ack { Slot = -1 };
			Game game;
			m_games.TryGetValue((string)data["GameId"] ?? string.Empty, out game);
			int mapType = null != game ? (int)GameData.Num(m_data.Find("SACSVMap", "id", game.MapId), "type") : 0;
			int victory = (int?)data["Victory"] ?? 0;
			int rank = (int?)data["Rank"] ?? 0;

			// A blackout (free-for-all) result carries a rank and no kill count.
			if (1 == mapType || (0 == mapType && null == data["Kill"]))
			{
				int limit = (int)m_data.Config("BLACKOUT_GOLD_REWARD_LIMIT", 1000);
				result.Gold = Math.Max(0, Math.Min((int?)data["Gold"] ?? 0, limit - a.BlackoutGold));
				a.BlackoutGold += result.Gold;
				a.Gold += result.Gold;
				a.AverageRank = (a.AverageRank * a.BlackoutCount + rank) / (a.BlackoutCount + 1);
				++a.BlackoutCount;
				return result;
			}

			int score = ((int?)data["Kill"] ?? 0) * (int)m_data.Config("DAILY_BOX_KILL_GAUGE", 10) + ((int?)data["Like"] ?? 0);
			if (RESULT_WIN == victory)
			{
				score = (int)(score * m_data.Config("DAILY_BOX_WIN_GAUGE_PERCENT", 1.5f) + 0.5f);
				result.WinPoint = WIN_POINT;
				++a.WinCount;
				int slot = a.FreeBoxSlot();
				if (0 <= slot)
				{
					a.Boxes[slot] = new BoxInven { Arena = m_data.ArenaGrade(a.WinPoint + WIN_POINT), Grade = 1, Tm = Date(DateTime.UtcNow) };
					result.Slot = slot;
					result.Box = a.Boxes[slot];
				}
			}
			else if (RESULT_LOSE == victory)
			{
				score = (int)(score * m_data.Config("DAILY_BOX_LOSE_GAUGE_PERCENT", 1f) + 0.5f);
				result.WinPoint = -Math.Min(WIN_POINT, a.WinPoint);
			}
			a.WinPoint += result.WinPoint;
			result.DailyBoxCnt = score;
			a.DailyBoxPoint = Math.Min(a.DailyBoxPoint + score, (int)m_data.Config("DAILY_BOX_OPEN_GAUGE", 100));
			return result;
		}
	}
}
