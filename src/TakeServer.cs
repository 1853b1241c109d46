/*
 * When enabled, makes this client the host. Every Player-tagged object gets a rotation-locked
 * Rigidbody2D using rigidMat and has its ApplyTransform turned off. Then myserver is set, and the
 * local player's Controller is prepared and enabled.
 */
using UnityEngine;

public class TakeServer : MonoBehaviour
{
    public PhysicsMaterial2D rigidMat;


    void OnEnable()
    {


        print("taking server");
        GameObject[] Players = GameObject.FindGameObjectsWithTag("Player");
        foreach (GameObject player in Players)
        {
            player.AddComponent<Rigidbody2D>();
            player.GetComponent<Rigidbody2D>().freezeRotation = true;
            player.GetComponent<Rigidbody2D>().sharedMaterial = rigidMat;
            player.GetComponent<ApplyTransform>().enabled = false;


        }
        NetworkManager.instance.myserver = true;
        NetworkManager.instance.MyPlayer.PlayerControl.signVaribles();
        NetworkManager.instance.MyPlayer.PlayerControl.enabled = true;


    }
}
