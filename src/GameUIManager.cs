/*
 * Drives the in-match UI. Once all players are registered, it labels each player object with its
 * nickname and character sprite. It shows the score panel between rounds and at the end of a game.
 * OpenWinScreen slides the panel in, back out after 3.25 s, and restores the controls at 4 s;
 * OpenFinishScreen slides it in, leaves it up and shows a lobby button. GetUserIcon turns a
 * player's icon settings into the sprite used for both the labels and the winner logo.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class GameUIManager : MonoBehaviour {

    public GameObject ScorePanel;
    public Transform defultPos;
    public GameObject ScorePanelBackGround;
    public Text[] PlayerNames;

    public GameObject MyHeavySprite;

    public Text WinnerText;
    public Image WinnerLogo;

    public Button BackLobbyButton;


    public GameObject Controller;

    public static GameUIManager instance;
     /// <summary>
     /// Indexed by ActiveIcon for icon types 1 and 2; entry 0 is the sprite for type 0.
     /// </summary>
     [SerializeField]
    public List<Logo> Characters = new List<Logo>();

    public List<Sprite> xpCharacters = new List<Sprite>();


    [System.Serializable]
    public class Logo
    {
        public int Amount;
        public string Name;
        public Sprite Icon;
    }


    private void Awake()
    {
        instance = this;
        StartCoroutine(SetNameAndIcons());
    }

    public IEnumerator OpenWinScreen(PhotonPlayer Winner)
    {

        // Centers the joystick and calls SendImNormal on the local player's RPC component before
        // the controls are hidden.
        MoveJoystick.instance.ResetJoystick();
        NetworkManager.instance.MyPlayer.PlayerRPC.SendImNormal();
        // There are four name slots, each showing a nickname and its score; with 3 players, slot 3
        // is cleared.
        for (int i = 0; i < 4; i++)
        {
            if(i <= PhotonNetwork.playerList.Length -1)
            {
                PlayerNames[i].text = PhotonNetwork.playerList[i].NickName + " " + PhotonNetwork.playerList[i].GetScore();



            }else
            {
                PlayerNames[i].text = string.Empty;
            }


        }

        WinnerText.text = Winner.NickName;
        WinnerLogo.sprite = GetUserIcon( NetworkManager.instance.GetPhotonUserINF(Winner));


        Controller.SetActive(false);
        ScorePanelBackGround.SetActive(true);
        // The first tween slides the panel to the local origin in 0.75 s. The second, delayed 3.25
        // s, returns it to defultPos and finishes at 4 s, which matches the wait below.
        iTween.MoveTo(ScorePanel, iTween.Hash(
        "position", Vector3.zero,
          "delay", 0,
        "islocal", true,
      "easetype", iTween.EaseType.easeInOutBack,
      "time", 0.75f,
          "looptype", iTween.LoopType.none));


        iTween.MoveTo(ScorePanel, iTween.Hash(
                 "position", defultPos.localPosition,
                 "delay", 3.25f,
                 "islocal", true,
                 "easetype", iTween.EaseType.easeInOutBack,
                 "time", 0.75f,
                 "looptype", iTween.LoopType.none));


        yield return new WaitForSeconds(4);
        Controller.SetActive(true);
        ScorePanelBackGround.SetActive(false);
    }

    public IEnumerator OpenFinishScreen(PhotonPlayer Winner)
    {

        // Flags the game as over on GameManager.
        GameManager.instance.GameEnded = true;

        for (int i = 0; i < 4; i++)
        {
            if (i <= PhotonNetwork.playerList.Length - 1)
            {
                PlayerNames[i].text = PhotonNetwork.playerList[i].NickName + " " + PhotonNetwork.playerList[i].GetScore();



            }
            else
            {
                PlayerNames[i].text = string.Empty;
            }


        }

        WinnerText.text = Winner.NickName;

        WinnerLogo.sprite = GetUserIcon(NetworkManager.instance.GetPhotonUserINF(Winner));

        
        Controller.SetActive(false);
        // Unlike the win screen, the controls are never restored here; the lobby button is the way
        // out.
        BackLobbyButton.gameObject.SetActive(true);

        Vector3 defultPos = ScorePanel.transform.localPosition;
        ScorePanelBackGround.SetActive(true);
        iTween.MoveTo(ScorePanel, iTween.Hash(
        "position", Vector3.zero,
          "delay", 0,
        "islocal", true,
      "easetype", iTween.EaseType.easeInOutBack,
      "time", 0.75f,
          "looptype", iTween.LoopType.none));


        

        // The panel stays in place after this wait, since nothing moves it back.
        yield return new WaitForSeconds(10);

    }
    IEnumerator SetNameAndIcons()
    {


        // Waits until every Controller.Awake has added its player to AllPlayers.
        yield return new WaitUntil(() => NetworkManager.instance.AllPlayers.Count == PhotonNetwork.playerList.Length);
     

        foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
        {
            // Each player object must have a child at Canvas/Text for the nickname.
            item.transform.Find("Canvas/Text").GetComponent<Text>().text = item.GetComponent<PhotonView>().owner.NickName;
            item.GetComponent<SpriteRenderer>().sprite = GetUserIcon(NetworkManager.instance.GetPhotonUserINF(item.GetComponent<PhotonView>().owner));
        }
    }

    public Sprite GetUserIcon(UIManager.UserINF Player)
    {
        Sprite characterIcon = null;
        // Type 0 uses the first character; types 1 and 2 use Characters[ActiveIcon]; type 3 uses
        // xpCharacters[ActiveIcon]; any other value returns null.
        switch (Player.iconType)
        {
            case 0:
                characterIcon = Characters[0].Icon;
                break;

            case 1:
                characterIcon = Characters[Player.ActiveIcon].Icon;
                break;

            case 2:
                characterIcon = Characters[Player.ActiveIcon].Icon;
                break;

            case 3:
                characterIcon = xpCharacters[Player.ActiveIcon];
                break;

        }
        return characterIcon;
    }

}
