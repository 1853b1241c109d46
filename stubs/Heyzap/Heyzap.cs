// Stand-in for the Heyzap ads SDK: no ad network is reached. Ads "show" at once, tell their listener what a shown ad
// tells, and write a line to the log.
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap started for " + publisherId);
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap mediation test suite shown");
        }
    }

    public static class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;
        internal static bool available;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Fetch()
        {
            // Availability turns on at once in this stub. The real SDK's fetch completes later
            // over the network and can fail, leaving IsAvailable false.
            available = true;
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            Debug.Log("Rewarded video shown");
            listener?.Invoke("show", null);
            listener?.Invoke("incentivized_result_complete", null);
            listener?.Invoke("hide", null);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);

        static AdDisplayListener listener;

        public static void SetDisplayListener(AdDisplayListener displayListener)
        {
            listener = displayListener;
        }

        public static void Show()
        {
            Debug.Log("Interstitial ad shown");
            listener?.Invoke("show", null);
            listener?.Invoke("hide", null);
        }
    }

    public class HZBannerShowOptions
    {
        public string Position;
    }

    public static class HZBannerAd
    {
        internal static string shownAt;

        public static void ShowWithOptions(HZBannerShowOptions showOptions)
        {
            shownAt = showOptions.Position;
            Debug.Log("Banner ad shown at the " + shownAt);
        }

        public static void Hide()
        {
            shownAt = null;
            Debug.Log("Banner ad hidden");
        }
    }
}
