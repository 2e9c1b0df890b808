// Stand-in for PUN classic's Photon.MonoBehaviour and Photon.PunBehaviour (the callbacks PhotonNetwork calls by name), and PunTeams' team enum.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		PhotonView m_pvCache;

		public PhotonView photonView
		{
			get
			{
				if (m_pvCache == null) m_pvCache = PhotonView.Get(this);
				return m_pvCache;
			}
		}
	}

	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToPhoton() { }
		public virtual void OnConnectedToMaster() { }
		public virtual void OnJoinedLobby() { }
		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause) { }
		public virtual void OnConnectionFail(DisconnectCause cause) { }
		public virtual void OnPhotonMaxCccuReached() { }
		public virtual void OnDisconnectedFromPhoton() { }
		public virtual void OnCustomAuthenticationResponse(Dictionary<string, object> data) { }
		public virtual void OnCustomAuthenticationFailed(string debugMessage) { }
		public virtual void OnCreatedRoom() { }
		public virtual void OnJoinedRoom() { }
		public virtual void OnPhotonCreateRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonJoinRoomFailed(object[] codeAndMsg) { }
		public virtual void OnPhotonRandomJoinFailed(object[] codeAndMsg) { }
		public virtual void OnLeftRoom() { }
		public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer) { }
		public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) { }
		public virtual void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged) { }
		public virtual void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) { }
		public virtual void OnWebRpcResponse(OperationResponse response) { }
	}
}

/// <summary>
/// Here PunTeams holds only its Team enum; in PUN it is a PunBehaviour that also keeps each team's
/// players in PlayersPerTeam.
/// </summary>
public class PunTeams
{
	public enum Team : byte { none, red, blue }
}
