/*
 * Kinds of chat line; ChannelMsgRecv.Type holds one as an int.
 */
namespace WS
{
	public enum E_CHAT
	{
		Normal,
		Whisper,
		Announce,
		Item,
	}
}
