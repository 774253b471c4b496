// Stand-ins for the ad and Facebook SDKs (Unity Ads, Facebook SDK, Google AdMob, Audience Network):
// plain and synchronous, each prints a line when an ad shows.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements {

    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        public static bool isSupported = true, ready = true; // stand-in only: a test may make it not ready

        public static bool IsReady() => ready;

        public static void Show(ShowOptions options = null) {
            Console.WriteLine("ad: Unity Ads video");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}

namespace Facebook.Unity {

    public static class FB {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null) {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing in this stub; the Facebook SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }
    }
}

namespace GoogleMobileAds.Api {

    public class AdRequest {
        public class Builder {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class InterstitialAd(string adUnitId) {
        bool loaded;

        /// <summary>
        /// Loads at once and always succeeds in this stub, whatever the request, while AdMob loads
        /// over the network and can fail.
        /// </summary>
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public void Show() {
            Console.WriteLine("ad: AdMob interstitial " + adUnitId);
            loaded = false;
        }
    }
}

namespace AudienceNetwork {

    // loads only with a placement id
    public class InterstitialAd(string placementId) {
        public Action InterstitialAdDidLoad, InterstitialAdWillLogImpression, InterstitialAdDidClick;
        public Action<string> InterstitialAdDidFailWithError;

        public void Register(GameObject gameObject) { }

        public void LoadAd() {
            if (string.IsNullOrEmpty(placementId)) {
                InterstitialAdDidFailWithError("no placement id");
            }
            else {
                InterstitialAdDidLoad();
            }
        }

        public void Show() {
            Console.WriteLine("ad: Audience Network interstitial " + placementId);
            InterstitialAdWillLogImpression();
        }
    }
}
