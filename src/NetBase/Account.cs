/*
 * Player account record carried in AccountData's reply; the IChar, ICostume and IWeapon maps hold
 * an Inven (level and piece count) per string key, and Boxs holds BoxInven slots.
 */
using System.Collections.Generic;

namespace NetBase
{
	public class Account
	{
		public string TmCreate;
		public string Nick;
		public long Exp;
		public long Gold;
		public long Cash;
		public int WP;
		public int BlackOutRewardLimit;
		public int FDel;
		public float AverageRank;
		public int WinCount;
		public BoxRewards AbortReward;
		public Dictionary<int, List<int>> Goods;
		public Dictionary<string, Inven> IChar;
		public Dictionary<string, Inven> ICostume;
		public Dictionary<string, Inven> IWeapon;
		public List<BoxInven> Boxs;
		public string DayBoxTm;
		public int DayBoxCnt;
		public List<int> TutorialStep;
	}
}
