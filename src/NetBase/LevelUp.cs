namespace NetBase
{
	/// <summary>
	/// Levels up an item (Type: an E_ITEM, Char, Costume or Weapon) with its pieces. Lv and Cnt are
	/// its level and pieces after the level-up.
	/// </summary>
	public class LevelUp
	{
		public class Req : ReqBase
		{
			public int Type;
			public int Id;

			public Req(int type, int id)
			{
				Type = type;
				Id = id;
			}
		}

		public class Ack : AckBase
		{
			public int Lv;
			public int Cnt;
		}
	}
}
