// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api): a rewarded video and an interstitial that are
// loaded as soon as LoadAd is called and, when shown, log it and unload. A shown rewarded video pays its reward
// through OnAdRewarded.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        private AdRequest()
        {
        }

        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs
    {
        public string Type;
        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        private static RewardBasedVideoAd instance;
        private readonly AdSlot slot = new AdSlot("Rewarded video");

        private RewardBasedVideoAd()
        {
        }

        public static RewardBasedVideoAd Instance
        {
            get
            {
                if (instance == null)
                    instance = new RewardBasedVideoAd();
                return instance;
            }
        }

        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            slot.Load(adUnitId);
        }

        public bool IsLoaded()
        {
            return slot.loaded;
        }

        public void Show()
        {
            if (slot.Show())
                OnAdRewarded?.Invoke(this, new Reward { Type = "Reward", Amount = 1 });
        }
    }

    public class InterstitialAd
    {
        private readonly string adUnitId;
        private readonly AdSlot slot = new AdSlot("Interstitial");

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            slot.Load(adUnitId);
        }

        public bool IsLoaded()
        {
            return slot.loaded;
        }

        public void Show()
        {
            slot.Show();
        }
    }

    // What both ads share: loaded by a request, unloaded when shown; each step is logged.
    internal class AdSlot
    {
        private readonly string kind;
        internal bool loaded;

        internal AdSlot(string kind)
        {
            this.kind = kind;
        }

        internal void Load(string adUnitId)
        {
            loaded = true;
            Debug.Log(kind + " ad loaded: " + adUnitId);
        }

        internal bool Show()
        {
            if (!loaded)
            {
                Debug.Log(kind + " ad not loaded");
                return false;
            }
            loaded = false;
            Debug.Log(kind + " ad shown");
            return true;
        }
    }
}
