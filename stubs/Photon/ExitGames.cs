// Stand-in for ExitGames.Client.Photon (Photon's client library, as PUN classic uses it): Hashtable, the RaiseEvent options and OperationResponse.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
	// Photon's Hashtable: a missing key reads as null
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get { object v; return TryGetValue(key, out v) ? v : null; }
			set { base[key] = value; }
		}
	}

	public enum EventCaching : byte
	{
		DoNotCache = 0,
		AddToRoomCacheGlobal = 5,
	}

	public enum ReceiverGroup : byte { Others = 0, All = 1, MasterClient = 2 }

	public class OperationResponse
	{
		public short ReturnCode;
		public string DebugMessage;
		public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

		public object this[byte parameterCode]
		{
			get { object v; return Parameters.TryGetValue(parameterCode, out v) ? v : null; }
			set { Parameters[parameterCode] = value; }
		}
	}
}

public class RaiseEventOptions
{
	public ExitGames.Client.Photon.EventCaching CachingOption;
	public ExitGames.Client.Photon.ReceiverGroup Receivers;
	public int[] TargetActors;
}
