// Photon PUN 2 と Photon Voice (Photon.Pun, Photon.Realtime, Photon.Voice.Unity) の代役: クラウドとクライアントを一つのプロセスに持ち、宿主が他のプレイヤーを加える
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; internal set; }
        public string NickName { get; set; } = "";
    }

    public class RoomOptions
    {
        public int MaxPlayers;
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, AllBuffered, MasterClient }

    public class PunRPC : Attribute { }

    public static class PhotonNetwork
    {
        // 宿主が名前ごとに登録するプレハブの組み立て
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        private static readonly List<Player> players = new List<Player>();
        private static int lastActorNumber;
        public static bool IsConnected { get; private set; }
        public static Player LocalPlayer { get; private set; } = new Player();
        public static Player MasterClient { get; private set; }
        public static bool IsMasterClient => MasterClient == LocalPlayer;
        public static Player[] PlayerList => players.ToArray();

        public static bool ConnectUsingSettings()
        {
            // Here connecting succeeds at once and OnConnectedToMaster runs before this returns,
            // unlike PUN, where both happen later over the network.
            IsConnected = true;
            Raise(b => b.OnConnectedToMaster());
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            // The room name and options are ignored, so MaxPlayers is never enforced, and
            // OnJoinedRoom fires before this returns.
            Join(LocalPlayer);
            Raise(b => b.OnJoinedRoom());
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation) => InstantiateAs(LocalPlayer, prefabName, position, rotation);

        public static bool SetMasterClient(Player masterClientPlayer)
        {
            MasterClient = masterClientPlayer;
            Raise(b => b.OnMasterClientSwitched(masterClientPlayer));
            return true;
        }

        // 宿主向け: 他のプレイヤーの入室、その Instantiate、退室
        public static Player AddPlayer()
        {
            Player player = new Player();
            Join(player);
            if (players.Contains(LocalPlayer)) Raise(b => b.OnPlayerEnteredRoom(player));
            return player;
        }

        public static GameObject InstantiateAs(Player owner, string prefabName, Vector3 position, Quaternion rotation)
        {
            GameObject go = Prefabs[prefabName]();
            go.transform.position = position;
            go.transform.rotation = rotation;
            SetOwner(go.transform, owner);
            go.SetActive(true);
            return go;
        }

        public static void RemovePlayer(Player player)
        {
            foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
                if (view && view.Owner == player) UnityEngine.Object.Destroy(view.gameObject);
            players.Remove(player);
            Raise(b => b.OnPlayerLeftRoom(player));
            if (MasterClient == player && players.Count > 0) SetMasterClient(players[0]);
        }

        public static void Reset()
        {
            players.Clear();
            lastActorNumber = 0;
            IsConnected = false;
            LocalPlayer = new Player();
            MasterClient = null;
        }

        private static void Join(Player player)
        {
            player.ActorNumber = ++lastActorNumber;
            players.Add(player);
            MasterClient ??= player;
        }

        private static void SetOwner(Transform t, Player owner)
        {
            PhotonView view = t.GetComponent<PhotonView>();
            if (view != null) view.Owner = owner;
            for (int i = 0; i < t.childCount; i++)
                SetOwner(t.GetChild(i), owner);
        }

        private static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (MonoBehaviourPunCallbacks b in UnityEngine.Object.FindObjectsOfType<MonoBehaviourPunCallbacks>())
                if (b && b.enabled) callback(b);
        }
    }

    public class PhotonView : Behaviour
    {
        public Player Owner { get; internal set; }
        public int OwnerActorNr => Owner.ActorNumber;
        public bool IsMine => Owner == PhotonNetwork.LocalPlayer;

        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // A MasterClient call from a non-master is dropped here instead of being sent to the
            // master. Otherwise every PunRPC method of that name on this object runs in this
            // process at once, with no network.
            if (target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient) return;
            foreach (MonoBehaviour b in gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.IsDefined(typeof(PunRPC))) Engine.Call(b, method, parameters);
            }
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<PhotonView>() is PhotonView view) return view;
                return null;
            }
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnMasterClientSwitched(Player newMasterClient) { }
    }
}

namespace Photon.Voice.Unity
{
    public class Speaker : Behaviour { }
    public class Recorder : Behaviour { }
}
