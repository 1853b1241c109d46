// Stand-in for iTween: MoveTo moves the object to "position" (local with "islocal") over "time" after "delay";
// easing and looping are not applied.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInOutBack
    }

    public enum LoopType
    {
        none
    }

    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd trailing argument is dropped here; iTween's Hash logs an error and returns null
        // instead.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        MoveTo(target, Hash("position", position, "time", time));
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    IEnumerator Start()
    {
        yield return new WaitForSeconds(Convert.ToSingle(args["delay"] ?? 0));
        bool local = args["islocal"] is bool b && b;
        float time = Convert.ToSingle(args["time"] ?? 1);
        Vector3 from = local ? transform.localPosition : transform.position;
        Vector3 to = (Vector3)args["position"];
        for (float t = 0; t < time; t += Time.deltaTime)
        {
            Place(local, Vector3.Lerp(from, to, t / time));
            yield return null;
        }
        Place(local, to);
        Destroy(this);
    }

    void Place(bool local, Vector3 position)
    {
        if (local)
        {
            transform.localPosition = position;
        }
        else
        {
            transform.position = position;
        }
    }
}
