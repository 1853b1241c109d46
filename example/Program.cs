/*
 * Main builds the Lobby scene through Start, then reads standard input to its end and hands each
 * line to Run. Run splits the line into a command, a path or name, and the rest, and acts on it.
 * UI commands find an active object by its slash path and call its handlers or input events
 * directly. Network commands go to PhotonServer as another player's doing, with names turned into
 * players and balls by PlayerOf and BallOf. The "key" and "wait" commands advance time through
 * Wait, which steps EngineHost one frame at a time, and Show prints what the active objects
 * display.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The start: plays Unity's part. It registers the scenes, loads "Lobby", runs the frame loop and turns the commands
// typed on standard input, one a line, into taps, keys, time and the other players' moves (see README.md).
public static class Program
{
    public static void Main()
    {
        Start();
        string line;
        // ReadLine gives null at the end of input, which ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            // A failing command only prints its message, and the loop goes on with the next line,
            // so one bad line does not stop a script.
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
    }

    public static void Start()
    {
        Scenes.Register();
        EngineHost.LoadScene("Lobby");
        // Lets the newly loaded scene run its first frames before any command arrives.
        Wait(0.1f);
    }

    public static void Wait(float seconds)
    {
        // The frame count is seconds divided by deltaTime, rounded to the nearest whole number.
        // With a deltaTime of 0.02, 0.1 seconds gives 5 frames, and a wait under half a frame
        // gives none.
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            EngineHost.Frame();
        }
    }

    public static void Run(string line)
    {
        // At most three parts are made, so the last keeps its inner spaces. "type Login/Name hello
        // world" gives the text "hello world", and "down Path 10 20" gives "10 20" for At to
        // split. Because of this, a path cannot hold a space. A blank line gives an empty array,
        // whose FirstOrDefault is null.
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case "show":
                Show();
                break;
            case "type":
                var field = Find(w[1]).GetComponent<InputField>();
                // With no third part, the field is cleared. Firing onEndEdit afterwards runs the
                // listeners as if the user had finished editing.
                field.text = w.Length > 2 ? w[2] : "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "click":
                Tap<IPointerClickHandler>(w[1], h => h.OnPointerClick(new PointerEventData()));
                break;
            case "down":
                Tap<IPointerDownHandler>(w[1], h => h.OnPointerDown(At(w[2])));
                break;
            case "drag":
                Tap<IDragHandler>(w[1], h => h.OnDrag(At(w[2])));
                break;
            case "up":
                Tap<IPointerUpHandler>(w[1], h => h.OnPointerUp(new PointerEventData()));
                break;
            case "key":
                Input.Press(Enum.Parse<KeyCode>(w[1], true));
                // 2 * deltaTime divided by deltaTime rounds to exactly two frames, so the pressed
                // key is seen by the frames that follow.
                Wait(2 * Time.deltaTime);
                break;
            case "wait":
                // Invariant culture makes "0.5" parse the same whatever the machine's locale.
                Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "pause":
                EngineHost.Broadcast("OnApplicationPause", true);
                break;
            case "room":
                // The new room starts with its Timerr property at "Waiting Users" and its Version
                // at "0.2", and its creator carries the same default user properties as a joining
                // player.
                PhotonServer.RemoteRoom(w[1], new Hashtable { { "Timerr", "Waiting Users" }, { "Version", "0.2" } }, UserProperties());
                break;
            case "join":
                PhotonServer.RemoteJoin(w[1], UserProperties());
                break;
            case "leave":
                PhotonServer.RemoteLeave(w[1]);
                break;
            case "spawn":
                PhotonServer.RemoteInstantiate(w[1], "Ball");
                break;
            case "hit":
                Hit(w[1]);
                break;
            case "timer":
                // Sets the property on the room this client is in. With no room, this throws, and
                // Main prints the error.
                PhotonNetwork.room.SetCustomProperties(new Hashtable { { "Timerr", w[1] } });
                break;
            case "rpc":
                // The third part holds the method name and then its arguments. Each argument goes
                // through PlayerOf, so arguments can only be player names or "me", and they are
                // passed as PhotonPlayer objects.
                string[] call = w[2].Split(' ');
                PhotonServer.RemoteRpc(BallOf(w[1]).GetPhotonView().viewID, call[0], call.Skip(1).Select(PlayerOf).ToArray<object>());
                break;
            case "sync":
                // At is used here only to parse the two numbers into a point.
                Sync(w[1], At(w[2]).position);
                break;
            case "server":
                PhotonServer.SetDown(w[1] == "down");
                break;
            case "score":
                PlayerOf(w[1]).SetScore(int.Parse(w[2]));
                break;
            // Unlike Find, this search covers inactive objects too, so it can switch on something
            // hidden. The path is matched against PathOf.
            case "enable":
                (EngineHost.objects.FirstOrDefault(o => PathOf(o.transform) == w[1]) ?? throw new ArgumentException("nothing at " + w[1])).SetActive(true);
                break;
            case null:
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    static GameObject Find(string path)
    {
        // GameObject.Find only sees active objects, so a hidden panel's children give this error.
        return GameObject.Find(path) ?? throw new ArgumentException("nothing active at " + path);
    }

    static PointerEventData At(string xy)
    {
        // Needs two numbers separated by a single space. With fewer, p[1] throws, and Main reports
        // it.
        float[] p = xy.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new PointerEventData { position = new Vector2(p[0], p[1]) };
    }

    // A tap, press, drag or release reaches the handlers of that kind on the object, as the event system sends it.
    static void Tap<T>(string path, Action<T> send)
    {
        // Handlers on disabled behaviours, or on an inactive object, are skipped, matching what a
        // real event system would reach.
        foreach (var handler in Find(path).GetComponents<T>().Where(h => (h as Behaviour).isActiveAndEnabled))
        {
            send(handler);
        }
    }

    // The player properties that another player's client shares before it makes or joins a room.
    static Hashtable UserProperties()
    {
        // Serializes a fresh, default UserINF, so every remote player looks the same apart from
        // its name.
        return new Hashtable { { "UserINF", JsonFx.Json.JsonWriter.Serialize(new UIManager.UserINF()) } };
    }

    static PhotonPlayer PlayerOf(string name)
    {
        // The conditional binds looser than ??, so "me" always gives the local player. Any other
        // name goes to PhotonServer.Player and throws when that returns null.
        return name == "me" ? PhotonNetwork.player : PhotonServer.Player(name) ?? throw new ArgumentException("no player " + name);
    }

    // NAME's ball, or this player's ("me").
    public static GameObject BallOf(string name)
    {
        var owner = PlayerOf(name);
        // A ball is matched by the owner of its PhotonView, among the active objects tagged
        // Player; the first match wins.
        return GameObject.FindGameObjectsWithTag("Player").FirstOrDefault(b => b.GetPhotonView().owner == owner) ?? throw new ArgumentException("no ball of " + name);
    }

    // NAME's ball touches a Block.
    static void Hit(string name)
    {
        var ball = BallOf(name);
        var block = GameObject.FindGameObjectsWithTag("Block").FirstOrDefault() ?? throw new ArgumentException("no Block");
        // The contact point is half a unit below the ball's centre. Only the first Block found is
        // used.
        EngineHost.Collide(ball, block, ball.transform.position + new Vector3(0, -0.5f, 0));
    }

    // NAME's view sync arrives: on the creator, NAME's joystick direction; on a joined player, the creator's
    // positions, where NAME's ball is at the point and the others stay where they were sent.
    static void Sync(string name, Vector2 point)
    {
        int viewID = BallOf(name).GetPhotonView().viewID;
        // The creator (myserver) receives a remote player's joystick direction as the raw point. A
        // joined player instead receives a JSON array of PosData, sent through the view of the
        // ball belonging to the player whose name matches the room's name.
        if (NetworkManager.instance.myserver)
        {
            PhotonServer.RemoteSerialize(viewID, point);
            return;
        }
        var positions = new[] { new Senkron.PosData { I = viewID, x = point.x, y = point.y } };
        PhotonServer.RemoteSerialize(BallOf(PhotonNetwork.room.Name).GetPhotonView().viewID, JsonFx.Json.JsonWriter.Serialize(positions));
    }

    static void Show()
    {
        // Objects are visited in EngineHost.objects order, and any that are inactive anywhere up
        // their hierarchy are skipped.
        foreach (var go in EngineHost.objects.Where(o => o.activeInHierarchy))
        {
            var parts = new List<string>();
            var text = go.GetComponent<Text>();
            var input = go.GetComponent<InputField>();
            var button = go.GetComponent<Button>();
            var image = go.GetComponent<Image>();
            var sprite = go.GetComponent<SpriteRenderer>();
            if (text != null)
            {
                parts.Add("\"" + text.text + "\"");
            }
            if (input != null)
            {
                parts.Add("input \"" + input.text + "\"");
            }
            if (button != null)
            {
                parts.Add(button.interactable ? "button" : "button (off)");
            }
            if (image != null)
            {
                // The fill is shown only when it is below 1, to two decimals.
                parts.Add("image " + (image.sprite == null ? "none" : image.sprite.name) + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00") : ""));
            }
            if (sprite != null && sprite.enabled)
            {
                parts.Add("sprite " + (sprite.sprite == null ? "none" : sprite.sprite.name) + " at " + go.transform.position.x.ToString("0.00", CultureInfo.InvariantCulture) + " " + go.transform.position.y.ToString("0.00", CultureInfo.InvariantCulture));
            }
            // Objects with none of these components print nothing.
            if (parts.Count > 0)
            {
                Console.WriteLine(PathOf(go.transform) + ": " + string.Join(", ", parts));
            }
        }
    }

    static string PathOf(Transform t)
    {
        // Recursion builds the full path from the top root, for example "Canvas/Lobby/Main/Play",
        // the same form that Find and the "enable" command take.
        return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
    }
}
