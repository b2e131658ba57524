using System;
using GoogleMobileAds.Api;
using Scripts.Services;
using UnityEngine;

/// <summary>
/// Ads: the interstitial between screens and the rewarded video that gives a free hint. Ads stay
/// off for good once the "NoAd" pref is 1. The current screen is told by the loaded scene's name.
/// </summary>
public class Admob : MonoBehaviour
{
    const string InterstitialId = "INTERSTITIAL_AD_UNIT_ID";
    const string RewardedVideoId = "REWARDED_VIDEO_AD_UNIT_ID";

    public static Admob instance;

    InterstitialAd interstitial;

    public static bool NoAd
    {
        get { return PlayerPrefs.GetInt("NoAd") == 1; }
        set { PlayerPrefs.SetInt("NoAd", value ? 1 : 0); }
    }

    void Awake()
    {
        instance = this;

        // The video ad is one shared instance, so each handler is removed before it is added.
        RewardBasedVideoAd.Instance.OnAdLoaded -= HandleVideoLoaded;
        RewardBasedVideoAd.Instance.OnAdLoaded += HandleVideoLoaded;
        RewardBasedVideoAd.Instance.OnAdRewarded -= HandleVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdRewarded += HandleVideoRewarded;
        RewardBasedVideoAd.Instance.OnAdClosed -= HandleVideoClosed;
        RewardBasedVideoAd.Instance.OnAdClosed += HandleVideoClosed;

        RequestRewardedVideo();

        if (!NoAd)
        {
            RequestInterstitial();
        }
    }

    public void RequestInterstitial()
    {
        interstitial = new InterstitialAd(InterstitialId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// Shown only when loaded, then the next one is loaded; the time shown is what Game and the
    /// other screens count 3 minutes from.
    /// </summary>
    public void ShowInterstitial()
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            interstitial.Show();
            Game.lastAdTime = DateTime.Now;
            RequestInterstitial();
        }
    }

    static void RequestRewardedVideo()
    {
        RewardBasedVideoAd.Instance.LoadAd(new AdRequest.Builder().Build(), RewardedVideoId);
    }

    public void ShowRewardedVideo()
    {
        RewardBasedVideoAd.Instance.Show();
    }

    static void HandleVideoLoaded(object sender, EventArgs args)
    {
        UpdateVideoReadySprite();
    }

    static void HandleVideoClosed(object sender, EventArgs args)
    {
        RequestRewardedVideo();
    }

    /// <summary>
    /// One free hint, then the rewarded panel and the new hint count on the current screen.
    /// </summary>
    static void HandleVideoRewarded(object sender, Reward args)
    {
        PlayerPrefs.SetInt("Hints", PlayerPrefs.GetInt("Hints") + 1);
        GameCenterAI.CheckAchievement("FreeHintAch", 1, 1, GPGSIds.achievement_free_hint);

        switch (Application.loadedLevelName)
        {
            case "map":
                ShowRewarded(Map.instance.FogPanel, Map.instance.HintRewardedPanel);
                Map.instance.UpdateHintsCount();
                break;
            case "levels":
                ShowRewarded(Levels.instance.FogPanel, Levels.instance.HintRewardedPanel);
                Levels.instance.UpdateHintsCount();
                break;
            case "game":
                ShowRewarded(Game.instance.FogPanel, Game.instance.HintRewardedPanel);
                Game.instance.UpdateHintsCount();
                break;
        }
    }

    static void ShowRewarded(GameObject fogPanel, GameObject hintRewardedPanel)
    {
        fogPanel.SetActive(true);
        hintRewardedPanel.GetComponent<TweenPosition>().PlayForward();
    }

    /// <summary>
    /// The current screen's VideoReadySprite is on while a video is loaded.
    /// </summary>
    public static void UpdateVideoReadySprite()
    {
        var loaded = RewardBasedVideoAd.Instance.IsLoaded();

        switch (Application.loadedLevelName)
        {
            case "map":
                Map.instance.VideoReadySprite.SetActive(loaded);
                break;
            case "levels":
                Levels.instance.VideoReadySprite.SetActive(loaded);
                break;
            case "game":
                Game.instance.VideoReadySprite.SetActive(loaded);
                break;
        }
    }
}
