/*
 * Static settings kept in PlayerPrefs; each property reads or writes its key at once, and an unset
 * key reads as 0 or false.
 */
using UnityEngine;

public class Items {

    public static int ornek
    {
        get
        {
            return PlayerPrefs.GetInt("ornek",0);
        }
        set
        {
            PlayerPrefs.SetInt("ornek", value);
        }
    }
    public static bool IsNoAds
    {
        get
        {
            // Any stored value other than 0 reads as true.
            return PlayerPrefs.GetInt("IsNoAds", 0) ==0? false:true;
        }
        set
        {
            PlayerPrefs.SetInt("IsNoAds", value ? 1 : 0);
        }
    }
}
