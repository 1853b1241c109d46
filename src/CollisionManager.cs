/*
 * Eliminates a player that touches a Block-tagged object, but only where NetworkManager reports
 * myserver. An eliminated player is marked by switching its Rigidbody2D to Kinematic, and
 * survivors are found by that same test. When one player is left, the survivor scores a point and
 * the code starts either the next round or the end of the game.
 */
using UnityEngine;

public class CollisionManager : Photon.MonoBehaviour {

    /// <summary>
    /// Static, so it counts eliminations across every player object in the round; it is reset to
    /// zero once the round is decided.
    /// </summary>
    public static int LeftedPlayer = 0;

    public void OnCollisionEnter2D(Collision2D collision2D)

    {
        if (collision2D.gameObject.tag == "Block" && NetworkManager.instance.myserver)
        {
            GetComponent<CircleCollider2D>().enabled = false;
            GetComponent<SpriteRenderer>().enabled = false;

            GetComponent<RPCfunctions>().Die(gameObject);



            GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            LeftedPlayer++;

            // With 4 players, the third elimination makes 4 - 3 == 1 and decides the round.
            if ((PhotonNetwork.playerList.Length - LeftedPlayer) == 1 )
            {
                LeftedPlayer = 0;

                // While GameCount is above zero, the survivor gets ReStart and the win screen;
                // otherwise NewGame, the finish screen and XP run.
                if (GameManager.instance.GameCount> 0)
                {
                    foreach (var item in  GameObject.FindGameObjectsWithTag("Player"))
                    {
                        if (item.GetComponent<Rigidbody2D>().bodyType != RigidbodyType2D.Kinematic)
                        {
                            item.GetComponent<PhotonView>().owner.AddScore(1);


                            StartCoroutine(GameManager.instance.ReStart(item.GetComponent<PhotonView>().owner));
                            StartCoroutine(GameUIManager.instance.OpenWinScreen(item.GetComponent<PhotonView>().owner));

                        }
                    }

                   

                    // A new map is created only after RoundCount has reached zero, and not when
                    // GameCount equals 1.
                    if (GameManager.instance.RoundCount == 0 && GameManager.instance.GameCount!= 1)
                    {
                            GameManager.instance.CreateNewMap();

                    }
                    }
                else
                {
                    foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
                    {
                        if (item.GetComponent<Rigidbody2D>().bodyType != RigidbodyType2D.Kinematic)
                        {
                            item.GetComponent<PhotonView>().owner.AddScore(1);


                            StartCoroutine(GameManager.instance.NewGame(item.GetComponent<PhotonView>().owner));
                            StartCoroutine(GameUIManager.instance.OpenFinishScreen(item.GetComponent<PhotonView>().owner));

                            // XP uses the local player's score, together with whether the local
                            // player is the survivor.
                            XpManager.instance.CalculateEarnedXp(PhotonNetwork.player.GetScore(),  item.GetComponent<PhotonView>().owner == PhotonNetwork.player);
                            

                        }
                    }


                }
            }
            }
        }
    
}
