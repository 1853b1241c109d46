/*
 * Runs the round and game cycle of a match. In Awake each client spawns its own player, and the
 * myserver side scatters players over spawn points and picks a fresh map. SetStartSync counts down
 * each round, then releases players and objects tagged RigidObje. CollisionManager calls ReStart
 * when a round is won and games remain, which reloads the same map, or NewGame once GameCount
 * reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : Photon.MonoBehaviour {

    public static GameManager instance;

    public int RoundCount = 2;
    /// <summary>
    /// Both counters drop at each round start in SetStartSync. With the default of 7, the first
    /// round leaves GameCount at 6, and the round that starts at 0 ends with NewGame, so seven
    /// rounds are played.
    /// </summary>
    public int GameCount = 7;
    public List<GameObject> Maps = new List<GameObject>();

    public GameObject ActiveMap;

    GameObject map;

    /// <summary>
    /// Map indices already picked, so CreateNewMap never repeats a map while this manager lives.
    /// </summary>
    List<int> UsedIndexs = new List<int>();

    public bool GameEnded;

    int lastMapIndex;

    private void Awake()
    {
        instance = this;
        // Every client creates its own player at the origin; only myserver moves players to spawn
        // points.
        NetworkManager.instance.CreatePlayer(Vector3.zero);


            if (NetworkManager.instance.myserver)
            {
            StartCoroutine("SetStartPos");
            CreateNewMap();

        }
      

    }

    private void Start()
    {
        

        StartCoroutine("SetStartSync");
        PhotonNetwork.player.SetScore(0);
        adController.current.HideBannerAd();
    }

    IEnumerator SetStartPos()
    {
        // Waits until every Photon player has a Player-tagged object in the scene.
        yield return new WaitUntil(() => GameObject.FindGameObjectsWithTag("Player").Length == PhotonNetwork.playerList.Length);

        List<int> usedNumbers = new List<int>();

        GameObject[] SpawnPos = GameObject.FindGameObjectsWithTag("Respawn");
       

        // Draws random Respawn indices and retries with i-- on a repeat, so each player gets a
        // distinct spawn point; this requires at least as many spawn points as players.
        for (int i = 0; i < GameObject.FindGameObjectsWithTag("Player").Length; i++)
        {
            int randomIndex = UnityEngine.Random.Range(0, SpawnPos.Length);
            bool usedbefore = false;

            foreach (var item in usedNumbers)
            {
                if (item == randomIndex)
                {
                    usedbefore = true;
                    break;
                }
            }

            if (!usedbefore)
            {
                GameObject.FindGameObjectsWithTag("Player")[i].transform.position = SpawnPos[randomIndex].transform.position; usedNumbers.Add(randomIndex);
            }
            else
            {
                i--;
            }
        }
        usedNumbers.Clear();
    }

    public IEnumerator SetStartSync()
    {
        yield return new WaitForSeconds(0.1f);

        yield return new WaitUntil(() => GameObject.FindGameObjectsWithTag("Player").Length == PhotonNetwork.playerList.Length);

        RoundCount--;
        GameCount--;

        // Clears the local controller's ground flag, so no jump carries over from the last round.
        NetworkManager.instance.MyPlayer.PlayerControl.collisionEntered = false;

        foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
        {
            item.GetComponent<CircleCollider2D>().enabled = true;
            item.GetComponent<SpriteRenderer>().enabled = true;
        }

        // A 4-second countdown in one-second waits comes before players are released.
        float timer = 4;
       
        while(timer > 0)
        {
            yield return new WaitForSeconds(1);
            timer--;
        }

        if (NetworkManager.instance.myserver)
        {
            // Only myserver makes players Dynamic again; they were set Kinematic on elimination or
            // in ReStart and NewGame.
            foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
            {               
                item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
                item.GetComponent<Senkron>().collisionEntered = false;
            }
       }

        // Objects tagged RigidObje are released 0.2 s after the players.
        yield return new WaitForSeconds(.2f);

        foreach (var item in GameObject.FindGameObjectsWithTag("RigidObje"))
        {
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        }


    }



    public IEnumerator ReStart( PhotonPlayer Winner)
    {
        // Rebuilds the map at lastMapIndex, destroying the current network instance first.
        CreateLastMap();

        foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
        {
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            // Each player is told through SendRestart and parked at the origin; SetStartPos then
            // assigns spawn points.
            item.GetComponent<RPCfunctions>().SendRestart(item,Winner);
            item.transform.position = Vector3.zero;
        }


        StartCoroutine("SetStartPos");
        // SetStartSync waits another 0.1 s plus the player check, so positions are set before the
        // countdown. Trace: RoundCount goes 2 to 1 at the first start, then 0, and CreateNewMap
        // resets it to 2, so each map lasts two rounds.
        yield return new WaitForSeconds(.1f);
        StartCoroutine("SetStartSync");
        
        
    }

    public IEnumerator NewGame(PhotonPlayer Winner)
    {
        foreach (var item in GameObject.FindGameObjectsWithTag("Player"))
        {
            item.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            item.GetComponent<RPCfunctions>().SendNewGame(item, Winner);
            item.transform.position = Vector3.zero;
        
        }

        yield return new WaitForSeconds(.1f);

    }



    #region Map İşlemleri

    public void CreateLastMap()
    {
        if(map != null)
        {
            PhotonNetwork.Destroy(map.GetPhotonView());

        }
        

        map = PhotonNetwork.Instantiate(Maps[lastMapIndex].name, Vector3.zero, Quaternion.identity, 0);
    }

    public void CreateNewMap()
    {
        RoundCount = 2;

        int mapIndex = 0;

        bool loopEnd = false;

        // Draws random indices until it finds one not in UsedIndexs; the break leaves the loop as
        // soon as one is found.
        while (!loopEnd)
        {
            int randomIndex = UnityEngine.Random.Range(0, Maps.Count);
            bool usedbefore = false;

            foreach (var item in UsedIndexs)
            {
                if (item == randomIndex)
                {
                    usedbefore = true;
                    break;
                }
            }

            if (!usedbefore)
            {
                mapIndex = randomIndex;
                UsedIndexs.Add(randomIndex);
                loopEnd = true;
                break;
            }
        }

        if (map != null)
        {
            PhotonNetwork.Destroy(map.GetPhotonView());

        }

        // Instantiated through Photon by prefab name; the index is kept so CreateLastMap can
        // rebuild the same map.
        map = PhotonNetwork.Instantiate(Maps[mapIndex].name, Vector3.zero, Quaternion.identity, 0);
        lastMapIndex = mapIndex;


    }


  






    #endregion


}
