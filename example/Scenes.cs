/*
 * Register maps each scene name to a builder method and installs a prefab pool for
 * PhotonNetwork.Instantiate. Each builder makes its root objects inactive, adds child objects by
 * slash path through Obj, and adds components through Add. It then fills in the fields of the
 * scripts and hooks up their button and event listeners, and activates the roots at the end, so
 * the scripts first wake with every reference already set. Program's commands address these
 * objects by the same paths. The Prefabs pool builds a ball for the id "Ball" and a map for any
 * other id, with Ball and Map supplying the parts the game looks up by tag.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Plays the part of Unity's scenes and prefabs: each scene's objects are built in code, inactive, wired as the
// scene would be, then activated. The art is blank placeholder sprites.
public static class Scenes
{
    /// <summary>
    /// The three arrays run in parallel by index. Classic costs 0 and needs no unlock, Red costs
    /// 100 coins, Blue costs 250 coins, and Gold has price 0 but is unlocked by a video. Lobby and
    /// Game both build their character lists from these arrays, so the indices agree between
    /// scenes.
    /// </summary>
    static readonly string[] CharacterNames = { "Classic", "Red", "Blue", "Gold" };
    static readonly int[] CharacterPrices = { 0, 100, 250, 0 };
    static readonly UnlockType[] CharacterUnlocks = { UnlockType.noUnlock, UnlockType.coinUnlock, UnlockType.coinUnlock, UnlockType.videoUnlock };
    const int XpSkins = 6;

    public static void Register()
    {
        EngineHost.scenes["Lobby"] = Lobby;
        EngineHost.scenes["Game"] = Game;
        // Both test scene names build the same object.
        EngineHost.scenes["denemeTest"] = TestScene;
        EngineHost.scenes["denemeTalbelix"] = TestScene;
        // PhotonNetwork.Instantiate and Destroy go through this pool.
        PhotonNetwork.PrefabPool = new Prefabs();
    }

    static Sprite Art(string name)
    {
        // The name is given only to the 64×64 texture behind the sprite.
        return Sprite.Create(new Texture2D(64, 64) { name = name }, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
    }

    static GameObject Root(string name)
    {
        var go = new GameObject(name);
        // Roots start inactive so that components added while building do not wake before their
        // fields are set.
        go.SetActive(false);
        return go;
    }

    // The object at a path under the root; missing ones are made, with a RectTransform as UI objects have.
    static GameObject Obj(GameObject root, string path, bool active = true)
    {
        var at = root.transform;
        foreach (var part in path.Split('/'))
        {
            // Transform.Find looks only at direct children by name, so parts made by an earlier
            // call are reused. That is how "Lobby/Profile/Icon" and "Lobby/Profile/Name" share one
            // Profile parent.
            var child = at.Find(part);
            if (child == null)
            {
                var go = new GameObject(part);
                go.AddComponent<RectTransform>();
                go.transform.parent = at;
                // The active flag applies only to the last part, and only when this call creates
                // it. Parents made along the way are active, and objects that already exist keep
                // their state. A parent meant to start hidden must therefore be made with false
                // before any of its children, as "Lobby" and "Icon" are.
                go.SetActive(active || part != path.Split('/').Last());
                child = go.transform;
            }
            at = child;
        }
        return at.gameObject;
    }

    static T Add<T>(GameObject root, string path) where T : Component, new()
    {
        // Each call adds another component, even if the object already has one. Tile paths rely on
        // this to put an Image and a ShopButtonOnClick on one object.
        return Obj(root, path).AddComponent<T>();
    }

    static Text Label(GameObject root, string path, string text)
    {
        var label = Add<Text>(root, path);
        label.text = text;
        return label;
    }

    static Button Btn(GameObject root, string path, UnityAction onClick)
    {
        var button = Add<Button>(root, path);
        button.onClick.AddListener(onClick);
        return button;
    }

    static GameObject Popup(GameObject root, string name)
    {
        var popup = Obj(root, name, false);
        // The popup starts hidden, and its Close child hides it again.
        Btn(root, name + "/Close", () => popup.SetActive(false));
        return popup;
    }

    static void Lobby()
    {
        var keep = Root("Persistent");
        keep.AddComponent<adController>();
        keep.AddComponent<XpManager>();
        var network = Root("NetworkManager");
        network.AddComponent<NetworkManager>();

        var house = Root("HouseAd");
        var ad = house.AddComponent<AdvertisementManager>();
        // The banner starts hidden. Its picture is a 600×300 Image that also carries a Button.
        ad.parent = Obj(house, "Banner", false);
        ad.image = Add<Image>(house, "Banner/Picture");
        ad.image.gameObject.AddComponent<Button>();
        ((RectTransform)ad.image.transform).sizeDelta = new Vector2(600, 300);
        Btn(house, "Banner/Close", ad.CloseAd);
        // Made hidden before its Picture and Text children, which are hidden too.
        Obj(house, "Icon", false);
        ad.miniIcon = Obj(house, "Icon/Picture", false).AddComponent<RawImage>();
        ad.miniIcon.gameObject.AddComponent<Button>();
        ad.iconText = Obj(house, "Icon/Text", false).AddComponent<Text>();

        var canvas = Root("Canvas");
        var ui = canvas.AddComponent<UIManager>();
        ui.LoginPanel = Obj(canvas, "Login");
        ui.Name = Add<InputField>(canvas, "Login/Name");
        // The listener ignores the typed text and calls NameOnEndEdit, which reads the field
        // itself. Program's "type" command fires this.
        ui.Name.onEndEdit.AddListener(text => ui.NameOnEndEdit());
        ui.LoginButton = Btn(canvas, "Login/Login", ui.LoginButtonOnClick);
        // The login button starts off.
        ui.LoginButton.interactable = false;

        // Made hidden here, before any of its children, so the whole lobby stays hidden after the
        // login panel.
        ui.LobbyPanel = Obj(canvas, "Lobby", false);
        ui.ActiveIcon = Add<Image>(canvas, "Lobby/Profile/Icon");
        ui.ActiveIconName = Add<Text>(canvas, "Lobby/Profile/Name");
        ui.CashText = Add<Text>(canvas, "Lobby/Profile/Coins");
        ui.userLevelTxt = Add<Text>(canvas, "Lobby/Xp/Level");
        ui.xpProgressText = Add<Text>(canvas, "Lobby/Xp/Progress");
        ui.xpFillImage = Add<Image>(canvas, "Lobby/Xp/Fill");
        ui.xpAnimParent = Obj(canvas, "Lobby/Xp/Earned", false);
        ui.XpAnimTxt = Add<Text>(canvas, "Lobby/Xp/Earned/Text");

        ui.LobbyMainPanel = Obj(canvas, "Lobby/Main");
        ui.PlayButton = Btn(canvas, "Lobby/Main/Play", () => NetworkManager.instance.JoinOrCreate());
        ui.PlayButtonText = Label(canvas, "Lobby/Main/Play/Text", "QUICK PLAY");
        Btn(canvas, "Lobby/Main/Shop", ui.OpenCharacterShop);
        Btn(canvas, "Lobby/Main/FreeCoins", () => adController.current.ShowIncentivizedAdForGold());
        Btn(canvas, "Lobby/Main/HeyzapTest", () => adController.current.TestHeyzap());
        // The single room entry, "All", shows its player count in the Online label.
        ui.Rooms.Add(new UIManager.Room { Name = "All", PlayerCountText = Add<Text>(canvas, "Lobby/Main/Online") });

        ui.LobbyRoomPanel = Obj(canvas, "Lobby/Room", false);
        // Four player slots, Player1 to Player4, each with a name and an icon.
        for (int i = 1; i <= 4; i++)
        {
            ui.RoomUsers.Add(new UIManager.RoomPlayers { Name = Add<Text>(canvas, "Lobby/Room/Player" + i + "/Name"), Logo = Add<Image>(canvas, "Lobby/Room/Player" + i + "/Icon") });
        }
        ui.RoomTimerText = Add<Text>(canvas, "Lobby/Room/Timer");
        Btn(canvas, "Lobby/Room/Leave", () => NetworkManager.instance.LeaveRoom());

        ui.LobbyCharracterPanel = Obj(canvas, "Lobby/Shop", false);
        Btn(canvas, "Lobby/Shop/Close", ui.CloseCharacterShop);
        ui.CharacterLayout = Obj(canvas, "Lobby/Shop/Characters");
        for (int i = 0; i < CharacterNames.Length; i++)
        {
            ui.Characters.Add(new UIManager.Logo { Name = CharacterNames[i], Amount = CharacterPrices[i], Icon = Art(CharacterNames[i]) });
            string tile = "Lobby/Shop/Characters/" + CharacterNames[i] + "/Button";
            var shop = Add<ShopButtonOnClick>(canvas, tile);
            // The shop script starts disabled, so "click" on the tile skips it until it is
            // enabled.
            shop.enabled = false;
            shop.unlockType = CharacterUnlocks[i];
            // The background is an Image on the same tile object as the shop script.
            shop.BuyBackground = Add<Image>(canvas, tile);
            shop.BuyedColor = new Color(0.5f, 1, 0.5f);
            shop.Logo = Add<Image>(canvas, tile + "/Icon");
            shop.NameText = Add<Text>(canvas, tile + "/Name");
            shop.AmauntText = Add<Text>(canvas, tile + "/Price");
            // The coin and video marks start hidden, each with its own sprite.
            shop.CoinIMG = Obj(canvas, tile + "/Coin", false).AddComponent<Image>().gameObject;
            shop.VideoIMG = Obj(canvas, tile + "/Video", false).AddComponent<Image>().gameObject;
            shop.CoinIMG.GetComponent<Image>().sprite = Art("coin");
            shop.VideoIMG.GetComponent<Image>().sprite = Art("video");
        }
        for (int i = 0; i < XpSkins; i++)
        {
            string path = "Lobby/Shop/Skins/Skin" + (i + 1);
            var skin = Add<XpSkinItem>(canvas, path);
            skin.unlockType = UnlockType.experienceUnlock;
            // The index runs from 0 while the path and sprite numbers run from 1: index 0 is Skin1
            // with sprite "skin1".
            skin.index = i;
            skin.skinImage = Add<Image>(canvas, path + "/Icon");
            skin.skinImage.sprite = Art("skin" + (i + 1));
            skin.levelToUnlockTxt = Add<Text>(canvas, path + "/Level");
            skin.unlockObj = Label(canvas, path + "/Locked", "Locked").gameObject;
            // The Use button calls SetAsCancel on its own skin item.
            skin.useObj = Btn(canvas, path + "/Use", skin.SetAsCancel).gameObject;
            skin.cancelObj = Label(canvas, path + "/Equipped", "Equipped").gameObject;
            ui.xpCharacters.Add(skin);
        }

        ui.earnedXpPopUp = Obj(canvas, "EarnedXp", false);
        ui.earnedXpTxt = Add<Text>(canvas, "EarnedXp/Earned");
        ui.doubleXpTxt = Add<Text>(canvas, "EarnedXp/Double/Text");
        Btn(canvas, "EarnedXp/Double", () => adController.current.ShowIncentivizedAdForDoubleXP());
        ui.noDoubleXpTxt = Add<Text>(canvas, "EarnedXp/NoThanks/Text");
        Btn(canvas, "EarnedXp/NoThanks", ui.ShowReachedNewLevelPopUp);
        ui.noVideoObj = Label(canvas, "EarnedXp/NoVideo", "No video").gameObject;

        ui.newLevelPopup = Popup(canvas, "NewLevel");
        ui.newLevelField = Obj(canvas, "NewLevel/Level");
        ui.reachedLevelTxt = Add<Text>(canvas, "NewLevel/Level/Reached");
        ui.newSkinField = Obj(canvas, "NewLevel/Skin");
        ui.unlockedSkinImage = Add<Image>(canvas, "NewLevel/Skin/Unlocked");
        ui.nextLevelTxt = Add<Text>(canvas, "NewLevel/Next/Level");
        ui.nextSkinImage = Add<Image>(canvas, "NewLevel/Next/Skin");
        // Four progress images, with paths ending in 1 to 4.
        ui.fiveLevelProgres = Enumerable.Range(1, 4).Select(i => Add<Image>(canvas, "NewLevel/Progress/" + i).gameObject).ToList();
        ui.rewardGoldCountTxt = Add<Text>(canvas, "NewLevel/Coins");
        ui.coinParticleOnSkin = Add<ParticleSystem>(canvas, "NewLevel/Particles");
        ui.freeGoldPopUp = Popup(canvas, "FreeCoins");
        Label(canvas, "FreeCoins/Text", "+25");
        ui.coinParticleOnFree = Add<ParticleSystem>(canvas, "FreeCoins/Particles");
        ui.needMoreCoinPopUp = Popup(canvas, "NeedMoreCoins");
        Label(canvas, "NeedMoreCoins/Text", "Not enough coins");

        // Roots are switched on only after all the wiring, in the order listed.
        foreach (var root in new[] { keep, network, house, canvas })
        {
            root.SetActive(true);
        }
    }

    static void Game()
    {
        var canvas = Root("GameUI");
        var ui = canvas.AddComponent<GameUIManager>();
        ui.ScorePanelBackGround = Obj(canvas, "ScoreBack", false);
        ui.ScorePanel = Obj(canvas, "Score");
        ui.defultPos = Obj(canvas, "ScoreRest").transform;
        // The score panel and its rest point both sit at local height 1000.
        ui.ScorePanel.transform.localPosition = ui.defultPos.localPosition = new Vector3(0, 1000, 0);
        ui.PlayerNames = Enumerable.Range(1, 4).Select(i => Add<Text>(canvas, "Score/Player" + i)).ToArray();
        ui.WinnerText = Add<Text>(canvas, "Score/Winner/Name");
        ui.WinnerLogo = Add<Image>(canvas, "Score/Winner/Icon");
        ui.BackLobbyButton = Obj(canvas, "Score/Back", false).AddComponent<Button>();
        ui.BackLobbyButton.onClick.AddListener(() => NetworkManager.instance.BackLobby());
        // Same names, prices and icons as the lobby shop, so a character index means the same in
        // both scenes.
        for (int i = 0; i < CharacterNames.Length; i++)
        {
            ui.Characters.Add(new GameUIManager.Logo { Name = CharacterNames[i], Amount = CharacterPrices[i], Icon = Art(CharacterNames[i]) });
        }
        // Six sprites, "skin1" to "skin6", matching the lobby's skin items by position.
        ui.xpCharacters = Enumerable.Range(1, XpSkins).Select(i => Art("skin" + i)).ToList();

        ui.Controller = Obj(canvas, "Controls");
        var stick = Add<MoveJoystick>(canvas, "Controls/Joystick");
        stick.movementRange = 50;
        stick.buttonBack = (RectTransform)Add<Image>(canvas, "Controls/Joystick/Back").transform;
        stick.buttonKnob = (RectTransform)Add<Image>(canvas, "Controls/Joystick/Knob").transform;
        // Knob and back start at the same point, (100, 100), and the knob can move within a range
        // of 50.
        stick.buttonBack.position = stick.buttonKnob.position = new Vector3(100, 100, 0);
        var heavy = Add<EventTrigger>(canvas, "Controls/Heavy");
        Add<Image>(canvas, "Controls/Heavy");
        // The order of adding fixes the indices: entry 0 is pointer down and entry 1 is pointer
        // up. A held press makes the player heavy, and releasing it makes them normal again.
        // Program's "down" and "up" commands reach these through the trigger's pointer handlers.
        heavy.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerDown });
        heavy.triggers.Add(new EventTrigger.Entry { eventID = EventTriggerType.PointerUp });
        heavy.triggers[0].callback.AddListener(data => NetworkManager.instance.MyPlayer.PlayerRPC.SendImHeavy());
        heavy.triggers[1].callback.AddListener(data => NetworkManager.instance.MyPlayer.PlayerRPC.SendImNormal());

        // The map prefabs that GameManager names; PhotonNetwork.Instantiate builds them by name.
        var manager = Root("GameManager");
        var game = manager.AddComponent<GameManager>();
        // Map1 to Map3 are made inactive and kept only in the Maps list.
        for (int i = 1; i <= 3; i++)
        {
            game.Maps.Add(Root("Map" + i));
        }
        Root("TakeServer").AddComponent<TakeServer>().rigidMat = new PhysicsMaterial2D();

        // Only the UI root and the game manager are switched on, UI first.
        canvas.SetActive(true);
        manager.SetActive(true);
    }

    static void TestScene()
    {
        var test = Root("denemeTalbelix");
        test.AddComponent<denemeTalbelix>();
        test.SetActive(true);
    }

    // The prefabs that PhotonNetwork.Instantiate makes: the ball and the maps, built inactive.
    class Prefabs : IPunPrefabPool
    {
        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            var go = new GameObject(prefabId);
            // Returned inactive, with the position already set.
            go.SetActive(false);
            go.transform.position = position;
            // Any id other than "Ball" is built as a map.
            if (prefabId == "Ball")
            {
                Ball(go);
            }
            else
            {
                Map(go);
            }
            return go;
        }

        public void Destroy(GameObject gameObject)
        {
            Object.Destroy(gameObject);
        }
    }

    static void Ball(GameObject ball)
    {
        // The Player tag lets Program's BallOf find it.
        ball.tag = "Player";
        ball.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // The collider and the sprite start disabled.
        ball.AddComponent<CircleCollider2D>().enabled = false;
        ball.AddComponent<SpriteRenderer>().enabled = false;
        var view = ball.AddComponent<PhotonView>();
        ball.AddComponent<Controller>();
        // Senkron is the component the view observes, so view sync data is written to and read
        // from it.
        view.ObservedComponents.Add(ball.AddComponent<Senkron>());
        var mass = Obj(ball, "Mass", false).AddComponent<Image>();
        mass.sprite = Art("mass");
        // The Mass child, a hidden Image, is the object RPCfunctions shows as its Heavy state.
        ball.AddComponent<RPCfunctions>().Heavy = mass.gameObject;
        ball.AddComponent<CollisionManager>();
        // ApplyTransform starts disabled.
        ball.AddComponent<ApplyTransform>().enabled = false;
        Add<Text>(ball, "Canvas/Text");
    }

    static void Map(GameObject map)
    {
        map.AddComponent<PhotonView>();
        // Four Respawn points, at local x -3, -1, 1 and 3.
        for (int i = 0; i < 4; i++)
        {
            var spawn = Obj(map, "Respawn" + i);
            spawn.tag = "Respawn";
            spawn.transform.localPosition = new Vector3(-3 + 2 * i, 0, 0);
        }
        var block = Obj(map, "Block");
        block.tag = "Block";
        // One Block, 5 units below the map's origin. Program's "hit" uses the first one found.
        block.transform.localPosition = new Vector3(0, -5, 0);
        var rigid = Obj(map, "RigidObje");
        rigid.tag = "RigidObje";
        // The RigidObje body is kinematic, so physics forces do not move it.
        rigid.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
    }
}
