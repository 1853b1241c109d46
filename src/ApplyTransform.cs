/*
 * Moves this object toward Pos a little each frame in a coroutine that Start launches and
 * OnDisable stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplyTransform : MonoBehaviour {


    public Vector2 Pos;

    [Range(1, 100)]
    public int smooth = 30;
	// Use this for initialization
	void Start () {
        StartCoroutine("UpdateData");

    }


    IEnumerator UpdateData()
    {

        while (true)
        {
            // The Lerp factor is deltaTime times smooth, so at 60 fps with smooth 30 it is 0.5 and
            // halves the remaining gap every frame.
            transform.position = Vector2.Lerp(transform.position, Pos, Time.deltaTime * smooth);
            yield return true;
        }
    }

    private void OnDisable()
    {
        StopCoroutine("UpdateData");
    }
}
