/*
 * Checks the game's advertising. Commands passed to Run give clicks, waits and lobby loads, and
 * results are read from the log text, from the Heyzap fields HZBannerAd.shownAt and
 * HZIncentivizedAd.available, and from User and UI state. The house-ad tests start a local HTTP
 * server over the stubs/ad-server folder, give the game its address through an environment
 * variable, and call Program.Start themselves.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Heyzap;
using UnityEngine;
using Xunit;

public class AdsTests : Play
{
    /// <summary>
    /// Counts every "Interstitial ad shown" line logged so far, so each assertion below compares a
    /// running total.
    /// </summary>
    int Interstitials
    {
        get { return Regex.Matches(Log, "Interstitial ad shown").Count; }
    }

    /// <summary>
    /// Loading the Lobby scene and then letting 0.1 seconds pass lets the scene's scripts run after
    /// the load, which is when an interstitial may show.
    /// </summary>
    static void LobbyOpensAgain()
    {
        Application.LoadLevel("Lobby");
        Run("wait 0.1");
    }

    [Fact]
    public void InterstitialsWaitFiftySecondsThenComeWhenTheLobbyOpensAgain()
    {
        Login();
        LobbyOpensAgain();
        Assert.Equal(0, Interstitials);
        // Fifty seconds pass after login, yet the count stays 0 until the lobby opens again, and
        // then one ad shows; opening the lobby again at once shows no second ad.
        Run("wait 50");
        Assert.Equal(0, Interstitials);
        LobbyOpensAgain();
        Assert.Equal(1, Interstitials);
        LobbyOpensAgain();
        Assert.Equal(1, Interstitials);
        int continued = 0;
        // Calling showAd directly runs the continue callback once; the ads shown later leave that
        // counter at 1.
        adController.current.showAd(() => continued++);
        Assert.Equal(1, continued);
        Run("wait 180");
        // With IsNoAds set, opening the lobby after 180 seconds shows nothing; once it is cleared,
        // the next opening shows the second ad.
        Items.IsNoAds = true;
        LobbyOpensAgain();
        Assert.Equal(1, Interstitials);
        Items.IsNoAds = false;
        LobbyOpensAgain();
        Assert.Equal(2, Interstitials);
        Assert.Equal(1, continued);
    }

    [Fact]
    public void RewardedVideosUnlockACharacterAndGiveFreeCoinsOnlyWhenReady()
    {
        Login();
        Run("click Canvas/Lobby/Main/FreeCoins");
        // Free coins take the cash from the default 100 to 125.
        Assert.Equal(125, User.Cash);
        Assert.True(Shown("Canvas/FreeCoins"));
        // The Gold character is unlocked through the rewarded video and becomes the active one.
        Run("click Canvas/Lobby/Main/Shop", "click Canvas/Lobby/Shop/Characters/Gold/Button");
        Assert.Equal("Active", Text("Canvas/Lobby/Shop/Characters/Gold/Button/Price"));
        Assert.Equal("Gold", UIManager.instance.ActiveIcon.sprite.name);
        Run("click Canvas/Lobby/Shop/Close");
        // With no video available, FreeCoins leaves the cash at 125.
        HZIncentivizedAd.available = false;
        Run("click Canvas/Lobby/Main/FreeCoins");
        Assert.Equal(125, User.Cash);
    }

    [Fact]
    public void ARewardedVideoDoublesTheEarnedXpAndAFifthLevelEquipsItsSkin()
    {
        // 650 saved XP plus the doubled reward gives the asserted 750, so the doubled gain is 100.
        SavedUser(650);
        Login();
        XpManager.instance.CalculateEarnedXp(0, true);
        LobbyOpensAgain();
        Run("click Canvas/EarnedXp/Double");
        Assert.Equal(750, User.xp);
        Assert.True(Shown("Canvas/NewLevel/Skin"));
        Assert.Equal("skin1", UIManager.instance.unlockedSkinImage.sprite.name);
        Assert.Equal("skin2", UIManager.instance.nextSkinImage.sprite.name);
        Assert.Equal("10", Text("Canvas/NewLevel/Next/Level"));
        Assert.Equal("skin1", UIManager.instance.ActiveIcon.sprite.name);
    }

    [Fact]
    public void BannerShowsAtTheBottomWhileLookingForAGameAndHidesInIt()
    {
        Login();
        Run("click Canvas/Lobby/Main/Play");
        // Play shows the banner at the bottom; after the other player joins and 16 seconds pass,
        // shownAt is null again.
        Assert.Equal("bottom", HZBannerAd.shownAt);
        Run("wait 0.1", "join bob", "wait 16");
        Assert.Null(HZBannerAd.shownAt);
    }

    // Serves stubs/ad-server on 127.0.0.1, with another answer in place of index.html if one is given.
    static HttpListener ServeAds(string answer = null)
    {
        // Binding to port 0 lets the system choose a free port, which is read and released for the
        // HTTP server.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binary's folder until it finds one that holds a stubs folder.
        while (!Directory.Exists(Path.Combine(root.FullName, "stubs")))
        {
            root = root.Parent;
        }
        string files = Path.Combine(root.FullName, "stubs", "ad-server");
        var server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        Task.Run(() =>
        {
            // Serves one request at a time until Stop ends the listening.
            while (server.IsListening)
            {
                var context = server.GetContext();
                string file = Path.Combine(files, context.Request.Url.AbsolutePath.TrimStart('/'));
                // The root path gets the given answer when there is one; other paths read files,
                // and a folder path reads its index.html.
                byte[] body = context.Request.Url.AbsolutePath == "/" && answer != null ? Encoding.UTF8.GetBytes(answer)
                    : File.ReadAllBytes(Directory.Exists(file) ? Path.Combine(file, "index.html") : file);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        // The host and port go into ADS_EXAMPLE_ADDRESS for the game before Program.Start is
        // called below.
        Environment.SetEnvironmentVariable("ADS_EXAMPLE_ADDRESS", "127.0.0.1:" + port);
        return server;
    }

    [Fact]
    public void HouseAdShowsItsBannerFittedAndItsIconAndBothOpenTheLink()
    {
        var server = ServeAds();
        Program.Start();
        // The banner picture is sized to 600 by 187.5 once the page has loaded.
        Assert.Equal(new Vector2(600, 187.5f), ((RectTransform)GameObject.Find("HouseAd/Banner/Picture").transform).sizeDelta);
        Assert.Equal("Play Other Game", Text("HouseAd/Icon/Text"));
        Run("click HouseAd/Icon/Picture");
        // Clicking the icon logs an OpenURL line with the link; clicking the banner adds a second
        // line and hides the banner.
        Assert.Contains("OpenURL https://play.example/other-game", Log);
        Run("click HouseAd/Banner/Picture");
        Assert.Equal(2, Regex.Matches(Log, "OpenURL").Count);
        Assert.False(Shown("HouseAd/Banner"));
        // After a restart, the banner's close button alone hides it.
        Restart();
        Program.Start();
        Run("click HouseAd/Banner/Close");
        Assert.False(Shown("HouseAd/Banner"));
        server.Stop();
    }

    [Fact]
    public void NoHouseAdWhenTheAnswerSaysOffOrTheServerIsAway()
    {
        // The answer's flag is "false", so no banner shows; once the server has stopped, neither
        // banner nor icon shows.
        var server = ServeAds("{\"yayinDurum\": \"false\", \"banner\": \"banner.png\", \"url\": \"https://play.example/\"}");
        Program.Start();
        Assert.False(Shown("HouseAd/Banner"));
        server.Stop();
        Restart();
        Program.Start();
        Assert.False(Shown("HouseAd/Banner"));
        Assert.False(Shown("HouseAd/Icon"));
    }

    [Fact]
    public void HeyzapButtonOpensTheMediationTestSuite()
    {
        Login();
        Run("click Canvas/Lobby/Main/HeyzapTest");
        Assert.Contains("Heyzap mediation test suite shown", Log);
    }
}
