/*
 * Keeps one rewarded video and one interstitial loaded, and publishes itself as the static manager
 * once Start runs. AdsShow shows an interstitial on every third call unless ads were removed. A
 * finished rewarded video grants gems of the kind held in rewardedType and then reloads.
 */
using GoogleMobileAds.Api;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager manager;
    public static float adsCount;
    /// <summary>
    /// Set this before calling ShowRewardBasedVideo, because the reward handler reads it only when
    /// the reward arrives.
    /// </summary>
    public static int rewardedType;

    public RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;

    private string rewardedAdUnitId = "rewarded-ad-unit-id";
    private string interstitialAdUnitId = "interstitial-ad-unit-id";

    void Start()
    {
        manager = this;
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        RequestRewardBasedVideo();
        RequestInterstitial();
    }

    public void ShowRewardBasedVideo()
    {
        if (rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    public void AdsShow(float delay)
    {
        adsCount++;
        // Counts calls across the session: calls 1 and 2 do nothing, and call 3 resets the count
        // to 0 and schedules the ad, even when RemoveAds is 1.
        if (adsCount >= 3)
        {
            adsCount = 0;
            if (PlayerPrefs.GetInt("RemoveAds") != 1)
            {
                Invoke("ShowInterstitial", delay);
            }
        }
    }

    private void ShowInterstitial()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            // A shown ad is unloaded, so a fresh one is requested; if none was loaded, this third
            // call passes without an ad.
            RequestInterstitial();
        }
    }

    private void RequestRewardBasedVideo()
    {
        rewardBasedVideo.LoadAd(new AdRequest.Builder().Build(), rewardedAdUnitId);
    }

    private void RequestInterstitial()
    {
        interstitial = new InterstitialAd(interstitialAdUnitId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    private void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        UIControl.control.BuyCompleteGem(rewardedType);
        RequestRewardBasedVideo();
    }
}
