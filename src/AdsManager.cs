/*
 * Sizes a banner strip and keeps the in-game banner in step with the screen, and routes ad
 * requests to the shared AdsController. The static wrappers do nothing, or return false, while
 * AdsController.Instance is null, so they can be called before the ad SDK is up. The static
 * BannerEnabled flag joins the stored ads setting with the requested visibility. ToggleBanner and
 * UpdateBanner pass that flag on to the controller. FixedUpdate watches the aspect ratio and, on a
 * switch between landscape and portrait, reloads the banner and resizes the panels.
 */
using UnityEngine;
using UnityEngine.UI;
using UITemplate;

public class AdsManager : MonoBehaviour
{
    public static AdsManager CurrentInstance;
    public RectTransform BannerPanel;
    public RectTransform MainPanel;
    public bool ActiveOnAwake;

    private float dpxRatio = 1;
    public static bool BannerEnabled = true;

    private ScreenOrientation currentOrientation;

    /// <summary>
    /// Shows the banner only when ads are enabled in the stored profile; the panel height is set
    /// before the controller is told.
    /// </summary>
    public void ToggleBanner(bool showBanner)
    {
        BannerEnabled = AdsProfiler.AdsEnabled && showBanner;
        if (BannerEnabled)
        {
            UpdateBannerSize();
        }
        else
        {
            SetBannerSize(0);
        }
        UpdateBanner();
    }

    public void ShowFullscreenAdLocal()
    {
        // Passes a no-op callback rather than null.
        ShowFullscreenAd((result) => { });
    }

    public static bool IsFullscreenReady()
    {
        if (AdsController.Instance == null)
        {
            return false;
        }
        return AdsController.Instance.IsFullscreenReady();
    }

    public static bool IsRewardReady()
    {
        if (AdsController.Instance == null)
        {
            return false;
        }
        return AdsController.Instance.IsRewardReady();
    }

    public static void ShowRewardAd(System.Action<AdsResult> callback)
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.ShowRewardAd(callback);
    }

    public static void ShowFullscreenAd(System.Action<AdsResult> callback)
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.ShowFullscreenAd(callback);
    }

    public static void ShowFullscreenAd()
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.ShowFullscreenAd(null);
    }

    public static void DropFullscreenCountdown()
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.DropFullscreenCountdown();
    }

    public static void UpdateBanner()
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        // Sends the shared static flag, so every caller gets the state last set by ToggleBanner or
        // Awake.
        AdsController.Instance.ToggleBanner(BannerEnabled);
    }

    public static void ReloadBanner()
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.ReloadBanner();
    }
    public static void PauseByAds(bool pause)
    {
        if (AdsController.Instance == null)
        {
            return;
        }
        AdsController.Instance.PauseByAds(pause);
    }

    void Awake()
    {
        // Screen.dpi is 0 when the platform cannot report it, and the ratio then stays 1;
        // otherwise it is pixels per 160-dpi unit, so 480 dpi gives 3.
        if (Screen.dpi != 0)
        { 
            dpxRatio = Screen.dpi / 160.0f;
        }
        BannerEnabled = AdsProfiler.AdsEnabled && ActiveOnAwake;
        ToggleBanner(BannerEnabled);
    }

    void FixedUpdate()
    {
        if (!BannerEnabled) return;
        // Checked only while the banner is shown; a square screen matches neither branch and keeps
        // the current orientation.
        if (currentOrientation != ScreenOrientation.LandscapeLeft && Screen.width > Screen.height)
        {
            ChangeOrientation(ScreenOrientation.LandscapeLeft);
        }
        else if (currentOrientation != ScreenOrientation.Portrait && Screen.width < Screen.height)
        {
            ChangeOrientation(ScreenOrientation.Portrait);
        }
    }

    void ChangeOrientation(ScreenOrientation orientation)
    {
        // The banner is reloaded first, and the orientation is stored before resizing so
        // SetBannerSize hands the new orientation to the offline banner.
        ReloadBanner();
        currentOrientation = orientation;
        UpdateBannerSize();
    }

    void UpdateBannerSize()
    {
		// Picks a standard banner height from the screen height in density units, e.g. 1920 px at
		// 480 dpi is 640, which falls in the 50 band.
		float heightDp = Screen.height / dpxRatio;
        float size;
        if (heightDp > 720)
        {
            size = 90;
        }
		else if (heightDp > 400)
		{
			size = 50;
		}
		else
		{
			size = 33;
		}
        SetBannerSize(size * ScreenUtils.DpxRatio()/ScreenUtils.ScaleRatio());
    }

    void SetBannerSize(float size)
    {
        // The main panel loses exactly the height the banner panel gains, so a size of 0 gives the
        // whole area back to the main panel.
        MainPanel.sizeDelta = new Vector2(0, -size);
        BannerPanel.sizeDelta = new Vector2(0, size);
        OfflineAdsBanner banner = BannerPanel.GetComponentInChildren<OfflineAdsBanner>();
        if (banner != null)
        {
            banner.SetOrientation(currentOrientation);
        }
    }
}
