/*
 * Steers the local player's ball from the on-screen joystick and the Space key, adding force and
 * setting mass each frame. It also registers every spawned player object with NetworkManager and a
 * free Senkron slot. Unless test is set, this component stays enabled only on the locally owned
 * object where NetworkManager.myserver is true. Ground contact for jumping comes from the
 * collision callbacks, which set collisionEntered; GameManager also clears that flag at round
 * start.
 */
using UnityEngine;

public class Controller : Photon.MonoBehaviour {

    Rigidbody2D rigid;
    CircleCollider2D circleColl;
    Vector2 moveDir;
    bool isheavy;

    float lastSendRateTime;

    /// <summary>
    /// Static and shared by every instance; it scales the per-frame steering force in ApplyPhysics.
    /// </summary>
    public static int flyForce = 200;
    public static int jumpForce = 200;

    float lastApplyTime;

    float _moveX, _moveY;
    bool _isheavy;

    float lastJumpTime;

    public bool collisionEntered;

    private bool rewardClaimed = false;
    private Collider2D lastColl;

    public bool test = false;

    

    Collider2D[] colls = new Collider2D[5];

    public void signVaribles()
    {
        rigid = GetComponent<Rigidbody2D>();
        circleColl = GetComponent<CircleCollider2D>();

        // Keeps the player object alive across scene loads.
        DontDestroyOnLoad(gameObject);

    }

 
	public void Awake () {

            signVaribles();
        if (!test)
        {
            // Builds the NetworkManager entry from this object's PhotonView, its owner and its
            // RPCfunctions.
            NetworkManager.GamePlayers myplayer = new NetworkManager.GamePlayers();
        myplayer.PlayerGO = gameObject;
        myplayer.PlayerView = gameObject.GetComponent<PhotonView>();
        myplayer.PlayerPhoton = gameObject.GetComponent<PhotonView>().owner;
        myplayer.PlayerControl = this;
        myplayer.PlayerRPC = gameObject.GetComponent<RPCfunctions>();


        if (!photonView.isMine)
        {
            gameObject.name = "other";
            myplayer.LocalPlayer = false;
        }
        else
        {
            myplayer.LocalPlayer = true;

            NetworkManager.instance.MyPlayer = myplayer;


            gameObject.name = "myPlayer";

                GameUIManager.instance.MyHeavySprite = gameObject.transform.FindChild("Mass").gameObject;

            }

            // Claims the first empty slot of the four in Senkron.UsersTransforms with this view's
            // ID; if all four are taken, nothing is stored.
            for (int i = 0; i < 4; i++)
        {
            if(Senkron.UsersTransforms[i] == null)
            {
                Senkron.PosData p = new Senkron.PosData();

                p.I = photonView.viewID;

                    Senkron.UsersTransforms[i] = p;

                break;
            }
        }


        NetworkManager.instance.AllPlayers.Add(myplayer);
        // Clients that are not myserver drop the Rigidbody2D altogether.
        if (!NetworkManager.instance.myserver)
        {
            Destroy(GetComponent<Rigidbody2D>());
        }
        if (!photonView.isMine || !NetworkManager.instance.myserver)
        {
                this.enabled = false;
            }

        
        }
    }



    bool isGrounded()
    {
        // Two rays start 0.07 to either side of the center; with a radius of 0.5 each reaches 0.25
        // + 0.2 = 0.45 downward.
        RaycastHit2D raycastHit = Physics2D.Raycast(transform.position + Vector3.right * .07f, Vector2.down, circleColl.radius / 2 + 0.2f);
        RaycastHit2D raycastHit1 = Physics2D.Raycast(transform.position - Vector3.right * .07f, Vector2.down, circleColl.radius / 2 + 0.2f);

        return raycastHit.collider != null || raycastHit1.collider != null;



    }

	// Update is called once per frame
	void Update () {

        UpdateControlls();
        ApplyPhysics();

        
	}
    private void LateUpdate()
    {
        // Eases moveDir toward zero by deltaTime times 3 after each frame; the next
        // UpdateControlls sets it from the joystick again.
        moveDir = Vector2.Lerp(moveDir, Vector2.zero, Time.deltaTime * 3);

    }

    void UpdateControlls()
    {
        moveDir.x = MoveJoystick.direction.x;
        moveDir.y = MoveJoystick.direction.y;

        //-----------PC Buttons
        if (Input.GetKeyDown(KeyCode.Space))
        {
            isheavy = true;
        }
        if (Input.GetKeyUp(KeyCode.Space))
        {
            isheavy = false;
        }
    }
    void ApplyPhysics()
    {
        Vector2 velocity;

     // Horizontal input is scaled by 1.2, so sideways steering is slightly stronger than vertical.
     velocity = new Vector2(moveDir.x * 1.2f, moveDir.y );

            rigid.AddForce(velocity * flyForce * Time.deltaTime);


            // Holding Space makes the ball six times heavier.
            rigid.mass = isheavy ? 6 : 1;


    
        if(moveDir.y > 0)
        {
            // A jump needs upward joystick input, more than 0.5 s since the last jump, and a
            // contact from below.
            if (Time.time - lastJumpTime > 0.5f)
            {
                if (collisionEntered)
                {
                    lastJumpTime = Time.time;
                    // With a 0.02 fixed step, this is an impulse of 200 * 0.02 = 4 upward.
                    rigid.AddForce(Vector2.up * jumpForce * Time.fixedDeltaTime, ForceMode2D.Impulse);

                }
               
            }
        }
        
    }


    void OnCollisionEnter2D(Collision2D collision2D)
    {
        // Only a contact point below the center counts as standing on something; hits from above
        // leave the flag as it was.
        if(collision2D.contacts[0].point.y < transform.position.y)
        {
            collisionEntered = true;
        }

    }
    void OnCollisionExit2D(Collision2D collision2D)
    {
        // Any exit clears the flag, and OnCollisionStay2D sets it again on the next step if a
        // contact below remains.
        collisionEntered = false;
    }
    void OnCollisionStay2D(Collision2D collision2D)
    {
        if (collision2D.contacts[0].point.y < transform.position.y)
        {
            collisionEntered = true;
        }
    }

}
