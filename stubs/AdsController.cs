// Plain stand-in for the ad networks' controller (AdsController, AdsResult): no ad network is
// here, so nothing is ready and a show answers its callback at once that no ad was shown. Every
// call is logged; the banner calls keep the banner's state.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AdsResult
{
    Watched,
    Skipped,
    NotShown,
}

public class AdsController : MonoBehaviour
{
    public static AdsController Instance;

    /// <summary>
    /// Every call that reached the controller, in order.
    /// </summary>
    public static readonly List<string> Calls = new List<string>();

    public bool BannerShown { get; private set; }

    private void Awake()
    {
        // The first living controller stays the one that the calls reach.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    private static void Log(string call)
    {
        Calls.Add(call);
        Debug.Log("Ads: " + call);
    }

    public bool IsFullscreenReady()
    {
        Log("IsFullscreenReady");
        return false;
    }

    public bool IsRewardReady()
    {
        Log("IsRewardReady");
        return false;
    }

    public void ShowRewardAd(Action<AdsResult> callback)
    {
        Log("ShowRewardAd");
        callback?.Invoke(AdsResult.NotShown);
    }

    public void ShowFullscreenAd(Action<AdsResult> callback)
    {
        Log("ShowFullscreenAd");
        callback?.Invoke(AdsResult.NotShown);
    }

    public void DropFullscreenCountdown() => Log("DropFullscreenCountdown");

    public void ToggleBanner(bool show)
    {
        Log("ToggleBanner(" + show + ")");
        BannerShown = show;
    }

    public void ReloadBanner() => Log("ReloadBanner");

    public void PauseByAds(bool pause) => Log("PauseByAds(" + pause + ")");
}
