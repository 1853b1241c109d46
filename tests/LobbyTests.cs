/*
 * Checks the lobby: start-up with the network connection, login, the saved user in PlayerPrefs,
 * the XP bar, the character and skin shops, and debug keys. Each test calls Program.Start or
 * Login, acts through Run commands and reads UIManager, XpManager, User and PhotonNetwork state.
 * Restart followed by Program.Start begins a new run that keeps what PlayerPrefs holds.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class LobbyTests : Play
{
    [Fact]
    public void StartConnectsReadsXpLimitsAndDrawsProfile()
    {
        Program.Start();
        Assert.True(PhotonNetwork.connectedAndReady);
        // The limits table has 30 entries and starts at 100, which is why the default 1 XP shows
        // as 1/100.
        Assert.Equal(100, XpManager.instance.xpLevelLimits[0]);
        Assert.Equal(30, XpManager.instance.xpLevelLimits.Count);
        Assert.Equal("100", UIManager.instance.CashText.text);
        Assert.Equal("1/100", UIManager.instance.xpProgressText.text);
    }

    [Fact]
    public void LoginNeedsANameAndTheConnection()
    {
        // With the server down, a Guest name of 3 to 5 digits is filled in, but login stays off
        // until the connection is back; an empty name turns it off again.
        Run("server down");
        Program.Start();
        Assert.Matches(new Regex("^Guest[0-9]{3,5}$"), UIManager.instance.Name.text);
        Assert.False(UIManager.instance.LoginButton.interactable);
        Run("server up");
        PhotonNetwork.Reconnect();
        Run("wait 0.1");
        Assert.True(UIManager.instance.LoginButton.interactable);
        Run("type Canvas/Login/Name");
        Assert.False(UIManager.instance.LoginButton.interactable);
        Run("type Canvas/Login/Name ann", "wait 0.1", "click Canvas/Login/Login");
        Assert.Equal("ann", PhotonNetwork.player.NickName);
        Assert.True(Shown("Canvas/Lobby/Main/Play"));
        Assert.False(Shown("Canvas/Login"));

        // Loading the lobby again shows the lobby panel rather than login, and after a restart the
        // chosen name is filled in again.
        Application.LoadLevel("Lobby");
        Assert.True(Shown("Canvas/Lobby"));
        Restart();
        Program.Start();
        Assert.Equal("ann", UIManager.instance.Name.text);
    }

    [Fact]
    public void FirstRunSavesTheDefaultUserAndLaterRunsReadItBack()
    {
        Login();
        // The default user owns icon 0 and has it active, with 100 cash and 1 XP; it is saved as
        // JSON and copied to the player's custom properties.
        Assert.Equal("{\"Icons\":[0],\"iconType\":0,\"ActiveIcon\":0,\"Cash\":100,\"xp\":1}", PlayerPrefs.GetString("UserINF"));
        Assert.Equal(PlayerPrefs.GetString("UserINF"), PhotonNetwork.player.CustomProperties["UserINF"]);
        Assert.Equal("Classic", UIManager.instance.ActiveIcon.sprite.name);
        Assert.Equal(PhotonNetwork.player.NickName, Text("Canvas/Lobby/Profile/Name"));
        User.Cash = 40;
        UIManager.instance.SetCoinVisual();
        Restart();
        Program.Start();
        Assert.Equal("40", UIManager.instance.CashText.text);
        User.Cash = 400;
        UIManager.instance.SetCoinVisual();
        // Setting has50coin to 0 leaves the restored cash at 400.
        PlayerPrefs.SetInt("has50coin", 0);
        Restart();
        Program.Start();
        Assert.Equal("400", UIManager.instance.CashText.text);
    }

    [Fact]
    public void XpBarShowsLevelProgressAndFill()
    {
        // With 250 XP, 100 fills level 1 and 120 fills level 2, which leaves 30 of the next 140:
        // level 2 and a 30/140 fill.
        SavedUser(250);
        Program.Start();
        Assert.Equal("2", UIManager.instance.userLevelTxt.text);
        Assert.Equal("30/140", UIManager.instance.xpProgressText.text);
        Assert.Equal(30f / 140f, UIManager.instance.xpFillImage.fillAmount, 4);
    }

    [Fact]
    public void CharacterShopBuysEquipsAndRefusesWithoutCoins()
    {
        Login();
        Run("click Canvas/Lobby/Main/Shop");
        string tiles = "Canvas/Lobby/Shop/Characters/";
        // Classic is active, Red costs 100, which is all the coins, and Gold is unlocked by video.
        Assert.Equal("Active", Text(tiles + "Classic/Button/Price"));
        Assert.Equal("100", Text(tiles + "Red/Button/Price"));
        Assert.True(Shown(tiles + "Gold/Button/Video"));

        // Buying Red spends the 100 coins, saves iconType 2 with ActiveIcon 1, and copies the JSON
        // to the player.
        Run("click " + tiles + "Red/Button");
        Assert.Equal("0", UIManager.instance.CashText.text);
        Assert.Equal("Active", Text(tiles + "Red/Button/Price"));
        Assert.Equal("Use", Text(tiles + "Classic/Button/Price"));
        Assert.Contains("\"iconType\":2,\"ActiveIcon\":1", PlayerPrefs.GetString("UserINF"));
        Assert.Equal(PlayerPrefs.GetString("UserINF"), PhotonNetwork.player.CustomProperties["UserINF"]);
        Assert.Equal("Red", UIManager.instance.ActiveIcon.sprite.name);

        // With 0 coins, Blue at 250 opens NeedMoreCoins and stays unbought.
        Run("click " + tiles + "Blue/Button");
        Assert.True(Shown("Canvas/NeedMoreCoins"));
        Assert.Equal("250", Text(tiles + "Blue/Button/Price"));

        // Switching back to a character already owned costs nothing.
        Run("click " + tiles + "Classic/Button");
        Assert.Equal("0", UIManager.instance.CashText.text);
        Assert.Equal("Active", Text(tiles + "Classic/Button/Price"));
        Assert.Equal("Use", Text(tiles + "Red/Button/Price"));
        Run("click Canvas/Lobby/Shop/Close");
        Assert.True(Shown("Canvas/Lobby/Main"));
    }

    [Fact]
    public void XpSkinUnlocksAtItsLevelAndStaysEquipped()
    {
        // 700 XP unlocks the first XP skin but not the second.
        SavedUser(700);
        Login();
        Run("click Canvas/Lobby/Main/Shop");
        Assert.True(Shown("Canvas/Lobby/Shop/Skins/Skin1/Use"));
        Assert.True(Shown("Canvas/Lobby/Shop/Skins/Skin2/Locked"));
        Run("click Canvas/Lobby/Shop/Skins/Skin1/Use");
        Assert.Equal("skin1", UIManager.instance.ActiveIcon.sprite.name);
        // The shop is redrawn, after which Skin1 shows Equipped in place of Use.
        XpManager.instance.SetSkinItems();
        Assert.True(Shown("Canvas/Lobby/Shop/Skins/Skin1/Equipped"));
        Assert.False(Shown("Canvas/Lobby/Shop/Skins/Skin1/Use"));
    }

    [Fact]
    public void DebugKeysComputeXpAndSwitchToTheTestScene()
    {
        Login();
        // X sets 80 XP to add and shows it; D logs "1 0"; U and M switch to test scenes, and U
        // pressed there returns to the lobby, which still shows +80XP.
        Run("key X");
        Assert.Equal(80, XpManager.instance.xpToAdd);
        Assert.Equal("+80XP", Text("Canvas/EarnedXp/Earned"));
        Run("key D");
        Assert.Contains("1 0", Log);
        Run("key U");
        Assert.Equal("denemeTest", SceneManagerHelper.ActiveSceneName);
        XpManager.instance.xpToAdd = 0;
        Run("key C");
        Assert.Equal(80, XpManager.instance.xpToAdd);
        Run("key M");
        Assert.Equal("denemeTalbelix", SceneManagerHelper.ActiveSceneName);
        Run("key U", "wait 0.1");
        Assert.Equal("Lobby", SceneManagerHelper.ActiveSceneName);
        Assert.Equal("+80XP", Text("Canvas/EarnedXp/Earned"));
    }
}
