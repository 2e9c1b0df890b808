/*
 * Sends the chosen character, weapon and costume, each with its level, for room GameId.
 */
namespace WS
{
	public class InGameSetting
	{
		public class Req : PacketReq
		{
			public string GameId;
			public int CharId;
			public int CharLv;
			public int WeaponId;
			public int WeaponLv;
			public int CostumeId;
			public int CostumeLv;
		}
	}
}
