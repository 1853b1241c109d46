using UnityEngine;

/// <summary>
/// Keyboard test helper. U loads Lobby, M loads denemeTalbelix, and C calls the XpManager experience
/// calculation.
/// </summary>
public class denemeTalbelix : MonoBehaviour
{

    void Start() {
    
    }
    
    // Update is called once per frame
    void Update () {

        if (Input.GetKeyDown(KeyCode.U))
        {
            Application.LoadLevel("Lobby");
        }

        if (Input.GetKeyDown(KeyCode.M))
        {
            Application.LoadLevel("denemeTalbelix");
        }
        if (Input.GetKeyDown(KeyCode.C))
        {
            XpManager.instance.CalculateEarnedXp(6, true);        
        }
       
	}

   
}
