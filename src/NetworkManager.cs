/*
 * Drives the Photon matchmaking cycle. It connects, joins an open four-player room whose Version
 * property is "0.2" or creates one, runs the host's start countdown, and returns to the Lobby
 * scene. Control passes from JoinOrCreate to JoinOrCreateCallback, and the join and create failure
 * callbacks call back into it. The ReStartGame coroutine acts as a ten-second watchdog that
 * OnJoinedRoom or Reconnect must stop. The room creator sets myserver, owns the countdown and
 * publishes each second in the Timerr room property; other clients show that value and load Game
 * when it reads "0".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class NetworkManager : MonoBehaviour
{
    /// <summary>
    /// Holds one participant's object, view, Photon player and scripts. The disconnect handler
    /// finds an entry by PlayerPhoton and uses PlayerView.viewID to clear the matching position
    /// slot.
    /// </summary>
    [System.Serializable]
    public class GamePlayers
    {
        public GameObject PlayerGO;
        public PhotonView PlayerView;
        public PhotonPlayer PlayerPhoton;
        public bool LocalPlayer;
        public Controller PlayerControl;
        public RPCfunctions PlayerRPC;
    }

    /// <summary>
    /// True on the client that created the room or ran TakeServer. It decides who runs the
    /// countdown and, in Senkron and RPCfunctions, who simulates physics.
    /// </summary>
    public bool myserver;
    /// <summary>
    /// Set when a room is joined; a departing player whose nickname equals it is handled as the
    /// host leaving.
    /// </summary>
    public string ServerName;
    [SerializeField]
    public GamePlayers MyPlayer;
    public static NetworkManager instance;

    [SerializeField]
    public List<GamePlayers> AllPlayers = new List<GamePlayers>();
    /// <summary>
    /// Seconds left in the host's countdown. It is reset to 15 on room creation and when the host
    /// is alone again, and set to 3 when a fourth player joins.
    /// </summary>
    float timer = 15;

    void Awake()
    {
        // Both the send rate and the serialization rate are set to 180 per second, which paces
        // updates such as Senkron's position JSON.
        PhotonNetwork.sendRate = 180;
        PhotonNetwork.sendRateOnSerialize = 180;
        // Kept across scene loads so room callbacks still arrive in the Game scene.
        DontDestroyOnLoad(this.gameObject);
        instance = this;

    }

    void Start()
    {
        PhotonNetwork.autoJoinLobby = true;
        // The "0.2" here matches the Version value the room search filters on.
        PhotonNetwork.ConnectUsingSettings("0.2");
        
    }

    void OnJoinedLobby()
    {
    }
    /// <summary>
    /// Also called again after a failed join or create and after Reconnect, so every attempt starts
    /// the ReStartGame watchdog again.
    /// </summary>
    void JoinOrCreateCallback()
    {
        UIManager.instance.PlayButtonText.text = "Creating Game";
        UIManager.instance.PlayButton.interactable = false;
        adController.current.ShowBannerAd(false);
        if (PhotonNetwork.connectedAndReady)
        {
            StartCoroutine("ReStartGame");
            bool success = false;
            if (!success)

            {
                // Takes the first listed room that has fewer than four players, is open and has
                // Version "0.2". A full room or one with no Version is skipped.
                foreach (RoomInfo room in PhotonNetwork.GetRoomList())
                {
                    if (room.PlayerCount < 4 && room.IsOpen == true && room.CustomProperties["Version"] != null && room.CustomProperties["Version"].ToString() == "0.2")
                    {
                        PhotonNetwork.JoinRoom(room.Name);
                        success = true;
                        break;
                    }
                }
            }
            if (!success)
            {
                // Listing Timerr and Version in the lobby lets other clients filter on Version. A
                // new room shows "Waiting Users" as its timer text.
                RoomOptions roomOptions = new RoomOptions() { CustomRoomPropertiesForLobby = new string[] { "Timerr", "Version" } };
                ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable() { { "Timerr", "Waiting Users" }, { "Version", "0.2" } };
                roomOptions.CustomRoomProperties = customProps;
                roomOptions.MaxPlayers = 4;
                // A null name lets Photon assign a unique room name.
                PhotonNetwork.CreateRoom(null, roomOptions, TypedLobby.Default);
            }
        }
        else
        {
            // Not connected yet: Reconnect retries and calls back here once connected.
            StartCoroutine("Reconnect");
            Debug.Log("re");

        }
    }
    /// <summary>
    /// Disables the login button until the connection is back. The watchdog sends the player to
    /// Lobby if this takes ten seconds.
    /// </summary>
    IEnumerator Reconnect()
    {
        PhotonNetwork.Reconnect();
        StartCoroutine("ReStartGame");
        UIManager.instance.LoginButton.interactable = false;
        yield return new WaitUntil(() => PhotonNetwork.connectionState == ConnectionState.Connected);

        UIManager.instance.LoginButton.interactable = true;
        // Stopped before calling back, because JoinOrCreateCallback starts its own watchdog.
        StopCoroutine("ReStartGame");
        JoinOrCreateCallback();
    }

    /// <summary>
    /// Waits ten one-second steps, then destroys this manager and loads Lobby. It only runs to the
    /// end if no room join or reconnect stops it.
    /// </summary>
    IEnumerator ReStartGame()
    { float timer = 10;
        while (timer > 0)
        {

            timer--;
            yield return new WaitForSeconds(1);
        }
        Destroy(this.gameObject);
        Application.LoadLevel("Lobby");
    }

    public void JoinOrCreate()
    {
        JoinOrCreateCallback();
    }

    void OnJoinedRoom()
    {
        UIManager.instance.OpenRoomPanel();
        // The first player-list entry is taken as the host; OnPhotonPlayerDisconnected compares
        // against this name.
        ServerName = PhotonNetwork.playerList[0].NickName;
        UIManager.instance.PlayButtonText.text = "QUICK PLAY";
        UIManager.instance.PlayButton.interactable = true;
        StopCoroutine("ReStartGame");
    }
    /// <summary>
    /// Stores the user info as a JSON string in the UserINF player property, which GetPhotonUserINF
    /// reads back.
    /// </summary>
    public void UpdateUserProps(UIManager.UserINF User)
    {
        string userinfjson = JsonFx.Json.JsonWriter.Serialize(User);
        ExitGames.Client.Photon.Hashtable userProps = new ExitGames.Client.Photon.Hashtable() { { "UserINF", userinfjson } };
        PhotonNetwork.player.SetCustomProperties(userProps);

    }

    public void OnPhotonJoinRoomFailed()
    {
        JoinOrCreateCallback();

    }

    void OnPhotonCreateRoomFailed()
    {
        JoinOrCreateCallback();


    }

    /// <summary>
    /// Only the host reacts. The second arrival starts the countdown from timer (15 after
    /// creation), and a fourth arrival sets timer to 3 so a full room starts within about three
    /// seconds.
    /// </summary>
    void OnPhotonPlayerConnected(PhotonPlayer player)
    {

        if (myserver)
        {
            if (PhotonNetwork.room.PlayerCount == 2)
            {
                StartCoroutine("CountDown");
            }
            if (PhotonNetwork.room.PlayerCount == 4)
            {
                timer = 3;
            }

        }
    }

    /// <summary>
    /// Each pass decrements, waits one second, then publishes. Starting from 15, clients see 14
    /// down to 0 over about 15 seconds, and then StartGame runs.
    /// </summary>
    IEnumerator CountDown()
    {

        while (timer > 0)
        {
            timer--;
            yield return new WaitForSeconds(1);
            ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "Timerr", timer.ToString() } };
            PhotonNetwork.room.SetCustomProperties(roomProps);

        }
        StartGame();
    }


    void StartGame()
    {
        // This also ends the ReStartGame watchdog. Closing the room makes the IsOpen check in the
        // room search skip it.
        StopAllCoroutines();
        Debug.Log("StartGame");
        PhotonNetwork.room.IsOpen = false;
        PhotonNetwork.LoadLevel("Game");

    }


    /// <summary>
    /// Non-host clients follow the host's countdown: every Timerr value is shown, and "0" makes
    /// them load Game themselves, since the host loads through StartGame instead.
    /// </summary>
    void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
    {
        foreach (var item in propertiesThatChanged)
        {
            if (item.Key.ToString() == "Timerr")
            {

                if (UIManager.instance != null)
                {
                    UIManager.instance.RoomTimerText.text = item.Value.ToString();
                }

                if (item.Value.ToString() == "0" && !myserver)
                {
                    StopAllCoroutines();
                    PhotonNetwork.LoadLevel("Game");

                }
            }
        }

    }

    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {
        PhotonPlayer targetPlayer = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable updatedProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
        foreach (var item in updatedProps)
        {
            if (item.Key.ToString() == "score")
            {


            }
            if (item.Key.ToString() == "IconID")
            {
            }
        }

    }


    /// <summary>
    /// Reverses UpdateUserProps by reading the UserINF string property and deserializing it.
    /// </summary>
    public UIManager.UserINF GetPhotonUserINF(PhotonPlayer player)
    {
        ExitGames.Client.Photon.Hashtable recievedhashprop = player.CustomProperties;

        string data = (string)recievedhashprop["UserINF"];

        UIManager.UserINF Playerinfo = JsonFx.Json.JsonReader.Deserialize<UIManager.UserINF>(data);

        return Playerinfo;
    }

    /// <summary>
    /// Handles three cases. If the host left, a lobby room is abandoned, and a running match ends
    /// with XP given as a non-winner. If another player left mid-game, its position slot is freed,
    /// or the match ends when nobody else remains. If a player left the waiting room, the host
    /// resets the countdown once it is alone.
    /// </summary>
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {

        if (otherPlayer.NickName == ServerName)
        {
            if (GameManager.instance == null)
            {


                PhotonNetwork.LeaveRoom();
                AllPlayers.Clear();
                myserver = false;
                UIManager.instance.CloseRoomPanel();
            }
            else
            {
                if (!GameManager.instance.GameEnded)
                {
                    XpManager.instance.CalculateEarnedXp(PhotonNetwork.player.GetScore(), false);
                    BackLobby();
                }

            }

        }
        else
        {
            if (GameManager.instance != null)
            {

                if (PhotonNetwork.otherPlayers.Length > 0)
                {
                    int id = new int();
                    foreach (GamePlayers player in AllPlayers)
                    {
                        if (player.PlayerPhoton == otherPlayer)
                        {
                            id = player.PlayerView.viewID;
                            // The entry is removed only just before break, so the enumeration does
                            // not continue after the list changes.
                            AllPlayers.Remove(player);
                            break;
                        }
                    }

                    // Clearing the slot stops the host from sending that position and stops
                    // SetTransforms from matching it.
                    for (int i = 0; i < Senkron.UsersTransforms.Length; i++)
                    {
                        if (Senkron.UsersTransforms[i] != null && Senkron.UsersTransforms[i].I == id)
                        {
                            Senkron.UsersTransforms[i] = null;
                            break;
                        }
                    }
                }
                else
                {
                    if (!GameManager.instance.GameEnded)
                    {
                        XpManager.instance.CalculateEarnedXp(PhotonNetwork.player.GetScore(), false);
                        BackLobby();
                    }
                }
            }
            else
            {
                // When the host is alone again, the countdown stops, timer goes back to 15 and the
                // room shows "Waiting Users".
                if (myserver && PhotonNetwork.otherPlayers.Length == 0)
                {
                    StopCoroutine("CountDown");
                    timer = 15;
                    ExitGames.Client.Photon.Hashtable roomProps = new ExitGames.Client.Photon.Hashtable() { { "Timerr", "Waiting Users" } };
                    PhotonNetwork.room.SetCustomProperties(roomProps);
                }

            }
        }
    }

    private void OnCreatedRoom()
    {
        // The room creator becomes host, with 15 seconds on the countdown.
        myserver = true;
        timer = 15;
    }

    /// <summary>
    /// Resets room state but stays in the current scene, unlike AdCallback, which loads Lobby.
    /// </summary>
    public void LeaveRoom()
    {
        StopAllCoroutines();
        PhotonNetwork.LeaveRoom();
        AllPlayers.Clear();
        myserver = false;
        UIManager.instance.CloseRoomPanel();
    }

    public void BackLobby()
    {
        AdCallback();
    }

    /// <summary>
    /// Finds and destroys the manager object by name, leaves the room and loads Lobby. BackLobby
    /// and OnApplicationPause both come here.
    /// </summary>
    public void AdCallback()
    {

        Destroy(GameObject.Find("NetworkManager"));
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LoadLevel("Lobby");
        AllPlayers.Clear();
        myserver = false;
    }

    public void CreatePlayer(Vector3 spawnPos)
    {
        // Network-instantiates the "Ball" prefab, owned by this client, in group 0.
        PhotonNetwork.Instantiate("Ball", spawnPos, Quaternion.identity, 0);
    }


    /// <summary>
    /// Zeroes every UI room entry, then adds the player counts of all listed rooms into the first
    /// one. For example, rooms with 2 and 3 players give 5.
    /// </summary>
    private void OnReceivedRoomListUpdate()
    {
        foreach (UIManager.Room room in UIManager.instance.Rooms)
        {
            room.PlayerCount = 0;
        }
        RoomInfo[] ri = PhotonNetwork.GetRoomList();
        foreach (RoomInfo room in ri)
        {
            UIManager.instance.Rooms[0].PlayerCount += room.PlayerCount;
        }
        UIManager.instance.UpdateUserCount();

    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Pausing while disconnected, while disconnecting, or during a game sends the player back
        // to Lobby.
        if (pauseStatus == true)
        {
            if ((PhotonNetwork.connectionState == ConnectionState.Disconnected
                || PhotonNetwork.connectionState == ConnectionState.Disconnecting)
                || GameManager.instance != null)
            {
                AdCallback();
            }
        }
    }







}
