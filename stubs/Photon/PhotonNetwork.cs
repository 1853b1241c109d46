// Stand-in for Photon PUN classic's client API (PhotonNetwork, rooms, players, PhotonView, RPCs, view sync and the
// score extensions) over PhotonServer, an in-memory stand-in for the Photon server. PUN's own enums, ConnectionState
// and IPunPrefabPool stand in src/ and are used as they are.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        // A missing key reads as null, as in Photon's Hashtable.
        public new object this[object key]
        {
            get { return TryGetValue(key, out var value) ? value : null; }
            set { base[key] = value; }
        }
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>(); }
        }
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>
/// Only two targets exist here. PUN's enum also has MasterClient and the buffered and via-server
/// targets.
/// </summary>
public enum PhotonTargets
{
    All,
    Others
}

/// <summary>
/// Carries nothing here. PUN's version fills in the sender, the view and a send timestamp.
/// </summary>
public struct PhotonMessageInfo
{
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties = new Hashtable();
    public string[] CustomRoomPropertiesForLobby;
}

public class RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal int lastId;

    public string Name { get; internal set; }
    public bool IsOpen { get; set; } = true;
    public int MaxPlayers { get; internal set; }
    public Hashtable CustomProperties { get; } = new Hashtable();

    public int PlayerCount
    {
        get { return players.Count; }
    }
}

public class Room : RoomInfo
{
    internal Room(string name, RoomOptions options)
    {
        Name = name;
        MaxPlayers = options.MaxPlayers;
        foreach (var p in options.CustomRoomProperties)
        {
            CustomProperties[p.Key] = p.Value;
        }
    }

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet)
        {
            CustomProperties[p.Key] = p.Value;
        }
        PhotonServer.Later(() =>
        {
            if (PhotonNetwork.room == this)
            {
                EngineHost.Broadcast("OnPhotonCustomRoomPropertiesChanged", propertiesToSet);
            }
        });
    }
}

public class PhotonPlayer
{
    internal int views;

    public int ID { get; internal set; }
    public string NickName { get; set; } = "";
    public Hashtable CustomProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var p in propertiesToSet)
        {
            CustomProperties[p.Key] = p.Value;
        }
        if (PhotonNetwork.room != null)
        {
            PhotonServer.Later(() => EngineHost.Broadcast("OnPhotonPlayerPropertiesChanged", this, propertiesToSet));
        }
    }

    public override string ToString()
    {
        return "#" + ID + " '" + NickName + "'";
    }
}

public static class PunPlayerScores
{
    public static void SetScore(this PhotonPlayer player, int newScore)
    {
        player.SetCustomProperties(new Hashtable { { "score", newScore } });
    }

    public static void AddScore(this PhotonPlayer player, int scoreToAddToCurrent)
    {
        player.SetScore(player.GetScore() + scoreToAddToCurrent);
    }

    public static int GetScore(this PhotonPlayer player)
    {
        return player.CustomProperties["score"] is int score ? score : 0;
    }
}

public static class GameObjectExtensions
{
    public static PhotonView GetPhotonView(this GameObject go)
    {
        return go.GetComponent<PhotonView>();
    }
}

public static class SceneManagerHelper
{
    public static string ActiveSceneName
    {
        get { return SceneManager.GetActiveScene().name; }
    }
}

public class PhotonStream
{
    readonly List<object> data;
    int read;

    internal PhotonStream(bool write, object[] received)
    {
        isWriting = write;
        data = new List<object>(received);
    }

    public bool isWriting { get; }

    public void SendNext(object obj)
    {
        data.Add(obj);
    }

    public object ReceiveNext()
    {
        return data[read++];
    }

    internal object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
    public int viewID;
    public PhotonPlayer owner;
    public List<Component> ObservedComponents = new List<Component>();

    /// <summary>
    /// A view with no owner is never this client's here, whereas in PUN the master client counts as
    /// the owner of scene views.
    /// </summary>
    public bool isMine
    {
        get { return owner == PhotonNetwork.player; }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonServer.rpcs.Add(new PhotonServer.SentRpc { viewID = viewID, method = methodName, target = target, args = parameters });
        if (target == PhotonTargets.All)
        {
            PhotonServer.Execute(this, methodName, parameters);
        }
    }
}

public static class PhotonNetwork
{
    internal static bool insideLobby;

    public static int sendRate;
    public static int sendRateOnSerialize;
    public static bool autoJoinLobby;
    public static IPunPrefabPool PrefabPool;

    public static ConnectionState connectionState { get; internal set; }
    public static PhotonPlayer player { get; internal set; } = new PhotonPlayer();
    public static Room room { get; internal set; }

    public static bool connectedAndReady
    {
        get { return connectionState == ConnectionState.Connected; }
    }

    public static PhotonPlayer[] playerList
    {
        get { return room == null ? new[] { player } : room.players.OrderBy(p => p.ID).ToArray(); }
    }

    public static PhotonPlayer[] otherPlayers
    {
        get { return playerList.Where(p => p != player).ToArray(); }
    }

    /// <summary>
    /// The game version is ignored here. PUN keeps clients with different versions apart.
    /// </summary>
    public static bool ConnectUsingSettings(string gameVersion)
    {
        return Reconnect();
    }

    public static bool Reconnect()
    {
        if (connectionState != ConnectionState.Disconnected)
        {
            return false;
        }
        connectionState = ConnectionState.Connecting;
        PhotonServer.Later(() =>
        {
            connectionState = PhotonServer.down ? ConnectionState.Disconnected : ConnectionState.Connected;
            PhotonServer.EnterLobby();
        });
        return true;
    }

    public static RoomInfo[] GetRoomList()
    {
        return PhotonServer.rooms.Where(r => r.IsOpen).ToArray();
    }

    public static bool JoinRoom(string roomName)
    {
        return PhotonServer.Ask(() =>
        {
            var r = PhotonServer.rooms.FirstOrDefault(x => x.Name == roomName);
            if (r == null || !r.IsOpen || r.PlayerCount >= r.MaxPlayers)
            {
                EngineHost.Broadcast("OnPhotonJoinRoomFailed");
                return;
            }
            PhotonServer.Enter(r);
        });
    }

    public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        return PhotonServer.Ask(() =>
        {
            if (PhotonServer.rooms.Any(x => x.Name == roomName))
            {
                EngineHost.Broadcast("OnPhotonCreateRoomFailed");
                return;
            }
            var r = new Room(roomName ?? Guid.NewGuid().ToString("N"), roomOptions);
            PhotonServer.rooms.Add(r);
            PhotonServer.Enter(r);
        });
    }

    public static bool LeaveRoom()
    {
        if (room == null)
        {
            return false;
        }
        PhotonServer.Leave(player);
        foreach (var view in PhotonServer.instantiated.ToArray())
        {
            Destroy(view);
        }
        room = null;
        PhotonServer.Later(PhotonServer.EnterLobby);
        return true;
    }

    public static void LoadLevel(string levelName)
    {
        Application.LoadLevel(levelName);
    }

    /// <summary>
    /// The group argument is ignored here. PUN uses it for interest groups.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        return PhotonServer.Instantiate(player, prefabName, position, rotation);
    }

    public static void Destroy(PhotonView targetView)
    {
        PhotonServer.instantiated.Remove(targetView);
        PrefabPool.Destroy(targetView.gameObject);
    }
}
