/*
 * Connects to Photon if not yet connected, then joins or creates the room "Room1", capped at 10
 * players, once the master server connection is up. On joining, it spawns this client's own
 * networked InfoBoard and PlayerNode prefabs at spawnPosition.
 */
using Photon.Realtime;
using UnityEngine;
using Photon.Pun;

public class PlayerNodeGenerator : MonoBehaviourPunCallbacks
{
    public Vector3 spawnPosition = Vector3.zero;

    void Start()
    {
        if (!PhotonNetwork.IsConnected)
        {
            PhotonNetwork.ConnectUsingSettings();
        }
    }

    public override void OnConnectedToMaster()
    {
        PhotonNetwork.JoinOrCreateRoom("Room1", new RoomOptions { MaxPlayers = 10 }, TypedLobby.Default);
        
    }

    public override void OnJoinedRoom()
    {
        PhotonNetwork.Instantiate("InfoBoard", spawnPosition, Quaternion.identity);
        PhotonNetwork.Instantiate("PlayerNode", spawnPosition, Quaternion.identity);
    }

}
