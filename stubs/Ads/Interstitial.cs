// Stand-in for the interstitial ad network's plugin. There is no ad server here: LoadAd answers at once
// with OnAdLoaded; Show, when an ad is loaded, counts it (ShownCount), uses the ad up and raises OnAdClosed
// as the player closing it would. Loading fails (OnAdFailedToLoad) only when a test sets FailLoading.
// Test hooks (not network API): FailLoading, ShownCount, Reset().
using System;
using UnityEngine;

namespace Ads
{
    public class Interstitial
    {
        public static bool FailLoading;
        public static int ShownCount;

        public event Action OnAdLoaded;
        public event Action<string> OnAdFailedToLoad;
        public event Action OnAdClosed;

        private readonly string mAdUnitId;
        private bool mLoaded;

        public Interstitial(string adUnitId)
        {
            mAdUnitId = adUnitId;
        }

        // Test hook: loading succeeds again, nothing shown.
        public static void Reset()
        {
            FailLoading = false;
            ShownCount = 0;
        }

        public void LoadAd()
        {
            if (FailLoading)
            {
                mLoaded = false;
                Debug.Log("Interstitial " + mAdUnitId + ": failed to load");
                if (OnAdFailedToLoad != null)
                {
                    OnAdFailedToLoad("No fill");
                }
                return;
            }
            mLoaded = true;
            if (OnAdLoaded != null)
            {
                OnAdLoaded();
            }
        }

        public bool IsLoaded()
        {
            return mLoaded;
        }

        public void Show()
        {
            if (!mLoaded)
            {
                Debug.Log("Interstitial " + mAdUnitId + ": not loaded, nothing shown");
                return;
            }
            mLoaded = false;
            ShownCount++;
            Debug.Log("Interstitial " + mAdUnitId + ": shown");
            if (OnAdClosed != null)
            {
                OnAdClosed();
            }
        }
    }
}
