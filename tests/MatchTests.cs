/*
 * Checks matchmaking and the match: quick play, the room panel and countdown, spawning, controls,
 * rounds, scores, XP and leaving. Run commands such as room, join, leave, timer, sync, rpc, hit,
 * score and spawn give other players' and rooms' actions, and click, down, up and wait give input
 * and time. Results are read from PhotonNetwork, PhotonServer, NetworkManager, XpManager and the
 * UI. Match puts this player in a game as the room's server, and JoinMatchOf as a joined player,
 * so several tests come in pairs seen from each side.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests : Play
{
    [Fact]
    public void QuickPlayCreatesARoomWhenNoneFits()
    {
        Login();
        // A room with version 0.1 and a closed room are both passed over, so Play creates a new
        // room with four places and version 0.2 and makes this player its server.
        PhotonServer.RemoteRoom("old", new Hashtable { { "Timerr", "Waiting Users" }, { "Version", "0.1" } }, new Hashtable());
        Run("room closed", "wait 0.1");
        PhotonServer.rooms[1].IsOpen = false;
        Run("click Canvas/Lobby/Main/Play");
        // While the room is being created the button reads Creating Game and is off; once in the
        // room it reads QUICK PLAY again.
        Assert.Equal("Creating Game", Text("Canvas/Lobby/Main/Play/Text"));
        Assert.False(UIManager.instance.PlayButton.interactable);
        Run("wait 0.1");
        Assert.Equal(PhotonNetwork.player, PhotonNetwork.room.players.Single());
        Assert.Equal(4, PhotonNetwork.room.MaxPlayers);
        Assert.Equal("Waiting Users", PhotonNetwork.room.CustomProperties["Timerr"]);
        Assert.Equal("0.2", PhotonNetwork.room.CustomProperties["Version"]);
        Assert.True(NetworkManager.instance.myserver);
        Assert.Equal("QUICK PLAY", UIManager.instance.PlayButtonText.text);
    }

    [Fact]
    public void QuickPlayJoinsAnOpenRoomAndTriesAgainWhenTheJoinFails()
    {
        Login();
        Run("room bob", "wait 0.1", "click Canvas/Lobby/Main/Play", "wait 0.1");
        Assert.Equal("bob", PhotonNetwork.room.Name);
        Assert.False(NetworkManager.instance.myserver);
        Run("click Canvas/Lobby/Room/Leave", "wait 0.1", "click Canvas/Lobby/Main/Play");
        // Closing the other room after Play is clicked makes the join fail, and the retry creates
        // a room of its own.
        PhotonServer.rooms[0].IsOpen = false;
        Run("wait 0.1");
        Assert.NotEqual("bob", PhotonNetwork.room.Name);
        Assert.True(NetworkManager.instance.myserver);
    }

    [Fact]
    public void QuickPlayReconnectsFirstAndGivesUpAfterTenSeconds()
    {
        Login();
        // A drop and return of the server before Play still ends in a room.
        Run("server down", "server up", "click Canvas/Lobby/Main/Play", "wait 0.2");
        Assert.NotNull(PhotonNetwork.room);
        Run("click Canvas/Lobby/Room/Leave", "wait 0.1", "server down");
        var lobby = UIManager.instance;
        // With the server down, the lobby's UIManager is the same after 9.5 seconds and has been
        // replaced after 10.5, so quick play gives up between the two.
        Run("click Canvas/Lobby/Main/Play", "wait 9.5");
        Assert.Same(lobby, UIManager.instance);
        Run("wait 1");
        Assert.NotSame(lobby, UIManager.instance);
    }

    [Fact]
    public void RoomPanelListsPlayersAndClosesWhenTheCreatorLeaves()
    {
        Login();
        // Slots fill in join order: this player first, carl third, the fourth empty.
        Run("click Canvas/Lobby/Main/Play", "wait 0.1", "join bob", "join carl", "wait 0.2");
        Assert.Equal(PhotonNetwork.player.NickName, Text("Canvas/Lobby/Room/Player1/Name"));
        Assert.Equal("carl", Text("Canvas/Lobby/Room/Player3/Name"));
        Assert.Equal("Classic", UIManager.instance.RoomUsers[2].Logo.sprite.name);
        Assert.Equal("", Text("Canvas/Lobby/Room/Player4/Name"));
        // Players who leave empty their slots; Leave then returns to Main with no room.
        Run("leave carl", "leave bob", "wait 0.2");
        Assert.Equal("", Text("Canvas/Lobby/Room/Player3/Name"));
        Run("click Canvas/Lobby/Room/Leave");
        Assert.True(Shown("Canvas/Lobby/Main"));
        Assert.Null(PhotonNetwork.room);

        // In a room joined from another creator, that creator leaving closes the room and shows
        // Main.
        Run("wait 0.1", "room dan", "wait 0.1", "click Canvas/Lobby/Main/Play", "wait 0.1");
        Assert.True(Shown("Canvas/Lobby/Room"));
        Run("leave dan", "wait 0.1");
        Assert.Null(PhotonNetwork.room);
        Assert.True(Shown("Canvas/Lobby/Main"));
    }

    [Fact]
    public void CountdownStartsWithTheSecondPlayerAndLoadsTheGame()
    {
        Login();
        // One second after the second player joins, the timer shows 14; a leave back to one player
        // shows Waiting Users.
        Run("click Canvas/Lobby/Main/Play", "wait 0.1", "join bob", "wait 1.1");
        Assert.Equal("14", Text("Canvas/Lobby/Room/Timer"));
        Run("leave bob", "wait 0.1");
        Assert.Equal("Waiting Users", Text("Canvas/Lobby/Room/Timer"));
        // With the room full at four, the game loads between 3.9 and 4.1 seconds later and the
        // room is closed.
        Run("join bob", "join carl", "join dan", "wait 3.9");
        Assert.Equal("Lobby", SceneManagerHelper.ActiveSceneName);
        Run("wait 0.2");
        Assert.Equal("Game", SceneManagerHelper.ActiveSceneName);
        Assert.False(PhotonNetwork.room.IsOpen);
    }

    [Fact]
    public void AJoinedPlayerLoadsTheGameWhenTheTimerReachesZero()
    {
        Login();
        // The joined player shows the room's timer value and sits in the second slot; timer 0
        // loads the game.
        Run("room bob", "wait 0.1", "click Canvas/Lobby/Main/Play", "wait 0.1", "timer 5", "wait 0.1");
        Assert.Equal("5", Text("Canvas/Lobby/Room/Timer"));
        Assert.Equal("Classic", UIManager.instance.RoomUsers[0].Logo.sprite.name);
        Assert.Equal(PhotonNetwork.player.NickName, Text("Canvas/Lobby/Room/Player2/Name"));
        Run("timer 0", "wait 0.1");
        Assert.Equal("Game", SceneManagerHelper.ActiveSceneName);
    }

    [Fact]
    public void OnlineCountComesFromTheRoomListRaisedToAHundred()
    {
        Login();
        Run("room bob", "wait 0.1");
        // One room gives a count from 100 to 129; with 100 rooms it is exactly 100.
        Assert.Matches("^1[0-2][0-9] Online$", Text("Canvas/Lobby/Main/Online"));
        for (int i = 1; i < 100; i++)
        {
            Run("room p" + i);
        }
        Run("wait 0.1");
        Assert.Equal("100 Online", Text("Canvas/Lobby/Main/Online"));
    }

    [Fact]
    public void GameStartPutsNamedBallsOnDistinctSpawnsAndReleasesThemAfterFourSeconds()
    {
        Login();
        // After 16 seconds the game has started: both balls stand on different Respawn points with
        // names and sprites, and they stay Kinematic until four more seconds pass.
        Run("click Canvas/Lobby/Main/Play", "wait 0.1", "join bob", "wait 16", "spawn bob", "wait 0.5");
        var balls = GameObject.FindGameObjectsWithTag("Player");
        var spawns = GameObject.FindGameObjectsWithTag("Respawn").Select(s => s.transform.position).ToList();
        Assert.Equal(2, balls.Length);
        Assert.All(balls, b => Assert.Contains(b.transform.position, spawns));
        Assert.NotEqual(balls[0].transform.position, balls[1].transform.position);
        Assert.Equal("bob", Program.BallOf("bob").transform.Find("Canvas/Text").GetComponent<Text>().text);
        Assert.Equal("Classic", Program.BallOf("bob").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(RigidbodyType2D.Kinematic, Program.BallOf("bob").GetComponent<Rigidbody2D>().bodyType);
        Run("wait 4");
        Assert.Equal(RigidbodyType2D.Dynamic, Program.BallOf("bob").GetComponent<Rigidbody2D>().bodyType);
    }

    [Fact]
    public void OnTheCreatorTheJoystickKeysAndViewSyncMoveTheBalls()
    {
        Match("bob");
        var me = NetworkManager.instance.MyPlayer.PlayerGO;
        var body = me.GetComponent<Rigidbody2D>();
        float x = me.transform.position.x;
        // A press at 300,100 gives direction (1, 0) and puts the knob at (150, 100, 0); half a
        // second later the ball has moved right.
        Run("down GameUI/Controls/Joystick 300 100");
        Assert.Equal(new Vector2(1, 0), MoveJoystick.direction);
        Assert.Equal(new Vector3(150, 100, 0), GameObject.Find("GameUI/Controls/Joystick/Knob").transform.position);
        Run("wait 0.5", "up GameUI/Controls/Joystick");
        Assert.True(me.transform.position.x > x);

        var bob = Program.BallOf("bob");
        float bobX = bob.transform.position.x;
        // A sync moves the other ball left, and this player's view writes a position entry for it
        // within 0.1 of where the ball is.
        Run("sync bob -1 0", "wait 0.5");
        Assert.True(bob.transform.position.x < bobX);
        var sent = JsonFx.Json.JsonReader.Deserialize<Senkron.PosData[]>((string)PhotonServer.written[me.GetPhotonView().viewID][0]);
        Assert.Contains(sent, p => p != null && p.I == bob.GetPhotonView().viewID && Math.Abs(p.x - bob.transform.position.x) < 0.1);

        // Space makes the body's mass 6 for one frame, then 1 again.
        Input.Press(KeyCode.Space);
        EngineHost.Frame();
        Assert.Equal(6, body.mass);
        EngineHost.Frame();
        Assert.Equal(1, body.mass);

        float vy = body.velocity.y;
        // Without a contact, the upward push adds under 1 to vertical speed in a frame; after a
        // contact with a RigidObje-tagged object is reported below the ball, it adds more than 3
        // within 0.6 seconds.
        Run("down GameUI/Controls/Joystick 100 150");
        EngineHost.Frame();
        Assert.True(body.velocity.y - vy < 1);
        EngineHost.Collide(me, GameObject.FindGameObjectsWithTag("RigidObje")[0], me.transform.position + new Vector3(0, -0.5f, 0));
        vy = body.velocity.y;
        Run("wait 0.6");
        Assert.True(body.velocity.y - vy > 3);
    }

    [Fact]
    public void OnAJoinedPlayerTheJoystickIsSentAndTheBallsGlideToTheCreatorsPositions()
    {
        JoinMatchOf("bob");
        var bob = Program.BallOf("bob");
        // On a joined player, the joystick's direction (0, -1) is written by the player's view,
        // and a sync brings the other ball to 2,1 within half a second.
        Run("down GameUI/Controls/Joystick 100 50", "wait 0.1");
        Assert.Equal(new Vector2(0, -1), PhotonServer.written[NetworkManager.instance.MyPlayer.PlayerView.viewID][0]);
        Run("sync bob 2 1", "wait 0.5");
        Assert.Equal(2, bob.transform.position.x, 1);
        Assert.Equal(1, bob.transform.position.y, 1);
    }

    [Fact]
    public void HeavyButtonShowsMassAndTellsTheOthers()
    {
        Match("bob");
        var mass = NetworkManager.instance.MyPlayer.PlayerGO.transform.Find("Mass").gameObject;
        // Holding Heavy shows the Mass child and sends GetHeavy, and releasing it hides the child
        // and sends GetNormal; a GetHeavy from the other player shows that ball's Mass and sets
        // its mass to 4.
        Run("down GameUI/Controls/Heavy 0 0");
        Assert.True(mass.activeSelf);
        Assert.True(Sent("GetHeavy"));
        Run("up GameUI/Controls/Heavy");
        Assert.False(mass.activeSelf);
        Assert.True(Sent("GetNormal"));

        var bob = Program.BallOf("bob");
        Run("rpc bob GetHeavy", "wait 0.1");
        Assert.True(bob.transform.Find("Mass").gameObject.activeSelf);
        Assert.Equal(4, bob.GetComponent<Rigidbody2D>().mass);
    }

    [Fact]
    public void SevenRoundsOnThreeMapsEndOnTheFinishScreen()
    {
        Match("bob");
        var maps = new HashSet<string>();
        // Each round, the parent of the first Block names the map; every hit scores a point for
        // this player, hides the other ball and shows ScoreBack for 4.5 seconds.
        for (int round = 1; round <= 7; round++)
        {
            maps.Add(GameObject.FindGameObjectsWithTag("Block")[0].transform.parent.gameObject.name);
            Run("hit bob");
            Assert.False(Program.BallOf("bob").GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(round, PhotonNetwork.player.GetScore());
            Assert.True(Shown("GameUI/ScoreBack"));
            Run("wait 4.5");
        }
        // Seven rounds use three maps and end on the score screen at 7 to 0, with this player as
        // the winner and 85 XP to add.
        Assert.Equal(3, maps.Count);
        Assert.True(Shown("GameUI/Score/Back"));
        Assert.Equal(PhotonNetwork.player.NickName + " 7", Text("GameUI/Score/Player1"));
        Assert.Equal("bob 0", Text("GameUI/Score/Player2"));
        Assert.Equal(PhotonNetwork.player.NickName, Text("GameUI/Score/Winner/Name"));
        Assert.Equal(85, XpManager.instance.xpToAdd);
        Assert.True(Sent("GetDieInfo") && Sent("GetStart") && Sent("GetNewGame"));
    }

    [Fact]
    public void AJoinedPlayerGetsTheRoundsFromTheCreator()
    {
        JoinMatchOf("bob");
        var me = NetworkManager.instance.MyPlayer.PlayerGO;
        // GetDieInfo hides this player's ball and GetStart names the winner; 4.2 seconds later the
        // ball shows again and ScoreBack is hidden.
        Run("rpc me GetDieInfo", "rpc bob GetStart bob", "wait 0.1");
        Assert.False(me.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal("bob", Text("GameUI/Score/Winner/Name"));
        Run("wait 4.2");
        Assert.True(me.GetComponent<SpriteRenderer>().enabled);
        Assert.False(Shown("GameUI/ScoreBack"));

        Run("score bob 1", "rpc bob GetStart bob", "wait 0.1");
        Assert.Equal("bob 1", Text("GameUI/Score/Player1"));
        // GetNewGame with this player on 3 points shows the final screen and sets 65 XP to add.
        Run("score me 3", "rpc bob GetNewGame me", "wait 0.1");
        Assert.True(Shown("GameUI/Score/Back"));
        Assert.Equal(65, XpManager.instance.xpToAdd);
    }

    [Fact]
    public void TheCreatorLeavingSendsAJoinedPlayerBackWithXp()
    {
        JoinMatchOf("bob");
        // With this player on 2 points, the creator leaving loads the lobby with 10 XP to add.
        Run("score me 2", "leave bob", "wait 0.1");
        Assert.Equal("Lobby", SceneManagerHelper.ActiveSceneName);
        Assert.Equal(10, XpManager.instance.xpToAdd);
    }

    [Fact]
    public void OthersLeavingFreeTheirEntriesAndTheLastEndsTheGame()
    {
        Match("bob", "carl");
        // When carl leaves, its player entry and synced position are removed; the game goes on
        // until the last other player leaves.
        int carl = Program.BallOf("carl").GetPhotonView().viewID;
        Run("leave carl", "wait 0.1");
        Assert.Equal(2, NetworkManager.instance.AllPlayers.Count);
        Assert.DoesNotContain(Senkron.UsersTransforms, p => p != null && p.I == carl);
        Assert.Equal("Game", SceneManagerHelper.ActiveSceneName);
        Run("leave bob", "wait 0.1");
        Assert.Equal("Lobby", SceneManagerHelper.ActiveSceneName);
    }

    [Fact]
    public void BackToTheLobbyAddsTheEarnedXpAndShowsTheNewLevel()
    {
        // From 90 XP, a game with no score set earns 50, or 100 if doubled. Declining the double
        // gives 140 XP: level 1 is reached, the next reward is at level 5, and 60 coins bring the
        // cash to 160. The level text moves from 0 to 1 after about two seconds and then shows 40
        // of 120.
        SavedUser(90);
        JoinMatchOf("bob");
        Run("rpc bob GetNewGame me", "wait 0.1", "click GameUI/Score/Back", "wait 0.1");
        Assert.Null(PhotonNetwork.room);
        Assert.Equal("+50XP", Text("Canvas/EarnedXp/Earned"));
        Assert.Equal("+100", Text("Canvas/EarnedXp/Double/Text"));
        Run("click Canvas/EarnedXp/NoThanks");
        Assert.Equal(140, User.xp);
        Assert.Equal("1", Text("Canvas/NewLevel/Level/Reached"));
        Assert.Equal("5", Text("Canvas/NewLevel/Next/Level"));
        Assert.True(Shown("Canvas/NewLevel/Progress/1"));
        Assert.False(Shown("Canvas/NewLevel/Progress/2"));
        Assert.Equal("60", Text("Canvas/NewLevel/Coins"));
        Assert.Equal(160, User.Cash);
        Assert.Equal("0", UIManager.instance.userLevelTxt.text);
        Run("wait 2.1");
        Assert.Equal("1", UIManager.instance.userLevelTxt.text);
        Assert.Equal("40/120", UIManager.instance.xpProgressText.text);
    }

    [Fact]
    public void PauseInAGameOrWhileDisconnectedReturnsToTheLobby()
    {
        Match("bob");
        // Pause in a game leaves the room and loads the lobby; in the lobby it does nothing while
        // connected, and with the server down it replaces the lobby.
        Run("pause");
        Assert.Equal("Lobby", SceneManagerHelper.ActiveSceneName);
        Assert.Null(PhotonNetwork.room);
        Run("wait 0.1");
        var lobby = UIManager.instance;
        Run("pause");
        Assert.Same(lobby, UIManager.instance);
        Run("server down", "pause");
        Assert.NotSame(lobby, UIManager.instance);
    }

    [Fact]
    public void TakeServerMakesThisPlayerTheServer()
    {
        JoinMatchOf("bob");
        Assert.Null(NetworkManager.instance.MyPlayer.PlayerGO.GetComponent<Rigidbody2D>());
        // Enabling TakeServer makes this player the server: every ball gets a Rigidbody2D and the
        // player control is enabled.
        Run("enable TakeServer");
        Assert.True(NetworkManager.instance.myserver);
        Assert.All(GameObject.FindGameObjectsWithTag("Player"), b => Assert.NotNull(b.GetComponent<Rigidbody2D>()));
        Assert.True(NetworkManager.instance.MyPlayer.PlayerControl.enabled);
    }
}
