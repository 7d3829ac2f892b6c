using UnityEngine;

/// <summary>
/// Lazily created singleton that bridges to the Android ad SDK. The SDK sends its callbacks back to
/// this object by name.
/// </summary>
public class APPTUTTiAds : MonoBehaviour
{
    private static APPTUTTiAds instance;

    public static APPTUTTiAds getInstance()
    {
        if (instance == null)
        {
            // init sends this GameObject's name to the SDK. Renaming it changes where the SDK's
            // callbacks are delivered.
            GameObject singleton = new GameObject("SuperADSDK");
            // Kept across scene loads, so SDK callbacks and pause handling still find this object.
            DontDestroyOnLoad(singleton);
            instance = singleton.AddComponent<APPTUTTiAds>();
            Debug.Log("SuperADSDK-MideNo");
            // The SDK is initialised before the first banner is requested.
            instance.init();
            instance.BannerAds();
        }
        return instance;
    }

    // Global application status
    void OnApplicationPause (bool pauseStatus)
    {
        if(pauseStatus){
            // Goes through the static singleton, so this works only after getInstance has run.
            instance.onPause();
        }else{
            instance.onResume();
        }
    }

    // send to SDK to complete onPause
    void onPause()
    {
        Debug.Log("onpause");
        // Hands the current Unity activity to the SDK's pause hook.
        // Android only, as the other SDK calls; the using declarations release the JNI references.
        if(Application.platform == RuntimePlatform.Android){
            using AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
            using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
            using AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance");
            adManager.Call("onPause", activity);
        }
    }

    // send to SDK to complete onResume
    void onResume()
    {
        Debug.Log("onresume");
        // Hands the current Unity activity to the SDK's resume hook.
        // Android only, as the other SDK calls; the using declarations release the JNI references.
        if(Application.platform == RuntimePlatform.Android){
            using AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
            using AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity");
            using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
            using AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance");
            adManager.Call("onResume", activity);
        }
    }

    //Initialization on Game Launch
    public void init()
    {
        // On every other platform this does nothing.
        if(Application.platform == RuntimePlatform.Android){
            // The using blocks and declarations release the JNI references to the player class,
            // activity, manager class and manager.
            using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
                    using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
                    using (AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance")) {
                        Debug.Log("Init");
                        // Pass this object's name to the SDK so that its callbacks reach this object
                        adManager.Call("initSdk",transform.name,activity);
                    }
                }
            }
        }
    }

    //Function called when video ads loaded successfully
    public void VideoAdsLoadSuccess()
    {
        // Reached from the SDK through this object's name, so the method name has to stay as it
        // is.
        Debug.Log("VideoAdsLoadSuccess");
    }

    //Show an ad banner
    public void BannerAds()
    {
        // Android only; elsewhere no banner is shown.
        if(Application.platform == RuntimePlatform.Android){
            using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
                    using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
                    using (AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance")) {
                        Debug.Log("show Banner");
                        adManager.Call("BannerAds",activity);
                    }
                }
            }
        }
    }

    //Show a video ad
    public void videoAds()
    {
        // Android only. No reward can come back on other platforms, because only the SDK triggers
        // VideoAdsCallBack.
        if(Application.platform == RuntimePlatform.Android){
            using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
                    using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
                    using (AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance")) {
                        Debug.Log("load Video");
                        adManager.Call("video",activity);
                    }
                }
            }
        }
    }
   
    //Function called after Video ads closed and completed
    public void VideoAdsCallBack()
    {
        Debug.Log("VideoAdsCallBack");
        // The reward is granted only here, when the SDK reports the video as closed and completed.
        AutoChess.Game.Instance.ApplyReward();
    }
    
    //Show an interstitial ad
    public void interstitialAds(int posId)
    {
        if(Application.platform == RuntimePlatform.Android){
            using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
                    using AndroidJavaClass superADManagerClass = new AndroidJavaClass("com.apptutti.superad.SuperADManager");
                    using (AndroidJavaObject adManager = superADManagerClass.CallStatic<AndroidJavaObject>("getInstance")) {
                        Debug.Log("load Ins");
                        // posId goes to the SDK unchanged.
                        adManager.Call("interstitialAds",activity,posId);
                    }
                }
            }
        }
    }

    //Control Exit Game Page
    public void ExitGame()
    {
        if(Application.platform == RuntimePlatform.Android){
            using (AndroidJavaClass playerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
                using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject> ("currentActivity")) {
                    // The exit flow goes through ChannelManager, not SuperADManager.
                    using AndroidJavaClass channelManagerClass = new AndroidJavaClass("com.apptutti.superad.ChannelManager");
                    using (AndroidJavaObject channelManager = channelManagerClass.CallStatic<AndroidJavaObject>("getInstance")) {
                        Debug.Log("Exit");
                        channelManager.Call("ExitGame",activity);
                    }
                }
            }
        }
    }

    // Shows the exit confirmation
    public void ExitWindows()
    {
        Debug.Log("ExitWindows");
        // The app quits only when the player confirms in the panel.
        Game.UI.UniversalYesNoPanel.Instance.DisplayOffer("EXIT GAME", "Are you sure?", () => Application.Quit());
    }


}
