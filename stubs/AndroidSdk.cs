// Plain stand-in for the Java side behind the Android bridge: the Unity player's activity, the ad
// SDK's SuperADManager and its ChannelManager. No ad is shown: every call is logged with its
// arguments, and a video answers as the SDK does when it was watched to its end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidSdk
{
    /// <summary>
    /// Every call that reached the Java side, in order.
    /// </summary>
    public static readonly List<string> Calls = new List<string>();

    private static readonly Dictionary<string, object> classes = new Dictionary<string, object>()
    {
        { "com.unity3d.player.UnityPlayer", new UnityPlayer() },
        { "com.apptutti.superad.SuperADManager", new SuperADManager() },
        { "com.apptutti.superad.ChannelManager", new ChannelManager() },
    };

    internal static object FindClass(string name) =>
        classes.TryGetValue(name, out var found) ? found : throw new Exception("ClassNotFoundException: " + name);

    internal static void Log(string call)
    {
        Calls.Add(call);
        Debug.Log("SDK: " + call);
    }

    private class UnityPlayer
    {
        public AndroidJavaObject currentActivity = new AndroidJavaObject("UnityPlayerActivity");

        public override string ToString() => "UnityPlayer";
    }

    private class SuperADManager
    {
        private string callbackObject;

        public AndroidJavaObject getInstance() => new AndroidJavaObject(this);

        /// <summary>
        /// Remembers the object that the callbacks go to.
        /// </summary>
        public void initSdk(string objectName, AndroidJavaObject activity) => callbackObject = objectName;

        public void BannerAds(AndroidJavaObject activity)
        {
        }

        public void video(AndroidJavaObject activity)
        {
            var receiver = callbackObject == null ? null : GameObject.Find(callbackObject);
            if (receiver != null)
            {
                receiver.SendMessage("VideoAdsLoadSuccess");
                receiver.SendMessage("VideoAdsCallBack");
            }
        }

        public void interstitialAds(AndroidJavaObject activity, int posId)
        {
        }

        public void onPause(AndroidJavaObject activity)
        {
        }

        public void onResume(AndroidJavaObject activity)
        {
        }

        public override string ToString() => "SuperADManager";
    }

    private class ChannelManager
    {
        public AndroidJavaObject getInstance() => new AndroidJavaObject(this);

        public void ExitGame(AndroidJavaObject activity)
        {
        }

        public override string ToString() => "ChannelManager";
    }
}
