/*
 * Values of BoxRewards.Type, numbered from 1, so a Type of 0 matches neither.
 */
namespace NetBase
{
	public enum E_BOX_TYPE
	{
		Normal = 1,
		Daily,
	}
}
