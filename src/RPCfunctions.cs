/*
 * Sends and receives Photon RPCs for a player object. A death hides the collider and sprite,
 * restart and new game open the win or finish screens, start positions are placed, and the heavy
 * state toggles an indicator. Send methods target PhotonTargets.Others and apply the local effect
 * themselves, so the PunRPC receivers run only on remote copies. Mass changes happen only on the
 * host, where Start cached the Rigidbody2D.
 */
using UnityEngine;

public class RPCfunctions : Photon.MonoBehaviour
{
    Rigidbody2D rigid;

    public GameObject Heavy;

    void Awake()
    {

    }

    void Start()
    {
        // Only the host caches the body, because only the host simulates physics; GetHeavy and
        // GetNormal use it under the same check.
        if (NetworkManager.instance.myserver)
        {
            rigid = GetComponent<Rigidbody2D>();

        }
    }


    public void Die(GameObject player)
    {

        player.GetComponent<PhotonView>().RPC("GetDieInfo", PhotonTargets.Others);

    }

    public void SendRestart(GameObject player, PhotonPlayer Winner)
    {
        player.GetComponent<PhotonView>().RPC("GetStart", PhotonTargets.Others, Winner);

    }

    public void SendImHeavy()
    {

        GameUIManager.instance.MyHeavySprite.SetActive(true);
        NetworkManager.instance.MyPlayer.PlayerView.RPC("GetHeavy", PhotonTargets.Others);

    }
    public void SendImNormal()
    {

        GameUIManager.instance.MyHeavySprite.SetActive(false);

        NetworkManager.instance.MyPlayer.PlayerView.RPC("GetNormal", PhotonTargets.Others);

    }
    public void SendStartPos(GameObject player, Vector3 startpos)
    {

        player.GetComponent<PhotonView>().RPC("GetStartPos", PhotonTargets.Others, startpos);
        // Others get the position by RPC, and the sender sets its own copy here.
        player.transform.position = startpos;


    }
    [PunRPC]
    public void GetStartPos(Vector3 startpos)
    {
        gameObject.transform.position = startpos;

    }

    [PunRPC]
    public void GetDieInfo()
    {
        GetComponent<CircleCollider2D>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;
    }

    [PunRPC]
    public void GetStart(PhotonPlayer Winner)
    {
        StartCoroutine(GameManager.instance.SetStartSync());
        StartCoroutine(GameUIManager.instance.OpenWinScreen(Winner));

    }

    public void SendNewGame(GameObject player, PhotonPlayer Winner)
    {
        player.GetComponent<PhotonView>().RPC("GetNewGame", PhotonTargets.Others, Winner);
    }

    [PunRPC]
    public void GetNewGame(PhotonPlayer Winner)
    {
        StartCoroutine(GameUIManager.instance.OpenFinishScreen(Winner));
        // XP is given with the winner flag set only when the winner is the local player.
        XpManager.instance.CalculateEarnedXp(PhotonNetwork.player.GetScore(), Winner == PhotonNetwork.player);



    }

    [PunRPC]
    public void GetHeavy()
    {
        Heavy.SetActive(true);
        if (NetworkManager.instance.myserver)
        {
            // Mass is 4 while heavy, and GetNormal sets it back to 1.
            rigid.mass = 4;
        }
    }
    [PunRPC]
    public void GetNormal()
    {

        Heavy.SetActive(false);
        if (NetworkManager.instance.myserver)
        {
            rigid.mass = 1;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }



}
