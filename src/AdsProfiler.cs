/*
 * Caches the persisted AdsEnabled flag, which defaults to true, on first read; setting it updates
 * the cache and stores the value.
 */
using UnityEngine;

public class AdsProfiler : MonoBehaviour
{
    private static bool IsInit;
    private static bool adsEnabled;

    public static bool AdsEnabled
    {
        get
        {
            if (!IsInit)
            {
                IsInit = true;
                adsEnabled = BaseProfile.ResolveValue<bool>("AdsEnabled", true);
            }
            return adsEnabled;
        }
        set
        {
            adsEnabled = value;
            BaseProfile.StoreValue(value, "AdsEnabled");
        }
    }
}
