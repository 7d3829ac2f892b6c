using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Typed settings kept in PlayerPrefs, so that they survive a restart.
/// </summary>
public class BaseProfile
{
    public static T ResolveValue<T>(string key, T defaultValue)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            return defaultValue;
        }
        return (T)Convert.ChangeType(PlayerPrefs.GetString(key), typeof(T), CultureInfo.InvariantCulture);
    }

    public static void StoreValue<T>(T value, string key)
    {
        PlayerPrefs.SetString(key, Convert.ToString(value, CultureInfo.InvariantCulture));
    }
}
