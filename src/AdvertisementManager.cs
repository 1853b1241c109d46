using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class AdvertisementManager : MonoBehaviour {


    Sprite sprite;
    public Image image;
    public GameObject parent;

    public RawImage miniIcon;
    public Text iconText;

    [System.NonSerialized]
    public bool inView = false;

    public static AdvertisementManager instance;
    string url;


    Texture2D adImage;
    [System.NonSerialized]
    public bool isShown = false;
	// Use this for initialization
	void Awake () {
        instance = this;
        inView = false;
        isShown = false;
	}
    IEnumerator Start()
    {
        string platform = "ios";
#if UNITY_ANDROID
        platform = "android";
#endif
        WWW www = new WWW(Uri.EscapeUriString("http://ads.example/?game=52" + "&" + "platform=" + platform));

        yield return www;

        Debug.Log(www.text);
        if (string.IsNullOrEmpty(www.error))
        {
            AdData data;
            try
            {
                data = JsonUtility.FromJson<AdData>(www.text);
            }
            catch (Exception)
            {  
                isShown = true;
                yield break;
            }
            if (string.IsNullOrEmpty(data.yayinDurum) || data.yayinDurum.ToLower() == "false") {
                isShown = true;
                yield break;
            }

            if (!string.IsNullOrEmpty(data.banner))
            {
                WWW pic = new WWW(Uri.EscapeUriString("http://ads.example/upload/reklamlar/" + data.banner));
                yield return pic;
                if (string.IsNullOrEmpty(pic.error) && pic.texture != null)
                {
                    adImage = pic.texture; 
                }
            }
            else {
                isShown = true;
                yield break;
            }

            if (!string.IsNullOrEmpty(data.url))
            {
                url = data.url;
                ShowAd(adImage,url);
            }
            else {
                isShown = true;
                
            }

            if (!string.IsNullOrEmpty(data.icon))
            {
             

                WWW pic = new WWW(Uri.EscapeUriString("http://ads.example/upload/reklamlar/" + data.icon));
                yield return pic;
                if (string.IsNullOrEmpty(pic.error) && pic.texture != null)
                {
                    miniIcon.texture = pic.texture;
                    miniIcon.GetComponent<Button>().onClick.AddListener(() => { Application.OpenURL(url); });
                    iconText.text = "Play "+ data.yazi;
                    miniIcon.gameObject.SetActive(true);
                    miniIcon.transform.parent.gameObject.SetActive(true);
                    iconText.gameObject.SetActive(true);
                }
            }
            else
            {
                isShown = true;
                yield break;
            }
        }
        else
        {
            isShown = true;
        }



    }
    public void ShowAd()
    {
        ShowAd(adImage,url);
    }

    public void ShowAd(Texture2D picture,string url)
    {
        if (adController.current.firstAdShown)
        {
            return;
        }
        adController.current.firstAdShown = true;
        if (picture == null)
            return;

        isShown = true;

        sprite = Sprite.Create(picture, new Rect(0, 0, picture.width, picture.height), new Vector2(0.5f, 0.5f));

        image.sprite = sprite;
        inView = true;

        image.GetComponent<Button>().onClick.AddListener(() => { inView = false; parent.SetActive(false); Application.OpenURL(url); });

        parent.SetActive(true);

        float spriteWidth = image.sprite.rect.width;
        float spriteHeight = image.sprite.rect.height;

        double rate = spriteWidth / spriteHeight;
        float rectWidth = image.GetComponent<RectTransform>().rect.width;
        float rectHeight = image.GetComponent<RectTransform>().rect.height;

        if (rectHeight * rate <= rectWidth)
        {
            ResizeRect((float)(rectHeight * rate), rectHeight);
        }
        else {
            double height = rectWidth / rate;
            ResizeRect(rectWidth, (float)height);
        }

    }
    void ResizeRect(float width, float height)
    {
        image.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

    }
    public void CloseAd() {
        inView = false;
        parent.SetActive(false);
    }
}

[System.Serializable]
public class AdData {
    public int id;
    public string url;
    public string banner;
    public string yayinDurum;
    public string icon;
    public string oyunadi;
    public string yazi;
}
