using UnityEngine;

public class Senkron : Photon.MonoBehaviour
{
    Rigidbody2D rigid;

    public static Senkron instance;

    float lastJumpTime;
    public bool collisionEntered;

    Vector2 direction = Vector2.zero;

    [System.Serializable]
    public class PosData
    {
        public float x;
        public float y;
        public int I;
        public PosData()
        {
            x = 0;
            y = 0;
            I = 0;

        }
    }
    /// <summary>
    /// Four slots; empty ones stay null and every reader skips them.
    /// </summary>
    public static PosData[] UsersTransforms = new PosData[4];


    void Awake()
    {
        instance = this;
        rigid = GetComponent<Rigidbody2D>();
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {




        if (stream.isWriting)
        {
            // A non-host owner writes its input, and the host writes the whole array. Reads below
            // must match this order.
            if (photonView.isMine && NetworkManager.instance.myserver == false)
                stream.SendNext(MoveJoystick.direction);
            if (NetworkManager.instance.myserver)


                stream.SendNext(JsonFx.Json.JsonWriter.Serialize(UsersTransforms));


        }
        else

        {
            // The host reads a direction only from views it does not own, and non-hosts read the
            // JSON string. A failed read or parse is ignored, and earlier positions remain.
            if (photonView.isMine == false && NetworkManager.instance.myserver)
                direction = (Vector2)stream.ReceiveNext();
            if (NetworkManager.instance.myserver == false)
            {
                object data = null;

                try
                {
                    data = stream.ReceiveNext();

                    SetTransforms(data.ToString());




                }
                catch (System.Exception)
                {

                }
            }




        }


    }


    void SetTransforms(string TransformJson)
    {
        PosData[] posData = JsonFx.Json.JsonReader.Deserialize<PosData[]>(TransformJson);



        GameObject[] Players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject pl in Players)
        {
            foreach (PosData item in posData)
            {
                if (item != null && pl.GetComponent<PhotonView>().viewID == item.I)
                {

                    Vector2 vector = new Vector2(item.x, item.y);
                    pl.GetComponent<ApplyTransform>().enabled = true;
                    pl.GetComponent<ApplyTransform>().Pos = vector;

                }

            }
        }

    }
    void FixedUpdate()
    {

        if (NetworkManager.instance.myserver)
        {

            ApplyPhysics();
        }




    }


    void ApplyPhysics()
    {
        if (rigid != null)
        {
            // Horizontal input is scaled by 1.2, so a direction of (1, 0) pushes with 1.2 times
            // flyForce each fixed step.
            Vector2 velocity = new Vector2(direction.x * 1.2f, direction.y);

            rigid.AddForce(velocity * Controller.flyForce * Time.fixedDeltaTime);

            // A jump needs upward input, ground contact, and more than 0.5 s since the last jump.
            if (direction.y > 0 && Time.time - lastJumpTime > .5f)
            {
                if (collisionEntered)
                {
                    lastJumpTime = Time.time;

                    rigid.AddForce(Vector2.up * Controller.jumpForce * Time.fixedDeltaTime, ForceMode2D.Impulse);
                }
            }

            foreach (PosData item in UsersTransforms)
            {
                if (item != null && item.I == photonView.viewID)
                {
                    // Rounded to two decimals, with ties away from zero; for example, 3.14159 is
                    // stored as 3.14, which keeps the JSON short.
                    item.x = (float)System.Math.Round(transform.position.x, 2, System.MidpointRounding.AwayFromZero);
                    item.y = (float)System.Math.Round(transform.position.y, 2, System.MidpointRounding.AwayFromZero);
                }
            }


        }
        else
        {
            // With no body yet (TakeServer adds one), the lookup is tried again each step.
            rigid = GetComponent<Rigidbody2D>();

        }
    }
    void OnCollisionEnter2D(Collision2D collision2D)
    {
        // Only contacts below the centre count as ground, and leaving any collision clears the
        // flag.
        if (collision2D.contacts[0].point.y < transform.position.y)
        {
            collisionEntered = true;
        }

    }

    void OnCollisionExit2D(Collision2D collision2D)
    {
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
