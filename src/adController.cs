/*
 * Keeps a single ad controller alive across scenes and limits interstitials with a timer.
 * timeCheck turns true only after an Invoke delay: 50 s at start, and 180 s after each
 * interstitial or completed rewarded ad. Only then, and unless Items.IsNoAds is set, is an
 * interstitial shown. Rewarded ads store a one-shot adSuccess action that the incentivized
 * listener runs on "incentivized_result_complete" and then clears. Interstitial callbacks in
 * interAdResult run once on hide, failure or fetch failure. Other classes use it through the
 * static current.
 */
using UnityEngine;
using Heyzap;
using UnityEngine.UI;

public class adController : MonoBehaviour {

    [HideInInspector]
    public static adController current;
    private int gameStartCounter = 0;
    [HideInInspector]
    public bool timeCheck = false;

    [HideInInspector]
    public bool timeCheckForIncentivized = true;

    private int startGameDelayTime = 50;
    private int ad2adDelayTime = 180;
    private int afterIncentivizedDelay = 180;
    private int afterIncentivizedDelayForIncentivized = 180;

    [HideInInspector]
    public bool showAds = true;

    System.Action adSuccess;
    System.Action interAdResult;

    public bool appOpening = true;

    public bool firstAdShown = false;

    HZBannerShowOptions showOptions;

    void Awake()
    {
        // The object survives scene loads. Later copies destroy themselves, so current keeps the
        // first one.
        DontDestroyOnLoad(this.gameObject);
        if (current == null)
        {
            current = this;
            this.gameObject.name = "adControllerObj";
        }
        else
        {
            Destroy(this.gameObject);
        }

    }

    // Use this for initialization
    void Start () {

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        // The first interstitial is allowed only after startGameDelayTime seconds.
        timeCheckStart(startGameDelayTime);
        HZIncentivizedAd.AdDisplayListener adListener = delegate (string adState, string adTag) {
            if (adState.Equals("incentivized_result_complete"))
            {
                onIncentivizedAdSuccess();
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {

            }
            if (adState.Equals("available"))
            {

            }
        };
        HZInterstitialAd.AdDisplayListener listener = delegate (string state, string tag) {
            if (state.Equals("show"))
            {

            }
            // Hide, failure and fetch failure each run the pending callback once and clear it, so
            // a caller waiting on showAd always goes on.
            if (state.Equals("hide") && interAdResult != null)
            {
                interAdResult();
                interAdResult = null;
            }
            if (state.Equals("failed") && interAdResult != null)
            {
                interAdResult();
                interAdResult = null;
            }
            if (state.Equals("available"))
            {

            }

            if (state.Equals("fetch_failed") && interAdResult != null)
            {
                interAdResult();
                interAdResult = null;
            }
            if (state.Equals("audio_starting"))
            {

            }
            if (state.Equals("audio_finished"))
            {

            }
        };
        HZInterstitialAd.SetDisplayListener(listener);
        timeCheckForIncentivized = true;
        HZIncentivizedAd.SetDisplayListener(adListener);
        fetchIncentivizedAd();
        interAdResult = null;

        showOptions = new HZBannerShowOptions();
    }

    public void ShowBannerAd(bool isTop = true)
    {
        if(isTop)
        {
            showOptions.Position = "top";
        }
        else
        {
            showOptions.Position = "bottom";
        }

        HZBannerAd.ShowWithOptions(showOptions);
    }
    public void HideBannerAd()
    {
        HZBannerAd.Hide();
    }
    public void onGameStart()
    {
        
    }
    public void timeCheckStart(int delayTime)
    {
        // Cancelling first keeps a single pending activation, so each call restarts the wait from
        // zero.
        timeCheck = false;
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }
    public void timeCheckStartForIncentivized(int delayTime)
    {
        timeCheckForIncentivized = true;
    }
    void timeCheckActivate()
    {
        timeCheck = true;
    }
    void timeCheckActivateForIncentivized()
    {
        timeCheckForIncentivized = true;
    }
    public bool isInterstialTime()
    {
        // True only after the delay has passed and when the no-ads purchase is not set.
        if (timeCheck && !Items.IsNoAds)
        {
            return true;
        }
        return false;
    }
    public void showAd(System.Action callback = null)
    {
        // When no ad is shown, the callback runs at once.
        interAdResult = null;
        if (callback != null)
        {
            interAdResult = callback;
        }
        if (timeCheck && !Items.IsNoAds)
        {
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
        else if (callback != null)
        {
            interAdResult = null;
            callback();
        }
    }
    public void showAdNoCallBack()
    {
        // The first call after the controller starts only clears appOpening and shows nothing.
        if (appOpening)
        {
            appOpening = false;
            return;
        }
        Debug.Log("show addd");
        if (timeCheck && !Items.IsNoAds)
        {
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }
    public void fetchIncentivizedAd()
    {
        // Fetches only when no rewarded ad is loaded.
        if (!HZIncentivizedAd.IsAvailable())
            HZIncentivizedAd.Fetch();
    }
    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }
    public void ShowIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Show();
        }
    }
    public void onIncentivizedAdSuccess()
    {
        // A completed rewarded ad also pushes the next interstitial back by
        // afterIncentivizedDelay.
        timeCheckStart(afterIncentivizedDelay);
        afterIncentivizedDelayForIncentivized *= 2;
        // Runs the stored reward once and clears it, so a second completion event grants nothing.
        if (adSuccess != null)
        {
            adSuccess();
            adSuccess = null;
        }
    }

    public void ShowIncentivizedAdForUnlocukCharacter(ShopButtonOnClick newCharacter)
    {
        // The reward is stored before the show call. If no ad is available, nothing shows and
        // adSuccess stays set until a later completion.
        adSuccess = () => {newCharacter.OpenThisIcon(); };
        ShowIncentivizedAd();
    }

    public void ShowIncentivizedAdForDoubleXP()
    {
        // xpToAdd is doubled before ShowReachedNewLevelPopUp applies it, so 6 earned becomes 12.
        adSuccess = () => { XpManager.instance.xpToAdd *= 2; UIManager.instance.ShowReachedNewLevelPopUp(); };
        ShowIncentivizedAd();
    }
    public void ShowIncentivizedAdForGold()
    {
        // With no ad ready, it returns before replacing adSuccess.
        if (!isIncentivizedAvailable())
        {
            return;
        }
        adSuccess = () => { UIManager.instance.GiveFreeCoins(); };
        ShowIncentivizedAd();
    }

    public void TestHeyzap()
    {
        Debug.Log("test heyzap");
        HeyzapAds.ShowMediationTestSuite();
    }
}
