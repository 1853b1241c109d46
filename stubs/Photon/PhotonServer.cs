// Stand-in for the Photon server, in memory: rooms, players, instantiated views, RPCs and view updates. Answers and
// events reach the scripts on a later frame from a hidden persistent handler object, as PUN sends them. The host and
// the tests play the other players' clients through the Remote* members.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

internal static class PhotonServer
{
    internal class SentRpc
    {
        public int viewID;
        public string method;
        public PhotonTargets target;
        public object[] args;
    }

    class Handler : MonoBehaviour
    {
        void Update()
        {
            foreach (var due in queue.Where(q => q.Key < EngineHost.frame).ToArray())
            {
                queue.Remove(due);
                due.Value();
            }
            if (PhotonNetwork.room == null)
            {
                return;
            }
            // Every owned, active view is serialized on every frame here, where PUN calls
            // OnPhotonSerializeView only at its send rate, ten times a second by default.
            foreach (var view in instantiated.Where(v => v.isMine && v.gameObject.activeInHierarchy).ToArray())
            {
                var stream = new PhotonStream(true, new object[0]);
                view.ObservedComponents.ForEach(c => EngineHost.Call(c, "OnPhotonSerializeView", stream, new PhotonMessageInfo()));
                written[view.viewID] = stream.ToArray();
            }
        }
    }

    static readonly List<KeyValuePair<long, Action>> queue = new List<KeyValuePair<long, Action>>();
    static Handler handler;

    internal static readonly List<Room> rooms = new List<Room>();
    internal static readonly List<PhotonView> instantiated = new List<PhotonView>();
    internal static readonly List<SentRpc> rpcs = new List<SentRpc>();
    // What each of this player's views last wrote, as the server holds it.
    internal static readonly Dictionary<int, object[]> written = new Dictionary<int, object[]>();
    // While down, the server can't be reached.
    internal static bool down;

    internal static void Later(Action action)
    {
        if (handler == null)
        {
            var go = new GameObject("PhotonMono");
            UnityEngine.Object.DontDestroyOnLoad(go);
            handler = go.AddComponent<Handler>();
        }
        queue.Add(new KeyValuePair<long, Action>(EngineHost.frame, action));
    }

    // An operation that needs the connection and no room; its answer comes later.
    internal static bool Ask(Action operation)
    {
        if (!PhotonNetwork.connectedAndReady || PhotonNetwork.room != null)
        {
            return false;
        }
        Later(() =>
        {
            if (PhotonNetwork.connectedAndReady)
            {
                operation();
            }
        });
        return true;
    }

    internal static void EnterLobby()
    {
        PhotonNetwork.insideLobby = PhotonNetwork.connectedAndReady && PhotonNetwork.autoJoinLobby;
        if (PhotonNetwork.insideLobby)
        {
            EngineHost.Broadcast("OnJoinedLobby");
            EngineHost.Broadcast("OnReceivedRoomListUpdate");
        }
    }

    internal static void Enter(Room room)
    {
        bool created = room.PlayerCount == 0;
        PhotonNetwork.player.ID = ++room.lastId;
        room.players.Add(PhotonNetwork.player);
        PhotonNetwork.room = room;
        PhotonNetwork.insideLobby = false;
        if (created)
        {
            EngineHost.Broadcast("OnCreatedRoom");
        }
        EngineHost.Broadcast("OnJoinedRoom");
    }

    internal static void Leave(PhotonPlayer player)
    {
        var room = rooms.First(r => r.players.Contains(player));
        room.players.Remove(player);
        if (room.PlayerCount == 0)
        {
            rooms.Remove(room);
        }
    }

    internal static GameObject Instantiate(PhotonPlayer owner, string prefabName, Vector3 position, Quaternion rotation)
    {
        var go = PhotonNetwork.PrefabPool.Instantiate(prefabName, position, rotation);
        var view = go.GetComponent<PhotonView>();
        view.owner = owner;
        view.viewID = owner.ID * 1000 + ++owner.views;
        instantiated.Add(view);
        go.SetActive(true);
        return go;
    }

    internal static void Execute(PhotonView view, string method, object[] args)
    {
        foreach (var mb in view.gameObject.GetComponents<MonoBehaviour>())
        {
            var m = mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A method without PunRPC, or a name that no script on the object has, is passed over
            // without a word here, while PUN logs an error for an RPC it can't find.
            if (m != null && m.IsDefined(typeof(PunRPC)))
            {
                EngineHost.Call(mb, method, args);
            }
        }
    }

    static PhotonView View(int viewID)
    {
        return instantiated.FirstOrDefault(v => v.viewID == viewID);
    }

    internal static PhotonPlayer Player(string nickName)
    {
        return PhotonNetwork.playerList.FirstOrDefault(p => p.NickName == nickName);
    }

    // The server drops this client, which leaves its room as PUN cleans up, or lets it connect again.
    internal static void SetDown(bool isDown)
    {
        down = isDown;
        if (isDown && PhotonNetwork.connectionState != ConnectionState.Disconnected)
        {
            PhotonNetwork.LeaveRoom();
            PhotonNetwork.connectionState = ConnectionState.Disconnected;
            PhotonNetwork.insideLobby = false;
        }
    }

    // Another player, with the properties that their client sets, enters a room.
    static PhotonPlayer Add(Room room, string nickName, Hashtable playerProperties)
    {
        var player = new PhotonPlayer { NickName = nickName, ID = ++room.lastId };
        foreach (var p in playerProperties)
        {
            player.CustomProperties[p.Key] = p.Value;
        }
        room.players.Add(player);
        return player;
    }

    // A room made by another player, listed in the lobby.
    internal static void RemoteRoom(string nickName, Hashtable properties, Hashtable playerProperties)
    {
        var room = new Room(nickName, new RoomOptions { MaxPlayers = 4, CustomRoomProperties = properties });
        Add(room, nickName, playerProperties);
        rooms.Add(room);
        Later(() =>
        {
            if (PhotonNetwork.insideLobby)
            {
                EngineHost.Broadcast("OnReceivedRoomListUpdate");
            }
        });
    }

    // Another player joins this player's room.
    internal static void RemoteJoin(string nickName, Hashtable playerProperties)
    {
        var room = PhotonNetwork.room ?? throw new InvalidOperationException("this player is in no room");
        Later(() => EngineHost.Broadcast("OnPhotonPlayerConnected", Add(room, nickName, playerProperties)));
    }

    // Another player leaves this player's room; what they instantiated goes with them, as PUN cleans up.
    internal static void RemoteLeave(string nickName)
    {
        Later(() =>
        {
            var player = Player(nickName);
            Leave(player);
            foreach (var view in instantiated.Where(v => v.owner == player).ToArray())
            {
                PhotonNetwork.Destroy(view);
            }
            EngineHost.Broadcast("OnPhotonPlayerDisconnected", player);
        });
    }

    internal static GameObject RemoteInstantiate(string nickName, string prefabName)
    {
        return Instantiate(Player(nickName), prefabName, Vector3.zero, Quaternion.identity);
    }

    internal static void RemoteRpc(int viewID, string method, params object[] args)
    {
        Later(() => Execute(View(viewID), method, args));
    }

    internal static void RemoteSerialize(int viewID, params object[] data)
    {
        Later(() => View(viewID)?.ObservedComponents.ForEach(c => EngineHost.Call(c, "OnPhotonSerializeView", new PhotonStream(false, data), new PhotonMessageInfo())));
    }

    internal static void Reset()
    {
        queue.Clear();
        rooms.Clear();
        instantiated.Clear();
        rpcs.Clear();
        written.Clear();
        down = false;
        PhotonNetwork.player = new PhotonPlayer();
        PhotonNetwork.room = null;
        PhotonNetwork.connectionState = ConnectionState.Disconnected;
        PhotonNetwork.insideLobby = false;
    }
}
