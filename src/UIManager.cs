/*
 * Runs the lobby screen. At startup it fills the name field from the saved name or a random guest
 * name, and it enables login only once the Photon connection is up. Start then loads or creates
 * the saved UserINF record, pushes it to NetworkManager, and fills the character shop, cash text
 * and XP bar. XpSkinItem, adController and XpManager reach this object through the static
 * instance, change User, and then call SaveUserINF or SetCoinVisual to store it as JSON under
 * "UserINF". XP rewards go from ShowEarnedXpPopUp to ShowReachedNewLevelPopUp, which adds
 * XpManager.xpToAdd, grants level-up gold and animates the bar.
 */
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public InputField Name;
    public Button LoginButton;
    public Button PlayButton;
    public Text PlayButtonText;
    public GameObject LoginPanel;
    public GameObject LobbyPanel;
    public GameObject LobbyMainPanel;
    public GameObject LobbyRoomPanel;
    public GameObject LobbyCharracterPanel;
    public Text RoomTimerText;
    public Image ActiveIcon;
    public Text ActiveIconName;
    public Text CashText;
    public GameObject CharacterLayout;
    public static UIManager instance;
    [SerializeField]
    public List<RoomPlayers> RoomUsers = new List<RoomPlayers>();

    [SerializeField]
    public List<Room> Rooms = new List<Room>();

    [SerializeField]
    public List<Logo> Characters = new List<Logo>();

    public GameObject earnedXpPopUp;
    public GameObject newLevelPopup;
    public GameObject freeGoldPopUp;
    public GameObject needMoreCoinPopUp;
    public Text earnedXpTxt;
    public Text noDoubleXpTxt;
    public Text doubleXpTxt;
    public GameObject noVideoObj;
    public GameObject newLevelField;
    public GameObject newSkinField;
    /// <summary>
    /// One marker per level inside a five-level block; ShowReachedNewLevelPopUp turns on the first
    /// after % 5 of them.
    /// </summary>
    public List<GameObject> fiveLevelProgres;
    public Text reachedLevelTxt;
    public Text nextLevelTxt;
    public Text rewardGoldCountTxt;
    public Image unlockedSkinImage;
    public Image nextSkinImage;
    /// <summary>
    /// Entry k is the skin for level (k + 1) * 5. ShowReachedNewLevelPopUp reads index after / 5,
    /// so there must be an entry past the last skin already reached.
    /// </summary>
    public List<XpSkinItem> xpCharacters = new List<XpSkinItem>();
    public Text xpProgressText;
    public Text userLevelTxt;
    public Image xpFillImage;

    public GameObject xpAnimParent;
    public Text XpAnimTxt;

    public ParticleSystem coinParticleOnSkin;
    public ParticleSystem coinParticleOnFree;

    void Awake()
    {
        // Cleared first, so the field ends with either the saved name or a generated guest name.
        Name.text = string.Empty;

        // LoginButtonOnClick sets the nickname, so a non-empty one means the login step already
        // ran and the lobby opens directly.
        if (PhotonNetwork.player.NickName != string.Empty)
        {
            OpenLobbyPanel();
        }

        instance = this;

        // A saved name is restored, but the player still presses login, and that button only
        // unlocks after the connection is made.
        if (PlayerPrefs.GetString("Name", string.Empty) != string.Empty)
        {
            Name.text = PlayerPrefs.GetString("Name");
            StartCoroutine(WaitConnection());
        }
        else
        {
            // The int overload of Random.Range excludes its maximum, giving names from Guest100 to
            // Guest99999. NameOnEndEdit then waits for the connection, as a saved name does.
            Name.text = "Guest" + Random.Range(100, 100000);
            NameOnEndEdit();
        }
    }

    void Start()
    {
        // SetUserINF must run first, because SetXpProgress and RefreshUserXp work from the User
        // record it loads.
        SetUserINF();
        SetXpProgress();
        XpManager.instance.RefreshUserXp();
        adController.current.showAdNoCallBack();

        // One-time grant keyed by "has50coin": Cash is raised to at least 100 and saved.
        if(PlayerPrefs.GetInt("has50coin",0) == 0)
        {
            User.Cash = Mathf.Max(User.Cash, 100);
            SetCoinVisual();
            // Any non-zero value stops the grant on later starts.
            PlayerPrefs.SetInt("has50coin",2);
        }
    }

    public void NameOnEndEdit()
    {
        // An empty name keeps login disabled. A filled one enables it only once WaitConnection
        // sees the connection.
        if (Name.text != string.Empty)
        {

            StartCoroutine(WaitConnection());
        }
        else
        {
            LoginButton.interactable = false;
        }
    }

    public void LoginButtonOnClick()
    {
        if (Name.text != string.Empty)
        {
            // Setting the nickname also releases the SetName coroutine, which waits for a
            // non-empty nickname.
            PhotonNetwork.player.NickName = Name.text;
            PlayerPrefs.SetString("Name", Name.text);
            OpenLobbyPanel();
            
        }
        else
        {
            LoginButton.interactable = false;
        }
    }
    void OpenLobbyPanel()
    {
        LoginPanel.SetActive(false);
        LobbyPanel.SetActive(true);
    }

    public void OpenRoomPanel()
    {
        LobbyMainPanel.SetActive(false);
        LobbyRoomPanel.SetActive(true);
        // Started by its string name so that CloseRoomPanel can stop it with StopCoroutine of the
        // same string.
        StartCoroutine("UpdateRoomUI");

    }

    public void CloseRoomPanel()
    {
        LobbyMainPanel.SetActive(true);
        LobbyRoomPanel.SetActive(false);
        StopCoroutine("UpdateRoomUI");
    }

    IEnumerator WaitConnection()
    {

        // WaitUntil checks the connection state once per frame until it is Connected.
        yield return new WaitUntil(() => PhotonNetwork.connectionState == ConnectionState.Connected);
        LoginButton.interactable = true;
    }

    IEnumerator UpdateRoomUI()
    {
        // The loop ends by itself once the active scene is no longer "Lobby". Otherwise it redraws
        // the four slots every 0.1 s.
        while (SceneManagerHelper.ActiveSceneName == "Lobby")
        {
            for (int a = 0; a < 4; a++)
            {

                // Slots past the player count are blanked. With two players, slots 2 and 3 are
                // cleared. A fifth or later player is not shown.
                if (a <= PhotonNetwork.playerList.Length - 1)
                {
                    RoomUsers[a].Name.text = PhotonNetwork.playerList[a].NickName;
                    RoomUsers[a].Logo.sprite = GetUserIcon(NetworkManager.instance.GetPhotonUserINF(PhotonNetwork.playerList[a]));
                }
                else
                {
                    RoomUsers[a].Name.text = string.Empty;
                    RoomUsers[a].Logo.sprite = null;
                }

            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    public void updateRoomTimer(string time)
    {
        // Timer updates that arrive outside the Lobby scene are dropped.
        if(SceneManagerHelper.ActiveSceneName == "Lobby")
        {
            RoomTimerText.text = time;
        }
        
    }
    
    public void OpenCharacterShop()
    {
        LobbyMainPanel.SetActive(false);
        LobbyCharracterPanel.SetActive(true);
    }

    public void CloseCharacterShop()
    {
        LobbyMainPanel.SetActive(true);
        LobbyCharracterPanel.SetActive(false);
    }

    /// <summary>
    /// Copies each Logo into the ShopButtonOnClick under the matching layout child. The component
    /// is enabled only after its fields are filled.
    /// </summary>
    void CreateCharacters()
    {
        for (int a = 0; a < Characters.Count; a++)
        {
            var Shop = CharacterLayout.transform.GetChild(a).gameObject;
            Shop.GetComponentInChildren<ShopButtonOnClick>().Name = Characters[a].Name;
            Shop.GetComponentInChildren<ShopButtonOnClick>().Icon = Characters[a].Icon;
            Shop.GetComponentInChildren<ShopButtonOnClick>().Amount = Characters[a].Amount;
            Shop.GetComponentInChildren<ShopButtonOnClick>().index = a;
            Shop.GetComponentInChildren<ShopButtonOnClick>().enabled = true;
        }
    }

    void SetUserINF()
    {
        // GetInt defaults to 0, so the first launch builds a default record: 100 cash, xp 1 and
        // icon 0.
        if (PlayerPrefs.GetInt("FirstLogin") == 0)
        {
            PlayerPrefs.SetInt("FirstLogin", 1);

            UserINF user = new UserINF();

            var serialized = JsonWriter.Serialize(user);
            // Saved at once, so later launches take the load branch.
            PlayerPrefs.SetString("UserINF", serialized);
            User = user;
            NetworkManager.instance.UpdateUserProps(User);
        }
        else
        {
            string inf = PlayerPrefs.GetString("UserINF");

            // JsonFx fills UserINF's public fields from the stored string.
            User = JsonReader.Deserialize<UserINF>(inf);
            NetworkManager.instance.UpdateUserProps(User);
          
        }

        CashText.text = User.Cash.ToString();
        UpdateMainIcon();
        CreateCharacters();
    }
    #region Shop

    /// <summary>
    /// iconType picks the table. Type 0 always gives the first character and ignores ActiveIcon.
    /// Types 1 and 2 index Characters by ActiveIcon, and type 3 indexes the XP skins: iconType 3
    /// with ActiveIcon 1 returns xpCharacters[1]'s image. Any other type returns null.
    /// </summary>
    public Sprite GetUserIcon(UserINF Player)
    {
        Sprite user = null;

        switch (Player.iconType)
        {
            case 0:
                user = Characters[0].Icon;
                break;
            case 1:
                user = Characters[Player.ActiveIcon].Icon;
                break;
            case 2:
                user = Characters[Player.ActiveIcon].Icon;
                break;
            case 3:
                user = xpCharacters[Player.ActiveIcon].skinImage.sprite;
                break;

        }
        return user;
    }

    public void DeActiveAllPremiums()
    {
        // Clears active on every shop button. Turning the component off and on again makes Unity
        // call its OnDisable and OnEnable handlers, if it has any.
        foreach(Transform child in CharacterLayout.transform)
        {
            child.GetComponentInChildren<ShopButtonOnClick>().active = false;
            child.GetComponentInChildren<ShopButtonOnClick>().enabled = false;
            child.GetComponentInChildren<ShopButtonOnClick>().enabled = true;
        }
    }

    

    #endregion

    #region User

    public void UpdateMainIcon()
    {
        ActiveIcon.sprite = GetUserIcon(User);
        // The name label waits for a non-empty nickname before it is filled.
        StartCoroutine(SetName());

    }

    IEnumerator SetName()
    {
        yield return new WaitUntil(() => PhotonNetwork.player.NickName != string.Empty);
        ActiveIconName.text = PhotonNetwork.player.NickName;
    }

    /// <summary>
    /// Overwrites the whole stored record with the current User.
    /// </summary>
    public void SaveUserINF()
    {
        var serialized = JsonWriter.Serialize(User);
        PlayerPrefs.SetString("UserINF", serialized);
    }

  
    #endregion

    #region Login

    /// <summary>
    /// Replaced in Start by SetUserINF. This default only holds until then.
    /// </summary>
    public UserINF User = new UserINF();

    [System.Serializable]
    public class Room
    {
        public string Name;
        public int PlayerCount;
        public Text PlayerCountText;

        public Room()
        {
            Name = string.Empty;
            PlayerCount = 0;
            PlayerCountText = null;
        }

    }


    [System.Serializable]
    public class Logo
    {
        public int Amount;
        public string Name;
        public Sprite Icon;
    }

    /// <summary>
    /// Stored through JsonFx by its public fields. Icons lists the owned indices, iconType chooses
    /// the table GetUserIcon reads, and ActiveIcon indexes into that table.
    /// </summary>
    public class UserINF
    {
        public List<int> Icons;
        public int iconType;
        public int ActiveIcon;
        public int Cash;
        public int xp;

        public UserINF()
        {
            Icons = new List<int>();
            Icons.Add(0);
            ActiveIcon = 0;
            Cash = 100;
            xp = 1;
            iconType = 0;
        }

    }

    [System.Serializable]
    public class RoomPlayers
    {
        public Text Name;
        public Image Logo;
    }

    #endregion

    public void UpdateUserCount()
    { 
        if(SceneManagerHelper.ActiveSceneName == "Lobby")
        {
            // Below 100, it adds Random.Range(100 - count, 130 - count), which puts the result
            // between 100 and 129. For example, 40 plus a value from 60 to 89 gives 100 to 129.
            // From 100 up, the count stays the same.
            if (Rooms[0].PlayerCount < 100)
            {
                int incrementer = Random.Range(100 - Rooms[0].PlayerCount, (100 - Rooms[0].PlayerCount) + 30);
                Rooms[0].PlayerCount += incrementer;
            }
            Rooms[0].PlayerCountText.text = Rooms[0].PlayerCount + " Online";
        }
     
     }

    private void Update()
    {
        // X copies User.xp into XpManager, applies CalculateEarnedXp(6, true) and logs the level.
        // D only logs, and U copies xp and loads a scene by name.
        if (Input.GetKeyDown(KeyCode.X))
        {
            XpManager.instance.userXP = User.xp;
            XpManager.instance.CalculateEarnedXp(6,true);

            XpManager.instance.RefreshUserXp();
            Debug.Log(User.xp + " " + XpManager.instance.GetLevelFromXp(User.xp));
        }
        if (Input.GetKeyDown(KeyCode.D))
        {         
            Debug.Log(User.xp + " " +XpManager.instance.GetLevelFromXp(User.xp));
        }

        if (Input.GetKeyDown(KeyCode.U))
        {
            XpManager.instance.userXP = User.xp;
            Application.LoadLevel("denemeTest");
        }
    }

    /// <summary>
    /// Shows both the single and the doubled amount but does not change User.xp.
    /// ShowReachedNewLevelPopUp applies xpToAdd later. noVideoObj shows when no rewarded ad is
    /// ready.
    /// </summary>
    public void ShowEarnedXpPopUp(int earnedXP)
    {
        earnedXpTxt.text = "+" + earnedXP + "XP";
        noDoubleXpTxt.text = "+" + earnedXP.ToString();
        doubleXpTxt.text = "+" + (earnedXP * 2).ToString();
        if (adController.current.isIncentivizedAvailable())
        {
            noVideoObj.SetActive(false);
        }
        else
        {
            noVideoObj.SetActive(true);
        }

        earnedXpPopUp.SetActive(true);
       
    }
    /// <summary>
    /// Reached directly, or through adController's double-XP reward, which doubles xpToAdd first.
    /// The level is compared before and after adding xpToAdd.
    /// </summary>
    public void ShowReachedNewLevelPopUp()
    {
        int before = XpManager.instance.GetLevelFromXp(User.xp);
        earnedXpPopUp.SetActive(false);
        User.xp += XpManager.instance.xpToAdd;
        SaveUserINF();
        XpManager.instance.SetSkinItems();

        int after = XpManager.instance.GetLevelFromXp(User.xp);
        if(after > before)
        {
            if(after % 5 == 0)
            {
                //unlocked new skins
                newLevelField.SetActive(false);
                newSkinField.SetActive(true);
                // Every fifth level unlocks a skin: level 10 shows xpCharacters[1].
                unlockedSkinImage.sprite = xpCharacters[(after / 5) -1 ].Icon;
            }
            else
            {
                //reached new level
                newLevelField.SetActive(true);
                newSkinField.SetActive(false);
                reachedLevelTxt.text = after.ToString();
            }
            // The next five-level milestone: level 7 gives 10, and level 10 gives 15.
            nextLevelTxt.text = (((after / 5) + 1) * 5).ToString();
            nextSkinImage.sprite = xpCharacters[after / 5].Icon;
            // Level 7 lights two markers. Level 10 lights none, starting a new block.
            int progress = after % 5;
            for(int i = 0; i < fiveLevelProgres.Count;i++)
            {
                if(i < progress)
                {
                    fiveLevelProgres[i].SetActive(true);
                }
                else
                {
                    fiveLevelProgres[i].SetActive(false);
                }
            }
            XpManager.instance.SetSkinItems();

            if(after % 5 == 0)
            {
                // The newly unlocked skin is equipped at once. SetAsCancel writes iconType and
                // ActiveIcon, saves, and pushes the props.
                xpCharacters[(after / 5) - 1].SetAsCancel();
            }
            newLevelPopup.SetActive(true);
            coinParticleOnSkin.Play();
            // The gold reward grows with level: level 7 gives 50 + 70 = 120 coins, saved through
            // SetCoinVisual.
            int coin = 50 + (after * 10);
            rewardGoldCountTxt.text = coin.ToString();
            User.Cash += coin;
            SetCoinVisual();
        }

        // The fly-in animation runs whether or not a level was gained.
        StartCoroutine(PlayXPAnim(XpManager.instance.xpToAdd));

    }

    public void SetXpProgress()
    {
        int xpInLevel = 0;
        int levelXp = 0;

        xpInLevel = XpManager.instance.GetUserXpInLevel(User.xp);
        levelXp = XpManager.instance.GetXpAmountOfLevel(User.xp);
        int level = XpManager.instance.GetLevelFromXp(User.xp);

        xpProgressText.text = xpInLevel + "/" + levelXp;
        userLevelTxt.text = level.ToString();
        // The cast to float keeps the division from truncating to 0. For example, 30/120 gives
        // 0.25.
        xpFillImage.fillAmount = (float)xpInLevel / levelXp;

    }

    /// <summary>
    /// Shows the label for one second, tweens it to the XP bar over one second, then refreshes the
    /// bar and resets the label's position for the next run.
    /// </summary>
    IEnumerator PlayXPAnim(int earnedXP)
    {
       
        XpAnimTxt.text = "+"+earnedXP.ToString()+"XP";
        xpAnimParent.SetActive(true);
        yield return new WaitForSeconds(1);
        iTween.MoveTo(xpAnimParent, xpFillImage.transform.position , 1);
        yield return new WaitForSeconds(1);
        SetXpProgress();
        xpAnimParent.SetActive(false);
        xpAnimParent.transform.localPosition = Vector3.zero;

    }

    /// <summary>
    /// Adds 25 coins. adController calls this after a completed rewarded ad.
    /// </summary>
    public void GiveFreeCoins()
    {
        freeGoldPopUp.SetActive(true);
        coinParticleOnFree.Play();
        User.Cash += 25;
        SetCoinVisual();
    }
    public void SetCoinVisual()
    {
        // Saves the whole User record before updating the label, so every cash change is stored.
        SaveUserINF();
        CashText.text = User.Cash.ToString();
    }
}
