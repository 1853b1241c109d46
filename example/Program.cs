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
        while ((line = Console.ReadLine()) != null)
        {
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
        Wait(0.1f);
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
        {
            EngineHost.Frame();
        }
    }

    public static void Run(string line)
    {
        string[] w = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (w.FirstOrDefault())
        {
            case "show":
                Show();
                break;
            case "type":
                var field = Find(w[1]).GetComponent<InputField>();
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
                Wait(2 * Time.deltaTime);
                break;
            case "wait":
                Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                break;
            case "pause":
                EngineHost.Broadcast("OnApplicationPause", true);
                break;
            case "room":
                PhotonServer.RemoteRoom(w[1], new Hashtable { { "Timerr", "Waiting Users" }, { "Version", "0.2" } });
                break;
            case "join":
                PhotonServer.RemoteJoin(w[1], new Hashtable { { "UserINF", JsonFx.Json.JsonWriter.Serialize(new UIManager.UserINF()) } });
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
            case null:
                break;
            default:
                Console.WriteLine("unknown command: " + w[0]);
                break;
        }
    }

    static GameObject Find(string path)
    {
        return GameObject.Find(path) ?? throw new ArgumentException("nothing active at " + path);
    }

    static PointerEventData At(string xy)
    {
        float[] p = xy.Split(' ').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
        return new PointerEventData { position = new Vector2(p[0], p[1]) };
    }

    // A tap, press, drag or release reaches the handlers of that kind on the object, as the event system sends it.
    static void Tap<T>(string path, Action<T> send)
    {
        foreach (var handler in Find(path).GetComponents<T>().Where(h => (h as Behaviour).isActiveAndEnabled))
        {
            send(handler);
        }
    }

    // NAME's ball, or this player's ("me"), touches a Block.
    static void Hit(string name)
    {
        var ball = GameObject.FindGameObjectsWithTag("Player").FirstOrDefault(b => name == "me" ? b.GetPhotonView().isMine : b.GetPhotonView().owner.NickName == name);
        var block = GameObject.FindGameObjectsWithTag("Block").FirstOrDefault();
        if (ball == null || block == null)
        {
            Console.WriteLine("nothing to hit");
            return;
        }
        EngineHost.Collide(ball, block, ball.transform.position + new Vector3(0, -0.5f, 0));
    }

    static void Show()
    {
        foreach (var go in EngineHost.objects.Where(o => o.activeInHierarchy))
        {
            var parts = new List<string>();
            var text = go.GetComponent<Text>();
            var input = go.GetComponent<InputField>();
            var button = go.GetComponent<Button>();
            var image = go.GetComponent<Image>();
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
                parts.Add("image " + (image.sprite == null ? "none" : image.sprite.name) + (image.fillAmount < 1 ? " fill " + image.fillAmount.ToString("0.00") : ""));
            }
            if (parts.Count > 0)
            {
                Console.WriteLine(PathOf(go.transform) + ": " + string.Join(", ", parts));
            }
        }
    }

    static string PathOf(Transform t)
    {
        return t.parent == null ? t.gameObject.name : PathOf(t.parent) + "/" + t.gameObject.name;
    }
}
