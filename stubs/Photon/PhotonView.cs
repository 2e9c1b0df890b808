// Stand-in for PUN classic's PhotonView, PhotonStream, PhotonMessageInfo, PhotonTargets and [PunRPC]: RPCs run on the targets that are this client, by reflection on [PunRPC] methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly PhotonView photonView;

	public PhotonMessageInfo(PhotonPlayer player, PhotonView view)
	{
		sender = player;
		photonView = view;
	}
}

public class PhotonStream
{
	readonly bool m_write;
	readonly List<object> m_data;
	int m_current;

	public PhotonStream(bool write, object[] incomingData)
	{
		m_write = write;
		m_data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get { return m_write; } }
	public int Count { get { return m_data.Count; } }

	public void SendNext(object obj)
	{
		if (!m_write) { Debug.LogError("Error: you cannot write/send to a stream that's being read. Check isWriting."); return; }
		m_data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (m_write) { Debug.LogError("Error: you cannot read this stream that you are writing!"); return null; }
		// Reading past the end gives null here; PUN's ReceiveNext indexes its data list directly,
		// so it throws instead.
		return m_current < m_data.Count ? m_data[m_current++] : null;
	}

	public object[] ToArray() { return m_data.ToArray(); }
}

public class PhotonView : Photon.MonoBehaviour
{
	[SerializeField] int m_viewId;
	[SerializeField] int m_ownerId;
	[SerializeField] int m_instantiationId;

	public int viewID { get { return m_viewId; } set { m_viewId = value; } }
	public int ownerId { get { return m_ownerId; } set { m_ownerId = value; } }
	public int instantiationId { get { return m_instantiationId; } set { m_instantiationId = value; } }
	public bool isMine
	{
		get { return (ownerId == PhotonNetwork.player.ID && PhotonNetwork.inRoom) || (ownerId == 0 && PhotonNetwork.isMasterClient); }
	}

	public static PhotonView Get(Component component) { return component.GetComponent<PhotonView>(); }

	void OnDestroy() { PhotonNetwork.UnregisterView(this); }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPC method '" + methodName + "' not sent: not in a room."); return; }
		bool buffered = target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered || target == PhotonTargets.AllBufferedViaServer;
		if (buffered) PhotonNetwork.room.m_cache.Add(new PhotonNetwork.CacheEntry { kind = PhotonNetwork.CacheKind.Rpc, actor = PhotonNetwork.player.ID, viewId = viewID, name = methodName, data = parameters });
		// With this client as the only one in the room, Others and OthersBuffered run nothing
		// anywhere, and MasterClient runs locally because the local player is master of its room.
		switch (target)
		{
			case PhotonTargets.All:
			case PhotonTargets.AllBuffered:
			case PhotonTargets.MasterClient:
				ExecuteRpc(methodName, parameters, PhotonNetwork.player);
				break;
			case PhotonTargets.AllViaServer:
			case PhotonTargets.AllBufferedViaServer:
				PhotonPlayer sender = PhotonNetwork.player;
				PhotonNetwork.Later(() => { if (this != null && PhotonNetwork.inRoom) ExecuteRpc(methodName, parameters, sender); });
				break;
		}
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!PhotonNetwork.inRoom) { Debug.LogWarning("RPC method '" + methodName + "' not sent: not in a room."); return; }
		if (targetPlayer != null && targetPlayer.IsLocal) ExecuteRpc(methodName, parameters, PhotonNetwork.player);
	}

	// calls every [PunRPC] method of that name on this object's behaviours whose parameters fit
	internal void ExecuteRpc(string methodName, object[] parameters, PhotonPlayer sender)
	{
		parameters = parameters ?? new object[0];
		var info = new PhotonMessageInfo(sender, this);
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			foreach (MethodInfo m in RpcMethods(mb.GetType(), methodName))
			{
				object[] args = FitArguments(m.GetParameters(), parameters, info);
				if (args == null) continue;
				found = true;
				try
				{
					object r = m.Invoke(mb, args);
					if (r is IEnumerator e) mb.StartCoroutine(e);
				}
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
		}
		if (!found)
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) property! Args: " + string.Join(", ", parameters.Select(p => p == null ? "null" : p.GetType().Name)));
	}

	static readonly Dictionary<(Type, string), MethodInfo[]> s_rpcCache = new Dictionary<(Type, string), MethodInfo[]>();

	static MethodInfo[] RpcMethods(Type type, string name)
	{
		lock (s_rpcCache)
		{
			MethodInfo[] found;
			if (s_rpcCache.TryGetValue((type, name), out found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.IsDefined(typeof(PunRPC), true) && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			return s_rpcCache[(type, name)] = list.ToArray();
		}
	}

	// the arguments as the method takes them (PhotonMessageInfo appended when it asks for it), or null when they do not fit
	static object[] FitArguments(ParameterInfo[] ps, object[] parameters, PhotonMessageInfo info)
	{
		bool withInfo = ps.Length == parameters.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo);
		if (ps.Length != parameters.Length && !withInfo) return null;
		var args = new object[ps.Length];
		for (int i = 0; i < parameters.Length; i++)
		{
			Type pt = ps[i].ParameterType;
			object a = parameters[i];
			if (a == null) { if (pt.IsValueType) return null; }
			else if (!pt.IsInstanceOfType(a))
			{
				if (pt.IsEnum && (a is int || a is byte || a is short || a is long)) a = Enum.ToObject(pt, a);
				else return null;
			}
			args[i] = a;
		}
		if (withInfo) args[ps.Length - 1] = info;
		return args;
	}
}
