/*
 * Item kinds numbered from 1; LevelUp takes Char, Costume or Weapon as its Type.
 */
namespace NetBase
{
	public enum E_ITEM
	{
		Gold = 1,
		Cash,
		Char,
		Costume,
		Weapon,
		Box,
	}
}
