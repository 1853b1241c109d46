using System;
using System.IO;
using System.Linq;
using Heyzap;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game from the start as the example runs it, with its own PlayerPrefs, nothing left of another
// test, and no ad server (a closed port on this machine) unless it serves one.
public abstract class Play : IDisposable
{
    static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs.json");
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected Play()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs);
        Environment.SetEnvironmentVariable("ADS_EXAMPLE_ADDRESS", "127.0.0.1:9");
        File.Delete(Prefs);
        Restart();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    // Quits the game; PlayerPrefs stay. The next Program.Start() is the next run.
    protected static void Restart()
    {
        EngineHost.Reset();
        PhotonServer.Reset();
        HZIncentivizedAd.available = false;
        HZBannerAd.shownAt = null;
        Senkron.UsersTransforms = new Senkron.PosData[4];
        CollisionManager.LeftedPlayer = 0;
        MoveJoystick.direction = Vector2.zero;
    }

    protected string Log
    {
        get { return log.ToString(); }
    }

    protected static void Run(params string[] lines)
    {
        foreach (var line in lines)
        {
            Program.Run(line);
        }
    }

    protected static bool Shown(string path)
    {
        return GameObject.Find(path) != null;
    }

    protected static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    protected static UIManager.UserINF User
    {
        get { return UIManager.instance.User; }
    }

    protected static void SavedUser(int xp, int cash = 100)
    {
        PlayerPrefs.SetInt("FirstLogin", 1);
        PlayerPrefs.SetInt("has50coin", 2);
        PlayerPrefs.SetString("UserINF", JsonFx.Json.JsonWriter.Serialize(new UIManager.UserINF { xp = xp, Cash = cash }));
    }

    protected static void Login()
    {
        Program.Start();
        Run("click Canvas/Login/Login", "wait 0.1");
    }

    // This player makes a room, the others join, the countdown loads Game, their balls appear and the round starts.
    protected static void Match(params string[] others)
    {
        Login();
        Run("click Canvas/Lobby/Main/Play", "wait 0.1");
        foreach (var other in others)
        {
            Run("join " + other);
        }
        Run("wait 16");
        foreach (var other in others)
        {
            Run("spawn " + other);
        }
        Run("wait 4.5");
    }

    // This player joins the room that CREATOR made, and the game starts on the creator's word.
    protected static void JoinMatchOf(string creator)
    {
        Login();
        Run("room " + creator, "wait 0.1", "click Canvas/Lobby/Main/Play", "wait 0.1", "timer 0", "wait 0.1", "spawn " + creator, "wait 0.2");
    }

    protected static bool Sent(string method)
    {
        return PhotonServer.rpcs.Any(r => r.method == method && r.target == PhotonTargets.Others);
    }
}
